/*
 * Defines the abstract base for a Modbus-connected device: its communication and access settings,
 * its function blocks, and the connect, poll, reset, panel, settings-file and dispose overrides of
 * the host object. Subclasses choose the channel maxima, whether there is an HMI, and the
 * factories. The base constructor calls those virtual members before any subclass constructor body
 * runs, so their overrides must not depend on subclass fields. Every configuration read or write
 * goes through the mapping built last. AlarmsChanged folds every alarm state change into one
 * argument-less event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// A ZENRETIX instrument read and written over Modbus through its Connection. The constructor
    /// builds, in this order, the identity, the HMI, the inputs 1..MaxAnalogInputs, the alarms, the
    /// analog and discrete outputs up to their maxima (channel arrays are 1-based, index 0 unused),
    /// then the mapping, which subscribes to all of them. Going online puts the connection online
    /// and reads the configuration from the device, or writes it there (ConfigurationDirection);
    /// polling reads the live values (VariablesPolling) and the configuration (ConfigurationPolling).
    /// The settings file keeps every setting under its key.
    /// </summary>
    public abstract partial class ZENRETIX_ModbusBasedDevice : InteractiveObject, IConnection
    {
        public enum ConfigDir { DEVICE_TO_SOFTWARE, SOFTWARE_TO_DEVICE }

        public const string PRINT_CONFIG_TABLE_NAME = ZENRETIX_FunctionBlock.PRINT_CONFIG_TABLE_NAME;
        /// <summary>
        /// Static, so it takes the UI culture of whichever thread first initializes the type.
        /// </summary>
        protected static readonly Trad trad = new Trad(Thread.CurrentThread.CurrentUICulture);

        public readonly InteractiveDecimal ModbusAddressProperty;
        public readonly InteractiveChoice ModbusBaudrateProperty;
        public readonly InteractiveDecimal DelayBeforeRetryProperty;
        public readonly InteractiveChoice ConfigurationAccessProperty;
        public readonly InteractiveList ConfigurationAccessLevelProperty;
        public readonly InteractiveTable ModbusRemappingProperty;
        public readonly InteractiveBoolean AutoAbortSimulationProperty;

        public readonly ZENRETIX_Input[] AnalogInputs;
        public readonly ZENRETIX_AlarmRelay[] Alarms;
        public readonly ZENRETIX_AnalogOutput[] AnalogOutputs;
        public readonly ZENRETIX_DiscreteOutput[] DiscreteOutputs;

        protected ZENRETIX_ModbusMapping mapping;
        private readonly ZENRETIX_Identification identity;
        private readonly ZENRETIX_Hmi hmi;
        private InteractiveStream connection;
        private InteractiveStream onlineStream;
        /// <summary>
        /// Returned by GoOnline and handed back to GoOffline, tying the disconnect to that request.
        /// </summary>
        private Guid onlineRequest;
        /// <summary>
        /// Built on the first GetActivities call and kept until Dispose.
        /// </summary>
        private List<Activity> activities;

        public event EventHandler AlarmsChanged;

        protected ZENRETIX_ModbusBasedDevice()
        {
            // By default, connecting reads from the device and polling reads live values only.
            ConfigurationDirection = ConfigDir.DEVICE_TO_SOFTWARE;
            VariablesPolling = true;
            PollingEnabled = true;
            // The address starts at 1 and is bounded to 1..247, which fits the byte that
            // ModbusAddress returns.
            ModbusAddressProperty = Own("Modbus.Address", new InteractiveDecimal(this, trad.modbusResources(Trad.modbus.ADDRESS), false, 1, 1, 247), trad.modbusResources(Trad.modbus.ADDRESS_DESC));
            // Stores an index into AvailableModbusBaudrates, starting at DefaultBaudrateIndex.
            ModbusBaudrateProperty = Own("Modbus.Baudrate", new InteractiveChoice(this, Trad.GetString("ZENRETIX_BAUDRATE"), DefaultBaudrateIndex, () => AvailableModbusBaudrates), Trad.GetString("ZENRETIX_BAUDRATE_DESC"));
            // Starts at 1000 and is bounded to 0..60000.
            DelayBeforeRetryProperty = Own("Modbus.DelayBeforeRetry", new InteractiveDecimal(this, trad.modbusResources(Trad.modbus.DELAYBEFORERETRY), false, 1000, 0, 60000), null);
            ModbusRemappingProperty = Own("Modbus.Remapping", new InteractiveTable(this, trad.modbusResources(Trad.modbus.REMAPPING), false, new decimal[0], new decimal[0]), null);
            // Starts at index 2, the third of the three choices.
            ConfigurationAccessProperty = Own("Configuration.Access", new InteractiveChoice(this, trad.access(Trad.configuration.ACCESS), 2,
                () => new string[] { trad.access(Trad.configuration.LOCAL), trad.access(Trad.configuration.REMOTE), trad.access(Trad.configuration.LOCALREMOTE) }), trad.access(Trad.configuration.ACCESS_DESC));
            // Starts at index 2 of the three levels.
            ConfigurationAccessLevelProperty = Own("Configuration.AccessLevel", new InteractiveList(this, trad.access(Trad.configuration.LEVEL), false,
                new string[] { trad.access(Trad.configuration.LEVEL_NONE), trad.access(Trad.configuration.LEVEL_LIMITED), trad.access(Trad.configuration.LEVEL_FULL) }, 2), trad.access(Trad.configuration.LEVEL_DESC));
            AutoAbortSimulationProperty = Own("Simulation.AutoAbort", new InteractiveBoolean(this, trad.inputs(Trad.input.SIMULATION_AUTOABORT), false, false), trad.inputs(Trad.input.SIMULATION_AUTOABORT_DESC));

            // Identity comes first; its counts read the Max values from this device.
            identity = CreateIdentity(this);
            Link(identity);
            if (HasHmi)
            {
                hmi = CreateHmi(this);
                Link(hmi);
            }
            // Arrays hold Max + 1 slots, so channel n sits at index n: with MaxAnalogInputs 2 the
            // array has length 3, and inputs 1 and 2 are created.
            AnalogInputs = new ZENRETIX_Input[MaxAnalogInputs + 1];
            CreateChannels(AnalogInputs, CreateAnalogInput);
            Alarms = new ZENRETIX_AlarmRelay[MaxAlarms + 1];
            CreateChannels(Alarms, CreateAlarmRelay);
            // Hooked only after every alarm exists. Alarm state raises on update, and the
            // memorized state raises on update and on write.
            for (int i = 1; i <= MaxAlarms; i++)
            {
                Alarms[i].AlarmStateProperty.PropertyUpdated += Alarm_PropertyChanged;
                Alarms[i].MemorizedAlarmStateProperty.PropertyUpdated += Alarm_PropertyChanged;
                Alarms[i].MemorizedAlarmStateProperty.PropertyWritten += Alarm_PropertyChanged;
            }
            AnalogOutputs = new ZENRETIX_AnalogOutput[MaxAnalogOutputs + 1];
            CreateChannels(AnalogOutputs, CreateAnalogOutput);
            DiscreteOutputs = new ZENRETIX_DiscreteOutput[MaxDiscreteOutputs + 1];
            CreateChannels(DiscreteOutputs, CreateDiscreteOutput);
            // Built last, after every block exists. The base CreateMapping throws, so each
            // concrete device must override it, or construction fails.
            mapping = CreateMapping();
        }

        /// <summary>
        /// Fills channels 1..max (index 0 unused), each linked to the device, in order: a channel may
        /// read the ones made before it (the ULCOS 600 frequency input follows input 1).
        /// </summary>
        private void CreateChannels<T>(T[] channels, Func<ZENRETIX_ModbusBasedDevice, int, T> create) where T : ZENRETIX_FunctionBlock
        {
            // Starts at 1, so slot 0 stays null and a maximum of 0 creates nothing.
            for (int i = 1; i < channels.Length; i++)
            {
                channels[i] = create(this, i);
                Link(channels[i]);
            }
        }

        private T Own<T>(string key, T property, string description) where T : InteractiveProperty
        {
            // The description is set before the property is added under its key.
            property.Description = description;
            Add(key, property);
            return property;
        }

        private void Alarm_PropertyChanged(object sender, EventArgs e)
        {
            // Copied to a local so that a handler removed meanwhile can't cause a null call.
            EventHandler handler = AlarmsChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #region the model

        protected virtual ZENRETIX_ModbusMapping CreateMapping()
        {
            throw new UnsupportedFeatureException("no mapping");
        }

        protected virtual ZENRETIX_Identification CreateIdentity(ZENRETIX_ModbusBasedDevice dev)
        {
            return new ZENRETIX_Identification(dev);
        }

        protected virtual ZENRETIX_Hmi CreateHmi(ZENRETIX_ModbusBasedDevice dev)
        {
            return new ZENRETIX_Hmi(dev);
        }

        protected virtual ZENRETIX_Input CreateAnalogInput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            // Called only when MaxAnalogInputs is above 0, so a device without inputs needs no
            // override.
            throw new UnsupportedFeatureException("no analog input on this device");
        }

        protected virtual ZENRETIX_AlarmRelay CreateAlarmRelay(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_AlarmRelay(dev, id);
        }

        protected virtual ZENRETIX_AnalogOutput CreateAnalogOutput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            // Called only when MaxAnalogOutputs is above 0.
            throw new UnsupportedFeatureException("no analog output on this device");
        }

        protected virtual ZENRETIX_DiscreteOutput CreateDiscreteOutput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_DiscreteOutput(dev, id);
        }

        public virtual bool HasHmi
        {
            get { return false; }
        }

        public virtual int MaxAnalogInputs
        {
            get { return 0; }
        }

        public virtual int MaxAlarms
        {
            get { return 0; }
        }

        public virtual int MaxAnalogOutputs
        {
            get { return 0; }
        }

        public virtual int MaxDiscreteOutputs
        {
            get { return 0; }
        }

        public virtual int[] AvailableModbusBaudrates
        {
            // Index 0 is 9600 and index 1 is 19200.
            get { return new int[] { 9600, 19200 }; }
        }

        protected virtual int DefaultBaudrateIndex
        {
            get { return 0; }
        }

        /// <summary>
        /// The registers the Modbus remapping may move.
        /// </summary>
        public virtual decimal[] RemappingArea
        {
            get { return new decimal[0]; }
        }

        /// <summary>
        /// True when the simulation drives the outputs (manual control) rather than the display.
        /// </summary>
        public virtual bool SimulationIsPilotage
        {
            get { return false; }
        }

        public virtual bool HasSwitches
        {
            get { return false; }
        }

        public virtual string ShortProductDesignation
        {
            get { return ProductDesignation; }
        }

        public virtual ZENRETIX_SupervisionPanel NewSupervisionPanel()
        {
            throw new UnsupportedFeatureException("no supervision for this device");
        }

        public ZENRETIX_Identification Identity
        {
            // Never null once constructed; the Hmi getter gives null when HasHmi is false.
            get { return identity; }
        }

        public ZENRETIX_Hmi Hmi
        {
            get { return hmi; }
        }

        public ZENRETIX_ModbusMapping Mapping
        {
            get { return mapping; }
        }

        public int AnalogInputsCount
        {
            // The counts come from the identity settings, not from the array lengths, which follow
            // the maxima.
            get { return (int)identity.AnalogInputsCountProperty.Value; }
        }

        public int AlarmsCount
        {
            get { return (int)identity.AlarmsCountProperty.Value; }
        }

        public int AnalogOutputsCount
        {
            get { return (int)identity.AnalogOutputsCountProperty.Value; }
        }

        public int DiscreteOutputsCount
        {
            get { return (int)identity.DiscreteOutputsCountProperty.Value; }
        }

        public string SerialNumber
        {
            get { return identity.SerialNumberProperty.Value; }
        }

        public int ModbusBaudrate
        {
            // The setting is an index; with the default list, index 1 gives 19200. An index beyond
            // the list throws.
            get { return AvailableModbusBaudrates[(int)ModbusBaudrateProperty.Value]; }
        }

        /// <summary>
        /// The address the requests carry. Setting it updates the setting without sending it.
        /// </summary>
        public virtual byte ModbusAddress
        {
            get { return (byte)ModbusAddressProperty.Value; }
            // Uses Update, not Write, so nothing is sent to the device.
            set { ModbusAddressProperty.Update(value); }
        }

        public virtual InteractiveStream Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        #endregion

        #region online, polling

        public ConfigDir ConfigurationDirection { get; set; }

        public bool VariablesPolling { get; set; }

        public bool ConfigurationPolling { get; set; }

        /// <summary>
        /// Puts the connection online, then reads the whole configuration from the device or writes
        /// it there. On failure the connection goes offline again and the exception says why.
        /// </summary>
        protected override void Connect()
        {
            InteractiveStream stream = Connection;
            // With no connection, the failure is reported as no reply from the device.
            if (stream == null)
                throw new DeviceNotFoundException(Trad.GetString("HW_NO_REPLY_FROM_X", DisplayName));
            try
            {
                onlineRequest = stream.GoOnline();
            }
            catch (Exception e)
            {
                // Exceptions that DontCatch picks pass unchanged; any other one is wrapped with
                // the stream's identifier and message.
                if (DontCatch(e))
                    throw;
                throw new DeviceNotFoundException(string.Format("{0} ({1}: {2})", Trad.GetString("HW_NO_REPLY_FROM_X", DisplayName), stream.DeviceIdentifier, e.Message));
            }
            // Set only once GoOnline succeeded, so Disconnect never takes offline a stream that
            // didn't go online.
            onlineStream = stream;
            try
            {
                if (ConfigurationDirection == ConfigDir.SOFTWARE_TO_DEVICE)
                    mapping.WriteEntireConfiguration();
                else
                    ReadConfiguration();
            }
            catch
            {
                // Any failure while reading or writing the configuration takes the stream offline,
                // and the original exception is then rethrown.
                Disconnect();
                throw;
            }
        }

        protected override void Disconnect()
        {
            // Clearing the field makes a second Disconnect do nothing.
            if (onlineStream != null)
            {
                onlineStream.GoOffline(onlineRequest);
                onlineStream = null;
            }
        }

        private void ReadConfiguration()
        {
            // The mapping is called at least once and is handed back the step it returned, until
            // it returns 0 or less; returns of 3 then 0 make two calls.
            int step = 0;
            do
            {
                step = mapping.ReadEntireConfiguration(step);
            } while (step > 0);
        }

        /// <summary>
        /// The polling thread waits first, so PollPerformed follows the reads; then the live values
        /// and, when asked, the configuration are read.
        /// </summary>
        protected override void DoPoll(bool tasking)
        {
            // The base poll, which waits, runs only when tasking; otherwise the reads start at
            // once.
            if (tasking)
                base.DoPoll(tasking);
            if (VariablesPolling)
                mapping.ReadAllVariables();
            if (ConfigurationPolling)
                ReadConfiguration();
        }

        public override ToolStripItem[] MenuItems
        {
            // This device adds no menu items.
            get { return null; }
        }

        /// <summary>
        /// Every setting back to its default.
        /// </summary>
        public virtual void Reset()
        {
            foreach (InteractiveProperty p in Properties)
            {
                // Online state, pictures and display name are skipped; every other setting,
                // including the Modbus ones, is reset.
                if (p != OnlineProperty && p != PicturesProperty && p != DisplayNameProperty)
                    p.Reset();
            }
            // Each stub is cast to ZENRETIX_FunctionBlock by the foreach, so a stub of any other
            // type would throw here.
            foreach (ZENRETIX_FunctionBlock block in PropertyStubs)
            {
                block.Reset();
            }
        }

        #endregion

        #region panels, activities

        public override List<ConfigurationPanel> GetConfigurationPanels()
        {
            List<ConfigurationPanel> panels = base.GetConfigurationPanels();
            panels.Add(new ZENRETIX_ModbusPanel());
            panels.Add(new ZENRETIX_MiscPanel());
            panels.Add(new ZENRETIX_RemappingPanel());
            panels.Add(new ZENRETIX_CommentPanel());
            // The HMI panel is added only for devices that have an HMI.
            if (HasHmi)
                panels.Add(new UlcosHmiPanel());
            return panels;
        }

        /// <summary>
        /// The editors of every input, alarm and output, and the supervision; made once.
        /// </summary>
        public override List<Activity> GetActivities()
        {
            // Built from the maxima, not the counts, so every channel has an editor; discrete
            // outputs get none.
            if (activities == null)
            {
                activities = new List<Activity>();
                for (int i = 1; i <= MaxAnalogInputs; i++)
                    activities.Add(new ZENRETIX_AnalogInputEditor(AnalogInputs[i]));
                for (int i = 1; i <= MaxAlarms; i++)
                    activities.Add(new ZENRETIX_AlarmRelayEditor(Alarms[i]));
                for (int i = 1; i <= MaxAnalogOutputs; i++)
                    activities.Add(new ZENRETIX_AnalogOutputEditor(AnalogOutputs[i]));
                activities.Add(new ZENRETIX_Supervision(this));
            }
            // A copy, so callers may change the list without touching the cache.
            return new List<Activity>(activities);
        }

        #endregion

        #region settings file

        /// <summary>
        /// Writes every setting as &lt;setting key="..."&gt;value&lt;/setting&gt;.
        /// </summary>
        protected override void XMLTags(string dstFile, StreamWriter output)
        {
            base.XMLTags(dstFile, output);
            List<PropertyStub> stubs = new List<PropertyStub>(PropertyStubs);
            // The device's own settings are written first, then those of each block.
            stubs.Insert(0, this);
            foreach (PropertyStub ps in stubs)
            {
                foreach (InteractiveProperty p in ps.Properties)
                {
                    // The same three properties as in Reset are skipped. Values are escaped, so
                    // characters such as < or & stay valid XML.
                    if (p != OnlineProperty && p != PicturesProperty && p != DisplayNameProperty)
                        output.WriteLine("<setting key=\"{0}\">{1}</setting>", ps.GetKeyName(p), SecurityElement.Escape(ZENRETIX_FunctionBlock.ToText(p)));
                }
            }
        }

        protected override void XMLTag(string srcFile, XmlReader input)
        {
            if (input.Name == "setting")
            {
                InteractiveProperty p = GetProperty(input.GetAttribute("key"));
                // The text is read even when the key is unknown, moving the reader past the
                // element.
                string text = input.ReadString();
                // A key that matches no property is ignored.
                if (p != null)
                    ZENRETIX_FunctionBlock.FromText(p, text, false);
            }
            else
            {
                base.XMLTag(srcFile, input);
            }
        }

        #endregion

        public override void Dispose()
        {
            // The mapping is disposed first, then the activities and blocks, and the host object
            // last.
            if (mapping != null)
                mapping.Dispose();
            if (activities != null)
            {
                foreach (Activity a in activities)
                    a.Dispose();
            }
            // Walks a copy, so the loop holds even if disposing a block changes PropertyStubs.
            foreach (PropertyStub ps in new List<PropertyStub>(PropertyStubs))
            {
                ps.Dispose();
            }
            base.Dispose();
        }
    }
}
