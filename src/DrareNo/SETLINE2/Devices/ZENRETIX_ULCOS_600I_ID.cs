using System;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Identity of the ULCOS 600I and 600V: the ULCOS 900 one (models by index: no output and two
    /// relays, one output, two outputs and two relays; the last is the default) with the 600 models
    /// and inputs. A model is the family, the input letter (I for current, V for voltage) and the
    /// number of analog outputs, as the mappings and the detection build it from the identity block.
    /// </summary>
    public class ZENRETIX_ULCOS_600I_ID : ZENRETIX_ULCOS_900_ID
    {
        public static readonly new string[] SupportedModels = { "620I0", "600I1", "620I2" };
        public static readonly string[] SupportedVoltageModels = { "620V0", "600V1", "620V2" };

        public ZENRETIX_ULCOS_600I_ID(ZENRETIX_ModbusBasedDevice parent)
            : base(parent)
        {
        }

        public override string[] AvailableModels
        {
            get { return parentDevice is ZENRETIX_ULCOS_600V ? SupportedVoltageModels : SupportedModels; }
        }

        protected override void ProductModelProperty_PropertyWritten(object sender, EventArgs args)
        {
            base.ProductModelProperty_PropertyWritten(sender, args);
            ProductFamilyProperty.Update(int.Parse(ProductModel.Substring(0, 3)));
            // the current (or voltage) input and the frequency input
            AnalogInputsCountProperty.Update(2);
        }
    }
}
