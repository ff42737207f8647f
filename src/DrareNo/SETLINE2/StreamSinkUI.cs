/*
 * Lets the user pick an InteractiveStream as the connection of a StreamSink, start or stop the
 * sink, and view the sink's script console. Opening the drop-down reloads the streams from the
 * device registry. Picking one sets the sink's Connection and enables the start/stop button.
 * Clicking that button disables it, then calls Stop if it is checked or Start if it is not.
 * AutoCheck is off, so a click never toggles Checked itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2
{
    /// <summary>
    /// A user interface for the stream sink
    /// </summary>
    public class StreamSinkUI : UserControl
    {
        private IContainer components = null;
        internal CheckBox startStopCheckBox;
        /// <summary>
        /// Kept in the same order as the combo box items, so a selected index maps directly to a
        /// stream.
        /// </summary>
        private List<InteractiveObject> detectedStreams = new List<InteractiveObject>();
        private Label label1;
        private ComboBox connectionComboBox;
        private Panel panel1;
        private Panel consolePanel;
        private readonly StreamSink streamSink;
        private readonly ScriptConsoleActivityUI consoleUI;

        /// <summary>
        /// Constructor
        /// </summary>
        public StreamSinkUI(StreamSink parent)
        {
            streamSink = parent;
            InitializeComponent();
            // Created after InitializeComponent because consolePanel must already exist to host
            // it.
            consoleUI = new ScriptConsoleActivityUI(streamSink.Console);
            consoleUI.Dock = DockStyle.Fill;
            consolePanel.Controls.Add(consoleUI);
            // The console UI is disposed together with this control.
            Disposed += StreamSinkUI_Disposed;
        }

        private void StreamSinkUI_Disposed(object sender, EventArgs e)
        {
            consoleUI.Dispose();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.startStopCheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.connectionComboBox = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.consolePanel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // startStopCheckBox
            // 
            this.startStopCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
            this.startStopCheckBox.AutoCheck = false;
            this.startStopCheckBox.Enabled = false;
            this.startStopCheckBox.Location = new System.Drawing.Point(268, 10);
            this.startStopCheckBox.Name = "startStopCheckBox";
            this.startStopCheckBox.Size = new System.Drawing.Size(104, 71);
            this.startStopCheckBox.TabIndex = 0;
            this.startStopCheckBox.Text = "Start";
            this.startStopCheckBox.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.startStopCheckBox.UseVisualStyleBackColor = true;
            this.startStopCheckBox.Click += new System.EventHandler(this.startStopCheckBox_Click);
            this.startStopCheckBox.CheckedChanged += new System.EventHandler(this.startStopCheckBox_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(28, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Connection:";
            // 
            // connectionComboBox
            // 
            this.connectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.connectionComboBox.FormattingEnabled = true;
            this.connectionComboBox.Location = new System.Drawing.Point(115, 31);
            this.connectionComboBox.Name = "connectionComboBox";
            this.connectionComboBox.Size = new System.Drawing.Size(121, 21);
            this.connectionComboBox.TabIndex = 2;
            this.connectionComboBox.SelectedIndexChanged += new System.EventHandler(this.connectionComboBox_SelectedIndexChanged);
            this.connectionComboBox.DropDown += new System.EventHandler(this.connectionComboBox_DropDown);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.startStopCheckBox);
            this.panel1.Controls.Add(this.connectionComboBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(723, 94);
            this.panel1.TabIndex = 3;
            // 
            // consolePanel
            // 
            this.consolePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.consolePanel.Location = new System.Drawing.Point(0, 94);
            this.consolePanel.Name = "consolePanel";
            this.consolePanel.Size = new System.Drawing.Size(723, 584);
            this.consolePanel.TabIndex = 4;
            // 
            // StreamSinkUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.consolePanel);
            this.Controls.Add(this.panel1);
            this.Name = "StreamSinkUI";
            this.Size = new System.Drawing.Size(723, 678);
            this.Load += new System.EventHandler(this.StreamSinkUI_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private void startStopCheckBox_Click(object sender, EventArgs e)
        {
            // Disabling first means repeated clicks cannot issue a second Start or Stop. Selecting
            // a connection enables the button again.
            startStopCheckBox.Enabled = false;
            if (startStopCheckBox.Checked) {
                streamSink.Stop();
            } else {
                streamSink.Start();
            }
        }

        private void startStopCheckBox_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void connectionComboBox_DropDown(object sender, EventArgs e)
        {
            // The list and the items are rebuilt together on every drop-down, which keeps their
            // indices aligned.
            connectionComboBox.Items.Clear();
            detectedStreams = DeviceRegistry.FindDevicesOfType(typeof(InteractiveStream), false);
            foreach (InteractiveStream device in detectedStreams) {
                connectionComboBox.Items.Add(device.DisplayName);
            }
        }

        private void connectionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Perform selection for active stream
            int i = connectionComboBox.SelectedIndex;
            // An index of -1 (nothing selected) or one outside the current list is ignored.
            if (i < 0 || i >= detectedStreams.Count)
                return;
            InteractiveStream origin = (InteractiveStream) detectedStreams[i];

            streamSink.Connection = origin;

            startStopCheckBox.Enabled = true;
        }

        private void StreamSinkUI_Load(object sender, EventArgs e)
        {

        }
    }
}
