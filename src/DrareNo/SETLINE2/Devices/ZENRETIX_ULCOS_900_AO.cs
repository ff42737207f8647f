namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// An analog output of the ULCOS 900, retransmitting the input as a current or a voltage. The
    /// fallback value is a word in tenths of the output unit.
    /// </summary>
    public class ZENRETIX_ULCOS_900_AO : ZENRETIX_AnalogOutput
    {
        public static readonly ZENRETIX_Caliber[] SupportedCalibers = { new ZENRETIX_Caliber("mA", 4, 20, 0, 22, false), new ZENRETIX_Caliber("mA", 0, 20, 0, 22, false), new ZENRETIX_Caliber("V", 0, 10, 0, 11, false) };
        private static readonly decimal[] FallbackScales = { 10, 10, 10 };

        public ZENRETIX_ULCOS_900_AO(ZENRETIX_ModbusBasedDevice parent, int id)
            : base(parent, id)
        {
            // the only input: the mapping refuses another assignment
            InputAssignmentProperty.IsReadOnly = true;
        }

        public override ZENRETIX_Caliber[] AvailableCalibers
        {
            get { return SupportedCalibers; }
        }

        protected override decimal[] FallbackValueScales
        {
            get { return FallbackScales; }
        }
    }
}
