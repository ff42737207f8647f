/*
 * Builds a dialog from a stream's own configuration panel plus a Modbus address box. OK writes the
 * panel's values into the stream and then closes with OK, after which the caller reads
 * ModbusAddress. Each subclass only picks the panel that matches its stream type.
 */
using System.Drawing;
using System.Windows.Forms;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// Asks for a connection's settings (the stream's own panel) and the instrument's Modbus
	/// address before going online or uploading over it; OK writes the settings to the stream.
	/// </summary>
	public class StartStreamConfig : Form
	{
		private readonly NumericUpDown addressBox = new NumericUpDown();

		protected StartStreamConfig(InteractiveStream stream, ConfigurationPanel panel)
		{
			panel.Populate(stream);
			panel.Dock = DockStyle.Fill;
			// The 1 to 247 range keeps the byte cast in ModbusAddress in range. Setting a value
			// outside it, such as 0, makes NumericUpDown throw.
			addressBox.Minimum = 1;
			addressBox.Maximum = 247;
			Button ok = ControlRows.Button("OK", delegate { panel.Validate(stream); DialogResult = DialogResult.OK; });
			Button cancel = ControlRows.Button("Cancel", delegate { DialogResult = DialogResult.Cancel; });
			FlowLayoutPanel rows = ControlRows.Build("Modbus address", addressBox, null, ok, cancel);
			rows.Dock = DockStyle.Bottom;
			// WinForms docks the last-added control first, so the rows claim the bottom strip and
			// the panel fills what is left.
			Controls.Add(panel);
			Controls.Add(rows);
			AcceptButton = ok;
			CancelButton = cancel;
			Text = panel.InternalTitle;
			ClientSize = new Size(340, 260);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
		}

		public byte ModbusAddress
		{
			get { return (byte)addressBox.Value; }
			set { addressBox.Value = value; }
		}
	}

	public class StartTcpConfig : StartStreamConfig
	{
		public StartTcpConfig(TcpClient stream) : base(stream, new TcpClientPanel())
		{
		}
	}

	public class StartSerialConfig : StartStreamConfig
	{
		public StartSerialConfig(SerialPort stream) : base(stream, new SerialPortPanel())
		{
		}
	}
}
