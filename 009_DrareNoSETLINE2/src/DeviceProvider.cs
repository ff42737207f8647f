using System;
using System.Collections.Generic;
using System.Reflection;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Knows every device type of the program: one master instance of each concrete device class
	/// that has a public parameterless constructor, under its tag "Manufacturer|ProductDesignation"
	/// (a subclass keeping its base class's tag doesn't replace it). Makes devices by tag, runs the
	/// detection helpers, and finalizes the masters at exit.
	/// </summary>
	public static class DeviceProvider
	{
		private static SortedDictionary<string, InteractiveObject> masters = null;
		private static readonly object _masters_lock_ = new object();

		private static SortedDictionary<string, InteractiveObject> Masters
		{
			get
			{
				lock (_masters_lock_)
				{
					if (masters == null)
					{
						masters = new SortedDictionary<string, InteractiveObject>();
						foreach (Type t in typeof(InteractiveObject).Assembly.GetTypes())
						{
							if (t.IsAbstract || !t.IsSubclassOf(typeof(InteractiveObject)) || t.GetConstructor(Type.EmptyTypes) == null)
								continue;
							InteractiveObject io;
							try
							{
								io = (InteractiveObject)Activator.CreateInstance(t);
							}
							catch (Exception e)
							{
								Console.Out.WriteLine("DeviceProvider: {0} can't be made: {1}", t.Name, e.Message);
								continue;
							}
							string tag = InteractiveObject.MakeTag(io);
							InteractiveObject known;
							if (!masters.TryGetValue(tag, out known) || known.GetType().IsSubclassOf(t))
								masters[tag] = io;
						}
					}
					return masters;
				}
			}
		}

		/// <summary>
		/// A new device of the type tagged "Manufacturer|ProductDesignation", or null for a tag no
		/// device type of the program has.
		/// </summary>
		public static InteractiveObject Create(string typeTag)
		{
			InteractiveObject master;
			if (typeTag == null || !Masters.TryGetValue(typeTag, out master))
				return null;
			return (InteractiveObject)Activator.CreateInstance(master.GetType());
		}

		/// <summary>
		/// One instance of each device type, sorted by tag.
		/// </summary>
		public static List<InteractiveObject> GetMasters()
		{
			return new List<InteractiveObject>(Masters.Values);
		}

		/// <summary>
		/// Runs every detection helper of the program (the device classes' static DetectAll() and
		/// the IAutoDetect helpers) and gives the devices they found. A helper that fails is
		/// written to the console and the others go on.
		/// </summary>
		public static List<InteractiveObject> AutoDetect()
		{
			List<InteractiveObject> found = new List<InteractiveObject>();
			List<Exception> exceptions = new List<Exception>();
			foreach (Type t in typeof(InteractiveObject).Assembly.GetTypes())
			{
				try
				{
					MethodInfo detectAll = t.GetMethod("DetectAll", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
					if (detectAll != null && detectAll.ReturnType == typeof(List<InteractiveObject>))
						found.AddRange((List<InteractiveObject>)detectAll.Invoke(null, null));
					else if (!t.IsAbstract && typeof(IAutoDetect).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
						((IAutoDetect)Activator.CreateInstance(t)).AutoDetect1Helper(found, exceptions);
				}
				catch (Exception e)
				{
					exceptions.Add(e.InnerException ?? e);
				}
			}
			foreach (Exception e in exceptions)
			{
				Console.Out.WriteLine("AutoDetect: {0}", e.Message);
			}
			return found;
		}

		/// <summary>
		/// Lets each device type release what it holds for the whole process (FinalizeMaster).
		/// </summary>
		public static void Exit()
		{
			foreach (InteractiveObject master in GetMasters())
			{
				try
				{
					master.FinalizeMaster();
				}
				catch (Exception e)
				{
					Console.Out.WriteLine("DeviceProvider.Exit: {0}: {1}", master.GetType().Name, e.Message);
				}
			}
		}
	}
}
