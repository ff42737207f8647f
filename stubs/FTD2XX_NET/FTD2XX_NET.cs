// Stand-in for FTDI's managed wrapper FTD2XX_NET.dll and the FT232R USB-serial chips it drives,
// which no package registry here serves: only the members this project calls. No driver and no
// real chip is used.
//
// Simulated chips: the environment variable FTD2XX_SIMULATED_DEVICES lists the chips plugged in as
// "serial:description" pairs separated by ';', e.g. "FT1A2B3C:FT232R USB UART;FT4D5E6F:IC CUB233.205".
// Nothing is plugged in while it is unset or empty. It is read again at every call that looks for
// a chip, so adding a pair plugs a chip in and removing it unplugs it. Each chip is an FT232R whose
// EEPROM is kept in memory for the life of the process, under the serial its pair names (its
// factory serial): EEPROM contents survive unplugging, and a chip shows what its EEPROM says
// (serial number, description) each time it enumerates: when plugged in and after CyclePort.
// A chip takes what is written to it but nothing stands behind it: every read waits for the read
// timeout and ends with nothing received, as with an unplugged cable.

using System;
using System.Collections.Generic;
using System.Threading;

namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS { FT_OK = 0, FT_DEVICE_NOT_FOUND = 2, FT_DEVICE_NOT_OPENED = 3 }

        public enum FT_DEVICE { FT_DEVICE_232R = 5 }

        public class FT_PURGE
        {
            public const byte FT_PURGE_RX = 0x01;
            public const byte FT_PURGE_TX = 0x02;
        }

        public class FT_DEVICE_INFO_NODE
        {
            public FT_DEVICE Type;
            public uint LocId;
            public string SerialNumber;
            public string Description;
        }

        public class FT_EEPROM_DATA
        {
            public string Manufacturer = "FTDI";
            public string Description = "FT232R USB UART";
            public string SerialNumber = "";
        }

        public class FT232R_EEPROM_STRUCTURE : FT_EEPROM_DATA
        {
            public bool InvertDTR;
            public bool RIsD2XX;
        }

        /// <summary>
        /// The real driver throws it for an FT232R EEPROM call on a chip of another type; every
        /// simulated chip is an FT232R.
        /// </summary>
        public class FT_EXCEPTION : Exception
        {
            public FT_EXCEPTION(string message) : base(message) { }
        }

        private class Chip
        {
            public uint LocId;
            public bool Plugged;
            public FT232R_EEPROM_STRUCTURE Eeprom = new FT232R_EEPROM_STRUCTURE();
            // What the chip showed on USB when it last enumerated
            public string Serial, Description;

            public void Enumerate()
            {
                Serial = Eeprom.SerialNumber;
                Description = Eeprom.Description;
            }
        }

        private static readonly Dictionary<string, Chip> chips = new Dictionary<string, Chip>();
        private Chip open;
        private uint readTimeout;

        /// <summary>
        /// The chips plugged in now, in the order the variable names them.
        /// </summary>
        private static List<Chip> Plugged()
        {
            var plugged = new List<Chip>();
            string spec = Environment.GetEnvironmentVariable("FTD2XX_SIMULATED_DEVICES") ?? "";
            lock (chips)
            {
                foreach (string pair in spec.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] p = pair.Split(new[] { ':' }, 2);
                    Chip chip;
                    if (!chips.TryGetValue(p[0], out chip))
                    {
                        chip = new Chip { LocId = (uint)(0x1001 + chips.Count) };
                        chip.Eeprom.SerialNumber = p[0];
                        chip.Eeprom.Description = p.Length > 1 ? p[1] : chip.Eeprom.Description;
                        chips.Add(p[0], chip);
                    }
                    plugged.Add(chip);
                }
                foreach (Chip chip in chips.Values)
                {
                    if (plugged.Contains(chip) && !chip.Plugged)
                    {
                        chip.Enumerate();
                    }
                    chip.Plugged = plugged.Contains(chip);
                }
            }
            return plugged;
        }

        private static void Copy(FT232R_EEPROM_STRUCTURE from, FT232R_EEPROM_STRUCTURE to)
        {
            to.Manufacturer = from.Manufacturer;
            to.Description = from.Description;
            to.SerialNumber = from.SerialNumber;
            to.InvertDTR = from.InvertDTR;
            to.RIsD2XX = from.RIsD2XX;
        }

        private FT_STATUS Open(Predicate<Chip> match)
        {
            open = Plugged().Find(match);
            return open == null ? FT_STATUS.FT_DEVICE_NOT_FOUND : FT_STATUS.FT_OK;
        }

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)Plugged().Count;
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Fills as many entries as the list holds; a chip plugged in since the count was taken
        /// is left out.
        /// </summary>
        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            List<Chip> plugged = Plugged();
            for (int i = 0; i < plugged.Count && i < devicelist.Length; i++)
            {
                devicelist[i] = new FT_DEVICE_INFO_NODE { Type = FT_DEVICE.FT_DEVICE_232R, LocId = plugged[i].LocId, SerialNumber = plugged[i].Serial, Description = plugged[i].Description };
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            return Open(c => c.Serial == serialnumber);
        }

        public FT_STATUS OpenByLocation(uint location)
        {
            return Open(c => c.LocId == location);
        }

        public FT_STATUS ReadFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r)
        {
            if (open == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            lock (chips)
            {
                Copy(open.Eeprom, ee232r);
            }
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// Takes effect on USB at the next enumeration (CyclePort or plugging in again).
        /// </summary>
        public FT_STATUS WriteFT232REEPROM(FT232R_EEPROM_STRUCTURE ee232r)
        {
            if (open == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            lock (chips)
            {
                Copy(ee232r, open.Eeprom);
            }
            return FT_STATUS.FT_OK;
        }

        /// <summary>
        /// The chip enumerates again with what its EEPROM holds; the handle is then no longer open.
        /// </summary>
        public FT_STATUS CyclePort()
        {
            if (open == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            lock (chips)
            {
                open.Enumerate();
            }
            open = null;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetSerialNumber(out string SerialNumber)
        {
            SerialNumber = open == null ? "" : open.Serial;
            return Opened;
        }

        private FT_STATUS Opened
        {
            get { return open == null ? FT_STATUS.FT_DEVICE_NOT_OPENED : FT_STATUS.FT_OK; }
        }

        public FT_STATUS SetBaudRate(uint BaudRate)
        {
            return Opened;
        }

        /// <summary>
        /// In milliseconds; 0, the driver's default, waits for ever.
        /// </summary>
        public FT_STATUS SetTimeouts(uint ReadTimeout, uint WriteTimeout)
        {
            readTimeout = ReadTimeout;
            return Opened;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = open == null ? 0 : (uint)numBytesToWrite;
            return Opened;
        }

        /// <summary>
        /// No data ever comes: the read ends at its timeout with nothing read.
        /// </summary>
        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            if (open == null)
            {
                return FT_STATUS.FT_DEVICE_NOT_OPENED;
            }
            Thread.Sleep(readTimeout == 0 ? Timeout.Infinite : (int)readTimeout);
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetRxBytesAvailable(ref uint RxQueue)
        {
            RxQueue = 0;
            return Opened;
        }

        /// <summary>
        /// Drops the data waiting in the queues named by FT_PURGE bits; none ever waits.
        /// </summary>
        public FT_STATUS Purge(uint purgemask)
        {
            return Opened;
        }

        public FT_STATUS Close()
        {
            open = null;
            return FT_STATUS.FT_OK;
        }
    }
}
