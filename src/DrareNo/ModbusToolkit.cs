using System;
using System.IO ;
using DrareNo ;

namespace DrareNo
{
	public static class ModbusToolkit
	{
		#region Constantes
		/// <summary>
		/// A serial ADU adds 1 slave byte before the PDU and 2 CRC bytes after it. A TCP ADU adds a
		/// 7-byte header made of transaction ID, protocol ID, length and unit ID.
		/// </summary>
		public const int SerialAduOverhead = 3;
		public const int SerialPduOffset = 1;
		public const int TcpAduOverhead = 7;
		public const int TcpPduOffset = 7;
		public const int ModbusExceptionPduLength = 2;
		#endregion
		
		/// <summary>
		/// Cette fonction renvoie convertit un float vers un tableau d'octets
		/// </summary>
		/// <param name="val">le float à convertir</param>
		/// <returns>un tableau de 4 octets</returns>
		public static byte[] FloatToBytes (float val)
		{
			byte[] tmp = new byte[4] ;
			ModbusToolkit.FloatToBytes(val, tmp, 0) ;
			return tmp ;
		}
		
		/// <summary>
		/// Cette fonction renvoie convertit un float vers un tableau d'octets
		/// </summary>
		/// <param name="val">le float à convertir</param>
		/// <param name="output">Le buffer où stocker les octets</param>
		/// <param name="offset">L'offset dans le buffer où stocker</param>
		public static void FloatToBytes (float val, byte[] output, int offset)
		{
			// BitConverter follows the machine's byte order. The reversal assumes a little-endian
			// host, and produces big-endian (network) order as Modbus requires.
			byte[] temp = BitConverter.GetBytes(val) ;
			output[offset] = temp[3] ;
			output[offset + 1] = temp[2] ;
			output[offset + 2] = temp[1] ;
			output[offset + 3] = temp[0] ;
		}

		/// <summary>
		/// Cette fonction renvoie convertit un ushort vers un tableau d'octets
		/// </summary>
		/// <param name="val">l'ushort à convertir</param>
		/// <returns>un tableau de 2 octets</returns>
		public static byte[] UShortToBytes (ushort val)
		{
			byte[] tmp = new byte[2] ;
			ModbusToolkit.UShortToBytes(val, tmp, 0) ;
			return tmp ;
		}

		/// <summary>
		/// Cette fonction renvoie convertit un ushort vers un tableau d'octets
		/// </summary>
		/// <param name="val">l'ushort à convertir</param>
		/// <param name="output">Le buffer où stocker les octets</param>
		/// <param name="offset">L'offset dans le buffer où stocker</param>
		public static void UShortToBytes (ushort val, byte[] output, int offset)
		{
			byte[] temp = BitConverter.GetBytes(val) ;
			output[offset] = temp[1] ;
			output[offset + 1] = temp[0] ;
		}

		/// <summary>
		/// Cette fonction renvoie convertit un short vers un tableau d'octets
		/// </summary>
		/// <param name="val">l'short à convertir</param>
		/// <returns>un tableau de 2 octets</returns>
		public static byte[] ShortToBytes (short val)
		{
			byte[] tmp = new byte[2] ;
			ModbusToolkit.ShortToBytes(val, tmp, 0) ;
			return tmp ;
		}

		/// <summary>
		/// Cette fonction renvoie convertit un short vers un tableau d'octets
		/// </summary>
		/// <param name="val">l'short à convertir</param>
		/// <param name="output">Le buffer où stocker les octets</param>
		/// <param name="offset">L'offset dans le buffer où stocker</param>
		public static void ShortToBytes (short val, byte[] output, int offset)
		{
			byte[] temp = BitConverter.GetBytes(val) ;
			output[offset] = temp[1] ;
			output[offset + 1] = temp[0] ;
		}

		/// <summary>
		/// Convertit un tableau d'octets vers un float
		/// </summary>
		/// <param name="b">Le tableau de 4 octets à convertir</param>
		/// <returns>le float correspondant</returns>
		public static float BytesToFloat (byte[] b, int offset)
		{
			// This is the inverse of FloatToBytes. It reads 4 big-endian bytes starting at offset
			// and reverses them for a little-endian BitConverter.
			return BitConverter.ToSingle (new byte[] { b [offset + 3], b [offset + 2], b [offset + 1], b [offset]}, 0) ;
		}

