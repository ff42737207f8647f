/*
 * Builds the front-panel block, block id 1, of a device. It holds three settings, each added under
 * its key with a translated label and description: a flag that starts true, a contrast number and
 * a free-text tag that starts empty.
 */
using System;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The front panel of a ZENRETIX device: automatic menu exit, display contrast, tag.
    /// </summary>
    public class ZENRETIX_Hmi : ZENRETIX_FunctionBlock
    {
        public readonly InteractiveBoolean AutoQuitMenusProperty;
        public readonly InteractiveDecimal DisplayContrastProperty;
        public readonly InteractiveString TagProperty;

        public ZENRETIX_Hmi(ZENRETIX_ModbusBasedDevice parent)
            : base(parent, 1, "Hmi", Trad.GetString("ZENRETIX_DISPLAY"))
        {
            AutoQuitMenusProperty = Add("AutoQuitMenus", new InteractiveBoolean(parent, trad.HMIResources(Trad.HMI.AUTOQUITMENUS), false, true), trad.HMIResources(Trad.HMI.AUTOQUITMENUS_DESC));
            // Contrast starts at 5 and is bounded to 0..255.
            DisplayContrastProperty = Add("DisplayContrast", new InteractiveDecimal(parent, trad.HMIResources(Trad.HMI.CONTRAST), false, 5, 0, 255), trad.HMIResources(Trad.HMI.CONTRAST_DESC));
            TagProperty = Add("Tag", new InteractiveString(parent, trad.HMIResources(Trad.HMI.TAG), false, ""), trad.HMIResources(Trad.HMI.TAG_DESC));
        }
    }
}
