/*
 * Shows each exception as its type name and message, in a read-only scrollable box. The OK button
 * closes the dialog with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// Lists the errors met while looking for connections, one line each.
	/// </summary>
	public class ExceptionsBriefDialog : Form
	{
		public ExceptionsBriefDialog(List<Exception> exceptions)
		{
			TextBox box = new TextBox();
			box.Multiline = true;
			box.ReadOnly = true;
			box.ScrollBars = ScrollBars.Both;
			box.Dock = DockStyle.Fill;
			// ConvertAll keeps the list's order, and an empty list leaves the box blank.
			box.Lines = exceptions.ConvertAll(e => e.GetType().Name + ": " + e.Message).ToArray();
			Button ok = new Button();
			ok.Text = "OK";
			ok.Dock = DockStyle.Bottom;
			ok.DialogResult = DialogResult.OK;
			Controls.Add(box);
			Controls.Add(ok);
			AcceptButton = ok;
			Text = "Errors";
			ClientSize = new Size(500, 200);
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
