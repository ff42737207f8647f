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
// Load(model) makes it a ZENRETIX ULCOS 900 ("920D0", "900D1", "920D2") or a JALNERIX CUB233 .200
// ("CUB233.200"): it preloads the identity the detection reads (register 5000: family 94 and
// firmware index; registers 18-22: letters, serial, product family, relays/outputs byte, firmware)
// and a factory configuration (4-20 mA input shown 0-100, alarm thresholds, 4-20 mA outputs), then
// acts as the instrument on its own registers: each read starting at register 0 (the live values)
// moves the measured value one step along its range and recomputes the displayed value, its
// min/max, alarm, latch and relay states and the output values from the configuration registers;
// a write of the command byte (byte 164) clears latched alarm 1 (1) or 2 (2) or resets min/max (5).
// The XALIS family (CUBIX.V1, 9200P2, 3000P2) is described in its own region below.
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

		/// <summary>
		/// Product family (register 20) and relays/outputs byte of each model (bits 2-4 relays, bits
		/// 0-1 analog outputs).
		/// </summary>
		static readonly Dictionary<string, int[]> Models = new Dictionary<string, int[]> {
			{ "920D0", new[] { 920, 0x08 } }, { "900D1", new[] { 900, 0x01 } },
			{ "920D2", new[] { 920, 0x0A } }, { "CUB233.200", new[] { 920, 0x0A } } };
		public const byte Firmware = 112;
		const int Live = 73, Input = 27, Alarms = 129, Outputs = 99, CommandByte = 164;
		string model;
		float direction = 1;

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
					{
						if (model != null && pdu[0] == 3 && pdu.Length == 5 && ModbusToolkit.BytesToUShort (pdu, 1) == 0)
							Step ();
						reply = Answer (pdu);
						if (model != null && pdu[0] != 3)
							Command ();
					}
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

		public float GetFloat (int register)
		{
			return ModbusToolkit.BytesToFloat (Image, 2 * register);
		}

		public void SetFloat (int register, float value)
		{
			ModbusToolkit.FloatToBytes (value, Image, 2 * register);
		}

		/// <summary>
		/// Preloads the identity and the factory configuration of a model (see the top of the file).
		/// </summary>
		public void Load (string name)
		{
			if (XalisModels.ContainsKey (name))
			{
				LoadXalis (name);
				return;
			}
			int[] m = Models[name];
			lock (Image)
			{
				model = name;
				Image[10000] = 94;
				Image[10001] = Firmware;
				Image[36] = (byte) 'S';
				Image[37] = (byte) 'B';
				ModbusToolkit.UShortToBytes (42, Image, 38);
				ModbusToolkit.UShortToBytes ((ushort) m[0], Image, 40);
				Image[42] = (byte) m[1];
				Image[43] = Firmware;
				Image[2 * Input + 2] = 1;           // 4-20 mA
				Image[2 * Input + 9] = 1;           // one decimal
				float[] input = { 4, 20, 0, 100, 0, 0 };
				for (int i = 0; i < input.Length; i++)
					SetFloat (Input + 7 + 2 * i, input[i]);
				for (int a = 0; a < 2; a++)
				{
					SetFloat (Alarms + 11 * a + 5, 50 + 25 * a);
					SetFloat (Alarms + 11 * a + 9, 1);
					Image[2 * (Alarms + 11 * a)] = 1; // latched
				}
				for (int o = 0; o < 2; o++)
				{
					float[] output = { 4, 20, 0, 100, 0, 0, 4, 20 };
					for (int i = 0; i < 4; i++)
						SetFloat (Outputs + 15 * o + 1 + 2 * i, output[i]);
					SetFloat (Outputs + 15 * o + 11, output[6]);
					SetFloat (Outputs + 15 * o + 13, output[7]);
				}
				SetFloat (Live + 22, 4);
				Step ();
				SetFloat (2, GetFloat (0));
				SetFloat (4, GetFloat (0));
			}
		}

		static float Scale (float v, float fromLow, float fromHigh, float toLow, float toHigh)
		{
			return fromHigh == fromLow ? v : toLow + (v - fromLow) * (toHigh - toLow) / (fromHigh - fromLow);
		}

		/// <summary>
		/// One step of the measurement: a sixteenth of the input range, turning back at its ends.
		/// </summary>
		void Step ()
		{
			float low = GetFloat (Input + 7), high = GetFloat (Input + 9);
			float measured = GetFloat (Live + 22) + direction * (high - low) / 16;
			if (measured >= Math.Max (low, high) || measured <= Math.Min (low, high))
				direction = -direction;
			measured = Math.Min (Math.Max (measured, Math.Min (low, high)), Math.Max (low, high));
			SetFloat (Live + 22, measured);
			float shown = Scale (measured, low, high, GetFloat (Input + 11), GetFloat (Input + 13)) + GetFloat (Input + 17);
			if (Image[2 * ProductBlock + 4] != 0)
				shown = GetFloat (Live + 24);  // simulation: the simulated value is shown
			SetFloat (0, shown);
			SetFloat (2, Math.Min (GetFloat (2), shown));
			SetFloat (4, Math.Max (GetFloat (4), shown));
			int states = 2 * Live + 24;
			for (int a = 0; a < AlarmsCount; a++)
			{
				int block = Alarms + 11 * a;
				byte bit = (byte) (1 << a);
				bool on = (Image[states] & bit) != 0;
				on = on ? shown > GetFloat (block + 5) - GetFloat (block + 9) : shown > GetFloat (block + 5);
				Image[states] = (byte) (on ? Image[states] | bit : Image[states] & ~bit);
				if (on && Image[2 * block] != 0)
					Image[states + 1] |= bit;
				Image[2 * Live + 20 + a] = (byte) (on || (Image[2 * block + 1] != 0 && (Image[states + 1] & bit) != 0) ? 1 : 0);
			}
			for (int o = 0; o < 2; o++)
			{
				int block = Outputs + 15 * o;
				float value = Scale (shown, GetFloat (block + 5), GetFloat (block + 7), GetFloat (block + 1), GetFloat (block + 3));
				if (Image[2 * block + 18] != 0)
					value = Math.Min (Math.Max (value, GetFloat (block + 11) / OutputScale), GetFloat (block + 13) / OutputScale);
				SetFloat (Live + 2 * o, value * OutputScale);
			}
			if (xalis)
				TrackOutputs ();
		}

		/// <summary>
		/// Carries out the command byte and clears it.
		/// </summary>
		void Command ()
		{
			switch (Image[CommandByte])
			{
				case 1:
				case 2:
					Image[2 * Live + 25] &= (byte) ~Image[CommandByte];
					break;
				case 5:
					SetFloat (2, GetFloat (0));
					SetFloat (4, GetFloat (0));
					break;
				default:
					XalisCommand (Image[CommandByte]);
					break;
			}
			Image[CommandByte] = 0;
		}

		static byte[] Fault (byte function, byte cause)
		{
			return new byte[] { (byte) (function | 0x80), cause };
		}

		#region XALIS family: CUBIX V1, XALIS 9000, XALIS 1000

		// The XALIS registers are those of the ULCOS 900 but for: register 5000 family 96; the
		// identity block (letters, serial, family, relays/outputs byte, firmware) at 22-26; the product
		// block (byte 4: simulation) at 18-20; four alarms (129, 140, 151, 162); relays 3 and 4 at live
		// bytes 22-23; the outputs hold their values and limits in tenths (caliber 1: 4-20 mA), and
		// their min/max as floats from register 87 (output 1 min, max, output 2 min, max); the command
		// byte also clears latched alarm 3 (3) or 4 (4) and resets the output 1 (6) or 2 (7) min/max.
		static readonly Dictionary<string, int[]> XalisModels = new Dictionary<string, int[]> {
			{ "CUBIX.V1", new[] { 9200, 0x09 } }, { "9200P2", new[] { 9200, 0x12 } }, { "3000P2", new[] { 3000, 0x12 } } };
		const int XalisIdentity = 22, XalisProduct = 18, OutputMinMax = Live + 14;
		bool xalis;

		int ProductBlock
		{
			get { return xalis ? XalisProduct : 24; }
		}

		int AlarmsCount
		{
			get { return xalis ? 4 : 2; }
		}

		float OutputScale
		{
			get { return xalis ? 10 : 1; }
		}

		/// <summary>
		/// The ULCOS factory configuration, then what the XALIS holds elsewhere or otherwise.
		/// </summary>
		void LoadXalis (string name)
		{
			int[] m = XalisModels[name];
			xalis = false;
			Load ("920D2");
			lock (Image)
			{
				model = name;
				xalis = true;
				Image[10000] = 96;
				int identity = 2 * XalisIdentity;
				Array.Copy (Image, 36, Image, identity, 4);
				Array.Clear (Image, 36, identity - 36);
				ModbusToolkit.UShortToBytes ((ushort) m[0], Image, identity + 4);
				Image[identity + 6] = (byte) m[1];
				Image[identity + 7] = Firmware;
				Image[identity + 8] = Image[identity + 9] = 0;
				for (int a = 2; a < 4; a++)
				{
					SetFloat (Alarms + 11 * a + 5, 25 * a - 25);
					SetFloat (Alarms + 11 * a + 9, 1);
					Image[2 * (Alarms + 11 * a)] = 1; // latched
				}
				for (int o = 0; o < 2; o++)
				{
					int block = Outputs + 15 * o;
					Image[2 * block] = 1;
					SetFloat (block + 11, 40);
					SetFloat (block + 13, 200);
				}
				Step ();
				SetFloat (2, GetFloat (0));
				SetFloat (4, GetFloat (0));
				for (int o = 0; o < 2; o++)
					ResetOutput (o);
			}
		}

		void TrackOutputs ()
		{
			for (int o = 0; o < 2; o++)
			{
				float value = GetFloat (Live + 2 * o);
				SetFloat (OutputMinMax + 4 * o, Math.Min (GetFloat (OutputMinMax + 4 * o), value));
				SetFloat (OutputMinMax + 4 * o + 2, Math.Max (GetFloat (OutputMinMax + 4 * o + 2), value));
			}
		}

		void ResetOutput (int o)
		{
			SetFloat (OutputMinMax + 4 * o, GetFloat (Live + 2 * o));
			SetFloat (OutputMinMax + 4 * o + 2, GetFloat (Live + 2 * o));
		}

		void XalisCommand (byte code)
		{
			if (code == 3 || code == 4)
				Image[2 * Live + 25] &= (byte) ~(1 << (code - 1));
			else if (code == 6 || code == 7)
				ResetOutput (code - 6);
		}

		#endregion
	}

	static class Program
	{
		/// <summary>
		/// Instrument.exe [port] [model]: listens on 127.0.0.1:port (0 or none: a free port) and prints
		/// the port on the first line of its output. It runs until it is killed. The model (920D0,
		/// 900D1, 920D2, CUB233.200, CUBIX.V1, 9200P2, 3000P2) makes it act as that instrument.
		/// </summary>
		static void Main (string[] args)
		{
			Instrument instrument = new Instrument ();
			if (args.Length > 1)
				instrument.Load (args[1]);
			instrument.Start (args.Length > 0 ? int.Parse (args[0]) : 0);
			Console.WriteLine (instrument.Port);
			Thread.Sleep (Timeout.Infinite);
		}
	}
}
