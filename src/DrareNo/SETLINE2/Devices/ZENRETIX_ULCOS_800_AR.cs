using System;

namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// Alarm relay with fixed hysteresis and all-ones threshold scales.
	/// </summary>
	public class ZENRETIX_ULCOS_800_AR : ZENRETIX_AlarmRelay
	{
		/// <summary>
		/// The array order is significant because DefaultTriggerMode indexes into it.
		/// </summary>
		public readonly Triggers[] SupportedTriggers = new Triggers[] { Triggers.VALUE_DEVIATION, Triggers.ABSOLUT_VALUE_LATCH, Triggers.ABSOLUT_VALUE_UNLATCH, Triggers.BI_THRESHOLD }; // WARN: modbus internal values differs from SupportedAlarmTriggers values: UNIT {off, valueDeviation, upperAbsTh, lowerAbsTh} <=> MODBUS {valueDeviation, upperAbsTh, lowerAbsTh, off}  
		public readonly HysteresisTypes[] SupportedHysteresisTypes = new HysteresisTypes[] { HysteresisTypes.FIXED };

		public ZENRETIX_ULCOS_800_AR ( ZENRETIX_ModbusBasedDevice parent, Int32 id )
			: base ( parent, id )
		{
			// set commons ulcos800 specific value
			InputAssignmentProperty.Update ( DEFAULT_INPUT_ASSIGNMENT ); // default input assignment => ain1

			// alarm thresholds
			AlarmThreshold1Property.ScalesGrid = new Decimal[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } };
			// An all-ones grid applies no scaling to either threshold.
			AlarmThreshold2Property.ScalesGrid = new Decimal[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } };
			// alarm threshold hysteresisation
			HysteresisAmplitudeProperty.ScalesGrid = new Decimal[,] { { 1, 1, 1 }, { 1, 1, 1 }, { 1, 1, 1 } };

			// alarm thresholds + alarm threshold hysteresisation
			AlarmThreshold1Property.DecimalsSensitive = true;
			AlarmThreshold2Property.DecimalsSensitive = true;
			// These start as decimals sensitive; CaliberChanged resets them whenever the input
			// changes.
			HysteresisAmplitudeProperty.DecimalsSensitive = true;
		}

		// @Override: ZENRETIX_AlarmRelay
		public override HysteresisTypes[] AvailableHysteresisTypes { get { return SupportedHysteresisTypes; } } // WARN: modbus internal values differs from SupportedHysteresis values: UNIT {none, fixed} <=> MODBUS {fixed, none}

		// @Override: ZENRETIX_AlarmRelay
		protected override void CaliberChanged() {
			// The flags follow ProcessInput and are set before base.CaliberChanged, so the base
			// handling runs with them already updated.
			if (AnalogInput.ProcessInput) { // input++ => decimals sensitive
				AlarmThreshold1Property.DecimalsSensitive = true;
				AlarmThreshold2Property.DecimalsSensitive = true;
				HysteresisAmplitudeProperty.DecimalsSensitive = true;
			}
			else { // input-- => no decimals
				AlarmThreshold1Property.DecimalsSensitive = false;
				AlarmThreshold2Property.DecimalsSensitive = false;
				HysteresisAmplitudeProperty.DecimalsSensitive = false;
			}

			// call super implementation
			base.CaliberChanged ();
		}

		// @Override: ZENRETIX_AlarmRelay
		public override Triggers[] AvailableTriggers { get { return SupportedTriggers; } } // WARN: modbus internal values differs from SupportedAlarmTriggers values: UNIT {off, valueDeviation, upperAbsTh, lowerAbsTh} <=> MODBUS {valueDeviation, upperAbsTh, lowerAbsTh, off}  

		// @Override: ZENRETIX_AlarmRelay
		protected override Decimal DefaultTriggerMode {
			get {
				// Index 1 in SupportedTriggers is ABSOLUT_VALUE_LATCH.
				return 1; // index of the default trigger in the supported triggers array
			}
		}

	}
}
