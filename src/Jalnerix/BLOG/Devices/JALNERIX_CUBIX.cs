using System.Collections.Generic;
using System.Linq;
using DrareNo.SETLINE2.Devices;
using DrareNo.SETLINE2;

namespace Jalnerix.BLOG.Devices
{
    // This class uses detection information from CUBIXUsb and 
    // completed it with Modbus TCP/Serial information, expose
    // application usage's properties, such as AnalogInput1, etc...
    public class JALNERIX_CUBIX : DrareNo.SETLINE2.Devices.ZENRETIX_XALIS_9000
    {
        //Identification creation
        protected override ZENRETIX_Identification CreateIdentity(ZENRETIX_ModbusBasedDevice dev)
        {
            // The JALNERIX identity carries the CUBIX model tables, and the JALNERIX mapping
            // decodes the identity region.
            return new JALNERIX_CUBIX_ID(dev);
        }

        //Mapping creation
        protected override ZENRETIX_ModbusMapping CreateMapping()
        {
            return new JALNERIX_CUBIX_Mapping(this);
        }

        //Device description
        public override string Manufacturer
        {
            get { return "JALNERIX"; }
        }

        public override string ProductDesignation
        {
            get { return "CUBIX"; }
        }

        public override string ShortProductDesignation
        {
            get { return "CUBIX"; }
        }
        //====================================================
        // Configuration panel definition
        // We are passing our USB transport channel to the generic panel
        public override List<DrareNo.SETLINE2.ConfigurationPanel> GetConfigurationPanels()
        {
            // Remove runs before Add, so removing by this title cannot take out the panel added
            // below.
            List<DrareNo.SETLINE2.ConfigurationPanel> panels = base.GetConfigurationPanels();
            // Replacing the inherited connection panel
            ConfigurationPanel.Remove(panels, ZENRETIX_ConnectionSelectionPanel.TITLE);

            // Only libusb CUBIX transports are offered here. The CUB233 and ULCOS devices use the
            // ICCUB FTDI transport instead.
            panels.Add(new ZENRETIX_ConnectionSelectionPanel(typeof(JALNERIX_CUBIX_Usb)));

            return panels;
        }
    }
}
