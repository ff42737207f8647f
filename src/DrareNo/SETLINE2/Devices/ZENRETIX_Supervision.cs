/*
 * Hosts a device's supervision panel under a tool bar that starts and stops recording, clears the
 * data and exports it to CSV, and wraps that control as a device activity. The recording state
 * lives in the panel. The button reads IsRecording to toggle, StartRecording hands the period and
 * window values to the panel, and OnRecordingChanged refreshes the caption and raises
 * RecordingChanged after each change.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using TRANSLATIONS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The supervision page of a device: its model's supervision panel under a tool bar to record
    /// (every period, the last window seconds shown), break, clear and export the recording.
    /// </summary>
    public class ZENRETIX_SupervisionUI : UserControl
    {
        private readonly ZENRETIX_SupervisionPanel panel;
        private readonly NumericUpDown periodBox = new NumericUpDown();
        private readonly NumericUpDown windowBox = new NumericUpDown();
        private readonly Button recordButton = new Button();

        public event EventHandler RecordingChanged;

        public ZENRETIX_SupervisionUI(ZENRETIX_ModbusBasedDevice device)
        {
            panel = device.NewSupervisionPanel();
            panel.Dock = DockStyle.Fill;
            FlowLayoutPanel bar = new FlowLayoutPanel();
            bar.Dock = DockStyle.Top;
            bar.AutoSize = true;
            // The period starts at 0.1 s and moves in tenths, with 1 s as the default;
            // NumericUpDown's default maximum of 100 still applies.
            periodBox.Minimum = 0.1m;
            periodBox.DecimalPlaces = 1;
            periodBox.Value = 1;
            // The window can go up to 86400 s (a full day) and starts at 60 s; its minimum stays
            // at the control's default of 0.
            windowBox.Maximum = 86400;
            windowBox.Value = 60;
            recordButton.AutoSize = true;
            recordButton.Text = Trad.GetString("IXL_START_RECORDING");
            // The button toggles on the panel's own state rather than a local flag, so it stays in
            // step when recording is started or stopped through the public methods.
            recordButton.Click += delegate { if (IsRecording) StopRecording(); else StartRecording(); };
            bar.Controls.Add(recordButton);
            bar.Controls.Add(Button(Trad.GetString("IXL_CLEAR_DATA_CAPTION"), delegate { panel.Clear(); }));
            bar.Controls.Add(Button("Export...", ExportButton_Click));
            bar.Controls.Add(Caption("Period (s)"));
            bar.Controls.Add(periodBox);
            bar.Controls.Add(Caption("Window (s)"));
            bar.Controls.Add(windowBox);
            // The filling panel is added before the top bar because WinForms docks the last-added
            // control first. The bar takes the top edge and the panel fills the rest; in the
            // reverse order the panel would cover the bar.
            Controls.Add(panel);
            Controls.Add(bar);
        }

        private static Button Button(string text, EventHandler click)
        {
            Button b = new Button();
            b.Text = text;
            b.AutoSize = true;
            b.Click += click;
            return b;
        }

        private static Label Caption(string text)
        {
            Label l = new Label();
            l.Text = text;
            l.AutoSize = true;
            // Anchoring only to the left centres the caption vertically in its flow-layout row,
            // level with the taller number boxes.
            l.Anchor = AnchorStyles.Left;
            return l;
        }

        public ZENRETIX_SupervisionPanel Panel
        {
            get { return panel; }
        }

        public bool IsRecording
        {
            get { return panel.IsRecording; }
        }

        public void StartRecording()
        {
            panel.Start(periodBox.Value, windowBox.Value);
            OnRecordingChanged();
        }

        /// <summary>
        /// Stops recording: the charts keep a break.
        /// </summary>
        public void StopRecording()
        {
            panel.Stop();
            OnRecordingChanged();
        }

        private void OnRecordingChanged()
        {
            // IsRecording is read back from the panel after the call, so the caption shows the
            // state the panel actually ended in.
            recordButton.Text = Trad.GetString(IsRecording ? "IXL_STOP_RECORDING" : "IXL_START_RECORDING");
            if (RecordingChanged != null)
                RecordingChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Puts the recording and the configuration into report.
        /// </summary>
        public void Export(AbstractFileReport report)
        {
            panel.GenerateReport(report, panel.StartTime);
        }

        private void ExportButton_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "CSV (*.csv)|*.csv";
                // Cancelling the dialog exports nothing.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                using (CsvReport report = new CsvReport())
                {
                    Export(report);
                    // ExportToFile takes the folder and the file name separately, so the chosen
                    // path is split; the using block disposes the report afterwards.
                    report.ExportToFile(Path.GetDirectoryName(dialog.FileName), Path.GetFileName(dialog.FileName));
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The panel is released only on an explicit dispose, not from a finalizer.
            if (disposing)
                panel.Dispose();
            base.Dispose(disposing);
        }
    }

    public class ZENRETIX_Supervision : ZENRETIX_DeviceActivity
    {
        public const string BASE_TITLE = "Supervision";

        public ZENRETIX_Supervision(ZENRETIX_ModbusBasedDevice device)
            : base(device)
        {
        }

        protected override Control CreateUI()
        {
            // Each call builds a new UI around the activity's device.
            return new ZENRETIX_SupervisionUI(device);
        }

        protected override string XmlTagName
        {
            get { return "zenretix_supervision"; }
        }

        public override string BaseTitle
        {
            get { return BASE_TITLE; }
        }
    }
}