		/// <summary>
		/// Convertit un tableau d'octets vers un ushort
		/// </summary>
		/// <param name="b">Le tableau de 2 octets à convertir</param>
		/// <returns>le ushort correspondant</returns>
		public static ushort BytesToUShort (byte[] b, int offset)
		{
			return BitConverter.ToUInt16 (new byte[] { b [offset + 1], b [offset]}, 0) ;
		}

		/// <summary>
		/// Convertit un tableau d'octets vers un uint
		/// </summary>
		/// <param name="b">Le tableau de 4 octets à convertir</param>
		/// <returns>le uint correspondant</returns>
		public static uint BytesToUInt(byte[] b, int offset)
		{
			return BitConverter.ToUInt32 (new byte[] { b [offset + 3], b [offset + 2], b [offset + 1], b [offset]}, 0) ;
		}

		/// <summary>
		/// Convertit un tableau d'octets vers un short
		/// </summary>
		/// <param name="b">Le tableau de 2 octets à convertir</param>
		/// <returns>le short correspondant</returns>
		public static short BytesToShort (byte[] b, int offset)
		{
			return BitConverter.ToInt16 (new byte[] { b [offset + 1], b [offset]}, 0) ;
		}

		/// <summary>
		/// Convertit un tableau d'octets vers une chaine de caracteres
		/// </summary>
		/// <param name="b">Le tableau d'octets à convertir</param>
		/// <param name="offset">Offset auquel copier</param>
		/// <param name="length">Nombre d'octets à lire</param>
		/// <returns>une string correspondante</returns>
		public static string BytesToString (byte[] b, int offset, int length)
		{
			byte[] t = new byte[length] ;
			Array.Copy (b, offset, t, 0, length) ;
			// Bytes outside printable ASCII (32 to 126) become spaces, so NUL padding and control
			// characters show as blanks.
			for (int i = 0; i < length; i++)
				if ((t[i] < 32) || (t[i] > 126))
					t[i] = 32 ;
			return System.Text.Encoding.ASCII.GetString (t, 0, length) ;
		}

		/// <summary>
		/// This method calculates the expected length (in bytes) of a Read Holding Registers reply.
		/// </summary>
		public static int ReadHoldingRegistersReplyLength (int quantityOfRegisters)
		{
			// The reply is function code plus byte count plus 2 bytes per register. For example,
			// 10 registers give 22 bytes.
			return 2 + 2*quantityOfRegisters ;
		}
		
		/// <summary>
		/// This method calculates the expected length (in bytes) of a Write Multiple Coil reply.
		/// </summary>
		public static int ForceMultipleCoilsReplyLength ()
		{
			// The reply is function code, address (2 bytes) and quantity (2 bytes).
			return 5 ;
		}
		
		/// <summary>
		/// This method calculates the expected length (in bytes) of a Read Coil Status reply.
		/// </summary>
		public static int ReadCoilStatusReplyLength (int quantityOfCoils)
		{
			// Coils are packed 8 per byte and rounded up. For example, 10 coils give 2 + 2 = 4
			// bytes.
			return 2 + (quantityOfCoils + 7) / 8 ;
		}
		
		public static int WriteMultipleRegistersReplyLength ()
		{
			return 5 ;
		}

		public static void CheckWriteMultipleRegistersReply (byte[] request, byte[] reply)
		{
			if (reply == null)
				throw new NullReferenceException () ;
			// The exception check comes before the length check, so a 2-byte exception PDU
			// surfaces as a ModbusReplyException rather than as a length mismatch.
			CheckModbusException (reply) ;
			if (reply.Length != 5)
				throw new ModbusTransactionException (request, reply) ;
			if (reply[0] != 16)
				throw new ModbusTransactionException (request, reply) ;
		}
		
