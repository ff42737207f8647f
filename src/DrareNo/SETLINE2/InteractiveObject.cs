/*
 * Provides the base for device objects that keep named properties, connect on demand, poll on a
 * background thread and save themselves to XML. PropertyStub keeps a two-way map between key names
 * and InteractiveProperty instances, plus a list in insertion order, and linked child stubs that
 * lookups fall through to. InteractiveObject builds its standard properties in the constructor and
 * reacts when the online and polling flags are written. Going online calls Connect and may start
 * the polling thread; going offline stops polling and then calls Disconnect. Online state is
 * counted by GUID tokens from GoOnline and GoOffline, and device commands are serialized between
 * LockTransaction and UnlockTransaction with a configurable timeout.
 */
using System;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using SL2_ITF;

namespace DrareNo.SETLINE2 {
	#region PropertiesWatcher

	/// <summary>
	/// Keeps properties, keys and propertiesList in step: Add and both Remove overloads always
	/// change all three together.
	/// </summary>
	public abstract class PropertyStub : IDisposable {

		/// <summary>
		/// Set only by the constructor; InteractiveObject passes null and overrides DisplayName
		/// instead.
		/// </summary>
		private string propertyName;

		private readonly List<PropertyStub> subStubs = new List<PropertyStub>();
		private readonly Hashtable properties = new Hashtable();
		private readonly Hashtable keys = new Hashtable();
		private readonly List<InteractiveProperty> propertiesList = new List<InteractiveProperty>();

		public PropertyStub(string name) {
			propertyName = name;
		}

		/// <summary>
		/// After clearing the collections, reflects over the public fields only (GetFields without
		/// binding flags) and disposes each value that implements IDisposable, so public readonly
		/// property fields of subclasses get disposed too.
		/// </summary>
		public virtual void Dispose() {
			subStubs.Clear();
			properties.Clear();
			keys.Clear();
			propertiesList.Clear();
			FieldInfo[] fields = this.GetType().GetFields();
			foreach (FieldInfo fi in fields) {
				object o = fi.GetValue(this);
				if (o is IDisposable) {
					((IDisposable)o).Dispose();
				}
			}
		}

		/// <summary>
		/// Rejects a key already in use or a property already registered under any key, so a
		/// property never has two names. The check runs before any insert, so a rejected call
		/// leaves all three collections unchanged.
		/// </summary>
		protected void Add(string keyName, InteractiveProperty ip) {
			if (properties.Contains(keyName) || keys.Contains(ip)) {
				throw new ArgumentException();
			}
			properties.Add(keyName, ip);
			keys.Add(ip, keyName);
			propertiesList.Add(ip);
		}

		/// <summary>
		/// An unknown key is ignored.
		/// </summary>
		protected void Remove(string keyName) {
			if (properties.Contains(keyName)) {
				InteractiveProperty ip = (properties[keyName] as InteractiveProperty);
				propertiesList.Remove(ip);
				keys.Remove(ip);
				properties.Remove(keyName);
			}
		}
		/// <summary>
		/// Finds the key through the reverse map; an unregistered property is ignored.
		/// </summary>
		protected void Remove(InteractiveProperty ip) {
			if (keys.Contains(ip)) {
				string keyName = (keys[ip] as string);
				propertiesList.Remove(ip);
				keys.Remove(ip);
				properties.Remove(keyName);
			}
		}

		protected void Link(PropertyStub ps) {
			lock (subStubs) {
				subStubs.Add(ps);
			}
		}

		protected void Unlink(PropertyStub ps) {
			lock (subStubs) {
				subStubs.Remove(ps);
			}
		}

		/// <summary>
		/// Looks only in this stub, not in linked stubs; returns null for an unregistered property.
		/// </summary>
		public string GetKeyName(InteractiveProperty ip) {
			return (keys[ip] as string);
		}

