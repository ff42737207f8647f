using System;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Identity of the ULCOS 600I and 600V. A model is the family, the input letter (I for
    /// current, V for voltage) and the number of analog outputs, as the mappings and the detection
    /// build it from the identity block: family 620 has two relays, family 600 none. The tables run
    /// parallel to the model lists by index; the last model is the default.
    /// </summary>
    public class ZENRETIX_ULCOS_600I_ID : ZENRETIX_Identification
    {
        public static readonly string[] SupportedModels = { "620I0", "600I1", "620I2" };
        public static readonly string[] SupportedVoltageModels = { "620V0", "600V1", "620V2" };
        private static readonly int[] ModelRelaysCount = { 2, 0, 2 };
        private static readonly int[] ModelAnalogOutputsCount = { 0, 1, 2 };
        private static readonly int[] Family = { 620, 600, 620 };

        public ZENRETIX_ULCOS_600I_ID(ZENRETIX_ModbusBasedDevice parent)
            : base(parent)
        {
            ProductModelProperty.DefaultIndex = 2;
            ProductModelProperty.Write(2);
            Remove(CommentProperty);
        }

        public override void Reset()
        {
            base.Reset();
            ProductModelProperty.OnPropertyWritten();
        }

        public override string[] AvailableModels
        {
            get { return parentDevice is ZENRETIX_ULCOS_600V ? SupportedVoltageModels : SupportedModels; }
        }

        protected override void ProductModelProperty_PropertyWritten(object sender, EventArgs args)
        {
            int index = ProductModelProperty.Index;
            ProductFamilyProperty.Update(Family[index]);
            // the current (or voltage) input and the frequency input
            AnalogInputsCountProperty.Update(2);
            AlarmsCountProperty.Update(ModelRelaysCount[index]);
            AnalogOutputsCountProperty.Update(ModelAnalogOutputsCount[index]);
        }

        protected override void AnalogOutputsCountProperty_PropertyUpdated(object sender, EventArgs args)
        {
        }

        protected override void DiscreteOutputsCountProperty_PropertyUpdated(object sender, EventArgs args)
        {
        }
    }
}
