using System.Collections.Generic;
using System.IO.Ports;
using DrareNo.SETLINE2.Devices;
using DrareNo.SETLINE2;

namespace Jalnerix.BLOG.Devices
{
    // This inherits from the ZENRETIX_ULCOS_100 base class to quickly expose
    //usb-serial transport capabilities. The difficulty is to uniquely identify
    // our device from other FTDI devices. This is done by matching a detection pattern.
    public class JALNERIX_ICCUB_Usb : ZENRETIX_ULCOS_100
    {
        /// <summary>
        /// This is passed to FTDI_FTD2XX.ListDevices. DetectAll and ListPorts share it, so changing
        /// it changes both.
        /// </summary>
        internal const string FTDI_DETECTION_PATTERN = "CUB233.205";
        //Creates a list of all devices currently connected
        public static List<InteractiveObject> DetectAll()
        {
            // One transport is created per matching device identifier, and the list is empty when
            // nothing matches.
            List<InteractiveObject> devices = new List<InteractiveObject>();

            List<string> devicesAsString = ListDevices();

            foreach (string s in devicesAsString)
            {
                JALNERIX_ICCUB_Usb jalnerixUsb = new JALNERIX_ICCUB_Usb();
                jalnerixUsb.DeviceIdentifier = s;
                devices.Add(jalnerixUsb);
            }

            return devices;
        }

        //Lists all accessible devices
        public static List<string> ListDevices()
        {
            return DrareNo.SETLINE2.Devices.FTDI_FTD2XX.ListDevices(FTDI_DETECTION_PATTERN);
        }

        // Needed because this class also exposes serial interface
        // With this, the application can use it with generic serial classes.
        public override List<string> ListPorts()
        {
            // This returns the same list as ListDevices, so generic serial code only sees devices
            // matching the pattern.
            return DrareNo.SETLINE2.Devices.FTDI_FTD2XX.ListDevices(FTDI_DETECTION_PATTERN);
        }

        //Device description
        public override string Manufacturer
        {
            get { return "JALNERIX"; }
        }

        public override string ProductDesignation
        {
            get { return "IC CUB233.205"; }
        }
    }
}