		/// <summary>
		/// Searches depth first: this stub's table, then each linked stub in link order,
		/// recursively. The first match wins, and null comes back when nothing matches.
		/// </summary>
		public InteractiveProperty GetProperty(string keyName) {
			InteractiveProperty ip = (InteractiveProperty)properties[keyName];
			if (ip != null) {
				return ip;
			} else {
				foreach (PropertyStub ps in subStubs) {
					ip = ps.GetProperty(keyName);
					if (ip != null) { return ip; }
				}
				return null;
			}
		}

		/// <summary>
		/// Returns a copy, so callers can change the list without touching the registration.
		/// </summary>
		public List<InteractiveProperty> Properties {
			get {
				List<InteractiveProperty> vec = new List<InteractiveProperty>();
				vec.AddRange(this.propertiesList);
				return vec;
			}
		}

		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public List<PropertyStub> PropertyStubs {
			get {
				return this.subStubs;
			}
		}

		public virtual string PropertyName {
			get { return this.propertyName; }
			set { }
		}

		public virtual string DisplayName {
			get { return this.PropertyName; }
			set { this.PropertyName = value; }
		}

		/// <summary>
		/// Base returns a new empty list; overrides add to the base result, as InteractiveObject
		/// does.
		/// </summary>
		public virtual List<ConfigurationPanel> GetConfigurationPanels() {
			List<ConfigurationPanel> panels = new List<ConfigurationPanel>();
			return panels;
		}

		public virtual List<Activity> GetActivities() {
			List<Activity> activities = new List<Activity>();
			return activities;
		}

		/// <summary>
		/// Reads the element's text content; empty or missing text resets the property instead of
		/// storing an empty string.
		/// </summary>
		protected void ImportText(XmlReader input, InteractiveString ip) {
			string data = input.ReadString();
			if (!string.IsNullOrEmpty(data)) {
				ip.Update(data);
			} else {
				ip.Reset();
			}
		}

		/// <summary>
		/// These overloads pass resetIfMissing as true, so an absent attribute resets the property.
		/// </summary>
		protected void ImportAttribute(XmlReader input, string attributeName, InteractiveBoolean ip) {
			ImportAttribute(input, attributeName, ip, true);
		}

		protected void ImportAttribute(XmlReader input, string attributeName, InteractiveDecimal ip) {
			ImportAttribute(input, attributeName, ip, true);
		}

		protected void ImportAttribute(XmlReader input, string attributeName, InteractiveString ip) {
			ImportAttribute(input, attributeName, ip, true);
		}

		protected void ImportAttribute(XmlReader input, string attributeName, InteractiveList ip) {
			ImportAttribute(input, attributeName, ip, true);
		}

		internal void ImportAttribute(string attributeValue, InteractiveString ip) {
			ImportAttribute(attributeValue, ip, true);
		}

		/// <summary>
		/// Null or empty with the flag set resets; unparsable text always resets. Example: "True"
		/// stores true, "yes" throws FormatException and resets.
		/// </summary>
		protected void ImportAttribute(XmlReader input, string attributeName, InteractiveBoolean ip, bool resetIfMissing) {
			string attr = input.GetAttribute(attributeName);
			if (!string.IsNullOrEmpty(attr)) {
				try {
					ip.Update(bool.Parse(attr));
				} catch (FormatException) {
					ip.Reset();
				}
			} else if (resetIfMissing) {
				ip.Reset();
			}
		}

		/// <summary>
		/// Only null counts as missing here: an empty string reaches decimal.Parse, throws
		/// FormatException and resets. Invariant culture reads "1.5" as 1.5 on any machine; an
		/// OverflowException is not caught and propagates.
		/// </summary>
		protected void ImportAttribute(XmlReader input, string attributeName, InteractiveDecimal ip, bool resetIfMissing) {
			string attr = input.GetAttribute(attributeName);
			if (attr != null) {
				try {
					ip.Update(decimal.Parse(attr, CultureInfo.InvariantCulture));
				} catch (FormatException) {
					ip.Reset();
				}
			} else if (resetIfMissing) {
				ip.Reset();
			}
		}

