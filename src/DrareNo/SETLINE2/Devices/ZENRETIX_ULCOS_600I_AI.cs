/*
 * Describes the current input of the ULCOS 600i as a fixed AI_I input on top of the
 * alternating-input base. The constructor takes the parent's identity as a ZENRETIX_ULCOS_600I_ID
 * and turns off offset and lower-limit formatting. It then pins the cut-off range to 0–1 and the
 * formatted and simulated ranges to 0–5. The overridden properties supply fixed defaults, three
 * current calibers, and frequency ranges shared with the 600 frequency input.
 */
namespace DrareNo.SETLINE2.Devices
{
	///<summary>
	///Default ULCOS 600i801 Current Input
	///</summary>
	public class ZENRETIX_ULCOS_600I_AI : ZENRETIX_AlternatingInput
	{
		#region Private fields
        readonly ZENRETIX_ULCOS_600I_ID identity;
        
		/// <summary>
		/// A one-element array returned by AvailableTypes, so the input offers exactly one type,
		/// which matches the fixed Type getter.
		/// </summary>
		private static readonly ZENRETIX_Input.Types[] SupportedInputTypes_I = new ZENRETIX_Input.Types[]{ ZENRETIX_Input.Types.AI_I };
		#endregion
	
		#region Public fields
		public static readonly ZENRETIX_Caliber A_0_1	= new ZENRETIX_Caliber("A",   0m,    1m);
		public static readonly ZENRETIX_Caliber A_0_5	= new ZENRETIX_Caliber("A",   0m,    5m);
		/// <summary>
		/// Unlike the 1 A and 5 A calibers, this 0–6.5 A caliber uses the six-argument constructor,
		/// passing a second 0–6.5 range and a true flag.
		/// </summary>
		public static readonly ZENRETIX_Caliber A_0_6	= new ZENRETIX_Caliber("A",   0m,   6.5m,   0m,    6.5m,   true);
		/// <summary>
		/// AvailableInputCalibers returns this array, so callers see the calibers in this order.
		/// </summary>
		public static readonly ZENRETIX_Caliber[] SupportedCurrentCalibers  = {   A_0_1,   A_0_5,    A_0_6};
		#endregion
	
		#region Constructors
		///<summary>
		///Instanciates default ULCOS 600i801 Current Input, given a parent Device and its identifier
		///</summary>
		///<param name="parent">Parent device</param>
		///<param name="id">Numerical identifier of the Input</param>
		public ZENRETIX_ULCOS_600I_AI(ZENRETIX_ModbusBasedDevice parent, int id) : base(parent, id)
		{
        	// The `as` cast yields null for any other identity type, and FirmwareIndex then has
        	// nothing to read, so the parent must carry a ZENRETIX_ULCOS_600I_ID.
        	identity = parent.Identity as ZENRETIX_ULCOS_600I_ID;
			
			FormattedValueOffsetProperty.IsSupported	= false;
			FormattedValueLowerLimitProperty.IsSupported 	= false;

			MeasuredValueLowerCaliberProperty.IsReadOnly = true;
			
			MeasuredValueHigherCaliberProperty.ScalesGrid = new decimal[,]
			{
				{1m,		1m,			1000m}
			};

			CutOffValueProperty.ScalesGrid = new decimal[,]
			{
				{100m,		100m,			100m,			1m,		1m,		1m}
			};
				
						
			// These 0–1 cut-off bounds are the same ones UpdateCutOffMinMax sets, so running that
			// override later leaves the cut-off range unchanged.
			CutOffValueProperty.FixedScale = 1m;
						
			CutOffValueProperty.Minimum = 0m;
			CutOffValueProperty.Maximum = 1m;
			
			FormattedValueProperty.Minimum		= 0m;
			// Formatted and simulated values share the range 0 to DefaultHigherLimit, which is 0
			// to 5.
			FormattedValueProperty.Maximum		= DefaultHigherLimit;

			SimulatedValueProperty.Minimum		= 0m;
			SimulatedValueProperty.Maximum		= DefaultHigherLimit;
			
			// Raises the external-transformer update notification only after all the ranges above
			// are set, so listeners see the final limits.
			HasExternalTransformerProperty.OnPropertyUpdated();
		}
        #endregion

        #region Protected properties
        protected decimal FirmwareIndex
        {
            get
            {
                return identity.FirmwareIndexProperty.Value;
            }
        }
        #endregion

		#region Public properties
		public override decimal DefaultLowerCaliber
		{
			get
			{
				return 0m;
			}
		}
		
		public override decimal DefaultHigherCaliber
		{
			get
			{
				return 5m;	
			}
		}
		public override ZENRETIX_Input.Types Type
		{
			get
			{
				return ZENRETIX_Input.Types.AI_I;
			}
			
			set
			{
				// The type is fixed at AI_I, and any attempt to change it throws.
				throw new System.InvalidOperationException();
			}
		}
		public override ZENRETIX_Input.Types[] AvailableTypes
		{
			get
			{
				return SupportedInputTypes_I;
			}
		}
		public override ZENRETIX_Caliber[] AvailableInputCalibers
		{
			get
			{
				return SupportedCurrentCalibers;
			}
		}
		public override decimal DefaultInputCaliber
		{
			get
			{
				// The default input caliber is 1, while DefaultHigherCaliber and
				// DefaultHigherLimit are both 5.
				return 1m;
			}
		}
		public override ZENRETIX_Input.UnitGroup[] AvailableUnitGroups
		{
			get
			{
				// Returns null rather than an empty array, as AvailableDisplayUnits and
				// DisplayUnitString also do, so callers must handle null.
				return null;
			}
		}
		
		protected override void UpdateCutOffMinMax()
		{
			CutOffValueProperty.Minimum = 0m;
			CutOffValueProperty.Maximum = 1m;
		}
		
		protected override bool CutOffOrientation
		{
			get
			{
				return false;
			}
		}
		
		public override int FormattedValueDivider
		{
			get
			{
				// Fixed at 3, the same as FormattedValueMaxDivider, and the setter rejects any
				// change.
				return 3;
			}
			
			set
			{
				throw new UnsupportedFeatureException("cannot change value of FormattedValueDivider");
			}
		}
		
		public override int FormattedValueMaxDivider
		{
			get
			{
				return 3;
			}
		}
		public override decimal DefaultHigherLimit
		{
			get
			{
				return 5m;
			}
		}
	
		public override decimal RawLowestLimit
		{
			get
			{
				return 0m;
			}
		}
		
		public override decimal RawHighestLimit
		{
			get
			{
				return 9999000m;
			}
		}
		
		public override ZENRETIX_Input.Units[] AvailableDisplayUnits
		{
			get
			{
				return null;
			}
		}
		
		public override string DisplayUnitString
		{
			get
			{
				return null;
			}
		}

		public override string DisplayName
		{
			get
			{
				return TRANSLATIONS.Trad.GetString("ELEC_CURRENT");
			}
		}
		public override ZENRETIX_Caliber[] AvailableFrequencyRanges
		{
			get
			{
				// Reuses the 600 frequency input's static list, so both inputs report the same
				// frequency ranges.
				return ZENRETIX_ULCOS_600_FI.SupportedFrequencyRanges;
			}
		}
		#endregion
	}
}
