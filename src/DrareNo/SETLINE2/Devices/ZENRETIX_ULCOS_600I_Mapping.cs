using System;
using System.Text;

using DrareNo.SETLINE2;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Objet représentant l'ensemble des paramètres susceptibles d'être lu et écrit dans les ULCOS 600I.
    /// </summary>
    public class ZENRETIX_ULCOS_600I_Mapping : ZENRETIX_ModbusMapping
    {
        /// <summary>
        /// Holds the same instance the base constructor receives, kept with its concrete type so
        /// handlers and block methods can reach the input, alarm, output, HMI and identity members.
        /// Alarms and AnalogOutputs are indexed from 1 everywhere in this class, never from 0.
        /// </summary>
        private readonly ZENRETIX_ULCOS_600I device;

        /// <summary>
        /// Each subscription below has a matching removal in Dispose. A handler added here but not
        /// removed there keeps this mapping referenced by the device's property events, and it
        /// would go on sending writes after disposal.
        /// </summary>
        public ZENRETIX_ULCOS_600I_Mapping(ZENRETIX_ULCOS_600I dev)
            : base(dev)
        {
            // Assigned before any subscription, because every handler reads this field when it
            // fires.
            device = dev;

            // Properties representing the connection

            device.ModbusAddressProperty.PropertyWritten += new EventHandler(ModbusAddressProperty_PropertyWritten);
            device.ModbusBaudrateProperty.PropertyWritten += new EventHandler(ModbusBaudrateProperty_PropertyWritten);

            // Properties representing the configuration of configuration access

            device.AutoAbortSimulationProperty.PropertyWritten += new EventHandler(AutoAbortSimulationProperty_PropertyWritten);
            // Access-level writes go through a handler that sends the entry's index. The
            // ConfigurationAccess handler always throws.
            device.ConfigurationAccessProperty.PropertyWritten += new EventHandler(ConfigurationAccessProperty_PropertyWritten);
            device.ConfigurationAccessLevelProperty.PropertyWritten += new EventHandler(ConfigurationAccessLevelProperty_PropertyWritten);

            // Properties representing the configuration of main analog input.

            device.AnalogInput.SimulatedValueProperty.PropertyWritten += new EventHandler(SimulatedInputProperty_PropertyWritten);
            // The analog and frequency SimulationEnabled properties, here and a few lines below,
            // are both wired to SimulationEnabledProperty_PropertyWritten. That handler rebuilds
            // the shared flag byte from both properties.
            device.AnalogInput.SimulationEnabledProperty.PropertyWritten += new EventHandler(SimulationEnabledProperty_PropertyWritten);

            device.AnalogInput.MeasuredValueLowerCaliberProperty.PropertyWritten += new EventHandler(MeasuredValueLowerCaliberProperty_PropertyWritten);
            device.AnalogInput.MeasuredValueHigherCaliberProperty.PropertyWritten += new EventHandler(MeasuredValueHigherCaliberProperty_PropertyWritten);
            device.AnalogInput.FormattedValueLowerLimitProperty.PropertyWritten += new EventHandler(FormattedValueLowerLimitProperty_PropertyWritten);
            device.AnalogInput.FormattedValueHigherLimitProperty.PropertyWritten += new EventHandler(FormattedValueHigherLimitProperty_PropertyWritten);

            device.AnalogInput.CutOffEnabledProperty.PropertyWritten += new EventHandler(CutOffEnabledProperty_PropertyWritten);
            // CutOffValueProperty is wired to FormattedValueCutOffProperty_PropertyWritten, so the
            // register 55 cut-off write lives under that name.
            device.AnalogInput.CutOffValueProperty.PropertyWritten += new EventHandler(FormattedValueCutOffProperty_PropertyWritten);

            // The offset handler always throws. The filter handler sends one byte.
            device.AnalogInput.FormattedValueOffsetProperty.PropertyWritten += new EventHandler(FormattedValueOffsetProperty_PropertyWritten);
            device.AnalogInput.FormattedValueFilterProperty.PropertyWritten += new EventHandler(FormattedValueFilterProperty_PropertyWritten);

            // Caliber, transformer flag and frequency range are each single bytes of the input
            // block read from register 52.
            device.AnalogInput.InputCaliberProperty.PropertyWritten += new EventHandler(InputCaliberProperty_PropertyWritten);
            device.AnalogInput.HasExternalTransformerProperty.PropertyWritten += new EventHandler(HasExternalTransformerProperty_PropertyWritten);
            device.AnalogInput.FrequencyRangeProperty.PropertyWritten += new EventHandler(FrequencyRangeProperty_PropertyWritten);
            // The frequency input has only simulation properties wired here. Its measured value
            // comes from ReadAllVariables.
            device.FrequencyInput.SimulatedValueProperty.PropertyWritten += new EventHandler(SimulatedFrequencyProperty_PropertyWritten);
            device.FrequencyInput.SimulationEnabledProperty.PropertyWritten += new EventHandler(SimulationEnabledProperty_PropertyWritten);
            
            // Properties representing the configuration of alarm 1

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

            // Properties representing the configuration of alarm 2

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

            // Properties representing the configuration of the analog output 1.

            device.AnalogOutputs[1].InputAssignmentProperty.PropertyWritten += new EventHandler(AO1_AnalogInputAssignmentProperty_PropertyWritten);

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

            // Properties representing the configuration of the analog output 2.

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

            // The HMI properties are carried by the product block at register 48, bytes 98 and 99,
            // not by the empty ReadHmiConfig/WriteHmiConfig pair.
            device.Hmi.AutoQuitMenusProperty.PropertyWritten += new EventHandler(AutoQuitMenusProperty_PropertyWritten);
            device.Hmi.DisplayContrastProperty.PropertyWritten += new EventHandler(DisplayContrastProperty_PropertyWritten);
            device.Hmi.TagProperty.PropertyWritten += new EventHandler(TagProperty_PropertyWritten);

            // The identity comment handler throws, so a comment cannot be written through this
            // mapping.
            device.Identity.CommentProperty.PropertyWritten += new EventHandler(CommentProperty_PropertyWritten);
        }

        /// <summary>
        /// Each -= removes the delegate added by the constructor even though a new EventHandler is
        /// built here, because delegates with the same target and method compare equal for removal.
        /// </summary>
        public override void Dispose()
        {
            device.ModbusAddressProperty.PropertyWritten -= new EventHandler(ModbusAddressProperty_PropertyWritten);
            device.ModbusBaudrateProperty.PropertyWritten -= new EventHandler(ModbusBaudrateProperty_PropertyWritten);

            device.AutoAbortSimulationProperty.PropertyWritten -= new EventHandler(AutoAbortSimulationProperty_PropertyWritten);
            device.ConfigurationAccessProperty.PropertyWritten -= new EventHandler(ConfigurationAccessProperty_PropertyWritten);
            device.ConfigurationAccessLevelProperty.PropertyWritten -= new EventHandler(ConfigurationAccessLevelProperty_PropertyWritten);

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

            device.FrequencyInput.SimulatedValueProperty.PropertyWritten -= new EventHandler(SimulatedFrequencyProperty_PropertyWritten);
            // The shared simulation handler is removed once from each of the two properties it was
            // added to.
            device.FrequencyInput.SimulationEnabledProperty.PropertyWritten -= new EventHandler(SimulationEnabledProperty_PropertyWritten);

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

        #region Property events handlers

        /// <summary>
        /// Sends one byte. The value is read back from regs[25] of the input block by
        /// ReadInputConfig and sent there by WriteInputConfig.
        /// </summary>
        private void FrequencyRangeProperty_PropertyWritten(object sender, EventArgs e)
        {
            byte v = (byte)device.AnalogInput.FrequencyRangeProperty.Value;
            // 1032 / 8 = 129 = 52*2 + 25, the freqRange byte of the input block.
            WriteEightBits(v, 1032);
        }

        private void HasExternalTransformerProperty_PropertyWritten(object sender, EventArgs e)
        {
            // The device reads this byte as true only when it equals exactly 1, so the handler
            // sends 1 or 0 and nothing else.
            byte v = device.AnalogInput.HasExternalTransformerProperty.Value ? (byte)1 : (byte)0;
            // 832 / 8 = 104 = 52*2, regs[0] of the input block.
            WriteEightBits(v, 832);
        }

        /// <summary>
        /// 840 / 8 = 105 = regs[1] of the input block. Only the caliber byte is sent.
        /// ReadInputConfig derives the measured higher caliber, and through it the formatted higher
        /// limit, from the caliber. Those properties change only on the next input-block read, not
        /// here.
        /// </summary>
        private void InputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte v = (byte)device.AnalogInput.InputCaliberProperty.Value;
            WriteEightBits(v, 840);
        }

        /// <summary>
        /// Sent as its own two registers rather than through WriteInputConfig, so the other bytes
        /// of the input block keep whatever the device already holds.
        /// </summary>
        private void FormattedValueHigherLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal v = device.AnalogInput.FormattedValueHigherLimitProperty.RawValue;
            // Register 53 is bytes 2..5 of the input block: the same place WriteInputConfig
            // deflates the higher limit into and ReadInputConfig inflates from.
            WriteDeflated(53, v);
        }

        private void FormattedValueLowerLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Throwing in a PropertyWritten handler passes the exception back to the code that
            // wrote the property, so the UI sees the refusal. The same applies to the other
            // throwing handlers.
            throw new UnsupportedFeatureException("lower limit cannot be set on ulcos 600");
        }

        /// <summary>
        /// ReadInputConfig keeps this float only when the caliber it reads is special. Otherwise it
        /// overwrites the property with the caliber's suggested maximum, so a value sent here under
        /// a standard caliber does not survive the next full read.
        /// </summary>
        private void MeasuredValueHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogInput.MeasuredValueHigherCaliberProperty.RawValue;
            // Register 66 = byte 28 of the input block, read back as the special-caliber upper
            // limit.
            WriteOneFloat(v, 66);
        }

        /// <summary>
        /// Refused like the lower limit, before any register is touched.
        /// </summary>
        private void MeasuredValueLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("cannot be set on ulcos 600");
        }

        /// <summary>
        /// The offset is refused too. ReadAllVariables reads an offset float from the register-97
        /// block but never stores it in this property.
        /// </summary>
        private void FormattedValueOffsetProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("cannot be set on ulcos 600");
        }

        private void FormattedValueCutOffProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogInput.CutOffValueProperty.RawValue;
            // Register 55 = byte 6 of the input block, the cut-off float that ReadInputConfig
            // reads at regs[6].
            WriteOneFloat(v, 55);
        }

        /// <summary>
        /// 912 / 8 = 114 = 104 + 10, the nbit3 byte that ReadInputConfig turns into CutOffEnabled.
        /// The device reads any non-zero byte as true, and this handler sends exactly 1 or 0.
        /// </summary>
        private void CutOffEnabledProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte v = device.AnalogInput.CutOffEnabledProperty.Value ? (byte)1 : (byte)0;
            WriteEightBits(v, 912);
        }

        /// <summary>
        /// The analog simulated value is read back by every ReadAllVariables poll. A value the
        /// device does not keep is replaced by the device's own at the next poll.
        /// </summary>
        private void SimulatedInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            float x = (float)device.AnalogInput.SimulatedValueProperty.RawValue;
            // Register 121 = byte 48 of the block that ReadAllVariables reads from register 97, so
            // the written value comes back as simValue.
            base.WriteOneFloat(x, 121);
        }

        /// <summary>
        /// Bytes 234..237 sit in the 0xE9..0xED span that CheckWriteByteAllowed lets through, so
        /// this write passes the filter.
        /// </summary>
        private void SimulatedFrequencyProperty_PropertyWritten(object sender, EventArgs args)
        {
            float x = (float)device.FrequencyInput.SimulatedValueProperty.RawValue;
            // Register 117 = byte 40 of the register-97 block, read back as simFreq.
            base.WriteOneFloat(x, 117);
        }

        /// <summary>
        /// Shared by the analog and frequency inputs. Both flags go into one byte: bit 0x01 for
        /// analog, bit 0x02 for frequency. Writing only the changed flag would clear the other one.
        /// Bit address 800 = byte 100 = regs[4] of the product block at register 48.
        /// </summary>
        private void SimulationEnabledProperty_PropertyWritten(object sender, EventArgs e)
        {
            // Starts from zero, so a flag that is false leaves its bit cleared. For example,
            // analog true and frequency false give 0x01, and both true give 0x03.
            byte d = 0;
            d |= device.AnalogInput.SimulationEnabledProperty.Value ? (byte)0x01 : (byte)0x00;
            d |= device.FrequencyInput.SimulationEnabledProperty.Value ? (byte)0x02 : (byte)0x00;
            base.WriteEightBits(d, 800);
        }

        /// <summary>
        /// 1024 / 8 = 128 = 104 + 24, the filter byte at regs[24] of the input block.
        /// </summary>
        private void FormattedValueFilterProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte v = (byte)device.AnalogInput.FormattedValueFilterProperty.Value;
            WriteEightBits(v, 1024);
        }

        private void ConfigurationAccessLevelProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte v = (byte)device.ConfigurationAccessLevelProperty.Index;
            // Sends the index, not the value, matching WriteProductConfig's regs[0]. 768 / 8 = 96
            // = 48*2.
            this.WriteEightBits(v, 768);
        }

        /// <summary>
        /// Throws a plain Exception rather than UnsupportedFeatureException, so a caller that
        /// catches only the latter type does not catch this one.
        /// </summary>
        private void ConfigurationAccessProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new Exception("This parameter cannot be changed on ULCOS");
        }

        /// <summary>
        /// 808 / 8 = 101 = 96 + 5, the tcon byte at regs[5] of the product block. ReadProductConfig
        /// reads that byte as true only when it equals 1.
        /// </summary>
        private void AutoAbortSimulationProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte v = this.device.AutoAbortSimulationProperty.Value ? (byte)1 : (byte)0;
            this.WriteEightBits(v, 808);
        }

        /// <summary>
        /// No register is sent. The exception propagates to whatever code wrote the property.
        /// </summary>
        private void ModbusAddressProperty_PropertyWritten(object sender, EventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Same as the address handler: the baud rate is never sent from here.
        /// </summary>
        private void ModbusBaudrateProperty_PropertyWritten(object sender, EventArgs e)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// 162 = 153 + 9, which is bytes 18..21 of alarm 1's block, the nbit/nbyte/short triple
        /// that ReadAlarmConfig inflates into the hysteresis amplitude.
        /// </summary>
        private void AL1_HysteresisAmplitudeProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal v = device.Alarms[1].HysteresisAmplitudeProperty.Value;
            WriteDeflated(162, v);
        }

        /// <summary>
        /// 2488 / 8 = 311 = 306 + 5, the hy byte at regs[5] that ReadAlarmConfig maps to
        /// HysteresisType.
        /// </summary>
        private void AL1_HysteresisTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)device.Alarms[1].HysteresisTypeProperty.Value;
            int add = 2488;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2496 / 8 = 312 = 306 + 6, the ae byte at regs[6], read back as the on delay.
        /// </summary>
        private void AL1_OnDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)device.Alarms[1].OnDelayProperty.Value;
            int add = 2496;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2504 / 8 = 313 = 306 + 7, the de byte at regs[7], read back as the off delay.
        /// </summary>
        private void AL1_OffDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)device.Alarms[1].OffDelayProperty.Value;
            int add = 2504;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2480 / 8 = 310 = 306 + 4, the tm byte at regs[4], read back as TriggerMode.
        /// </summary>
        private void AL1_TriggerModeProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)device.Alarms[1].TriggerModeProperty.Value;
            int add = 2480;
            WriteEightBits(d, add);

        }

        /// <summary>
        /// Refused for both alarms. ReadAlarmConfig never updates TriggerOnRupture either, so the
        /// property is neither sent nor refreshed from the device.
        /// </summary>
        private void AL1_TriggerOnRuptureProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("rupture not supported by ulcos 600");
        }

        private void AL1_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            // The property is 1-based and the device field is 0-based. ReadAlarmConfig adds the 1
            // back. Value 1 is written as 0. A value of 0 would wrap to 255 through the byte cast.
            byte d = (byte)(device.Alarms[1].InputAssignmentProperty.Value - 1);
            // 2520 / 8 = 315 = 306 + 9, the z1 byte at regs[9] of alarm 1's block.
            int add = 2520;
            WriteEightBits(d, add);
        }

        private void AL1_AlarmThreshold1Property_PropertyWritten(object sender, EventArgs argsr)
        {
            decimal v = device.Alarms[1].AlarmThreshold1Property.Value;
            // Register 158 = 153 + 5, so these are bytes 10..13 of alarm 1's block, the same place
            // WriteAlarmConfig deflates threshold 1 into. Thresholds 2 and hysteresis follow at +2
            // and +4.
            WriteDeflated(158, v);
        }

        private void AL1_AlarmThreshold2Property_PropertyWritten(object sender, EventArgs args)
        {
            decimal v = device.Alarms[1].AlarmThreshold2Property.Value;
            WriteDeflated(160, v);
        }

        private void AL1_AlarmMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = device.Alarms[1].AlarmMemorizingProperty.Value ? (byte)1 : (byte)0;
            int add = 2448;
            // Bit address 2448 / 8 = 306 = 153*2, byte regs[0] of alarm 1's block. The following
            // fields step by 8 (one byte each), in the same order as WriteAlarmConfig.
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2456 / 8 = 307, the da byte at regs[1], read back as RelayMemorizing.
        /// </summary>
        private void AL1_RelayMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = device.Alarms[1].RelayMemorizingProperty.Value ? (byte)1 : (byte)0;
            int add = 2456;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2464 / 8 = 308, the lc byte at regs[2], read back as LedLogic.
        /// </summary>
        private void AL1_LedLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = device.Alarms[1].LedLogicProperty.Value ? (byte)1 : (byte)0;
            int add = 2464;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2472 / 8 = 309, the lr byte at regs[3], read back as RelayLogic.
        /// </summary>
        private void AL1_RelayLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = device.Alarms[1].RelayLogicProperty.Value ? (byte)1 : (byte)0;
            int add = 2472;
            WriteEightBits(d, add);
        }

        private void AL1_MemorizedAlarmStateProperty_PropertyWritten(object sender, EventArgs args)
        {
            // Only clearing is sent to the device: value 0x01 at bit address 1696 (byte 0xD4)
            // clears alarm 1's memory. Writing true sends nothing, because a memorized state can
            // only be set by the device itself.
            bool b = device.Alarms[1].MemorizedAlarmStateProperty.Value;
            // When the device still has the bit set, writing false clears it. The next
            // ReadAllVariables reads the memory byte again and sets the property to what the
            // device reports.
            if (!b)
            {
                byte d = 0x01;
                // 0x6A0
                WriteEightBits(d, 1696);
            }
        }

        private void AL2_HysteresisAmplitudeProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal v = device.Alarms[2].HysteresisAmplitudeProperty.Value;
            // Alarm 2's block starts 11 registers later (164), so 173 = 164 + 9 is its hysteresis,
            // matching bytes 18..21.
            WriteDeflated(173, v);
        }

        /// <summary>
        /// 2664 = 2488 + 176, so this is regs[5] of alarm 2's block.
        /// </summary>
        private void AL2_HysteresisTypeProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)device.Alarms[2].HysteresisTypeProperty.Value;
            int add = 2664;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2672 = 2496 + 176, the on delay of alarm 2.
        /// </summary>
        private void AL2_OnDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)device.Alarms[2].OnDelayProperty.Value;
            int add = 2672;
            WriteEightBits(d, add);
        }
        
        /// <summary>
        /// 2680 = 2504 + 176, the off delay of alarm 2.
        /// </summary>
        private void AL2_OffDelayProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)device.Alarms[2].OffDelayProperty.Value;
            int add = 2680;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2656 = 2480 + 176, the trigger mode of alarm 2.
        /// </summary>
        private void AL2_TriggerModeProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)device.Alarms[2].TriggerModeProperty.Value;
            int add = 2656;
            WriteEightBits(d, add);

        }

        private void AL2_TriggerOnRuptureProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("rupture not supported by ulcos 600");
        }

        /// <summary>
        /// Same 1-based to 0-based conversion as alarm 1, at 2696 = 2520 + 176. A property value of
        /// 0 would likewise wrap to 255.
        /// </summary>
        private void AL2_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)(device.Alarms[2].InputAssignmentProperty.Value - 1);
            int add = 2696;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 169 = 164 + 5, bytes 10..13 of alarm 2's block, mirroring alarm 1's threshold 1 at 158.
        /// </summary>
        private void AL2_AlarmThreshold1Property_PropertyWritten(object sender, EventArgs argsr)
        {
            decimal v = device.Alarms[2].AlarmThreshold1Property.Value;
            WriteDeflated(169, v);
        }

        /// <summary>
        /// 171 = 164 + 7, bytes 14..17 of alarm 2's block.
        /// </summary>
        private void AL2_AlarmThreshold2Property_PropertyWritten(object sender, EventArgs args)
        {
            decimal v = device.Alarms[2].AlarmThreshold2Property.Value;
            WriteDeflated(171, v);
        }

        private void AL2_AlarmMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = device.Alarms[2].AlarmMemorizingProperty.Value ? (byte)1 : (byte)0;
            int add = 2624;
            // 2624 / 8 = 328 = (153 + 11)*2, the first byte of alarm 2's block. Every alarm 2 bit
            // address is its alarm 1 counterpart + 176.
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2632 = 2456 + 176, relay memorizing of alarm 2.
        /// </summary>
        private void AL2_RelayMemorizingProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = device.Alarms[2].RelayMemorizingProperty.Value ? (byte)1 : (byte)0;
            int add = 2632;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2640 = 2464 + 176.
        /// </summary>
        private void AL2_LedLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = device.Alarms[2].LedLogicProperty.Value ? (byte)1 : (byte)0;
            int add = 2640;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 2648 = 2472 + 176.
        /// </summary>
        private void AL2_RelayLogicProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = device.Alarms[2].RelayLogicProperty.Value ? (byte)1 : (byte)0;
            int add = 2648;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// Same command byte as alarm 1, but bit 0x02 selects alarm 2. This matches the bit layout
        /// that ReadAllVariables decodes from the memory byte.
        /// </summary>
        private void AL2_MemorizedAlarmStateProperty_PropertyWritten(object sender, EventArgs args)
        {
            bool b = device.Alarms[2].MemorizedAlarmStateProperty.Value;
            if (!b)
            {
                // Byte 1696 / 8 = 212 (0xD4). It is the one address inside the refused 0xC2..0xE8
                // span that CheckWriteByteAllowed lets through.
                byte d = 0x02;
                // 0x6A0
                WriteEightBits(d, 1696);
            }
        }

        /// <summary>
        /// Both outputs refuse the fallback value and memorize-last-value. ReadOutputConfig never
        /// updates these properties and WriteOutputConfig never sends them.
        /// </summary>
        private void AO1_FallbackValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("fallback value not supported on ULCOS 600");
        }

        private void AO1_MemorizeLastValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("memorize last value not supported on ULCOS 600");
        }

        private void AO1_OutputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            // 1968 / 8 = 246 = 123*2, byte regs[0] of output 1's block. Output 2 uses 2208 =
            // (138*2)*8.
            WriteEightBits((byte)device.AnalogOutputs[1].OutputCaliberProperty.Value, 1968);
        }

        private void AO1_OutputLimitationProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte b = device.AnalogOutputs[1].OutputLimitationProperty.Value ? (byte)1 : (byte)0;
            // 2112 / 8 = 264 = 246 + 18, the provSat byte ReadOutputConfig reads at regs[18].
            WriteEightBits(b, 2112);
        }

        private void AO1_LowerOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogOutputs[1].LowerOutputLimitProperty.RawValue;
            // Register 134 = 123 + 11 = byte 22, the lower output limit float. The higher limit at
            // 136 is byte 26.
            WriteOneFloat(v, 134);
        }

        /// <summary>
        /// 136 = 123 + 13, bytes 26..29 of output 1's block, the outpHL float.
        /// </summary>
        private void AO1_HigherOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogOutputs[1].HigherOutputLimitProperty.RawValue;
            WriteOneFloat(v, 136);
        }

        private void AO1_HigherInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal v = device.AnalogOutputs[1].HigherInputProperty.Value;
            // Register 130 = 123 + 7 = bytes 14..17 of output 1's block. The lower input at 128 is
            // bytes 10..13.
            WriteDeflated(130, v);
        }

        /// <summary>
        /// 128 = 123 + 5, bytes 10..13, the nbit1/nbit2/loInpA triple ReadOutputConfig inflates
        /// into LowerInput.
        /// </summary>
        private void AO1_LowerInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal v = device.AnalogOutputs[1].LowerInputProperty.Value;
            WriteDeflated(128, v);
        }

        /// <summary>
        /// Same 1-based to 0-based conversion as the alarm assignments. 1976 / 8 = 247 = 246 + 1,
        /// the inputAssignment byte at regs[1], which ReadOutputConfig reads and adds 1 to.
        /// </summary>
        private void AO1_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)(this.device.AnalogOutputs[1].InputAssignmentProperty.Value - 1);
            int add = 1976;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 124 = 123 + 1, bytes 2..5, the lowerCalR float. The higher caliber at 126 is bytes 6..9,
        /// the higherCalR float.
        /// </summary>
        private void AO1_OutputLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogOutputs[1].OutputLowerCaliberProperty.RawValue;
            WriteOneFloat(v, 124);
        }

        private void AO1_OutputHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogOutputs[1].OutputHigherCaliberProperty.RawValue;
            WriteOneFloat(v, 126);
        }

        private void AO2_FallbackValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("fallback value not supported on ULCOS 600");
        }

        private void AO2_MemorizeLastValueProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new UnsupportedFeatureException("memorize last value not supported on ULCOS 600");
        }

        private void AO2_OutputCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            WriteEightBits((byte)device.AnalogOutputs[2].OutputCaliberProperty.Value, 2208);
        }

        /// <summary>
        /// 2352 / 8 = 294 = 276 + 18, the provSat byte of output 2's block.
        /// </summary>
        private void AO2_OutputLimitationProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte b = device.AnalogOutputs[2].OutputLimitationProperty.Value ? (byte)1 : (byte)0;
            WriteEightBits(b, 2352);
        }

        /// <summary>
        /// 149 = 138 + 11 and 151 = 138 + 13, the same offsets as output 1's limits at 134 and 136.
        /// </summary>
        private void AO2_LowerOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogOutputs[2].LowerOutputLimitProperty.RawValue;
            WriteOneFloat(v, 149);
        }

        private void AO2_HigherOutputLimitProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogOutputs[2].HigherOutputLimitProperty.RawValue;
            WriteOneFloat(v, 151);
        }

        /// <summary>
        /// 145 = 138 + 7 and 143 = 138 + 5, the same offsets as output 1's inputs at 130 and 128.
        /// </summary>
        private void AO2_HigherInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal v = device.AnalogOutputs[2].HigherInputProperty.Value;
            WriteDeflated(145, v);
        }

        private void AO2_LowerInputProperty_PropertyWritten(object sender, EventArgs args)
        {
            decimal v = device.AnalogOutputs[2].LowerInputProperty.Value;
            WriteDeflated(143, v);
        }

        /// <summary>
        /// 2216 / 8 = 277 = 276 + 1, the inputAssignment byte of output 2, sent 0-based.
        /// </summary>
        private void AO2_AnalogInputAssignmentProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)(device.AnalogOutputs[2].InputAssignmentProperty.Value - 1);
            int add = 2216;
            WriteEightBits(d, add);
        }

        /// <summary>
        /// 139 = 138 + 1 and 141 = 138 + 3, output 2's caliber floats at bytes 2..5 and 6..9.
        /// </summary>
        private void AO2_OutputLowerCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogOutputs[2].OutputLowerCaliberProperty.RawValue;
            WriteOneFloat(v, 139);
        }

        private void AO2_OutputHigherCaliberProperty_PropertyWritten(object sender, EventArgs args)
        {
            float v = (float)device.AnalogOutputs[2].OutputHigherCaliberProperty.RawValue;
            WriteOneFloat(v, 141);
        }

        /// <summary>
        /// 792 / 8 = 99 = 96 + 3, the contrast byte at regs[3] of the product block.
        /// </summary>
        private void DisplayContrastProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte d = (byte)device.Hmi.DisplayContrastProperty.Value;
            WriteEightBits(d, 792);
        }

        /// <summary>
        /// 784 / 8 = 98 = 96 + 2, the byte ReadProductConfig reads as nbit1 and treats as true only
        /// when it equals 1.
        /// </summary>
        private void AutoQuitMenusProperty_PropertyWritten(object sender, EventArgs args)
        {
            byte b = device.Hmi.AutoQuitMenusProperty.Value ? (byte)1 : (byte)0;
            WriteEightBits(b, 784);
        }

        /// <summary>
        /// Refused before any write. No read in this class updates the tag either.
        /// </summary>
        private void TagProperty_PropertyWritten(object sender, EventArgs e)
        {
            throw new UnsupportedFeatureException("tag not supported");
        }


        /// <summary>
        /// Throws a plain Exception, like the Modbus address and baud rate handlers.
        /// </summary>
        private void CommentProperty_PropertyWritten(object sender, EventArgs args)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        #endregion

        #region Devices-specific read and write methods

        /// <summary>
        /// Decodes the 10 identity bytes from register 42. Bytes 0..1 are ASCII and form the serial
        /// prefix. Only models with bit 0 of byte 9 cleared are accepted, and only input type 0.
        /// </summary>
        private void ProcessIdentityRegion(byte[] regs)
        {
            // Needs at least 10 bytes, which the 5-register read in ReadIdentity supplies. Offsets
            // 2..3 and 4..5 are read as unsigned 16-bit values.
            byte b1 = regs[0];
            byte b2 = regs[1];
            ushort serialNumber = ModbusToolkit.BytesToUShort(regs, 2);
            ushort productFamily = ModbusToolkit.BytesToUShort(regs, 4);
            byte nbyte = regs[6];
            byte fwType = regs[7];
            byte nbit = regs[9];

            // For example, regs[9] = 0x02 passes and 0x03 throws. Nothing has been updated at that
            // point, so the identity properties keep their previous values.
            bool ixl = ((nbit & 1) == 0);

            if (!ixl)
                throw new UnsupportedFeatureException(TRANSLATIONS.Trad.GetString("IXL_NOT_SUPPORTED"));

            // Find out the number of IO
            int aCount = (nbyte >> 2) & 0x07;
            // For example, nbyte 0x09 (binary 00001001) gives aCount = (9 >> 2) & 7 = 2, oCount =
            // 9 & 3 = 1 and inType = (9 >> 5) & 1 = 0.
            int oCount = (nbyte >> 0) & 0x03;
            int inType = (nbyte >> 5) & 1;

            // Generate the model id
            string modelId;

            // For example, productFamily 600 with oCount 1 gives the model id "600I1". An inType
            // of 1 throws here, still before any property is updated.
            if (inType == 0)
                modelId = String.Format("{0}I{1}", productFamily, oCount);
            else
                throw new UnsupportedFeatureException("wrong type of input");

            // Read the serial number
            StringBuilder sb = new StringBuilder();
            // Encoding.ASCII turns bytes above 0x7F into '?', so the two-character prefix is only
            // meaningful for plain ASCII bytes.
            sb.Append(Encoding.ASCII.GetChars(regs, 0, 2));
            // Example: prefix "AB" and number 42 give "AB0042". Numbers above 9999 show all
            // digits.
            sb.Append(serialNumber.ToString("0000"));

            // Set the properties
            device.Identity.SerialNumberProperty.Update(sb.ToString());
            device.Identity.ProductModelProperty.Update(modelId);
            device.Identity.ProductFamilyProperty.Update(productFamily);
            // aCount can be 0..7 and oCount 0..3, but this class handles only alarms 1..2 and
            // outputs 1..2. Any count of 2 or more simply makes both blocks active.
            device.Identity.AlarmsCountProperty.Update(aCount);
            device.Identity.AnalogOutputsCountProperty.Update(oCount);
            device.Identity.FirmwareIndexProperty.Update(fwType);

            // Example: fwType 123 gives "1.23"; fwType 5 gives "0.05".
            int version = fwType / 100;
            // The firmware index is a single byte, so the version runs from "0.00" to "2.55".
            int revision = fwType % 100;

            device.Identity.FirmwareVersionProperty.Update(String.Format("{0}.{1}", version.ToString("0"), revision.ToString("00")));
        }

        /// <summary>
        /// Always reads, even when readAll is false, so counts and the model stay fresh. The retry
        /// flag is passed to ReadRegisters.
        /// </summary>
        private void ReadIdentity(bool readAll, bool retry)
        {
            // 5 registers = 10 bytes from register 42, byte addresses 84..93. These are the same
            // bytes CheckWriteByteAllowed refuses, and WriteIdentity sends nothing.
            byte[] regs = ReadRegisters(42, 5, retry);

            ProcessIdentityRegion(regs);
        }

        /// <summary>
        /// Present so WriteEntireConfiguration can treat identity like the other blocks. No
        /// registers are written.
        /// </summary>
        private void WriteIdentity()
        {
            // read only
        }

        /// <summary>
        /// Does nothing when readAll is false, which is what WriteEntireConfiguration passes. The
        /// input block is then written from property values without being read first.
        /// </summary>
        private void ReadInputConfig(bool readAll)
        {
            if (readAll)
            {
                // 16 registers = 32 bytes, byte addresses 104..135. Every byte from regs[11] to
                // regs[23] and regs[26]..regs[27] is skipped.
                byte[] regs = ReadRegisters(52, 16);
                byte nbit1 = regs[0]; // address 52
                byte inputCaliber = regs[1]; // address 53
                byte nbit2 = regs[2]; // address 54
                byte nbyte = regs[3]; // address 55
                short cutOffA = ModbusToolkit.BytesToShort(regs, 4); // 56
                float cutOffR = ModbusToolkit.BytesToFloat(regs, 6); // 58
                byte nbit3 = regs[10]; // address 62
                byte filter = regs[24]; // address 76
                byte freqRange = regs[25]; // address 77
                float upperLimitR = ModbusToolkit.BytesToFloat(regs, 28); // address 80

                // The transformer flag is true only for a byte equal to exactly 1, whereas the
                // cut-off flag below is true for any non-zero byte.
                device.AnalogInput.HasExternalTransformerProperty.Update(nbit1 == 1);
                device.AnalogInput.InputCaliberProperty.Update(inputCaliber);
                device.AnalogInput.FrequencyRangeProperty.Update(freqRange);

                // The caliber must be updated first, because IsSpecial and SuggestedMaximum depend
                // on the caliber just read. Only a special caliber keeps the stored float; others
                // use the caliber's suggested maximum.
                if (this.device.AnalogInput.InputCaliber.IsSpecial)
                {
                    device.AnalogInput.MeasuredValueHigherCaliberProperty.RawUpdate(upperLimitR);
                }
                else
                {
                    device.AnalogInput.MeasuredValueHigherCaliberProperty.Update(device.AnalogInput.InputCaliber.SuggestedMaximum);
                }

                // Bytes 2..5 hold nbit, nbyte and the short that WriteInputConfig deflates the
                // higher limit into. This restores that decimal.
                decimal upperLimit = cutOffA;
                // The short is scaled by the nbit and nbyte flags stored beside it, reversing the
                // Deflate done on write.
                upperLimit = ZENRETIX_Mapping.InflateValue(upperLimit, nbit2, nbyte);

                // Without a transformer, the formatted higher limit follows the measured higher
                // caliber instead of the stored value. MeasuredValueHigherCaliberProperty must
                // already be set above for this to work.
                if (device.AnalogInput.HasTransformer)
                {
                    device.AnalogInput.FormattedValueHigherLimitProperty.Update(upperLimit);
                }
                else
                {
                    device.AnalogInput.FormattedValueHigherLimitProperty.Update(device.AnalogInput.MeasuredValueHigherCaliberProperty.Value);
                }
                
                // RawUpdate stores the float as sent by the device, while caliber and filter go
                // through Update.
                device.AnalogInput.CutOffValueProperty.RawUpdate(cutOffR);
                device.AnalogInput.CutOffEnabledProperty.Update(nbit3 == 0 ? false : true);
                device.AnalogInput.FormattedValueFilterProperty.Update(filter);
            }
        }

        private void WriteInputConfig()
        {
            // 32 bytes = 16 registers from 52, mirroring ReadInputConfig's layout. Bytes not
            // assigned here are written as zero.
            byte[] regs = new byte[32];

            // The transformer flag and the caliber fill regs[0] and regs[1], matching the
            // single-byte handlers at bit addresses 832 and 840.
            regs[0] = device.AnalogInput.HasExternalTransformerProperty.Value ? (byte)1 : (byte)0;
            regs[1] = (byte)device.AnalogInput.InputCaliberProperty.Value;

            decimal v = device.AnalogInput.FormattedValueHigherLimitProperty.Value;
            Deflate(v, regs, 2);

            // Bytes 6..9 carry the cut-off float, at the offset ReadInputConfig reads cutOffR
            // from. Bytes 28..31 below carry the measured higher caliber.
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.CutOffValueProperty.RawValue, regs, 6);
            regs[10] = device.AnalogInput.CutOffEnabledProperty.Value ? (byte)1 : (byte)0;
            regs[24] = (byte)device.AnalogInput.FormattedValueFilterProperty.Value;
            regs[25] = (byte)device.AnalogInput.FrequencyRangeProperty.Value;
            ModbusToolkit.FloatToBytes((float)device.AnalogInput.MeasuredValueHigherCaliberProperty.RawValue, regs, 28);

            // Covers byte addresses 104..135, all inside the 94..135 span that
            // CheckWriteByteAllowed accepts.
            WriteRegisters(52, 16, regs);
        }

        /// <summary>
        /// alarmId is not range-checked here. ReadEntireConfiguration and WriteEntireConfiguration
        /// pass only 1 or 2, each guarded by AlarmsCount.
        /// </summary>
        private void ReadAlarmConfig(int alarmId, bool readAll)
        {
            if (readAll)
            {
                // Each alarm block is 11 registers (22 bytes). Alarm n starts at 153 + (n-1)*11,
                // so alarm 1 starts at 153 and alarm 2 at 164.
                byte[] regs = ReadRegisters(153 + (alarmId - 1) * 11, 11);

                // Offsets 0..7 are one byte per field, in the order the single-field handlers use
                // bit addresses 2448..2504. regs[8] is not read.
                byte el = regs[0];
                byte da = regs[1];
                byte lc = regs[2];
                byte lr = regs[3];
                byte tm = regs[4];
                byte hy = regs[5];
                byte ae = regs[6];
                byte de = regs[7];
                byte z1 = regs[9];
                byte nb1 = regs[10];
                byte nb2 = regs[11];
                // Each packed value is nbit, nbyte, then a signed short: threshold 1 at 10..13,
                // threshold 2 at 14..17 and hysteresis at 18..21.
                short th1a = ModbusToolkit.BytesToShort(regs, 12);
                byte nb3 = regs[14];
                byte nb4 = regs[15];
                short th2a = ModbusToolkit.BytesToShort(regs, 16);
                byte nb5 = regs[18];
                byte nb6 = regs[19];
                short hya = ModbusToolkit.BytesToShort(regs, 20);

                // The device stores a 0-based input index; the property is 1-based.
                device.Alarms[alarmId].InputAssignmentProperty.Update(z1 + 1);
                device.Alarms[alarmId].AlarmMemorizingProperty.Update(el == 0 ? false : true);
                device.Alarms[alarmId].RelayMemorizingProperty.Update(da == 0 ? false : true);
                device.Alarms[alarmId].LedLogicProperty.Update(lc == 0 ? false : true);
                device.Alarms[alarmId].RelayLogicProperty.Update(lr == 0 ? false : true);
                device.Alarms[alarmId].TriggerModeProperty.Update(tm);
                // Thresholds and hysteresis use RawUpdate with the inflated decimal, whereas the
                // byte-sized fields go through Update.
                device.Alarms[alarmId].AlarmThreshold1Property.RawUpdate(ZENRETIX_Mapping.InflateValue(th1a, nb1, nb2));
                device.Alarms[alarmId].AlarmThreshold2Property.RawUpdate(ZENRETIX_Mapping.InflateValue(th2a, nb3, nb4));
                device.Alarms[alarmId].OnDelayProperty.Update(ae);
                device.Alarms[alarmId].OffDelayProperty.Update(de);
                device.Alarms[alarmId].HysteresisTypeProperty.Update(hy);
                device.Alarms[alarmId].HysteresisAmplitudeProperty.RawUpdate(ZENRETIX_Mapping.InflateValue(hya, nb5, nb6));
            }
        }

        private void WriteAlarmConfig(int alarmId)
        {
            // Byte order must match ReadAlarmConfig. Byte 8 is written as zero. The thresholds and
            // hysteresis take 4 bytes each at 10, 14 and 18.
            byte[] regs = new byte[22];

            regs[0] = device.Alarms[alarmId].AlarmMemorizingProperty.Value ? (byte)1 : (byte)0;
            regs[1] = device.Alarms[alarmId].RelayMemorizingProperty.Value ? (byte)1 : (byte)0;
            regs[2] = device.Alarms[alarmId].LedLogicProperty.Value ? (byte)1 : (byte)0;
            regs[3] = device.Alarms[alarmId].RelayLogicProperty.Value ? (byte)1 : (byte)0;
            regs[4] = (byte)device.Alarms[alarmId].TriggerModeProperty.Value;
            regs[5] = (byte)device.Alarms[alarmId].HysteresisTypeProperty.Value;
            regs[6] = (byte)device.Alarms[alarmId].OnDelayProperty.Value;
            regs[7] = (byte)device.Alarms[alarmId].OffDelayProperty.Value;
            regs[8] = 0;
            // Converted back to the device's 0-based index. A property value of 1 becomes 0, the
            // inverse of the +1 in ReadAlarmConfig.
            regs[9] = (byte)(device.Alarms[alarmId].InputAssignmentProperty.Value - 1);

            decimal v = device.Alarms[alarmId].AlarmThreshold1Property.RawValue;
            Deflate(v, regs, 10);

            v = device.Alarms[alarmId].AlarmThreshold2Property.RawValue;
            Deflate(v, regs, 14);

            v = device.Alarms[alarmId].HysteresisAmplitudeProperty.RawValue;
            Deflate(v, regs, 18);

            // Alarm 1 covers byte addresses 306..327 and alarm 2 328..349, both below 0x15E = 350,
            // the first byte CheckWriteByteAllowed refuses at the top.
            WriteRegisters(153 + (alarmId - 1) * 11, 11, regs);
        }

        private void ReadOutputConfig(int analogOutputId, bool readAll)
        {
            if (readAll)
            {
                byte[] regs;
                // Output blocks are 15 registers: output 1 at 123, output 2 at 138. Any other id
                // throws.
                switch (analogOutputId)
                {
                    case 1:
                        regs = ReadRegisters(123, 15);
                        break;

                    case 2:
                        regs = ReadRegisters(138, 15);
                        break;

                    default:
                        throw new Exception("Invalid analogOutputId");
                }

                // Offsets 0 and 1 are single bytes. Offsets 2..9 hold two floats, and offsets
                // 10..17 hold two packed nbit/nbyte/short values.
                byte caliber = regs[0];
                byte inputAssignment = regs[1];

                float lowerCalR = ModbusToolkit.BytesToFloat(regs, 2);
                float higherCalR = ModbusToolkit.BytesToFloat(regs, 6);

                byte nbit1 = regs[10];
                byte nbit2 = regs[11];
                short loInpA = ModbusToolkit.BytesToShort(regs, 12);
                byte nbit3 = regs[14];
                byte nbit4 = regs[15];
                short hiInpA = ModbusToolkit.BytesToShort(regs, 16);
                byte provSat = regs[18];
                float outpLL = ModbusToolkit.BytesToFloat(regs, 22);
                float outpHL = ModbusToolkit.BytesToFloat(regs, 26);

                // Same +1 as the alarms: the device stores a 0-based input index.
                device.AnalogOutputs[analogOutputId].InputAssignmentProperty.Update(inputAssignment + 1);
                device.AnalogOutputs[analogOutputId].OutputCaliberProperty.Update(caliber);
                device.AnalogOutputs[analogOutputId].OutputLowerCaliberProperty.RawUpdate(lowerCalR);
                device.AnalogOutputs[analogOutputId].OutputHigherCaliberProperty.RawUpdate(higherCalR);
                device.AnalogOutputs[analogOutputId].OutputLimitationProperty.Update(provSat == 0 ? false : true);
                device.AnalogOutputs[analogOutputId].LowerOutputLimitProperty.RawUpdate(outpLL);
                device.AnalogOutputs[analogOutputId].HigherOutputLimitProperty.RawUpdate(outpHL);
                device.AnalogOutputs[analogOutputId].LowerInputProperty.RawUpdate(ZENRETIX_Mapping.InflateValue(loInpA, nbit1, nbit2));
                device.AnalogOutputs[analogOutputId].HigherInputProperty.RawUpdate(ZENRETIX_Mapping.InflateValue(hiInpA, nbit3, nbit4));
            }
        }

        /// <summary>
        /// The id is only checked in the switch at the end, after the buffer has been built from
        /// AnalogOutputs[analogOutputId].
        /// </summary>
        private void WriteOutputConfig(int analogOutputId)
        {
            // 30 bytes = 15 registers. Bytes 19..21 are not assigned and are sent as zero. The
            // layout matches ReadOutputConfig.
            byte[] regs = new byte[30];

            regs[0] = (byte)device.AnalogOutputs[analogOutputId].OutputCaliberProperty.Value;
            regs[1] = (byte)(device.AnalogOutputs[analogOutputId].InputAssignmentProperty.Value - 1);
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].OutputLowerCaliberProperty.RawValue, regs, 2);
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].OutputHigherCaliberProperty.RawValue, regs, 6);

            // Lower and higher input are deflated into bytes 10..13 and 14..17, the layout
            // ReadOutputConfig inflates with nbit1..nbit4.
            decimal v = device.AnalogOutputs[analogOutputId].LowerInputProperty.Value;
            Deflate(v, regs, 10);

            v = device.AnalogOutputs[analogOutputId].HigherInputProperty.Value;
            Deflate(v, regs, 14);

            regs[18] = device.AnalogOutputs[analogOutputId].OutputLimitationProperty.Value ? (byte)1 : (byte)0;
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].LowerOutputLimitProperty.RawValue, regs, 22);
            ModbusToolkit.FloatToBytes((float)device.AnalogOutputs[analogOutputId].HigherOutputLimitProperty.RawValue, regs, 26);

            // Output 1 covers byte addresses 246..275 and output 2 covers 276..305, both inside
            // the 242..349 span CheckWriteByteAllowed accepts.
            switch (analogOutputId)
            {
                case 1:
                    WriteRegisters(123, 15, regs);
                    break;

                case 2:
                    WriteRegisters(138, 15, regs);
                    break;

                default:
                    throw new Exception("Invalid analogOutputId");
            }
        }

        /// <summary>
        /// Empty. The HMI settings are read by ReadProductConfig, so step 6 of
        /// ReadEntireConfiguration reads nothing.
        /// </summary>
        private void ReadHmiConfig(bool readAll)
        {
        }

        /// <summary>
        /// Empty. The HMI bytes go out with WriteProductConfig.
        /// </summary>
        private void WriteHmiConfig()
        {
        }

        /// <summary>
        /// The access level is always read, even for a partial read. The remaining product fields
        /// are read only when readAll is set.
        /// </summary>
        private void ReadProductConfig(bool readAll)
        {
            // 3 registers = 6 bytes, byte addresses 96..101. regs[1] is not read, and
            // WriteProductConfig sends it as zero.
            byte[] regs = ReadRegisters(48, 3);

            byte confAcc = regs[0];
            byte nbit1 = regs[2];
            byte contrast = regs[3];
            byte nbit2 = regs[4];
            byte tcon = regs[5];

            device.ConfigurationAccessLevelProperty.Update(confAcc);

            if (readAll)
            {
                // Auto-quit and auto-abort are true only for a byte equal to exactly 1.
                device.Hmi.AutoQuitMenusProperty.Update(nbit1 == 1);
                device.Hmi.DisplayContrastProperty.Update(contrast);
                device.AutoAbortSimulationProperty.Update(tcon == 1);

                // Bits 0x01 and 0x02 of this byte are the same simulation flags that the
                // SimulationEnabled handler and WriteProductConfig pack.
                if ((nbit2 & 0x01) == 0x01)
                    device.AnalogInput.SimulationEnabledProperty.Update(true);
                else
                    device.AnalogInput.SimulationEnabledProperty.Update(false);

                if ((nbit2 & 0x02) == 0x02)
                    device.FrequencyInput.SimulationEnabledProperty.Update(true);
                else
                    device.FrequencyInput.SimulationEnabledProperty.Update(false);
            }
        }

        /// <summary>
        /// Rebuilds the simulation byte from both inputs, as
        /// SimulationEnabledProperty_PropertyWritten does, so neither flag is lost when the block
        /// is written.
        /// </summary>
        private void WriteProductConfig()
        {
            byte nbit2 = 0;

            if (device.AnalogInput.SimulationEnabled)
                nbit2 |= 0x01;

            if (device.FrequencyInput.SimulationEnabled)
                nbit2 |= 0x02;

            // 6 bytes = 3 registers from 48. Byte 1 is written as zero.
            byte[] regs = new byte[6];
            regs[0] = (byte)device.ConfigurationAccessLevelProperty.Index;
            regs[1] = 0;
            regs[2] = device.Hmi.AutoQuitMenusProperty.Value ? (byte)1 : (byte)0;
            regs[3] = (byte)device.Hmi.DisplayContrastProperty.Value;
            regs[4] = nbit2;
            regs[5] = device.AutoAbortSimulationProperty.Value ? (byte)1 : (byte)0;

            // Byte addresses 96..101 lie inside the 94..135 span CheckWriteByteAllowed accepts.
            WriteRegisters(48, 3, regs);
        }

        /// <summary>
        /// Called repeatedly with the returned step: each call does one part and returns the next
        /// step. It returns 0 after the last part and -1 for an unknown step. Identity comes first
        /// because the alarm, output and HMI steps depend on the counts it sets.
        /// </summary>
        public override int ReadEntireConfiguration(int step)
        {
            // A caller starting at 0 gets back 1, 2, ... 7 and then 0, so a full read takes eight
            // calls.
            switch (step)
            {
                case 0:
                    ReadIdentity(true, true);
                    return step + 1;

                case 1:
                    ReadInputConfig(true);
                    return step + 1;

                case 2:
                    // When a block is skipped for a low count, the step still advances, so the
                    // sequence length does not depend on the device.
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

                // Returning 0, the same value as the first step, marks the end. A caller that
                // loops until 0 stops here.
                case 7:
                    ReadProductConfig(true);
                    return 0;

                // Any step outside 0..7 performs no I/O.
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Each block is read with readAll false before being written. For most blocks this reads
        /// nothing, but the product read still refreshes the access level and the identity read
        /// always runs. The product block goes first, ahead of the other blocks.
        /// </summary>
        public override void WriteEntireConfiguration()
        {
            // The product block is written before the identity re-read that refreshes the counts.
            ReadProductConfig(false);
            WriteProductConfig();

            ReadIdentity(false, true);
            WriteIdentity();

            // The counts tested here were just refreshed by ReadIdentity, which reads even when
            // readAll is false.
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

            // Whatever the counts, the input block is always written.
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

            // Both calls are empty, so this step sends nothing.
            ReadHmiConfig(false);
            WriteHmiConfig();
        }

        /// <summary>
        /// Runs two reads, registers 0..11 and 97..122. All properties are updated from the values
        /// the device returns, including the simulation values the handlers may have just written.
        /// </summary>
        public override void ReadAllVariables()
        {
            // 12 registers = 24 bytes: measured value, min, max and frequency as four floats.
            byte[] regs = ReadRegisters(0, 12);

            float measured = ModbusToolkit.BytesToFloat(regs, 0);
            float minimum = ModbusToolkit.BytesToFloat(regs, 4);
            float maximum = ModbusToolkit.BytesToFloat(regs, 8);
            // Bytes 12..15. Unlike the analog measurement, a NaN frequency is stored as is.
            float frequency = ModbusToolkit.BytesToFloat(regs, 12);

            // A NaN measurement is shown as the input's rupture indication instead.
            if (float.IsNaN(measured))
            {
                measured = device.AnalogInput.RuptureIndication;
            }

            // Minimum and maximum pass through unchanged, even if NaN.
            device.AnalogInput.FormattedValueProperty.RawUpdate(measured);
            device.AnalogInput.FormattedValueMinimumProperty.RawUpdate(minimum);
            device.AnalogInput.FormattedValueMaximumProperty.RawUpdate(maximum);
            device.FrequencyInput.FormattedValueProperty.RawUpdate(frequency);

            // 26 registers = 52 bytes from 97: output values at 0 and 4, relay bytes at 20..21,
            // alarm state and memory bits at 24..25, and simulated values at 40 and 48.
            regs = ReadRegisters(97, 26);  

            // Both outputs are processed regardless of AnalogOutputsCount, so AnalogOutputs[2]
            // must be indexable even on a device reporting one output.
            float anout1 = ModbusToolkit.BytesToFloat(regs, 0);
            float anout2 = ModbusToolkit.BytesToFloat(regs, 4);
            
            byte nbit1 = regs[8];
            
            float offset = ModbusToolkit.BytesToFloat(regs, 10);
            float calMess = ModbusToolkit.BytesToFloat(regs, 14);
            
            byte nbit2 = regs[18];
            byte nbit3 = regs[19];
            byte nbit4 = regs[20];
            byte nbit5 = regs[21];
                
            byte state = regs[24];
            byte memory = regs[25];

            byte lastMenuId = regs[27];

            float simFreq = ModbusToolkit.BytesToFloat(regs, 40);
            float simValue = ModbusToolkit.BytesToFloat(regs, 48);

            // NaN or infinite output values mark the property invalid and leave its previous value
            // untouched.
            if (float.IsNaN(anout1) || float.IsInfinity(anout1))
                device.AnalogOutputs[1].OutputValueProperty.Valid = false;
            else
            {
                device.AnalogOutputs[1].OutputValueProperty.Valid = true;
                device.AnalogOutputs[1].OutputValueProperty.RawUpdate(anout1);
            }
            
            if (float.IsNaN(anout2) || float.IsInfinity(anout2))
                device.AnalogOutputs[2].OutputValueProperty.Valid = false;
            else
            {
                device.AnalogOutputs[2].OutputValueProperty.Valid = true;
                device.AnalogOutputs[2].OutputValueProperty.RawUpdate(anout2);
            }

            // Relay states come from bytes 20 and 21, and any non-zero byte means on.
            device.Alarms[1].RelayStateProperty.Update(nbit4 == 0 ? false : true);
            device.Alarms[2].RelayStateProperty.Update(nbit5 == 0 ? false : true);

            // Bit 0x01 is alarm 1 and bit 0x02 is alarm 2, in both the state byte and the memory
            // byte.
            device.Alarms[1].AlarmStateProperty.Update((state & 0x01) == 0 ? false : true);
            device.Alarms[2].AlarmStateProperty.Update((state & 0x02) == 0 ? false : true);

            device.Alarms[1].MemorizedAlarmStateProperty.Update((memory & 0x01) == 0 ? false : true);
            device.Alarms[2].MemorizedAlarmStateProperty.Update((memory & 0x02) == 0 ? false : true);

            
            // Simulated values are re-read on each poll, so the properties always show the
            // device's own copy.
            device.FrequencyInput.SimulatedValueProperty.RawUpdate(simFreq);
            device.AnalogInput.SimulatedValueProperty.RawUpdate(simValue);
        }

        #endregion

        #region Device-specific counts, retry and communication parameters

        /// <summary>
        /// Returns the value of the static field MAX_RETRIES, which is 3.
        /// </summary>
        public override int MaxRetries
        {
            get { return MAX_RETRIES; }
        }

        /// <summary>
        /// Returns DELAY_BEFORE_RETRY, which is 1000. Its unit depends on how the base class uses
        /// it.
        /// </summary>
        public override int DelayBeforeRetry
        {
            get { return DELAY_BEFORE_RETRY; }
        }

        public override int MaxRegistersToReadAtOnce
        {
            get
            {
                // take in account the size of the packet that may have been required in connection settings
                int p = device.Connection.PreferredPacketSize;
                // Leaves 5 bytes of response overhead and counts 2 bytes per register. For
                // example, a packet of 64 gives (64 - 5) / 2 = 29, capped by the base limit.
                int mmax = (p - 5) / 2;

                // A small preferred packet size can make mmax zero or negative. Math.Min then
                // returns that value instead of the base limit.
                return Math.Min(mmax, base.MaxRegistersToReadAtOnce);
            }
        }

        public override int MaxRegistersToWriteAtOnce
        {
            // 14 registers = 28 bytes per write request.
            get { return 14; }
        }

        #endregion

        #region Low level - Protect the device against malevolent write

        /// <summary>
        /// Byte-address filter applied before any write. Each WriteEightBits address in this class
        /// divided by 8 gives a byte address of this kind. For example, 840 / 8 = 105 = 52*2 + 1,
        /// which is byte regs[1] of the input block that ReadInputConfig reads from register 52.
        /// Returning false refuses the write.
        /// </summary>
        protected override bool CheckWriteByteAllowed(int byteAddress)
        {
            // Negative addresses are refused first, so the range checks below only see
            // non-negative values.
            if (byteAddress < 0)
                return false;

            // Everything below byte 84 is refused, which includes the live measurement bytes read
            // by ReadAllVariables.
            if (byteAddress < 84)
                return false;

            // 0x54..0x5D
            if (byteAddress >= 84 && byteAddress <= 93) // is not allowed to write 10 bytes starting
                return false;                        // from address 0x54 (was 0x54..0xfd before),
                                                     // real HW fails to handle requests of this size (stm32 or bootloader software bug?)
            if (byteAddress >= 0x88 && byteAddress <= 0xC1)
                return false;

            // Byte 0xD4 = 212, and 212 * 8 = 1696. This is the command byte used to clear
            // memorized alarms and to reset min/max. It must stay allowed even though it sits
            // inside the 0xC2..0xE9 range refused just below. This check has to come before that
            // range check, or the range would refuse it.
            if (byteAddress == 0xD4)
                return true;

            // The upper bound is exclusive: byte 0xE9 = 233 passes, unlike the inclusive bounds in
            // the neighbouring checks.
            if (byteAddress >= 0xC2 && byteAddress < 0xE9)
                return false;

            // 0xEE..0xF1 = bytes 238..241, which are offsets 44..47 of the register-97 block. They
            // lie between the simulated frequency at 40..43 and the simulated value at 48..51.
            if (byteAddress >= 0xEE && byteAddress <= 0xF1)
                return false;

            // 0x15E
            if (byteAddress >= 0x15E)
                return false;

            // Addresses that pass are 94..135 (product and input blocks), 212, 233..237 (simulated
            // frequency at 234..237), and 242..349 (simulated value at 242..245, both output
            // blocks and both alarm blocks).
            return true;
        }

        #endregion

        #region Minmax 

        /// <summary>
        /// Uses the same command byte (bit address 1696) as the alarm clears, with value 0x05. Only
        /// input 1 exists; any other id throws.
        /// </summary>
        public override void ResetInputMinMax(int inputId)
        {
            // On the command byte, 0x01 and 0x02 clear the memorized alarms and 0x05 resets
            // min/max.
            switch (inputId)
            {
                case 1:
                    byte d = (byte)0x05;
                    WriteEightBits(d, 1696);
                    break;

                default:
                    // Throws before any write, so an invalid id sends nothing.
                    throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// After the base retry preparation, the identity is read with retry false, so this read
        /// does not itself start another retry round.
        /// </summary>
        protected override void PrepareToRetryRequest(int currentTrial)
        {
            // resend the request requiring response...
            base.PrepareToRetryRequest(currentTrial);

            // and also, depending on the requirements, ask for responses that may be required to process
            // the actual, originally requested, request
            ReadIdentity(false, false);
        }


        #endregion
        #region Utilitary methods

        /// <summary>
        /// Packs a decimal into two registers: nbit, nbyte, then the scaled value as a 16-bit
        /// short. DeflateValue limits the value to -1999..9999 with up to 3 decimals and adjusts it
        /// in place, so the short cast gets a value that fits. ReadAlarmConfig and ReadOutputConfig
        /// undo this with InflateValue(short, nbit, nbyte).
        /// </summary>
        protected void WriteDeflated(int address, decimal value)
        {
            byte nbit;
            byte nbyte;

            // The bounds -1999 and 9999, the 3 and the 1 are passed unchanged to DeflateValue.
            // value is passed by ref and comes back scaled, and nbit and nbyte come back as out
            // parameters.
            DeflateValue(-1999, 9999, 3, 1, ref value, out nbit, out nbyte);

            byte[] regs = new byte[4];
            regs[0] = nbit;
            regs[1] = nbyte;
            // The short is written into bytes 2..3 after the two flag bytes.
            ModbusToolkit.ShortToBytes((short)value, regs, 2);

            // Two registers = 4 bytes starting at the given register, the same span a whole-block
            // write fills through Deflate.
            WriteRegisters(address, 2, regs);
        }

        /// <summary>
        /// Same 4-byte layout as WriteDeflated, but placed into a block buffer at offset, offset+1
        /// and offset+2..3 so a whole-block write can carry it. The caller must leave 4 bytes free
        /// from offset.
        /// </summary>
        protected void Deflate(decimal value, byte[] data, int offset)
        {
            byte nbit;
            byte nbyte;

            // Same DeflateValue arguments as WriteDeflated, so a value written by a single-field
            // handler and the same value written by a block write produce identical bytes.
            DeflateValue(-1999, 9999, 3, 1, ref value, out nbit, out nbyte);

            data[offset] = nbit;
            data[offset + 1] = nbyte;
            // Writes into data[offset + 2] and data[offset + 3]. An offset closer than 4 bytes to
            // the end of the buffer would index past it.
            ModbusToolkit.ShortToBytes((short)value, data, offset + 2);
        }

        #endregion

        /// <summary>
        /// Returned by MaxRetries.
        /// </summary>
        private static readonly int MAX_RETRIES = 3;
        /// <summary>
        /// Returned by DelayBeforeRetry.
        /// </summary>
        private static readonly int DELAY_BEFORE_RETRY = 1000;

    }

}
