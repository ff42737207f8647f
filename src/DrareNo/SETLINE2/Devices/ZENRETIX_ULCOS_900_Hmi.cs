namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The ULCOS 900 front panel: no tag.
    /// </summary>
    public class ZENRETIX_ULCOS_900_Hmi : ZENRETIX_Hmi
    {
        public ZENRETIX_ULCOS_900_Hmi(ZENRETIX_ModbusBasedDevice parent)
            : base(parent)
        {
            TagProperty.IsSupported = false;
        }
    }
}
