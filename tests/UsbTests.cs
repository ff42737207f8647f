using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DrareNo.SETLINE2.Devices;
using FTDI;
using Xunit;
using EEPROM = FTD2XX_NET.FTDI.FT232R_EEPROM_STRUCTURE;

namespace Tests
{
    // The simulated FTDI chips are named by FTD2XX_SIMULATED_DEVICES (see stubs/FTD2XX_NET); each
    // test plugs in chips of its own, since a chip's EEPROM lasts as long as the process.
    public class UsbTests
    {
        private const string Chips = "FTD2XX_SIMULATED_DEVICES";

        [Fact]
        public void ProgrammerReadsAndRewritesTheEepromUnderANewSerial()
        {
            Environment.SetEnvironmentVariable(Chips, "");
            Assert.Empty(FTDI_FTD2XX.ListDevices(null));
            Environment.SetEnvironmentVariable(Chips, "PR1:FT232R USB UART;PR2:FT232R USB UART");
            var ee = (EEPROM)FTD2XX_Programmer.Read("PR1");
            Assert.Equal(("PR1", "FT232R USB UART", false), (ee.SerialNumber, ee.Description, ee.InvertDTR));

            ee.SerialNumber = "PR1B";
            ee.Description = "IC CUB233.205";
            ee.InvertDTR = true;
            string serial = "PR1";
            Assert.True(FTD2XX_Programmer.Write(ref serial, ee));
            Assert.Equal("PR1B", serial);
            var back = (EEPROM)FTD2XX_Programmer.Read("PR1B");
            Assert.Equal(("IC CUB233.205", true), (back.Description, back.InvertDTR));
            Assert.Equal(new[] { "PR1B" }, FTDI_FTD2XX.ListDevices("CUB233.205"));

            string gone = "PR1";
            Assert.False(FTD2XX_Programmer.Write(ref gone, ee));
        }

        [Fact]
        public void MassiveProgrammerReprogramsOnlyNewAdaptersUntilStopped()
        {
            SynchronizationContext before = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Environment.SetEnvironmentVariable(Chips, "MP1:FT232R USB UART");
            try
            {
                using (var form = new FTD2XX_MassiveProgrammer(null))
                {
                    form.Show();
                    Func<string, Control> find = name => form.Controls.Find(name, true)[0];
                    var worker = (BackgroundWorker)typeof(FTD2XX_MassiveProgrammer).GetField("backgroundWorker1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                    ((RadioButton)find("tte400RadioButton")).Checked = true;

                    click.Invoke(find("startCheckBox"), new object[] { EventArgs.Empty });
                    Assert.Equal("1", find("countBeforeStartLabel").Text);
                    Assert.False(find("profileGroupBox").Enabled);
                    Environment.SetEnvironmentVariable(Chips, "MP1:FT232R USB UART;MP2:FT232R USB UART");
                    Pump(() => find("countLabel").Text == "1");
                    Assert.Equal(("MP2", "OK"), (find("serialLabel").Text, find("actionLabel").Text));

                    click.Invoke(find("startCheckBox"), new object[] { EventArgs.Empty });
                    Pump(() => !worker.IsBusy);
                    Assert.True(find("profileGroupBox").Enabled);
                }
                var ee = (EEPROM)FTD2XX_Programmer.Read("MP2");
                Assert.Equal(("TTE R 400", "RenneNo", true, true), (ee.Description, ee.Manufacturer, ee.InvertDTR, ee.RIsD2XX));
                Assert.Equal("FTDI", FTD2XX_Programmer.Read("MP1").Manufacturer);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(before);
            }
        }

        private static void Pump(Func<bool> done)
        {
            DateTime until = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                Assert.True(DateTime.Now < until, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
