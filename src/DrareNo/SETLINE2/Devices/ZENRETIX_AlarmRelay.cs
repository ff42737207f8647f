/*
 * Holds the settings and live state of one alarm channel of a ZENRETIX device, on top of
 * ZENRETIX_Output. The constructor creates each writable setting and passes it to Add with a key
 * and a description. It creates the three live states directly, without Add. The trigger and
 * hysteresis choices get their options through lambdas over the virtual Available* arrays.
 * CaliberChanged is an override that keeps the thresholds and the hysteresis amplitude inside the
 * assigned input's display limits.
 */
using System;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// An alarm and its relay: trigger mode (an index into AvailableTriggers), thresholds and
    /// hysteresis in the assigned input's display unit, delays, latching and logic; live states
    /// (alarm, latched alarm, relay). Clearing a latched alarm is writing MemorizedAlarmState false.
    /// </summary>
    public class ZENRETIX_AlarmRelay : ZENRETIX_Output
    {
        /// <summary>
        /// The declaration order is also the order of AvailableTriggers in this class, so the
        /// choice's index i means (Triggers)i here. Reordering the members changes what a stored
        /// index selects.
        /// </summary>
        public enum Triggers { T1, T2, T3, VALUE_DEVIATION, ABSOLUT_VALUE_LATCH, ABSOLUT_VALUE_UNLATCH, BI_THRESHOLD, ManualMode }
        public enum HysteresisTypes { Simple, FIXED }

        public readonly InteractiveChoice TriggerModeProperty;
        public readonly ScalableValue AlarmThreshold1Property;
        public readonly ScalableValue AlarmThreshold2Property;
        public readonly InteractiveChoice HysteresisTypeProperty;
        public readonly ScalableValue HysteresisAmplitudeProperty;
        public readonly InteractiveDecimal OnDelayProperty;
        public readonly InteractiveDecimal OffDelayProperty;
        public readonly InteractiveBoolean AlarmMemorizingProperty;
        public readonly InteractiveBoolean RelayMemorizingProperty;
        public readonly InteractiveBoolean LedLogicProperty;
        public readonly InteractiveBoolean RelayLogicProperty;
        public readonly InteractiveBoolean TriggerOnRuptureProperty;

        public readonly InteractiveBoolean AlarmStateProperty;
        public readonly InteractiveBoolean MemorizedAlarmStateProperty;
        public readonly InteractiveBoolean RelayStateProperty;

        public ZENRETIX_AlarmRelay(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id, "Alarm", string.Format(Trad.GetString("ZENRETIX_ALARM_ID"), id), Trad.GetString("ZENRETIX_ALARM_ASSIGNED_TO"))
        {
            // The lambda reads AvailableTriggers each time the options are asked for.
            // DefaultTriggerMode, by contrast, is read right away, while the constructor runs. An
            // override of it therefore runs before a subclass's constructor body and cannot rely
            // on that subclass's fields.
            TriggerModeProperty = Add("TriggerMode", new InteractiveChoice(parent, trad.alarms(Trad.alarm.TRIGGER_MODE), DefaultTriggerMode, () => AvailableTriggers), trad.alarms(Trad.alarm.TRIGGER_MODE_DESC));
            // Both thresholds start at 0 with an unbounded range. Only CaliberChanged narrows
            // them, and only once an input is assigned.
            AlarmThreshold1Property = Add("AlarmThreshold1", Value(trad.alarms(Trad.alarm.THRESHOLD1), 0), trad.alarms(Trad.alarm.THRESHOLD_DESC));
            AlarmThreshold2Property = Add("AlarmThreshold2", Value(trad.alarms(Trad.alarm.THRESHOLD2), 0), trad.alarms(Trad.alarm.THRESHOLD_DESC));
            HysteresisTypeProperty = Add("HysteresisType", new InteractiveChoice(parent, trad.alarms(Trad.alarm.HYSTERESIS_TYPE), 0, () => AvailableHysteresisTypes), trad.alarms(Trad.alarm.HYSTERESIS_TYPE_DESC));
            HysteresisAmplitudeProperty = Add("HysteresisAmplitude", Value(trad.alarms(Trad.alarm.HYSTERESIS_AMPLITUDE), 0), trad.alarms(Trad.alarm.HYSTERESIS_AMPLITUDE_DESC));
            // Both delays are whole-range 0 to 255 with a default of 0.
            OnDelayProperty = Add("OnDelay", new InteractiveDecimal(parent, trad.alarms(Trad.alarm.DELAY_ON), false, 0, 0, 255), trad.alarms(Trad.alarm.DELAY_ON_DESC));
            OffDelayProperty = Add("OffDelay", new InteractiveDecimal(parent, trad.alarms(Trad.alarm.DELAY_OFF), false, 0, 0, 255), trad.alarms(Trad.alarm.DELAY_OFF_DESC));
            AlarmMemorizingProperty = Add("AlarmMemorizing", Flag(trad.alarms(Trad.alarm.ALARM_MEMORISING)), trad.alarms(Trad.alarm.ALARM_MEMORISING_DESC));
            RelayMemorizingProperty = Add("RelayMemorizing", Flag(trad.alarms(Trad.alarm.RELAY_MEMORISING)), trad.alarms(Trad.alarm.RELAY_MEMORISING_DESC));
            LedLogicProperty = Add("LedLogic", Flag(trad.alarms(Trad.alarm.LED_LOGIC)), trad.alarms(Trad.alarm.LED_LOGIC_DESC));
            RelayLogicProperty = Add("RelayLogic", Flag(trad.alarms(Trad.alarm.RELAY_LOGIC)), trad.alarms(Trad.alarm.RELAY_LOGIC_DESC));
            TriggerOnRuptureProperty = Add("TriggerOnRupture", Flag(trad.alarms(Trad.alarm.TRIGGER_ONRUPTURE)), trad.alarms(Trad.alarm.TRIGGER_ONRUPTURE_DESC));

            // MemorizedAlarmState is built with false as its first flag, like the writable
            // settings, because its setter writes it. The alarm and relay states pass true
            // instead.
            AlarmStateProperty = new InteractiveBoolean(parent, trad.alarms(Trad.alarm.ALARM_STATE), true, false);
            MemorizedAlarmStateProperty = new InteractiveBoolean(parent, trad.alarms(Trad.alarm.ALARM_STATE_MEMORISED), false, false);
            RelayStateProperty = new InteractiveBoolean(parent, trad.alarms(Trad.alarm.RELAY_STATE), true, false);
            // Called last, once every property field above has been set.
            Assign();
        }

        private ScalableValue Value(string name, decimal defaultValue)
        {
            // The range runs from decimal.MinValue to decimal.MaxValue, so any value is accepted
            // until CaliberChanged fits the range to an input.
            return new ScalableValue(parentDevice, name, false, defaultValue, decimal.MinValue, decimal.MaxValue);
        }

        private InteractiveBoolean Flag(string name)
        {
            return new InteractiveBoolean(parentDevice, name, false, false);
        }

        /// <summary>
        /// Returns all eight triggers in declaration order. An override that returns a subset
        /// changes which trigger each stored index points to.
        /// </summary>
        public virtual Triggers[] AvailableTriggers
        {
            get { return (Triggers[])Enum.GetValues(typeof(Triggers)); }
        }

        public virtual HysteresisTypes[] AvailableHysteresisTypes
        {
            get { return (HysteresisTypes[])Enum.GetValues(typeof(HysteresisTypes)); }
        }

        /// <summary>
        /// The index of the default trigger in AvailableTriggers.
        /// </summary>
        protected virtual decimal DefaultTriggerMode
        {
            get { return 0; }
        }

        public Triggers TriggerMode
        {
            // When the choice's Item is not a Triggers value, for instance null, the first
            // available trigger is returned. This throws if an override returns an empty array.
            get { return TriggerModeProperty.Item is Triggers ? (Triggers)TriggerModeProperty.Item : AvailableTriggers[0]; }
        }

        public bool AlarmState
        {
            get { return AlarmStateProperty.Value; }
        }

        /// <summary>
        /// Writing false clears a latched alarm on the device.
        /// </summary>
        public bool MemorizedAlarmState
        {
            get { return MemorizedAlarmStateProperty.Value; }
            // Goes through Write rather than just setting Value.
            set { MemorizedAlarmStateProperty.Write(value); }
        }

        /// <summary>
        /// Thresholds lie within the input's display limits, the hysteresis within their span.
        /// </summary>
        protected override void CaliberChanged()
        {
            ZENRETIX_Input ai = AnalogInput;
            // With no input assigned, the current ranges are left unchanged.
            if (ai == null)
                return;
            FitToInput(AlarmThreshold1Property, ai.LowestLimit, ai.HighestLimit);
            FitToInput(AlarmThreshold2Property, ai.LowestLimit, ai.HighestLimit);
            // The amplitude can run from 0 up to the input's full span. For example, an input
            // limited to -50..150 allows a hysteresis of 0..200.
            FitToInput(HysteresisAmplitudeProperty, 0, ai.HighestLimit - ai.LowestLimit);
        }
    }
}
