using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// FTDI USB-serial adapters reached through the FTD2XX_NET driver.
    /// </summary>
    public class FTDI_FTD2XX
    {
        /// <summary>
        /// Taken around calls into the driver, which are not made from two threads at once.
        /// </summary>
        public static readonly object _driver_lock_ = new object();

        /// <summary>
        /// Serial numbers of the adapters plugged in whose description matches pattern (a regular
        /// expression); all of them when pattern is null or empty.
        /// </summary>
        public static List<string> ListDevices(string pattern)
        {
            var result = new List<string>();
            lock (_driver_lock_)
            {
                FTD2XX_NET.FTDI ftdi = new FTD2XX_NET.FTDI();
                uint numDevs = 0;
                if (ftdi.GetNumberOfDevices(ref numDevs) != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return result;
                }
                FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[numDevs];
                ftdi.GetDeviceList(ftdiDeviceList);
                foreach (FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE device in ftdiDeviceList)
                {
                    if (device != null && (string.IsNullOrEmpty(pattern) || Regex.IsMatch(device.Description, pattern)))
                    {
                        result.Add(device.SerialNumber);
                    }
                }
            }
            return result;
        }
    }
}
