/*
 * Drives the program's main window in xunit tests: a window manager builds it, the tests click
 * ribbon buttons, and they check the welcome activity's device, the instrument's registers, saved
 * files and the captions of answered message boxes. A WinForms timer started in the constructor
 * answers forms as they appear. When and Answer queue matcher and action pairs, and the first
 * visible form a matcher accepts takes that entry off the queue. A message box nobody queued for
 * is cancelled and logged as unexpected. Click and Pump run Application.DoEvents on the test
 * thread, so timer ticks and form events run there between steps. Dispose takes the device
 * offline, disposes every form, stops the instrument and clears the device registry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DrareNo;
using DrareNo.IXLOG;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using Jalnerix.BLOG.Devices;
using JALNERIX.BLOG;
using Xunit;
using TcpClient = DrareNo.SETLINE2.Devices.TcpClient;

namespace Tests
{
    /// <summary>
    /// BLOG-CUB as Program.Main joins it (JalnerixWindowManager.CreateWindow), driven through its
    /// ribbon; message boxes and dialogs are answered as they open. The instrument stand-in plays a
    /// CUB233 .200 on a free port.
    /// </summary>
    public class FrontEndTests : IDisposable
    {
        /// <summary>
        /// Set only by StartInstrument, so it stays null in offline tests and Dispose stops it only
        /// when set; instrument.Port is what the wizard and the registered TcpClient dial.
        /// </summary>
        Stubs.Instrument instrument;
        /// <summary>
        /// Queue of matcher and action pairs filled by When and Answer; each tick gives a form the
        /// first entry whose matcher accepts it and removes that entry, so answers of one kind are
        /// used in the order queued and each answers one form.
        /// </summary>
        readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> pending = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
        /// <summary>
        /// Captions of the message boxes answered through Answer, in order, plus an "unexpected "
        /// entry per box with no queued answer; an empty list therefore also proves no box
        /// appeared.
        /// </summary>
        readonly List<string> asked = new List<string>();
        /// <summary>
        /// An answered box can stay visible for later ticks until its posted action runs; this set
        /// keeps it from taking a second queue entry.
        /// </summary>
        readonly HashSet<Form> handled = new HashSet<Form>();
        /// <summary>
        /// A WinForms timer ticks on the thread that pumps messages, so answers only happen while
        /// Pump, Click or a modal loop processes messages; 50 ms is short next to the 200 ms each
        /// Click pumps.
        /// </summary>
        readonly System.Windows.Forms.Timer answering = new System.Windows.Forms.Timer { Interval = 50 };
        MainWindow window;
        JalnerixWelcome welcome;

        public FrontEndTests()
        {
            answering.Tick += delegate
            {
                // The snapshot matters because answering and closing forms changes
                // Application.OpenForms during the loop; only visible forms not yet handled are
                // offered.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !handled.Contains(f)).ToArray())
                {
                    int i = pending.FindIndex(p => p.Key(form));
                    if (i >= 0)
                    {
                        Action<Form> act = pending[i].Value;
                        pending.RemoveAt(i);
                        handled.Add(form);
                        // The action is posted rather than run inside the tick; for a message box,
                        // setting DialogResult ends its modal loop and ShowDialog returns that
                        // value to the code under test.
                        form.BeginInvoke(new MethodInvoker(() => act(form)));
                    }
                    else if (form.GetType().Name == "MessageBoxForm")
                    {
                        // A box with no queued answer is recorded and cancelled instead of left
                        // open, so a test never blocks on it and assertions on asked reveal it.
                        asked.Add("unexpected " + form.Text);
                        handled.Add(form);
                        form.BeginInvoke(new MethodInvoker(() => form.DialogResult = DialogResult.Cancel));
                    }
                }
            };
            // Started here, but it fires only when a test pumps messages.
            answering.Start();
        }

        public void Dispose()
        {
            // The program's process ends with its window; the tests' goes on: the device goes offline
            // here as Home takes it (on a worker thread: its polls wait for this thread).
            if (welcome != null && welcome.Device != null)
                welcome.GoOffline();
            // The timer goes first so no tick answers a form being disposed.
            answering.Dispose();
            // Copied first because disposing a form removes it from Application.OpenForms.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                form.Dispose();
            if (instrument != null)
                instrument.Stop();
            // Registrations made in a test, such as the TcpClient of the online-button test or a
            // device brought online, would otherwise still be found by the next test.
            DeviceRegistry.UnregisterAll();
        }

        void Start(string file)
        {
            // The window's background worker reports to the context current when it is made: the
            // WinForms one, as under Application.Run. Left to AutoInstall (which the workbench tests
            // turn off) it was xunit's, which then waited for that endless worker after the test.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            // CreateWindow with null opens at the language page; with a path it loads that file,
            // as the save test's second start shows.
            AbstractWindowManager manager = new JalnerixWindowManager();
            window = manager.CreateWindow(file);
            // The welcome activity holds the device and the ribbon that every helper below reads.
            welcome = (JalnerixWelcome)manager.WelcomeActivity;
            window.Show();
            // Lets the window lay out and its first events run before the test clicks.
            Pump(300);
        }

        void StartInEnglish()
        {
            Start(null);
            // The English flag leaves the language page for the welcome page, as the language test
            // checks.
            Click("english_language_button");
        }

        void StartInstrument(string model = "CUB233.200")
        {
            instrument = new Stubs.Instrument();
            // The model name chooses what the instrument answers; the CUBIX upload test loads
            // "CUBIX.V1" instead of the default.
            instrument.Load(model);
            instrument.Start(0);
        }

        static void Pump(int ms)
        {
            Pump(() => false, ms);
        }

        /// <summary>
        /// Runs ms / 10 rounds of DoEvents plus a 10 ms sleep and stops early once until returns
        /// true; the default 8000 gives at most 800 rounds, about 8 s plus handler time. A timeout
        /// returns silently, so callers assert afterwards, and ms below 10 pumps nothing.
        /// </summary>
        static void Pump(Func<bool> until, int ms = 8000)
        {
            for (int i = 0; i < ms / 10 && !until(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// The next form that matches gets act (on its own thread) once shown.
        /// </summary>
        void When<T>(Action<T> act) where T : Form
        {
            // The matcher tests the type, so the cast in the action cannot fail; the entry goes to
            // the first visible form of type T, whichever step opened it.
            pending.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => act((T)f)));
        }

        /// <summary>
        /// The next message boxes get these answers; their captions are kept in asked.
        /// </summary>
        void Answer(params DialogResult[] results)
        {
            // One queue entry per result, in order: Answer(OK, Yes) answers the next box OK and
            // the one after it Yes; each records the caption before setting DialogResult.
            foreach (DialogResult r in results)
                pending.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "MessageBoxForm", f => { asked.Add(f.Text); f.DialogResult = r; }));
        }

        ButtonBase Button(string name)
        {
            // First throws InvalidOperationException when no ribbon button has that name, so a
            // renamed button fails at the lookup.
            return welcome.Ribbon.GetControls().OfType<ButtonBase>().First(b => b.Name == name);
        }

        T Field<T>(string name)
        {
            // Looked up on DrareNo.IXLOG.Welcome because reflection does not return a base class's
            // private fields through a derived type; a wrong name gives null and a
            // NullReferenceException here.
            return (T)typeof(DrareNo.IXLOG.Welcome).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(welcome);
        }

        void Click(string name)
        {
            Click(Button(name));
        }

        static void Click(ButtonBase b)
        {
            // A CheckBox is toggled through Checked, which raises CheckedChanged but not Click;
            // radio buttons and plain buttons get PerformClick. The 200 ms pump afterwards lets
            // the handlers and any queued answers run.
            if (b is RadioButton)
                ((RadioButton)b).PerformClick();
            else if (b is CheckBox)
                ((CheckBox)b).Checked = !((CheckBox)b).Checked;
            else
                ((Button)b).PerformClick();
            Pump(200);
        }

        static T Named<T>(Control parent, string name) where T : Control
        {
            return DevicesTests.Find<T>(parent, c => c.Name == name);
        }

        static T Open<T>() where T : Form
        {
            T form = null;
            // Waits up to the default 8 s for the first visible form of type T and returns null if
            // none shows, so a missing dialog fails at its first use.
            Pump(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null);
            return form;
        }

        static void Edit(Control editor, InteractiveProperty property, string value)
        {
            // Editors name each text box after its property's DisplayName; setting Text raises
            // TextChanged as typing does, which is why the contrast box turns pink at once in the
            // invalid-value test.
            Named<TextBox>(editor, property.DisplayName).Text = value;
        }

        /// <summary>
        /// Offline CUB233 .200 through the model chooser.
        /// </summary>
        JALNERIX_CUB233_200 Offline()
        {
            // The cast throws InvalidCastException if that chooser button builds another model.
            return (JALNERIX_CUB233_200)Offline("jalnerixCub233200");
        }

        /// <summary>
        /// Offline through the model chooser's button of that name.
        /// </summary>
        ZENRETIX_ModbusBasedDevice Offline(string model)
        {
            StartInEnglish();
            Click("start_offline_configuration_button");
            JalnerixModelChooser chooser = Open<JalnerixModelChooser>();
            // The chooser must offer exactly these three buttons in this order, so an added model
            // fails every offline test here.
            Assert.Equal(new[] { "JalnerixTOP281P", "jalnerixCubix", "jalnerixCub233200" }, chooser.Controls.OfType<Button>().Select(b => b.Name));
            Named<Button>(chooser, model).PerformClick();
            // Waits for the chosen model to become welcome.Device, then 200 ms more for the ribbon
            // built from it.
            Pump(() => welcome.Device != null);
            Pump(200);
            return welcome.Device;
        }

        /// <summary>
        /// Online through the connection drop-down's TCP/IP wizard (or, with a device loaded,
        /// uploads through it).
        /// </summary>
        void TcpWizard(int ms = 8000)
        {
            // Queued before the click so the answer is waiting when the wizard shows; it fills the
            // first combo box with the instrument's host and port, sets Modbus address 1 and
            // presses OK.
            When<StartTcpConfig>(d =>
            {
                DevicesTests.Find<ComboBox>(d, c => true).Text = "127.0.0.1:" + instrument.Port;
                d.ModbusAddress = 1;
                DevicesTests.Find<Button>(d, b => b.Text == "OK").PerformClick();
            });
            Click("alternative_connection_button");
            Assert.True(welcome.WelcomeUI.tcpIpWizardMenuItem.Enabled);
            // The click only opens the drop-down; after checking the item is enabled, the strip is
            // closed and the TCP/IP item clicked directly.
            welcome.WelcomeUI.altStreamMenuStrip.Close();
            welcome.WelcomeUI.tcpIpWizardMenuItem.PerformClick();
            // Waits until the device reports Online; the upload test passes 500 ms where no device
            // comes online, so it does not wait the full 8 s.
            Pump(() => welcome.Device != null && welcome.Device.Online, ms);
            Pump(300);
        }

        [Fact]
        public void LanguagePageFlagsOpenTheWelcomePageAndBack()
        {
            Start(null);
            Assert.IsType<Language>(window.SelectedActivity);
            // Flags and the about texts below are paired by index: English, French, Spanish.
            string[] flags = { "english_language_button", "french_language_button", "spanish_language_button" };
            Assert.All(flags, f => Assert.True(Button(f).Visible));
            string[] about = { "configures the JALNERIX", "configure les instruments", "configura los instrumentos" };
            for (int i = 0; i < flags.Length; i++)
            {
                Click(flags[i]);
                Assert.Same(welcome, window.SelectedActivity);
                // Only the clicked flag stays visible on the welcome page; clicking it again
                // returns to the language page with all three shown.
                Assert.Equal(new[] { flags[i] }, flags.Where(f => Button(f).Visible));
                Assert.Contains(about[i], Named<RichTextBox>(welcome.WelcomeUI, "richTextBox1").Text);
                Assert.Contains("First version", Named<RichTextBox>(welcome.WelcomeUI, "richTextBox2").Text);
                // The link label shows the brand's support string.
                Assert.Equal(BrandManager.GetString("SUPPORT_EMAIL_ADDRESS"), Named<LinkLabel>(welcome.WelcomeUI, "linkLabel1").Text);
                Click(flags[i]);
                Assert.IsType<Language>(window.SelectedActivity);
                Assert.All(flags, f => Assert.True(Button(f).Visible));
            }
        }

        [Fact]
        public void FirstStartWritesTheDefaultConfigurationsOncePerVersion()
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BLOG-CUB");
            // Removing the folder makes this a first start, so Start must write the three default
            // configurations.
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Start(null);
            Assert.Equal(new[] { "CUB233-.200.blo", "CUBIX-V1.blo", "TOP-281P.blo" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(f => f));
            string file = Path.Combine(dir, "CUB233-.200.blo");
            File.Delete(file);
            // With the saved version already current, CreateDefaultConfigs leaves the deleted file
            // unwritten; once the registry's saved version reads "0.9" it writes the defaults
            // again.
            welcome.CreateDefaultConfigs("BLOG-CUB");
            Assert.False(File.Exists(file));
            RegistryToolkit.WriteValue(RegistryToolkit.KEY_SAVE_APP_VERSION, "0.9");
            welcome.CreateDefaultConfigs("BLOG-CUB");
            Assert.True(File.Exists(file));
        }

        /// <summary>
        /// In the program's own domain (the crash report names its entry assembly): closes the
        /// crash report once shown and keeps its text as the domain's "report".
        /// </summary>
        static void CloseTheCrashReport()
        {
            // Runs inside the program's domain through DoCallBack, on a background thread so it
            // cannot keep the process alive; it polls that domain's OpenForms every 50 ms until
            // the report shows.
            new Thread(() =>
            {
                CrashReport shown = null;
                while ((shown = Application.OpenForms.OfType<CrashReport>().FirstOrDefault(f => f.Visible)) == null)
                    Thread.Sleep(50);
                // AppDomain data carries the text back: the test reads it with GetData after the
                // program thread ends; the report's text is its first text box.
                AppDomain.CurrentDomain.SetData("report", DevicesTests.Find<TextBox>(shown, t => true).Text);
                // Close is posted to the thread that owns the report form.
                shown.BeginInvoke(new MethodInvoker(shown.Close));
            }) { IsBackground = true }.Start();
        }

        [Fact]
        public void AStartThatFailsShowsTheCrashReport()
        {
            // $HOME/BLOG-CUB is a file: the default configurations cannot be written
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "BLOG-CUB");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            // A file with the folder's name keeps the folder from being created, so writing the
            // defaults throws.
            File.WriteAllText(dir, "");
            // A separate domain with the test's setup runs the program's executable as its own
            // entry assembly and can be unloaded afterwards.
            AppDomain domain = AppDomain.CreateDomain("BLOG-CUB", null, AppDomain.CurrentDomain.SetupInformation);
            // DoCallBack takes a static method, so the watcher starts inside the new domain before
            // the program does.
            domain.DoCallBack(CloseTheCrashReport);
            // ExecuteAssembly runs the program's Main on its own STA thread, as WinForms needs;
            // Join waits up to 30 s for it to end after the report closes.
            Thread program = new Thread(() => domain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BLOG-CUB.exe")));
            program.SetApartmentState(ApartmentState.STA);
            program.Start();
            program.Join(30000);
            // Null when the report never showed, which fails the Contains below.
            string report = (string)domain.GetData("report");
            AppDomain.Unload(domain);
            // The blocking file is removed so later starts can create the folder.
            File.Delete(dir);
            Assert.Contains("System.IO.IOException", report);
        }

        [Fact]
        public void OfflineModelChooserBuildsTheRibbonAndEachEditorTakesAChange()
        {
            JALNERIX_CUB233_200 device = Offline();
            Assert.False(device.Online);
            Assert.Equal(".200", device.Identity.ProductModel);
            // With no connection the ribbon takes the offline color.
            Assert.Equal(AbstractWindowManager.MainRibbonOfflineColor, welcome.Ribbon.BackColor);
            // Each ribbon button maps to one property of the editor it opens and the text to type
            // into it.
            var edits = new Dictionary<string, KeyValuePair<InteractiveProperty, string>>
            {
                { "configure_analog_input_1_button", new KeyValuePair<InteractiveProperty, string>(device.AnalogInputs[1].FormattedValueHigherLimitProperty, "250") },
                { "configure_analog_output_1_button", new KeyValuePair<InteractiveProperty, string>(device.AnalogOutputs[1].OutputHigherCaliberProperty, "18") },
                { "configure_analog_output_2_button", new KeyValuePair<InteractiveProperty, string>(device.AnalogOutputs[2].OutputHigherCaliberProperty, "19") },
                { "configure_relay_1_button", new KeyValuePair<InteractiveProperty, string>(device.Alarms[1].AlarmThreshold1Property, "60") },
                { "configure_relay_2_button", new KeyValuePair<InteractiveProperty, string>(device.Alarms[2].AlarmThreshold1Property, "70") },
            };
            foreach (var edit in edits)
            {
                Click(edit.Key);
                // A ribbon button's Tag is the activity it opens, which becomes the window's
                // selected activity.
                Activity editor = (Activity)Button(edit.Key).Tag;
                Assert.Same(editor, window.SelectedActivity);
                Edit(editor.ActivityUI, edit.Value.Key, edit.Value.Value);
                ((IActivityUI)editor.ActivityUI).ApplyToAll();
                // ApplyToAll writes the typed text to the property and ToText reads it back in the
                // same format, so "250" must return as "250".
                Assert.Equal(edit.Value.Value, ZENRETIX_FunctionBlock.ToText(edit.Value.Key));
            }
            // Offline, the simulation and supervision buttons stay hidden.
            Assert.False(Button("open_simu_dialog_button").Visible || Button("open_supervision_button").Visible);

            Click("open_misc_configuration_button");
            ConfigureDeviceDialog misc = Open<ConfigureDeviceDialog>();
            Assert.Equal(new[] { ZENRETIX_MiscPanel.TITLE, UlcosHmiPanel.TITLE }, DevicesTests.Find<TabControl>(misc, t => true).TabPages.Cast<TabPage>().Select(t => t.Text));
            // The main window stays disabled while the misc dialog is open and is enabled again
            // once it closes.
            Assert.False(window.Enabled);
            misc.Close();
            Pump(200);
            Assert.True(window.Enabled);
        }

        [Fact]
        public void OfflineCubixEditorsSwitchWithoutAskingWhenNothingWasTyped()
        {
            ZENRETIX_AnalogOutput output = Assert.IsType<JALNERIX_CUBIX>(Offline("jalnerixCubix")).AnalogOutputs[1];
            // Output 1's lower and higher caliber and lower and higher limit default to 4, 20, 0
            // and 22.
            Assert.Equal((4m, 20m, 0m, 22m), (output.OutputLowerCaliberProperty.Value, output.OutputHigherCaliberProperty.Value, output.LowerOutputLimitProperty.Value, output.HigherOutputLimitProperty.Value));
            // Every configure_ button is clicked in ribbon order with nothing typed.
            foreach (ButtonBase b in welcome.Ribbon.GetControls().OfType<ButtonBase>().Where(b => b.Name.StartsWith("configure_")).ToArray())
            {
                Click(b);
                Assert.Same(b.Tag, window.SelectedActivity);
            }
            // Any box at all would have been logged as unexpected, so an empty list proves no
            // question was asked.
            Assert.Empty(asked);
        }

        [Fact]
        public void AnInvalidValueMarksItsButtonAndSwitchingAwayAsksToApplyOrCancel()
        {
            JALNERIX_CUB233_200 device = Offline();
            Click("configure_relay_1_button");
            Control alarm = ((Activity)Button("configure_relay_1_button").Tag).ActivityUI;
            Edit(alarm, device.Alarms[1].AlarmThreshold1Property, "65");
            // 65 is accepted but 5000 for threshold 2 is refused, so only relay 1's button is
            // marked invalid.
            Edit(alarm, device.Alarms[1].AlarmThreshold2Property, "5000");
            // BlackRadioButton keeps its validity in a private field named valid, read here by
            // reflection.
            FieldInfo valid = typeof(BlackRadioButton).GetField("valid", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.False((bool)valid.GetValue(Button("configure_relay_1_button")));
            Assert.True((bool)valid.GetValue(Button("configure_relay_2_button")));

            // Cancel keeps the relay 1 editor selected.
            Answer(DialogResult.Cancel);
            Click("configure_analog_input_1_button");
            Assert.Same(Button("configure_relay_1_button").Tag, window.SelectedActivity);
            // Yes to the same question applies the editor and switches, storing 65 for threshold
            // 1.
            Answer(DialogResult.Yes);
            Click("configure_analog_input_1_button");
            Assert.Same(Button("configure_analog_input_1_button").Tag, window.SelectedActivity);
            Assert.Equal(65m, device.Alarms[1].AlarmThreshold1Property.Value);

            Click("configure_relay_1_button");
            Edit(alarm, device.Alarms[1].AlarmThreshold1Property, "66");
            // No discards the edit: threshold 1 stays 65 instead of 66 and the button's invalid
            // mark is cleared.
            Answer(DialogResult.No);
            Click("configure_analog_input_1_button");
            Assert.Equal(65m, device.Alarms[1].AlarmThreshold1Property.Value);
            Assert.True((bool)valid.GetValue(Button("configure_relay_1_button")));
            // All three answers went to the same not-safe-to-switch question.
            Assert.Equal(3, asked.Count(a => a == TRANSLATIONS.Trad.GetString("IXL_NOT_SAFE_TO_SWITCH_CAPTION")));

            Click("open_misc_configuration_button");      // the Misc panels mark a bad value as the editors do
            ConfigureDeviceDialog misc = Open<ConfigureDeviceDialog>();
            TextBox contrast = Named<TextBox>(misc, device.Hmi.DisplayContrastProperty.DisplayName);
            contrast.Text = "300";
            // LightPink marks 300 as refused at once on the text change; 30 clears it.
            Assert.Equal(System.Drawing.Color.LightPink, contrast.BackColor);
            contrast.Text = "30";
            Assert.NotEqual(System.Drawing.Color.LightPink, contrast.BackColor);
            misc.Close();
        }

        [Fact]
        public void SaveWritesTheFileLoadReadsItBackAndTheCommandLineOpensIt()
        {
            JALNERIX_CUB233_200 device = Offline();
            // 42 is the value the saved file must carry.
            device.Alarms[2].AlarmThreshold1Property.Update(42);
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // MakeSaveFilename builds the name from the model, here "CUB233-.200.blo".
            string file = Path.Combine(dir, welcome.MakeSaveFilename(device));
            Assert.Equal("CUB233-.200.blo", Path.GetFileName(file));
            // The handler is called with the path as sender, which gives the file without a
            // dialog; the window's file status then shows it.
            welcome.saveRB_Click(file, EventArgs.Empty);
            Assert.Equal(file, window.FileStatus);

            // 43 changes the device after saving, so reading 42 below proves the load built a new
            // device from the file.
            device.Alarms[2].AlarmThreshold1Property.Update(43);
            welcome.loadRB_Click(file, EventArgs.Empty);
            Pump(300);
            Assert.NotSame(device, welcome.Device);
            Assert.Equal(42m, ((JALNERIX_CUB233_200)welcome.Device).Alarms[2].AlarmThreshold1Property.Value);
            // a file of a device type the program lacks is refused with a message
            string other = Path.Combine(dir, "other.blo");
            // A device element whose type names no known device, written in UTF-16; loading it
            // shows one box, answered OK, captioned "Load error".
            File.WriteAllText(other, "<device type=\"Other|Device\" />", System.Text.Encoding.Unicode);
            Answer(DialogResult.OK);
            welcome.loadRB_Click(other, EventArgs.Empty);
            Assert.Equal("Load error", asked.Last());
            // Disposing the window ends this start so a second one can open the file as its
            // argument.
            window.Dispose();

            Start(file);
            Pump(() => welcome.Device != null);
            Pump(300);
            Assert.Equal(42m, ((JALNERIX_CUB233_200)welcome.Device).Alarms[2].AlarmThreshold1Property.Value);
            Assert.Equal(file, window.FileStatus);
            // The file loads on this thread, which paints the supervision's charts.
            Assert.False(DevicesTests.Find<DrareNo.SETLINE2.Chart.ChartControl>(((Activity)Button("open_supervision_button").Tag).ActivityUI, c => true).InvokeRequired);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void OnlineThroughTheTcpWizardReadsTheInstrument()
        {
            StartInstrument();
            // Set before connecting: the float at 129 + 5 is read back below as alarm 1's
            // threshold 1 of 55.
            instrument.SetFloat(129 + 5, 55);
            StartInEnglish();
            TcpWizard();
            var device = (JALNERIX_CUB233_200)welcome.Device;
            Assert.True(device.Online);
            Assert.Equal("SB0042", device.SerialNumber);
            Assert.Equal(55m, device.Alarms[1].AlarmThreshold1Property.Value);
            Assert.Equal(welcome.MainRibbonOnlineColor, welcome.Ribbon.BackColor);
            // After connecting the window shows the supervision activity, simulation becomes
            // available and upload stays hidden.
            Assert.Same(Button("open_supervision_button").Tag, window.SelectedActivity);
            Assert.True(Button("open_simu_dialog_button").Visible);
            Assert.False(Button("upload_configuration_button").Visible);
        }

        [Fact]
        public void OnlineButtonDetectsTheInstrumentOverTheRegisteredConnections()
        {
            StartInstrument();
            StartInEnglish();
            // The online button searches the registered connections, so one TCP client for the
            // instrument's address is registered first.
            DeviceRegistry.Register(new TcpClient { DeviceIdentifier = "127.0.0.1:" + instrument.Port });
            // Two boxes come on this path, answered OK then Yes, and asked must hold exactly those
            // two.
            Answer(DialogResult.OK, DialogResult.Yes);
            Click("start_online_configuration_button");
            Pump(() => welcome.Device != null && welcome.Device.Online);
            Assert.Equal("SB0042", welcome.Device.SerialNumber);
            Assert.Equal(2, asked.Count);
        }

        [Fact]
        public void UploadWritesALoadedFileToAnInstrumentOfItsModelOnly()
        {
            StartInstrument();
            StartInEnglish();
            string file = Path.GetTempFileName();
            // Builds a device, stamps its product model and threshold 33, exports it and loads
            // that file, so the next wizard run uploads a loaded device.
            Action<ZENRETIX_ModbusBasedDevice, string> load = (device, model) =>
            {
                device.Identity.ProductModel = model;
                device.Alarms[1].AlarmThreshold1Property.Update(33);
                device.Export(file);
                welcome.loadRB_Click(file, EventArgs.Empty);
                Pump(300);
            };
            load(new JALNERIX_TOP_281P(), "281P");
            // With the 281P file loaded no matching reply comes: one box reports no reply from
            // "CUBXXX" and the instrument's 50 stays unchanged.
            Answer(DialogResult.OK);
            TcpWizard(500);
            Assert.Equal(new[] { string.Format(TRANSLATIONS.Trad.GetString("HW_NO_REPLY_FROM_X"), "CUBXXX") }, asked);
            Assert.Equal(50f, instrument.GetFloat(129 + 5));

            load(new JALNERIX_CUB233_200(), ".200");
            // Deleting the file before the upload shows the wizard writes the loaded device, not
            // the file.
            File.Delete(file);
            TcpWizard();
            // 33 reaches the instrument, and the uploaded device stays online and registered.
            Assert.Equal(33f, instrument.GetFloat(129 + 5));
            Assert.True(welcome.Device.Online);
            Assert.True(DeviceRegistry.IsRegistered(welcome.Device));
        }

        [Fact]
        public void UploadOfAnOfflineCubixStaysOnlineAndWritesItsOutputInMilliamps()
        {
            StartInstrument("CUBIX.V1");
            // The offline CUBIX starts with its default outputs, which the wizard then uploads.
            Offline("jalnerixCubix");
            TcpWizard();
            // An extra second lets the upload finish before the registers are read.
            Pump(1000);
            var device = (JALNERIX_CUBIX)welcome.Device;
            Assert.True(device.Online);
            Assert.Empty(asked);
            // After the upload the four registers hold 4, 20, 0 and 220, against the offline
            // defaults 4, 20, 0 and 22 checked in the Cubix editors test.
            Assert.Equal((4f, 20f, 0f, 220f), (instrument.GetFloat(100), instrument.GetFloat(102), instrument.GetFloat(110), instrument.GetFloat(112)));
            // Write on the online device reaches the instrument's register at once.
            device.Alarms[1].AlarmThreshold1Property.Write(61);
            Assert.Equal(61f, instrument.GetFloat(129 + 5));
        }

        [Fact]
        public void SimulationDialogSetsTheSimulatedValueAndTheLiveValueFollows()
        {
            StartInstrument();
            StartInEnglish();
            TcpWizard();
            var device = (JALNERIX_CUB233_200)welcome.Device;
            Click("open_simu_dialog_button");
            SimulationValueDialog dialog = Open<SimulationValueDialog>();
            // The dialog names its controls after the properties' DisplayName, like the editors.
            Named<CheckBox>(dialog, device.AnalogInputs[1].SimulationEnabledProperty.DisplayName).Checked = true;
            TextBox value = Named<TextBox>(dialog, device.AnalogInputs[1].SimulatedValueProperty.DisplayName);
            // The value box must fit inside the dialog's client width.
            Assert.True(value.Right <= dialog.ClientSize.Width);
            value.Text = "42";
            DevicesTests.Find<Button>(dialog, b => b.Text == TRANSLATIONS.Trad.GetString("APP_WRITE")).PerformClick();
            // After Write the instrument's image holds 1 at 2 * 24 + 4 and the float at 73 + 24
            // holds 42.
            Assert.Equal((1, 42f), (instrument.Image[2 * 24 + 4], instrument.GetFloat(73 + 24)));
            // The polled value reaches 42 only by reading the instrument, and polling stays on
            // while the dialog is open.
            Pump(() => device.AnalogInputs[1].FormattedValueProperty.Value == 42);
            Assert.Equal(42m, device.AnalogInputs[1].FormattedValueProperty.Value);
            Assert.True(device.VariablesPolling);
            dialog.Close();
            Pump(300);
            // Closing the dialog sets that image word back to 0 and unchecks the ribbon toggle.
            Assert.Equal(0, instrument.Image[2 * 24 + 4]);
            Assert.False(((CheckBox)Button("open_simu_dialog_button")).Checked);
        }

        [Fact]
        public void SupervisionFromTheRibbonPollsRecordsAndExports()
        {
            StartInstrument();
            StartInEnglish();
            TcpWizard();
            var device = (JALNERIX_CUB233_200)welcome.Device;
            var ui = (ZENRETIX_SupervisionUI)((Activity)Button("open_supervision_button").Tag).ActivityUI;
            // Polling runs only while supervision is shown: an editor stops it, the supervision
            // button starts it.
            Click("configure_analog_input_1_button");
            Assert.False(device.VariablesPolling);
            Click("open_supervision_button");
            Assert.True(device.VariablesPolling);
            decimal first = device.AnalogInputs[1].FormattedValueProperty.Value;
            // Waits for a changed reading, proving polls arrive.
            Pump(() => device.AnalogInputs[1].FormattedValueProperty.Value != first);
            Assert.NotEqual(first, device.AnalogInputs[1].FormattedValueProperty.Value);
            // Recording keeps polling going after switching to an editor; stopping it there ends
            // polling.
            ui.StartRecording();
            Click("configure_analog_input_1_button");
            Assert.True(device.VariablesPolling);
            Pump(1000);
            ui.StopRecording();
            Assert.False(device.VariablesPolling);
            using (CsvReport report = new CsvReport())
            {
                ui.Export(report);
                string dir = Path.GetTempPath();
                // ExportToFile returns the path it wrote in the temp folder; the CSV carries the
                // serial after a semicolon.
                string csv = report.ExportToFile(dir);
                Assert.Contains(";SB0042", File.ReadAllText(csv));
                File.Delete(csv);
            }
        }

        [Fact]
        public void HomeGoesOfflineAndOffersToSave()
        {
            StartInstrument();
            StartInEnglish();
            TcpWizard();
            var device = (JALNERIX_CUB233_200)welcome.Device;
            Click("configure_relay_1_button");
            Activity editor = (Activity)Button("configure_relay_1_button").Tag;
            Edit(editor.ActivityUI, device.Alarms[1].AlarmThreshold1Property, "61");
            // Home asks two questions in this order: Yes to the not-safe-to-switch one applies 61
            // to the instrument, No to the unsaved-work one leaves without saving.
            Answer(DialogResult.Yes, DialogResult.No);
            Click("welcome_button");
            Assert.Equal(new[] { TRANSLATIONS.Trad.GetString("IXL_NOT_SAFE_TO_SWITCH_CAPTION"), TRANSLATIONS.Trad.GetString("IXL_WORK_NOT_SAVED_CAPTION") }, asked);
            Assert.Equal(61f, instrument.GetFloat(129 + 5));
            // Afterwards no device is held, the old one is offline and unregistered, and both
            // start buttons show again.
            Assert.Null(welcome.Device);
            Assert.False(device.Online);
            Assert.Equal(AbstractWindowManager.MainRibbonOfflineColor, welcome.Ribbon.BackColor);
            Assert.True(Button("start_online_configuration_button").Visible && Button("start_offline_configuration_button").Visible);
            Assert.False(DeviceRegistry.IsRegistered(device));
        }

        [Fact]
        public void HelpOpensTheFrenchFaqBesideTheProgram()
        {
            StartInEnglish();
            // helpRB is private, so Field fetches it; with no documentation beside the test
            // executable the click throws, and the exception names the French FAQ it looked for
            // even in English.
            FileNotFoundException e = Assert.Throws<FileNotFoundException>(() => Field<BlackRadioButton>("helpRB").PerformClick());
            Assert.Equal(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Documentation", "FAQ-fr.pdf"), e.FileName);
        }
    }
}
