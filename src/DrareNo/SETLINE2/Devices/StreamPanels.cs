/*
 * StreamPanel builds the identifier box and the two timeout spinners shared by streams, and copies
 * them to and from an InteractiveStream. Subclasses supply the identifier caption and the
 * identifiers offered. SerialPortPanel adds line settings, and calls the base first in Populate
 * and Validate so the shared fields are handled before its own.
 */
using System;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// The settings every stream has: its identifier (offered among known ones, or typed) and
	/// its read and write timeouts.
	/// </summary>
	public abstract class StreamPanel : ConfigurationPanel
	{
		private readonly ComboBox identifierBox;
		private readonly NumericUpDown readTimeoutBox;
		private readonly NumericUpDown writeTimeoutBox;

		protected StreamPanel(string identifierCaption, string[] knownIdentifiers)
		{
			// A plain ComboBox keeps its DropDown style, so an identifier can be typed as well as
			// picked. Validate reads Text, not SelectedItem.
			identifierBox = AddField(identifierCaption, new ComboBox());
			identifierBox.Items.AddRange(knownIdentifiers);
			// The range -1 to int.MaxValue fits in int, so the cast back in Validate cannot
			// overflow.
			readTimeoutBox = AddNumber("Read timeout (ms)", -1, int.MaxValue);
			writeTimeoutBox = AddNumber("Write timeout (ms)", -1, int.MaxValue);
		}

		public override void Populate(PropertyStub ps)
		{
			InteractiveStream stream = (InteractiveStream)ps;
			identifierBox.Text = stream.DeviceIdentifier;
			// NumericUpDown.Value throws ArgumentOutOfRangeException outside its range, so a
			// stored timeout below -1 stops Populate here.
			readTimeoutBox.Value = stream.ReadTimeout;
			writeTimeoutBox.Value = stream.WriteTimeout;
		}

		public override void Validate(PropertyStub ps)
		{
			InteractiveStream stream = (InteractiveStream)ps;
			stream.DeviceIdentifier = identifierBox.Text;
			stream.ReadTimeout = (int)readTimeoutBox.Value;
			stream.WriteTimeout = (int)writeTimeoutBox.Value;
		}
	}

	/// <summary>
	/// A TCP/IP client's peer, "host:port" (port 80 when left out).
	/// </summary>
	public class TcpClientPanel : StreamPanel
	{
		/// <summary>
		/// No identifiers are offered, so the host and port are always typed.
		/// </summary>
		public TcpClientPanel() : base("Host:port", new string[0])
		{
		}

		public override string InternalTitle
		{
			get { return "TCP/IP"; }
		}
	}

	/// <summary>
	/// A serial port's name (among the ports of this machine) and line settings.
	/// </summary>
	public class SerialPortPanel : StreamPanel
	{
		private readonly NumericUpDown baudRateBox;
		private readonly ComboBox parityBox;
		private readonly ComboBox stopBitsBox;
		private readonly CheckBox rtsBox;
		private readonly CheckBox dtrBox;

		/// <summary>
		/// Port names are read once, when the panel is built. Ports that appear later are offered
		/// only by a new panel.
		/// </summary>
		public SerialPortPanel() : base("Port", System.IO.Ports.SerialPort.GetPortNames())
		{
			baudRateBox = AddNumber("Baud rate", 1, int.MaxValue);
			parityBox = AddChoice("Parity", typeof(System.IO.Ports.Parity));
			stopBitsBox = AddChoice("Stop bits", typeof(System.IO.Ports.StopBits));
			rtsBox = AddField("RTS", new CheckBox());
			dtrBox = AddField("DTR", new CheckBox());
		}

		public override string InternalTitle
		{
			get { return "Serial port"; }
		}

		public override void Populate(PropertyStub ps)
		{
			base.Populate(ps);
			// The same stub is cast again, so it must be a SerialPort as well as an
			// InteractiveStream.
			SerialPort port = (SerialPort)ps;
			baudRateBox.Value = port.BaudRate;
			parityBox.SelectedItem = port.Parity.ToString();
			stopBitsBox.SelectedItem = port.StopBits.ToString();
			rtsBox.Checked = port.RTS;
			dtrBox.Checked = port.DTR;
		}

		public override void Validate(PropertyStub ps)
		{
			base.Validate(ps);
			SerialPort port = (SerialPort)ps;
			port.BaudRate = (int)baudRateBox.Value;
			// Parity and stop bits are parsed back from their names, so an empty choice makes
			// Enum.Parse throw.
			port.Parity = (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), (string)parityBox.SelectedItem);
			port.StopBits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), (string)stopBitsBox.SelectedItem);
			port.RTS = rtsBox.Checked;
			port.DTR = dtrBox.Checked;
		}
	}
}
