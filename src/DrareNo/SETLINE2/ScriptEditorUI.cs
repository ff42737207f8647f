using System;
using System.Drawing;
using System.Windows.Forms;
using DrareNo.SETLINE2.Devices;
using DrareNo.SETLINE2.Treeview;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// A device of a script editor, as its list shows it: alias and type.
	/// </summary>
	public class InteractiveObjectItem : ListViewItem
	{
		private readonly InteractiveObject device;

		public InteractiveObjectItem(InteractiveObject io) : base(new string[] { io.Alias, io.GetType().Name })
		{
			device = io;
			ToolTipText = io.DisplayName;
		}

		public InteractiveObject Device
		{
			get { return device; }
		}
	}

	/// <summary>
	/// The script editor: the script file (read only: it is edited outside the program and
	/// reloaded), the devices the script runs against (dropped from the workspace tree), the
	/// editor's console, and the commands New script, Open script, Compile, Run and Abort.
	/// Compile errors are highlighted in the script.
	/// </summary>
	public class ScriptEditorUI : UserControl
	{
		private readonly ScriptEditor scriptEditor;
		private readonly Label pathLabel = new Label();
		private readonly RichTextBox scriptBox = new RichTextBox();
		private readonly ListView devicesList = new ListView();

		public ScriptEditorUI(ScriptEditor editor)
		{
			scriptEditor = editor;

			ToolStrip tools = new ToolStrip();
			tools.Items.Add("New script...", null, delegate { AskFile(new SaveFileDialog(), editor.NewScriptFile); });
			tools.Items.Add("Open script...", null, delegate { AskFile(new OpenFileDialog(), editor.SetScriptFile); });
			tools.Items.Add(new ToolStripSeparator());
			tools.Items.Add("Compile", null, delegate { editor.TryCompileScript(); });
			tools.Items.Add("Run", null, delegate { editor.StartScript(); });
			// Abort is offered only while the script runs, as on the dashboard: before a first run
			// there is no script thread to abort.
			ToolStripItem abort = tools.Items.Add("Abort", null, delegate { editor.AbortScript(); });
			abort.Enabled = false;
			editor.ScriptStarted += delegate { OnThisThread(delegate { abort.Enabled = true; }); };
			editor.ScriptFinished += delegate { OnThisThread(delegate { abort.Enabled = false; }); };

			pathLabel.Dock = DockStyle.Top;
			scriptBox.Dock = DockStyle.Fill;
			scriptBox.ReadOnly = true;
			scriptBox.WordWrap = false;
			scriptBox.Font = new Font(FontFamily.GenericMonospace, 9);

			devicesList.Dock = DockStyle.Fill;
			devicesList.View = View.Details;
			devicesList.Columns.Add("Alias", 120);
			devicesList.Columns.Add("Type", 120);
			devicesList.ShowItemToolTips = true;

			SplitContainer left = new SplitContainer();
			left.Dock = DockStyle.Fill;
			left.Orientation = Orientation.Horizontal;
			left.Panel1.Controls.Add(devicesList);
			left.Panel2.Controls.Add(new ScriptConsoleActivityUI(editor.Console) { Dock = DockStyle.Fill });

			SplitContainer split = new SplitContainer();
			split.Dock = DockStyle.Fill;
			split.Panel1.Controls.Add(left);
			split.Panel2.Controls.Add(scriptBox);
			split.Panel2.Controls.Add(pathLabel);
			Controls.Add(split);
			Controls.Add(tools);

			// Devices dragged from the workspace tree (a device node, or a folder holding some).
			devicesList.AllowDrop = true;
			devicesList.DragEnter += delegate(object sender, DragEventArgs e) { e.Effect = DroppedNode(e.Data) != null ? DragDropEffects.Link : DragDropEffects.None; };
			devicesList.DragDrop += devicesList_DragDrop;
		}

		private static void AskFile(FileDialog dialog, Action<string> action)
		{
			using (dialog)
			{
				dialog.Filter = "VB script (*.vbs)|*.vbs|All files (*.*)|*.*";
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					action(dialog.FileName);
				}
			}
		}

		private static TreeNode DroppedNode(IDataObject data)
		{
			foreach (string format in data.GetFormats())
			{
				if (data.GetData(format) is TreeNode)
					return (TreeNode)data.GetData(format);
			}
			return null;
		}

		private void devicesList_DragDrop(object sender, DragEventArgs e)
		{
			foreach (TreeNode node in TreesToolkit.FindTreeNodesOfType(DroppedNode(e.Data), typeof(DeviceNode)))
			{
				scriptEditor.Add(((DeviceNode)node).Device);
			}
		}

		/// <summary>
		/// Runs on this control's thread: the script is reloaded from a timer's thread.
		/// </summary>
		private void OnThisThread(MethodInvoker m)
		{
			if (InvokeRequired)
				BeginInvoke(m);
			else
				m();
		}

		public string Path
		{
			set { OnThisThread(delegate { pathLabel.Text = value; }); }
		}

		public string Script
		{
			set { OnThisThread(delegate { scriptBox.Text = value; }); }
		}

		/// <summary>
		/// Writes the whole line (from 1) the column is on in that colour (its text: Mono's
		/// RichTextBox draws no back colour) and puts the caret there.
		/// </summary>
		public void Highlight(int line, int col, Color color)
		{
			if (line < 1 || line > scriptBox.Lines.Length)
				return;
			int start = scriptBox.GetFirstCharIndexFromLine(line - 1);
			scriptBox.Select(start, scriptBox.Lines[line - 1].Length);
			scriptBox.SelectionColor = color;
			scriptBox.Select(start + Math.Max(col - 1, 0), 0);
		}

		public void UnHighlight()
		{
			scriptBox.SelectAll();
			scriptBox.SelectionColor = scriptBox.ForeColor;
			scriptBox.Select(0, 0);
		}

		public InteractiveObjectItem Add(InteractiveObject io)
		{
			InteractiveObjectItem item = new InteractiveObjectItem(io);
			devicesList.Items.Add(item);
			return item;
		}

		public void Remove(InteractiveObject io)
		{
			foreach (InteractiveObjectItem item in devicesList.Items)
			{
				if (item.Device == io)
				{
					devicesList.Items.Remove(item);
					return;
				}
			}
		}
	}
}
