using System;
using System.Collections.Generic;
using System.Linq;
using DrareNo.SETLINE2.Devices;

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
		/// Runs the detection helpers of the program (every AutoDetectHelper class): the first pass
		/// registers the connections plugged in that aren't known yet, the second identifies and
		/// registers the instruments behind the connections registered that no instrument uses yet.
		/// Gives what was registered meanwhile. A helper that fails is written to the console.
		/// </summary>
		public static List<InteractiveObject> AutoDetect()
		{
			List<InteractiveObject> known = DeviceRegistry.FindAllDevices();
			List<AutoDetectHelper> helpers = new List<AutoDetectHelper>();
			List<Exception> exceptions = new List<Exception>();
			foreach (Type t in typeof(InteractiveObject).Assembly.GetTypes())
			{
				if (!t.IsAbstract && t.IsSubclassOf(typeof(AutoDetectHelper)))
					helpers.Add((AutoDetectHelper)Activator.CreateInstance(t));
			}
			foreach (AutoDetectHelper helper in helpers)
			{
				helper.AutoDetect1Helper(exceptions);
			}

			foreach (Type connectionType in FreeConnections().Select(io => io.GetType()).Distinct())
			{
				foreach (AutoDetectHelper helper in helpers)
				{
					try
					{
						// A connection one helper has put an instrument behind is no longer free for the next.
						helper.AutoDetect2Helper(connectionType, FreeConnections(), null);
					}
					catch (Exception e)
					{
						exceptions.Add(e);
					}
				}
			}

			foreach (Exception e in exceptions)
			{
				Console.Out.WriteLine("AutoDetect: {0}", e.Message);
			}
			return DeviceRegistry.FindAllDevices().FindAll(io => !known.Contains(io));
		}

		/// <summary>
		/// The registered connections no registered instrument uses.
		/// </summary>
		private static List<InteractiveObject> FreeConnections()
		{
			List<InteractiveObject> used = DeviceRegistry.FindDevicesOfType(typeof(ZENRETIX_ModbusBasedDevice), false).ConvertAll(io => (InteractiveObject)((ZENRETIX_ModbusBasedDevice)io).Connection);
			return DeviceRegistry.FindAllDevices().FindAll(io => io is InteractiveStream && !used.Contains(io));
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
