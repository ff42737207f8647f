/*
 * Holds the USB vendor and product IDs that the CUBIX USB transport passes to
 * LIBUSB1_Device.ListDevices, plus two RGB colors.
 */
using System.Drawing;

namespace Jalnerix.BLOG.Devices
{
    public static class JALNERIX_Const
    {
        public const int JALNERIX_VENDOR_ID = 0x2824;
        public const int JALNERIX_CUBIX_PID = 0x0601;

        public static readonly Color PrimaryColor = System.Drawing.Color.FromArgb(49, 154, 216);
        public static readonly Color SecondaryColor = System.Drawing.Color.FromArgb(105, 194, 238);
    }
}
