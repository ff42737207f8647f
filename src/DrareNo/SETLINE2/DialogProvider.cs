/*
 * Builds small modal text prompts for the workbench. DialogProvider hands out TextInputDialogs
 * owned by the window given to its static MainWindow setter. Each dialog shows a prompt over a
 * text box with OK and Cancel. The caller shows the dialog, then reads IsOK and Input.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Makes the workbench's small dialogs, owned by the main window.
	/// </summary>
	public static class DialogProvider
	{
		/// <summary>
		/// Write-only; until it is set, dialogs are made with a null Owner.
		/// </summary>
		private static MainWindow mainWindow;

		public static MainWindow MainWindow
		{
			set { mainWindow = value; }
		}

		public static TextInputDialog CreateTextInputDialog(string title, string prompt)
		{
			TextInputDialog tid = new TextInputDialog(title, prompt);
			tid.Owner = mainWindow;
			return tid;
		}
	}

	/// <summary>
	/// Asks for one line of text; IsOK tells whether it was confirmed.
	/// </summary>
	public class TextInputDialog : Form
	{
		private readonly TextBox inputBox = new TextBox();

		public TextInputDialog(string title, string prompt)
		{
			Text = title;
			ClientSize = new Size(360, 100);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			Label label = new Label() { Text = prompt, Location = new Point(10, 10), AutoSize = true };
			inputBox.SetBounds(10, 32, 340, 20);
			// Both buttons carry a DialogResult, so a click closes a modal dialog and sets the
			// result IsOK reads; AcceptButton and CancelButton map Enter and Escape to them.
			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(194, 66) };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(275, 66) };
			Controls.AddRange(new Control[] { label, inputBox, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public string Input
		{
			get { return inputBox.Text; }
			set { inputBox.Text = value; }
		}

		public bool IsOK
		{
			get { return DialogResult == DialogResult.OK; }
		}
	}
}
