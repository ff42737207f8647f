/*
 * Declares managed entry points into the native FTD2XX.dll driver, and the numeric values that are
 * passed to them or returned by them. Every extern returns an FT_STATUS, and a failure comes back
 * as a status rather than an exception, so a caller has to compare each result with FT_OK. A
 * device is opened with FT_Open or FT_OpenEx, which write a UInt32 handle through their ref
 * parameter. That handle is then passed to each configuration, read, write and purge call until
 * FT_Close releases it.
 */
using System;
using System.Runtime.InteropServices;
using DrareNo.SETLINE2;

namespace FTDI
{
    /// <summary>
    /// Holds only static externs, constants and the status enum; there is no instance state, so
    /// nothing here needs an object.
    /// </summary>
    public class FTD2XX_Driver
    {
        /// <summary>
        /// Members after FT_OK are numbered implicitly, so FT_INVALID_HANDLE is 1,
        /// FT_DEVICE_NOT_FOUND is 2, and so on up to FT_OTHER_ERROR at 17. The native return value
        /// is read by position, so inserting or reordering a member would change which status each
        /// number maps to.
        /// </summary>
        public enum FT_STATUS
        {
            FT_OK = 0,
            FT_INVALID_HANDLE,
            FT_DEVICE_NOT_FOUND,
            FT_DEVICE_NOT_OPENED,
            FT_IO_ERROR,
            FT_INSUFFICIENT_RESOURCES,
            FT_INVALID_PARAMETER,
            FT_INVALID_BAUD_RATE,
            FT_DEVICE_NOT_OPENED_FOR_ERASE,
            FT_DEVICE_NOT_OPENED_FOR_WRITE,
            FT_FAILED_TO_WRITE_DEVICE,
            FT_EEPROM_READ_FAILED,
            FT_EEPROM_WRITE_FAILED,
            FT_EEPROM_ERASE_FAILED,
            FT_EEPROM_NOT_PRESENT,
            FT_EEPROM_NOT_PROGRAMMED,
            FT_INVALID_ARGS,
            FT_OTHER_ERROR
        };

        // Baud Rates
        public const UInt32 FT_BAUD_300 = 300;
        public const UInt32 FT_BAUD_600 = 600;
        public const UInt32 FT_BAUD_1200 = 1200;
        public const UInt32 FT_BAUD_2400 = 2400;
        public const UInt32 FT_BAUD_4800 = 4800;
        public const UInt32 FT_BAUD_9600 = 9600;
        public const UInt32 FT_BAUD_14400 = 14400;
        public const UInt32 FT_BAUD_19200 = 19200;
        public const UInt32 FT_BAUD_38400 = 38400;
        public const UInt32 FT_BAUD_57600 = 57600;
        public const UInt32 FT_BAUD_115200 = 115200;
        public const UInt32 FT_BAUD_230400 = 230400;
        public const UInt32 FT_BAUD_460800 = 460800;
        /// <summary>
        /// Each value is the rate in bits per second itself. FT_SetBaudRate takes any UInt32, and
        /// these names only cover common rates.
        /// </summary>
        public const UInt32 FT_BAUD_921600 = 921600;

        // FT_ListDevices flags (used in conjunction with FT_ListDevices)
        public const UInt32 FT_LIST_NUMBER_ONLY = 0x80000000;
        /// <summary>
        /// Each list flag is a separate bit: bit 31, bit 30 and bit 29.
        /// </summary>
        public const UInt32 FT_LIST_BY_INDEX = 0x40000000;
        public const UInt32 FT_LIST_ALL = 0x20000000;

        // FT_OpenEx Flags (used in conjunction with FT_OpenEx
        public const UInt32 FT_OPEN_BY_SERIAL_NUMBER = 0x00000001;
        /// <summary>
        /// The chosen flag tells FT_OpenEx whether the string behind pvArg1 is a serial number or a
        /// description.
        /// </summary>
        public const UInt32 FT_OPEN_BY_DESCRIPTION = 0x00000002;

        // Word Lengths
        public const byte FT_BITS_8 = (byte)8;

        // Stop Bits
        public const byte FT_STOP_BITS_1 = (byte)0;

        // Parity
        public const byte FT_PARITY_NONE = (byte)0;

        // Purge rx and tx buffers
        public const byte FT_PURGE_RX = 1;
        /// <summary>
        /// The purge values are separate bits, so FT_PURGE_RX | FT_PURGE_TX gives 3, which clears
        /// both buffers in one FT_Purge call.
        /// </summary>
        public const byte FT_PURGE_TX = 2;

        /// <summary>
        /// Both arguments are raw pointers to storage the caller provides. That storage must stay
        /// fixed in memory for the duration of the call.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe FTD2XX_Driver.FT_STATUS FT_ListDevices(void* pvArg1, void* pvArg2, UInt32 dwFlags);

        /// <summary>
        /// This overload passes its first argument by value, so an index can go straight in when
        /// FT_LIST_BY_INDEX is set.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe FTD2XX_Driver.FT_STATUS FT_ListDevices(UInt32 pvArg1, void* @pvArg2, UInt32 dwFlags);

