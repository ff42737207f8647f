/*
 * Lists the Welcome object's recent workspace paths under the big logo. Each one is a link showing
 * the file name, with the full path as its tooltip, and clicking it asks the main window to load
 * that workspace.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// The start page: the recently used workspaces, each opened by a click.
	/// </summary>
	public class WelcomeUI : UserControl
	{
		public WelcomeUI(Welcome welcome)
		{
			FlowLayoutPanel list = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(20) };
			list.Controls.Add(new PictureBox() { Image = BrandManager.GetBitmap("bigLogo"), SizeMode = PictureBoxSizeMode.AutoSize });
			list.Controls.Add(new Label() { Text = "Recent workspaces", AutoSize = true, Font = new Font(Font.FontFamily, 14, FontStyle.Bold) });
			foreach (string path in welcome.MostRecentlyUsedWorkspaces)
			{
				// Empty slots in the recent list come as null and get no link.
				if (path == null)
					continue;
				LinkLabel link = new LinkLabel() { Text = Path.GetFileName(path), AutoSize = true, Tag = path };
				new ToolTip().SetToolTip(link, path);
				// The path is read back from Tag, which holds the full path, while Text holds only
				// the file name.
				link.LinkClicked += delegate { Setline2.MainWindow.LoadWorkspaceFrom((string)link.Tag); };
				list.Controls.Add(link);
			}
			Controls.Add(list);
		}
	}
}