		private static bool IsModbusException (byte[] data, int offset)
		{
			if (data == null)
				throw new NullReferenceException ("data is null. cannot verify if data contains a Modbus exception.") ;
			
			if (data.Length - offset < 1)
				throw new InvalidDataException ("data has not enough bytes. cannot verify if data contains a Modbus exception") ;
			
			// The device sets the high bit of the function code to signal an exception reply, for
			// example 0x83 for function 3.
			if ((data[offset] & 0x80) == 0x80)
				return true ;
			
			return false ;
		}

		public static void CheckModbusException (byte[] data, int offset)
		{
			if (ModbusToolkit.IsModbusException (data, offset))
			{
				// The constructor reads data[offset+1], so a 1-byte PDU with the exception bit set
				// will throw IndexOutOfRangeException.
				throw new ModbusReplyException (data, offset) ;
			}
		}

		public static bool IsModbusException (byte[] pdu)
		{
			return IsModbusException (pdu, 0) ;
		}

		private static void CheckModbusException (byte[] pdu)
		{
			CheckModbusException (pdu, 0) ;
		}

		public static void CheckForceMultipleCoilsReply (byte[] request, byte[] reply)
		{
			if (reply == null)
				throw new NullReferenceException () ;
			CheckModbusException (reply) ;
			if (reply.Length != 5)
				throw new ModbusTransactionException (request, reply) ;
			if (reply[0] != 15)
				throw new ModbusTransactionException (request, reply) ;
		}
		
		public static byte[] ForceMultipleCoilsRequest (int startingAddress, int quantityOfCoils, byte[] data)
		{
			return ForceMultipleCoilsRequest (startingAddress, quantityOfCoils, data, 0) ;
		}

		public static byte[] ForceMultipleCoilsRequest (int startingAddress, int quantityOfCoils, byte[] data, int dataOffset)
		{
			// For example, 10 coils pack into 2 bytes, giving a 6-byte header plus 2 bytes = 8.
			// data must hold at least that many bytes from dataOffset.
			int nbBytes = (quantityOfCoils + 7) / 8 ;
			int totalSize = 6 + nbBytes ;
			byte[] request = new byte [totalSize] ;
			request[0] = 15 ;
			// Addresses and quantities are written big-endian. Only their low 16 bits are kept.
			request[1] = (byte) (startingAddress >> 8) ;
			request[2] = (byte) startingAddress ;
			request[3] = (byte) (quantityOfCoils >> 8) ;
			request[4] = (byte) quantityOfCoils ;
			request[5] = (byte) ((quantityOfCoils + 7) / 8) ;
			
			for (int i = 0 ; i < nbBytes ; i ++)
				request[6+i] = data[i+dataOffset] ;
				
			return request ;
		}

		public static byte[] ReadCoilStatusRequest (int startingAddress, int quantityOfCoils)
		{
			return new byte[5]
			{
				1,
				(byte) (startingAddress >> 8),
				(byte) startingAddress,
				(byte) (quantityOfCoils >> 8),
				(byte) quantityOfCoils
			};
		}

		public static byte[] WriteMultipleRegistersRequest (int startingAddress, int quantityOfRegisters, short[] data, int dataOffset)
		{
			// Each short is written big-endian, 2 bytes per register, before being passed to the
			// byte overload.
			byte[] newData = new byte[quantityOfRegisters * 2] ;
			for (int i = 0; i < quantityOfRegisters; i++)
			{
				ModbusToolkit.ShortToBytes (data[dataOffset + i], newData, 2 * i);
			}
			
			return WriteMultipleRegistersRequest (startingAddress, quantityOfRegisters, newData, 0) ;
		}

		public static byte[] WriteMultipleRegistersRequest (int startingAddress, int quantityOfRegisters, byte[] data, int dataOffset)
		{
			int totalSize ;
			totalSize = 6 + quantityOfRegisters * 2 ;
			byte[] ret = new byte[totalSize] ;
			ret[0] = 16 ;
			ret[1] = (byte) (startingAddress >> 8) ;
			ret[2] = (byte) startingAddress ;
			ret[3] = (byte) (quantityOfRegisters >> 8) ;
			ret[4] = (byte) quantityOfRegisters ;
			// The byte-count field is a single byte, so it wraps above 127 registers.
			ret[5] = (byte) (2 * quantityOfRegisters) ;
			Array.Copy (data, dataOffset, ret, 6, quantityOfRegisters * 2) ;
			return ret ;
		}

