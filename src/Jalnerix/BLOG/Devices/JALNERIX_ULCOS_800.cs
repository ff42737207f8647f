using System.Collections.Generic;
using DrareNo.SETLINE2.Devices;
using DrareNo;

namespace Jalnerix.BLOG.Devices
{
    /// <summary>
    /// ULCOS 800 device branded JALNERIX. Its identity and mapping are the JALNERIX subclasses
    /// rather than the base ones.
    /// </summary>
    public class JALNERIX_ULCOS_800 : DrareNo.SETLINE2.Devices.ZENRETIX_ULCOS_800
    {
        //Identification creation
        protected override ZENRETIX_Identification CreateIdentity(ZENRETIX_ModbusBasedDevice dev)
        {
            return new JALNERIX_ULCOS_800_ID(dev);
        }

        //Mapping creation
        protected override ZENRETIX_ModbusMapping CreateMapping()
        {
            return new JALNERIX_ULCOS_800_Mapping(this);
        }

        //Device description
        public override string Manufacturer
        {
            get { return "JALNERIX"; }
        }

        public override string ProductDesignation
        {
            get { return "JALNERIX ULCOS 800"; }
        }

        public override string ShortProductDesignation
        {
            get { return "JALNERIX ULCOS"; }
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
            DrareNo.SETLINE2.ConfigurationPanel.Remove(panels, ZENRETIX_ConnectionSelectionPanel.TITLE);

            // The replacement panel offers only JALNERIX_ICCUB_Usb connections, which are FTDI
            // devices matching its detection pattern.
            panels.Add(new ZENRETIX_ConnectionSelectionPanel(typeof(JALNERIX_ICCUB_Usb)));

            return panels;
        }
    }
}
