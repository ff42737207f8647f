/*
 * Exercises the device and console classes end to end. TCP clients and servers talk over loopback
 * sockets, a telnet client runs against a peer thread that writes raw bytes, a CAN dispatcher gets
 * injected frames, and a script console has its dialogs answered by an event handler. Settings
 * round trips Export to a temp file and Import into a fresh instance. XML round trips write with
 * ToXML or ActivityToXML, place a reader on the element, read it back and, for devices, call
 * FinalizeXML. Other facts check state levels, polling, interactive property events and the
 * activity UIs. FreePort, OnlineServer and ClientOf are shared setup helpers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using Xunit;
using TcpClient = DrareNo.SETLINE2.Devices.TcpClient;
using SerialPort = DrareNo.SETLINE2.Devices.SerialPort;

namespace Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Binding to port 0 lets the system choose a free port. Stopping the listener at once
        /// leaves a port where nothing listens, which the connection-refused test relies on.
        /// </summary>
        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// The server keeps its default port, which callers read back through server.Port.
        /// </summary>
        static TcpServer OnlineServer()
        {
            var server = new TcpServer();
            server.Online = true;
            return server;
        }

        static TcpClient ClientOf(int port)
        {
            // The read timeout bounds blocking reads, so a missing reply fails the test instead of
            // hanging it.
            return new TcpClient { DeviceIdentifier = "127.0.0.1:" + port, ReadTimeout = 2000 };
        }

        /// <summary>
        /// Exposes the protected Push so frames can be injected without a bus. Feed returns Push's
        /// result, which is expected to be true both for a frame a mailbox filters in and for one
        /// only the default mailbox takes.
        /// </summary>
        class FeedDispatcher : CanDispatcher
        {
            public bool Feed(uint id, params byte[] data) { return Push(id, data); }
        }

        [Fact]
        public void SettingsFileRoundTripsATcpClient()
        {
            string file = Path.GetTempFileName();
            var a = new TcpClient { DeviceIdentifier = "127.0.0.1:5020", ReadTimeout = 250, WriteTimeout = 750, PollingEnabled = false, Alias = "plc" };
            a.Export(file);
            // Read as UTF-16 text, the export must open with the XML declaration followed directly
            // by the device element. Its type attribute joins a category and a type name with a
            // bar.
            Assert.StartsWith("<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?>" + Environment.NewLine + "<device type=\"Generic|TCP/IP client\"",
                File.ReadAllText(file, Encoding.Unicode));
            var b = new TcpClient();
            b.Import(file);
            // The timeouts, the disabled polling and the alias come back along with the address.
            Assert.Equal(("127.0.0.1:5020", 250, 750, false, "plc"), (b.DeviceIdentifier, b.ReadTimeout, b.WriteTimeout, b.PollingEnabled, b.Alias));
            File.Delete(file);
        }

        [Fact]
        public void TcpClientCarriesBytesBothWaysThenCloses()
        {
            TcpServer server = OnlineServer();
            TcpClient client = ClientOf(server.Port);
            client.Online = true;
            // Accept returns the server side of the connection as another TcpClient, so both ends
            // use the same SendBytes and RecvBytes calls.
            TcpClient peer = server.Accept();
            Assert.True(client.SendBytes(1, 2, 3, 4));
            // RecvBytes(4) asks for exactly four bytes. The client's parameterless call below is
            // expected to return just the two bytes the peer sent.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, peer.RecvBytes(4));
            peer.SendBytes(9, 8);
            Assert.Equal(new byte[] { 9, 8 }, client.RecvBytes());
            client.Online = false;
            // Once the client goes offline, the peer's read returns null rather than throwing.
            Assert.Null(peer.RecvBytes());
            server.Online = false;
        }

        [Fact]
        public void TcpServerAcceptsEachConnectionAndForgetsClientsGoingOffline()
        {
            TcpServer server = OnlineServer();
            TcpClient c1 = ClientOf(server.Port), c2 = ClientOf(server.Port);
            c1.Online = true;
            c2.Online = true;
            TcpClient p1 = server.Accept(), p2 = server.Accept();
            Assert.True(p1.Online && p2.Online);
            Assert.NotEqual(p1.DeviceIdentifier, p2.DeviceIdentifier);
            // The private list is read by reflection, and the same list object is checked again
            // after p1 goes offline. This shows that offline clients are removed from it in place.
            var list = (List<TcpClient>)typeof(TcpServer).GetField("activeClients", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            Assert.Equal(new[] { p1, p2 }, list);
            p1.Online = false;
            Assert.Equal(new[] { p2 }, list);
            server.Online = false;
            Assert.Equal(IOStateLevels.NORMAL, server.State); // its clients and its socket closed
            c1.Online = c2.Online = false;
        }

        [Fact]
        public void OnlineWhereNothingListensStaysOfflineInErrorAndARetryReconnects()
        {
            int port = FreePort();
            TcpClient client = ClientOf(port);
            // Connecting where nothing listens throws out of the Online setter. The device then
            // stays offline in ERROR, and the socket's message is kept in LastError.
            Assert.ThrowsAny<SocketException>(() => client.Online = true);
            Assert.False(client.Online);
            Assert.Equal(IOStateLevels.ERROR, client.State);
            Assert.Contains("refused", client.LastError, StringComparison.OrdinalIgnoreCase);

            var server = new TcpServer();
            // Once a server listens on that port, the same client instance can go online again,
            // and its state returns from ERROR to NORMAL.
            server.ServerPortProperty.Update(port);
            server.Online = true;
            client.Online = true;
            Assert.Equal(IOStateLevels.NORMAL, client.State);
            client.Online = false;
            server.Online = false;
        }

        [Fact]
        public void TelnetClientNegotiatesOptionsAndReadsLines()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var peer = new Thread(() =>
            {
                using (Socket s = listener.AcceptSocket())
                {
                    s.Send(new byte[] { 255, 252, 1, 255, 251, 3 }); // IAC WONT ECHO, IAC WILL SUPPRESS-GO-AHEAD
                    s.Send(Encoding.ASCII.GetBytes("login ok\r\nnoise\r\nREADY 42\r\n"));
                    s.Send(new byte[] { 255, 253, 24 }); // IAC DO TERMINAL-TYPE: not supported, ignored
                    s.Send(Encoding.ASCII.GetBytes("a\rb\r\n")); // a lone CR ends a line too
                    // Blocks until the client sends a byte or closes, which keeps the socket open
                    // while the client reads. The client going offline ends this Receive and lets
                    // the thread finish.
                    s.Receive(new byte[1]);
                }
            });
            peer.Start();
            var telnet = new TelnetClient { DeviceIdentifier = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port };
            telnet.Online = true;
            // The option bytes arrive before the text, so ReadLine must drop them to return just
            // "login ok".
            Assert.Equal("login ok", telnet.ReadLine());
            // Lines that match no pattern, such as "noise", are skipped. The Match of the first
            // pattern hit is returned, so group 1 holds 42.
            Assert.Equal("42", telnet.WaitForAnyLineAmong(@"^BUSY$", @"^READY (\d+)$").Groups[1].Value);
            // The negotiated options end up in properties: echo off and the go-ahead flag on.
            Assert.False(telnet.EchoEnabledProperty.Value);
            Assert.True(telnet.GoAheadEnabledProperty.Value);
            Assert.Equal(new[] { "a", "b" }, new[] { telnet.ReadLine(), telnet.ReadLine() });
            telnet.Online = false;
            // The join with a time limit confirms that the peer saw the connection close.
            Assert.True(peer.Join(5000));
            listener.Stop();
        }

        [Fact]
        public void SerialPortSettingsRoundTripAndAMissingPortFailsWithAStateMessage()
        {
            string file = Path.GetTempFileName();
            // The device path names a port that does not exist, so going online later must fail.
            var a = new SerialPort { DeviceIdentifier = "/dev/ttyNOPE", BaudRate = 19200, Parity = Parity.Even, StopBits = StopBits.Two, DataBits = 7, RTS = true, ReadTimeout = 300, PollingEnabled = true };
            a.Export(file);
            var b = new SerialPort();
            b.Import(file);
            // DTR was never set on the exported device and reads back false.
            Assert.Equal(("/dev/ttyNOPE", 19200, Parity.Even, StopBits.Two, 7, true, false, 300, true),
                (b.DeviceIdentifier, b.BaudRate, b.Parity, b.StopBits, b.DataBits, b.RTS, b.DTR, b.ReadTimeout, b.PollingEnabled));
            // Any exception type is accepted; the checks that follow want the device offline in
            // ERROR with a non-empty state message.
            Assert.ThrowsAny<Exception>(() => b.Online = true);
            Assert.False(b.Online);
            Assert.Equal(IOStateLevels.ERROR, b.State);
            Assert.NotEmpty(b.StateProperty.StateString.Trim());
            File.Delete(file);
        }

        [Fact]
        public void CanDispatcherFiltersMailboxesRecordsFramesAndFindsItsStreamAgain()
        {
            var can = new FeedDispatcher();
            // Read as mask and identifier, 0x125 matches because both it and 0x123 give 0x120
            // under the mask. 0x200 gives 0x200 and falls to the default mailbox.
            CanDispatcher.Mailbox box = can.CreateMailbox(0x7F0, 0x123);
            Assert.True(can.Feed(0x125, 1));
            Assert.True(can.Feed(0x200, 2)); // taken by the default mailbox
            Assert.Equal(0x125u, box.Pull(100).Identifier);
            // The mailbox held one frame, so a second Pull waits out its timeout and returns null.
            Assert.Null(box.Pull(50));
            // Both injected frames are logged in RxData, whichever mailbox took them.
            Assert.Equal(2, can.RxData.Rows.Count);
            can.Send(0x321, new byte[] { 0xAB, 1 });
            // A sent frame is logged with its identifier as hex without a prefix and its data
            // bytes as concatenated two-digit uppercase hex.
            Assert.Equal(new object[] { "321", "AB01" }, new[] { can.TxData.Rows[0]["ID"], can.TxData.Rows[0]["Data"] });

            string file = Path.GetTempFileName();
            var stream = new TcpClient { DisplayName = "bus stream" };
            // The stream is registered so the reimported dispatcher can look it up; after Import
            // and FinalizeXML, the very same instance must be its connection.
            DeviceRegistry.Register(stream);
            can.Connection = stream;
            can.Export(file);
            var again = new CanDispatcher();
            again.Import(file);
            again.FinalizeXML();
            Assert.Same(stream, again.Connection);
            // Unregistering keeps this stream out of the registry for the tests that follow.
            DeviceRegistry.Unregister(stream);
            File.Delete(file);
        }

        [Fact]
        public void ScriptConsoleDialogsReturnTheAnswerAndEventsReachListeners()
        {
            var console = new ScriptConsole();
            var asked = new List<string>();
            // Each dialog is answered the way a UI would answer it, and a null answer callback
            // marks the dialog closing. The reply is a fixed text when an input mask is present;
            // otherwise it is the second button's label or, without one, the first.
            console.DialogUpdated += (answer, text, picture, b1, b2, b3, b4, mask) =>
            {
                if (answer == null) return; // the dialog closes
                asked.Add(string.Join("|", text, b1, b2, b3, b4, mask ?? "no input"));
                string reply = mask != null ? "Bob" : b2 ?? b1;
                // Because the reply comes from another task, the console call must accept an
                // answer arriving off its own thread.
                Task.Run(() => answer(reply));
            };
            Assert.Equal("OK", console.Instruct("Plug the probe"));
            Assert.Equal("Bob", console.AskInput("Name?"));
            Assert.Equal("No", console.AskYesNo("Again?"));
            // Instruct offers OK and Cancel without input, and AskYesNo offers Yes, No and Cancel.
            // AskInput shows only Cancel with an empty, non-null mask, which is what triggers the
            // typed reply.
            Assert.Equal(new[] { "Plug the probe|OK|||Cancel|no input", "Name?||||Cancel|", "Again?|Yes|No||Cancel|no input" }, asked);

            var heard = new List<string>();
            console.StatusChanged += s => heard.Add("status " + s);
            console.CommentChanged += s => heard.Add("comment " + s);
            console.EtcUpdated += ts => heard.Add("etc " + ts);
            console.Status = "Step 1";
            console.Comment = "file://a b.png";
            console.EstimatedTimeToCompletion = 90;
            // Setting Comment raises CommentChanged twice: first with an empty text, then with the
            // link, whose space is encoded as a plus.
            Assert.Equal(new[] { "status Step 1", "comment ", "comment file://a+b.png", "etc 90" }, heard);
        }

        [Fact]
        public void StateLevelsKeepTheirCallersMeaning()
        {
            var console = new ScriptConsole();
            InteractiveObjectState state = console.StateProperty;
            state.Set(IOStateLevels.ACTIVE, IOStateKeys.RUNNING, "script running");
            // The RUNNING key at level ACTIVE maps to the console's own Running level.
            Assert.Equal((IOStateLevels.ACTIVE, ScriptConsole.IOStateLevels.Running), (state.State, console.State));
            // The caller-side levels map onto the shared ones: Warning becomes WARNING, Critical
            // becomes ERROR and READY becomes NORMAL.
            state.Set(IOStateLevels.Warning, "battery", "low battery");
            Assert.Equal((IOStateLevels.WARNING, "low battery"), (state.State, state.StateString.Trim()));
            // Resetting the battery key drops its entry, so the level and text fall back to the
            // RUNNING entry.
            state.Reset("battery");
            Assert.Equal((IOStateLevels.ACTIVE, "script running"), (state.State, state.StateString.Trim()));
            state.Set(IOStateLevels.Critical, IOStateKeys.SCRIPT_RUNNING, "boom");
            Assert.Equal((IOStateLevels.ERROR, ScriptConsole.IOStateLevels.Error), (state.State, console.State));
            state.Set(IOStateLevels.READY, IOStateKeys.RUNNING, "Ready");
            // RUNNING is still present though its level is now NORMAL, so Has reports the key
            // regardless of its level.
            Assert.Equal((IOStateLevels.NORMAL, ScriptConsole.IOStateLevels.Ready, true), (state.State, console.State, state.Has(IOStateKeys.RUNNING)));
        }

        [Fact]
        public void NullDeviceIsCreatedTransparent()
        {
            var device = new NullDevice();
            // A new NullDevice starts TRANSPARENT, has its type name as state text and provides an
            // Icon picture.
            Assert.Equal(IOStateLevels.TRANSPARENT, device.State);
            Assert.Equal("NullDevice", device.StateProperty.StateString.Trim());
            Assert.NotNull(device.GetPicture("Icon"));
        }

        [Fact]
        public void ToXmlThenFromXmlRestoresADeviceAndAnActivity()
        {
            var server = new TcpServer { DisplayName = "srv", Alias = "a1", PollingEnabled = true };
            server.ServerPortProperty.Update(4567);
            var text = new MemoryStream();
            var output = new StreamWriter(text);
            server.ToXML("workspace.xml", output);
            output.Flush();
            text.Position = 0;
            XmlReader input = XmlReader.Create(text);
            // The reader is placed on the device element before FromXML reads it.
            input.ReadToFollowing("device");
            var back = new TcpServer();
            back.FromXML("workspace.xml", input);
            back.FinalizeXML();
            // The port property holds a decimal, hence 4567m.
            Assert.Equal(("srv", "a1", 4567m, true), (back.DisplayName, back.Alias, back.ServerPortProperty.Value, back.PollingEnabled));
            // Looking a property up by name returns the same object as DisplayNameProperty.
            Assert.Same(back.DisplayNameProperty, back.GetProperty("Object.Name"));

            var console = new ScriptConsole();
            Activity activity = console.GetActivity("script_console");
            // The quotes in the title check that escaping survives the round trip.
            activity.InstanceTitle = "Bench \"A\"";
            text = new MemoryStream();
            output = new StreamWriter(text);
            activity.ActivityToXML("workspace.xml", output);
            output.Flush();
            text.Position = 0;
            input = XmlReader.Create(text);
            input.ReadToFollowing("activity");
            Assert.Equal("script_console", input.GetAttribute("name"));
            var reloaded = new ScriptConsoleActivity(console);
            int renamed = 0;
            reloaded.TitleChanged += (s, e) => renamed++;
            // ActivityFromXML gets a subtree reader that starts at the activity element, and
            // TitleChanged must fire exactly once for the restored title.
            reloaded.ActivityFromXML("workspace.xml", input.ReadSubtree());
            Assert.Equal(("Bench \"A\"", 1), (reloaded.InstanceTitle, renamed));
        }

        [Fact]
        public void PollingRunsWhileEnabledAndStopsWhenDisabled()
        {
            var device = new NullDevice();
            int polls = 0;
            // Polls are counted with Interlocked because the handler may run off the test thread.
            device.PollPerformed += (s, e) => Interlocked.Increment(ref polls);
            device.PollingEnabled = true;
            device.Online = true;
            // With polling enabled and the device online, at least two polls within five seconds
            // show that polling repeats.
            Assert.True(SpinWait.SpinUntil(() => polls >= 2, 5000));
            device.PollingEnabled = false;
            int stopped = polls;
            // After polling is disabled, 600 ms without a new poll shows that it stopped. A direct
            // Poll call below still raises PollPerformed exactly once.
            Thread.Sleep(600);
            Assert.Equal(stopped, polls);
            device.Poll();
            Assert.Equal(stopped + 1, polls);
            device.Online = false;
        }

        [Fact]
        public void PropertiesNotifyOnlyOnChangeAndAFailedCommandIsUndone()
        {
            var device = new NullDevice();
            var p = new InteractiveBoolean(device, "Switch", false, false);
            var raised = new List<string>();
            p.PropertyUpdated += (s, e) => raised.Add("updated");
            p.PropertyWritten += (s, e) => raised.Add("written");
            p.PropertyChanged += (s, e) => raised.Add("changed");
            p.Update(false);
            p.Update(true);
            p.Write(true);
            p.Write(false);
            // Changed appears twice, once for each call that alters the value: Update(true) and
            // Write(false). Passing the value the property already holds raises no changed event.
            Assert.Equal(new[] { "updated", "changed", "written", "changed" }, raised);

            // A throwing PropertyWritten handler makes Write fail. The exception propagates, the
            // value stays false, and the device enters ERROR with the exception's message as its
            // state text.
            p.PropertyWritten += (s, e) => { throw new IOException("no answer"); };
            Assert.Throws<IOException>(() => p.Write(true));
            Assert.Equal((false, IOStateLevels.ERROR, "no answer"), (p.Value, device.State, device.StateProperty.StateString.Trim()));
            // Disposing a second time must not throw.
            p.Dispose();
            p.Dispose();

            // The last argument is the index that Reset returns to, as the B expected after Reset
            // shows.
            var list = new InteractiveList(device, "Model", false, new[] { "A", "B" }, 1);
            list.Update("0");
            Assert.Equal(("A", 0), (list.Value, list.Index));
            // A string index of "-1" throws, while the integer overload accepts -1 and clears the
            // selection to null.
            Assert.Throws<IndexOutOfRangeException>(() => list.Update("-1"));
            list.Update(-1);
            Assert.Equal((null, -1), (list.Value, list.Index));
            list.Reset();
            Assert.Equal("B", list.Value);

            var table = new InteractiveTable(device, "Segments", false, new decimal[] { 1, 2 }, new decimal[] { 10, 20 });
            // SetYSilently changes point 1's Y to 50 and returns true. Reset restores the initial
            // 20, and YMax follows back to 20.
            Assert.True(table.SetYSilently(1, 50));
            table.Reset();
            Assert.Equal((20m, 20m), (table.GetY(1), table.YMax));
        }

        /// <summary>
        /// Yields the control and then every descendant, depth first with each parent before its
        /// children.
        /// </summary>
        static IEnumerable<Control> All(Control c)
        {
            return new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(All));
        }

        [Fact]
        public void ConsoleAndDispatcherActivitiesShowTheirDevicesData()
        {
            var console = new ScriptConsole();
            var can = new CanDispatcher();
            can.Send(0x321, new byte[] { 7 });
            using (var form = new Form())
            {
                foreach (Activity a in new[] { console.GetActivity("script_console"), can.GetActivity("can_dispatcher") })
                {
                    // The activity UIs are hosted in a shown form so their handles exist when the
                    // device updates arrive.
                    a.ActivityUI.Dock = DockStyle.Fill;
                    form.Controls.Add(a.ActivityUI);
                }
                form.Show();
                console.Status = "Measuring";
                console.Debug = "step 1 done";
                // One DoEvents lets the UIs apply the status and debug updates before the controls
                // are searched.
                Application.DoEvents();
                Assert.Contains(All(form), c => c is Label && c.Text == "Measuring");
                Assert.Contains(All(form), c => c is TextBox && c.Text.Contains("step 1 done"));
                // The single sent frame appears as the only row of a grid, with 321 as its ID
                // text.
                Assert.Contains(All(form).OfType<DataGridView>(), g => g.RowCount == 1 && (string)g.Rows[0].Cells["ID"].Value == "321");
            }
        }
    }
}
