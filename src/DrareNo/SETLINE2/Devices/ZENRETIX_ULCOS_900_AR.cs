namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// An alarm relay of the ULCOS 900: deviation, latching or unlatching threshold, or two
    /// thresholds; fixed hysteresis; thresholds in the input's decimals.
    /// </summary>
    public class ZENRETIX_ULCOS_900_AR : ZENRETIX_AlarmRelay
    {
        public static readonly Triggers[] SupportedTriggers = { Triggers.VALUE_DEVIATION, Triggers.ABSOLUT_VALUE_LATCH, Triggers.ABSOLUT_VALUE_UNLATCH, Triggers.BI_THRESHOLD };
        public static readonly HysteresisTypes[] SupportedHysteresisTypes = { HysteresisTypes.FIXED };

        public ZENRETIX_ULCOS_900_AR(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            // the only input: the mapping refuses another assignment
            InputAssignmentProperty.IsReadOnly = true;
            AlarmThreshold1Property.DecimalsSensitive = true;
            AlarmThreshold2Property.DecimalsSensitive = true;
            HysteresisAmplitudeProperty.DecimalsSensitive = true;
            CaliberChanged();
        }

        public override Triggers[] AvailableTriggers
        {
            get { return SupportedTriggers; }
        }

        public override HysteresisTypes[] AvailableHysteresisTypes
        {
            get { return SupportedHysteresisTypes; }
        }

        protected override decimal DefaultTriggerMode
        {
            get { return 1; }
        }
    }
}
