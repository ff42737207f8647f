namespace Jalnerix.BLOG.Devices
{
    /// <summary>
    /// Adds nothing to ZENRETIX_ULCOS_800_ID; all identity behavior is inherited.
    /// </summary>
    public class JALNERIX_ULCOS_800_ID : DrareNo.SETLINE2.Devices.ZENRETIX_ULCOS_800_ID
    {
        public JALNERIX_ULCOS_800_ID(DrareNo.SETLINE2.Devices.ZENRETIX_ModbusBasedDevice parent) : base(parent)
        {
        }
    }
}
