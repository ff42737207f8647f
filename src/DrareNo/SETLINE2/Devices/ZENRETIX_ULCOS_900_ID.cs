using System;

namespace DrareNo.SETLINE2.Devices
{
	public class ZENRETIX_ULCOS_900_ID : ZENRETIX_Identification
	{
		////////////////////////////////////////////////////////////////////
		// COMMONS

		public static readonly String[] SupportedModels = new String[] { "920D0", "900D1", "920D2" }; // last item of the array is selected by default
		/// <summary>
		/// The three arrays run parallel to SupportedModels by index. A new model needs an entry in
		/// each of them and in GetBarcodeIndexOf.
		/// </summary>
		readonly int[] ModelRelaysCount			= new int[] { 2, 0, 2 };
		readonly int[] ModelAnalogOutputsCount	= new int[] { 0, 1, 2 };
		readonly int[] Familly					= new int[] { 920, 900, 920 }; // family code from vendor

		////////////////////////////////////////////////////////////////////

		public ZENRETIX_ULCOS_900_ID ( ZENRETIX_ModbusBasedDevice parent) : base ( parent ) {
			// set default index
			ProductModelProperty.DefaultIndex = DefaultModel;
			// Writing the default and raising OnPropertyWritten sets the relay and output counts
			// already at construction.
			ProductModelProperty.Write ( DefaultModel );
			ProductModelProperty.OnPropertyWritten ();

			// remove device comment => not supported
			Remove ( CommentProperty );
		}

		// @Overwrite
		public override void Reset () {
			base.Reset ();

			// Reset does not re-raise the event itself, so the counts are recomputed here from the
			// current model.
			ProductModelProperty.OnPropertyWritten (); // this should restore device function block relative count (DI, DO, AI, AO, AR)...
		}

		// default product model index
		protected virtual Int32 DefaultModel {
			get {
				// Index 2 is "920D2", the last entry in SupportedModels.
				return 2;
			}
		}
		public override String[] AvailableModels {
			get {
				return SupportedModels;
			}
		}

		// @Override
		protected override void ProductModelProperty_PropertyWritten( Object sender, EventArgs args ) {
			Int32 productModel = ProductModelProperty.Index;
			ProductFamilyProperty.Update ( Familly [productModel] ); // only needed when config saved to XML + also test to know what to show on main panel
			// Every model has exactly one analog input.
			AnalogInputsCountProperty.Update ( 1 );
			AlarmsCountProperty.Update ( ModelRelaysCount [productModel] );
			AnalogOutputsCountProperty.Update ( ModelAnalogOutputsCount [productModel] );
		}

		// @Override
		protected override void AnalogOutputsCountProperty_PropertyUpdated( Object sender, EventArgs args ) {}

		// @Override
		protected override void DiscreteOutputsCountProperty_PropertyUpdated( Object sender, EventArgs args ) {}

		////////////////////////////////////////////////////////////////////////////
		public static Boolean Exists ( String modelName ) {
			foreach (String model in SupportedModels) {
				// Needs an exact match; a null modelName never matches because CompareTo(null)
				// returns a positive value.
				if (model.CompareTo ( modelName ) == 0)
					return true;
			}

			return false;
		}

		////////////////////////////////////////////////////////////////////////////
		public static Int32 GetBarcodeIndexOf ( String model ) {
			// The returned indexes match the order of SupportedModels; any other name throws.
			switch ( model ) {
				case "920D0":
					return 0;
				case "900D1":
					return 1;
				case "920D2":
					return 2;
				default:
					throw new Exception ( "unknown model: " + model );
			}
		}

		////////////////////////////////////////////////////////////////////////////
		// @Override
		protected override void PrintConfig ( AbstractReport report ) {
			// call super implementation
			base.PrintConfig ( report );

			// don't print comment
			ReportTable configTable = report.GetTable ( PRINT_CONFIG_TABLE_NAME );
			// The comment property was removed in the constructor, so its report row is dropped as
			// well.
			ReportGroup commentGroup = configTable.FindRowByContent ( CommentProperty.DisplayName );
			configTable.DeleteRow ( commentGroup );

		}


	}
}
