/*
 * Shows the workspace as a tree with three fixed roots (files, devices, activities) and keeps it
 * in step with the program. A low-priority background thread scans the startup Resources folder
 * and any registry-listed folders, then re-scans after 60 seconds or when its lock is pulsed. Each
 * scan marks the old file nodes, re-tags the ones it finds again and removes the rest. Devices and
 * device folders are written to and read from a `<devices>` element. Loaded devices are registered
 * with unique display names and finalized only after the whole tree is built. Right-click menus
 * and double-clicks route user actions to Setline2.MainWindow, and tree changes made off the UI
 * thread are marshalled through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Xml;

using DrareNo.SETLINE2.Treeview;

using TRANSLATIONS;
using System.Reflection;
using System.Security.Permissions;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using System.Drawing;

namespace DrareNo.SETLINE2
{
	public class Workspace : UserControl
	{
		private System.ComponentModel.IContainer components = null;

		private TreeView treeView1;

		/// <summary>
		/// Runs FileScannerTaskBody for the life of the control; CloseActivity aborts it.
		/// </summary>
		private Thread scannerThread;

		/// <summary>
		/// Filled by InitializeSettings before the scanner starts. The thread copies this list once
		/// at start, so entries added later are not scanned.
		/// </summary>
		private List<string> scannerDirectories = new List<string>();

		/// <summary>
		/// Each root is created once by InitializeTree and compared by reference in the right-click
		/// and load code to pick menus and expansion.
		/// </summary>
		private TreeNode filesTreeRoot;

		private TreeNode devicesTreeRoot;

		private TreeNode activitiesTreeRoot;

		/// <summary>
		/// Guards displayNameCounter so that concurrent renames each get a distinct suffix.
		/// </summary>
		private readonly Object _displayname_lock_ = new Object();

		/// <summary>
		/// Shared by all devices and not reset by Clear, so suffix numbers keep rising across
		/// loaded workspaces.
		/// </summary>
		private Int64 displayNameCounter = 0;

		private ContextMenuStrip devicesRootContextMenuStrip;

		/// <summary>
		/// Duplicates are rejected on add; fireTreeNodeSelectionChanged notifies listeners in
		/// registration order.
		/// </summary>
		private List<IWorkspaceEventsListener> listeners = 
			new List<IWorkspaceEventsListener>();

		private ToolStripMenuItem newTestBenchMenuItem;

		private ToolStripMenuItem newTestDeviceMenuItem;

		private ContextMenuStrip deviceContextMenuStrip;

		private ToolStripMenuItem toolsDeviceMenuItem;

		private ToolStripMenuItem tool1ToolStripMenuItem;

		private ToolStripMenuItem configureTestDeviceMenuItem;

		private ToolStripMenuItem removeToolStripMenuItem;

		private ToolStripMenuItem removeToolStripMenuItem1;

		private ImageList imageList1;

		/// <summary>
		/// The node last reported to listeners, passed to them as the old node on the next change.
		/// </summary>
		private TreeNode previouslySelectedNode = null;

		private ContextMenuStrip activitiesRootContextMenuStrip;

		private ToolStripMenuItem openScriptDashboardToolStripMenuItem;

		private ToolStripMenuItem newScriptEditorToolStripMenuItem;

		private ToolStripSeparator toolStripMenuItem2;

		private ToolStripMenuItem newFacadeEditorToolStripMenuItem;

		private ContextMenuStrip activityContextMenuStrip;

		private ToolStripMenuItem removeToolStripMenuItem2;

		private ToolStripMenuItem activitiesToolStripMenuItem;

		private ToolStripMenuItem activity1ToolStripMenuItem;

		private ToolStripMenuItem onlineToolStripMenuItem;

		private ToolStripMenuItem newModbusMasterToolStripMenuItem;

		private ToolStripSeparator toolStripSeparator1;

		private ToolStripMenuItem newDummyToolStripMenuItem;

		private ToolStripMenuItem newStreamSinkToolStripMenuItem;

		private ToolStripMenuItem newCalibrationToolStripMenuItem;

		private ToolStripMenuItem newLCDStreamToolStripMenuItem;

		/// <summary>
		/// The scanner holds this lock for a whole pass and waits on it between passes;
		/// OnScannerDirectoryChanged pulses it to end the wait early.
		/// </summary>
		private readonly Object _scanner_thread_lock_ = new Object();


		/// <summary>
		/// The order matters. InitializeComponent creates treeView1 and imageList1, which the later
		/// steps use. Images must exist before the roots name them by key. The scanner starts last
		/// because its thread copies scannerDirectories and walks filesTreeRoot straight away.
		/// </summary>
		public Workspace()
		{
			InitializeSettings();
			InitializeComponent();
			InitializeImageList();
			InitializeTree();
			InitializeScanner();
		}

		protected override void Dispose(bool disposing)
		{
			// components owns the image list and the four context menus, because they were created
			// with it.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the tree view, image list and four context menus and wires each clickable item to
		/// a handler below; texts, icons and layout come from the Workspace resources through
		/// ApplyResources. The tool1 and activity1 entries are placeholders that are cleared and
		/// refilled each time a device is right-clicked.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Workspace));
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.devicesRootContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.newTestDeviceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newTestBenchMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deviceContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.onlineToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolsDeviceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tool1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.activitiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.activity1ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.removeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.configureTestDeviceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.activitiesRootContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.openScriptDashboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newScriptEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.newFacadeEditorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newModbusMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newCalibrationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newStreamSinkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.newDummyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.activityContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.removeToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.newLCDStreamToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.devicesRootContextMenuStrip.SuspendLayout();
			this.deviceContextMenuStrip.SuspendLayout();
			this.activitiesRootContextMenuStrip.SuspendLayout();
			this.activityContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// treeView1
			// 
			resources.ApplyResources(this.treeView1, "treeView1");
			this.treeView1.ImageList = this.imageList1;
			this.treeView1.Name = "treeView1";
			this.treeView1.ShowNodeToolTips = true;
			this.treeView1.DoubleClick += new System.EventHandler(this.treeView1_DoubleClick);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeView1_NodeMouseClick);
			this.treeView1.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeView1_ItemDrag);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			resources.ApplyResources(this.imageList1, "imageList1");
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// devicesRootContextMenuStrip
			// 
			this.devicesRootContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.newTestDeviceMenuItem,
				this.newTestBenchMenuItem,
				this.removeToolStripMenuItem});
			this.devicesRootContextMenuStrip.Name = "testBenchesRootContextMenuStrip";
			resources.ApplyResources(this.devicesRootContextMenuStrip, "devicesRootContextMenuStrip");
			// 
			// newTestDeviceMenuItem
			// 
			this.newTestDeviceMenuItem.Name = "newTestDeviceMenuItem";
			resources.ApplyResources(this.newTestDeviceMenuItem, "newTestDeviceMenuItem");
			this.newTestDeviceMenuItem.Click += new System.EventHandler(this.newDeviceMenuItem_Click);
			// 
			// newTestBenchMenuItem
			// 
			this.newTestBenchMenuItem.Name = "newTestBenchMenuItem";
			resources.ApplyResources(this.newTestBenchMenuItem, "newTestBenchMenuItem");
			this.newTestBenchMenuItem.Click += new System.EventHandler(this.newDeviceFolderMenuItem_Click);
			// 
			// removeToolStripMenuItem
			// 
			this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
			resources.ApplyResources(this.removeToolStripMenuItem, "removeToolStripMenuItem");
			this.removeToolStripMenuItem.Click += new System.EventHandler(this.removeToolStripMenuItem_Click);
			// 
			// deviceContextMenuStrip
			// 
			this.deviceContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.onlineToolStripMenuItem,
				this.toolsDeviceMenuItem,
				this.activitiesToolStripMenuItem,
				this.removeToolStripMenuItem1,
				this.configureTestDeviceMenuItem});
			this.deviceContextMenuStrip.Name = "testDeviceContextMenuStrip";
			resources.ApplyResources(this.deviceContextMenuStrip, "deviceContextMenuStrip");
			// 
			// onlineToolStripMenuItem
			// 
			this.onlineToolStripMenuItem.Name = "onlineToolStripMenuItem";
			resources.ApplyResources(this.onlineToolStripMenuItem, "onlineToolStripMenuItem");
			this.onlineToolStripMenuItem.Click += new System.EventHandler(this.onlineToolStripMenuItem_Click);
			// 
			// toolsDeviceMenuItem
			// 
			this.toolsDeviceMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tool1ToolStripMenuItem});
			this.toolsDeviceMenuItem.Name = "toolsDeviceMenuItem";
			resources.ApplyResources(this.toolsDeviceMenuItem, "toolsDeviceMenuItem");
			// 
			// tool1ToolStripMenuItem
			// 
			this.tool1ToolStripMenuItem.Name = "tool1ToolStripMenuItem";
			resources.ApplyResources(this.tool1ToolStripMenuItem, "tool1ToolStripMenuItem");
			// 
			// activitiesToolStripMenuItem
			// 
			this.activitiesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.activity1ToolStripMenuItem});
			this.activitiesToolStripMenuItem.Name = "activitiesToolStripMenuItem";
			resources.ApplyResources(this.activitiesToolStripMenuItem, "activitiesToolStripMenuItem");
			// 
			// activity1ToolStripMenuItem
			// 
			this.activity1ToolStripMenuItem.Name = "activity1ToolStripMenuItem";
			resources.ApplyResources(this.activity1ToolStripMenuItem, "activity1ToolStripMenuItem");
			// 
			// removeToolStripMenuItem1
			// 
			this.removeToolStripMenuItem1.Name = "removeToolStripMenuItem1";
			resources.ApplyResources(this.removeToolStripMenuItem1, "removeToolStripMenuItem1");
			this.removeToolStripMenuItem1.Click += new System.EventHandler(this.removeToolStripMenuItem1_Click);
			// 
			// configureTestDeviceMenuItem
			// 
			this.configureTestDeviceMenuItem.Name = "configureTestDeviceMenuItem";
			resources.ApplyResources(this.configureTestDeviceMenuItem, "configureTestDeviceMenuItem");
			this.configureTestDeviceMenuItem.Click += new System.EventHandler(this.configureTestDeviceMenuItem_Click);
			// 
			// activitiesRootContextMenuStrip
			// 
			this.activitiesRootContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.openScriptDashboardToolStripMenuItem,
				this.newScriptEditorToolStripMenuItem,
				this.toolStripMenuItem2,
				this.newFacadeEditorToolStripMenuItem,
				this.newModbusMasterToolStripMenuItem,
				this.newCalibrationToolStripMenuItem,
				this.newStreamSinkToolStripMenuItem,
				this.newLCDStreamToolStripMenuItem,
				this.toolStripSeparator1,
				this.newDummyToolStripMenuItem});
			this.activitiesRootContextMenuStrip.Name = "contextMenuStrip1";
			resources.ApplyResources(this.activitiesRootContextMenuStrip, "activitiesRootContextMenuStrip");
			// 
			// openScriptDashboardToolStripMenuItem
			// 
			this.openScriptDashboardToolStripMenuItem.Name = "openScriptDashboardToolStripMenuItem";
			resources.ApplyResources(this.openScriptDashboardToolStripMenuItem, "openScriptDashboardToolStripMenuItem");
			this.openScriptDashboardToolStripMenuItem.Click += new System.EventHandler(this.openScriptDashboardToolStripMenuItem_Click);
			// 
			// newScriptEditorToolStripMenuItem
			// 
			this.newScriptEditorToolStripMenuItem.Name = "newScriptEditorToolStripMenuItem";
			resources.ApplyResources(this.newScriptEditorToolStripMenuItem, "newScriptEditorToolStripMenuItem");
			this.newScriptEditorToolStripMenuItem.Click += new System.EventHandler(this.newScriptEditorToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
			// 
			// newFacadeEditorToolStripMenuItem
			// 
			this.newFacadeEditorToolStripMenuItem.Name = "newFacadeEditorToolStripMenuItem";
			resources.ApplyResources(this.newFacadeEditorToolStripMenuItem, "newFacadeEditorToolStripMenuItem");
			this.newFacadeEditorToolStripMenuItem.Click += new System.EventHandler(this.newFacadeEditorToolStripMenuItem_Click);
			// 
			// newModbusMasterToolStripMenuItem
			// 
			this.newModbusMasterToolStripMenuItem.Name = "newModbusMasterToolStripMenuItem";
			resources.ApplyResources(this.newModbusMasterToolStripMenuItem, "newModbusMasterToolStripMenuItem");
			this.newModbusMasterToolStripMenuItem.Click += new System.EventHandler(this.newModbusMasterToolStripMenuItem_Click);
			// 
			// newCalibrationToolStripMenuItem
			// 
			this.newCalibrationToolStripMenuItem.Name = "newCalibrationToolStripMenuItem";
			resources.ApplyResources(this.newCalibrationToolStripMenuItem, "newCalibrationToolStripMenuItem");
			this.newCalibrationToolStripMenuItem.Click += new System.EventHandler(this.newCalibrationToolStripMenuItem_Click);
			// 
			// newStreamSinkToolStripMenuItem
			// 
			this.newStreamSinkToolStripMenuItem.Name = "newStreamSinkToolStripMenuItem";
			resources.ApplyResources(this.newStreamSinkToolStripMenuItem, "newStreamSinkToolStripMenuItem");
			this.newStreamSinkToolStripMenuItem.Click += new System.EventHandler(this.newStreamSinkToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// newDummyToolStripMenuItem
			// 
			this.newDummyToolStripMenuItem.Name = "newDummyToolStripMenuItem";
			resources.ApplyResources(this.newDummyToolStripMenuItem, "newDummyToolStripMenuItem");
			this.newDummyToolStripMenuItem.Click += new System.EventHandler(this.newDummyToolStripMenuItem_Click);
			// 
			// activityContextMenuStrip
			// 
			this.activityContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.removeToolStripMenuItem2});
			this.activityContextMenuStrip.Name = "activityContextMenuStrip";
			resources.ApplyResources(this.activityContextMenuStrip, "activityContextMenuStrip");
			// 
			// removeToolStripMenuItem2
			// 
			this.removeToolStripMenuItem2.Name = "removeToolStripMenuItem2";
			resources.ApplyResources(this.removeToolStripMenuItem2, "removeToolStripMenuItem2");
			this.removeToolStripMenuItem2.Click += new System.EventHandler(this.removeToolStripMenuItem2_Click);
			// 
			// newLCDStreamToolStripMenuItem
			// 
			this.newLCDStreamToolStripMenuItem.Name = "newLCDStreamToolStripMenuItem";
			resources.ApplyResources(this.newLCDStreamToolStripMenuItem, "newLCDStreamToolStripMenuItem");
			this.newLCDStreamToolStripMenuItem.Click += new System.EventHandler(this.newLCDStreamToolStripMenuItem_Click);
			// 
			// Workspace
			// 
			this.Controls.Add(this.treeView1);
			this.Name = "Workspace";
			resources.ApplyResources(this, "$this");
			this.devicesRootContextMenuStrip.ResumeLayout(false);
			this.deviceContextMenuStrip.ResumeLayout(false);
			this.activitiesRootContextMenuStrip.ResumeLayout(false);
			this.activityContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		void InitializeSettings() {
			// The Resources folder next to the executable is the first scan directory; registry
			// entries are appended after it.
			scannerDirectories.Add(Path.Combine(Application.StartupPath, "Resources"));
		}

		void InitializeImageList()
		{
			// Each image is stored under a string key that nodes later name through ImageKey; the
			// activities root reuses the "fileNode" image.
			System.Resources.ResourceManager res = new System.Resources.ResourceManager("SETLINE2.Activities.Workspace.WorkspaceImages", Assembly.GetExecutingAssembly());

			imageList1.Images.Add("filesRoot", (Bitmap)res.GetObject("filesRoot"));
			imageList1.Images.Add("fileNode", (Bitmap)res.GetObject("fileNode"));
			imageList1.Images.Add("docNode", (Bitmap)res.GetObject("docNode"));
			imageList1.Images.Add("helpNode", (Bitmap)res.GetObject("helpNode"));
			imageList1.Images.Add("scriptNode", (Bitmap)res.GetObject("scriptNode"));
			imageList1.Images.Add("facadeNode", (Bitmap)res.GetObject("facadeNode"));

			imageList1.Images.Add("devicesRoot", (Bitmap)res.GetObject("devicesRoot"));
			imageList1.Images.Add("folderNode", (Bitmap)res.GetObject("folderNode"));

			// State icons come from a shared resource class rather than this control's own
			// resources.
			imageList1.Images.Add("StateNormal", SL2_ITF.InteractiveObjectResources.StateNormal);
			imageList1.Images.Add("StateWarning", SL2_ITF.InteractiveObjectResources.StateWarning);
			imageList1.Images.Add("StateError", SL2_ITF.InteractiveObjectResources.StateError);

		}

		/// <summary>
		/// Each root is created only if still null, so a second call adds nothing. Roots appear in
		/// the order Files, Devices, Activities.
		/// </summary>
		void InitializeTree()
		{
			if (this.filesTreeRoot == null)
            {
                filesTreeRoot = new TreeNode();
                filesTreeRoot.ImageKey = "filesRoot";
                filesTreeRoot.SelectedImageKey = "filesRoot";
                filesTreeRoot.Text = Trad.GetString("APP_FILES");
                this.treeView1.Nodes.Add(filesTreeRoot);
            }

            if (this.devicesTreeRoot == null)
            {
                devicesTreeRoot = new TreeNode();
                devicesTreeRoot.ImageKey = "devicesRoot";
                devicesTreeRoot.SelectedImageKey = "devicesRoot";
                devicesTreeRoot.Text = Trad.GetString("APP_DEVICES");
                this.treeView1.Nodes.Add(this.devicesTreeRoot);
            }

            if (this.activitiesTreeRoot == null)
            {
                activitiesTreeRoot = new TreeNode();
                activitiesTreeRoot.ImageKey = "fileNode";
                activitiesTreeRoot.SelectedImageKey = "fileNode";
                activitiesTreeRoot.Text = Trad.GetString("APP_ACTIVITIES");
                this.treeView1.Nodes.Add(this.activitiesTreeRoot);
            }

        }

        public void Clear()
        {
            // The children are copied to an array first, because RemoveDeviceNodes removes each
            // node from the very collection being looped over. Each top-level device or folder may
            // bring up the removal prompt. File nodes are left to the scanner.
            TreeNode[] deviceNodes = new TreeNode[devicesTreeRoot.Nodes.Count];
            devicesTreeRoot.Nodes.CopyTo(deviceNodes, 0);
            foreach (TreeNode deviceNode in deviceNodes)
            {
                RemoveDeviceNodes(deviceNode);
            }
            // The previous workspace's activities go too.
            foreach (Activity a in FindActivities())
            {
                // FindActivities returns a fresh list, so removing nodes inside this loop does not
                // disturb the iteration.
                Remove(a);
            }
        }

		internal void AddWorkspaceEventsListener(IWorkspaceEventsListener l) {
			if(!listeners.Contains(l)) {
				listeners.Add(l);
			}
		}

		internal void RemoveWorkspaceEventsListener(IWorkspaceEventsListener l) {
			if(listeners.Contains(l)) {
				listeners.Remove(l);
			}
		}

		/// <summary>
		/// Runs on the UI thread from treeView1_AfterSelect. newNode can be null when the selection
		/// is cleared.
		/// </summary>
		private void fireTreeNodeSelectionChanged(TreeNode newNode, TreeNode oldNode) {
			foreach(IWorkspaceEventsListener l in listeners) {
				l.WorkspaceNodeSelectionChanged(newNode, oldNode);
			}
		}

		void InitializeScanner() {
			// As a background thread at lowest priority it does not keep the process alive on exit
			// and yields to UI work.
			scannerThread = new Thread(new ThreadStart(FileScannerTaskBody));
			scannerThread.Priority = System.Threading.ThreadPriority.Lowest;
			scannerThread.IsBackground = true;
			scannerThread.Name = "Scanner";
			scannerThread.Start();
		}

        void OnScannerDirectoryChanged(Object source, FileSystemEventArgs e)
        {
            // Pulse only works while the lock is held. If a scan is running, this blocks until the
            // scanner reaches Monitor.Wait, which releases the lock; the pulse then wakes it at
            // once, so a change during a pass leads to another pass right after it.
            lock (_scanner_thread_lock_)
            {
                Monitor.Pulse(_scanner_thread_lock_);
            }
        }

        [PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
		private void FileScannerTaskBody() {
			List<string> allScanDirs = new List<string>();

			foreach(string dir in scannerDirectories) {
				allScanDirs.Add(dir);
			}

			int index = 0;
			string regDir = null;
			do {
				index++;

				regDir = (string) RegistryToolkit.ReadValue(RegistryToolkit.KeyForScanDir(index));

				if(regDir != null)
					allScanDirs.Add(regDir);
			}
			while(regDir != null);

			// Each pass is a mark-and-sweep over the files subtree. Every existing descendant is
			// tagged "not found", fileFoundCallback re-tags each folder and file it meets as
			// "Found", and what stays tagged is removed.
			while(true) {
				lock(_scanner_thread_lock_) {
					//mark all file nodes for deletion
					List<TreeNode> filesToRemove =
                        TreesToolkit.FindChildren(filesTreeRoot);
					foreach(TreeNode tn in filesToRemove) {
						tn.Tag = "not found";
					}

					//delegate for adding files
					FilesToolkit.FindFilesDelegate callback = 
						new FilesToolkit.FindFilesDelegate(fileFoundCallback);
					
					//scan directories and add files
					foreach(string unnormalized in allScanDirs) {
						// Turns relative registry entries into absolute paths before they are
						// passed to FindFiles.
						string dir = Path.GetFullPath(unnormalized);

						try {
							// Searches recursively for the listed extensions and calls
							// fileFoundCallback for each match; treeView1 is passed along too.
							FilesToolkit.FindFiles(dir, true, new string[] {".vbs", ".pdf", ".fac", ".chm", ".exe", ".jmw"},
							                       callback, treeView1);
						}
						catch(IOException) {
							// A missing directory is reported on its own and the pass goes on with
							// the next directory.
							MessageBox.Show("Directory not found: " + dir);
						}
					}

					//delete unmarked nodes
					foreach(TreeNode tn in filesToRemove) {
						// Only nodes that existed at the start of the pass are checked; nodes
						// created during this pass are not in filesToRemove, so they stay
						// regardless of their tag.
						string tag = (string) tn.Tag;
						if(tag == "not found") {
							RemoveNode(tn);
						}
					}

					// Releases the lock for up to 60,000 ms, then re-takes it and starts the next
					// pass.
					Monitor.Wait(_scanner_thread_lock_, 60*1000);
				}
			}
		}

		/// <summary>
		/// Folders are kept flat: one folder node per path relative to the scan root, added
		/// straight under the files root. For example, base "C:\App\Resources" and directory
		/// "C:\App\Resources\Docs\Sub" give a folder titled "\Docs\Sub", a sibling of "\Docs".
		/// </summary>
		private void fileFoundCallback(string baseDir, string directory, string file) {
			directory = directory.Substring(baseDir.Length);
			
			TreeNode dirNode = TreesToolkit.FindTreeNodeByText(filesTreeRoot, directory, false);

			if(dirNode == null) {
				// Created with the File type and added without Invoke, directly from the scanner
				// thread.
				dirNode = new FolderNode(typeof(File));
				dirNode.Text = directory;
				filesTreeRoot.Nodes.Add(dirNode);
			} else {
				dirNode.Tag = "Found";
			}

			// Files hang directly under their folder node, so the folder is tagged "Found" again
			// here as well.
			TreeNode fileNode = dirNode;

			fileNode.Tag = "Found";
			TreeNode fileChild;
					
			// Matched by bare file name within the folder. A new FileNode takes the full path,
			// which FindTreeNodeByContent and the double-click handler read back as File.
			fileChild = TreesToolkit.FindTreeNodeByText(fileNode, Path.GetFileName(file), false);

			if(fileChild == null) {
				fileNode.Nodes.Add(new FileNode(file));
			} else {
				fileChild.Tag = "Found";
			}
		}


		/// <summary>
		/// Only devices and device folders are saved; the files and activities subtrees are not
		/// written.
		/// </summary>
		public void ActivityToXML(string dstFile, StreamWriter output) {
			output.WriteLine("<workspace>");

			SaveDevices(dstFile, output);

			output.WriteLine("</workspace>");
		}

		public void ActivityFromXML(string srcFile, XmlReader input) {
			while(input.Read()) {
                if (input.NodeType == XmlNodeType.Element)
                {
					// Elements other than "devices" are ignored. For "devices", a subtree reader
					// positioned on that element is handed to LoadDevices, and Skip then moves the
					// outer reader past the element's end.
					switch(input.Name) {

					//saved devices
					case "devices":
					{
						XmlReader input2 = input.ReadSubtree();
						input2.Read();
						LoadDevices(srcFile, input2);
						input.Skip();
						break;
					}

					default:
						break;
					}
				}
			}
		}

		public void CloseActivity() {
			// The scanner is stopped first so that no pass runs while the devices go offline.
			scannerThread.Abort();

			//go offline
			List<InteractiveObject> allDevices = DeviceRegistry.FindAllDevices();
			GoOffline(allDevices);
		}

		/// <summary>
		/// Takes the devices offline, as the program's close does: their connections and polling
		/// threads end with them.
		/// </summary>
		internal static void GoOffline(List<InteractiveObject> allDevices) {
			// Each device is handled in its own try, so one failure while going offline does not
			// stop the others; errors are swallowed.
			foreach(InteractiveObject dev in allDevices) {
				try {
				if(dev.Online) {
					dev.Online = false;
				}
				}
				catch { }
			}
		}

		private void AddNode(TreeNode parent, TreeNode child, bool expand, bool focus) {
			// Invoke is synchronous, so the node is in place when AddNode returns, even when it is
			// called from the scanner or a loader thread.
			if(treeView1.InvokeRequired) {
				MethodInvoker mi = delegate {
					AddNodeDelegate(parent, child, expand, focus);
				};
				treeView1.Invoke(mi);
			} else {
				AddNodeDelegate(parent, child, expand, focus);
			}
		}

		private void AddNodeDelegate(TreeNode parent, TreeNode child, bool expand, bool focus) {
			parent.Nodes.Add(child);
			if(expand) {
				parent.Expand();
			}
			if(focus) {
				// Setting SelectedNode raises AfterSelect, which notifies the selection listeners.
				treeView1.SelectedNode = child;
			}
		}

		private void RemoveNode(TreeNode tn) {
			if(treeView1.InvokeRequired) {
				MethodInvoker mi = delegate {
					tn.Remove();
				};
				treeView1.Invoke(mi);
			} else {
				tn.Remove();
			}
		}

		/// <summary>
		/// Searches from the top-level nodes, so all three roots are covered.
		/// </summary>
		public TreeNode FindTreeNodeByContent(object o) {
			return FindTreeNodeByContent(o, 
				treeView1.Nodes);
		}

		/// <summary>
		/// A depth-first search that returns the first match. It only descends into nodes that are
		/// not DeviceNode, FileNode or ActivityNode, such as roots and folders, so devices added
		/// under another device's node are not reached.
		/// </summary>
		private TreeNode FindTreeNodeByContent(Object o, TreeNodeCollection nodes) {
			foreach(TreeNode tn in nodes) {
				if(tn is DeviceNode) {
					DeviceNode testDeviceNode = (DeviceNode) tn;
					//first (and most likely), try to get the 
					//object's comparison result
					if(o is IComparable) {
						// Three tests, in order: the searched object's CompareTo, then the
						// device's CompareTo, then reference equality.
						if(((IComparable) o).CompareTo(testDeviceNode.Device) == 0) {
							return testDeviceNode;
						}
					}
					//then, try to get the node's comparison result
					if(testDeviceNode.Device is IComparable) {
						if(((IComparable) testDeviceNode.Device).CompareTo(o) == 0) {
							return testDeviceNode;
						}
					}
					//at least, try for object equality
					if(testDeviceNode.Device == o) {
						return testDeviceNode;
					}
				} else if(tn is FileNode) {
					FileNode fn = (FileNode) tn;
					// File nodes match when the object's string form equals the stored full path.
					if(fn.File == o.ToString()) {
						return fn;
					}
				} else if(tn is ActivityNode) {
					ActivityNode an = (ActivityNode) tn;
					if(an.Activity == o) {
						return an;
					}
				} else {
					TreeNode ret = FindTreeNodeByContent(o, tn.Nodes);
					if(ret != null) {
						return ret;
					}
				}
			}
			return null;
		}

		private void AddFolderNode(TreeNode parent, FolderNode fn, bool focus) {
			if(treeView1.InvokeRequired) {
				MethodInvoker mi = delegate {
					AddFolderNodeDelegate(parent, fn, focus);
				};
				treeView1.Invoke(mi);
			} else {
				AddFolderNodeDelegate(parent, fn, focus);
			}
		}

		private void AddFolderNodeDelegate(TreeNode parent, FolderNode fn, bool focus) {
			parent.Nodes.Add(fn);
			// Only folders placed directly under the devices root expand their parent; nested
			// folders leave it collapsed.
			if(parent == devicesTreeRoot) {
				parent.Expand();
			}
			if(focus) {
				treeView1.SelectedNode = fn;
			}
		}

		private FolderNode FindFolderByName(string name, TreeNode parent) {
			// Looks only at direct children and returns the first folder whose text matches
			// exactly.
			foreach(TreeNode tn in parent.Nodes) {
				if(tn is FolderNode) {
					FolderNode fn = (FolderNode) tn;
					if(fn.Text == name) {
						return fn;
					}
				}
			}
			return null;
		}

		public ActivityNode Add(Activity a) {
			// An activity can appear only once; adding a second time throws.
			if(Exists(a))
				throw new InvalidOperationException("Activity already exists");

			ActivityNode ret = new ActivityNode(a);
			// Subscribed before the node is shown, so title changes reach the node from the start;
			// Remove unsubscribes it.
			a.TitleChanged += ret.OnActivityTitleChanged;
			AddNode(activitiesTreeRoot, ret, true, true);

			return ret;
		}

		public bool Exists(Activity a) {
			TreeNode tn = FindTreeNodeByContent(a);
			return tn != null;
		}

		public void Remove(Activity a) {
			TreeNode tn = this.FindTreeNodeByContent(a);
			ActivityNode an = (ActivityNode)tn;
			// Unsubscribing first means the activity no longer refers to the node once the node is
			// removed.
			a.TitleChanged -= an.OnActivityTitleChanged;
			RemoveNode(tn);
		}

		public List<Activity> FindActivities() {
			return FindActivities(null, null);
		}
		
		/// <summary>
		/// A null filter matches anything. For example, FindActivities("Log", null) returns every
		/// activity whose BaseTitle is "Log", whatever its context.
		/// </summary>
		public List<Activity> FindActivities(string activityName, string activityContext) {
			List<Activity> ret = new List<Activity>();
			FindActivities(ret, this.activitiesTreeRoot, activityName, activityContext);
			return ret;
		}

		private void FindActivities(List<Activity> output, TreeNode root, string activityName, string activityContext) {
			foreach(TreeNode tn in root.Nodes) {
				if(tn is ActivityNode) {
					ActivityNode an = (ActivityNode) tn;
					Activity a = an.Activity;
					if(activityName != null && a.BaseTitle != activityName) {
						continue;
					}
					if(activityContext != null && a.ActivityContext != activityContext) {
						continue;
					}
					output.Add(a);
				}
				// Recursion also enters ActivityNode children, so nested activities are collected
				// as well.
				FindActivities(output, tn, activityName, activityContext);
			}
		}

		public DeviceNode Add(InteractiveObject device) {
			// Devices added through this overload go at top level, with the root expanded and the
			// new node selected.
			return Add(device, devicesTreeRoot, true, true);
		}

		/// <returns>
		/// The newly created <c>DeviceNode</c>.
		/// </returns>
		private DeviceNode Add(InteractiveObject device, TreeNode parent, bool expand, bool focus)
		{
			//check for uniqueness
			if (!DeviceRegistry.IsRegistered(device))
			{
				// Only unregistered devices are renamed, and each try appends another suffix. For
				// example, if "Meter" is taken and the counter is at 3, the name becomes "Meter
				// #4"; if that is also taken, it becomes "Meter #4 #5".
				while (DeviceRegistry.FindDeviceByDisplayName(device.DisplayName) != null)
				{
					MakeDisplayNameUnique(device);
				}
				DeviceRegistry.Register(device);
			}
			
			
			//create node
			DeviceNode nn = new DeviceNode(device);
			// The device node is added before its children; its property nodes are added without
			// expanding or selecting.
			AddNode(parent, nn, expand, focus);

			//add properties
			foreach (PropertyStub ps in device.PropertyStubs)
			{
				if (ps is InteractiveObject)
				{
					// Property stubs that are devices themselves are added recursively, and so
					// also registered and renamed if needed.
					Add((InteractiveObject)ps, nn, false, false);
				}
				else
				{
					PropertyNode pn = new PropertyNode(ps);
					AddNode(nn, pn, false, false);
				}
			}


			return nn;
		}

		public bool Exists(InteractiveObject io)
		{
			TreeNode tn = FindTreeNodeByContent(io);
			return tn != null;
		}

		public void Remove(InteractiveObject device)
		{
			// Only the devices subtree is searched; nothing happens if the device is not found.
			TreeNode tn = FindTreeNodeByContent(device, devicesTreeRoot.Nodes);
			if (tn != null)
			{
				DeviceNode dn = (DeviceNode)tn;
				RemoveDeviceNodes(dn);
			}
		}

		private void MakeDisplayNameUnique(InteractiveObject device)
		{
			String name = device.DisplayName;
			lock (_displayname_lock_)
			{
				displayNameCounter++;
				// The counter is read and incremented under the lock, so two devices renamed at
				// the same time never share a number.
				name = name + " #" + displayNameCounter;
				device.DisplayName = name;
			}
		}


		void SaveDevices(string dstFile, StreamWriter output) {
			output.WriteLine("<devices>");
			// The output nests folder elements holding device XML from ToXML. Nodes that are
			// neither folders nor devices are skipped, and so is anything they contain.
			foreach(TreeNode tn in devicesTreeRoot.Nodes) {
				SaveTestBenchDevice(dstFile, output, tn);
			}
			output.WriteLine("</devices>");
		}

		void SaveTestBenchDevice(string dstFile, StreamWriter output, TreeNode tn) {
			if(tn is FolderNode) {
				FolderNode fn = (FolderNode) tn;
				// The folder name is escaped so quotes or angle brackets in it keep the attribute
				// well-formed.
				string fragment = string.Format("<folder name=\"{0}\">", System.Security.SecurityElement.Escape(fn.Text));
				output.WriteLine(fragment);
				foreach(TreeNode tn2 in fn.Nodes) {
					SaveTestBenchDevice(dstFile, output, tn2);
				}
				output.WriteLine("</folder>");
			} else if(tn is DeviceNode) {
				DeviceNode dn = (DeviceNode) tn;
				InteractiveObject dev = dn.Device;
				dev.ToXML(dstFile, output);
			}
		}

		void LoadDevices(string srcFile, XmlReader input) {
			List<InteractiveObject> forFinalization = new List<InteractiveObject>();
			LoadTestBenches(srcFile, input, devicesTreeRoot, forFinalization);

			// FinalizeXML runs only after every device in the subtree has been created and added,
			// in the order they were loaded.
			foreach(InteractiveObject todo in forFinalization) {
				todo.FinalizeXML();
			}
		}

		void LoadTestBenches(string srcFile, XmlReader input, TreeNode parent, List<InteractiveObject> forFinalization) {
			while(input.Read()) {
				if(input.NodeType == XmlNodeType.Element) {
					// A folder node is added unfocused, its contents are read through a subtree
					// reader with the folder as parent, and Skip then moves past its end tag.
					if(input.Name == "folder") {
						string name = input.GetAttribute("name");
						FolderNode fn = new FolderNode(typeof(InteractiveObject));
						fn.Text = name;
						AddFolderNode(parent, fn, false);
						XmlReader input2 = input.ReadSubtree();
						input2.Read();
						LoadTestBenches(srcFile, input2, fn, forFinalization);
						input.Skip();
					} else if(input.Name == "device") {
						XmlReader input2 = input.ReadSubtree();
						input2.Read();
						string devType = input.GetAttribute("type");
						InteractiveObject dev = DeviceProvider.Create(devType);
						// An unknown type string still yields a NullDevice, so the entry keeps its
						// place in the loaded tree.
						if(dev == null) {
							dev = new NullDevice();
						}
						forFinalization.Add(dev);
						dev.FromXML(srcFile, input2);
						// The device is added after FromXML so that its loaded name is the one
						// checked for uniqueness; only top-level devices expand the root.
						Add(dev, parent,
						    parent == devicesTreeRoot, false);
					}
				}
			}
		}

		private void treeView1_ItemDrag(object sender, ItemDragEventArgs e) {
			if(e.Item is TreeNode) {
				TreeNode tn = (TreeNode) e.Item;
				// Only nodes that are, or contain, device nodes can be dragged; the TreeNode
				// itself is the drag payload, offered as a link.
				if(TreesToolkit.IsOrHasChildOfType(tn, typeof(DeviceNode))) {
					this.DoDragDrop(tn, DragDropEffects.Link);
				}
			}
		}

		private void treeView1_DoubleClick(object sender, EventArgs e) {
			if(sender != this.treeView1) {
				return;
			}

			TreeNode tn = treeView1.SelectedNode;
			if(tn == null) { return; }

			if(tn is FileNode) {
				FileNode fn = (FileNode) tn;
				// The FileNode type decides the action. Scripts, documents, facades and workspaces
				// go to MainWindow; help files and applications go to Process.Start. Each failure
				// is shown in a message box rather than thrown.
				switch(fn.Type) {
				case FileNode.FileType.SCRIPT:
					try {
						Setline2.MainWindow.CreateScriptEditor(((FileNode)tn).File);
					} 
                    catch (Exception ex) {
						MessageBox.Show(ex.Message, "Cannot open script editor",
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					break;
				case FileNode.FileType.DOCUMENT:
					try {
							string doc = ((FileNode)tn).File;
							Setline2.MainWindow.CreateBrowser(doc);
					} 
					catch(Exception ex) {
						MessageBox.Show(ex.Message, "Cannot open document",
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					break;
				case FileNode.FileType.HELP:
				case FileNode.FileType.APPLICATION:
					try {
						string program = ((FileNode)tn).File;
						System.Diagnostics.Process.Start(program);
					} 
					catch(Exception ex) {
						MessageBox.Show(ex.Message, "Cannot open document",
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					break;
				case FileNode.FileType.FACADE:
					try {
						Setline2.MainWindow.CreateFacadeViewer(((FileNode)tn).File);
					}
					catch(Exception ex) {
						MessageBox.Show(ex.Message, "Cannot open Facade",
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
					break;
				case FileNode.FileType.WORKSPACE:
					try {
						Setline2.MainWindow.LoadWorkspaceFrom(((FileNode)tn).File);
					} catch(Exception ex) {
						MessageBox.Show(ex.Message, "Cannot open workpace",
						                MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
               
					break;
				}
			} else if(tn is DeviceNode) {
				DeviceNode dn = (DeviceNode) tn;
				InteractiveObject io = dn.Device;
				try {
					// A double-clicked device opens a facade viewer for that device, passing null
					// as the second argument.
					Setline2.MainWindow.CreateFacadeViewer(io, null);
				}
				catch(Exception ex) {
					MessageBox.Show(ex.Message, "Cannot open Facade",
					                MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			} else if(tn is ActivityNode) {
				ActivityNode an = (ActivityNode) tn;
				Activity a = an.Activity;
				try
				{
					Setline2.MainWindow.OpenActivity(a);
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message, "Cannot open activity",
									MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Mouse click event handler. Checks for context menus and 
		/// does other operations.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e) {
			if(sender != this.treeView1) {
				return;
			}

			// TreeNodeMouseClickEventArgs derives from MouseEventArgs, so this cast cannot fail.
			MouseEventArgs mea = (MouseEventArgs) e;

			if(mea.Button == MouseButtons.Right) {
				treeView1_RightClick(sender, mea);
			}
		}

		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (sender != this.treeView1)
			{
				return;
			}
			TreeNode newNode = treeView1.SelectedNode;
			// Listeners are notified only when the selection really changes, and
			// previouslySelectedNode is updated only then.
			if (newNode != previouslySelectedNode)
			{
				fireTreeNodeSelectionChanged(newNode, previouslySelectedNode);
				previouslySelectedNode = newNode;
			}
		}



		private void treeView1_RightClick(object sender, MouseEventArgs mea) {
			// GetNodeAt returns null over blank space; then no branch matches and no menu appears.
			TreeNode tn = treeView1.GetNodeAt(mea.X, mea.Y);
			// The menus act on the selected node: the right-clicked one.
			treeView1.SelectedNode = tn;
			if(tn == devicesTreeRoot) {
				// The same menu serves the root and device folders; Remove is hidden only for the
				// root.
				removeToolStripMenuItem.Visible = false;
				devicesRootContextMenuStrip.Show(treeView1, mea.Location);
			} else if (tn == activitiesTreeRoot) {
				activitiesRootContextMenuStrip.Show(treeView1, mea.Location);
			} else if(tn is FolderNode) {
				if(TreesToolkit.TreeNodeIsAncestorOf(tn, devicesTreeRoot)) {
					removeToolStripMenuItem.Visible = true;
					devicesRootContextMenuStrip.Show(treeView1, mea.Location);
				}
			} else if(tn is DeviceNode) {
				DeviceNode dn = (DeviceNode)tn;
				
				//pass node as reference in tags
				foreach(ToolStripItem tsi in deviceContextMenuStrip.Items) {
					// Each item carries the DeviceNode in its Tag;
					// configureTestDeviceMenuItem_Click reads it back from the clicked item.
					tsi.Tag = dn;
				}

				onlineToolStripMenuItem.Checked = dn.Device.Online;

				//device specific menu
				ToolStripItem[] tsarray = dn.MenuItems;
				// The Tools submenu is rebuilt on every right-click from the node's own items, and
				// disabled when the node supplies none.
				toolsDeviceMenuItem.DropDownItems.Clear();
				if(tsarray != null) {
					toolsDeviceMenuItem.DropDownItems.AddRange(dn.MenuItems);
					toolsDeviceMenuItem.Enabled = true;
				} else {
					toolsDeviceMenuItem.Enabled = false;
				}

				// One entry per activity of the device, each carrying its activity in Tag; the
				// submenu is disabled when the list is empty.
				List<Activity> activities = dn.Activities;
				activitiesToolStripMenuItem.DropDownItems.Clear();
				if(activities.Count > 0) {
					foreach(Activity a in activities) {
						ToolStripItem ti = Activity2ToolStripItem(a);
						activitiesToolStripMenuItem.DropDownItems.Add(ti);
					}
					activitiesToolStripMenuItem.Enabled = true;
				} else {
					activitiesToolStripMenuItem.Enabled = false;
				}

				deviceContextMenuStrip.Show(treeView1, mea.Location);
			} else if(tn is ActivityNode) {
				ActivityNode an = (ActivityNode) tn;
				activityContextMenuStrip.Show(treeView1, mea.Location);
			}
		}

		private ToolStripItem Activity2ToolStripItem(Activity a) {
			ToolStripMenuItem t = new ToolStripMenuItem();
			t.Text = a.InstanceTitle;
			t.Tag = a;
			t.Click += this.ActivityToolStripItem_Click;
			return t;
		}

		/// <summary>
		/// The Tag holds the Activity set by Activity2ToolStripItem, and it is passed unchanged to
		/// MainWindow.AddActivity.
		/// </summary>
		private void ActivityToolStripItem_Click(object sender, EventArgs e) {
			ToolStripItem ti = (ToolStripItem) sender;
			Activity a = (Activity) ti.Tag;
			Setline2.MainWindow.AddActivity(a);
		}

		private void newDeviceFolderMenuItem_Click(object sender, EventArgs e) {
			TreeNode tn = treeView1.SelectedNode;

			// The selected node, which treeView1_RightClick set, becomes the parent of the new
			// folder.
			if(!TreesToolkit.TreeNodeIsAncestorOf(tn, devicesTreeRoot)) {
				MessageBox.Show("A device folder can only be created if a child of the \"Devices\" node is selected.",
				                "Error",
				                MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			using(TextInputDialog pid = DialogProvider.CreateTextInputDialog("New device folder", "Enter a name for the new device folder:")) {
				pid.Input = "Device folder 1";
				pid.ShowDialog();

				if(pid.IsOK) {
					FolderNode fn = new FolderNode(typeof(InteractiveObject));
					// The entered name is used as given; existing folder names are not checked.
					fn.Text = pid.Input;
					AddFolderNode(tn, fn, true);
				}
			}
		}

		private void newDeviceMenuItem_Click(object sender, EventArgs e) {
			// The item stays disabled while a device is being created, so a second dialog cannot
			// open. It is re-enabled when the check fails, when an exception escapes, or in
			// dialog_FormClosed.
			newTestDeviceMenuItem.Enabled = false;

			try {
				TreeNode tn = treeView1.SelectedNode;

				if(!TreesToolkit.TreeNodeIsAncestorOf(tn, devicesTreeRoot)) {
					newTestDeviceMenuItem.Enabled = true;
					MessageBox.Show("A device can only be created if a child of the \"Devices\" node is selected.",
					                "Error",
					                MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				//AddDeviceDialog has to be invoked in REAL UI thread
				PleaseWaitDialog pwd = new PleaseWaitDialog(NewDeviceDelegate, "wait", this.ParentForm);
				// The chosen parent node goes through PleaseWaitDialog to NewDeviceDelegate as its
				// argument.
				pwd.Execute(tn);
			} catch {
				newTestDeviceMenuItem.Enabled = true;	//enable only on error
				throw;	//say again, because it could be some user-defined trouble over in AddDeviceDialog
			}
		}


		void NewDeviceDelegate(Object arg)
		{
            //we're in the GUI thread now so we can do async stuff
			TreeNode tn = (TreeNode)arg;
			// The parent node rides along in the dialog's Tag. The dialog is shown modeless
			// through BeginInvoke, so the work continues in dialog_FormClosed.
			AddDeviceDialog dialog = new AddDeviceDialog();
			dialog.FormClosed += dialog_FormClosed;
			dialog.Tag = tn;

            this.BeginInvoke((MethodInvoker)delegate { dialog.Owner = ParentForm; dialog.Show(); });
        }

		void dialog_FormClosed(object sender, FormClosedEventArgs e) {
			try {
				AddDeviceDialog dialog = (AddDeviceDialog) sender;
				TreeNode tn = (TreeNode) dialog.Tag;

				// The handler unsubscribes itself so the closed dialog no longer refers to this
				// control.
				dialog.FormClosed -= this.dialog_FormClosed;
                InteractiveObject device = dialog.createDevice();

				// A null result adds nothing; otherwise the device goes under the stored parent,
				// expanded and selected.
				if (device != null) {
					this.Add(device, tn, true, true);
				}
			} finally {
				// Runs even if createDevice throws, so the New Device item is not left disabled.
				newTestDeviceMenuItem.Enabled = true;
			}
		}
		

		private void configureTestDeviceMenuItem_Click(object sender, EventArgs e) {
			ToolStripItem tsi = (ToolStripItem)sender;
			DeviceNode dn = (DeviceNode)tsi.Tag;
			InteractiveObject d = dn.Device;

			using(ConfigureDeviceDialog c = new ConfigureDeviceDialog(d)) {
				c.ShowDialog();
			}
		}

		/// <summary>
		/// The selected node may be the devices root, so this branch can remove every device.
		/// </summary>
		private void removeToolStripMenuItem_Click(object sender, EventArgs e) {
			TreeNode tn = treeView1.SelectedNode;

			if(TreesToolkit.TreeNodeIsAncestorOf(tn, devicesTreeRoot)) {
				RemoveDeviceNodes(tn);
			}
		}

		/// <summary>
		/// Removes device nodes from the GUI and sets the dns' devices to null
		/// </summary>
		/// <param name="tn"></param>
		private void RemoveDeviceNodes(TreeNode tn)
		{
			// Removal has a fixed order. Devices are collected, activity use is checked and
			// confirmed, the devices are removed from activities, taken offline and unregistered,
			// and only then are their nodes disposed and the subtree detached.
			List<TreeNode> dnList = TreesToolkit.FindTreeNodesOfType(tn, typeof(DeviceNode));
			List<InteractiveObject> devList = new List<InteractiveObject>();
			foreach (TreeNode tn2 in dnList)
			{
				DeviceNode dn2 = (DeviceNode)tn2;
				devList.Add(dn2.Device);
			}


			Object[] objs = devList.ToArray();
			//first, check if there are activities which use these devs
			if(!Setline2.MainWindow.RemoveFromActivities(objs, true)) {
				string captionText = "Warning";
				string messageText = "A device to be removed is being used by at least one activity.\r\n                                If you confirm the removal, removed devices will be removed from \r\n                                all activites, too. \r\n                                Do you confirm the removal?";
				DialogResult dr = MessageBox.Show(messageText, captionText,
				                                  MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
				if(dr == DialogResult.No) {
					return;
				}
			}

			Setline2.MainWindow.RemoveFromActivities(objs, false);

			//remove the device now, this'll close script dashboards
			GoOffline(devList);
			foreach(Object o in objs) {
				if(o is InteractiveObject) {
					DeviceRegistry.Unregister((InteractiveObject)o);
				}
			}

			//remove device nodes now, to avoid nested ancestor calls
			foreach (TreeNode tn2 in dnList)
			{
				DeviceNode dn2 = (DeviceNode)tn2;
				// Nodes are disposed one by one before the subtree is detached.
				dn2.Dispose();
			}

			// Removes the whole subtree, folders included, in one step.
			tn.Remove();
			

		}

		private void removeToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			// The selected node is the device node that treeView1_RightClick selected.
			TreeNode tn = treeView1.SelectedNode;

			RemoveDeviceNodes(tn);
		}

		/// <summary>
		/// Each activities-root menu handler forwards to a single Setline2.MainWindow method.
		/// </summary>
		private void openScriptDashboardToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Setline2.MainWindow.CreateScriptDashboard();
		}

		private void newScriptEditorToolStripMenuItem_Click(object sender, EventArgs e)
		{
			Setline2.MainWindow.CreateScriptEditor();
		}

		private void newFacadeEditorToolStripMenuItem_Click(object sender, EventArgs e) {
			Setline2.MainWindow.CreateFacadeEditor();
		}

		private void newModbusMasterToolStripMenuItem_Click(object sender, EventArgs e) {
			Setline2.MainWindow.CreateModbusMaster();
		}

		private void newCalibrationToolStripMenuItem_Click(object sender, EventArgs e) {
			Setline2.MainWindow.CreateCalibrationUtility();
		}

		private void newStreamSinkToolStripMenuItem_Click(object sender, EventArgs e) {
			Setline2.MainWindow.CreateStreamSink();
		}

		private void newLCDStreamToolStripMenuItem_Click(object sender, EventArgs e) {
			Setline2.MainWindow.CreateLcdStream();
		}

		private void newBrowserToolStripMenuItem_Click(object sender, EventArgs e) {
			Setline2.MainWindow.CreateBrowser();
		}

		private void newDummyToolStripMenuItem_Click(object sender, EventArgs e) {
			Setline2.MainWindow.CreateDummy();
		}

		private void removeToolStripMenuItem2_Click(object sender, EventArgs e) {
			TreeNode tn = treeView1.SelectedNode;
			// Removal goes through MainWindow, not through Remove(Activity) on this control.
			if(tn is ActivityNode) {
				ActivityNode an = (ActivityNode) tn;
				Setline2.MainWindow.RemoveActivity(an.Activity);
			}
		}

		private void onlineToolStripMenuItem_Click(object sender, EventArgs e) {
			TreeNode tn = treeView1.SelectedNode;
			DeviceNode dn = (DeviceNode) tn;
			try
			{
				// The check mark is updated only if setting Online succeeds; otherwise the
				// exception's type name becomes the caption of the error box.
				dn.Device.Online = !dn.Device.Online;
				onlineToolStripMenuItem.Checked = dn.Device.Online;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, ex.GetType().Name, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
    }
}
