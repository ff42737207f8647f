/*
 * Exercises the USB device classes and the FTDI programming tools against devices listed in
 * environment variables. FTD2XX_SIMULATED_DEVICES lists FTDI chips as serial:description entries
 * separated by semicolons. LIBUSB_SIMULATED_DEVICES lists libusb devices as vendor id, product id,
 * name and identifier. Setting a variable to an empty string unplugs every device of that kind, so
 * tests clear it first and plug devices in by rewriting it. Detection tests end in
 * OnlineOnlyWhilePlugged. The programmer tests read and write EEPROM structures by serial number
 * and drive the massive programmer form through reflection and Pump.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using FTDI;
using Jalnerix.BLOG.Devices;
using Xunit;
using EEPROM = FTD2XX_NET.FTDI.FT232R_EEPROM_STRUCTURE;

namespace Tests
{
    // The simulated FTDI chips are named by FTD2XX_SIMULATED_DEVICES (see stubs/FTD2XX_NET); each
    // test plugs in chips of its own, since a chip's EEPROM lasts as long as the process.
    public class UsbTests
    {
        private const string Chips = "FTD2XX_SIMULATED_DEVICES";
        private const string UsbDevices = "LIBUSB_SIMULATED_DEVICES";

        // Online on a plugged device: bytes go out, a read times out with nothing (no instrument
        // behind); once unplugged, going online fails and the state tells why.
        private static void OnlineOnlyWhilePlugged(InteractiveStream stream, string variable, string timedOut, string message)
        {
            // A short timeout makes the read, with nothing behind the device, return null quickly.
            // LastError then names the timeout in the device layer's own words.
            stream.ReadTimeout = 50;
            stream.Online = true;
            Assert.True(stream.SendBytes(new byte[] { 1, 2, 3 }, 1, 2));
            Assert.Null(stream.RecvBytes());
            Assert.Equal(timedOut, stream.LastError);
            stream.Online = false;
            // Emptying the list unplugs the device. Going online again must then throw and leave
            // the stream in ERROR and offline, with the reason in its state string.
            Environment.SetEnvironmentVariable(variable, "");
            Assert.Throws<DeviceNotFoundException>(() => stream.Online = true);
            Assert.Equal((IOStateLevels.ERROR, false), (stream.State, stream.Online));
            Assert.Contains(message, stream.StateProperty.StateString);
            stream.Dispose();
        }

        [Fact]
        public void CubixUsbIsListedByVidPidAndNameAndGoesOnlineOnlyWhilePlugged()
        {
            Environment.SetEnvironmentVariable(UsbDevices, "");
            Assert.Empty(JALNERIX_CUBIX_Usb.DetectAll());
            // The first entry matches vendor, product and name; the second differs in product id,
            // the third in vendor id, and the fourth only in name. ListDevices by ids alone
            // returns the first and fourth. DetectAll also needs the name, so only cubix remains.
            Environment.SetEnvironmentVariable(UsbDevices, "2824:0601:CUBIX V1:cubix;2824:0602:CUBIX:pid;2825:0601:CUBIX:vid;2824:0601:XALIS:name");
            Assert.Equal(new[] { "cubix", "name" }, LIBUSB1_Device.ListDevices(0x2824, 0x0601, null));
            var cubix = (JALNERIX_CUBIX_Usb)Assert.Single(JALNERIX_CUBIX_Usb.DetectAll());
            Assert.Equal("cubix", cubix.DeviceIdentifier);
            OnlineOnlyWhilePlugged(cubix, UsbDevices, "IoTimedOut", "Device not found.");
        }

        [Fact]
        public void IccubAndUlcos100AreListedByDescriptionAndGoOnlineOnlyWhilePlugged()
        {
            Environment.SetEnvironmentVariable(Chips, "");
            Assert.Empty(JALNERIX_ICCUB_Usb.DetectAll());
            Assert.Empty(new JALNERIX_ICCUB_Usb().ListPorts());
            // IC1 and UL1 differ by description, and FT1 is a plain adapter. ListDevices with null
            // lists all three in order, ListDevices with a text lists only descriptions matching
            // it, and each DetectAll picks only its own chip.
            Environment.SetEnvironmentVariable(Chips, "IC1:IC CUB233.205;UL1:ULCOS 100;FT1:FT232R USB UART");
            Assert.Equal(new[] { "IC1", "UL1", "FT1" }, FTDI_FTD2XX.ListDevices(null));
            Assert.Equal(new[] { "IC1" }, FTDI_FTD2XX.ListDevices("CUB233.205"));
            Assert.Equal("UL1", ((FTDI_FTD2XX)Assert.Single(ZENRETIX_ULCOS_100.DetectAll())).DeviceIdentifier);
            var iccub = (JALNERIX_ICCUB_Usb)Assert.Single(JALNERIX_ICCUB_Usb.DetectAll());
            Assert.Equal(new[] { iccub.DeviceIdentifier }, iccub.ListPorts());
            // For FTDI chips, a read that times out leaves FT_OK as the last error, and the lost
            // chip is reported by its serial.
            OnlineOnlyWhilePlugged(iccub, Chips, "FT_OK", "FTDI device IC1: FT_DEVICE_NOT_FOUND");
        }

        [Fact]
        public void ProgrammerReadsAndRewritesTheEepromUnderANewSerial()
        {
            Environment.SetEnvironmentVariable(Chips, "");
            Assert.Empty(FTDI_FTD2XX.ListDevices(null));
            Environment.SetEnvironmentVariable(Chips, "PR1:FT232R USB UART;PR2:FT232R USB UART");
            // A fresh chip reads back with the serial and description from the list, and DTR not
            // inverted.
            var ee = (EEPROM)FTD2XX_Programmer.Read("PR1");
            Assert.Equal(("PR1", "FT232R USB UART", false), (ee.SerialNumber, ee.Description, ee.InvertDTR));

            ee.SerialNumber = "PR1B";
            ee.Description = "IC CUB233.205";
            ee.InvertDTR = true;
            string serial = "PR1";
            // Write finds the chip by the current serial passed by reference and replaces it with
            // the serial written. Afterwards the variable holds PR1B, and the chip is found only
            // under that serial, with its new description.
            Assert.True(FTD2XX_Programmer.Write(ref serial, ee));
            Assert.Equal("PR1B", serial);
            var back = (EEPROM)FTD2XX_Programmer.Read("PR1B");
            Assert.Equal(("IC CUB233.205", true), (back.Description, back.InvertDTR));
            Assert.Equal(new[] { "PR1B" }, FTDI_FTD2XX.ListDevices("CUB233.205"));

            // No chip answers to PR1 any more, so writing under it returns false.
            string gone = "PR1";
            Assert.False(FTD2XX_Programmer.Write(ref gone, ee));
        }

        [Fact]
        public void MassiveProgrammerReprogramsOnlyNewAdaptersUntilStopped()
        {
            // BackgroundWorker raises its progress and completion events through the current
            // context. A WinForms context sends them to this thread, where Pump runs them, and the
            // previous context is restored in finally.
            SynchronizationContext before = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            Environment.SetEnvironmentVariable(Chips, "MP1:FT232R USB UART");
            try
            {
                using (var form = new FTD2XX_MassiveProgrammer(null))
                {
                    form.Show();
                    Func<string, Control> find = name => form.Controls.Find(name, true)[0];
                    // The worker field and OnClick are not public, so they are reached by
                    // reflection; invoking OnClick on the start box acts as a user's click.
                    var worker = (BackgroundWorker)typeof(FTD2XX_MassiveProgrammer).GetField("backgroundWorker1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                    ((RadioButton)find("tte400RadioButton")).Checked = true;

                    // Starting counts the chips already present (MP1) so that only later ones are
                    // programmed, and it locks the profile choice while running.
                    click.Invoke(find("startCheckBox"), new object[] { EventArgs.Empty });
                    Assert.Equal("1", find("countBeforeStartLabel").Text);
                    Assert.False(find("profileGroupBox").Enabled);
                    // Plugging MP2 in while running makes it the one adapter programmed.
                    Environment.SetEnvironmentVariable(Chips, "MP1:FT232R USB UART;MP2:FT232R USB UART");
                    Pump(() => find("countLabel").Text == "1");
                    Assert.Equal(("MP2", "OK"), (find("serialLabel").Text, find("actionLabel").Text));

                    // Stop then Start at once, while the stopped worker is still busy: it starts
                    // again once that worker has finished.
                    click.Invoke(find("startCheckBox"), new object[] { EventArgs.Empty });
                    click.Invoke(find("startCheckBox"), new object[] { EventArgs.Empty });
                    Assert.True(((CheckBox)find("startCheckBox")).Checked);
                    // The new start counts MP1 and MP2 as already present, so only MP3, plugged in
                    // afterwards, gets programmed.
                    Pump(() => find("countBeforeStartLabel").Text == "2");
                    Environment.SetEnvironmentVariable(Chips, "MP1:FT232R USB UART;MP2:FT232R USB UART;MP3:FT232R USB UART");
                    Pump(() => find("serialLabel").Text == "MP3" && find("actionLabel").Text == "OK");

                    // Stopping ends the worker, and only then is the profile choice enabled again.
                    click.Invoke(find("startCheckBox"), new object[] { EventArgs.Empty });
                    Pump(() => !worker.IsBusy);
                    Assert.True(find("profileGroupBox").Enabled);
                }
                // MP2 now carries the tte400 profile's description, manufacturer and flags, while
                // MP1, present before the start, keeps its original manufacturer.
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
            // This wait allows 20 seconds and asserts before each round, failing with "timed out".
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
