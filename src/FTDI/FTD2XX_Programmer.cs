/*
 * Reads and rewrites the EEPROM of an FT232R device, found by serial number through the FTD2XX_NET
 * wrapper. Both paths first enumerate the attached devices, pick the first entry whose serial
 * matches, and open the device by that serial. Read waits up to about a minute for the device to
 * appear and holds a shared driver lock while it works. Once the device is open, Read closes it on
 * every path. Write cycles the port after writing, reopens the device by USB location, and hands
 * the reported serial back through its ref parameter.
 */
using System;
using System.Threading;
using DrareNo.SETLINE2;
using FTD2XX_NET;

namespace FTDI
{
    public static class FTD2XX_Programmer
    {
         /// <summary>
         /// Linear scan that returns the first matching position, or -1. Null slots are skipped.
         /// String.Compare here is case-sensitive.
         /// </summary>
         private static int IndexOf(string serialNumber, FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList)
        {
            for (int i = 0; i < ftdiDeviceList.Length; i++)
            {
                FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE device = ftdiDeviceList[i];
                if (device != null)
                {
                    if (String.Compare(device.SerialNumber, serialNumber) == 0)
                    {
                        return i;
                    }
                }

            }
            return -1;
        }
        /// <summary>
        /// Most failures return false rather than throwing. Only an FT_EXCEPTION raised during the
        /// EEPROM write escapes, wrapped in an Exception.
        /// </summary>
        public static bool Write(ref string serialNumber, FTD2XX_NET.FTDI.FT_EEPROM_DATA myEEData)
        {
            uint numDevs = 0;
            FTD2XX_NET.FTDI.FT_STATUS ftStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;
            FTD2XX_NET.FTDI myFtdiDevice = new FTD2XX_NET.FTDI();
            int selectedIndex = 0;

            ftStatus = myFtdiDevice.GetNumberOfDevices(ref numDevs);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }
            if (numDevs == 0)
            {
                return false;
            }
            // The array is sized from the count just read, and GetDeviceList fills it in
            // enumeration order.
            FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[numDevs];
            ftStatus = myFtdiDevice.GetDeviceList(ftdiDeviceList);

            selectedIndex = IndexOf(serialNumber, ftdiDeviceList);

            if (selectedIndex == -1)
            {
                return false;
            }

            ftStatus = myFtdiDevice.OpenBySerialNumber(ftdiDeviceList[selectedIndex].SerialNumber);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }

            try
            {
                // Only an FT232R structure is written. For any other type nothing is written, yet
                // the port is still cycled and reopened, and true can be returned.
                if (myEEData is FTD2XX_NET.FTDI.FT232R_EEPROM_STRUCTURE)
                {
                    FTD2XX_NET.FTDI.FT232R_EEPROM_STRUCTURE eeData = (FTD2XX_NET.FTDI.FT232R_EEPROM_STRUCTURE)myEEData;
                    try
                    {
                        ftStatus = myFtdiDevice.WriteFT232REEPROM(eeData);
                    }
                    catch (FTD2XX_NET.FTDI.FT_EXCEPTION e)
                    {
                        throw new Exception("FT_EXCEPTION", e);
                    }

                    if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                    {
                        return false;
                    }
                }
            }
            finally
            {
                // The finally block runs on the false return and on the wrapped exception too, so
                // the port is cycled whenever the device was opened. The device then drops off the
                // bus and re-enumerates, which is why it must be reopened below.
                myFtdiDevice.CyclePort();
            }

