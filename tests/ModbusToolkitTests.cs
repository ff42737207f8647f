/*
 * Checks the serial Modbus framing: a read request framed for address 1 matches a fixed byte
 * string and parses back to its PDU, and broken replies raise the toolkit's exceptions.
 */
using System;
using DrareNo;
using Xunit;

namespace Tests
{
    public class ModbusToolkitTests
    {
        [Fact]
        public void SerialFrameCarriesCrcLowByteFirstAndParsesBack()
        {
            byte[] pdu = ModbusToolkit.ReadHoldingRegistersRequest(0, 10);
            byte[] adu = ModbusToolkit.SerialAdu(1, pdu);
            // Reference frame of the Modbus specification: 01 03 00 00 00 0A C5 CD
            Assert.Equal("01030000000AC5CD", Toolkit.ToHexaString(adu));
            Assert.Equal(pdu, ModbusToolkit.ParseSerialAdu(1, adu));
        }

        [Fact]
        public void BadRepliesRaiseTheToolkitExceptions()
        {
            byte[] adu = ModbusToolkit.SerialAdu(1, new byte[] { 0x03, 0x02, 0x12, 0x34 });
            // Flipping every bit of the last byte breaks the CRC, so parsing throws
            // FormatException.
            adu[adu.Length - 1] ^= 0xFF;
            Assert.Throws<FormatException>(() => ModbusToolkit.ParseSerialAdu(1, adu));
            Assert.Throws<ModbusToolkit.ModbusTransactionException>(() => ModbusToolkit.ParseSerialAdu(2, ModbusToolkit.SerialAdu(1, new byte[] { 3, 0 })));
            // 0x83 is function 3 with the exception bit set; code 2 maps to its standard name.
            var e = Assert.Throws<ModbusToolkit.ModbusReplyException>(() => ModbusToolkit.CheckModbusException(new byte[] { 0x83, 0x02 }, 0));
            Assert.Equal(3, e.FunctionCode);
            Assert.Equal("ILLEGAL DATA ADDRESS", e.Cause);
        }
    }
}
