/*
 * Hosts the application's main form: a tab control of activity tabs, an optional workspace panel,
 * menus and a status strip. Activities go through AddActivity, which registers them with the
 * workspace when allowed, then through OpenActivity and CreateActivityTab, which give them a tab.
 * CloseActivities and RemoveActivity take them away again after a safety prompt. A workspace is
 * saved as an XML document of window settings, workspace contents and activities. It is loaded
 * back by clearing everything and parsing the file, with a zipped .jmw file unpacked first. A
 * background worker counts online devices every second for the status strip, and registry values
 * hold the UI language and the five most recently used workspace paths.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Resources;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Xml;

using DrareNo;

using Ionic.Zip;
using Infralution.Localization;

namespace DrareNo.SETLINE2 {

	public class MainWindow : Form {

		/// <summary>
		/// Only these three cultures can be chosen; DefaultCulture and SetupUICulture match against
		/// their two-letter language codes.
		/// </summary>
		public static readonly CultureInfo EnglishCulture = new CultureInfo("en-US");
		public static readonly CultureInfo FrenchCulture = new CultureInfo("fr-FR");
		public static readonly CultureInfo SpanishCulture = new CultureInfo("es-ES");
		//
		public static readonly CultureInfo[] SupportedCultures = { EnglishCulture, FrenchCulture, SpanishCulture };
		//
		static CultureInfo defaultCulture = null;
		/// <summary>
		/// Computed once and cached in defaultCulture: the supported culture whose two-letter
		/// language equals that of the installed UI culture, else English. For example an installed
		/// fr-CA gives fr-FR, while de-DE gives en-US.
		/// </summary>
		public static CultureInfo DefaultCulture {
			get {
				if (defaultCulture == null) {
					defaultCulture = EnglishCulture; // if no matching culture is found
					foreach (CultureInfo culture in SupportedCultures) {
						if (culture.TwoLetterISOLanguageName == CultureInfo.InstalledUICulture.TwoLetterISOLanguageName) {
							defaultCulture = culture;
							break;
						}
					}
				}
				return defaultCulture;
			}
		}


		#region Event handler for selected activity
		/// <summary>
		/// Backing delegate for SelectedActivityChanged. The accessors below lock on the instance
		/// through MethodImplOptions.Synchronized, and tabControl1_Selected raises it after each
		/// tab selection.
		/// </summary>
		private TabControlEventHandler SelectedActivityChangedHandler;
		public event TabControlEventHandler SelectedActivityChanged {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				this.SelectedActivityChangedHandler += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.SelectedActivityChangedHandler -= value;
			}
		}
		#endregion

		#region Event handler for closing activity

		/// <summary>
		/// Called when the tab being left holds an activity that is not safe to switch from; only a
		/// Yes result lets the switch go on. next is null when the target tab holds no activity.
		/// </summary>
		public delegate DialogResult AskIfActivityIsSafeToSwitch(Activity current, Activity next);
		MainWindow.AskIfActivityIsSafeToSwitch currentAskIfActivityIsSafeToSwitchDelegate;

		/// <summary>
		/// Start-up options: HasWorkspace decides whether the workspace panel exists, Culture can
		/// override the language, and Workspace names a file to load once the window is shown.
		/// </summary>
		readonly CommandLineArguments commandLineArguments;
		/// <summary>
		/// Null when the command line asks for no workspace. ClearWorkspace, AddActivity and the
		/// save and load paths call into it directly, so they need it set.
		/// </summary>
		readonly Workspace workspace = null;
		#endregion


		readonly TRANSLATIONS.Trad m_traduction;

        //-----------------------------------------

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindow() :  this(new CommandLineArguments()) { }
		/// <summary>
		/// The order matters here. RegistryToolkit.BaseKey must be set before SetupUICulture reads
		/// the "language" value. The UI culture must be set before InitializeComponent, whose
		/// ApplyResources calls pick resources for the current UI culture.
		/// </summary>
		public MainWindow(CommandLineArguments cla) {

			commandLineArguments = cla;
			DialogProvider.MainWindow = this;


			// Registry values for this application live under Software\<brand company
			// name>\<application title>.
			string s = string.Format(@"Software\{0}\{1}", BrandManager.GetString("COMPANY_NAME"), Setline2.AppTitle);
			RegistryToolkit.BaseKey = s;
			currentAskIfActivityIsSafeToSwitchDelegate = new AskIfActivityIsSafeToSwitch(DefaultAskIfActivityIsSafeToSwitch);

			SetupUICulture();

			InitializeComponent();

            m_traduction = new TRANSLATIONS.Trad(Thread.CurrentThread.CurrentUICulture);
            tabControl1.Selected += new TabControlEventHandler(tabControl1_Selected);
			tabControl1.Selecting += new TabControlCancelEventHandler(tabControl1_Selecting);
			Version ver = new Version(Application.ProductVersion);
			// The title shows major.minor-build; a product version 2.3.145 gives "<title>
			// 2.3-145".
			Text = string.Format("{0} {1}.{2}-{3}", Setline2.AppTitle, ver.Major, ver.Minor, ver.Build);

			if (commandLineArguments.HasWorkspace) {
				workspace = new Workspace();
				workspace.Dock = DockStyle.Fill;
				splitContainer1.Panel1.Controls.Add(workspace);

                
				// Empties the new workspace and the device registrations so the session starts
				// clean; there are no tabs yet to kill.
				ClearWorkspace();

			}
			else {
				// Without a workspace the left panel is hidden and only the tabs show.
				splitContainer1.Panel1Collapsed = true;
			}


			// start asynchronous device online monitoring process
			backgroundWorker1.RunWorkerAsync();


			Disposed += new EventHandler(MainWindow_Disposed);
		}
        //-----------------------------------------

        void MainWindow_Disposed(object sender, EventArgs e) {
			if (workspace != null) {
				workspace.Dispose();
			}
		}
        
        //-----------------------------------------

        void SetupUICulture() {

			// Priority runs from a culture on the command line, to the registry "language" value,
			// to DefaultCulture. Only the two-letter code is compared, so "fr" selects fr-FR,
			// while "fr-FR" or "de" matches nothing and falls through to the default.
			string currentCulture = (string)RegistryToolkit.ReadValue("language");

			if (string.IsNullOrEmpty(commandLineArguments.Culture) == false) {
				currentCulture = commandLineArguments.Culture;
			}

			if (string.IsNullOrEmpty(currentCulture) == false) {
				foreach (CultureInfo culture in SupportedCultures) {
					if (culture.TwoLetterISOLanguageName == currentCulture) {
						Thread.CurrentThread.CurrentUICulture = culture;
						Console.Out.WriteLine("SetupUICulture: \"language\" forced to " + currentCulture + " in " + RegistryToolkit.BaseKey);
						return;
					}
				}
			}
			else {
				Console.Out.WriteLine("SetupUICulture: \"language\" key not defined in " + RegistryToolkit.BaseKey);
			}


			// Reached when no value was given or the value matched no supported culture.
			Thread.CurrentThread.CurrentUICulture = DefaultCulture;
			Console.Out.WriteLine("SetupUICulture: DefaultCulture set to " + DefaultCulture.TwoLetterISOLanguageName);
		}

        //-----------------------------------------

        void settingsToolStripMenuItem_Click(object sender, EventArgs e) {
			using (WorkspaceSettingsDialog wsd = new WorkspaceSettingsDialog(workspace))
				wsd.ShowDialog();
		}

        //-----------------------------------------

        void saveWorkspaceToolStripMenuItem_Click(object sender, EventArgs e) {

			// The status label text doubles as the current file path. With no file it reads "[ no
			// file ]", which File.Exists rejects, so the user is sent to Save As.
			string dest = fileStatusLabel.Text;

			if (File.Exists(dest) == false) {
				saveAsToolStripMenuItem_Click(sender, e);
			}
			else {
				// workspace source file has been found so we just save to it
				SaveWorkspaceTo(dest);
			}
		}

        //-----------------------------------------

        void saveAsToolStripMenuItem_Click(object sender, EventArgs e) {


			using (SaveFileDialog sfd = new SaveFileDialog()) {
				sfd.Filter = "Workspace file (*.xml)|*.xml|All files (*.*)|*.*";
				if (sfd.ShowDialog() == DialogResult.OK) {
					string dest = sfd.FileName;
					SaveWorkspaceTo(dest);
				}
			}
		}

        //-----------------------------------------

        void openWorkspaceToolStripMenuItem_Click(object sender, EventArgs e) {

			using (OpenFileDialog sfd = new OpenFileDialog()) {
				// .jmw files are zip archives unpacked by LoadWorkspaceFrom_delegate before
				// parsing; .xml files are read directly.
				sfd.Filter = "Workspace file (*.xml;*.jmw)|*.xml;*.jmw|All files (*.*)|*.*";
				if (sfd.ShowDialog() == DialogResult.OK) {
					string src = sfd.FileName;
					LoadWorkspaceFrom(src);
				}
			}
		}

        //-----------------------------------------

        void MainWindow_FormClosing(object sender, FormClosingEventArgs e) {

			Console.Out.WriteLine("Excecute MainWindow_FormClosing()");

			// The selection handlers are detached so that tabs removed during shutdown trigger
			// neither switch prompts nor SelectedActivityChanged. They are attached again if the
			// user cancels the close.
			tabControl1.Selecting -= new TabControlCancelEventHandler(tabControl1_Selecting);
			tabControl1.Selected -= new TabControlEventHandler(tabControl1_Selected);

			if (KillTabPages(tabControl1.TabPages) == false) {
				Console.Out.WriteLine("The closing of the application has been cancelled.");
				e.Cancel = true;
				tabControl1.Selecting += new TabControlCancelEventHandler(tabControl1_Selecting);
				tabControl1.Selected += new TabControlEventHandler(tabControl1_Selected);
			}
			else {
				if (workspace != null) {
					// Only after all activity tabs are closed does the workspace close its own
					// activity and the device layer exit.
					workspace.CloseActivity();
				}
				DeviceProvider.Exit();
			}
		}

        //-----------------------------------------

        void dashboardToolStripMenuItem_Click(object sender, EventArgs e) {
			CreateScriptDashboard();
		}

        //-----------------------------------------

        void tabControl1_Selected(object sender, TabControlEventArgs e) {
			if (SelectedActivityChangedHandler != null) {
				SelectedActivityChangedHandler(sender, e);
			}
		}

        //-----------------------------------------

        void tabControl1_Selecting(object sender, TabControlCancelEventArgs e) {

			// SelectedTab is taken as the tab being moved to, and PreviouslySelected, a property
			// of DraggableTabControl, as the one being left. The delegate is asked only when
			// leaving an activity tab whose activity reports IsActivitySafeToSwitch false, and any
			// answer except Yes cancels the switch.
			ActivityTab next = tabControl1.SelectedTab as ActivityTab;
			TabPage previous = tabControl1.PreviouslySelected;

			if (previous != null) {
				if (previous is ActivityTab) {
					ActivityTab current = (ActivityTab)previous;
					if (current.Activity.IsActivitySafeToSwitch == false) {
						DialogResult result = currentAskIfActivityIsSafeToSwitchDelegate(current.Activity, next != null ? next.Activity : null);
						if (result != DialogResult.Yes) {
							e.Cancel = true;
						}
					}
				}
			}
		}

        //-----------------------------------------

        protected virtual DialogResult DefaultAskIfActivityIsSafeToSwitch(Activity current, Activity next) {
			// The default answer is a translated Yes/No box; it does not look at either activity.
			DialogResult result = MessageBox.Show(TRANSLATIONS.Trad.GetString("APP_NOT_SAFE_TO_SWITCH_DETAILS"), TRANSLATIONS.Trad.GetString("APP_NOT_SAFE_TO_SWITCH_CAPTION"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			return result;
		}

		/// <summary>
		/// Write-only. Passing null restores DefaultAskIfActivityIsSafeToSwitch, so the field the
		/// Selecting handler calls is never null.
		/// </summary>
		public MainWindow.AskIfActivityIsSafeToSwitch AskIfActivityIsSafeToSwitchDelegate {
			set {
				if (value == null) {
					currentAskIfActivityIsSafeToSwitchDelegate = new AskIfActivityIsSafeToSwitch(DefaultAskIfActivityIsSafeToSwitch);
				}
				else {
					currentAskIfActivityIsSafeToSwitchDelegate = value;
				}
			}
		}

        //-----------------------------------------

        void tabControl1_Click(object sender, EventArgs e) {

			// The cast expects Click to carry mouse arguments. On a right-click the tab under the
			// pointer is found by hit-testing each tab rectangle.
			MouseEventArgs me = (MouseEventArgs)e;

			if (me.Button == MouseButtons.Right) {
				for (int i = 0; i < tabControl1.TabCount; i++) {
					if (tabControl1.GetTabRect(i).Contains(me.Location)) {
						// The menu acts on the selected tab: the right-clicked one. None shows when
						// the user stays on the current tab.
						tabControl1.SelectedIndex = i;
						// Setting SelectedIndex runs tabControl1_Selecting, which can cancel the
						// change; if the index did not change, the loop stops without showing the
						// menu.
						if (tabControl1.SelectedIndex != i) {
							break;
						}
						// Renaming applies only to activity tabs, while closing is offered for any
						// tab.
						if (tabControl1.TabPages[i] is ActivityTab) {
							renameThisActivityToolStripMenuItem.Enabled = true;
						}
						else {
							renameThisActivityToolStripMenuItem.Enabled = false;
						}
						tabsContextMenuStrip.Show(tabControl1, me.Location);
					}
				}
			}
		}

        //-----------------------------------------

        bool KillTabPages(TabControl.TabPageCollection tpc) {

			// Collects the activities behind every activity tab and closes them all with
			// closeToKill set, so they are also disposed. Tabs with no activity are left in place.
			List<Activity> activities = new List<Activity>();

			foreach (TabPage tp in tpc) {
				if (tp is ActivityTab) {
					ActivityTab at = (ActivityTab)tp;
					activities.Add(at.Activity);
				}
			}

			return CloseActivities(activities.ToArray(), true);
		}

        //-----------------------------------------

        public bool CloseActivity(Activity a) {
			// Closes without disposing, so the activity object stays usable and can be opened
			// again.
			return CloseActivities(new Activity[] { a }, false);
		}

        //-----------------------------------------

        bool CloseActivities(Activity[] list, bool closeToKill) {

			// One prompt covers the whole list. If any activity reports IsActivitySafeToClose
			// false, the user is asked once, and No returns false before anything is touched. An
			// empty list returns true and does nothing.
			bool safe = true;

			foreach (Activity a in list) {
				safe &= a.IsActivitySafeToClose;
			}

			if (safe == false) {
				DialogResult result = MessageBox.Show(TRANSLATIONS.Trad.GetString("APP_NOT_SAFE_TO_CLOSE_DETAILS"), TRANSLATIONS.Trad.GetString("APP_NOT_SAFE_TO_CLOSE_CAPTION"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result == DialogResult.No) {
					return false;
				}
			}

			foreach (Activity a in list) {

				if (a is IWorkspaceEventsListener) {
					// Listeners registered in CreateActivityTab are removed here, so the workspace
					// stops sending events to a closed activity.
					workspace.RemoveWorkspaceEventsListener((IWorkspaceEventsListener)a);
				}

				ActivityTab tab = FindActivityTab(a);
				if (tab != null) {
					// The tab is removed and disposed later on the UI thread. A caller that
					// searches the tabs straight after this method returns can still find it. The
					// activity itself is disposed now when closeToKill is set; its UI is taken out
					// of the tab first, since the activity can be opened again.
					tabControl1.BeginInvoke(new MethodInvoker(() => {
						tabControl1.TabPages.Remove(tab);
						tab.Controls.Clear();
						tab.Dispose();
					}));
				}

				if (closeToKill) {
					a.Dispose();
				}
			}

			return true;
		}

        //-----------------------------------------

        void closeThisTabToolStripMenuItem_Click(object sender, EventArgs e) {

			TabPage tp = tabControl1.SelectedTab;

			if (tp is ActivityTab) {
				ActivityTab at = (ActivityTab)tp;
				// Activity tabs go through CloseActivity and its safety prompt; other tabs are
				// removed at once.
				CloseActivity(at.Activity);
			}
			else {
				tabControl1.TabPages.Remove(tp);
			}
		}

        //-----------------------------------------

        void renameThisActivityToolStripMenuItem_Click(object sender, EventArgs e) {

			TabPage tp = tabControl1.SelectedTab;

			if (tp is ActivityTab) {
				ActivityTab at = (ActivityTab)tp;
				// The new name changes only the tab caption; the activity's InstanceTitle is not
				// updated.
				using (TextInputDialog tid = DialogProvider.CreateTextInputDialog("Rename activity", "Enter the name of the activity")) {
					tid.Input = at.Activity.InstanceTitle;
					tid.ShowDialog();
					if (tid.IsOK) {
						at.Text = tid.Input;
					}
				}
			}
		}

        //-----------------------------------------

        public ActivityTab FindActivityTab(Activity a) {
			// Matches by reference, so a distinct activity object with the same titles is not
			// found.
			foreach (TabPage tp in tabControl1.TabPages) {
				if (tp is ActivityTab) {
					ActivityTab at = (ActivityTab)tp;
					if (at.Activity == a) {
						return at;
					}
				}
			}
			return null;
		}

		public TabPage SelectedTab {
			get {
				return tabControl1.SelectedTab;
			}
		}

		/// <summary>
		/// Null when no tab is selected or the selected tab has no activity.
		/// </summary>
		public Activity SelectedActivity {
			get {
				ActivityTab at = SelectedTab as ActivityTab;
				if (at == null) {
					return null;
				}
				return at.Activity;
			}
		}

		public bool IsOpened(Activity a) {
			return FindActivityTab(a) != null;
		}

        //-----------------------------------------

        bool CheckIfActivityCanBeAdded(Activity a) {

			// Answers whether a should be put in the workspace, not whether it may be opened. It
			// returns false when there is no workspace, when a is already in the workspace or open
			// in a tab, or when a is single-instance and an activity with the same BaseTitle and
			// ActivityContext exists in either place.
			if (workspace == null) {
				return false;
			}

			if (workspace.Exists(a)) {
				return false;
			}

			if (IsOpened(a)) {
				return false;
			}

			if (a.MultipleInstancesAllowed == false) {
				List<Activity> inWorkspace = workspace.FindActivities(a.BaseTitle, a.ActivityContext);
				if (inWorkspace.Count > 0) {
					return false;
				}
				List<Activity> opened = FindActivities(a.BaseTitle, a.ActivityContext);
				if (opened.Count > 0) {
					return false;
				}
			}

			return true;
		}

        //-----------------------------------------

        public ActivityTab AddActivity(Activity a) {
			// Activities tied to an object are never put in the workspace. OpenActivity runs
			// whether or not the check passed, so a refused duplicate is still routed to the
			// existing instance by CreateActivityTab.
			if (CheckIfActivityCanBeAdded(a)) {
				if (a.TiedToAnObject == false) {
					workspace.Add(a);
				}
			}
			return OpenActivity(a);
		}

        //-----------------------------------------

        ActivityTab CreateActivityTab(Activity a) {

			// An activity that is not tied to an object must already be in the workspace before it
			// gets a tab. A single-instance one stands for the instance the workspace holds.
			if (a.TiedToAnObject == false) {
				// For example, a second single-instance activity with the same BaseTitle and
				// context fails the check in AddActivity and stays out of the workspace. Here held
				// then has an entry, and a becomes that held instance, whose tab is returned or
				// created. A multiple-instance activity, or one with nothing held, throws instead.
				if (workspace != null && workspace.Exists(a) == false) {
					List<Activity> held = workspace.FindActivities(a.BaseTitle, a.ActivityContext);
					if (a.MultipleInstancesAllowed || held.Count == 0) {
						throw new Exception("Cannot open activity");
					}
					a = held[0];
				}
			}

			ActivityTab at = FindActivityTab(a);
			if (at != null) {
				return at;
			}

			// A single-instance activity already open under the same BaseTitle and context reuses
			// that tab; two such tabs make this throw.
			if (a.MultipleInstancesAllowed == false) {
				List<Activity> opened = FindActivities(a.BaseTitle, a.ActivityContext);
				if (opened.Count == 1) {
					a = opened[0];
					return FindActivityTab(a);
				}
				if (opened.Count > 1) {
					throw new Exception("Flaw!!");
				}
			}

			at = new ActivityTab(a);
			tabControl1.TabPages.Add(at);

			// The activity is registered as a workspace listener only when a new tab is made;
			// CloseActivities removes it.
			if (a is IWorkspaceEventsListener) {
				workspace.AddWorkspaceEventsListener((IWorkspaceEventsListener)a);
			}

			return at;
		}

        //-----------------------------------------

        public ActivityTab OpenActivity(Activity a) {
			// CreateActivityTab can return the tab of another activity, so the tab's own activity
			// is brought to front, which is not always a.
			ActivityTab at = CreateActivityTab(a);
			if (at != null) {
				BringActivityToFront(at.Activity);
			}
			else {
				throw new Exception("Failed");
			}
			return at;
		}

        //-----------------------------------------

        public void RemoveActivity(Activity a) {
			// An activity the user keeps open stays in the workspace, whole.
			if (CloseActivity(a) == false) {
				return;
			}
			// Closing does not dispose, so an activity not tied to an object is taken out of the
			// workspace and disposed here; a tied one is only closed.
			if (a.TiedToAnObject == false) {
				workspace.Remove(a);
				a.Dispose();
			}
		}

        //-----------------------------------------

        public void BringActivityToFront(Activity a) {

			// A missing tab throws rather than opening one, so activities that may have no tab yet
			// should go through OpenActivity. The selection goes through Invoke when called off
			// the control's thread.
			if (a == null) {
				throw new NullReferenceException();
			}

			ActivityTab tab = FindActivityTab(a);
			if (tab == null) {
				throw new ArgumentException(string.Format("Activity \"{0} (:{1})\" of type \"{2}\" not found in tabs", a.InstanceTitle, a.BaseTitle, a.GetType().Name));
			}

			if (tabControl1.InvokeRequired) {
				tabControl1.Invoke(new MethodInvoker(() => {
					tabControl1.SelectTab(tab);
				}));
			}
			else {
				tabControl1.SelectTab(tab);
			}
		}

        //-----------------------------------------

        public ActivityTab FindActivityTab(string activityName, string activityTitle) {
			foreach (TabPage tp in tabControl1.TabPages) {
				if (tp is ActivityTab) {
					ActivityTab at = (ActivityTab)tp;
					// Both the base title and the instance title must match exactly.
					if (at.Activity.BaseTitle == activityName && at.Activity.InstanceTitle == activityTitle) {
						return at;
					}
				}
			}
			return null;
		}

        //-----------------------------------------

        public List<Activity> FindActivities() {
			return FindActivities(null, null);
		}

		/// <summary>
		/// A null name or context matches anything, so FindActivities() returns the activity of
		/// every activity tab, in tab order.
		/// </summary>
		public List<Activity> FindActivities(string name, string context) {

			List<Activity> found = new List<Activity>();

			foreach (TabPage tp in tabControl1.TabPages) {
				if (tp is ActivityTab) {
					ActivityTab at = (ActivityTab)tp;
					if (name != null && at.Activity.BaseTitle != name) {
						continue;
					}
					if (context != null && at.Activity.ActivityContext != context) {
						continue;
					}
					found.Add(at.Activity);
				}
			}

			return found;
		}

        //-----------------------------------------

        public ScriptDashboard CreateScriptDashboard() {

			// An existing dashboard found in the workspace is reopened instead of building a
			// second one.
			List<Activity> found = workspace.FindActivities(null, ScriptDashboard.ACTIVITY_NAME);
			ScriptDashboard sd;

			if (found.Count > 0) {
				sd = (ScriptDashboard)found[0];
				OpenActivity(sd);
				return sd;
			}

			sd = new ScriptDashboard(tabControl1);
			AddActivity(sd);
			return sd;
		}

		public DummyActivity CreateDummy() {
			// Each Create method builds an activity and passes it to AddActivity. The object
			// returned is the one built here, even when CreateActivityTab opened an existing
			// single-instance activity in its place.
			DummyActivity a = new DummyActivity();
			AddActivity(a);
			return a;
		}

		public DocBrowser CreateBrowser() {
			DocBrowser a = new DocBrowser();
			AddActivity(a);
			return a;
		}

		public DocBrowser CreateBrowser(string path) {
			DocBrowser a = new DocBrowser(path);
			AddActivity(a);
			return a;
		}

		public FacadeEditor CreateFacadeEditor() {
			FacadeEditor a = new FacadeEditor();
			AddActivity(a);
			return a;
		}

		public ModbusMaster CreateModbusMaster() {
			ModbusMaster a = new ModbusMaster();
			AddActivity(a);
			return a;
		}

		public CalibrationUtility CreateCalibrationUtility() {
			CalibrationUtility a = new CalibrationUtility();
			AddActivity(a);
			return a;
		}

		public StreamSink CreateStreamSink() {
			StreamSink a = new StreamSink();
			AddActivity(a);
			return a;
		}

		public LcdStream CreateLcdStream() {
			LcdStream a = new LcdStream();
			AddActivity(a);
			return a;
		}

		public FacadeViewer CreateFacadeViewer(InteractiveObject io, string facadeName) {
			FacadeViewer a = new FacadeViewer(io, facadeName);
			AddActivity(a);
			return a;
		}

		public FacadeViewer CreateFacadeViewer(string facadeFile) {
			FacadeViewer a = new FacadeViewer(facadeFile);
			AddActivity(a);
			return a;
		}

		public ScriptEditor CreateScriptEditor() {
			ScriptEditor a = new ScriptEditor();
			AddActivity(a);
			return a;
		}

		public ScriptEditor CreateScriptEditor(string scriptPath) {
			ScriptEditor a = new ScriptEditor(scriptPath);
			AddActivity(a);
			return a;
		}

        //-----------------------------------------

        public bool RemoveFromActivities(object[] objects, bool vetoable) {
			// Asks each open activity to drop the given objects. The first refusal returns false
			// at once: earlier activities have already been called, and later ones are never
			// asked.
			foreach (TabPage tp in tabControl1.TabPages) {
				if (tp is ActivityTab) {
					ActivityTab at = (ActivityTab)tp;
					Activity a = at.Activity;
					if (a.RemoveFromActivity(objects, vetoable) == false) {
						return false;
					}
				}
			}
			return true;
		}

        //-----------------------------------------

        public ImageList DeviceImages {
			get {
				return deviceImages;
			}
		}

		public Workspace Workspace {
			get {
				return workspace;
			}
		}

        //-----------------------------------------

        /// <summary>
        /// Nothing is cleared, and false is returned, when the user keeps an unsafe activity open.
        /// </summary>
        public bool ClearWorkspace() {
			// Tabs are killed first so the user can still refuse. Only then is the workspace
			// cleared, every registered device taken offline and the device registry emptied. A
			// workspace must exist.
			if (KillTabPages(tabControl1.TabPages) == false) {
				return false;
			}
			workspace.Clear();
			Workspace.GoOffline(DeviceRegistry.FindAllDevices());
			DeviceRegistry.UnregisterAll();
			return true;
		}

        //-----------------------------------------

        string UnpackWorkspace(string zipFile) {

			// Extracts the archive into a new randomly named folder under the temp path; the
			// folder and its contents are deleted when the application exits. Returns a top-level
			// .xml file, matched without regard to case, or null when there is none.
			string tempPath = Path.GetTempPath();
			string randomName = Path.GetRandomFileName();
			string outputPath = Path.Combine(tempPath, randomName);
			Directory.CreateDirectory(outputPath);

			Application.ApplicationExit += new EventHandler((sender, e) => {
				Directory.Delete(outputPath, true);
			});

			using (ZipFile zip = ZipFile.Read(zipFile)) {
				zip.ExtractAll(outputPath, ExtractExistingFileAction.Throw);
			}

			string[] files = Directory.GetFiles(outputPath);
			foreach (string file in files) {
				string ext = Path.GetExtension(file);
				if (string.Compare(ext, ".xml", true) == 0) {
					return file;
				}
			}

			return null;
		}


        /// <summary>
        /// Tab index read from the window settings during a load and applied only after every
        /// activity has been opened, since those tabs do not exist when the setting is read; -1
        /// means none.
        /// </summary>
        private int _jit_selected_tab_ = -1;

        //-----------------------------------------

        void LoadWorkspaceFrom_delegate(object arg) {

			// Runs as the PleaseWaitDialog work item, with the chosen path as arg. A .jmw path is
			// swapped for the XML file unpacked from it.
			string path = (string)arg;
			string ext = Path.GetExtension(path);

			if (string.Compare(ext, ".jmw", true) == 0) {
				path = UnpackWorkspace(path);
			}

			FileStream fs;
			try {
				// The file is opened before anything is cleared, so a missing file leaves the
				// current workspace untouched; only FileNotFoundException is caught here.
				fs = File.Open(path, FileMode.Open, FileAccess.Read);
			}
			catch (FileNotFoundException) {
				MessageBox.Show(path, "File not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}


			// UTF-16, matching the writer in SaveWorkspaceTo.
			StreamReader sr = new StreamReader(fs, Encoding.Unicode);
			XmlReader reader = XmlReader.Create(sr);


			// The current tabs, workspace and device registrations are cleared before parsing
			// starts, unless the user keeps an activity open. A file that fails partway therefore
			// leaves only what was read up to that point.
			if (ClearWorkspace() == false) {
				fs.Close();
				return;
			}
			_jit_selected_tab_ = -1;
			// Only elements named window, workspace and activities are handled. Each is read
			// through its own subtree reader and then skipped, so the outer reader resumes after
			// that element's end tag.
			while (reader.Read()) {

				if (reader.NodeType == XmlNodeType.Element) {

					switch (reader.Name) {
						case "window":
							XmlReader sub1 = reader.ReadSubtree();
							sub1.Read();
							LoadMainWindowSettings(path, sub1);
							reader.Skip();
							break;
						case "workspace":
							XmlReader sub2 = reader.ReadSubtree();
							sub2.Read();
							workspace.ActivityFromXML(path, sub2);
							reader.Skip();
							break;
						case "activities":
							XmlReader sub3 = reader.ReadSubtree();
							// Activities are created on the window's thread through Invoke, since
							// creating them adds tab pages.
							this.Invoke(new MethodInvoker(() => LoadAndOpenActivities(path, sub3)));
							reader.Skip();
							break;
					}
				}
			}

			fs.Close();

			// For a .jmw file the status bar shows the unpacked XML path, while the recent list
			// below gets the .jmw path taken from arg.
			FileStatus = path;

			UpdateMostRecentlyUsedWorkspaces(arg as string);

			// The stored index is applied only if that many tabs now exist.
			if (_jit_selected_tab_ >= 0 && _jit_selected_tab_ < tabControl1.TabCount) {
				this.Invoke(new MethodInvoker(() => { tabControl1.SelectedIndex = _jit_selected_tab_; }));
			}
		}

        //-----------------------------------------

        public void LoadWorkspaceFrom(string path) {
			// The load runs inside PleaseWaitDialog, which passes path on to
			// LoadWorkspaceFrom_delegate.
			PleaseWaitDialog pwd = new PleaseWaitDialog(LoadWorkspaceFrom_delegate, "please wait", this);
			pwd.Execute(path);
		}

        //-----------------------------------------

        public void SaveWorkspaceTo(string path) {

			// Writes to a temp file first and copies it over path only once every section is
			// written, so an exception while writing leaves path as it was. The temp file is
			// deleted either way.
			string tempFilePath = Path.GetTempFileName();

			try {
				using (FileStream fs = File.Open(tempFilePath, FileMode.Open, FileAccess.Write))
				using (StreamWriter sw = new StreamWriter(fs, Encoding.Unicode)) {
                    sw.WriteLine("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>");
                    sw.WriteLine("<setline2>");
					SaveMainWindowSettings(path, sw);
					workspace.ActivityToXML(path, sw);
					SaveOpenedActivities(path, sw);
					sw.WriteLine("</setline2>");
					sw.Close();
				}
				File.Copy(tempFilePath, path, true);
				FileStatus = path;

				UpdateMostRecentlyUsedWorkspaces(path);
			}
			finally {
				File.Delete(tempFilePath);
			}
		}

        //-----------------------------------------

        const int MostRecentlyUsedWorkspaceCount = 5;

		/// <summary>
		/// Reads registry slots 1 to 5 and packs the non-null ones to the front, so missing slots
		/// leave trailing nulls. With slots 1, 3 and 4 set the result is [v1, v3, v4, null, null];
		/// the array always has five entries.
		/// </summary>
		public static string[] ReadMostRecentlyUsedWorkspaces() {
			string[] sa = new string[MostRecentlyUsedWorkspaceCount];
			int j = 0;
			for (int i = 1; i <= MostRecentlyUsedWorkspaceCount; i++) {
				string s = (string)RegistryToolkit.ReadValue(RegistryToolkit.KeyForMostRecentlyUsedWorkspace(i));
				if (s != null) {
					sa[j++] = s;
				}
			}
			return sa;
		}

        //-----------------------------------------

        void UpdateMostRecentlyUsedWorkspaces(string path) {

			if (path == null)
				return;

			// A path already listed trades places with the first entry: [A, B, C] with C gives [C,
			// B, A]. Otherwise every entry moves down one, the fifth drops out and the path goes
			// first: [A, B, C, D, E] with F gives [F, A, B, C, D]. All five slots are written
			// back, null ones included.
			int i = -1;
			string[] sa = ReadMostRecentlyUsedWorkspaces();
			for (int j = 0; j < MostRecentlyUsedWorkspaceCount; j++) {
				if (sa[j] != null) {
					if (sa[j] == path) {
						i = j;
					}
				}
			}

			if (i != -1) {
				sa[i] = sa[0];
				sa[0] = path;
			}
			else {
				for (int j = MostRecentlyUsedWorkspaceCount - 1; j >= 1; j--) {
					sa[j] = sa[j - 1];
				}
				sa[0] = path;
			}

			for (int j = 0; j < MostRecentlyUsedWorkspaceCount; j++) {
				RegistryToolkit.WriteValue(RegistryToolkit.KeyForMostRecentlyUsedWorkspace(j + 1), sa[j]);
			}
		}

        //-----------------------------------------


        void LoadMainWindowSettings(string srcFile, XmlReader input) {


			// The splitter location is a percentage of the container width, turned back into
			// pixels at the current width: 25 on a 1200-pixel container gives 300. The tabs
			// selection is only stored for the end of the load.
			while (input.Read()) {

				if (input.NodeType == XmlNodeType.Element) {

					switch (input.Name) {
						case "splitter":
							string s1 = input.GetAttribute("location");
							if (s1 != null) {
								double location = double.Parse(s1) * splitContainer1.Width / 100.0;
								splitContainer1.BeginInvoke(new MethodInvoker(() => {
									splitContainer1.SplitterDistance = (int)location;
								}));
							}
							break;
						case "tabs":
							string s2 = input.GetAttribute("selected");
							if (s2 != null) {
								_jit_selected_tab_ = int.Parse(s2);
							}
							break;
					}
				}
			}
		}

        //-----------------------------------------

        void LoadAndOpenActivities(string srcFile, XmlReader reader) {

            // Each activity element's name picks a new activity, which then reads its own subtree
            // and is added. A failure while reading or adding shows a message and moves on, but an
            // unknown name throws and ends the whole section.
            List<Activity> openedActivities = new List<Activity>();

            string strName;

            while (reader.ReadToFollowing("activity")) {

                strName = reader.GetAttribute("name");

                Activity a = null;

                switch (strName) {
                    case "lcd_stream":
                        a = new LcdStream();
                        break;
                    case "calibration_utility":
                        a = new CalibrationUtility();
                        break;
                    case "modbus_master":
                        a = new ModbusMaster();
                        break;
                    case "welcome":
                    case "script_console":
                    case "can_dispatcher":
                    case "language":
                    case "zenretix_analog_input_editor":
                    case "zenretix_alarm_relay_editor":
                    case "zenretix_analog_output_editor":
                    case "zenretix_supervision":
                        // Saved without what they belong to (a device, the window): not reloaded.
                        continue;
                    case "stream_sink":
                        a = new StreamSink();
                        break;
                    case "dummy":
                        a = new DummyActivity();
                        break;
                    case "script_editor":
                        a = new ScriptEditor();
                        break;
                    case "script_dashboard":
                        a = new ScriptDashboard(tabControl1);
                        break;
                    case "facade_editor":
                        a = new FacadeEditor();
                        break;
                    case "facade_viewer":
                        a = new FacadeViewer();
                        break;
                    case "doc_browser":
                        a = new DocBrowser();
                        break;
                    default:
                        throw new InvalidOperationException("unknown activity: " + strName);

                }


				try {
					var xmlSubtree = reader.ReadSubtree();
					a.ActivityFromXML(srcFile, xmlSubtree);
					AddActivity(a);
					openedActivities.Add(a);
				}
				catch (Exception ex) {
					StringBuilder sb = new StringBuilder();
					sb.AppendFormat("Failed to open the {0} activity", a.BaseTitle).AppendLine();
					sb.AppendFormat("Reason: {0}", ex.Message);
					MessageBox.Show(sb.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

			}


			// FinalizeXML runs only after every activity in the file has been read and added, and
			// only for the ones that succeeded.
			foreach (Activity a in openedActivities) {
				a.FinalizeXML();
			}
		}

        //-----------------------------------------

        void SaveMainWindowSettings(string dstFile, StreamWriter output) {

			output.WriteLine("<window>");

			// Stored as a whole percentage of the width: a distance of 300 in a 1200-pixel
			// container is written as 25.
			double xSplitterDistancePercent = (double)(splitContainer1.SplitterDistance * 100) / splitContainer1.Width;
			output.WriteLine("<splitter location=\"" + xSplitterDistancePercent.ToString("F0") + "\" />");
			output.WriteLine("<tabs selected=\"" + tabControl1.SelectedIndex.ToString() + "\" />");

			output.WriteLine("</window>");
		}

        //-----------------------------------------

        List<Activity> Merge(List<Activity> list1, List<Activity> list2) {
			// Appends to list1 each entry of list2 that it lacks, then returns list1 itself,
			// changed in place.
			foreach (Activity a in list2) {
				if (list1.Contains(a) == false) {
					list1.Add(a);
				}
			}
			return list1;
		}

        void SaveOpenedActivities(string dstFile, StreamWriter output) {

			output.WriteLine("<activities>");

			// Open tabs come first in tab order, then workspace activities that have no tab;
			// Welcome activities are never written.
			List<Activity> opened = FindActivities();
			List<Activity> inWorkspace = workspace.FindActivities();

			List<Activity> saved = Merge(opened, inWorkspace);

			foreach (Activity a in saved) {

				if (a is Welcome == true)
					continue;

				a.ActivityToXML(dstFile, output);
			}

			output.WriteLine("</activities>");
		}

        //-----------------------------------------

        void newFacadeMenuItem_Click(object sender, EventArgs e) {
			CreateFacadeEditor();
		}

        private void MainWindow_Shown(object sender, EventArgs e) {

			// A workspace named on the command line loads once the window is shown, and any
			// exception from starting the load is swallowed. The size at this point is kept for
			// RestoreDefaultSize.
			if (commandLineArguments.Workspace != null) {
				try {
					LoadWorkspaceFrom(commandLineArguments.Workspace);
				}
				catch { }
			}
			originalSize = this.Size;
		}



        //-----------------------------------------

        /// <summary>
        /// True if the tabs the activities behind tabs are to be visible, false otherwide.
        /// </summary>
        public bool ActivityTabsVisible {
			set {
				// Tabless is a property of DraggableTabControl; passing false here hides the tab
				// headers.
				this.tabControl1.Tabless = !value;
			}
		}
        public bool SystemMenuVisible {
			get {
				return this.toolStripContainer1.TopToolStripPanelVisible;
			}
			set {
				this.toolStripContainer1.TopToolStripPanelVisible = value;
			}
		}

        //-----------------------------------------

        /// <summary>
        /// Adds a status strip item ahead of the last two status strip items
        /// </summary>
        /// <param name="value">The ToolStripStatusLabel item</param>
        public void AddStatusStripItem(ToolStripStatusLabel value) {
			// The strip starts with the file label, the online label and the website icon, so with
			// three items the new label goes in at index 1, between the file label and the online
			// label.
			int index = this.statusStrip1.Items.Count - 2;
			value.BorderSides = ToolStripStatusLabelBorderSides.Left;
			this.statusStrip1.Items.Insert(index, value);
		}

		public void RemoveStatusStripItem(ToolStripStatusLabel value) {
			this.statusStrip1.Items.Remove(value);
		}

		public string FileStatus {
			get {
				// Tag holds the path, or null with no file, while Text shows "[ no file ]". The
				// setter uses Invoke, so it works from another thread but needs the window handle
				// to exist.
				return this.fileStatusLabel.Tag as string;
			}
			set {
				this.Invoke(new MethodInvoker(() => {
					if (value == null) {
						fileStatusLabel.Text = "[ no file ]";
						fileStatusLabel.Tag = null;
					}
					else {
						fileStatusLabel.Text = value;
						fileStatusLabel.Tag = value;
					}
				}));
			}
		}

		public bool OnlineStatusVisible {
			get {
				return this.onlineStatusLabel.Visible;
			}
			set {
				this.onlineStatusLabel.Visible = value;
			}
		}

		/// <summary>
		/// The count comes from the background worker. When online, the default foreground and
		/// background colours are swapped to highlight the label, and a count of 2 shows the
		/// translated online text followed by (2).
		/// </summary>
		int OnlineStatus {
			set {
				// 0 = offline
				// > 0 = online

				if (value == 0) {
					onlineStatusLabel.Text = string.Format("[ {0} ]", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.OFFLINE));

					onlineStatusLabel.ForeColor = Control.DefaultForeColor;
					onlineStatusLabel.BackColor = Control.DefaultBackColor;
				}
				else {
					onlineStatusLabel.Text = string.Format("[ {0} ({1}) ]", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.ONLINE), value);

					onlineStatusLabel.ForeColor = Control.DefaultBackColor;
					onlineStatusLabel.BackColor = Control.DefaultForeColor;
				}
			}
		}


        //-----------------------------------------

        private void languageToolStripMenuItem_DropDownOpening(object sender, EventArgs e) {


			// Checks the item whose Tag equals the stored registry value; with no stored value, no
			// item is checked.
			string currentCulture = (string)RegistryToolkit.ReadValue("language");

			foreach (ToolStripItem item in languageToolStripMenuItem.DropDownItems) {
				if (item is ToolStripMenuItem) {
					ToolStripMenuItem subItem = (ToolStripMenuItem)item;
					string itemCulture = (string)subItem.Tag;
					subItem.Checked = (itemCulture == currentCulture);
				}
			}
		}

        //-----------------------------------------

        private void languageToolStripMenuItem_Click(object sender, EventArgs e) {


			// Stores the clicked item's Tag as the registry "language" value, which SetupUICulture
			// reads on the next start; the running UI stays as it is.
			foreach (ToolStripItem item in languageToolStripMenuItem.DropDownItems) {
				if (item is ToolStripMenuItem) {
					ToolStripMenuItem subItem = (ToolStripMenuItem)item;
					if (subItem == sender) {
						subItem.Checked = true;
						string culture = (string)subItem.Tag;
						RegistryToolkit.WriteValue("language", culture);
					}
					else {
						subItem.Checked = false;
					}
				}
			}

			MessageBox.Show("New language will be applied the next time the application is started.", "Restart required", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

		}

        //-----------------------------------------

        private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e) {

			// Runs off the UI thread. Every second it counts the devices that report Online into
			// onlineCount and calls ReportProgress, whose ProgressChanged handler updates the
			// label on the UI thread. The loop ends only when cancellation is requested.
			var worker = (System.ComponentModel.BackgroundWorker)sender;

			while (worker.CancellationPending == false) {
				Thread.Sleep(1000);
				onlineCount = 0;
				List<InteractiveObject> devices = DeviceRegistry.FindAllDevices();
				foreach (InteractiveObject device in devices) {
					if (device.Online) {
						++onlineCount;
					}
				}
				devices.Clear();
				devices = null;
				worker.ReportProgress(0);
			}
			e.Cancel = true;
		}

        //-----------------------------------------

        private void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
			// Shows the count last written by the worker loop.
			this.OnlineStatus = onlineCount;
		}

        //-----------------------------------------

        int onlineCount = 0;

        //-----------------------------------------

        private void toolStripStatusLabel1_Click(object sender, EventArgs e) {
			GotoWebsite();
		}

        //-----------------------------------------

        public void GotoWebsite() {
			GotoWebsite(BrandManager.GetString("GLOBAL_WEBSITE_URL"));
		}

        //-----------------------------------------

        public void GotoWebsite(string url) {
			// PleaseWaitDialog calls the private object overload with url, which hands it to
			// SystemToolkit.Open.
			PleaseWaitDialog pwd = new PleaseWaitDialog(GotoWebsite, TRANSLATIONS.Trad.GetString("APP_PLEASE_WAIT"), this);
			pwd.Execute(url);
		}

        //-----------------------------------------

        void GotoWebsite(object sender) {
			string url = (string)sender;
			SystemToolkit.Open(url);
		}

        //-----------------------------------------

        internal void MainWindow_KeyDown(object sender, KeyEventArgs e) {
			// Alt+F12 opens the console window, but only when this form is not an MDI child.
			// KeyPreview makes the form receive keys before its controls.
			if (MdiParent == null) {
				if (e.Alt) {
					if (e.KeyCode == Keys.F12) {
						ConsoleForm.GetInstance().Show();
					}
				}
			}
		}

        //-----------------------------------------

        private void autoDetectButton_Click(object sender, EventArgs e) {
			try {
				// The button stays disabled until AutoDetectDevices enables it again in its
				// finally block. If starting the dialog throws, it is enabled here and the
				// exception rethrown.
				autoDetectButton.Enabled = false;
				PleaseWaitDialog pwd = new PleaseWaitDialog(AutoDetectDevices, autoDetectButton.Text, this);
				pwd.Execute();
			}
			catch {
				autoDetectButton.Enabled = true;
				throw;
			}
		}

        //-----------------------------------------

        void AutoDetectDevices(object sender) {
			try {

				// Adds each detected device that the workspace does not already hold. The button
				// is enabled again through BeginInvoke, so that step runs on the UI thread.
				List<InteractiveObject> detected = DeviceProvider.AutoDetect();

				foreach (InteractiveObject io in detected) {
					if (workspace.Exists(io) == false) {
						workspace.Add(io);
					}
				}

			}
			finally {
				this.toolStrip2.BeginInvoke(new MethodInvoker(() => {
					autoDetectButton.Enabled = true;
				}));
			}
		}

        //-----------------------------------------

        public void SuspendAllLayouts() {
			// Only the tab control is suspended; pair each call with ResumeAllLayouts.
			tabControl1.SuspendLayout();
		}

        //-----------------------------------------

        public void ResumeAllLayouts() {
			tabControl1.ResumeLayout();
		}

        //-----------------------------------------

        private void MainWindow_Load(object sender, EventArgs e) {
			webSiteToolStripStatusIcon.Image = BrandManager.GetBitmap("companyIcon");
		}

        //-----------------------------------------

        private void massiveProgrammerToolStripMenuItem_Click(object sender, EventArgs e) {
			using (var d = new FTDI.FTD2XX_MassiveProgrammer(this)) {
				d.ShowDialog();
			}
		}

        //-----------------------------------------

        private void ePROMProgrammerToolStripMenuItem_Click(object sender, EventArgs e) {

		}

        //-----------------------------------------

        /// <summary>
        /// Toggles the size grip depending on the MainWindow border style.
        /// </summary>
        private void MainWindow_StyleChanged(object sender, EventArgs e) {

			switch (this.FormBorderStyle) {
				case FormBorderStyle.FixedToolWindow:
					statusStrip1.SizingGrip = false;
					break;
				case FormBorderStyle.Sizable:
				case FormBorderStyle.SizableToolWindow:
					statusStrip1.SizingGrip = true;
					break;
				default:
					statusStrip1.SizingGrip = false;
					break;
			}
		}

		public void RestoreDefaultSize() {
			
			// originalSize is recorded in MainWindow_Shown; before that it is an empty size.
			this.Size = originalSize;
		}

		private Size originalSize = new Size();

        //-----------------------------------------

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			// components owns the image list, context menu and culture manager created with it.
			// The workspace is disposed separately by MainWindow_Disposed.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and wires their events. resources.ApplyResources fills text and
		/// layout from the resources for the current UI culture, which SetupUICulture sets
		/// beforehand. The language items carry "en" and "fr" in Tag for the language handlers.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
			this.toolStripContainer1 = new ToolStripContainer();
			this.splitContainer1 = new SplitContainer();
			this.tabControl1 = new DraggableTabControl();
			this.toolStrip2 = new ToolStrip();
			this.autoDetectButton = new ToolStripButton();
			this.menuStrip1 = new MenuStrip();
			this.workspaceToolStripMenuItem = new ToolStripMenuItem();
			this.openWorkspaceToolStripMenuItem = new ToolStripMenuItem();
			this.saveWorkspaceToolStripMenuItem = new ToolStripMenuItem();
			this.saveWorkspaceAsToolStripMenuItem = new ToolStripMenuItem();
			this.settingsToolStripMenuItem = new ToolStripMenuItem();
			this.optionsToolStripMenuItem = new ToolStripMenuItem();
			this.languageToolStripMenuItem = new ToolStripMenuItem();
			this.englishToolStripMenuItem = new ToolStripMenuItem();
			this.françaisToolStripMenuItem = new ToolStripMenuItem();
			this.toolsToolStripMenuItem = new ToolStripMenuItem();
			this.massiveProgrammerToolStripMenuItem = new ToolStripMenuItem();
			this.ePROMProgrammerToolStripMenuItem = new ToolStripMenuItem();
			this.toolStrip1 = new ToolStrip();
			this.toolStripButton1 = new ToolStripButton();
			this.deviceImages = new ImageList(this.components);
			this.tabsContextMenuStrip = new ContextMenuStrip(this.components);
			this.renameThisActivityToolStripMenuItem = new ToolStripMenuItem();
			this.closeThisActivityToolStripMenuItem = new ToolStripMenuItem();
			this.statusStrip1 = new StatusStrip();
			this.fileStatusLabel = new ToolStripStatusLabel();
			this.onlineStatusLabel = new ToolStripStatusLabel();
			this.webSiteToolStripStatusIcon = new ToolStripStatusLabel();
			this.cultureManager1 = new CultureManager(this.components);
			this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.tabsContextMenuStrip.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStripContainer1
			// 
			this.toolStripContainer1.BottomToolStripPanelVisible = false;
			this.toolStripContainer1.ContentPanel.Controls.Add(this.splitContainer1);
			resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
			resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
			this.toolStripContainer1.LeftToolStripPanelVisible = false;
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.RightToolStripPanelVisible = false;
			this.toolStripContainer1.TopToolStripPanel.BackColor = SystemColors.Control;
			this.toolStripContainer1.TopToolStripPanel.BackgroundImage = global::SETLINE2.Properties.Resources.hzBanner;
			resources.ApplyResources(this.toolStripContainer1.TopToolStripPanel, "toolStripContainer1.TopToolStripPanel");
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip2);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
			// 
			// tabControl1
			// 
			this.tabControl1.AllowDrop = true;
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.HotTrack = true;
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Click += new EventHandler(this.tabControl1_Click);
			// 
			// toolStrip2
			// 
			this.toolStrip2.BackColor = Color.Transparent;
			resources.ApplyResources(this.toolStrip2, "toolStrip2");
			this.toolStrip2.Items.AddRange(new ToolStripItem[] {
				this.autoDetectButton});
			this.toolStrip2.Name = "toolStrip2";
			// 
			// autoDetectButton
			// 
			this.autoDetectButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
			resources.ApplyResources(this.autoDetectButton, "autoDetectButton");
			this.autoDetectButton.Name = "autoDetectButton";
			this.autoDetectButton.Click += new EventHandler(this.autoDetectButton_Click);
			// 
			// menuStrip1
			// 
			this.menuStrip1.BackColor = Color.Transparent;
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.GripStyle = ToolStripGripStyle.Visible;
			this.menuStrip1.Items.AddRange(new ToolStripItem[] {
				this.workspaceToolStripMenuItem,
				this.optionsToolStripMenuItem,
				this.toolsToolStripMenuItem});
			this.menuStrip1.Name = "menuStrip1";
			// 
			// workspaceToolStripMenuItem
			// 
			this.workspaceToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.openWorkspaceToolStripMenuItem,
				this.saveWorkspaceToolStripMenuItem,
				this.saveWorkspaceAsToolStripMenuItem,
				this.settingsToolStripMenuItem});
			this.workspaceToolStripMenuItem.Name = "workspaceToolStripMenuItem";
			resources.ApplyResources(this.workspaceToolStripMenuItem, "workspaceToolStripMenuItem");
			// 
			// openWorkspaceToolStripMenuItem
			// 
			this.openWorkspaceToolStripMenuItem.Name = "openWorkspaceToolStripMenuItem";
			resources.ApplyResources(this.openWorkspaceToolStripMenuItem, "openWorkspaceToolStripMenuItem");
			this.openWorkspaceToolStripMenuItem.Click += new EventHandler(this.openWorkspaceToolStripMenuItem_Click);
			// 
			// saveWorkspaceToolStripMenuItem
			// 
			this.saveWorkspaceToolStripMenuItem.Name = "saveWorkspaceToolStripMenuItem";
			resources.ApplyResources(this.saveWorkspaceToolStripMenuItem, "saveWorkspaceToolStripMenuItem");
			this.saveWorkspaceToolStripMenuItem.Click += new EventHandler(this.saveWorkspaceToolStripMenuItem_Click);
			// 
			// saveWorkspaceAsToolStripMenuItem
			// 
			this.saveWorkspaceAsToolStripMenuItem.Name = "saveWorkspaceAsToolStripMenuItem";
			resources.ApplyResources(this.saveWorkspaceAsToolStripMenuItem, "saveWorkspaceAsToolStripMenuItem");
			this.saveWorkspaceAsToolStripMenuItem.Click += new EventHandler(this.saveAsToolStripMenuItem_Click);
			// 
			// settingsToolStripMenuItem
			// 
			this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
			resources.ApplyResources(this.settingsToolStripMenuItem, "settingsToolStripMenuItem");
			this.settingsToolStripMenuItem.Click += new EventHandler(this.settingsToolStripMenuItem_Click);
			// 
			// optionsToolStripMenuItem
			// 
			this.optionsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.languageToolStripMenuItem});
			this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
			resources.ApplyResources(this.optionsToolStripMenuItem, "optionsToolStripMenuItem");
			// 
			// languageToolStripMenuItem
			// 
			this.languageToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.englishToolStripMenuItem,
				this.françaisToolStripMenuItem});
			this.languageToolStripMenuItem.Name = "languageToolStripMenuItem";
			resources.ApplyResources(this.languageToolStripMenuItem, "languageToolStripMenuItem");
			this.languageToolStripMenuItem.DropDownOpening += new EventHandler(this.languageToolStripMenuItem_DropDownOpening);
			// 
			// englishToolStripMenuItem
			// 
			this.englishToolStripMenuItem.Checked = true;
			this.englishToolStripMenuItem.CheckOnClick = true;
			this.englishToolStripMenuItem.CheckState = CheckState.Checked;
			this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
			resources.ApplyResources(this.englishToolStripMenuItem, "englishToolStripMenuItem");
			this.englishToolStripMenuItem.Tag = "en";
			this.englishToolStripMenuItem.Click += new EventHandler(this.languageToolStripMenuItem_Click);
			// 
			// françaisToolStripMenuItem
			// 
			this.françaisToolStripMenuItem.Name = "françaisToolStripMenuItem";
			resources.ApplyResources(this.françaisToolStripMenuItem, "françaisToolStripMenuItem");
			this.françaisToolStripMenuItem.Tag = "fr";
			this.françaisToolStripMenuItem.Click += new EventHandler(this.languageToolStripMenuItem_Click);
			// 
			// toolsToolStripMenuItem
			// 
			this.toolsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
				this.massiveProgrammerToolStripMenuItem,
				this.ePROMProgrammerToolStripMenuItem});
			this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
			resources.ApplyResources(this.toolsToolStripMenuItem, "toolsToolStripMenuItem");
			// 
			// massiveProgrammerToolStripMenuItem
			// 
			this.massiveProgrammerToolStripMenuItem.Name = "massiveProgrammerToolStripMenuItem";
			resources.ApplyResources(this.massiveProgrammerToolStripMenuItem, "massiveProgrammerToolStripMenuItem");
			this.massiveProgrammerToolStripMenuItem.Click += new EventHandler(this.massiveProgrammerToolStripMenuItem_Click);
			// 
			// ePROMProgrammerToolStripMenuItem
			// 
			this.ePROMProgrammerToolStripMenuItem.Name = "ePROMProgrammerToolStripMenuItem";
			resources.ApplyResources(this.ePROMProgrammerToolStripMenuItem, "ePROMProgrammerToolStripMenuItem");
			this.ePROMProgrammerToolStripMenuItem.Click += new EventHandler(this.ePROMProgrammerToolStripMenuItem_Click);
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new ToolStripItem[] {
				this.toolStripButton1});
			this.toolStrip1.Name = "toolStrip1";
			// 
			// toolStripButton1
			// 
			resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
			this.toolStripButton1.Name = "toolStripButton1";
			// 
			// deviceImages
			// 
			this.deviceImages.ImageStream = ((ImageListStreamer)(resources.GetObject("deviceImages.ImageStream")));
			this.deviceImages.TransparentColor = Color.Transparent;
			this.deviceImages.Images.SetKeyName(0, "scriptConsole.png");
			this.deviceImages.Images.SetKeyName(1, "AOIP_PJ6301.png");
			this.deviceImages.Images.SetKeyName(2, "report.png");
			this.deviceImages.Images.SetKeyName(3, "serialPort.png");
			this.deviceImages.Images.SetKeyName(4, "dummy.png");
			this.deviceImages.Images.SetKeyName(5, "ZENRETIX_Eolis.png");
			// 
			// tabsContextMenuStrip
			// 
			this.tabsContextMenuStrip.Items.AddRange(new ToolStripItem[] {
				this.renameThisActivityToolStripMenuItem,
				this.closeThisActivityToolStripMenuItem});
			this.tabsContextMenuStrip.Name = "tabsContextMenuStrip";
			resources.ApplyResources(this.tabsContextMenuStrip, "tabsContextMenuStrip");
			// 
			// renameThisActivityToolStripMenuItem
			// 
			this.renameThisActivityToolStripMenuItem.Name = "renameThisActivityToolStripMenuItem";
			resources.ApplyResources(this.renameThisActivityToolStripMenuItem, "renameThisActivityToolStripMenuItem");
			this.renameThisActivityToolStripMenuItem.Click += new EventHandler(this.renameThisActivityToolStripMenuItem_Click);
			// 
			// closeThisActivityToolStripMenuItem
			// 
			this.closeThisActivityToolStripMenuItem.Name = "closeThisActivityToolStripMenuItem";
			resources.ApplyResources(this.closeThisActivityToolStripMenuItem, "closeThisActivityToolStripMenuItem");
			this.closeThisActivityToolStripMenuItem.Click += new EventHandler(this.closeThisTabToolStripMenuItem_Click);
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new ToolStripItem[] {
				this.fileStatusLabel,
				this.onlineStatusLabel,
				this.webSiteToolStripStatusIcon});
			resources.ApplyResources(this.statusStrip1, "statusStrip1");
			this.statusStrip1.Name = "statusStrip1";
			// 
			// fileStatusLabel
			// 
			this.fileStatusLabel.Name = "fileStatusLabel";
			resources.ApplyResources(this.fileStatusLabel, "fileStatusLabel");
			this.fileStatusLabel.Spring = true;
			this.fileStatusLabel.TextDirection = ToolStripTextDirection.Horizontal;
			// 
			// onlineStatusLabel
			// 
			this.onlineStatusLabel.BorderSides = ToolStripStatusLabelBorderSides.Left;
			this.onlineStatusLabel.Name = "onlineStatusLabel";
			resources.ApplyResources(this.onlineStatusLabel, "onlineStatusLabel");
			this.onlineStatusLabel.Tag = "0";
			// 
			// webSiteToolStripStatusIcon
			// 
			this.webSiteToolStripStatusIcon.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.webSiteToolStripStatusIcon.IsLink = true;
			this.webSiteToolStripStatusIcon.Name = "webSiteToolStripStatusIcon";
			resources.ApplyResources(this.webSiteToolStripStatusIcon, "webSiteToolStripStatusIcon");
			this.webSiteToolStripStatusIcon.Click += new EventHandler(this.toolStripStatusLabel1_Click);
			// 
			// cultureManager1
			// 
			this.cultureManager1.ManagedControl = this;
			// 
			// backgroundWorker1
			// 
			this.backgroundWorker1.WorkerReportsProgress = true;
			this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
			this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
			// 
			// MainWindow
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.toolStripContainer1);
			this.Controls.Add(this.statusStrip1);
			this.KeyPreview = true;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainWindow";
			this.WindowState = FormWindowState.Maximized;
			this.StyleChanged += new EventHandler(this.MainWindow_StyleChanged);
			this.Load += new EventHandler(this.MainWindow_Load);
			this.Shown += new EventHandler(this.MainWindow_Shown);
			this.FormClosing += new FormClosingEventHandler(this.MainWindow_FormClosing);
			this.KeyDown += new KeyEventHandler(this.MainWindow_KeyDown);
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.tabsContextMenuStrip.ResumeLayout(false);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private ToolStripContainer toolStripContainer1;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem workspaceToolStripMenuItem;
		private ToolStripMenuItem openWorkspaceToolStripMenuItem;
		private ToolStripMenuItem saveWorkspaceToolStripMenuItem;
		private ToolStripMenuItem saveWorkspaceAsToolStripMenuItem;
		private ToolStrip toolStrip1;
		private ToolStripButton toolStripButton1;
		private SplitContainer splitContainer1;
		private ToolStripMenuItem settingsToolStripMenuItem;
		private ImageList deviceImages;
		private ContextMenuStrip tabsContextMenuStrip;
		private ToolStripMenuItem closeThisActivityToolStripMenuItem;
		private StatusStrip statusStrip1;
		/// <summary>
		/// Text shows the current workspace path, which saveWorkspaceToolStripMenuItem_Click uses
		/// as the save target; Tag holds the same path, or null.
		/// </summary>
		private ToolStripStatusLabel fileStatusLabel;
		private ToolStripMenuItem renameThisActivityToolStripMenuItem;
		/// <summary>
		/// Provides the PreviouslySelected and Tabless members used above.
		/// </summary>
		private DraggableTabControl tabControl1;
		private ToolStripMenuItem optionsToolStripMenuItem;
		private ToolStripMenuItem languageToolStripMenuItem;
		private ToolStripMenuItem englishToolStripMenuItem;
		private ToolStripMenuItem françaisToolStripMenuItem;
		private CultureManager cultureManager1;
		private ToolStripStatusLabel onlineStatusLabel;
		/// <summary>
		/// Started at the end of the constructor; it must report progress for the online label to
		/// update.
		/// </summary>
		private System.ComponentModel.BackgroundWorker backgroundWorker1;
		private ToolStripStatusLabel webSiteToolStripStatusIcon;
		private ToolStrip toolStrip2;
		private ToolStripButton autoDetectButton;
		private ToolStripMenuItem toolsToolStripMenuItem;
		private ToolStripMenuItem massiveProgrammerToolStripMenuItem;
		private ToolStripMenuItem ePROMProgrammerToolStripMenuItem;
	}
}
