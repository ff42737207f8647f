/*
 * Presents a frequency input on a Modbus-based device whose type is fixed to Hz and which cannot
 * be configured. The caliber is not stored here. It follows the frequency-range property of the
 * parent's analog input at index 1. The constructor subscribes to updates of that property. Each
 * update resets the measured calibers and the formatted limits to the values of the newly selected
 * range. CaliberIndex reads the property, and Caliber maps that index to one of two fixed ranges.
 */
using System;
using System.Text;
using DrareNo.SETLINE2;
using TRANSLATIONS;
using DrareNo.SETLINE2.Devices;
using SL2_ITF;

namespace DrareNo.SETLINE2.Devices
{
	public class ZENRETIX_ULCOS_600_FI:ZENRETIX_Input

	{

		private bool initDone = false;

		public ZENRETIX_ULCOS_600_FI(
			ZENRETIX_ModbusBasedDevice parent,
			int id
			)
			: base(parent, id)
		{
			

			// Until this flag is set, CaliberIndex returns 0, so Caliber yields the 40/70 Hz range
			// without reading the parent's inputs.
			initDone = true;

			ZENRETIX_AlternatingInput mbai = (ZENRETIX_AlternatingInput)parentDevice.AnalogInputs[1];
			mbai.FrequencyRangeProperty.PropertyUpdated+=new EventHandler(FrequencyRangeProperty_PropertyUpdated);

		}

		private void FrequencyRangeProperty_PropertyUpdated(object sender, EventArgs e)
		{
			ZENRETIX_AlternatingInput mbai = (ZENRETIX_AlternatingInput)parentDevice.AnalogInputs[1];
			// The calibers are rewritten before the limits. RawLowestLimit and RawHighestLimit
			// come from Caliber, which reads the new index, so index 1 gives limits of 360 and
			// 440.
			MeasuredValueLowerCaliberProperty.RawUpdate(this.DefaultLowerCaliber);
			MeasuredValueHigherCaliberProperty.RawUpdate(this.DefaultHigherCaliber);
			FormattedValueLowerLimitProperty.RawUpdate(RawLowestLimit);
			FormattedValueHigherLimitProperty.RawUpdate(RawHighestLimit);
		}


		#region analogique
		#region opérationnelles

		public static readonly ZENRETIX_Caliber F_50_60 = new ZENRETIX_Caliber("40/70 Hz", "Hz", 40, 70, false);
		public static readonly ZENRETIX_Caliber F_400 = new ZENRETIX_Caliber("360/440 Hz", "Hz", 360, 440, false);
        /// <summary>
        /// The array order matches the indices mapped in Caliber: 0 is F_50_60 and 1 is F_400.
        /// </summary>
        public static readonly ZENRETIX_Caliber[] SupportedFrequencyRanges = new ZENRETIX_Caliber[] { F_50_60, F_400 };
		
		public override int CaliberIndex
		{

			get
			{
				if (initDone)
				{
					ZENRETIX_AlternatingInput mbai = (ZENRETIX_AlternatingInput)parentDevice.AnalogInputs[1];
					// The stored range value is cast to an int and used directly as the caliber
					// index.
					int i = (int)mbai.FrequencyRangeProperty.Value;
					return i;
					
				}
				else
					return 0;
			}
		}


		public override Types[] AvailableTypes
		{
			get
			{
				return new Types[] { Types.F_HZ };
			}
		}

		public override Types Type
		{

			get
			{
				return Types.F_HZ;
			}
			set
			{
				// F_HZ is the only type offered, so any attempt to assign a type throws.
				throw new UnsupportedFeatureException("input type cannot be changed on ulcos 600");
			}
		}

		public override bool IsRuptureSupported
		{
			get
			{
				return false;
			}
		}
		public override Units[] AvailableDisplayUnits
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
				return "Hz";
			}
		}

		/// <summary>
		/// The raw limits are the absolute bounds of the current caliber, for example 40 and 70
		/// when the index is 0.
		/// </summary>
		public override decimal RawLowestLimit
		{
			get
			{
				return Caliber.AbsoluteMinimum;
			}
		}

		#region pas de détection par exces - defaut

		public override decimal RawHighestLimit
		{
			get
			{
				return Caliber.AbsoluteMaximum;
			}
		}


		#endregion pas de détection par exces - defaut

		protected override void  PrintConfig(AbstractReport report)
		{
			
		}
		#region seuils par default non applicable


		public override decimal DefaultLowerLimit
		{
			get
			{
				// The default limits mirror the default calibers.
				return DefaultLowerCaliber;
			}
		}

		public override decimal DefaultHigherLimit
		{
			get
			{
				return DefaultHigherCaliber;
			}
		}

		public override ZENRETIX_Caliber Caliber
		{
			get
			{
				switch (this.CaliberIndex)
				{
					case 0:			return F_50_60;
					case 1:			return F_400;

				}
                // Any index other than 0 or 1, such as 2, falls back to the 40/70 Hz range.
                return F_50_60;
			
			}
		}
		#endregion
		#region divisions/dividers et décimales affichées - non applicable

		public override int FormattedValueDivider
		{
			get
			{
				return 3;
			}
			// The divider is fixed at 3, and assigned values are discarded.
			set
			{
			}
		}

		public override int FormattedValueMaxDivider
		{
			get
			{
				return 3;
			}
		}

		#endregion divisions/dividers et décimales affichées - non applicable	


		#endregion opérationnnelles

		#region fonctionnelles

		#region tout ce qui touche à la configurabilité

		public override bool IsConfigurable
		{
			get
			{
				return false;
			}
		}

		#endregion tout ce qui touche à la configurabilité

		#region groupes d'unités


		public override UnitGroup[] AvailableUnitGroups
		{
			get
			{
				return null;
			}
		}
		#endregion

		#region String ressources (JTag ne peut pas faire de recherche automatique dans les ressources)

		public override string DisplayName
		{
			get
			{
				return Trad.GetString("ELEC_FREQUENCY");
			}
		}

		#endregion String ressources (JTag ne peut pas faire de recherche automatique dans les ressources)
		#endregion fonctionnelles
		#endregion analogique
	}
}
