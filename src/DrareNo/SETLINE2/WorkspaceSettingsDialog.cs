/*
 * Shows the numbered scan-folder registry values in a list that Add (through a folder browser) and
 * Remove edit. OK rewrites the numbered values, and Cancel writes nothing.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Edits the folders the workspace scans for files (registry values scan_dir_1..n, read when
	/// the workspace starts), for the given workspace.
	/// </summary>
	public class WorkspaceSettingsDialog : Form
	{
		private readonly ListBox foldersList = new ListBox();

		public WorkspaceSettingsDialog(Workspace workspace)
		{
			Text = "Workspace settings";
			ClientSize = new Size(420, 260);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;

			string dir;
			// Reads numbers 1, 2, 3 and so on, stopping at the first value that is missing or not
			// a string, so folders past a gap are not shown.
			for (int i = 1; (dir = RegistryToolkit.ReadValue(RegistryToolkit.KeyForScanDir(i)) as string) != null; i++)
			{
				foldersList.Items.Add(dir);
			}
			GroupBox group = new GroupBox() { Text = "Scanned folders (from the next start)", Dock = DockStyle.Fill };
			foldersList.Dock = DockStyle.Fill;
			FlowLayoutPanel edit = new FlowLayoutPanel() { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, AutoSize = true };
			Button add = new Button() { Text = "Add..." };
			add.Click += delegate
			{
				using (FolderBrowserDialog fbd = new FolderBrowserDialog())
				{
					if (fbd.ShowDialog() == DialogResult.OK)
						foldersList.Items.Add(fbd.SelectedPath);
				}
			};
			Button remove = new Button() { Text = "Remove" };
			remove.Click += delegate { foldersList.Items.Remove(foldersList.SelectedItem); };
			edit.Controls.AddRange(new Control[] { add, remove });
			group.Controls.Add(foldersList);
			group.Controls.Add(edit);

			FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK };
			ok.Click += delegate { Save(); };
			buttons.Controls.AddRange(new Control[] { cancel, ok });
			Controls.Add(group);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Writes the list as scan_dir_1..n and removes the values past it.
		/// </summary>
		private void Save()
		{
			// For example, with five stored values and three listed folders, numbers 1 to 3 are
			// overwritten and 4 and 5 are removed, and removal stops at 6, the first missing
			// value.
			int i = 1;
			foreach (string dir in foldersList.Items)
			{
				RegistryToolkit.WriteValue(RegistryToolkit.KeyForScanDir(i++), dir);
			}
			// Stops at the first missing number, the same point where reading stops.
			while (RegistryToolkit.ReadValue(RegistryToolkit.KeyForScanDir(i)) != null)
			{
				RegistryToolkit.RemoveValue(RegistryToolkit.KeyForScanDir(i++));
			}
		}
	}
}
