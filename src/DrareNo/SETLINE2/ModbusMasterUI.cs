/*
 * Builds the page of a ModbusMaster and turns its buttons into calls on the master. The
 * constructor wires the stream chooser to master.Connection and lays out rows through
 * ControlRows.Build, with the master's console filling the rest. Every button action goes through
 * Run, so an exception shows up on the console instead of escaping the click handler. Block reads
 * and writes also go through Online, which keeps the connection online for the length of one call.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// The Modbus master's page: the stream; a raw request typed in hex, sent by Send or every
	/// interframe milliseconds from Start to Stop, its reply shown in hex; floats read from or
	/// written to registers and bytes forced as coils from an address; the calibration commands.
	/// Commands, replies and errors (a Modbus exception reply among them) go to the console below.
	/// </summary>
	public class ModbusMasterUI : UserControl
	{
		private readonly ModbusMaster master;
		internal readonly NumericUpDown interframeUpDown = ControlRows.Number(10, 60000, 1000);
		internal readonly CheckBox startStopCheckBox;
		internal readonly StreamComboBox connectionComboBox = new StreamComboBox();
		internal readonly TextBox requestBox = new TextBox();
		internal readonly TextBox replyBox = new TextBox();
		internal readonly NumericUpDown addressUpDown = ControlRows.Number(0, 65535, 0);
		internal readonly NumericUpDown countUpDown = ControlRows.Number(1, 60, 1);
		internal readonly TextBox valuesBox = new TextBox();
		private readonly NumericUpDown modelUpDown = ControlRows.Number(0, 65535, 0);
		private readonly NumericUpDown optionsUpDown = ControlRows.Number(0, 65535, 0);
		private readonly NumericUpDown extendedUpDown = ControlRows.Number(0, 255, 0);
		private readonly TextBox serialBox = new TextBox();
		private readonly ComboBox outputModelBox = new ComboBox();
		private readonly NumericUpDown outputUpDown = ControlRows.Number(1, 3, 1);
		private readonly NumericUpDown stepUpDown = ControlRows.Number(0, 255, 0);
		private readonly NumericUpDown voltageUpDown = ControlRows.Number(0, 1000, 0);
		private readonly NumericUpDown currentUpDown = ControlRows.Number(0, 1000, 0);

		public ModbusMasterUI(ModbusMaster master)
		{
			this.master = master;
			// Until a stream is selected, starting has nothing to talk to; the selection handler
			// enables this box only for a non-null stream.
			startStopCheckBox = ControlRows.StartStop(master.StartMaster, master.StopMaster);
			connectionComboBox.StreamSelected += delegate(InteractiveStream s)
			{
				master.Connection = s;
				startStopCheckBox.Enabled = s != null;
			};
			requestBox.Width = replyBox.Width = valuesBox.Width = 250;
			replyBox.ReadOnly = true;
			// Three decimals let the voltage and current references be entered to the thousandth,
			// up to 1000.
			voltageUpDown.DecimalPlaces = currentUpDown.DecimalPlaces = 3;
			outputModelBox.DropDownStyle = ComboBoxStyle.DropDownList;
			outputModelBox.Items.AddRange(new object[] { "WK 6000", "Telis 9000", "Ulcos 800" });
			// OutputCalibration switches on this index: 0 and 1 pick their own routines, and any
			// other index picks the third.
			outputModelBox.SelectedIndex = 0;

			ScriptConsoleActivityUI consoleUI = new ScriptConsoleActivityUI(master.Console);
			consoleUI.Dock = DockStyle.Fill;
			Controls.Add(consoleUI);
			// Send goes straight to execute, which calls Run itself; the other buttons are wrapped
			// by the Button helper below.
			Controls.Add(ControlRows.Build(
				"Connection:", connectionComboBox, "Interframe (ms):", interframeUpDown, startStopCheckBox, null,
				"Request (hex):", requestBox, ControlRows.Button("Send", execute), "Reply:", replyBox, null,
				"Address:", addressUpDown, "Count:", countUpDown, "Values:", valuesBox,
				Button("Read float", ReadOneFloat), Button("Read floats", ReadFloats),
				Button("Write floats", WriteFloats), Button("Write bytes (hex)", WriteBytes), null,
				Button("Reset line EEPROM", master.ResetLineEEPROM), Button("Set line identity", SetLineIdentity),
				"Model:", modelUpDown, "Options:", optionsUpDown, Button("Set identity", SetIdentity),
				"Serial:", serialBox, "Extended options:", extendedUpDown, Button("Set identity with serial", SetIdentityWithSerial), null,
				outputModelBox, "Output:", outputUpDown, Button("Output calibration", OutputCalibration),
				"Step:", stepUpDown, "V ref:", voltageUpDown, "I ref:", currentUpDown,
				Button("WK 6000 input calibration", InputCalibration)));
		}

		private Button Button(string text, MethodInvoker action)
		{
			// Wraps the action in Run so its exceptions reach the console rather than the click
			// handler.
			return ControlRows.Button(text, delegate { Run(action); });
		}

		/// <summary>
		/// Errors are shown on the console, a Modbus exception reply by its cause.
		/// </summary>
		private void Run(MethodInvoker action)
		{
			try
			{
				action();
			}
			catch (ModbusToolkit.ModbusReplyException e)
			{
				// Cause and function code print as two hex digits; for example, cause 2 to
				// function 3 reads "Modbus exception 02 (...) to function 03".
				master.Console.Exception = string.Format("Modbus exception {0:X2} ({1}) to function {2:X2}",
					e.ExceptionCause, e.Cause, e.FunctionCode);
			}
			catch (Exception e)
			{
				master.Console.Exception = e.Message;
			}
		}

		/// <summary>
		/// Sends the typed request once; between Start and Stop the master calls it every
		/// interframe period.
		/// </summary>
		internal void execute()
		{
			Run(delegate
			{
				// Cleared first, so that if ExecuteRequest throws, the reply to an earlier request
				// is not left showing.
				replyBox.Text = "";
				replyBox.Text = master.ExecuteRequest(requestBox.Text);
				// The reply is parsed back from hex and checked for a Modbus exception from offset
				// 0; a thrown ModbusReplyException lands in Run's first handler.
				ModbusToolkit.CheckModbusException(Toolkit.HexaStringToBytes(replyBox.Text), 0);
			});
		}

		/// <summary>
		/// ReadFloats, WriteFloats and WriteBytes leave going online to their caller.
		/// </summary>
		private void Online(MethodInvoker action)
		{
			// The Guid from GoOnline goes back to GoOffline in finally, so the connection goes
			// offline even when the action throws.
			Guid id = master.Connection.GoOnline();
			try
			{
				action();
			}
			finally
			{
				master.Connection.GoOffline(id);
			}
		}

		private int Address
		{
			get { return (int) addressUpDown.Value; }
		}

		private void ShowFloats(params float[] values)
		{
			// Uses invariant culture with a space between values; for example, 1.5 and 2 show as
			// "1.5 2", the form WriteFloats parses back.
			valuesBox.Text = string.Join(" ", values.Select(v => v.ToString(CultureInfo.InvariantCulture)));
		}

		private void ReadOneFloat()
		{
			ShowFloats(master.ReadOneFloat(Address));
		}

		private void ReadFloats()
		{
			Online(delegate { ShowFloats(master.ReadFloats(Address, (int) countUpDown.Value)); });
		}

		private void WriteFloats()
		{
			// Parsed before going online, so a bad number throws into Run without the connection
			// being opened.
			float[] values = valuesBox.Text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
				.Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
			Online(delegate { master.WriteFloats(Address, values); });
		}

		private void WriteBytes()
		{
			// Spaces are dropped first, so "01 02" and "0102" give the same bytes.
			byte[] values = Toolkit.HexaStringToBytes(valuesBox.Text.Replace(" ", ""));
			Online(delegate { master.WriteBytes(Address, values); });
		}

		private void SetLineIdentity()
		{
			string serial = master.SetLineIdentity();
			if (serial != null)
				master.Console.Status = "Line identity set: " + serial;
		}

		private void SetIdentity()
		{
			master.SetIdentity((ushort) modelUpDown.Value, (ushort) optionsUpDown.Value);
		}

		private void SetIdentityWithSerial()
		{
			// Converting the decimal Options value to a byte throws OverflowException above 255,
			// which Run shows on the console; SetIdentity without a serial takes the full 0 to
			// 65535.
			master.SetIdentity(serialBox.Text, (ushort) modelUpDown.Value, (byte) optionsUpDown.Value, (byte) extendedUpDown.Value);
		}

		private void OutputCalibration()
		{
			int output = (int) outputUpDown.Value;
			switch (outputModelBox.SelectedIndex)
			{
				case 0:
					master.Wk6000_output_calibration(output);
					break;
				case 1:
					master.Telis9000_output_calibration(output);
					break;
				default:
					master.Ulcos800_output_calibration(output);
					break;
			}
		}

		private void InputCalibration()
		{
			master.Wk6000_input_calibration((byte) stepUpDown.Value, (float) voltageUpDown.Value, (float) currentUpDown.Value);
		}
	}
}
