/*
 * Supplies the CUB233.200 model list and, once a model is written, sets the family and channel
 * counts from tables indexed by that model's position in SupportedModels.
 */
using System;

namespace Jalnerix.BLOG.Devices
{
    public class JALNERIX_CUB233_200_ID : DrareNo.SETLINE2.Devices.ZENRETIX_ULCOS_900_ID
    {
        public JALNERIX_CUB233_200_ID(DrareNo.SETLINE2.Devices.ZENRETIX_ModbusBasedDevice parent) : base(parent)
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
            int modelIndex = ProductModelProperty.Index;
            // The single model ".200" sits at index 0, so this sets family 920, two alarms and two
            // analog outputs, with analog inputs fixed at one.
            ProductFamilyProperty.Update(Familly[modelIndex]);

            AnalogInputsCountProperty.Update(1);
            AlarmsCountProperty.Update(ModelRelaysCount[modelIndex]);
            AnalogOutputsCountProperty.Update(ModelAnalogOutputsCount[modelIndex]);
        }

        //Those tables are indexed by model index
        public static readonly string[] SupportedModels = { ".200" };

        /// <summary>
        /// Each table needs one entry per SupportedModels entry, or the lookups above go out of
        /// range.
        /// </summary>
        private readonly int[] ModelRelaysCount = { 2 };
        private readonly int[] ModelAnalogOutputsCount = { 2 };
        private readonly int[] Familly = { 920 };
    }
}
