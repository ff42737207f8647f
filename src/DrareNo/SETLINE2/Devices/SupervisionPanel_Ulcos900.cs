/*
 * Shows one ULCOS 900 device in a WinForms supervision panel: its analog input, up to two alarm
 * relays and up to two analog outputs, each as a live value and a chart, with a report export. The
 * constructor builds the controls and then calls InitializeCharts, which creates one chart
 * prototype per channel from the device's alarm and output counts. RegisterEvents subscribes to
 * device events and runs each handler once, and Dispose removes the same handlers. Start,
 * UpdateCharts, Break, Clear, GenerateReport and DisposeCharts all visit the prototypes in the
 * same order: measure, display, alarms, then outputs. That keeps their sample indexes aligned.
 * Device events may arrive off the UI thread, so control updates are posted with BeginInvoke.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using DrareNo.SETLINE2.Chart;
using DrareNo.SETLINE2;
using ULCOS;


namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// Device alarms and outputs are indexed from 1, while the local alarms and outputs arrays are
    /// 0-based with length 0, 1 or 2. Every access pairs device index n with array slot n-1.
    /// </summary>
    public class SupervisionPanel_Ulcos900 : ZENRETIX_SupervisionPanel
    {
        /// <summary>
        /// Static, so the culture is taken once from whichever thread first uses the type. Later
        /// culture changes do not reach it.
        /// </summary>
        protected static readonly TRANSLATIONS.Trad m_traduction = new TRANSLATIONS.Trad(System.Threading.Thread.CurrentThread.CurrentUICulture);
        private System.Windows.Forms.TextBox mesurePhysiqueTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox valeurAffichageTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox maxAffichageTextBox;
        private System.Windows.Forms.TextBox minAffichageTextBox;
        private System.Windows.Forms.Button resetMinMaxButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label displayUnitLabel;
        private System.Windows.Forms.Label measureUnitLabel;
        private System.Windows.Forms.Panel alarmesPanel;
        private System.Windows.Forms.LinkLabel alarme2LinkLabel;
        private System.Windows.Forms.LinkLabel alarme1LinkLabel;
        private System.Windows.Forms.Panel output1Panel;
        private System.Windows.Forms.TextBox output1TextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label output1UnitLabel;
        private System.Windows.Forms.Panel output2Panel;
        private System.Windows.Forms.Label output2UnitLabel;
        private System.Windows.Forms.TextBox output2TextBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.FlowLayoutPanel mainFlowLayoutPanel;
        private DrareNo.Separator inputSeparator;
        private System.Windows.Forms.Panel inputPanel;
        private DrareNo.Separator output1Separator;
        private DrareNo.Separator output2Separator;
        private System.Windows.Forms.Button taring_button;
        /// <summary>
        /// Set only by the device constructor. It stays null when the panel is built with the
        /// parameterless constructor.
        /// </summary>
        private readonly ZENRETIX_ULCOS_900 ulcos;
        /// <summary>
        /// Charts the raw measured value of the analog input, in the measured unit.
        /// </summary>
        private SupervInputPrototype input1Measure;
        /// <summary>
        /// Charts the formatted value, or the simulated value while simulation is on, with its
        /// min/max band, in the display unit.
        /// </summary>
        private SupervInputPrototype input1Display;
        /// <summary>
        /// Never null after InitializeCharts, so the loops over it run zero times when no alarm is
        /// charted.
        /// </summary>
        private SupervAlarmPrototype[] alarms;
        /// <summary>
        /// Same rule as alarms: an empty array, never null, when the output count is not 1 or 2.
        /// </summary>
        private SupervOutputPrototype[] outputs;

        /// <summary>
        /// Removes every handler that RegisterEvents added, so the device no longer calls into this
        /// panel once it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && ulcos != null)
            {
                ulcos.AnalogInput.FormattedValueOffsetProperty.PropertyChanged -= FormattedValueOffsetProperty_PropertyChanged;
                ulcos.AnalogInput.FormattedValueProperty.PropertyChanged -= FormattedValueProperty_PropertyChanged;
                ulcos.AnalogInput.CaliberChanged -= AnalogInput_CaliberChanged;
                ulcos.AlarmsChanged -= ulcos_AlarmsChanged;
                // Uses the same count guards as RegisterEvents, so only output handlers that were
                // actually added are removed.
                if (ulcos.AnalogOutputsCount >= 1)
                    ulcos.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated -= Output1CaliberProperty_PropertyUpdated;
                if (ulcos.AnalogOutputsCount >= 2)
                    ulcos.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated -= Output2CaliberProperty_PropertyUpdated;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base disposal runs last, after this class has released its own subscriptions and
            // components.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control and applies sizes, positions and texts from the form's resources.
        /// SuspendLayout and ResumeLayout batch the layout work. The order of the adds to
        /// mainFlowLayoutPanel sets the stacking from top to bottom: alarm links, input section,
        /// output 1 section, output 2 section, each section under its separator.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupervisionPanel_Ulcos900));
            this.output2Panel = new System.Windows.Forms.Panel();
            this.output2UnitLabel = new System.Windows.Forms.Label();
            this.output2TextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.output1Panel = new System.Windows.Forms.Panel();
            this.output1UnitLabel = new System.Windows.Forms.Label();
            this.output1TextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.displayUnitLabel = new System.Windows.Forms.Label();
            this.resetMinMaxButton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.maxAffichageTextBox = new System.Windows.Forms.TextBox();
            this.minAffichageTextBox = new System.Windows.Forms.TextBox();
            this.valeurAffichageTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.measureUnitLabel = new System.Windows.Forms.Label();
            this.mesurePhysiqueTextBox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.alarmesPanel = new System.Windows.Forms.Panel();
            this.alarme2LinkLabel = new System.Windows.Forms.LinkLabel();
            this.alarme1LinkLabel = new System.Windows.Forms.LinkLabel();
            this.mainFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.inputSeparator = new DrareNo.Separator();
            this.inputPanel = new System.Windows.Forms.Panel();
            this.taring_button = new System.Windows.Forms.Button();
            this.output1Separator = new DrareNo.Separator();
            this.output2Separator = new DrareNo.Separator();
            this.output2Panel.SuspendLayout();
            this.output1Panel.SuspendLayout();
            this.alarmesPanel.SuspendLayout();
            this.mainFlowLayoutPanel.SuspendLayout();
            this.inputPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // output2Panel
            // 
            this.output2Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.output2Panel.Controls.Add(this.output2UnitLabel);
            this.output2Panel.Controls.Add(this.output2TextBox);
            this.output2Panel.Controls.Add(this.label7);
            resources.ApplyResources(this.output2Panel, "output2Panel");
            this.output2Panel.Name = "output2Panel";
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
            // output1Panel
            // 
            this.output1Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.output1Panel.Controls.Add(this.output1UnitLabel);
            this.output1Panel.Controls.Add(this.output1TextBox);
            this.output1Panel.Controls.Add(this.label5);
            resources.ApplyResources(this.output1Panel, "output1Panel");
            this.output1Panel.Name = "output1Panel";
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
            // displayUnitLabel
            // 
            resources.ApplyResources(this.displayUnitLabel, "displayUnitLabel");
            this.displayUnitLabel.Name = "displayUnitLabel";
            // 
            // resetMinMaxButton
            // 
            resources.ApplyResources(this.resetMinMaxButton, "resetMinMaxButton");
            this.resetMinMaxButton.Name = "resetMinMaxButton";
            this.resetMinMaxButton.UseVisualStyleBackColor = true;
            this.resetMinMaxButton.Click += new System.EventHandler(this.resetMinMaxButton_Click);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // maxAffichageTextBox
            // 
            resources.ApplyResources(this.maxAffichageTextBox, "maxAffichageTextBox");
            this.maxAffichageTextBox.Name = "maxAffichageTextBox";
            this.maxAffichageTextBox.ReadOnly = true;
            // 
            // minAffichageTextBox
            // 
            resources.ApplyResources(this.minAffichageTextBox, "minAffichageTextBox");
            this.minAffichageTextBox.Name = "minAffichageTextBox";
            this.minAffichageTextBox.ReadOnly = true;
            // 
            // valeurAffichageTextBox
            // 
            resources.ApplyResources(this.valeurAffichageTextBox, "valeurAffichageTextBox");
            this.valeurAffichageTextBox.Name = "valeurAffichageTextBox";
            this.valeurAffichageTextBox.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // measureUnitLabel
            // 
            resources.ApplyResources(this.measureUnitLabel, "measureUnitLabel");
            this.measureUnitLabel.Name = "measureUnitLabel";
            // 
            // mesurePhysiqueTextBox
            // 
            resources.ApplyResources(this.mesurePhysiqueTextBox, "mesurePhysiqueTextBox");
            this.mesurePhysiqueTextBox.Name = "mesurePhysiqueTextBox";
            this.mesurePhysiqueTextBox.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // alarmesPanel
            // 
            this.alarmesPanel.Controls.Add(this.alarme2LinkLabel);
            this.alarmesPanel.Controls.Add(this.alarme1LinkLabel);
            resources.ApplyResources(this.alarmesPanel, "alarmesPanel");
            this.alarmesPanel.Name = "alarmesPanel";
            // 
            // alarme2LinkLabel
            // 
            this.alarme2LinkLabel.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.alarme2LinkLabel, "alarme2LinkLabel");
            this.alarme2LinkLabel.Name = "alarme2LinkLabel";
            this.alarme2LinkLabel.TabStop = true;
            this.alarme2LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.alarme2LinkLabel_LinkClicked);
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
            this.mainFlowLayoutPanel.Controls.Add(this.alarmesPanel);
            this.mainFlowLayoutPanel.Controls.Add(this.inputSeparator);
            this.mainFlowLayoutPanel.Controls.Add(this.inputPanel);
            this.mainFlowLayoutPanel.Controls.Add(this.output1Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.output1Panel);
            this.mainFlowLayoutPanel.Controls.Add(this.output2Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.output2Panel);
            resources.ApplyResources(this.mainFlowLayoutPanel, "mainFlowLayoutPanel");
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
            this.inputSeparator.VisibleChanged += new System.EventHandler(this.inputSeparator_Changed);
            this.inputSeparator.CheckedChanged += new System.EventHandler(this.inputSeparator_Changed);
            // 
            // inputPanel
            // 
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
            resources.ApplyResources(this.inputPanel, "inputPanel");
            this.inputPanel.Name = "inputPanel";
            // 
            // taring_button
            // 
            resources.ApplyResources(this.taring_button, "taring_button");
            this.taring_button.Name = "taring_button";
            this.taring_button.UseVisualStyleBackColor = true;
            this.taring_button.Click += new System.EventHandler(this.taring_button_Click);
            // 
            // output1Separator
            // 
            resources.ApplyResources(this.output1Separator, "output1Separator");
            this.output1Separator.Checked = true;
            this.output1Separator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.output1Separator.FlatAppearance.BorderSize = 0;
            this.output1Separator.Name = "output1Separator";
            this.output1Separator.UseVisualStyleBackColor = true;
            this.output1Separator.VisibleChanged += new System.EventHandler(this.output1Separator_Changed);
            this.output1Separator.CheckedChanged += new System.EventHandler(this.output1Separator_Changed);
            // 
            // output2Separator
            // 
            resources.ApplyResources(this.output2Separator, "output2Separator");
            this.output2Separator.Checked = true;
            this.output2Separator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.output2Separator.FlatAppearance.BorderSize = 0;
            this.output2Separator.Name = "output2Separator";
            this.output2Separator.UseVisualStyleBackColor = true;
            this.output2Separator.VisibleChanged += new System.EventHandler(this.output2Separator_Changed);
            this.output2Separator.CheckedChanged += new System.EventHandler(this.output2Separator_Changed);
            // 
            // SupervisionPanel_Ulcos900
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainFlowLayoutPanel);
            this.Name = "SupervisionPanel_Ulcos900";
            this.output2Panel.ResumeLayout(false);
            this.output2Panel.PerformLayout();
            this.output1Panel.ResumeLayout(false);
            this.output1Panel.PerformLayout();
            this.alarmesPanel.ResumeLayout(false);
            this.mainFlowLayoutPanel.ResumeLayout(false);
            this.inputPanel.ResumeLayout(false);
            this.inputPanel.PerformLayout();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Stays null unless something adds components. Dispose checks for null before using it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        /// <summary>
        /// The device is passed to the base and also kept here, because InitializeCharts and every
        /// handler read it directly.
        /// </summary>
        public SupervisionPanel_Ulcos900(ZENRETIX_ULCOS_900 u) :
            base(u)
        {
            // Must be assigned before InitializeCharts, which dereferences ulcos immediately.
            ulcos = u;

            InitializeComponent();

            // Must follow InitializeComponent because it sets the visibility of alarmesPanel and
            // the separators created there.
            InitializeCharts();
        }


        protected override void RegisterEvents()
        {
            // Base registration runs first. The initial handler calls below then update controls
            // that already exist.
            base.RegisterEvents();

            // Offset and formatted-value changes both refresh the taring button, because its
            // enabled state depends on both properties.
            ulcos.AnalogInput.FormattedValueOffsetProperty.PropertyChanged += FormattedValueOffsetProperty_PropertyChanged;
            ulcos.AnalogInput.FormattedValueProperty.PropertyChanged += FormattedValueProperty_PropertyChanged;

            // register to caliber changes
            ulcos.AnalogInput.CaliberChanged += AnalogInput_CaliberChanged;
            ulcos.AlarmsChanged += ulcos_AlarmsChanged;

            // Handlers are run once right after subscribing, so the labels, units and alarm links
            // show the present state. Subscribing first means no change is lost between the two
            // steps.
            AnalogInput_CaliberChanged(this, new ZENRETIX_Input.CaliberEventArgs(ulcos.AnalogInput.Type, ulcos.AnalogInput.Caliber));
            // ulcos_AlarmsChanged ignores its arguments, so null is accepted here.
            ulcos_AlarmsChanged(this, null);

            // Device outputs are numbered from 1, while the local outputs array is 0-based, so
            // AnalogOutputs[1] pairs with outputs[0].
            if (ulcos.AnalogOutputsCount >= 1)
            {
                // Output handlers are added only for outputs that exist, so AnalogOutputs[1] and
                // [2] are indexed only when present.
                ulcos.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated += new EventHandler(Output1CaliberProperty_PropertyUpdated);
                // A null EventArgs is passed because the handler reads the unit from the device
                // rather than from its arguments.
                Output1CaliberProperty_PropertyUpdated(this, null);
            }

            if (ulcos.AnalogOutputsCount >= 2)
            {
                ulcos.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated += new EventHandler(Output2CaliberProperty_PropertyUpdated);
                Output2CaliberProperty_PropertyUpdated(this, null);
            }
        }

        /// <summary>
        /// Both property handlers only re-evaluate the taring button. The event arguments are not
        /// used.
        /// </summary>
        private void FormattedValueProperty_PropertyChanged(object sender, EventArgs e)
        {
            update_taring_button();
        }

        private void FormattedValueOffsetProperty_PropertyChanged(object sender, EventArgs e)
        {
            update_taring_button();
        }

        /// <summary>
        /// The unit is read once into u, so the posted label text and the chart unit match even if
        /// the caliber changes again before the UI thread runs. The label update is always posted,
        /// even when already on the UI thread.
        /// </summary>
        void Output1CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            string u = ulcos.AnalogOutputs[1].CaliberUnit;
            output1UnitLabel.BeginInvoke(new MethodInvoker(() => output1UnitLabel.Text = u));
            // Runs on the caller's thread; only the label text is posted to the UI thread.
            outputs[0].UpdateUnit(u);
        }

        /// <summary>
        /// Pairs AnalogOutputs[2] with outputs[1]. It is subscribed only when the count is at least
        /// 2, and only then does outputs have a second slot.
        /// </summary>
        void Output2CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            string u = ulcos.AnalogOutputs[2].CaliberUnit;
            output2UnitLabel.BeginInvoke(new MethodInvoker(() => output2UnitLabel.Text = u));
            outputs[1].UpdateUnit(u);
        }

        /// <summary>
        /// Touches controls directly, so it must run on the UI thread. AnalogInput_CaliberChanged
        /// either calls it there or posts it.
        /// </summary>
        private void UpdateUnitLabels(string measured, string displayed)
        {
            measureUnitLabel.Text = measured;
            displayUnitLabel.Text = displayed;
        }

        /// <summary>
        /// Refreshes the unit labels and every input and alarm chart unit after an input type or
        /// caliber change. For example, with args.Type T_mV the measured label and the measure
        /// chart show "mV", whatever MeasuredUnit reports, while the display label and the alarm
        /// charts get DisplayUnitString.
        /// </summary>
        private void AnalogInput_CaliberChanged(object sender, ZENRETIX_Input.CaliberEventArgs args)
        {
            // Both units are read before the switch, so the display unit always comes from the
            // input and only the measured unit can be overridden.
            string measuredUnit = ulcos.AnalogInput.MeasuredUnit;
            string displayUnit = ulcos.AnalogInput.DisplayUnitString;

            // Resistance and millivolt inputs get a fixed measured unit. Every other type keeps
            // MeasuredUnit as reported by the input.
            switch (args.Type)
            {
                case ZENRETIX_Input.Types.T_RES:
                    measuredUnit = "Ω";
                    break;

                case ZENRETIX_Input.Types.T_mV:
                    measuredUnit = "mV";
                    break;
            }

            // The unit strings are local copies, so the posted lambda uses the values computed
            // here and not ones re-read later.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => UpdateUnitLabels(measuredUnit, displayUnit)));
            }
            else
            {
                UpdateUnitLabels(measuredUnit, displayUnit);
            }

            // The chart units are updated on the calling thread, whether or not the labels had to
            // be marshalled.
            input1Measure.UpdateUnit(measuredUnit);
            // Input1DisplayPrototype replaces an empty or null display unit with a translated
            // label. The text label above still shows the raw string.
            input1Display.UpdateUnit(displayUnit);

            // The alarm charts plot the formatted (or simulated) input, so they take the display
            // unit rather than the measured one.
            foreach (var alarm in alarms)
            {
                alarm.UpdateUnit(displayUnit);
            }
        }



        /// <summary>
        /// Builds the controls only. ulcos, the prototypes and the arrays stay null, so the chart,
        /// report and event methods need the other constructor.
        /// </summary>
        public SupervisionPanel_Ulcos900()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the chart prototypes and sets which sections are visible, from the device counts.
        /// For example, AlarmsCount 2 and AnalogOutputsCount 1 give two alarm prototypes, a visible
        /// alarm panel, output section 1 shown and output section 2 hidden, and an outputs array of
        /// length 1.
        /// </summary>
        private void InitializeCharts()
        {
            // The measure prototype gets only the measured-value property. The display prototype
            // gets the whole input so it can switch between the formatted and simulated values.
            input1Measure = new Input1MeasurePrototype(ulcos.AnalogInput.MeasuredValueProperty);
            input1Display = new Input1DisplayPrototype(ulcos.AnalogInput);

            // Only counts of 1 or 2 create alarm prototypes. Any other count leaves an empty array
            // and hides the alarm panel.
            switch (ulcos.AlarmsCount)
            {
                case 1:
                    alarmesPanel.Visible = true;
                    alarms = new SupervAlarmPrototype[1]
                    {
                        new Alarm1Prototype(ulcos.Alarms[1])
                    };
                    break;

                case 2:
                    alarmesPanel.Visible = true;
                    alarms = new SupervAlarmPrototype[2]
                    {
                        new Alarm1Prototype(ulcos.Alarms[1]),
                        new Alarm2Prototype(ulcos.Alarms[2])
                    };
                    break;

                default:
                    alarmesPanel.Visible = false;
                    // An empty array rather than null lets Start, Clear, Break, UpdateCharts,
                    // GenerateReport and DisposeCharts loop without checks.
                    alarms = new SupervAlarmPrototype[0] { };
                    break;
            }

            // Setting a separator's Visible also drives its output panel through the separator
            // Changed handlers.
            switch (ulcos.AnalogOutputsCount)
            {
                case 1:
                    output1Separator.Visible = true;
                    output2Separator.Visible = false;
                    outputs = new SupervOutputPrototype[1]
                    {
                        new Output1Prototype(ulcos.AnalogOutputs[1])
                    };
                    break;

                case 2:
                    output1Separator.Visible = true;
                    output2Separator.Visible = true;
                    outputs = new SupervOutputPrototype[2]
                    {
                        new Output1Prototype(ulcos.AnalogOutputs[1]),
                        new Output2Prototype(ulcos.AnalogOutputs[2])
                    };
                    break;

                default:
                    // Hiding both separators also hides both output panels, because each panel
                    // shows only when its separator is visible and checked.
                    output1Separator.Visible = false;
                    output2Separator.Visible = false;
                    outputs = new SupervOutputPrototype[0] { };
                    break;
            }
        }

        /// <summary>
        /// The order is measure, display, alarms, then outputs.
        /// </summary>
        [Obsolete]
        protected override System.Collections.Generic.List<ChartView> GetChartViews()
        {
            // With two alarms and one output the list holds five views: measure, display, alarm 1,
            // alarm 2, output 1.
            List<ChartView> charts = new List<ChartView>();
            charts.Add(input1Measure.ChartView);
            charts.Add(input1Display.ChartView);

            foreach (var alarm in alarms)
            {
                charts.Add(alarm.ChartView);
            }

            foreach (var output in outputs)
            {
                charts.Add(output.ChartView);
            }

            return charts;
        }

        /// <summary>
        /// Copies the latest values into the read-only text boxes. The display prototype also fills
        /// the min and max boxes.
        /// </summary>
        protected override void UpdateCurrentValues()
        {
            input1Measure.UpdateValue(mesurePhysiqueTextBox);
            input1Display.UpdateValue(valeurAffichageTextBox, minAffichageTextBox, maxAffichageTextBox);

            // The count guards keep the indexes inside the outputs array, whose length matches the
            // count only for 1 or 2.
            if (ulcos.AnalogOutputsCount >= 1)
            {
                outputs[0].UpdateValue(output1TextBox);
            }

            if (ulcos.AnalogOutputsCount >= 2)
            {
                outputs[1].UpdateValue(output2TextBox);
            }
        }

        /// <summary>
        /// The base starts first, then every prototype gets the same period and window so their
        /// samples stay in step.
        /// </summary>
        public override void Start(decimal period_s, decimal window)
        {
            base.Start(period_s, window);

            input1Measure.Start(period_s, window);
            input1Display.Start(period_s, window);

            foreach (var alarm in alarms)
            {
                alarm.Start(period_s, window);
            }

            foreach (SupervOutputPrototype output in outputs)
            {
                output.Start(period_s, window);
            }

        }

        /// <summary>
        /// Clears the base and then every prototype together, so their point counts remain equal
        /// for GenerateReport.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            input1Measure.Clear();
            input1Display.Clear();

            foreach (var alarm in alarms)
            {
                alarm.Clear();
            }

            foreach (SupervOutputPrototype output in outputs)
            {
                output.Clear();
            }
        }

        /// <summary>
        /// Elapsed time is rounded to whole seconds, so 12.6 s becomes 13. UpdateCharts uses the
        /// same rule, so break marks and points share one time base.
        /// </summary>
        protected override void Break(DateTime startTime)
        {
            DateTime now = DateTime.Now;
            TimeSpan span = now - startTime;
            // Math.Round on a double rounds halves to even by default, so 12.5 s gives 12 and 13.5
            // s gives 14.
            decimal t = (decimal)Math.Round(span.TotalSeconds);

            input1Measure.BreakChart(t);
            input1Display.BreakChart(t);

            foreach (var alarm in alarms)
            {
                alarm.BreakChart(t);
            }

            foreach (SupervOutputPrototype output in outputs)
            {
                output.BreakChart(t);
            }

        }

        /// <summary>
        /// Adds one point per prototype at the same rounded time t. Two calls within the same
        /// rounded second therefore share a t value.
        /// </summary>
        protected override void UpdateCharts(DateTime startTime)
        {
            DateTime now = DateTime.Now;
            TimeSpan span = now - startTime;
            decimal t = (decimal)Math.Round(span.TotalSeconds);

            input1Measure.UpdateChart(t);
            input1Display.UpdateChart(t);

            foreach (var alarm in alarms)
            {
                alarm.UpdateChart(t);
            }

            foreach (SupervOutputPrototype output in outputs)
            {
                output.UpdateChart(t);
            }
        }

        /// <summary>
        /// Asks the device mapping to reset the stored min and max for the input. The text boxes
        /// change only when UpdateCurrentValues next reads them.
        /// </summary>
        private void resetMinMaxButton_Click(object sender, EventArgs e)
        {
            // Input index 1, the only analog input on this panel.
            ulcos.Mapping.ResetInputMinMax(1);
        }

        /// <summary>
        /// UpdateAlarms enables this link only while the alarm is latched, so a click only happens
        /// in that state.
        /// </summary>
        private void alarme1LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clearing the memorized state acknowledges the alarm. The link stays visible while
            // AlarmState is still true.
            ulcos.Alarms[1].MemorizedAlarmState = false;
        }

        private void alarme2LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Same acknowledgement as alarm 1. This link is hidden when fewer than two alarms
            // exist.
            ulcos.Alarms[2].MemorizedAlarmState = false;
        }

        /// <summary>
        /// Device alarm events may come from another thread, so the control update is posted when
        /// needed and run directly otherwise.
        /// </summary>
        private void ulcos_AlarmsChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() =>
                {
                    UpdateAlarms();
                }));
            }
            else
            {
                UpdateAlarms();
            }
        }

        /// <summary>
        /// Shows each alarm link from the two device states. Active and not latched gives visible
        /// but disabled. Latched gives visible and enabled. Neither gives hidden.
        /// </summary>
        private void UpdateAlarms()
        {
            if (ulcos.AlarmsCount >= 1)
            {
                // Shown while the alarm is active or latched, and clickable only when latched. The
                // non-short-circuit | reads both states.
                alarme1LinkLabel.Visible = ulcos.Alarms[1].AlarmState | ulcos.Alarms[1].MemorizedAlarmState;
                alarme1LinkLabel.Enabled = ulcos.Alarms[1].MemorizedAlarmState;
            }
            else
            {
                // With no alarm configured, the link is hidden and its handler can never index a
                // missing alarm.
                alarme1LinkLabel.Visible = false;
            }

            if (ulcos.AlarmsCount >= 2)
            {
                alarme2LinkLabel.Visible = ulcos.Alarms[2].AlarmState | ulcos.Alarms[2].MemorizedAlarmState;
                alarme2LinkLabel.Enabled = ulcos.Alarms[2].MemorizedAlarmState;
            }
            else
            {
                alarme2LinkLabel.Visible = false;
            }
        }

        /// <summary>
        /// Writes one chart table whose column keys must equal the prototypes' ReportKey values:
        /// measured_value, formatted_value with its min and max, alarm1, alarm2, output1 and
        /// output2. The rows are then filled by sample index.
        /// </summary>
        public override void GenerateReport(AbstractFileReport report, DateTime startTime)
        {
            ReportTable chartsData = report.CreateTable("charts", "Charts");
            chartsData.AddColumn("abs_time", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.TIME));
            chartsData.AddColumn("rel_time", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.REL_TIME));

            chartsData.AddColumn("measured_value", m_traduction.inputs(TRANSLATIONS.Trad.input.MEAS_VALUE));

            chartsData.AddColumn("formatted_value", m_traduction.inputs(TRANSLATIONS.Trad.input.FMT_VALUE));
            chartsData.AddColumn("formatted_value_min", m_traduction.inputs(TRANSLATIONS.Trad.input.FMT_VALUE_MIN));
            chartsData.AddColumn("formatted_value_max", m_traduction.inputs(TRANSLATIONS.Trad.input.FMT_VALUE_MAX));

            // Builds keys alarm1 and alarm2, matching the ReportKey of Alarm1Prototype and
            // Alarm2Prototype.
            for (int a = 1; a <= ulcos.AlarmsCount; a++)
            {
                string key = string.Format("alarm{0}", a);
                // The translated text carries a {0} placeholder filled with the alarm number,
                // matching the chart titles.
                string a_text = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                chartsData.AddColumn(key, string.Format(a_text, a));
            }

            // Builds keys output1 and output2, matching Output1Prototype and Output2Prototype. The
            // title text uses the same {0} format as their chart titles.
            for (int ao = 1; ao <= ulcos.AnalogOutputsCount; ao++)
            {
                string key = string.Format("output{0}", ao);
                string ao_text = m_traduction.outputs(TRANSLATIONS.Trad.output.AO);
                chartsData.AddColumn(key, string.Format(ao_text, ao));
            }

            // The row count follows input1Measure's points. The other prototypes are read at the
            // same index, which holds as long as they are started, cleared and updated together.
            for (int measure = 0; measure < input1Measure.PointsCount; measure++)
            {
                var row = chartsData.CreateRow();
                // The timestamp is a decimal count of seconds from startTime. It is cast to double
                // only for AddSeconds.
                var timestamp = input1Measure.GetTimestamp(measure);

                // Relative time is written in invariant culture, so a decimal point appears
                // regardless of the user's locale. Absolute time below uses the current culture.
                row.SetValue("rel_time", timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture));
                // Copying only the ticks yields an unspecified DateTimeKind. A start of 10:00:00
                // plus timestamp 90 gives 10:01:30.
                var abs_time = new DateTime(startTime.Ticks);
                abs_time = abs_time.AddSeconds((double)timestamp);
                row.SetValue("abs_time", abs_time.ToString());

                input1Measure.UpdateReport(row, measure);
                input1Display.UpdateReport(row, measure);

                foreach (var alarm in alarms)
                {
                    alarm.UpdateReport(row, measure);
                }

                foreach (var output in outputs)
                {
                    output.UpdateReport(row, measure);
                }
            }

            // The device configuration is written after the chart table.
            ulcos.PrintConfiguration(report);
        }





        #region Input1Measure
        /// <summary>
        /// Charts and reports the physical measured value. Its ReportKey ties its report cells to
        /// the measured_value column.
        /// </summary>
        public class Input1MeasurePrototype : SupervInputPrototype
        {
            public Input1MeasurePrototype(ScalableInputValue siv)
                : base(siv)
            {
                // Constructors clear the series so every prototype starts with no points before
                // Start.
                Clear();
            }

            /// <summary>
            /// The base view is built first, and then only the titles are set.
            /// </summary>
            protected override void CreateView()
            {
                base.CreateView();
                this.supervChartView.Title = m_traduction.inputs(TRANSLATIONS.Trad.input.MEAS_VALUE);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            /// <summary>
            /// Must stay equal to the column key added in GenerateReport, or this prototype's cells
            /// do not match a column.
            /// </summary>
            protected override string ReportKey
            {
                get { return "measured_value"; }
            }
        }
        #endregion

        #region Input1Display
        /// <summary>
        /// Passes the formatted value and its min and max properties to the base. It keeps the
        /// input so InputValueProperty can check simulation on each read.
        /// </summary>
        public class Input1DisplayPrototype : SupervInputPrototype
        {
            /// <summary>
            /// Kept only to read SimulationEnabled and choose between the simulated and formatted
            /// properties.
            /// </summary>
            ZENRETIX_ULCOS_900_AI input1;
            public Input1DisplayPrototype(ZENRETIX_ULCOS_900_AI ai1)
                : base(ai1.FormattedValueProperty, ai1.FormattedValueMinimumProperty, ai1.FormattedValueMaximumProperty)
            {
                input1 = ai1;
                Clear();
            }

            protected override ScalableValue InputValueProperty
            {
                get
                {
                    // In simulation the chart and min/max follow the simulated value instead of
                    // the formatted one.
                    if (this.input1.SimulationEnabled)
                    {
                        return this.input1.SimulatedValueProperty;
                    }
                    else
                        return this.input1.FormattedValueProperty;
                }
            }

            protected override void CreateView()
            {
                base.CreateView();
                this.supervChartView.Title = m_traduction.inputs(TRANSLATIONS.Trad.input.FMT_VALUE);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            /// <summary>
            /// Styles the min/max markers and band after the base creates them, so these settings
            /// replace the base defaults.
            /// </summary>
            protected override void CreateMinMax()
            {
                base.CreateMinMax();
                this.minimumSlider.LinePen = new Pen(ZENRETIX_ULCOS_Const.PrimaryColor, 1.0f);
                this.maximumSlider.LinePen = new Pen(ZENRETIX_ULCOS_Const.PrimaryColor, 1.0f);
                this.minIcon.Icon = UlcosResources.MinIcon;
                this.maxIcon.Icon = UlcosResources.MaxIcon;
                this.minMaxBand.Brush = new SolidBrush(ZENRETIX_ULCOS_Const.SecondaryColor);
            }


            // Overrides default resources display unit name
            public override void UpdateUnit(string u)
            {
                // An empty or null unit is replaced by a translated label, so the chart axis never
                // shows a blank unit.
                if (string.IsNullOrEmpty(u))
                {
                    u = TRANSLATIONS.Trad.GetString("ZENRETIX_DISPLAY");
                }
                base.UpdateUnit(u);
            }

            protected override string ReportKey
            {
                get { return "formatted_value"; }
            }
        }
        #endregion

        #region Alarm
        /// <summary>
        /// Charts alarm relay 1 against the input value it watches. Like the display prototype, it
        /// follows the simulated value while simulation is on.
        /// </summary>
        public class Alarm1Prototype : SupervAlarmPrototype
        {
            public Alarm1Prototype(ZENRETIX_AlarmRelay ar)
                : base(ar)
            {
                Clear();
            }

            protected override ScalableValue InputValueProperty
            {
                get
                {
                    if (this.AnalogInput.SimulationEnabled)
                    {
                        return this.AnalogInput.SimulatedValueProperty;
                    }
                    else
                        return this.AnalogInput.FormattedValueProperty;
                }
            }

            protected override string ReportKey
            {
                get { return "alarm1"; }
            }

            protected override void CreateView()
            {
                base.CreateView();

                string a1_text = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                // The number 1 fills the {0} in the translated alarm title, matching the alarm1
                // report column header.
                this.supervChartView.Title = string.Format(a1_text, 1);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }
        }

        /// <summary>
        /// Same as Alarm1Prototype except for the number 2 in its title and its alarm2 report key.
        /// </summary>
        public class Alarm2Prototype : SupervAlarmPrototype
        {
            public Alarm2Prototype(ZENRETIX_AlarmRelay ar)
                : base(ar)
            {
                Clear();
            }

            protected override ScalableValue InputValueProperty
            {
                get
                {
                    if (this.AnalogInput.SimulationEnabled)
                    {
                        return this.AnalogInput.SimulatedValueProperty;
                    }
                    else
                        return this.AnalogInput.FormattedValueProperty;
                }
            }

            protected override string ReportKey
            {
                get { return "alarm2"; }
            }

            protected override void CreateView()
            {
                base.CreateView();

                string a1_text = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                this.supervChartView.Title = string.Format(a1_text, 2);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }
        }
        #endregion

        #region Outputs
        /// <summary>
        /// Charts analog output 1. Its title number and report key must match the output1 column
        /// built in GenerateReport.
        /// </summary>
        public class Output1Prototype : SupervOutputPrototype
        {
            public Output1Prototype(ZENRETIX_AnalogOutput ao)
                : base(ao)
            {
                Clear();
            }

            protected override void CreateView()
            {
                base.CreateView();

                string a1_text = m_traduction.outputs(TRANSLATIONS.Trad.output.AO);
                this.supervChartView.Title = string.Format(a1_text, 1);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            protected override string ReportKey
            {
                get { return "output1"; }
            }
        }

        /// <summary>
        /// Same as Output1Prototype for output 2. It is created only when the device has two
        /// outputs.
        /// </summary>
        public class Output2Prototype : SupervOutputPrototype
        {
            public Output2Prototype(ZENRETIX_AnalogOutput ao)
                : base(ao)
            {
                Clear();
            }

            protected override void CreateView()
            {
                base.CreateView();

                string a1_text = m_traduction.outputs(TRANSLATIONS.Trad.output.AO);
                this.supervChartView.Title = string.Format(a1_text, 2);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            protected override string ReportKey
            {
                get { return "output2"; }
            }
        }
        #endregion

        #region Separator Events Handling
        /// <summary>
        /// Wired to both VisibleChanged and CheckedChanged, so the panel follows either a section
        /// being hidden or a separator being unchecked.
        /// </summary>
        private void inputSeparator_Changed(object sender, EventArgs e)
        {
            // A panel shows only when its separator is both visible and checked. Hiding the
            // separator therefore also hides the panel.
            inputPanel.Visible = inputSeparator.Visible && inputSeparator.Checked;
            // Re-fits the flow panel after a section is shown or collapsed.
            this.FixPanelHeight(mainFlowLayoutPanel);
        }

        private void output1Separator_Changed(object sender, EventArgs e)
        {
            output1Panel.Visible = output1Separator.Visible && output1Separator.Checked;
            // Each separator handler recomputes the flow panel height after its section changes.
            this.FixPanelHeight(mainFlowLayoutPanel);
        }

        private void output2Separator_Changed(object sender, EventArgs e)
        {
            output2Panel.Visible = output2Separator.Visible && output2Separator.Checked;
            this.FixPanelHeight(mainFlowLayoutPanel);
        }
        #endregion

        /// <summary>
        /// The base load runs first. The taring button state is then set here, after the window
        /// exists.
        /// </summary>
        protected override void OnLoad()
        {
            base.OnLoad();

            update_taring_button();
        }

        /// <summary>
        /// The offset is written back to the device. The resulting offset and formatted-value
        /// changes then re-evaluate the button through the property handlers.
        /// </summary>
        private void taring_button_Click(object sender, EventArgs e)
        {
            // Subtracts the value shown right now from the offset. For example, offset 2.0 and
            // reading 5.3 give offset -3.3. A second click right away subtracts the new reading as
            // well.
            ulcos.AnalogInput.Offset -= ulcos.AnalogInput.FormattedValueProperty.Value;
        }

        private void update_taring_button()
        {
            // Always posted, even from the UI thread, because the property events may arrive on
            // another thread. BeginInvoke needs the window handle to exist, so this is first
            // reached from OnLoad.
            BeginInvoke(new MethodInvoker(() =>
            {
                // The button is hidden entirely when the device does not support an offset.
                taring_button.Visible = ulcos.AnalogInput.FormattedValueOffsetProperty.IsSupported;
                // Enabled only when the offset can be written and the current formatted value is
                // valid: the negations are De Morgan's form of "not read-only and valid".
                taring_button.Enabled = !(ulcos.AnalogInput.FormattedValueOffsetProperty.IsReadOnly || !ulcos.AnalogInput.FormattedValueProperty.Valid);
            }));
        }

        /// <summary>
        /// Disposes every prototype in the same order used everywhere else, relying on the arrays
        /// being non-null.
        /// </summary>
        protected override void DisposeCharts()
        {
            // Prototypes are released before the base disposes its own chart resources.
            input1Measure.Dispose();
            input1Display.Dispose();

            foreach (var alarm in alarms)
            {
                alarm.Dispose();
            }

            foreach (SupervOutputPrototype output in outputs)
            {
                output.Dispose();
            }

            base.DisposeCharts();
        }

    }
}
