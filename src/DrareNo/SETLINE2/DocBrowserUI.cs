using System;
using System.IO;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Shows the document a DocBrowser names: its file name, folder, size and date, and a button
	/// that opens it in the system's viewer (no HTML engine is at hand to show it inside).
	/// </summary>
	public class DocBrowserUI : UserControl
	{
		internal readonly Label nameLabel = new Label();
		internal readonly Label detailsLabel = new Label();
		private string file = null;

		public DocBrowserUI(DocBrowser browser)
		{
			nameLabel.AutoSize = detailsLabel.AutoSize = true;
			nameLabel.Font = new System.Drawing.Font(Font.FontFamily, 14, System.Drawing.FontStyle.Bold);
			Controls.Add(ControlRows.Build(nameLabel, null, detailsLabel, null, ControlRows.Button("Open", Open)));
		}

		public string File
		{
			set
			{
				file = value;
				FileInfo info = new FileInfo(value);
				nameLabel.Text = info.Name;
				detailsLabel.Text = info.Exists
					? string.Format("{0}\n{1} bytes, {2}", info.DirectoryName, info.Length, info.LastWriteTime)
					: string.Format("{0}\nnot found", info.DirectoryName);
			}
		}

		private void Open()
		{
			try
			{
				SystemToolkit.Open(file);
			}
			catch (Exception e)
			{
				MessageBox.Show(this, e.Message, file);
			}
		}
	}
}