		public static byte[] WriteSingleRegisterRequest (int address, ushort value)
		{
			int totalSize ;
			totalSize = 5 ;
			byte[] ret = new byte[totalSize] ;
			ret[0] = 6 ;
			ret[1] = (byte) (address >> 8) ;
			ret[2] = (byte) address ;
			ret[3] = (byte) (value >> 8) ;
			ret[4] = (byte) value ;
			return ret ;
		}

		public static void CheckReadHoldingRegistersReply (byte[] request, byte[] reply, int expectedQuantityOfRegisters)
		{
			CheckReadHoldingRegistersReply (request, reply, expectedQuantityOfRegisters, true);
		}

		public static void CheckReadHoldingRegistersReply (byte[] request, byte[] reply, int expectedQuantityOfRegisters, bool fullCheck)
		{
			if (reply == null)
				throw new NullReferenceException () ;
			ModbusToolkit.CheckModbusException (reply) ;
			
			if (reply[0] != 3)
				throw new ModbusTransactionException (request, reply) ;
				
			if (fullCheck)
			{
				// This confirms that the byte count matches the requested quantity and that the
				// PDU is exactly byte count plus function code plus count byte.
				if ((reply[1] != 2 * expectedQuantityOfRegisters) || (reply[1] + 2 != reply.Length))
					throw new ModbusTransactionException (request, reply) ;
			}
		}

		public static void CheckReadCoilStatusReply (byte[] request, byte[] reply, int expectedQuantityOfCoils)
		{
			if (reply == null)
				throw new NullReferenceException () ;
			ModbusToolkit.CheckModbusException (reply) ;
			
			if (reply[0] != 1)
				throw new ModbusTransactionException (request, reply) ;
		}

		public static byte[] ReadHoldingRegistersRequest (int startingAddress, int quantityOfRegisters)
		{
			return new byte[5]
			{
				3,
				(byte) (startingAddress >> 8),
				(byte) startingAddress,
				(byte) (quantityOfRegisters >> 8),
				(byte) quantityOfRegisters
			} ;
		}

		public static byte[] ReadWriteMultipleRegistersRequest
		(
			int readStartingAddress,
			int quantityToRead,
			int writeStartingAddress,
			int quantityToWrite,
			byte[] data,
			int dataOffset
		)
		{
			int totalSize ;
			// The header holds function 23, the read address and quantity, the write address and
			// quantity, and a byte count (10 bytes), followed by 2 bytes per register written.
			totalSize = 10 + quantityToWrite * 2 ;
			byte[] ret = new byte[totalSize] ;
			ret[0] = 23 ;
			
			ret[1] = (byte) (readStartingAddress >> 8) ;
			ret[2] = (byte) readStartingAddress ;
			
			ret[3] = (byte) (quantityToRead >> 8) ;
			ret[4] = (byte) quantityToRead ;
			
			ret[5] = (byte) (writeStartingAddress >> 8) ;
			ret[6] = (byte) writeStartingAddress ;
			
			ret[7] = (byte) (quantityToWrite >> 8) ;
			ret[8] = (byte) quantityToWrite ;
			
			ret[9] = (byte) (2 * quantityToWrite) ;
			
			Array.Copy (data, dataOffset, ret, 10, quantityToWrite * 2) ;
			return ret ;
		}
		
		public static void CheckReadWriteMultipleRegistersReply (byte[] request, byte[] reply)
		{
			if (reply == null)
				throw new NullReferenceException () ;
			ModbusToolkit.CheckModbusException (reply) ;
			
			if (reply[0] != 23)
				throw new ModbusTransactionException (request, reply) ;
				
			if (reply[1] + 2 != reply.Length)
				throw new ModbusTransactionException (request, reply) ;
		}

