/*
 * Translates this device model's configuration and live readings to and from Modbus registers,
 * using the register read and write helpers of ZENRETIX_ModbusMapping. Writes go one way: the
 * constructor hooks a handler to the PropertyWritten event of each listed property. Each handler
 * encodes the new value and sends it straight to its byte or register address, or throws when the
 * model has no place for it. Reads go the other way: ReadEntireConfiguration walks the identity,
 * input, alarm, output, HMI and product blocks one step per call, and ReadAllVariables polls live
 * values, both pushing decoded values back with Update or RawUpdate. Scaled values share one
 * four-byte layout, written by Deflate and WriteDeflated and decoded with InflateValue.
 */
using System;
using System.Linq;
using System.Text;

using DrareNo;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Holds one device reference plus the event subscriptions made in the constructor; until
    /// Dispose runs, the device's properties keep delegates to this mapping's handlers and so keep
    /// the mapping reachable.
    /// </summary>
    public class ZENRETIX_ULCOS_600V_Mapping : ZENRETIX_ModbusMapping
    {

        /// <summary>
        /// The same object handed to the base constructor, kept with its concrete type so handlers
        /// can reach AnalogInput, FrequencyInput, Alarms, AnalogOutputs, Hmi and Identity.
        /// </summary>
        private readonly ZENRETIX_ULCOS_600V device;

        /// <summary>
        /// Read only through the MaxRetries and DelayBeforeRetry overrides below, and static, so
        /// changing either value changes the retry policy of every instance of this mapping.
        /// </summary>
        private static readonly int MAX_RETRIES = 3;
        /// <summary>
        /// Milliseconds, so 1000 is a one-second pause between attempts.
        /// </summary>
        private static readonly int DELAY_BEFORE_RETRY = 1000;

        /// <summary>
        /// Subscribes one handler per writable property; the list here and the one in Dispose must
        /// stay identical, since a subscription added here and not removed there stays attached to
        /// the device.
        /// </summary>
        public ZENRETIX_ULCOS_600V_Mapping(ZENRETIX_ULCOS_600V dev)
            : base(dev)
        {
            device = dev;
            // configuration
            device.ModbusAddressProperty.PropertyWritten += new EventHandler(ModbusAddressProperty_PropertyWritten);
            device.ModbusBaudrateProperty.PropertyWritten += new EventHandler(ModbusBaudrateProperty_PropertyWritten);

            // product configuration
            device.AutoAbortSimulationProperty.PropertyWritten += new EventHandler(AutoAbortSimulationProperty_PropertyWritten);
            device.ConfigurationAccessProperty.PropertyWritten += new EventHandler(ConfigurationAccessProperty_PropertyWritten);
            device.ConfigurationAccessLevelProperty.PropertyWritten += new EventHandler(ConfigurationAccessLevelProperty_PropertyWritten);

            // input configuration
            device.AnalogInput.SimulatedValueProperty.PropertyWritten += new EventHandler(SimulatedInputProperty_PropertyWritten);
            // The analog and frequency simulation flags share one handler because both live in one
            // device byte, and each write resends both bits.
            device.AnalogInput.SimulationEnabledProperty.PropertyWritten += new EventHandler(SimulationEnabledProperty_PropertyWritten);

            device.AnalogInput.MeasuredValueLowerCaliberProperty.PropertyWritten += new EventHandler(MeasuredValueLowerCaliberProperty_PropertyWritten);
            device.AnalogInput.MeasuredValueHigherCaliberProperty.PropertyWritten += new EventHandler(MeasuredValueHigherCaliberProperty_PropertyWritten);
            device.AnalogInput.FormattedValueLowerLimitProperty.PropertyWritten += new EventHandler(FormattedValueLowerLimitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueHigherLimitProperty.PropertyWritten += new EventHandler(FormattedValueHigherLimitProperty_PropertyWritten);


            device.AnalogInput.CutOffEnabledProperty.PropertyWritten += new EventHandler(CutOffEnabledProperty_PropertyWritten);
            // CutOffValueProperty is wired to the handler named FormattedValueCutOff, which sends
            // the cut-off float to register 62.
            device.AnalogInput.CutOffValueProperty.PropertyWritten += new EventHandler(FormattedValueCutOffProperty_PropertyWritten);
            device.AnalogInput.FormattedValueOffsetProperty.PropertyWritten += new EventHandler(FormattedValueOffsetProperty_PropertyWritten);
            device.AnalogInput.FormattedValueFilterProperty.PropertyWritten += new EventHandler(FormattedValueFilterProperty_PropertyWritten);

            device.AnalogInput.InputCaliberProperty.PropertyWritten += new EventHandler(InputCaliberProperty_PropertyWritten);
            device.AnalogInput.HasExternalTransformerProperty.PropertyWritten += new EventHandler(HasExternalTransformerProperty_PropertyWritten);

            device.AnalogInput.FrequencyRangeProperty.PropertyWritten += new EventHandler(FrequencyRangeProperty_PropertyWritten);

            //simul
            device.FrequencyInput.SimulatedValueProperty.PropertyWritten += new EventHandler(SimulatedFrequencyProperty_PropertyWritten);
            // Second subscription of the shared simulation handler, so toggling frequency
            // simulation also rewrites the combined byte.
            device.FrequencyInput.SimulationEnabledProperty.PropertyWritten += new EventHandler(SimulationEnabledProperty_PropertyWritten);

            // alarm configuration
            device.Alarms[1].RelayMemorizingProperty.PropertyWritten += new EventHandler(AL1_RelayMemorizingProperty_PropertyWritten);
            device.Alarms[1].AlarmMemorizingProperty.PropertyWritten += new EventHandler(AL1_AlarmMemorizingProperty_PropertyWritten);

            device.Alarms[1].LedLogicProperty.PropertyWritten += new EventHandler(AL1_LedLogicProperty_PropertyWritten);
            device.Alarms[1].RelayLogicProperty.PropertyWritten += new EventHandler(AL1_RelayLogicProperty_PropertyWritten);

            device.Alarms[1].InputAssignmentProperty.PropertyWritten += new EventHandler(AL1_AnalogInputAssignmentProperty_PropertyWritten);

            device.Alarms[1].TriggerModeProperty.PropertyWritten += new EventHandler(AL1_TriggerModeProperty_PropertyWritten);
            device.Alarms[1].TriggerOnRuptureProperty.PropertyWritten += new EventHandler(AL1_TriggerOnRuptureProperty_PropertyWritten);
            // Writing false to this property is how a memorized alarm is acknowledged; see
            // AL1_MemorizedAlarmStateProperty_PropertyWritten.
            device.Alarms[1].MemorizedAlarmStateProperty.PropertyWritten += new EventHandler(AL1_MemorizedAlarmStateProperty_PropertyWritten);



            device.Alarms[1].AlarmThreshold1Property.PropertyWritten += new EventHandler(AL1_AlarmThreshold1Property_PropertyWritten);
            device.Alarms[1].AlarmThreshold2Property.PropertyWritten += new EventHandler(AL1_AlarmThreshold2Property_PropertyWritten);

            device.Alarms[1].OnDelayProperty.PropertyWritten += new EventHandler(AL1_OnDelayProperty_PropertyWritten);
            device.Alarms[1].OffDelayProperty.PropertyWritten += new EventHandler(AL1_OffDelayProperty_PropertyWritten);
            device.Alarms[1].HysteresisTypeProperty.PropertyWritten += new EventHandler(AL1_HysteresisTypeProperty_PropertyWritten);

            device.Alarms[1].HysteresisAmplitudeProperty.PropertyWritten += new EventHandler(AL1_HysteresisAmplitudeProperty_PropertyWritten);


            //AL2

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






            //AO1
            device.AnalogOutputs[1].InputAssignmentProperty.PropertyWritten += new EventHandler(AO1_AnalogInputAssignmentProperty_PropertyWritten);
            // Output handlers write into output 1's block starting at register 123 and output 2's
            // block starting at register 138.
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

            //AO2
            device.AnalogOutputs[2].InputAssignmentProperty.PropertyWritten += new EventHandler(AO2_AnalogInputAssignmentProperty_PropertyWritten);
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

            // HMI settings have no block of their own on this model; their handlers write into the
            // product block that starts at register 48.
            device.Hmi.AutoQuitMenusProperty.PropertyWritten += new EventHandler(AutoQuitMenusProperty_PropertyWritten);
            device.Hmi.DisplayContrastProperty.PropertyWritten += new EventHandler(DisplayContrastProperty_PropertyWritten);
            device.Hmi.TagProperty.PropertyWritten += new EventHandler(TagProperty_PropertyWritten);


            device.Identity.CommentProperty.PropertyWritten += new EventHandler(CommentProperty_PropertyWritten);

        }

        #region Writing methods

        /// <summary>
        /// Unsubscribes from the property changes of the device.
        /// </summary>
        public override void Dispose()
        {

            // configuration
            device.ModbusAddressProperty.PropertyWritten -= new EventHandler(ModbusAddressProperty_PropertyWritten);
            // Removing with a freshly built EventHandler works because delegates compare equal
            // when they wrap the same method on the same instance, so each -= here undoes the
            // matching += in the constructor.
            device.ModbusBaudrateProperty.PropertyWritten -= new EventHandler(ModbusBaudrateProperty_PropertyWritten);

            // product configuration
            device.AutoAbortSimulationProperty.PropertyWritten -= new EventHandler(AutoAbortSimulationProperty_PropertyWritten);
            device.ConfigurationAccessProperty.PropertyWritten -= new EventHandler(ConfigurationAccessProperty_PropertyWritten);
            device.ConfigurationAccessLevelProperty.PropertyWritten -= new EventHandler(ConfigurationAccessLevelProperty_PropertyWritten);

            // input configuration
            device.AnalogInput.SimulatedValueProperty.PropertyWritten -= new EventHandler(SimulatedInputProperty_PropertyWritten);
            device.AnalogInput.SimulationEnabledProperty.PropertyWritten -= new EventHandler(SimulationEnabledProperty_PropertyWritten);

            device.AnalogInput.MeasuredValueLowerCaliberProperty.PropertyWritten -= new EventHandler(MeasuredValueLowerCaliberProperty_PropertyWritten);
            device.AnalogInput.MeasuredValueHigherCaliberProperty.PropertyWritten -= new EventHandler(MeasuredValueHigherCaliberProperty_PropertyWritten);
            device.AnalogInput.FormattedValueLowerLimitProperty.PropertyWritten -= new EventHandler(FormattedValueLowerLimitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueHigherLimitProperty.PropertyWritten -= new EventHandler(FormattedValueHigherLimitProperty_PropertyWritten);


            device.AnalogInput.CutOffEnabledProperty.PropertyWritten -= new EventHandler(CutOffEnabledProperty_PropertyWritten);
            device.AnalogInput.CutOffValueProperty.PropertyWritten -= new EventHandler(FormattedValueCutOffProperty_PropertyWritten);
            device.AnalogInput.FormattedValueOffsetProperty.PropertyWritten -= new EventHandler(FormattedValueOffsetProperty_PropertyWritten);
            device.AnalogInput.FormattedValueFilterProperty.PropertyWritten -= new EventHandler(FormattedValueFilterProperty_PropertyWritten);

            device.AnalogInput.InputCaliberProperty.PropertyWritten -= new EventHandler(InputCaliberProperty_PropertyWritten);
            device.AnalogInput.HasExternalTransformerProperty.PropertyWritten -= new EventHandler(HasExternalTransformerProperty_PropertyWritten);

            device.AnalogInput.FrequencyRangeProperty.PropertyWritten -= new EventHandler(FrequencyRangeProperty_PropertyWritten);

            //simul
            device.FrequencyInput.SimulatedValueProperty.PropertyWritten -= new EventHandler(SimulatedFrequencyProperty_PropertyWritten);
            // Removes the second subscription of the shared simulation handler; a single -=
            // removes only one of the two additions, so both lines are needed.
            device.FrequencyInput.SimulationEnabledProperty.PropertyWritten -= new EventHandler(SimulationEnabledProperty_PropertyWritten);

            // alarm configuration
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


            //AL2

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






            //AO1
            device.AnalogOutputs[1].InputAssignmentProperty.PropertyWritten -= new EventHandler(AO1_AnalogInputAssignmentProperty_PropertyWritten);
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

            //AO2
            device.AnalogOutputs[2].InputAssignmentProperty.PropertyWritten -= new EventHandler(AO2_AnalogInputAssignmentProperty_PropertyWritten);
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

        #region AdvancedConfiguration Inputs


        /// <summary>
        /// Single-byte settings are sent with WriteEightBits to an address equal to the device byte
        /// offset times eight. Here byte 129 is register 52 (byte 104) plus input-block byte 25,
        /// the same byte ReadInputConfig reads as frequencyRange: 129 × 8 = 1032.
        /// </summary>
        private void FrequencyRangeProperty_PropertyWritten(object sender, EventArgs e)
        {
            byte theValue = (byte)device.AnalogInput.FrequencyRangeProperty.Value;
            WriteEightBits(theValue, 1032);
        }

        /// <summary>
        /// Booleans are sent as 0x01 or 0x00; ReadInputConfig treats only the value 1 as true.
        /// Address 976 is byte 122, input-block byte 18.
        /// </summary>
        private void HasExternalTransformerProperty_PropertyWritten(object sender, EventArgs e)
        {
            byte theValue = device.AnalogInput.HasExternalTransformerProperty.Value ? (byte)0x01 : (byte)0x00;
            WriteEightBits(theValue, 976);

        }
        /// <summary>
        /// Address 984 is byte 123, input-block byte 19. Only the caliber index is sent; the higher
        /// measured caliber, which ReadInputConfig derives from the caliber when there is no
        /// transformer, is not rewritten by this handler.
        /// </summary>
        private void InputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {

            byte theValue = (byte)device.AnalogInput.InputCaliberProperty.Value;
            WriteEightBits(theValue, 984);



        }

        /// <summary>
        /// Goes through WriteDeflated, so the limit lands as a scale group in registers 58 and 59,
        /// input-block bytes 12 to 15, which ReadInputConfig inflates back into the formatted
        /// higher limit.
        /// </summary>
        private void FormattedValueHigherLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal val = device.AnalogInput.FormattedValueHigherLimitProperty.RawValue;
            WriteDeflated(58, val);
        }

        /// <summary>
        /// A write to the lower limit raises UnsupportedFeatureException from inside the
        /// PropertyWritten event, and nothing is sent to the device.
        /// </summary>
        private void FormattedValueLowerLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("lower limit cannot be set on ulcos 600");
        }

        /// <summary>
        /// Mirrors the branch in ReadInputConfig. With a transformer the value goes as a 16-bit
        /// word to register 60 (input-block bytes 16 and 17); without one it goes as a float to
        /// register 66 (bytes 28 to 31). The branch follows HasTransformer as it stands when the
        /// event fires.
        /// </summary>
        private void MeasuredValueHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            if (device.AnalogInput.HasTransformer)
            {
                UInt16 theValue = (ushort)device.AnalogInput.MeasuredValueHigherCaliberProperty.Value;
                WriteOneWord(theValue, 60);
            }
            else
            {
                float theValue = (float)device.AnalogInput.MeasuredValueHigherCaliberProperty.RawValue;
                WriteOneFloat(theValue, 66);

            }

        }


        private void MeasuredValueLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("cannot be set on ulcos 600");
        }



        /// <summary>
        /// The offset has no register on this model, so writing it raises
        /// UnsupportedFeatureException inside the event.
        /// </summary>
        private void FormattedValueOffsetProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("cannot be set on ulcos 600");

        }
        /// <summary>
        /// Registers 62 and 63, input-block bytes 20 to 23, hold the cut-off as a float; RawValue
        /// is sent, matching the RawUpdate used by ReadInputConfig.
        /// </summary>
        private void FormattedValueCutOffProperty_PropertyWritten(object sender, EventArgs args)
        {


            float theValue = (float)device.AnalogInput.CutOffValueProperty.RawValue;
            WriteOneFloat(theValue, 62);

        }

        /// <summary>
        /// Byte 115 (920 / 8), input-block byte 11; on read, any nonzero byte counts as enabled.
        /// </summary>
        private void CutOffEnabledProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = device.AnalogInput.CutOffEnabledProperty.Value ? (byte)0x01 : (byte)0x00;
            WriteEightBits(theValue, 920);
        }




        /// <summary>
        /// Register 121 holds the simulated input float; ReadAllVariables reads it back at byte 48
        /// of the block starting at register 97, since 97 + 48 / 2 = 121.
        /// </summary>
        private void SimulatedInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            float theValue = (float)device.AnalogInput.SimulatedValueProperty.RawValue;
            WriteOneFloat(theValue, 121);

        }
        /// <summary>
        /// Register 117 matches byte 40 of the same polled block: 97 + 40 / 2 = 117.
        /// </summary>
        private void SimulatedFrequencyProperty_PropertyWritten(object sender, EventArgs args)
        {
            float theValue = (float)device.FrequencyInput.SimulatedValueProperty.RawValue;
            WriteOneFloat(theValue, 117);

        }


        /// <summary>
        /// Shared by both simulation flags, this rebuilds the whole byte from both properties on
        /// every call so that changing one flag never clears the other. Analog on with frequency
        /// off gives 0x01, and both on gives 0x03. Address 800 is byte 100, product-block byte 4,
        /// decoded with the same bits in ReadProductConfig.
        /// </summary>
        private void SimulationEnabledProperty_PropertyWritten(object sender, EventArgs e)
        {
            byte theValue = 0;
            theValue |= (byte)(device.AnalogInput.SimulationEnabledProperty.Value ? 0x01 : 0x00);
            theValue |= (byte)(device.FrequencyInput.SimulationEnabledProperty.Value ? 0x02 : 0x00);



            WriteEightBits(theValue, 800);
        }

        /// <summary>
        /// processes changes on analog filter configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void FormattedValueFilterProperty_PropertyWritten(object sender, EventArgs args)
        {

            // Byte 128 (1024 / 8), input-block byte 24, the same filter byte ReadInputConfig
            // reads.
            byte theValue = (byte)device.AnalogInput.FormattedValueFilterProperty.Value;
            WriteEightBits(theValue, 1024);

        }

        #endregion

        /// <summary>
        /// Sends the Index of the access level rather than its Value, while ReadProductConfig
        /// passes the raw byte back to Update. Byte 96 (768 / 8) is product-block byte 0.
        /// </summary>
        private void ConfigurationAccessLevelProperty_PropertyWritten(object sender, EventArgs args)
        {

            byte theValue = (byte)device.ConfigurationAccessLevelProperty.Index;
            WriteEightBits(theValue, 768);
        }

        private void ConfigurationAccessProperty_PropertyWritten(object sender, EventArgs args)
        {

            throw new Exception("This parameter cannot be changed on ULCOS");
        }

        /// <summary>
        /// Byte 101 (808 / 8), product-block byte 5; ReadProductConfig treats only the exact value
        /// 1 as true.
        /// </summary>
        private void AutoAbortSimulationProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = device.AutoAbortSimulationProperty.Value ? (byte)0x01 : (byte)0x00;
            WriteEightBits(theValue, 808);
        }

        private void ModbusAddressProperty_PropertyWritten(object sender, EventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        private void ModbusBaudrateProperty_PropertyWritten(object sender, EventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #region Writing methods ALARM 1

        #region Advanced configuration


        /// <summary>
        /// Registers 162 and 163 are bytes 18 to 21 of alarm 1's eleven-register block starting at
        /// register 153.
        /// </summary>
        private void AL1_HysteresisAmplitudeProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal val = device.Alarms[1].HysteresisAmplitudeProperty.Value;
            WriteDeflated(162, val);


        }

        /// <summary>
        /// Alarm 1's block starts at byte 153 × 2 = 306, and the hysteresis type is its byte 5, so
        /// 311 × 8 = 2488. The trailing numbers on the handlers below are these byte offsets.
        /// </summary>
        private void AL1_HysteresisTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)device.Alarms[1].HysteresisTypeProperty.Value;
            int ppAddress = 2488;
            WriteEightBits(theValue, ppAddress);
        }

        private void AL1_OnDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)device.Alarms[1].OnDelayProperty.Value;
            int ppAddress = 2496;// 312
            WriteEightBits(theValue, ppAddress);

        }
        private void AL1_OffDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)device.Alarms[1].OffDelayProperty.Value;
            int ppAddress = 2504;// 313
            WriteEightBits(theValue, ppAddress);
        }

        #endregion


        #region simple configuration

        /// <summary>
        /// Byte 310, alarm-block byte 4, read back by ReadAlarmConfig as triggerModeCode.
        /// </summary>
        private void AL1_TriggerModeProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)device.Alarms[1].TriggerModeProperty.Value;
            int ppAddress = 2480;// 310
            WriteEightBits(theValue, ppAddress);
        }

        /// <summary>
        /// Rupture triggering has no register on this model, so a write raises
        /// UnsupportedFeatureException inside the event.
        /// </summary>
        private void AL1_TriggerOnRuptureProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("rupture not supported by ulcos 600");
        }


        /// <summary>
        /// The property counts inputs from 1 while the device byte counts from 0, so input 1 is
        /// sent as 0; ReadAlarmConfig adds the 1 back.
        /// </summary>
        private void AL1_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)(device.Alarms[1].InputAssignmentProperty.Value - 1);
            int ppAddress = 2520;// 315
            WriteEightBits(theValue, ppAddress);
        }

        /// <summary>
        /// Threshold 1 is the first scale group in the alarm block, bytes 10 to 13, which is
        /// register 153 + 5 = 158.
        /// </summary>
        private void AL1_AlarmThreshold1Property_PropertyWritten(object sender, EventArgs argsr)
        {
            decimal val = device.Alarms[1].AlarmThreshold1Property.Value;
            WriteDeflated(158, val);

        }

        /// <summary>
        /// Threshold 2 follows at block bytes 14 to 17, register 160.
        /// </summary>
        private void AL1_AlarmThreshold2Property_PropertyWritten(object sender, EventArgs args)
        {
            decimal val = device.Alarms[1].AlarmThreshold2Property.Value;
            WriteDeflated(160, val);
        }

        /// <summary>
        /// Byte 306, the first byte of alarm 1's block, read back as alarmMemoryCode.
        /// </summary>
        private void AL1_AlarmMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (device.Alarms[1].AlarmMemorizingProperty.Value ? (byte)0x01 : (byte)0x00);
            int ppAddress = 2448;// 306
            WriteEightBits(theValue, ppAddress);
        }

        private void AL1_RelayMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)(device.Alarms[1].RelayMemorizingProperty.Value ? 0x01 : 0x00);
            int ppAddress = 2456;// 307
            WriteEightBits(theValue, ppAddress);
        }

        private void AL1_LedLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (device.Alarms[1].LedLogicProperty.Value ? (byte)0x01 : (byte)0x00);
            int ppAddress = 2464;// 308
            WriteEightBits(theValue, ppAddress);
        }

        private void AL1_RelayLogicProperty_PropertyWritten(object sender, EventArgs args)
        {

            byte theValue = (device.Alarms[1].RelayLogicProperty.Value ? (byte)0x01 : (byte)0x00);
            int ppAddress = 2472;//309
            WriteEightBits(theValue, ppAddress);
        }
        /// <summary>
        /// Only a change to false produces a write: it sends 0x01, the alarm 1 bit, to bit address
        /// 1696 (byte 212), and setting true sends nothing. Alarm 2 sends 0x02 to the same address,
        /// and ResetInputMinMax sends 0x05 there.
        /// </summary>
        private void AL1_MemorizedAlarmStateProperty_PropertyWritten(object sender, EventArgs args)
        {

            if (device.Alarms[1].MemorizedAlarmStateProperty.Value == false)
            {
                byte theValue = 0x01;
                WriteEightBits(theValue, 1696);
            }
        }
        #endregion

        #endregion 
        #region Writing methods ALARM 2

        #region Advanced Configuration
        /// <summary>
        /// Alarm 2's block starts at register 153 + 11 = 164, so its hysteresis group lands at 164
        /// + 9 = 173, block bytes 18 to 21.
        /// </summary>
        private void AL2_HysteresisAmplitudeProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal val = device.Alarms[2].HysteresisAmplitudeProperty.Value;
            WriteDeflated(173, val);
        }




        /// <summary>
        /// Byte 333 = 164 × 2 + 5, and 333 × 8 = 2664. Every alarm 2 byte address sits 22 bytes, or
        /// 176 address units, above its alarm 1 twin: 2488 + 176 = 2664.
        /// </summary>
        private void AL2_HysteresisTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)device.Alarms[2].HysteresisTypeProperty.Value;
            int ppAddress = 2664;// 333
            WriteEightBits(theValue, ppAddress);
        }

        private void AL2_OnDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)device.Alarms[2].OnDelayProperty.Value;
            int ppAddress = 2672;// 334
            WriteEightBits(theValue, ppAddress);

        }
        private void AL2_OffDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)device.Alarms[2].OffDelayProperty.Value;
            int ppAddress = 2680;// 335
            WriteEightBits(theValue, ppAddress);
        }



        #endregion

        #region Simple configuration

        private void AL2_TriggerModeProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)device.Alarms[2].TriggerModeProperty.Value;
            int ppAddress = 2656;// 332
            WriteEightBits(theValue, ppAddress);
        }

        /// <summary>
        /// Same as alarm 1: rupture triggering has no register here, so a write raises
        /// UnsupportedFeatureException.
        /// </summary>
        private void AL2_TriggerOnRuptureProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("rupture not supported by ulcos 600");
        }
        /// <summary>
        /// Byte 337 is alarm-block byte 9, with the same shift from the 1-based property to the
        /// 0-based device byte as alarm 1.
        /// </summary>
        private void AL2_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)(device.Alarms[2].InputAssignmentProperty.Value - 1);
            int ppAddress = 2696; //337
            WriteEightBits(theValue, ppAddress);
        }

        /// <summary>
        /// Registers 169 and 171 are alarm 1's 158 and 160 moved up by the eleven-register block
        /// size.
        /// </summary>
        private void AL2_AlarmThreshold1Property_PropertyWritten(object sender, EventArgs argsr)
        {
            decimal val = device.Alarms[2].AlarmThreshold1Property.Value;
            WriteDeflated(169, val);

        }

        private void AL2_AlarmThreshold2Property_PropertyWritten(object sender, EventArgs args)
        {
            decimal val = device.Alarms[2].AlarmThreshold2Property.Value;
            WriteDeflated(171, val);

        }


        /// <summary>
        /// Byte 328 is the first byte of alarm 2's block (164 × 2), and 328 × 8 = 2624.
        /// </summary>
        private void AL2_AlarmMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (device.Alarms[2].AlarmMemorizingProperty.Value ? (byte)0x01 : (byte)0x00);
            int ppAddress = 2624;
            WriteEightBits(theValue, ppAddress);
        }

        private void AL2_RelayMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)(device.Alarms[2].RelayMemorizingProperty.Value ? 0x01 : 0x00);
            int ppAddress = 2632;
            WriteEightBits(theValue, ppAddress);
        }

        private void AL2_LedLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (device.Alarms[2].LedLogicProperty.Value ? (byte)0x01 : (byte)0x00);
            int ppAddress = 2640;
            WriteEightBits(theValue, ppAddress);
        }

        private void AL2_RelayLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (device.Alarms[2].RelayLogicProperty.Value ? (byte)0x01 : (byte)0x00);
            int ppAddress = 2648;
            WriteEightBits(theValue, ppAddress);
        }


        /// <summary>
        /// Same acknowledgement scheme as alarm 1, but with bit 0x02 at the shared address 1696;
        /// only a write of false sends it.
        /// </summary>
        private void AL2_MemorizedAlarmStateProperty_PropertyWritten(object sender, EventArgs args)
        {

            if (device.Alarms[2].MemorizedAlarmStateProperty.Value == false)
            {
                byte theValue = 0x02;
                WriteEightBits(theValue, 1696);
            }
        }
        #endregion

        #endregion
        #region Writing methods Analog outputs

        #region Advanced

        /// <summary>
        /// Fallback value and memorize-last-value have no writable register on this model; writing
        /// either raises UnsupportedFeatureException inside the event.
        /// </summary>
        private void AO1_FallbackValueProperty_PropertyWritten(object sender, EventArgs args)
        {

            throw new UnsupportedFeatureException("fallback value not supported on ULCOS 600");
        }
        private void AO1_MemorizeLastValueProperty_PropertyWritten(object sender, EventArgs args)
        {

            throw new UnsupportedFeatureException("memorize last value not supported on ULCOS 600");
        }

        #endregion

        #region Simple configuration

        /// <summary>
        /// Output 1's block starts at register 123, which is byte 246; the caliber index is its
        /// byte 0, so 246 × 8 = 1968.
        /// </summary>
        private void AO1_OutputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            WriteEightBits((byte)device.AnalogOutputs[1].OutputCaliberProperty.Value, 1968);


        }
        /// <summary>
        /// Block byte 18: 246 + 18 = 264, and 264 × 8 = 2112.
        /// </summary>
        private void AO1_OutputLimitationProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = device.AnalogOutputs[1].OutputLimitationProperty.Value ? (byte)0x01 : (byte)0x00;
            WriteEightBits(theValue, 2112);
        }
        /// <summary>
        /// Floats go to register addresses: 123 + 22 / 2 = 134 for the lower limit and 123 + 26 / 2
        /// = 136 for the higher one.
        /// </summary>
        private void AO1_LowerOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float theValue = (float)device.AnalogOutputs[1].LowerOutputLimitProperty.RawValue;
            WriteOneFloat(theValue, 134);


        }
        private void AO1_HigherOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float theValue = (float)device.AnalogOutputs[1].HigherOutputLimitProperty.RawValue;
            WriteOneFloat(theValue, 136);

        }
        /// <summary>
        /// Scaled like the alarm thresholds: the higher input bound is the second scale group,
        /// block bytes 14 to 17, at register 130, and the lower bound is bytes 10 to 13, at
        /// register 128.
        /// </summary>
        private void AO1_HigherInputProperty_PropertyWritten(object sender, EventArgs args)
        {

            decimal val = device.AnalogOutputs[1].HigherInputProperty.Value;
            WriteDeflated(130, val);


        }
        private void AO1_LowerInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal val = device.AnalogOutputs[1].LowerInputProperty.Value;
            WriteDeflated(128, val);


        }
        /// <summary>
        /// Block byte 1 (byte 247, and 247 × 8 = 1976) holds the 0-based input index, so the
        /// 1-based property value is reduced by one.
        /// </summary>
        private void AO1_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)(device.AnalogOutputs[1].InputAssignmentProperty.Value - 1);
            int ppAddress = 1976;
            WriteEightBits(theValue, ppAddress);

        }


        /// <summary>
        /// The output range floats sit at block bytes 2 and 6, which are registers 124 and 126.
        /// </summary>
        private void AO1_OutputLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float theValue = (float)device.AnalogOutputs[1].OutputLowerCaliberProperty.RawValue;
            WriteOneFloat(theValue, 124);

        }
        private void AO1_OutputHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {

            float theValue = (float)device.AnalogOutputs[1].OutputHigherCaliberProperty.RawValue;
            WriteOneFloat(theValue, 126);
        }




        #endregion
        #endregion
        #region Writing methods Analog outputs 2

        #region Advanced

        private void AO2_FallbackValueProperty_PropertyWritten(object sender, EventArgs args)
        {

            throw new UnsupportedFeatureException("fallback value not supported on ULCOS 600");
        }
        private void AO2_MemorizeLastValueProperty_PropertyWritten(object sender, EventArgs args)
        {

            throw new UnsupportedFeatureException("memorize last value not supported on ULCOS 600");
        }

        #endregion

        #region Simple configuration



        /// <summary>
        /// Output 2's block starts at register 138, which is byte 276; 276 × 8 = 2208 for the
        /// caliber index.
        /// </summary>
        private void AO2_OutputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            WriteEightBits((byte)device.AnalogOutputs[2].OutputCaliberProperty.Value, 2208);

        }
        /// <summary>
        /// 276 + 18 = 294, and 294 × 8 = 2352.
        /// </summary>
        private void AO2_OutputLimitationProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = device.AnalogOutputs[2].OutputLimitationProperty.Value ? (byte)0x01 : (byte)0x00;
            WriteEightBits(theValue, 2352);
        }
        /// <summary>
        /// 138 + 11 = 149 for the lower limit float and 151 for the higher one.
        /// </summary>
        private void AO2_LowerOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {

            float theValue = (float)device.AnalogOutputs[2].LowerOutputLimitProperty.RawValue;
            WriteOneFloat(theValue, 149);


        }
        private void AO2_HigherOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {

            float theValue = (float)device.AnalogOutputs[2].HigherOutputLimitProperty.RawValue;
            WriteOneFloat(theValue, 151);


        }
        /// <summary>
        /// Registers 145 and 143 are block bytes 14 and 10 of output 2 expressed as registers: 138
        /// + 7 and 138 + 5.
        /// </summary>
        private void AO2_HigherInputProperty_PropertyWritten(object sender, EventArgs args)
        {


            decimal val = device.AnalogOutputs[2].HigherInputProperty.Value;
            WriteDeflated(145, val);


        }
        private void AO2_LowerInputProperty_PropertyWritten(object sender, EventArgs args)
        {


            decimal val = device.AnalogOutputs[2].LowerInputProperty.Value;
            WriteDeflated(143, val);

        }
        /// <summary>
        /// Byte 277 (2216 / 8) holds the 0-based input index.
        /// </summary>
        private void AO2_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)(device.AnalogOutputs[2].InputAssignmentProperty.Value - 1);
            int ppAddress = 2216;
            WriteEightBits(theValue, ppAddress);

        }


        /// <summary>
        /// Registers 139 and 141 are 138 + 1 and 138 + 3, the range floats at block bytes 2 and 6.
        /// </summary>
        private void AO2_OutputLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float theValue = (float)device.AnalogOutputs[2].OutputLowerCaliberProperty.RawValue;
            WriteOneFloat(theValue, 139);
        }
        private void AO2_OutputHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {

            float theValue = (float)device.AnalogOutputs[2].OutputHigherCaliberProperty.RawValue;
            WriteOneFloat(theValue, 141);
        }



        #endregion
        #endregion



        /// <summary>
        /// Byte 99 (792 / 8), product-block byte 3, read back as contrast.
        /// </summary>
        private void DisplayContrastProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte theValue = (byte)device.Hmi.DisplayContrastProperty.Value;
            WriteEightBits(theValue, 792);
        }


        /// <summary>
        /// processes changes on quit menu configuration
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void AutoQuitMenusProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Byte 98 (784 / 8), product-block byte 2; ReadProductConfig treats only the value 1
            // as true.
            byte theValue = (device.Hmi.AutoQuitMenusProperty.Value ? (byte)0x01 : (byte)0x00);
            WriteEightBits(theValue, 784);
        }

        /// <summary>
        /// processes changes of tag value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TagProperty_PropertyWritten(object sender, EventArgs e)
        {
            // The tag has no register on this model, so a write raises UnsupportedFeatureException
            // inside the event.
            throw new UnsupportedFeatureException("tag not supported");
        }



        private void CommentProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new Exception("The method or operation is not implemented.");
        }


        #endregion



        #region Reading methods ULCOS 600



        /// <summary>
        /// Decodes the ten-byte identity block (five registers from 42) into the serial number,
        /// model, family, alarm and output counts and firmware properties. It throws
        /// UnsupportedFeatureException before any Update when bit 0 of byte 9 is set or when the
        /// input-type bit is 0, so a rejected device leaves the identity properties unchanged.
        /// </summary>
        private void ProcessIdentityRegion(byte[] regs)
        {
            byte serNum1 = regs[0];
            byte serNum2 = regs[1];
            ushort serNum = ModbusToolkit.BytesToUShort(regs, 2);
            ushort productCode = ModbusToolkit.BytesToUShort(regs, 4);
            byte ixlCode = regs[6];
            byte fwCode = regs[7];

            byte rupFlags = regs[9];

            // rupInt is true only when bit 0 is clear; rupFlags 0x01 or 0x03, for example, rejects
            // the device.
            bool rupInt = (rupFlags & 0x01) == 0;

            if (!rupInt)
            {
                throw new UnsupportedFeatureException(TRANSLATIONS.Trad.GetString("IXL_NOT_SUPPORTED"));
            }

            // ixlCode packs three fields: bits 2 to 4 give the alarm count, bits 0 and 1 the
            // output count, and bit 5 the input type. For 0x2A (binary 0010 1010) that is (0x2A >>
            // 2) & 7 = 2 alarms, 0x2A & 3 = 2 outputs and (0x2A >> 5) & 1 = 1.
            int alarmCount = (ixlCode >> 2) & 0x07;
            int outputCount = (ixlCode & 0x03);
            int inputTypeCode = (ixlCode >> 5) & 0x01;
            string modelName;

            if (inputTypeCode == 1)
            {
                // The model name is the product code followed by V and the output count: code 123
                // with two outputs gives "123V2".
                modelName = string.Format("{0}V{1}", productCode, outputCount);
            }
            else
            {
                throw new UnsupportedFeatureException("wrong type of input");
            }

            StringBuilder sb = new StringBuilder();
            // The serial is the first two bytes read as ASCII characters followed by the 16-bit
            // number at bytes 2 and 3, padded to at least four digits; serNum 42 yields those two
            // characters then "0042".
            sb.Append(Encoding.ASCII.GetChars(regs, 0, 2));
            sb.Append(serNum.ToString("0000"));

            device.Identity.SerialNumberProperty.Update(sb.ToString());


            device.Identity.ProductModelProperty.Update(modelName);
            device.Identity.ProductFamilyProperty.Update(productCode);

            device.Identity.AlarmsCountProperty.Update(alarmCount);
            device.Identity.AnalogOutputsCountProperty.Update(outputCount);

            device.Identity.FirmwareIndexProperty.Update(fwCode);
            // fwCode 105 splits into major 1 and minor 5 and is shown as "1.05"; fwCode 23 gives
            // "0.23".
            int major = fwCode / 100;
            int minor = fwCode % 100;

            device.Identity.FirmwareVersionProperty.Update(string.Format("{0}.{1}", major.ToString("0"), minor.ToString("00")));

        }

        /// <summary>
        /// Reads and decodes the identity block on every call whatever readAll is, so
        /// WriteEntireConfiguration and PrepareToRetryRequest also refresh the identity properties
        /// and can hit the same rejection; retry is passed through to ReadRegisters.
        /// </summary>
        private void ReadIdentity(bool readAll, bool retry)
        {
            byte[] regs = ReadRegisters(42, 5, retry);
            ProcessIdentityRegion(regs);

        }

        private void WriteIdentity()
        {
            //nothing
        }


        #region Input methods


        /// <summary>
        /// With readAll false nothing is read; with true it fetches the 32-byte input block from
        /// register 52 and updates the analog input properties.
        /// </summary>
        private void ReadInputConfig(bool readAll)
        {
            if (readAll)
            {
                byte[] config = ReadRegisters(52, 16);

                // These byte offsets are the ones WriteInputConfig fills and the single-byte
                // handlers address, so any change of layout must be made in all three places.
                byte cutoff = config[11];
                byte precision = config[12];
                byte limitMultiplier = config[13];
                short limit = ModbusToolkit.BytesToShort(config, 14);
                short calibrationHigh = ModbusToolkit.BytesToShort(config, 16);
                byte hasExtTransformer = config[18];
                byte inputCaliber = config[19];
                float cutoffLimit = ModbusToolkit.BytesToFloat(config, 20);
                byte filter = config[24];
                byte frequencyRange = config[25];
                float measuredValueHigh = ModbusToolkit.BytesToFloat(config, 28);

                // The transformer flag and caliber are updated first; the branches below then test
                // HasTransformer and InputCaliber.
                device.AnalogInput.HasExternalTransformerProperty.Update(hasExtTransformer == 1);
                device.AnalogInput.InputCaliberProperty.Update(inputCaliber);
                device.AnalogInput.FrequencyRangeProperty.Update(frequencyRange);

                // With a transformer the higher caliber comes from the 16-bit word at bytes 16 and
                // 17. Without one, a special caliber takes the float at bytes 28 to 31, and any
                // other caliber takes its SuggestedMaximum and ignores that float.
                if (device.AnalogInput.HasTransformer)
                {
                    device.AnalogInput.MeasuredValueHigherCaliberProperty.Update(calibrationHigh);
                }
                else
                {
                    if (device.AnalogInput.InputCaliber.IsSpecial)
                    {
                        device.AnalogInput.MeasuredValueHigherCaliberProperty.RawUpdate(measuredValueHigh);
                    }
                    else
                    {
                        device.AnalogInput.MeasuredValueHigherCaliberProperty.Update(device.AnalogInput.InputCaliber.SuggestedMaximum);
                    }
                }
                // The limit at bytes 14 and 15 is scaled by the precision and multiplier bytes 12
                // and 13 through InflateValue.
                decimal limitHigh = (decimal)limit;


                limitHigh = InflateValue(limitHigh, precision, limitMultiplier);

                // Without a transformer the formatted higher limit is not taken from the device
                // but copied from the higher caliber set just above.
                if (device.AnalogInput.HasTransformer)
                {
                    device.AnalogInput.FormattedValueHigherLimitProperty.Update(limitHigh);
                }
                else
                {
                    device.AnalogInput.FormattedValueHigherLimitProperty.Update(device.AnalogInput.MeasuredValueHigherCaliberProperty.Value);
                }




                // Any nonzero cut-off byte enables cut-off.
                device.AnalogInput.CutOffValueProperty.RawUpdate(cutoffLimit);
                device.AnalogInput.CutOffEnabledProperty.Update(cutoff == 0 ? false : true);
                device.AnalogInput.FormattedValueFilterProperty.Update(filter);
            }
        }

        /// <summary>
        /// Builds the whole 32-byte image and writes all 16 registers from 52 in one call, so bytes
        /// 0 to 10, 26 and 27 are sent as zero. The positions match ReadInputConfig: the deflated
        /// higher limit goes at 12 to 15, the word caliber at 16, the flags and indexes at 11, 18,
        /// 19, 24 and 25, and floats at 20 and 28.
        /// </summary>
        private void WriteInputConfig()
        {
            byte[] config = new byte[32];

            config[11] = device.AnalogInput.CutOffEnabledProperty.Value ? (byte)0x01 : (byte)(0x00);

            decimal cutlimit = device.AnalogInput.FormattedValueHigherLimitProperty.Value;
            Deflate(cutlimit, config, 12);



            // Both encodings of the higher caliber are written every time, the word at 16 and the
            // float at 28, whereas MeasuredValueHigherCaliberProperty_PropertyWritten sends only
            // one of them depending on HasTransformer.
            ModbusToolkit.ShortToBytes((short)device.AnalogInput.MeasuredValueHigherCaliberProperty.Value, config, 16);
            config[18] = device.AnalogInput.HasExternalTransformerProperty.Value ? (byte)0x01 : (byte)0x00;
            config[19] = (byte)device.AnalogInput.InputCaliberProperty.Value;
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.CutOffValueProperty.RawValue, config, 20);
            config[24] = (byte)device.AnalogInput.FormattedValueFilterProperty.Value;
            config[25] = (byte)device.AnalogInput.FrequencyRangeProperty.Value;
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.MeasuredValueHigherCaliberProperty.RawValue, config, 28);

            WriteRegisters(52, 16, config);

        }

        #endregion

        #region Alarm methods
        /// <summary>
        /// Alarm n's block is the eleven registers starting at 153 + (n − 1) × 11: 153 for alarm 1
        /// and 164 for alarm 2. With readAll false nothing is read.
        /// </summary>
        private void ReadAlarmConfig(int alarmId, bool readAll)
        {
            if (readAll)
            {
                byte[] config = ReadRegisters(153 + ((alarmId - 1) * 11), 11);
                byte alarmMemoryCode = config[0];
                byte relayMemoryCode = config[1];
                byte ledLogicCode = config[2];
                byte relayLogicCode = config[3];
                byte triggerModeCode = config[4];
                byte hysteresisTypeCode = config[5];
                byte onTime = config[6];
                byte offTime = config[7];
                // Byte 8 is skipped on read, and WriteAlarmConfig writes it as 0.
                byte inputId = config[9];
                byte precisionHigh = config[10];
                byte logLimit = config[11];
                short limitHigh = ModbusToolkit.BytesToShort(config, 12);
                byte precisionLow = config[14];
                byte logLimitLow = config[15];
                short limitLow = ModbusToolkit.BytesToShort(config, 16);
                byte hysteresisLogLimit = config[18];
                byte hysteresisPrecision = config[19];
                short hysteresis = ModbusToolkit.BytesToShort(config, 20);
                // The input id is stored 0-based: byte 0 becomes input 1.
                device.Alarms[alarmId].InputAssignmentProperty.Update(inputId + 1);
                device.Alarms[alarmId].AlarmMemorizingProperty.Update(alarmMemoryCode == 0 ? false : true);
                device.Alarms[alarmId].RelayMemorizingProperty.Update(relayMemoryCode == 0 ? false : true);
                device.Alarms[alarmId].LedLogicProperty.Update(ledLogicCode == 0 ? false : true);
                device.Alarms[alarmId].RelayLogicProperty.Update(relayLogicCode == 0 ? false : true);
                device.Alarms[alarmId].TriggerModeProperty.Update(triggerModeCode);
                // Thresholds and hysteresis are each a scale group of two bytes plus a 16-bit
                // value, rebuilt with InflateValue and stored with RawUpdate.
                device.Alarms[alarmId].AlarmThreshold1Property.RawUpdate(InflateValue(limitHigh, precisionHigh, logLimit));
                device.Alarms[alarmId].AlarmThreshold2Property.RawUpdate(InflateValue(limitLow, precisionLow, logLimitLow));
                device.Alarms[alarmId].OnDelayProperty.Update(onTime);
                device.Alarms[alarmId].OffDelayProperty.Update(offTime);
                device.Alarms[alarmId].HysteresisTypeProperty.Update(hysteresisTypeCode);
                device.Alarms[alarmId].HysteresisAmplitudeProperty.RawUpdate(InflateValue(hysteresis, hysteresisLogLimit, hysteresisPrecision));
            }
        }

        /// <summary>
        /// Writes the full 22-byte image of one alarm to the eleven registers ReadAlarmConfig
        /// reads. Bytes 0 to 9 match the single-byte handlers, which write the same bytes one at a
        /// time, and the scale groups at 10, 14 and 18 match the WriteDeflated calls at registers
        /// 158, 160 and 162 for alarm 1.
        /// </summary>
        private void WriteAlarmConfig(int alarmId)
        {
            byte[] config = new byte[22];

            config[0] = device.Alarms[alarmId].AlarmMemorizingProperty.Value ? (byte)0x01 : (byte)0x00;
            config[1] = device.Alarms[alarmId].RelayMemorizingProperty.Value ? (byte)0x01 : (byte)0x00;
            config[2] = device.Alarms[alarmId].LedLogicProperty.Value ? (byte)0x01 : (byte)0x00;
            config[3] = device.Alarms[alarmId].RelayLogicProperty.Value ? (byte)0x01 : (byte)0x00;
            config[4] = (byte)device.Alarms[alarmId].TriggerModeProperty.Value;
            config[5] = (byte)device.Alarms[alarmId].HysteresisTypeProperty.Value;
            config[6] = (byte)device.Alarms[alarmId].OnDelayProperty.Value;
            config[7] = (byte)device.Alarms[alarmId].OffDelayProperty.Value;
            config[8] = 0;
            config[9] = (byte)(device.Alarms[alarmId].InputAssignmentProperty.Value - 1);
            decimal theAlarm1 = device.Alarms[alarmId].AlarmThreshold1Property.RawValue;

            Deflate(theAlarm1, config, 10);
            decimal theAlarm2 = device.Alarms[alarmId].AlarmThreshold2Property.RawValue;


            Deflate(theAlarm2, config, 14);
            decimal theHyst = device.Alarms[alarmId].HysteresisAmplitudeProperty.RawValue;


            Deflate(theHyst, config, 18);

            WriteRegisters(153 + ((alarmId - 1) * 11), 11, config);
        }



        #endregion
        #region Analog output methods

        /// <summary>
        /// Output 1 lives in the fifteen registers from 123 and output 2 in the fifteen from 138,
        /// so the two blocks are adjacent; any other id throws before reading.
        /// </summary>
        private void ReadOutputConfig(int analogOutputId, bool readAll)
        {
            if (readAll)
            {
                byte[] config;
                switch (analogOutputId)
                {
                    case 1:
                        config = ReadRegisters(123, 15);
                        break;
                    case 2:
                        config = ReadRegisters(138, 15);
                        break;
                    default:
                        throw new Exception("Invalid analogOutputId");
                }
                // Byte 1 is the 0-based input index. Bytes 19 to 21 are not decoded, and
                // WriteOutputConfig leaves them zero.
                byte outputCaliberIndex = config[0];
                byte assignedInputId = config[1];
                float lowerOutputRange = ModbusToolkit.BytesToFloat(config, 2);
                float higherOutputRange = ModbusToolkit.BytesToFloat(config, 6);

                byte precisionLow = config[10];
                byte precisionMultLow = config[11];
                short limitLow = ModbusToolkit.BytesToShort(config, 12);
                byte precisionHigh = config[14];
                byte precisionMultHigh = config[15];
                short limitHigh = ModbusToolkit.BytesToShort(config, 16);

                // Any nonzero byte 18 enables output limitation.
                byte limitOutF = config[18];
                float limitLowF = ModbusToolkit.BytesToFloat(config, 22);
                float limitHighF = ModbusToolkit.BytesToFloat(config, 26);

                device.AnalogOutputs[analogOutputId].InputAssignmentProperty.Update(assignedInputId + 1);
                device.AnalogOutputs[analogOutputId].OutputCaliberProperty.Update(outputCaliberIndex);
                device.AnalogOutputs[analogOutputId].OutputLowerCaliberProperty.RawUpdate(lowerOutputRange);
                device.AnalogOutputs[analogOutputId].OutputHigherCaliberProperty.RawUpdate(higherOutputRange);
                device.AnalogOutputs[analogOutputId].OutputLimitationProperty.Update(limitOutF == 0 ? false : true);

                device.AnalogOutputs[analogOutputId].LowerOutputLimitProperty.RawUpdate(limitLowF);
                device.AnalogOutputs[analogOutputId].HigherOutputLimitProperty.RawUpdate(limitHighF);

                // The input bounds are scale groups at bytes 10 and 14, inflated and stored with
                // RawUpdate.
                device.AnalogOutputs[analogOutputId].LowerInputProperty.RawUpdate(InflateValue(limitLow, precisionLow, precisionMultLow));
                device.AnalogOutputs[analogOutputId].HigherInputProperty.RawUpdate(InflateValue(limitHigh, precisionHigh, precisionMultHigh));

            }
        }

        /// <summary>
        /// Builds the 30-byte image in the layout ReadOutputConfig decodes and writes it to the
        /// same block, chosen by the same switch on the output id.
        /// </summary>
        private void WriteOutputConfig(int analogOutputId)
        {
            byte[] config = new byte[30];
            config[0] = (byte)device.AnalogOutputs[analogOutputId].OutputCaliberProperty.Value;
            config[1] = (byte)(device.AnalogOutputs[analogOutputId].InputAssignmentProperty.Value - 1);

            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].OutputLowerCaliberProperty.RawValue, config, 2);

            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].OutputHigherCaliberProperty.RawValue, config, 6);

            decimal theLow = device.AnalogOutputs[analogOutputId].LowerInputProperty.Value;

            Deflate(theLow, config, 10);


            decimal theHigh = device.AnalogOutputs[analogOutputId].HigherInputProperty.Value;

            Deflate(theHigh, config, 14);

            config[18] = device.AnalogOutputs[analogOutputId].OutputLimitationProperty.Value ? (byte)0x01 : (byte)0x00;

            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].LowerOutputLimitProperty.RawValue, config, 22);

            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].HigherOutputLimitProperty.RawValue, config, 26);

            switch (analogOutputId)
            {
                case 1:
                    WriteRegisters(123, 15, config);
                    break;
                case 2:
                    WriteRegisters(138, 15, config);
                    break;
                default:
                    throw new Exception("Invalid analogOutputId");
            }
        }

        #endregion
        #region Hmi methods
        private void ReadHmiConfig(bool readAll)
        {

        }

        private void WriteHmiConfig()
        {

        }
        #endregion
        #region Product methods

        /// <summary>
        /// Always reads the six-byte product block from register 48 and updates the access level;
        /// the HMI, auto-abort and simulation fields are applied only when readAll is true. Byte 1
        /// is not decoded, and WriteProductConfig writes it as 0.
        /// </summary>
        private void ReadProductConfig(bool readAll)
        {



            byte[] config = ReadRegisters(48, 3);

            byte configLevel = config[0];
            byte autoQuitMenus = config[2];
            byte contrast = config[3];
            byte simul = config[4];
            byte autoAbortInput = config[5];


            device.ConfigurationAccessLevelProperty.Update(configLevel);
            if (readAll)
            {
                device.Hmi.AutoQuitMenusProperty.Update(autoQuitMenus == 1 ? true : false);
                device.Hmi.DisplayContrastProperty.Update(contrast);
                device.AutoAbortSimulationProperty.Update(autoAbortInput == 1 ? true : false);
                // Bit 0x01 is the analog simulation flag and 0x02 the frequency one, as
                // SimulationEnabledProperty_PropertyWritten encodes them; simul 0x02 means analog
                // off and frequency on.
                if ((simul & 0x01) == 0x01)
                {

                    device.AnalogInput.SimulationEnabledProperty.Update(true);
                }
                else
                {
                    device.AnalogInput.SimulationEnabledProperty.Update(false);
                }
                if ((simul & 0x02) == 0x02)
                {
                    device.FrequencyInput.SimulationEnabledProperty.Update(true);
                }
                else
                {

                    device.FrequencyInput.SimulationEnabledProperty.Update(false);
                }

            }
        }

        /// <summary>
        /// Builds and writes all three product registers from 48 at once, using the same byte
        /// positions as the single-byte handlers: access level index at 0, auto-quit at 2, contrast
        /// at 3, simulation bits at 4 and auto-abort at 5.
        /// </summary>
        private void WriteProductConfig()
        {
            byte simul = 0x00;

            if (device.AnalogInput.SimulationEnabled)
            {
                simul |= 0x01;
            }

            if (device.FrequencyInput.SimulationEnabled)
            {
                simul |= 0x02;
            }

            byte[] config = new byte[6];

            config[0] = (byte)device.ConfigurationAccessLevelProperty.Index;
            config[1] = 0;//TRANSMISSION MODE
            config[2] = device.Hmi.AutoQuitMenusProperty.Value ? (byte)0x01 : (byte)0x00;
            config[3] = (byte)device.Hmi.DisplayContrastProperty.Value;
            config[4] = simul;
            config[5] = device.AutoAbortSimulationProperty.Value ? (byte)0x01 : (byte)0x00;

            WriteRegisters(48, 3, config);
        }

        /// <summary>
        /// Reads one block per call: the caller passes 0 first and then passes back each returned
        /// value. Step 7 returns 0, and any step outside 0 to 7 returns -1 without reading.
        /// Identity at step 0 updates AlarmsCountProperty and AnalogOutputsCountProperty before
        /// steps 2 to 5 test AlarmsCount and AnalogOutputsCount.
        /// </summary>
        public override int ReadEntireConfiguration(int step)
        {
            switch (step)
            {
                case 0:
                    ReadIdentity(true, true);
                    return step + 1;
                case 1:
                    ReadInputConfig(true);
                    return step + 1;
                case 2:
                    // A device reporting one alarm skips the read at step 3, and one reporting
                    // none skips both reads, yet the step number still advances.
                    if (device.AlarmsCount >= 1)
                    {
                        ReadAlarmConfig(1, true);
                    }
                    return step + 1;
                case 3:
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
                    if (device.HasHmi)
                    {
                        ReadHmiConfig(true);
                    }
                    return step + 1;
                case 7:
                    ReadProductConfig(true);
                    return 0;
                default:
                    return -1;
            }
        }

        #endregion

        /// <summary>
        /// Writes the entire configuration.
        /// </summary>
        public override void WriteEntireConfiguration()
        {
            // Each block is read with readAll false and then written. For input, alarms and
            // outputs that read does nothing; ReadProductConfig still refreshes the access level,
            // and ReadIdentity decodes the identity in full. A rejected device therefore throws
            // after the product block is sent but before any alarm, input or output block is
            // written.
            ReadProductConfig(false);
            WriteProductConfig();

            ReadIdentity(false, true);
            WriteIdentity();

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

            ReadHmiConfig(false);
            WriteHmiConfig();
        }


        #region Variables methods

        /// <summary>
        /// Polls live values in two reads: twelve registers from 0 for the input value, its minimum
        /// and maximum and the frequency, then twenty-six from 97 for output values, alarm states
        /// and the two simulated values.
        /// </summary>
        public override void ReadAllVariables()
        {
            byte[] results = ReadRegisters(0, 12);

            float inputValue = ModbusToolkit.BytesToFloat(results, 0);
            float inputMin = ModbusToolkit.BytesToFloat(results, 4);
            float inputMax = ModbusToolkit.BytesToFloat(results, 8);

            float frequency = ModbusToolkit.BytesToFloat(results, 12);
            // A NaN input is replaced with RuptureIndication before it is stored; the minimum,
            // maximum and frequency are stored as read.
            if (float.IsNaN(inputValue))
            {
                inputValue = device.AnalogInput.RuptureIndication;
            }

            device.AnalogInput.FormattedValueProperty.RawUpdate(inputValue);
            device.AnalogInput.FormattedValueMinimumProperty.RawUpdate(inputMin);
            device.AnalogInput.FormattedValueMaximumProperty.RawUpdate(inputMax);
            device.FrequencyInput.FormattedValueProperty.RawUpdate(frequency);

            results = ReadRegisters(97, 26);

            float outputAValue = ModbusToolkit.BytesToFloat(results, 0);
            float outputBValue = ModbusToolkit.BytesToFloat(results, 4);

            byte acknowledge = results[8];
            float outputAFallback = ModbusToolkit.BytesToFloat(results, 10);
            float outputBFallback = ModbusToolkit.BytesToFloat(results, 14);

            byte outputAMemory = results[18];
            byte outputBMemory = results[19];
            byte alarmAState = results[20];
            byte alarmBState = results[21];
            byte alarmMemoryState = results[24];

            byte isRightHardware = results[25];

            byte saditState = results[27];

            float frequencySimul = ModbusToolkit.BytesToFloat(results, 40);
            float inputSimul = ModbusToolkit.BytesToFloat(results, 48);

            // NaN or infinity marks the output invalid and leaves its last stored value in place;
            // a finite value sets Valid back to true before updating.
            if (float.IsNaN(outputAValue) || float.IsInfinity(outputAValue))
            {
                device.AnalogOutputs[1].OutputValueProperty.Valid = false; //display "---" for this value, instead of "NaN"
            }
            else
            {
                device.AnalogOutputs[1].OutputValueProperty.Valid = true;
                device.AnalogOutputs[1].OutputValueProperty.RawUpdate(outputAValue);
            }
            if (float.IsNaN(outputBValue) || float.IsInfinity(outputBValue))
            {
                device.AnalogOutputs[2].OutputValueProperty.Valid = false; //display "---" for this value, instead of "NaN"
            }
            else
            {
                device.AnalogOutputs[2].OutputValueProperty.Valid = true;
                device.AnalogOutputs[2].OutputValueProperty.RawUpdate(outputBValue);
            }


            // Relay states are whole bytes, nonzero meaning on. Alarm and memorized states are
            // bits of bytes 24 and 25, 0x01 for alarm 1 and 0x02 for alarm 2.
            device.Alarms[1].RelayStateProperty.Update(alarmAState == 0 ? false : true);
            device.Alarms[2].RelayStateProperty.Update(alarmBState == 0 ? false : true);

            device.Alarms[1].AlarmStateProperty.Update((alarmMemoryState & 0x01) == 0 ? false : true);
            device.Alarms[2].AlarmStateProperty.Update((alarmMemoryState & 0x02) == 0 ? false : true);
            device.Alarms[1].MemorizedAlarmStateProperty.Update((isRightHardware & 0x01) == 0 ? false : true);
            device.Alarms[2].MemorizedAlarmStateProperty.Update((isRightHardware & 0x02) == 0 ? false : true);

            // Simulated values are refreshed on every poll from registers 117 and 121, the same
            // ones their handlers write.
            device.FrequencyInput.SimulatedValueProperty.RawUpdate(frequencySimul);
            device.AnalogInput.SimulatedValueProperty.RawUpdate(inputSimul);
        }

        #endregion

        /// <summary>
        /// Gets the max retries for Modbus requests.
        /// </summary>
        public override int MaxRetries
        {
            get { return MAX_RETRIES; }
        }

        /// <summary>
        /// Gets the milliseconds to wait before retrying a Modbus request.
        /// </summary>
        public override int DelayBeforeRetry
        {
            get { return DELAY_BEFORE_RETRY; }
        }

        /// <summary>
        /// Gets the max number of registers to read at one in a multiple read command, 
        /// taking the max allowed packet size into account.
        /// </summary>
        public override int MaxRegistersToReadAtOnce
        {
            get
            {
                // Five bytes of each packet go to the start address and byte count, and each
                // register takes two bytes: a preferred packet size of 64 gives (64 − 5) / 2 = 29,
                // and the result never exceeds the base limit.
                int max = device.Connection.PreferredPacketSize;

                // 4 bytes start address, 1 byte byte count
                int reqRegsMax = (max - 5) / 2;

                // now compare this to the max number regs allowed to read
                return Math.Min(reqRegsMax, base.MaxRegistersToReadAtOnce);
            }
        }

        /// <summary>
        /// Gets the max number of registers to write at one in a multiple write command, 
        /// taking the max allowed packet size into account.
        /// </summary>
        public override int MaxRegistersToWriteAtOnce
        {
            get { return 14; }
        }

        /// <summary>
        /// Checks run top to bottom and the first match wins. The explicit true for byte 212 must
        /// stay above the 194-to-232 range, or the acknowledge and reset writes to bit address 1696
        /// (212 × 8) would be refused. Bytes 84 to 93 are the identity block read from register 42,
        /// and the cut-off at 350 still leaves alarm 2's last byte, 349, writable.
        /// </summary>
        protected override bool CheckWriteByteAllowed(int byteAddress)
        {
            // --- block sensitive configs ---

            if (byteAddress < 0)
                return false;
            // PASSWORD + TERMLANGUAGE => config only, so lock it!
            if (byteAddress < 84)
                return false; // we dont want to Update the access level or anything else (including languages)!

            // MODULE => not writeable
            if (byteAddress >= 84 && byteAddress <= 93)
                return false;


            // etalonnage du sonneur et des sorties
            if (byteAddress >= 136 && byteAddress <= 193)
                return false;

            // --- Rupture Time ---
            if (byteAddress == 212)
                return true;

            // --- filter params ---
            if (byteAddress >= 194 && byteAddress < 233)
                return false;

            // --- autres parametres figes ---
            if (byteAddress >= 238 && byteAddress <= 241)
                return false;

            // --- timeouts, ports (modbus), parametres figes ---
            if (byteAddress >= 350)
                return false;

            // Bytes not caught above are allowed: the product block at 96 to 101, the input block
            // at 104 to 135, the output blocks at 246 to 305 and the alarm blocks at 306 to 349.
            return true;
        }

        /// <summary>
        /// Resets the specified input minimum and maximum, using modbus reset flags.
        /// </summary>
        public override void ResetInputMinMax(int inputId)
        {

            // Only input 1 exists here. It writes 0x05 to bit address 1696, the same byte the
            // alarm acknowledgements use; any other id throws IndexOutOfRangeException.
            switch (inputId)
            {
                case 1:
                    {
                        WriteEightBits(0x05, 1696); //remet le min et le max a 0
                    }
                    break;

                default:
                    throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// After the base step, the identity block is read again with retry false.
        /// ProcessIdentityRegion refreshes the identity properties in the process and throws if the
        /// device is rejected.
        /// </summary>
        protected override void PrepareToRetryRequest(int currentTrial)
        {
            // base method simply sends some void request in order to be sure
            // that bus is free
            base.PrepareToRetryRequest(currentTrial);


            // but we need to be sure device is preset...
            ReadIdentity(false, false);
        }


        /// <summary>
        /// converts a given decimal into a deflated form according to the imposed range and value (- parameter 
        /// => par exemple le min est 0, le max et 9999)
        /// (ulcos600)
        /// </summary>
        /// <param name="address"></param>
        /// <param name="value"></param>
        private void WriteDeflated(int address, decimal value)
        {
            byte multiplier;
            byte precision;

            // DeflateValue, from the base class, adjusts value in place and returns the two scale
            // bytes; the bounds −1999 and 9999 lie inside the signed 16-bit range, which the cast
            // to short below relies on.
            DeflateValue(-1999, 9999, 3, 1, ref value, out multiplier, out precision);

            // Four bytes make two registers: multiplier, precision, then the 16-bit value, the
            // same layout Deflate puts into a block buffer.
            byte[] bytes = new byte[4];

            bytes[0] = multiplier;
            bytes[1] = precision;
            ModbusToolkit.ShortToBytes((short)value, bytes, 2);

            WriteRegisters(address, 2, bytes);

        }

        /// <summary>
        /// Same encoding as WriteDeflated, but into a caller's buffer at offset so it can be sent
        /// as part of a whole block. The two must keep identical DeflateValue arguments, or a
        /// setting written alone would differ from the same setting written by
        /// WriteEntireConfiguration.
        /// </summary>
        private void Deflate(decimal value, byte[] data, int offset)
        {

            byte multiplier;
            byte precision;

            DeflateValue(-1999, 9999, 3, 1, ref value, out multiplier, out precision);

            data[offset] = multiplier;
            data[offset + 1] = precision;
            ModbusToolkit.ShortToBytes((short)value, data, offset + 2);

        }




        #endregion
    }


}
