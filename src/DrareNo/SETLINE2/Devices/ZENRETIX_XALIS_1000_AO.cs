/*
 * Configures one analog output channel, identified by id, of a Modbus-based device, on top of
 * ZENRETIX_AnalogOutput. The constructor attaches shared static scale arrays to the output
 * properties and fixed scale tables to the lower and higher input properties. The overridden
 * members supply the input bounds, caliber defaults and the caliber list for the channel. After an
 * input is attached, a resolution change on a scalable input triggers FixFormattedValueLimits, and
 * a caliber change resets the decimal sensitivity of both input bounds before the base handling
 * runs.
 */
using System;

namespace DrareNo.SETLINE2.Devices
{
    public partial class ZENRETIX_XALIS_1000_AO : ZENRETIX_AnalogOutput
    {
        #region CONSTRUCTOR

        public ZENRETIX_XALIS_1000_AO(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            InputAssignmentProperty.Update(1);
            // ValueOutputScales and CaliberOutputScales are static arrays, so every property and
            // every instance holds the same array reference; changing one element changes it for
            // all of them.
            OutputValueProperty.OutputScales = ValueOutputScales;
            OutputValueMinimumProperty.OutputScales = ValueOutputScales;
            OutputValueMaximumProperty.OutputScales = ValueOutputScales;
            OutputLowerCaliberProperty.OutputScales = CaliberOutputScales;
            OutputHigherCaliberProperty.OutputScales = CaliberOutputScales;
            LowerOutputLimitProperty.OutputScales = ValueOutputScales;
            HigherOutputLimitProperty.OutputScales = ValueOutputScales;

            // Both input tables are 6 rows by 24 columns. The first three rows hold only 1, and 10
            // fills the leading 8 columns of the fourth row, 18 of the fifth and all 24 of the
            // sixth.
            LowerInputProperty.InputScales = new decimal[,]
            {
                {1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m},
                {1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m},
                {1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m},
                {10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m},
                {10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 1m, 1m, 1m, 1m, 1m, 1m},
                {10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m}
            };

            // Same contents as the lower table but a separate array, so either can be altered
            // without touching the other.
            HigherInputProperty.InputScales = new decimal[,]
            {
                {1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m},
                {1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m},
                {1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m},
                {10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m, 1m},
                {10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 1m, 1m, 1m, 1m, 1m, 1m},
                {10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m}
            };

            // Starts true, matching the ProcessInput branch of CaliberChanged, which resets both
            // flags on every caliber change.
            LowerInputProperty.DecimalsSensitive = true;
            HigherInputProperty.DecimalsSensitive = true;
        }

        #endregion

        #region INHERITED FUNCTIONS
        
        protected override decimal UnscaledLowestInput
        {
            // Together with UnscaledHighestInput this bounds the unscaled input to the asymmetric
            // range -19999 through 99999.
            get { return -19999m; }
        }

        protected override decimal UnscaledHighestInput
        {
            get { return 99999m; }
        }

        /// <summary>
        /// Caliber values use CaliberOutputScales, while fallback values and output limits use
        /// ValueOutputScales, matching what the constructor assigns to the corresponding
        /// properties.
        /// </summary>
        protected override decimal[] OutputCaliberScales
        {
            get { return CaliberOutputScales; }
        }

        protected override decimal[] FallbackValueScales
        {
            get { return ValueOutputScales; }
        }

        protected override decimal[] OutputLimitScales
        {
            get { return ValueOutputScales; }
        }


        #endregion

        #region EVENT HANDLING

        protected override void RegisterEvents(ZENRETIX_Input ai)
        {
            base.RegisterEvents(ai);
           // Only scalable inputs expose a resolution property, so any other input gets just the
           // base registration.
           if (ai is ZENRETIX_ScalableInput)
           {
               ((ZENRETIX_ScalableInput)ai).FormattedValueResolutionProperty.PropertyUpdated += new EventHandler(FormattedValueResolutionProperty_PropertyUpdated);
           }
        }

        /// <summary>
        /// Unsubscribes before calling the base, the reverse of RegisterEvents. Removing with a new
        /// EventHandler works because delegates compare equal by target and method.
        /// </summary>
        protected override void UnregisterEvents(ZENRETIX_Input ai)
        {
            if (ai is ZENRETIX_ScalableInput)
            {
                ((ZENRETIX_ScalableInput)ai).FormattedValueResolutionProperty.PropertyUpdated -= new EventHandler(FormattedValueResolutionProperty_PropertyUpdated);
            }
            base.UnregisterEvents(ai);
        }

        protected void FormattedValueResolutionProperty_PropertyUpdated(object sender, EventArgs e)
        {
            // Refreshes the limits whenever the attached input's formatted value resolution
            // changes.
            FixFormattedValueLimits();
        }

        protected override void CaliberChanged()
        {
            // The flags are set before base.CaliberChanged runs, so the base handling sees values
            // that match the current ProcessInput state.
            if (AnalogInput.ProcessInput)
            {
                LowerInputProperty.DecimalsSensitive = true;
                HigherInputProperty.DecimalsSensitive = true;
            }
            else
            {
                LowerInputProperty.DecimalsSensitive = false;
                HigherInputProperty.DecimalsSensitive = false;
            }
            base.CaliberChanged();
        }

