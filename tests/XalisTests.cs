/*
 * Exercises the device classes for the CUBIX V1, XALIS 9000 and XALIS 1000 over a TCP client
 * against a simulated instrument started by Start(model). Each test brings a device online through
 * Online, or through detection or the configure dialog, and then drives it through properties,
 * Poll, editor and supervision UIs or settings files. It then compares the device's values with
 * words and bytes in instrument.Image, read directly or through Register. Polling is switched off,
 * so each test moves live values forward only by calling Poll itself. Most tests end by taking the
 * device offline and, where checked, confirm the TCP client is closed with it.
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
using Xunit;
using static Tests.DevicesTests;
using Mapping = DrareNo.SETLINE2.Devices.ZENRETIX_XALIS_9000_Mapping;
using TcpClient = DrareNo.SETLINE2.Devices.TcpClient;

namespace Tests
{
    /// <summary>
    /// The JALNERIX CUBIX V1, the XALIS 9000 (9200P2) and the XALIS 1000 (3000P2) against the
    /// instrument stand-in loaded as that model, over a TCP/IP client.
    /// </summary>
    public class XalisTests : InstrumentTests
    {
        /// <summary>
        /// Only "CUBIX.V1" and "3000P2" select a specific class; any other model string, including
        /// "9200P2", gets the XALIS 9000 base class.
        /// </summary>
        static ZENRETIX_XALIS_9000 New(string model)
        {
            return model == "CUBIX.V1" ? new JALNERIX_CUBIX() : model == "3000P2" ? new ZENRETIX_XALIS_1000() : new ZENRETIX_XALIS_9000();
        }

        /// <summary>
        /// Start must run before the device is built so the instrument already answers as the
        /// requested model when Online is set to true and the configuration is read.
        /// </summary>
        ZENRETIX_XALIS_9000 Online(string model)
        {
            Start(model);
            ZENRETIX_XALIS_9000 device = New(model);
            device.Connection = tcp;
            device.PollingEnabled = false; // polled by hand
            device.Online = true;
            return device;
        }

        /// <summary>
        /// Shows the device's supervision in a form, runs test on it, and closes it.
        /// </summary>
        static void WithSupervision(ZENRETIX_XALIS_9000 device, Action<ZENRETIX_SupervisionUI> test)
        {
            // The supervision activity is looked up by its base title, and its UI is cast to the
            // supervision control so tests can call its recording and export members.
            var ui = (ZENRETIX_SupervisionUI)device.GetActivity(ZENRETIX_Supervision.BASE_TITLE).ActivityUI;
            using (var form = new Form { Width = 1100, Height = 800 })
            {
                ui.Dock = DockStyle.Fill;
                form.Controls.Add(ui);
                form.Show();
                // Pumping messages once after Show lets the form create and lay out its child
                // controls before the test starts finding and clicking them.
                Application.DoEvents();
                test(ui);
            }
        }

        static void Click(Control ui, string button)
        {
            // Buttons are located by their control Name rather than their caption, so tests depend
            // on the designer names such as "resetMinMaxButton".
            Find<Button>(ui, b => b.Name == button).PerformClick();
        }

        /// <summary>
        /// A null expected type means detection must register nothing, as for a 3000P2, which this
        /// detector does not claim.
        /// </summary>
        [Theory, InlineData("CUBIX.V1", typeof(JALNERIX_CUBIX)), InlineData("CUB233.200", typeof(JALNERIX_CUB233_200)), InlineData("3000P2", null)]
        public void JalnerixDetectionFindsTheCubixAndTheCub233(string model, Type found)
        {
            Start(model);
            // Only the shared tcp client is offered to the detector, so any device it registers
            // must be bound to that client.
            new JALNERIX_AutoDetect().AutoDetect2Helper(typeof(TcpClient), new List<InteractiveObject> { tcp }, null);
            var devices = DeviceRegistry.FindAllDevices().OfType<ZENRETIX_ModbusBasedDevice>().ToList();
            if (found == null)
            {
                Assert.Empty(devices);
                return;
            }
            var device = Assert.Single(devices);
            Assert.IsType(found, device);
            Assert.Same(tcp, device.Connection);
            Assert.Equal(("SB0042", (decimal)Stubs.Instrument.Firmware), (device.SerialNumber, device.Identity.FirmwareIndex));
            // The client is expected to be closed again once detection has identified the device.
            Assert.False(tcp.Online);
        }

        [Theory, InlineData("CUBIX.V1"), InlineData("9200P2"), InlineData("3000P2")]
        public void OnlineIdentifiesTheModelAndReadsTheConfiguration(string model)
        {
            ZENRETIX_XALIS_9000 device = Online(model);
            // The CUBIX has 2 alarms and 1 analog output; the other two models have 4 and 2.
            int alarms = model == "CUBIX.V1" ? 2 : 4, outputs = model == "CUBIX.V1" ? 1 : 2;
            // A CUBIX reports "V1" as its product model, while the other models report the model
            // string itself.
            Assert.Equal(("SB0042", model == "CUBIX.V1" ? "V1" : model, "1.12", alarms, outputs),
                (device.SerialNumber, device.Identity.ProductModel, device.Identity.FirmwareVersionProperty.Value, device.AlarmsCount, device.AnalogOutputsCount));
            Assert.Equal(("4..20 mA", 4m, 20m, 100m, 1m), (device.AnalogInput.Caliber.ToString(), device.AnalogInput.LowerCaliber, device.AnalogInput.HigherCaliber,
                device.AnalogInput.FormattedValueHigherLimitProperty.Value, device.AnalogInput.FormattedValueDecimalsProperty.Value));
            // Each alarm takes 11 registers with its first threshold at offset 5; alarm 3, for
            // example, reads Mapping.ALARMS + 27.
            for (int a = 1; a <= alarms; a++)
                Assert.Equal((decimal)Register(Mapping.ALARMS + 11 * (a - 1) + 5), device.Alarms[a].AlarmThreshold1Property.Value);
            // Only the last analog output is checked, which is output 1 on a CUBIX and output 2
            // otherwise.
            Assert.Equal(("4..20 mA", 4m, 20m), (device.AnalogOutputs[outputs].OutputCaliber.ToString(), device.AnalogOutputs[outputs].LowerOutputLimitProperty.Value,
                device.AnalogOutputs[outputs].HigherOutputLimitProperty.Value));
            device.Online = false;
            Assert.False(tcp.Online);
        }

        [Theory, InlineData("CUBIX.V1"), InlineData("9200P2"), InlineData("3000P2")]
        public void WritesOneFieldOnlineAndTheWholeConfigurationGoingOnline(string model)
        {
            ZENRETIX_XALIS_9000 device = Online(model);
            // Editor activities are found by formatting their base title with a 1-based channel
            // number.
            var alarm = (ZENRETIX_AlarmRelayEditorUI)device.GetActivity(string.Format(ZENRETIX_AlarmRelayEditor.BASE_TITLE, 1)).ActivityUI;
            Edit(alarm, device.Alarms[1].AlarmThreshold1Property, "60");
            alarm.ApplyToAll();
            var output = (ZENRETIX_AnalogOutputEditorUI)device.GetActivity(string.Format(ZENRETIX_AnalogOutputEditor.BASE_TITLE, 1)).ActivityUI;
            Edit(output, device.AnalogOutputs[1].LowerOutputLimitProperty, "5");
            output.ApplyToAll();
            device.Hmi.DisplayContrastProperty.Write(7);
            // While online, each applied edit goes straight to the instrument. The lower output
            // limit of 5 appears as 50 in register 110, and the contrast lands in the low byte of
            // word PRODUCT + 1.
            Assert.Equal((60f, 50f, (byte)7), (Register(134), Register(110), instrument.Image[2 * Mapping.PRODUCT + 3]));
            device.Online = false;

            // The writes below happen offline, so they change only the device's copy; register 40
            // still holding 100 proves nothing reached the instrument yet.
            int last = device.AlarmsCount;
            device.AnalogInput.FormattedValueHigherLimitProperty.Write(500);
            device.Alarms[last].AlarmThreshold1Property.Write(40);
            device.AnalogOutputs[1].FallbackValueProperty.Write(12);
            Assert.Equal(100f, Register(40));
            // With this direction, going online pushes the whole software configuration to the
            // instrument instead of reading it back.
            device.ConfigurationDirection = ZENRETIX_ModbusBasedDevice.ConfigDir.SOFTWARE_TO_DEVICE;
            device.Online = true;
            // The fallback value 12 is held tenfold, so word 109 must read 120.
            Assert.Equal((500f, 40f, (ushort)120), (Register(40), Register(Mapping.ALARMS + 11 * (last - 1) + 5), DrareNo.ModbusToolkit.BytesToUShort(instrument.Image, 2 * 109)));
            device.Online = false;
        }

        [Fact]
        public void AValueReadWhileItsEditorIsOpenShowsThereAndAWriteOfAnotherFieldLeavesIt()
        {
            ZENRETIX_XALIS_9000 device = Online("9200P2");
            ZENRETIX_AlarmRelay third = device.Alarms[3];
            var alarm = (ZENRETIX_AlarmRelayEditorUI)device.GetActivity(string.Format(ZENRETIX_AlarmRelayEditor.BASE_TITLE, 3)).ActivityUI;
            // The third alarm starts 11 * 2 registers after Mapping.ALARMS, and its threshold is
            // at offset 5.
            int threshold = Mapping.ALARMS + 11 * 2 + 5;
            instrument.SetFloat(threshold, 30);
            // Cycling offline and online makes the device read the configuration again, including
            // the threshold just set on the instrument.
            device.Online = false;
            device.Online = true;
            // The open editor's text box, found by the property's display name, must show the
            // freshly read 30.
            Assert.Equal(30m, decimal.Parse(Find<TextBox>(alarm, t => t.Name == third.AlarmThreshold1Property.DisplayName).Text));
            Edit(alarm, third.OnDelayProperty, "4");
            alarm.ApplyToAll();
            // Applying the on-delay edit must leave the threshold at 30, not overwrite it with an
            // older value.
            Assert.Equal((30f, 4m), (Register(threshold), third.OnDelayProperty.Value));
            device.Online = false;
        }

        [Theory, InlineData("CUBIX.V1"), InlineData("9200P2"), InlineData("3000P2")]
        public void PollingReadsTheLiveValuesOfEveryChannel(string model)
        {
            ZENRETIX_XALIS_9000 device = Online(model);
            ZENRETIX_XALIS_9000_AI input = device.AnalogInput;
            decimal first = input.MeasuredValueProperty.Value;
            ZENRETIX_AlarmRelay last = device.Alarms[device.AlarmsCount];
            // Polling continues until the last alarm is memorized, for at most 20 polls, so a slow
            // alarm fails the assertion below instead of hanging the test.
            for (int i = 0; i < 20 && !last.MemorizedAlarmState; i++)
                device.Poll();
            Assert.NotEqual(first, input.MeasuredValueProperty.Value);
            // The input values come straight from float registers 95, 0, 2 and 4 without scaling.
            Assert.Equal(((decimal)Register(95), (decimal)Register(0), (decimal)Register(2), (decimal)Register(4)),
                (input.MeasuredValueProperty.Value, input.FormattedValueProperty.Value, input.FormattedValueMinimumProperty.Value, input.FormattedValueMaximumProperty.Value));
            for (int o = 1; o <= device.AnalogOutputsCount; o++)
            {
                ZENRETIX_AnalogOutput output = device.AnalogOutputs[o];
                // Output values are held tenfold, and each output has a 2-register stride for its
                // value and a 4-register stride for its minimum and maximum. Output 2, for
                // example, reads 75, 91 and 93, each divided by 10.
                Assert.Equal(((decimal)Register(73 + 2 * (o - 1)) / 10, (decimal)Register(87 + 4 * (o - 1)) / 10, (decimal)Register(89 + 4 * (o - 1)) / 10),
                    (output.OutputValueProperty.Value, output.OutputValueMinimumProperty.Value, output.OutputValueMaximumProperty.Value));
            }
            // Byte 170 of the image holds one alarm-state bit per alarm; alarm a uses bit a - 1.
            byte states = instrument.Image[2 * 73 + 24];
            for (int a = 1; a <= device.AlarmsCount; a++)
                Assert.Equal((states & (1 << (a - 1))) != 0, device.Alarms[a].AlarmState);
            Assert.True(last.AlarmState && last.MemorizedAlarmState && last.RelayStateProperty.Value);
            // Clearing the memorized state must be written through, clearing the matching bit in
            // the next byte, 171.
            last.MemorizedAlarmState = false;
            Assert.Equal(0, instrument.Image[2 * 73 + 25] & (1 << (device.AlarmsCount - 1)));
            device.Online = false;
        }

        [Theory, InlineData("CUBIX.V1"), InlineData("9200P2"), InlineData("3000P2")]
        public void SupervisionResetsTheInputAndOutputMinMax(string model)
        {
            ZENRETIX_XALIS_9000 device = Online(model);
            // Four polls let the outputs move so each minimum is strictly below its maximum before
            // the reset.
            for (int i = 0; i < 4; i++)
                device.Poll();
            WithSupervision(device, ui =>
            {
                for (int o = 1; o <= device.AnalogOutputsCount; o++)
                {
                    int min = 87 + 4 * (o - 1);
                    Assert.True(Register(min) < Register(min + 2));
                    Click(ui, "resetOutput" + o + "Button");
                    // After a reset, an output's minimum and maximum both equal its current value.
                    Assert.Equal((Register(73 + 2 * (o - 1)), Register(73 + 2 * (o - 1))), (Register(min), Register(min + 2)));
                }
                Click(ui, "resetMinMaxButton");
                // The input reset sets registers 2 and 4 to the current formatted value in
                // register 0.
                Assert.Equal((Register(0), Register(0)), (Register(2), Register(4)));
            });
            device.Online = false;
        }

        [Theory, InlineData("CUBIX.V1"), InlineData("9200P2"), InlineData("3000P2")]
        public void SupervisionTaresTheInput(string model)
        {
            ZENRETIX_XALIS_9000 device = Online(model);
            device.Poll();
            WithSupervision(device, ui =>
            {
                // An extra message pump runs before the tare button is clicked.
                Application.DoEvents();
                Click(ui, "taring_button");
                // Taring writes the negated current formatted value to register 44, so the next
                // poll reads a formatted value equal to register 0.
                Assert.Equal(-(float)device.AnalogInput.FormattedValueProperty.Value, Register(44));
                device.Poll();
                Assert.Equal(Register(0), (float)device.AnalogInput.FormattedValueProperty.Value);
            });
            device.Online = false;
        }

        [Theory, InlineData("CUBIX.V1"), InlineData("9200P2"), InlineData("3000P2")]
        public void SupervisionChartsEveryChannelAndExports(string model)
        {
            ZENRETIX_XALIS_9000 device = Online(model);
            string dir = TempDir();
            WithSupervision(device, ui =>
            {
                // The first spinner with one decimal place is set to 0.1 before recording starts.
                Find<NumericUpDown>(ui, n => n.DecimalPlaces == 1).Value = 0.1m;
                ui.StartRecording();
                DrareNo.SETLINE2.Chart.ChartData measured = Find<DrareNo.SETLINE2.Chart.ChartView>(ui, v => true).ChartControl.Charts[0];
                // Polling and message pumping continue until the first chart holds three points,
                // for at most 100 rounds of 20 ms.
                for (int i = 0; i < 100 && measured.PointsCount < 3; i++)
                {
                    device.Poll();
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                ui.StopRecording();
                using (CsvReport report = new CsvReport())
                {
                    ui.Export(report);
                    string[] csv = File.ReadAllLines(report.ExportToFile(dir), Encoding.UTF8);
                    // Data rows are the CSV lines that begin with the recording start date in
                    // short date format; other lines, such as the identity lines, do not.
                    string[] rows = csv.Where(l => l.StartsWith(ui.Panel.StartTime.ToString("d"))).ToArray();
                    Assert.True(rows.Length >= 3);
                    // The second-to-last data row is taken as a complete sample.
                    string[] last = rows[rows.Length - 2].Split(';');
                    // Expected field count, excluding one: a 9200P2 with 4 alarms and 2 outputs
                    // gives 6 + 4 + 6 = 16, and a CUBIX gives 6 + 2 + 3 = 11.
                    Assert.Equal(6 + device.AlarmsCount + 3 * device.AnalogOutputsCount, last.Length - 1);
                    // Column 3 and column 5 + AlarmsCount, for example column 9 with 4 alarms,
                    // must carry the same value.
                    Assert.Equal(last[3], last[5 + device.AlarmsCount]);
                    Assert.Contains(csv, l => l.Contains(device.Identity.SerialNumberProperty.DisplayName + ";SB0042"));
                }
            });
            var caliber = device.AnalogOutputs[1].OutputCaliberProperty;   // reported once the page is closed
            // The caliber is toggled between 0 and 1, so the update always changes the value.
            caliber.Update(caliber.Value == 0 ? 1 : 0);
            Directory.Delete(dir, true);
            device.Online = false;
        }

        [Theory, InlineData("CUBIX.V1"), InlineData("9200P2"), InlineData("3000P2")]
        public void SettingsFileRestoresEverySetting(string model)
        {
            ZENRETIX_XALIS_9000 device = Online(model);
            // Offline, the Update calls below change only the device's in-memory settings, which
            // Export then writes to the file.
            device.Online = false;
            device.Alarms[4].HysteresisAmplitudeProperty.Update(3);
            device.Identity.CommentProperty.Update("line 4");
            string file = Path.GetTempFileName();
            device.Export(file);
            ZENRETIX_XALIS_9000 copy = New(model);
            // A freshly built device of the same class is filled only from the file, so every
            // matching setting must have come through Import.
            copy.Import(file);
            File.Delete(file);
            // More than 100 settings must match between the original and the imported copy.
            Assert.True(SameSettings(device, copy) > 100);
            Assert.Equal(("SB0042", 3m), (copy.SerialNumber, copy.Alarms[4].HysteresisAmplitudeProperty.Value));
        }

        [Fact]
        public void CubixUsbIsDetectedAndOfferedByItsConnectionPanelOnlyWhilePlugged()
        {
            JALNERIX_CUBIX cubix = new JALNERIX_CUBIX();
            Func<ComboBox> populate = () =>
            {
                ConfigurationPanel panel = cubix.GetConfigurationPanel(ZENRETIX_ConnectionSelectionPanel.TITLE);
                panel.Populate(cubix);
                ComboBox list = Find<ComboBox>(panel, c => true);
                if (list.Items.Count > 0)
                {
                    list.SelectedIndex = 0;
                    panel.Validate(cubix);
                }
                return list;
            };
            // The environment variable lists a simulated USB device whose last field, "cubix",
            // becomes its DeviceIdentifier.
            Environment.SetEnvironmentVariable("LIBUSB_SIMULATED_DEVICES", "2824:0601:CUBIX V1:cubix");
            var exceptions = new List<Exception>();
            // Detection problems are collected in the list rather than thrown, so an empty list
            // shows detection ran cleanly.
            new JALNERIX_AutoDetect().AutoDetect1Helper(exceptions);
            Assert.Equal("cubix", ((InteractiveStream)Assert.Single(DeviceRegistry.FindDevicesOfType(typeof(JALNERIX_CUBIX_Usb), true))).DeviceIdentifier);
            Assert.Empty(exceptions);
            // Populating the panel while the device is plugged offers exactly one entry ending
            // with its identifier; selecting and validating it sets cubix.Connection.
            Assert.EndsWith("(cubix)", (string)Assert.Single(populate().Items));
            Assert.Equal("cubix", Assert.IsType<JALNERIX_CUBIX_Usb>(cubix.Connection).DeviceIdentifier);
            // Clearing the variable and the registry unplugs the device, and resetting Connection
            // keeps the panel from listing the old one.
            Environment.SetEnvironmentVariable("LIBUSB_SIMULATED_DEVICES", "");
            DeviceRegistry.UnregisterAll();
            cubix.Connection = null;
            Assert.Empty(populate().Items);
            cubix.Dispose();
        }

        [Fact]
        public void TheConnectionPickedOnEitherTabOfTheConfigureDialogStands()
        {
            Start("9200P2");
            // The client must be registered for either dialog tab to list it.
            DeviceRegistry.Register(tcp);
            var device = new ZENRETIX_XALIS_9000();
            Action<Form, string, TcpClient> pick = (dialog, tab, client) =>
            {
                ComboBox list = Find<ComboBox>(Find<TabPage>(dialog, p => p.Text == tab), c => true);
                // Entries are matched by the client's DeviceIdentifier appearing in their text.
                list.SelectedIndex = list.Items.Cast<string>().ToList().FindIndex(s => s.Contains(client.DeviceIdentifier));
            };
            foreach (string tab in new[] { ZENRETIX_ModbusPanel.TITLE, ZENRETIX_ConnectionSelectionPanel.TITLE })
            {
                // Resetting the connection before each pass proves that the tab picked on that
                // pass sets it.
                device.Connection = null;
                using (var dialog = new ConfigureDeviceDialog(device))
                {
                    dialog.Show();
                    pick(dialog, tab, tcp);
                    Find<Button>(dialog, b => b.Text == "OK").PerformClick();
                }
                Assert.Same(tcp, device.Connection);
            }
            // Another one applied, then set back before OK.
            var other = new TcpClient { DeviceIdentifier = "localhost:1" };
            DeviceRegistry.Register(other);
            using (var dialog = new ConfigureDeviceDialog(device))
            {
                dialog.Show();
                pick(dialog, ZENRETIX_ModbusPanel.TITLE, other);
                // Apply must assign the other client immediately, before the dialog closes.
                Find<Button>(dialog, b => b.Text == "Apply").PerformClick();
                Assert.Same(other, device.Connection);
                pick(dialog, ZENRETIX_ModbusPanel.TITLE, tcp);
                // The selection made before OK must replace the one already applied.
                Find<Button>(dialog, b => b.Text == "OK").PerformClick();
            }
            Assert.Same(tcp, device.Connection);
            device.Online = true;
            Assert.True(tcp.Online);
            device.Online = false;
        }

        [Fact]
        public void AnotherModelOrAWriteToTheIdentityIsRefused()
        {
            // The instrument answers as a 3000P2, so both the XALIS 9000 and the CUBIX classes
            // must refuse it.
            Start("3000P2");
            foreach (ZENRETIX_XALIS_9000 device in new[] { new ZENRETIX_XALIS_9000(), new JALNERIX_CUBIX() })
            {
                device.Connection = tcp;
                Assert.Equal(TRANSLATIONS.Trad.GetString("IXL_MODEL_MISMATCH"), Assert.Throws<UnsupportedDeviceException>(() => device.Online = true).Message);
                // A refused connection leaves both the device and the client offline, and the
                // serial number stays empty.
                Assert.False(device.Online || tcp.Online);
                Assert.Equal("", device.SerialNumber);
            }
            ZENRETIX_XALIS_1000 xalis = new ZENRETIX_XALIS_1000 { Connection = tcp };
            xalis.Online = true;
            // Even the matching model must refuse a raw write into the identity block, and the
            // instrument's word there must keep its value of 42.
            Assert.Throws<UnsupportedFeatureException>(() => xalis.Mapping.WriteOneWord(1, Mapping.IDENTITY + 2));
            Assert.Equal(42, DrareNo.ModbusToolkit.BytesToUShort(instrument.Image, 2 * Mapping.IDENTITY + 2));
            xalis.Online = false;
        }
    }
}
