/*
 * Programs the EEPROM of FTDI adapters that are plugged in after Start, setting description,
 * manufacturer and flags from the selected profile. StartWorker snapshots the serials already
 * present, then the background worker rescans the device list until cancelled, reading, editing
 * and writing each new serial and reporting through ProgressChanged codes 0, 1 and 2. The start
 * check box has AutoCheck off, so Click sets its state by hand, and CheckedChanged locks the
 * profile choice while it is checked. RunWorkerCompleted starts a new run if Start was pressed
 * again while a stopped worker was still finishing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DrareNo.SETLINE2.Devices;

namespace FTDI
{
    public partial class FTD2XX_MassiveProgrammer : Form
    {
        /// <summary>
        /// Serials the current run must skip: set by StartWorker on the UI thread, then grown by
        /// the worker with each serial it writes or fails on.
        /// </summary>
        private List<String> devicestoIgnore = null;
        /// <summary>
        /// Incremented on the worker thread and only displayed by ProgressChanged case 2;
        /// StartWorker resets it, so it counts one run.
        /// </summary>
        private Int32 programmedDeviceCount = 0;
        public FTD2XX_MassiveProgrammer(Form owner)
        {
            Owner = owner;
            InitializeComponent();
            // Needed for the restart path, where a click during cancellation leaves the box
            // checked while the worker is still busy.
            backgroundWorker1.RunWorkerCompleted += backgroundWorker1_RunWorkerCompleted;
        }

        private void startCheckBox_Click(object sender, EventArgs e)
        {
            // With AutoCheck off, Checked still holds the state from before this click, so false
            // means Start was pressed.
            if (!((CheckBox)sender).Checked)
            {
                // A stopped worker may still be finishing its unit; it then starts again from
                // RunWorkerCompleted.
                if (!backgroundWorker1.IsBusy)
                {
                    StartWorker();
                }
                startCheckBox.Checked = true;
            }
            else
            {
            	// CancelAsync only sets CancellationPending; DoWork tests it once per scan, so a
            	// device being written is finished first.
            	backgroundWorker1.CancelAsync();
            	startCheckBox.Checked = false;
            }
            return;
        }

        private void StartWorker()
        {
            // Serials already connected when the worker starts are never programmed; only
            // adapters plugged in afterwards are.
            devicestoIgnore = FTDI_FTD2XX.ListDevices(null);
            programmedDeviceCount = 0;
            countBeforeStartLabel.Text = String.Format("{0}", devicestoIgnore.Count);
            backgroundWorker1.RunWorkerAsync();
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Start was pressed again while the stopped worker was finishing.
            if (startCheckBox.Checked && !IsDisposed)
            {
                StartWorker();
            }
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            while (!backgroundWorker1.CancellationPending)
            {
                // After a successful write the break leaves this scan, so the next device is found
                // in a fresh list.
                foreach (String sn in FTDI_FTD2XX.ListDevices(null))
                {
                    if (!devicestoIgnore.Contains(sn))
                    {
                        try
                        {
                            backgroundWorker1.ReportProgress(0, sn);
                            backgroundWorker1.ReportProgress(1, "Reads E²PROM...");
                            // Read device settings
                            FTD2XX_NET.FTDI.FT232R_EEPROM_STRUCTURE theSettings;
                            theSettings = FTD2XX_Programmer.Read(sn) as FTD2XX_NET.FTDI.FT232R_EEPROM_STRUCTURE;
                            // Read from the worker thread; the profile group is disabled while the
                            // box is checked, so the choice cannot change during a run.
                            if(ulcos100RadioButton.Checked)
                            {
                                theSettings.Description = "ULCOS 100";
                                theSettings.Manufacturer = "DrareNo";
                                theSettings.InvertDTR = true;
                                theSettings.RIsD2XX = true;
                            }
                            else if(tte400RadioButton.Checked)
                            {
                                theSettings.Description = "TTE R 400";
                                theSettings.Manufacturer = "RenneNo";
                                theSettings.InvertDTR = true;
                                theSettings.RIsD2XX = true;
                            }
                            // Update device settings
                            backgroundWorker1.ReportProgress(1, "Writes E²PROM...");
                            String writingSN = sn;
                            // Write takes the serial by ref, and the serial it hands back is the
                            // one added to the skip list so the rewritten unit is not programmed
                            // again.
                            FTD2XX_Programmer.Write(ref writingSN, theSettings);
                            programmedDeviceCount++;
                            backgroundWorker1.ReportProgress(2, "OK");
                            devicestoIgnore.Add(writingSN);
                            break;
                        }
                        catch (Exception ex)
                        {
                            // Shown beside its serial; the unit isn't tried again until the next Start.
                            backgroundWorker1.ReportProgress(1, ex.Message);
                            devicestoIgnore.Add(sn);
                        }
                    }
                }
            }
        }

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            String t = e.UserState as String;
            // The percentage is a message code: 0 announces a new serial and clears the action, 1
            // shows status text, 2 shows success and refreshes the count.
            switch (e.ProgressPercentage)
            {
                case 0:
                    serialLabel.Text = t;
                    actionLabel.Text = "";
                    break;
                case 1:
                    actionLabel.Text = t;
                    break;
                case 2:
                    actionLabel.Text = t;
                    countLabel.Text = programmedDeviceCount.ToString();
                    break;
            }
        }

        private void startCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            profileGroupBox.Enabled = !((CheckBox)sender).Checked;
        }

        private void profileRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton t = (RadioButton)sender;
            if (t.Checked)
            {
                // The checked profile is shown at 20 points and the others at 8, so the active
                // choice is obvious.
                t.Font = new Font(t.Font.FontFamily, 20F);
            }
            else
            {
                t.Font = new Font(t.Font.FontFamily, 8F);
            }
        }

        private void FTD2XX_MassiveProgrammer_Load(object sender, EventArgs e)
        {
            foreach (Control t in flowLayoutPanel1.Controls)
            {
                if (t is RadioButton)
                {
                    // The designer sets ulcos100RadioButton.Checked before attaching the handler,
                    // so its font is set here once per radio button instead.
                    profileRadioButton_CheckedChanged(t, EventArgs.Empty);
                }
            }
        }
    }
}