		protected void ImportAttribute(XmlReader input, string attributeName, InteractiveString ip, bool resetIfMissing) {
			string attr = input.GetAttribute(attributeName);
			ImportAttribute(attr, ip, resetIfMissing);
		}

		/// <summary>
		/// First tries the value as a string; if that Update throws IndexOutOfRangeException, the
		/// attribute is parsed as an integer and passed to the integer Update instead.
		/// </summary>
		protected void ImportAttribute(XmlReader input, string attributeName, InteractiveList ip, bool resetIfMissing) {
			try {
				ImportAttribute(input, attributeName, (InteractiveString)ip, resetIfMissing);
			} catch(IndexOutOfRangeException) {
				// when no selection in the list is done, we store -1 in the xml file.
				// But -1 is also the value of the IDList.NO_ITEM_SELECTED property.
				// This results in a out of range exception when attempting to update the
				// value. The only thing we can do is to ignore this exception and keep
				// the value unchanged.
				string attr = input.GetAttribute(attributeName);
				if (!string.IsNullOrEmpty(attr) || !resetIfMissing) {
					int i = int.Parse(attr);
					ip.Update(i);
				} else if (resetIfMissing) {
					ip.Reset();
				}
			}
		}

		/// <summary>
		/// Null or empty with resetIfMissing true resets; otherwise the value is stored as is, so
		/// with the flag false a null or empty value is written through.
		/// </summary>
		internal void ImportAttribute(string attributeValue, InteractiveString ip, bool resetIfMissing) {
			if (!string.IsNullOrEmpty(attributeValue) || !resetIfMissing) {
				ip.Update(attributeValue);
			} else if (resetIfMissing) {
				ip.Reset();
			}
		}

		/// <summary>
		/// True for thread interrupt and abort, so catch blocks in Poll and PollingTask can let
		/// these end the thread instead of treating them as poll failures.
		/// </summary>
		public static bool DontCatch(Exception e) {
			return e is System.Threading.ThreadInterruptedException
				|| e is System.Threading.ThreadAbortException;
		}

	}

	public abstract class InteractiveObject : PropertyStub, IHasXML {

		public readonly InteractiveString DisplayNameProperty;
		public readonly InteractiveString AliasProperty;
		protected readonly InteractiveDecimal LockTransactionTimeout;

		public readonly InteractiveObjectState StateProperty;
		public readonly InteractiveBoolean OnlineProperty;
		private readonly InteractiveString ManufacturerProperty;
		private readonly InteractiveString ProductDesignationProperty;
		/// <summary>
		/// Tokens of outstanding GoOnline calls, guarded by onlineMutex; the count moving from 0 to
		/// 1 or from 1 to 0 is what writes Online.
		/// </summary>
		private readonly List<Guid> onlineRequests;

		public readonly InteractiveList.PictureList PicturesProperty;
		public readonly InteractiveBoolean EnablePollingProperty;

		private static readonly Object instanceLock = new Object();
		/// <summary>
		/// Shared by all instances and incremented under instanceLock, so each instance gets a
		/// distinct ID starting at 1.
		/// </summary>
		private static int instanceCounter = 0;
		private readonly int instanceID;
		private readonly FairMutex transactionMutex = new FairMutex();
		private readonly Mutex onlineMutex = new Mutex();
		/// <summary>
		/// pollingThread and pollingThreadRunning are changed under pollingThreadLock in
		/// StartPolling and StopPolling; PollingTask reads the flag on each loop without the lock.
		/// </summary>
		private Thread pollingThread = null;
		private bool pollingThreadRunning = false;
		private Object pollingThreadLock = new object();

