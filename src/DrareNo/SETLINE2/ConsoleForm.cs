using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// The program's console output (Console.Out) in a window, kept from the first GetInstance on
	/// while still written to the original output. Closing only hides it.
	/// </summary>
	public class ConsoleForm : Form
	{
		private static ConsoleForm instance = null;
		private readonly TextBox outputBox = new TextBox();

		private ConsoleForm()
		{
			Text = "Console";
			ClientSize = new Size(640, 400);
			outputBox.Multiline = true;
			outputBox.ReadOnly = true;
			outputBox.ScrollBars = ScrollBars.Both;
			outputBox.WordWrap = false;
			outputBox.Dock = DockStyle.Fill;
			outputBox.Font = new Font(FontFamily.GenericMonospace, 9);
			Controls.Add(outputBox);
			CreateHandle();
			Console.SetOut(TextWriter.Synchronized(new Tee(this, Console.Out)));
		}

		public static ConsoleForm GetInstance()
		{
			if (instance == null)
			{
				instance = new ConsoleForm();
			}
			return instance;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}

		private void Append(string s)
		{
			if (IsHandleCreated)
			{
				BeginInvoke(new MethodInvoker(delegate { outputBox.AppendText(s); }));
			}
		}

		/// <summary>
		/// Writes to the window and to the output it replaced.
		/// </summary>
		private class Tee : TextWriter
		{
			private readonly ConsoleForm form;
			private readonly TextWriter original;

			public Tee(ConsoleForm form, TextWriter original)
			{
				this.form = form;
				this.original = original;
			}

			public override Encoding Encoding
			{
				get { return original.Encoding; }
			}

			public override void Write(char value)
			{
				Write(value.ToString());
			}

			public override void Write(string value)
			{
				original.Write(value);
				form.Append(value);
			}
		}
	}
}
