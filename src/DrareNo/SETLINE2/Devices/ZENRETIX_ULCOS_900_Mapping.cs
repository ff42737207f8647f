/*
 * Translates between the device object and its Modbus registers along three paths. For single
 * edits, the constructor hooks each property's PropertyWritten, and each handler sends only that
 * field, taken from the property's current value, or throws to refuse it. Block methods move the
 * identity, input, alarm, output and product blocks with one byte layout per block.
 * ReadEntireConfiguration drives them step by step and WriteEntireConfiguration in one pass, while
 * ReadAllVariables polls the live values. The device field is the only shared state, and identity
 * must be read first because its firmware index gates the resistance segments.
 */
using System;
using System.Text;
using TRANSLATIONS;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// ReadRegisters, WriteRegisters, WriteOneFloat, WriteOneWord, WriteEightBits and the segment
    /// helpers are called unqualified and are not defined here, so they come from
    /// ZENRETIX_ModbusMapping. Addresses appear in three units: register numbers, byte addresses
    /// (register × 2) and bit addresses (byte × 8). Register 34, byte 68 and bit address 0x220 all
    /// name the same place, so check the unit before moving any field.
    /// </summary>
    public class ZENRETIX_ULCOS_900_Mapping : ZENRETIX_ModbusMapping
    {
        /// <summary>
        /// Set once in the constructor to the same object handed to the base class. It is read by
        /// every handler and block method, and its concrete type gives access to AnalogInput,
        /// Alarms, AnalogOutputs, Hmi, Identity and the alarm and output counts.
        /// </summary>
        private readonly ZENRETIX_ULCOS_900 device;

        /// <summary>
        /// Every handler attached here must be detached in Dispose. An EventHandler built anew on
        /// the same instance method compares equal, so the -= lines there remove these
        /// subscriptions. Alarms 1 and 2 and outputs 1 and 2 are subscribed whatever counts the
        /// device reports, so all four must exist on the device object.
        /// </summary>
        public ZENRETIX_ULCOS_900_Mapping(ZENRETIX_ULCOS_900 dev)
            : base(dev)
        {
            // Assigned before any subscription below, because every subscription line dereferences
            // this field and would throw NullReferenceException while it is still null.
            device = dev;

            // Both handlers hooked here throw on every call, so a write to the Modbus address or
            // baud rate raises an exception back through PropertyWritten instead of reaching the
            // device.
            device.ModbusAddressProperty.PropertyWritten += new EventHandler(ModbusAddressProperty_PropertyWritten);
            device.ModbusBaudrateProperty.PropertyWritten += new EventHandler(ModbusBaudrateProperty_PropertyWritten);

            // Auto-abort goes to product block byte 5 and the access level to product block byte 0
            // as an index. The access setting itself has a handler that throws.
            device.AutoAbortSimulationProperty.PropertyWritten += new EventHandler(AutoAbortSimulationProperty_PropertyWritten);
            device.ConfigurationAccessProperty.PropertyWritten += new EventHandler(ConfigurationAccessProperty_PropertyWritten);
            device.ConfigurationAccessLevelProperty.PropertyWritten += new EventHandler(ConfigurationAccessLevelProperty_PropertyWritten);

            // The simulated value is sent as a float to register 97, in the live block. The
            // simulation switch goes as one byte to product block byte 4, not into the input
            // block.
            device.AnalogInput.SimulatedValueProperty.PropertyWritten += new EventHandler(SimulatedValueProperty_PropertyWritten);
            device.AnalogInput.SimulationEnabledProperty.PropertyWritten += new EventHandler(SimulationEnabledProperty_PropertyWritten);

            // The caliber, limit, cut-off and offset floats each map to one register pair inside
            // the input block, registers 34 to 44, which are input block bytes 14 to 37.
            device.AnalogInput.MeasuredValueLowerCaliberProperty.PropertyWritten += new EventHandler(MeasuredValueLowerCaliberProperty_PropertyWritten);
            device.AnalogInput.MeasuredValueHigherCaliberProperty.PropertyWritten += new EventHandler(MeasuredValueHigherCaliberProperty_PropertyWritten);
            device.AnalogInput.FormattedValueLowerLimitProperty.PropertyWritten += new EventHandler(FormattedValueLowerLimitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueHigherLimitProperty.PropertyWritten += new EventHandler(FormattedValueHigherLimitProperty_PropertyWritten);
            device.AnalogInput.CutOffEnabledProperty.PropertyWritten += new EventHandler(CutOffEnabledProperty_PropertyWritten);
            // CutOffValueProperty is wired to a handler named
            // FormattedValueCutOffProperty_PropertyWritten. Dispose detaches the same pairing, so
            // a rename has to change both places.
            device.AnalogInput.CutOffValueProperty.PropertyWritten += new EventHandler(FormattedValueCutOffProperty_PropertyWritten);
            device.AnalogInput.FormattedValueOffsetProperty.PropertyWritten += new EventHandler(FormattedValueOffsetProperty_PropertyWritten);

            // The settings hooked from here to the temperature unit are mostly single bytes in
            // input block bytes 1 to 13. DisplayUnit and PotentiometerCaliber have handlers that
            // throw, and the custom unit's handler sends nothing.
            device.AnalogInput.FormattedValueFilterProperty.PropertyWritten += new EventHandler(FormattedValueFilterProperty_PropertyWritten);
            device.AnalogInput.MeasuredValueTypeProperty.PropertyWritten += new EventHandler(MeasuredValueTypeProperty_PropertyWritten);
            device.AnalogInput.FormattedValueDecimalsProperty.PropertyWritten += new EventHandler(FormattedValueDecimalsProperty_PropertyWritten);
            device.AnalogInput.DisplayUnitProperty.PropertyWritten += new EventHandler(DisplayUnitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueCustomUnitProperty.PropertyWritten += new EventHandler(FormattedValueCustomUnitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueFunctionProperty.PropertyWritten += new EventHandler(FormattedValueFunctionProperty_PropertyWritten);
            device.AnalogInput.FormattedValueResolutionProperty.PropertyWritten += new EventHandler(FormattedValueResolutionProperty_PropertyWritten);
            device.AnalogInput.CurrentCaliberProperty.PropertyWritten += new EventHandler(CurrentCaliberProperty_PropertyWritten);
            device.AnalogInput.VoltageCaliberProperty.PropertyWritten += new EventHandler(VoltageCaliberProperty_PropertyWritten);
            device.AnalogInput.ResistanceCaliberProperty.PropertyWritten += new EventHandler(ResistanceCaliberProperty_PropertyWritten);
            device.AnalogInput.PotentiometerCaliberProperty.PropertyWritten += new EventHandler(PotentiometerCaliberProperty_PropertyWritten);
            device.AnalogInput.RtdSensorProperty.PropertyWritten += new EventHandler(RtdSensorProperty_PropertyWritten);
            device.AnalogInput.ThermocoupleProperty.PropertyWritten += new EventHandler(ThermocoupleProperty_PropertyWritten);
            device.AnalogInput.ExternalColdJunctionCompensationProperty.PropertyWritten += new EventHandler(ExternalColdJunctionCompensationProperty_PropertyWritten);
            device.AnalogInput.TemperatureUnitProperty.PropertyWritten += new EventHandler(TemperatureUnitProperty_PropertyWritten);

            // Each segment table is sent as a whole whenever its property changes, not one point
            // at a time.
            device.AnalogInput.ProcessInputSegmentsProperty.PropertyWritten += new EventHandler(LinearizationPointsProperty_PropertyWritten);
            device.AnalogInput.ResistanceSegmentsProperty.PropertyWritten += new EventHandler(ResLinearizationProperty_PropertyWritten);

            // Alarms 1 and 2 hook the same fourteen properties each. Their handlers differ only in
            // the addresses, which are shifted by one alarm block of 11 registers.
            device.Alarms[1].RelayMemorizingProperty.PropertyWritten += new EventHandler(AL1_RelayMemorizingProperty_PropertyWritten);
            device.Alarms[1].AlarmMemorizingProperty.PropertyWritten += new EventHandler(AL1_AlarmMemorizingProperty_PropertyWritten);
            device.Alarms[1].LedLogicProperty.PropertyWritten += new EventHandler(AL1_LedLogicProperty_PropertyWritten);
            device.Alarms[1].RelayLogicProperty.PropertyWritten += new EventHandler(AL1_RelayLogicProperty_PropertyWritten);
            device.Alarms[1].InputAssignmentProperty.PropertyWritten += new EventHandler(AL1_AnalogInputAssignmentProperty_PropertyWritten);
            device.Alarms[1].TriggerModeProperty.PropertyWritten += new EventHandler(AL1_TriggerModeProperty_PropertyWritten);
            device.Alarms[1].TriggerOnRuptureProperty.PropertyWritten += new EventHandler(AL1_TriggerOnRuptureProperty_PropertyWritten);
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
            device.Alarms[2].InputAssignmentProperty.PropertyWritten += new EventHandler(AL2_AnalogInputAssignmentProperty_PropertyWritten);
            device.Alarms[2].TriggerModeProperty.PropertyWritten += new EventHandler(AL2_TriggerModeProperty_PropertyWritten);
            device.Alarms[2].TriggerOnRuptureProperty.PropertyWritten += new EventHandler(AL2_TriggerOnRuptureProperty_PropertyWritten);
            device.Alarms[2].MemorizedAlarmStateProperty.PropertyWritten += new EventHandler(AL2_MemorizedAlarmStateProperty_PropertyWritten);
            device.Alarms[2].AlarmThreshold1Property.PropertyWritten += new EventHandler(AL2_AlarmThreshold1Property_PropertyWritten);
            device.Alarms[2].AlarmThreshold2Property.PropertyWritten += new EventHandler(AL2_AlarmThreshold2Property_PropertyWritten);
            device.Alarms[2].OnDelayProperty.PropertyWritten += new EventHandler(AL2_OnDelayProperty_PropertyWritten);
            device.Alarms[2].OffDelayProperty.PropertyWritten += new EventHandler(AL2_OffDelayProperty_PropertyWritten);
            device.Alarms[2].HysteresisTypeProperty.PropertyWritten += new EventHandler(AL2_HysteresisTypeProperty_PropertyWritten);
            device.Alarms[2].HysteresisAmplitudeProperty.PropertyWritten += new EventHandler(AL2_HysteresisAmplitudeProperty_PropertyWritten);

            ((ZENRETIX_Output)device.AnalogOutputs[1]).InputAssignmentProperty.PropertyWritten += new EventHandler(AO1_AnalogInputAssignmentProperty_PropertyWritten);
            // Output 1's ten settings map into its 30-byte block starting at register 99. Floats
            // go to register pairs, the two flags to block bytes 18 and 19, and the fallback to a
            // 16-bit word at block bytes 20 and 21.
            device.AnalogOutputs[1].OutputCaliberProperty.PropertyWritten += new EventHandler(AO1_OutputCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputLowerCaliberProperty.PropertyWritten += new EventHandler(AO1_OutputLowerCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputHigherCaliberProperty.PropertyWritten += new EventHandler(AO1_OutputHigherCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].LowerInputProperty.PropertyWritten += new EventHandler(AO1_LowerInputProperty_PropertyWritten);
            device.AnalogOutputs[1].HigherInputProperty.PropertyWritten += new EventHandler(AO1_HigherInputProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputLimitationProperty.PropertyWritten += new EventHandler(AO1_OutputLimitationProperty_PropertyWritten);
            device.AnalogOutputs[1].LowerOutputLimitProperty.PropertyWritten += new EventHandler(AO1_LowerOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[1].HigherOutputLimitProperty.PropertyWritten += new EventHandler(AO1_HigherOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[1].MemorizeLastValueProperty.PropertyWritten += new EventHandler(AO1_MemorizeLastValueProperty_PropertyWritten);
            device.AnalogOutputs[1].FallbackValueProperty.PropertyWritten += new EventHandler(AO1_FallbackValueProperty_PropertyWritten);

            ((ZENRETIX_Output)device.AnalogOutputs[2]).InputAssignmentProperty.PropertyWritten += new EventHandler(AO2_AnalogInputAssignmentProperty_PropertyWritten);
            // Output 2 uses its own handlers with the same layout, in the block at register 114,
            // 15 registers after output 1.
            device.AnalogOutputs[2].OutputCaliberProperty.PropertyWritten += new EventHandler(AO2_OutputCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputLowerCaliberProperty.PropertyWritten += new EventHandler(AO2_OutputLowerCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputHigherCaliberProperty.PropertyWritten += new EventHandler(AO2_OutputHigherCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].LowerInputProperty.PropertyWritten += new EventHandler(AO2_LowerInputProperty_PropertyWritten);
            device.AnalogOutputs[2].HigherInputProperty.PropertyWritten += new EventHandler(AO2_HigherInputProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputLimitationProperty.PropertyWritten += new EventHandler(AO2_OutputLimitationProperty_PropertyWritten);
            device.AnalogOutputs[2].LowerOutputLimitProperty.PropertyWritten += new EventHandler(AO2_LowerOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[2].HigherOutputLimitProperty.PropertyWritten += new EventHandler(AO2_HigherOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[2].MemorizeLastValueProperty.PropertyWritten += new EventHandler(AO2_MemorizeLastValueProperty_PropertyWritten);
            device.AnalogOutputs[2].FallbackValueProperty.PropertyWritten += new EventHandler(AO2_FallbackValueProperty_PropertyWritten);

            // Auto-quit and contrast are sent into the product block, not an HMI block. The tag
            // handler always throws, in line with ZENRETIX_ULCOS_900_Hmi setting
            // TagProperty.IsSupported to false.
            device.Hmi.AutoQuitMenusProperty.PropertyWritten += new EventHandler(AutoQuitMenusProperty_PropertyWritten);
            device.Hmi.DisplayContrastProperty.PropertyWritten += new EventHandler(DisplayContrastProperty_PropertyWritten);
            device.Hmi.TagProperty.PropertyWritten += new EventHandler(TagProperty_PropertyWritten);

            // The comment handler throws, so the identity comment cannot be changed through this
            // mapping.
            device.Identity.CommentProperty.PropertyWritten += new EventHandler(CommentProperty_PropertyWritten);
        }


        /// <summary>
        /// Mirrors the constructor line for line. A property left subscribed would go on sending
        /// writes through this mapping after disposal.
        /// </summary>
        public override void Dispose()
        {
            // Each -= must name the same property and the same method as its += in the
            // constructor. A mismatched pair removes nothing and leaves the original handler
            // attached. These lines index Alarms and AnalogOutputs at 1 and 2 again, so those
            // entries must still exist when Dispose runs.
            device.ModbusAddressProperty.PropertyWritten -= new EventHandler(ModbusAddressProperty_PropertyWritten);
            device.ModbusBaudrateProperty.PropertyWritten -= new EventHandler(ModbusBaudrateProperty_PropertyWritten);

            device.AutoAbortSimulationProperty.PropertyWritten -= new EventHandler(AutoAbortSimulationProperty_PropertyWritten);
            device.ConfigurationAccessProperty.PropertyWritten -= new EventHandler(ConfigurationAccessProperty_PropertyWritten);
            device.ConfigurationAccessLevelProperty.PropertyWritten -= new EventHandler(ConfigurationAccessLevelProperty_PropertyWritten);

            device.AnalogInput.SimulatedValueProperty.PropertyWritten -= new EventHandler(SimulatedValueProperty_PropertyWritten);
            device.AnalogInput.SimulationEnabledProperty.PropertyWritten -= new EventHandler(SimulationEnabledProperty_PropertyWritten);

            device.AnalogInput.MeasuredValueLowerCaliberProperty.PropertyWritten -= new EventHandler(MeasuredValueLowerCaliberProperty_PropertyWritten);
            device.AnalogInput.MeasuredValueHigherCaliberProperty.PropertyWritten -= new EventHandler(MeasuredValueHigherCaliberProperty_PropertyWritten);
            device.AnalogInput.FormattedValueLowerLimitProperty.PropertyWritten -= new EventHandler(FormattedValueLowerLimitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueHigherLimitProperty.PropertyWritten -= new EventHandler(FormattedValueHigherLimitProperty_PropertyWritten);
            device.AnalogInput.CutOffEnabledProperty.PropertyWritten -= new EventHandler(CutOffEnabledProperty_PropertyWritten);
            device.AnalogInput.CutOffValueProperty.PropertyWritten -= new EventHandler(FormattedValueCutOffProperty_PropertyWritten);
            device.AnalogInput.FormattedValueOffsetProperty.PropertyWritten -= new EventHandler(FormattedValueOffsetProperty_PropertyWritten);

            device.AnalogInput.FormattedValueFilterProperty.PropertyWritten -= new EventHandler(FormattedValueFilterProperty_PropertyWritten);
            device.AnalogInput.MeasuredValueTypeProperty.PropertyWritten -= new EventHandler(MeasuredValueTypeProperty_PropertyWritten);
            device.AnalogInput.FormattedValueDecimalsProperty.PropertyWritten -= new EventHandler(FormattedValueDecimalsProperty_PropertyWritten);
            device.AnalogInput.DisplayUnitProperty.PropertyWritten -= new EventHandler(DisplayUnitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueCustomUnitProperty.PropertyWritten -= new EventHandler(FormattedValueCustomUnitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueFunctionProperty.PropertyWritten -= new EventHandler(FormattedValueFunctionProperty_PropertyWritten);
            device.AnalogInput.FormattedValueResolutionProperty.PropertyWritten -= new EventHandler(FormattedValueResolutionProperty_PropertyWritten);
            device.AnalogInput.CurrentCaliberProperty.PropertyWritten -= new EventHandler(CurrentCaliberProperty_PropertyWritten);
            device.AnalogInput.VoltageCaliberProperty.PropertyWritten -= new EventHandler(VoltageCaliberProperty_PropertyWritten);
            device.AnalogInput.ResistanceCaliberProperty.PropertyWritten -= new EventHandler(ResistanceCaliberProperty_PropertyWritten);
            device.AnalogInput.PotentiometerCaliberProperty.PropertyWritten -= new EventHandler(PotentiometerCaliberProperty_PropertyWritten);
            device.AnalogInput.RtdSensorProperty.PropertyWritten -= new EventHandler(RtdSensorProperty_PropertyWritten);
            device.AnalogInput.ThermocoupleProperty.PropertyWritten -= new EventHandler(ThermocoupleProperty_PropertyWritten);
            device.AnalogInput.ExternalColdJunctionCompensationProperty.PropertyWritten -= new EventHandler(ExternalColdJunctionCompensationProperty_PropertyWritten);
            device.AnalogInput.TemperatureUnitProperty.PropertyWritten -= new EventHandler(TemperatureUnitProperty_PropertyWritten);

            device.AnalogInput.ProcessInputSegmentsProperty.PropertyWritten -= new EventHandler(LinearizationPointsProperty_PropertyWritten);
            device.AnalogInput.ResistanceSegmentsProperty.PropertyWritten -= new EventHandler(ResLinearizationProperty_PropertyWritten);

            device.Alarms[1].RelayMemorizingProperty.PropertyWritten -= new EventHandler(AL1_RelayMemorizingProperty_PropertyWritten);
            device.Alarms[1].AlarmMemorizingProperty.PropertyWritten -= new EventHandler(AL1_AlarmMemorizingProperty_PropertyWritten);
            device.Alarms[1].LedLogicProperty.PropertyWritten -= new EventHandler(AL1_LedLogicProperty_PropertyWritten);
            device.Alarms[1].RelayLogicProperty.PropertyWritten -= new EventHandler(AL1_RelayLogicProperty_PropertyWritten);
            device.Alarms[1].InputAssignmentProperty.PropertyWritten -= new EventHandler(AL1_AnalogInputAssignmentProperty_PropertyWritten);
            device.Alarms[1].TriggerModeProperty.PropertyWritten -= new EventHandler(AL1_TriggerModeProperty_PropertyWritten);
            device.Alarms[1].TriggerOnRuptureProperty.PropertyWritten -= new EventHandler(AL1_TriggerOnRuptureProperty_PropertyWritten);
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
            device.Alarms[2].InputAssignmentProperty.PropertyWritten -= new EventHandler(AL2_AnalogInputAssignmentProperty_PropertyWritten);
            device.Alarms[2].TriggerModeProperty.PropertyWritten -= new EventHandler(AL2_TriggerModeProperty_PropertyWritten);
            device.Alarms[2].TriggerOnRuptureProperty.PropertyWritten -= new EventHandler(AL2_TriggerOnRuptureProperty_PropertyWritten);
            device.Alarms[2].MemorizedAlarmStateProperty.PropertyWritten -= new EventHandler(AL2_MemorizedAlarmStateProperty_PropertyWritten);
            device.Alarms[2].AlarmThreshold1Property.PropertyWritten -= new EventHandler(AL2_AlarmThreshold1Property_PropertyWritten);
            device.Alarms[2].AlarmThreshold2Property.PropertyWritten -= new EventHandler(AL2_AlarmThreshold2Property_PropertyWritten);
            device.Alarms[2].OnDelayProperty.PropertyWritten -= new EventHandler(AL2_OnDelayProperty_PropertyWritten);
            device.Alarms[2].OffDelayProperty.PropertyWritten -= new EventHandler(AL2_OffDelayProperty_PropertyWritten);
            device.Alarms[2].HysteresisTypeProperty.PropertyWritten -= new EventHandler(AL2_HysteresisTypeProperty_PropertyWritten);
            device.Alarms[2].HysteresisAmplitudeProperty.PropertyWritten -= new EventHandler(AL2_HysteresisAmplitudeProperty_PropertyWritten);

            ((ZENRETIX_Output)device.AnalogOutputs[1]).InputAssignmentProperty.PropertyWritten -= new EventHandler(AO1_AnalogInputAssignmentProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputCaliberProperty.PropertyWritten -= new EventHandler(AO1_OutputCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputLowerCaliberProperty.PropertyWritten -= new EventHandler(AO1_OutputLowerCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputHigherCaliberProperty.PropertyWritten -= new EventHandler(AO1_OutputHigherCaliberProperty_PropertyWritten);
            device.AnalogOutputs[1].LowerInputProperty.PropertyWritten -= new EventHandler(AO1_LowerInputProperty_PropertyWritten);
            device.AnalogOutputs[1].HigherInputProperty.PropertyWritten -= new EventHandler(AO1_HigherInputProperty_PropertyWritten);
            device.AnalogOutputs[1].OutputLimitationProperty.PropertyWritten -= new EventHandler(AO1_OutputLimitationProperty_PropertyWritten);
            device.AnalogOutputs[1].LowerOutputLimitProperty.PropertyWritten -= new EventHandler(AO1_LowerOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[1].HigherOutputLimitProperty.PropertyWritten -= new EventHandler(AO1_HigherOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[1].MemorizeLastValueProperty.PropertyWritten -= new EventHandler(AO1_MemorizeLastValueProperty_PropertyWritten);
            device.AnalogOutputs[1].FallbackValueProperty.PropertyWritten -= new EventHandler(AO1_FallbackValueProperty_PropertyWritten);

            ((ZENRETIX_Output)device.AnalogOutputs[2]).InputAssignmentProperty.PropertyWritten -= new EventHandler(AO2_AnalogInputAssignmentProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputCaliberProperty.PropertyWritten -= new EventHandler(AO2_OutputCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputLowerCaliberProperty.PropertyWritten -= new EventHandler(AO2_OutputLowerCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputHigherCaliberProperty.PropertyWritten -= new EventHandler(AO2_OutputHigherCaliberProperty_PropertyWritten);
            device.AnalogOutputs[2].LowerInputProperty.PropertyWritten -= new EventHandler(AO2_LowerInputProperty_PropertyWritten);
            device.AnalogOutputs[2].HigherInputProperty.PropertyWritten -= new EventHandler(AO2_HigherInputProperty_PropertyWritten);
            device.AnalogOutputs[2].OutputLimitationProperty.PropertyWritten -= new EventHandler(AO2_OutputLimitationProperty_PropertyWritten);
            device.AnalogOutputs[2].LowerOutputLimitProperty.PropertyWritten -= new EventHandler(AO2_LowerOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[2].HigherOutputLimitProperty.PropertyWritten -= new EventHandler(AO2_HigherOutputLimitProperty_PropertyWritten);
            device.AnalogOutputs[2].MemorizeLastValueProperty.PropertyWritten -= new EventHandler(AO2_MemorizeLastValueProperty_PropertyWritten);
            device.AnalogOutputs[2].FallbackValueProperty.PropertyWritten -= new EventHandler(AO2_FallbackValueProperty_PropertyWritten);

            device.Hmi.AutoQuitMenusProperty.PropertyWritten -= new EventHandler(AutoQuitMenusProperty_PropertyWritten);
            device.Hmi.DisplayContrastProperty.PropertyWritten -= new EventHandler(DisplayContrastProperty_PropertyWritten);
            device.Hmi.TagProperty.PropertyWritten -= new EventHandler(TagProperty_PropertyWritten);
            device.Identity.CommentProperty.PropertyWritten -= new EventHandler(CommentProperty_PropertyWritten);
        }

        #region input properties
        /// <summary>
        /// Like every handler here, this ignores sender and args and reads the property directly.
        /// The value sent is therefore whatever the property holds when the event fires, not a
        /// value carried by the event.
        /// </summary>
        private void LinearizationPointsProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Same segment location as the one ReadInputConfig and WriteInputConfig use.
            WriteProcessInputSegments(device.AnalogInput.ProcessInputSegmentsProperty, 2768, 174);                                          
        }

        /// <summary>
        /// The gate uses the FirmwareIndex stored by the last identity read. If no identity has
        /// been read yet, it compares whatever FirmwareIndex currently holds.
        /// </summary>
        private void ResLinearizationProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Below firmware index 110 the change is not sent, because those devices have no
            // resistance segments.
            if (device.Identity.FirmwareIndex < 110) return;
            // Register 7017 is byte 14034 = 0x36D2, the first byte past the HMI range that
            // CheckWriteByteAllowed rejects.
            WriteResistanceInputSegments(device.AnalogInput.ResistanceSegmentsProperty, 7017, 7019);                                          
        }
        #endregion input properties

        #region alarm properties

        /// <summary>
        /// WriteAlarmConfig sends the same field at block byte 18 from the same RawValue. A change
        /// made here and a later full write therefore agree, as long as both take
        /// HysteresisAmplitudeProperty.RawValue.
        /// </summary>
        private void AL1_HysteresisAmplitudeProperty_PropertyWritten(object sender, EventArgs args)
        {
            // The decimal raw value is narrowed to the 32-bit float the register pair holds, so
            // digits beyond float precision are lost. Register 138 is byte 18 of alarm 1's block
            // (129 + 9).
            var v = (float)device.Alarms[1].HysteresisAmplitudeProperty.RawValue;
            WriteOneFloat(v, 138);
        }

        private void AL1_HysteresisTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            // An explicit cast to byte keeps only the low eight bits in the default unchecked
            // context. The property must hold a code below 256 for the device to receive what was
            // set: 300 would arrive as 44.
            var v = (byte)device.Alarms[1].HysteresisTypeProperty.Value;
            // Bit address 0x838 is byte 263, which is byte 5 of alarm 1's block at byte 258,
            // matching regs[5] in ReadAlarmConfig.
            int address = 0x0838;
            WriteEightBits(v, address);
        }

        private void AL1_OnDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.Alarms[1].OnDelayProperty.Value;
            // 0x840 is byte 264, alarm 1 block byte 6, the on-delay byte that ReadAlarmConfig
            // takes from regs[6].
            int address = 0x0840;
            WriteEightBits(v, address);
        }

        private void AL1_OffDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.Alarms[1].OffDelayProperty.Value;
            // 0x848 is byte 265, alarm 1 block byte 7, the off-delay byte read from regs[7].
            int address = 0x0848;
            WriteEightBits(v, address);
        }

        private void AL1_TriggerModeProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.Alarms[1].TriggerModeProperty.Value;
            // 0x830 is byte 262, alarm 1 block byte 4, the trigger-mode byte that ReadAlarmConfig
            // passes to Update unchanged.
            int address = 0x0830;
            WriteEightBits(v, address);
        }

        private void AL1_TriggerOnRuptureProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Bit address 0x850 is byte 266, block byte 8, the rupture flag in ReadAlarmConfig.
            var v = device.Alarms[1].TriggerOnRuptureProperty.Value ? (byte)1 : (byte)0;
            int address = 0x0850;
            WriteEightBits(v, address);
        }

        /// <summary>
        /// Changing the assignment is refused by throwing. The exception reaches whatever raised
        /// PropertyWritten, and nothing is sent.
        /// </summary>
        private void AL1_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Thrown before anything is sent. The message is fixed text, not looked up through
            // Trad as the identity error is.
            throw new Exception("Modification of the analog input assignment is not supported");
        }

        private void AL1_AlarmThreshold1Property_PropertyWritten(object sender, EventArgs argsr)
        {
            var v = (float)device.Alarms[1].AlarmThreshold1Property.RawValue;
            // Register 134 is byte 268, alarm 1 block byte 10, where ReadAlarmConfig reads
            // threshold 1 and WriteAlarmConfig puts it.
            WriteOneFloat(v, 134);
        }

        private void AL1_AlarmThreshold2Property_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.Alarms[1].AlarmThreshold2Property.RawValue;
            // Register 136 is byte 272, alarm 1 block byte 14, threshold 2.
            WriteOneFloat(v, 136);
        }

        private void AL1_AlarmMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.Alarms[1].AlarmMemorizingProperty.Value ? (byte)1 : (byte)0;
            int address = 0x0810;
            // 0x810 is byte 258, the first byte of alarm 1's block (register 129 × 2). True is
            // sent as 1 and false as 0.
            WriteEightBits(v, address);
        }

        private void AL1_RelayMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.Alarms[1].RelayMemorizingProperty.Value ? (byte)1 : (byte)0;
            int address = 0x0818;
            // 0x818 is byte 259, alarm 1 block byte 1, the relay-memorizing flag.
            WriteEightBits(v, address);
        }

        private void AL1_LedLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.Alarms[1].LedLogicProperty.Value ? (byte)1 : (byte)0;
            int address = 0x0820;
            // 0x820 is byte 260, alarm 1 block byte 2, the LED logic flag.
            WriteEightBits(v, address);
        }

        private void AL1_RelayLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.Alarms[1].RelayLogicProperty.Value ? (byte)1 : (byte)0;
            int address = 0x0828;
            // 0x828 is byte 261, alarm 1 block byte 3, the relay logic flag.
            WriteEightBits(v, address);
        }

        /// <summary>
        /// ReadAllVariables also refreshes this property from bit 0 of live offset 0x19. After a
        /// clear, the next poll shows the device's own state rather than the value set here.
        /// </summary>
        private void AL1_MemorizedAlarmStateProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Only clearing is sent. Writing false puts code 1 into command byte 164 (bit address
            // 0x520 = 164 × 8), the one byte CheckWriteByteAllowed lets through inside its range.
            // Setting the property to true sends nothing.
            if (!device.Alarms[1].MemorizedAlarmStateProperty.Value)
            {
                byte v = 1;
                WriteEightBits(v, 0x0520);
            }
        }

        /// <summary>
        /// Alarm 2's block starts 11 registers after alarm 1's. Every alarm 2 register number is
        /// therefore alarm 1's plus 11 (138 + 11 = 149 here), and every bit address is alarm 1's
        /// plus 11 × 2 × 8 = 0xB0 (0x838 becomes 0x8E8).
        /// </summary>
        private void AL2_HysteresisAmplitudeProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.Alarms[2].HysteresisAmplitudeProperty.RawValue;
            WriteOneFloat(v, 149);
        }

        private void AL2_HysteresisTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.Alarms[2].HysteresisTypeProperty.Value;
            int address = 0x08E8;
            WriteEightBits(v, address);
        }

        private void AL2_OnDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.Alarms[2].OnDelayProperty.Value;
            // 0x8F0 = 0x840 + 0xB0, byte 286, alarm 2 block byte 6, the on delay.
            int address = 0x08F0;
            WriteEightBits(v, address);
        }

        private void AL2_OffDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.Alarms[2].OffDelayProperty.Value;
            // 0x8F8 = 0x848 + 0xB0, byte 287, alarm 2 block byte 7, the off delay.
            int address = 0x08F8;
            WriteEightBits(v, address);
        }

        private void AL2_TriggerModeProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.Alarms[2].TriggerModeProperty.Value;
            // 0x8E0 = 0x830 + 0xB0, byte 284, alarm 2 block byte 4, the trigger mode.
            int address = 0x08E0;
            WriteEightBits(v, address);
        }

        private void AL2_TriggerOnRuptureProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.Alarms[2].TriggerOnRuptureProperty.Value ? (byte)1 : (byte)0;
            // 0x900 = 0x850 + 0xB0, byte 288, alarm 2 block byte 8, the rupture flag.
            int address = 0x0900;
            WriteEightBits(v, address);
        }

        /// <summary>
        /// Refused by throwing, as for alarm 1.
        /// </summary>
        private void AL2_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new Exception("Modification of the analog input assignment is not supported");
        }

        private void AL2_AlarmThreshold1Property_PropertyWritten(object sender, EventArgs argsr)
        {
            var v = (float)device.Alarms[2].AlarmThreshold1Property.RawValue;
            // 145 = 134 + 11, byte 290, alarm 2 block byte 10, threshold 1.
            WriteOneFloat(v, 145);
        }

        private void AL2_AlarmThreshold2Property_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.Alarms[2].AlarmThreshold2Property.RawValue;
            // 147 = 136 + 11, byte 294, alarm 2 block byte 14, threshold 2.
            WriteOneFloat(v, 147);
        }

        private void AL2_AlarmMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.Alarms[2].AlarmMemorizingProperty.Value ? (byte)1 : (byte)0;
            // 0x8C0 is byte 280, the first byte of alarm 2's block at register 140.
            int address = 0x08C0;
            WriteEightBits(v, address);
        }

        private void AL2_RelayMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.Alarms[2].RelayMemorizingProperty.Value ? (byte)1 : (byte)0;
            // 0x8C8 = 0x818 + 0xB0, byte 281, alarm 2 block byte 1.
            int address = 0x08C8;
            WriteEightBits(v, address);
        }

        private void AL2_LedLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.Alarms[2].LedLogicProperty.Value ? (byte)1 : (byte)0;
            // 0x8D0 = 0x820 + 0xB0, byte 282, alarm 2 block byte 2.
            int address = 0x08D0;
            WriteEightBits(v, address);
        }

        private void AL2_RelayLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.Alarms[2].RelayLogicProperty.Value ? (byte)1 : (byte)0;
            // 0x8D8 = 0x828 + 0xB0, byte 283, alarm 2 block byte 3.
            int address = 0x08D8;
            WriteEightBits(v, address);
        }

        private void AL2_MemorizedAlarmStateProperty_PropertyWritten(object sender, EventArgs args)
        {
            if (!device.Alarms[2].MemorizedAlarmStateProperty.Value)
            {
                // Same command byte as alarm 1, with code 2 for alarm 2. ResetInputMinMax uses
                // code 5 in that byte.
                byte v = 2;
                WriteEightBits(v, 0x0520);
            }
        }

        #endregion

        #region Analog output properties

        /// <summary>
        /// The cast to ushort means the fallback must fit in 0 to 65535 to arrive intact.
        /// ReadOutputConfig stores it back from the same two bytes with BytesToUShort.
        /// </summary>
        private void AO1_FallbackValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Register 109 is byte 20 of output 1's block at register 0x63 = 99 (99 + 10). It is
            // sent as a 16-bit word, not a float.
            var v = (ushort)device.AnalogOutputs[1].FallbackValueProperty.RawValue;
            WriteOneWord(v, 109);
        }

        private void AO1_MemorizeLastValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.AnalogOutputs[1].MemorizeLastValueProperty.Value ? (byte)1 : (byte)0;
            // Bit address 0x6C8 is byte 217, which is byte 19 of output 1's block starting at byte
            // 198.
            WriteEightBits(v, 0x06C8);
        }

        private void AO1_OutputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x630 is byte 198, the first byte of output 1's block.
            WriteEightBits((byte)device.AnalogOutputs[1].OutputCaliberProperty.Value, 0x0630);
        }

        private void AO1_HigherInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Register 106 is byte 212, output 1 block byte 14, the higher input float.
            WriteOneFloat((float)device.AnalogOutputs[1].HigherInputProperty.RawValue, 106);
        }

        private void AO1_LowerInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Register 104 is byte 208, output 1 block byte 10, the lower input float.
            WriteOneFloat((float)device.AnalogOutputs[1].LowerInputProperty.RawValue, 104);
        }

        /// <summary>
        /// Refused by throwing, as for the alarms.
        /// </summary>
        private void AO1_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new Exception("Modification of the analog input assignment is not supported");
        }

        private void AO1_OutputLimitationProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.AnalogOutputs[1].OutputLimitationProperty.Value ? (byte)1 : (byte)0;
            // 0x6C0 is byte 216, output 1 block byte 18, the limitation flag, sent as 1 or 0.
            WriteEightBits(v, 0x06C0);
        }

        private void AO1_LowerOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogOutputs[1].LowerOutputLimitProperty.RawValue;
            // Register 110 is byte 220, output 1 block byte 22, just after the 16-bit fallback at
            // bytes 20 and 21.
            WriteOneFloat(v, 110);
        }

        private void AO1_HigherOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogOutputs[1].HigherOutputLimitProperty.RawValue;
            // Register 112 is byte 224, output 1 block byte 26, the last float of the block, which
            // ends at byte 227.
            WriteOneFloat(v, 112);
        }

        private void AO1_OutputLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogOutputs[1].OutputLowerCaliberProperty.RawValue;
            // Register 100 is byte 200, output 1 block byte 2. Block byte 1, between the caliber
            // byte and this float, is not touched by any handler.
            WriteOneFloat(v, 100);
        }

        private void AO1_OutputHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogOutputs[1].OutputHigherCaliberProperty.RawValue;
            // Register 102 is byte 204, output 1 block byte 6, the higher output caliber.
            WriteOneFloat(v, 102);
        }

        /// <summary>
        /// Output 2's block starts at register 0x72 = 114, 15 registers after output 1. Its
        /// register numbers are output 1's plus 15 (109 + 15 = 124), and its bit addresses are
        /// output 1's plus 0xF0 (0x6C8 becomes 0x7B8).
        /// </summary>
        private void AO2_FallbackValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (ushort)device.AnalogOutputs[2].FallbackValueProperty.RawValue;
            WriteOneWord(v, 124);
        }

        private void AO2_MemorizeLastValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.AnalogOutputs[2].MemorizeLastValueProperty.Value ? (byte)1 : (byte)0;
            WriteEightBits(v, 0x07B8);
        }

        private void AO2_OutputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 0x720 is byte 228, the first byte of output 2's block (register 114 × 2), the
            // caliber byte.
            WriteEightBits((byte)device.AnalogOutputs[2].OutputCaliberProperty.Value, 0x0720);
        }

        private void AO2_HigherInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 121 = 106 + 15, byte 242, output 2 block byte 14.
            WriteOneFloat((float)device.AnalogOutputs[2].HigherInputProperty.RawValue, 121);
        }

        private void AO2_LowerInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 119 = 104 + 15, byte 238, output 2 block byte 10.
            WriteOneFloat((float)device.AnalogOutputs[2].LowerInputProperty.RawValue, 119);
        }

        /// <summary>
        /// Refused by throwing, as for output 1.
        /// </summary>
        private void AO2_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new Exception("Modification of the analog input assignment is not supported");
        }

        private void AO2_OutputLimitationProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.AnalogOutputs[2].OutputLimitationProperty.Value ? (byte)1 : (byte)0;
            // 0x7B0 = 0x6C0 + 0xF0, byte 246, output 2 block byte 18.
            WriteEightBits(v, 0x07B0);
        }

        private void AO2_LowerOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogOutputs[2].LowerOutputLimitProperty.RawValue;
            // 125 = 110 + 15, byte 250, output 2 block byte 22.
            WriteOneFloat(v, 125);
        }

        private void AO2_HigherOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogOutputs[2].HigherOutputLimitProperty.RawValue;
            // 127 = 112 + 15, byte 254, output 2 block byte 26, the last float in the block, which
            // ends at byte 257.
            WriteOneFloat(v, 127);
        }

        private void AO2_OutputLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogOutputs[2].OutputLowerCaliberProperty.RawValue;
            // 115 = 100 + 15, byte 230, output 2 block byte 2.
            WriteOneFloat(v, 115);
        }

        private void AO2_OutputHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogOutputs[2].OutputHigherCaliberProperty.RawValue;
            // 117 = 102 + 15, byte 234, output 2 block byte 6.
            WriteOneFloat(v, 117);
        }

        #endregion

        #region HMI properties

        /// <summary>
        /// 0x198 is byte 51, byte 3 of the product block at register 0x18.
        /// </summary>
        void DisplayContrastProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Contrast is narrowed to one byte. ReadProductConfig stores the same byte back
            // without scaling, so values round-trip only within 0 to 255.
            var v = (byte)device.Hmi.DisplayContrastProperty.Value;
            const int address = 0x0198;
            WriteEightBits(v, address);
        }

        /// <summary>
        /// 0x190 is byte 50, byte 2 of the product block.
        /// </summary>
        void AutoQuitMenusProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Sent as 1 or 0. ReadProductConfig counts only 1 as true, so the two agree on every
            // value this handler sends.
            var v = device.Hmi.AutoQuitMenusProperty.Value ? (byte)1 : (byte)0;
            const int address = 0x0190;
            WriteEightBits(v, address);
        }

        /// <summary>
        /// Tag changes are refused with UnsupportedFeatureException, and nothing is sent.
        /// </summary>
        void TagProperty_PropertyWritten(object sender, EventArgs e)
        {
            // A caller can catch this exception by type. The plain Exception thrown by the other
            // refusing handlers can only be caught as Exception.
            throw new UnsupportedFeatureException("tag not supported");
        }
        #endregion HMI properties

        #region identity properties

        private void CommentProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Throws on every write, so the identity comment cannot be changed through this
            // mapping, and nothing is sent.
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion identity properties


        #region ---- Input properties ----

        /// <summary>
        /// 0x1B8 is byte 55, byte 1 of the input block that starts at register 0x1B (byte 54).
        /// </summary>
        private void MeasuredValueTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            WriteEightBits((byte)device.AnalogInput.MeasuredValueTypeProperty.Value, 0x01B8);
        }

        private void CurrentCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.AnalogInput.CurrentCaliberProperty.Value;
            // 0x1C0 is byte 56, input block byte 2, the current caliber.
            WriteEightBits(v, 0x01C0);
        }

        private void VoltageCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.AnalogInput.VoltageCaliberProperty.Value;
            // 0x1C8 is byte 57, input block byte 3, the voltage caliber.
            WriteEightBits(v, 0x01C8);
        }

        private void ResistanceCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.AnalogInput.ResistanceCaliberProperty.Value;
            // 0x1D0 is byte 58, input block byte 4, the resistance caliber.
            WriteEightBits(v, 0x01D0);
        }

        private void PotentiometerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Throws a plain Exception. The input block that ReadInputConfig and WriteInputConfig
            // move has no potentiometer byte, so nothing is sent.
            throw new Exception("not supported");
        }

        private void RtdSensorProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.AnalogInput.RtdSensorProperty.Value;
            // 0x1D8 is byte 59, input block byte 5, the RTD sensor code.
            WriteEightBits(v, 0x01D8);
        }

        private void ThermocoupleProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.AnalogInput.ThermocoupleProperty.Value;
            // 0x1E0 is byte 60, input block byte 6, the thermocouple code.
            WriteEightBits(v, 0x01E0);
        }

        private void FormattedValueHigherLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogInput.FormattedValueHigherLimitProperty.RawValue;
            // Register 40 is byte 80, input block byte 26, the formatted higher limit.
            WriteOneFloat(v, 40);
        }

        private void FormattedValueLowerLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogInput.FormattedValueLowerLimitProperty.RawValue;
            // Register 38 is byte 76, input block byte 22, the formatted lower limit.
            WriteOneFloat(v, 38);
        }

        private void MeasuredValueHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogInput.MeasuredValueHigherCaliberProperty.RawValue;
            // Register 36 is byte 72, input block byte 18, the higher caliber.
            WriteOneFloat(v, 36);
        }

        private void MeasuredValueLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogInput.MeasuredValueLowerCaliberProperty.RawValue;
            // Register 34 is byte 68, input block byte 14, the first float of that block.
            WriteOneFloat(v, 34);
        }

        private void FormattedValueOffsetProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogInput.FormattedValueOffsetProperty.RawValue;
            // Register 44 is byte 88, input block byte 34, the last float of the input block,
            // which ends at byte 91.
            WriteOneFloat(v, 44);
        }

        private void FormattedValueCutOffProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogInput.CutOffValueProperty.RawValue;
            // Register 42 is byte 84, input block byte 30, the cut-off value. The flag that
            // enables it is a separate byte, block byte 12.
            WriteOneFloat(v, 42);
        }

        private void CutOffEnabledProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.AnalogInput.CutOffEnabledProperty.Value ? (byte)1 : (byte)0;
            // 0x210 is byte 66, input block byte 12, the cut-off switch.
            WriteEightBits(v, 0x0210);
        }

        private void SimulatedValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (float)device.AnalogInput.SimulatedValueProperty.RawValue;
            // Register 97 is byte 194, offset 0x30 of the live block that ReadAllVariables reads
            // from register 0x49.
            WriteOneFloat(v, 97);
        }

        private void SimulationEnabledProperty_PropertyWritten(object sender, EventArgs e)
        {
            var v = device.AnalogInput.SimulationEnabledProperty.Value ? (byte)1 : (byte)0;
            // 0x1A0 is byte 52, byte 4 of the product block.
            WriteEightBits(v, 0x01A0);
        }

        private void FormattedValueFilterProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.AnalogInput.FormattedValueFilterProperty.Value;
            // 0x218 is byte 67, input block byte 13, the filter byte and the last single-byte
            // setting before the floats.
            WriteEightBits(v, 0x0218);
        }

        private void FormattedValueResolutionProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.AnalogInput.FormattedValueResolutionProperty.Value ? (byte)1 : (byte)0;
            // 0x1F0 is byte 62, input block byte 8. Resolution is a flag here, sent as 1 or 0.
            WriteEightBits(v, 0x01F0);
        }

        private void FormattedValueDecimalsProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.AnalogInput.FormattedValueDecimalsProperty.Value;
            // 0x1F8 is byte 63, input block byte 9, the number of decimals.
            WriteEightBits(v, 0x01F8);
        }

        private void ExternalColdJunctionCompensationProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.AnalogInput.ExternalColdJunctionCompensationProperty.Value ? (byte)1 : (byte)0;
            // 0x208 is byte 65, input block byte 11, the external cold-junction flag.
            WriteEightBits(v, 0x0208);
        }

        private void DisplayUnitProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Throws on every change. The input block has no display-unit byte for the value to go
            // to.
            throw new UnsupportedFeatureException("not supported by ULCOS");
        }

        private void TemperatureUnitProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.AnalogInput.TemperatureUnitProperty.Value;
            // 0x200 is byte 64, input block byte 10, the temperature unit code.
            WriteEightBits(v, 0x0200);
        }

        /// <summary>
        /// An empty body: custom unit edits are kept in the property only, and nothing is sent to
        /// the device.
        /// </summary>
        void FormattedValueCustomUnitProperty_PropertyWritten(object sender, EventArgs e)
        {
        }

        private void FormattedValueFunctionProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.AnalogInput.FormattedValueFunctionProperty.Value;
            // 0x1E8 is byte 61, input block byte 7, the formatted value function code.
            WriteEightBits(v, 0x01E8);
        }
        #endregion input properties

        #region ---- Product Properties ----

        /// <summary>
        /// Sends the index of the selected level, the same form WriteProductConfig puts into
        /// product byte 0 (bit address 0x180 = byte 48).
        /// </summary>
        private void ConfigurationAccessLevelProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = (byte)device.ConfigurationAccessLevelProperty.Index;
            int address = 0x0180;
            WriteEightBits(v, address);
        }

        private void ConfigurationAccessProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Refused by throwing. The access setting cannot be written through this mapping, only
            // the access level.
            throw new Exception("This parameter cannot be changed on ULCOS");
        }

        private void AutoAbortSimulationProperty_PropertyWritten(object sender, EventArgs args)
        {
            var v = device.AutoAbortSimulationProperty.Value ? (byte)1 : (byte)0;
            int address = 0x01A8;
            // 0x1A8 is byte 53, byte 5 of the product block.
            WriteEightBits(v, address);
        }

        #endregion

        void ModbusAddressProperty_PropertyWritten(object sender, EventArgs e)
        {
            // Throws on every write. Neither the Modbus address nor the baud rate is ever sent
            // from this mapping.
            throw new Exception("The method or operation is not implemented.");
        }

        void ModbusBaudrateProperty_PropertyWritten(object sender, EventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #region ---- product identity block ----

        /// <summary>
        /// Decodes the 10 identity bytes read from register 0x12. Byte 8 is not used.
        /// </summary>
        protected virtual void ProcessIdentityRegion(byte[] regs)
        {
            // Bytes 0 and 1 are used either as two letters or as two numbers, depending on the
            // letter test further down.
            byte firstLetterB = regs[0];
            byte secondLetterB = regs[1];
            // Bytes 2–3 give the variant and bytes 4–5 the family, each decoded as one 16-bit
            // value by ModbusToolkit.
            ushort variant = ModbusToolkit.BytesToUShort(regs, 2);
            ushort family = ModbusToolkit.BytesToUShort(regs, 4);
            // Status byte 6 packs the alarm and analog output counts, split out below.
            byte statusB = regs[6];
            // Byte 7 is the firmware index. It is stored raw and also shown as a version string.
            byte firmware = regs[7];
            // Byte 9 carries feature bits, of which only bit 0 is tested.
            byte featuresB = regs[9];

            // Bit 0 of the features byte must be clear. Otherwise the read stops with
            // UnsupportedFeatureException before any identity property is updated.
            bool visu = (featuresB & 1) == 0;
            if (!visu)
            {
                // The message is looked up by key through Trad rather than written as fixed text.
                throw new UnsupportedFeatureException(Trad.GetString("IXL_NOT_SUPPORTED"));
            }

            // In the status byte, bits 2–4 give the alarm count (0–7) and bits 0–1 the analog
            // output count (0–3). Example: 0x09 gives (9 >> 2) & 7 = 2 alarms and 9 & 3 = 1
            // output.
            int alarmsCount = (statusB >> 2) & 7;
            // Two bits allow a count of 3, but only outputs 1 and 2 are ever read or written by
            // the configuration methods here.
            int analogOutputsCount = statusB & 3;
            

            // Example: family 900 with 2 outputs gives "900D2". The same string keys the barcode
            // index lookup below.
            string productModel = string.Format("{0}D{1}", family, analogOutputsCount);

            StringBuilder builder = new StringBuilder();
            // When either of the first two bytes is not a letter, the serial is built from
            // numbers: the first byte in decimal, then the barcode index, then the second byte as
            // two digits, then the variant as three digits. Example: bytes 12 and 5 with variant
            // 42 give "12", the index, then "05042".
            if (!Toolkit.IsLetter(firstLetterB) || !Toolkit.IsLetter(secondLetterB))
            {
                // Append(byte) writes the number without padding: byte 7 gives "7" and 123 gives
                // "123", so this part has no fixed width.
                builder.Append(firstLetterB);
                // The index is looked up from productModel, so the numeric serial depends on both
                // the family and the output count.
                builder.Append(ZENRETIX_ULCOS_900_ID.GetBarcodeIndexOf(productModel));
                // Format "00" pads to at least two digits but never cuts: 5 gives "05" and 123
                // gives "123".
                builder.Append(secondLetterB.ToString("00"));
                // Format "000" gives at least three digits: 42 gives "042" and 1234 gives "1234".
                builder.Append(variant.ToString("000"));
                device.Identity.SerialNumberProperty.Update(builder.ToString());
            }
            else
            {
                // Letter form: the two bytes as ASCII, then the variant as four digits. "AB" with
                // variant 42 gives "AB0042".
                builder.Append(Encoding.ASCII.GetChars(regs, 0, 2));
                // This form pads to four digits, against three in the numeric form. 65535, the
                // largest ushort, gives five.
                builder.Append(variant.ToString("0000"));
                device.Identity.SerialNumberProperty.Update(builder.ToString());
            }
            
            // If anything above throws, none of these updates run, and the identity keeps its
            // previous model, family and counts.
            device.Identity.ProductModelProperty.Update(productModel);
            device.Identity.ProductFamilyProperty.Update(family);
            device.Identity.AlarmsCountProperty.Update(alarmsCount);
            device.Identity.AnalogOutputsCountProperty.Update(analogOutputsCount);

            device.Identity.FirmwareIndexProperty.Update(firmware);
            // The firmware byte holds major × 100 + minor: 112 shows as "1.12" and 105 as "1.05".
            // Being a byte, it cannot pass "2.55". FirmwareIndex keeps the raw number, which the
            // segment code compares with 110.
            int major = firmware / 100;
            // Example: 7 gives major 0 and minor 7, shown as "0.07". 200 gives "2.00".
            int minor = firmware % 100;
            device.Identity.FirmwareVersionProperty.Update(
                string.Format("{0}.{1}", major.ToString("0"), minor.ToString("00")));
        }

        /// <summary>
        /// retry is passed straight to ReadRegisters. ReadEntireConfiguration passes true, and
        /// PrepareToRetryRequest passes false.
        /// </summary>
        void ReadIdentity(bool readAll, bool retry)
        {
            // 5 registers from 0x12 give the 10 bytes ProcessIdentityRegion indexes. readAll is
            // not used here, so the identity block is always read in full.
            var regs = ReadRegisters(0x12, 5, retry);
            ProcessIdentityRegion(regs);
        }

        /// <summary>
        /// An empty body: WriteEntireConfiguration calls it, but no identity bytes are ever sent.
        /// </summary>
        void WriteIdentity()
        {

        }
        #endregion product identity block

        #region configuration block

        /// <summary>
        /// With readAll false nothing is read at all, which is how WriteEntireConfiguration calls
        /// it before writing the block from memory.
        /// </summary>
        void ReadInputConfig(bool readAll)
        {
            if (readAll)
            {
                // 19 registers from 0x1B give 38 bytes, the same 0x26-byte layout WriteInputConfig
                // sends. Byte 0 is not mapped, and the floats sit at byte offsets 14 to 34.
                var regs = ReadRegisters(0x1B, 19);
                // Bytes 1 to 13 hold one setting each. These are the bytes the single-field
                // handlers reach at bit addresses 0x1B8 to 0x218.
                byte measuredValueTypeB = regs[1];
                byte currentCaliberB = regs[2];
                byte voltageCaliberB = regs[3];
                byte resistanceCaliberB = regs[4];
                byte rtdSensorB = regs[5];
                byte thermocoupleB = regs[6];
                byte formattedValueFunctionB = regs[7];
                byte formattedValueResolutionB = regs[8];
                byte formattedValueDecimalsB = regs[9];
                byte temperatureUnitB = regs[10];
                byte externalColdJunctionCompensationB = regs[11];
                byte cutOffEnabledB = regs[12];
                byte formattedValueFilterB = regs[13];
                // Six floats at 4-byte steps from byte 14 fill the buffer to its last byte, 37.
                var measuredValueLowerCaliber = ModbusToolkit.BytesToFloat(regs, 14);
                var measuredValueHigherCaliber = ModbusToolkit.BytesToFloat(regs, 18);
                var formattedValueLowerLimit = ModbusToolkit.BytesToFloat(regs, 22);
                var formattedValueHigherLimit = ModbusToolkit.BytesToFloat(regs, 26);
                var cutOffValue = ModbusToolkit.BytesToFloat(regs, 30);
                var formattedValueOffset = ModbusToolkit.BytesToFloat(regs, 34);

                // Byte settings go through Update and floats through RawUpdate. RawUpdate is the
                // counterpart of the RawValue that the handlers and WriteInputConfig send.
                device.AnalogInput.MeasuredValueTypeProperty.Update(measuredValueTypeB);
                device.AnalogInput.CurrentCaliberProperty.Update(currentCaliberB);
                device.AnalogInput.VoltageCaliberProperty.Update(voltageCaliberB);
                device.AnalogInput.ResistanceCaliberProperty.Update(resistanceCaliberB);
                device.AnalogInput.RtdSensorProperty.Update(rtdSensorB);
                device.AnalogInput.ThermocoupleProperty.Update(thermocoupleB);
                device.AnalogInput.FormattedValueFunctionProperty.Update(formattedValueFunctionB);
                device.AnalogInput.FormattedValueDecimalsProperty.Update(formattedValueDecimalsB);
                device.AnalogInput.TemperatureUnitProperty.Update(temperatureUnitB);
                // In the statements that follow, the caliber properties are updated before
                // MeasuredValueProperty.Minimum and Maximum are taken from LowerCaliber and
                // HigherCaliber. Keep that order so the measured range follows the calibers just
                // read.
                device.AnalogInput.ExternalColdJunctionCompensationProperty.Update(externalColdJunctionCompensationB != 0 ? true : false);
                ((ZENRETIX_Input)device.AnalogInput).MeasuredValueLowerCaliberProperty.RawUpdate(measuredValueLowerCaliber);
                ((ZENRETIX_Input)device.AnalogInput).MeasuredValueHigherCaliberProperty.RawUpdate(measuredValueHigherCaliber);
                ((ZENRETIX_Input)device.AnalogInput).MeasuredValueProperty.Minimum = ((ZENRETIX_Input)device.AnalogInput).LowerCaliber;
                ((ZENRETIX_Input)device.AnalogInput).MeasuredValueProperty.Maximum = ((ZENRETIX_Input)device.AnalogInput).HigherCaliber;
                ((ZENRETIX_Input)device.AnalogInput).FormattedValueOffsetProperty.RawUpdate(formattedValueOffset);
                ((ZENRETIX_Input)device.AnalogInput).FormattedValueLowerLimitProperty.RawUpdate(formattedValueLowerLimit);
                ((ZENRETIX_Input)device.AnalogInput).FormattedValueHigherLimitProperty.RawUpdate(formattedValueHigherLimit);
                ((ZENRETIX_Input)device.AnalogInput).CutOffValueProperty.RawUpdate(cutOffValue);
                ((ZENRETIX_Input)device.AnalogInput).CutOffEnabledProperty.Update(cutOffEnabledB != 0 ? true : false);
                // Resolution, like the other flags in this block, reads as true for any nonzero
                // byte.
                device.AnalogInput.FormattedValueResolutionProperty.Update(formattedValueResolutionB != 0 ? true : false);
                device.AnalogInput.FormattedValueFilterProperty.Update(formattedValueFilterB);

                // Segment tables are read only on a full read, after the flat block. This call
                // uses the same location as WriteInputConfig and the segment handler, so keep the
                // three in step.
                ReadProcessInputSegments(device.AnalogInput.ProcessInputSegmentsProperty, 2768, 174);

                // Resistance segments exist only from firmware index 110 ("1.10") up.
                // FirmwareIndex comes from the identity read, so identity must be read before this
                // point.
                if (device.Identity.FirmwareIndex < 110) return;
                ReadResistanceInputSegments(device.AnalogInput.ResistanceSegmentsProperty, 7017, 7019);
            }
        }

        /// <summary>
        /// Writes the flat block first and the segment tables after it, the same order in which
        /// ReadInputConfig reads them.
        /// </summary>
        void WriteInputConfig()
        {
            // Byte 0 of the block stays 0. The layout must match ReadInputConfig byte for byte.
            byte[] regs = new byte[0x26];
            regs[1] = (byte)device.AnalogInput.MeasuredValueTypeProperty.Value;
            regs[2] = (byte)device.AnalogInput.CurrentCaliberProperty.Value;
            regs[3] = (byte)device.AnalogInput.VoltageCaliberProperty.Value;
            regs[4] = (byte)device.AnalogInput.ResistanceCaliberProperty.Value;
            regs[5] = (byte)device.AnalogInput.RtdSensorProperty.Value;
            regs[6] = (byte)device.AnalogInput.ThermocoupleProperty.Value;
            regs[7] = (byte)device.AnalogInput.FormattedValueFunctionProperty.Value;
            // Flags are sent as 1 or 0, which ReadInputConfig reads back through its != 0 tests.
            regs[8] = device.AnalogInput.FormattedValueResolutionProperty.Value ? (byte)1 : (byte)0;
            regs[9] = (byte)device.AnalogInput.FormattedValueDecimalsProperty.Value;
            regs[10] = (byte)device.AnalogInput.TemperatureUnitProperty.Value;
            regs[11] = device.AnalogInput.ExternalColdJunctionCompensationProperty.Value ? (byte)1 : (byte)0;
            regs[12] = device.AnalogInput.CutOffEnabledProperty.Value ? (byte)1 : (byte)0;
            regs[13] = (byte)device.AnalogInput.FormattedValueFilterProperty.Value;
            // Each float takes four bytes, so offsets 14, 18, 22, 26, 30 and 34 end at byte 37,
            // the last byte of the 0x26-byte buffer.
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.MeasuredValueLowerCaliberProperty.RawValue, regs, 14);
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.MeasuredValueHigherCaliberProperty.RawValue, regs, 18);
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.FormattedValueLowerLimitProperty.RawValue, regs, 22);
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.FormattedValueHigherLimitProperty.RawValue, regs, 26);
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.CutOffValueProperty.RawValue, regs, 30);
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.FormattedValueOffsetProperty.RawValue, regs, 34);
            // 0x13 = 19 registers, which is the 38 bytes built above.
            WriteRegisters(0x1B, 0x13, regs);
            WriteProcessInputSegments(device.AnalogInput.ProcessInputSegmentsProperty, 2768, 174);

            // Same firmware gate as the read: below index 110 the resistance segments are not
            // written.
            if (device.Identity.FirmwareIndex < 110) return;
            WriteResistanceInputSegments(device.AnalogInput.ResistanceSegmentsProperty, 7017, 7019);
        }

        /// <summary>
        /// The id is used as given. The callers shown pass only 1 or 2, and only when AlarmsCount
        /// is high enough.
        /// </summary>
        void ReadAlarmConfig(int alarmId, bool readAll)
        {
            if (readAll)
            {
                // Alarm blocks are 11 registers (22 bytes) each: alarm 1 at 0x81 = 129, alarm 2 at
                // 0x81 + 0xB = 0x8C = 140.
                byte[] regs = ReadRegisters(0x81 + ((alarmId - 1) * 0xB), 0xB);
                // Block bytes 0 to 3 are flags, each read as true for any nonzero byte.
                device.Alarms[alarmId].AlarmMemorizingProperty.Update((regs[0] != 0) ? true : false);
                device.Alarms[alarmId].RelayMemorizingProperty.Update((regs[1] != 0) ? true : false);
                device.Alarms[alarmId].LedLogicProperty.Update((regs[2] != 0) ? true : false);
                device.Alarms[alarmId].RelayLogicProperty.Update((regs[3] != 0) ? true : false);
                // The trigger mode byte is passed to Update as it is, with no flag conversion.
                device.Alarms[alarmId].TriggerModeProperty.Update(regs[4]);

                byte hysteresisTypeB = regs[5];
                byte onDelayB = regs[6];
                byte offDelayB = regs[7];
                byte triggerOnRuptureB = regs[8];
                byte memorizedAlarmStateB = regs[9];
                // The thresholds are widened from the register float to decimal before being
                // stored as raw values.
                decimal threshold1Raw = (decimal)ModbusToolkit.BytesToFloat(regs, 10);
                decimal threshold2Raw = (decimal)ModbusToolkit.BytesToFloat(regs, 14);
                device.Alarms[alarmId].AlarmThreshold1Property.RawUpdate(threshold1Raw);
                device.Alarms[alarmId].AlarmThreshold2Property.RawUpdate(threshold2Raw);
                // The amplitude goes to RawUpdate as a float, without the decimal conversion
                // applied to the thresholds above.
                float hysteresisAmplitude = ModbusToolkit.BytesToFloat(regs, 18);

                device.Alarms[alarmId].TriggerOnRuptureProperty.Update(triggerOnRuptureB != 0);
                device.Alarms[alarmId].OnDelayProperty.Update(onDelayB);
                device.Alarms[alarmId].OffDelayProperty.Update(offDelayB);
                device.Alarms[alarmId].HysteresisTypeProperty.Update(hysteresisTypeB);
                device.Alarms[alarmId].HysteresisAmplitudeProperty.RawUpdate(hysteresisAmplitude);
            }


        }

        /// <summary>
        /// Precondition: alarmId is 1 or 2. The id selects both the properties read and the start
        /// register, 0x81 + (alarmId − 1) × 0xB.
        /// </summary>
        void WriteAlarmConfig(int alarmId)
        {
            // 0x16 = 22 bytes, the 11 registers written below, in the same order ReadAlarmConfig
            // reads them.
            byte[] regs = new byte[0x16];
            regs[0] = device.Alarms[alarmId].AlarmMemorizingProperty.Value ? (byte)1 : (byte)0;
            regs[1] = device.Alarms[alarmId].RelayMemorizingProperty.Value ? (byte)1 : (byte)0;
            regs[2] = device.Alarms[alarmId].LedLogicProperty.Value ? (byte)1 : (byte)0;
            regs[3] = device.Alarms[alarmId].RelayLogicProperty.Value ? (byte)1 : (byte)0;
            regs[4] = (byte)device.Alarms[alarmId].TriggerModeProperty.Value;
            regs[5] = (byte)device.Alarms[alarmId].HysteresisTypeProperty.Value;
            regs[6] = (byte)device.Alarms[alarmId].OnDelayProperty.Value;
            regs[7] = (byte)device.Alarms[alarmId].OffDelayProperty.Value;
            regs[8] = device.Alarms[alarmId].TriggerOnRuptureProperty.Value ? (byte)1 : (byte)0;
            // The memorized-alarm byte is always sent as 0 rather than taken from
            // MemorizedAlarmStateProperty.
            regs[9] = 0;

            // The three floats go to block bytes 10, 14 and 18. These are the register pairs the
            // threshold and amplitude handlers write one at a time (134, 136 and 138 for alarm 1).
            ModbusToolkit.FloatToBytes((float)device.Alarms[alarmId].AlarmThreshold1Property.RawValue, regs, 10);
            ModbusToolkit.FloatToBytes((float)device.Alarms[alarmId].AlarmThreshold2Property.RawValue, regs, 14);
            ModbusToolkit.FloatToBytes((float)device.Alarms[alarmId].HysteresisAmplitudeProperty.RawValue, regs, 18);
            WriteRegisters(0x81 + ((alarmId - 1) * 0xB), 0xB, regs);
        }


        /// <summary>
        /// Only outputs 1 and 2 have blocks. Any other id throws before any property is updated.
        /// </summary>
        private void ReadOutputConfig(int analogOutputId, bool readAll)
        {
            // With readAll false the switch below is never reached, so an invalid id goes
            // unnoticed on that path.
            if (readAll)
            {
                byte[] regs;
                switch (analogOutputId)
                {
                    // 0xF = 15 registers, or 30 bytes: output 1 covers bytes 198 to 227.
                    case 1: regs = ReadRegisters(0x63, 0xF);
                        break;
                    // Output 2 covers bytes 228 to 257, directly after output 1.
                    case 2: regs = ReadRegisters(0x72, 0xF);
                        break;
                    default: throw new Exception("Invalid analogOutputId");
                }

                byte outputCaliberStandardB = regs[0];
                // Byte 1 of the output block is not mapped, so the first float starts at byte 2.
                float outputLowerCaliber = ModbusToolkit.BytesToFloat(regs, 2);
                float outputHigherCaliber = ModbusToolkit.BytesToFloat(regs, 6);
                float lowerInput = ModbusToolkit.BytesToFloat(regs, 10);
                float higherInput = ModbusToolkit.BytesToFloat(regs, 14);
                // The two flags follow the four floats at 2 + 4 × 4 = 18.
                byte outputLimitationB = regs[18];
                byte memorizeLastValueB = regs[19];
                // The fallback is a 16-bit word at bytes 20–21, between the two flags and the
                // limit floats.
                ushort fallbackValue = ModbusToolkit.BytesToUShort(regs, 20);
                float outputLowerLimitValue = ModbusToolkit.BytesToFloat(regs, 22);
                float outputHigherLimitValue = ModbusToolkit.BytesToFloat(regs, 26);

                device.AnalogOutputs[analogOutputId].OutputCaliberProperty.Update(outputCaliberStandardB);
                device.AnalogOutputs[analogOutputId].OutputLowerCaliberProperty.RawUpdate(outputLowerCaliber);
                device.AnalogOutputs[analogOutputId].OutputHigherCaliberProperty.RawUpdate(outputHigherCaliber);
                device.AnalogOutputs[analogOutputId].LowerInputProperty.RawUpdate(lowerInput);
                device.AnalogOutputs[analogOutputId].HigherInputProperty.RawUpdate(higherInput);
                device.AnalogOutputs[analogOutputId].OutputLimitationProperty.Update(outputLimitationB != 0 ? true : false);
                device.AnalogOutputs[analogOutputId].MemorizeLastValueProperty.Update(memorizeLastValueB != 0 ? true : false);
                // The fallback word is stored through RawUpdate like the floats, and its handler
                // reads it back as RawValue cast to ushort.
                device.AnalogOutputs[analogOutputId].FallbackValueProperty.RawUpdate(fallbackValue);
                device.AnalogOutputs[analogOutputId].LowerOutputLimitProperty.RawUpdate(outputLowerLimitValue);
                device.AnalogOutputs[analogOutputId].HigherOutputLimitProperty.RawUpdate(outputHigherLimitValue);
            }
        }

        /// <summary>
        /// Built only from the properties held in memory. Nothing is read back from the device
        /// before the 15 registers are sent.
        /// </summary>
        void WriteOutputConfig(int analogOutputId)
        {
            // 0x1E = 30 bytes, the 15 registers ReadOutputConfig reads, in the same layout. Byte 1
            // stays 0.
            byte[] regs = new byte[0x1E];
            regs[0] = (byte)device.AnalogOutputs[analogOutputId].OutputCaliberProperty.Value;
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].OutputLowerCaliberProperty.RawValue, regs, 2);
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].OutputHigherCaliberProperty.RawValue, regs, 6);
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].LowerInputProperty.RawValue, regs, 10);
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].HigherInputProperty.RawValue, regs, 14);
            regs[18] = device.AnalogOutputs[analogOutputId].OutputLimitationProperty.Value ? (byte)1 : (byte)0;
            regs[19] = device.AnalogOutputs[analogOutputId].MemorizeLastValueProperty.Value ? (byte)1 : (byte)0;
            // UShortToBytes fills bytes 20 and 21, the same pair ReadOutputConfig decodes with
            // BytesToUShort.
            ModbusToolkit.UShortToBytes((ushort)device.AnalogOutputs[analogOutputId].FallbackValueProperty.RawValue, regs, 20);
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].LowerOutputLimitProperty.RawValue, regs, 22);
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].HigherOutputLimitProperty.RawValue, regs, 26);

            // The buffer is built before the id is checked. An id other than 1 or 2 throws without
            // writing anything.
            switch (analogOutputId)
            {
                case 1: WriteRegisters(0x63, 0xF, regs);
                    break;
                case 2: WriteRegisters(0x72, 0xF, regs);
                    break;
                default: throw new Exception("Invalid analogOutputId");
            }

        }


        /// <summary>
        /// An empty body. Auto-quit and contrast live in the product block and are read by
        /// ReadProductConfig.
        /// </summary>
        void ReadHmiConfig(bool readAll)
        {
        }

        /// <summary>
        /// An empty body. WriteProductConfig sends the auto-quit and contrast bytes.
        /// </summary>
        void WriteHmiConfig()
        {
        }


        /// <summary>
        /// Covers product block bytes 48 to 53. The access level, auto-quit, contrast, simulation
        /// and auto-abort handlers write these same bytes one at a time, at bit addresses 0x180 to
        /// 0x1A8.
        /// </summary>
        void ReadProductConfig(bool readAll)
        {
            // 3 registers from 0x18 give 6 bytes. Byte 1 is not used.
            byte[] regs = ReadRegisters(0x18, 3);
            byte configurationAccessLevelB = regs[0];
            byte autoQuitMenusB = regs[2];
            byte displayContrastB = regs[3];
            byte simulationEnabledB = regs[4];
            byte autoAbortSimulationB = regs[5];

            // The access level is refreshed on every call, including the readAll false call that
            // WriteEntireConfiguration makes before writing.
            device.ConfigurationAccessLevelProperty.Update(configurationAccessLevelB);

            if (readAll)
            {
                // These flags count as true only when the byte is exactly 1. A byte of 2 reads as
                // false, unlike the != 0 tests in the other blocks.
                device.Hmi.AutoQuitMenusProperty.Update(autoQuitMenusB == 1 ? true : false);
                device.Hmi.DisplayContrastProperty.Update(displayContrastB);
                ((ZENRETIX_Input)device.AnalogInput).SimulationEnabledProperty.Update(simulationEnabledB == 1 ? true : false);
                device.AutoAbortSimulationProperty.Update(autoAbortSimulationB == 1 ? true : false);
            }
        }

        /// <summary>
        /// The whole block is rebuilt from memory. Writing the access level therefore also resends
        /// auto-quit, contrast, the simulation switch and auto-abort from their current property
        /// values.
        /// </summary>
        void WriteProductConfig()
        {
            // Same 6-byte layout as ReadProductConfig. Byte 1 is always sent as 0.
            byte[] regs = new byte[6];
            regs[0] = (byte)device.ConfigurationAccessLevelProperty.Index;
            regs[1] = 0;
            regs[2] = device.Hmi.AutoQuitMenusProperty.Value ? (byte)1 : (byte)0;
            regs[3] = (byte)device.Hmi.DisplayContrastProperty.Value;
            regs[4] = ((ZENRETIX_Input)device.AnalogInput).SimulationEnabledProperty.Value ? (byte)1 : (byte)0;
            regs[5] = device.AutoAbortSimulationProperty.Value ? (byte)1 : (byte)0;
            // 3 registers carry the 6 bytes above, starting at byte 48.
            WriteRegisters(0x18, 3, regs);
        }

        #endregion configuration block
		
        #region ZENRETIX_Device members

        /// <summary>
        /// Called once per step. It returns the next step, 0 after the last step to signal
        /// completion, and -1 for an unknown step. Identity comes first because ReadInputConfig
        /// checks the firmware index it stores.
        /// </summary>
        public override int ReadEntireConfiguration(int step)
        {
            // Example: a caller passes 0 and feeds each result back in, so steps run 1, 2, … 7,
            // and step 7 returns 0. A negative step or one above 7 returns -1 without reading
            // anything.
            switch (step)
            {
                case 0:
                    // Passes retry true, unlike the false used when PrepareToRetryRequest rereads
                    // the identity.
                    ReadIdentity(true, true);
                    return step + 1;
                case 1:
                    ReadInputConfig(true);
                    return step + 1;
                case 2:
                    // Steps 2 to 5 are skipped, not failed, when the device reports fewer alarms
                    // or outputs than the step needs.
                    if (device.AlarmsCount >= 1)
                    {
                        ReadAlarmConfig(1, true);
                    }
                    return step + 1;
                case 3:
                    // A device reporting one alarm has step 2 read and step 3 skipped. Both steps
                    // still return the next step number.
                    if (device.AlarmsCount >= 2)
                    {
                        ReadAlarmConfig(2, true);
                    }
                    return step + 1;
                case 4:
                    if (device.AnalogOutputsCount >= 1)
                    {
                        ReadOutputConfig(1, true);
                    }
                    return step + 1;
                case 5:
                    if (device.AnalogOutputsCount >= 2)
                    {
                        ReadOutputConfig(2, true);
                    }
                    return step + 1;
                case 6:
                    // HasHmi gates a call that reads nothing, because ReadHmiConfig has an empty
                    // body.
                    if (device.HasHmi)
                    {
                        ReadHmiConfig(true);
                    }
                    return step + 1;
                case 7:
                    // The product block comes last in a read, but first in
                    // WriteEntireConfiguration.
                    ReadProductConfig(true);
                    return 0;
                default: return -1;
            }
        }

        /// <summary>
        /// The Read* calls below with readAll false do not reread the alarm, input or output
        /// blocks, so each write sends the values currently held in the device properties.
        /// ReadProductConfig(false) still refreshes the access level. ReadIdentity refreshes the
        /// firmware index before WriteInputConfig checks it.
        /// </summary>
        public override void WriteEntireConfiguration()
        {
            // read current access level
            ReadProductConfig(false);
            // The product block, which carries the access level, is written before every other
            // block.
            WriteProductConfig();

            ReadIdentity(false, true);
            WriteIdentity();

            // Alarm blocks are written before the input block, and the output blocks after it.
            if (device.AlarmsCount >= 1)
            {
                ReadAlarmConfig(1, false);
                WriteAlarmConfig(1);
            }
            
            if (device.AlarmsCount >= 2)
            {
                ReadAlarmConfig(2, false);
                WriteAlarmConfig(2);
            }

            // ReadInputConfig(false) reads nothing. WriteInputConfig then sends the block and the
            // segment tables from memory.
            ReadInputConfig(false);
            WriteInputConfig();

            if (device.AnalogOutputsCount >= 1)
            {
                ReadOutputConfig(1, false);
                WriteOutputConfig(1);
            }
            
            if (device.AnalogOutputsCount >= 2)
            {
                ReadOutputConfig(2, false);
                WriteOutputConfig(2);
            }
            
            // Both HMI calls have empty bodies, so this last pair sends nothing.
            ReadHmiConfig(false);
            WriteHmiConfig();
        }

        /// <summary>
        /// Each poll makes two reads: 6 registers from register 0, then 26 from register 0x49 (byte
        /// 146). CheckWriteByteAllowed refuses writes across this live range except byte 164 and
        /// bytes 194 and up.
        /// </summary>
        public override void ReadAllVariables()
        {
            // 6 registers from 0 give three floats: the formatted value, its minimum and its
            // maximum.
            byte[] regs = ReadRegisters(0, 6);

            // The first three floats sit at byte offsets 0, 4 and 8 of the 12 bytes read.
            float formattedValue = ModbusToolkit.BytesToFloat(regs, 0);
            float min = ModbusToolkit.BytesToFloat(regs, 4);
            float max = ModbusToolkit.BytesToFloat(regs, 8);

            // 0x1A = 26 registers, or 52 bytes, from 0x49. The last float used sits at offsets
            // 0x30–0x33.
            regs = ReadRegisters(0x49, 0x1A);

            // The output values sit at live bytes 146 and 150, offsets 0 and 4 of the second read.
            float actuator1Value = ModbusToolkit.BytesToFloat(regs, 0);
            float actuator2Value = ModbusToolkit.BytesToFloat(regs, 4);
            byte simulationEnabled = regs[8];
            float value10 = ModbusToolkit.BytesToFloat(regs, 0xA);
            float value14 = ModbusToolkit.BytesToFloat(regs, 0xE);
            byte alarm1Active = regs[0x12];
            byte alarm2Active = regs[0x13];
            byte relay1Active = regs[0x14];
            byte relay2Active = regs[0x15];
            byte alarmStates = regs[0x18];
            byte memorizedAlarmStates = regs[0x19];
            byte touchLigInternErr = regs[0x1B];
            // Offset 0x2C is byte 190, the measured value float, four bytes before the simulated
            // value.
            float measuredValue = ModbusToolkit.BytesToFloat(regs, 0x2C);
            float simulatedValue = ModbusToolkit.BytesToFloat(regs, 0x30);

            // The formatted and measured values may be changed here through ref, so every update
            // of them below must come after this call.
            ZENRETIX_Mapping.AlignInputConditions((ZENRETIX_Input)device.AnalogInput, ref formattedValue, ref measuredValue);
            
            ((ZENRETIX_Input)device.AnalogInput).FormattedValueProperty.RawUpdate(formattedValue);
            ((ZENRETIX_Input)device.AnalogInput).FormattedValueMinimumProperty.RawUpdate(min);
            ((ZENRETIX_Input)device.AnalogInput).FormattedValueMaximumProperty.RawUpdate(max);

            // A NaN or infinite output value marks the property invalid and keeps its previous
            // value instead of storing the float.
            if (float.IsNaN(actuator1Value) || float.IsInfinity(actuator1Value))
            {
                device.AnalogOutputs[1].OutputValueProperty.Valid = false;
            }
            else
            {
                // Valid is set back to true before the update on every good reading, so one bad
                // poll does not leave the output marked invalid.
                device.AnalogOutputs[1].OutputValueProperty.Valid = true;
                device.AnalogOutputs[1].OutputValueProperty.RawUpdate(actuator1Value);
            }

            if (float.IsNaN(actuator2Value) || float.IsInfinity(actuator2Value))
            {
                device.AnalogOutputs[2].OutputValueProperty.Valid = false;
            }
            else
            {
                device.AnalogOutputs[2].OutputValueProperty.Valid = true;
                device.AnalogOutputs[2].OutputValueProperty.RawUpdate(actuator2Value);
            }

            // Indices 1 and 2 of the alarms and outputs are updated whatever counts the device
            // reports, so both entries must exist on the device object.
            device.Alarms[1].RelayStateProperty.Update(relay1Active != 0 ? true : false);
            device.Alarms[2].RelayStateProperty.Update(relay2Active != 0 ? true : false);

            // One byte holds both alarms: bit 0 is alarm 1 and bit 1 is alarm 2. A byte of 3 sets
            // both, and 2 sets only alarm 2.
            device.Alarms[1].AlarmStateProperty.Update((alarmStates & 1) != 0 ? true : false);
            device.Alarms[2].AlarmStateProperty.Update((alarmStates & 2) != 0 ? true : false);

            device.Alarms[1].MemorizedAlarmStateProperty.Update((memorizedAlarmStates & 1) != 0 ? true : false);
            // The memorized states use the same two bits in the next byte, offset 0x19.
            device.Alarms[2].MemorizedAlarmStateProperty.Update((memorizedAlarmStates & 2) != 0 ? true : false);

            ((ZENRETIX_Input)device.AnalogInput).MeasuredValueProperty.RawUpdate(measuredValue);
            ((ZENRETIX_Input)device.AnalogInput).SimulatedValueProperty.RawUpdate(simulatedValue);
        }

        public override int MaxRegistersToReadAtOnce
        {
            get
            {
                // A reply is 5 bytes of framing plus 2 per register. A preferred packet of 64
                // bytes therefore allows (64 − 5) / 2 = 29 registers, and the base limit still
                // caps the result.
                int replyPacketSizeMax = device.Connection.PreferredPacketSize;
                // size [byte] = 5 + (nReg * 2)
                int maxRegisters = (replyPacketSizeMax - 5) / 2;
                // Integer division drops the remainder: 64 gives 59 / 2 = 29. A packet size of 6
                // or less gives 0 or a negative count, and Math.Min keeps that smaller value.
                return Math.Min(maxRegisters, base.MaxRegistersToReadAtOnce);
            }
        }

        public override int MaxRegistersToWriteAtOnce
        {
            get
            {
                // 14 registers, or 28 data bytes, per write request.
                return 14;
            }
        }

        /// <summary>
        /// Takes a byte address (register × 2) and decides whether it may be written. The tests run
        /// top to bottom and the first match wins. The single allowed byte 164 (the command byte
        /// used for alarm clearing and min/max reset) must therefore stay above the 146..0xC1 range
        /// that would otherwise reject it. The output blocks (bytes 198–257) and alarm blocks
        /// (bytes 258–301) stay writable because they lie between 0xC2 = 194 and 0x12E = 302. Byte
        /// 194 itself is the simulated value float, the first byte past the min &amp; max range.
        /// Everything below byte 36 is refused, which covers the live formatted value, minimum and
        /// maximum floats.
        /// </summary>
        protected override bool CheckWriteByteAllowed(int byteAddress)
        {
            // 36 - 44 hmi/ contrast property writing is not reliable
            if (byteAddress < 0) return false;
            else if (byteAddress < 36) return false;
            else if (byteAddress >= 36 && byteAddress <= 45) return false;
            else if (byteAddress >= 92 && byteAddress <= 95) return false;// delay AO actions
            else if (byteAddress >= 96 && byteAddress <= 145) return false; // physical outputs
            else if (byteAddress == 164) return true;
            else if (byteAddress >= 146 && byteAddress < 0xC2) return false; // min & max
            else if (byteAddress >= 0x12E && byteAddress <= 0x159) return false; // outputs
            else if (byteAddress >= 0x474 && byteAddress < 0x2EE0) return false; // input
            else if (byteAddress >= 0x2EE0 && byteAddress < 0x2F8D) return false; // identity 12000
            else if (byteAddress >= 0x2FCC && byteAddress < 0x302F) return false; // agrid data
            else if (byteAddress >= 0x3030 && byteAddress < 0x36D2) return false; // HMI 12336
            else if (byteAddress >= 0x39F8) return false; // user toolis 14840
            else return true;
        }

        protected override void PrepareToRetryRequest(int currentTrial)
        {
            base.PrepareToRetryRequest(currentTrial);
            // The identity is reread before the request is retried. Passing retry false keeps this
            // read from asking for retries of its own.
            ReadIdentity(false, false);
        }

        #endregion ZENRETIX_Device members

        /// <summary>
        /// Only input 1 is handled, matching the single AnalogInput this mapping reads. Any other
        /// id throws IndexOutOfRangeException before anything is written.
        /// </summary>
        public override void ResetInputMinMax(int inputId)
        {
            switch (inputId)
            {
                // Code 5 in command byte 164 (bit address 0x520) resets the minimum and maximum.
                // Alarms use codes 1 and 2 in the same byte.
                case 1: WriteEightBits(5, 0x520);
                    break;
                default: throw new IndexOutOfRangeException();
            }
        }
    }
}
