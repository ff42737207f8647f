using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Treeview
{
	/// <summary>
	/// A folder of the workspace tree, holding nodes of the given kind (files or devices).
	/// </summary>
	public class FolderNode : TreeNode
	{
		public FolderNode(Type content)
		{
			ImageKey = SelectedImageKey = "folderNode";
			ToolTipText = content.Name;
		}
	}

	/// <summary>
	/// A file found in a scanned folder; its extension tells what opens it.
	/// </summary>
	public class FileNode : TreeNode
	{
		public enum FileType { SCRIPT, DOCUMENT, HELP, APPLICATION, FACADE, WORKSPACE }

		private readonly string file;
		private readonly FileType type;

		public FileNode(string path)
		{
			file = path;
			Text = Path.GetFileName(path);
			ToolTipText = path;
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".vbs": type = FileType.SCRIPT; ImageKey = "scriptNode"; break;
				case ".pdf": type = FileType.DOCUMENT; ImageKey = "docNode"; break;
				case ".chm": type = FileType.HELP; ImageKey = "helpNode"; break;
				case ".fac": type = FileType.FACADE; ImageKey = "facadeNode"; break;
				case ".jmw": type = FileType.WORKSPACE; ImageKey = "fileNode"; break;
				default: type = FileType.APPLICATION; ImageKey = "fileNode"; break;
			}
			SelectedImageKey = ImageKey;
		}

		public string File
		{
			get { return file; }
		}

		public FileType Type
		{
			get { return type; }
		}
	}

	/// <summary>
	/// A device of the workspace: shows its name and a lamp of its state, both kept up to date.
	/// </summary>
	public class DeviceNode : TreeNode
	{
		private InteractiveObject device;

		public DeviceNode(InteractiveObject io)
		{
			device = io;
			io.DisplayNameProperty.PropertyUpdated += Device_Updated;
			io.AliasProperty.PropertyUpdated += Device_Updated;
			io.StateProperty.PropertyUpdated += Device_Updated;
			ShowDevice();
		}

		/// <summary>
		/// Devices change on their own threads: the node changes on the tree's.
		/// </summary>
		private void Device_Updated(object sender, EventArgs e)
		{
			if (TreeView != null && TreeView.InvokeRequired)
				TreeView.BeginInvoke(new MethodInvoker(ShowDevice));
			else
				ShowDevice();
		}

		private void ShowDevice()
		{
			if (device == null)
				return;
			Text = device.DisplayName;
			ToolTipText = "Alias: " + device.Alias;
			switch (device.State)
			{
				case IOStateLevels.ERROR: ImageKey = "StateError"; break;
				case IOStateLevels.WARNING: ImageKey = "StateWarning"; break;
				default: ImageKey = "StateNormal"; break;
			}
			SelectedImageKey = ImageKey;
		}

		public InteractiveObject Device
		{
			get { return device; }
		}

		public ToolStripItem[] MenuItems
		{
			get { return device.MenuItems; }
		}

		public List<Activity> Activities
		{
			get { return device.GetActivities(); }
		}

		/// <summary>
		/// Stops following the device and lets it go: Device is null afterwards.
		/// </summary>
		public void Dispose()
		{
			device.DisplayNameProperty.PropertyUpdated -= Device_Updated;
			device.AliasProperty.PropertyUpdated -= Device_Updated;
			device.StateProperty.PropertyUpdated -= Device_Updated;
			device = null;
		}
	}
}
