using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// A configuration page of a ZENRETIX device showing some of its settings, one row each:
    /// Populate shows them, Validate writes those edited (and valid).
    /// </summary>
    public abstract class ZENRETIX_SettingsPanel : ConfigurationPanel
    {
        private readonly string title;
        private List<ZENRETIX_PropertyRow> rows;

        protected ZENRETIX_SettingsPanel(string title)
        {
            this.title = title;
        }

        public override string InternalTitle
        {
            get { return title; }
        }

        protected abstract InteractiveProperty[] Settings(ZENRETIX_ModbusBasedDevice device);

        public override void Populate(PropertyStub ps)
        {
            if (rows == null)
            {
                rows = new List<ZENRETIX_PropertyRow>();
                foreach (InteractiveProperty p in Settings((ZENRETIX_ModbusBasedDevice)ps))
                {
                    ZENRETIX_PropertyRow row = new ZENRETIX_PropertyRow(p);
                    AddField(p.DisplayName, row.Control);
                    rows.Add(row);
                }
            }
            foreach (ZENRETIX_PropertyRow row in rows)
                row.Load();
        }

        public override void Validate(PropertyStub ps)
        {
            foreach (ZENRETIX_PropertyRow row in rows)
                row.Store();
        }
    }

    /// <summary>
    /// The connection a device talks through: the registered streams of the types given, those
    /// the types' static DetectAll() finds (a chosen one gets registered), and the TCP/IP clients
    /// (Modbus RTU carried over TCP, as the mappings send it on any stream).
    /// </summary>
    public class ZENRETIX_ConnectionSelectionPanel : ZENRETIX_SettingsPanel
    {
        public const string TITLE = "Connection";
        private readonly Type[] connectionTypes;
        private readonly ComboBox connectionBox;
        private readonly List<InteractiveStream> streams = new List<InteractiveStream>();
        private InteractiveStream shown;

        public ZENRETIX_ConnectionSelectionPanel(params Type[] connectionTypes)
            : this(TITLE, connectionTypes)
        {
        }

        protected ZENRETIX_ConnectionSelectionPanel(string title, Type[] connectionTypes)
            : base(title)
        {
            this.connectionTypes = connectionTypes;
            connectionBox = AddField(TITLE, new ComboBox());
            connectionBox.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        protected override InteractiveProperty[] Settings(ZENRETIX_ModbusBasedDevice device)
        {
            return new InteractiveProperty[0];
        }

        private bool Offered(InteractiveObject io)
        {
            return io is TcpClient || Array.Exists(connectionTypes, t => t.IsInstanceOfType(io));
        }

        public override void Populate(PropertyStub ps)
        {
            base.Populate(ps);
            ZENRETIX_ModbusBasedDevice device = (ZENRETIX_ModbusBasedDevice)ps;
            streams.Clear();
            foreach (InteractiveObject io in DeviceRegistry.FindAllDevices())
            {
                if (io is InteractiveStream && Offered(io))
                    streams.Add((InteractiveStream)io);
            }
            foreach (Type t in connectionTypes)
            {
                MethodInfo detectAll = t.GetMethod("DetectAll", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy, null, Type.EmptyTypes, null);
                try
                {
                    if (detectAll != null)
                    {
                        foreach (InteractiveObject io in (IEnumerable<InteractiveObject>)detectAll.Invoke(null, null))
                        {
                            InteractiveStream found = (InteractiveStream)io;
                            if (!streams.Exists(s => s.GetType() == found.GetType() && s.DeviceIdentifier == found.DeviceIdentifier))
                                streams.Add(found);
                        }
                    }
                }
                catch (TargetInvocationException)
                {
                    // no driver for that kind of connection here: none is offered
                }
            }
            if (device.Connection != null && !streams.Contains(device.Connection))
                streams.Add(device.Connection);
            connectionBox.Items.Clear();
            foreach (InteractiveStream s in streams)
                connectionBox.Items.Add(string.Format("{0} ({1})", s.DisplayName, s.DeviceIdentifier));
            connectionBox.SelectedIndex = streams.IndexOf(device.Connection);
            shown = device.Connection;
        }

        public override void Validate(PropertyStub ps)
        {
            base.Validate(ps);
            int i = connectionBox.SelectedIndex;
            InteractiveStream chosen = i >= 0 ? streams[i] : null;
            // Only a choice changed here is written: a dialog may hold two of these panels (the
            // Modbus one derives from this), and the untouched one keeps the other's choice.
            if (chosen == shown)
                return;
            if (chosen != null)
                DeviceRegistry.Register(chosen);
            ((ZENRETIX_ModbusBasedDevice)ps).Connection = shown = chosen;
        }

    }

    /// <summary>
    /// A Modbus device's link: its serial port or TCP/IP connection, slave address, baud rate and
    /// delay before a retry.
    /// </summary>
    public class ZENRETIX_ModbusPanel : ZENRETIX_ConnectionSelectionPanel
    {
        public new const string TITLE = "Modbus";

        public ZENRETIX_ModbusPanel()
            : base(TITLE, new Type[] { typeof(SerialPort) })
        {
        }

        protected override InteractiveProperty[] Settings(ZENRETIX_ModbusBasedDevice device)
        {
            return new InteractiveProperty[] { device.ModbusAddressProperty, device.ModbusBaudrateProperty, device.DelayBeforeRetryProperty };
        }
    }

    /// <summary>
    /// Access to the configuration from the front panel and the network, end of simulation.
    /// </summary>
    public class ZENRETIX_MiscPanel : ZENRETIX_SettingsPanel
    {
        public const string TITLE = "Miscellaneous";

        public ZENRETIX_MiscPanel()
            : base(TITLE)
        {
        }

        protected override InteractiveProperty[] Settings(ZENRETIX_ModbusBasedDevice device)
        {
            return new InteractiveProperty[] { device.ConfigurationAccessLevelProperty, device.ConfigurationAccessProperty, device.AutoAbortSimulationProperty };
        }
    }

    /// <summary>
    /// The Modbus register remapping: "register;new address" per line.
    /// </summary>
    public class ZENRETIX_RemappingPanel : ZENRETIX_SettingsPanel
    {
        public const string TITLE = "Remapping";

        public ZENRETIX_RemappingPanel()
            : base(TITLE)
        {
        }

        protected override InteractiveProperty[] Settings(ZENRETIX_ModbusBasedDevice device)
        {
            return new InteractiveProperty[] { device.ModbusRemappingProperty };
        }
    }

    /// <summary>
    /// The comment kept with the configuration (disabled for a model that keeps none).
    /// </summary>
    public class ZENRETIX_CommentPanel : ZENRETIX_SettingsPanel
    {
        public const string TITLE = "Comment";

        public ZENRETIX_CommentPanel()
            : base(TITLE)
        {
        }

        protected override InteractiveProperty[] Settings(ZENRETIX_ModbusBasedDevice device)
        {
            device.Identity.CommentProperty.IsSupported = device.Identity.GetKeyName(device.Identity.CommentProperty) != null;
            return new InteractiveProperty[] { device.Identity.CommentProperty };
        }
    }

    /// <summary>
    /// The ULCOS front panel: automatic menu exit, contrast, tag.
    /// </summary>
    public class UlcosHmiPanel : ZENRETIX_SettingsPanel
    {
        public const string TITLE = "HMI";

        public UlcosHmiPanel()
            : base(TITLE)
        {
        }

        protected override InteractiveProperty[] Settings(ZENRETIX_ModbusBasedDevice device)
        {
            return new InteractiveProperty[] { device.Hmi.AutoQuitMenusProperty, device.Hmi.DisplayContrastProperty, device.Hmi.TagProperty };
        }
    }
}
