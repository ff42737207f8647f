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
// Load(model) makes it a ZENRETIX ULCOS 900 ("920D0", "900D1", "920D2"), a JALNERIX CUB233 .200
// ("CUB233.200"), a ZENRETIX ULCOS 800 ("820F0", "800F1", "820F2"), ULCOS 600I ("620I0", "600I1",
// "620I2") or ULCOS 600V ("620V0", "600V1", "620V2"): it preloads the identity the detection reads
// (register 5000: family 94 and firmware index; the identity block, registers 18-22 for the 900,
// CUB233 and 800, 42-46 for the 600: letters, serial, product family, relays/outputs byte (bit 5:
// voltage input), firmware) and a factory configuration (a 4-20 mA input shown 0-100 on the 900, a
// 10 kHz frequency input shown 0-100 on the 800, a 0-5 A input shown 0-250 A on the 600I, a
// 0-500 V input shown 0-20 kV on the 600V; alarm thresholds at half and three quarters of the
// display, 4-20 mA outputs), then acts as the instrument on its own registers: each read starting
// at register 0 (the live values) moves the measured value one step along its range and recomputes
// the displayed value, its min/max, alarm, latch and relay states and the output values from the
// configuration registers; a write of the command byte (byte 164; 212 on the 600) clears latched
// alarm 1 (1) or 2 (2) or resets min/max (5). The 600 keeps its thresholds, display limit and
// output input range deflated: [unit (1 = thousands)][decimals][int16 mantissa]. The 800 shows its
// pressed key in the high byte of register 77 (31: none).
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
		/// A model: identity (product family; relays/outputs byte: bits 2-4 relays, bits 0-1 analog
		/// outputs, bit 5 voltage input) and where its blocks lie (registers; the 600's display limit
		/// as a byte of the input block). Decimals: settings deflated (600) rather than floats.
		/// </summary>
		sealed class Model
		{
			public int Family, Io, Identity = 18, Product = 24, Input = 27, Live = 73, Alarms = 129, Outputs = 99, CommandByte = 164, Limit, Decimals = 1;
			public bool Deflated;
			public float[] Range;                // measured range and display of the factory configuration

			public static Model Ulcos900 (int family, int io) { return new Model { Family = family, Io = io, Range = new float[] { 4, 20, 0, 100 } }; }
			// The ULCOS 800 shows 3 less its decimals byte: 2 gives one decimal (display up to 999.9).
			public static Model Ulcos800 (int family, int io) { return new Model { Family = family, Io = io, Range = new float[] { 0, 10000, 0, 100 }, Decimals = 2 }; }
			public static Model Ulcos600 (int family, int io)
			{
				bool voltage = (io & 0x20) != 0;
				return new Model { Family = family, Io = io, Identity = 42, Product = 48, Input = 52, Live = 97, Alarms = 153, Outputs = 123, CommandByte = 212,
					Deflated = true, Limit = voltage ? 12 : 2, Range = voltage ? new float[] { 0, 500, 0, 500 } : new float[] { 0, 5, 0, 250 } };
			}
		}

		static readonly Dictionary<string, Model> Models = new Dictionary<string, Model> {
			{ "920D0", Model.Ulcos900 (920, 0x08) }, { "900D1", Model.Ulcos900 (900, 0x01) },
			{ "920D2", Model.Ulcos900 (920, 0x0A) }, { "CUB233.200", Model.Ulcos900 (920, 0x0A) },
			{ "820F0", Model.Ulcos800 (820, 0x08) }, { "800F1", Model.Ulcos800 (800, 0x01) }, { "820F2", Model.Ulcos800 (820, 0x0A) },
			{ "620I0", Model.Ulcos600 (620, 0x08) }, { "600I1", Model.Ulcos600 (600, 0x01) }, { "620I2", Model.Ulcos600 (620, 0x0A) },
			{ "620V0", Model.Ulcos600 (620, 0x28) }, { "600V1", Model.Ulcos600 (600, 0x21) }, { "620V2", Model.Ulcos600 (620, 0x2A) } };
		public const byte Firmware = 112;
		public const int KeyRegister = 77;
		Model m;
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
						if (m != null && pdu[0] == 3 && pdu.Length == 5 && ModbusToolkit.BytesToUShort (pdu, 1) == 0)
							Step ();
						reply = Answer (pdu);
						if (m != null && pdu[0] != 3)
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
		/// A setting at byte offset of the block at register: a float, or deflated on the 600.
		/// </summary>
		public float Setting (int register, int offset)
		{
			int b = 2 * register + offset;
			if (!m.Deflated)
				return ModbusToolkit.BytesToFloat (Image, b);
			return (float) (ModbusToolkit.BytesToShort (Image, b + 2) * (Image[b] == 1 ? 1000 : 1) / Math.Pow (10, Image[b + 1]));
		}

		/// <summary>
		/// Stores a setting; deflated, it takes the most decimals (up to 3) that keep the mantissa
		/// within 9999, in units, else in thousands.
		/// </summary>
		void SetSetting (int register, int offset, float value)
		{
			int b = 2 * register + offset;
			if (!m.Deflated)
			{
				ModbusToolkit.FloatToBytes (value, Image, b);
				return;
			}
			for (int unit = 0; unit <= 1; unit++)
				for (int decimals = 3; decimals >= 0; decimals--)
				{
					double mantissa = Math.Round (value / (unit == 1 ? 1000 : 1) * Math.Pow (10, decimals));
					if (mantissa >= -1999 && mantissa <= 9999)
					{
						Image[b] = (byte) unit;
						Image[b + 1] = (byte) decimals;
						ModbusToolkit.ShortToBytes ((short) mantissa, Image, b + 2);
						return;
					}
				}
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
			lock (Image)
			{
				m = Models[name];
				Image[10000] = 94;
				Image[10001] = Firmware;
				int id = 2 * m.Identity;
				Image[id] = (byte) 'S';
				Image[id + 1] = (byte) 'B';
				ModbusToolkit.UShortToBytes (42, Image, id + 2);
				ModbusToolkit.UShortToBytes ((ushort) m.Family, Image, id + 4);
				Image[id + 6] = (byte) m.Io;
				Image[id + 7] = Firmware;
				if (m.Deflated)
				{
					Image[2 * m.Input + (m.Limit == 2 ? 0 : 18)] = 1;   // external transformer
					Image[2 * m.Input + (m.Limit == 2 ? 1 : 19)] = (byte) (m.Limit == 2 ? 1 : 4);   // 0-5 A, 0-500 V
					SetFloat (m.Input + 14, m.Range[1]);
					ModbusToolkit.ShortToBytes ((short) m.Range[1], Image, 2 * m.Input + 16);
					SetSetting (m.Input, m.Limit, m.Range[3]);
					SetFloat (6, 50);                // the frequency input
				}
				else
				{
					Image[2 * m.Input + 2] = 1;     // 4-20 mA (900), 10 kHz (800)
					Image[2 * m.Input + 9] = (byte) m.Decimals;     // one decimal
					float[] input = { m.Range[0], m.Range[1], m.Range[2], m.Range[3], 0, 0 };
					for (int i = 0; i < input.Length; i++)
						SetFloat (m.Input + 7 + 2 * i, input[i]);
				}
				if (m.Family == 800 || m.Family == 820)
					Image[2 * KeyRegister] = 31;
				for (int a = 0; a < 2; a++)
				{
					SetSetting (m.Alarms + 11 * a, 10, m.Range[3] * (2 + a) / 4);
					SetSetting (m.Alarms + 11 * a, 18, m.Range[3] / 100);
					Image[2 * (m.Alarms + 11 * a)] = 1; // latched
				}
				for (int o = 0; o < 2; o++)
				{
					int block = m.Outputs + 15 * o;
					SetFloat (block + 1, 4);
					SetFloat (block + 3, 20);
					SetSetting (block, 10, m.Range[2]);
					SetSetting (block, 14, m.Range[3]);
					SetFloat (block + 11, 4);
					SetFloat (block + 13, 20);
				}
				SetFloat (m.Live + 22, m.Range[0]);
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
			float low = m.Deflated ? 0 : GetFloat (m.Input + 7), high = m.Deflated ? GetFloat (m.Input + 14) : GetFloat (m.Input + 9);
			float measured = GetFloat (m.Live + 22) + direction * (high - low) / 16;
			if (measured >= Math.Max (low, high) || measured <= Math.Min (low, high))
				direction = -direction;
			measured = Math.Min (Math.Max (measured, Math.Min (low, high)), Math.Max (low, high));
			SetFloat (m.Live + 22, measured);
			float shown = m.Deflated ? Scale (measured, low, high, 0, Setting (m.Input, m.Limit))
				: Scale (measured, low, high, GetFloat (m.Input + 11), GetFloat (m.Input + 13)) + GetFloat (m.Input + 17);
			if ((Image[2 * ProductBlock + 4] & 1) != 0)
				shown = GetFloat (m.Live + 24);  // simulation: the simulated value is shown
			SetFloat (0, shown);
			SetFloat (2, Math.Min (GetFloat (2), shown));
			SetFloat (4, Math.Max (GetFloat (4), shown));
			int states = 2 * m.Live + 24;
			for (int a = 0; a < AlarmsCount; a++)
			{
				int block = m.Alarms + 11 * a;
				byte bit = (byte) (1 << a);
				bool on = (Image[states] & bit) != 0;
				on = on ? shown > Setting (block, 10) - Setting (block, 18) : shown > Setting (block, 10);
				Image[states] = (byte) (on ? Image[states] | bit : Image[states] & ~bit);
				if (on && Image[2 * block] != 0)
					Image[states + 1] |= bit;
				Image[2 * m.Live + 20 + a] = (byte) (on || (Image[2 * block + 1] != 0 && (Image[states + 1] & bit) != 0) ? 1 : 0);
			}
			for (int o = 0; o < 2; o++)
			{
				int block = m.Outputs + 15 * o;
				float value = Scale (shown, Setting (block, 10), Setting (block, 14), GetFloat (block + 1), GetFloat (block + 3));
				if (Image[2 * block + 18] != 0)
					value = Math.Min (Math.Max (value, GetFloat (block + 11) / OutputScale), GetFloat (block + 13) / OutputScale);
				SetFloat (m.Live + 2 * o, value * OutputScale);
			}
			if (xalis)
				TrackOutputs ();
		}

		/// <summary>
		/// Carries out the command byte and clears it.
		/// </summary>
		void Command ()
		{
			switch (Image[m.CommandByte])
			{
				case 1:
				case 2:
					Image[2 * m.Live + 25] &= (byte) ~Image[m.CommandByte];
					break;
				case 5:
					SetFloat (2, GetFloat (0));
					SetFloat (4, GetFloat (0));
					break;
				default:
					XalisCommand (Image[m.CommandByte]);
					break;
			}
			Image[m.CommandByte] = 0;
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
		const int XalisIdentity = 22, XalisProduct = 18;
		bool xalis;

		int OutputMinMax
		{
			get { return m.Live + 14; }
		}

		int ProductBlock
		{
			get { return xalis ? XalisProduct : m.Product; }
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
			int[] x = XalisModels[name];
			xalis = false;
			Load ("920D2");
			lock (Image)
			{
				xalis = true;
				Image[10000] = 96;
				int identity = 2 * XalisIdentity;
				Array.Copy (Image, 36, Image, identity, 4);
				Array.Clear (Image, 36, identity - 36);
				ModbusToolkit.UShortToBytes ((ushort) x[0], Image, identity + 4);
				Image[identity + 6] = (byte) x[1];
				Image[identity + 7] = Firmware;
				Image[identity + 8] = Image[identity + 9] = 0;
				for (int a = 2; a < 4; a++)
				{
					SetFloat (m.Alarms + 11 * a + 5, 25 * a - 25);
					SetFloat (m.Alarms + 11 * a + 9, 1);
					Image[2 * (m.Alarms + 11 * a)] = 1; // latched
				}
				for (int o = 0; o < 2; o++)
				{
					int block = m.Outputs + 15 * o;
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
				float value = GetFloat (m.Live + 2 * o);
				SetFloat (OutputMinMax + 4 * o, Math.Min (GetFloat (OutputMinMax + 4 * o), value));
				SetFloat (OutputMinMax + 4 * o + 2, Math.Max (GetFloat (OutputMinMax + 4 * o + 2), value));
			}
		}

		void ResetOutput (int o)
		{
			SetFloat (OutputMinMax + 4 * o, GetFloat (m.Live + 2 * o));
			SetFloat (OutputMinMax + 4 * o + 2, GetFloat (m.Live + 2 * o));
		}

		void XalisCommand (byte code)
		{
			if (code == 3 || code == 4)
				Image[2 * m.Live + 25] &= (byte) ~(1 << (code - 1));
			else if (code == 6 || code == 7)
				ResetOutput (code - 6);
		}

		#endregion
	}

	static class Program
	{
		/// <summary>
		/// Instrument.exe [port] [model]: listens on 127.0.0.1:port (0 or none: a free port) and prints
		/// the port on the first line of its output. It runs until it is killed. The model (one of
		/// those Load names: ULCOS and CUB233 above, XALIS in its region) makes it act as that
		/// instrument.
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
