// Stand-in for LibUsbDotNet.dll (LibUsbDotNet 2.2, a managed libusb wrapper) and the USB devices it
// reaches, which no package registry here serves: only the members this project calls. No USB
// stack is touched.
//
// Simulated devices: the environment variable LIBUSB_SIMULATED_DEVICES lists the devices plugged in
// as "vid:pid:name:symbolic" entries separated by ';', vid and pid in hexadecimal, e.g.
// "2824:0601:CUBIX V1:usb-2824-0601-1". Nothing is plugged in while it is unset or empty; it is
// read again at each enumeration and each Open. Each device has configuration 1 with interface 0
// and the bulk endpoints 0x81 (in) and 0x01 (out). It takes what is written to it but nothing
// stands behind it: every read waits for its timeout and ends with IoTimedOut, as with an
// unplugged cable.

using System;
using System.Collections.Generic;
using System.Threading;
using LibUsbDotNet.Main;

namespace LibUsbDotNet.Main
{
    public enum ErrorCode { None, IoTimedOut, IoCancelled, DeviceNotOpen }

    public enum ReadEndpointID : byte { Ep01 = 0x81 }

    public enum WriteEndpointID : byte { Ep01 = 0x01 }

    public class UsbRegistry
    {
        public int Vid { get; internal set; }
        public int Pid { get; internal set; }
        public string Name { get; internal set; }
        public string SymbolicName { get; internal set; }

        /// <summary>
        /// False when the device has been unplugged since it was listed.
        /// </summary>
        public bool Open(out UsbDevice usbDevice)
        {
            usbDevice = null;
            foreach (UsbRegistry plugged in UsbDevice.AllLibUsbDevices)
            {
                if (plugged.SymbolicName == SymbolicName)
                {
                    usbDevice = new UsbDevice(this);
                    break;
                }
            }
            return usbDevice != null;
        }
    }

    public class UsbRegDeviceList : List<UsbRegistry>
    {
    }
}

namespace LibUsbDotNet
{
    public interface IUsbDevice
    {
        bool ResetDevice();
        bool SetConfiguration(byte config);
        bool ClaimInterface(int interfaceID);
        bool ReleaseInterface(int interfaceID);
    }

    public class UsbDevice : IUsbDevice
    {
        private byte configuration;
        private readonly List<int> claimed = new List<int>();

        internal UsbDevice(UsbRegistry registry)
        {
            UsbRegistryInfo = registry;
            IsOpen = true;
        }

        public static UsbRegDeviceList AllLibUsbDevices
        {
            get
            {
                var list = new UsbRegDeviceList();
                string spec = Environment.GetEnvironmentVariable("LIBUSB_SIMULATED_DEVICES") ?? "";
                foreach (string entry in spec.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] p = entry.Split(new[] { ':' }, 4);
                    list.Add(new UsbRegistry { Vid = Convert.ToInt32(p[0], 16), Pid = Convert.ToInt32(p[1], 16), Name = p[2], SymbolicName = p[3] });
                }
                return list;
            }
        }

        /// <summary>
        /// Frees the library for the process; the stand-in holds nothing to free.
        /// </summary>
        public static void Exit()
        {
        }

        public UsbRegistry UsbRegistryInfo { get; private set; }

        public bool IsOpen { get; private set; }

        public bool Close()
        {
            claimed.Clear();
            IsOpen = false;
            return true;
        }

        /// <summary>
        /// The device enumerates again, which ends this handle.
        /// </summary>
        public bool ResetDevice()
        {
            return IsOpen && Close();
        }

        public bool SetConfiguration(byte config)
        {
            configuration = config;
            return IsOpen && config == 1;
        }

        public bool ClaimInterface(int interfaceID)
        {
            if (!IsOpen || configuration != 1 || interfaceID != 0)
            {
                return false;
            }
            claimed.Add(interfaceID);
            return true;
        }

        public bool ReleaseInterface(int interfaceID)
        {
            return claimed.Remove(interfaceID);
        }

        public UsbEndpointReader OpenEndpointReader(ReadEndpointID readEndpointID)
        {
            return new UsbEndpointReader(this);
        }

        public UsbEndpointWriter OpenEndpointWriter(WriteEndpointID writeEndpointID)
        {
            return new UsbEndpointWriter(this);
        }
    }

    public class UsbEndpointReader
    {
        private readonly UsbDevice device;
        private bool aborted;

        internal UsbEndpointReader(UsbDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// No data ever comes: the read ends at its timeout (0 waits for ever, as in libusb), or
        /// earlier when aborted.
        /// </summary>
        public ErrorCode Read(byte[] buffer, int timeout, out int transferLength)
        {
            transferLength = 0;
            if (!device.IsOpen)
            {
                return ErrorCode.DeviceNotOpen;
            }
            lock (this)
            {
                aborted = false;
                Monitor.Wait(this, timeout == 0 ? Timeout.Infinite : timeout);
                return aborted ? ErrorCode.IoCancelled : ErrorCode.IoTimedOut;
            }
        }

        /// <summary>
        /// Drops data waiting in the endpoint; none ever waits.
        /// </summary>
        public bool ReadFlush()
        {
            return device.IsOpen;
        }

        public bool Abort()
        {
            lock (this)
            {
                aborted = true;
                Monitor.PulseAll(this);
            }
            return true;
        }
    }

    public class UsbEndpointWriter
    {
        private readonly UsbDevice device;

        internal UsbEndpointWriter(UsbDevice device)
        {
            this.device = device;
        }

        public ErrorCode Write(byte[] buffer, int timeout, out int transferLength)
        {
            transferLength = device.IsOpen ? buffer.Length : 0;
            return device.IsOpen ? ErrorCode.None : ErrorCode.DeviceNotOpen;
        }

        /// <summary>
        /// Waits until written data has left; it leaves at once.
        /// </summary>
        public bool Flush()
        {
            return device.IsOpen;
        }
    }
}