		public static int Calcul_CRC16 (byte[] data, int offset, int length)
		{
			// This is the Modbus CRC-16: initial value 0xFFFF with reflected polynomial 0xA001.
			// The result fits in 16 bits.
			int Crc = 0xFFFF ;
			
			for(int Table = 0; Table < length; Table++)
			{
				Crc = Crc ^ (data[offset + Table]) ;
				for(byte i = 0; i<= 7; i++)
				{
					if(Convert.ToBoolean(Crc & 0x1))
					{
						Crc = Crc >> 1  ;
						Crc = Crc ^ 0xA001  ;
					}
					else
						Crc = Crc >> 1 ;
				}
			}
			return Crc  ;
		}

		public static byte[] TcpAdu (byte slave, byte[] pdu)
		{
			int length ;
			
			length = pdu.Length + TcpAduOverhead ;
			byte[] adu = new byte[length] ;
			// The transaction ID and protocol ID are both 0. The length field counts the unit ID
			// plus the PDU.
			UShortToBytes (0, adu, 0) ;
			UShortToBytes (0, adu, 2) ;
			UShortToBytes ((ushort) (pdu.Length + 1), adu, 4) ;
			adu[6] = slave ;
			Array.Copy (pdu, 0, adu, TcpPduOffset, pdu.Length) ;
			return adu ;
		}

		public static byte[] SerialAdu (byte slave, byte[] pdu)
		{
			int CRC ;
			byte[] tab ;
			
			tab = new byte[pdu.Length + SerialAduOverhead] ;
			tab[0] = slave ;
			
			for(int i = 0; i < pdu.Length ; i++)
				tab[SerialPduOffset + i] = pdu[i] ;

			CRC =  Calcul_CRC16(tab, 0, 1+pdu.Length) ;
			// The CRC goes on the wire low byte first, then high byte, unlike the big-endian data
			// fields.
			tab[pdu.Length + 2] = (byte) (CRC >> 8) ;
			tab[pdu.Length + 1]= (byte) (CRC - tab[pdu.Length + 2] * 256) ;

			return tab ;
		}

		/// <summary>
		/// Parse an ADU without verifying its integrity.
		/// </summary>
		public static byte[] ParseTcpAdu (byte expectedSlaveAddress, byte[] adu, int expectedPduLength)
		{
			// The slave address and expected length are ignored. This only strips the 7-byte
			// header without checking it.
			return ParseTcpAdu (adu) ;
		}
		
		public static byte[] ParseTcpAdu (byte[] adu)
		{
			if (adu == null)
				throw new NullReferenceException ("ADU is null") ;
			
			if (adu.Length < ModbusToolkit.TcpAduOverhead)
				throw new FormatException ("not enough bytes for the input to be a valid ADU") ;
			byte[] pdu = new byte [adu.Length - ModbusToolkit.TcpAduOverhead] ;
			Array.Copy (adu, ModbusToolkit.TcpAduOverhead, pdu, 0, pdu.Length) ;
			return pdu ;
		}

		/// <summary>
		/// Parse an ADU after verifying the slave address and the CRC.
		/// </summary>
		public static byte[] ParseSerialAdu (byte expectedSlaveAddress, byte[] adu)
		{
			if (adu == null)
				throw new NullReferenceException ("ADU is null") ;
			
			if (adu.Length < 4)
				throw new FormatException ("not enough bytes for the input to be a valid ADU") ;
			
			// Slave check is skipped for 0 (broadcast) and 248 to 255, so any replying address is
			// accepted for those.
			if ((expectedSlaveAddress >= 1) && (expectedSlaveAddress <= 247))
			{
				byte slaveAddressInAdu = adu[ModbusToolkit.SerialPduOffset - 1] ;
				if (slaveAddressInAdu != expectedSlaveAddress)
					throw new ModbusTransactionException (expectedSlaveAddress, slaveAddressInAdu) ;
			}
			
			// The CRC covers everything except the last 2 bytes and is compared low byte first,
			// mirroring SerialAdu.
			int CRC = Calcul_CRC16 (adu, 0, adu.Length - 2) ;
			byte crcHigh = (byte) (CRC >> 8) ;
			byte crcLow = (byte) (CRC - (crcHigh * 256)) ;
			if ((adu[adu.Length - 2] != crcLow) || (adu[adu.Length - 1] != crcHigh))
				throw new FormatException ("Bad CRC") ;
			byte[] pdu = new byte [adu.Length - SerialAduOverhead] ;

			for (int i = 0; i < adu.Length - SerialAduOverhead; i++)
				pdu[i] = adu[SerialPduOffset + i] ;

			return pdu ;
		}
		
