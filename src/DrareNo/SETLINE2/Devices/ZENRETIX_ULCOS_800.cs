/*
 * Models a Modbus-based device with two analog outputs, one analog input, two alarm relays, an HMI
 * panel and no discrete outputs. The factory overrides supply a ULCOS 800 specific class for each
 * part, and the constructor disables or hides the Modbus address, baud rate, retry delay,
 * configuration access and remapping settings. The device is reached through an InteractiveStream
 * held in a private field. When that stream is a ZENRETIX_ULCOS_100, the reported Modbus address
 * becomes 255. On load, XMLTag keeps the stored dongle name and FinalizeXML must run afterwards to
 * resolve it into a connection through DeviceRegistry.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

using System.Xml;

using FTDI;
using DrareNo.SETLINE2;

namespace DrareNo.SETLINE2.Devices
{


    public class ZENRETIX_ULCOS_800 : ZENRETIX_ModbusBasedDevice
    {
        #region constants
        /// <summary>
        /// Joystick key codes, matched against the high byte of register 77 in GetPressedKey; a
        /// code outside this list also maps to NONE, not only 31.
        /// </summary>
        private const byte JOYSTICK_ENTER_KEYCODE = 15;
        private const byte JOYSTICK_DOWN_KEYCODE = 27;
        private const byte JOYSTICK_RIGHT_KEYCODE = 23;
        private const byte JOYSTICK_LEFT_KEYCODE = 30;
        private const byte JOYSTICK_UP_KEYCODE = 29;
        private const byte JOYSTICK_NONE_KEYCODE = 31;
        #endregion

        #region private fields


        /// <summary>
        /// Dongle display name read by XMLTag and consumed by FinalizeXML; it stays null if the
        /// loaded file had no dongle tag.
        /// </summary>
        private String _jit_dongle_name_ = null;
        /// <summary>
        /// Backing field of Connection; FinalizeXML overwrites it.
        /// </summary>
        private InteractiveStream dongle = null;

        #endregion

        #region constructor
        /// <summary>
        /// The address is pinned to 1 before being marked unsupported, so base.ModbusAddress still
        /// has a defined value; address, baud rate and retry delay are each passed to Remove.
        /// </summary>
        public ZENRETIX_ULCOS_800()
            : base()
        {

            ModbusAddressProperty.Update(1);
            ModbusAddressProperty.IsSupported = false;
            Remove(ModbusAddressProperty);

            ModbusBaudrateProperty.IsSupported = false;
            Remove(ModbusBaudrateProperty);

            DelayBeforeRetryProperty.Update(2000); // must be 2 seconds
            // Read-only as well as removed, so the 2000 value set just above cannot be edited.
            DelayBeforeRetryProperty.IsReadOnly = true;
            Remove(DelayBeforeRetryProperty);

            ConfigurationAccessProperty.IsSupported = false;
            ModbusRemappingProperty.IsSupported = false;
        }
        #endregion



        #region outputs
        protected override ZENRETIX_ModbusMapping CreateMapping()
        {
            return new ZENRETIX_ULCOS_800_Mapping(this);
        }

        protected override ZENRETIX_Identification CreateIdentity(ZENRETIX_ModbusBasedDevice dev)
        {
            return new ZENRETIX_ULCOS_800_ID(dev);
        }

        #region analog output
        public override int MaxAnalogOutputs
        {
            get
            {
                return 2;
            }
        }

        protected override ZENRETIX_AnalogOutput CreateAnalogOutput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_ULCOS_800_AO(dev, id);
        }
        #endregion

        #region discrete output
        public override int MaxDiscreteOutputs
        {
            get
            {
                return 0;
            }
        }

        protected override ZENRETIX_DiscreteOutput CreateDiscreteOutput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            // Always throws, consistent with MaxDiscreteOutputs returning 0.
            throw new UnsupportedFeatureException("no discrete output on this device");
        }
        #endregion
        #endregion

        #region inputs
        #region analog input
        public ZENRETIX_ULCOS_800_AI AnalogInput
        {
            get
            {
                // The single input is fetched under key 1 and cast to the type CreateAnalogInput
                // builds; the cast fails if another input type is stored there.
                return (ZENRETIX_ULCOS_800_AI)AnalogInputs[1];
            }
        }

        /// <summary>
        /// This and the two caliber properties forward directly to AnalogInput, so each access
        /// repeats the lookup and cast.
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
            return new ZENRETIX_ULCOS_800_AI(dev, id);
        }
        #endregion
        #endregion

        #region alarm relay
        public override int MaxAlarms
        {
            get
            {
                return 2;
            }
        }

        protected override ZENRETIX_AlarmRelay CreateAlarmRelay(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_ULCOS_800_AR(dev, id);
        }
        #endregion

        #region hmi
        public override bool HasHmi
        {
            get
            {
                return true;
            }
        }

        protected override ZENRETIX_Hmi CreateHmi(ZENRETIX_ModbusBasedDevice dev)
        {
            return new ZENRETIX_ULCOS_800_Hmi(dev);
        }

        public override byte ModbusAddress
        {
            get
            {
                // Through a ULCOS 100 the address reads as 255 whatever was stored; the setter
                // still writes to the base, so the stored value shows again once the connection is
                // of another type.
                return (Connection is ZENRETIX_ULCOS_100) ? (byte)255 : base.ModbusAddress;
            }
            set
            {
                base.ModbusAddress = value;
            }
        }

        #endregion

        #region baudrate
        /// <summary>
        /// Five rates, indexed from 0; DefaultBaudrateIndex 3 selects BAUD_9600.
        /// </summary>
        private static readonly int[] SupportedBaudrates = { (int)FT_BAUD_RATE.BAUD_1200,
                                                              (int)FT_BAUD_RATE.BAUD_2400,
                                                              (int)FT_BAUD_RATE.BAUD_4800,
															  (int)FT_BAUD_RATE.BAUD_9600,
															  (int)FT_BAUD_RATE.BAUD_19200};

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
        #endregion

        public enum Keys { NONE, LEFT, RIGHT, UP, DOWN, ENTER }
        /// <summary>
        /// Reads register 77 once per call, so each call is a Modbus read through the current
        /// connection.
        /// </summary>
        public Keys GetPressedKey()
        {
            // key pressing register
            UInt16 registerValue = mapping.ReadOneWord(77);
            // Only the high byte carries the key: for example 0x0F00 gives 15, which is ENTER, and
            // 0x1F00 gives 31, which is NONE; the low byte is ignored.
            byte keycode = (byte)((registerValue >> 8) & 0xFF);
            switch (keycode)
            {
                case JOYSTICK_ENTER_KEYCODE:
                    return Keys.ENTER;
                case JOYSTICK_RIGHT_KEYCODE:
                    return Keys.RIGHT;
                case JOYSTICK_DOWN_KEYCODE:
                    return Keys.DOWN;
                case JOYSTICK_LEFT_KEYCODE:
                    return Keys.LEFT;
                case JOYSTICK_UP_KEYCODE:
                    return Keys.UP;
            }
            return Keys.NONE;
        }

        #region XML


        protected override void XMLTags(string dstFile, StreamWriter output)
        {
            base.XMLTags(dstFile, output);
            // save the name of the USB dongle connection
            if (this.Connection != null)
            {
                // Escape keeps characters such as < and & in the display name from breaking the
                // XML; with no connection, no tag is written and the name loads as null.
                String tag = String.Format("<dongle>{0}</dongle>", System.Security.SecurityElement.Escape(Connection.DisplayName));
                output.WriteLine(tag);
            }

        }

        protected override void XMLTag(string srcFile, XmlReader input)
        {
            // read the name of the USB dongle connection
            if (input.Name == "dongle")
            {
                // Only the name is kept here; the registry lookup waits until FinalizeXML.
                _jit_dongle_name_ = input.ReadString();
            }
            else
            {
                base.XMLTag(srcFile, input);
            }
        }

        /// <summary>
        /// Does not call base.FinalizeXML; the lookup result is cast with a direct cast, so a
        /// registered device that is not an InteractiveStream throws InvalidCastException, while a
        /// null result leaves Connection null.
        /// </summary>
        public override void FinalizeXML()
        {
            // restore the dongle connection
            Connection = (InteractiveStream)DeviceRegistry.FindDeviceByDisplayName(_jit_dongle_name_);
        }
        #endregion

        #region object technical designation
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
                return "ULCOS 800";
            }
        }
        #endregion

        #region configuration panels
        public override List<ConfigurationPanel> GetConfigurationPanels()
        {
            // Starts from the base panels, then swaps the Modbus panel for a connection selector
            // that lists only ZENRETIX_ULCOS_100 types.
            List<ConfigurationPanel> list = base.GetConfigurationPanels();

            // replace ModbusPanel with a dedicated connection selection
            ConfigurationPanel.Remove(list, ZENRETIX_ModbusPanel.TITLE);

            // connection via an ULCOS 100
            list.Add(new ZENRETIX_ConnectionSelectionPanel(
                            new Type[]{typeof(ZENRETIX_ULCOS_100)}));

            return list;
        }
        #endregion

        #region picture
        public override List<String> PictureNames
        {
            get
            {
                List<String> pictureDisplayNames = base.PictureNames;
                // Appends to the list the base returned, so the names GetPicture understands come
                // after the base names.
                pictureDisplayNames.Add("Picture1");
                return pictureDisplayNames;
            }
        }

        public override Image GetPicture(String name)
        {
            switch (name)
            {
                case "Picture1":
                    return ULCOS.UlcosResources.UlcosPicture1;
                default:
                    // Any name other than Picture1, including the base picture names, gets the
                    // icon.
                    return ULCOS.UlcosResources.UlcosIcon;
            }
        }
        #endregion
        public override Stream GetFacade(string name)
        {
            return base.GetFacade(name);
        }


        #region connection

        #region concrete implementation
        /// <summary>
        /// Plain get and set with no check or reconnection; ModbusAddress and GetPressedKey both
        /// depend on whatever is set here.
        /// </summary>
        public override InteractiveStream Connection
        {
            get
            {
                return this.dongle;
            }
            set
            {
                this.dongle = value;
            }
        }
        #endregion

        #endregion

        protected override void PrintConfig(AbstractReport report)
        {
            // Base output is built first; its config table is then edited to drop the rows for the
            // two settings hidden by the constructor.
            base.PrintConfig(report);

            // remove ModbusAddress
            ReportTable configTable = report.GetTable(ZENRETIX_ModbusBasedDevice.PRINT_CONFIG_TABLE_NAME);
            // Rows are located by the property display names, so the deletions depend on the base
            // printing those exact labels.
            ReportGroup row1 = configTable.FindRowByContent(ModbusAddressProperty.DisplayName);
            configTable.DeleteRow(row1);
            // remove ConfigurationAccess
            ReportTable configTable2 = report.GetTable(ZENRETIX_ModbusBasedDevice.PRINT_CONFIG_TABLE_NAME);
            ReportGroup row2 = configTable2.FindRowByContent(ConfigurationAccessProperty.DisplayName);
            configTable2.DeleteRow(row2);
        }

        public override ZENRETIX_SupervisionPanel NewSupervisionPanel()
        {
            return new SupervisionPanel_Ulcos800(this);
        }

        public override decimal[] RemappingArea
        {
            // Returns a new empty array on each read, matching the remapping support turned off in
            // the constructor.
            get { return new decimal[0]; }
        }
    }
}
