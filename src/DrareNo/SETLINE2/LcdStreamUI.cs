using System.Windows.Forms;

using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// The LCD stream's page: the stream, Start/Stop, the screen and its five keys. The keys work
	/// while the stream runs, and stay disabled from a press until the stream has sent it. Errors go to
	/// the console below.
	/// </summary>
	public class LcdStreamUI : UserControl
	{
		internal readonly LcdDisplay LCD = new LcdDisplay();
		internal readonly CheckBox startStopCheckBox;
		internal readonly StreamComboBox connectionComboBox = new StreamComboBox();
		private readonly Panel keys = new Panel();

		public LcdStreamUI(LcdStream lcdStream)
		{
			startStopCheckBox = ControlRows.StartStop(
				delegate { startStopCheckBox.Enabled = false; lcdStream.Start(); },
				delegate { startStopCheckBox.Enabled = false; lcdStream.Stop(); });
			connectionComboBox.StreamSelected += delegate(InteractiveStream s)
			{
				lcdStream.Connection = s;
				startStopCheckBox.Enabled = s != null;
			};
			startStopCheckBox.CheckedChanged += delegate { keys.Enabled = startStopCheckBox.Checked; };
			keys.Enabled = false;
			keys.Size = new System.Drawing.Size(240, 150);
			AddKey(keys, "Up", 80, 0, lcdStream.Up);
			AddKey(keys, "Left", 0, 50, lcdStream.Left);
			AddKey(keys, "Center", 80, 50, lcdStream.Center);
			AddKey(keys, "Right", 160, 50, lcdStream.Right);
			AddKey(keys, "Down", 80, 100, lcdStream.Down);
			AutoScroll = true;
			ScriptConsoleActivityUI consoleUI = new ScriptConsoleActivityUI(lcdStream.Console);
			consoleUI.Dock = DockStyle.Fill;
			Controls.Add(consoleUI);
			Controls.Add(ControlRows.Build("Connection:", connectionComboBox, startStopCheckBox, null, LCD, null, keys));
		}

		private void AddKey(Panel panel, string text, int x, int y, MethodInvoker press)
		{
			Button key = ControlRows.Button(text, delegate { keys.Enabled = false; press(); });
			key.AutoSize = false;
			key.SetBounds(x, y, 75, 45);
			panel.Controls.Add(key);
		}

		/// <summary>
		/// The stream calls it from its thread once a key press is sent.
		/// </summary>
		internal void EnableButtons()
		{
			BeginInvoke((MethodInvoker) delegate { keys.Enabled = true; });
		}
	}
}
