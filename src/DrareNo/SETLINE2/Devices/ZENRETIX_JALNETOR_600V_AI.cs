/*
 * Models a DC voltage analog input by narrowing its base input class: the type is fixed to
 * Volt_DC, the caliber choice is limited to six voltage ranges from 0–10 V to 0–1000 V, and the
 * cut-off value is bounded to 0–50.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Resources;


using DrareNo;
using DrareNo.SETLINE2;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
	public class ZENRETIX_JALNETOR_600V_AI: ZENRETIX_ULCOS_600I_AI
	{
		public ZENRETIX_JALNETOR_600V_AI(ZENRETIX_ModbusBasedDevice parent, int id)
			:base(parent,id)
		{
			// Drops any scales grid the base constructor left on the higher caliber property.
			MeasuredValueHigherCaliberProperty.ScalesGrid = null;
			
			// One row of six values, the same count as SupportedVoltageCalibers.
			CutOffValueProperty.ScalesGrid = new decimal[,]{{10,10,10,10,10,10}};
			CutOffValueProperty.Maximum = 50;
		}
		
		
		
		private static readonly Types[] SupportedInputTypes_U = new Types[]{Types.Volt_DC};
		
		public static readonly ZENRETIX_Caliber V_0_10 = new ZENRETIX_Caliber("V", 0, 10);
		public static readonly ZENRETIX_Caliber V_0_50 = new ZENRETIX_Caliber("V", 0, 50);
		public static readonly ZENRETIX_Caliber V_0_120 = new ZENRETIX_Caliber("V", 0, 120);
		public static readonly ZENRETIX_Caliber V_0_250 = new ZENRETIX_Caliber("V", 0, 250);
		public static readonly ZENRETIX_Caliber V_0_500 = new ZENRETIX_Caliber("V", 0, 500);
		public static readonly ZENRETIX_Caliber V_0_1000 = new ZENRETIX_Caliber("V", 0, 1000,0,1000,true);
		
		public static readonly ZENRETIX_Caliber[] SupportedVoltageCalibers = new ZENRETIX_Caliber[]{V_0_10,V_0_50, V_0_120, V_0_250, V_0_500, V_0_1000};


		public override ZENRETIX_Input.Types Type {
			get { return Types.Volt_DC; }
			// The input type cannot change, so any assignment throws instead of being silently
			// ignored.
			set { throw new InvalidOperationException(); }
		}
		public override Types[] AvailableTypes {
			get {
				return SupportedInputTypes_U;
			}
		}
		public override ZENRETIX_Caliber[] AvailableInputCalibers {
			get {
				return SupportedVoltageCalibers;
			}
		}

		public override decimal DefaultInputCaliber {
			get { return 4; }
		}
		public override decimal DefaultLowerCaliber {
			get { return 0; }
		}
		public override decimal DefaultHigherCaliber {
			get { return 500; }
		}
		public override decimal DefaultHigherLimit {
			get { return 500; }
		}


		protected override void UpdateCutOffMinMax(){
			// Repeats the constructor's 0–50 bounds, so each call of this override restores them.
			CutOffValueProperty.Minimum = 0;
			CutOffValueProperty.Maximum = 50;
		}
		public override string DisplayName {
			get { return Trad.GetString("ELEC_VOLTAGE"); }
		}
	}
}