            // The device is reopened by its USB location rather than its serial, because the
            // serial may have just changed. Like Read, this polls once a second for up to 60 tries
            // and returns false if the device does not come back.
            int reopenCount = 0;
            // Each pass sleeps before trying. If the device answers on the third try, the loop
            // exits after about 3 s; after the 60th failure, reopenCount reaches 60 and the loop
            // ends with ftStatus still not FT_OK.
            do
            {
                System.Threading.Thread.Sleep(1000);
                // LocId comes from the list captured before the cycle. This address stays valid as
                // long as the device stays on the same port.
                ftStatus = myFtdiDevice.OpenByLocation(ftdiDeviceList[selectedIndex].LocId);
            } while (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK && ++reopenCount < 60);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return false;
            }



            // read out the serial number
            myFtdiDevice.GetSerialNumber(out serialNumber);


            // By this point, the caller's serialNumber holds whatever the reopened device reports.
            myFtdiDevice.Close();
            return true;
        }

         /// <summary>
         /// Same enumeration as Write, but it never opens the device. It returns the matching node,
         /// or null when nothing is attached, the count fails, or no serial matches.
         /// </summary>
         private static FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE FindDevice(string serialNumber)
        {
            uint numDevs = 0;
            FTD2XX_NET.FTDI.FT_STATUS ftStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;
            FTD2XX_NET.FTDI myFtdiDevice = new FTD2XX_NET.FTDI();
            int selectedIndex = 0;

            ftStatus = myFtdiDevice.GetNumberOfDevices(ref numDevs);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return null;
            }
            if (numDevs == 0)
            {
                return null;
            }
            FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[] ftdiDeviceList = new FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE[numDevs];
            ftStatus = myFtdiDevice.GetDeviceList(ftdiDeviceList);

            selectedIndex = IndexOf(serialNumber, ftdiDeviceList);

            if (selectedIndex == -1)
            {
                return null;
            }

            return ftdiDeviceList[selectedIndex];
        }
        public static FTD2XX_NET.FTDI.FT_EEPROM_DATA Read(string serialNumber)
        {
            // Any other code locking the same object in DrareNo.SETLINE2.Devices.FTDI_FTD2XX waits
            // until the read has finished.
            lock (DrareNo.SETLINE2.Devices.FTDI_FTD2XX._driver_lock_)
            {

            FTD2XX_NET.FTDI.FT_DEVICE_INFO_NODE ftdiDeviceNode = null;
            FTD2XX_NET.FTDI myFtdiDevice = new FTD2XX_NET.FTDI();
            FTD2XX_NET.FTDI.FT_STATUS ftStatus = FTD2XX_NET.FTDI.FT_STATUS.FT_OK;

            int retryCount = 0;
            // Retries up to 60 times, one second apart. A device that appears 5 s into the loop is
            // found on the sixth call to FindDevice, and after 60 misses about a minute has
            // passed.
            for (; retryCount < 60; retryCount++)
            {
                ftdiDeviceNode = FindDevice(serialNumber);
                if (ftdiDeviceNode != null)
                {
                    break;
                }
                Thread.Sleep(1000);
            }

            if(ftdiDeviceNode == null)
            {
                // A device that never appears throws, while a failure to open or read it returns
                // null.
                throw new ArgumentException("cannot find ftdi device with serial = " + serialNumber);
            }

            ftStatus = myFtdiDevice.OpenBySerialNumber(ftdiDeviceNode.SerialNumber);
            if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
            {
                return null;
            }

            try
            {

                // Get device type
                FTD2XX_NET.FTDI.FT_DEVICE ftType = ftdiDeviceNode.Type;

                // The type comes from the enumeration node and is not queried from the open
                // handle. Any non-FT232R device throws UnsupportedDeviceException, and the finally
                // block still closes it.
                if (ftType != FTD2XX_NET.FTDI.FT_DEVICE.FT_DEVICE_232R)
                {
                    throw new UnsupportedDeviceException();
                }

                FTD2XX_NET.FTDI.FT232R_EEPROM_STRUCTURE eeData = new FTD2XX_NET.FTDI.FT232R_EEPROM_STRUCTURE();

                // Read EEPROM
                try
                {
                    ftStatus = myFtdiDevice.ReadFT232REEPROM(eeData);
                }
                catch (FTD2XX_NET.FTDI.FT_EXCEPTION e)
                {
                    throw new Exception("FT_EXCEPTION occured", e);
                }

                if (ftStatus != FTD2XX_NET.FTDI.FT_STATUS.FT_OK)
                {
                    return null;
                }

                // The result is typed as the base FT_EEPROM_DATA but remains an
                // FT232R_EEPROM_STRUCTURE, so Write's type check accepts it when it is passed
                // back.
                return eeData;
            }
            finally
            {
                myFtdiDevice.Close();
            }


            }
        }
    }
}
