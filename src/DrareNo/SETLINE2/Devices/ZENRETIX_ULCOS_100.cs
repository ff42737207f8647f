using System.Collections.Generic;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The ULCOS 100 dongle: an FTDI adapter, its EEPROM set by FTD2XX_MassiveProgrammer's
    /// "ULCOS 100" profile, that carries Modbus to the ULCOS transmitter behind it (slave 255).
    /// </summary>
    public class ZENRETIX_ULCOS_100 : FTDI_FTD2XX
    {
        /// <summary>
        /// Matched against the FTDI description the "ULCOS 100" profile writes.
        /// </summary>
        internal const string FTDI_DETECTION_PATTERN = "ULCOS 100";

        /// <summary>
        /// One dongle per adapter plugged in; an empty list when there is none.
        /// </summary>
        public static List<InteractiveObject> DetectAll()
        {
            List<InteractiveObject> devices = new List<InteractiveObject>();
            foreach (string s in ListDevices(FTDI_DETECTION_PATTERN))
            {
                ZENRETIX_ULCOS_100 dongle = new ZENRETIX_ULCOS_100();
                dongle.DeviceIdentifier = s;
                devices.Add(dongle);
            }
            return devices;
        }

        /// <summary>
        /// The serial numbers DeviceIdentifier may take.
        /// </summary>
        public virtual List<string> ListPorts()
        {
            return ListDevices(FTDI_DETECTION_PATTERN);
        }

        public override string Manufacturer
        {
            get { return "DrareNo"; }
        }

        public override string ProductDesignation
        {
            get { return "ULCOS 100"; }
        }
    }
}
