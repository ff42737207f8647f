using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// FTDI USB-serial adapters reached through the FTD2XX_NET driver. DeviceIdentifier is the
    /// adapter's serial number, as ListDevices gives it.
    /// </summary>
    public class FTDI_FTD2XX : InteractiveStream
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

        private readonly FTD2XX_NET.FTDI ftdi = new FTD2XX_NET.FTDI();
        private FTD2XX_NET.FTDI.FT_STATUS lastError = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;
        private bool connected = false;

        public FTDI_FTD2XX()
        {
            ReadTimeoutProperty.PropertyUpdated += TimeoutProperty_PropertyUpdated;
            WriteTimeoutProperty.PropertyUpdated += TimeoutProperty_PropertyUpdated;
        }

        public override void Dispose()
        {
            ReadTimeoutProperty.PropertyUpdated -= TimeoutProperty_PropertyUpdated;
            WriteTimeoutProperty.PropertyUpdated -= TimeoutProperty_PropertyUpdated;
            base.Dispose();
        }

        /// <summary>
        /// Bits per second, applied when going online.
        /// </summary>
        public int BaudRate { get; set; } = (int)global::FTDI.FT_BAUD_RATE.BAUD_9600;

        /// <summary>
        /// A timeout changed while online reaches the adapter at once; -1 becomes the driver's
        /// longest wait.
        /// </summary>
        private void TimeoutProperty_PropertyUpdated(object sender, EventArgs e)
        {
            if (connected)
            {
                lastError = ftdi.SetTimeouts((uint)ReadTimeout, (uint)WriteTimeout);
            }
        }

        /// <summary>
        /// Opens the adapter by serial number and sets its speed and timeouts; an adapter that is
        /// not plugged in throws DeviceNotFoundException.
        /// </summary>
        protected override void Connect()
        {
            lock (_driver_lock_)
            {
                lastError = ftdi.OpenBySerialNumber(DeviceIdentifier);
                if (lastError == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    lastError = ftdi.SetBaudRate((uint)BaudRate);
                }
                if (lastError == FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    lastError = ftdi.SetTimeouts((uint)ReadTimeout, (uint)WriteTimeout);
                }
                connected = lastError == FTD2XX_NET.FTDI.FT_STATUS.FT_OK;
                if (!connected)
                {
                    ftdi.Close();
                    throw new DeviceNotFoundException(string.Format("FTDI device {0}: {1}", DeviceIdentifier, lastError));
                }
            }
        }

        protected override void Disconnect()
        {
            connected = false;
            ftdi.Close();
        }

        public override bool SendBytes(byte[] array, int offset, int length)
        {
            // The driver writes from the start of the buffer, so the slice is copied out.
            var transmitBuf = new byte[length];
            Array.Copy(array, offset, transmitBuf, 0, length);
            uint written = 0;
            lastError = ftdi.Write(transmitBuf, length, ref written);
            bool ok = lastError == FTD2XX_NET.FTDI.FT_STATUS.FT_OK && written == length;
            StateProperty.SetReset(IOStateLevels.WARNING, InteractiveStreamStates.WRITING, LastError, !ok);
            return ok;
        }

        /// <summary>
        /// Waits up to ReadTimeout for a first byte, then takes what else has arrived; null when
        /// nothing came.
        /// </summary>
        public override byte[] RecvBytes()
        {
            var data = new byte[1];
            uint read = 0;
            uint available = 0;
            lastError = ftdi.Read(data, 1, ref read);
            if (lastError == FTD2XX_NET.FTDI.FT_STATUS.FT_OK && read == 1)
            {
                lastError = ftdi.GetRxBytesAvailable(ref available);
            }
            if (lastError == FTD2XX_NET.FTDI.FT_STATUS.FT_OK && available > 0)
            {
                var rest = new byte[available];
                lastError = ftdi.Read(rest, available, ref available);
                Array.Resize(ref data, 1 + (int)available);
                Array.Copy(rest, 0, data, 1, available);
            }
            StateProperty.SetReset(IOStateLevels.WARNING, InteractiveStreamStates.READING, LastError, lastError != FTD2XX_NET.FTDI.FT_STATUS.FT_OK);
            return lastError == FTD2XX_NET.FTDI.FT_STATUS.FT_OK && read == 1 ? data : null;
        }

        public override void Flush()
        {
            lastError = ftdi.Purge(FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_RX | FTD2XX_NET.FTDI.FT_PURGE.FT_PURGE_TX);
        }

        public override string LastError
        {
            get { return lastError.ToString(); }
        }

        /// <summary>
        /// One full-speed USB bulk packet.
        /// </summary>
        public override int PreferredPacketSize
        {
            get { return 64; }
        }

        public override bool SupportsMultipleDevices
        {
            get { return false; }
        }

        public override string Manufacturer
        {
            get { return "FTDI"; }
        }

        public override string ProductDesignation
        {
            get { return "FTD2XX USB serial"; }
        }

        public override ToolStripItem[] MenuItems
        {
            get { return null; }
        }
    }
}
