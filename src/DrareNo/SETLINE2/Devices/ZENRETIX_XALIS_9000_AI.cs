using System;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The input of the XALIS 9000: current, voltage, resistance or millivolts (MeasuredValueType,
    /// an index into AvailableTypes), each type with its caliber choice (CaliberProperties, in the
    /// order of the types); the caliber in use is the one of the type. The measured value becomes
    /// the displayed (formatted) value on 5 digits, -19999 to 99999, with offset (the supervision's
    /// tare lowers it by the value shown), cut-off, filter and a linear, square root or segment
    /// function. No display unit choice: the custom unit text is shown.
    /// </summary>
    public class ZENRETIX_XALIS_9000_AI : ZENRETIX_ScalableInput
    {
        public static readonly ZENRETIX_Input.Types[] SupportedInputTypes = { Types.AI_I, Types.Volt_DC, Types.Resistor, Types.Millivoltmeter };
        public static readonly ZENRETIX_Input.Functions[] SupportedFunctions = { Functions.Linear, Functions.SquareRoot, Functions.Segments };
        public static readonly ZENRETIX_Caliber[][] SupportedCalibers = {
            new[] { new ZENRETIX_Caliber("mA", 0, 20, 0, 22, false), new ZENRETIX_Caliber("mA", 4, 20, 0, 22, false) },
            new[] { new ZENRETIX_Caliber("V", 0, 10, 0, 11, false), new ZENRETIX_Caliber("V", -10, 10, -11, 11, false) },
            new[] { new ZENRETIX_Caliber("Ω", 0, 400), new ZENRETIX_Caliber("Ω", 0, 4000) },
            new[] { new ZENRETIX_Caliber("mV", -100, 100, -110, 110, false), new ZENRETIX_Caliber("mV", 0, 1000, 0, 1100, false) } };

        public readonly InteractiveChoice[] CaliberProperties = new InteractiveChoice[SupportedCalibers.Length];

        public ZENRETIX_XALIS_9000_AI(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            string[] names = { trad.calibers(Trad.caliber.CURRENT_DESC), trad.calibers(Trad.caliber.VOLTAGE_DESC), trad.calibers(Trad.caliber.RESISTANCE), trad.calibers(Trad.caliber.CALIBER) + " mV" };
            for (int i = 0; i < CaliberProperties.Length; i++)
            {
                ZENRETIX_Caliber[] items = SupportedCalibers[i];
                CaliberProperties[i] = Add("Caliber" + i, new InteractiveChoice(parent, names[i], i == 0 ? 1 : 0, () => items), trad.calibers(Trad.caliber.CALIBER_DESC));
                WatchCaliber(CaliberProperties[i]);
            }
            DisplayUnitProperty.IsSupported = false;
            foreach (ScalableValue v in new ScalableValue[] { FormattedValueProperty, FormattedValueMinimumProperty, FormattedValueMaximumProperty, FormattedValueLowerLimitProperty,
                FormattedValueHigherLimitProperty, FormattedValueOffsetProperty, CutOffValueProperty, SimulatedValueProperty })
            {
                v.DecimalsSensitive = true;
            }
            OnCaliberChanged();
        }

        public override Types[] AvailableTypes
        {
            get { return SupportedInputTypes; }
        }

        public override Functions[] AvailableFunctions
        {
            get { return SupportedFunctions; }
        }

        /// <summary>
        /// The caliber choice of the type in use (none while the constructor runs).
        /// </summary>
        private InteractiveChoice CaliberProperty
        {
            get
            {
                int type = MeasuredValueTypeProperty != null ? (int)MeasuredValueTypeProperty.Value : 0;
                return type < CaliberProperties.Length ? CaliberProperties[type] : null;
            }
        }

        public override ZENRETIX_Caliber Caliber
        {
            // While the constructor runs, the default caliber (current, 4..20 mA), as the ULCOS 900 input does.
            get { return CaliberProperty != null ? CaliberProperty.Item as ZENRETIX_Caliber : SupportedCalibers[0][1]; }
        }

        public override int CaliberIndex
        {
            get { return CaliberProperty != null ? (int)CaliberProperty.Value : 0; }
        }

        public override decimal RawLowestLimit
        {
            get { return -19999; }
        }

        public override decimal RawHighestLimit
        {
            get { return 99999; }
        }

        public override decimal DefaultDecimals
        {
            get { return 1; }
        }
    }
}
