/*
 * Drives the SETLINE2 tools (ModbusMaster, LcdStream, StreamSink, CalibrationUtility and
 * DocBrowser) against a Stubs.Instrument. The constructor starts the instrument, Dispose stops it,
 * and the tools reach it through a TcpClient device. Tests seed or read instrument.Image directly,
 * two bytes per register, and then operate each tool through its UI controls or public methods.
 * Show hosts a tool's UI in a visible form. Until pumps Windows messages while polling, so that UI
 * updates are processed. RoundTrip saves an activity to XML and loads it into a new instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DrareNo;
using DrareNo.SETLINE2;
using Xunit;
using TcpClient = DrareNo.SETLINE2.Devices.TcpClient;

namespace Tests
{
    /// <summary>
    /// The Modbus tools against the instrument stand-in, reached by a TcpClient stream.
    /// </summary>
    public class ToolsTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new ToolsTests for each test, so every test gets its own instrument and
        /// connection.
        /// </summary>
        readonly Stubs.Instrument instrument = new Stubs.Instrument();
        readonly TcpClient stream;

        public ToolsTests()
        {
            instrument.Start(0);
            // The port is read back from the instrument after Start(0).
            stream = new TcpClient { DeviceIdentifier = "127.0.0.1:" + instrument.Port, ReadTimeout = 2000, DisplayName = "instrument" };
        }

        public void Dispose()
        {
            instrument.Stop();
        }

        static Form Show(Control ui)
        {
            var form = new Form { Size = new System.Drawing.Size(1000, 600) };
            ui.Dock = DockStyle.Fill;
            form.Controls.Add(ui);
            form.Show();
            return form;
        }

        static void Until(Func<bool> done)
        {
            // DoEvents processes pending UI messages between polls. The limit is the same 500 × 10
            // ms as elsewhere.
            for (int i = 0; i < 500 && !done(); i++) { Application.DoEvents(); Thread.Sleep(10); }
            Assert.True(done());
        }

        static T RoundTrip<T>(T activity, string file) where T : Activity, new()
        {
            using (var output = new StreamWriter(file))
                activity.ActivityToXML(file, output);
            var again = new T();
            using (XmlReader input = XmlReader.Create(file))
            {
                // The reader is moved to the first activity element, and only that subtree is
                // passed to ActivityFromXML.
                input.ReadToFollowing("activity");
                again.ActivityFromXML(file, input.ReadSubtree());
            }
            return again;
        }

        [Fact]
        public void ModbusMasterRawRequestReturnsTheRegistersInHex()
        {
            // Registers 16 and 17 sit at byte offsets 32 and 34.
            ModbusToolkit.UShortToBytes(0x1234, instrument.Image, 2 * 16);
            ModbusToolkit.UShortToBytes(0xABCD, instrument.Image, 2 * 17);
            var master = new ModbusMaster { Connection = stream };
            var ui = (ModbusMasterUI)master.ActivityUI;
            // The request reads two registers from register 0x0010. The reply is function 03, byte
            // count 04, then both register values.
            ui.requestBox.Text = "03 00 10 00 02";
            ui.execute();
            Assert.Equal("03041234ABCD", ui.replyBox.Text);
            // execute opens the connection for the request and leaves it offline afterwards.
            Assert.False(stream.Online);
        }

        [Fact]
        public void ModbusMasterShowsAnUnknownFunctionAsTheModbusExceptionItRaises()
        {
            var master = new ModbusMaster { Connection = stream };
            var ui = (ModbusMasterUI)master.ActivityUI;
            var errors = new List<string>();
            master.Console.ExceptionSet += errors.Add;
            ui.requestBox.Text = "41 00 00";
            ui.execute();
            // The exception reply is the function code with its high bit set (0x41 | 0x80 = C1),
            // followed by code 01.
            Assert.Equal("C101", ui.replyBox.Text);
            Assert.Equal(new[] { "Modbus exception 01 (ILLEGAL FUNCTION) to function 41" }, errors);
            master.Connection = new TcpClient { DeviceIdentifier = "127.0.0.1:" + CoreTests.FreePort() };
            master.Wk6000_input_calibration(0, 230, 5);   // nothing answers: the calibration failed
            Assert.Equal(2, errors.Count);
        }

        [Fact]
        public void ModbusMasterReadsBackTheFloatsItWrote()
        {
            var master = new ModbusMaster { Connection = stream };
            // The Guid from GoOnline is the token that GoOffline needs. It keeps the connection
            // open across both calls.
            Guid online = stream.GoOnline();
            master.WriteFloats(480, 1.5f, -2.25f, 230f);
            float[] read = master.ReadFloats(480, 3);
            stream.GoOffline(online);
            Assert.Equal(new[] { 1.5f, -2.25f, 230f }, read);
        }

        [Fact]
        public void ModbusMasterPollsFromStartUntilStopEndsItCleanly()
        {
            var master = new ModbusMaster { Connection = stream };
            var ui = (ModbusMasterUI)master.ActivityUI;
            using (Show(ui))
            {
                ui.requestBox.Text = "03 00 10 00 01";
                ui.interframeUpDown.Value = 10;
                int replies = 0;
                // Only replies showing register 16 as zero are counted as completed polls.
                ui.replyBox.TextChanged += (s, e) => { if (ui.replyBox.Text == "03020000") replies++; };
                master.StartMaster();
                // The checkbox shows that polling is running.
                Until(() => replies >= 3 && ui.startStopCheckBox.Checked);
                master.StopMaster();
                Until(() => !ui.startStopCheckBox.Checked);
                Assert.True(master.IsActivitySafeToClose); // the thread has ended
                Assert.False(stream.Online);
            }
        }

        [Fact]
        public void ModbusMasterCalibrationCommandReachesTheInstrumentAndItsReplyIsShown()
        {
            var master = new ModbusMaster { Connection = stream };
            var shown = new List<string>();
            master.Console.DebugAdded += shown.Add;
            master.ResetLineEEPROM();
            // ResetLineEEPROM writes a float and two values at byte 2000, which is register 1000
            // onward.
            Assert.Equal((0f, 36, 0xFFFF), (ModbusToolkit.BytesToFloat(instrument.Image, 2000),
                ModbusToolkit.BytesToUShort(instrument.Image, 2004), ModbusToolkit.BytesToUShort(instrument.Image, 2006)));
            // The console shows the request after ">>" and the reply after " : ".
            Assert.StartsWith(">> FF1E0000000024FFFF", shown[0]);
            Assert.StartsWith(" : FF1E02FFFF", shown[1]);
        }

        [Fact]
        public void LcdStreamDrawsTheInstrumentScreenAndSendsKeys()
        {
            // Each row is padded with dots to 39 characters. The rows are stored back to back from
            // register 0x2711.
            string[] rows = Enumerable.Range(1, 5).Select(r => ("Row " + r + " of the instrument screen").PadRight(39, '.')).ToArray();
            instrument.Image[2 * 0x2710 + 1] = 1; // backlight
            Encoding.ASCII.GetBytes(string.Concat(rows)).CopyTo(instrument.Image, 2 * 0x2711);
            var lcd = new LcdStream { Connection = new TcpClient { DeviceIdentifier = "127.0.0.1:" + CoreTests.FreePort() } };
            var ui = (LcdStreamUI)lcd.ActivityUI;
            var errors = new List<string>();
            lcd.Console.ExceptionSet += errors.Add;
            using (Show(ui))
            {
                lcd.Start();      // nothing answers: the start fails, says so, and it can be started again
                // The private worker thread ending shows that the failed start has cleaned up, so
                // Start can be called again.
                Until(() => !ScriptTests.Field<Thread>(lcd, "_sinkThread_").IsAlive);
                Assert.Single(errors);
                lcd.Connection = stream;
                lcd.Start();
                Until(() => ui.LCD.RowText(4) == rows[4]);
                Assert.Equal(rows, Enumerable.Range(0, 5).Select(ui.LCD.RowText));
                Assert.True(ui.LCD.Backlight);
                lcd.Up();
                // The Up key shows up as 0x1E at byte 308 of the image.
                Until(() => instrument.Image[2464 / 8] == 0x1E);
                lcd.Stop();
                Until(() => !ui.startStopCheckBox.Checked);
                Assert.False(stream.Online);
            }
        }

        [Fact]
        public void StreamSinkShowsWhatThePeerSendsAsHexLines()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var sink = new StreamSink { Connection = new TcpClient { DeviceIdentifier = "127.0.0.1:" + CoreTests.FreePort() } };
            var lines = new List<string>();
            sink.Console.DebugAdded += s => { lock (lines) lines.Add(s); };
            var errors = new List<string>();
            sink.Console.ExceptionSet += errors.Add;
            using (Show(sink.ActivityUI))
            {
                sink.Start();     // nothing answers: the start fails, says so, and it can be started again
                Until(() => !ScriptTests.Field<Thread>(sink, "_sinkThread_").IsAlive);
                Assert.Single(errors);
                // The short read timeout makes reads time out while the peer stays quiet.
                sink.Connection = new TcpClient { DeviceIdentifier = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port, ReadTimeout = 200 };
                sink.Start();
                Until(() => listener.Pending());
                using (Socket peer = listener.AcceptSocket())
                {
                    Thread.Sleep(500); // a quiet peer: the reads time out meanwhile
                    peer.Send(new byte[] { 1, 2, 0xAB });
                    // Received bytes are shown as one "0x" hex line.
                    Until(() => { lock (lines) return lines.Contains("0x0102AB"); });
                    sink.Stop();
                }
            }
            Assert.False(sink.Connection.Online);
            listener.Stop();
        }

        [Fact]
        public void CalibrationRowShowsTheFloatReadBack()
        {
            // The float 3.25 sits at register 1010, which the row's last cell names.
            ModbusToolkit.FloatToBytes(3.25f, instrument.Image, 2 * 1010);
            var calibration = new CalibrationUtility { Connection = stream };
            var ui = (CalibrationUtilityUI)calibration.ActivityUI;
            DataGridViewRow row = ui.grid.Rows[ui.grid.Rows.Add("Gain", "7001", "2", "5", "1010")];
            ui.ExecuteRow(row);
            Assert.Equal("3.25", row.Cells["result"].Value);
            // The row's command value and its two numbers land at bytes 2000 (float), 2004 and
            // 2006.
            Assert.Equal((7001f, 2, 5), (ModbusToolkit.BytesToFloat(instrument.Image, 2000),
                ModbusToolkit.BytesToUShort(instrument.Image, 2004), ModbusToolkit.BytesToUShort(instrument.Image, 2006)));
        }

        [Fact]
        public void CalibrationGridAndConnectionSurviveSaving()
        {
            // Registering the device lets the loaded copy find it again by its identifier, which
            // Assert.Same checks.
            DeviceRegistry.Register(stream);
            var calibration = new CalibrationUtility { Connection = stream };
            var grid = ((CalibrationUtilityUI)calibration.ActivityUI).grid;
            grid.Rows.Add("Zero <1>", "7001", "0", "0", "");
            grid.Rows.Add("Gain", "7001", "1", "65535", "1002");
            string file = Path.GetTempFileName();
            var again = RoundTrip(calibration, file);
            DeviceRegistry.Unregister(stream);
            File.Delete(file);
            Assert.Same(stream, again.Connection);
            // The new-row placeholder is skipped, the first five cells of each row are compared,
            // and null becomes an empty string.
            Func<DataGridView, string[][]> cells = g => g.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => r.Cells.Cast<DataGridViewCell>().Take(5).Select(c => (string)c.Value ?? "").ToArray()).ToArray();
            Assert.Equal(cells(grid), cells(((CalibrationUtilityUI)again.ActivityUI).grid));
        }

        [Fact]
        public void DocBrowserTitleIsTheFileNameAndSurvivesSaving()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string pdf = Path.Combine(dir, "manual.pdf");
            File.WriteAllText(pdf, "%PDF-1.4");
            var doc = new DocBrowser(pdf);
            // The title and the label show the file name, while ActivityContext keeps the full
            // path.
            Assert.Equal(("manual.pdf", "manual.pdf", pdf), (doc.InstanceTitle, ((DocBrowserUI)doc.ActivityUI).nameLabel.Text, doc.ActivityContext));
            var again = RoundTrip(doc, Path.Combine(dir, "workspace.xml"));
            Assert.Equal(("manual.pdf", pdf), (again.InstanceTitle, again.ActivityContext));
            Directory.Delete(dir, true);
        }
    }
}
