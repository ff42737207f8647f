/*
 * Models one analog output channel that retransmits an input, as an abstract base over
 * ZENRETIX_Output. Each subclass supplies the calibers and the per-caliber scale arrays. The
 * constructor builds the settings with defaults taken from the default caliber, then subscribes
 * CaliberChanged to both updates and writes of the caliber choice. CaliberChanged points every
 * scaled value at the selected caliber's scale column and bounds the writable ones by that
 * caliber's absolute limits. It then calls FixFormattedValueLimits, which fits the input range to
 * the assigned input's displayed range.
 */
using System;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// An analog output retransmitting its input: the input range LowerInput..HigherInput (display
    /// unit of the input) maps onto OutputLowerCaliber..OutputHigherCaliber within the output caliber
    /// (an index into AvailableCalibers), optionally limited, with a fallback value. Live: the output
    /// value and its min/max.
    /// </summary>
    public abstract class ZENRETIX_AnalogOutput : ZENRETIX_Output
    {
        public readonly InteractiveChoice OutputCaliberProperty;
        public readonly ScalableValue OutputLowerCaliberProperty;
        public readonly ScalableValue OutputHigherCaliberProperty;
        public readonly ScalableValue LowerInputProperty;
        public readonly ScalableValue HigherInputProperty;
        public readonly InteractiveBoolean OutputLimitationProperty;
        public readonly ScalableValue LowerOutputLimitProperty;
        public readonly ScalableValue HigherOutputLimitProperty;
        public readonly InteractiveBoolean MemorizeLastValueProperty;
        public readonly ScalableValue FallbackValueProperty;

        public readonly ScalableValue OutputValueProperty;
        public readonly ScalableValue OutputValueMinimumProperty;
        public readonly ScalableValue OutputValueMaximumProperty;

        protected ZENRETIX_AnalogOutput(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id, "Output", string.Format(trad.outputs(Trad.output.OUTPUT_ID), id), Trad.GetString("ZENRETIX_OUTPUT_ASSIGNED_TO"))
        {
            // DefaultOutputCaliber and the Default* values that depend on it are virtual and are
            // read during construction. Overrides therefore run before a subclass's constructor
            // body.
            OutputCaliberProperty = Add("OutputCaliber", new InteractiveChoice(parent, trad.calibers(Trad.caliber.OUTPUT_CALIBER), DefaultOutputCaliber, () => AvailableCalibers), trad.calibers(Trad.caliber.OUTPUT_CALIBER_DESC));
            // The default is given in register units and divided back into the displayed value.
            // For example, a default caliber of 4..20 with a limit scale of 100 gives
            // DefaultLowerCaliber 400, which becomes 4 here.
            OutputLowerCaliberProperty = Add("OutputLowerCaliber", Setting(trad.outputs(Trad.output.CALIBER_LOWER), DefaultLowerCaliber / DefaultScale, OutputCaliberScales), trad.outputs(Trad.output.CALIBER_LOWER_DESC));
            OutputHigherCaliberProperty = Add("OutputHigherCaliber", Setting(trad.outputs(Trad.output.CALIBER_HIGHER), DefaultHigherCaliber / DefaultScale, OutputCaliberScales), trad.outputs(Trad.output.CALIBER_HIGHER_DESC));
            // The input range defaults to 0..100. It has no output scales, since it is in the
            // input's unit.
            LowerInputProperty = Add("LowerInput", Setting(trad.outputs(Trad.output.BOUND_LOWER), 0, null), trad.outputs(Trad.output.BOUND_LOWER_DESC));
            HigherInputProperty = Add("HigherInput", Setting(trad.outputs(Trad.output.BOUND_HIGHER), 100, null), trad.outputs(Trad.output.BOUND_HIGHER_DESC));
            OutputLimitationProperty = Add("OutputLimitation", new InteractiveBoolean(parent, trad.outputs(Trad.output.LIMITATION), false, false), trad.outputs(Trad.output.LIMITATION_DESC));
            // The limits default to the default caliber's absolute bounds rather than its nominal
            // range.
            LowerOutputLimitProperty = Add("LowerOutputLimit", Setting(trad.outputs(Trad.output.LIMITATION_LOWER), DefaultLowestCaliber / DefaultScale, OutputLimitScales), trad.outputs(Trad.output.LIMITATION_LOWER_DESC));
            HigherOutputLimitProperty = Add("HigherOutputLimit", Setting(trad.outputs(Trad.output.LIMITATION_HIGHER), DefaultHighestCaliber / DefaultScale, OutputLimitScales), trad.outputs(Trad.output.LIMITATION_HIGHER_DESC));
            MemorizeLastValueProperty = Add("MemorizeLastValue", new InteractiveBoolean(parent, trad.outputs(Trad.output.RETAINVALUEONRUPTURE), false, false), trad.outputs(Trad.output.RETAINVALUEONRUPTURE_DESC));
            // The fallback defaults to the default caliber's absolute minimum, but is scaled by
            // FallbackValueScales.
            FallbackValueProperty = Add("FallbackValue", Setting(trad.outputs(Trad.output.FALLBACKVALUE), DefaultLowestCaliber / DefaultScale, FallbackValueScales), trad.outputs(Trad.output.FALLBACKVALUE_DESC));

            // The live output value and its minimum and maximum pass true as their first flag and
            // start unbounded. CaliberChanged sets their scale column but sets bounds only on
            // values that are not IsReadOnly.
            OutputValueProperty = new ScalableValue(parent, trad.outputs(Trad.output.OUTPUT_VALUE), true, 0, decimal.MinValue, decimal.MaxValue);
            OutputValueMinimumProperty = new ScalableValue(parent, trad.outputs(Trad.output.OUTPUT_MIN_VALUE), true, 0, decimal.MinValue, decimal.MaxValue);
            OutputValueMaximumProperty = new ScalableValue(parent, trad.outputs(Trad.output.OUTPUT_MAX_VALUE), true, 0, decimal.MinValue, decimal.MaxValue);
            // Subscribing to both events makes the bounds follow the caliber whether it was read
            // from the device or written from here.
            OutputCaliberProperty.PropertyUpdated += delegate { CaliberChanged(); };
            OutputCaliberProperty.PropertyWritten += delegate { CaliberChanged(); };
            // Runs after the caliber events are wired, so a caliber change triggered from here on
            // already refits the bounds.
            Assign();
        }

        private ScalableValue Setting(string name, decimal defaultValue, decimal[] scales)
        {
            // OutputScales is a per-caliber array, or null. ScaleColumn, set in CaliberChanged,
            // picks which entry applies.
            ScalableValue v = new ScalableValue(parentDevice, name, false, defaultValue, decimal.MinValue, decimal.MaxValue);
            v.OutputScales = scales;
            return v;
        }

        public virtual ZENRETIX_Caliber[] AvailableCalibers
        {
            // The base offers no calibers. OutputCaliber then stays null, the defaults come from
            // an empty 0..0 caliber, and CaliberChanged only refits the input range.
            get { return new ZENRETIX_Caliber[0]; }
        }

        public ZENRETIX_Caliber OutputCaliber
        {
            // The readonly field is null until the constructor assigns it, so a call made earlier
            // during construction gets null.
            get { return OutputCaliberProperty != null ? OutputCaliberProperty.Item as ZENRETIX_Caliber : null; }
        }

        public string CaliberUnit
        {
            get { return OutputCaliber != null ? OutputCaliber.Unit : null; }
        }

        /// <summary>
        /// The index of the default caliber in AvailableCalibers; the default output range and
        /// limits are that caliber's bounds and absolute bounds, given below in the units of the
        /// limits' register (the displayed value times DefaultScale, as a device holds them).
        /// </summary>
        protected virtual decimal DefaultOutputCaliber
        {
            get { return 0; }
        }

        private ZENRETIX_Caliber DefaultCaliber
        {
            // An index beyond the list falls back to an empty caliber whose bounds are all 0,
            // which makes every caliber-based default 0.
            get { return DefaultOutputCaliber < AvailableCalibers.Length ? AvailableCalibers[(int)DefaultOutputCaliber] : new ZENRETIX_Caliber("", 0, 0); }
        }

        /// <summary>
        /// The limits' scale at the default caliber.
        /// </summary>
        private decimal DefaultScale
        {
            // Falls back to a scale of 1 when there are no limit scales or the default index is
            // beyond them. The defaults are then taken as displayed values.
            get { return OutputLimitScales != null && DefaultOutputCaliber < OutputLimitScales.Length ? OutputLimitScales[(int)DefaultOutputCaliber] : 1; }
        }

        protected virtual decimal DefaultLowerCaliber
        {
            get { return DefaultCaliber.Minimum * DefaultScale; }
        }

        protected virtual decimal DefaultHigherCaliber
        {
            get { return DefaultCaliber.Maximum * DefaultScale; }
        }

        protected virtual decimal DefaultLowestCaliber
        {
            get { return DefaultCaliber.AbsoluteMinimum * DefaultScale; }
        }

        protected virtual decimal DefaultHighestCaliber
        {
            get { return DefaultCaliber.AbsoluteMaximum * DefaultScale; }
        }

        /// <summary>
        /// The input range's bounds in the input's displayed digits, before its decimals divide them.
        /// </summary>
        protected virtual decimal UnscaledLowestInput
        {
            // With no input assigned, the raw display range defaults to -1999..9999.
            get { return AnalogInput != null ? AnalogInput.RawLowestLimit : -1999; }
        }

        protected virtual decimal UnscaledHighestInput
        {
            get { return AnalogInput != null ? AnalogInput.RawHighestLimit : 9999; }
        }

        /// <summary>
        /// Scales (one per caliber) of the output range, the fallback value and the limits.
        /// </summary>
        protected virtual decimal[] OutputCaliberScales
        {
            get { return null; }
        }

        protected virtual decimal[] FallbackValueScales
        {
            get { return null; }
        }

        protected virtual decimal[] OutputLimitScales
        {
            get { return null; }
        }

        /// <summary>
        /// The output range, limits and fallback lie within the caliber's absolute bounds; the input
        /// range is refit to the input.
        /// </summary>
        protected override void CaliberChanged()
        {
            ZENRETIX_Caliber caliber = OutputCaliber;
            if (caliber != null)
            {
                // The live values are in the list too, so their scale column follows the caliber
                // even though their bounds are not set.
                foreach (ScalableValue v in new ScalableValue[] { OutputLowerCaliberProperty, OutputHigherCaliberProperty, LowerOutputLimitProperty, HigherOutputLimitProperty, FallbackValueProperty, OutputValueProperty, OutputValueMinimumProperty, OutputValueMaximumProperty })
                {
                    // The choice's Value is used as the caliber index, which is the same column
                    // index used in the scale arrays.
                    v.ScaleColumn = (int)OutputCaliberProperty.Value;
                    if (!v.IsReadOnly)
                    {
                        v.Minimum = caliber.AbsoluteMinimum;
                        v.Maximum = caliber.AbsoluteMaximum;
                    }
                }
            }
            // Runs even when no caliber is selected, so the input range is always refit.
            FixFormattedValueLimits();
        }

        /// <summary>
        /// The input range lies within the input's display limits.
        /// </summary>
        public void FixFormattedValueLimits()
        {
            ZENRETIX_Input ai = AnalogInput;
            // The divider is 10 raised to the input's FormattedValueDivider. For example, 1 gives
            // 10, so a raw range of -1999..9999 becomes -199.9..999.9.
            decimal divider = ai != null ? (decimal)Math.Pow(10, ai.FormattedValueDivider) : 1;
            FitToInput(LowerInputProperty, UnscaledLowestInput / divider, UnscaledHighestInput / divider);
            // Both bounds get the same allowed range, and nothing here requires LowerInput to stay
            // below HigherInput.
            FitToInput(HigherInputProperty, UnscaledLowestInput / divider, UnscaledHighestInput / divider);
        }
    }
}