        /// <summary>
        /// The handle written into ftHandle is meaningful only when FT_OK is returned.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_Open(UInt32 uiPort, ref UInt32 ftHandle);

        /// <summary>
        /// pvArg1 points to the serial number or description selected by dwFlags, and the string
        /// must stay fixed for the call.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe FTD2XX_Driver.FT_STATUS FT_OpenEx(void* pvArg1, UInt32 dwFlags, ref UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_Close(UInt32 ftHandle);

        /// <summary>
        /// lpBuffer must point to pinned memory holding at least dwBytesToRead bytes. The count
        /// actually read comes back through lpdwBytesReturned and can be smaller than requested.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe FTD2XX_Driver.FT_STATUS FT_Read(UInt32 ftHandle, void* lpBuffer, UInt32 dwBytesToRead, ref UInt32 lpdwBytesReturned);

        /// <summary>
        /// As with FT_Read, the buffer must be pinned for the call, and lpdwBytesWritten reports
        /// how many bytes were accepted.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern unsafe FTD2XX_Driver.FT_STATUS FT_Write(UInt32 ftHandle, void* lpBuffer, UInt32 dwBytesToRead, ref UInt32 lpdwBytesWritten);

        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_SetBaudRate(UInt32 ftHandle, UInt32 dwBaudRate);

        /// <summary>
        /// Pass the FT_BITS_, FT_STOP_BITS_ and FT_PARITY_ constants here. For example, 8, 0, 0
        /// selects eight data bits, one stop bit and no parity; a literal 1 for one stop bit would
        /// not match FT_STOP_BITS_1.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_SetDataCharacteristics(UInt32 ftHandle, byte uWordLength,
                               byte uStopBits, byte uParity);

        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_SetFlowControl(UInt32 ftHandle, char usFlowControl, byte uXon, byte uXoff);

        /// <summary>
        /// Each modem control line is driven by its own set call and clear call, not by a boolean
        /// argument.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_SetDtr(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_ClrDtr(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_SetRts(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_ClrRts(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_GetModemStatus(UInt32 ftHandle, ref UInt32 lpdwModemStatus);

        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_SetChars(UInt32 ftHandle, byte uEventCh, byte uEventChEn, byte uErrorCh, byte uErrorChEn);
        
        /// <summary>
        /// The FT_PURGE_ constants are bytes and widen implicitly to the UInt32 mask.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_Purge(UInt32 ftHandle, UInt32 dwMask);

        /// <summary>
        /// Both timeouts are given in milliseconds.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_SetTimeouts(UInt32 ftHandle, UInt32 dwReadTimeout, UInt32 dwWriteTimeout);

        /// <summary>
        /// The number of bytes waiting in the receive queue is written through the ref parameter.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        public static extern FTD2XX_Driver.FT_STATUS FT_GetQueueStatus(UInt32 ftHandle, ref UInt32 lpdwAmountInRxQueue);

        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_SetBreakOn(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_SetBreakOff(UInt32 ftHandle);

        /// <summary>
        /// Fills the receive count, transmit count and event status in a single call.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_GetStatus(UInt32 ftHandle, ref UInt32 lpdwAmountInRxQueue, ref UInt32 lpdwAmountInTxQueue, ref UInt32 lpdwEventStatus);

        [DllImport("FTD2XX.dll")]
        private static extern unsafe FTD2XX_Driver.FT_STATUS FT_SetEventNotification(UInt32 ftHandle, UInt32 dwEventMask, void* pvArg);

        // Internal driver use only - not to be used in applications
        [DllImport("FTD2XX.dll")]
        internal static extern FTD2XX_Driver.FT_STATUS FT_ResetDevice(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        internal static extern FTD2XX_Driver.FT_STATUS FT_ResetPort(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        internal static extern FTD2XX_Driver.FT_STATUS FT_CyclePort(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        internal static extern FTD2XX_Driver.FT_STATUS FT_Rescan();

        [DllImport("FTD2XX.dll")]
        internal static extern FTD2XX_Driver.FT_STATUS FT_StopInTask(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        internal static extern FTD2XX_Driver.FT_STATUS FT_RestartInTask(UInt32 ftHandle);

        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_SetDivisor(UInt32 ftHandle, char usDivisor);

        /// <summary>
        /// The latency timer value is a single byte, read through a ref parameter and written by
        /// value.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_GetLatencyTimer(UInt32 ftHandle, ref byte pucTimer);

        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_SetLatencyTimer(UInt32 ftHandle, byte ucTimer);

        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_GetBitMode(UInt32 ftHandle, ref byte pucMode);

        /// <summary>
        /// ucMask and ucEnable are passed as two separate bytes.
        /// </summary>
        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_SetBitMode(UInt32 ftHandle, byte ucMask, byte ucEnable);

        [DllImport("FTD2XX.dll")]
        private static extern FTD2XX_Driver.FT_STATUS FT_SetUSBParameters(UInt32 ftHandle, UInt32 dwInTransferSize, UInt32 dwOutTransferSize);

    }

}
