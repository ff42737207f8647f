using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using Xunit;
using static Tests.FacadeTests;
using TcpClient = DrareNo.SETLINE2.Devices.TcpClient;

namespace Tests
{
    public class FacadeLinkTests
    {
        [Fact]
        public void ALinkOpensItsDevicesPanelOrActivityAndStaysInvalidForADeviceTheWorkspaceLacks()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en"); // link texts are saved per language
            TcpClient io = Device();
            var console = new ScriptConsole { DisplayName = "console " + Guid.NewGuid() };
            DeviceRegistry.Register(console);
            string fac = Path.GetTempFileName();
            var editor = new FacadeEditor();
            using (Host(editor.ActivityUI))
            {
                ListViewItem kind = ((FacadeEditorUI)editor.ActivityUI).Components.Cast<ListViewItem>().First(i => i.Text == "Link");
                LinkControl Place(InteractiveObject device, bool panel, string target)
                {
                    var link = (LinkControl)editor.Renderer.Drop(kind, new Point(10, 10));
                    using (var le = new LinkEditor(link))
                    {
                        le.Show();
                        All(le).OfType<TextBox>().Single().Text = "Open " + target;
                        ComboBox[] boxes = All(le).OfType<ComboBox>().ToArray();
                        boxes[0].SelectedItem = device;
                        All(le).OfType<RadioButton>().ElementAt(panel ? 0 : 1).Checked = true;
                        boxes[panel ? 1 : 2].SelectedItem = target;
                        All(le).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                    }
                    Assert.True(link.IsLinkValid);
                    return link;
                }
                Place(io, true, "TCP/IP");
                string activity = console.GetActivities()[0].BaseTitle;
                Place(console, false, activity);
                editor.Renderer.Export(fac);
            }
            string text = File.ReadAllText(fac);
            Assert.Contains("<link configpanel=\"TCP/IP\" />", text);
            Assert.Contains("<link activity=\"" + console.GetActivities()[0].BaseTitle + "\" />", text);
            Assert.Contains("<device name=\"" + io.DisplayName + "\" />", text);

            var viewer = new FacadeViewer(fac);
            using (Host(viewer.ActivityUI))
            {
                LinkControl[] links = viewer.Renderer.Controls.Cast<LinkControl>().ToArray();
                Assert.Equal(("Open TCP/IP", true, false), (links[0].Text, links[0].IsLinkValid, links[0].IsReadOnly));
                Assert.Same(console.GetActivities()[0], links[1].Activity);
                string[] tabs = null;
                var timer = new Timer { Interval = 50 };
                timer.Tick += delegate
                {
                    ConfigureDeviceDialog d = Application.OpenForms.OfType<ConfigureDeviceDialog>().FirstOrDefault();
                    if (d != null) { tabs = All(d).OfType<TabPage>().Select(p => p.Text).ToArray(); d.Close(); timer.Stop(); }
                };
                timer.Start();
                FacadeTests.Call(links[0], "OnClick", EventArgs.Empty);
                Assert.Equal(new[] { "TCP/IP" }, tabs);
            }

            File.WriteAllText(fac, text.Replace(io.DisplayName, "Nowhere"), System.Text.Encoding.Unicode);
            LinkControl lost = new FacadeViewer(fac).Renderer.Controls.Cast<LinkControl>().First();
            Assert.Equal((false, true), (lost.IsLinkValid, lost.IsReadOnly));
            DeviceRegistry.Unregister(io);
            DeviceRegistry.Unregister(console);
        }
    }
}
