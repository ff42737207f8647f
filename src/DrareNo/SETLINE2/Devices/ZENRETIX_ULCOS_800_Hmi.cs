namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The ULCOS 800 front panel: the ULCOS 900 one (automatic menu exit and contrast, no tag).
    /// </summary>
    public class ZENRETIX_ULCOS_800_Hmi : ZENRETIX_ULCOS_900_Hmi
    {
        public ZENRETIX_ULCOS_800_Hmi(ZENRETIX_ModbusBasedDevice parent)
            : base(parent)
        {
        }
    }
}
