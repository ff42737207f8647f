using System;
using System.Xml;
using System.Collections.Generic;
using System.IO;
using System.Drawing;

using System.Windows.Forms;

using ULCOS;

namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// Transmitter reached through a ULCOS_100 dongle, which holds the Modbus address and speed, so
	/// those settings are fixed here rather than edited.
	/// </summary>
	public class ZENRETIX_ULCOS_600I : ZENRETIX_ModbusBasedDevice {
		protected String _jit_dongle_name_ = null;

		protected static readonly int[] SupportedBaudrates = new int[] { 1200, 2400, 4800, 9600, 19200 };
		protected InteractiveStream dongle = null;

		public ZENRETIX_ULCOS_600I () {
			// set modbus address to its default value and mark it as unsupported
			ZENRETIX_ULCOS_600I aux_obj = this;
			// The address is given 1 before it is marked unsupported and removed, so it keeps that
			// value afterwards.
			aux_obj.ModbusAddressProperty.Update ( 1 );
			aux_obj.ModbusAddressProperty.IsSupported = false;
			aux_obj.Remove ( aux_obj.ModbusAddressProperty );

			aux_obj.ModbusBaudrateProperty.IsSupported = false;
			aux_obj.Remove ( aux_obj.ModbusBaudrateProperty );

			// set modbus delay before retry to readonly
			aux_obj.DelayBeforeRetryProperty.Update ( 2000 );
			// The retry delay is pinned at 2000 and made read-only before removal, so it cannot be
			// changed later.
			aux_obj.DelayBeforeRetryProperty.IsReadOnly = true;
			aux_obj.Remove ( aux_obj.DelayBeforeRetryProperty );

			// set access configuration command to disabled
			aux_obj.ConfigurationAccessProperty.IsSupported = false;

			// forbid remapping
			aux_obj.ModbusRemappingProperty.IsSupported = false;
		}

		// @Override
		protected override ZENRETIX_ModbusMapping CreateMapping() {
			return new ZENRETIX_ULCOS_600I_Mapping ( this );
		}

		// @Override
		protected override ZENRETIX_Identification CreateIdentity( ZENRETIX_ModbusBasedDevice dev ) {
			return new ZENRETIX_ULCOS_600I_ID ( dev );
		}

		// @Override: ZENRETIX_ModbusAnalogOutputsInterface
		public override int MaxAnalogOutputs {
			get {
				return 2;
			}
		}

		// @Override: ZENRETIX_ModbusAnalogOutputsInterface
		protected override ZENRETIX_AnalogOutput CreateAnalogOutput( ZENRETIX_ModbusBasedDevice dev, int id ) {
			return new ZENRETIX_ULCOS_600_AO ( dev, id );
		}

		// @Override: ZENRETIX_ModbusDiscreteOutputsInterface
		public override int MaxDiscreteOutputs {
			get {
				return 0;
			}
		}

		// @Override: ZENRETIX_ModbusDiscreteOutputsInterface
		protected override ZENRETIX_DiscreteOutput CreateDiscreteOutput( ZENRETIX_ModbusBasedDevice dev, int id ) {
			throw new UnsupportedFeatureException ("no discrete output on this device");
		}

		public new ZENRETIX_AlternatingInput AnalogInput {
			get {
				// Slot 1 is the analog input and slot 2 the frequency input, as built by
				// CreateAnalogInput; the cast fails if either slot holds another type.
				return ( ZENRETIX_AlternatingInput )AnalogInputs[1];
			}
		}

		public ZENRETIX_ULCOS_600_FI FrequencyInput {
			get {
				return ( ZENRETIX_ULCOS_600_FI )AnalogInputs[2];
			}
		}

		public ZENRETIX_Input.Types AnalogInputType {
			get {
				return AnalogInput.Type;
			}
			set {
				AnalogInput.Type = value;
			}
		}

		public decimal LowerCaliber {
			get {
				return AnalogInput.LowerCaliber;
			}
			set {
				AnalogInput.LowerCaliber = value;
			}
		}

		public decimal HigherCaliber {
			get {
				return AnalogInput.HigherCaliber;
			}
			set {
				AnalogInput.HigherCaliber = value;
			}
		}

		// @Override: ZENRETIX_ModbusAnalogInputsInterface
		public override int MaxAnalogInputs {
			get {
				return 2; // Analog, then Frequency
			}
		}

		// @Override: ZENRETIX_ModbusAnalogInputsInterface
		protected override ZENRETIX_Input CreateAnalogInput( ZENRETIX_ModbusBasedDevice dev, int id ) {
			// Only ids 1 and 2 are valid, matching MaxAnalogInputs; any other id throws
			// OverflowException.
			if (id == 1)
				return new ZENRETIX_ULCOS_600I_AI ( dev, id );
			else if (id == 2)
				return new ZENRETIX_ULCOS_600_FI ( dev, id );
			else
				throw new OverflowException ();
		}

		// @Override: ZENRETIX_ModbusAlarmsInterface
		public override int MaxAlarms {
			get {
				return 2;
			}
		}

		// @Override: ZENRETIX_ModbusAlarmsInterface
		protected override ZENRETIX_AlarmRelay CreateAlarmRelay( ZENRETIX_ModbusBasedDevice dev, int id ) {
			return new ZENRETIX_ULCOS_600_AR ( dev, id );
		}

		// @Override: ZENRETIX_ModbusBasedDevice
		public override bool HasHmi {
			get {
				return true;
			}
		}

		// @Override: ZENRETIX_ModbusBasedDevice
		protected override ZENRETIX_Hmi CreateHmi( ZENRETIX_ModbusBasedDevice dev ) {
			return new ZENRETIX_ULCOS_600_Hmi ( dev );
		}

		// @Override: ZENRETIX_ModbusBasedDevice
		public override byte ModbusAddress {
			get {
				// Behind a ULCOS_100 the getter reports 255 whatever was stored; the setter still
				// writes the base value.
				if (Connection is ZENRETIX_ULCOS_100) {
					return 255; // because modbus configuration handled by ULCOS_100 device
				}
				else {
					return base.ModbusAddress;
				}
			}
			set {
				base.ModbusAddress = value;
			}
		}

		// @Override: ZENRETIX_ModbusBasedDevice
		public override int[] AvailableModbusBaudrates { // supported baudrates
			get {
				return SupportedBaudrates;
			}
		}

		// @Override: ZENRETIX_ModbusBasedDevice
		protected override int DefaultBaudrateIndex { // default modbus baudrate => 9600
			get {
				// Index into SupportedBaudrates: 0=1200, 1=2400, 2=4800, 3=9600, 4=19200.
				// Reordering that array changes the default.
				return 3; // by default modbus baudrate is {1200, 2400, 4800, 9600, 19200} => 9600
			}

		}

		// @Override: ZENRETIX_ModbusBasedDevice => to handle ULCOS_100 specific config
		protected override void XMLTags( String dstFile, StreamWriter output ) {
			// call super implementation
			base.XMLTags ( dstFile, output );

			// save ULCOS_100 dongle reference if declared during init
			if (Connection != null) {
				// The dongle is saved by display name; FinalizeXML looks it up by this same name.
				string xmlTag = String.Format ( "<dongle>{0}</dongle>", System.Security.SecurityElement.Escape ( Connection.DisplayName ) );
				output.WriteLine ( xmlTag );
			}
		}

		// @Override: ZENRETIX_ModbusBasedDevice => to handle ULCOS_100 specific config
		protected override void XMLTag( String srcFile, XmlReader input ) {
			if (input.Name == "dongle") { // save ULCOS_100 dongle reference => will be restored during FinalizeXML()
				// Only the name is kept here because the dongle may not be loaded yet; it is
				// resolved in FinalizeXML.
				_jit_dongle_name_ = input.ReadString ();
			}
			else { // call super implementation
				base.XMLTag ( srcFile, input );
			}
		}
		/// <summary>
		/// Final phase during XML loading, 
		/// At this time, all resources are loaded and connections restored...
		/// </summary>
		public override void FinalizeXML() {
			// Runs after every device is loaded, so a dongle read later in the same file can still
			// be found by name.
			Connection = ( InteractiveStream )DeviceRegistry.FindDeviceByDisplayName ( _jit_dongle_name_ ); // restore ULCOS_100 dongle reference
		}

		public override String Manufacturer {
			get { return "DrareNo"; }
		}

		public override String ProductDesignation {
			get { return "ULCOS 600i"; }
		}

		public override List<ConfigurationPanel> GetConfigurationPanels() {
			List<ConfigurationPanel> panels = base.GetConfigurationPanels ();
			// remove modbus panel
			ConfigurationPanel.Remove ( panels, ZENRETIX_ModbusPanel.TITLE );
			// add connection panel
			panels.Add ( new ZENRETIX_ConnectionSelectionPanel ( new Type[] { typeof ( ZENRETIX_ULCOS_100 ) } ) ); // ULCOS_100 connection required

			return panels;
		}

		/// <summary>
		/// IPictorial implementation
		/// </summary>
		public override List<String> PictureNames {
			get {
				List<String> PictureNames = base.PictureNames;
				PictureNames.Add ( "Picture1" );
				return PictureNames;
			}
		}

		/// <summary>
		/// IPictorial implementation
		/// </summary>
		public override Image GetPicture( String name ) {
			switch ( name ) {
				case "Icon":
					return UlcosResources.UlcosIcon;
				case "Picture1":
					return UlcosResources.UlcosPicture1;
				default:
					// Any unknown picture name falls back to the icon.
					return UlcosResources.UlcosIcon;
			}
		}

		public override InteractiveStream Connection {
			get { return dongle; }
			set { dongle = value; }
		}

		// @Override
		protected override void PrintConfig( AbstractReport report ) {
			// call super implementation
			base.PrintConfig ( report );

			// don't print modbus address, because it's already printed by the dongle
			ReportTable modbusConfigTable = report.GetTable ( PRINT_CONFIG_TABLE_NAME );
			// The address row and the protection row are both removed from the same Modbus config
			// table.
			ReportGroup modbusAddressGroup = modbusConfigTable.FindRowByContent ( ModbusAddressProperty.DisplayName );
			modbusConfigTable.DeleteRow ( modbusAddressGroup );

			// don't print config. protection, because it's already printed by the dongle
			ReportTable configProtectionTable = report.GetTable ( PRINT_CONFIG_TABLE_NAME );
			ReportGroup configProtectionGroup = configProtectionTable.FindRowByContent ( ConfigurationAccessProperty.DisplayName );
			configProtectionTable.DeleteRow ( configProtectionGroup );
		}

		////////////////////////////////////////////////////////////////////////
		// static utility for value convertion

		[Obsolete("please use ZENRETIX_Mapping#InflateValue() instead")]
		public static decimal InflateValue( decimal/*Int16*/ value, byte unite, byte decimals ) { // decimals, [0:3]
																								  // inflate the scalar from ULCOS specific format
																								  // e.g. value = 2036 with unite = 0 and decimals = 2  => 20.36 | value = 9999 with unite = 0 and decimals = 1 => 999.9
			switch ( unite ) {
				// Unite 1 means kilo, so the value is multiplied by 1000. Any other unite leaves
				// it unscaled, e.g. 12 with unite 1 and decimals 2 gives 12000/100 = 120.
				case 0:
					break;
				case 1:
					value *= 1000;
					break;
			}

			// Decimals outside 0..3 leave the value undivided.
			switch ( decimals ) {
				case 0:
					break;
				case 1:
					value /= 10;
					break;
				case 2:
					value /= 100;
					break;
				case 3:
					value /= 1000;
					break;
			}

			return value;
		}

		[Obsolete("please use ZENRETIX_Mapping#DefflateValue() instead")]
		public static void DeflateValue( ref decimal/*Int16*/ value, out byte unity, out byte decimals ) {
			// deflate the scalar into ULCOS format => unity (one byte) + decimals (one byte) + value (two bytes)
			unity = 0; // default => UNIT
			decimals = 0; // default no decimal

			// The kilo switch starts at 1100, not 1000. So 1050 stays in units with decimals 0,
			// while 1500 becomes 1.5 kilo and then 1500 with decimals 3.
			if (value >= 1100) {
				unity = 1; // => kilo
				value = value / 1000;
			}

			// starting minimum to maximum decimals
			if (value < 10) { // if 0.XYZ => must keep as much decimals as possible
				decimals = 3;
				value = value * 1000;
			}
			else if (value < 100) { // if X.YZ => keep 2 decimals... so multiply by 100
				decimals = 2;
				value = value * 100;
			}
			else if (value < 1000) { // if XY.Z or XYZ.0  => keep 1 decimal only
				// For example, 999.9 becomes 9999 with decimals 1.
				decimals = 1;
				value = value * 10;
			}
			else { // big values  => no decimal
				decimals = 0;
			}
		}

		////////////////////////////////////////////////////////////////////////
		public override ZENRETIX_SupervisionPanel NewSupervisionPanel() {
			return new SupervisionPanel_Ulcos600I ( this );
		}

		/// <summary>
		/// Always empty, in line with remapping being marked unsupported in the constructor.
		/// </summary>
		public override Decimal[] RemappingArea { get { return new decimal[] { }; } }


		////////////////////////////////////////////////////////////////////////

	}
}
