/*
 * Supplies the CUBIX model list and, once a model is written, sets the family and the input, alarm
 * and output counts from public tables indexed by the model's position in SupportedModels.
 */
using System;

namespace Jalnerix.BLOG.Devices
{
    public class JALNERIX_CUBIX_ID : DrareNo.SETLINE2.Devices.ZENRETIX_XALIS_9000_ID
    {
        public JALNERIX_CUBIX_ID(DrareNo.SETLINE2.Devices.ZENRETIX_ModbusBasedDevice parent) : base(parent)
        {
        }
        public override String[] AvailableModels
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
            // Model "V1" at index 0 gives family 9200, one analog input, two alarms and one analog
            // output.
            ProductFamilyProperty.Update(Familly[modelIndex]);

            AnalogInputsCountProperty.Update(ModelAnalogInputsCount[modelIndex]);
            AlarmsCountProperty.Update(ModelRelaysCount[modelIndex]);
            AnalogOutputsCountProperty.Update(ModelAnalogOutputsCount[modelIndex]);
        }

        //Those tables are indexed by model index
        public static readonly string[] SupportedModels = { "V1" };

        /// <summary>
        /// These public tables need one entry per SupportedModels entry so the lookups above stay
        /// in range.
        /// </summary>
        public static readonly int[] ModelAnalogInputsCount = { 1 };
        public static readonly int[] ModelRelaysCount = { 2 };
        public static readonly int[] ModelAnalogOutputsCount = { 1 };
        public static readonly int[] Familly = { 9200 };
        public static readonly int[] ModelType = { 9200 };
    }
}
