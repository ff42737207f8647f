// Stand-in for the measuring instrument, a device (ULCOS, XALIS, CUB233, CUBIX, and the SETLINE
// instrument the Modbus master, LCD stream and calibration utility talk to), which can't be had here.
// It listens on 127.0.0.1 and speaks Modbus RTU framing over TCP, as the project's code sends it
// (ModbusToolkit.SerialAdu: slave address, PDU, CRC16 low byte first): one request per TCP write,
// answered with one write that echoes the slave address it was addressed with.
// Every answer comes from a register image of 65536 holding registers (big-endian: byte 2*reg is the
// high byte of register reg). Coils are the same bytes seen bit-wise: coil A is bit A%8 of byte A/8.
//   03  returns the registers stored.
//   06  and 16 store registers.
//   15  stores coils (8 coils per byte when byte-aligned, as the callers write them).
//   30  calibration command (PDU: 30, category float, sub-category byte, value word): it is stored
//       in the calibration block at register 1000 (category float in registers 1000-1001,
//       sub-category in register 1002, value in register 1003); the reply is 30, 2 and register
//       1003 read back from the image, the word CalibrationUtility reads at PDU offset 2. Its
//       read-back float is an ordinary 03 read of the register it names.
// Any other function is answered with exception 01, an address beyond the image with exception 02,
// a request whose length or quantity is wrong with exception 03.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DrareNo;

namespace Stubs
{
	public class Instrument
	{
		public const int CalibrationBlock = 1000;

		/// <summary>
		/// The register image: register reg is bytes 2*reg (high) and 2*reg+1 (low), so
		/// ModbusToolkit's FloatToBytes / BytesToUShort at offset 2*reg read and preload it.
		/// </summary>
		public readonly byte[] Image = new byte[2 * 65536];

		TcpListener listener;
		readonly List<Socket> clients = new List<Socket> ();

		/// <summary>
		/// The port listened on: the one given to Start, or the free one picked for 0.
		/// </summary>
		public int Port
		{
			get { return ((IPEndPoint) listener.LocalEndpoint).Port; }
		}

		public void Start (int port)
		{
			listener = new TcpListener (IPAddress.Loopback, port);
			listener.Start ();
			new Thread (AcceptClients) { IsBackground = true }.Start ();
		}

		public void Stop ()
		{
			listener.Stop ();
			lock (clients)
				foreach (Socket client in clients.ToArray ())
					client.Close ();
		}

		void AcceptClients ()
		{
			try
			{
				while (true)
				{
					Socket client = listener.AcceptSocket ();
					lock (clients)
						clients.Add (client);
					new Thread (() => Serve (client)) { IsBackground = true }.Start ();
				}
			}
			catch (SocketException) { }          // Stop closed the listener
			catch (ObjectDisposedException) { }
		}

		/// <summary>
		/// Bytes gather until they make a frame with a good CRC (a write split on the way still
		/// makes one request); a Modbus RTU frame is at most 256 bytes, so past that the bytes are
		/// dropped, as an instrument ignores a garbled frame.
		/// </summary>
		void Serve (Socket client)
		{
			MemoryStream frame = new MemoryStream ();
			byte[] buffer = new byte[256];
			try
			{
				int received;
				while ((received = client.Receive (buffer)) > 0)
				{
					frame.Write (buffer, 0, received);
					byte[] adu = frame.ToArray ();
					byte[] pdu;
					try
					{
						pdu = ModbusToolkit.ParseSerialAdu (0, adu);
					}
					catch (FormatException)
					{
						if (adu.Length >= 256)
							frame.SetLength (0);
						continue;
					}
					frame.SetLength (0);
					byte[] reply;
					lock (Image)
						reply = Answer (pdu);
					client.Send (ModbusToolkit.SerialAdu (adu[0], reply));
				}
			}
			catch (SocketException) { }
			catch (ObjectDisposedException) { }
			finally
			{
				client.Close ();
				lock (clients)
					clients.Remove (client);
			}
		}

		byte[] Answer (byte[] pdu)
		{
			byte function = pdu[0];
			int address = pdu.Length >= 5 ? ModbusToolkit.BytesToUShort (pdu, 1) : 0;
			int quantity = pdu.Length >= 5 ? ModbusToolkit.BytesToUShort (pdu, 3) : 0;
			byte[] reply;
			switch (function)
			{
				case 3:
					if (pdu.Length != 5 || quantity < 1 || quantity > 125)
						return Fault (function, 3);
					if (address + quantity > 65536)
						return Fault (function, 2);
					reply = new byte[2 + 2 * quantity];
					reply[0] = function;
					reply[1] = (byte) (2 * quantity);
					Array.Copy (Image, 2 * address, reply, 2, 2 * quantity);
					return reply;

				case 6:
					if (pdu.Length != 5)
						return Fault (function, 3);
					Array.Copy (pdu, 3, Image, 2 * address, 2);
					return pdu;

				case 16:
					if (quantity < 1 || quantity > 123 || pdu.Length != 6 + 2 * quantity || pdu[5] != 2 * quantity)
						return Fault (function, 3);
					if (address + quantity > 65536)
						return Fault (function, 2);
					Array.Copy (pdu, 6, Image, 2 * address, 2 * quantity);
					break;

				case 15:
					if (quantity < 1 || quantity > 1968 || pdu.Length != 6 + (quantity + 7) / 8 || pdu[5] != (quantity + 7) / 8)
						return Fault (function, 3);
					if (address + quantity > 65536)
						return Fault (function, 2);
					for (int i = 0; i < quantity; i++)
					{
						int coil = address + i;
						if (((pdu[6 + i / 8] >> (i % 8)) & 1) != 0)
							Image[coil / 8] |= (byte) (1 << (coil % 8));
						else
							Image[coil / 8] &= (byte) ~(1 << (coil % 8));
					}
					break;

				case 30:
					if (pdu.Length != 8)
						return Fault (function, 3);
					int block = 2 * CalibrationBlock;
					Array.Copy (pdu, 1, Image, block, 4);
					Image[block + 4] = 0;
					Image[block + 5] = pdu[5];
					Array.Copy (pdu, 6, Image, block + 6, 2);
					return new byte[] { function, 2, Image[block + 6], Image[block + 7] };

				default:
					return Fault (function, 1);
			}
			// 15 and 16 answer with their function, address and quantity.
			reply = new byte[5];
			Array.Copy (pdu, reply, 5);
			return reply;
		}

		static byte[] Fault (byte function, byte cause)
		{
			return new byte[] { (byte) (function | 0x80), cause };
		}
	}

	static class Program
	{
		/// <summary>
		/// Instrument.exe [port]: listens on 127.0.0.1:port (0 or none: a free port) and prints the
		/// port on the first line of its output. It runs until it is killed.
		/// </summary>
		static void Main (string[] args)
		{
			Instrument instrument = new Instrument ();
			// The instrument issues add a model argument here (args[1]) that preloads into
			// instrument.Image the identity registers the detection reads.
			instrument.Start (args.Length > 0 ? int.Parse (args[0]) : 0);
			Console.WriteLine (instrument.Port);
			Thread.Sleep (Timeout.Infinite);
		}
	}
}
