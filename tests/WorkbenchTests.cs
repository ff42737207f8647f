/*
 * These tests drive the SETLINE2 workbench window on the test thread, through its own menu
 * handlers, tree, tabs and dialogs. Start installs a context that posts back to this thread, then
 * creates and shows the main window. Quit stops the window's background device counter and
 * disposes the window, and each test calls it in a finally block. Menu items that open a modal
 * dialog are answered by WhenShown, which must be armed before the Choose or Click that opens the
 * dialog, because the dialog blocks that call until it closes. Some tests put back registry
 * values, environment variables and the UI culture in their finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DrareNo;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using DrareNo.SETLINE2.Treeview;
using Xunit;
using static Tests.FacadeTests;
using static Tests.ScriptTests;
using TcpClient = DrareNo.SETLINE2.Devices.TcpClient;

namespace Tests
{
    public class WorkbenchTests
    {
        /// <summary>
        /// Posts come back on the thread that made it, as on the program's one UI thread (Mono's
        /// WinForms context, which controls install, posts to the thread that first made one:
        /// another test's).
        /// </summary>
        class ThisThread : SynchronizationContext
        {
            /// <summary>
            /// The control's handle is created in the constructor, so it belongs to the
            /// constructing thread; BeginInvoke needs a created handle and runs the delegate on
            /// that handle's thread.
            /// </summary>
            readonly Control marshal = new Control();
            public ThisThread() { marshal.CreateControl(); }
            /// <summary>
            /// Only Post is overridden; Send keeps the base behaviour of running the delegate at
            /// once on the caller's thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) { marshal.BeginInvoke(d, state); }
        }

        /// <summary>
        /// The workbench as the SETLINE2 start makes it, under its own registry key.
        /// </summary>
        static MainWindow Start(string workspace = null, string culture = null)
        {
            // With AutoInstall off, creating the window's controls does not replace the context
            // set on the next line with a WinForms one.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new ThisThread());
            MainWindow w = Setline2.Create("SETLINE2 tests", new CommandLineArguments { Workspace = workspace, Culture = culture });
            // A normal, shown window gives tree nodes and tabs real bounds, which RightClick and
            // the tab click use as click points.
            w.WindowState = FormWindowState.Normal;
            w.Show();
            // Lets the window handle its pending show and layout messages before a test reads
            // bounds or clicks.
            Application.DoEvents();
            return w;
        }

        static void Quit(MainWindow w)
        {
            // the window counts online devices on a pool thread for the life of the program: ended here
            var counter = Field<System.ComponentModel.BackgroundWorker>(w, "backgroundWorker1");
            // CancelAsync throws InvalidOperationException unless cancellation is supported, so
            // support is switched on first.
            counter.WorkerSupportsCancellation = true;
            counter.CancelAsync();
            w.Close();
            w.Dispose();
            // Messages posted while closing are handled here, within the test that caused them.
            Application.DoEvents();
        }

        /// <summary>
        /// Does what the user does in the first new window (form or message box) that matches,
        /// once it opens.
        /// </summary>
        static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            // The forms open now are recorded, so the main window and any earlier dialog are never
            // matched.
            Form[] before = Application.OpenForms.Cast<Form>().ToArray();
            // A WinForms timer ticks on this thread's message loop, which keeps running inside a
            // modal dialog's own loop; so act runs while the call that opened the dialog is still
            // blocked. Until a form matches, the timer keeps ticking.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => !before.Contains(x) && x.Visible && match(x));
                // The timer stops before act so that a tick during act, which may pump messages,
                // cannot act on the same form twice.
                if (f != null) { timer.Stop(); act(f); }
            };
            timer.Start();
        }

        static void Click(Form f, string button)
        {
            // First throws when no button has exactly this text, which fails the test at that
            // point.
            All(f).OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        /// <summary>
        /// Single throws unless the workspace holds exactly one TreeView.
        /// </summary>
        static TreeView Tree(MainWindow w) => All(w.Workspace).OfType<TreeView>().Single();

        /// <summary>
        /// Roots are 0 Files, 1 Devices and 2 Activities, as the first test asserts.
        /// </summary>
        static TreeNode Root(MainWindow w, int i) => Tree(w).Nodes[i];

        /// <summary>
        /// Depth-first, each node before its children: a folder Bench holding device plc gives
        /// Bench, then plc.
        /// </summary>
        static IEnumerable<TreeNode> Below(TreeNode n) => n.Nodes.Cast<TreeNode>().SelectMany(c => new[] { c }.Concat(Below(c)));

        /// <summary>
        /// Single throws if the device has no node or more than one.
        /// </summary>
        static DeviceNode NodeOf(MainWindow w, InteractiveObject io) => Below(Root(w, 1)).OfType<DeviceNode>().Single(d => d.Device == io);

        static void RightClick(MainWindow w, TreeNode node)
        {
            node.EnsureVisible();
            // The handler is called directly with a right click two pixels inside the node's
            // bounds; EnsureVisible first scrolls the node into view so those bounds are of a
            // shown row.
            Call(w.Workspace, "treeView1_NodeMouseClick", Tree(w), new TreeNodeMouseClickEventArgs(node, MouseButtons.Right, 1, node.Bounds.X + 2, node.Bounds.Y + 2));
        }

        /// <summary>
        /// Chooses an item of a menu of the workspace (by field name) or of the window.
        /// </summary>
        static void Choose(object owner, string item)
        {
            // The item is found by its field name in owner; PerformClick runs its handler,
            // including one that opens a modal dialog answered by an earlier WhenShown.
            ToolStripItem i = Field<ToolStripItem>(owner, item);
            i.PerformClick();
            (i.GetCurrentParent() as ToolStripDropDown)?.Close();
            // The drop-down that held the item is closed as a real click would close it, so the
            // next RightClick starts with no menu open.
            Application.DoEvents();
        }

        static void DoubleClick(MainWindow w, TreeNode node)
        {
            // The double-click handler acts on the selected node, so the node is selected first.
            Tree(w).SelectedNode = node;
            Call(w.Workspace, "treeView1_DoubleClick", Tree(w), EventArgs.Empty);
        }

        static void Answer(Form f, string input)
        {
            ((TextInputDialog)f).Input = input;
            // Input is set before OK so the dialog returns that text.
            Click(f, "OK");
        }

        [Fact]
        public void TheWorkbenchStartsWithItsTreeDashboardAndStatusBar()
        {
            MainWindow w = Start();
            try
            {
                w.CreateScriptDashboard();
                Assert.Equal(new[] { "Files", "Devices", "Activities" }, Tree(w).Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
                Assert.IsType<ScriptDashboard>(w.SelectedActivity);
                StatusStrip status = All(w).OfType<StatusStrip>().Single();
                // The first status item shows the open file, the second the online count.
                Assert.Equal("[ no file ]", status.Items[0].Text);
                // The online count comes from the background counter, so it is awaited instead of
                // asserted at once.
                Pump(() => status.Items[1].Text == "[ Offline ]", 3);
            }
            finally { Quit(w); }
        }

        [Fact]
        public void NewDevicesAreAddedConfiguredRenamedAndFiled()
        {
            MainWindow w = Start();
            try
            {
                var panels = new List<string>();
                // Tags have the form group|name, as InteractiveObject.MakeTag gives them; each is
                // added, configured and renamed in turn.
                foreach (string tag in new[] { "Generic|TCP/IP client", "Generic|Serial port", "Generic|Console", "Generic|CSV Report" })
                {
                    RightClick(w, Root(w, 1));
                    WhenShown(f => f is AddDeviceDialog, f => { All(f).OfType<ListBox>().Single().SelectedItem = tag; Click(f, "OK"); });
                    Choose(w.Workspace, "newTestDeviceMenuItem");
                    DeviceNode node = null;
                    // The new node is looked up by the tag of its device, since its text is not
                    // known beforehand.
                    Pump(() => (node = Below(Root(w, 1)).OfType<DeviceNode>().FirstOrDefault(d => InteractiveObject.MakeTag(d.Device) == tag)) != null, 10);

                    RightClick(w, node);
                    WhenShown(f => f is ConfigureDeviceDialog, f =>
                    {
                        panels.Add(string.Join("+", All(f).OfType<TabPage>().Select(p => p.Text)));
                        // The alias box is found as the editable text box showing the current
                        // alias.
                        TextBox alias = All(f).OfType<TextBox>().First(t => t.Text == node.Device.Alias && !t.ReadOnly);
                        // panels was just added to, so the four devices become dev1 to dev4.
                        alias.Text = "dev" + panels.Count;
                        Click(f, "OK");
                    });
                    Choose(w.Workspace, "configureTestDeviceMenuItem");
                    // The node's tooltip follows the new alias.
                    Assert.Equal(("dev" + panels.Count, "Alias: dev" + panels.Count), (node.Device.Alias, node.ToolTipText));
                }
                // Each entry joins a dialog's tab names with plus signs: the TCP/IP client shows
                // Information and TCP/IP.
                Assert.Equal(new[] { "Information+TCP/IP", "Information+Serial port", "Information", "Information+Default values+Primary output+Secondary output" }, panels.ToArray());

                RightClick(w, Root(w, 1));
                WhenShown(f => f is TextInputDialog, f => Answer(f, "Bench"));
                Choose(w.Workspace, "newTestBenchMenuItem");
                // The new folder is added directly under Devices with the name typed in the
                // dialog.
                Assert.IsType<FolderNode>(Root(w, 1).Nodes.Cast<TreeNode>().Single(n => n.Text == "Bench"));
            }
            finally { Quit(w); }
        }

        [Fact]
        public void ADeviceGoesOnlineShowsItsMenusAndIsRemovedFromItsOwnMenu()
        {
            var instrument = new Stubs.Instrument();
            // The stub's listening port is read back from Port below.
            instrument.Start(0);
            MainWindow w = Start();
            try
            {
                var io = new TcpClient { DeviceIdentifier = "127.0.0.1:" + instrument.Port };
                var console = new ScriptConsole();
                var report = new CsvReport();
                w.Workspace.Add(io);
                w.Workspace.Add(console);
                w.Workspace.Add(report);
                StatusStrip status = All(w).OfType<StatusStrip>().Single();

                Tree(w).SelectedNode = NodeOf(w, console);       // the menus act on the right-clicked node
                RightClick(w, NodeOf(w, io));
                // The same item toggles: chosen here it sets the device online, chosen again
                // further down it sets it offline.
                Choose(w.Workspace, "onlineToolStripMenuItem");
                Assert.True(io.Online);
                // The last argument lists the status text and the names of all online devices.
                Pump(() => status.Items[1].Text == "[ Online (1) ]", 10, () => status.Items[1].Text + " " + string.Join(",", DeviceRegistry.FindAllDevices().Where(d => d.Online).Select(d => d.DisplayName)));
                RightClick(w, NodeOf(w, io));
                Choose(w.Workspace, "onlineToolStripMenuItem");
                // Going offline is awaited together with the status change.
                Pump(() => !io.Online && status.Items[1].Text == "[ Offline ]", 5);

                RightClick(w, NodeOf(w, report));
                var tools = Field<ToolStripMenuItem>(w.Workspace, "toolsDeviceMenuItem");
                // A report device adds Print report to the Tools menu.
                Assert.Contains("Print report", tools.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                // The context menu is closed so the next right-click opens it afresh.
                Field<ContextMenuStrip>(w.Workspace, "deviceContextMenuStrip").Close();
                RightClick(w, NodeOf(w, console));
                // The console offers no tools, so the Tools menu is disabled for it.
                Assert.False(Field<ToolStripMenuItem>(w.Workspace, "toolsDeviceMenuItem").Enabled);
                var activities = Field<ToolStripMenuItem>(w.Workspace, "activitiesToolStripMenuItem");
                // The console's first activity item opens a ScriptConsoleActivity.
                activities.DropDownItems[0].PerformClick();
                Field<ContextMenuStrip>(w.Workspace, "deviceContextMenuStrip").Close();
                Assert.IsType<ScriptConsoleActivity>(w.SelectedActivity);

                io.Online = true;        // removed while online, it goes offline with its polling thread
                RightClick(w, NodeOf(w, io));
                Choose(w.Workspace, "removeToolStripMenuItem1");
                // Removal unregisters the device and leaves it offline.
                Assert.False(DeviceRegistry.IsRegistered(io) || io.Online);
                // The remaining devices keep their order: console, then report.
                Assert.Equal(new[] { console, (InteractiveObject)report }, Below(Root(w, 1)).OfType<DeviceNode>().Select(d => d.Device).ToArray());
            }
            finally { Quit(w); instrument.Stop(); }
        }

        [Fact]
        public void EachActivityOpensItsTabWhichCanBeRenamedAndClosed()
        {
            MainWindow w = Start();
            try
            {
                var opened = new List<Type>();
                // Each item of the Activities menu opens one activity type; the types are recorded
                // in menu order.
                foreach (string item in new[] { "openScriptDashboardToolStripMenuItem", "newScriptEditorToolStripMenuItem", "newFacadeEditorToolStripMenuItem",
                    "newModbusMasterToolStripMenuItem", "newCalibrationToolStripMenuItem", "newStreamSinkToolStripMenuItem", "newLCDStreamToolStripMenuItem", "newDummyToolStripMenuItem" })
                {
                    RightClick(w, Root(w, 2));
                    Choose(w.Workspace, item);
                    opened.Add(w.SelectedActivity.GetType());
                }
                Assert.Equal(new[] { typeof(ScriptDashboard), typeof(ScriptEditor), typeof(FacadeEditor), typeof(ModbusMaster), typeof(CalibrationUtility), typeof(StreamSink), typeof(LcdStream), typeof(DummyActivity) }, opened.ToArray());

                TabControl tabs = Field<TabControl>(w, "tabControl1");
                w.BringActivityToFront(w.FindActivities("Script Dashboard", null)[0]);
                // The dashboard is in front while the click lands on the last tab, the dummy's.
                System.Drawing.Rectangle dummyTab = tabs.GetTabRect(tabs.TabCount - 1);   // menus act on the right-clicked tab
                Call(w, "tabControl1_Click", tabs, new MouseEventArgs(MouseButtons.Right, 1, dummyTab.X + 3, dummyTab.Y + 3, 0));
                WhenShown(f => f is TextInputDialog, f => Answer(f, "Bench dummy"));
                Choose(w, "renameThisActivityToolStripMenuItem");
                // The rename hits the clicked dummy tab, which is then the selected tab, not the
                // dashboard brought to front.
                Assert.Equal(("Bench dummy", "Bench dummy"), (w.SelectedTab.Text, tabs.TabPages[tabs.TabCount - 1].Text));
                // The activity's node under Activities is renamed as well.
                Assert.Contains("Bench dummy", Root(w, 2).Nodes.Cast<TreeNode>().Select(n => n.Text));

                ScriptDashboard dashboard = w.FindActivities("Script Dashboard", null).OfType<ScriptDashboard>().Single();
                w.BringActivityToFront(dashboard);
                Choose(w, "closeThisActivityToolStripMenuItem");
                // The tab goes away after the close is handled, so its removal is awaited.
                Pump(() => w.FindActivityTab(dashboard) == null, 3);
                Assert.Same(dashboard, w.CreateScriptDashboard());   // the same dashboard opens again, whole
                Assert.False(dashboard.ActivityUI.IsDisposed);
                Assert.Same(dashboard, w.SelectedActivity);
            }
            finally { Quit(w); }
        }

        [Fact]
        public void AWorkspaceSavedIsOpenedAgainFromTheCommandLineAZipAndTheWelcomePage()
        {
            // A new folder named by a GUID keeps the files of this run apart from others.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string xml = Path.Combine(dir, "bench.xml"), jmw = Path.Combine(dir, "bench.jmw");
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            MainWindow w = Start();
            // A text summary of device nodes with aliases, open activities with titles, and
            // activity nodes, compared before and after each reload.
            string Summary(MainWindow m) => string.Join(",", Below(Root(m, 1)).Select(n => n.GetType().Name + ":" + n.Text + (n is DeviceNode d ? "/" + d.Device.Alias : "")))
                + "|" + string.Join(",", m.FindActivities().Select(a => a.GetType().Name + ":" + a.InstanceTitle))
                + "|" + string.Join(",", Root(m, 2).Nodes.Cast<TreeNode>().Select(n => n.Text));
            string saved;
            try
            {
                // The folder text and the device name hold ampersands, quotes and angle brackets,
                // so the saved XML must escape them to load back the same.
                var folder = new FolderNode(typeof(InteractiveObject)) { Text = "Bench & \"lab\"" };
                Root(w, 1).Nodes.Add(folder);
                var plc = new TcpClient { DisplayName = "plc <&> " + Guid.NewGuid(), Alias = "plc" };
                Call(w.Workspace, "Add", plc, folder, true, false);
                w.Workspace.Add(new ScriptConsole { DisplayName = "console " + Guid.NewGuid() });
                // The XALIS device uses plc as its connection; after reload that link must point
                // to the reloaded plc, as checked below.
                var xalis = new ZENRETIX_XALIS_9000 { DisplayName = "xalis " + Guid.NewGuid(), Connection = plc };
                w.Workspace.Add(xalis);
                w.CreateScriptDashboard();
                w.AddActivity(xalis.GetActivity(string.Format(ZENRETIX_AnalogInputEditor.BASE_TITLE, 1)));   // a device's page: not reloaded
                w.CreateStreamSink();
                w.CreateDummy().InstanceTitle = "Notes";
                w.SaveWorkspaceTo(xml);
                Assert.Equal(xml, w.FileStatus);
                // The device page is dropped from the expected summary, since it does not come
                // back on reload.
                saved = Summary(w).Replace("ZENRETIX_AnalogInputEditor:Analog input 1,", "");
                Assert.Contains("StreamSink", saved);
            }
            finally { Quit(w); }

            // A second start, as from the command line, with the saved file and French culture.
            w = Start(xml, "fr");
            try
            {
                // The file opens after start, so the test waits for FileStatus to name it.
                Pump(() => w.FileStatus == xml, 10);
                Assert.Equal(saved, Summary(w));
                Assert.Equal("fr", Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
                InteractiveObject[] devices = Below(Root(w, 1)).OfType<DeviceNode>().Select(d => d.Device).ToArray();
                Assert.Same(devices.OfType<TcpClient>().Single(), devices.OfType<ZENRETIX_XALIS_9000>().Single().Connection);

                using (var zip = new Ionic.Zip.ZipFile())
                {
                    // The XML goes to the root of the zip, which is saved as the .jmw workspace.
                    zip.AddFile(xml, "");
                    zip.Save(jmw);
                }
                w.LoadWorkspaceFrom(jmw);
                Assert.Equal(saved, Summary(w));
                // The most recent workspace comes first: the .jmw, then the .xml.
                Assert.Equal(new[] { jmw, xml }, MainWindow.ReadMostRecentlyUsedWorkspaces().Take(2).ToArray());

                w.AddActivity(new Welcome());
                // The Welcome page has a link whose Tag is the path of each recent workspace; the
                // one for the XML file is clicked.
                LinkLabel link = All(w.SelectedActivity.ActivityUI).OfType<LinkLabel>().Single(l => (string)l.Tag == xml);
                Call(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                Assert.Equal(xml, w.FileStatus);
                Assert.Equal(saved, Summary(w));
            }
            finally { Quit(w); Thread.CurrentThread.CurrentUICulture = culture; }
        }

        [Fact]
        public void AScanFolderSetInTheSettingsListsItsFilesWhichOpenTheirActivities()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            // c.txt is written too, yet it is absent from the listed files asserted below.
            foreach (string f in new[] { "a.vbs", "b.pdf", "c.txt" })
                File.WriteAllText(Path.Combine(dir, f), "");
            TcpClient io = Device();
            ((FacadeViewerUI)new FacadeViewer(io, null).ActivityUI).Renderer.Export(Path.Combine(dir, "d.fac"));
            // The test device is unregistered so it does not stay registered after the export.
            DeviceRegistry.Unregister(io);
            MainWindow w = Start();
            try
            {
                // The settings dialog's list box gets the folder, which is stored as the first
                // scan folder.
                WhenShown(f => f is WorkspaceSettingsDialog, f => { All(f).OfType<ListBox>().Single().Items.Add(dir); Click(f, "OK"); });
                Choose(w, "settingsToolStripMenuItem");
                Assert.Equal(dir, RegistryToolkit.ReadValue(RegistryToolkit.KeyForScanDir(1)));
            }
            finally { Quit(w); }

            w = Start();           // the scan folders are read at start
            try
            {
                FileNode[] files = null;
                // Only files from this folder are kept, sorted by text, and the wait ends once all
                // three appear.
                Pump(() => (files = Below(Root(w, 0)).OfType<FileNode>().Where(f => f.File.StartsWith(dir)).OrderBy(f => f.Text).ToArray()).Length == 3, 10);
                Assert.Equal(new[] { "a.vbs", "b.pdf", "d.fac" }, files.Select(f => f.Text).ToArray());
                var opened = new List<string>();
                foreach (FileNode f in files)
                {
                    DoubleClick(w, f);
                    opened.Add(w.SelectedActivity.GetType().Name + ":" + w.SelectedActivity.ActivityContext);
                }
                // The facade viewer's context contains the .fac path; removing that path leaves
                // FacadeViewer and a colon, while the other two entries keep their full paths.
                Assert.Equal(new[] { "ScriptEditor:" + files[0].File, "DocBrowser:" + files[1].File, "FacadeViewer:" }, opened.Select(o => o.Replace(files[2].File, "")).ToArray());
                DocBrowser browser = w.FindActivities().OfType<DocBrowser>().Single();
                DoubleClick(w, files[1]);   // the document again: its browser comes to the front
                Assert.Same(browser, w.SelectedActivity);
            }
            finally { Quit(w); RegistryToolkit.RemoveValue(RegistryToolkit.KeyForScanDir(1)); }
        }

        [Fact]
        public void TheLanguageChosenInTheOptionsIsUsedAtTheNextStart()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            MainWindow w = Start();
            try
            {
                // The language drop-down is opened so its item can be clicked as a user would.
                Field<ToolStripMenuItem>(w, "languageToolStripMenuItem").ShowDropDown();
                // The confirmation that follows the choice is answered with OK.
                WhenShown(f => All(f).OfType<Button>().Any(b => b.Text == "OK"), f => Click(f, "OK"));
                Choose(w, "françaisToolStripMenuItem");
                Assert.Equal("fr", RegistryToolkit.ReadValue("language"));
                // The choice is stored, but the current culture stays English until the next
                // start.
                Assert.Equal("en", Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
                Quit(w);
                w = Start();
                // The next start reads the stored language and switches to French.
                Assert.Equal("fr", Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
            }
            finally { Quit(w); RegistryToolkit.RemoveValue("language"); Thread.CurrentThread.CurrentUICulture = culture; }
        }

        [Fact]
        public void TheToolsTheConsoleAndAutoDetectOpenFromTheWindow()
        {
            var instrument = new Stubs.Instrument();
            MainWindow w = Start();
            try
            {
                bool programmer = false;
                // The programmer window is only noted as shown and then closed.
                WhenShown(f => f is FTDI.FTD2XX_MassiveProgrammer, f => { programmer = true; f.Close(); });
                Choose(w, "massiveProgrammerToolStripMenuItem");
                Assert.True(programmer);

                // Alt+F12 on the main window shows the console window.
                w.MainWindow_KeyDown(w, new KeyEventArgs(Keys.F12 | Keys.Alt));
                Assert.True(ConsoleForm.GetInstance().Visible);
                Console.WriteLine("seen in the console");
                // Text written to Console appears in the console window's text box.
                Pump(() => All(ConsoleForm.GetInstance()).OfType<TextBox>().Single().Text.Contains("seen in the console"), 3);
                ConsoleForm.GetInstance().Close();
                Assert.False(ConsoleForm.GetInstance().Visible);

                // With this variable set, auto-detect finds a ZENRETIX_ULCOS_100 whose identifier
                // is FTAUTO1, as asserted below.
                Environment.SetEnvironmentVariable("FTD2XX_SIMULATED_DEVICES", "FTAUTO1:ULCOS 100");
                instrument.Load("920D2");
                // The stub answers on the TCP client, where auto-detect finds one
                // ZENRETIX_ULCOS_900.
                instrument.Start(0);
                var tcp = new TcpClient { DeviceIdentifier = "127.0.0.1:" + instrument.Port, PollingEnabled = false };
                w.Workspace.Add(tcp);
                Field<ToolStripButton>(w, "autoDetectButton").PerformClick();
                DeviceNode[] found = Below(Root(w, 1)).OfType<DeviceNode>().ToArray();
                Assert.Contains(found, d => d.Device is ZENRETIX_ULCOS_100 u && u.DeviceIdentifier == "FTAUTO1");
                Assert.Single(found, d => d.Device is ZENRETIX_ULCOS_900 u && u.Connection == tcp);   // one instrument a connection
                Field<ToolStripButton>(w, "autoDetectButton").PerformClick();    // what is known already isn't added again
                Assert.Equal(found.Length, Below(Root(w, 1)).OfType<DeviceNode>().Count());
            }
            finally { Environment.SetEnvironmentVariable("FTD2XX_SIMULATED_DEVICES", null); Quit(w); instrument.Stop(); }
        }

        [Fact]
        public void ClosingWhileAScriptRunsAsksFirst()
        {
            MainWindow w = Start();
            try
            {
                ScriptEditor editor = w.CreateScriptEditor();
                string file = Path.GetTempFileName();
                editor.NewScriptFile(file);
                // A line asking for input is put right after the Run header, so the started script
                // waits and stays running.
                File.WriteAllText(file, File.ReadAllText(file).Replace("Implements ScriptInterface.Run" + Environment.NewLine, "Implements ScriptInterface.Run" + Environment.NewLine + "Console.AskInput(\"Wait\")" + Environment.NewLine));
                ScriptDashboard dashboard = w.CreateScriptDashboard();
                editor.StartScript();
                ScriptView view = All(dashboard.ActivityUI).OfType<ScriptView>().Single();
                // The script is waiting once its input box is enabled.
                Pump(() => view.maskedTextBox1.Enabled);
                // Answering No keeps the editor, whether it is removed or another workspace is loaded.
                Func<Form, bool> question = f => All(f).OfType<Button>().Any(b => b.Text == "No");
                WhenShown(question, f => Click(f, "No"));
                w.RemoveActivity(editor);
                WhenShown(question, f => Click(f, "No"));
                // The private load handler is called with the script file; the question is
                // answered No, so nothing is loaded.
                Call(w, "LoadWorkspaceFrom_delegate", file);
                // The editor stays in the workspace and is still unsafe to close, since its script
                // runs.
                Assert.True(w.Workspace.Exists(editor) && !editor.IsActivitySafeToClose);
                Assert.Same(editor, w.FindActivityTab(editor).Activity);
                bool asked = false;
                WhenShown(f => All(f).OfType<Button>().Any(b => b.Text == "No"), f => { asked = true; Click(f, "No"); });
                w.Close();
                Assert.True(asked);
                // Answering No to the close question keeps the window open and undisposed.
                Assert.False(w.IsDisposed);
                Assert.Same(editor, w.FindActivityTab(editor).Activity);

                view.maskedTextBox1.Text = "done";
                // Enter in the input box answers the script's question, so the script finishes.
                Call(view.maskedTextBox1, "OnKeyPress", new KeyPressEventArgs('\r'));
                Pump(() => editor.IsActivitySafeToClose);
                w.Close();
                // With no script running, closing goes through without a question and disposes the
                // window.
                Assert.True(w.IsDisposed);
            }
            finally { Quit(w); }
        }
    }
}