        #endregion

        #region ALIGNED PROPERTIES

        public override ZENRETIX_Caliber[] AvailableCalibers
        {
            get
            {
                // ID 1 gets nine calibers ending in V_0_11_spec; ID 2 gets ten, with the two
                // negative-range voltage calibers instead. Any other ID throws
                // IndexOutOfRangeException on each read, not at construction.
                switch (ID)
                {
                    case 1: return SupportedCalibers_SA1;
                    case 2: return SupportedCalibers_SA2;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }


        protected override decimal DefaultOutputCaliber
        {
            get { return 1m; }
        }

        protected override decimal DefaultLowerCaliber
        {
            // The defaults keep the order lowest 0, lower 40, higher 200, highest 220.
            get { return 40; }
        }

        protected override decimal DefaultLowestCaliber
        {
            get { return 0; }
        }

        protected override decimal DefaultHigherCaliber
        {
            get { return 200; }
        }

        protected override decimal DefaultHighestCaliber
        {
            get { return 220; }
        }

        #endregion
    }



        #region SUPPORTED CALIBERS

    partial class ZENRETIX_XALIS_1000_AO
    {

        // Current loops
        public static readonly ZENRETIX_Caliber MA_0_20
            = new ZENRETIX_Caliber("mA",  0m, 20m, 0m, 22m, false);
        /// <summary>
        /// Current calibers share 0 and 22 as their fourth and fifth arguments; the unipolar
        /// voltage ones share 0 and 11.
        /// </summary>
        public static readonly ZENRETIX_Caliber MA_4_20
            = new ZENRETIX_Caliber("mA", 4m, 20m, 0m, 22m, false);
        public static readonly ZENRETIX_Caliber MA_0_10
            = new ZENRETIX_Caliber("mA", 0m, 10m, 0m, 22m, false);

        // Voltage outputs
        public static readonly ZENRETIX_Caliber V_0_5
            = new ZENRETIX_Caliber("V", 0m, 5m, 0m, 11m, false);
        public static readonly ZENRETIX_Caliber V_1_5
            = new ZENRETIX_Caliber("V", 1m, 5m, 0m, 11m, false);
        public static readonly ZENRETIX_Caliber V_0_10
            = new ZENRETIX_Caliber("V", 0m, 10m, 0m, 11m, false);
        public static readonly ZENRETIX_Caliber V_2_10
            = new ZENRETIX_Caliber("V", 2m, 10m, 0m, 11m, false);

        // Extended calibers
        public static readonly ZENRETIX_Caliber MA_0_22_spec
            = new ZENRETIX_Caliber("mA", 0m, 22m, 0m, 22m, true);

        // Extended voltage calibers
        public static readonly ZENRETIX_Caliber V_0_11_spec
            = new ZENRETIX_Caliber("V", 0m, 11m, 0m, 11m, true);
        /// <summary>
        /// In each _spec caliber the last argument is true and the second and third arguments equal
        /// the fourth and fifth. V_pm_10 keeps the wider -11 to 11 pair around a narrower -10 to 10
        /// range.
        /// </summary>
        public static readonly ZENRETIX_Caliber V_pm_11_spec
            = new ZENRETIX_Caliber("V", -11m, 11m, -11m, 11m, true);
        public static readonly ZENRETIX_Caliber V_pm_10
            = new ZENRETIX_Caliber("V", -10m, 10m, -11m, 11m, false);


        /// <summary>
        /// These arrays must stay below the caliber fields, because static initializers run in
        /// textual order within a file; declared earlier, they would capture nulls.
        /// </summary>
        public static readonly ZENRETIX_Caliber[] SupportedCalibers_SA1 =
            new ZENRETIX_Caliber[] { 
                MA_0_20,
                MA_4_20,
                MA_0_10,
                V_0_5,
                V_1_5,
                V_0_10,
                V_2_10,
                MA_0_22_spec,
                V_0_11_spec
            };

        public static readonly ZENRETIX_Caliber[] SupportedCalibers_SA2 =
        new ZENRETIX_Caliber[] { 
                MA_0_20,
                MA_4_20,
                MA_0_10,
                V_0_5,
                V_1_5,
                V_0_10,
                V_2_10,
                MA_0_22_spec,
                V_pm_11_spec,
                V_pm_10
            };

        #endregion

        #region DISPLAY SCALES

        /// <summary>
        /// Ten entries, all 10.
        /// </summary>
        private readonly static decimal[] ValueOutputScales = new decimal[]{10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m, 10m };

        /// <summary>
        /// The first seven entries are 1 and the last three are 10; both caliber lists start with
        /// the same seven calibers in the same order.
        /// </summary>
        private readonly static decimal[] CaliberOutputScales = new decimal[] { 1m, 1m, 1m, 1m, 1m, 1m, 1m, 10m, 10m, 10m};

        #endregion
    }
}
