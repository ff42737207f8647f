using System;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The XALIS 1000: a XALIS 9000 of family 3000 (model "3000P2": one input, four alarm relays,
    /// two analog outputs), on the same registers, with its own input and supervision panel.
    /// </summary>
    public class ZENRETIX_XALIS_1000 : ZENRETIX_XALIS_9000
    {
        protected override ZENRETIX_ModbusMapping CreateMapping()
        {
            return new ZENRETIX_XALIS_1000_Mapping(this);
        }

        protected override ZENRETIX_Identification CreateIdentity(ZENRETIX_ModbusBasedDevice dev)
        {
            return new ZENRETIX_XALIS_1000_ID(dev);
        }

        protected override ZENRETIX_Input CreateAnalogInput(ZENRETIX_ModbusBasedDevice dev, int id)
        {
            return new ZENRETIX_XALIS_1000_AI(dev, id);
        }

        public new ZENRETIX_XALIS_1000_AI AnalogInput
        {
            get { return (ZENRETIX_XALIS_1000_AI)AnalogInputs[1]; }
        }

        public override string ProductDesignation
        {
            get { return "XALIS 1000"; }
        }

        public override ZENRETIX_SupervisionPanel NewSupervisionPanel()
        {
            return new SupervisionPanel_Xalis1000(this);
        }
    }

    /// <summary>
    /// The one XALIS 1000 model.
    /// </summary>
    public class ZENRETIX_XALIS_1000_ID : ZENRETIX_XALIS_9000_ID
    {
        public static readonly new string[] SupportedModels = { "3000P2" };

        public ZENRETIX_XALIS_1000_ID(ZENRETIX_ModbusBasedDevice parent)
            : base(parent)
        {
        }

        public override string[] AvailableModels
        {
            get { return SupportedModels; }
        }

        protected override int DefaultModel
        {
            get { return 0; }
        }

        protected override void ProductModelProperty_PropertyWritten(object sender, EventArgs args)
        {
            ProductFamilyProperty.Update(3000);
            AnalogInputsCountProperty.Update(1);
            AlarmsCountProperty.Update(4);
            AnalogOutputsCountProperty.Update(2);
        }
    }

    /// <summary>
    /// The XALIS 1000 registers: those of the XALIS 9000.
    /// </summary>
    public class ZENRETIX_XALIS_1000_Mapping : ZENRETIX_XALIS_9000_Mapping
    {
        public ZENRETIX_XALIS_1000_Mapping(ZENRETIX_XALIS_1000 dev)
            : base(dev)
        {
        }
    }
}
