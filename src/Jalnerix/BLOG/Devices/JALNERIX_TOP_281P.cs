using System.Collections.Generic;
using DrareNo.SETLINE2.Devices;
using DrareNo.SETLINE2;

namespace Jalnerix.BLOG.Devices
{
    /// <summary>
    /// TOP 281P device, built like the CUB233.200 on the ULCOS 900: its own identity (model
    /// "281P") and the ICCUB FTDI transport. No detection returns it: it is made offline from the
    /// model chooser, edited, saved and loaded.
    /// </summary>
    public class JALNERIX_TOP_281P : ZENRETIX_ULCOS_900
    {
        protected override ZENRETIX_Identification CreateIdentity(ZENRETIX_ModbusBasedDevice dev)
        {
            return new JALNERIX_TOP_281P_ID(dev);
        }

        public override string Manufacturer
        {
            get { return "JALNERIX"; }
        }

        public override string ProductDesignation
        {
            get { return "TOP 281P"; }
        }

        public override string ShortProductDesignation
        {
            get { return "TOP"; }
        }

        public override List<ConfigurationPanel> GetConfigurationPanels()
        {
            List<ConfigurationPanel> panels = base.GetConfigurationPanels();
            ConfigurationPanel.Remove(panels, ZENRETIX_ConnectionSelectionPanel.TITLE);
            panels.Add(new ZENRETIX_ConnectionSelectionPanel(typeof(JALNERIX_ICCUB_Usb)));
            return panels;
        }
    }
}
