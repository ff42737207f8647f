/*
 * Exposes a LibUsbDotNet USB device as an InteractiveStream that exchanges byte packets over one
 * bulk read endpoint and one write endpoint. ListDevices produces symbolic names, and Connect
 * opens the device whose symbolic name equals DeviceIdentifier. For a whole device, Connect also
 * selects the configuration and claims the interface, then opens the reader and writer. Flush,
 * RecvBytes and SendBytes use that reader and writer, so Connect must run before them. Transfers
 * record the last error name and update the READING or WRITING state. Recover tears the connection
 * down and reconnects, and FinalizeMaster shuts the library down once for the whole process.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using LibUsbDotNet;
using LibUsbDotNet.Main;

namespace DrareNo.SETLINE2.Devices
{
    public class LIBUSB1_Device : InteractiveStream
    {
         public override string LastError
        {
            get { return lastError.ToString(); }

        }
        
        /// <summary>
        /// Holds the name of the last ErrorCode, or of the exception type thrown in SendBytes, and
        /// LastError returns it unchanged.
        /// </summary>
        private string lastError = ErrorCode.None.ToString();
        private UsbDevice usbDevice = null;

        private bool connected = false;
        private UsbEndpointReader reader = null;
        private UsbEndpointWriter writer = null;

        /// <summary>
        /// Connect opens these endpoints, so changes through ReadEndpoint or WriteEndpoint only
        /// take effect on the next Connect.
        /// </summary>
        private ReadEndpointID readEndPoint = ReadEndpointID.Ep01; // 0x81
        private WriteEndpointID writeEndPoint = WriteEndpointID.Ep01; // 0x01
        /// <summary>
        /// Used only when the opened device is a whole device; protected so subclasses can choose
        /// another configuration or interface.
        /// </summary>
        protected byte usbConfiguration = 1;
        protected int usbInterface = 0;

        /// <summary>
        /// Static so the flag and lock are shared by every instance, because UsbDevice.Exit shuts
        /// down the library globally.
        /// </summary>
        private static bool exitCalled = false;
        private static object _exit_lock_ = new object();

        /// <summary>
        /// Returns the symbolic names of all devices whose VID and PID both match. A null or empty
        /// pattern disables the name filter; otherwise Regex.IsMatch needs a match anywhere in
        /// Name, since it is not anchored. The returned names are the values Connect compares with
        /// DeviceIdentifier.
        /// </summary>
        public static List<string> ListDevices(int vid, int pid, string pattern)
        {
            var result = new List<string>();

            UsbRegDeviceList DevList = UsbDevice.AllLibUsbDevices;

            /* Loop device list and list device paths. */
            foreach (UsbRegistry usbRegistry in DevList)
            {
                if (usbRegistry.Vid == vid && usbRegistry.Pid == pid) 
                {
                    if (!string.IsNullOrEmpty(pattern))
                    {
                        if (!Regex.IsMatch(usbRegistry.Name, pattern)) continue;
                    }
                    result.Add(usbRegistry.SymbolicName);
                }
            }
            return result;
        }

        public LIBUSB1_Device()
            : base()
        {
        }

        public override void Flush()
        {
            reader.ReadFlush();
            writer.Flush();
        }

        public int WriteEndpoint
        {
            get { return (int)writeEndPoint; }
            // The byte cast keeps only the low eight bits, so 0x181 becomes endpoint 0x81.
            set { writeEndPoint = (WriteEndpointID)(byte)value; }
        }

        public int ReadEndpoint
        {
            get { return (int)readEndPoint; }
            set { readEndPoint = (ReadEndpointID)(byte)value; }
        }

        public int PID
        {
            // Reads from the open device, so it needs Connect to have succeeded and not been
            // undone by Disconnect or Recover.
            get { return usbDevice.UsbRegistryInfo.Pid; }
        }

        public int VID
        {
            get { return usbDevice.UsbRegistryInfo.Vid; }
        }

        /// <summary>
        /// Reused by every read; its 1024 bytes cap one transfer and match PreferredPacketSize.
        /// </summary>
        private readonly byte[] readBuffer = new byte[1024];
        public override byte[] RecvBytes()
        {
            try
            {
                int bytesRead = 0;
                var ec = reader.Read(readBuffer, ReadTimeout, out bytesRead);
                lastError = ec.ToString();
                // A library error yields null instead of an exception; only thrown exceptions
                // propagate.
                if (ec != ErrorCode.None)
                {
                    StateProperty.Set(IOStateLevels.Warning, InteractiveStreamStates.READING, LastError);
                    return null;
                }
                // Copies out just the bytes received, e.g. 10 of 1024, so the next read cannot
                // overwrite data already returned.
                var data = new Byte[bytesRead];
                Array.Copy(readBuffer, data, bytesRead);
                StateProperty.Reset(InteractiveStreamStates.READING);
                return data;
            }
            catch (Exception ex)
            {
                StateProperty.Set(IOStateLevels.Warning, InteractiveStreamStates.READING, ex.Message);
                throw;
            }
        }

        public override bool SendBytes(byte[] array, int offset, int length)
        {
            try
            {
                int bytesWritten;

                // The writer takes a whole array, so the requested slice is copied first: offset 4
                // and length 8 send array[4..11].
                var transmitBuf = new byte[length];
                Array.Copy(array, offset, transmitBuf, 0, length);
                var ec = writer.Write(transmitBuf, WriteTimeout, out bytesWritten);
                lastError = ec.ToString();
                StateProperty.Reset(InteractiveStreamStates.WRITING);
                // False reports a library error code; LastError then names it.
                return ec == ErrorCode.None;
            }
            catch (Exception ex)
            {
                lastError = ex.GetType().Name;
                StateProperty.Set(IOStateLevels.Warning, InteractiveStreamStates.WRITING, ex.Message);
                throw;
            }
        }

        public override int PreferredPacketSize
        {
            get { return 1024; }
        }

        /// <summary>
        /// Ruesetzt in den Normalzustand. Achtung LIBUSB1 ist etwas hart dabei sollten danach neu verbinden
        /// </summary>
        public override void Recover()
        {
          // The pending read is aborted before reset or close so no transfer is left running on a
          // released handle. Connect then runs even if no device was open, and throws
          // DeviceNotFoundException if no device with DeviceIdentifier is listed.
          if (usbDevice != null)
            {
                reader.Abort();
                reader.ReadFlush();
                var wholeUsbDevice = usbDevice as IUsbDevice;
                if (wholeUsbDevice != null)
                {
                    wholeUsbDevice.ResetDevice();
                }
                else
                {
                    usbDevice.Close();
                }
                usbDevice = null;
                connected = false;
            }
            System.Threading.Thread.Sleep(RecoveryTime);
            Connect();
        }

        protected override void Disconnect()
        {
            if (usbDevice != null)
            {
                // A device that is present but not open is simply dropped; only an open device is
                // released and closed.
                if (usbDevice.IsOpen)
                {
                    var wholeUsbDevice = usbDevice as IUsbDevice;
                    if (!ReferenceEquals(wholeUsbDevice, null))
                    {
                        wholeUsbDevice.ReleaseInterface(0);
                    }

                    reader.Abort();
                    reader.ReadFlush();
                    // Free usb resources.
                    usbDevice.Close();

                }
                usbDevice = null;
            }
            connected = false;
        }

        protected override void Connect()
        {
            bool found = false;
            // The first registry entry with a matching symbolic name is opened. If it is found but
            // Open fails, connected stays false and no exception is thrown, so the reader and
            // writer are not replaced.
            connected = false;
            // Find and open the usb device.
            foreach (UsbRegistry usbRegistry in UsbDevice.AllLibUsbDevices)
            {
                if (usbRegistry.SymbolicName != DeviceIdentifier) continue;

                found = true;
                connected = usbRegistry.Open(out usbDevice);
                break;
            }

            if (!found)
            {
                throw new DeviceNotFoundException();
            }

            // If the device is open and ready
            if (connected)
            {
                // If this is a "whole" usb device (libusb-win32, linux libusb)

                    // it exposes an IUsbDevice interface. If not (WinUSB) the

                    // 'wholeUsbDevice' variable will be null indicating this is

                    // an interface of a device.

                    var wholeUsbDevice = usbDevice as IUsbDevice;
                    if (!ReferenceEquals(wholeUsbDevice, null))
                    {
                        // This is a "whole" USB device. Before it can be used, 

                        // the desired configuration and interface must be selected.



                        // Select the configuration

                        wholeUsbDevice.SetConfiguration(usbConfiguration);

                        // Claim the interface

                        wholeUsbDevice.ClaimInterface(usbInterface);
                    }

                // open read end point

                reader = usbDevice.OpenEndpointReader(readEndPoint);
                // Discards anything queued before the connection so the first RecvBytes sees only
                // new data.
                reader.ReadFlush();
                // open write end point
                writer = usbDevice.OpenEndpointWriter(writeEndPoint);
            }
        }

        public override string Manufacturer
        {
            get { return "http://sourceforge.net/projects/libusbdotnet/";}
        }

        public override string ProductDesignation
        {
            get { return "LibUsbDotNet 2.2.8.104"; }
        }

        public override System.Windows.Forms.ToolStripItem[] MenuItems
        {
            get { return null; }
        }

        public override bool SupportsMultipleDevices
        {
            get { return false; }
        }

        public override void FinalizeMaster()
        {
            // The lock and flag let any number of instances or threads call this while Exit runs
            // at most once.
            lock (_exit_lock_)
            {
                if (!exitCalled)
                {
                    UsbDevice.Exit();
                    exitCalled = true;
                }
            }
        }
    }
}
