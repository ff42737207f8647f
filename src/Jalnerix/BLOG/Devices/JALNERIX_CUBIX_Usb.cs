using System.Collections.Generic;
using DrareNo.SETLINE2.Devices;
using DrareNo.SETLINE2;

namespace Jalnerix.BLOG.Devices
{
    // This class is a DrareNo standard Modbus over USB mapping class
    internal class JALNERIX_CUBIX_Usb : DrareNo.SETLINE2.Devices.ZENRETIX_XALIS_USB
    {
        // Those constants are used for device detection algorithms
        public static readonly string DETECT_PATTERN = "CUBIX";
        //Creates a list of all devices currently connected
        public static List<InteractiveObject> DetectAll()
        {
            // One transport is created per matching device identifier, and the list is empty when
            // nothing matches.
            List<InteractiveObject> devices = new List<InteractiveObject>();

            List<string> devicesAsString = ListDevices();

            foreach (string s in devicesAsString)
            {
                JALNERIX_CUBIX_Usb cubixUsb = new JALNERIX_CUBIX_Usb();
                cubixUsb.DeviceIdentifier = s;
                devices.Add(cubixUsb);
            }

            return devices;
        }

        //Lists all accessible devices
        public static List<string> ListDevices()
        {
            // Filters on the vendor and product IDs from JALNERIX_Const and on DETECT_PATTERN.
            // Changing any of these changes which devices DetectAll returns.
            return LIBUSB1_Device.ListDevices(JALNERIX_Const.JALNERIX_VENDOR_ID, JALNERIX_Const.JALNERIX_CUBIX_PID, DETECT_PATTERN);
        }

        public override string Manufacturer
        {
            get { return "JALNERIX"; }
        }

        public override string ProductDesignation
        {
            get { return "CUBIX USB";  }
        }
    }
}
