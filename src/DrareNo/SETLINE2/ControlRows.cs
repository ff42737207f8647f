using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Lays the tool pages' controls out in rows at the top of the page.
	/// </summary>
	internal static class ControlRows
	{
		/// <summary>
		/// A panel docked at the top: a string gives a label, a control stands as it is, null ends
		/// the row.
		/// </summary>
		internal static FlowLayoutPanel Build(params object[] items)
		{
			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.Dock = DockStyle.Top;
			panel.AutoSize = true;
			Control last = null;
			foreach (object item in items)
			{
				if (item == null)
				{
					panel.SetFlowBreak(last, true);
					continue;
				}
				last = item as Control;
				if (last == null)
				{
					last = new Label();
					last.Text = (string) item;
					((Label) last).AutoSize = true;
					last.Margin = new Padding(3, 8, 0, 0);
				}
				panel.Controls.Add(last);
			}
			return panel;
		}

		/// <summary>
		/// A button that runs action when clicked.
		/// </summary>
		internal static Button Button(string text, MethodInvoker action)
		{
			Button button = new Button();
			button.Text = text;
			button.AutoSize = true;
			button.Click += delegate { action(); };
			return button;
		}

		/// <summary>
		/// A push button that stays down while running: a click calls stop when it is down, start
		/// otherwise; the activity sets Checked when its thread starts and ends. Enabled once a
		/// stream is chosen.
		/// </summary>
		internal static CheckBox StartStop(MethodInvoker start, MethodInvoker stop)
		{
			CheckBox box = new CheckBox();
			box.Appearance = Appearance.Button;
			box.AutoCheck = false;
			box.Enabled = false;
			box.Text = "Start";
			box.Click += delegate { if (box.Checked) stop(); else start(); };
			box.CheckedChanged += delegate { box.Text = box.Checked ? "Stop" : "Start"; };
			return box;
		}

		internal static void Dialog(Form dialog, string title, System.Drawing.Size clientSize)
		{
			dialog.Text = title;
			dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
			dialog.MaximizeBox = dialog.MinimizeBox = false;
			dialog.StartPosition = FormStartPosition.CenterParent;
			dialog.ClientSize = clientSize;
		}

		internal static NumericUpDown Number(decimal minimum, decimal maximum, decimal value)
		{
			NumericUpDown number = new NumericUpDown();
			number.Minimum = minimum;
			number.Maximum = maximum;
			number.Value = value;
			number.Width = 70;
			return number;
		}
	}
}
