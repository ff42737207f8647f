/*
 * Shows a device's analog input, alarm relays and analog outputs in a WinForms panel, and keeps a
 * time chart for the measured value, the display value, the alarms and the outputs. The
 * constructor stores the device and builds the controls. InitializeCharts then creates the chart
 * prototypes, based on the device's alarm and output counts. RegisterEvents subscribes to device
 * events and seeds the unit labels, alarm links and taring button; Dispose removes the same
 * handlers. Start, Clear, Break, UpdateCharts, DisposeCharts and GenerateReport walk the
 * prototypes in one fixed order, stamping points in whole seconds since a start time. Buttons and
 * links write back to the device to reset min/max, tare the offset or acknowledge latched alarms.
 */
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Chart;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Supervision panel for the device. It builds one chart prototype for each input view, alarm
    /// and output, and keeps those lists in step for start, clear, break, update, report and
    /// disposal.
    /// </summary>
    public class SupervisionPanel_Xalis1000 : ZENRETIX_SupervisionPanel
    {
        #region private định nghĩa biến 
        /// <summary>
        /// Holds the four alarm links. InitializeCharts shows it for alarm counts 1, 2 and 4 and
        /// hides it otherwise.
        /// </summary>
        private System.Windows.Forms.Panel alarme12Panel;

        /// <summary>
        /// Clicking a link clears the memorised state of the alarm with the same number.
        /// UpdateAlarms sets each link's Visible and Enabled from the device.
        /// </summary>
        private System.Windows.Forms.LinkLabel alarme2LinkLabel;
        private System.Windows.Forms.LinkLabel alarme1LinkLabel;
        private System.Windows.Forms.LinkLabel alarme4LinkLabel;
        private System.Windows.Forms.LinkLabel alarme3LinkLabel;
        /// <summary>
        /// Stacks the alarm panel and the three separator/panel pairs in the order added. It is
        /// passed to FixPanelHeight whenever a section is shown or hidden.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel mainFlowLayoutPanel;
        /// <summary>
        /// A checkable separator whose Visible and Checked state together decide whether inputPanel
        /// is shown.
        /// </summary>
        private Separator inputSeparator;
        private System.Windows.Forms.Panel inputPanel;
        /// <summary>
        /// Its Visible and Enabled are set by update_taring_button, not by the designer.
        /// </summary>
        private System.Windows.Forms.Button taring_button;
        private System.Windows.Forms.Label displayUnitLabel;
        private System.Windows.Forms.Label measureUnitLabel;
        private System.Windows.Forms.Button resetMinMaxButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        /// <summary>
        /// Read-only box that input1Measure.UpdateValue fills with the raw measured value.
        /// </summary>
        private System.Windows.Forms.TextBox mesurePhysiqueTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// The max, value and min display boxes are filled together by input1Display.UpdateValue.
        /// </summary>
        private System.Windows.Forms.TextBox maxAffichageTextBox;
        private System.Windows.Forms.TextBox valeurAffichageTextBox;
        private System.Windows.Forms.TextBox minAffichageTextBox;
        /// <summary>
        /// Gates output1Panel the way inputSeparator gates inputPanel. InitializeCharts sets its
        /// Visible from the output count.
        /// </summary>
        private Separator output1Separator;
        private System.Windows.Forms.Panel output1Panel;
        private System.Windows.Forms.Button resetOutput1Button;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label8;
        /// <summary>
        /// The output 1 value, min and max boxes are filled by outputs[0].UpdateValue.
        /// </summary>
        private System.Windows.Forms.TextBox maxSortie1TextBox;
        private System.Windows.Forms.TextBox minSortie1TextBox;
        private System.Windows.Forms.Label output1UnitLabel;
        private System.Windows.Forms.TextBox output1TextBox;
        private System.Windows.Forms.Label label5;
        /// <summary>
        /// Gates output2Panel. It is visible only when the device reports exactly two outputs.
        /// </summary>
        private Separator output2Separator;
        private System.Windows.Forms.Panel output2Panel;
        private System.Windows.Forms.Button resetOutput2Button;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox maxSortie2TextBox;
        private System.Windows.Forms.TextBox minSortie2TextBox;
        private System.Windows.Forms.Label output2UnitLabel;
        private System.Windows.Forms.TextBox output2TextBox;
        private System.Windows.Forms.Label label7;
        /// <summary>
        /// Set once by the device constructor. It stays null with the parameterless constructor,
        /// which Dispose checks for.
        /// </summary>
        private readonly ZENRETIX_XALIS_1000 xalis;
        /// <summary>
        /// Both input prototypes are built by InitializeCharts and are used by every chart and
        /// report method.
        /// </summary>
        private SupervInputPrototype input1Measure;
        private SupervInputPrototype input1Display;
        /// <summary>
        /// 0-based, so alarms[0] wraps Alarms[1]. After InitializeCharts it holds 0, 1, 2 or 4
        /// entries and is never null, so the loops over it need no null check.
        /// </summary>
        private SupervAlarmPrototype[] alarms;
        /// <summary>
        /// Holds 0, 1 or 2 entries. outputs[0] wraps AnalogOutputs[1] and outputs[1] wraps
        /// AnalogOutputs[2].
        /// </summary>
        private SupervOutputPrototype[] outputs;

        
        #endregion

        #region Lifecycle
        /// <summary>
        /// Removes exactly the handlers RegisterEvents attached, under the same output-count
        /// guards, so the device's events no longer refer to this panel once it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && xalis != null)
            {
                xalis.AnalogInput.FormattedValueOffsetProperty.PropertyChanged -= this.FormattedValueOffsetProperty_PropertyChanged;
                xalis.AnalogInput.FormattedValueProperty.PropertyChanged -= this.FormattedValueProperty_PropertyChanged;
                xalis.AnalogInput.CaliberChanged -= this.AnalogInput_CaliberChanged;
                xalis.AlarmsChanged -= this.xalis_AlarmsChanged;
                // The guards must match RegisterEvents. The device's outputs are indexed from 1,
                // so output 1 needs a count of at least 1.
                if (xalis.AnalogOutputsCount >= 1)
                    xalis.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated -= this.Output1CaliberProperty_PropertyUpdated;
                if (xalis.AnalogOutputsCount >= 2)
                    xalis.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated -= this.Output2CaliberProperty_PropertyUpdated;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base cleanup runs last, after this panel's own handlers are detached.
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates every control and applies localized text, sizes and positions from the resource
        /// file through ComponentResourceManager. It also wires the button, link and separator
        /// handlers. Layout is suspended while the tree is built and resumed at the end, so the
        /// flow panel lays out only once.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupervisionPanel_Xalis1000));
            this.alarme12Panel = new System.Windows.Forms.Panel();
            this.alarme4LinkLabel = new System.Windows.Forms.LinkLabel();
            this.alarme2LinkLabel = new System.Windows.Forms.LinkLabel();
            this.alarme3LinkLabel = new System.Windows.Forms.LinkLabel();
            this.alarme1LinkLabel = new System.Windows.Forms.LinkLabel();
            this.mainFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.inputSeparator = new DrareNo.Separator();
            this.inputPanel = new System.Windows.Forms.Panel();
            this.taring_button = new System.Windows.Forms.Button();
            this.displayUnitLabel = new System.Windows.Forms.Label();
            this.measureUnitLabel = new System.Windows.Forms.Label();
            this.resetMinMaxButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.mesurePhysiqueTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.maxAffichageTextBox = new System.Windows.Forms.TextBox();
            this.valeurAffichageTextBox = new System.Windows.Forms.TextBox();
            this.minAffichageTextBox = new System.Windows.Forms.TextBox();
            this.output1Separator = new DrareNo.Separator();
            this.output1Panel = new System.Windows.Forms.Panel();
            this.resetOutput1Button = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.maxSortie1TextBox = new System.Windows.Forms.TextBox();
            this.minSortie1TextBox = new System.Windows.Forms.TextBox();
            this.output1UnitLabel = new System.Windows.Forms.Label();
            this.output1TextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.output2Separator = new DrareNo.Separator();
            this.output2Panel = new System.Windows.Forms.Panel();
            this.resetOutput2Button = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.maxSortie2TextBox = new System.Windows.Forms.TextBox();
            this.minSortie2TextBox = new System.Windows.Forms.TextBox();
            this.output2UnitLabel = new System.Windows.Forms.Label();
            this.output2TextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.alarme12Panel.SuspendLayout();
            this.mainFlowLayoutPanel.SuspendLayout();
            this.inputPanel.SuspendLayout();
            this.output1Panel.SuspendLayout();
            this.output2Panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // alarme12Panel
            // 
            resources.ApplyResources(this.alarme12Panel, "alarme12Panel");
            this.alarme12Panel.Controls.Add(this.alarme4LinkLabel);
            this.alarme12Panel.Controls.Add(this.alarme2LinkLabel);
            this.alarme12Panel.Controls.Add(this.alarme3LinkLabel);
            this.alarme12Panel.Controls.Add(this.alarme1LinkLabel);
            this.alarme12Panel.Name = "alarme12Panel";
            // 
            // alarme4LinkLabel
            // 
            this.alarme4LinkLabel.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.alarme4LinkLabel, "alarme4LinkLabel");
            this.alarme4LinkLabel.Name = "alarme4LinkLabel";
            this.alarme4LinkLabel.TabStop = true;
            this.alarme4LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.alarme4LinkLabel_LinkClicked);
            // 
            // alarme2LinkLabel
            // 
            this.alarme2LinkLabel.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.alarme2LinkLabel, "alarme2LinkLabel");
            this.alarme2LinkLabel.Name = "alarme2LinkLabel";
            this.alarme2LinkLabel.TabStop = true;
            this.alarme2LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.alarme2LinkLabel_LinkClicked);
            // 
            // alarme3LinkLabel
            // 
            this.alarme3LinkLabel.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.alarme3LinkLabel, "alarme3LinkLabel");
            this.alarme3LinkLabel.Name = "alarme3LinkLabel";
            this.alarme3LinkLabel.TabStop = true;
            this.alarme3LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.alarme3LinkLabel_LinkClicked);
            // 
            // alarme1LinkLabel
            // 
            this.alarme1LinkLabel.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.alarme1LinkLabel, "alarme1LinkLabel");
            this.alarme1LinkLabel.Name = "alarme1LinkLabel";
            this.alarme1LinkLabel.TabStop = true;
            this.alarme1LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.alarme1LinkLabel_LinkClicked);
            // 
            // mainFlowLayoutPanel
            // 
            resources.ApplyResources(this.mainFlowLayoutPanel, "mainFlowLayoutPanel");
            this.mainFlowLayoutPanel.Controls.Add(this.alarme12Panel);
            this.mainFlowLayoutPanel.Controls.Add(this.inputSeparator);
            this.mainFlowLayoutPanel.Controls.Add(this.inputPanel);
            this.mainFlowLayoutPanel.Controls.Add(this.output1Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.output1Panel);
            this.mainFlowLayoutPanel.Controls.Add(this.output2Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.output2Panel);
            this.mainFlowLayoutPanel.Name = "mainFlowLayoutPanel";
            // 
            // inputSeparator
            // 
            resources.ApplyResources(this.inputSeparator, "inputSeparator");
            this.inputSeparator.Checked = true;
            this.inputSeparator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.inputSeparator.FlatAppearance.BorderSize = 0;
            this.inputSeparator.Name = "inputSeparator";
            this.inputSeparator.UseVisualStyleBackColor = true;
            this.inputSeparator.CheckedChanged += new System.EventHandler(this.inputSeparator_Changed);
            this.inputSeparator.VisibleChanged += new System.EventHandler(this.inputSeparator_Changed);
            // 
            // inputPanel
            // 
            resources.ApplyResources(this.inputPanel, "inputPanel");
            this.inputPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.inputPanel.Controls.Add(this.taring_button);
            this.inputPanel.Controls.Add(this.displayUnitLabel);
            this.inputPanel.Controls.Add(this.measureUnitLabel);
            this.inputPanel.Controls.Add(this.resetMinMaxButton);
            this.inputPanel.Controls.Add(this.label1);
            this.inputPanel.Controls.Add(this.label4);
            this.inputPanel.Controls.Add(this.mesurePhysiqueTextBox);
            this.inputPanel.Controls.Add(this.label3);
            this.inputPanel.Controls.Add(this.label2);
            this.inputPanel.Controls.Add(this.maxAffichageTextBox);
            this.inputPanel.Controls.Add(this.valeurAffichageTextBox);
            this.inputPanel.Controls.Add(this.minAffichageTextBox);
            this.inputPanel.Name = "inputPanel";
            // 
            // taring_button
            // 
            resources.ApplyResources(this.taring_button, "taring_button");
            this.taring_button.Name = "taring_button";
            this.taring_button.UseVisualStyleBackColor = true;
            this.taring_button.Click += new System.EventHandler(this.taring_button_Click);
            // 
            // displayUnitLabel
            // 
            resources.ApplyResources(this.displayUnitLabel, "displayUnitLabel");
            this.displayUnitLabel.Name = "displayUnitLabel";
            // 
            // measureUnitLabel
            // 
            resources.ApplyResources(this.measureUnitLabel, "measureUnitLabel");
            this.measureUnitLabel.Name = "measureUnitLabel";
            // 
            // resetMinMaxButton
            // 
            resources.ApplyResources(this.resetMinMaxButton, "resetMinMaxButton");
            this.resetMinMaxButton.Name = "resetMinMaxButton";
            this.resetMinMaxButton.UseVisualStyleBackColor = true;
            this.resetMinMaxButton.Click += new System.EventHandler(this.resetMinMaxButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // mesurePhysiqueTextBox
            // 
            resources.ApplyResources(this.mesurePhysiqueTextBox, "mesurePhysiqueTextBox");
            this.mesurePhysiqueTextBox.Name = "mesurePhysiqueTextBox";
            this.mesurePhysiqueTextBox.ReadOnly = true;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // maxAffichageTextBox
            // 
            resources.ApplyResources(this.maxAffichageTextBox, "maxAffichageTextBox");
            this.maxAffichageTextBox.Name = "maxAffichageTextBox";
            this.maxAffichageTextBox.ReadOnly = true;
            // 
            // valeurAffichageTextBox
            // 
            resources.ApplyResources(this.valeurAffichageTextBox, "valeurAffichageTextBox");
            this.valeurAffichageTextBox.Name = "valeurAffichageTextBox";
            this.valeurAffichageTextBox.ReadOnly = true;
            // 
            // minAffichageTextBox
            // 
            resources.ApplyResources(this.minAffichageTextBox, "minAffichageTextBox");
            this.minAffichageTextBox.Name = "minAffichageTextBox";
            this.minAffichageTextBox.ReadOnly = true;
            // 
            // output1Separator
            // 
            resources.ApplyResources(this.output1Separator, "output1Separator");
            this.output1Separator.Checked = true;
            this.output1Separator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.output1Separator.FlatAppearance.BorderSize = 0;
            this.output1Separator.Name = "output1Separator";
            this.output1Separator.UseVisualStyleBackColor = true;
            this.output1Separator.CheckedChanged += new System.EventHandler(this.output1Separator_Changed);
            this.output1Separator.VisibleChanged += new System.EventHandler(this.output1Separator_Changed);
            // 
            // output1Panel
            // 
            resources.ApplyResources(this.output1Panel, "output1Panel");
            this.output1Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.output1Panel.Controls.Add(this.resetOutput1Button);
            this.output1Panel.Controls.Add(this.label6);
            this.output1Panel.Controls.Add(this.label8);
            this.output1Panel.Controls.Add(this.maxSortie1TextBox);
            this.output1Panel.Controls.Add(this.minSortie1TextBox);
            this.output1Panel.Controls.Add(this.output1UnitLabel);
            this.output1Panel.Controls.Add(this.output1TextBox);
            this.output1Panel.Controls.Add(this.label5);
            this.output1Panel.Name = "output1Panel";
            // 
            // resetOutput1Button
            // 
            resources.ApplyResources(this.resetOutput1Button, "resetOutput1Button");
            this.resetOutput1Button.Name = "resetOutput1Button";
            this.resetOutput1Button.UseVisualStyleBackColor = true;
            this.resetOutput1Button.Click += new System.EventHandler(this.resetOutput1Button_Click);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // maxSortie1TextBox
            // 
            resources.ApplyResources(this.maxSortie1TextBox, "maxSortie1TextBox");
            this.maxSortie1TextBox.Name = "maxSortie1TextBox";
            this.maxSortie1TextBox.ReadOnly = true;
            // 
            // minSortie1TextBox
            // 
            resources.ApplyResources(this.minSortie1TextBox, "minSortie1TextBox");
            this.minSortie1TextBox.Name = "minSortie1TextBox";
            this.minSortie1TextBox.ReadOnly = true;
            // 
            // output1UnitLabel
            // 
            resources.ApplyResources(this.output1UnitLabel, "output1UnitLabel");
            this.output1UnitLabel.Name = "output1UnitLabel";
            // 
            // output1TextBox
            // 
            resources.ApplyResources(this.output1TextBox, "output1TextBox");
            this.output1TextBox.Name = "output1TextBox";
            this.output1TextBox.ReadOnly = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // output2Separator
            // 
            resources.ApplyResources(this.output2Separator, "output2Separator");
            this.output2Separator.Checked = true;
            this.output2Separator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.output2Separator.FlatAppearance.BorderSize = 0;
            this.output2Separator.Name = "output2Separator";
            this.output2Separator.UseVisualStyleBackColor = true;
            this.output2Separator.CheckedChanged += new System.EventHandler(this.output2Separator_Changed);
            this.output2Separator.VisibleChanged += new System.EventHandler(this.output2Separator_Changed);
            // 
            // output2Panel
            // 
            resources.ApplyResources(this.output2Panel, "output2Panel");
            this.output2Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.output2Panel.Controls.Add(this.resetOutput2Button);
            this.output2Panel.Controls.Add(this.label9);
            this.output2Panel.Controls.Add(this.label10);
            this.output2Panel.Controls.Add(this.maxSortie2TextBox);
            this.output2Panel.Controls.Add(this.minSortie2TextBox);
            this.output2Panel.Controls.Add(this.output2UnitLabel);
            this.output2Panel.Controls.Add(this.output2TextBox);
            this.output2Panel.Controls.Add(this.label7);
            this.output2Panel.Name = "output2Panel";
            // 
            // resetOutput2Button
            // 
            resources.ApplyResources(this.resetOutput2Button, "resetOutput2Button");
            this.resetOutput2Button.Name = "resetOutput2Button";
            this.resetOutput2Button.UseVisualStyleBackColor = true;
            this.resetOutput2Button.Click += new System.EventHandler(this.resetOutput2Button_Click);
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // maxSortie2TextBox
            // 
            resources.ApplyResources(this.maxSortie2TextBox, "maxSortie2TextBox");
            this.maxSortie2TextBox.Name = "maxSortie2TextBox";
            this.maxSortie2TextBox.ReadOnly = true;
            // 
            // minSortie2TextBox
            // 
            resources.ApplyResources(this.minSortie2TextBox, "minSortie2TextBox");
            this.minSortie2TextBox.Name = "minSortie2TextBox";
            this.minSortie2TextBox.ReadOnly = true;
            // 
            // output2UnitLabel
            // 
            resources.ApplyResources(this.output2UnitLabel, "output2UnitLabel");
            this.output2UnitLabel.Name = "output2UnitLabel";
            // 
            // output2TextBox
            // 
            resources.ApplyResources(this.output2TextBox, "output2TextBox");
            this.output2TextBox.Name = "output2TextBox";
            this.output2TextBox.ReadOnly = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // SupervisionPanel_Xalis1000
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainFlowLayoutPanel);
            this.Name = "SupervisionPanel_Xalis1000";
            this.alarme12Panel.ResumeLayout(false);
            this.mainFlowLayoutPanel.ResumeLayout(false);
            this.inputPanel.ResumeLayout(false);
            this.inputPanel.PerformLayout();
            this.output1Panel.ResumeLayout(false);
            this.output1Panel.PerformLayout();
            this.output2Panel.ResumeLayout(false);
            this.output2Panel.PerformLayout();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Container for designer components. Dispose disposes it when it is set.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The device goes to the base class and is also kept in xalis for this panel's own
        /// handlers.
        /// </summary>
        public SupervisionPanel_Xalis1000(ZENRETIX_XALIS_1000 x) : base(x)
        {
            this.xalis = x;
            this.InitializeComponent();
            // InitializeCharts reads the device and sets Visible on designer controls, so it must
            // follow both the xalis assignment and InitializeComponent.
            this.InitializeCharts();
        }

        #endregion

        #region Init and synchronisation

        /// <summary>
        /// Calls the base first, then subscribes to the device. The handlers are then run once by
        /// hand, so the unit labels, alarm links and output units match the device before any event
        /// arrives.
        /// </summary>
        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            // notify events
            xalis.AnalogInput.FormattedValueOffsetProperty.PropertyChanged += this.FormattedValueOffsetProperty_PropertyChanged;
            // Changes to the value and to the offset both lead to update_taring_button, because
            // each affects whether taring can be offered.
            xalis.AnalogInput.FormattedValueProperty.PropertyChanged += this.FormattedValueProperty_PropertyChanged;
            xalis.AnalogInput.CaliberChanged += this.AnalogInput_CaliberChanged;
            xalis.AlarmsChanged += this.xalis_AlarmsChanged;

            // force an update
            this.AnalogInput_CaliberChanged(this, new ZENRETIX_Input.CaliberEventArgs(xalis.AnalogInput.Type, xalis.AnalogInput.Caliber));
            // Passing null is harmless because the handler ignores e and rereads every alarm from
            // the device.
            this.xalis_AlarmsChanged(this, null);

            // outputs[0] and outputs[1] wrap AnalogOutputs[1] and [2]. The caliber handlers cast
            // them, so they rely on InitializeCharts having built one prototype per output.
            if (xalis.AnalogOutputsCount >= 1)
            {
                // Subscribing before the manual call means a caliber change that lands between the
                // two lines is still handled.
                xalis.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated += this.Output1CaliberProperty_PropertyUpdated;
                // The null args are not read. The handler takes the unit straight from
                // AnalogOutputs[1].
                this.Output1CaliberProperty_PropertyUpdated(this, null);
            }

            if (xalis.AnalogOutputsCount >= 2)
            {
                xalis.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated += this.Output2CaliberProperty_PropertyUpdated;
                this.Output2CaliberProperty_PropertyUpdated(this, null);
            }

        }

        /// <summary>
        /// A new formatted value can change its Valid flag, which decides whether the taring button
        /// is enabled.
        /// </summary>
        private void FormattedValueProperty_PropertyChanged(object sender, EventArgs e)
        {
            this.update_taring_button();
        }

        /// <summary>
        /// The offset property's IsSupported and IsReadOnly decide whether the taring button is
        /// shown and enabled.
        /// </summary>
        private void FormattedValueOffsetProperty_PropertyChanged(object sender, EventArgs e)
        {
            this.update_taring_button();
        }

        /// <summary>
        /// Reads the output 1 unit from the device. It sets the label on the UI thread and passes
        /// the same unit to the outputs[0] chart.
        /// </summary>
        private void Output1CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            // The unit is read now and captured, so the deferred label update shows the value
            // current at the event. BeginInvoke is used even on the UI thread and needs the
            // label's handle to exist.
            string unit = xalis.AnalogOutputs[1].CaliberUnit;

            this.output1UnitLabel.BeginInvoke((System.Windows.Forms.MethodInvoker)(() =>
            {
                this.output1UnitLabel.Text = unit;
            }));

            // The chart unit is set on the calling thread, not posted, so it can change before the
            // label does.
            this.outputs[0].UpdateUnit(unit);
        }

        /// <summary>
        /// Mirrors the output 1 handler, using AnalogOutputs[2], output2UnitLabel and outputs[1].
        /// </summary>
        private void Output2CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            string unit = xalis.AnalogOutputs[2].CaliberUnit;

            this.output2UnitLabel.BeginInvoke((System.Windows.Forms.MethodInvoker)(() =>
            {
                this.output2UnitLabel.Text = unit;
            }));

            this.outputs[1].UpdateUnit(unit);
        }

        /// <summary>
        /// Writes control text directly, so it must run on the UI thread.
        /// AnalogInput_CaliberChanged makes sure of that.
        /// </summary>
        private void UpdateUnitLabels(string measured, string displayed)
        {
            measureUnitLabel.Text = measured;
            displayUnitLabel.Text = displayed;
        }

        /// <summary>
        /// Starts from the device's MeasuredUnit and DisplayUnitString. For resistance and voltage
        /// inputs it replaces the measured unit with a fixed symbol. For example, a VOLTAGE caliber
        /// shows "mV" even if MeasuredUnit says something else, while other types keep
        /// MeasuredUnit.
        /// </summary>
        private void AnalogInput_CaliberChanged(object sender, ZENRETIX_Input.CaliberEventArgs args)
        {
            string measuredUnit = xalis.AnalogInput.MeasuredUnit;
            string displayUnit = xalis.AnalogInput.DisplayUnitString;

            // notify UI
            switch (args.Type)
            {
                // Only args.Type picks the override; args.Caliber is not read here.
                case ZENRETIX_Input.Types.RESISTANCE: measuredUnit = "Ω"; break;
                case ZENRETIX_Input.Types.VOLTAGE: measuredUnit = "mV"; break;
            }

            // Caliber changes can arrive off the UI thread, so the labels are then updated through
            // BeginInvoke. The charts below are updated on the calling thread either way.
            if (this.InvokeRequired)
            {
                // The lambda captures the two local strings computed above, so the posted update
                // shows the units of this event even if the device changes again first.
                this.BeginInvoke((System.Windows.Forms.MethodInvoker)(() =>
                {
                    this.UpdateUnitLabels(measuredUnit, displayUnit);
                }));
            }
            else
            {
                this.UpdateUnitLabels(measuredUnit, displayUnit);
            }


            // notify charts
            this.input1Measure.UpdateUnit(measuredUnit);
            // An empty display unit is replaced inside Input1DisplayPrototype.UpdateUnit, so it is
            // passed on unchecked here.
            this.input1Display.UpdateUnit(displayUnit);
            // Alarm charts plot the formatted or simulated input value, so they take the display
            // unit, not the measured one.
            foreach (var alarm in this.alarms) alarm.UpdateUnit(displayUnit);
        }
        #endregion

        /// <summary>
        /// This only builds the controls. xalis stays null and InitializeCharts is not run, so the
        /// prototypes and arrays stay null and the chart and event overrides need the other
        /// constructor.
        /// </summary>
        public SupervisionPanel_Xalis1000()
        {
            this.InitializeComponent();
        }
  
     
        /// <summary>
        /// Because this is static, it is built once with the UI culture of the thread that first
        /// touches this type. A later culture change does not reach these texts.
        /// </summary>
        protected static readonly TRANSLATIONS.Trad m_traduction = new TRANSLATIONS.Trad(Thread.CurrentThread.CurrentUICulture);

        #region Charts

        /// <summary>
        /// The measured prototype wraps only MeasuredValueProperty. The display prototype gets the
        /// whole AnalogInput, so it can also reach min, max and the simulated value.
        /// </summary>
        private void InitializeCharts()
        {
            this.input1Measure = new Input1MeasurePrototype(xalis.AnalogInput.MeasuredValueProperty);
            this.input1Display = new Input1DisplayPrototype(xalis.AnalogInput);

            // Only counts 1, 2 and 4 get alarm charts; any other count leaves the array empty and
            // hides the alarm panel. The prototype arrays are 0-based, while xalis.Alarms and
            // xalis.AnalogOutputs are indexed from 1, so alarms[0] wraps Alarms[1].
            if (xalis.AlarmsCount == 1)
            {
                // This only shows the container. Which of the four links appear is decided later
                // by UpdateAlarms.
                this.alarme12Panel.Visible = true;
                this.alarms = new SupervAlarmPrototype[]
				{
					new Alarm1Prototype(xalis.Alarms[1])
				};
            }
            else if (xalis.AlarmsCount == 2)
            {
                this.alarme12Panel.Visible = true;
                this.alarms = new SupervAlarmPrototype[]
				{
					new Alarm1Prototype(xalis.Alarms[1]),
					new Alarm2Prototype(xalis.Alarms[2])
				};
            }
            else if (xalis.AlarmsCount == 4)
            {
                this.alarme12Panel.Visible = true;
                this.alarms = new SupervAlarmPrototype[]
				{
					new Alarm1Prototype(xalis.Alarms[1]),
					new Alarm2Prototype(xalis.Alarms[2]),
					new Alarm3Prototype(xalis.Alarms[3]),
					new Alarm4Prototype(xalis.Alarms[4])
				};
            }
            else
            {
                this.alarme12Panel.Visible = false;
                // An empty array, not null, lets Start, Clear, Break, UpdateCharts and the report
                // loops run unchanged when there are no alarm charts.
                this.alarms = new SupervAlarmPrototype[0];
            }

            if (xalis.AnalogOutputsCount == 1)
            {
                // Separator visibility also gates the matching output panel, through its
                // Separator_Changed handler.
                this.output1Separator.Visible = true;
                this.output2Separator.Visible = false;
                this.outputs = new SupervOutputPrototype[]
				{
					new Output1Prototype (xalis.AnalogOutputs[1])
				};
            }
            else if (xalis.AnalogOutputsCount == 2)
            {
                this.output1Separator.Visible = true;
                this.output2Separator.Visible = true;
                this.outputs = new SupervOutputPrototype[]
				{
					new Output1Prototype (xalis.AnalogOutputs[1]),
					new Output2Prototype (xalis.AnalogOutputs[2])
				};
            }
            else
            {
                // Any count other than 1 or 2 leads here. Hiding both separators also hides both
                // output panels through their VisibleChanged handlers.
                this.output1Separator.Visible = false;
                this.output2Separator.Visible = false;
                this.outputs = new SupervOutputPrototype[0];
            }
        }

        /// <summary>
        /// Views are listed as measured, display, alarms, then outputs, the same order every other
        /// per-chart loop here uses.
        /// </summary>
        [Obsolete]
        protected override List<ChartView> GetChartViews()
        {
            // A new list is built on every call, so callers can change the list without touching
            // the prototype arrays.
            List<ChartView> list = new List<ChartView>();
            list.Add(this.input1Measure.ChartView);
            list.Add(this.input1Display.ChartView);

            // Empty arrays add nothing. With 2 alarms and 1 output the list holds 2 + 2 + 1 = 5
            // views.
            SupervAlarmPrototype[] array = this.alarms;
            for (int i = 0; i < array.Length; i++)
            {
                SupervAlarmPrototype supervAlarmPrototype = array[i];
                list.Add(supervAlarmPrototype.ChartView);
            }
            SupervOutputPrototype[] array2 = this.outputs;
            for (int i = 0; i < array2.Length; i++)
            {
                SupervOutputPrototype supervOutputPrototype = array2[i];
                list.Add(supervOutputPrototype.ChartView);
            }
            return list;
        }

        /// <summary>
        /// Only the display value and the outputs have min/max boxes; the measured value fills a
        /// single box.
        /// </summary>
        protected override void UpdateCurrentValues()
        {
            // update the charts
            this.input1Measure.UpdateValue(this.mesurePhysiqueTextBox);
            this.input1Display.UpdateValue(this.valeurAffichageTextBox, this.minAffichageTextBox, this.maxAffichageTextBox);

            // The guards follow the device count and match the indexes filled by InitializeCharts:
            // outputs[0] for output 1 and outputs[1] for output 2.
            if (xalis.AnalogOutputsCount >= 1)
            {
                this.outputs[0].UpdateValue(this.output1TextBox, this.minSortie1TextBox, this.maxSortie1TextBox);
            }
            if (xalis.AnalogOutputsCount >= 2)
            {
                this.outputs[1].UpdateValue(this.output2TextBox, this.minSortie2TextBox, this.maxSortie2TextBox);
            }
        }

        /// <summary>
        /// The base is started first. The same period_s and window then go unchanged to each
        /// prototype in the fixed order.
        /// </summary>
        public override void Start(decimal period_s, decimal window)
        {
            base.Start(period_s, window);

            this.input1Measure.Start(period_s, window);
            this.input1Display.Start(period_s, window);
            SupervAlarmPrototype[] array = this.alarms;
            for (int i = 0; i < array.Length; i++)
            {
                SupervAlarmPrototype supervAlarmPrototype = array[i];
                supervAlarmPrototype.Start(period_s, window);
            }
            SupervOutputPrototype[] array2 = this.outputs;
            for (int i = 0; i < array2.Length; i++)
            {
                SupervOutputPrototype supervOutputPrototype = array2[i];
                supervOutputPrototype.Start(period_s, window);
            }
        }

        /// <summary>
        /// Clears the base, then every prototype's series in the same order Start uses.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            this.input1Measure.Clear();
            this.input1Display.Clear();
            SupervAlarmPrototype[] array = this.alarms;
            for (int i = 0; i < array.Length; i++)
            {
                SupervAlarmPrototype supervAlarmPrototype = array[i];
                supervAlarmPrototype.Clear();
            }
            SupervOutputPrototype[] array2 = this.outputs;
            for (int i = 0; i < array2.Length; i++)
            {
                SupervOutputPrototype supervOutputPrototype = array2[i];
                supervOutputPrototype.Clear();
            }
        }

        protected override void Break(DateTime startTime)
        {
            DateTime now = DateTime.Now;
            TimeSpan timeSpan = now - startTime;
            // Elapsed time is rounded to whole seconds with Math.Round's default to-even rule, so
            // 2.5 s gives 2 and 3.5 s gives 4. UpdateCharts rounds the same way, so breaks fall on
            // the same time scale as the samples.
            decimal num_seconds = (decimal)Math.Round(timeSpan.TotalSeconds);

            // All charts receive the same rounded second, so the break lands at the same x
            // position in each chart.
            this.input1Measure.BreakChart(num_seconds);
            this.input1Display.BreakChart(num_seconds);
            SupervAlarmPrototype[] array = this.alarms;
            for (int i = 0; i < array.Length; i++)
            {
                SupervAlarmPrototype supervAlarmPrototype = array[i];
                supervAlarmPrototype.BreakChart(num_seconds);
            }
            SupervOutputPrototype[] array2 = this.outputs;
            for (int i = 0; i < array2.Length; i++)
            {
                SupervOutputPrototype supervOutputPrototype = array2[i];
                supervOutputPrototype.BreakChart(num_seconds);
            }
        }

        /// <summary>
        /// Converts the time since startTime into whole seconds and adds one sample to every chart
        /// at that x. For example, a start of 10:00:00 and a now of 10:00:07.4 give 7.
        /// </summary>
        protected override void UpdateCharts(DateTime startTime)
        {
            // DateTime.Now is read once per call, so every chart in this pass gets the same
            // timestamp.
            DateTime now = DateTime.Now;
            TimeSpan timeSpan = now - startTime;
            decimal num_seconds = (decimal)Math.Round(timeSpan.TotalSeconds);

            this.input1Measure.UpdateChart(num_seconds);
            this.input1Display.UpdateChart(num_seconds);
            SupervAlarmPrototype[] array = this.alarms;
            for (int i = 0; i < array.Length; i++)
            {
                SupervAlarmPrototype supervAlarmPrototype = array[i];
                supervAlarmPrototype.UpdateChart(num_seconds);
            }
            SupervOutputPrototype[] array2 = this.outputs;
            for (int i = 0; i < array2.Length; i++)
            {
                SupervOutputPrototype supervOutputPrototype = array2[i];
                supervOutputPrototype.UpdateChart(num_seconds);
            }
        }

        protected override void DisposeCharts()
        {
            // The input prototypes are disposed first, then alarms and outputs. Empty arrays make
            // those loops no-ops.
            this.input1Measure.Dispose();
            this.input1Display.Dispose();
            foreach (var alarm in this.alarms) alarm.Dispose();
            foreach (var output in this.outputs) output.Dispose();
            // Prototype charts are disposed before the base cleanup runs.
            base.DisposeCharts();
        }

        #endregion

        #region Minmax events
        private void resetMinMaxButton_Click(object sender, EventArgs e)
        {
            // The argument 1 picks the input using the device's 1-based numbering.
            this.xalis.Mapping.ResetInputMinMax(1);
        }

        private void resetOutput1Button_Click(object sender, EventArgs e)
        {
            // The output min/max resets are methods of ZENRETIX_XALIS_1000_Mapping, so Mapping is
            // cast to that type first.
            ZENRETIX_XALIS_1000_Mapping mapping = this.xalis.Mapping as ZENRETIX_XALIS_1000_Mapping;
            mapping.ResetOutput1MinMax();
        }

        private void resetOutput2Button_Click(object sender, EventArgs e)
        {
            // Same as output 1, calling the reset for output 2.
            ZENRETIX_XALIS_1000_Mapping mapping = this.xalis.Mapping as ZENRETIX_XALIS_1000_Mapping;
            mapping.ResetOutput2MinMax();
        }
        #endregion

        #region Alarms

        /// <summary>
        /// Acknowledges alarm 1 by clearing its memorised state. The link stays shown while the
        /// alarm itself is still active.
        /// </summary>
        private void alarme1LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.xalis.Alarms[1].MemorizedAlarmState = false;
        }

        private void alarme2LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The alarm 2 link can only be visible when the device reports at least two alarms, so
            // Alarms[2] is reached only in that case.
            this.xalis.Alarms[2].MemorizedAlarmState = false;
        }

        private void alarme3LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.xalis.Alarms[3].MemorizedAlarmState = false;
        }

        private void alarme4LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.xalis.Alarms[4].MemorizedAlarmState = false;
        }

        /// <summary>
        /// Ignores sender and e and rereads all alarms, so one event refreshes all four links at
        /// once.
        /// </summary>
        private void xalis_AlarmsChanged(object sender, EventArgs e)
        {
            // AlarmsChanged may be raised on another thread, and control properties must be set on
            // the UI thread.
            if (this.InvokeRequired)
            {
                MethodInvoker @delegate = delegate
                {
                    this.UpdateAlarms();
                };
                this.BeginInvoke(@delegate);
            }
            else
            {
                this.UpdateAlarms();
            }
        }

        /// <summary>
        /// A link is visible while its alarm is active or latched (MemorizedAlarmState) and enabled
        /// only while latched, since clicking clears just the latched state. An active but
        /// acknowledged alarm therefore stays visible and greyed out until AlarmState also goes
        /// false.
        /// </summary>
        private void UpdateAlarms()
        {
            // Links beyond AlarmsCount are hidden. With a count of 2, links 1 and 2 follow the
            // device and links 3 and 4 are hidden. With a count of 3 the first three links are
            // updated, although InitializeCharts builds no alarm charts for that count.
            if (xalis.AlarmsCount >= 1)
            {
                // For example, AlarmState true with MemorizedAlarmState false gives a visible but
                // disabled link. Both false hides it.
                this.alarme1LinkLabel.Visible = (xalis.Alarms[1].AlarmState || xalis.Alarms[1].MemorizedAlarmState);
                this.alarme1LinkLabel.Enabled = xalis.Alarms[1].MemorizedAlarmState;
            }
            else
            {
                this.alarme1LinkLabel.Visible = false;
            }

            if (xalis.AlarmsCount >= 2)
            {
                this.alarme2LinkLabel.Visible = (xalis.Alarms[2].AlarmState || xalis.Alarms[2].MemorizedAlarmState);
                this.alarme2LinkLabel.Enabled = xalis.Alarms[2].MemorizedAlarmState;
            }
            else
            {
                this.alarme2LinkLabel.Visible = false;
            }

            if (xalis.AlarmsCount >= 3)
            {
                this.alarme3LinkLabel.Visible = (xalis.Alarms[3].AlarmState || xalis.Alarms[3].MemorizedAlarmState);
                this.alarme3LinkLabel.Enabled = xalis.Alarms[3].MemorizedAlarmState;
            }
            else
            {
                this.alarme3LinkLabel.Visible = false;
            }

            if (xalis.AlarmsCount >= 4)
            {
                this.alarme4LinkLabel.Visible = (xalis.Alarms[4].AlarmState || xalis.Alarms[4].MemorizedAlarmState);
                this.alarme4LinkLabel.Enabled = xalis.Alarms[4].MemorizedAlarmState;
            }
            else
            {
                this.alarme4LinkLabel.Visible = false;
            }
        }
        #endregion

        #region Supervision CSV export

        /// <summary>
        /// Builds a "charts" table with fixed time and input columns, then alarm and output
        /// columns, then one row per measured-chart point. It ends by appending the device
        /// configuration. With 2 alarms and 1 output there are 11 columns: two times, four input
        /// columns, alarm1, alarm2, output1, output1_min and output1_max.
        /// </summary>
        public override void GenerateReport(AbstractFileReport report, DateTime startTime)
        {
            // fill table
            ReportTable csvReportTable = report.CreateTable("charts", "Charts");
            // These column keys must match the keys the prototypes write in UpdateReport.
            // "measured_value", "formatted_value", "alarmN" and "outputN" are their ReportKey
            // values.
            csvReportTable.AddColumn("abs_time", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.supervision_CSVfield_absTime));
            csvReportTable.AddColumn("rel_time", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.supervision_CSVfield_relTime));
            csvReportTable.AddColumn("measured_value", m_traduction.inputs(TRANSLATIONS.Trad.input.measuredValue));
            csvReportTable.AddColumn("formatted_value", m_traduction.inputs(TRANSLATIONS.Trad.input.inputldName));
            csvReportTable.AddColumn("formatted_value_min", m_traduction.inputs(TRANSLATIONS.Trad.input.displayMin));
            csvReportTable.AddColumn("formatted_value_max", m_traduction.inputs(TRANSLATIONS.Trad.input.displayMax));
            // Device alarms and outputs are numbered from 1, so these loops run 1..Count and name
            // the columns alarm1, output1, output1_min and so on. The header format strings take
            // that number as {0}.
            for (int i = 1; i <= xalis.AlarmsCount; i++)
            {
                string name = string.Format("alarm{0}", i);
                // Uses the same "ZENRETIX_ALARM_ID" format as the alarm chart titles, so column
                // headers and chart titles read alike.
                string format = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                csvReportTable.AddColumn(name, string.Format(format, i));
            }
            for (int i = 1; i <= xalis.AnalogOutputsCount; i++)
            {
                string name = string.Format("output{0}", i);
                // The Out format is the same one the output prototypes use for their chart titles.
                string format = m_traduction.outputs(TRANSLATIONS.Trad.output.Out);
                csvReportTable.AddColumn(name, string.Format(format, i));
                name = string.Format("output{0}_min", i);
                format = m_traduction.outputs(TRANSLATIONS.Trad.output.minVolt);
                csvReportTable.AddColumn(name, string.Format(format, i));
                name = string.Format("output{0}_max", i);
                format = m_traduction.outputs(TRANSLATIONS.Trad.output.maxVolt);
                csvReportTable.AddColumn(name, string.Format(format, i));
            }
            // Only the measured-value chart sets the row count, and every other prototype is read
            // at the same index i. All charts are therefore expected to hold at least as many
            // points as input1Measure.
            for (int i = 0; i < this.input1Measure.PointsCount; i++)
            {
                // Each point index i gets a new row, which the time fields and every prototype
                // then fill.
                ReportGroup csvReportRow = csvReportTable.CreateRow();
                decimal num_seconds = input1Measure.GetTimestamp(i);
                csvReportRow.SetValue("rel_time", num_seconds.ToString(CultureInfo.InvariantCulture));
                // Copying the ticks drops startTime's Kind, so the absolute time is Unspecified.
                // With a start of 10:00:00 and 90 s relative, abs_time is 10:01:30. It is printed
                // in the current culture, while rel_time uses the invariant one.
                DateTime relTime = new DateTime(startTime.Ticks);
                relTime = relTime.AddSeconds((double)num_seconds);
                csvReportRow.SetValue("abs_time", relTime.ToString());
                // Each prototype writes into the row under its own ReportKey, so the keys must
                // match the column names declared above.
                this.input1Measure.UpdateReport(csvReportRow, i);
                this.input1Display.UpdateReport(csvReportRow, i);
                SupervAlarmPrototype[] array = this.alarms;
                for (int j = 0; j < array.Length; j++)
                {
                    SupervAlarmPrototype supervAlarmPrototype = array[j];
                    supervAlarmPrototype.UpdateReport(csvReportRow, i);
                }
                SupervOutputPrototype[] array2 = this.outputs;
                for (int j = 0; j < array2.Length; j++)
                {
                    SupervOutputPrototype supervOutputPrototype = array2[j];
                    supervOutputPrototype.UpdateReport(csvReportRow, i);
                }
            }

            // write device configuration table
            xalis.PrintConfiguration(report);
        }
        #endregion

        #region Taring
        /// <summary>
        /// Syncs the taring button once at load, so it matches the device even if no property event
        /// has fired yet.
        /// </summary>
        protected override void OnLoad()
        {
            base.OnLoad();
            this.update_taring_button();
        }

        /// <summary>
        /// Taring subtracts the present displayed value from the offset. For example, an offset of
        /// 2 with a display of 12.5 becomes -10.5.
        /// </summary>
        private void taring_button_Click(object sender, EventArgs e)
        {
            this.xalis.AnalogInput.Offset -= this.xalis.AnalogInput.FormattedValueProperty.Value;
        }

        /// <summary>
        /// This is always posted with BeginInvoke because the property events may fire off the UI
        /// thread. Posting requires the panel's handle to exist.
        /// </summary>
        private void update_taring_button()
        {
            this.BeginInvoke((System.Windows.Forms.MethodInvoker)(() =>
            {
                // Both properties are read inside the posted delegate, so the button reflects the
                // device when the UI thread runs it, not when the event fired.
                this.taring_button.Visible = this.xalis.AnalogInput.FormattedValueOffsetProperty.IsSupported;
                // Taring is offered only when the offset is writable and the current value is
                // Valid, since the click subtracts that value.
                this.taring_button.Enabled = !this.xalis.AnalogInput.FormattedValueOffsetProperty.IsReadOnly && this.xalis.AnalogInput.FormattedValueProperty.Valid;
            }));
        }
        #endregion

        #region Panel sections layout
        /// <summary>
        /// A section shows only while its separator is both visible and checked. The handler is
        /// wired to CheckedChanged and VisibleChanged, so either change re-evaluates it, and
        /// FixPanelHeight then resizes the panel to the sections shown.
        /// </summary>
        private void inputSeparator_Changed(object sender, EventArgs e)
        {
            this.inputPanel.Visible = (this.inputSeparator.Visible && this.inputSeparator.Checked);
            this.FixPanelHeight(mainFlowLayoutPanel);
        }

        private void output1Separator_Changed(object sender, EventArgs e)
        {
            // Same rule for output 1. InitializeCharts hides this panel by setting the separator's
            // Visible, which arrives here through VisibleChanged.
            this.output1Panel.Visible = (this.output1Separator.Visible && this.output1Separator.Checked);
            this.FixPanelHeight(mainFlowLayoutPanel);
        }

        private void output2Separator_Changed(object sender, EventArgs e)
        {
            // Same rule for output 2. It is reached when InitializeCharts sets
            // output2Separator.Visible.
            this.output2Panel.Visible = (this.output2Separator.Visible && this.output2Separator.Checked);
            this.FixPanelHeight(mainFlowLayoutPanel);
        }
        #endregion

        #region Prototypes — Forms updates


        /// <summary>
        /// Charts the raw measured value. In GenerateReport it also supplies the row count and the
        /// timestamps.
        /// </summary>
        public class Input1MeasurePrototype : SupervInputPrototype
        {
            /// <summary>
            /// Only the value property goes to the base, with no min or max, which is why
            /// UpdateValue is given a single box for this chart.
            /// </summary>
            public Input1MeasurePrototype(ScalableInputValue siv) : base(siv)
            {
                // Starts with an empty series; every prototype here does the same in its
                // constructor.
                this.Clear();
            }

            /// <summary>
            /// Lets the base create the view, then sets the translated title and X-axis title.
            /// m_traduction is the outer class's static field.
            /// </summary>
            protected override void CreateView()
            {
                base.CreateView();
                supervChartView.Title = m_traduction.inputs(TRANSLATIONS.Trad.input.measuredValue);
                supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            /// <summary>
            /// Must equal the "measured_value" column that GenerateReport declares.
            /// </summary>
            protected override string ReportKey { get { return "measured_value"; } }
        }

        /// <summary>
        /// Charts the scaled display value with min/max sliders, icons and band in the device
        /// colours.
        /// </summary>
        public class Input1DisplayPrototype : SupervInputPrototype
        {
            /// <summary>
            /// Kept so InputValueProperty can check SimulationEnabled on every read.
            /// </summary>
            private ZENRETIX_XALIS_1000_AI input1;

            /// <summary>
            /// Value, minimum and maximum properties go to the base, so this chart fills three
            /// boxes and can show min/max markers.
            /// </summary>
            public Input1DisplayPrototype(ZENRETIX_XALIS_1000_AI ai1) : base(ai1.FormattedValueProperty, ai1.FormattedValueMinimumProperty, ai1.FormattedValueMaximumProperty)
            {
                this.input1 = ai1;

                this.Clear();
            }

            /// <summary>
            /// While simulation is on, the chart follows the simulated value instead of the
            /// formatted one. The alarm prototypes make the same choice.
            /// </summary>
            protected override ScalableValue InputValueProperty
            {
                get
                {
                    // SimulationEnabled is checked on each get, so turning simulation on or off
                    // changes the plotted source at the next read without rebuilding the chart.
                    if (input1.SimulationEnabled) return this.input1.SimulatedValueProperty;
                    return this.input1.FormattedValueProperty;
                }
            }

            protected override void CreateView()
            {
                base.CreateView();
                supervChartView.Title = m_traduction.inputs(TRANSLATIONS.Trad.input.inputldName);
                supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            /// <summary>
            /// Runs the base setup first, then replaces the slider pens, icons and band brush with
            /// the device colours and icons. New pens and a new brush are created on each call.
            /// </summary>
            protected override void CreateMinMax()
            {
                base.CreateMinMax();
                this.minimumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1f);
                this.maximumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1f);
                this.minIcon.Icon = XALIS.XalisResources.MinIcon;
                this.maxIcon.Icon = XALIS.XalisResources.MaxIcon;
                this.minMaxBand.Brush = new SolidBrush(ZENRETIX_XALIS_Const.SecondaryColor);
            }

            public override void UpdateUnit(string u)
            {
                // A null or empty unit is replaced by the display label, so the chart always has a
                // unit text.
                if (string.IsNullOrEmpty(u)) u = TRANSLATIONS.Trad.GetString("ZENRETIX_DISPLAY");
                base.UpdateUnit(u);
            }

            /// <summary>
            /// Must equal the "formatted_value" column in GenerateReport.
            /// </summary>
            protected override string ReportKey { get { return "formatted_value"; } }
        }

        /// <summary>
        /// The alarm prototypes differ only in the number in the title and in the report key, which
        /// must match the "alarmN" columns in GenerateReport.
        /// </summary>
        public class Alarm1Prototype : SupervAlarmPrototype
        {
            /// <summary>
            /// The relay is passed to the base, which exposes the AnalogInput used below.
            /// </summary>
            public Alarm1Prototype (ZENRETIX_AlarmRelay ar) : base(ar)
            {
                this.Clear();
            }

            protected override ScalableValue InputValueProperty
            {
                get
                {
                    // Same source rule as Input1DisplayPrototype, so alarm charts follow the
                    // simulated value while simulation is on.
                    if (base.AnalogInput.SimulationEnabled) return base.AnalogInput.SimulatedValueProperty;
                    return base.AnalogInput.FormattedValueProperty;
                }
            }

            /// <summary>
            /// Must equal the "alarm1" column that GenerateReport builds for i = 1.
            /// </summary>
            protected override string ReportKey => "alarm1";

            protected override void CreateView()
            {
                base.CreateView();
                string format = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                // The translated format takes the alarm number as {0}, here 1.
                base.supervChartView.Title = string.Format(format, 1);
                base.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }
        }

        public class Alarm2Prototype : SupervAlarmPrototype
        {
            /// <summary>
            /// Same as Alarm1Prototype, with 2 in the title and report key.
            /// </summary>
            public Alarm2Prototype(ZENRETIX_AlarmRelay ar) : base(ar)
            {
                this.Clear();
            }

            protected override ScalableValue InputValueProperty
            {
                get
                {
                    if (base.AnalogInput.SimulationEnabled) return base.AnalogInput.SimulatedValueProperty;
                    return base.AnalogInput.FormattedValueProperty;
                }
            }

            protected override string ReportKey => "alarm2";

            protected override void CreateView()
            {
                base.CreateView();
                string format = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                // Alarm number 2 fills {0} in the shared title format.
                base.supervChartView.Title = string.Format(format, 2);
                base.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }
        }

        public class Alarm3Prototype : SupervAlarmPrototype
        {
            /// <summary>
            /// Same as Alarm1Prototype, with 3 in the title and report key. It is built only when
            /// the device has four alarms.
            /// </summary>
            public Alarm3Prototype(ZENRETIX_AlarmRelay ar) : base(ar)
            {
                this.Clear();
            }

            protected override ScalableValue InputValueProperty
            {
                get
                {
                    if (base.AnalogInput.SimulationEnabled) return base.AnalogInput.SimulatedValueProperty;
                    return base.AnalogInput.FormattedValueProperty;
                }
            }

            protected override string ReportKey => "alarm3";

            protected override void CreateView()
            {
                base.CreateView();
                string format = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                base.supervChartView.Title = string.Format(format, 3);
                base.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }
        }

        public class Alarm4Prototype : SupervAlarmPrototype
        {
            /// <summary>
            /// Same as Alarm1Prototype, with 4 in the title and report key.
            /// </summary>
            public Alarm4Prototype(ZENRETIX_AlarmRelay ar) : base(ar)
            {
                this.Clear();
            }

            protected override ScalableValue InputValueProperty
            {
                get
                {
                    if (base.AnalogInput.SimulationEnabled) return base.AnalogInput.SimulatedValueProperty;
                    return base.AnalogInput.FormattedValueProperty;
                }
            }

            protected override string ReportKey => "alarm4";

            protected override void CreateView()
            {
                base.CreateView();
                string format = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                base.supervChartView.Title = string.Format(format, 4);
                base.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }
        }

        /// <summary>
        /// The report key "output1" must match the column GenerateReport declares for output 1;
        /// Output2Prototype mirrors this with 2.
        /// </summary>
        public class Output1Prototype : SupervOutputPrototype
        {
            /// <summary>
            /// The analog output is passed to the base, which provides the value and min/max used
            /// by UpdateValue.
            /// </summary>
            public Output1Prototype(ZENRETIX_AnalogOutput ao) : base(ao)
            {
                this.Clear();
            }

            protected override void CreateView()
            {
                base.CreateView();
                string format = m_traduction.outputs(TRANSLATIONS.Trad.output.Out);
                // The output number 1 fills {0} in the translated Out format.
                base.supervChartView.Title = string.Format(format, 1);
                base.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            /// <summary>
            /// Uses the same colours and icons as the display-value chart, so the output charts
            /// match it.
            /// </summary>
            protected override void CreateMinMax()
            {
                base.CreateMinMax();
                base.minimumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1f);
                base.maximumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1f);
                base.minIcon.Icon = XALIS.XalisResources.MinIcon;
                base.maxIcon.Icon = XALIS.XalisResources.MaxIcon;
                base.minMaxBand.Brush = new SolidBrush(ZENRETIX_XALIS_Const.SecondaryColor);
            }

            protected override string ReportKey => "output1";
        }

        public class Output2Prototype : SupervOutputPrototype
        {
            /// <summary>
            /// Mirrors Output1Prototype for AnalogOutputs[2]. It is built only when the device
            /// reports two outputs.
            /// </summary>
            public Output2Prototype(ZENRETIX_AnalogOutput ao) : base(ao)
            {
                this.Clear();
            }

            protected override void CreateView()
            {
                base.CreateView();
                string format = m_traduction.outputs(TRANSLATIONS.Trad.output.Out);
                // Output number 2 fills {0} in the shared title format.
                base.supervChartView.Title = string.Format(format, 2);
                base.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            protected override void CreateMinMax()
            {
                base.CreateMinMax();
                base.minimumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1f);
                base.maximumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1f);
                base.minIcon.Icon = XALIS.XalisResources.MinIcon;
                base.maxIcon.Icon = XALIS.XalisResources.MaxIcon;
                base.minMaxBand.Brush = new SolidBrush(ZENRETIX_XALIS_Const.SecondaryColor);
            }

            /// <summary>
            /// Must equal the "output2" column that GenerateReport builds for i = 2.
            /// </summary>
            protected override string ReportKey => "output2";
        }
        #endregion
    }
}
