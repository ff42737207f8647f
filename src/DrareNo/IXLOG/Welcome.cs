/*
 * Welcome is the abstract start-page activity that owns the main ribbon and the life cycle of the
 * one configured device. The constructor builds the fixed buttons and hides them; Start shows the
 * startup layout. The user then gets a device in one of three ways: choosing a model offline,
 * autodetecting it over the connections that AutoDetectHelpers find, or loading a file. Once
 * myDevice is set, RegisterDeviceEvents hooks the device, and SetupRibbonForConfiguration builds
 * one ribbon button per input, output and alarm, each tagged with its editor Activity. Going
 * online and offline passes through TrySetOnlineState and SetOnlineState, which hold a Guid token,
 * while UpdatePollingProperties recomputes the device's polling flags whenever the selection or an
 * open dialog changes. Device events that may come from other threads are marshalled to the UI
 * with Invoke or BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using System.Xml;
using System.Text;
using System.Resources;
using System.Threading;
using System.Reflection;
using System.Text.RegularExpressions;
using System.ComponentModel;
using DrareNo.SETLINE2.Devices;
using DrareNo.SETLINE2;
using TRANSLATIONS;
using IXLOGbase;

namespace DrareNo.IXLOG
{
    /// <summary>
    /// Derived classes supply the connection and device types, the detection helpers, the colours,
    /// the misc panels and the file extension. The base class only reads these members and never
    /// caches them, so an override may compute its value on each call.
    /// </summary>
    public abstract class Welcome : Activity
    {
        /// <summary>
        /// Doubles as the XML tag name returned by XmlTagName.
        /// </summary>
        public const string ACTIVITY_NAME = "welcome";

        private readonly Ribbon mainRibbon;
        private readonly MainWindow mainWindow;
        private readonly WelcomeUI welcomeUI;
        /// <summary>
        /// Fixed at construction from the initializer's type. When it is true the welcome, online,
        /// connection-choice, offline and website buttons are never created, so every use of those
        /// fields is guarded by a null check or by this flag.
        /// </summary>
        private readonly bool isIxlineSlave;
        /// <summary>
        /// Created each time simulRB becomes checked. Its Visible state feeds both
        /// MustPollVariables and MustPollConfiguration.
        /// </summary>
        private SimulationValueDialog m_simulationDialog = null;
        /// <summary>
        /// Created when miscRB becomes checked. Its Visible and IsClosing states feed
        /// MustPollConfiguration.
        /// </summary>
        private ConfigureDeviceDialog m_miscConfigDialog = null;

        /// <summary>
        /// Null until a model is chosen, a device is detected or a file is loaded. Every event
        /// subscription in RegisterDeviceEvents is tied to the instance held here, so it must be
        /// unregistered before this field is replaced or disposed.
        /// </summary>
        internal ZENRETIX_ModbusBasedDevice myDevice;
        /// <summary>
        /// Created lazily by SelectDefaultActivity when an offline device has no analog input
        /// button to show. It is then reused for the rest of this object's life.
        /// </summary>
        private DummyActivity dummyActivity;

        private BlackRadioButton welcomeRB;
        private BlackRadioButton loadRB;
        private BlackButton onlineConfRB;
        private BlackButton comSelectRB;
        private BlackButton offlineConfRB;
        private BlackRadioButton websiteRB;
        private BlackRadioButton miscRB;
        private BlackRadioButton saveRB;
        private BlackRadioButton printRB;
        private BlackButton compareRB;
        private BlackRadioButton uploadRB;
        private BlackRadioButton supervRB;
        private BlackRadioButton helpRB;

        protected BlackCheckBox simulRB;

        /// <summary>
        /// Each of the three lists holds its buttons in channel order, so position i is channel
        /// i+1. Each button's Tag is the editor Activity for that channel. An empty list means that
        /// group has not been built yet.
        /// </summary>
        readonly List<BlackRadioButton> analogInputsRB = new List<BlackRadioButton>();
        readonly List<BlackRadioButton> alarmRelaysRB = new List<BlackRadioButton>();
        readonly List<BlackRadioButton> analogOutputsRB = new List<BlackRadioButton>();

        /// <summary>
        /// Both streams are kept for the object's whole life and are disposed only in Dispose. The
        /// TCP and serial wizards pass the same instance on every attempt.
        /// </summary>
        internal readonly TcpClient tcpClientStream = new TcpClient();
        internal readonly SerialPort comPortStream = new SerialPort();
        protected ToolTip ribbonToolTip;

        protected readonly Trad m_traduction;
        ToolStripSwitchesPreview switchesPreview = null;
        /// <summary>
        /// Serial number captured when the device reports itself online. A later read that differs
        /// forces the device offline. Null means no check is made.
        /// </summary>
        private string serialNumberLock = null;
        /// <summary>
        /// Product model that the software expects while it writes a configuration to the device.
        /// It is set by DoUploadConfig and LoadOnline and cleared by the offline and
        /// read-from-device paths. While it is set, a different model read back forces the device
        /// offline.
        /// </summary>
        private string productModelLock = null;
        /// <summary>
        /// Token returned by the device's GoOnline. It is needed again to go offline. Guid.Empty
        /// means this object holds no online session.
        /// </summary>
        private Guid deviceOnlineGuid = Guid.Empty;

        private delegate void NoArgCallback();

        protected abstract Type[] SupportedConnectionTypes { get; }
        protected abstract Type[] SupportedDeviceTypes { get; }
        protected abstract AutoDetectHelper[] AutoDetectHelpers { get; }
        protected abstract string DeviceName { get; }
        protected abstract string CableName { get; }
        protected abstract ModelChooser CreateModelChooser();
        protected abstract void OpenFAQ();

        public abstract System.Drawing.Color MainRibbonOfflineColor { get; }
        public abstract System.Drawing.Color SubRibbonOfflineColor { get; }
        public abstract System.Drawing.Color MainRibbonOnlineColor { get; }
        public abstract System.Drawing.Color SubRibbonOnlineColor { get; }

        protected abstract List<ConfigurationPanel> GetMiscPanels();
        public abstract string LoadSaveFileExtension { get; }

        public event EventHandler ConfigurationStarted;
        public event EventHandler ReturnedToMainMenu;

        /// <summary>
        /// The order of steps matters. The slave flag must be known before InitializeRibbon, which
        /// decides per button whether to create it, and the ribbon must exist before
        /// HideFixedButtons and CultureChanged touch the buttons.
        /// </summary>
        public Welcome(MainWindow mainWindow, Ribbon ribbon, Image banner,object initializer)
        {
            this.mainWindow = mainWindow;

            m_traduction = new Trad(Thread.CurrentThread.CurrentUICulture);
            isIxlineSlave = initializer is ZENRETIX_ModbusBasedDevice;
            welcomeUI = new WelcomeUI(this, banner,initializer);

            mainRibbon = ribbon;
            InitializeRibbon();
            if (!IsIxlineSlave)
            {
                try
                {
                    // CurrentDeployment throws when the application is not ClickOnce-deployed. The
                    // catch below makes that case a silent no-op, so the desktop shortcut is only
                    // created on the first run of a deployed copy.
                    System.Deployment.Application.ApplicationDeployment ad = System.Deployment.Application.ApplicationDeployment.CurrentDeployment;
                    if (ad.IsFirstRun)
                    {
                        SystemToolkit.CreateDesktopShortcut();
                    }
                }
                catch
                {
                    //not deployed
                }
            }

            // After this assignment, MainWindow asks this object whenever an activity that is not
            // safe to switch is left. See AskIfActivityIsSafeToSwitch for how the answer is
            // mapped.
            MainWindow.AskIfActivityIsSafeToSwitchDelegate=new MainWindow.AskIfActivityIsSafeToSwitch(AskIfActivityIsSafeToSwitch);
            UpdateRibbonBackColor(this.MainRibbonOfflineColor);
            // Leaves the ribbon blank until Start or a configuration path shows the right layout.
            HideFixedButtons();
            CultureChanged();
        }

        public MainWindow MainWindow
        {
            get { return mainWindow; }
        }

        bool IsIxlineSlave
        {
            get { return isIxlineSlave; }
        }

        bool SupportsTcpClient
        {
            get { return SupportsConnectionType(typeof(TcpClient)); }
        }

        bool SupportsSerialPort
        {
            get { return SupportsConnectionType(typeof(SerialPort)); }
        }

        /// <summary>
        /// Buttons are appended in a fixed order: welcome, load, online with its drop-down,
        /// offline, save, print with compare, upload, website, help. CreateDeviceButtons inserts
        /// the channel buttons at fixed indices that depend on this order, so adding or moving a
        /// button here shifts where the channel buttons land.
        /// </summary>
        void InitializeRibbon()
        {
            // Keeps the ribbon's checked radio button in step with whatever tab MainWindow brings
            // to front, whether a click, code or the tab strip caused the change.
            MainWindow.SelectedActivityChanged += new TabControlEventHandler(MainWindow_SelectedActivityChanged);

            mainRibbon.BackgroundImage = BrandManager.GetBitmap("ribbonDecoration");
            mainRibbon.BackgroundImageLayout = ImageLayout.None;

            ribbonToolTip = new ToolTip();
            // A delay of zero makes the tooltips appear at once.
            ribbonToolTip.AutomaticDelay = 0;

            if (!IsIxlineSlave)
            {
                //Welcome ribbon button
                welcomeRB = new BlackRadioButton();
                welcomeRB.Name = "welcome_button";
                welcomeRB.Image = IxlogResources.Home;
                // Tagging the button with this activity lets ribbonRadioButton_Clicked bring the
                // welcome page to front. It also lets RefreshRibbonSelection check this button
                // when the welcome tab is selected, and that check runs welcomeRB_CheckedChanged.
                welcomeRB.Tag = this;
                // With AutoCheck off, a click does not check the button itself. The checked state
                // comes only from RefreshRibbonSelection after MainWindow changes tab, or from
                // Start.
                welcomeRB.AutoCheck = false;
                welcomeRB.Click += new EventHandler(ribbonRadioButton_Clicked);
                welcomeRB.CheckedChanged += new EventHandler(welcomeRB_CheckedChanged);
                mainRibbon.Add(welcomeRB);
            }

            //Load ribbon button
            loadRB = new BlackRadioButton();
            loadRB.Image = IxlogResources.Load;
            loadRB.Click += new EventHandler(loadRB_Click);
            loadRB.AutoCheck = false;
            mainRibbon.Add(loadRB);

            if (!IsIxlineSlave)
            {
                //Online configuration ribbon button
                comSelectRB = new BlackButton();	// it's here just to ensure the enslave relationship exists when a button is added in derived classes
                comSelectRB.Name = "alternative_connection_button";

                onlineConfRB = new BlackButton();
                onlineConfRB.Name = "start_online_configuration_button";
                onlineConfRB.Image = IxlogResources.Online;
                onlineConfRB.Click += new EventHandler(onlineConfRB_Click);
                mainRibbon.Add(onlineConfRB);

                // Select COM port button
                if (SupportsSerialPort || SupportsTcpClient)
                {
                    comSelectRB.Image = IxlogResources.down;
                    comSelectRB.Click += new EventHandler(comSelectRB_Click);
                    mainRibbon.Add(comSelectRB);
                    onlineConfRB.Enslave(comSelectRB);
                }
            }

            if (!IsIxlineSlave)
            {
                //Offline configuration ribbon button
                offlineConfRB = new BlackButton();
                offlineConfRB.Name = "start_offline_configuration_button";
                offlineConfRB.Image = IxlogResources.Offline;
                offlineConfRB.Click += new EventHandler(offlineConfRB_Click);
                mainRibbon.Add(offlineConfRB);
            }

            //Save ribbon button
            saveRB = new BlackRadioButton();
            saveRB.Image = IxlogResources.Save;
            saveRB.Click += new EventHandler(saveRB_Click);
            saveRB.AutoCheck = false;
            mainRibbon.Add(saveRB);

            //Print ribbon button
            printRB = new BlackRadioButton();
            printRB.Name = "print_configuration_button";
            printRB.Image = IxlogResources.Print;
            printRB.Click += new EventHandler(printRB_Click);
            printRB.AutoCheck = false;
            mainRibbon.Add(printRB);

            compareRB = new BlackButton();
            compareRB.Name = "compare_configuration_button";
            compareRB.Image = IxlogResources.down;
            compareRB.Click += new EventHandler(compareRB_Click);
            mainRibbon.Add(compareRB);

            // Pairs the compare drop-down with the print button in the same way the connection
            // drop-down is paired with the online button.
            printRB.Enslave(compareRB);

            //Upload ribbon button
            uploadRB = new BlackRadioButton();
            uploadRB.Name = "upload_configuration_button";
            uploadRB.Image = IxlogResources.Upload;
            uploadRB.Click += new EventHandler(uploadRB_Click);
            uploadRB.AutoCheck = false;
            // The upload button shares the connection drop-down only when that drop-down was
            // actually added to the ribbon above.
            if (!IsIxlineSlave && (SupportsSerialPort||SupportsTcpClient))
            {
                uploadRB.Enslave(comSelectRB);
            }

            mainRibbon.Add(uploadRB);

            if (!IsIxlineSlave)
            {
                //Website ribbon button
                websiteRB = new BlackRadioButton();
                websiteRB.Image = IxlogResources.www;
                websiteRB.Click += new EventHandler(websiteRB_Click);
                websiteRB.AutoCheck = false;
                mainRibbon.Add(websiteRB);
            }

            //Help ribbon button
            helpRB = new BlackRadioButton();
            helpRB.Image = IxlogResources.Help;
            helpRB.Click += new EventHandler(helpRB_Click);
            helpRB.AutoCheck = false;
            mainRibbon.Add(helpRB);

            if (!IsIxlineSlave)
            {
                onlineConfRB.VisibleChanged += new EventHandler(onlineConfRB_VisibleChanged);
                uploadRB.VisibleChanged += new EventHandler(onlineConfRB_VisibleChanged);
            }
        }

        /// <summary>
        /// Hides the fixed buttons inside one suspended layout pass. The help button and the two
        /// drop-down buttons are not touched here.
        /// </summary>
        internal void HideFixedButtons()
        {
            mainRibbon.SuspendLayout();

            if (welcomeRB != null)
            {
                welcomeRB.Visible = false;
            }
            if (loadRB != null)
            {
                loadRB.Visible = false;
            }

            if (onlineConfRB != null)
            {
                onlineConfRB.Visible = false;
            }
            if (offlineConfRB != null)
            {
                offlineConfRB.Visible = false;
            }
            if (websiteRB != null)
            {
                websiteRB.Visible = false;
            }
            if (saveRB != null)
            {
                saveRB.Visible = false;
            }
            if (printRB != null)
            {
                printRB.Visible = false;
            }
            if (uploadRB != null)
            {
                uploadRB.Visible = false;
            }

            mainRibbon.ResumeLayout();
        }

        /// <summary>
        /// Startup layout: welcome, load, online, offline and website are shown, while save, print
        /// and upload are hidden because no device is loaded. ReturnedToMainMenu is raised only
        /// after the layout resumes, so handlers see the final ribbon.
        /// </summary>
        void SetupRibbonForStartup()
        {
            mainRibbon.SuspendLayout();

            if (welcomeRB != null)
            {
                welcomeRB.Visible = true;
            }

            if (loadRB != null)
            {
                loadRB.Visible = true;
            }
            if (offlineConfRB != null)
            {
                offlineConfRB.Visible = true;
            }
            if (websiteRB != null)
            {
                websiteRB.Visible = true;
            }
            if (saveRB != null)
            {
                saveRB.Visible = false;
            }
            if (printRB != null)
            {
                printRB.Visible = false;
            }
            if (uploadRB != null)
            {
                uploadRB.Visible = false;
            }

            if (onlineConfRB != null)
            {
                onlineConfRB.Visible = true;
            }

            mainRibbon.ResumeLayout();

            if (ReturnedToMainMenu != null)
            {
                ReturnedToMainMenu(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// One button is created for every channel up to MaxAnalogInputs, not just the current
        /// count, so a later change in count only toggles visibility. For example, with
        /// MaxAnalogInputs 4, ids 1 to 4 fill array slots 0 to 3.
        /// </summary>
        protected virtual BlackRadioButton[] CreateInputButtons()
        {
            BlackRadioButton[] analogInputsRB = new BlackRadioButton[myDevice.MaxAnalogInputs];
            for (int inputId = 1; inputId <= myDevice.MaxAnalogInputs; inputId++)
            {
                BlackRadioButton analogInputRB = CreateAnalogInputButton(inputId);
                analogInputsRB[inputId - 1] = analogInputRB;
            }
            return analogInputsRB;
        }

        /// <summary>
        /// The editor activity is looked up on the device by its formatted title and is registered
        /// with MainWindow before the button exists. The button stays visible only while the
        /// channel is within the current count and is configurable. For example, with count 2,
        /// inputs 3 and 4 are hidden even though they exist.
        /// </summary>
        protected virtual BlackRadioButton CreateAnalogInputButton(int inputId)
        {
            Activity activity = myDevice.GetActivity(string.Format(ZENRETIX_AnalogInputEditor.BASE_TITLE, inputId));
            // The cast throws if the activity returned for this title has a UI of another type.
            ZENRETIX_AnalogInputEditorUI editorUI = (ZENRETIX_AnalogInputEditorUI)activity.ActivityUI;
            MainWindow.AddActivity(activity);
            BlackRadioButton analogInputRB = new BlackRadioButton();
            analogInputRB.Name = "configure_analog_input_" + inputId + "_button";
            analogInputRB.Visible = inputId <= myDevice.AnalogInputsCount && myDevice.AnalogInputs[inputId].IsConfigurable;
            analogInputRB.Tag = activity;
            analogInputRB.Image = IxlogResources.AnalogInput;
            analogInputRB.Text = inputId.ToString();
            analogInputRB.TextAlign = ContentAlignment.TopRight;
            analogInputRB.TextImageRelation = TextImageRelation.ImageBeforeText;
            analogInputRB.AutoCheck = false;
            analogInputRB.Click += new EventHandler(ribbonRadioButton_Clicked);
            // Validity changes of this editor drive the button's AlarmState through
            // generic_ValidityChanged.
            editorUI.ValidityChanged += new EventHandler(AnalogInputEditorUI_ValidityChanged);
            ribbonToolTip.SetToolTip(analogInputRB, myDevice.AnalogInputs[inputId].DisplayName);
            // Any change of a channel's simulation flag re-evaluates the simulation checkbox.
            myDevice.AnalogInputs[inputId].SimulationEnabledProperty.PropertyUpdated += new EventHandler(SimulationEnabledProperty_PropertyUpdated);
            return analogInputRB;
        }

        protected virtual BlackRadioButton[] CreateOutputButtons()
        {
            BlackRadioButton[] analogOutputsRB = new BlackRadioButton[myDevice.MaxAnalogOutputs];
            for (int outputId = 1; outputId <= myDevice.MaxAnalogOutputs; outputId++)
            {
                BlackRadioButton analogOutputRB = CreateAnalogOutputButton(outputId);
                analogOutputsRB[outputId - 1] = analogOutputRB;
            }
            return analogOutputsRB;
        }

        /// <summary>
        /// Same pattern as the input button, but outputs take no part in the simulation state.
        /// </summary>
        protected virtual BlackRadioButton CreateAnalogOutputButton(int outputId)
        {
            Activity activity = myDevice.GetActivity(string.Format(ZENRETIX_AnalogOutputEditor.BASE_TITLE, outputId));
            ZENRETIX_AnalogOutputEditorUI editorUi = (ZENRETIX_AnalogOutputEditorUI)activity.ActivityUI;
            MainWindow.AddActivity(activity);
            BlackRadioButton analogOutputRB = new BlackRadioButton();
            analogOutputRB.Name = "configure_analog_output_" + outputId + "_button";
            analogOutputRB.Visible = outputId <= myDevice.AnalogOutputsCount && myDevice.AnalogOutputs[outputId].IsConfigurable;
            analogOutputRB.Tag = activity;
            analogOutputRB.Image = IxlogResources.AnalogOutput;
            analogOutputRB.Text = outputId.ToString();
            analogOutputRB.TextAlign = ContentAlignment.TopRight;
            analogOutputRB.TextImageRelation = TextImageRelation.ImageBeforeText;
            analogOutputRB.AutoCheck = false;
            analogOutputRB.Click += new EventHandler(ribbonRadioButton_Clicked);
            editorUi.ValidityChanged += new EventHandler(analogOutputEditorUI_ValidityChanged);
            ribbonToolTip.SetToolTip(analogOutputRB, myDevice.AnalogOutputs[outputId].DisplayName);
            return analogOutputRB;
        }

        protected virtual BlackRadioButton[] CreateAlarmRelayButtons()
        {
            BlackRadioButton[] alarmRelaysRB = new BlackRadioButton[myDevice.MaxAlarms];
            for (int alarmId = 1; alarmId <= myDevice.MaxAlarms; alarmId++)
            {
                BlackRadioButton alarmRelayRB = CreateAlarmRelayButton(alarmId);
                alarmRelaysRB[alarmId - 1] = alarmRelayRB;
            }
            return alarmRelaysRB;
        }

        /// <summary>
        /// Same pattern as the input button. In addition, the alarm's trigger mode is hooked to the
        /// simulation handler, because manual mode counts as an active simulation there.
        /// </summary>
        protected virtual BlackRadioButton CreateAlarmRelayButton(int alarmId)
        {
            Activity activity = myDevice.GetActivity(string.Format(ZENRETIX_AlarmRelayEditor.BASE_TITLE, alarmId));
            ZENRETIX_AlarmRelayEditorUI editorUi = (ZENRETIX_AlarmRelayEditorUI)activity.ActivityUI;
            MainWindow.AddActivity(activity);
            BlackRadioButton alarmRelayRB = new BlackRadioButton();
            alarmRelayRB.Name = "configure_relay_" + alarmId + "_button";
            alarmRelayRB.Visible = alarmId <= myDevice.AlarmsCount && myDevice.Alarms[alarmId].IsConfigurable;
            alarmRelayRB.Tag = activity;
            alarmRelayRB.Image = IxlogResources.Alarm;
            alarmRelayRB.Text = alarmId.ToString();
            alarmRelayRB.TextAlign = ContentAlignment.TopRight;
            alarmRelayRB.TextImageRelation = TextImageRelation.ImageBeforeText;
            alarmRelayRB.AutoCheck = false;
            alarmRelayRB.Click += new EventHandler(ribbonRadioButton_Clicked);
            editorUi.ValidityChanged += new EventHandler(alarmRelayEditorUI_ValidityChanged);
            ribbonToolTip.SetToolTip(alarmRelayRB, myDevice.Alarms[alarmId].DisplayName);
            myDevice.Alarms[alarmId].TriggerModeProperty.PropertyUpdated += new EventHandler(SimulationEnabledProperty_PropertyUpdated);

            return alarmRelayRB;
        }

        /// <summary>
        /// Unlike the channel buttons, miscRB keeps AutoCheck and reacts to CheckedChanged.
        /// Checking it opens the misc dialog, and the dialog's close unchecks it.
        /// </summary>
        protected virtual void CreateMiscButton(int indexInsertion)
        {
            //Misc ribbon button
            miscRB = new BlackRadioButton();
            miscRB.Name = "open_misc_configuration_button";
            miscRB.Image = IxlogResources.Misc;
            miscRB.CheckedChanged += new EventHandler(miscRB_CheckedChanged);
            mainRibbon.Insert(indexInsertion, miscRB);
            ribbonToolTip.SetToolTip(miscRB, Trad.GetString("IXL_MISC_BUTTON"));
        }

        /// <summary>
        /// The same checkbox is used whether the device calls this mode simulation or pilotage.
        /// Only the tooltip text differs, chosen by SimulationIsPilotage at creation time.
        /// </summary>
        protected virtual void CreateSimulationButton(int indexInsertion)
        {
            //Simulation ribbon button
            simulRB = new BlackCheckBox();
            simulRB.Name = "open_simu_dialog_button";
            simulRB.Image = IxlogResources.Simulation;
            simulRB.CheckedChanged += new EventHandler(simulRB_CheckedChanged);
            mainRibbon.Insert(indexInsertion, simulRB);
            if (!myDevice.SimulationIsPilotage)
            {
                ribbonToolTip.SetToolTip(simulRB, Trad.GetString("ZENRETIX_SIMULATION"));
            }
            else
            {
                ribbonToolTip.SetToolTip(simulRB, Trad.GetString("ZENRETIX_PILOTAGE"));
            }
        }

        /// <summary>
        /// The supervision activity is registered with MainWindow like the channel editors. Its
        /// RecordingChanged event is hooked because IsRecording is one of the conditions in
        /// MustPollVariables.
        /// </summary>
        protected virtual void CreateSupervisionButton(int indexInsertion)
        {
            Activity activity = myDevice.GetActivity(ZENRETIX_Supervision.BASE_TITLE);
            ZENRETIX_SupervisionUI editorUi = (ZENRETIX_SupervisionUI)activity.ActivityUI;
            MainWindow.AddActivity(activity);
            supervRB = new BlackRadioButton();
            supervRB.Name = "open_supervision_button";
            supervRB.Tag = activity;
            supervRB.Image = IxlogResources.Supervision;
            supervRB.Click += new EventHandler(ribbonRadioButton_Clicked);
            supervRB.AutoCheck = false;
            mainRibbon.Insert(indexInsertion, supervRB);
            ribbonToolTip.SetToolTip(supervRB, Trad.GetString("IXL_SUPERVISION_BUTTON"));
            editorUi.RecordingChanged += new EventHandler(supervisionUI_RecordingChanged);
        }

        /// <summary>
        /// Undoes CreateSupervisionButton in reverse and leaves supervRB null.
        /// SelectDefaultActivity and MustPollVariables dereference supervRB, so they must not run
        /// again until the button is recreated.
        /// </summary>
        protected virtual void DeleteSupervisionButton()
        {
            Activity activity = (Activity)supervRB.Tag;
            ZENRETIX_SupervisionUI editorUi = (ZENRETIX_SupervisionUI)activity.ActivityUI;
            MainWindow.RemoveActivity(activity);
            editorUi.RecordingChanged -= new EventHandler(supervisionUI_RecordingChanged);
            ribbonToolTip.SetToolTip(supervRB, null);
            mainRibbon.Remove(supervRB);
            supervRB.Click -= new EventHandler(ribbonRadioButton_Clicked);
            supervRB.Dispose();
            supervRB = null;
        }

        void supervisionUI_RecordingChanged(object sender, EventArgs e)
        {
            UpdatePollingProperties();
        }

        /// <summary>
        /// Builds the device-specific buttons. Each group is built only when its list is empty, so
        /// calling this again after going online keeps the existing buttons. For a fresh build in
        /// normal mode with 2 inputs, 2 outputs and 3 alarms, the inputs go to positions 5 and 6,
        /// the outputs to 7 and 8 and the alarms to 9 to 11. Misc, simulation and supervision then
        /// follow, after any buttons that derived classes add.
        /// </summary>
        void CreateDeviceButtons()
        {
            // The start position differs because slave mode omits several of the fixed buttons.
            int indexInsertion = IsIxlineSlave ? 3 : 5;
            if (analogInputsRB.Count == 0)
            {
                BlackRadioButton[] inputsButtons = CreateInputButtons();
                foreach (BlackRadioButton inputButton in inputsButtons)
                {
                    analogInputsRB.Add(inputButton);
                    mainRibbon.Insert(indexInsertion++, inputButton);
                }
            }

            if (analogOutputsRB.Count == 0)
            {
                BlackRadioButton[] outputsButtons = CreateOutputButtons();
                foreach (BlackRadioButton outputButton in outputsButtons)
                {
                    analogOutputsRB.Add(outputButton);
                    mainRibbon.Insert(indexInsertion++, outputButton);
                }
            }

            if (alarmRelaysRB.Count == 0)
            {
                BlackRadioButton[] alarmRelaysButtons = CreateAlarmRelayButtons();
                foreach (BlackRadioButton alarmRelayButton in alarmRelaysButtons)
                {
                    alarmRelaysRB.Add(alarmRelayButton);
                    mainRibbon.Insert(indexInsertion++, alarmRelayButton);
                }
            }

            // Passed by reference so that buttons added by a derived class push the misc,
            // simulation and supervision buttons further right.
            CreateIxlineButtons(ref indexInsertion);

            //Misc ribbon button
            if (this.miscRB == null)
            {
                CreateMiscButton(indexInsertion++);
            }

            //Simulation ribbon button
            if (this.simulRB == null)
            {
                CreateSimulationButton(indexInsertion++);
            }
            // Simulation and supervision only make sense with a live device, so their visibility
            // is re-evaluated on every call, including when the buttons already existed.
            if(simulRB!=null)
            {
                simulRB.Visible = myDevice.Online;
            }

            if (this.supervRB == null)
            {
                CreateSupervisionButton(indexInsertion++);
            }
            if (supervRB != null)
            {
                supervRB.Visible = myDevice.Online;
            }
            // Editor panels take the online or offline highlight colour that matches the device's
            // current state.
            if (myDevice.Online)
            {
                UpdatePanelsBackColor(SubRibbonOnlineColor);
            }
            else
            {
                UpdatePanelsBackColor(SubRibbonOfflineColor);
            }
        }

        protected virtual void CreateIxlineButtons(ref int indexInsertion)
        {
        }

        /// <summary>
        /// The checkbox reflects whether any simulation is active on the device: any input with
        /// SimulationEnabled, or any alarm in ManualMode, and only while online. For example, if
        /// input 2 is simulated but the device is offline, simuEnabled ends up false. Only channels
        /// up to the current counts are examined.
        /// </summary>
        void SimulationEnabledProperty_PropertyUpdated(object sender, EventArgs e)
        {
            bool simuEnabled = false;
            for (int inputIndex = 1; inputIndex <= myDevice.AnalogInputsCount; inputIndex++)
            {
                simuEnabled |= myDevice.AnalogInputs[inputIndex].SimulationEnabled;
            }

            for (int alarmIndex = 1; alarmIndex <= myDevice.AlarmsCount; alarmIndex++)
            {
                bool temporarySimuActive = myDevice.Alarms[alarmIndex].TriggerMode == ZENRETIX_AlarmRelay.Triggers.ManualMode;
                simuEnabled |= temporarySimuActive;
            }
            simuEnabled &= myDevice.Online;

            if (simulRB != null)
            {
                // Property events may come from a polling thread, so in that case the update is
                // posted to the control's thread. Changing Checked then runs
                // simulRB_CheckedChanged, which opens or closes the dialog.
                if (simulRB.InvokeRequired)
                {
                    MethodInvoker method = delegate
                    {
                        simulRB.Checked = simuEnabled;
                    };
                    simulRB.BeginInvoke(method);
                }
                else
                {
                    simulRB.Checked = simuEnabled;
                }
            }
        }

        /// <summary>
        /// Finds the button whose editor UI is the sender by reference and copies the editor's
        /// Valid state into AlarmState. Only the list for the sender's channel kind is searched.
        /// </summary>
        void generic_ValidityChanged(List<BlackRadioButton> list, IActivityUI sender)
        {
            foreach(BlackRadioButton brb in list)
            {
                Activity activity = brb.Tag as Activity;
                if (activity.ActivityUI as IActivityUI == sender)
                {
                    brb.AlarmState = sender.Valid;
                }
            }
        }

        void alarmRelayEditorUI_ValidityChanged(object sender, EventArgs e)
        {
            generic_ValidityChanged(this.alarmRelaysRB, (IActivityUI)sender);
        }

        void analogOutputEditorUI_ValidityChanged(object sender, EventArgs e)
        {
            generic_ValidityChanged(this.analogOutputsRB, (IActivityUI)sender);
        }

        void AnalogInputEditorUI_ValidityChanged(object sender, EventArgs e)
        {
           generic_ValidityChanged(this.analogInputsRB, (IActivityUI)sender);
        }

        /// <summary>
        /// Tears down everything CreateDeviceButtons and the create methods built, and empties the
        /// lists so the next CreateDeviceButtons rebuilds from scratch. It reads myDevice's channel
        /// maxima, so it must run while myDevice is still set and before the device is disposed.
        /// </summary>
        protected virtual void DeleteDeviceButtons()
        {
            foreach (BlackRadioButton analogInputRB in analogInputsRB)
            {
                BlackRadioButton brb = analogInputRB;
                Activity activity = (Activity)brb.Tag;
                MainWindow.RemoveActivity(activity);
                ZENRETIX_AnalogInputEditorUI editorUi = (ZENRETIX_AnalogInputEditorUI)activity.ActivityUI;
                editorUi.ValidityChanged -= AnalogInputEditorUI_ValidityChanged;
                ribbonToolTip.SetToolTip(brb, null);
                mainRibbon.Remove(brb);
                brb.Click -= new EventHandler(ribbonRadioButton_Clicked);
                brb.Dispose();
            }
            analogInputsRB.Clear();
            // Simulation and trigger-mode handlers were attached for every channel up to the
            // maximum, so they are detached over the same full range rather than the current
            // counts.
            for (int i = 1; i <= myDevice.MaxAnalogInputs; i++)
            {
                myDevice.AnalogInputs[i].SimulationEnabledProperty.PropertyUpdated -= SimulationEnabledProperty_PropertyUpdated;
            }
            for (int i = 1; i <= myDevice.MaxAlarms; i++)
            {
                myDevice.Alarms[i].TriggerModeProperty.PropertyUpdated -= SimulationEnabledProperty_PropertyUpdated;
            }
            
            foreach (BlackRadioButton alarmRelayRB in alarmRelaysRB)
            {
                BlackRadioButton brb = alarmRelayRB;
                Activity activity = (Activity)brb.Tag;
                MainWindow.RemoveActivity(activity);
                ZENRETIX_AlarmRelayEditorUI editorUi = (ZENRETIX_AlarmRelayEditorUI)activity.ActivityUI;
                editorUi.ValidityChanged -= alarmRelayEditorUI_ValidityChanged;
                ribbonToolTip.SetToolTip(brb, null);
                mainRibbon.Remove(brb);
                brb.Click -= new EventHandler(ribbonRadioButton_Clicked);
                brb.Dispose();
            }
            alarmRelaysRB.Clear();

            foreach (BlackRadioButton analogOutputRB in analogOutputsRB)
            {
                BlackRadioButton brb = analogOutputRB;
                Activity activity = (Activity)brb.Tag;
                MainWindow.RemoveActivity(activity);
                ZENRETIX_AnalogOutputEditorUI editorUi = (ZENRETIX_AnalogOutputEditorUI)activity.ActivityUI;
                editorUi.ValidityChanged -= analogOutputEditorUI_ValidityChanged;
                ribbonToolTip.SetToolTip(brb, null);
                mainRibbon.Remove(brb);
                brb.Click -= new EventHandler(ribbonRadioButton_Clicked);
                brb.Dispose();
            }
            analogOutputsRB.Clear();

            DeleteIxlineButtons();

            //Misc ribbon button
            if (miscRB != null)
            {
                ribbonToolTip.SetToolTip(miscRB, null);
                mainRibbon.Remove(miscRB);
                miscRB.CheckedChanged -= new EventHandler(miscRB_CheckedChanged);
                miscRB.Dispose();
                miscRB = null;
            }

            //Simulation ribbon button
            if (simulRB != null)
            {
                ribbonToolTip.SetToolTip(simulRB, null);
                mainRibbon.Remove(simulRB);
                simulRB.Click -= new EventHandler(simulRB_CheckedChanged);
                simulRB.Dispose();
                simulRB = null;
            }

            if (supervRB != null)
            {
                DeleteSupervisionButton();
            }
        }

        protected virtual void DeleteIxlineButtons()
        {
        }

        /// <summary>
        /// When checked, a dialog owned by the top form is created and shown without blocking. When
        /// unchecked, the existing dialog is closed and disposed. Polling is recomputed in both
        /// cases, since the dialog's visibility is one of its inputs.
        /// </summary>
        void simulRB_CheckedChanged(object sender, EventArgs e)
        {
            if (simulRB.Checked)
            {
                m_simulationDialog = new SimulationValueDialog(ActivityUI.FindForm(),myDevice);
                m_simulationDialog.FormClosed += new FormClosedEventHandler(m_simulationDialog_FormClosed);
                m_simulationDialog.Show();
            }
            else
            {
                m_simulationDialog.Close();
                m_simulationDialog.Dispose();
            }
            UpdatePollingProperties();
        }

        /// <summary>
        /// Closing the dialog by its own close box unchecks the button and turns simulation off on
        /// every input up to the current count. Those property updates then re-evaluate the
        /// checkbox.
        /// </summary>
        void m_simulationDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            simulRB.Checked = false;
            for (int i = 1; i <= myDevice.AnalogInputsCount; i++)
            {
                myDevice.AnalogInputs[i].SimulationEnabled = false;
            }
        }

        /// <summary>
        /// Must be paired with UnregisterDeviceEvents for the same myDevice, because calling it
        /// twice adds every handler twice. It also adds a switches preview to the status strip when
        /// the device has switches, and registers the device in DeviceRegistry.
        /// </summary>
        protected virtual void RegisterDeviceEvents()
        {
            // Online state is followed on PropertyWritten, while the identity and count properties
            // are followed on PropertyUpdated.
            myDevice.OnlineProperty.PropertyWritten += OnlineProperty_PropertyUpdated;
            myDevice.PollFailed += myDevice_PollFailed;
            myDevice.Identity.SerialNumberProperty.PropertyUpdated += SerialNumberProperty_PropertyUpdated;
            myDevice.Identity.ProductModelProperty.PropertyUpdated += ProductModelProperty_PropertyUpdated;
            myDevice.Identity.AnalogInputsCountProperty.PropertyUpdated += AnalogInputsCountProperty_PropertyUpdated;
            myDevice.Identity.AnalogOutputsCountProperty.PropertyUpdated += AnalogOutputsCountProperty_PropertyUpdated;
            myDevice.Identity.AlarmsCountProperty.PropertyUpdated += AlarmsCountProperty_PropertyUpdated;
            for (int caliberIndex = 1; caliberIndex <= myDevice.MaxAnalogInputs; caliberIndex++)
            {
                myDevice.AnalogInputs[caliberIndex].CaliberChanged += AnalogInputCaliberChanged;
            }
            if (myDevice.HasSwitches)
            {
                switchesPreview = new ToolStripSwitchesPreview(myDevice);
                MainWindow.AddStatusStripItem(switchesPreview);
            }
            DeviceRegistry.Register(myDevice);
        }

        /// <summary>
        /// Mirrors RegisterDeviceEvents: the status-strip preview is removed and disposed, every
        /// handler is detached and the device leaves the registry.
        /// </summary>
        protected virtual void UnregisterDeviceEvents()
        {
            if (switchesPreview != null)
            {
                MainWindow.RemoveStatusStripItem(switchesPreview);
                switchesPreview.Dispose();
                switchesPreview = null;
            }
            myDevice.OnlineProperty.PropertyWritten -= OnlineProperty_PropertyUpdated;
            myDevice.PollFailed -= myDevice_PollFailed;
            myDevice.Identity.SerialNumberProperty.PropertyUpdated -= SerialNumberProperty_PropertyUpdated;
            myDevice.Identity.ProductModelProperty.PropertyUpdated -= ProductModelProperty_PropertyUpdated;
            myDevice.Identity.AnalogInputsCountProperty.PropertyUpdated -= AnalogInputsCountProperty_PropertyUpdated;
            myDevice.Identity.AnalogOutputsCountProperty.PropertyUpdated -= AnalogOutputsCountProperty_PropertyUpdated;
            myDevice.Identity.AlarmsCountProperty.PropertyUpdated -= AlarmsCountProperty_PropertyUpdated;
            for (int caliberIndex = 1; caliberIndex <= myDevice.MaxAnalogInputs; caliberIndex++)
            {
                myDevice.AnalogInputs[caliberIndex].CaliberChanged -= AnalogInputCaliberChanged;
            }
            DeviceRegistry.Unregister(myDevice);
        }

        /// <summary>
        /// Matches by exact Type equality, so a subclass of a supported connection type is not
        /// recognised.
        /// </summary>
        bool SupportsConnectionType(Type t)
        {
            foreach (Type scT in SupportedConnectionTypes)
            {
                if (scT == t) return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the whole registry first, so any device registered earlier, including myDevice,
        /// is no longer registered afterwards. Each helper then runs its second detection stage
        /// once per supported connection type. Device types are tried in the order given, and the
        /// first type with at least one registered match wins. For example, with types [A, B] and
        /// only a B found, B's first entry is returned. It returns null when nothing matches.
        /// </summary>
        protected ZENRETIX_ModbusBasedDevice AutoDetectDevice(List<InteractiveObject> connections, Type[] supportedDeviceTypes, object options)
        {
            DeviceRegistry.UnregisterAll();
            List<InteractiveObject> concatenatedConnections = new List<InteractiveObject>(connections);
            foreach (Type connectionType in SupportedConnectionTypes)
            {
                foreach (AutoDetectHelper helper in AutoDetectHelpers)
                {
                    // The helpers receive a copy of the list, so the caller's list is not changed
                    // by them.
                    helper.AutoDetect2Helper(connectionType, concatenatedConnections, options);
                }
            }

            foreach (Type supportedDeviceType in supportedDeviceTypes)
            {
                List<InteractiveObject> deviceList = DeviceRegistry.FindDevicesOfType(supportedDeviceType, true);
                if (deviceList.Count >= 1)
                {
                    return (ZENRETIX_ModbusBasedDevice)deviceList[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Runs each helper's first detection stage, which adds any problems to exceptions, then
        /// gathers the registered objects of every supported connection type. If the current device
        /// already holds a connection of the same type and identifier, the fresh duplicate is
        /// disposed and replaced by the device's own connection, so the open stream is reused. Only
        /// the first such match is replaced.
        /// </summary>
        internal List<InteractiveObject> FindConnections(List<Exception> exceptions)
        {
            foreach (AutoDetectHelper helper in AutoDetectHelpers)
            {
                helper.AutoDetect1Helper(exceptions);
            }
            List<InteractiveObject> concatenatedConnections = new List<InteractiveObject>();
            foreach (Type t in SupportedConnectionTypes)
            {
                concatenatedConnections.AddRange(DeviceRegistry.FindDevicesOfType(t, true));
            }
            if (myDevice != null)
            {
                if (myDevice.Connection != null)
                {
                    for (int i = 0; i < concatenatedConnections.Count; i++)
                    {
                        InteractiveStream stream = concatenatedConnections[i] as InteractiveStream;
                        if (myDevice.Connection.GetType().Equals(stream.GetType()))
                        {
                            // string.Compare returns 0 only when both identifiers compare equal.
                            if (string.Compare(myDevice.Connection.DeviceIdentifier, stream.DeviceIdentifier) == 0)
                            {
                                concatenatedConnections[i].Dispose();
                                concatenatedConnections[i] = myDevice.Connection;
                                break;
                            }
                        }
                    }
                }
            }
            return concatenatedConnections;
        }

        protected internal ZENRETIX_ModbusBasedDevice Device
        {
            get { return this.myDevice; }
        }

        /// <summary>
        /// Poll failures can arrive off the UI thread, so the recovery is posted with BeginInvoke.
        /// The console line is therefore written before the posted work runs. The ribbon returns to
        /// the offline configuration layout without changing the selected tab, and the message box
        /// appears only in normal mode.
        /// </summary>
        void myDevice_PollFailed(object sender, EventArgs e)
        {
            welcomeUI.BeginInvoke(new MethodInvoker(
                delegate()
                {
                    GoOffline();
                    RefreshRibbonCallback(false, false);
                    if (!IsIxlineSlave)
                    {
                        MessageBox.Show(string.Format(Trad.GetString("HW_NO_REPLY_FROM_X_DESC"), DeviceName), string.Format(Trad.GetString("HW_NO_REPLY_FROM_X"), DeviceName), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            ));
            Console.Out.WriteLine("myDevice_PollFailed-->EmergencyShutdown");
        }

        /// <summary>
        /// Only the fixed buttons are retranslated. Channel buttons take their tooltips from the
        /// channels' display names, and misc, simulation and supervision buttons set theirs when
        /// they are created.
        /// </summary>
        internal void CultureChanged()
        {
            if (welcomeRB != null)
            {
                ribbonToolTip.SetToolTip(welcomeRB, Trad.GetString("IXL_START_BUTTON"));
            }
            if (loadRB != null)
            {
                ribbonToolTip.SetToolTip(loadRB, Trad.GetString("IXL_LOAD_BUTTON"));
            }
            if (websiteRB != null)
            {
                ribbonToolTip.SetToolTip(websiteRB, Trad.GetString("IXL_WEBSITE_BUTTON"));
            }

            if (onlineConfRB != null)
            {
                ribbonToolTip.SetToolTip(onlineConfRB, Trad.GetString("IXL_ONLINE_BUTTON"));
            }

            if (offlineConfRB != null)
            {
                ribbonToolTip.SetToolTip(offlineConfRB, Trad.GetString("IXL_OFFLINE_BUTTON"));
            }
            if (saveRB != null)
            {
                ribbonToolTip.SetToolTip(saveRB, Trad.GetString("IXL_SAVE_BUTTON"));
            }
            if (printRB != null)
            {
                ribbonToolTip.SetToolTip(printRB, Trad.GetString("IXL_PRINT_BUTTON"));
            }
            if (uploadRB != null)
            {
                ribbonToolTip.SetToolTip(uploadRB, Trad.GetString("IXL_UPLOAD_BUTTON"));
            }
            if (helpRB != null)
            {
                ribbonToolTip.SetToolTip(helpRB, Trad.GetString("IXL_HELP_BUTTON"));
            }
        }

        /// <summary>
        /// Yes applies pending edits in every channel editor. No cancels them and is then reported
        /// as Yes, so the caller sees Yes whenever the edits were resolved. Cancel is returned
        /// unchanged.
        /// </summary>
        DialogResult AskIfActivityIsSafeToSwitch(Activity current, Activity next)
        {
            DialogResult result = MessageBox.Show(Trad.GetString("IXL_NOT_SAFE_TO_SWITCH_DETAILS"), Trad.GetString("IXL_NOT_SAFE_TO_SWITCH_CAPTION"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                ApplyToAll();
            }
            else if (result == DialogResult.No)
            {
                CancelToAll();
                result = DialogResult.Yes;
            }
            return result;
        }

        /// <summary>
        /// Checked only while online and once a serial number has been locked by
        /// OnlineProperty_PropertyUpdated. On a mismatch, going offline and the error box are
        /// posted to the UI thread, and the expected and read values are logged.
        /// </summary>
        void SerialNumberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            MethodInvoker method = null;
            if (myDevice.Online)
            {
                if (serialNumberLock != null)
                {
                    if (serialNumberLock != myDevice.SerialNumber)
                    {
                        welcomeUI.BeginInvoke(method = delegate
                        {
                            GoOffline();
                            RefreshRibbonCallback(false, false);
                            MessageBox.Show(Trad.GetString("IXL_SERIAL_MISMATCH"), string.Format(Trad.GetString("IXL_DEVICE_MISMATCH"), DeviceName), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        });
                        Console.Out.WriteLine("SerialNumberProperty_PropertyUpdated-->EmergencyShutdown");
                        Console.Out.WriteLine("Expected serial number was {0}", serialNumberLock);
                        Console.Out.WriteLine("Read serial number is {0}", myDevice.SerialNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the serial check, this one uses Invoke, so the calling thread waits until the UI
        /// has gone offline and shown the error. Only after that is the locked model written back
        /// into the device identity. A model change while no model is locked, that is on the
        /// offline and read-from-device paths, is accepted.
        /// </summary>
        void ProductModelProperty_PropertyUpdated(object sender, EventArgs e)
        {
            MethodInvoker method = null;
            if (myDevice.Online)
            {
                if (productModelLock != null)
                {
                    if (productModelLock != myDevice.Identity.ProductModel)
                    {
                        Console.Out.WriteLine("ProductModelProperty_PropertyUpdated-->EmergencyShutdown");
                        Console.Out.WriteLine("Expected model was {0}", productModelLock);
                        Console.Out.WriteLine("Read model is {0}", myDevice.Identity.ProductModel);
                        welcomeUI.Invoke(method = delegate
                        {
                            GoOffline();
                            RefreshRibbonCallback(false, false);
                            MessageBox.Show(Trad.GetString("IXL_MODEL_MISMATCH"), string.Format(Trad.GetString("IXL_DEVICE_MISMATCH"), DeviceName), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        });
                        myDevice.Identity.ProductModel = productModelLock;
                    }
                }
            }
        }

        /// <summary>
        /// Every write of the online property recolours the main ribbon on its own thread. Going
        /// online locks the serial number read at that moment, and going offline clears the lock,
        /// so the serial check in SerialNumberProperty_PropertyUpdated only runs during a live
        /// session.
        /// </summary>
        void OnlineProperty_PropertyUpdated(object sender, EventArgs e)
        {
            MethodInvoker method = null;
            MethodInvoker method2 = null;
            if (myDevice.Online)
            {
                mainRibbon.BeginInvoke(method = delegate
                {
                    UpdateRibbonBackColor(MainRibbonOnlineColor);
                });
                serialNumberLock = myDevice.SerialNumber;
            }
            else
            {
                mainRibbon.BeginInvoke(method2 = delegate
                {
                    UpdateRibbonBackColor(MainRibbonOfflineColor);
                });
                serialNumberLock = null;
            }
        }

        /// <summary>
        /// Applies pending edits in every channel editor, including editors whose buttons are
        /// hidden. The as casts assume every Tag is an Activity whose UI implements IActivityUI.
        /// </summary>
        private void ApplyToAll()
        {
            foreach (BlackRadioButton analogInputRB in analogInputsRB)
            {
                RadioButton rb = analogInputRB;
                Activity activity = rb.Tag as Activity;
                IActivityUI activityUI = activity.ActivityUI as IActivityUI;
                activityUI.ApplyToAll();
            }
            foreach (BlackRadioButton analogOutputRB in analogOutputsRB)
            {
                RadioButton rb = analogOutputRB;
                Activity activity = rb.Tag as Activity;
                IActivityUI activityUI = activity.ActivityUI as IActivityUI;
                activityUI.ApplyToAll();
            }
            foreach (BlackRadioButton alarmRelayRB in alarmRelaysRB)
            {
                RadioButton rb = alarmRelayRB;
                Activity activity = rb.Tag as Activity;
                IActivityUI activityUI = activity.ActivityUI as IActivityUI;
                activityUI.ApplyToAll();
            }
        }

        /// <summary>
        /// Counterpart of ApplyToAll: discards pending edits in every channel editor, hidden ones
        /// included.
        /// </summary>
        private void CancelToAll()
        {
            foreach (BlackRadioButton analogInputRB in analogInputsRB)
            {
                RadioButton rb = analogInputRB;
                Activity activity = rb.Tag as Activity;
                IActivityUI activityUI = activity.ActivityUI as IActivityUI;
                activityUI.CancelToAll();
            }
            foreach (BlackRadioButton analogOutputRB in analogOutputsRB)
            {
                RadioButton rb = analogOutputRB;
                Activity activity = rb.Tag as Activity;
                IActivityUI activityUI = activity.ActivityUI as IActivityUI;
                activityUI.CancelToAll();
            }
            foreach (BlackRadioButton alarmRelayRB in alarmRelaysRB)
            {
                RadioButton rb = alarmRelayRB;
                Activity activity = rb.Tag as Activity;
                IActivityUI activityUI = activity.ActivityUI as IActivityUI;
                activityUI.CancelToAll();
            }
        }

        /// <summary>
        /// Goes offline and clears the model lock first, then shows the model chooser without
        /// blocking, owned by MainWindow. MainWindow stays disabled until dialog_FormClosed
        /// re-enables it. The catch re-enables it if Show itself fails, and the exception is not
        /// passed on.
        /// </summary>
        internal void OfflineConfigWizard()
        {
            GoOffline();
            productModelLock = null;
            ModelChooser dialog = CreateModelChooser();
            dialog.FormClosed += dialog_FormClosed;
            dialog.Disposed += dialog_Disposed;
            try
            {
                MainWindow.Enabled = false;
                dialog.Show(MainWindow);
            }
            catch
            {
                MainWindow.Enabled = true;
            }
        }

        void dialog_Disposed(object sender, EventArgs e)
        {
            Console.WriteLine("ModelChooser.Disposed");
        }

        /// <summary>
        /// Only an OK result adopts the chosen model: it is reset to defaults, its events are
        /// hooked, and the offline configuration layout is shown with the default editor selected.
        /// The finally re-enables MainWindow whether or not a model was chosen or an exception
        /// occurred.
        /// </summary>
        void dialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                ModelChooser chooser = (ModelChooser)sender;
                if (chooser.DialogResult == DialogResult.OK)
                {
                    myDevice = chooser.SelectedModel;
                    myDevice.Reset();
                    RegisterDeviceEvents();
                    RefreshRibbonCallback(false, true);
                }
            }
            finally
            {
                MainWindow.Enabled = true;
            }
        }

        /// <summary>
        /// If arg is a device, its existing connection is used and autodetection is skipped.
        /// Otherwise both stream and device are null and the full connection search runs.
        /// </summary>
        internal void OnlineConfigWizard(object arg)
        {
            InteractiveStream stream = null;
            ZENRETIX_ModbusBasedDevice device = arg as ZENRETIX_ModbusBasedDevice;
            if (device != null)
            {
                stream = device.Connection;
            }
            OnlineConfigWizard(stream, device, null);
        }

        /// <summary>
        /// The fixed TCP stream is used. If no device is loaded yet, the online wizard starts with
        /// the given options. Otherwise the current configuration is uploaded over that stream.
        /// options is null when arg is not ModbusOptions.
        /// </summary>
        internal void TcpConfigWizard(object arg)
        {
            AutoDetectHelper.ModbusOptions options = arg as AutoDetectHelper.ModbusOptions;
            // The value is written on every call, so it applies to each attempt over this stream.
            tcpClientStream.InterFrameDelayProperty.Update(200);
            ZENRETIX_ModbusBasedDevice device = myDevice;
            if (device == null)
            {
                OnlineConfigWizard(tcpClientStream, device, options);
            }
            else
            {
                UploadConfigWizard(tcpClientStream);
            }
        }

        /// <summary>
        /// Serial counterpart of TcpConfigWizard, using the fixed serial port and leaving its
        /// settings as they are.
        /// </summary>
        internal void SerialConfigWizard(object arg)
        {
            AutoDetectHelper.ModbusOptions options = arg as AutoDetectHelper.ModbusOptions;
            ZENRETIX_ModbusBasedDevice device = myDevice;
            if (device == null)
            {
                OnlineConfigWizard(comPortStream, device, options);
            }
            else
            {
                UploadConfigWizard(comPortStream);
            }
        }

        /// <summary>
        /// The connection is either the given stream or the result of FindConnections. An empty
        /// search ends with the collected exceptions shown, or with a DeviceNotFoundException that
        /// the catch below turns into a "no reply" message. The device is then the given one or an
        /// autodetected one. Its events are hooked, the configuration direction is set to read from
        /// the device, and the Modbus address is taken from the options when any were passed.
        /// </summary>
        void OnlineConfigWizard(InteractiveStream stream, ZENRETIX_ModbusBasedDevice device, object options)
        {
            AutoDetectHelper.ModbusOptions Options = options as AutoDetectHelper.ModbusOptions;
            List<InteractiveObject> concatenatedConnections = null;
            try
            {
                productModelLock = null;
                if (stream != null)
                {
                    concatenatedConnections = new List<InteractiveObject>();
                    concatenatedConnections.Add(stream);
                }
                else
                {
                    List<Exception> exceptions = new List<Exception>();
                    concatenatedConnections = FindConnections(exceptions);
                    if (concatenatedConnections == null || concatenatedConnections.Count < 1)
                    {
                        if (exceptions.Count > 0)
                        {
                            using (ExceptionsBriefDialog dialog = new ExceptionsBriefDialog(exceptions))
                            {
                                dialog.ShowDialog();
                            }
                        }
                        else
                        {
                            throw new DeviceNotFoundException();
                        }
                        // The exceptions have been shown, so there is nothing to connect to.
                        return;
                    }
                }
                // myDevice is replaced here, before detection, so a failed detection leaves it
                // null.
                myDevice = device;
                if (myDevice == null)
                {
                    myDevice = AutoDetectDevice(concatenatedConnections, SupportedDeviceTypes, options);
                }
                if (myDevice == null)
                {
                    throw new DeviceNotFoundException();
                }
                RegisterDeviceEvents();
                myDevice.ConfigurationDirection = ZENRETIX_ModbusBasedDevice.ConfigDir.DEVICE_TO_SOFTWARE;
                if (Options != null)
                {
                    myDevice.ModbusAddress = Options.SlaveNumber;
                }

                // TrySetOnlineState shows its own error messages. On failure only the events are
                // unhooked here, so a later attempt can register them again without duplicates.
                if (!TrySetOnlineState(true, OnlineJobDone))
                {
                    UnregisterDeviceEvents();
                }
            }
            catch (Exception e)
            {
                // A timeout, a missing device or an interrupted worker thread all get the same "no
                // reply" message. Any other exception opens the crash report instead.
                if (e is TimeoutException || e is DeviceNotFoundException || e is ThreadAbortException || e is ThreadInterruptedException)
                {
                    MessageBox.Show(string.Format(Trad.GetString("HW_NO_REPLY_FROM_X_DESC"), DeviceName), string.Format(Trad.GetString("HW_NO_REPLY_FROM_X"), DeviceName), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    using (CrashReport report = new CrashReport(e))
                    {
                        report.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true if any visible channel editor has unsaved changes. Hidden channels are
        /// ignored, and with no device the result is false.
        /// </summary>
        bool CheckIfAnyActivityChanged()
        {
            bool changed = false;
            if (myDevice != null)
            {
                for (int i = 0; i < analogInputsRB.Count; i++)
                {
                    if (analogInputsRB[i].Visible)
                    {
                        Activity activity = (Activity)analogInputsRB[i].Tag;
                        changed |= activity.ActivityChanged;
                    }
                }

                for (int i = 0; i < alarmRelaysRB.Count; i++)
                {
                    if (alarmRelaysRB[i].Visible)
                    {
                        Activity activity = (Activity)alarmRelaysRB[i].Tag;
                        changed |= activity.ActivityChanged;
                    }
                }

                for (int i = 0; i < analogOutputsRB.Count; i++)
                {
                    if (analogOutputsRB[i].Visible)
                    {
                        Activity activity = (Activity)analogOutputsRB[i].Tag;
                        changed |= activity.ActivityChanged;
                    }
                }
            }
            return changed;
        }

        /// <summary>
        /// Discards the editor's pending edits when its UI supports it, then clears the changed
        /// flag either way.
        /// </summary>
        internal void ResetActivity(Activity a)
        {
            Control ui = a.ActivityUI;
            if (ui is IActivityUI)
            {
                IActivityUI iactui = (IActivityUI)ui;
                iactui.CancelToAll();
            }
            a.ActivityChanged = false;
        }

        /// <summary>
        /// Only editors of visible buttons are reset, matching the scope of
        /// CheckIfAnyActivityChanged.
        /// </summary>
        internal void ResetAllActivityChanged()
        {
            for (int i = 0; i < analogInputsRB.Count; i++)
            {
                if (analogInputsRB[i].Visible)
                {
                    Activity activity = (Activity)analogInputsRB[i].Tag;
                    ResetActivity(activity);
                }
            }

            for (int i = 0; i < alarmRelaysRB.Count; i++)
            {
                if (alarmRelaysRB[i].Visible)
                {
                    Activity activity = (Activity)alarmRelaysRB[i].Tag;
                    ResetActivity(activity);
                }
            }

            for (int i = 0; i < analogOutputsRB.Count; i++)
            {
                if (analogOutputsRB[i].Visible)
                {
                    Activity activity = (Activity)analogOutputsRB[i].Tag;
                    ResetActivity(activity);
                }
            }
        }

        /// <summary>
        /// Runs only when welcomeRB becomes checked, through Start or when the welcome tab is
        /// brought to front. It goes offline, offers to save unsaved edits, then tears down the
        /// device and restores the startup layout.
        /// </summary>
        void welcomeRB_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = (RadioButton)sender;
            if (rb.Checked)
            {
                GoOffline();
                if (this.CheckIfAnyActivityChanged())
                {
                    DialogResult r = MessageBox.Show(Trad.GetString("IXL_WORK_NOT_SAVED_DETAILS"), Trad.GetString("IXL_WORK_NOT_SAVED_CAPTION"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (r == DialogResult.Yes)
                    {
                        Save(null);
                    }
                    // The flags are cleared whether or not the user chose to save, so the question
                    // is asked only once.
                    ResetAllActivityChanged();
                }
                MainWindow.FileStatus = null;
                if (myDevice != null)
                {
                    // Order matters: events are unhooked and buttons deleted while myDevice is
                    // still valid, because DeleteDeviceButtons reads its channel maxima. Only then
                    // is the device disposed and dropped.
                    UnregisterDeviceEvents();
                    DeleteDeviceButtons();
                    myDevice.Dispose();
                    myDevice = null;
                }

                SetupRibbonForStartup();
            }
        }

        void onlineConfRB_VisibleChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Enables only the menu entries for the supported connection types and opens the menu just
        /// below the button.
        /// </summary>
        void comSelectRB_Click(object sender, EventArgs e)
        {
            welcomeUI.serialWizardMenuItem.Enabled = SupportsSerialPort;
            welcomeUI.tcpIpWizardMenuItem.Enabled = SupportsTcpClient;
            welcomeUI.altStreamMenuStrip.Show(comSelectRB, 0, comSelectRB.Height);
        }

        /// <summary>
        /// A device passed as sender skips both prompts. From a real click the user must confirm
        /// twice: an OK/Cancel warning, then a Yes/No notice. Cancel on the first prompt maps to
        /// No, so only a final Yes starts the wizard. The device, or null for a click, is passed
        /// through the please-wait dialog to OnlineConfigWizard(object).
        /// </summary>
        internal void onlineConfRB_Click(object sender, EventArgs e)
        {
            DialogResult result;
            ZENRETIX_ModbusBasedDevice dev = sender as ZENRETIX_ModbusBasedDevice;
            if (dev != null)
            {
                result = DialogResult.Yes;
            }
            else
            {
                string appName = BrandManager.GetString("GENERIC_APPLICATION_NAME");
                string fmt = Trad.GetString("IXL_GOING_ONLINE_WARNING");
                string msg = string.Format(fmt, appName);
                result = MessageBox.Show(msg, Trad.GetString("IXL_ONLINE_BUTTON"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (result == DialogResult.OK)
                {
                    fmt = Trad.GetString("IXL_GOING_ONLINE_NOTICE");
                    string msg2 = string.Format(fmt, appName);
                    result = MessageBox.Show(msg2, Trad.GetString("IXL_ONLINE_BUTTON"), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                }
                else
                {
                    result = DialogResult.No;
                }
            }
            if (result == DialogResult.Yes)
            {
                PleaseWaitDialog dialog = new PleaseWaitDialog(OnlineConfigWizard, Trad.GetString("IXL_PLEASE_WAIT_CONNECTING"), welcomeUI.ParentForm);
                dialog.Execute(dev);
            }
        }

        /// <summary>
        /// A string sender is taken as the file path, and any other sender leads Load to show the
        /// open dialog. Only when a path was given is the default editor selected afterwards,
        /// posted to the UI thread, and a failure in that selection is ignored. Only
        /// UnsupportedDeviceException is handled here; other exceptions reach the caller.
        /// </summary>
        internal void loadRB_Click(object sender, EventArgs e)
        {
            try
            {
                string fullPath = sender as string;
                Load(fullPath, true);
                if (!string.IsNullOrEmpty(fullPath))
                {
                    MethodInvoker method = null;
                    welcomeUI.BeginInvoke(method = delegate
                    {
                        try
                        {
                            SelectDefaultActivity();
                        }
                        catch
                        {
                        }
                    });
                }
            }
            catch (UnsupportedDeviceException)
            {
                MessageBox.Show("Unsupported device exception", "Load error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        void offlineConfRB_Click(object sender, EventArgs e)
        {
            OfflineConfigWizard();
        }

        void helpRB_Click(object sender, EventArgs e)
        {
            OpenFAQ();
        }

        /// <summary>
        /// A caliber change on any input flags every alarm and output button, because their
        /// settings may depend on the inputs.
        /// </summary>
        void AnalogInputCaliberChanged(object sender, ZENRETIX_Input.CaliberEventArgs args)
        {
            ZENRETIX_Input input = (ZENRETIX_Input)sender;
            SetButtonsWarningState(input.ID, true);
        }

        /// <summary>
        /// Every alarm relay and analog output button gets the same state, while input buttons are
        /// untouched. A flag is cleared per button when that button is clicked, and for all of them
        /// by the load paths.
        /// </summary>
        public void SetButtonsWarningState(int analogInputID, bool state)
        {
            foreach (BlackRadioButton alarmRelayRB in alarmRelaysRB)
            {
                BlackRadioButton brb = alarmRelayRB;
                brb.WarningState = state;
            }
            foreach (BlackRadioButton analogOutputRB in analogOutputsRB)
            {
                BlackRadioButton brb = analogOutputRB;
                brb.WarningState = state;
            }
        }

        void UpdateRibbonBackColor(System.Drawing.Color mainColor)
        {
            mainRibbon.BackColor = mainColor;
        }

        /// <summary>
        /// Sets the highlight colour on every channel editor, hidden ones included.
        /// </summary>
        void UpdatePanelsBackColor(System.Drawing.Color subColor)
        {
            foreach (BlackRadioButton analogInputRB in analogInputsRB)
            {
                RadioButton rb = analogInputRB;
                Activity activity = rb.Tag as Activity;
                IActivityUI activityUI = activity.ActivityUI as IActivityUI;
                activityUI.HighlightColor = subColor;
            }
            foreach (BlackRadioButton analogOutputRB in analogOutputsRB)
            {
                RadioButton rb = analogOutputRB;
                Activity activity = rb.Tag as Activity;
                IActivityUI activityUI = activity.ActivityUI as IActivityUI;
                activityUI.HighlightColor = subColor;
            }
            foreach (BlackRadioButton alarmRelayRB in alarmRelaysRB)
            {
                RadioButton rb = alarmRelayRB;
                Activity activity = rb.Tag as Activity;
                IActivityUI activityUI = activity.ActivityUI as IActivityUI;
                activityUI.HighlightColor = subColor;
            }
        }

        void UpdateBackColor(System.Drawing.Color mainColor, System.Drawing.Color subColor)
        {
            UpdateRibbonBackColor(mainColor);
            UpdatePanelsBackColor(subColor);
        }

        /// <summary>
        /// After going online, the configuration layout is built with the default editor selected,
        /// then the simulation checkbox is recomputed from the device's current values.
        /// </summary>
        void OnlineJobDone()
        {
            RefreshRibbonCallback(true, true);
            SimulationEnabledProperty_PropertyUpdated(this, EventArgs.Empty);
        }

        /// <summary>
        /// If the simulation checkbox is still checked after going offline, it is unchecked on its
        /// own thread, which closes the simulation dialog through simulRB_CheckedChanged.
        /// </summary>
        void OfflineJobDone()
        {
            DeviceProvider.GetMasters();
            if (simulRB != null)
            {
                if (simulRB.Checked)
                {
                    MethodInvoker method = null;
                    simulRB.BeginInvoke(method = delegate
                    {
                        simulRB.Checked = false;
                    });
                }
            }
        }

        /// <summary>
        /// Invoke is synchronous, so a worker thread calling this waits until the layout, and the
        /// selection when select is true, are finished on the UI thread.
        /// </summary>
        void RefreshRibbonCallback(bool online, bool select)
        {
            mainRibbon.Invoke(new MethodInvoker(delegate
            {
                SetupRibbonForConfiguration(online);
                if (select)
                {
                    SelectDefaultActivity();
                }
            }));
        }

        /// <summary>
        /// Online, the supervision editor is chosen, so supervRB must already exist. Offline, the
        /// first input button is chosen without regard to its visibility. With no input buttons at
        /// all, a single dummy activity is created once and reused.
        /// </summary>
        protected virtual void SelectDefaultActivity()
        {
            Activity activity;
            if (myDevice.Online)
            {
                activity = (Activity)supervRB.Tag;
                supervRB.Checked = true;
            }
            else
            {
                if (analogInputsRB.Count > 0)
                {
                    activity = (Activity)analogInputsRB[0].Tag;
                    analogInputsRB[0].Checked = true;
                }
                else
                {
                    if (dummyActivity == null)
                    {
                        dummyActivity = new DummyActivity();
                        MainWindow.AddActivity(dummyActivity);
                    }
                    activity = dummyActivity;
                }
            }
            MainWindow.BringActivityToFront(activity);
            UpdatePollingProperties();
        }

        /// <summary>
        /// Variables are polled while supervision is the selected tab, while it is recording, or
        /// while the simulation dialog is visible. supervRB must exist when this is called.
        /// </summary>
        protected virtual bool MustPollVariables()
        {
            Activity supervActivity = (Activity)supervRB.Tag;
            ZENRETIX_SupervisionUI supervisionUI = (ZENRETIX_SupervisionUI)supervActivity.ActivityUI;
            if (supervActivity == MainWindow.SelectedActivity)
            {
                return true;
            }
            else if (supervisionUI.IsRecording)
            {
                return true;
            }
            else if (m_simulationDialog != null)
            {
                if (m_simulationDialog.Visible)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Configuration is polled while a channel editor is the selected tab, compared by
        /// reference with the button Tags. It is also polled while the simulation dialog is
        /// visible, or while the misc dialog is visible and not closing.
        /// </summary>
        protected virtual bool MustPollConfiguration()
        {
            Activity activity = MainWindow.SelectedActivity;
            foreach (BlackRadioButton inputRb in analogInputsRB)
            {
                if (inputRb.Tag == activity) return true;
            }
            foreach (BlackRadioButton alarmRB in alarmRelaysRB)
            {
                if (alarmRB.Tag == activity) return true;
            }
            foreach (BlackRadioButton outputRB in analogOutputsRB)
            {
                if (outputRB.Tag == activity) return true;
            }
            if (m_simulationDialog != null)
            {
                if (m_simulationDialog.Visible)
                {
                    return true;
                }
            }
            if (m_miscConfigDialog != null)
            {
                if (!m_miscConfigDialog.IsClosing)
                {
                    if (m_miscConfigDialog.Visible)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing without a device. It is called after every selection change, dialog open or
        /// close and recording change, so the device polls only what is being shown.
        /// </summary>
        protected void UpdatePollingProperties()
        {
            if (myDevice != null)
            {
                myDevice.VariablesPolling = MustPollVariables();
                myDevice.ConfigurationPolling = MustPollConfiguration();
            }
        }

        /// <summary>
        /// In slave mode the welcome page is simply brought to front. Otherwise welcomeRB is
        /// checked, which runs the startup teardown and layout, and then clicked, which brings the
        /// welcome activity to front.
        /// </summary>
        internal void Start()
        {
            CultureChanged();
            if (IsIxlineSlave)
            {
                MainWindow.BringActivityToFront(this);
            }
            else
            {
                welcomeRB.Checked = true;
                welcomeRB.PerformClick();
            }
        }

        /// <summary>
        /// The upload button is offered only while offline. The device buttons are built inside
        /// MainWindow's layout suspension, and the finally resumes the layouts even if a build step
        /// throws. ConfigurationStarted is raised last, after the ribbon layout resumes.
        /// </summary>
        protected virtual void SetupRibbonForConfiguration(bool online)
        {
            mainRibbon.SuspendLayout();

            if (loadRB != null)
            {
                loadRB.Visible = true;
            }
            if (onlineConfRB != null)
            {
                onlineConfRB.Visible = false;
            }
            if (onlineConfRB != null)
            {
                offlineConfRB.Visible = false;
            }
            if (saveRB != null)
            {
                saveRB.Visible = true;
            }
            if (printRB != null)
            {
                printRB.Visible = true;
            }
            if (uploadRB != null)
            {
                uploadRB.Visible = !online;
            }

            this.MainWindow.SuspendAllLayouts();
            try
            {
                CreateDeviceButtons();
            }
            finally
            {
                this.MainWindow.ResumeAllLayouts();
            }

            mainRibbon.ResumeLayout();

            if (ConfigurationStarted != null)
            {
                ConfigurationStarted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Every radio button on the ribbon is checked only if its Tag is the given activity, and a
        /// null activity unchecks them all. miscRB has no Tag, so any call unchecks it. Selecting
        /// the welcome tab checks welcomeRB, which starts welcomeRB_CheckedChanged.
        /// </summary>
        private void RefreshRibbonSelection(Activity a)
        {
            foreach (Control c in mainRibbon.GetControls())
            {
                if (c is RadioButton)
                {
                    RadioButton rb = (RadioButton)c;
                    if (a == null)
                    {
                        rb.Checked = false;
                    }
                    else
                    {
                        rb.Checked = (rb.Tag == a);
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when the user clicks on one of the activity selection buttons.
        /// The object sender is a BlackRadioButton whose Activity is the tag.
        /// </summary>
        /// <param name="sender">the button the user clicked on</param>
        /// <param name="e"></param>
        protected void ribbonRadioButton_Clicked(object sender, EventArgs e)
        {
            BlackRadioButton rb = (BlackRadioButton)sender;
            Activity activity = (Activity)rb.Tag;
            // The ribbon check itself follows from MainWindow's SelectedActivityChanged, not from
            // this handler.
            MainWindow.BringActivityToFront(activity);
            UpdatePollingProperties();
            // Clearing the warning here is what acknowledges a caliber-change flag, and it does so
            // for this button only.
            rb.WarningState = false;
        }

        public Ribbon Ribbon
        {
            get
            {
                return mainRibbon;
            }
        }

        void websiteRB_Click(object sender, EventArgs e)
        {
            GotoWebsite();
        }

        void GotoWebsite()
        {
            MainWindow.GotoWebsite();
        }

        /// <summary>
        /// On check, a misc dialog is built from the derived class's panels, titled with the
        /// button's tooltip text, and shown without blocking while the parent form is disabled. The
        /// form is re-enabled in miscConfigDialog_FormClosed.
        /// </summary>
        void miscRB_CheckedChanged(object sender, EventArgs e)
        {
            if (miscRB.Checked)
            {
                List<ConfigurationPanel> panels = GetMiscPanels();

                m_miscConfigDialog = new ConfigureDeviceDialog(myDevice, panels, ribbonToolTip.GetToolTip(miscRB));
                m_miscConfigDialog.FormClosed += new FormClosedEventHandler(miscConfigDialog_FormClosed);
                welcomeUI.ParentForm.Enabled = false;

                m_miscConfigDialog.Show(welcomeUI.ParentForm);
            }
            else
            {
            }
            UpdatePollingProperties();
        }

        /// <summary>
        /// Unchecks the button and re-enables the parent form, provided the UI is still attached to
        /// a form.
        /// </summary>
        void miscConfigDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            miscRB.Checked = false;
            if (welcomeUI.ParentForm != null)
            {
                welcomeUI.ParentForm.Enabled = true;
            }
        }

        /// <summary>
        /// Acts only while the device is offline. When the device supports a Modbus address or baud
        /// rate, a Yes/No/Cancel prompt lists their current values; the default answer is No in
        /// slave mode and Yes otherwise. Without those properties a plain OK/Cancel warning is
        /// shown instead.
        /// </summary>
        void uploadRB_Click(object sender, EventArgs e)
        {
            if (!myDevice.Online)
            {
                DialogResult result;
                if (myDevice.ModbusAddressProperty.IsSupported || myDevice.ModbusBaudrateProperty.IsSupported)
                {
                    StringBuilder builder = new StringBuilder();
                    string appName = BrandManager.GetString("GENERIC_APPLICATION_NAME");
                    string fmt = Trad.GetString("IXL_GOING_ONLINE_WARNING");
                    string msg = string.Format(fmt, appName);
                    builder.AppendLine(msg).AppendLine();
                    builder.AppendLine("Forcer les paramètres Modbus ?");
                    if (myDevice.ModbusAddressProperty.IsSupported)
                    {
                        builder.AppendFormat("• {0} = {1}\r\n", myDevice.ModbusAddressProperty.DisplayName, myDevice.ModbusAddressProperty.Value);
                    }
                    if (myDevice.ModbusBaudrateProperty.IsSupported)
                    {
                        builder.AppendFormat("• {0} = {1}\r\n", myDevice.ModbusBaudrateProperty.DisplayName, myDevice.ModbusBaudrate);
                    }
                    result = MessageBox.Show(builder.ToString(), Trad.GetString("IXL_ONLINE_BUTTON"), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, IsIxlineSlave ? MessageBoxDefaultButton.Button2 : MessageBoxDefaultButton.Button1);
                }
                else
                {
                    string appName = BrandManager.GetString("GENERIC_APPLICATION_NAME");
                    string fmt = Trad.GetString("IXL_GOING_ONLINE_WARNING");
                    string msg = string.Format(fmt, appName);
                    result = MessageBox.Show(msg, Trad.GetString("IXL_ONLINE_BUTTON"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                }
                // Any answer except Cancel uploads. No makes both Modbus properties read-only,
                // while Yes or OK leaves them writable.
                if (result != DialogResult.Cancel)
                {
                    if (result == DialogResult.No)
                    {
                        myDevice.ModbusBaudrateProperty.IsReadOnly = true;
                        myDevice.ModbusAddressProperty.IsReadOnly = true;
                    }
                    else
                    {
                        myDevice.ModbusBaudrateProperty.IsReadOnly = false;
                        myDevice.ModbusAddressProperty.IsReadOnly = false;
                    }
                    PleaseWaitDialog dialog = new PleaseWaitDialog(UploadConfigWizard, Trad.GetString("IXL_PLEASE_WAIT_CONNECTING"), welcomeUI.ParentForm);
                    dialog.Execute();
                }
            }
        }

        /// <summary>
        /// In normal mode a connection is searched for first. In slave mode the device already has
        /// its connection and the upload starts at once.
        /// </summary>
        internal void UploadConfigWizard(object sender)
        {
            if (!IsIxlineSlave)
            {
                UploadConfigWizard((InteractiveStream)null);
            }
            else
            {
                DoUploadConfig();
            }
        }

        /// <summary>
        /// Detection is limited to the current device's exact type, and the detected model must
        /// equal the loaded model. On success the current device takes over the detected device's
        /// connection. The temporary detected device is disposed in the finally on every path where
        /// it exists.
        /// </summary>
        internal bool UploadConfigWizard(InteractiveStream preSelectedStream)
        {
            List<Exception> exceptions = new List<Exception>();
            List<InteractiveObject> concatenatedConnections;
            if (preSelectedStream != null)
            {
                concatenatedConnections = new List<InteractiveObject>();
                concatenatedConnections.Add(preSelectedStream);
            }
            else
            {
                concatenatedConnections = FindConnections(exceptions);
            }
            // AutoDetectDevice clears the registry, which is why the current device is registered
            // again below.
            ZENRETIX_ModbusBasedDevice uploadDevice = AutoDetectDevice(concatenatedConnections, new Type[] { myDevice.GetType() }, null);
            try
            {
                if (uploadDevice == null)
                {
                    if (exceptions.Count > 0)
                    {
                        using (ExceptionsBriefDialog dialog = new ExceptionsBriefDialog(exceptions))
                        {
                            dialog.ShowDialog();
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Trad.GetString("HW_NO_REPLY_FROM_X_DESC"), DeviceName), string.Format(Trad.GetString("HW_NO_REPLY_FROM_X"), DeviceName), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
                if (uploadDevice.Identity.ProductModel != myDevice.Identity.ProductModel)
                {
                    MessageBox.Show(Trad.GetString("IXL_MODEL_MISMATCH"), string.Format(Trad.GetString("IXL_DEVICE_MISMATCH"), DeviceName), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
                myDevice.Connection = uploadDevice.Connection;
                // The detection cleared the registry: the uploaded device takes the detected one's place.
                DeviceRegistry.Unregister(uploadDevice);
                DeviceRegistry.Register(myDevice);
            }
            finally
            {
                if (uploadDevice != null) uploadDevice.Dispose();
            }
            return DoUploadConfig();
        }

        /// <summary>
        /// Locking the model means a different model read back during the session forces the device
        /// offline. The direction tells the device to write the software's configuration to the
        /// hardware.
        /// </summary>
        private bool DoUploadConfig()
        {
            productModelLock = myDevice.Identity.ProductModel;
            myDevice.ConfigurationDirection = ZENRETIX_ModbusBasedDevice.ConfigDir.SOFTWARE_TO_DEVICE;
            return TrySetOnlineState(true, OnlineJobDone);
        }

        /// <summary>
        /// Tabs that are not ActivityTab leave the ribbon selection as it is.
        /// </summary>
        void MainWindow_SelectedActivityChanged(object sender, TabControlEventArgs e)
        {
            TabPage tabPage = e.TabPage;
            if (tabPage == null)
            {
                RefreshRibbonSelection(null);
            }
            else if (tabPage is ActivityTab)
            {
                ActivityTab tab = (ActivityTab)tabPage;
                RefreshRibbonSelection(tab.Activity);
            }
        }

        /// <summary>
        /// Runs the disconnection behind a please-wait dialog. TrySetOnlineState reports any error
        /// itself.
        /// </summary>
        internal void GoOffline()
        {
            PleaseWaitDialog dialog = new PleaseWaitDialog(TryGoOffline, Trad.GetString("IXL_PLEASE_WAIT_DISCONNECTING"), welcomeUI.ParentForm);
            dialog.Execute();
        }

        void TryGoOffline(object sender)
        {
            TrySetOnlineState(false, OfflineJobDone);
        }

        /// <summary>
        /// Runs SetOnlineState up to 3 times. A failure on attempts 1 and 2 is swallowed and
        /// retried. On the last attempt, or for exceptions that ZENRETIX_ModbusBasedDevice.DontCatch
        /// flags, the exception is rethrown to the outer handlers. Those show a message box and
        /// return false. True is returned only after SetOnlineState and the callback both complete.
        /// </summary>
        private bool TrySetOnlineState(bool online, NoArgCallback jobDone)
        {
            int remainTries = 3;
            try
            {
                while (remainTries > 0)
                {
                    // Logs the attempt number: remainTries 3, 2 and 1 print 1/3, 2/3 and 3/3.
                    Console.Out.WriteLine("TrySetOnlineState {0}/{1}", 4 - remainTries, 3);
                    try
                    {
                        SetOnlineState(online);
                        if (jobDone != null)
                        {
                            jobDone();
                        }
                        return true;
                    }
                    catch (Exception e)
                    {
                        // remainTries == 1 marks the third and last attempt.
                        if (ZENRETIX_ModbusBasedDevice.DontCatch(e) || remainTries == 1)
                        {
                            throw;
                        }
                    }
                    remainTries--;
                }
            }
            catch (DeviceNotFoundException)
            {
                string text= string.Format(Trad.GetString("IXL_NO_CABLE_FOUND"), CableName);
                MessageBox.Show(text, text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (TimeoutException)
            {
                MessageBox.Show(string.Format(Trad.GetString("HW_NO_REPLY_FROM_X_DESC"), DeviceName), string.Format(Trad.GetString("HW_NO_REPLY_FROM_X"), DeviceName), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception ex)
            {
                // Exceptions flagged by PropertyStub.DontCatch end in false without any message
                // box.
                if (!PropertyStub.DontCatch(ex))
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return false;
        }

        /// <summary>
        /// Goes online only when no token is held, and offline only when one is held, so repeated
        /// calls with the same value do nothing. For example, two calls with true call GoOnline
        /// once; a following false calls GoOffline once and clears the token. Going offline with no
        /// device returns at once.
        /// </summary>
        protected virtual void SetOnlineState(bool online)
        {
            if (myDevice == null && !online) return;
            if (deviceOnlineGuid == Guid.Empty && online)
            {
                deviceOnlineGuid=myDevice.GoOnline();
            }
            else if (deviceOnlineGuid != Guid.Empty && !online)
            {
                myDevice.GoOffline(deviceOnlineGuid);
                deviceOnlineGuid = Guid.Empty;
            }
        }

        /// <summary>
        /// Returns the stored directory only if it still exists on disk. Otherwise it returns the
        /// user's Documents folder, which also covers a missing value.
        /// </summary>
        private string RememberPath(string key)
        {
            object obj = RegistryToolkit.ReadValue(key) as string;
            if (obj != null)
            {
                string path = obj as string;
                if (Directory.Exists(path))
                {
                    return path;
                }
            }
            return Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// Stores the directory part of the file path, not the file name.
        /// </summary>
        private void MemorizePath(string key, string fullFileName)
        {
            string path = Path.GetDirectoryName(fullFileName);
            RegistryToolkit.WriteValue(key, path);
        }

        /// <summary>
        /// A string sender is used as the target path without showing a dialog. Changed flags are
        /// cleared only when the export actually happened.
        /// </summary>
        internal void saveRB_Click(object sender, EventArgs e)
        {
            if (Save(sender as string))
            {
                ResetAllActivityChanged();
            }
        }

        /// <summary>
        /// Builds designation-model[-serial][.ext]. For example, designation "X", model "M1",
        /// serial "123" and extension "cfg" give "X-M1-123.cfg". An empty serial gives "X-M1.cfg",
        /// and an empty extension drops the dot.
        /// </summary>
        public string MakeSaveFilename(ZENRETIX_ModbusBasedDevice dev)
        {
            string ser = dev.Identity.SerialNumberProperty.Value;
            if (!string.IsNullOrEmpty(ser))
            {
                ser = "-" + ser;
            }
            else
            {
                ser = "";
            }

            string ext = this.LoadSaveFileExtension;
            if (string.IsNullOrEmpty(ext))
            {
                ext = "";
            }
            else
            {
                ext = "." + ext;
            }

            return string.Format("{0}-{1}{2}{3}", dev.ShortProductDesignation,dev.Identity.ProductModel, ser,ext);
        }

        /// <summary>
        /// Creates the folder when needed and deletes any earlier file of the same name before
        /// exporting.
        /// </summary>
        public void Save(ZENRETIX_ModbusBasedDevice dev, string dstPath)
        {
            if (!Directory.Exists(dstPath))
            {
                Directory.CreateDirectory(dstPath);
            }
            string fname = MakeSaveFilename(dev);
            fname = Path.Combine(dstPath, fname);
            if (File.Exists(fname))
            {
                File.Delete(fname);
            }
            dev.Export(fname);
        }

        /// <summary>
        /// The dialog starts in the last export folder, with the current file's name or a generated
        /// one. A given path counts as OK and skips the dialog. On OK the folder is remembered, the
        /// configuration exported and MainWindow.FileStatus updated, and the method returns true. A
        /// cancelled dialog returns false.
        /// </summary>
        private bool Save(string dstFile)
        {
            using (SaveFileDialog saveFile = new SaveFileDialog())
            {
                saveFile.Filter = string.Format("{0} configuration file (*.{1})|*.{1}|All files (*.*)|*.*",myDevice.ShortProductDesignation,this.LoadSaveFileExtension);
                saveFile.InitialDirectory = RememberPath("last_export_config_path");
                if (MainWindow.FileStatus == null)
                {
                    saveFile.FileName = MakeSaveFilename(myDevice);
                }
                else
                {
                    saveFile.FileName = Path.GetFileName(MainWindow.FileStatus);
                }
                DialogResult r;
                if (String.IsNullOrEmpty(dstFile))
                {
                    r = saveFile.ShowDialog();
                    dstFile = saveFile.FileName;
                }
                else
                {
                    r = DialogResult.OK;
                }
                if (r == DialogResult.OK)
                {
                    MemorizePath("last_export_config_path", dstFile);
                    myDevice.Export(dstFile);
                    MainWindow.FileStatus = dstFile;
                    return true;
                }
                return false;
            }
        }

        // dstPath is a string containing a folder's path
        protected virtual void GenerateDefaultConfigs(object dstPath)
        {
            foreach (Type deviceType in SupportedDeviceTypes)
            {
                ConstructorInfo ci = deviceType.GetConstructor(Type.EmptyTypes);
                object o = ci.Invoke(Type.EmptyTypes);
                ZENRETIX_ModbusBasedDevice dev = (ZENRETIX_ModbusBasedDevice)o;
                string[] avail = dev.Identity.AvailableModels;
                foreach (string model in avail)
                {
                    dev.Reset();
                    dev.Identity.ProductModel = model;
                    Save(dev, (string)dstPath);
                }
                dev.Dispose();
            }
        }

        public void CreateDefaultConfigs(string appName)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string dstPath = Path.Combine(path, appName);
            Version version = new Version(Application.ProductVersion);
            string dstVersion = version.ToString();
            string lastVersion = RegistryToolkit.ReadValue(RegistryToolkit.KEY_SAVE_APP_VERSION) as string;
            if (lastVersion == null || dstVersion.CompareTo(lastVersion) != 0 || !Directory.Exists(dstPath))
            {
                PleaseWaitDialog dialog = new PleaseWaitDialog(GenerateDefaultConfigs, Trad.GetString("IXL_PLEASE_WAIT_CREATING_CFGFILES"), welcomeUI.ParentForm);
                dialog.Execute(dstPath);
                RegistryToolkit.WriteValue(RegistryToolkit.KEY_SAVE_APP_VERSION, version.ToString());
            }
        }

        /// <summary>
        /// Null means legacy files are not supported: LegacyLoad rejects every product code and
        /// CreateLoadDialog leaves out the legacy filter.
        /// </summary>
        protected virtual int[] SupportedLegacyProducts
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The first line must be "2.0". The second line is skipped, and the third must parse as an
        /// integer product code that appears in the supported list. The remaining lines are then
        /// searched with the pattern for that code, and the first matching line decides the device
        /// to create. It returns null when no line matches; int.Parse throws on a non-numeric code.
        /// </summary>
        internal ZENRETIX_ModbusBasedDevice LegacyLoad(StreamReader sr, int[] supportedProductCodes)
        {
            string txt = sr.ReadLine();
            // A missing first line makes txt null and throws before the version test.
            if (txt.CompareTo("2.0") != 0)
            {
                throw new UnsupportedVersionException(txt);
            }
            sr.ReadLine();
            txt = sr.ReadLine();
            int productCode = int.Parse(txt);
            bool isSupported = false;
            if (supportedProductCodes != null)
            {
                foreach (int tab in supportedProductCodes)
                {
                    if (productCode == tab)
                    {
                        isSupported = true;
                        break;
                    }
                }

            }
            if (!isSupported)
            {
                throw new UnsupportedDeviceException();
            }

            Regex regex;
            switch (productCode)
            {
                case 94:
                    regex = new Regex(@"4=TELIS\s+(9\d\d\d[UT]\d)");
                    break;

                case 96:
                    regex = new Regex(@"4=XALIS\s+([39]\d\d\d[UP]\d)");
                    break;
                default:
                    // A supported code without a pattern here is rejected.
                    throw new UnsupportedFeatureException(txt);
            }

            txt = sr.ReadLine();
            while (txt != null)
            {
                Match m = regex.Match(txt);
                if (m.Success)
                {
                    switch (productCode)
                    {
                        case 94:
                            return (ZENRETIX_ModbusBasedDevice)DeviceProvider.Create("DrareNo|TELIS");

                        case 96:
                            return (ZENRETIX_ModbusBasedDevice)DeviceProvider.Create("DrareNo|XALIS");
                        default: return null;
                    }
                }
                txt = sr.ReadLine();
            }
            return null;
        }

        /// <summary>
        /// The file is read as UTF-16 XML, and only the type attribute of the first device element
        /// is used, to create an empty device of that type. The settings are imported later by the
        /// load paths. A file that is not valid XML is reopened and parsed as a legacy file
        /// instead.
        /// </summary>
        internal ZENRETIX_ModbusBasedDevice CreateFromFile(string srcFile)
        {
            try
            {
                using (FileStream fs = new FileStream(srcFile, FileMode.Open))
                {
                    using (StreamReader sr = new StreamReader(fs, Encoding.Unicode))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.Load(sr);
                        XmlNodeList deviceNodes = doc.GetElementsByTagName("device");
                        XmlAttribute typeAttribute = deviceNodes[0].Attributes["type"];
                        string deviceName = typeAttribute.Value;
                        return (ZENRETIX_ModbusBasedDevice)DeviceProvider.Create(deviceName);
                    }
                }
            }
            catch (XmlException)
            {
                using (FileStream fs = new FileStream(srcFile, FileMode.Open))
                {
                    using (StreamReader sr = new StreamReader(fs, Encoding.Unicode))
                    {
                        return LegacyLoad(sr, SupportedLegacyProducts);
                    }
                }
            }
        }

        /// <summary>
        /// The legacy filter is listed only when the derived class declares legacy products. The
        /// caller owns and disposes the dialog.
        /// </summary>
        internal OpenFileDialog CreateLoadDialog()
        {
            OpenFileDialog loadFile = new OpenFileDialog();
            if (SupportedLegacyProducts != null)
            {
                loadFile.Filter = string.Format("{0} configuration file (*.{1})|*.{1}|Legacy configuration files (*.zenretix)|*.zenretix|All files (*.*)|*.*", DeviceName, LoadSaveFileExtension);
            }
            else
           {
                loadFile.Filter = string.Format("{0} configuration file (*.{1})|*.{1}|All files (*.*)|*.*", DeviceName,LoadSaveFileExtension);
            }
            return loadFile;
        }

        /// <summary>
        /// Without a path the user picks a file, and cancelling returns at once. An offline device
        /// in normal mode is dropped first through the welcome button. If myDevice is then null, a
        /// device of the file's type is created and hooked. Otherwise the file goes into the
        /// existing device.
        /// </summary>
        internal void Load(string srcFile, bool async)
        {
            bool mustAsk = false;
            if (string.IsNullOrEmpty(srcFile))
            {
                mustAsk = true;
            }
            using (OpenFileDialog loadFile = CreateLoadDialog())
            {
                loadFile.InitialDirectory = RememberPath("last_import_config_path");
                DialogResult r;
                if (mustAsk)
                {
                    r = loadFile.ShowDialog();
                    if (r == DialogResult.OK)
                    {
                        MemorizePath("last_import_config_path", loadFile.FileName);
                    }
                    else
                    {
                        return;
                    }
                    srcFile = loadFile.FileName;
                }
                else
                {
                    r = DialogResult.OK;
                }
                if (myDevice != null)
                {
                    if (!myDevice.Online)
                    {
                        // welcomeRB exists only when not a slave. A slave keeps its offline
                        // device and the file is imported into it.
                        if (welcomeRB != null)
                        {
                            welcomeRB.PerformClick();
                        }
                    }
                }
                if (myDevice == null && r == DialogResult.OK)
                {
                    myDevice = CreateFromFile(srcFile);
                    if (myDevice == null)
                    {
                        throw new UnsupportedDeviceException();
                    }
                    RegisterDeviceEvents();
                }
                // For an online device, a dialog-chosen file needs confirmation, while a given
                // path is accepted directly. The online load runs only on the asynchronous path.
                if (myDevice.Online)
                {
                    if (mustAsk)
                    {
                        r = MessageBox.Show(Trad.GetString("IXL_LOAD_ONLINE_WARNING"), Trad.GetString("IXL_ONLINE_BUTTON"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        r = DialogResult.Yes;
                    }
                    if (r == DialogResult.Yes)
                    {
                        if (async)
                        {
                            PleaseWaitDialog dlg = new PleaseWaitDialog(LoadOnline, Trad.GetString("IXL_PLEASE_WAIT_LOADING"), welcomeUI.ParentForm);
                            dlg.Execute(srcFile);
                        }
                    }
                }
                else
                {
                    if (async)
                    {
                        PleaseWaitDialog dlg = new PleaseWaitDialog(LoadOffline_delegate, Trad.GetString("IXL_PLEASE_WAIT_LOADING"), welcomeUI.ParentForm);
                        dlg.Execute(srcFile);
                    }
                    else
                    {
                        // The synchronous path lets exceptions from the import reach the caller,
                        // while the asynchronous path reports them through LoadOffline_delegate.
                        LoadOffline_impl(srcFile);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the model lock and marks the device offline before importing. It then shows the
        /// offline configuration layout with the default editor selected, clears all warnings and
        /// records the file as current.
        /// </summary>
        private void LoadOffline_impl(string srcFile)
        {
            productModelLock = null;
            myDevice.Online = false;
            myDevice.Import(srcFile);
            RefreshRibbonCallback(false, true);
            SetButtonsWarningState(-1, false);
            MainWindow.FileStatus = srcFile;
        }
        /// <summary>
        /// Any failure during the offline load ends in one generic message box.
        /// </summary>
        private void LoadOffline_delegate(object sender)
        {
            try
            {
                string file = (string)sender;
                LoadOffline_impl(file);
            }
            catch
            {
                MessageBox.Show("Cannot read configuration file", "Load error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The file is imported into a reset offline device, and its model is locked. Setting
        /// Online with the software-to-device direction writes the imported configuration to the
        /// hardware. Exceptions from the import itself are outside the try. The finally always
        /// restores the device-to-software direction.
        /// </summary>
        private void LoadOnline(object sender)
        {
            string file = (string)sender;
            myDevice.Online = false;
            myDevice.Reset();
            myDevice.Import(file);
            productModelLock = myDevice.Identity.ProductModel;
            try
            {
                myDevice.ConfigurationDirection = ZENRETIX_ModbusBasedDevice.ConfigDir.SOFTWARE_TO_DEVICE;
                myDevice.Online = true;
                OnlineJobDone();
                SetButtonsWarningState(-1, false);
                MainWindow.FileStatus = file;
            }
            catch (Exception ex)
            {
                if (!PropertyStub.DontCatch(ex))
                {
                    MessageBox.Show(ex.Message, ex.GetType().FullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                myDevice.ConfigurationDirection = ZENRETIX_ModbusBasedDevice.ConfigDir.DEVICE_TO_SOFTWARE;
            }
        }
        /// <summary>
        /// The first compare entry needs a loaded device, and the second is always available.
        /// </summary>
        void compareRB_Click(object sender, EventArgs e)
        {
            welcomeUI.compare1MenuItem.Enabled = myDevice != null;
            welcomeUI.compare2MenuItem.Enabled = true;
            welcomeUI.altPrintMenuStrip.Show(compareRB, 0, compareRB.Height);
        }

        void printRB_Click(object sender, EventArgs e)
        {
            PleaseWaitDialog dialog = new PleaseWaitDialog(PrintConfig, Trad.GetString("IXL_PLEASE_WAIT_PRINTING"), welcomeUI.ParentForm);
            dialog.Execute();
        }

        /// <summary>
        /// The report is filled on the calling thread, then previewed on a new STA thread that
        /// copies the caller's cultures, since WinForms dialogs need an STA apartment. Join blocks
        /// until the preview is closed. Any failure is shown as a message box.
        /// </summary>
        internal void PrintConfig(object sender)
        {
            try
            {
                HtmlReport rep = new HtmlReport();
                rep.ReportTitle = BrandManager.GetString("COMPANY_NAME");
                rep.ReportSubTitle = Trad.GetString("CFG_REPORT_HEADER");
                myDevice.PrintConfiguration(rep);
                Thread reportThread = new Thread(PrintConfigurationThread);
                reportThread.CurrentCulture = Thread.CurrentThread.CurrentCulture;
                reportThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                reportThread.SetApartmentState(ApartmentState.STA);
                reportThread.Start(rep);
                reportThread.Join();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, ex.GetType().FullName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// GetTempFileName creates an empty .tmp file, which is renamed to .html so the previewer
        /// receives an HTML file. The report is then exported into it, and the preview is shown
        /// modally with the welcome form's icon.
        /// </summary>
        void PrintConfigurationThread(object argument)
        {
            AbstractFileReport report = (AbstractFileReport)argument;
            string tempName = Path.GetTempFileName();
            string dstName = Path.ChangeExtension(tempName, ".html");
            File.Move(tempName, dstName);
            tempName = dstName;
            report.ExportToFile(Path.GetDirectoryName(tempName), Path.GetFileName(tempName));
            using (Previewer dialog = new Previewer(tempName))
            {
                dialog.Text = report.ReportSubTitle;
                dialog.Icon = welcomeUI.FindForm().Icon;
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Null by default. Derived classes may return content for the about box.
        /// </summary>
        public virtual byte[] APropos
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Null by default, like APropos.
        /// </summary>
        public virtual byte[] ChangeLog
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The welcome activity writes nothing to a saved configuration.
        /// </summary>
        protected override void WriteXML(string dstFile, StreamWriter output)
        {
        }

        /// <summary>
        /// Likewise, nothing is read back for this activity.
        /// </summary>
        protected override void ReadXML(string srcFile, XmlReader input)
        {
        }

        public override Control ActivityUI
        {
            get { return welcomeUI; }
        }

        public WelcomeUI WelcomeUI
        {
            get { return welcomeUI; }
        }

        public override string BaseTitle
        {
            get { return "Welcome"; }
        }

        protected override string XmlTagName
        {
            get { return ACTIVITY_NAME; }
        }

        public override string ActivityContext
        {
            get { return null; }
        }

        public override bool IsActivitySafeToClose
        {
            get { return true; }
        }

        public override bool IsActivitySafeToSwitch
        {
            get { return true; }
        }

        public override bool MultipleInstancesAllowed
        {
            get { return false; }
        }

        /// <summary>
        /// Ends any online session directly through its token, without a please-wait dialog. It
        /// then unhooks and disposes the device and disposes the UI, tooltip, simulation dialog,
        /// dummy activity, every ribbon button still referenced and both fixed streams.
        /// </summary>
        public override void Dispose()
        {
            Console.Out.WriteLine("Dispose of " + InstanceTitle);
            if (myDevice != null)
            {
                if (deviceOnlineGuid != Guid.Empty)
                {
                    myDevice.GoOffline(deviceOnlineGuid);
                    deviceOnlineGuid = Guid.Empty;
                }
                UnregisterDeviceEvents();
                myDevice.Dispose();
            }
            if (welcomeUI != null)
            {
                welcomeUI.Dispose();
            }
            if (ribbonToolTip != null)
            {
                ribbonToolTip.Dispose();
            }
            if (m_simulationDialog != null)
            {
                m_simulationDialog.Close();
                m_simulationDialog.Dispose();
            }
            if (dummyActivity != null)
            {
                dummyActivity.Dispose();
            }
            if (welcomeRB != null)
            {
                welcomeRB.Dispose();
            }
            if (loadRB != null)
            {
                loadRB.Dispose();
            }

            if (onlineConfRB != null)
            {
                onlineConfRB.Dispose();
            }
            if (comSelectRB != null)
            {
                comSelectRB.Dispose();
            }
            if (offlineConfRB != null)
            {
                offlineConfRB.Dispose();
            }
            if (websiteRB != null)
            {
                websiteRB.Dispose();
            }
            foreach (BlackRadioButton analogInputRB in analogInputsRB)
            {
                ButtonBase rb = analogInputRB;
                rb.Dispose();
            }
            foreach (BlackRadioButton alarmRelayRB in alarmRelaysRB)
            {
                ButtonBase rb = alarmRelayRB;
                rb.Dispose();
            }
            foreach (BlackRadioButton analogOutputRB in analogOutputsRB)
            {
                ButtonBase rb = analogOutputRB;
                rb.Dispose();
            }
            if (miscRB != null)
            {
                miscRB.Dispose();
            }
            if (saveRB != null)
            {
                saveRB.Dispose();
            }
            if (printRB != null)
            {
                printRB.Dispose();
            }
            if (uploadRB != null)
            {
                uploadRB.Dispose();
            }
            if (supervRB != null)
            {
                supervRB.Dispose();
            }
            if (helpRB != null)
            {
                helpRB.Dispose();
            }
            if (simulRB != null)
            {
                simulRB.Dispose();
            }

            tcpClientStream.Dispose();
            comPortStream.Dispose();
        }

        /// <summary>
        /// Always returns true, which lets the welcome activity accept any removal request.
        /// </summary>
        public override bool RemoveFromActivity(object[] objects, bool vetoable)
        {
            return true;
        }

        public override bool TiedToAnObject
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Invoke is synchronous, so the polling thread waits until the buttons match the new
        /// count.
        /// </summary>
        void AnalogInputsCountProperty_PropertyUpdated(object sender, EventArgs e)
        {
            MethodInvoker method = null;
            if (welcomeUI.InvokeRequired)
            {
                welcomeUI.Invoke(method = delegate
                {
                    InputsCountUpdated_delegate();
                });
            }
            else
            {
                InputsCountUpdated_delegate();
            }
        }

        /// <summary>
        /// Recomputes visibility from the current count and configurability, and refreshes the
        /// tooltips from the display names. If the checked button was hidden, the first visible one
        /// is selected through the normal click path. For example, with the count dropping from 4
        /// to 2 while input 3 is open, inputs 3 and 4 hide and input 1 is selected. If no button
        /// remains visible, the selection is left as it is.
        /// </summary>
        void InputsCountUpdated_delegate()
        {
            int firstVisibleIndex = -1;
            int index = 0;
            bool activeRBhidden = false;

            for (int i = 1; i <= myDevice.MaxAnalogInputs; i++)
            {
                index = i - 1;
                // This guard allows a count update that arrives before the buttons exist, when the
                // list is still empty.
                if (index < analogInputsRB.Count)
                {
                    BlackRadioButton inputRB = analogInputsRB[index];
                    inputRB.Visible = i <= myDevice.AnalogInputsCount && myDevice.AnalogInputs[i].IsConfigurable;
                    if (inputRB.Visible && firstVisibleIndex == -1)
                    {
                        firstVisibleIndex = index;
                    }
                    if (!inputRB.Visible && inputRB.Checked)
                    {
                        activeRBhidden = true;
                    }
                    this.ribbonToolTip.SetToolTip(inputRB, myDevice.AnalogInputs[i].DisplayName);
                }
            }
            if (activeRBhidden && firstVisibleIndex >= 0)
            {
                this.ribbonRadioButton_Clicked(analogInputsRB[firstVisibleIndex], EventArgs.Empty);
            }
        }

        /// <summary>
        /// Output counterpart of AnalogInputsCountProperty_PropertyUpdated, marshalled the same
        /// way.
        /// </summary>
        void AnalogOutputsCountProperty_PropertyUpdated(object sender, EventArgs e)
        {
            MethodInvoker method = null;
            if (welcomeUI.InvokeRequired)
            {
                welcomeUI.Invoke(method = delegate
                {
                    OutputsCountUpdated_delegate();
                });
            }
            else
            {
                OutputsCountUpdated_delegate();
            }
        }

        /// <summary>
        /// Same visibility and reselection rule as the inputs, applied to the output buttons.
        /// </summary>
        void OutputsCountUpdated_delegate()
        {
            int firstVisibleIndex = -1;
            int index = 0;
            bool activeRBhidden = false;

            for (int i = 1; i <= myDevice.MaxAnalogOutputs; i++)
            {
                index = i - 1;
                if (index < analogOutputsRB.Count)
                {
                    BlackRadioButton outputRB = analogOutputsRB[index];
                    outputRB.Visible = i <= myDevice.AnalogOutputsCount && myDevice.AnalogOutputs[i].IsConfigurable;
                    if (outputRB.Visible && firstVisibleIndex == -1)
                    {
                        firstVisibleIndex = index;
                    }
                    if (!outputRB.Visible && outputRB.Checked)
                    {
                        activeRBhidden = true;
                    }
                    this.ribbonToolTip.SetToolTip(outputRB, myDevice.AnalogOutputs[i].DisplayName);
                }
            }
            if (activeRBhidden && firstVisibleIndex >= 0)
            {
                this.ribbonRadioButton_Clicked(analogOutputsRB[firstVisibleIndex], EventArgs.Empty);
            }
        }

        /// <summary>
        /// Alarm counterpart of AnalogInputsCountProperty_PropertyUpdated, marshalled the same way.
        /// </summary>
        void AlarmsCountProperty_PropertyUpdated(object sender, EventArgs e)
        {
            MethodInvoker method = null;
            if (welcomeUI.InvokeRequired)
            {
                welcomeUI.Invoke(method = delegate
                {
                    AlarmsCountUpdated_delegate();
                });
            }
            else
            {
                AlarmsCountUpdated_delegate();
            }
        }

        /// <summary>
        /// Same visibility and reselection rule as the inputs, applied to the alarm relay buttons.
        /// </summary>
        void AlarmsCountUpdated_delegate()
        {
            int firstVisibleIndex = -1;
            int index = 0;
            bool activeRBhidden = false;

            for (int i = 1; i <= myDevice.MaxAlarms; i++)
            {
                index = i - 1;
                if (index < alarmRelaysRB.Count)
                {
                    BlackRadioButton alarmRB = alarmRelaysRB[index];
                    alarmRB.Visible = i <= myDevice.AlarmsCount && myDevice.Alarms[i].IsConfigurable;
                    if (alarmRB.Visible && firstVisibleIndex == -1)
                    {
                        firstVisibleIndex = index;
                    }
                    if (!alarmRB.Visible && alarmRB.Checked)
                    {
                        activeRBhidden = true;
                    }
                    this.ribbonToolTip.SetToolTip(alarmRB, myDevice.Alarms[i].DisplayName);
                }
            }
            if (activeRBhidden && firstVisibleIndex >= 0)
            {
                this.ribbonRadioButton_Clicked(alarmRelaysRB[firstVisibleIndex], EventArgs.Empty);
            }
        }
    }
}
