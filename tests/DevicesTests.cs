/*
 * Drives the Modbus-based device classes against Stubs.Instrument served over TCP: the base class
 * loads the instrument as a given model and builds a client to it, and each test puts a device
 * online through that client. Properties are then checked against the floats the instrument holds
 * at its registers, read through Register, or against raw bytes of Image, so values written by the
 * software can be seen on the instrument side. Edits made offline stay in the software until the
 * device goes online with SOFTWARE_TO_DEVICE. Polling, supervision recording, settings files,
 * printing, detection and failure paths are covered in turn. Dispose stops the instrument and
 * clears the registry after each test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using Jalnerix.BLOG.Devices;
using iTextSharp.text.pdf;
using Xunit;
using TcpClient = DrareNo.SETLINE2.Devices.TcpClient;

namespace Tests
{
    /// <summary>
    /// The instrument stand-in, loaded as a model and started by Start, and a TCP/IP client to it.
    /// </summary>
    public abstract class InstrumentTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new test class instance for each test, so every test gets its own
        /// instrument, and Dispose runs after it.
        /// </summary>
        protected readonly Stubs.Instrument instrument = new Stubs.Instrument();
        protected TcpClient tcp;

        protected void Start(string model)
        {
            // The instrument is started first; the client is built from the port it then reports,
            // with polling off so that only explicit calls talk to it.
            instrument.Load(model);
            instrument.Start(0);
            tcp = new TcpClient { DeviceIdentifier = "127.0.0.1:" + instrument.Port, ReadTimeout = 2000, PollingEnabled = false };
        }

        public void Dispose()
        {
            // tcp is set only by Start, so the instrument is stopped only if it was started;
            // unregistering every device keeps registrations from leaking into the next test.
            if (tcp != null)
                instrument.Stop();
            DeviceRegistry.UnregisterAll();
        }

        protected float Register(int register)
        {
            // Reads the float the instrument holds at that register, which serves as the reference
            // value in assertions.
            return instrument.GetFloat(register);
        }
    }

    /// <summary>
    /// The ZENRETIX ULCOS 900 (920D2), 800 (820F2), 600I (620I2), 600V (620V2) and the JALNERIX
    /// CUB233 .200 against the instrument stand-in loaded as that model, over a TCP/IP client; the
    /// JALNERIX ULCOS 800 and TOP 281P without an instrument.
    /// </summary>
    public class DevicesTests : InstrumentTests
    {
        /// <summary>
        /// The device class of a stand-in model (920D2, CUB233.200, 820F2, 620I2, 620V2).
        /// </summary>
        static ZENRETIX_ModbusBasedDevice New(string model)
        {
            // The fourth character picks the class: 920D2 gives D, CUB233.200 gives 2, 820F2 gives
            // F, 620I2 gives I, and 620V2 falls to the default.
            switch (model[3])
            {
                case '2': return new JALNERIX_CUB233_200();
                case 'D': return new ZENRETIX_ULCOS_900();
                case 'F': return new ZENRETIX_ULCOS_800();
                case 'I': return new ZENRETIX_ULCOS_600I();
                default: return new ZENRETIX_ULCOS_600V();
            }
        }

        ZENRETIX_ModbusBasedDevice Offline(string model)
        {
            // The instrument is started first, so tcp exists by the time the device is given it.
            Start(model);
            return New(model);
        }

        ZENRETIX_ModbusBasedDevice Online(string model)
        {
            ZENRETIX_ModbusBasedDevice device = Offline(model);
            device.Connection = tcp;
            device.PollingEnabled = false; // polled by hand
            // Going online reads the configuration from the instrument through tcp.
            device.Online = true;
            return device;
        }

        ZENRETIX_ULCOS_900 Offline(bool cub)
        {
            return (ZENRETIX_ULCOS_900)Offline(cub ? "CUB233.200" : "920D2");
        }

        ZENRETIX_ULCOS_900 Online(bool cub)
        {
            return (ZENRETIX_ULCOS_900)Online(cub ? "CUB233.200" : "920D2");
        }

        internal static string TempDir()
        {
            // A random name under the temp folder gives each test its own output folder, which the
            // test deletes at its end.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Types value into the editor row of property and tells whether the editor finds it valid.
        /// </summary>
        internal static void Edit(Control editor, InteractiveProperty property, string value)
        {
            // The input is found by a Name equal to the property's display name; a combo box takes
            // value as an index, so 0 selects its first entry, and a text box takes it as text.
            Control row = Find<Control>(editor, c => c.Name == property.DisplayName && (c is TextBox || c is ComboBox));
            if (row is ComboBox)
                ((ComboBox)row).SelectedIndex = int.Parse(value);
            else
                row.Text = value;
        }

        internal static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            // Depth-first search that returns the first match below parent, or null; parent itself
            // is never tested.
            foreach (Control c in parent.Controls)
            {
                if (c is T && match((T)c))
                    return (T)c;
                T inner = Find(c, match);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        [Theory, InlineData(false), InlineData(true)]
        public void OnlineThroughTheChosenConnectionReadsTheConfiguration(bool cub)
        {
            ZENRETIX_ULCOS_900 device = Offline(cub);
            // Registering tcp makes it one of the connections the selection panel lists.
            DeviceRegistry.Register(tcp);
            using (ConfigurationPanel panel = device.GetConfigurationPanel(ZENRETIX_ConnectionSelectionPanel.TITLE))
            {
                panel.Populate(device);
                ComboBox list = Find<ComboBox>(panel, c => true);
                // The entry whose text contains the client's identifier is selected, and Validate
                // applies it to the device.
                list.SelectedIndex = list.Items.Cast<string>().ToList().FindIndex(s => s.Contains(tcp.DeviceIdentifier));
                panel.Validate(device);
            }
            Assert.Same(tcp, device.Connection);
            device.Online = true;
            // Going online reads the identity and the configuration; the CUB model reports .200 as
            // its product model.
            Assert.Equal(("SB0042", cub ? ".200" : "920D2", "1.12", 2, 2), (device.SerialNumber, device.Identity.ProductModel, device.Identity.FirmwareVersionProperty.Value, device.AlarmsCount, device.AnalogOutputsCount));
            Assert.Equal((4m, 20m, 0m, 100m, 1m), (device.LowerCaliber, device.HigherCaliber, device.AnalogInput.FormattedValueLowerLimitProperty.Value, device.AnalogInput.FormattedValueHigherLimitProperty.Value, device.AnalogInput.FormattedValueDecimalsProperty.Value));
            Assert.Equal("4..20 mA", device.CurrentCaliber.ToString());
            // Each threshold, hysteresis and output limit must equal the float the instrument
            // holds at the matching register.
            Assert.Equal(((decimal)Register(134), (decimal)Register(145), (decimal)Register(138)), (device.Alarms[1].AlarmThreshold1Property.Value, device.Alarms[2].AlarmThreshold1Property.Value, device.Alarms[1].HysteresisAmplitudeProperty.Value));
            Assert.Equal(((decimal)Register(110), (decimal)Register(117)), (device.AnalogOutputs[1].LowerOutputLimitProperty.Value, device.AnalogOutputs[2].OutputHigherCaliberProperty.Value));
            Activity editor = device.GetActivity(string.Format(ZENRETIX_AlarmRelayEditor.BASE_TITLE, 2));
            TextBox threshold = Find<TextBox>(editor.ActivityUI, t => t.Name == device.Alarms[2].AlarmThreshold1Property.DisplayName);
            // The alarm 2 editor shows the same threshold as text.
            Assert.Equal(Register(145), float.Parse(threshold.Text));
            device.Online = false;
            // Taking the device offline also takes its connection offline.
            Assert.False(tcp.Online);
        }

        [Theory, InlineData(false), InlineData(true)]
        public void EditorsWriteEachValidFieldAndFlagTheOthers(bool cub)
        {
            ZENRETIX_ULCOS_900 device = Online(cub);
            var input = (ZENRETIX_AnalogInputEditorUI)device.GetActivity(string.Format(ZENRETIX_AnalogInputEditor.BASE_TITLE, 1)).ActivityUI;
            // The caliber is a list, so 0 is an index, while the other two are typed numbers;
            // ApplyToAll writes them together.
            Edit(input, device.AnalogInput.CurrentCaliberProperty, "0");
            Edit(input, device.AnalogInput.MeasuredValueLowerCaliberProperty, "2");
            Edit(input, device.AnalogInput.FormattedValueHigherLimitProperty, "250");
            input.ApplyToAll();
            // The caliber choice is checked as a raw byte of the image, the two limits as floats.
            Assert.Equal((0, 2f, 250f), (instrument.Image[2 * 27 + 2], Register(34), Register(40)));

            var alarm = (ZENRETIX_AlarmRelayEditorUI)device.GetActivity(string.Format(ZENRETIX_AlarmRelayEditor.BASE_TITLE, 1)).ActivityUI;
            Edit(alarm, device.Alarms[1].AlarmThreshold1Property, "60");
            Edit(alarm, device.Alarms[1].HysteresisAmplitudeProperty, "2.5");
            // Two valid fields leave the editor valid; a threshold of 5000 is refused and marks it
            // invalid.
            Assert.True(alarm.Valid);
            Edit(alarm, device.Alarms[1].AlarmThreshold2Property, "5000");
            Assert.False(alarm.Valid);
            // ApplyToAll writes only the valid fields: 60 and 2.5 reach the instrument, the
            // refused threshold stays 0 on both sides, and the editor stays flagged.
            alarm.ApplyToAll();
            Assert.Equal((60f, 2.5f, 0f), (Register(134), Register(138), Register(136)));
            Assert.Equal(0m, device.Alarms[1].AlarmThreshold2Property.Value);
            Assert.False(alarm.Valid);

            var output = (ZENRETIX_AnalogOutputEditorUI)device.GetActivity(string.Format(ZENRETIX_AnalogOutputEditor.BASE_TITLE, 2)).ActivityUI;
            Edit(output, device.AnalogOutputs[2].OutputLowerCaliberProperty, "6");
            Edit(output, device.AnalogOutputs[2].OutputHigherCaliberProperty, "18");
            output.ApplyToAll();
            Assert.Equal((6f, 18f), (Register(115), Register(117)));
            device.Online = false;
        }

        [Theory, InlineData(false), InlineData(true)]
        public void ConfigurationEditedOfflineIsWrittenGoingOnline(bool cub)
        {
            ZENRETIX_ULCOS_900 device = Offline(cub);
            device.Connection = tcp;
            // Writing while offline changes only the software's values, so the instrument still
            // holds 100 at register 40.
            device.AnalogInput.FormattedValueHigherLimitProperty.Write(500);
            device.Alarms[2].AlarmThreshold1Property.Write(40);
            device.AnalogOutputs[2].OutputLowerCaliberProperty.Write(5);
            device.Hmi.DisplayContrastProperty.Write(7);
            Assert.Equal(100f, Register(40));
            // With SOFTWARE_TO_DEVICE, going online writes the edited configuration instead of
            // reading the instrument's, so all four values appear there, the contrast as a raw
            // byte.
            device.ConfigurationDirection = ZENRETIX_ModbusBasedDevice.ConfigDir.SOFTWARE_TO_DEVICE;
            device.Online = true;
            Assert.Equal((500f, 40f, 5f, (byte)7), (Register(40), Register(145), Register(115), instrument.Image[51]));
            device.Online = false;
        }

        [Theory, InlineData(false), InlineData(true)]
        public void PollingFollowsTheLiveValuesAndCommandsReachTheInstrument(bool cub)
        {
            ZENRETIX_ULCOS_900 device = Online(cub);
            ZENRETIX_ULCOS_900_AI input = device.AnalogInput;
            int alarmsChanged = 0;
            device.AlarmsChanged += delegate { alarmsChanged++; };
            decimal first = input.MeasuredValueProperty.Value;
            // Polls until alarm 1 is memorized, at most 20 times, so the live values have moved
            // from the first reading.
            for (int i = 0; i < 20 && !device.Alarms[1].MemorizedAlarmState; i++)
                device.Poll();
            Assert.NotEqual(first, input.MeasuredValueProperty.Value);
            Assert.Equal(((decimal)Register(95), (decimal)Register(0), (decimal)Register(2), (decimal)Register(4)),
                (input.MeasuredValueProperty.Value, input.FormattedValueProperty.Value, input.FormattedValueMinimumProperty.Value, input.FormattedValueMaximumProperty.Value));
            Assert.Equal(((decimal)Register(73), (decimal)Register(75)), (device.AnalogOutputs[1].OutputValueProperty.Value, device.AnalogOutputs[2].OutputValueProperty.Value));
            Assert.True(device.Alarms[1].AlarmState && device.Alarms[1].MemorizedAlarmState && device.Alarms[1].RelayStateProperty.Value);
            Assert.True(alarmsChanged > 0);

            // Clearing the memorized alarm from the software clears bit 0 of a command byte in the
            // image.
            device.Alarms[1].MemorizedAlarmState = false;
            Assert.Equal(0, instrument.Image[2 * 73 + 25] & 1);
            // Resetting min/max sets both of them to the current formatted value.
            device.Mapping.ResetInputMinMax(1);
            Assert.Equal((Register(0), Register(0)), (Register(2), Register(4)));
            // The shown value is subtracted from the offset; since the offset started at zero, the
            // written register then holds minus that value.
            input.Offset -= input.FormattedValueProperty.Value;
            Assert.Equal(-(float)input.FormattedValueProperty.Value, Register(44));
            device.Online = false;
        }

        [Theory, InlineData("920D2"), InlineData("CUB233.200"), InlineData("820F2"), InlineData("620I2"), InlineData("620V2")]
        public void SupervisionRecordsBreaksClearsAndExports(string model)
        {
            ZENRETIX_ModbusBasedDevice device = Online(model);
            // The supervision page is hosted in a shown form so that its charts and UI updates
            // run.
            var ui = (ZENRETIX_SupervisionUI)device.GetActivity(ZENRETIX_Supervision.BASE_TITLE).ActivityUI;
            string dir = TempDir();
            using (var form = new Form { Width = 1100, Height = 800 })
            {
                ui.Dock = DockStyle.Fill;
                form.Controls.Add(ui);
                form.Show();
                Find<NumericUpDown>(ui, n => n.DecimalPlaces == 1).Value = 0.1m;
                // recording starts 90 s after the page was made: its points still lie in the charts' window
                typeof(ZENRETIX_SupervisionPanel).GetField("startTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(ui.Panel, DateTime.Now.AddSeconds(-90));
                ui.StartRecording();
                Assert.True(ui.IsRecording);
                DrareNo.SETLINE2.Chart.ChartData measured = Find<DrareNo.SETLINE2.Chart.ChartView>(ui, v => true).ChartControl.Charts[0];
                // Polls, lets the UI process the results and waits, until at least three points
                // are charted or 100 rounds have passed.
                for (int i = 0; i < 100 && measured.PointsCount < 3; i++)
                {
                    device.Poll();
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True(measured.PointsCount >= 3);
                DrareNo.SETLINE2.Chart.ChartAxis time = Find<DrareNo.SETLINE2.Chart.ChartView>(ui, v => true).ChartControl.XAxis;
                // The last point lies inside the time axis's visible window, which moving the
                // start time 90 s back makes possible.
                Assert.InRange(measured.Last.X, time.ViewStart, time.ViewEnd);
                ui.StopRecording();
                // Stopping appends a point with a blank value, a break in the curve.
                Assert.True(measured.Last.IsYBlank);
                using (CsvReport report = new CsvReport())
                {
                    ui.Export(report);
                    string[] csv = File.ReadAllLines(report.ExportToFile(dir), Encoding.UTF8);
                    // Recorded rows begin with the start date in short format, and at least three
                    // are expected, one per charted point.
                    Assert.True(csv.Count(l => l.StartsWith(ui.Panel.StartTime.ToString("d"))) >= 3);
                    Assert.Contains(csv, l => l.Contains(device.Identity.SerialNumberProperty.DisplayName + ";SB0042"));
                    // each recorded row has the min/max columns the panel declares
                    string Cell(ReportGroup row, string key) => row.Values.FirstOrDefault(v => v.Nickname == key)?.Title ?? "";
                    // Cell gives the title of the value with that nickname, or an empty text when
                    // the row lacks it.
                    Assert.True(report.GetTable("charts").Rows.Count(r => Cell(r, "formatted_value_min") != "" && Cell(r, "formatted_value_max") != "") >= 3);
                }
                // The clear button is found by its translated caption, and clicking it empties the
                // chart.
                Find<Button>(ui, b => b.Text == TRANSLATIONS.Trad.GetString("IXL_CLEAR_DATA_CAPTION")).PerformClick();
                Assert.Equal(0, measured.PointsCount);
            }
            var caliber = device.AnalogOutputs[1].OutputCaliberProperty;   // reported once the page is closed
            // Toggling between 0 and 1 always changes the value, so the update is reported even
            // though the page is closed; from 0 it becomes 1.
            caliber.Update(caliber.Value == 0 ? 1 : 0);
            Directory.Delete(dir, true);
            device.Online = false;
        }

        [Fact]
        public void ThePollsOfADeviceUpdateItsSupervisionOnTheSupervisionThreadOnly()
        {
            ZENRETIX_ULCOS_900 device = Online(false);
            var ui = (ZENRETIX_SupervisionUI)device.GetActivity(ZENRETIX_Supervision.BASE_TITLE).ActivityUI;
            // Every text box of the supervision page records its name when its text changes on a
            // thread other than the test's.
            Thread own = Thread.CurrentThread;
            var elsewhere = new List<string>();
            bool polled = false;
            foreach (TextBox box in FacadeTests.All(ui).OfType<TextBox>())
                box.TextChanged += delegate
                {
                    if (Thread.CurrentThread != own)
                        elsewhere.Add(box.Name);
                    else if (!polled)      // a poll comes from another thread while the page is being made
                    {
                        // The first change on the test thread, made while the page is being built,
                        // runs one poll on another thread and waits for it to end.
                        polled = true;
                        var poll = new Thread(() => device.Poll());
                        poll.Start();
                        poll.Join();
                    }
                };
            using (var form = new Form())
            {
                form.Controls.Add(ui);
                form.Show();
                // The form is pumped until the nested poll has been triggered, and a second poll
                // then comes from another thread once the page is shown.
                ScriptTests.Pump(() => polled);
                var later = new Thread(() => device.Poll());    // and once it is shown
                later.Start();
                later.Join();
                // Two hundred milliseconds of message pumping let any updates the polls posted to
                // the UI thread run before the check.
                for (int i = 0; i < 20; i++) { Application.DoEvents(); Thread.Sleep(10); }
            }
            // No text box may have changed on another thread.
            Assert.Empty(elsewhere);
            device.Online = false;
        }

        [Theory, InlineData("920D2"), InlineData("CUB233.200"), InlineData("820F2"), InlineData("620I2"), InlineData("620V2")]
        public void SettingsFileRestoresEverySetting(string model)
        {
            ZENRETIX_ModbusBasedDevice device = Online(model);
            // The device goes offline before the edits, so they change only the software's values.
            device.Online = false;
            device.Hmi.DisplayContrastProperty.Update(9);
            ((ZENRETIX_ScalableInput)device.AnalogInputs[1]).ProcessInputSegmentsProperty.Update(new[] { 4m, 20m }, new[] { 0m, 100m });
            // The edited device is compared with a fresh instance of the same model.
            AssertSameSettings(device, New(model));
        }

        /// <summary>
        /// Saves device to a settings file, loads it into copy and compares every setting.
        /// </summary>
        static void AssertSameSettings(ZENRETIX_ModbusBasedDevice device, ZENRETIX_ModbusBasedDevice copy)
        {
            string file = Path.GetTempFileName();
            // Exports to a temp file and imports into copy; the file is removed before the
            // comparison.
            device.Export(file);
            copy.Import(file);
            File.Delete(file);
            // More than 60 compared settings shows that the whole configuration was covered, not
            // just a few properties.
            Assert.True(SameSettings(device, copy) > 60);
            Assert.Equal(device.SerialNumber, copy.SerialNumber);
        }

        /// <summary>
        /// Asserts that copy holds every setting of device, and tells how many were compared.
        /// </summary>
        internal static int SameSettings(ZENRETIX_ModbusBasedDevice device, ZENRETIX_ModbusBasedDevice copy)
        {
            // The device itself is a property stub, and it is added after its sub-stubs.
            var stubs = new List<PropertyStub>(device.PropertyStubs) { device };
            int compared = 0;
            foreach (PropertyStub ps in stubs)
            {
                // The online flag and the pictures are left out of the comparison.
                foreach (InteractiveProperty p in ps.Properties.Where(p => p != device.OnlineProperty && p != device.PicturesProperty))
                {
                    string key = ps.GetKeyName(p);
                    // Each property is looked up on copy by its key and compared as text, and the
                    // key serves as the failure message.
                    Assert.True(ZENRETIX_FunctionBlock.ToText(p) == ZENRETIX_FunctionBlock.ToText(copy.GetProperty(key)), key);
                    compared++;
                }
            }
            return compared;
        }

        [Theory, InlineData(false), InlineData(true)]
        public void ConfigurationPrintsIntoCsvAndPdf(bool cub)
        {
            ZENRETIX_ULCOS_900 device = Online(cub);
            string dir = TempDir();
            using (CsvReport csv = new CsvReport())
            {
                // The CSV holds name;value lines, so settings are found by display name, a
                // semicolon and the value.
                device.PrintConfiguration(csv);
                string text = File.ReadAllText(csv.ExportToFile(dir), Encoding.UTF8);
                Assert.Contains(device.Identity.SerialNumberProperty.DisplayName + ";SB0042", text);
                Assert.Contains(device.Alarms[2].AlarmThreshold1Property.DisplayName + ";75", text);
                Assert.Contains(device.ConfigurationAccessLevelProperty.DisplayName + ";", text);
                // The access level is printed, but the access property itself is not.
                Assert.DoesNotContain(device.ConfigurationAccessProperty.DisplayName + ";", text);
            }
            using (PdfReport pdf = new PdfReport())
            {
                device.PrintConfiguration(pdf);
                var reader = new PdfReader(pdf.ExportToFile(dir));
                // Page contents are joined as ASCII, where the serial number appears as the PDF
                // literal string (SB0042).
                string text = string.Concat(Enumerable.Range(1, reader.NumberOfPages).Select(p => Encoding.ASCII.GetString(reader.GetPageContent(p))));
                reader.Close();
                Assert.Contains("(SB0042)", text);
            }
            using (var merged = new NullFileReport())
            using (var read = new NullFileReport())
            using (var blank = new NullFileReport())
            {
                // The configuration read from the instrument and that of a blank device are merged
                // into two value columns.
                device.PrintConfiguration(read);
                new ZENRETIX_ULCOS_900().PrintConfiguration(blank);
                ZENRETIX_ModbusBasedDevice.MergeConfigurations(merged, read, blank);
                // The serial number row is found by a regex anchored on its display name; value1
                // comes from the read device, value2 from the blank one, and the first cell has a
                // colour set.
                ReportGroup serial = merged.GetTable(ZENRETIX_ModbusBasedDevice.PRINT_CONFIG_TABLE_NAME).FindRowByContent("^" + device.Identity.SerialNumberProperty.DisplayName + "$");
                Assert.Equal(("SB0042", ""), (serial.GetValue("value1"), serial.GetValue("value2")));
                Assert.NotEqual(System.Drawing.Color.Empty, serial.Values[0].BackColor);
            }
            Directory.Delete(dir, true);
            device.Online = false;
        }

        [Theory, InlineData(false), InlineData(true)]
        public void GoingOnlineWhereNothingAnswersFailsReadably(bool cub)
        {
            ZENRETIX_ULCOS_900 device = Offline(cub);
            // The instrument stops before the device goes online, so nothing answers at its port.
            instrument.Stop();
            device.Connection = tcp;
            // The failure message names the connection that did not reply, and the device and its
            // connection both end offline, the device in ERROR.
            var e = Assert.Throws<DeviceNotFoundException>(() => device.Online = true);
            Assert.Contains("No reply from", e.Message);
            Assert.Contains(tcp.DeviceIdentifier, e.Message);
            Assert.False(device.Online);
            Assert.False(tcp.Online);
            Assert.Equal(IOStateLevels.ERROR, device.State);
        }

        [Theory, InlineData("820F2", false), InlineData("920D2", true)]
        public void AnInstrumentOfAnotherModelIsRefusedReadably(string model, bool ulcos800)
        {
            Start(model);
            // The flag picks the class of the other model: the 820F2 instrument is met by the 900
            // class, and the 920D2 by the 800 class.
            ZENRETIX_ModbusBasedDevice device = ulcos800 ? new ZENRETIX_ULCOS_800() : (ZENRETIX_ModbusBasedDevice)new ZENRETIX_ULCOS_900();
            device.Connection = tcp;
            var e = Assert.Throws<UnsupportedDeviceException>(() => device.Online = true);
            // The refusal carries the translated model mismatch message, and neither the device
            // nor its connection stays online.
            Assert.Equal(TRANSLATIONS.Trad.GetString("IXL_MODEL_MISMATCH"), e.Message);
            Assert.False(device.Online || tcp.Online);
        }

        [Fact]
        public void MappingRefusesForbiddenBytesRetriesAndGivesUp()
        {
            ZENRETIX_ULCOS_900 device = Online(false);
            // A zero delay before retrying keeps the failing exchanges fast.
            device.DelayBeforeRetryProperty.Update(0);
            // The write is refused by the software, and the value never reaches the image.
            Assert.Throws<UnsupportedFeatureException>(() => device.Mapping.WriteOneFloat(99, 1));
            Assert.NotEqual(99f, Register(1));
            // Reading at the top of the register space makes the instrument answer with a Modbus
            // exception reply.
            Assert.Throws<DrareNo.ModbusToolkit.ModbusReplyException>(() => device.Mapping.ReadRegisters(65535, 2));
            device.Online = false;

            // A listener that is started but never accepts still lets connections complete, yet
            // nothing answers, so the read timeout of 200 ends the attempt.
            var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            silent.Start();
            tcp.DeviceIdentifier = "127.0.0.1:" + ((System.Net.IPEndPoint)silent.LocalEndpoint).Port;
            tcp.ReadTimeout = 200;
            var e = Assert.Throws<TimeoutException>(() => device.Online = true);
            // The timeout message names the connection that did not reply.
            Assert.StartsWith("No reply from " + tcp.DeviceIdentifier, e.Message);
            Assert.False(device.Online || tcp.Online);
            silent.Stop();
        }

        #region ULCOS 800, 600I, 600V, JALNERIX ULCOS 800, TOP 281P

        // The ULCOS 600 blocks lie 24 registers above the ULCOS 800 / 900 ones (product 24 / 48,
        // live 73 / 97, alarms 129 / 153, outputs 99 / 123, command byte 164 / 212).
        static int Shift(string model)
        {
            // 620I2 and 620V2 give 24 and the others give 0, so the live block at 73 moves to 97.
            return model[3] == 'I' || model[3] == 'V' ? 24 : 0;
        }

        [Theory, InlineData("920D2"), InlineData("820F2"), InlineData("620I2"), InlineData("620V2")]
        public void DetectionMakesTheModelOnTheConnection(string model)
        {
            Start(model);
            // Detection runs over the single client and registers exactly one device of the
            // detected model, which holds tcp as its connection and leaves tcp offline.
            new ZENRETIX_ULCOS_AutoDetect().AutoDetect2Helper(typeof(TcpClient), new List<InteractiveObject> { tcp }, null);
            var device = (ZENRETIX_ModbusBasedDevice)Assert.Single(DeviceRegistry.FindDevicesOfType(typeof(ZENRETIX_ModbusBasedDevice), false));
            Assert.Equal((New(model).GetType(), model, "SB0042", 112m), (device.GetType(), device.Identity.ProductModel, device.SerialNumber, device.Identity.FirmwareIndex));
            Assert.Same(tcp, device.Connection);
            Assert.False(tcp.Online);
        }

        // Factory configuration of the stand-in: display high limit, alarm thresholds, hysteresis
        // (the 600 holds them deflated: 600V 500 as [0][1][5000]), all within the model's limits.
        [Theory, InlineData("820F2", 100, 50, 75, 1), InlineData("620I2", 250, 125, 187.5, 2.5), InlineData("620V2", 500, 250, 375, 5)]
        public void OnlineReadsTheConfigurationTheInstrumentHolds(string model, double limit, double threshold1, double threshold2, double hysteresis)
        {
            ZENRETIX_ModbusBasedDevice device = Online(model);
            Assert.Equal((model, "1.12", 2, 2), (device.Identity.ProductModel, device.Identity.FirmwareVersionProperty.Value, device.AlarmsCount, device.AnalogOutputsCount));
            // The display high limit also appears as output 2's higher input, while output 1 keeps
            // a higher caliber of 20.
            Assert.Equal(((decimal)limit, (decimal)limit, 20m), (device.AnalogInputs[1].FormattedValueHigherLimitProperty.Value, device.AnalogOutputs[2].HigherInputProperty.Value, device.AnalogOutputs[1].OutputHigherCaliberProperty.Value));
            Assert.Equal(((decimal)threshold1, (decimal)hysteresis), (device.Alarms[1].AlarmThreshold1Property.Value, device.Alarms[2].HysteresisAmplitudeProperty.Value));
            Activity editor = device.GetActivity(string.Format(ZENRETIX_AlarmRelayEditor.BASE_TITLE, 2));
            TextBox threshold = Find<TextBox>(editor.ActivityUI, t => t.Name == device.Alarms[2].AlarmThreshold1Property.DisplayName);
            // The third data value is alarm 2's first threshold, as its editor shows it.
            Assert.Equal(threshold2, double.Parse(threshold.Text));
            Assert.All(device.GetActivities().Select(a => a.ActivityUI).OfType<ZENRETIX_PropertyEditorUI>(), e => Assert.True(e.Valid));   // nothing shows pink
            device.Online = false;
        }

        [Theory, InlineData("820F2", 60), InlineData("620I2", 150), InlineData("620V2", 300)]
        public void EditsReachTheInstrumentFieldByFieldAndWhole(string model, double value)
        {
            ZENRETIX_ModbusBasedDevice device = Online(model);
            // Shift moves the register offsets for the 600 models.
            int shift = Shift(model);
            device.Alarms[2].AlarmThreshold1Property.Write((decimal)value);
            device.Alarms[1].HysteresisAmplitudeProperty.Write((decimal)value / 10);
            // Instrument.Setting reads the two written values back at their registers, moved by
            // shift on the 600 models.
            Assert.Equal(((float)value, (float)value / 10), (instrument.Setting(140 + shift, 10), instrument.Setting(129 + shift, 18)));

            // Offline edits reach the instrument only when it goes online with SOFTWARE_TO_DEVICE;
            // until then the contrast byte is 0.
            device.Online = false;
            device.Hmi.DisplayContrastProperty.Write(7);
            device.Alarms[1].AlarmThreshold1Property.Write((decimal)value / 2);
            device.AnalogOutputs[2].OutputLowerCaliberProperty.Write(5);
            Assert.Equal(0, instrument.Image[2 * (24 + shift) + 3]);
            device.ConfigurationDirection = ZENRETIX_ModbusBasedDevice.ConfigDir.SOFTWARE_TO_DEVICE;
            device.Online = true;
            Assert.Equal(((byte)7, (float)value / 2, 5f, (float)value), (instrument.Image[2 * (24 + shift) + 3], instrument.Setting(129 + shift, 10), instrument.GetFloat(114 + shift + 1), instrument.Setting(140 + shift, 10)));
            device.Online = false;
        }

        [Theory, InlineData("820F2"), InlineData("620I2"), InlineData("620V2")]
        public void PollingFollowsTheLiveValuesAndCommandsReachTheUlcos(string model)
        {
            ZENRETIX_ModbusBasedDevice device = Online(model);
            // Live values sit at 73, or at 97 on the 600 models.
            int live = 73 + Shift(model);
            ZENRETIX_Input input = device.AnalogInputs[1];
            for (int i = 0; i < 20 && !device.Alarms[1].MemorizedAlarmState; i++)
                device.Poll();
            Assert.Equal(((decimal)Register(0), (decimal)Register(2), (decimal)Register(4)), (input.FormattedValueProperty.Value, input.FormattedValueMinimumProperty.Value, input.FormattedValueMaximumProperty.Value));
            Assert.Equal(((decimal)Register(live), (decimal)Register(live + 2)), (device.AnalogOutputs[1].OutputValueProperty.Value, device.AnalogOutputs[2].OutputValueProperty.Value));
            Assert.True(device.Alarms[1].AlarmState && device.Alarms[1].MemorizedAlarmState && device.Alarms[1].RelayStateProperty.Value);
            ZENRETIX_ULCOS_800 ulcos800 = device as ZENRETIX_ULCOS_800;
            if (ulcos800 != null)
            {
                // The 800 reports the measured value as register 95 divided by 1000.
                Assert.Equal((decimal)Register(95) / 1000, input.MeasuredValueProperty.Value);
                Assert.Equal(ZENRETIX_ULCOS_800.Keys.NONE, ulcos800.GetPressedKey());
                // Writing 15 into the key register's byte makes the next read report ENTER.
                instrument.Image[2 * Stubs.Instrument.KeyRegister] = 15;
                Assert.Equal(ZENRETIX_ULCOS_800.Keys.ENTER, ulcos800.GetPressedKey());
            }
            else
                Assert.Equal((decimal)Register(6), ((ZENRETIX_ULCOS_600I)device).FrequencyInput.FormattedValueProperty.Value);

            device.Alarms[1].MemorizedAlarmState = false;
            // Clearing the memorized alarm clears bit 0 of the command byte found from the live
            // block.
            Assert.Equal(0, instrument.Image[2 * live + 25] & 1);
            device.Mapping.ResetInputMinMax(1);
            Assert.Equal((Register(0), Register(0)), (Register(2), Register(4)));
            device.Online = false;
        }

        [Fact]
        public void JalnerixUlcos800OffersTheIccubCablesPlugged()
        {
            var device = new JALNERIX_ULCOS_800();
            // Each call builds the connection panel, selects the first offered cable if there is
            // one, applies it and returns the list shown.
            Func<List<string>> offered = () =>
            {
                using (ConfigurationPanel panel = device.GetConfigurationPanel(ZENRETIX_ConnectionSelectionPanel.TITLE))
                {
                    panel.Populate(device);
                    ComboBox list = Find<ComboBox>(panel, c => true);
                    if (list.Items.Count > 0)
                        list.SelectedIndex = 0;
                    panel.Validate(device);
                    return list.Items.Cast<string>().ToList();
                }
            };
            // The simulated-devices variable decides which cables the panel sees; with none,
            // nothing is offered and no connection is set.
            Environment.SetEnvironmentVariable("FTD2XX_SIMULATED_DEVICES", "");
            Assert.Empty(offered());
            Assert.Null(device.Connection);
            // Of the two simulated entries only IC8 is offered, and choosing it sets a USB
            // connection with that identifier.
            Environment.SetEnvironmentVariable("FTD2XX_SIMULATED_DEVICES", "IC8:IC CUB233.205;UL8:ULCOS 100");
            Assert.Contains("(IC8)", Assert.Single(offered()));
            Assert.Equal("IC8", Assert.IsType<JALNERIX_ICCUB_Usb>(device.Connection).DeviceIdentifier);
            // The variable is set back as it was at the start of the test, so later tests see no
            // simulated cables.
            Environment.SetEnvironmentVariable("FTD2XX_SIMULATED_DEVICES", "");
        }

        [Fact]
        public void Top281PMadeOfflineIsEditedSavedAndLoadedBack()
        {
            var device = new JALNERIX_TOP_281P();
            // With no instrument to read it from, the model is set by hand.
            device.Identity.ProductModel = "281P";
            using (ConfigurationPanel misc = device.GetConfigurationPanel(ZENRETIX_MiscPanel.TITLE))
            using (ConfigurationPanel hmi = device.GetConfigurationPanel(UlcosHmiPanel.TITLE))
            {
                misc.Populate(device);
                hmi.Populate(device);
                // The access level is a list, so 1 selects its second entry, while the contrast is
                // typed as 12.
                Edit(misc, device.ConfigurationAccessLevelProperty, "1");
                Edit(hmi, device.Hmi.DisplayContrastProperty, "12");
                misc.Validate(device);
                hmi.Validate(device);
            }
            var alarm = (ZENRETIX_AlarmRelayEditorUI)device.GetActivity(string.Format(ZENRETIX_AlarmRelayEditor.BASE_TITLE, 2)).ActivityUI;
            Edit(alarm, device.Alarms[2].AlarmThreshold1Property, "33");
            // The device was never online, so applying writes the threshold into the software's
            // values only.
            alarm.ApplyToAll();
            Assert.Equal((1, 12m, 33m, 2, 2), (device.ConfigurationAccessLevelProperty.Index, device.Hmi.DisplayContrastProperty.Value, device.Alarms[2].AlarmThreshold1Property.Value, device.AlarmsCount, device.AnalogOutputsCount));
            var copy = new JALNERIX_TOP_281P();
            // The settings file must restore everything in a fresh instance, including the model
            // set by hand and the threshold.
            AssertSameSettings(device, copy);
            Assert.Equal(("281P", 33m), (copy.Identity.ProductModel, copy.Alarms[2].AlarmThreshold1Property.Value));
        }

        #endregion
    }
}