		public static byte[] ParseSerialAdu (byte expectedSlaveAddress, byte[] bytes, int expectedPduLength)
		{
			if (bytes == null)
				throw new NullReferenceException ("ADU is null") ;

			// Trailing bytes beyond the expected length are dropped before the CRC check, so extra
			// received bytes do not break it. An exception reply is shorter, so its CRC still
			// lines up.
			int length = Math.Min (bytes.Length, expectedPduLength + ModbusToolkit.SerialAduOverhead) ;
			byte[] buffer = new byte [length] ;
			Array.Copy (bytes, buffer, length) ;
			
			return ModbusToolkit.ParseSerialAdu (expectedSlaveAddress, buffer) ;
		}

		/// <summary>
		/// Merge two arrays of bytes into a single one.
		/// </summary>
		public static byte[] Merge (byte[] part1, byte[] part2)
		{
			byte[] tmp = new byte[part1.Length + part2.Length] ;
			Array.Copy (part1, 0, tmp, 0, part1.Length) ;
			Array.Copy (part2, 0, tmp, part1.Length, part2.Length) ;
			return tmp ;
		}
		
		#region Ins d'exception
		public abstract class ModbusException : Exception
		{
			protected ModbusException () { }
		}
		
		public class ModbusTransactionException : ModbusException
		{
			private readonly string message ;
			
			public ModbusTransactionException (byte[] request, byte[] reply)
			{
				string requestString = "(null)" ;
				string replyString = "null" ;
				if (request != null)
					requestString = Toolkit.ToHexaString (request) ;
				if (reply != null)
					replyString = Toolkit.ToHexaString (reply) ;
				message = string.Format ("Request={0}. Reply={1}.", requestString, replyString) ;
			}
			
			public ModbusTransactionException (byte reqAddress, byte repAddress)
			{
				message = string.Format ("Targetted slave={0}. Replying slave={1}", reqAddress, repAddress) ;
			}
			
			public override string Message
			{
				get { return message ; }
			}
		}
		public class ModbusReplyException : ModbusException
		{
			private readonly byte functionCode ;
			private readonly byte exceptionCause ;
			
			public ModbusReplyException (byte[] pdu) : this (pdu, 0) { }
			public ModbusReplyException (byte[] data, int offset)
			{
				functionCode = (byte) (data[offset] & 0x7F) ;
				exceptionCause = data[offset + 1] ;
			}
			
			public byte FunctionCode
			{
				get { return functionCode ; }
			}
			
			/// <summary>
			/// Returns the exception cause as defined in the Modbus specifications.
			/// </summary>
			public byte ExceptionCause
			{
				get { return exceptionCause ; }
			}
			
			public string Cause
			{
				get
				{
					switch (ExceptionCause)
					{
						case 1 :
							return "ILLEGAL FUNCTION" ;
						case 2 :
							return "ILLEGAL DATA ADDRESS" ;
						case 3 :
							return "ILLEGAL DATA VALUE" ;
						case 4 :
							return "SLAVE DEVICE FAILURE" ;
						case 5 :
							return "ACKNOWLEDGE" ;
						case 6 :
							return "SLAVE DEVICE BUSY" ;
						case 8 :
							return "MEMORY PARITY ERROR" ;
						case 10 :
							return "GATEWAY PATH UNAVAILABLE" ;
						case 11 :
							return "GATEWAY TARGET DEVICE FAILED TO RESPOND" ;
						default:
							return "unknown" ;
					}
				}
			}
		}
		#endregion
	}
}
