/*
 * Defines the hierarchy of input channels. ZENRETIX_Input holds the settings common to every
 * input, and each subclass adds the setting that picks the caliber: a chosen type, then a
 * frequency range, then an alternating caliber, overriding Caliber and CaliberIndex to read it.
 * Each caliber-deciding setting is watched, so any change of it raises CaliberChanged. Its
 * handler, InputCaliberChanged, recomputes the editable bounds and scales from the current caliber
 * and decimals, and the alternating input then narrows the cut-off to its caliber settings. Public
 * setters go through WriteOrUpdate, so they reach the instrument only while the device is online.
 */
using System;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// An input of a ZENRETIX device: the measured value over its caliber (measuring range), turned
    /// into the displayed (formatted) value between the display limits, with offset, cut-off, filter
    /// and decimals, and a simulated value. The device shows the displayed value on 4 digits
    /// (RawLowestLimit..RawHighestLimit), divided by 10^FormattedValueDivider, so the limits' range
    /// follows the decimals. A change of type, caliber or decimals raises CaliberChanged, which sets
    /// the ranges the editors accept (InputCaliberChanged); the leaf classes raise it once at the end
    /// of their constructors.
    /// </summary>
    public abstract class ZENRETIX_Input : ZENRETIX_FunctionBlock
    {
        public enum Types { AI_I, Volt_DC, F_HZ, Frequency, SelfGenerating, Inductive, In_Resistive, In_DC_mV_P4, T_RES, T_mV, STD_RES, MILLIVOLT, RESISTANCE, VOLTAGE, Resistor, Millivoltmeter }
        public enum Functions { Linear, SquareRoot, Segments, FrequencyLimiter, ValueIndicatorWithLimitSwitches, ValueIndicatorWithAlarm }
        public enum Units { Percent, DegreeCelsius, DegreeFahrenheit, Bar, Meter, Liter, Kilogram, Hertz }
        public enum UnitGroup { CURVOLT, DEBIT, DISTANCE, DOSAGE, ENERGY, FORCE, MISCELLANEOUS, PRESSURE, RESISTANCE, SPEED, TEMPERATURE, VOLUME, WEIGHT }

        /// <summary>
        /// A snapshot of Type and Caliber taken when the event is raised.
        /// </summary>
        public class CaliberEventArgs : EventArgs
        {
            public CaliberEventArgs(Types type, ZENRETIX_Caliber caliber)
            {
                Type = type;
                Caliber = caliber;
            }

            public Types Type { get; private set; }
            public ZENRETIX_Caliber Caliber { get; private set; }
        }

        public delegate void CaliberEventDelegate(object sender, CaliberEventArgs args);

        /// <summary>
        /// InputCaliberChanged is subscribed to this event in the constructor; the event is not
        /// raised there, so bounds and scales stay at their construction values until the first
        /// raise.
        /// </summary>
        public event CaliberEventDelegate CaliberChanged;

        /// <summary>
        /// These four live values are never passed to Add; InputCaliberChanged rescales them by
        /// name.
        /// </summary>
        public readonly ScalableValue FormattedValueProperty;
        public readonly ScalableValue FormattedValueMinimumProperty;
        public readonly ScalableValue FormattedValueMaximumProperty;
        public readonly ScalableInputValue MeasuredValueProperty;

        public readonly InteractiveChoice FormattedValueFunctionProperty;
        public readonly InteractiveDecimal FormattedValueDecimalsProperty;
        public readonly ScalableValue MeasuredValueLowerCaliberProperty;
        public readonly ScalableValue MeasuredValueHigherCaliberProperty;
        public readonly ScalableValue FormattedValueLowerLimitProperty;
        public readonly ScalableValue FormattedValueHigherLimitProperty;
        public readonly ScalableValue FormattedValueOffsetProperty;
        public readonly InteractiveBoolean CutOffEnabledProperty;
        public readonly ScalableValue CutOffValueProperty;
        public readonly InteractiveDecimal FormattedValueFilterProperty;
        public readonly InteractiveChoice DisplayUnitProperty;
        public readonly InteractiveString FormattedValueCustomUnitProperty;
        public readonly InteractiveBoolean SimulationEnabledProperty;
        public readonly ScalableValue SimulatedValueProperty;

        protected ZENRETIX_Input(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id, "Input" + id, string.Format(trad.inputs(Trad.input.INPUT_ID), id))
        {
            // Live values start at 0 with bounds from decimal.MinValue to decimal.MaxValue.
            FormattedValueProperty = Live(trad.inputs(Trad.input.FORMATTEDVALUE));
            FormattedValueMinimumProperty = Live(trad.inputs(Trad.input.FORMATTEDVALUE_MIN));
            FormattedValueMaximumProperty = Live(trad.inputs(Trad.input.FORMATTEDVALUE_MAX));
            MeasuredValueProperty = new ScalableInputValue(parent, trad.inputs(Trad.input.MEASUREDVALUE));

            FormattedValueFunctionProperty = Add("FormattedValueFunction", new InteractiveChoice(parent, trad.inputs(Trad.input.FORMATTEDVALUE_FUNCTION), 0, () => AvailableFunctions), trad.inputs(Trad.input.FORMATTEDVALUE_FUNCTION_DESC));
            // Decimals start at DefaultDecimals and range 0..FormattedValueMaxDivider (0..3 here).
            // These virtual defaults are read in this base constructor, before any subclass
            // constructor body runs, so their overrides see subclass fields still unset.
            FormattedValueDecimalsProperty = Add("FormattedValueDecimals", new InteractiveDecimal(parent, trad.displays(Trad.display.DECIMALS), false, DefaultDecimals, 0, FormattedValueMaxDivider), trad.displays(Trad.display.DECIMALS_DESC));
            // For frequency and alternating inputs, Caliber reads a property field that is still
            // null at this point. The base DefaultLowerCaliber and DefaultHigherCaliber therefore
            // give 0 and 100 here, not the range's own limits.
            MeasuredValueLowerCaliberProperty = Add("MeasuredValueLowerCaliber", Setting(trad.calibers(Trad.caliber.CALIBER) + " min", DefaultLowerCaliber), trad.calibers(Trad.caliber.CALIBER_DESC));
            MeasuredValueHigherCaliberProperty = Add("MeasuredValueHigherCaliber", Setting(trad.calibers(Trad.caliber.CALIBER) + " max", DefaultHigherCaliber), trad.calibers(Trad.caliber.CALIBER_DESC));
            FormattedValueLowerLimitProperty = Add("FormattedValueLowerLimit", Setting(trad.inputs(Trad.input.FORMATTEDVALUE_MIN), DefaultLowerLimit), null);
            FormattedValueHigherLimitProperty = Add("FormattedValueHigherLimit", Setting(trad.inputs(Trad.input.FORMATTEDVALUE_MAX), DefaultHigherLimit), null);
            // The offset, cut-off and simulated value start at 0, and like every Setting they are
            // unbounded until InputCaliberChanged runs.
            FormattedValueOffsetProperty = Add("FormattedValueOffset", Setting(trad.inputs(Trad.input.FORMATTEDVALUE_OFFSET), 0), trad.inputs(Trad.input.FORMATTEDVALUE_OFFSET_DESC));
            CutOffEnabledProperty = Add("CutOffEnabled", new InteractiveBoolean(parent, trad.inputs(Trad.input.CUTOFFENABLED), false, false), trad.inputs(Trad.input.CUTOFFENABLED_DESC));
            CutOffValueProperty = Add("CutOffValue", Setting(trad.inputs(Trad.input.FORMATTEDVALUE_CUTOFF), 0), trad.inputs(Trad.input.FORMATTEDVALUE_CUTOFF_DESC));
            FormattedValueFilterProperty = Add("FormattedValueFilter", new InteractiveDecimal(parent, trad.inputs(Trad.input.FORMATTEDVALUE_FILTER), false, 0, 0, 255), trad.inputs(Trad.input.FORMATTEDVALUE_FILTER_DESC));
            DisplayUnitProperty = Add("DisplayUnit", new InteractiveChoice(parent, trad.displays(Trad.display.UNIT_DESC), 0, () => AvailableDisplayUnits), trad.displays(Trad.display.UNIT_DESC));
            FormattedValueCustomUnitProperty = Add("FormattedValueCustomUnit", new InteractiveString(parent, trad.displays(Trad.display.UNIT_CUSTOM), false, ""), trad.displays(Trad.display.UNIT_CUSTOM_DESC));
            SimulationEnabledProperty = Add("SimulationEnabled", new InteractiveBoolean(parent, trad.inputs(Trad.input.SIMULATION_ENABLED), false, false), trad.inputs(Trad.input.SIMULATION_ENABLED_DESC));
            SimulatedValueProperty = Add("SimulatedValue", Setting(trad.inputs(Trad.input.SIMULATEDVALUE), 0), trad.inputs(Trad.input.SIMULATEDVALUE_DESC));

            // This is the one handler the base class adds, and because it is virtual, subclass
            // overrides run through this same subscription.
            CaliberChanged += InputCaliberChanged;
            WatchCaliber(FormattedValueDecimalsProperty);
            FormattedValueFunctionProperty.PropertyUpdated += FormattedValueFunctionProperty_PropertyUpdated;
            // The same handler serves a value read from the device and a value written by the
            // user.
            FormattedValueFunctionProperty.PropertyWritten += FormattedValueFunctionProperty_PropertyUpdated;
            // Cut-off enabled, read or written, toggles whether the cut-off value can be edited.
            CutOffEnabledProperty.PropertyUpdated += delegate { CheckCutOffEnabled(); };
            CutOffEnabledProperty.PropertyWritten += delegate { CheckCutOffEnabled(); };
        }

        /// <summary>
        /// A live value starts at 0 and is unbounded; it is built with the opposite flag to
        /// Setting.
        /// </summary>
        private ScalableValue Live(string name)
        {
            return new ScalableValue(parentDevice, name, true, 0, decimal.MinValue, decimal.MaxValue);
        }

        private ScalableValue Setting(string name, decimal defaultValue)
        {
            // Unbounded at first; InputCaliberChanged sets the real bounds.
            return new ScalableValue(parentDevice, name, false, defaultValue, decimal.MinValue, decimal.MaxValue);
        }

        /// <summary>
        /// Makes a change of the property (read or written) raise CaliberChanged.
        /// </summary>
        protected void WatchCaliber(InteractiveProperty property)
        {
            property.PropertyUpdated += delegate { OnCaliberChanged(); };
            property.PropertyWritten += delegate { OnCaliberChanged(); };
        }

        protected void OnCaliberChanged()
        {
            // Copied to a local so that a handler removed between the test and the call can't
            // leave a null invocation.
            CaliberEventDelegate handler = CaliberChanged;
            if (handler != null)
            {
                // Type and Caliber are read now, so the handlers see the values that caused the
                // change.
                handler(this, new CaliberEventArgs(Type, Caliber));
            }
        }

        /// <summary>
        /// Fits the editable ranges, decimals and scales of the settings to the caliber and decimals.
        /// </summary>
        protected virtual void InputCaliberChanged(object sender, CaliberEventArgs args)
        {
            ZENRETIX_Caliber caliber = Caliber;
            // With no caliber, the two caliber settings keep whatever bounds they had.
            if (caliber != null)
            {
                foreach (ScalableValue v in new ScalableValue[] { MeasuredValueLowerCaliberProperty, MeasuredValueHigherCaliberProperty })
                {
                    v.Minimum = caliber.AbsoluteMinimum;
                    v.Maximum = caliber.AbsoluteMaximum;
                }
            }
            // With 1 decimal: LowestLimit = -1999 / 10 = -199.9, HighestLimit = 9999 / 10 = 999.9,
            // span = 1199.8. The limits, cut-off and simulated value then range -199.9..999.9.
            decimal span = HighestLimit - LowestLimit;
            foreach (ScalableValue v in new ScalableValue[] { FormattedValueLowerLimitProperty, FormattedValueHigherLimitProperty, CutOffValueProperty, SimulatedValueProperty, FormattedValueOffsetProperty })
            {
                // Only the offset is symmetric, ±span, so it can shift a value from one end of the
                // display range to the other: ±1199.8 in the example above.
                v.Minimum = v == FormattedValueOffsetProperty ? -span : LowestLimit;
                v.Maximum = v == FormattedValueOffsetProperty ? span : HighestLimit;
            }
            // Decimals is the same setting that FormattedValueDivider reads.
            int decimals = (int)FormattedValueDecimalsProperty.Value;
            // Properties is cast with as, so non-scalable properties give null, which Rescale
            // skips.
            foreach (InteractiveProperty p in Properties)
            {
                Rescale(p as ScalableValue, decimals);
            }
            // The live values are not in Properties, so they are rescaled by name.
            foreach (ScalableValue v in new ScalableValue[] { FormattedValueProperty, FormattedValueMinimumProperty, FormattedValueMaximumProperty, MeasuredValueProperty })
            {
                Rescale(v, decimals);
            }
            // Run last, so the cut-off value's read-only state again follows the enabled flag
            // after its bounds change.
            CheckCutOffEnabled();
        }

        private void Rescale(ScalableValue v, int decimals)
        {
            if (v != null)
            {
                // The row follows the decimals and the column follows the chosen caliber
                // (CaliberIndex), so both changes reach the value's scale.
                v.ScaleRow = decimals;
                v.ScaleColumn = CaliberIndex;
                // A value sensitive to decimals or resolution shows the chosen decimals; any other
                // shows 3. With decimals 1, a sensitive value shows 1 decimal and the rest show 3.
                v.Decimals = v.DecimalsSensitive || v.ResolutionSensitive ? decimals : 3;
            }
        }

        /// <summary>
        /// Virtual, so subclasses can react to a new function; the base only rechecks the cut-off.
        /// </summary>
        protected virtual void FormattedValueFunctionProperty_PropertyUpdated(object sender, EventArgs e)
        {
            CheckCutOffEnabled();
        }

        /// <summary>
        /// The cut-off value is editable only while the cut-off is enabled.
        /// </summary>
        public void CheckCutOffEnabled()
        {
            CutOffValueProperty.IsReadOnly = !CutOffEnabledProperty.Value;
        }

        /// <summary>
        /// Online the value is written (and sent), offline only updated.
        /// </summary>
        protected void WriteOrUpdate<T>(InteractiveValue<T> property, T value)
        {
            // Online the value goes through Write, so the property's write path runs; offline it
            // only changes locally through Update.
            if (parentDevice.Online)
                property.Write(value);
            else
                property.Update(value);
        }

        /// <summary>
        /// May be null; the code above then leaves the caliber bounds alone and MeasuredUnit gives
        /// null.
        /// </summary>
        public abstract ZENRETIX_Caliber Caliber { get; }

        public virtual int CaliberIndex
        {
            // The scale column used by Rescale; 0 when an input has a single caliber.
            get { return 0; }
        }

        public virtual Types[] AvailableTypes
        {
            get { return new Types[0]; }
        }

        /// <summary>
        /// The one type this input measures; inputs offering several override it.
        /// </summary>
        public virtual Types Type
        {
            // With no available types this gives default(Types), the first enum member AI_I, so
            // ProcessInput is then true.
            get { return AvailableTypes.Length > 0 ? AvailableTypes[0] : default(Types); }
            // The base setter always throws; only ZENRETIX_ScalableInput lets the type change.
            set { throw new UnsupportedFeatureException("input type cannot be changed"); }
        }

        public virtual Functions[] AvailableFunctions
        {
            // Only Linear by default; this list also feeds the function choice.
            get { return new Functions[] { Functions.Linear }; }
        }

        public Functions Function
        {
            // Falls back to Linear whenever the chosen item isn't a Functions value, for instance
            // when it is null.
            get { return FormattedValueFunctionProperty.Item is Functions ? (Functions)FormattedValueFunctionProperty.Item : Functions.Linear; }
        }

        public virtual Units[] AvailableDisplayUnits
        {
            get { return null; }
        }

        public virtual UnitGroup[] AvailableUnitGroups
        {
            get { return null; }
        }

        /// <summary>
        /// The chosen display unit, else the custom unit text.
        /// </summary>
        public virtual string DisplayUnitString
        {
            // A null item means no unit is chosen, and the free text is shown instead.
            get { return DisplayUnitProperty.Item != null ? DisplayUnitProperty.Item.ToString() : FormattedValueCustomUnitProperty.Value; }
        }

        public string MeasuredUnit
        {
            // The unit of the measuring range, taken from the caliber; null without one.
            get { return Caliber != null ? Caliber.Unit : null; }
        }

        /// <summary>
        /// A current or voltage signal, whose displayed value is scaled by the user.
        /// </summary>
        public virtual bool ProcessInput
        {
            // Follows Type, so for a scalable input it changes with the chosen type.
            get { return Type == Types.AI_I || Type == Types.Volt_DC; }
        }

        public virtual bool IsRuptureSupported
        {
            get { return true; }
        }

        public bool SimulationEnabled
        {
            get { return SimulationEnabledProperty.Value; }
            set { WriteOrUpdate(SimulationEnabledProperty, value); }
        }

        public decimal LowerCaliber
        {
            get { return MeasuredValueLowerCaliberProperty.Value; }
            set { WriteOrUpdate(MeasuredValueLowerCaliberProperty, value); }
        }

        public decimal HigherCaliber
        {
            get { return MeasuredValueHigherCaliberProperty.Value; }
            set { WriteOrUpdate(MeasuredValueHigherCaliberProperty, value); }
        }

        public decimal Offset
        {
            get { return FormattedValueOffsetProperty.Value; }
            set { WriteOrUpdate(FormattedValueOffsetProperty, value); }
        }

        /// <summary>
        /// What the device reports instead of a value on a sensor break, above or below its range.
        /// </summary>
        public virtual float RuptureIndication
        {
            // By default a sensor break shows as NaN, overflow as positive infinity and underflow
            // as negative infinity.
            get { return float.NaN; }
        }

        public virtual float OverflowIndication
        {
            get { return float.PositiveInfinity; }
        }

        public virtual float UnderflowIndication
        {
            get { return float.NegativeInfinity; }
        }

        public virtual decimal DefaultLowerCaliber
        {
            // The caliber settings' defaults come from Caliber, or 0 and 100 when it is null.
            get { return Caliber != null ? Caliber.Minimum : 0; }
        }

        public virtual decimal DefaultHigherCaliber
        {
            get { return Caliber != null ? Caliber.Maximum : 100; }
        }

        public virtual decimal DefaultLowerLimit
        {
            // The display limits default to 0..100, independent of the caliber.
            get { return 0; }
        }

        public virtual decimal DefaultHigherLimit
        {
            get { return 100; }
        }

        public virtual decimal DefaultDecimals
        {
            get { return 0; }
        }

        /// <summary>
        /// The power of ten dividing the displayed digits: the decimals.
        /// </summary>
        public virtual int FormattedValueDivider
        {
            // The decimals setting is cast to int, so the divider is a whole power of ten.
            get { return (int)FormattedValueDecimalsProperty.Value; }
            set { WriteOrUpdate(FormattedValueDecimalsProperty, value); }
        }

        public virtual int FormattedValueMaxDivider
        {
            // Also the upper bound of the decimals setting, set in the constructor.
            get { return 3; }
        }

        public virtual decimal RawLowestLimit
        {
            // The displayed range in raw digits, before division by the decimals.
            get { return -1999; }
        }

        public virtual decimal RawHighestLimit
        {
            get { return 9999; }
        }

        public virtual decimal LowestLimit
        {
            // Math.Pow returns a double, which is cast to decimal; for 0..3 decimals the divisor
            // is exactly 1, 10, 100 or 1000. With 3 decimals, -1999 / 1000 = -1.999.
            get { return RawLowestLimit / (decimal)Math.Pow(10, FormattedValueDivider); }
        }

        public virtual decimal HighestLimit
        {
            // With 3 decimals, 9999 / 1000 = 9.999.
            get { return RawHighestLimit / (decimal)Math.Pow(10, FormattedValueDivider); }
        }
    }

    /// <summary>
    /// An input whose type (MeasuredValueTypeProperty, an index into AvailableTypes) is chosen, with
    /// a resolution setting and a segment linearisation table.
    /// </summary>
    public abstract class ZENRETIX_ScalableInput : ZENRETIX_Input
    {
        /// <summary>
        /// Holds an index into AvailableTypes; Type turns it back into a Types value.
        /// </summary>
        public readonly InteractiveChoice MeasuredValueTypeProperty;
        public readonly InteractiveBoolean FormattedValueResolutionProperty;
        public readonly ZENRETIX_InputTable ProcessInputSegmentsProperty;

        protected ZENRETIX_ScalableInput(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            MeasuredValueTypeProperty = Add("MeasuredValueType", new InteractiveChoice(parent, trad.inputs(Trad.input.TYPE), 0, () => AvailableTypes), trad.inputs(Trad.input.TYPE_DESC));
            FormattedValueResolutionProperty = Add("FormattedValueResolution", new InteractiveBoolean(parent, trad.inputs(Trad.input.RESOLUTION), false, false), trad.inputs(Trad.input.RESOLUTION_DESC));
            ProcessInputSegmentsProperty = Add("ProcessInputSegments", new ZENRETIX_InputTable(parent, trad.inputs(Trad.input.PROCESSINPUTSEGMENTS)), trad.inputs(Trad.input.PROCESSINPUTSEGMENTS_DESC));
            // A new type raises CaliberChanged, so bounds and scales follow the type.
            WatchCaliber(MeasuredValueTypeProperty);
        }

        public override Types Type
        {
            // The field is still null while the base constructor runs; then, or when the item
            // isn't a Types, the base rule applies.
            get { return MeasuredValueTypeProperty != null && MeasuredValueTypeProperty.Item is Types ? (Types)MeasuredValueTypeProperty.Item : base.Type; }
            set
            {
                // With AvailableTypes {AI_I, Volt_DC}, setting Volt_DC stores index 1, and setting
                // T_RES finds -1 and throws.
                int index = Array.IndexOf(AvailableTypes, value);
                if (index < 0)
                    throw new UnsupportedFeatureException("input type not supported: " + value);
                // The index is stored, not the enum value, through WriteOrUpdate.
                WriteOrUpdate(MeasuredValueTypeProperty, index);
            }
        }
    }

    /// <summary>
    /// An input whose caliber is one of AvailableFrequencyRanges.
    /// </summary>
    public abstract class ZENRETIX_FrequencyInput : ZENRETIX_ScalableInput
    {
        public readonly InteractiveChoice FrequencyRangeProperty;

        protected ZENRETIX_FrequencyInput(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            // The chosen range starts at index DefaultFrequencyRange, and the options come from
            // AvailableFrequencyRanges each time they are asked for.
            FrequencyRangeProperty = Add("FrequencyRange", new InteractiveChoice(parent, trad.inputs(Trad.input.FREQUENCYRANGE), DefaultFrequencyRange, () => AvailableFrequencyRanges), trad.inputs(Trad.input.FREQUENCYRANGE_DESC));
            // A new range raises CaliberChanged, which resets bounds and the scale column.
            WatchCaliber(FrequencyRangeProperty);
        }

        protected virtual decimal DefaultFrequencyRange
        {
            get { return 0; }
        }

        public virtual ZENRETIX_Caliber[] AvailableFrequencyRanges
        {
            get { return new ZENRETIX_Caliber[0]; }
        }

        public ZENRETIX_Caliber FrequencyRange
        {
            // Null before the field is assigned, and when the chosen item isn't a caliber.
            get { return FrequencyRangeProperty != null ? FrequencyRangeProperty.Item as ZENRETIX_Caliber : null; }
        }

        public override ZENRETIX_Caliber Caliber
        {
            get { return FrequencyRange; }
        }

        public override int CaliberIndex
        {
            // The chosen index is the scale column; with the third range chosen it is 2.
            get { return FrequencyRangeProperty != null ? (int)FrequencyRangeProperty.Value : 0; }
        }
    }

    /// <summary>
    /// An alternating current or voltage input: its caliber is one of AvailableInputCalibers, the
    /// signal may come through an external transformer.
    /// </summary>
    public abstract class ZENRETIX_AlternatingInput : ZENRETIX_FrequencyInput
    {
        public readonly InteractiveChoice InputCaliberProperty;
        public readonly InteractiveBoolean HasExternalTransformerProperty;

        protected ZENRETIX_AlternatingInput(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            // Starts at index DefaultInputCaliber, with its options from AvailableInputCalibers.
            InputCaliberProperty = Add("InputCaliber", new InteractiveChoice(parent, trad.alternatingInputLabels(Trad.alternatingInput.INPUTCALIBER), DefaultInputCaliber, () => AvailableInputCalibers), trad.calibers(Trad.caliber.CALIBER_DESC));
            HasExternalTransformerProperty = Add("HasExternalTransformer", new InteractiveBoolean(parent, trad.inputs(Trad.input.HASTRANSFORMER), false, false), trad.inputs(Trad.input.HASTRANSFORMER_DESC));
            WatchCaliber(InputCaliberProperty);
            // Adding or removing the transformer also raises CaliberChanged.
            WatchCaliber(HasExternalTransformerProperty);
        }

        public virtual ZENRETIX_Caliber[] AvailableInputCalibers
        {
            get { return new ZENRETIX_Caliber[0]; }
        }

        public virtual decimal DefaultInputCaliber
        {
            get { return 0; }
        }

        public ZENRETIX_Caliber InputCaliber
        {
            get { return InputCaliberProperty != null ? InputCaliberProperty.Item as ZENRETIX_Caliber : null; }
        }

        public bool HasTransformer
        {
            get { return HasExternalTransformerProperty.Value; }
        }

        public override ZENRETIX_Caliber Caliber
        {
            // Overrides the frequency range: here the caliber and its index come from the input
            // caliber, while the frequency range stays watched.
            get { return InputCaliber; }
        }

        public override int CaliberIndex
        {
            // Null before assignment gives 0; otherwise the chosen caliber index is the scale
            // column.
            get { return InputCaliberProperty != null ? (int)InputCaliberProperty.Value : 0; }
        }

        /// <summary>
        /// True when the cut-off removes the values below it (the default), false when above.
        /// </summary>
        protected virtual bool CutOffOrientation
        {
            get { return true; }
        }

        /// <summary>
        /// The cut-off lies within the measuring range.
        /// </summary>
        protected virtual void UpdateCutOffMinMax()
        {
            // Uses the current caliber settings, not the caliber's absolute limits. With caliber
            // settings 0..5, the cut-off ranges 0..5 instead of the display limits.
            CutOffValueProperty.Minimum = LowerCaliber;
            CutOffValueProperty.Maximum = HigherCaliber;
        }

        protected override void InputCaliberChanged(object sender, CaliberEventArgs args)
        {
            // The base runs first and sets the cut-off to the display limits; the call after it
            // narrows them. In the other order the base would undo the narrowing.
            base.InputCaliberChanged(sender, args);
            UpdateCutOffMinMax();
        }
    }
}