		/// <summary>
		/// Calls the abstract Manufacturer and ProductDesignation before the derived constructor
		/// body runs, so those overrides must not rely on state set there. Only Object.Name,
		/// Object.Online and Object.Pictures are registered with Add, so only they are found by
		/// GetProperty.
		/// </summary>
		public InteractiveObject() : base(null) {
			lock (instanceLock) {
				instanceCounter++;
				instanceID = instanceCounter;
			}

			StateProperty = new InteractiveObjectState(this, "Device.State", true);
			StateProperty.Description = InteractiveObjectResources.StatePropertyDescription;
			ManufacturerProperty = new InteractiveString(this, "Device.Manufacturer", true, Manufacturer);
			ManufacturerProperty.Description = InteractiveObjectResources.ManufacturerPropertyDescription;
			ProductDesignationProperty = new InteractiveString(this, "Device.Product", true, ProductDesignation);
			ProductDesignationProperty.Description = InteractiveObjectResources.ProductDesignationPropertyDescription;
			// The default name joins both values, e.g. manufacturer "M" and product "P" give "M -
			// P".
			DisplayNameProperty = new InteractiveString(this, "Device.DisplayName", false, Manufacturer + " - " + ProductDesignation);
			DisplayNameProperty.Description = InteractiveObjectResources.DisplayNamePropertyDescription;
			base.Add("Object.Name", DisplayNameProperty);

			AliasProperty = new InteractiveString(this, "Device.Alias", false, ProductDesignation);
			AliasProperty.Description = InteractiveObjectResources.AliasPropertyDescription;

			OnlineProperty = new InteractiveBoolean(this, "Device.Online", false, false);
			OnlineProperty.PropertyWritten += new EventHandler(OnlinePropertyWritten);
			OnlineProperty.Description = InteractiveObjectResources.OnlinePropertyDescription;
			base.Add("Object.Online", OnlineProperty);

			onlineRequests = new List<Guid>();

			PicturesProperty = new InteractiveList.PictureList(this, "Device.Pictures");
			PicturesProperty.Description = InteractiveObjectResources.PicturesPropertyDescription;
			base.Add("Object.Pictures", PicturesProperty);

			EnablePollingProperty = new InteractiveBoolean(this, "Device.Polling", false, false);
			EnablePollingProperty.Description = InteractiveObjectResources.EnablePollingPropertyDescription;
			EnablePollingProperty.PropertyWritten += new EventHandler(EnablePollingProperty_PropertyWritten);

			// The default is 60000 ms, with range 0 to decimal.MaxValue; LockTransaction casts it
			// to int milliseconds.
			LockTransactionTimeout = new InteractiveDecimal(this, "Device.LockTransactionTimeout", false, 60000, 0, decimal.MaxValue);
		}

		public IOStateLevels State { get { return StateProperty.State; } }
		internal int InstanceID { get { return instanceID; } }
		public abstract string Manufacturer { get; }
		public abstract string ProductDesignation { get; }
		public abstract ToolStripItem[] MenuItems { get; }

		/// <summary>
		/// Writing false goes through OnlinePropertyWritten, which stops polling and disconnects;
		/// tokens already in onlineRequests stay in the list.
		/// </summary>
		public virtual void ClearState() {
			this.StateProperty.Reset();
			this.OnlineProperty.Write(false);
		}

		/// <summary>
		/// The setter writes the property directly and bypasses the request count kept by GoOnline
		/// and GoOffline.
		/// </summary>
		public bool Online {
			get {
				return OnlineProperty.Value;
			}
			set {
				OnlineProperty.Write(value);
			}
		}

		public int OnlineCounter {
			get {
				onlineMutex.WaitOne();
				try {
					return onlineRequests.Count;
				} finally {
					onlineMutex.ReleaseMutex();
				}
			}
		}

