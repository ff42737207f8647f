/*
 * Models the ULCOS 900 as a Modbus-based device that supplies its own parts through the base
 * class's factory methods: one analog input, two analog outputs, two alarm relays and an HMI, with
 * no discrete outputs. It does not expose its own Modbus address, baudrate or retry settings.
 * Instead it is reached through a connection object held in a single field. Saving to XML writes
 * that connection's display name as a dongle element. Loading reads the name back in XMLTag, and
 * FinalizeXML must then run to turn it into the connection through the device registry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.IO;
using ULCOS;

namespace DrareNo.SETLINE2.Devices
{
    public class ZENRETIX_ULCOS_900 : ZENRETIX_ModbusBasedDevice
    {
        /// <summary>
        /// DefaultBaudrateIndex returns 3, which picks 9600 from this list.
        /// </summary>
        private static readonly int[] SupportedBaudrates = new int[] { 1200, 2400, 4800, 9600, 19200 };
        /// <summary>
        /// Holds the dongle display name read from XML until FinalizeXML resolves it. It stays null
        /// if no dongle element was read.
        /// </summary>
        private String _jit_dongle_name_ = null;
        /// <summary>
        /// Backing store for Connection; nothing else in this class writes it.
        /// </summary>
        private InteractiveStream dongle = null;

        /// <summary>
        /// Fixes the address at 1 and the retry delay at 2000 as a read-only value. It then removes
        /// the address, baudrate and retry-delay properties from the base collection. Configuration
        /// access and remapping are only flagged unsupported, not removed.
        /// </summary>
        public ZENRETIX_ULCOS_900()
        {
            ModbusAddressProperty.Update((byte)1);
            ModbusAddressProperty.IsSupported = false;
            base.Remove(ModbusAddressProperty);
            ModbusBaudrateProperty.IsSupported = false;
            base.Remove(ModbusBaudrateProperty);
            DelayBeforeRetryProperty.Update(2000);
            DelayBeforeRetryProperty.IsReadOnly = true;
            base.Remove(DelayBeforeRetryProperty);
            ConfigurationAccessProperty.IsSupported = false;
            ModbusRemappingProperty.IsSupported = false;
        }

        /// <summary>
        /// Each Create method returns the ULCOS 900 subtype of the requested part, so casts such as
        /// the one in AnalogInput rely on these overrides.
        /// </summary>
        protected override ZENRETIX_ModbusMapping CreateMapping()
        {
            return new ZENRETIX_ULCOS_900_Mapping(this);
        }

        protected override ZENRETIX_Identification CreateIdentity(ZENRETIX_ModbusBasedDevice dev)
        {
            return new ZENRETIX_ULCOS_900_ID(dev);
        }

        public override int MaxAnalogOutputs
        {
            get
            {
                return 2;
            }
        }

        protected override ZENRETIX_AnalogOutput CreateAnalogOutput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_ULCOS_900_AO(dev, id);
        }

        public override int MaxDiscreteOutputs
        {
            get
            {
                return 0;
            }
        }

        protected override ZENRETIX_DiscreteOutput CreateDiscreteOutput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            // Any call fails, which matches MaxDiscreteOutputs being zero.
            throw new UnsupportedFeatureException("no discrete output on this device");
        }

        public ZENRETIX_ULCOS_900_AI AnalogInput
        {
            get
            {
                // This returns the single input, since MaxAnalogInputs is 1. The cast relies on
                // CreateAnalogInput having built an ZENRETIX_ULCOS_900_AI.
                return (ZENRETIX_ULCOS_900_AI)AnalogInputs[1];
            }
        }

        /// <summary>
        /// This property and the caliber properties below hold no state; each reads or writes the
        /// single analog input directly.
        /// </summary>
        public ZENRETIX_Input.Types AnalogInputType
        {
            get
            {
                return AnalogInput.Type;
            }
            set
            {
                AnalogInput.Type = value;
            }
        }

        public ZENRETIX_Caliber CurrentCaliber
        {
            get
            {
                return AnalogInput.CurrentCaliber;
            }
            set
            {
                AnalogInput.CurrentCaliber = value;
            }
        }

        public ZENRETIX_Caliber VoltageCaliber
        {
            get
            {
                return AnalogInput.VoltageCaliber;
            }
            set
            {
                AnalogInput.VoltageCaliber = value;
            }
        }

        public decimal LowerCaliber
        {
            get
            {
                return AnalogInput.LowerCaliber;
            }
            set
            {
                AnalogInput.LowerCaliber = value;
            }
        }

        public decimal HigherCaliber
        {
            get
            {
                return AnalogInput.HigherCaliber;
            }
            set
            {
                AnalogInput.HigherCaliber = value;
            }
        }

        public override int MaxAnalogInputs
        {
            get
            {
                return 1;
            }
        }

        protected override ZENRETIX_Input CreateAnalogInput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_ULCOS_900_AI(dev, id);
        }

        public override int MaxAlarms
        {
            get
            {
                return 2;
            }
        }

        protected override ZENRETIX_AlarmRelay CreateAlarmRelay(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_ULCOS_900_AR(dev, id);
        }

        public override bool HasHmi
        {
            get
            {
                return true;
            }
        }

        protected override ZENRETIX_Hmi CreateHmi(ZENRETIX_ModbusBasedDevice dev)
        {
            return new ZENRETIX_ULCOS_900_Hmi(dev);
        }

        public override byte ModbusAddress
        {
            get
            {
                // While the connection is a ULCOS_100, the getter reports 255 whatever address is
                // stored. The setter still stores to the base, so if the stored value is 1 and the
                // connection changes to another type, the getter returns 1 again.
                if (Connection is ZENRETIX_ULCOS_100)
                {
                    return 255;
                }
                else
                {
                    return base.ModbusAddress;
                }
            }
            set
            {
                base.ModbusAddress = value;
            }
        }

        public override Int32[] AvailableModbusBaudrates
        {
            get
            {
                return SupportedBaudrates;
            }
        }

        protected override int DefaultBaudrateIndex
        {
            get
            {
                return 3;
            }
        }

        protected override void XMLTags(String dstFile, StreamWriter output)
        {
            base.XMLTags(dstFile, output);
            // With no connection, no dongle element is written, so after reloading
            // _jit_dongle_name_ stays null.
            if (Connection != null)
            {
                // Escaping keeps characters such as < or & in the display name from breaking the
                // XML.
                String str = String.Format("<dongle>{0}</dongle>", System.Security.SecurityElement.Escape(Connection.DisplayName));
                output.WriteLine(str);
            }
        }

        protected override void XMLTag(String srcFile, XmlReader input)
        {
            // The dongle element is consumed here; every other element goes to the base parser.
            if (input.Name == "dongle")
            {
                _jit_dongle_name_ = input.ReadString();
            }
            else
            {
                base.XMLTag(srcFile, input);
            }
        }

        public override void FinalizeXML()
        {
            // Looks up the name stored by XMLTag, so it is meaningful only after the XML has been
            // read. The cast through object compiles whatever the registry returns; at run time a
            // non-null result must be an InteractiveStream.
            Connection = (InteractiveStream)(object)DeviceRegistry.FindDeviceByDisplayName(_jit_dongle_name_);
        }

        public override String Manufacturer
        {
            get
            {
                return "DrareNo";
            }
        }

        public override String ProductDesignation
        {
            get
            {
                return "ULCOS";
            }
        }

        public override List<ConfigurationPanel> GetConfigurationPanels()
        {
            List<ConfigurationPanel> panel = base.GetConfigurationPanels();
            // Replaces the Modbus settings panel with a connection chooser limited to ULCOS_100
            // connections.
            ConfigurationPanel.Remove(panel, ZENRETIX_ModbusPanel.TITLE);
            panel.Add(new ZENRETIX_ConnectionSelectionPanel(new Type[] { typeof(ZENRETIX_ULCOS_100) }));
            return panel;
        }

        public override List<String> PictureNames
        {
            get
            {
                List<String> names = base.PictureNames;
                // Adds the one extra name that GetPicture handles besides the icon.
                names.Add("Picture1");
                return names;
            }
        }

        public override Image GetPicture(String name)
        {
            switch (name)
            {
                // Any unrecognised name, including null, falls through to the icon.
                default:
                case "Icon":
                    {
                        return UlcosResources.UlcosIcon;
                    }
                case "Picture1":
                    {
                        return UlcosResources.UlcosPicture1;
                    }
            }
        }

        public override InteractiveStream Connection
        {
            get
            {
                return dongle;
            }
            set
            {
                dongle = value;
            }
        }

        protected override void PrintConfig(AbstractReport report)
        {
            base.PrintConfig(report);
            // Deletes the configuration-access row from the printed configuration table, matching
            // the property being flagged unsupported in the constructor. The row is found by the
            // property's display name.
            ReportTable config = report.GetTable(ZENRETIX_ModbusBasedDevice.PRINT_CONFIG_TABLE_NAME);
            ReportGroup remap = config.FindRowByContent(ConfigurationAccessProperty.DisplayName);
            config.DeleteRow(remap);
        }

        public override ZENRETIX_SupervisionPanel NewSupervisionPanel()
        {
            // Gives this device its own supervision panel in place of the base one.
            return new SupervisionPanel_Ulcos900(this);
        }

        public override Decimal[] RemappingArea
        {
            get
            {
                // Returns an empty area, in line with remapping being marked unsupported.
                return new Decimal[0];
            }
        }
    }
}
