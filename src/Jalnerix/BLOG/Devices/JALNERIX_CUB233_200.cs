using System.Collections.Generic;
using DrareNo.SETLINE2.Devices;
using DrareNo.SETLINE2;

namespace Jalnerix.BLOG.Devices
{
    /// <summary>
    /// CUB233.200 device. Its identity and mapping are the JALNERIX subclasses, and connections go
    /// through the ICCUB FTDI transport.
    /// </summary>
    public class JALNERIX_CUB233_200 : DrareNo.SETLINE2.Devices.ZENRETIX_ULCOS_900
    {
        //Identification creation
        protected override ZENRETIX_Identification CreateIdentity(ZENRETIX_ModbusBasedDevice dev)
        {
            return new JALNERIX_CUB233_200_ID(dev);
        }

        //Mapping creation
        protected override ZENRETIX_ModbusMapping CreateMapping()
        {
            return new JALNERIX_CUB233_200_Mapping(this);
        }

        //Device description
        public override string Manufacturer
        {
            get { return "JALNERIX"; }
        }

        public override string ProductDesignation
        {
            get { return "CUB233.200"; }
        }

        public override string ShortProductDesignation
        {
            get { return "CUB233"; }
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

            panels.Add(new ZENRETIX_ConnectionSelectionPanel(typeof(JALNERIX_ICCUB_Usb)));

            return panels;
        }
    }
}
