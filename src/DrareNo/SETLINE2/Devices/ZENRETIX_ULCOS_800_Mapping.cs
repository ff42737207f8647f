/*
 * Maps the instrument's configuration and live values onto Modbus registers in both directions.
 * The constructor hooks every editable property's PropertyWritten event, so a user edit is sent at
 * once as either a single byte field or a float. The block methods move whole register ranges:
 * identity, input, two alarms, two analog outputs and product settings. ReadEntireConfiguration
 * walks those reads one step per call, with identity first. WriteEntireConfiguration sends every
 * block back, and ReadAllVariables polls measurements and alarm states. The single-field constants
 * and the block offsets describe one register layout, so a change to either must be matched in the
 * other.
 */
using System;
using System.Linq;
using System.Text;

using DrareNo;
using DrareNo.SETLINE2;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Every single-byte write address below equals the block's register number times 16 plus the
    /// byte offset times 8, and every float address equals the block's first register plus the byte
    /// offset divided by 2; the worked numbers on each handler follow this rule.
    /// </summary>
    public class ZENRETIX_ULCOS_800_Mapping : ZENRETIX_ModbusMapping
    {
        /// <summary>
        /// The same instrument passed to the base constructor; every handler and block method reads
        /// or updates its properties, and it is the only state the class keeps.
        /// </summary>
        private readonly ZENRETIX_ULCOS_800 device;

        /// <summary>
        /// Indexes Alarms[1], Alarms[2], AnalogOutputs[1] and AnalogOutputs[2] unconditionally, so
        /// all four must exist when the mapping is built, before any identity read has reported how
        /// many the hardware has.
        /// </summary>
        public ZENRETIX_ULCOS_800_Mapping(ZENRETIX_ULCOS_800 dev) : base(dev)
        {
            this.device = dev;

            //
            // général
            //
            device.AutoAbortSimulationProperty.PropertyWritten += new EventHandler(AutoAbortSimulationProperty_PropertyWritten);
            device.ConfigurationAccessLevelProperty.PropertyWritten += new EventHandler(ConfigurationAccessLevelProperty_PropertyWritten);

            //
            // Entree
            //
            device.AnalogInput.SimulatedValueProperty.PropertyWritten += new EventHandler(SimulatedValueProperty_PropertyWritten);
            device.AnalogInput.SimulationEnabledProperty.PropertyWritten += new EventHandler(SimulationEnabledProperty_PropertyWritten);
            device.AnalogInput.FormattedValueLowerLimitProperty.PropertyWritten += new EventHandler(FormattedValueLowerLimitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueHigherLimitProperty.PropertyWritten += new EventHandler(FormattedValueHigherLimitProperty_PropertyWritten);
            device.AnalogInput.CutOffEnabledProperty.PropertyWritten += new EventHandler(CutOffEnabledProperty_PropertyWritten);
            // The cut-off value property is wired to the handler named FormattedValueCutOff, not
            // to one named after CutOffValue; search by this handler name when changing it.
            device.AnalogInput.CutOffValueProperty.PropertyWritten += new EventHandler(FormattedValueCutOffProperty_PropertyWritten);
            device.AnalogInput.FormattedValueOffsetProperty.PropertyWritten += new EventHandler(FormattedValueOffsetProperty_PropertyWritten);
            device.AnalogInput.FormattedValueFilterProperty.PropertyWritten += new EventHandler(FormattedValueFilterProperty_PropertyWritten);
            device.AnalogInput.MeasuredValueTypeProperty.PropertyWritten += new EventHandler(MeasuredValueTypeProperty_PropertyWritten);
            device.AnalogInput.FormattedValueDecimalsProperty.PropertyWritten += new EventHandler(FormattedValueDecimalsProperty_PropertyWritten);
            device.AnalogInput.FormattedValueFunctionProperty.PropertyWritten += new EventHandler(FormattedValueFunctionProperty_PropertyWritten);
            device.AnalogInput.FormattedValueResolutionProperty.PropertyWritten += new EventHandler(FormattedValueResolutionProperty_PropertyWritten);
            // The input segments property is wired to the handler named LinearizationPoints;
            // Dispose must remove that same handler name.
            device.AnalogInput.ProcessInputSegmentsProperty.PropertyWritten += new EventHandler(LinearizationPointsProperty_PropertyWritten);
            device.AnalogInput.FrequencyRangeProperty.PropertyWritten += new EventHandler(FrequencyRangeProperty_PropertyWritten);

            //
            // Alarmes
            //
            device.Alarms[1].RelayMemorizingProperty.PropertyWritten += new EventHandler(AL1_RelayMemorizingProperty_PropertyWritten);
            device.Alarms[1].AlarmMemorizingProperty.PropertyWritten += new EventHandler(AL1_AlarmMemorizingProperty_PropertyWritten);
            device.Alarms[1].LedLogicProperty.PropertyWritten += new EventHandler(AL1_LedLogicProperty_PropertyWritten);
            device.Alarms[1].RelayLogicProperty.PropertyWritten += new EventHandler(AL1_RelayLogicProperty_PropertyWritten);
            device.Alarms[1].TriggerModeProperty.PropertyWritten += new EventHandler(AL1_TriggerModeProperty_PropertyWritten);
            device.Alarms[1].MemorizedAlarmStateProperty.PropertyWritten += new EventHandler(AL1_MemorizedAlarmStateProperty_PropertyWritten);
            device.Alarms[1].AlarmThreshold1Property.PropertyWritten += new EventHandler(AL1_AlarmThreshold1Property_PropertyWritten);
            device.Alarms[1].AlarmThreshold2Property.PropertyWritten += new EventHandler(AL1_AlarmThreshold2Property_PropertyWritten);
            device.Alarms[1].OnDelayProperty.PropertyWritten += new EventHandler(AL1_OnDelayProperty_PropertyWritten);
            device.Alarms[1].OffDelayProperty.PropertyWritten += new EventHandler(AL1_OffDelayProperty_PropertyWritten);
            device.Alarms[1].HysteresisTypeProperty.PropertyWritten += new EventHandler(AL1_HysteresisTypeProperty_PropertyWritten);
            device.Alarms[1].HysteresisAmplitudeProperty.PropertyWritten += new EventHandler(AL1_HysteresisAmplitudeProperty_PropertyWritten);
            device.Alarms[2].RelayMemorizingProperty.PropertyWritten += new EventHandler(AL2_RelayMemorizingProperty_PropertyWritten);
            device.Alarms[2].AlarmMemorizingProperty.PropertyWritten += new EventHandler(AL2_AlarmMemorizingProperty_PropertyWritten);
            device.Alarms[2].LedLogicProperty.PropertyWritten += new EventHandler(AL2_LedLogicProperty_PropertyWritten);
            device.Alarms[2].RelayLogicProperty.PropertyWritten += new EventHandler(AL2_RelayLogicProperty_PropertyWritten);
            device.Alarms[2].TriggerModeProperty.PropertyWritten += new EventHandler(AL2_TriggerModeProperty_PropertyWritten);
            device.Alarms[2].MemorizedAlarmStateProperty.PropertyWritten += new EventHandler(AL2_MemorizedAlarmStateProperty_PropertyWritten);
            device.Alarms[2].AlarmThreshold1Property.PropertyWritten += new EventHandler(AL2_AlarmThreshold1Property_PropertyWritten);
            device.Alarms[2].AlarmThreshold2Property.PropertyWritten += new EventHandler(AL2_AlarmThreshold2Property_PropertyWritten);
            device.Alarms[2].OnDelayProperty.PropertyWritten += new EventHandler(AL2_OnDelayProperty_PropertyWritten);
            device.Alarms[2].OffDelayProperty.PropertyWritten += new EventHandler(AL2_OffDelayProperty_PropertyWritten);
            device.Alarms[2].HysteresisTypeProperty.PropertyWritten += new EventHandler(AL2_HysteresisTypeProperty_PropertyWritten);
            device.Alarms[2].HysteresisAmplitudeProperty.PropertyWritten += new EventHandler(AL2_HysteresisAmplitudeProperty_PropertyWritten);

            //
            // Sortie
            //
            device.AnalogOutputs[1].OutputCaliberProperty.PropertyWritten += new EventHandler(AO1_OutputCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputLowerCaliberProperty.PropertyWritten += new EventHandler(AO1_OutputLowerCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputHigherCaliberProperty.PropertyWritten += new EventHandler(AO1_OutputHigherCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].LowerInputProperty.PropertyWritten += new EventHandler(AO1_LowerInputProperty_PropertyWritten);
            device.AnalogOutputs[1].HigherInputProperty.PropertyWritten += new EventHandler(AO1_HigherInputProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputLimitationProperty.PropertyWritten += new EventHandler(AO1_OutputLimitationProperty_PropertyWritten);
            device.AnalogOutputs[1].LowerOutputLimitProperty.PropertyWritten += new EventHandler(AO1_LowerOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[1].HigherOutputLimitProperty.PropertyWritten += new EventHandler(AO1_HigherOutputLimitProperty_PropertyWritten);

            device.AnalogOutputs[2].OutputCaliberProperty.PropertyWritten += new EventHandler(AO2_OutputCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputLowerCaliberProperty.PropertyWritten += new EventHandler(AO2_OutputLowerCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputHigherCaliberProperty.PropertyWritten += new EventHandler(AO2_OutputHigherCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].LowerInputProperty.PropertyWritten += new EventHandler(AO2_LowerInputProperty_PropertyWritten);
            device.AnalogOutputs[2].HigherInputProperty.PropertyWritten += new EventHandler(AO2_HigherInputProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputLimitationProperty.PropertyWritten += new EventHandler(AO2_OutputLimitationProperty_PropertyWritten);
            device.AnalogOutputs[2].LowerOutputLimitProperty.PropertyWritten += new EventHandler(AO2_LowerOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[2].HigherOutputLimitProperty.PropertyWritten += new EventHandler(AO2_HigherOutputLimitProperty_PropertyWritten);

            //
            // Afficheur
            //
            device.Hmi.AutoQuitMenusProperty.PropertyWritten += new EventHandler(AutoQuitMenusProperty_PropertyWritten);
            device.Hmi.DisplayContrastProperty.PropertyWritten += new EventHandler(DisplayContrastProperty_PropertyWritten);
        }

        /// <summary>
        /// Removing a freshly built EventHandler works because delegates compare equal when target
        /// and method match, so each line here must name exactly the handler its constructor line
        /// added. A pair left out keeps this mapping attached to the device and still sending
        /// writes after disposal.
        /// </summary>
        public override void Dispose()
        {
            //
            // général
            //
            device.AutoAbortSimulationProperty.PropertyWritten -= new EventHandler(AutoAbortSimulationProperty_PropertyWritten);
            device.ConfigurationAccessLevelProperty.PropertyWritten -= new EventHandler(ConfigurationAccessLevelProperty_PropertyWritten);

            //
            // Entree
            //
            device.AnalogInput.SimulatedValueProperty.PropertyWritten -= new EventHandler(SimulatedValueProperty_PropertyWritten);
            device.AnalogInput.SimulationEnabledProperty.PropertyWritten -= new EventHandler(SimulationEnabledProperty_PropertyWritten);
            device.AnalogInput.FormattedValueLowerLimitProperty.PropertyWritten -= new EventHandler(FormattedValueLowerLimitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueHigherLimitProperty.PropertyWritten -= new EventHandler(FormattedValueHigherLimitProperty_PropertyWritten);
            device.AnalogInput.CutOffEnabledProperty.PropertyWritten -= new EventHandler(CutOffEnabledProperty_PropertyWritten);
            device.AnalogInput.CutOffValueProperty.PropertyWritten -= new EventHandler(FormattedValueCutOffProperty_PropertyWritten);
            device.AnalogInput.FormattedValueOffsetProperty.PropertyWritten -= new EventHandler(FormattedValueOffsetProperty_PropertyWritten);
            device.AnalogInput.FormattedValueFilterProperty.PropertyWritten -= new EventHandler(FormattedValueFilterProperty_PropertyWritten);
            device.AnalogInput.MeasuredValueTypeProperty.PropertyWritten -= new EventHandler(MeasuredValueTypeProperty_PropertyWritten);
            device.AnalogInput.FormattedValueDecimalsProperty.PropertyWritten -= new EventHandler(FormattedValueDecimalsProperty_PropertyWritten);
            device.AnalogInput.FormattedValueFunctionProperty.PropertyWritten -= new EventHandler(FormattedValueFunctionProperty_PropertyWritten);
            device.AnalogInput.FormattedValueResolutionProperty.PropertyWritten -= new EventHandler(FormattedValueResolutionProperty_PropertyWritten);
            device.AnalogInput.ProcessInputSegmentsProperty.PropertyWritten -= new EventHandler(LinearizationPointsProperty_PropertyWritten);
            device.AnalogInput.FrequencyRangeProperty.PropertyWritten -= new EventHandler(FrequencyRangeProperty_PropertyWritten);

            //
            // Alarmes
            //
            device.Alarms[1].RelayMemorizingProperty.PropertyWritten -= new EventHandler(AL1_RelayMemorizingProperty_PropertyWritten);
            device.Alarms[1].AlarmMemorizingProperty.PropertyWritten -= new EventHandler(AL1_AlarmMemorizingProperty_PropertyWritten);
            device.Alarms[1].LedLogicProperty.PropertyWritten -= new EventHandler(AL1_LedLogicProperty_PropertyWritten);
            device.Alarms[1].RelayLogicProperty.PropertyWritten -= new EventHandler(AL1_RelayLogicProperty_PropertyWritten);
            device.Alarms[1].TriggerModeProperty.PropertyWritten -= new EventHandler(AL1_TriggerModeProperty_PropertyWritten);
            device.Alarms[1].MemorizedAlarmStateProperty.PropertyWritten -= new EventHandler(AL1_MemorizedAlarmStateProperty_PropertyWritten);
            device.Alarms[1].AlarmThreshold1Property.PropertyWritten -= new EventHandler(AL1_AlarmThreshold1Property_PropertyWritten);
            device.Alarms[1].AlarmThreshold2Property.PropertyWritten -= new EventHandler(AL1_AlarmThreshold2Property_PropertyWritten);
            device.Alarms[1].OnDelayProperty.PropertyWritten -= new EventHandler(AL1_OnDelayProperty_PropertyWritten);
            device.Alarms[1].OffDelayProperty.PropertyWritten -= new EventHandler(AL1_OffDelayProperty_PropertyWritten);
            device.Alarms[1].HysteresisTypeProperty.PropertyWritten -= new EventHandler(AL1_HysteresisTypeProperty_PropertyWritten);
            device.Alarms[1].HysteresisAmplitudeProperty.PropertyWritten -= new EventHandler(AL1_HysteresisAmplitudeProperty_PropertyWritten);
            device.Alarms[2].RelayMemorizingProperty.PropertyWritten -= new EventHandler(AL2_RelayMemorizingProperty_PropertyWritten);
            device.Alarms[2].AlarmMemorizingProperty.PropertyWritten -= new EventHandler(AL2_AlarmMemorizingProperty_PropertyWritten);
            device.Alarms[2].LedLogicProperty.PropertyWritten -= new EventHandler(AL2_LedLogicProperty_PropertyWritten);
            device.Alarms[2].RelayLogicProperty.PropertyWritten -= new EventHandler(AL2_RelayLogicProperty_PropertyWritten);
            device.Alarms[2].TriggerModeProperty.PropertyWritten -= new EventHandler(AL2_TriggerModeProperty_PropertyWritten);
            device.Alarms[2].MemorizedAlarmStateProperty.PropertyWritten -= new EventHandler(AL2_MemorizedAlarmStateProperty_PropertyWritten);
            device.Alarms[2].AlarmThreshold1Property.PropertyWritten -= new EventHandler(AL2_AlarmThreshold1Property_PropertyWritten);
            device.Alarms[2].AlarmThreshold2Property.PropertyWritten -= new EventHandler(AL2_AlarmThreshold2Property_PropertyWritten);
            device.Alarms[2].OnDelayProperty.PropertyWritten -= new EventHandler(AL2_OnDelayProperty_PropertyWritten);
            device.Alarms[2].OffDelayProperty.PropertyWritten -= new EventHandler(AL2_OffDelayProperty_PropertyWritten);
            device.Alarms[2].HysteresisTypeProperty.PropertyWritten -= new EventHandler(AL2_HysteresisTypeProperty_PropertyWritten);
            device.Alarms[2].HysteresisAmplitudeProperty.PropertyWritten -= new EventHandler(AL2_HysteresisAmplitudeProperty_PropertyWritten);

            //
            // Sortie
            //
            device.AnalogOutputs[1].OutputCaliberProperty.PropertyWritten -= new EventHandler(AO1_OutputCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputLowerCaliberProperty.PropertyWritten -= new EventHandler(AO1_OutputLowerCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputHigherCaliberProperty.PropertyWritten -= new EventHandler(AO1_OutputHigherCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].LowerInputProperty.PropertyWritten -= new EventHandler(AO1_LowerInputProperty_PropertyWritten);
            device.AnalogOutputs[1].HigherInputProperty.PropertyWritten -= new EventHandler(AO1_HigherInputProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputLimitationProperty.PropertyWritten -= new EventHandler(AO1_OutputLimitationProperty_PropertyWritten);
            device.AnalogOutputs[1].LowerOutputLimitProperty.PropertyWritten -= new EventHandler(AO1_LowerOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[1].HigherOutputLimitProperty.PropertyWritten -= new EventHandler(AO1_HigherOutputLimitProperty_PropertyWritten);

            device.AnalogOutputs[2].OutputCaliberProperty.PropertyWritten -= new EventHandler(AO2_OutputCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputLowerCaliberProperty.PropertyWritten -= new EventHandler(AO2_OutputLowerCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputHigherCaliberProperty.PropertyWritten -= new EventHandler(AO2_OutputHigherCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].LowerInputProperty.PropertyWritten -= new EventHandler(AO2_LowerInputProperty_PropertyWritten);
            device.AnalogOutputs[2].HigherInputProperty.PropertyWritten -= new EventHandler(AO2_HigherInputProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputLimitationProperty.PropertyWritten -= new EventHandler(AO2_OutputLimitationProperty_PropertyWritten);
            device.AnalogOutputs[2].LowerOutputLimitProperty.PropertyWritten -= new EventHandler(AO2_LowerOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[2].HigherOutputLimitProperty.PropertyWritten -= new EventHandler(AO2_HigherOutputLimitProperty_PropertyWritten);

            //
            // Afficheur
            //
            device.Hmi.AutoQuitMenusProperty.PropertyWritten -= new EventHandler(AutoQuitMenusProperty_PropertyWritten);
            device.Hmi.DisplayContrastProperty.PropertyWritten -= new EventHandler(DisplayContrastProperty_PropertyWritten);
        }


        #region events implementation

        //
        // Entrée
        //

        private void LinearizationPointsProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Any change to the segments property resends the whole table, using the same table
            // address and size that ReadInputConfig and WriteInputConfig pass.
            this.WriteProcessInputSegments((ZENRETIX_InputTable)device.AnalogInput.ProcessInputSegmentsProperty, 0x0AD0, 0xAE);
        }


        private void FrequencyRangeProperty_PropertyWritten(object sender, EventArgs e)
        {
            // 0x01C0 is register 0x1C byte 0, the place ReadInputConfig reads as regs[2] in its
            // block that starts at 0x1B. Casting through int first lets an enum-typed or boxed
            // value reach a byte.
            byte val = (byte)(int)(device.AnalogInput.FrequencyRangeProperty.Value); // Range Map "SELECTOR_SHORT" [0, maxValue=4]. Select one value among a short list
            this.WriteEightBits(val, 0x01C0);
        }

        //
        // Alarmes
        //

        private void AL1_HysteresisAmplitudeProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x008A is 0x81 + 18/2, the register where ReadAlarmConfig reads the hysteresis
            // amplitude for alarm 1 at byte offset 18.
            float val = (float)device.Alarms[1].HysteresisAmplitudeProperty.RawValue;
            this.WriteOneFloat(val, 0x008A);
        }

        private void AL1_HysteresisTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0838 is 0x81 * 16 + 5 * 8, the byte that ReadAlarmConfig reads as regs[5] for
            // alarm 1. An int above 255 keeps only its low eight bits in an unchecked build.
            byte val = (byte)(int)(device.Alarms[1].HysteresisTypeProperty.Value); // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            int bitRelativeAddress = 0x0838;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL1_OnDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0840 is 0x81 * 16 + 6 * 8, the regs[6] byte that ReadAlarmConfig reads as the
            // on-delay.
            byte val = (byte)(((InteractiveDecimal)device.Alarms[1].OnDelayProperty).Value); // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)
            int bitRelativeAddress = 0x0840;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL1_OffDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0848 is 0x81 * 16 + 7 * 8, the regs[7] off-delay byte of alarm 1's block.
            byte val = (byte)(((InteractiveDecimal)device.Alarms[1].OffDelayProperty).Value); // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)
            int bitRelativeAddress = 0x0848;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL1_TriggerModeProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0830 is 0x81 * 16 + 4 * 8, the regs[4] trigger-mode byte of alarm 1's block.
            byte val = (byte)(int)(device.Alarms[1].TriggerModeProperty.Value); // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            int bitRelativeAddress = 0x0830;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL1_AlarmThreshold1Property_PropertyWritten(object sender, EventArgs argsr)
        {
            // 0x0086 is 0x81 + 10/2, the register where ReadAlarmConfig reads threshold 1 at byte
            // offset 10.
            float val = (float)device.Alarms[1].AlarmThreshold1Property.RawValue;
            this.WriteOneFloat(val, 0x0086);
        }

        private void AL1_AlarmThreshold2Property_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0088 is 0x81 + 14/2, the register for threshold 2 at byte offset 14.
            float val = (float)device.Alarms[1].AlarmThreshold2Property.RawValue;
            this.WriteOneFloat(val, 0x0088);
        }

        private void AL1_AlarmMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0810 is 0x81 * 16, the first byte of alarm 1's block (regs[0]). True is sent as 1
            // and false as 0.
            byte val = (device.Alarms[1].AlarmMemorizingProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            int bitRelativeAddress = 0x0810;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL1_RelayMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0818 is 0x81 * 16 + 8, the regs[1] byte of alarm 1's block.
            byte val = (device.Alarms[1].RelayMemorizingProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            int bitRelativeAddress = 0x0818;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL1_LedLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0820 is the regs[2] byte of alarm 1's block.
            byte val = (device.Alarms[1].LedLogicProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            int bitRelativeAddress = 0x0820;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL1_RelayLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0828 is the regs[3] byte of alarm 1's block.
            byte val = (device.Alarms[1].RelayLogicProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            int bitRelativeAddress = 0x0828;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL1_MemorizedAlarmStateProperty_PropertyWritten(object sender, EventArgs args) // alarm reset
        {
            // Only a change to false sends anything: clearing the memorized state issues a reset
            // command, and setting it to true writes nothing. Alarm 1 sends 1, alarm 2 sends 2,
            // and ResetInputMinMax sends 5, all to the same address 0x0520.
            if (device.Alarms[1].MemorizedAlarmStateProperty.Value == false)
            {
                byte val = 1;
                this.WriteEightBits(val, 0x0520);
            }
        }


        private void AL2_HysteresisAmplitudeProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Alarm 2's block starts 11 registers after alarm 1's, at 0x8C, so 0x0095 is 0x8C +
            // 18/2, the hysteresis amplitude register.
            float val = (float)device.Alarms[2].HysteresisAmplitudeProperty.RawValue;
            this.WriteOneFloat(val, 0x0095);
        }

        private void AL2_HysteresisTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x08E8 is 0x8C * 16 + 5 * 8, the regs[5] hysteresis-type byte of alarm 2's block.
            byte val = (byte)(int)(device.Alarms[2].HysteresisTypeProperty.Value); // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            int bitRelativeAddress = 0x08E8;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL2_OnDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x08F0 is the regs[6] on-delay byte of alarm 2's block starting at 0x8C.
            byte val = (byte)(((InteractiveDecimal)device.Alarms[2].OnDelayProperty).Value); // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)
            int bitRelativeAddress = 0x08F0;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL2_OffDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x08F8 is the regs[7] off-delay byte of alarm 2's block.
            byte val = (byte)(((InteractiveDecimal)device.Alarms[2].OffDelayProperty).Value); // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)
            int bitRelativeAddress = 0x08F8;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL2_TriggerModeProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x08E0 is the regs[4] trigger-mode byte of alarm 2's block.
            byte val = (byte)(int)(device.Alarms[2].TriggerModeProperty.Value); // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            int bitRelativeAddress = 0x08E0;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL2_AlarmThreshold1Property_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0091 is 0x8C + 10/2, alarm 2's threshold 1 register.
            float val = (float)device.Alarms[2].AlarmThreshold1Property.RawValue;
            this.WriteOneFloat(val, 0x0091);
        }

        private void AL2_AlarmThreshold2Property_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0093 is 0x8C + 14/2, alarm 2's threshold 2 register.
            float val = (float)device.Alarms[2].AlarmThreshold2Property.RawValue;
            this.WriteOneFloat(val, 0x0093);
        }

        private void AL2_AlarmMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x08C0 is 0x8C * 16, the regs[0] byte of alarm 2's block.
            byte val = (device.Alarms[2].AlarmMemorizingProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            int bitRelativeAddress = 0x08C0;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL2_RelayMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x08C8 is the regs[1] byte of alarm 2's block.
            byte val = (device.Alarms[2].RelayMemorizingProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            int bitRelativeAddress = 0x08C8;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL2_LedLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte val = (device.Alarms[2].LedLogicProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            int bitRelativeAddress = 0x08D0;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL2_RelayLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte val = (device.Alarms[2].RelayLogicProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            int bitRelativeAddress = 0x08D8;
            this.WriteEightBits(val, bitRelativeAddress);
        }

        private void AL2_MemorizedAlarmStateProperty_PropertyWritten(object sender, EventArgs args) // alarm reset
        {
            // Same reset address as alarm 1, but with value 2. As with alarm 1, only a change to
            // false triggers the write.
            if (device.Alarms[2].MemorizedAlarmStateProperty.Value == false)
            {
                byte val = 2;
                this.WriteEightBits(val, 0x0520);
            }
        }

        //
        // Sortie
        //


        private void AO1_OutputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            // The constant 0x0630 is 0x63 * 16, the regs[0] caliber byte of output 1's block in
            // ReadOutputConfig. It goes to WriteEightBits like every other single-byte address
            // here, whatever the local's name suggests.
            int relativeByteAddress = 0x0630;
            this.WriteEightBits((byte)device.AnalogOutputs[1].OutputCaliberProperty.Value, relativeByteAddress);
        }

        private void AO1_HigherInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            int relativeByteAddress = 0x006A;
            // 0x006A is 0x63 + 14/2, the register where output 1's block holds the higher input
            // value.
            this.WriteOneFloat((float)device.AnalogOutputs[1].HigherInputProperty.RawValue, relativeByteAddress);
        }

        private void AO1_LowerInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            int relativeByteAddress = 0x0068;
            // 0x0068 is 0x63 + 10/2, output 1's lower input register.
            this.WriteOneFloat((float)device.AnalogOutputs[1].LowerInputProperty.RawValue, relativeByteAddress);
        }

        private void AO1_OutputLimitationProperty_PropertyWritten(object sender, EventArgs args)
        {
            // regs[18] of output 1's block lies in register 0x63 + 9 = 0x6C, so its byte address
            // is 0x06C0.
            byte val = (device.AnalogOutputs[1].OutputLimitationProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            this.WriteEightBits(val, 0x06C0);
        }

        private void AO1_LowerOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float val = (float)device.AnalogOutputs[1].LowerOutputLimitProperty.RawValue;
            // 0x006E is 0x63 + 22/2, output 1's lower output limit register.
            this.WriteOneFloat(val, 0x006E);
        }

        private void AO1_HigherOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float val = (float)device.AnalogOutputs[1].HigherOutputLimitProperty.RawValue;
            // 0x0070 is 0x63 + 26/2, output 1's higher output limit register.
            this.WriteOneFloat(val, 0x0070);
        }

        private void AO1_OutputLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float val = (float)device.AnalogOutputs[1].OutputLowerCaliberProperty.RawValue;
            // 0x0064 is 0x63 + 2/2, output 1's lower caliber register.
            this.WriteOneFloat(val, 0x0064);
        }

        private void AO1_OutputHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float val = (float)device.AnalogOutputs[1].OutputHigherCaliberProperty.RawValue;
            // 0x0066 is 0x63 + 6/2, output 1's higher caliber register.
            this.WriteOneFloat(val, 0x0066);
        }

        private void AO2_OutputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Output 2's block starts at 0x72, so its caliber byte is at 0x72 * 16 = 0x0720.
            int relativeByteAddress = 0x0720;
            this.WriteEightBits((byte)device.AnalogOutputs[2].OutputCaliberProperty.Value, relativeByteAddress);
        }

        private void AO2_HigherInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            int relativeByteAddress = 0x0079;
            // 0x0079 is 0x72 + 14/2, output 2's higher input register.
            this.WriteOneFloat((float)device.AnalogOutputs[2].HigherInputProperty.RawValue, relativeByteAddress);
        }

        private void AO2_LowerInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            int relativeByteAddress = 0x0077;
            // 0x0077 is 0x72 + 10/2, output 2's lower input register.
            this.WriteOneFloat((float)device.AnalogOutputs[2].LowerInputProperty.RawValue, relativeByteAddress);
        }

        private void AO2_OutputLimitationProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte val = (device.AnalogOutputs[2].OutputLimitationProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            // regs[18] of output 2's block is in register 0x72 + 9 = 0x7B, giving byte address
            // 0x07B0.
            this.WriteEightBits(val, 0x07B0);
        }

        private void AO2_LowerOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float val = (float)device.AnalogOutputs[2].LowerOutputLimitProperty.RawValue;
            // 0x007D is 0x72 + 22/2, output 2's lower output limit register.
            this.WriteOneFloat(val, 0x007D);
        }

        private void AO2_HigherOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float val = (float)device.AnalogOutputs[2].HigherOutputLimitProperty.RawValue;
            // 0x007F is 0x72 + 26/2, output 2's higher output limit register.
            this.WriteOneFloat(val, 0x007F);
        }

        private void AO2_OutputLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float val = (float)device.AnalogOutputs[2].OutputLowerCaliberProperty.RawValue;
            // 0x0073 is 0x72 + 2/2, output 2's lower caliber register.
            this.WriteOneFloat(val, 0x0073);
        }

        private void AO2_OutputHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float val = (float)device.AnalogOutputs[2].OutputHigherCaliberProperty.RawValue;
            // 0x0075 is 0x72 + 6/2, output 2's higher caliber register.
            this.WriteOneFloat(val, 0x0075);
        }

        //
        // Afficheur
        //
        private void DisplayContrastProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0198 is 0x19 * 16 + 8, which is regs[3] of the product block that starts at 0x18.
            // That is where ReadProductConfig reads the contrast.
            byte val = (byte)(int)(device.Hmi.DisplayContrastProperty.Value); // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            this.WriteEightBits(val, 0x0198);
        }
        private void AutoQuitMenusProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0190 is regs[2] of the product block, the auto-quit flag.
            byte val = (device.Hmi.AutoQuitMenusProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            this.WriteEightBits(val, 0x0190);
        }

        //
        // Entrée
        //

        private void MeasuredValueTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x01C8 is regs[3] of the input block starting at 0x1B, the measured value type byte.
            int relativeByteAddress = 0x01C8;
            this.WriteEightBits((byte)device.AnalogInput.MeasuredValueTypeProperty.Value, relativeByteAddress);
        }

        private void FormattedValueHigherLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0028 is 0x1B + 26/2, the input block's higher formatted limit float.
            float val = (float)device.AnalogInput.FormattedValueHigherLimitProperty.RawValue;
            this.WriteOneFloat(val, 0x0028);
        }

        private void FormattedValueLowerLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0026 is 0x1B + 22/2, the lower formatted limit float.
            float val = (float)device.AnalogInput.FormattedValueLowerLimitProperty.RawValue;
            this.WriteOneFloat(val, 0x0026);
        }

        private void FormattedValueOffsetProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x002C is 0x1B + 34/2, the offset float, which is the last one in the input block.
            float val = (float)device.AnalogInput.FormattedValueOffsetProperty.RawValue;
            this.WriteOneFloat(val, 0x002C);
        }

        private void FormattedValueCutOffProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Subscribed to CutOffValueProperty. 0x002A is 0x1B + 30/2, the cut-off float in the
            // input block.
            float val = (float)device.AnalogInput.CutOffValueProperty.RawValue;
            this.WriteOneFloat(val, 0x002A);
        }

        private void CutOffEnabledProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte val = (device.AnalogInput.CutOffEnabledProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            // 0x0210 is 0x21 * 16, the regs[12] cut-off enable byte of the input block.
            this.WriteEightBits(val, 0x0210);
        }

        private void SimulatedValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0061 is 0x49 + 48/2, the same float that ReadAllVariables reads back at byte 48
            // and stores into SimulatedValueProperty.
            float val = (float)device.AnalogInput.SimulatedValueProperty.RawValue;
            this.WriteOneFloat(val, 0x0061);
        }

        private void SimulationEnabledProperty_PropertyWritten(object sender, EventArgs e)
        {
            byte val = (device.AnalogInput.SimulationEnabledProperty.Value) ? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            // 0x01A0 is regs[4] of the product block, the byte that ReadProductConfig loads into
            // SimulationEnabledProperty.
            this.WriteEightBits(val, 0x01A0);
        }

        private void FormattedValueFilterProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x0218 is regs[13] of the input block, the filter byte.
            byte val = (byte)((InteractiveDecimal)device.AnalogInput.FormattedValueFilterProperty).Value; // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)
            this.WriteEightBits(val, 0x0218);
        }

        private void FormattedValueResolutionProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x01F0 is regs[8] of the input block. True becomes 1 and false becomes 0.
            byte val = (device.AnalogInput.FormattedValueResolutionProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            this.WriteEightBits(val, 0x01F0);
        }

        private void FormattedValueDecimalsProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x01F8 is regs[9] of the input block, the decimals byte.
            byte val = (byte)device.AnalogInput.FormattedValueDecimalsProperty.Value; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            this.WriteEightBits(val, 0x01F8);
        }

        private void FormattedValueFunctionProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x01E8 is regs[7] of the input block, the function byte.
            byte val = (byte)device.AnalogInput.FormattedValueFunctionProperty.Value; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            this.WriteEightBits(val, 0x01E8);
        }

        //
        // général
        //

        private void ConfigurationAccessLevelProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Sends the selector's Index rather than its Value, matching how ReadProductConfig and
            // WriteProductConfig treat regs[0] at 0x0180.
            byte val = (byte)device.ConfigurationAccessLevelProperty.Index; // Range Map "SELECTOR_BYTE" [0x00, 0x01].  8 bits unsigned integer (raw)
            this.WriteEightBits(val, 0x0180);
        }

        private void AutoAbortSimulationProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x01A8 is regs[5] of the product block, which ReadProductConfig loads into
            // AutoAbortSimulationProperty.
            byte val = (device.AutoAbortSimulationProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            this.WriteEightBits(val, 0x01A8);
        }

        #endregion


        #region region implementation

        /// <summary>
        /// Decodes the identity bytes and pushes them into device.Identity. The support check runs
        /// before any update, so when it throws, every identity property keeps its previous value.
        /// </summary>
        private void ProcessIdentityRegion(byte[] regs)
        {
            byte serialPrefix1 = regs[0]; // Range Map "ASCII_CHARACTER" [0, maxValue=255]. ASCII Character (raw)
            byte serialPrefix2 = regs[1]; // Range Map "ASCII_CHARACTER" [0, maxValue=255]. ASCII Character (raw)
            ushort serialNum = ModbusToolkit.BytesToUShort(regs, 2); // Range Map "UNSIGNED_INTEGER_16" [0, maxValue=9999]. 16 bits unsigned integer (raw)
            ushort productFamily = ModbusToolkit.BytesToUShort(regs, 4); // Range Map "PRODUCT_FAMILY" [0, maxValue=65535]. An Integer that is coded in the productModel (raw)
            byte specialVersion = regs[6]; // Range Map "SPECIAL_VERSION" [0, maxValue=255]. A bit field for the special version of the product (raw)
            byte firmwareRevision = regs[7]; // Range Map "SW_REVISION" [0, maxValue=255]. Fimware revision (raw)
            byte reserved2 = regs[9]; // Range Map "NUMERIC_8" [0, maxValue=255]. 8-Bit number (raw)
            // Bit 0 of regs[9] must be clear. For example, regs[9] = 0x01 makes ext1Present false
            // and the method throws, while 0x00 or 0x02 passes.
            bool ext1Present = (reserved2 & 0x01) == 0;

            if (!ext1Present)
            {
                throw new UnsupportedFeatureException(Trad.GetString("IXL_NOT_SUPPORTED"));
            }

            // Bits 2 to 4 of specialVersion give the alarm count and bits 0 to 1 give the output
            // count. For example, specialVersion 0x0A (binary 1010) yields 2 alarms and 2 outputs.
            int alarmsCount = (specialVersion >> 2) & 0x07;
            int analogOutputsCount = specialVersion & 0x03;
            // The model is the family number, a literal F, and the output count: family 1234 with
            // 2 outputs gives "1234F2".
            string productModel = String.Format("{0}F{1}", productFamily, analogOutputsCount);

            // The serial is the two ASCII bytes followed by the number padded to four digits:
            // bytes 'A','B' and serialNum 42 give "AB0042". A number above 9999 would print all
            // its digits.
            StringBuilder serial = new StringBuilder();
            serial.Append(Encoding.ASCII.GetChars(regs, 0, 2));
            serial.Append(serialNum.ToString("0000"));

            device.Identity.SerialNumberProperty.Update(serial.ToString());
            device.Identity.ProductModelProperty.Update(productModel);
            device.Identity.ProductFamilyProperty.Update(productFamily);
            device.Identity.AlarmsCountProperty.Update(alarmsCount);
            device.Identity.AnalogOutputsCountProperty.Update(analogOutputsCount);
            device.Identity.FirmwareIndexProperty.Update(firmwareRevision);

            // The revision byte splits into hundreds and remainder: 105 becomes "1.05" and 7
            // becomes "0.07".
            int fwMaj = firmwareRevision / 100;
            int fwMin = firmwareRevision % 100;
            device.Identity.FirmwareVersionProperty.Update(String.Format("{0}.{1}", fwMaj.ToString("0"), fwMin.ToString("00")));
        }

        /// <summary>
        /// Reads five registers (ten bytes) from 0x12, which is exactly the region
        /// ProcessIdentityRegion indexes up to regs[9]. The retry flag is forwarded to
        /// ReadRegisters.
        /// </summary>
        private void ReadIdentity(bool readAll, bool retry)
        {
            byte[] regs = this.ReadRegisters(0x12, 5, retry);
            this.ProcessIdentityRegion(regs);
        }

        private void WriteIdentity()
        {
        }

        /// <summary>
        /// Only a full read touches the device. The block is 19 registers (38 bytes) from 0x1B,
        /// with four floats at byte offsets 22, 26, 30 and 34 filling its end.
        /// </summary>
        private void ReadInputConfig(bool readAll)
        {
            if (readAll)
            {
                byte[] regs = this.ReadRegisters(0x1B, 19);

                byte freqRange = regs[2]; // Range Map "SELECTOR_SHORT" [0, maxValue=4]. Select one value among a short list
                byte measType = regs[3]; // Range Map "SELECTOR_SHORT" [0, maxValue=3]. Select one value among a short list
                byte func = regs[7]; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
                byte res = regs[8]; // Range Map "BOOLEAN" [0, maxValue=1]
                byte decs = regs[9]; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
                byte useCutScroll = regs[12]; // Range Map "BOOLEAN" [0, maxValue=1]
                byte filtreSysteme = regs[13]; // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)
                float valReelLow = ModbusToolkit.BytesToFloat(regs, 22);  // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
                float valReelHigh = ModbusToolkit.BytesToFloat(regs, 26); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
                float valReelCut = ModbusToolkit.BytesToFloat(regs, 30); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
                float valReelOffset = ModbusToolkit.BytesToFloat(regs, 34); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue

                device.AnalogInput.FrequencyRangeProperty.Update(freqRange);
                device.AnalogInput.MeasuredValueTypeProperty.Update(measType);
                device.AnalogInput.FormattedValueFunctionProperty.Update(func);
                device.AnalogInput.FormattedValueResolutionProperty.Update(res == 0 ? false : true);
                device.AnalogInput.FormattedValueDecimalsProperty.Update(decs);
                device.AnalogInput.CutOffEnabledProperty.Update(useCutScroll == 0 ? false : true);
                device.AnalogInput.FormattedValueFilterProperty.Update(filtreSysteme);
                // Runs after FrequencyRangeProperty.Update, so anything FrequencyRange derives
                // from that property reflects the range just read. The measured value's bounds are
                // then set from the calibers.
                device.AnalogInput.MeasuredValueHigherCaliberProperty.Update(device.AnalogInput.FrequencyRange.SuggestedMaximum);
                device.AnalogInput.MeasuredValueProperty.Minimum = device.AnalogInput.LowerCaliber;
                device.AnalogInput.MeasuredValueProperty.Maximum = device.AnalogInput.HigherCaliber;
                // Floats go through RawUpdate while selectors and flags go through Update, the
                // same split the write handlers keep between RawValue and Value.
                device.AnalogInput.FormattedValueLowerLimitProperty.RawUpdate(valReelLow);
                device.AnalogInput.FormattedValueHigherLimitProperty.RawUpdate(valReelHigh);
                device.AnalogInput.CutOffValueProperty.RawUpdate(valReelCut);
                device.AnalogInput.FormattedValueOffsetProperty.RawUpdate(valReelOffset);

                // The segments table is read separately, after the main block, at the same address
                // and size that the write methods use.
                this.ReadProcessInputSegments((ZENRETIX_InputTable)device.AnalogInput.ProcessInputSegmentsProperty, 0x0AD0, 0xAE);
            }
        }

        /// <summary>
        /// Builds the same 38-byte layout that ReadInputConfig parses. Bytes 0, 1, 4 to 6, 10, 11
        /// and 14 to 21 are never set and are sent as zero. After the block, the whole segments
        /// table is written.
        /// </summary>
        private void WriteInputConfig()
        {
            byte[] regs = new byte[38];

            regs[2] = (byte)(int)device.AnalogInput.FrequencyRangeProperty.Value; // Range Map "SELECTOR_SHORT" [0, maxValue=4]. Select one value among a short list
            regs[3] = (byte)(int)device.AnalogInput.MeasuredValueTypeProperty.Value; // Range Map "SELECTOR_SHORT" [0, maxValue=3]. Select one value among a short list
            regs[7] = (byte)(int)device.AnalogInput.FormattedValueFunctionProperty.Value; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            regs[8] = (device.AnalogInput.FormattedValueResolutionProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            regs[9] = (byte)(int)device.AnalogInput.FormattedValueDecimalsProperty.Value; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            regs[12] = (device.AnalogInput.CutOffEnabledProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            regs[13] = (byte)((InteractiveDecimal)device.AnalogInput.FormattedValueFilterProperty).Value; // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)

            ModbusToolkit.FloatToBytes((float)device.AnalogInput.FormattedValueLowerLimitProperty.RawValue, regs, 22); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.FormattedValueHigherLimitProperty.RawValue, regs, 26); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.CutOffValueProperty.RawValue, regs, 30); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.FormattedValueOffsetProperty.RawValue, regs, 34); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue

            this.WriteRegisters(0x1B, 19, regs);

            this.WriteProcessInputSegments((ZENRETIX_InputTable)device.AnalogInput.ProcessInputSegmentsProperty, 0x0AD0, 0xAE);
        }

        /// <summary>
        /// Alarm N's block starts at 0x81 + (N - 1) * 11, so alarm 1 reads from 0x81 and alarm 2
        /// from 0x8C, 11 registers (22 bytes) each. Without readAll nothing is read.
        /// </summary>
        private void ReadAlarmConfig(int alarmId, bool readAll)
        {
            if (readAll)
            {
                byte[] regs = this.ReadRegisters(0x81 + (alarmId - 1) * 11, 11);

                device.Alarms[alarmId].AlarmMemorizingProperty.Update(regs[0] == 0 ? false : true);
                device.Alarms[alarmId].RelayMemorizingProperty.Update(regs[1] == 0 ? false : true);
                device.Alarms[alarmId].LedLogicProperty.Update(regs[2] == 0 ? false : true);
                device.Alarms[alarmId].RelayLogicProperty.Update(regs[3] == 0 ? false : true);
                device.Alarms[alarmId].TriggerModeProperty.Update(regs[4]);
                byte hysType = regs[5]; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
                byte onDelay = regs[6]; // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)
                byte offDelay = regs[7]; // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)
                // Both thresholds are converted to decimal before RawUpdate, while the amplitude
                // below is passed as float.
                decimal threshold1 = (decimal)ModbusToolkit.BytesToFloat(regs, 10);  // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
                decimal threshold2 = (decimal)ModbusToolkit.BytesToFloat(regs, 14); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue

                device.Alarms[alarmId].AlarmThreshold1Property.RawUpdate(threshold1);
                device.Alarms[alarmId].AlarmThreshold2Property.RawUpdate(threshold2);
                float amplitude = ModbusToolkit.BytesToFloat(regs, 18); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue

                device.Alarms[alarmId].OnDelayProperty.Update(onDelay);
                device.Alarms[alarmId].OffDelayProperty.Update(offDelay);
                device.Alarms[alarmId].HysteresisTypeProperty.Update(hysType);
                device.Alarms[alarmId].HysteresisAmplitudeProperty.RawUpdate(amplitude);
            }
        }

        /// <summary>
        /// Fills the 22-byte layout that ReadAlarmConfig parses. Bytes 8 and 9 are left at zero,
        /// and the floats land at offsets 10, 14 and 18.
        /// </summary>
        private void WriteAlarmConfig(int alarmId)
        {
            byte[] regs = new byte[22];

            regs[0] = (device.Alarms[alarmId].AlarmMemorizingProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            regs[1] = (device.Alarms[alarmId].RelayMemorizingProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            regs[2] = (device.Alarms[alarmId].LedLogicProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            regs[3] = (device.Alarms[alarmId].RelayLogicProperty.Value)? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            regs[4] = (byte)(int)device.Alarms[alarmId].TriggerModeProperty.Value; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            regs[5] = (byte)(int)device.Alarms[alarmId].HysteresisTypeProperty.Value; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            regs[6] = (byte)((InteractiveDecimal)device.Alarms[alarmId].OnDelayProperty).Value; // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)
            regs[7] = (byte)((InteractiveDecimal)device.Alarms[alarmId].OffDelayProperty).Value; // Range Map "DECIMAL" [0, maxValue=99]. Unsigned 8 bit fixed point value (3.1)

            ModbusToolkit.FloatToBytes((float)device.Alarms[alarmId].AlarmThreshold1Property.RawValue, regs, 10); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            ModbusToolkit.FloatToBytes((float)device.Alarms[alarmId].AlarmThreshold2Property.RawValue, regs, 14); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            ModbusToolkit.FloatToBytes((float)device.Alarms[alarmId].HysteresisAmplitudeProperty.RawValue, regs, 18); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue

            this.WriteRegisters(0x81 + (alarmId - 1) * 11, 11, regs);
        }

        /// <summary>
        /// Output 1 uses 15 registers from 0x63 and output 2 uses 15 from 0x72; 0x63 + 15 = 0x72,
        /// so the two blocks are adjacent.
        /// </summary>
        private void ReadOutputConfig(int analogOutputId, bool readAll)
        {
            if (readAll)
            {
                byte[] regs;

                switch (analogOutputId)
                {
                    case 1: regs = this.ReadRegisters(0x63, 15); break;
                    case 2: regs = this.ReadRegisters(0x72, 15); break;
                    // The id is only checked on a full read. With readAll false, any id returns
                    // without reading or throwing.
                    default: throw new Exception("Invalid analogOutputId");
                }

                byte cal = regs[0]; // Range Map "SELECTOR_SHORT" [0, maxValue=1]. Select one value among a short list
                float calLow = ModbusToolkit.BytesToFloat(regs, 2);  // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
                float calHigh = ModbusToolkit.BytesToFloat(regs, 6); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
                float inLow = ModbusToolkit.BytesToFloat(regs, 10);  // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
                float inHigh = ModbusToolkit.BytesToFloat(regs, 14); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
                byte lim = regs[18]; // Range Map "BOOLEAN" [0, maxValue=1]
                float limLow = ModbusToolkit.BytesToFloat(regs, 22); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
                float limHigh = ModbusToolkit.BytesToFloat(regs, 26); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue

                device.AnalogOutputs[analogOutputId].OutputCaliberProperty.Update(cal);
                device.AnalogOutputs[analogOutputId].OutputLowerCaliberProperty.RawUpdate(calLow);
                device.AnalogOutputs[analogOutputId].OutputHigherCaliberProperty.RawUpdate(calHigh);
                device.AnalogOutputs[analogOutputId].LowerInputProperty.RawUpdate(inLow);
                device.AnalogOutputs[analogOutputId].HigherInputProperty.RawUpdate(inHigh);
                device.AnalogOutputs[analogOutputId].OutputLimitationProperty.Update((lim == 0 ? false : true));
                device.AnalogOutputs[analogOutputId].LowerOutputLimitProperty.RawUpdate(limLow);
                device.AnalogOutputs[analogOutputId].HigherOutputLimitProperty.RawUpdate(limHigh);
            }
        }

        /// <summary>
        /// Fills a 30-byte layout with bytes 1 and 19 to 21 left at zero. The buffer is built from
        /// AnalogOutputs[analogOutputId] before the switch checks the id.
        /// </summary>
        private void WriteOutputConfig(int analogOutputId)
        {
            byte[] regs = new byte[30];

            regs[0] = (byte)(int)device.AnalogOutputs[analogOutputId].OutputCaliberProperty.Value; // Range Map "SELECTOR_SHORT" [0, maxValue=1]. Select one value among a short list
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].OutputLowerCaliberProperty.RawValue, regs, 2); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].OutputHigherCaliberProperty.RawValue, regs, 6); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].LowerInputProperty.RawValue, regs, 10); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].HigherInputProperty.RawValue, regs, 14); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            regs[18] = device.AnalogOutputs[analogOutputId].OutputLimitationProperty.Value ? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].LowerOutputLimitProperty.RawValue, regs, 22); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].HigherOutputLimitProperty.RawValue, regs, 26); // Range Map "ACTUAL_AMOUNT" [-999999, maxValue=999999]. (table 5.3.2) &lt;&gt; ProcessValue

            switch (analogOutputId)
            {
                case 1: this.WriteRegisters(0x63, 15, regs); break;
                case 2: this.WriteRegisters(0x72, 15, regs); break;
                default: throw new Exception("Invalid analogOutputId");
            }
        }

        private void ReadHmiConfig(bool readAll)
        {
        }

        private void WriteHmiConfig()
        {
        }

        /// <summary>
        /// The access level is read and updated on every call, even when readAll is false. The HMI
        /// and simulation flags come from the same three-register block and are updated only on a
        /// full read. These flags count as true only when their byte equals 1, so a byte of 2 reads
        /// as false here.
        /// </summary>
        private void ReadProductConfig(bool readAll)
        {
            byte[] regs = this.ReadRegisters(0x18, 3);

            byte confLevelIndex = regs[0]; // Range Map "SELECTOR_BYTE" [0x00, 0x01].  8 bits unsigned integer (raw)

            device.ConfigurationAccessLevelProperty.Update(confLevelIndex);

            if (readAll)
            {
                byte autoQuitMenus = regs[2]; // Range Map "BOOLEAN" [0, maxValue=1]
                byte contrast = regs[3]; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
                byte simuEnabled = regs[4]; // Range Map "BOOLEAN" [0, maxValue=1]
                byte abortOnDisconnect = regs[5]; // Range Map "BOOLEAN" [0, maxValue=1]

                device.Hmi.AutoQuitMenusProperty.Update(autoQuitMenus == 1 ? true : false);
                device.Hmi.DisplayContrastProperty.Update(contrast);
                device.AnalogInput.SimulationEnabledProperty.Update(simuEnabled == 1 ? true : false);
                device.AutoAbortSimulationProperty.Update(abortOnDisconnect == 1 ? true : false);
            }
        }

        /// <summary>
        /// Packs the six bytes that ReadProductConfig reads. regs[1] is sent as zero, and the three
        /// registers go to 0x18.
        /// </summary>
        private void WriteProductConfig()
        {
            byte[] regs = new byte[6];

            regs[0] = (byte)(int)device.ConfigurationAccessLevelProperty.Index; // Range Map "SELECTOR_BYTE" [0x00, 0x01].  8 bits unsigned integer (raw)
            regs[1] = 0; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            regs[2] = device.Hmi.AutoQuitMenusProperty.Value ? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            regs[3] = (byte)(int)device.Hmi.DisplayContrastProperty.Value; // Range Map "SELECTOR_BYTE" [0, maxValue=255].  8 bits unsigned integer (raw)
            regs[4] = device.AnalogInput.SimulationEnabledProperty.Value ? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]
            regs[5] = device.AutoAbortSimulationProperty.Value ? (byte)1 : (byte)0; // Range Map "BOOLEAN" [0, maxValue=1]

            this.WriteRegisters(0x18, 3, regs);
        }

        #endregion

        #region overrides : IModbusMapping

        /// <summary>
        /// The caller calls this repeatedly with the returned step. It returns 0 after step 7 to
        /// end the sequence, and -1 for a step outside 0 to 7. Steps 2 to 5 still advance when the
        /// hardware reports too few alarms or outputs: with AlarmsCount 1, step 3 returns 4 without
        /// reading. An exception from step 0 stops the sequence before any other block is touched.
        /// </summary>
        public override int ReadEntireConfiguration(int step)
        {
            switch (step)
            {
                case 0: this.ReadIdentity(true, true); return step + 1; // must mask all other loading procedures !
                case 1: this.ReadInputConfig(true); return step + 1;
                case 2: if (device.AlarmsCount >= 1) { this.ReadAlarmConfig(1, true); } return step + 1;
                case 3: if (device.AlarmsCount >= 2) { this.ReadAlarmConfig(2, true); } return step + 1;
                case 4: if (device.AnalogOutputsCount >= 1) { this.ReadOutputConfig(1, true); } return step + 1;
                case 5: if (device.AnalogOutputsCount >= 2) { this.ReadOutputConfig(2, true); } return step + 1;
                case 6: if (device.HasHmi) { this.ReadHmiConfig(true); } return step + 1;
                case 7: this.ReadProductConfig(true); return 0;
                default: return -1;
            }
        }

        public override void WriteEntireConfiguration()
        {
            // les valeurs à portée indexées et celles qui dépendent d'autres valeurs
            // doivent être relues pour éviter les envois d'éventuelles valeurs invalides
            // (un changement dans un numéro d'index, ou bien pour
            // les alarmes qui dépendent du type d'entrée)

            this.ReadProductConfig(false);
            // With readAll false, ReadProductConfig refreshes only the access level before the
            // product block is written back. The alarm, input and output reads below return at
            // once, so only this read and the identity read contact the device.
            this.WriteProductConfig();

            // Identity is read before the alarm and output guards consult device.AlarmsCount and
            // device.AnalogOutputsCount.
            this.ReadIdentity(false, true);
            this.WriteIdentity();

            if (device.AlarmsCount >= 1)
            {
                this.ReadAlarmConfig(1, false);
                this.WriteAlarmConfig(1);
            }

            if (device.AlarmsCount >= 2)
            {
                this.ReadAlarmConfig(2, false);
                this.WriteAlarmConfig(2);
            }

            this.ReadInputConfig(false);
            this.WriteInputConfig();

            if (device.AnalogOutputsCount >= 1)
            {
                this.ReadOutputConfig(1, false);
                this.WriteOutputConfig(1);
            }

            if (device.AnalogOutputsCount >= 2)
            {
                this.ReadOutputConfig(2, false);
                this.WriteOutputConfig(2);
            }

            this.ReadHmiConfig(false);
            this.WriteHmiConfig();
        }


        #region Internals_Conditions_for_overflow_and_underflow

        /// <summary>
        /// Exact float equality against the device's overflow sentinel. The method returns true
        /// when either argument matches it.
        /// </summary>
        private bool OverflowCondition(float mesurePhysique, float mesureAffichage)
            {
                if (mesurePhysique == device.AnalogInput.OverflowIndication || mesureAffichage == device.AnalogInput.OverflowIndication)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

        /// <summary>
        /// Same exact comparison against the underflow sentinel. ReadAllVariables tests it only
        /// when the overflow test has failed.
        /// </summary>
        private bool UnderflowCondition(float mesurePhysique, float mesureAffichage)
            {
                if (mesurePhysique == device.AnalogInput.UnderflowIndication || mesureAffichage == device.AnalogInput.UnderflowIndication)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            #endregion

        /// <summary>
        /// Polls two regions: six registers from 0, holding the formatted value and its minimum and
        /// maximum as three floats, then 26 registers (52 bytes) from 0x49, holding the outputs,
        /// alarm bytes and the two measurement floats at offsets 44 and 48.
        /// </summary>
        public override void ReadAllVariables()
        {
            byte[] regs;

            regs = this.ReadRegisters(0,6);
            float valeur1 = ModbusToolkit.BytesToFloat(regs, 0);
            float valeur2 = ModbusToolkit.BytesToFloat(regs, 4);
            float valeur3 = ModbusToolkit.BytesToFloat(regs, 8);

            // lecture des valeurs de sorties et d'état général du produit
            regs = this.ReadRegisters(0x49, 26);

            float sortie1 = ModbusToolkit.BytesToFloat(regs, 0);
            float sortie2 = ModbusToolkit.BytesToFloat(regs, 4);
            byte alStates = regs[20]; // Bitfield. // Range Map "BITS_WORD" [0, maxValue=65535].  16 bit field representation (raw)
            byte alMemos = regs[21]; // Bitfield. // Range Map "BITS_WORD" [0, maxValue=65535].  16 bit field representation (raw)
            byte globalStates = regs[24]; // Bitfield. // Range Map "BITS_WORD" [0, maxValue=65535].  16 bit field representation (raw)
            byte globalMemos = regs[25]; // Bitfield. // Range Map "BITS_WORD" [0, maxValue=65535].  16 bit field representation (raw)

            float mesurePhysique = ModbusToolkit.BytesToFloat(regs, 44);
            float mesureAffichage = ModbusToolkit.BytesToFloat(regs, 48);
            // If the measured or the formatted value equals a sentinel, both are replaced by that
            // sentinel, so the display and the measurement agree. mesureAffichage is left as read.
            if (OverflowCondition(mesurePhysique, valeur1))
            {
                valeur1 = device.AnalogInput.OverflowIndication;
                mesurePhysique = device.AnalogInput.OverflowIndication;
            }
            else
            if (UnderflowCondition(mesurePhysique, valeur1))
            {
                valeur1 = device.AnalogInput.UnderflowIndication;
                mesurePhysique = device.AnalogInput.UnderflowIndication;
            }

            device.AnalogInput.FormattedValueProperty.RawUpdate(valeur1);
            device.AnalogInput.FormattedValueMinimumProperty.RawUpdate(valeur2);
            device.AnalogInput.FormattedValueMaximumProperty.RawUpdate(valeur3);

            // A NaN or infinite output marks the property invalid and skips RawUpdate, so the last
            // good value stays in place. Both outputs are handled this way regardless of
            // AnalogOutputsCount.
            if (float.IsNaN(sortie1) || float.IsInfinity(sortie1))
            {
                device.AnalogOutputs[1].OutputValueProperty.Valid = false;
            }
            else
            {
                device.AnalogOutputs[1].OutputValueProperty.Valid = true;
                device.AnalogOutputs[1].OutputValueProperty.RawUpdate(sortie1);
            }

            if (float.IsNaN(sortie2) || float.IsInfinity(sortie2))
            {
                device.AnalogOutputs[2].OutputValueProperty.Valid = false;
            }
            else
            {
                device.AnalogOutputs[2].OutputValueProperty.Valid = true;
                device.AnalogOutputs[2].OutputValueProperty.RawUpdate(sortie2);
            }
            device.Alarms[1].RelayStateProperty.Update(alStates == 0 ? false : true);
            device.Alarms[2].RelayStateProperty.Update(alMemos == 0 ? false : true);

            // Bit 0 of byte 24 drives alarm 1 and bit 1 drives alarm 2. For example, 0x02 gives
            // alarm 1 off and alarm 2 on. Byte 25 is decoded the same way for the memorized
            // states.
            device.Alarms[1].AlarmStateProperty.Update((globalStates & 0x01) == 0 ? false : true);
            device.Alarms[2].AlarmStateProperty.Update((globalStates & 0x02) == 0 ? false : true);

            device.Alarms[1].MemorizedAlarmStateProperty.Update((globalMemos & 0x01) == 0 ? false : true);
            device.Alarms[2].MemorizedAlarmStateProperty.Update((globalMemos & 0x02) == 0 ? false : true);

            device.AnalogInput.MeasuredValueProperty.RawUpdate(mesurePhysique);
            device.AnalogInput.SimulatedValueProperty.RawUpdate(mesureAffichage);
        }

        /// <summary>
        /// Takes 5 bytes of overhead off the preferred packet size and halves the rest for two-byte
        /// registers, capped by the base limit. For example, a 64-byte packet gives (64 - 5) / 2 =
        /// 29 registers. A size of 6 or less gives 0 or a negative count.
        /// </summary>
        public override int MaxRegistersToReadAtOnce
        {
            get
            {
                int maxPacketSize = device.Connection.PreferredPacketSize;
                int maxSafeRegisters = (maxPacketSize - 5) / 2;
                return Math.Min(maxSafeRegisters, base.MaxRegistersToReadAtOnce);
            }
        }

        public override int MaxRegistersToWriteAtOnce
        {
            get
            {
                // Fixed at 14 registers whatever the connection's packet size.
                return 14;
            }
        }

        /// <summary>
        /// The checks run in order and the first match decides. Everything below 0x0030 is refused,
        /// as are 0x005C to 0x0091, 0x0092 to 0x00C1 and 0x012E to 0x0159, and everything from
        /// 0x0474 upward. 0x00A4 is accepted only because its test comes before the 0x0092 range;
        /// moving it lower would refuse it. For example, 0x00A5 is refused and 0x0100 is allowed.
        /// </summary>
        protected override bool CheckWriteByteAllowed(int byteAddress)
        {
            if (byteAddress < 0)
            {
                return false;
            }

            // read only
            if (byteAddress < 0x0024)
            {
                return false;
            }

            // read only
            if (byteAddress >= 0x0024 && byteAddress <= 0x002F)
            {
                return false;
            }

            // read only
            if (byteAddress >= 0x005C && byteAddress < 0x0092)
            {
                return false;
            }

            // virtuel keyboard
            if (byteAddress == 0x00A4)
            {
                return true;
            }

            // read only
            if (byteAddress >= 0x0092 && byteAddress < 0x00C2)
            {
                return false;
            }

            // read only
            if (byteAddress >= 0x012E && byteAddress < 0x015A)
            {
                return false;
            }

            // reserved
            if (byteAddress >= 0x0474)
            {
                return false;
            }

            return true;
        }

        #region overrides : ZENRETIX_ModbusMapping

        /// <summary>
        /// After the base preparation, an identity read is issued with retry false before the next
        /// attempt. An unsupported identity can also throw from here.
        /// </summary>
        protected override void PrepareToRetryRequest(int currentTrial)
        {
            base.PrepareToRetryRequest(currentTrial);

            // easy way to simulate presence

            this.ReadIdentity(false, false);
        }

        #endregion

        #endregion

        #region overrides : InstrumentMapping


        /// <summary>
        /// Only input 1 exists. It sends 0x05 to 0x0520, the same address the alarm resets use with
        /// values 1 and 2. Any other id throws IndexOutOfRangeException.
        /// </summary>
        public override void ResetInputMinMax(int inputId)
        {
            switch (inputId)
            {
                case 1: this.WriteEightBits((byte)0x05, 0x0520); break;
                default: throw new IndexOutOfRangeException();
            }
        }

        #endregion
    }
}