		/// <summary>
		/// Only the first request writes true, and so connects. Example: two calls return g1 and
		/// g2; GoOffline(g1) keeps the device online, GoOffline(g2) takes it offline.
		/// </summary>
		public Guid GoOnline() {
			this.onlineMutex.WaitOne();
			try {
				if (onlineRequests.Count == 0) {
					OnlineProperty.Write(true);
				}
				Guid guid = Guid.NewGuid();
				onlineRequests.Add(guid);
				return guid;
			} finally {
				this.onlineMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// An unknown token, or one already released, is ignored, so a double release cannot take
		/// another caller offline.
		/// </summary>
		public void GoOffline(Guid onlineRequest) {
			this.onlineMutex.WaitOne();
			try {
				if (onlineRequests.Contains(onlineRequest)) {
					onlineRequests.Remove(onlineRequest);
					if (onlineRequests.Count == 0) {
						OnlineProperty.Write(false);
					}
				}
			} finally {
				this.onlineMutex.ReleaseMutex();
			}
		}

		/// <summary>
		/// Connect runs before polling starts, so the first DoPoll has a connection; polling stops
		/// before Disconnect, so no poll runs against a closed connection. When reached from
		/// GoOnline or GoOffline this runs while onlineMutex is held.
		/// </summary>
		private void OnlinePropertyWritten(object sender, EventArgs args) {
			bool b = (sender as InteractiveBoolean).Value;
			if (b) {
				Connect();
				if (EnablePollingProperty.Value) {
					StartPolling();
				}
			} else {
				StopPolling();
				Disconnect();
			}
		}


		/// <summary>
		/// Explicit accessors with Synchronized lock the instance for add and remove; raisers copy
		/// nothing and test the field for null first.
		/// </summary>
		private EventHandler pollPerformed;
		public event EventHandler PollPerformed {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { pollPerformed += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { pollPerformed -= value; }
		}

		private EventHandler pollFailed;
		public event EventHandler PollFailed {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { pollFailed += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { pollFailed -= value; }
		}

		public bool PollingEnabled {
			get { return EnablePollingProperty.Value; }
			set { EnablePollingProperty.Write(value); }
		}

		/// <summary>
		///  This is called by the client software to poll for items like events or
		///  sub devices.
		/// </summary>
		public void Poll() {
			// A manual poll runs only while background polling is off; otherwise the call does
			// nothing. Exceptions are rethrown after PollFailed is raised, and thread abort or
			// interrupt is rethrown without raising it.
			if (!EnablePollingProperty.Value) {
				try {
					DoPoll(false);
					if (pollPerformed != null) {
						pollPerformed(this, EventArgs.Empty);
					}
				} catch(Exception e) {
					if (!DontCatch(e)) {
						System.Console.Out.WriteLine(e.Message);
						System.Console.Out.WriteLine(e.StackTrace);
						if (pollFailed != null) {
							pollFailed(this, EventArgs.Empty);
						}
					}
					throw;
				}
			}
		}

		/// <summary>
		/// Acts only while online; when offline, the flag is just stored and OnlinePropertyWritten
		/// reads it the next time the device goes online.
		/// </summary>
		private void EnablePollingProperty_PropertyWritten(object sender, EventArgs e) {
			if (Online) {
				if (PollingEnabled) {
					StartPolling();
				} else{
					StopPolling();
				}
			}
		}

		/// <summary>
		/// Checking the flag under the lock makes a repeat call a no-op while a thread exists; the
		/// thread name uses the current DisplayName.
		/// </summary>
		protected void StartPolling() {
			lock (pollingThreadLock) {
				if (!pollingThreadRunning) {
					this.pollingThread = new Thread(new ThreadStart(PollingTask));
					this.pollingThread.Priority = ThreadPriority.BelowNormal;
					this.pollingThread.Name = String.Format("{0} polling thread", DisplayName);
					this.pollingThreadRunning = true;
					this.pollingThread.Start();
					// The flag is set before Start, under the lock. This keeps a second
					// StartPolling from creating a second thread.
				}
			}
		}

		/// <summary>
		/// Clears the flag, calls PollingAborted on the caller's thread, aborts the polling thread
		/// and waits for it while still holding the lock. PollingStopped runs on the polling thread
		/// before Join returns.
		/// </summary>
		private void StopPolling() {
			lock (pollingThreadLock) {
				if (pollingThreadRunning) {
					pollingThreadRunning = false;
					PollingAborted();
					System.Console.Out.WriteLine("Send Abort to pollingThread");
					pollingThread.Abort();
					pollingThread.Join();
					pollingThread = null;
				}
			}
		}

		/// <summary>
		/// Each pass calls DoPoll(true), raises PollPerformed and clears the POLLING_TASK state. An
		/// ordinary exception sets that state to ERROR with the message and raises PollFailed, then
		/// the loop continues, so a failing device is retried at DoPoll's pace. The finally block
		/// clears the flag and calls PollingStopped on every exit.
		/// </summary>
		private void PollingTask() {
			try {
				PollingStarted();
				do {
					try {
						DoPoll(true);
						if (pollPerformed != null) {
							pollPerformed(this, EventArgs.Empty);
						}
						StateProperty.Reset(IOStateKeys.POLLING_TASK);
					} catch (Exception e) {
						if (DontCatch(e)) {
							System.Console.Error.WriteLine("InteractiveObject.PollingTask aborted");
							pollingThreadRunning = false;
							throw;
						}
						StateProperty.Set(IOStateLevels.ERROR, IOStateKeys.POLLING_TASK, e.Message);
						System.Console.Out.WriteLine(e.Message);
						System.Console.Out.WriteLine(e.StackTrace);
						if (pollFailed != null) {
							pollFailed(this, EventArgs.Empty);
						}
					}
				} while (pollingThreadRunning);
			} finally {
				this.pollingThreadRunning = false;
				PollingStopped();
			}
		}

		protected virtual void PollingStarted() {
		}

		protected virtual void PollingStopped() {
		}

		/// <summary>
		/// is called just before the polling thread is aborted. This callback is made
		/// in the context of the thread that stops polling and not the pollingThread!
		/// </summary>
		protected virtual void PollingAborted() {
		}

		/// <summary>
		/// The default just sleeps 250 ms, giving about four passes a second; an override without
		/// its own wait makes the polling loop run without pause.
		/// </summary>
		protected virtual void DoPoll(bool tasking) {
			System.Threading.Thread.Sleep(250);
		}

		protected abstract void Disconnect();
		protected abstract void Connect();

		/// <summary>
		/// the base class works in a model that only allows a single transaction
		/// to be pending on a device. the reason for this is that the IOCP physically
		/// only allows one command to be sent over the wire to the device at a given
		/// time. If different threads would run commands concurrently, one of the
		/// commands would most likely be lost.
		/// only devices who implement own sending and receiving mechanisms could
		/// feasibly allow multiple threads to operate on the device at the same time.
		///
		/// the plugin should make sure, that every command sent to a device is preceded
		/// by a call to LockTransaction(). All sending and receiving happens between
		/// a LockTransaction() and and UnlockTransaction() call.
		/// In order to avoid a deadlock, a timeout of 1 minute is assigned to each transaction
		/// (unless specified differently). the reference to the actual sending and receiving
		/// mechanism should not be stored and only be used within the transaction.
		/// </summary>
		protected void LockTransaction() {
			// Waits up to LockTransactionTimeout milliseconds and throws TransactionException on
			// timeout; an AbandonedMutexException is swallowed and the method returns normally.
			// Pair each call with one UnlockTransaction, for example in a finally block.
			try {
				if (!transactionMutex.WaitOne((int)LockTransactionTimeout.Value)) {
					throw new TransactionException("Failed to lock the transaction in time");
				}
			} catch (AbandonedMutexException) {
			}
		}

		protected void UnlockTransaction() {
			transactionMutex.ReleaseMutex();
		}

		/// <summary>
		/// Public wrappers: StartTransaction takes the transaction lock and CommitTransaction
		/// releases it.
		/// </summary>
		public virtual void StartTransaction() {
			LockTransaction();
		}

		public virtual void CommitTransaction() {
			UnlockTransaction();
		}

		#region Im- / Exportable interface

		/// <summary>
		/// Creates or truncates the file, writes through a UTF-16 writer, puts the declaration line
		/// first and then the device element; the writer is closed in finally even when ToXML
		/// throws.
		/// </summary>
		public void Export(string dstFile) {
			StreamWriter output = null;
			try {
				FileStream fstream = File.Open(dstFile, FileMode.Create, FileAccess.Write);
				output = new StreamWriter(fstream, Encoding.Unicode);

				output.WriteLine("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
				ToXML(dstFile, output);
			} finally {
				if (output != null) {
					output.Close();
				}
			}
		}

		/// <summary>
		/// The opening tag holds the XMLAttributes result, e.g. &lt;device type="M|P" name="..."
		/// alias="..." &gt;; the child tags go between it and the closing tag.
		/// </summary>
		public void ToXML(string dstFile, StreamWriter output) {
			string tag = string.Format("<device {1}>", MakeTag(this), XMLAttributes());
			output.WriteLine(tag);
			XMLTags(dstFile, output);
			output.WriteLine("</device>");
		}

		/// <summary>
		/// SecurityElement.Escape escapes XML special characters in name and alias; the type tag is
		/// written unescaped. Overrides add to the base string.
		/// </summary>
		protected virtual string XMLAttributes() {
			StringBuilder attrs = new StringBuilder();
			attrs.Append(String.Format("type=\"{0}\" ", MakeTag(this)));
			attrs.Append(String.Format("name=\"{0}\" ", SecurityElement.Escape(DisplayName)));
			attrs.Append(String.Format("alias=\"{0}\" ", SecurityElement.Escape(Alias)));
			return attrs.ToString();
		}

		/// <summary>
		/// The boolean is written as "True" or "False", which bool.Parse reads back; the timeout
		/// uses invariant culture to match decimal.Parse on import.
		/// </summary>
		protected virtual void XMLTags(string dstFile, StreamWriter output) {
			string pollingTag = string.Format("<polling enabled=\"{0}\" />", EnablePollingProperty.Value);
			output.WriteLine(pollingTag);

			string transactionTag = string.Format(CultureInfo.InvariantCulture, "<transaction timeout=\"{0}\" />", LockTransactionTimeout.Value);
			output.WriteLine(transactionTag);
		}

		/// <summary>
		/// Reads the file as UTF-16 and hands each device element, at any depth, to FromXML; other
		/// elements are passed over.
		/// </summary>
		public virtual void Import(string srcFile) {
			using (FileStream fstream = File.Open(srcFile, FileMode.Open, FileAccess.Read)) {
				using (StreamReader sr = new StreamReader(fstream, Encoding.Unicode)) {
					using (XmlReader stream = XmlReader.Create(sr)) {
						while (stream.Read()) {
							if (stream.NodeType == XmlNodeType.Element) {
								switch (stream.Name) {
									case "device": FromXML(srcFile, stream);
													break;
									default:
													break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the attributes, then walks the subtree. The subtree reader shares the position
		/// with input, so the device element itself reaches XMLTag first and the default case
		/// ignores it. Skip then moves past the element.
		/// </summary>
		public virtual void FromXML(string srcFile, XmlReader input) {
			XMLAttributes(input);
			XmlReader subReader = input.ReadSubtree();
			while (subReader.Read()) {
				if (input.NodeType == XmlNodeType.Element) {
					XMLTag(srcFile, input);
				}
			}
			input.Skip();
		}

		/// <summary>
		///  This is called after the main project has been loaded and all the devices
		///  have been created. This also means, that references to other devices can be made
		///  now.
		/// </summary>
		public virtual void FinalizeXML() {
		}

		/// <summary>
		/// A missing attribute gives null to the DisplayName and Alias setters.
		/// </summary>
		protected virtual void XMLAttributes(XmlReader input) {
			DisplayName = input.GetAttribute("name");
			Alias = input.GetAttribute("alias");
		}

		/// <summary>
		/// Overrides add their own tag names and fall back to this base for polling and
		/// transaction.
		/// </summary>
		protected virtual void XMLTag(string srcFile, XmlReader input) {
			switch (input.Name) {
				case "polling": ImportAttribute(input, "enabled", EnablePollingProperty);
									break;
				case "transaction": ImportAttribute(input, "timeout", LockTransactionTimeout);
									break;
				default:
									break;
			}
		}

		#endregion /Im- / Exportable interface

		public string Alias {
			get { return AliasProperty.Value; }
			set { AliasProperty.Update(value); }
		}

		public override string DisplayName {
			get { return DisplayNameProperty.Value; }
			set { DisplayNameProperty.Update(value); }
		}

		/// <summary>
		/// Joins with a bar, e.g. "M|P"; XMLAttributes writes this as the type attribute.
		/// </summary>
		public static string MakeTag(InteractiveObject io) {
			return String.Format("{0}|{1}", io.Manufacturer, io.ProductDesignation);
		}

		/// <summary>
		/// Builds a fresh list and keeps the first panel whose InternalTitle matches. Every other
		/// panel, including later duplicates, is disposed, and null comes back (with all disposed)
		/// when none matches.
		/// </summary>
		public ConfigurationPanel GetConfigurationPanel(string title) {
			List<ConfigurationPanel> panels = GetConfigurationPanels();
			ConfigurationPanel foundPanel = null;
			foreach (ConfigurationPanel cp in panels) {
				if (foundPanel == null && cp.InternalTitle == title) {
					foundPanel = cp;
				} else {
					cp.Dispose();
				}
			}
			return foundPanel;
		}

		/// <summary>
		/// Base panels come first, with the information panel appended at the end.
		/// </summary>
		public override List<ConfigurationPanel> GetConfigurationPanels() {
			List<ConfigurationPanel> panels = base.GetConfigurationPanels();
			panels.Add(new InformationPanel());
			return panels;
		}

		public virtual List<string> PictureNames {
			get {
				return new List<string>() { "Icon" };
			}
		}

		/// <summary>
		/// Unknown names return the same image as "Icon".
		/// </summary>
		public virtual Image GetPicture(string name) {
			switch (name) {
				case "Icon": return InteractiveObjectResources.DefaultInteractiveObjectIcon;
				case "Obsolete": return InteractiveObjectResources.ObsoleteInteractiveObjectIcon;
				default: return InteractiveObjectResources.DefaultInteractiveObjectIcon;
			}
		}

		/// <summary>
		/// Returns the first activity whose BaseTitle matches, or null.
		/// </summary>
		public Activity GetActivity(string title) {
			List<Activity> actList = GetActivities();
			foreach (Activity a in actList) {
				if (a.BaseTitle == title) {
					return a;
				}
			}
			return null;
		}

		/// <summary>
		/// The first array's items come first, then the second's, e.g. lengths 2 and 3 give 5.
		/// </summary>
		public static ToolStripItem[] Merge(ToolStripItem[] first, ToolStripItem[] second) {
			ToolStripItem[] all = new ToolStripItem[first.Length + second.Length];
			Array.Copy(first, 0, all, 0, first.Length);
			Array.Copy(second, 0, all, first.Length, second.Length);
			return all;
		}

		public static string[] Merge(string[] first, string[] second) {
			string[] all = new string[first.Length + second.Length];
			Array.Copy(first, 0, all, 0, first.Length);
			Array.Copy(second, 0, all, first.Length, second.Length);
			return all;
		}

		/// <summary>
		/// A null or empty name returns the default facade; any other name is looked up as a string
		/// resource, and the stream holds UTF-16 bytes. An unknown name makes GetString return
		/// null, and GetBytes then throws ArgumentNullException.
		/// </summary>
		public virtual Stream GetFacade(string name) {
			if (string.IsNullOrEmpty(name)) {
				byte[] data = Encoding.Unicode.GetBytes(InteractiveObjectResources.DefaultFacade);
				return new MemoryStream(data);
			}
			else {
				string facadeData = InteractiveObjectResources.ResourceManager.GetString(name);
				byte[] data = Encoding.Unicode.GetBytes(facadeData);
				return new MemoryStream(data);
			}
		}

		public virtual void FinalizeMaster() {
		}

		/// <summary>
		/// Stops polling before closing onlineMutex; base Dispose runs even if either of these
		/// throws.
		/// </summary>
		public override void Dispose() {
			try {
				StopPolling();
				onlineMutex.Close();
			} finally {
				base.Dispose();
			}
		}
	}
	#endregion //Interactive Object
}
