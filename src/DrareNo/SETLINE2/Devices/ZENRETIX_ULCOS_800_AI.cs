/*
 * Configures one input channel of a frequency-measuring device. The constructor marks unit
 * properties as unsupported, flags several properties as depending on the decimals setting, gives
 * each value property a scale grid and bounds the formatted value to -1999..9999. Static arrays
 * list the input types, functions and three frequency ranges offered. The displayed format comes
 * from the decimals property: the divider is 3 minus the decimals, and the limits are the raw
 * limits divided by 10 to the divider. When the caliber or the function changes, handlers reapply
 * these flags and make the limit properties read-only under the alarm function.
 */
using System;
	using DrareNo.SETLINE2;


namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// Analog-Eingangskanal des DLCOS 800.
	/// </summary>
	public class ZENRETIX_ULCOS_800_AI : ZENRETIX_FrequencyInput
	{
		private readonly ZENRETIX_ULCOS_800_ID identity;

		#region constructors, destructors

		/// <summary>
		/// Erstellt einen neuen Eingangskanal.
		/// </summary>
		/// <param name="parent">Das Basisgerät</param>
		/// <param name="id">Die EingangskanalID</param>
		public ZENRETIX_ULCOS_800_AI (ZENRETIX_ModbusBasedDevice parent, int id)
			: base (parent, id)
		{
			// This is null when the parent identity is not an ZENRETIX_ULCOS_800_ID.
			identity = parent.Identity as ZENRETIX_ULCOS_800_ID;
			// No display or custom units are offered, matching AvailableDisplayUnits and
			// DisplayUnitString returning null.
			DisplayUnitProperty.IsSupported = false;
			FormattedValueCustomUnitProperty.IsSupported = false;
			// InputCaliberChanged sets these same decimals flags again before it calls the base
			// handler.
			SimulatedValueProperty.DecimalsSensitive = true;
			FormattedValueLowerLimitProperty.DecimalsSensitive = true;
			FormattedValueHigherLimitProperty.DecimalsSensitive = true;
			CutOffValueProperty.DecimalsSensitive = true;
			FormattedValueOffsetProperty.DecimalsSensitive = true;
			// Every cell of this grid holds 1000, and every cell of the grids below holds 1, so
			// the factor stays the same whichever row and column are picked.
			MeasuredValueProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1000m, 1000m, 1000m },
				{ 1000m, 1000m, 1000m },
				{ 1000m, 1000m, 1000m }
			};
			MeasuredValueLowerCaliberProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m }
			};
			MeasuredValueHigherCaliberProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m }
			};

			FormattedValueProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m }
			};
			FormattedValueMinimumProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m }
			};
			FormattedValueMaximumProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m }
			};
			FormattedValueLowerLimitProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m }
			};
			FormattedValueHigherLimitProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m }
			};
			FormattedValueOffsetProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m }
			};
			SimulatedValueProperty.ScalesGrid = new decimal[3,3]
			{
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m },
				{ 1m, 1m, 1m }
			};
			// These bounds equal RawLowestLimit and RawHighestLimit.
			FormattedValueProperty.Minimum = ((decimal)(-1999));
			FormattedValueProperty.Maximum = ((decimal)(9999));
			// Runs the decimals update only after all flags, grids and bounds above are set.
			FormattedValueDecimalsProperty.OnPropertyUpdated ();
		}

		#endregion

		public static readonly ZENRETIX_Input.Types[] SupportedInputTypes = { ZENRETIX_Input.Types.Frequency, ZENRETIX_Input.Types.SelfGenerating, ZENRETIX_Input.Types.Inductive };
		public static readonly ZENRETIX_Input.Functions[] SupportedFunctions = { ZENRETIX_Input.Functions.FrequencyLimiter, ZENRETIX_Input.Functions.ValueIndicatorWithLimitSwitches, ZENRETIX_Input.Functions.ValueIndicatorWithAlarm };

		public static readonly ZENRETIX_Caliber F_1k = new ZENRETIX_Caliber ("1 KHz", "KHz", (decimal)0, (decimal)1, false);
		public static readonly ZENRETIX_Caliber F_10k = new ZENRETIX_Caliber ("10 KHz", "KHz", (decimal)0, (decimal)10, false);
		public static readonly ZENRETIX_Caliber F_100k = new ZENRETIX_Caliber ("100 KHz", "KHz", (decimal)0, (decimal)100, false);
		/// <summary>
		/// The order matters: DefaultFrequencyRange returns index 2, which is F_100k.
		/// </summary>
		public static readonly ZENRETIX_Caliber[] SupportedFrequencyRanges = { F_1k, F_10k, F_100k };

		/// <summary>
		/// An index into SupportedFrequencyRanges, not a frequency value.
		/// </summary>
		protected override decimal DefaultFrequencyRange { get { return 2 /*F_100k*/; } }

		public override decimal DefaultLowerCaliber { get { return (decimal)0; } }

		public override decimal DefaultHigherCaliber { get { return (decimal)100; } }

		public override ZENRETIX_Input.Types[] AvailableTypes { get { return SupportedInputTypes; } }

		public override ZENRETIX_Caliber[] AvailableFrequencyRanges { get { return SupportedFrequencyRanges; } }

		private void FixResolutionEnabled ()
		{
		}

		public override ZENRETIX_Input.Functions[] AvailableFunctions { get { return SupportedFunctions; } }

		protected override void FormattedValueFunctionProperty_PropertyUpdated(object sender, EventArgs e)
		{
			// The base runs first so that Function already holds the new choice when the limit
			// properties' read-only state is recomputed.
			base.FormattedValueFunctionProperty_PropertyUpdated (sender, e);
			FixFormattedValueBoundariesEditable ();
		}

		#region The value format: decimals, dividers, limits

		/// <summary>
		/// Gibt den aktuellen Teiler für die angezeigte Formatierung an.
		/// Dieser Wert wird sowohl mit formatierten Grenzen (vgl. LowestLimit, HighestLimit) als auch mit formatierten
		/// Werten der Eingangskanaleigenschaften (vgl. FormattedValueMinimumProperty usw) verrechnet. Falls dieser Wert
		/// zwei ist, wird die Grenze von 9999 also als 99,99 dargestellt...
		/// </summary>
		public override int FormattedValueDivider
		{
			// The divider counts the digits the display shifts. For example, 1 decimal gives a
			// divider of 2.
			get { return (int) ((decimal) 3 - FormattedValueDecimalsProperty.Value); }
			set
			{
				// Accepts 0 to 3 and stores the matching decimals. For example, a divider of 0
				// stores 3 decimals, and a divider of 3 stores 0.
				if (value < 0 || value > 3)
					throw new ArgumentException ("out of range");
				WriteOrUpdate (FormattedValueDecimalsProperty, 3-value);
			}
		}

		public override int FormattedValueMaxDivider { get { return 3; } }

		public override decimal DefaultDecimals { get { return (decimal) 3; } }

		public override decimal RawLowestLimit { get { return (decimal) (-1999); } }

		public override decimal RawHighestLimit { get { return (decimal) (9999); } }

		/// <summary>
		/// Math.Pow works in double and the result is cast to decimal. With a divider of 2, the
		/// limits become -19.99 and 99.99.
		/// </summary>
		public override decimal LowestLimit { get { return RawLowestLimit / (decimal) Math.Pow (10, FormattedValueDivider); } }

		public override decimal HighestLimit { get { return RawHighestLimit / (decimal) Math.Pow (10, FormattedValueDivider); } }

		#endregion

		#region Units

		/// <summary>
		/// Null rather than an empty array.
		/// </summary>
		public override ZENRETIX_Input.Units[] AvailableDisplayUnits { get { return null; } }

		public override string DisplayUnitString { get { return null; } }

		protected override void InputCaliberChanged(object sender, ZENRETIX_Input.CaliberEventArgs args)
		{
			// These flags are set before the base handler runs.
			SimulatedValueProperty.DecimalsSensitive = true;
			SimulatedValueProperty.ResolutionSensitive = false;
			FormattedValueLowerLimitProperty.DecimalsSensitive = true;
			FormattedValueHigherLimitProperty.DecimalsSensitive = true;
			FormattedValueOffsetProperty.DecimalsSensitive = true;
			CutOffValueProperty.DecimalsSensitive = true;

			base.InputCaliberChanged (sender, args);

			// Applied after the base call, so these settings take effect after whatever the base
			// handler sets.
			FormattedValueFunctionProperty.IsSupported = true;

			FormattedValueDecimalsProperty.IsReadOnly = false;
			FixResolutionEnabled ();
			FixFormattedValueBoundariesEditable ();
			CheckCutOffEnabled ();
		}

		private void FixFormattedValueBoundariesEditable ()
		{
			// Only the alarm function locks both limits; the frequency limiter and the
			// limit-switch indicator keep them editable.
			FormattedValueLowerLimitProperty.IsReadOnly = (Function == ZENRETIX_Input.Functions.ValueIndicatorWithAlarm);
			FormattedValueHigherLimitProperty.IsReadOnly = (Function == ZENRETIX_Input.Functions.ValueIndicatorWithAlarm);
		}

		public override ZENRETIX_Input.UnitGroup[] AvailableUnitGroups { get { return null; } }

		#endregion
	}
}
