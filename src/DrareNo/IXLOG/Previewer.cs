using System.Drawing;
using System.Windows.Forms;
using DrareNo.SETLINE2;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// Shows a report written as HTML. No HTML engine is at hand to render it inside, so it names
	/// the file and opens it in the system's viewer, as the document browser does.
	/// </summary>
	public class Previewer : Form
	{
		public Previewer(string htmlPath)
		{
			DocBrowserUI ui = new DocBrowserUI(null);
			ui.File = htmlPath;
			ui.Dock = DockStyle.Fill;
			Controls.Add(ui);
			ClientSize = new Size(500, 150);
			StartPosition = FormStartPosition.CenterParent;
		}
	}
}
