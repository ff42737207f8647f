/*
 * Supervises a ZENRETIX_ULCOS_600I: the analog input's value, minimum and maximum, the frequency,
 * up to two alarm labels and up to two analog outputs, with one chart prototype per quantity. The
 * device constructor builds the controls and then the prototypes, sized from the device's alarm
 * and output counts. RegisterEvents subscribes to caliber, alarm and output-caliber changes and
 * runs each handler once so units and labels start filled. Start, Clear, UpdateCurrentValues,
 * UpdateCharts and Break pass on to every prototype, with one relative time shared by all.
 * GenerateReport writes one row per stored point, and Dispose removes the subscriptions
 * RegisterEvents added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

using DrareNo.SETLINE2.Chart;
using DrareNo.SETLINE2.Devices;
using DrareNo.SETLINE2;
using System.Threading;
using System.Globalization;

namespace DrareNo.SETLINE2.Devices
{
	/// <summary>
	/// The device goes to ZENRETIX_SupervisionPanel's constructor. The overrides below fill in its
	/// chart, value, report and disposal hooks.
	/// </summary>
	public class SupervisionPanel_Ulcos600I : ZENRETIX_SupervisionPanel
	{
		/// <summary>
		/// Only the other constructor sets ulcos and builds the chart prototypes. After this one,
		/// those fields and the alarms and outputs arrays stay null.
		/// </summary>
		public SupervisionPanel_Ulcos600I()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Stays null after the parameterless constructor, and Dispose checks for that before
        /// unsubscribing.
        /// </summary>
        readonly ZENRETIX_ULCOS_600I ulcos;

        public SupervisionPanel_Ulcos600I(ZENRETIX_ULCOS_600I u)
            : base(u)
		{
            ulcos = u;

            // InitializeComponent must run first, because InitializeCharts changes the Visible
            // state of panels and separators that it creates.
            InitializeComponent();

            // Hiding a separator here raises its VisibleChanged handler, which also hides the
            // matching output panel.
            InitializeCharts();
		}

        /// <summary>
        /// Static, so the culture is read once, from whichever thread first touches the type. Later
        /// UI culture changes do not change these titles.
        /// </summary>
        protected static readonly TRANSLATIONS.Trad m_traduction = new TRANSLATIONS.Trad(Thread.CurrentThread.CurrentUICulture);

        SupervInputPrototype input2Frequency;
        SupervInputPrototype input1Current;
        /// <summary>
        /// With the device constructor these arrays are never null, only possibly empty, so the
        /// loops over them need no null check.
        /// </summary>
        SupervAlarmPrototype[] alarms;
        SupervOutputPrototype[] outputs;

        private System.Windows.Forms.Panel input1Panel;
        private System.Windows.Forms.TextBox valeurAffichageTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox maxAffichageTextBox;
        private System.Windows.Forms.TextBox minAffichageTextBox;
        private System.Windows.Forms.Button resetAffichageButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label displayUnitLabel;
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
        private System.Windows.Forms.Label frequencyUnitLabel;
        private System.Windows.Forms.TextBox frequenceTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.FlowLayoutPanel mainFlowLayoutPanel;
        private DrareNo.Separator input1Separator;
        private DrareNo.Separator output1Separator;
        private DrareNo.Separator output2Separator;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// This reads alarms and outputs, so it must run after InitializeCharts, which the device
        /// constructor has already called.
        /// </summary>
        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            ulcos.AnalogInput.CaliberChanged += AnalogInput_CaliberChanged;
            ulcos.AlarmsChanged += ulcos_AlarmsChanged;

            // populate charts
            AnalogInput_CaliberChanged(this, new ZENRETIX_Input.CaliberEventArgs(ulcos.AnalogInput.Type, ulcos.AnalogInput.Caliber));

            // The handler ignores its arguments, so passing null just forces an initial refresh of
            // the alarm labels.
            ulcos_AlarmsChanged(this, null);

            // Device outputs are numbered from 1, while the outputs array is indexed from 0.
            // AnalogOutputs[1] belongs to outputs[0].
            if (outputs.Length >= 1)
            {
                // output 1
                ulcos.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated += Output1CaliberProperty_PropertyUpdated;
                // update charts
                Output1CaliberProperty_PropertyUpdated(this, null);
            }

            // Both checks use outputs.Length, which InitializeCharts sets from AnalogOutputsCount,
            // so a device with no outputs gets no output subscription.
            if (outputs.Length >= 2)
            {
                // output 2
                ulcos.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated += Output2CaliberProperty_PropertyUpdated;
                // update charts
                Output2CaliberProperty_PropertyUpdated(this, null);
            }
        }

        /// <summary>
        /// The unit is read on the calling thread and captured. Only the label write is marshalled
        /// to the UI thread, while the chart unit is updated on the caller's thread.
        /// </summary>
        void Output1CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            string u = this.ulcos.AnalogOutputs[1].CaliberUnit;
            // BeginInvoke needs the label's window handle, so this handler works only once the
            // panel's handle exists.
            output1UnitLabel.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate()
            {
                this.output1UnitLabel.Text = u;
            }));

            // outputs[0] always exists here, because the handler is subscribed only when
            // outputs.Length is at least 1.
            outputs[0].UpdateUnit(u);
        }

        void Output2CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            // Mirrors output 1, with AnalogOutputs[2] feeding output2UnitLabel and outputs[1].
            string u = this.ulcos.AnalogOutputs[2].CaliberUnit;
            output2UnitLabel.BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate()
            {
                this.output2UnitLabel.Text = u;
            }));

            outputs[1].UpdateUnit(u);
        }

        /// <summary>
        /// Touches a control, so it runs only on the UI thread. Both of its callers marshal there
        /// first.
        /// </summary>
        void UpdateUnitLabels(string displayed)
        {
            this.displayUnitLabel.Text = displayed;
        }

        /// <summary>
        /// The unit always comes from the device, not from args.
        /// </summary>
        void AnalogInput_CaliberChanged(object sender, ZENRETIX_Input.CaliberEventArgs args)
		{
            string displayUnit = this.ulcos.AnalogInput.DisplayUnitString;

            // The call is marshalled only from another thread, and on the UI thread the label is
            // set at once.
            if (InvokeRequired)
				BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate() { UpdateUnitLabels(displayUnit); }));
			else
				UpdateUnitLabels(displayUnit);

            // Unlike the label, the chart units are updated on whichever thread raised the event.
            input1Current.UpdateUnit(displayUnit);
            // The alarm charts plot the analog input value, so they take the input's display unit.
            foreach (SupervAlarmPrototype a in this.alarms) { a.UpdateUnit(displayUnit); }
		}

        void InitializeCharts()
        {
            // Both input prototypes are always built, whatever the alarm and output counts.
            input2Frequency = new Input2FrequencyPrototype(this.ulcos.FrequencyInput);
            input1Current = new Input1DisplayPrototype(ulcos.AnalogInput);

            // Any count other than 1 or 2, including 0, leaves the alarms array empty and hides
            // the panel.
            if (ulcos.AlarmsCount == 1)
            {
                this.alarmesPanel.Visible = true;
                // Alarms is indexed by alarm number from 1, while the alarms array starts at 0.
                this.alarms = new SupervAlarmPrototype[] { new Alarm1Prototype(ulcos.Alarms[1]) };
            }
            else if (ulcos.AlarmsCount == 2)
            {
                this.alarmesPanel.Visible = true;
                this.alarms = new SupervAlarmPrototype[] { new Alarm1Prototype(ulcos.Alarms[1]), new Alarm2Prototype(ulcos.Alarms[2]) };
            }
            else
            {
                // Hiding the panel also hides both alarm labels inside it, whatever UpdateAlarms
                // sets on them.
                this.alarmesPanel.Visible = false;
                this.alarms = new SupervAlarmPrototype[] { };
            }

            // As with alarms, only counts of 1 or 2 create output charts, and any other count
            // hides both separators.
            if (ulcos.AnalogOutputsCount == 1)
            {
                this.output1Separator.Visible = true;
                this.output2Separator.Visible = false;
                this.outputs = new SupervOutputPrototype[] { new Output1Prototype(ulcos.AnalogOutputs[1]) };
            }
            else if (ulcos.AnalogOutputsCount == 2)
            {
                this.output1Separator.Visible = true;
                this.output2Separator.Visible = true;
                this.outputs = new SupervOutputPrototype[] { new Output1Prototype(ulcos.AnalogOutputs[1]), new Output2Prototype(ulcos.AnalogOutputs[2]) };
            }
            else
            {
                this.output1Separator.Visible = false;
                this.output2Separator.Visible = false;
                this.outputs = new SupervOutputPrototype[] { };
            }
        }

        [Obsolete]
        protected override List<ChartView> GetChartViews()
        {
            // Views come in the order frequency, input, alarms, outputs. They come from the
            // prototypes, so this needs InitializeCharts to have run.
            List<ChartView> list = new List<ChartView>();
            list.Add(input2Frequency.ChartView);
            list.Add(input1Current.ChartView);
            foreach (var a in this.alarms) { list.Add(a.ChartView); }
            foreach (var o in this.outputs) { list.Add(o.ChartView); }

            return list;
        }

        protected override void UpdateCurrentValues()
        {
            // The frequency prototype fills one box, while input1Current fills value, minimum and
            // maximum.
            input2Frequency.UpdateValue(this.frequenceTextBox);

            input1Current.UpdateValue(this.valeurAffichageTextBox, this.minAffichageTextBox, this.maxAffichageTextBox);

            // These checks keep the indexes inside the outputs array, which has as many entries as
            // outputs created above.
            if (outputs.Length >= 1)
                outputs[0].UpdateValue(this.output1TextBox);
            if (outputs.Length >= 2)
                outputs[1].UpdateValue(this.output2TextBox);
    	}

        /// <summary>
        /// The base starts first, then every prototype with the same period and window.
        /// </summary>
        public override void Start(decimal period_s, decimal window)
        {
            base.Start(period_s, window);

            input2Frequency.Start(period_s, window);
            input1Current.Start(period_s, window);

            foreach (var a in alarms) a.Start(period_s, window);
            foreach (var o in outputs) o.Start(period_s, window);
        }

        public override void Clear()
        {
            base.Clear();

            input2Frequency.Clear();
            input1Current.Clear();

            foreach (var a in alarms) a.Clear();
            foreach (var o in outputs) o.Clear();
        }

        protected override void Break(DateTime startTime)
        {
            DateTime dtActual = DateTime.Now;
            TimeSpan span = dtActual - startTime;
            // Whole seconds, using Math.Round's default round-half-to-even. For example, 12.5 s
            // gives 12 and 13.5 s gives 14. Every chart receives the same relTime, so their points
            // line up by index.
            decimal relTime = (decimal)Math.Round(span.TotalSeconds);

            input2Frequency.BreakChart(relTime);
            input1Current.BreakChart(relTime);

            foreach (var a in alarms) a.BreakChart(relTime);
            foreach (var o in outputs) o.BreakChart(relTime);
        }

        protected override void UpdateCharts(DateTime startTime)
        {
            DateTime dtActual = DateTime.Now;
            TimeSpan span = dtActual - startTime;
            // This uses the same rounding as Break, so break markers and points share one time
            // scale.
            decimal relTime = (decimal)Math.Round(span.TotalSeconds);

            input2Frequency.UpdateChart(relTime);
            input1Current.UpdateChart(relTime);

            foreach (var a in alarms) a.UpdateChart(relTime);
            foreach (var o in outputs) o.UpdateChart(relTime);
        }

        /// <summary>
        /// Only the current value is passed to the base, with no minimum or maximum properties.
        /// </summary>
        public class Input2FrequencyPrototype : SupervInputPrototype
        {
            readonly ZENRETIX_ULCOS_600_FI input2;

            /// <summary>
            /// The base receives only the formatted property, while InputValueProperty picks
            /// between it and the simulated value on every read.
            /// </summary>
            public Input2FrequencyPrototype(ZENRETIX_ULCOS_600_FI ai2)
                : base(ai2.FormattedValueProperty)
            {
                this.input2 = ai2;
                this.Clear();
            }

            /// <summary>
            /// When simulation is on, the simulated value is plotted instead of the formatted
            /// measurement.
            /// </summary>
            protected override ScalableValue InputValueProperty
            {
                get
                {
                    // Checked on every read, so turning simulation on or off switches the plotted
                    // source at once.
                    if (input2.SimulationEnabled)
                        return input2.SimulatedValueProperty;
                    return input2.FormattedValueProperty;
                }
            }

            protected override void CreateView()
            {
                base.CreateView();

                supervChartView.Title = TRANSLATIONS.Trad.GetString("ELEC_FREQUENCY");
                supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            /// <summary>
            /// This must match a column key added in GenerateReport, otherwise UpdateReport has no
            /// column to fill.
            /// </summary>
            protected override string ReportKey
            {
                get { return "frequency_value"; }
            }
        }

        public class Input1DisplayPrototype : SupervInputPrototype
        {
            readonly ZENRETIX_AlternatingInput input1;

            /// <summary>
            /// Unlike the frequency prototype, this one passes minimum and maximum properties to
            /// the base as well as the value.
            /// </summary>
            public Input1DisplayPrototype(ZENRETIX_AlternatingInput ai1)
                : base(ai1.FormattedValueProperty, ai1.FormattedValueMinimumProperty, ai1.FormattedValueMaximumProperty)
            {
                this.input1 = ai1;
                this.Clear();
            }

            protected override ScalableValue InputValueProperty
            {
                get 
                {
                    if (input1.SimulationEnabled)
                        return input1.SimulatedValueProperty;
                    return input1.FormattedValueProperty; 
                }
            }

            protected override void CreateView()
            {
                base.CreateView();

                supervChartView.Title = TRANSLATIONS.Trad.GetString("ELEC_CURRENT");
                supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            /// <summary>
            /// Restyles, after the base call, the sliders, icons and band it uses.
            /// </summary>
            protected override void CreateMinMax()
            {
                base.CreateMinMax();

                // Each call makes new Pen and SolidBrush objects.
                minimumSlider.LinePen = new Pen(ZENRETIX_ULCOS_Const.PrimaryColor, 1f);
                maximumSlider.LinePen = new Pen(ZENRETIX_ULCOS_Const.PrimaryColor, 1f);

                minIcon.Icon = ULCOS.UlcosResources.MinIcon;
                maxIcon.Icon = ULCOS.UlcosResources.MaxIcon;

                minMaxBand.Brush = new SolidBrush(ZENRETIX_ULCOS_Const.SecondaryColor);
            }

            /// <summary>
            /// An empty or null unit is replaced, on the chart only, by a translated fallback. The
            /// displayUnitLabel still receives the raw string.
            /// </summary>
            public override void UpdateUnit(string u)
            {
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

        public class Alarm1Prototype : SupervAlarmPrototype
        {
            public Alarm1Prototype(ZENRETIX_AlarmRelay ar) : base(ar)
            {
                this.Clear();
            }

            /// <summary>
            /// The alarm chart plots the relay's analog input, not the relay state.
            /// </summary>
            protected override ScalableValue InputValueProperty
            {
                get {
                    if (base.AnalogInput.SimulationEnabled)
                        return base.AnalogInput.SimulatedValueProperty;

                    return base.AnalogInput.FormattedValueProperty; 
                }
            }

            /// <summary>
            /// Must equal the key alarm1, which GenerateReport builds from alarm number 1.
            /// </summary>
            protected override string ReportKey
            {
                get { return "alarm1"; }
            }

            protected override void CreateView()
            {
                base.CreateView();

                string title = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                // The translated title is a format string, and {0} receives the alarm number.
                supervChartView.Title = string.Format(title, 1);
                supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }
        }

        public class Alarm2Prototype : SupervAlarmPrototype
        {
            public Alarm2Prototype(ZENRETIX_AlarmRelay ar)
                : base(ar)
            {
                this.Clear();
            }

            protected override ScalableValue InputValueProperty
            {
                get {
                    if (base.AnalogInput.SimulationEnabled)
                        return base.AnalogInput.SimulatedValueProperty;

                    return base.AnalogInput.FormattedValueProperty; 
                }
            }

            protected override string ReportKey
            {
                get { return "alarm2"; }
            }

            protected override void CreateView()
            {
                base.CreateView();

                string title = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                supervChartView.Title = string.Format(title, 2);
                supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }
        }

        public class Output1Prototype : SupervOutputPrototype
        {
            public Output1Prototype(ZENRETIX_AnalogOutput ao)
                : base(ao)
            {
                this.Clear();
            }

            protected override void CreateView()
            {
                base.CreateView();

                // The shared static translator is used here, so the title follows the culture
                // captured when the type was initialized.
                string title = SupervisionPanel_Ulcos600I.m_traduction.outputs(TRANSLATIONS.Trad.output.OUT_OUTPUT_ID);
                supervChartView.Title = string.Format(title, 1);
                supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            protected override string ReportKey
            {
                // Must equal the key output1, which GenerateReport builds from output number 1.
                get { return "output1"; }
            }
        }

        public class Output2Prototype : SupervOutputPrototype
        {
            public Output2Prototype(ZENRETIX_AnalogOutput ao)
                : base(ao)
            {
                this.Clear();
            }

            protected override void CreateView()
            {
                base.CreateView();

                string title = SupervisionPanel_Ulcos600I.m_traduction.outputs(TRANSLATIONS.Trad.output.OUT_OUTPUT_ID);
                supervChartView.Title = string.Format(title, 2);
                supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");
            }

            protected override string ReportKey
            {
                get { return "output2"; }
            }
        }

        private void resetMinMaxButton_Click(object sender, EventArgs e)
		{
            // Resets the minimum and maximum of input 1 on the device.
            ulcos.Mapping.ResetInputMinMax(1);
		}


		private void alarme1LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Acknowledging clears only the latched state. If AlarmState is still true, the label
			// stays visible but becomes disabled.
			ulcos.Alarms[1].MemorizedAlarmState = false;
		}

		private void alarme2LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ulcos.Alarms[2].MemorizedAlarmState = false;
		}

		void ulcos_AlarmsChanged(object sender, EventArgs e)
		{
			// AlarmsChanged may come from another thread, so UpdateAlarms is marshalled to the UI
			// thread when needed.
			if (InvokeRequired)
				BeginInvoke(new System.Windows.Forms.MethodInvoker(delegate() { UpdateAlarms(); }));
			else
				UpdateAlarms();
		}

		void UpdateAlarms()
		{
            // A label for an alarm the device does not count is always hidden, so Alarms is read
            // only at indexes up to AlarmsCount.
            if (ulcos.AlarmsCount >= 1)
            {
                // The label shows while the alarm is active or latched. It is clickable only while
                // latched, so only a latched alarm can be acknowledged.
                alarme1LinkLabel.Visible = ulcos.Alarms[1].AlarmState | ulcos.Alarms[1].MemorizedAlarmState;
                alarme1LinkLabel.Enabled = ulcos.Alarms[1].MemorizedAlarmState;
            }
            else
                alarme1LinkLabel.Visible = false;

            if (ulcos.AlarmsCount >= 2)
            {
                alarme2LinkLabel.Visible = ulcos.Alarms[2].AlarmState | ulcos.Alarms[2].MemorizedAlarmState;
                alarme2LinkLabel.Enabled = ulcos.Alarms[2].MemorizedAlarmState;
            }
            else
                alarme2LinkLabel.Visible = false;
		}

        /// <summary>
        /// The column keys added here must equal the ReportKey values of the prototypes.
        /// </summary>
        public override void GenerateReport(AbstractFileReport report, DateTime startTime)
        {
            ReportTable table = report.CreateTable("charts", "Charts");
            // These titles come from the static translator, so they follow the culture captured
            // when the type was first touched.
            table.AddColumn("abs_time", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.MISC_TIME));
            table.AddColumn("rel_time", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.MISC_TIME_SEC));
            table.AddColumn("measured_value", m_traduction.inputs(TRANSLATIONS.Trad.input.IN_INPUT1));
            // The frequency title uses the same GetString key as the frequency chart's title.
            table.AddColumn("frequency_value", TRANSLATIONS.Trad.GetString("ELEC_FREQUENCY"));
            table.AddColumn("formatted_value", m_traduction.inputs(TRANSLATIONS.Trad.input.IN_CURRENT));
            table.AddColumn("formatted_value_min", m_traduction.inputs(TRANSLATIONS.Trad.input.IN_CURRENT_MIN));
            table.AddColumn("formatted_value_max", m_traduction.inputs(TRANSLATIONS.Trad.input.IN_CURRENT_MAX));
            // One column is added per counted alarm and output. This follows the device counts,
            // not the sizes of the alarms and outputs arrays.
            for (int i = 1; i <= ulcos.AlarmsCount; i++)
            {
                // For example, an AlarmsCount of 2 adds alarm1 and alarm2, matching
                // Alarm1Prototype's and Alarm2Prototype's keys.
                string aId = String.Format("alarm{0}", i);
                string alarmTitle = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");
                table.AddColumn(aId, string.Format(alarmTitle, i));
            }
            for (int i = 1; i <= ulcos.AnalogOutputsCount; i++)
            {
                string oId = String.Format("output{0}", i);
                string outputStr = m_traduction.outputs(TRANSLATIONS.Trad.output.OUT_OUTPUT_ID);
                table.AddColumn(oId, string.Format(outputStr, i));
            }

            // Row count and timestamps come from input1Current alone. This relies on every
            // prototype holding the same number of points, since all are updated together with one
            // relTime.
            for (int i = 0; i < this.input1Current.PointsCount; i++)
            {
                ReportGroup rg = table.CreateRow();

                decimal valueTimestamp = this.input1Current.GetTimestamp(i);
                // Invariant culture keeps '.' as the decimal separator whatever the UI culture is.
                rg.SetValue("rel_time", valueTimestamp.ToString(CultureInfo.InvariantCulture));
                // Copying through Ticks leaves the result with DateTimeKind.Unspecified.
                DateTime dt = new DateTime(startTime.Ticks);
                // For example, a start at 10:00:00 with a timestamp of 75 gives 10:01:15.
                dt = dt.AddSeconds((double)valueTimestamp);
                // Unlike rel_time, this is formatted with the current culture.
                rg.SetValue("abs_time", dt.ToString());

                // Each prototype writes point i into its own column, found by its ReportKey.
                this.input2Frequency.UpdateReport(rg, i);
                this.input1Current.UpdateReport(rg, i);
                foreach (var a in alarms) a.UpdateReport(rg, i);
                foreach (var o in outputs) o.UpdateReport(rg, i);
            }

            // The device configuration is printed after the chart table is fully filled.
            this.ulcos.PrintConfiguration(report);
        }

        private void input1Separator_Changed(object sender, EventArgs e)
        {
            // The panel is shown only when the separator is both visible and checked. Hiding the
            // separator for an absent output hides the panel whatever its check state. Both
            // VisibleChanged and CheckedChanged lead here.
            this.input1Panel.Visible = this.input1Separator.Visible && this.input1Separator.Checked;
            FixPanelHeight(mainFlowLayoutPanel);
        }

        private void output1Separator_Changed(object sender, EventArgs e)
        {
            this.output1Panel.Visible = this.output1Separator.Visible && this.output1Separator.Checked;
            FixPanelHeight(mainFlowLayoutPanel);
        }

        private void output2Separator_Changed(object sender, EventArgs e)
        {
            this.output2Panel.Visible = this.output2Separator.Visible && this.output2Separator.Checked;
            FixPanelHeight(mainFlowLayoutPanel);
        }

        protected override void OnLoad()
        {
            base.OnLoad();
        }

        protected override void DisposeCharts()
        {
            // The chart prototypes are disposed before the base disposes its own chart resources.
            input1Current.Dispose();
            input2Frequency.Dispose();
            foreach (var a in alarms) a.Dispose();
            foreach (var o in outputs) o.Dispose();

            base.DisposeCharts();
        }

        protected override void Dispose(bool disposing)
        {
            // Only the device constructor sets ulcos. The output checks mirror RegisterEvents, so
            // each removal matches a subscription that was made.
            if (disposing && ulcos != null)
            {
                ulcos.AnalogInput.CaliberChanged -= AnalogInput_CaliberChanged;
                ulcos.AlarmsChanged -= ulcos_AlarmsChanged;
                if (outputs.Length >= 1)
                    ulcos.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated -= Output1CaliberProperty_PropertyUpdated;
                if (outputs.Length >= 2)
                    ulcos.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated -= Output2CaliberProperty_PropertyUpdated;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events, while sizes, positions and texts come from
        /// this type's resources through ApplyResources. All three separators start checked, so
        /// each panel's visibility then depends only on its separator's Visible state.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupervisionPanel_Ulcos600I));
            this.output2Panel = new System.Windows.Forms.Panel();
            this.output2UnitLabel = new System.Windows.Forms.Label();
            this.output2TextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.output1Panel = new System.Windows.Forms.Panel();
            this.output1UnitLabel = new System.Windows.Forms.Label();
            this.output1TextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.input1Panel = new System.Windows.Forms.Panel();
            this.frequencyUnitLabel = new System.Windows.Forms.Label();
            this.displayUnitLabel = new System.Windows.Forms.Label();
            this.frequenceTextBox = new System.Windows.Forms.TextBox();
            this.resetAffichageButton = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.maxAffichageTextBox = new System.Windows.Forms.TextBox();
            this.minAffichageTextBox = new System.Windows.Forms.TextBox();
            this.valeurAffichageTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.alarmesPanel = new System.Windows.Forms.Panel();
            this.alarme2LinkLabel = new System.Windows.Forms.LinkLabel();
            this.alarme1LinkLabel = new System.Windows.Forms.LinkLabel();
            this.mainFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.input1Separator = new DrareNo.Separator();
            this.output1Separator = new DrareNo.Separator();
            this.output2Separator = new DrareNo.Separator();
            this.output2Panel.SuspendLayout();
            this.output1Panel.SuspendLayout();
            this.input1Panel.SuspendLayout();
            this.alarmesPanel.SuspendLayout();
            this.mainFlowLayoutPanel.SuspendLayout();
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
            // input1Panel
            // 
            this.input1Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.input1Panel.Controls.Add(this.frequencyUnitLabel);
            this.input1Panel.Controls.Add(this.displayUnitLabel);
            this.input1Panel.Controls.Add(this.frequenceTextBox);
            this.input1Panel.Controls.Add(this.resetAffichageButton);
            this.input1Panel.Controls.Add(this.label12);
            this.input1Panel.Controls.Add(this.label4);
            this.input1Panel.Controls.Add(this.label3);
            this.input1Panel.Controls.Add(this.maxAffichageTextBox);
            this.input1Panel.Controls.Add(this.minAffichageTextBox);
            this.input1Panel.Controls.Add(this.valeurAffichageTextBox);
            this.input1Panel.Controls.Add(this.label2);
            resources.ApplyResources(this.input1Panel, "input1Panel");
            this.input1Panel.Name = "input1Panel";
            // 
            // frequencyUnitLabel
            // 
            resources.ApplyResources(this.frequencyUnitLabel, "frequencyUnitLabel");
            this.frequencyUnitLabel.Name = "frequencyUnitLabel";
            // 
            // displayUnitLabel
            // 
            resources.ApplyResources(this.displayUnitLabel, "displayUnitLabel");
            this.displayUnitLabel.Name = "displayUnitLabel";
            // 
            // frequenceTextBox
            // 
            resources.ApplyResources(this.frequenceTextBox, "frequenceTextBox");
            this.frequenceTextBox.Name = "frequenceTextBox";
            this.frequenceTextBox.ReadOnly = true;
            // 
            // resetAffichageButton
            // 
            resources.ApplyResources(this.resetAffichageButton, "resetAffichageButton");
            this.resetAffichageButton.Name = "resetAffichageButton";
            this.resetAffichageButton.UseVisualStyleBackColor = true;
            this.resetAffichageButton.Click += new System.EventHandler(this.resetMinMaxButton_Click);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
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
            this.mainFlowLayoutPanel.Controls.Add(this.input1Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.input1Panel);
            this.mainFlowLayoutPanel.Controls.Add(this.output1Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.output1Panel);
            this.mainFlowLayoutPanel.Controls.Add(this.output2Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.output2Panel);
            resources.ApplyResources(this.mainFlowLayoutPanel, "mainFlowLayoutPanel");
            this.mainFlowLayoutPanel.Name = "mainFlowLayoutPanel";
            // 
            // input1Separator
            // 
            resources.ApplyResources(this.input1Separator, "input1Separator");
            this.input1Separator.Checked = true;
            this.input1Separator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.input1Separator.FlatAppearance.BorderSize = 0;
            this.input1Separator.Name = "input1Separator";
            this.input1Separator.UseVisualStyleBackColor = true;
            this.input1Separator.VisibleChanged += new System.EventHandler(this.input1Separator_Changed);
            this.input1Separator.CheckedChanged += new System.EventHandler(this.input1Separator_Changed);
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
            // SupervisionPanel_Ulcos600I
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainFlowLayoutPanel);
            this.Name = "SupervisionPanel_Ulcos600I";
            this.output2Panel.ResumeLayout(false);
            this.output2Panel.PerformLayout();
            this.output1Panel.ResumeLayout(false);
            this.output1Panel.PerformLayout();
            this.input1Panel.ResumeLayout(false);
            this.input1Panel.PerformLayout();
            this.alarmesPanel.ResumeLayout(false);
            this.mainFlowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
