using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// Shows a script console: its status, comment and estimated time to completion, the dialog
	/// the script opens (instructions, picture, up to four buttons, an input box) and a log of
	/// debug lines and exceptions. The console raises its events on the script's thread: they
	/// are carried onto this control's thread, the dialog synchronously so that it is on screen
	/// before the script waits for the answer.
	/// </summary>
	public class ScriptConsoleActivityUI : UserControl
	{
		private readonly ScriptConsole console;
		private readonly Label statusLabel = new Label();
		private readonly Label commentLabel = new Label();
		private readonly Label etcLabel = new Label();
		private readonly FlowLayoutPanel dialogPanel = new FlowLayoutPanel();
		private readonly Label instructionsLabel = new Label();
		private readonly PictureBox pictureBox = new PictureBox();
		private readonly Button[] buttons = new Button[4];
		private readonly MaskedTextBox inputBox = new MaskedTextBox();
		private readonly TextBox logBox = new TextBox();
		private ScriptConsole.StringEventDelegate answer = null;

		public ScriptConsoleActivityUI(ScriptConsole console)
		{
			this.console = console;
			statusLabel.Font = new Font(Font.FontFamily, 14, FontStyle.Bold);
			foreach (Label l in new Label[] { etcLabel, commentLabel, statusLabel })
			{
				l.Dock = DockStyle.Top;
				l.AutoSize = true;
			}
			instructionsLabel.AutoSize = true;
			pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
			dialogPanel.Controls.AddRange(new Control[] { instructionsLabel, pictureBox });
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i] = new Button();
				buttons[i].Click += delegate(object sender, EventArgs e) { Answer(((Button)sender).Text); };
				dialogPanel.Controls.Add(buttons[i]);
			}
			inputBox.Width = 200;
			inputBox.KeyPress += delegate(object sender, KeyPressEventArgs e) { if (e.KeyChar == '\r') Answer(inputBox.Text); };
			dialogPanel.Controls.Add(inputBox);
			dialogPanel.Dock = DockStyle.Top;
			dialogPanel.AutoSize = true;
			dialogPanel.Visible = false;
			logBox.Multiline = true;
			logBox.ReadOnly = true;
			logBox.ScrollBars = ScrollBars.Vertical;
			logBox.Dock = DockStyle.Fill;
			Controls.AddRange(new Control[] { logBox, dialogPanel, etcLabel, commentLabel, statusLabel });

			console.StatusChanged += ConsoleStatusChanged;
			console.CommentChanged += ConsoleCommentChanged;
			console.DebugAdded += ConsoleDebugAdded;
			console.ExceptionSet += ConsoleExceptionSet;
			console.EtcUpdated += ConsoleEtcUpdated;
			console.DialogUpdated += ConsoleDialogUpdated;
			console.DialogResetted += ConsoleDialogResetted;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				console.StatusChanged -= ConsoleStatusChanged;
				console.CommentChanged -= ConsoleCommentChanged;
				console.DebugAdded -= ConsoleDebugAdded;
				console.ExceptionSet -= ConsoleExceptionSet;
				console.EtcUpdated -= ConsoleEtcUpdated;
				console.DialogUpdated -= ConsoleDialogUpdated;
				console.DialogResetted -= ConsoleDialogResetted;
			}
			base.Dispose(disposing);
		}

		private void OnThisThread(MethodInvoker m, bool wait)
		{
			if (!InvokeRequired)
				m();
			else if (wait)
				Invoke(m);
			else
				BeginInvoke(m);
		}

		internal void ConsoleStatusChanged(string s)
		{
			OnThisThread(delegate { statusLabel.Text = s; }, false);
		}

		internal void ConsoleCommentChanged(string s)
		{
			OnThisThread(delegate { commentLabel.Text = s; }, false);
		}

		internal void ConsoleDebugAdded(string s)
		{
			OnThisThread(delegate { logBox.AppendText(s + Environment.NewLine); }, false);
		}

		internal void ConsoleExceptionSet(string s)
		{
			OnThisThread(delegate { logBox.AppendText("Error: " + s + Environment.NewLine); }, false);
		}

		internal void ConsoleEtcUpdated(uint ts)
		{
			OnThisThread(delegate { etcLabel.Text = "Time to completion: " + TimeSpan.FromSeconds(ts); }, false);
		}

		/// <summary>
		/// All-null arguments close the dialog. A null or empty button label hides that button;
		/// a null mask hides the input box, an empty one takes free text ended by Enter.
		/// </summary>
		internal void ConsoleDialogUpdated(ScriptConsole.StringEventDelegate callback, string instructions, string picturePath, string btn1, string btn2, string btn3, string btn4, string inputMask)
		{
			OnThisThread(delegate {
				answer = callback;
				instructionsLabel.Text = instructions;
				pictureBox.ImageLocation = picturePath;
				pictureBox.Visible = picturePath != null;
				string[] labels = { btn1, btn2, btn3, btn4 };
				for (int i = 0; i < buttons.Length; i++)
				{
					buttons[i].Text = labels[i];
					buttons[i].Visible = !string.IsNullOrEmpty(labels[i]);
				}
				inputBox.Visible = inputMask != null;
				inputBox.Mask = inputMask;
				inputBox.Text = "";
				dialogPanel.Visible = instructions != null;
				EnableAnswers(true);
			}, true);
		}

		internal void ConsoleDialogResetted()
		{
			OnThisThread(delegate { EnableAnswers(true); }, false);
		}

		private void EnableAnswers(bool enabled)
		{
			foreach (Button b in buttons)
				b.Enabled = enabled && answer != null;
			inputBox.Enabled = enabled && answer != null;
		}

		/// <summary>
		/// One answer per question: the inputs stay disabled until the next dialog or a reset.
		/// </summary>
		private void Answer(string text)
		{
			EnableAnswers(false);
			if (answer != null)
				answer(text);
		}
	}
}
