using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Xml;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The XALIS 9000 panel meter: one input, up to four alarm relays and two analog outputs, a
    /// front panel (XalisHmiPanel), reached over Modbus through a serial port, TCP/IP or its USB
    /// link (ZENRETIX_XALIS_USB); the Modbus address and baud rate are settings of the link.
    /// </summary>
    public class ZENRETIX_XALIS_9000 : ZENRETIX_ModbusBasedDevice
    {
        protected override ZENRETIX_ModbusMapping CreateMapping()
        {
            return new ZENRETIX_XALIS_9000_Mapping(this);
        }

        protected override ZENRETIX_Identification CreateIdentity(ZENRETIX_ModbusBasedDevice dev)
        {
            return new ZENRETIX_XALIS_9000_ID(dev);
        }

        public override int MaxAnalogInputs
        {
            get { return 1; }
        }

        protected override ZENRETIX_Input CreateAnalogInput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_XALIS_9000_AI(dev, id);
        }

        public ZENRETIX_XALIS_9000_AI AnalogInput
        {
            get { return (ZENRETIX_XALIS_9000_AI)AnalogInputs[1]; }
        }

        public override int MaxAlarms
        {
            get { return 4; }
        }

        /// <summary>
        /// The XALIS outputs (ZENRETIX_XALIS_1000_AO, the only XALIS output the code has).
        /// </summary>
        public override int MaxAnalogOutputs
        {
            get { return 2; }
        }

        protected override ZENRETIX_AnalogOutput CreateAnalogOutput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_XALIS_1000_AO(dev, id);
        }

        public override bool HasHmi
        {
            get { return true; }
        }

        public override string Manufacturer
        {
            get { return "DrareNo"; }
        }

        public override string ProductDesignation
        {
            get { return "XALIS"; }
        }

        /// <summary>
        /// The XALIS front panel and the XALIS USB link take the places of the ULCOS ones.
        /// </summary>
        public override List<ConfigurationPanel> GetConfigurationPanels()
        {
            List<ConfigurationPanel> panels = base.GetConfigurationPanels();
            ConfigurationPanel.Remove(panels, UlcosHmiPanel.TITLE);
            panels.Add(new XalisHmiPanel());
            panels.Add(new ZENRETIX_ConnectionSelectionPanel(typeof(ZENRETIX_XALIS_USB)));
            return panels;
        }

        public override ZENRETIX_SupervisionPanel NewSupervisionPanel()
        {
            return new SupervisionPanel_Xalis9000(this);
        }

        private string _jit_dongle_name_ = null;

        /// <summary>
        /// The connection is saved by its display name, as the ULCOS devices save their dongle, and
        /// found again in FinalizeXML, once every device of the file is loaded.
        /// </summary>
        protected override void XMLTags(string dstFile, StreamWriter output)
        {
            base.XMLTags(dstFile, output);
            if (Connection != null)
                output.WriteLine("<dongle>{0}</dongle>", SecurityElement.Escape(Connection.DisplayName));
        }

        protected override void XMLTag(string srcFile, XmlReader input)
        {
            if (input.Name == "dongle")
                _jit_dongle_name_ = input.ReadString();
            else
                base.XMLTag(srcFile, input);
        }

        public override void FinalizeXML()
        {
            Connection = (InteractiveStream)DeviceRegistry.FindDeviceByDisplayName(_jit_dongle_name_);
        }
    }
}
