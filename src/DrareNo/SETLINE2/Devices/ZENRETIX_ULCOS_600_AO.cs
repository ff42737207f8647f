namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// An analog output of the ULCOS 600I and 600V, retransmitting the current (or voltage) input
    /// or the frequency input, as a current or a voltage. The mapping refuses a fallback value and
    /// the last-value memory.
    /// </summary>
    public class ZENRETIX_ULCOS_600_AO : ZENRETIX_AnalogOutput
    {
        public ZENRETIX_ULCOS_600_AO(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            MemorizeLastValueProperty.IsSupported = false;
            FallbackValueProperty.IsSupported = false;
        }

        public override ZENRETIX_Caliber[] AvailableCalibers
        {
            get { return ZENRETIX_ULCOS_900_AO.SupportedCalibers; }
        }
    }
}
