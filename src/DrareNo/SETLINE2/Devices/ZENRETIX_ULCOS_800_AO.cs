namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// An analog output of the ULCOS 800, retransmitting the input as a current: the mapping sends
    /// a caliber index of 0 or 1 and has no fallback value, no last-value memory and no other input.
    /// </summary>
    public class ZENRETIX_ULCOS_800_AO : ZENRETIX_AnalogOutput
    {
        public static readonly ZENRETIX_Caliber[] SupportedCalibers = { ZENRETIX_ULCOS_900_AO.SupportedCalibers[0], ZENRETIX_ULCOS_900_AO.SupportedCalibers[1] };

        public ZENRETIX_ULCOS_800_AO(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            InputAssignmentProperty.IsReadOnly = true;
            MemorizeLastValueProperty.IsSupported = false;
            FallbackValueProperty.IsSupported = false;
        }

        public override ZENRETIX_Caliber[] AvailableCalibers
        {
            get { return SupportedCalibers; }
        }
    }
}
