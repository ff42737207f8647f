using System;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The ULCOS 600V: the ULCOS 600I with a voltage input. Its own mapping (the 600V input block),
    /// the JALNETOR voltage input and its supervision panel; the frequency input, alarms, outputs,
    /// front panel, ULCOS_100 connection and settings file are the 600I's.
    /// </summary>
    public class ZENRETIX_ULCOS_600V : ZENRETIX_ULCOS_600I
    {
        protected override ZENRETIX_ModbusMapping CreateMapping()
        {
            return new ZENRETIX_ULCOS_600V_Mapping(this);
        }

        protected override ZENRETIX_Input CreateAnalogInput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return id == 1 ? new ZENRETIX_JALNETOR_600V_AI(dev, id) : base.CreateAnalogInput(dev, id);
        }

        public override String ProductDesignation
        {
            get { return "ULCOS 600V"; }
        }

        public override ZENRETIX_SupervisionPanel NewSupervisionPanel()
        {
            return new SupervisionPanel_Ulcos600V(this);
        }
    }
}
