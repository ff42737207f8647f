using DrareNo;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;

namespace Jalnerix.BLOG.Devices
{
    /// <summary>
    /// Adds no regions or decoding of its own; all register handling comes from
    /// ZENRETIX_ULCOS_800_Mapping.
    /// </summary>
    public class JALNERIX_ULCOS_800_Mapping : ZENRETIX_ULCOS_800_Mapping
    {
        private readonly JALNERIX_ULCOS_800 device;

        public JALNERIX_ULCOS_800_Mapping(JALNERIX_ULCOS_800 dev) : base(dev)
        {
            device = dev;
        }
    }
}
