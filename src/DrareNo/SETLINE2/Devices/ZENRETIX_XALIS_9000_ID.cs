using System;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Who a XALIS 9000 is. The model is "{family}P{analog outputs}" (the form the XALIS firmware
    /// files name, 9xxx[UP]n); the tables run parallel to SupportedModels. ModelType holds the
    /// product types of the family, which the detection checks (IsKnownModelType).
    /// </summary>
    public class ZENRETIX_XALIS_9000_ID : ZENRETIX_Identification
    {
        public static readonly string[] SupportedModels = { "9200P0", "9200P1", "9200P2" };
        public static readonly int[] ModelRelaysCount = { 4, 2, 4 };
        public static readonly int[] ModelAnalogOutputsCount = { 0, 1, 2 };
        public static readonly int[] Familly = { 9200, 9200, 9200 };
        public static readonly int[] ModelType = { 9200 };

        public ZENRETIX_XALIS_9000_ID(ZENRETIX_ModbusBasedDevice parent)
            : base(parent)
        {
            // Writing the default model sets the family and the counts already at construction.
            ProductModelProperty.DefaultIndex = DefaultModel;
            ProductModelProperty.Write(DefaultModel);
            ProductModelProperty.OnPropertyWritten();
        }

        public override void Reset()
        {
            base.Reset();
            ProductModelProperty.OnPropertyWritten();
        }

        /// <summary>
        /// The index of the default model: the last, the one with the most outputs.
        /// </summary>
        protected virtual int DefaultModel
        {
            get { return 2; }
        }

        public override string[] AvailableModels
        {
            get { return SupportedModels; }
        }

        protected override void ProductModelProperty_PropertyWritten(object sender, EventArgs args)
        {
            int modelIndex = ProductModelProperty.Index;
            ProductFamilyProperty.Update(Familly[modelIndex]);
            AnalogInputsCountProperty.Update(1);
            AlarmsCountProperty.Update(ModelRelaysCount[modelIndex]);
            AnalogOutputsCountProperty.Update(ModelAnalogOutputsCount[modelIndex]);
        }

        /// <summary>
        /// True when type (bytes 4-5 of the identity block) is a XALIS 9000 product type.
        /// </summary>
        public static bool IsKnownModelType(ushort type)
        {
            return Array.IndexOf(ModelType, (int)type) >= 0;
        }
    }
}
