/*
 * End-to-end tests of the script editor, the dashboard, the live feed, workspace persistence and
 * facades, all driven through their real WinForms controls. Each test hosts an activity's UI in a
 * form, and Pump keeps the message loop turning while it waits for a condition. Field reads
 * private controls by name. Script and Editor build a runnable script by putting lines into the
 * editor's own template. Host, All, Call, Device and RoundTrip come from FacadeTests through the
 * static using.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using Xunit;
using static Tests.FacadeTests;
using TcpClient = DrareNo.SETLINE2.Devices.TcpClient;

namespace Tests
{
    public class ScriptTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each test and points the
        /// registry toolkit at a test-only key.
        /// </summary>
        public ScriptTests()
        {
            DrareNo.RegistryToolkit.BaseKey = @"Software\DrareNo\SETLINE2 tests";   // script views keep their last input there
        }

        /// <summary>
        /// Polls done every 10 ms while pumping messages, up to seconds × 100 times (30 s gives
        /// 3000 rounds), then asserts done once more. why is evaluated only for the failure
        /// message.
        /// </summary>
        internal static void Pump(Func<bool> done, int seconds = 30, Func<string> why = null)
        {
            for (int i = 0; i < seconds * 100 && !done(); i++) { Application.DoEvents(); Thread.Sleep(10); }
            Assert.True(done(), why?.Invoke());
        }

        /// <summary>
        /// Reads a public or non-public instance field by name from the object's runtime type; an
        /// unknown name makes GetField return null and the call throw.
        /// </summary>
        internal static T Field<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(o);
        }

        /// <summary>
        /// The editor's template with lines put at the start of Initialize, Run and CleanUp.
        /// </summary>
        static string Script(string template, string init, string run, string cleanUp)
        {
            // Each match includes the header's newline, so the inserted lines become the first
            // statements of that method body. A template whose line endings differ from
            // Environment.NewLine is returned unchanged.
            string nl = Environment.NewLine;
            return template.Replace("Implements ScriptInterface.Initialize" + nl, "Implements ScriptInterface.Initialize" + nl + init + nl)
                .Replace("Implements ScriptInterface.Run" + nl, "Implements ScriptInterface.Run" + nl + run + nl)
                .Replace("Implements ScriptInterface.CleanUp" + nl, "Implements ScriptInterface.CleanUp" + nl + cleanUp + nl);
        }

        /// <summary>
        /// An editor (its UI shown) on a new script from the template with those lines added.
        /// </summary>
        internal static ScriptEditor Editor(out Form form, string init, string run, string cleanUp)
        {
            // NewScriptFile writes the template to a fresh file, which is rewritten with the lines
            // and then loaded with SetScriptFile. The random title lets dashboard and feed output
            // be matched to this editor.
            var editor = new ScriptEditor();
            form = Host(editor.ActivityUI);
            // A GUID in the name keeps files from different tests and runs apart.
            string file = Path.Combine(Path.GetTempPath(), "script" + Guid.NewGuid().ToString("N") + ".vbs");
            editor.NewScriptFile(file);
            File.WriteAllText(file, Script(File.ReadAllText(file), init, run, cleanUp));
            editor.SetScriptFile(file);
            editor.InstanceTitle = Guid.NewGuid().ToString();
            return editor;
        }

        [Fact]
        public void AScriptWrittenFromTheTemplateTalksToTheConsoleAndSendsBytesToAPeer()
        {
            // A loopback listener on a free port plays the peer that the TcpClient device connects
            // to.
            var peer = new System.Net.Sockets.TcpListener(IPAddress.Loopback, CoreTests.FreePort());
            peer.Start();
            var client = new TcpClient { DeviceIdentifier = "127.0.0.1:" + ((IPEndPoint)peer.LocalEndpoint).Port };
            var editor = new ScriptEditor();
            string file = Path.Combine(Path.GetTempPath(), "script" + Guid.NewGuid().ToString("N") + ".vbs");
            using (Form form = Host(editor.ActivityUI))
            {
                // The devices are added before NewScriptFile, so the template declares them: the
                // assertion expects the Console first and then each device in the order it was
                // added.
                editor.Add(client);
                editor.Add(new Jalnerix.BLOG.Devices.JALNERIX_CUBIX());   // a JALNERIX instrument is declared as well
                editor.NewScriptFile(file);
                string template = File.ReadAllText(file);
                // The template is split on '\n', so TrimEnd removes any trailing '\r' before the
                // lines are compared.
                Assert.Equal(new[] { "DIM Console AS ScriptConsole = Nothing", "DIM TCPIPclient AS TcpClient = Nothing", "DIM CUBIX AS JALNERIX_CUBIX = Nothing" },
                    template.Split('\n').Where(l => l.StartsWith("DIM")).Select(l => l.TrimEnd()).ToArray());

                // Initialize fetches the console through ioList. Run puts the client online, asks
                // for a name, sends it as ASCII and confirms it. CleanUp reports the success flag.
                string script = Script(template, "CType(ioList.get(\"Console\"), ScriptConsole).Notify(\"Initialize\", Nothing)",
                    "TCPIPclient.Online = True : Dim name As String = Console.AskInput(\"Name?\") : TCPIPclient.SendBytes(System.Text.Encoding.ASCII.GetBytes(name)) : Console.Instruct(\"Sent \" & name)",
                    "Console.Notify(\"CleanUp \" & success, Nothing)");
                File.WriteAllText(file, script);   // edited outside the program: the editor reloads it
                RichTextBox text = All(editor.ActivityUI).OfType<RichTextBox>().Single();
                // Waiting until the text box shows the new script confirms that the editor
                // reloaded the file.
                Pump(() => text.Text == script, 10);

                ScriptConsoleActivityUI console = All(editor.ActivityUI).OfType<ScriptConsoleActivityUI>().Single();
                var shown = new List<string>();
                editor.StartScript();
                // One answer per console dialog, in order: Initialize notice, the Name? prompt,
                // the Sent confirmation, and the CleanUp notice.
                foreach (string answer in new[] { "OK", "bob", "OK", "OK" })
                {
                    Label instructions = null;
                    // The prompt is a visible, non-empty label inside a FlowLayoutPanel that has
                    // not been answered yet, so a stale prompt is not taken twice. An enabled
                    // button or input box in a visible parent must also be ready before the answer
                    // goes in.
                    Pump(() => (instructions = All(console).OfType<Label>().FirstOrDefault(l => l.Visible && l.Text != "" && l.Parent is FlowLayoutPanel && !shown.Contains(l.Text))) != null
                        && All(console).Any(c => c.Visible && c.Enabled && (c is Button || c is MaskedTextBox) && c.Parent.Visible));
                    shown.Add(instructions.Text);
                    if (answer == "OK")
                        All(console).OfType<Button>().First(b => b.Visible && b.Text == "OK").PerformClick();
                    else
                    {
                        MaskedTextBox box = All(console).OfType<MaskedTextBox>().Single();
                        box.Text = answer;
                        // Calling the protected OnKeyPress with Enter submits the box as if the
                        // user had typed it.
                        Call(box, "OnKeyPress", new KeyPressEventArgs('\r'));
                    }
                }
                // Waiting for safe-to-close means the script has run through CleanUp.
                Pump(() => editor.IsActivitySafeToClose);
                Assert.Equal(new[] { "Initialize", "Name?", "Sent bob", "CleanUp True" }, shown.ToArray());
                var buffer = new byte[16];
                // Waiting for Pending keeps AcceptTcpClient from blocking when the client has not
                // connected yet; the single read must return exactly the three bytes sent.
                Pump(() => peer.Pending());
                var connection = peer.AcceptTcpClient();
                Assert.Equal("bob", Encoding.ASCII.GetString(buffer, 0, connection.GetStream().Read(buffer, 0, 16)));
                Assert.Equal(ScriptConsole.IOStateLevels.Ready, editor.Console.State);
                connection.Close();
                editor.Dispose();
            }
            peer.Stop();
            File.Delete(file);
        }
    

        [Fact]
        public void AScriptThatDoesNotCompileHasItsErrorLineMarkedAndDoesNotRun()
        {
            // Only the Run line fails to compile; the Initialize notice must never show, which
            // proves nothing ran.
            ScriptEditor editor = Editor(out Form form, "Console.Notify(\"never\", Nothing)", "Dim x As = 1", "");
            using (form)
            {
                RichTextBox text = All(editor.ActivityUI).OfType<RichTextBox>().Single();
                Pump(() => text.Text.Contains("Dim x As = 1"));
                // The 0-based index of the bad line in the text box.
                int line = Array.FindIndex(text.Lines, l => l == "Dim x As = 1");
                editor.StartScript();
                Pump(() => editor.Console.State == ScriptConsole.IOStateLevels.Error && editor.IsActivitySafeToClose);
                // For every non-empty line, selects its first character and checks whether that
                // character is coloured Tomato; returns the indices of the marked lines.
                int[] Marked() => Enumerable.Range(0, text.Lines.Length).Where(l => text.Lines[l].Length > 0).Where(l => { text.Select(text.GetFirstCharIndexFromLine(l), 1); return text.SelectionColor == System.Drawing.Color.Tomato; }).ToArray();
                Pump(() => Marked().Length > 0);
                Assert.Equal(new[] { line }, Marked());
                TextBox log = All(editor.ActivityUI).OfType<TextBox>().Single(t => t.Multiline);
                // The compiler reports 1-based lines, so index 12 would appear as "(13,"; the log
                // text is the failure message.
                Pump(() => log.Text.Contains("Error: There is(are) compilation error(s):") && log.Text.Contains("(" + (line + 1) + ","), 3, () => log.Text);
                // The console controls next to the log must not show the Initialize notice.
                Assert.DoesNotContain("never", string.Join("|", All(log.Parent).Select(c => c.Text)));
                editor.Dispose();
            }
        }

        static ScriptView View(ScriptDashboard dashboard, ScriptEditor editor)
        {
            // Single() asserts that the dashboard shows exactly one view for this editor.
            return All(dashboard.ActivityUI).OfType<ScriptView>().Single(v => v.ScriptEditor == editor);
        }

        [Fact]
        public void TheDashboardShowsEachScriptItsStateAndItsDialogsAndRunsItFromItsTitle()
        {
            ScriptEditor editor = Editor(out Form form, "",
                "Dim code As String = Console.AskInput(\"Code?\", Nothing, \"000\") : Console.SetComment(\"code \" & code) : If Console.AskYesNo(\"Fail?\") = \"Yes\" Then Throw New Exception(\"failed on \" & code)", "");
            using (form)
            {
                var tabs = new TabControl();
                // Here the tab exists before the dashboard is built; the suspend test adds it
                // afterwards, so both paths must produce a view.
                tabs.TabPages.Add(new ActivityTab(editor));
                var dashboard = new ScriptDashboard(tabs);
                Host(dashboard.ActivityUI);
                ScriptView view = View(dashboard, editor);
                Label Named(string name) => Field<Label>(view, name);
                LinkLabel title = Field<LinkLabel>(view, "label1");
                // label1 is the view's title link, and it shows the editor's title.
                Assert.Equal((editor.InstanceTitle, "Ready"), (title.Text, Named("stateLabel").Text));

                // Invoking OnLinkClicked on the title starts the script, as a user's click would.
                Call(title, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(title.Links[0]));
                // label2 carries the current prompt, and the masked box takes the code.
                Pump(() => view.maskedTextBox1.Visible && view.maskedTextBox1.Enabled && Named("label2").Text == "Code?");
                Assert.Equal("Running", Named("stateLabel").Text);
                view.maskedTextBox1.Text = "042";                         // a full mask submits
                Pump(() => Named("label2").Text == "Fail?" && Field<Button>(view, "button2").Enabled);
                // AskYesNo reuses the view's two buttons as Yes and No.
                Assert.Equal(("Yes", "No"), (Field<Button>(view, "button1").Text, Field<Button>(view, "button2").Text));
                Field<Button>(view, "button1").PerformClick();
                // The exception thrown in Run turns the state into Error and shows its message as
                // the comment; the elapsed time keeps its "+ 00:00:" form.
                Pump(() => Named("stateLabel").Text == "Error" && Named("commentLabel").Text == "failed on 042");
                Assert.StartsWith("+ 00:00:", Named("timeLabel").Text);

                CheckBox quarantine = Field<CheckBox>(view, "quarantineCheckBox");
                // Quarantine disables the title link, so the script cannot be started from the
                // dashboard, and replaces the prompt text.
                quarantine.Checked = true;
                Assert.Equal((false, "Do not use."), (title.Enabled, Named("label2").Text));
                // Removing the tabs must also remove their views.
                tabs.TabPages.Clear();
                Assert.Empty(All(dashboard.ActivityUI).OfType<ScriptView>());
                editor.Dispose();
            }
        }

        [Fact]
        public void ARunningScriptCanBeSuspendedResumedAndAborted()
        {
            // Run never ends: it bumps a counter about every 20 ms and shows it as the comment, so
            // progress can be measured from the dashboard.
            ScriptEditor editor = Editor(out Form form, "", "Dim i As Integer = 0 : Do : i = i + 1 : Console.SetComment(i.ToString()) : System.Threading.Thread.Sleep(20) : Loop", "");
            using (form)
            {
                var tabs = new TabControl();
                var dashboard = new ScriptDashboard(tabs);
                tabs.TabPages.Add(new ActivityTab(editor));
                Host(dashboard.ActivityUI);
                ScriptView view = View(dashboard, editor);
                Label comment = Field<Label>(view, "commentLabel");
                // Returns 0 while the comment is not yet a number.
                int Count() { int n; return int.TryParse(comment.Text, out n) ? n : 0; }
                ToolStripItem abort = All(editor.ActivityUI).OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(i => i.Text == "Abort");
                Assert.False(abort.Enabled);   // the editor offers Abort only while its script runs
                editor.StartScript();
                Pump(() => Count() > 3 && abort.Enabled);
                // While suspended, about 200 ms of pumping may add at most one step, the iteration
                // already under way.
                Field<CheckBox>(view, "suspendCheckBox").Checked = true;
                int suspended = Count();
                for (int i = 0; i < 20; i++) { Application.DoEvents(); Thread.Sleep(10); }
                Assert.InRange(Count(), suspended, suspended + 1);
                Field<CheckBox>(view, "suspendCheckBox").Checked = false;
                Pump(() => Count() > suspended + 3);
                // The view's abort button ends the script in the Error state and disables the
                // editor's Abort item again.
                Field<Button>(view, "abortButton").PerformClick();
                Pump(() => editor.IsActivitySafeToClose && Field<Label>(view, "stateLabel").Text == "Error" && !abort.Enabled);
                editor.Dispose();
            }
        }

        [Fact]
        public void AFeedClientReceivesTheConsoleLinesOfARunningScript()
        {
            ScriptEditor editor = Editor(out Form form, "", "Console.SetComment(\"hello feed\")", "");
            using (form)
            {
                // The feed server is a single shared instance; the test waits until it listens.
                ScriptFeedServer server = ScriptFeedServer.GetInstance();
                Pump(() => server.Online);
                var received = new StringBuilder();
                System.Net.Sockets.TcpClient client = null;
                // Keeps connecting until the greeting names this editor. The 10 s receive timeout
                // makes a stalled Read throw instead of hanging the test.
                while (!received.ToString().Contains("Starting \"" + editor.InstanceTitle + "\" live feed..."))
                {
                    // a client can first be taken by the feed thread of an editor disposed before
                    client = new System.Net.Sockets.TcpClient("127.0.0.1", server.Port);
                    client.ReceiveTimeout = 10000;
                    received.Clear();
                    var buffer = new byte[256];
                    received.Append(Encoding.ASCII.GetString(buffer, 0, client.GetStream().Read(buffer, 0, buffer.Length)));
                }
                Thread.Sleep(200);
                editor.StartScript();
                var stream = client.GetStream();
                var data = new byte[4096];
                Pump(() =>
                {
                    // Drains every byte available on each pump round, so the feed text builds up
                    // while the script runs.
                    while (stream.DataAvailable)
                        received.Append(Encoding.ASCII.GetString(data, 0, stream.Read(data, 0, data.Length)));
                    return received.ToString().Contains("hello feed\r\n") && editor.IsActivitySafeToClose;
                });
                // The feed also carries the editor's "Executing script..." line ahead of the
                // script's own output.
                Assert.Contains("Executing script...\r\n", received.ToString());
                client.Close();
                editor.Dispose();
            }
        }

        [Fact]
        public void AScriptEditorSurvivesTheWorkspaceFile()
        {
            TcpClient io = Device();
            ScriptEditor editor = Editor(out Form form, "", "", "");
            using (form)
            {
                editor.Add(io);
                string workspace = Path.GetTempFileName();
                // RoundTrip saves the editor to the workspace file and loads a copy; context,
                // title and device list (Console first, then the device alias) must survive.
                ScriptEditor copy = RoundTrip(editor, workspace);
                Assert.Equal((editor.ActivityContext, editor.InstanceTitle), (copy.ActivityContext, copy.InstanceTitle));
                Assert.Equal(new[] { "Console", io.Alias }, All(copy.ActivityUI).OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
                // Unregistering the device removes it from the static DeviceRegistry, so it does
                // not carry over into later tests.
                DeviceRegistry.Unregister(io);
                copy.Dispose();
                editor.Dispose();
            }
        }

        [Fact]
        public void ATextControlShowsItsTextOnAFacade()
        {
            string fac = Path.GetTempFileName();
            var editor = new FacadeEditor();
            using (Host(editor.ActivityUI))
            {
                // The "Text" entry in the component list is dropped onto the renderer at (10, 10),
                // as dragging it from the list would.
                ListViewItem kind = ((FacadeEditorUI)editor.ActivityUI).Components.Cast<ListViewItem>().First(i => i.Text == "Text");
                var text = (TextControl)editor.Renderer.Drop(kind, new System.Drawing.Point(10, 10));
                text.Text = "Pump 1";
                editor.Renderer.Export(fac);
            }
            // A viewer opened on the exported file must show the same text in a read-only control.
            var viewer = new FacadeViewer(fac);
            using (Host(viewer.ActivityUI))
            {
                TextControl shown = viewer.Renderer.Controls.OfType<TextControl>().Single();
                Assert.Equal(("Pump 1", true), (shown.Text, shown.IsReadOnly));
                using (var bmp = new System.Drawing.Bitmap(shown.Width, shown.Height))
                {
                    shown.DrawToBitmap(bmp, new System.Drawing.Rectangle(0, 0, shown.Width, shown.Height));
                    // At least one pixel on the middle row with a red value below 100 shows that
                    // text was actually drawn.
                    Assert.Contains(Enumerable.Range(0, shown.Width), x => bmp.GetPixel(x, shown.Height / 2).R < 100);
                }
            }
        }
    }
}
