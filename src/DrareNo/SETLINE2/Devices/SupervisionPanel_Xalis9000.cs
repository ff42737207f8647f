/*
 * Supervises one device's analog input, its alarm relays and up to two analog outputs in a Windows
 * Forms panel. Device property events refresh the unit labels, the alarm link labels and the
 * taring button, while the UpdateCurrentValues and UpdateCharts overrides push current values into
 * read-only text boxes and chart samples. The constructor keeps the device in xalis and builds the
 * controls; InitializeCharts then creates two input chart prototypes and, depending on the device
 * counts, one prototype per alarm and per output, held in input1Measure, input1Display, alarms and
 * outputs. Start, UpdateCharts, Break, Clear, GenerateReport and DisposeCharts walk those
 * prototypes in the same order, and UpdateCharts and Break share one rounded elapsed-seconds clock
 * so every chart's points line up. Device collections are numbered from 1 while the prototype
 * arrays start at 0, and Dispose detaches the handlers RegisterEvents attached, using the same
 * output-count guards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DrareNo.SETLINE2.Chart;
using System.Drawing;
using System.Globalization;
using DrareNo.SETLINE2.Devices;
using TRANSLATIONS;
using DrareNo.SETLINE2;
using System.Threading;
using XALIS;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// This is the supervision panel for one input, up to four alarms and up to two analog outputs.
    /// It feeds the charts, the live value boxes and the report.
    /// </summary>
    public class SupervisionPanel_Xalis9000 : ZENRETIX_SupervisionPanel
    {
        #region Constructor
        /// <summary>
        /// The translator is created once per type with the UI culture of the thread that first
        /// touches the class. A later culture change is not picked up.
        /// </summary>
        protected static readonly Trad m_traduction = new Trad(Thread.CurrentThread.CurrentUICulture);

        /// <summary>
        /// The device every handler, chart prototype and button action reads from. It is set only
        /// by the device constructor and stays null for an instance built with the parameterless
        /// constructor, which is why Dispose tests it before unsubscribing.
        /// </summary>
        private readonly ZENRETIX_XALIS_9000 xalis;

        /// <summary>
        /// The base constructor receives the device first. The steps that follow depend on xalis
        /// and on the designer controls, so their order matters.
        /// </summary>
        public SupervisionPanel_Xalis9000(ZENRETIX_XALIS_9000 x)
            : base(x)
        {
            // xalis must be set before InitializeCharts, which reads AlarmsCount,
            // AnalogOutputsCount and the device's input, alarms and outputs.
            xalis = x;

            // Builds the controls and wires the separator VisibleChanged handlers.
            // InitializeCharts sets Visible on those separators and on alarme12Panel, so it must
            // run after this call.
            InitializeComponent();

            // Creates the prototypes and hides the alarm and output sections the device does not
            // have. After this call alarms and outputs are non-null arrays, possibly empty, which
            // the fan-out methods iterate without null checks.
            InitializeCharts();
        }

        #endregion

        #region DataSources events mgmt

        /// <summary>
        /// Attaches device events and then calls each handler once, so labels and charts show the
        /// current state before any event fires. The base registration runs first.
        /// </summary>
        protected override void RegisterEvents()
        {
            base.RegisterEvents();

            // The taring button depends on both the offset and the formatted value, so a change to
            // either refreshes it.
            xalis.AnalogInput.FormattedValueOffsetProperty.PropertyChanged += FormattedValueOffsetProperty_PropertyChanged;
            // Both property handlers end in update_taring_button, which does its own UI-thread
            // marshalling.
            xalis.AnalogInput.FormattedValueProperty.PropertyChanged += FormattedValueProperty_PropertyChanged;

            // A caliber change can switch the input type and its units. The handler refreshes both
            // unit labels and the units of the input and alarm charts.
            xalis.AnalogInput.CaliberChanged += AnalogInput_CaliberChanged;
            xalis.AlarmsChanged += xalis_AlarmsChanged;
            // Handlers are called once here with the current state, because the events fire only
            // on later changes. The null event args are never read by xalis_AlarmsChanged.
            AnalogInput_CaliberChanged(this, new ZENRETIX_Input.CaliberEventArgs(xalis.AnalogInput.Type, xalis.AnalogInput.Caliber));
            xalis_AlarmsChanged(this, null);

            if (xalis.AnalogOutputsCount >= 1)
            {
                // Device outputs and alarms are numbered from 1, while the outputs and alarms
                // arrays start at 0. So AnalogOutputs[1] pairs with outputs[0].
                xalis.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated += Output1CaliberProperty_PropertyUpdated;
                // The handler ignores its event args, so null is passed. This primes output 1's
                // label and chart unit with the current caliber unit.
                Output1CaliberProperty_PropertyUpdated(this, null);
            }

            if (xalis.AnalogOutputsCount >= 2)
            {
                // Output 2 is AnalogOutputs[2] on the device and outputs[1] in the prototype
                // array.
                xalis.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated += Output2CaliberProperty_PropertyUpdated;
                Output2CaliberProperty_PropertyUpdated(this, null);
            }
        }

        /// <summary>
        /// Any change to the formatted value can flip its Valid flag, which decides whether taring
        /// is enabled.
        /// </summary>
        void FormattedValueProperty_PropertyChanged(object sender, EventArgs e)
        {
            update_taring_button();
        }

        /// <summary>
        /// A change to the offset property can change whether it is supported or read-only, which
        /// drives the button's visibility and enabled state.
        /// </summary>
        void FormattedValueOffsetProperty_PropertyChanged(object sender, EventArgs e)
        {
            update_taring_button();
        }

        /// <summary>
        /// Reads the caliber unit of device output 1 and applies it to output 1's unit label and to
        /// outputs[0], the prototype created for that output.
        /// </summary>
        void Output1CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            string u = xalis.AnalogOutputs[1].CaliberUnit;
            // The unit is read before dispatch so the queued delegate uses the value current at
            // event time.
            output1UnitLabel.BeginInvoke((MethodInvoker)delegate
            {
                output1UnitLabel.Text = u;
            });
            // This chart unit update runs on the raising thread; only the label text is marshalled
            // to the UI thread. It assumes InitializeCharts has already put an entry in outputs.
            outputs[0].UpdateUnit(u);
        }

        /// <summary>
        /// Same steps as output 1, applied to device output 2, output2UnitLabel and outputs[1].
        /// </summary>
        void Output2CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            string u = xalis.AnalogOutputs[2].CaliberUnit;
            output2UnitLabel.BeginInvoke((MethodInvoker)delegate
            {
                output2UnitLabel.Text = u;
            });
            // outputs[1] is the Output2Prototype that InitializeCharts creates when the device
            // reports two outputs.
            outputs[1].UpdateUnit(u);
        }

        /// <summary>
        /// Writes control text directly, so it must run on the UI thread.
        /// AnalogInput_CaliberChanged ensures this by calling it directly or through BeginInvoke.
        /// </summary>
        void UpdateUnitLabels(string measured, string displayed)
        {
            measureUnitLabel.Text = measured;
            displayUnitLabel.Text = displayed;
        }

        /// <summary>
        /// Only args.Type is read, to choose a unit override. The units themselves come from the
        /// input's current properties, not from the event args.
        /// </summary>
        void AnalogInput_CaliberChanged(object sender, ZENRETIX_Input.CaliberEventArgs args)
        {
            // The measured unit is the default. The switch below replaces it for two input types.
            string measuredUnit = xalis.AnalogInput.MeasuredUnit;
            string displayUnit = xalis.AnalogInput.DisplayUnitString;

            // Resistor and millivoltmeter inputs get fixed units instead of MeasuredUnit. Every
            // other type keeps the unit the input reports.
            switch(args.Type)
            {
                // For example, a Resistor input shows "Ω" on the label and on the measured chart
                // whatever MeasuredUnit reports.
                case ZENRETIX_Input.Types.Resistor:
                    measuredUnit = "Ω";
                    break;
                case ZENRETIX_Input.Types.Millivoltmeter:
                    measuredUnit = "mV";
                    break;
            }

            // CaliberChanged may be raised off the UI thread, so only the label update is
            // marshalled. The chart unit updates below run on the calling thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    UpdateUnitLabels(measuredUnit, displayUnit);
                });
            }
            else
            {
                UpdateUnitLabels(measuredUnit, displayUnit);
            }

            // The measured chart gets the measured unit and the display chart gets the display
            // unit. Input1DisplayPrototype substitutes a placeholder if the display unit is empty.
            input1Measure.UpdateUnit(measuredUnit);
            input1Display.UpdateUnit(displayUnit);

            // Alarm charts use the display unit because they plot the displayed input value.
            foreach (SupervAlarmPrototype alarm in alarms)
                alarm.UpdateUnit(displayUnit);
        }
        #endregion

        /// <summary>
        /// This constructor builds only the controls. The device and the chart prototypes stay
        /// null, so supervision methods cannot run on an instance built this way.
        /// </summary>
        public SupervisionPanel_Xalis9000()
        {
            // Builds the controls only. InitializeCharts and RegisterEvents-based wiring are not
            // done here.
            InitializeComponent();
        }

        #region Charts mgmt

        /// <summary>
        /// Builds every chart prototype from the device counts and sets which sections are visible.
        /// It runs once, from the device constructor, so a later change in the counts is not
        /// reflected.
        /// </summary>
        private void InitializeCharts()
        {
            // initialize input 1
            input1Measure = new Input1MeasurePrototype(xalis.AnalogInput.MeasuredValueProperty);
            // The display prototype takes the whole input rather than one property, so it can
            // switch between the simulated and formatted values each time it reads.
            input1Display = new Input1DisplayPrototype(xalis.AnalogInput);

            // Only alarm counts of 1, 2 and 4 get chart prototypes. Any other count gives an empty
            // array and hides the alarm panel.
            if (xalis.AlarmsCount == 1)
            {
                alarme12Panel.Visible = true;
                // Alarm relays are read from xalis.Alarms starting at index 1, and the prototype
                // for alarm N sits at alarms[N-1].
                alarms = new SupervAlarmPrototype[]{new Alarm1Prototype(xalis.Alarms[1])};
            }
            else if (xalis.AlarmsCount == 2)
            {
                alarme12Panel.Visible = true;
                alarms = new SupervAlarmPrototype[] { new Alarm1Prototype(xalis.Alarms[1]), new Alarm2Prototype(xalis.Alarms[2]) };
            }
            else if (xalis.AlarmsCount == 4)
            {
                alarme12Panel.Visible = true;
                // A count of 3 is not matched here and falls to the else branch. The alarm panel
                // is then hidden and no alarm charts are made, while UpdateAlarms and
                // GenerateReport still act on the count.
                alarms = new SupervAlarmPrototype[] { new Alarm1Prototype(xalis.Alarms[1]), new Alarm2Prototype(xalis.Alarms[2]),
                                                        new Alarm3Prototype(xalis.Alarms[3]), new Alarm4Prototype(xalis.Alarms[4])};
            }
            else
            {
                // Hiding alarme12Panel hides all four alarm link labels with it, whatever
                // UpdateAlarms later sets on them.
                alarme12Panel.Visible = false;
                alarms = new SupervAlarmPrototype[] {};
            }

            // Output prototypes exist only for counts 1 and 2. Changing a separator's Visible
            // fires its VisibleChanged handler, which shows or hides the matching panel and
            // resizes the layout.
            if (xalis.AnalogOutputsCount == 1)
            {
                // With one output, output2Separator is hidden; its VisibleChanged handler then
                // sets output2Panel.Visible to false, because the panel needs its separator to be
                // both visible and checked.
                output1Separator.Visible = true;
                output2Separator.Visible = false;
                outputs = new SupervOutputPrototype[] { new Output1Prototype(xalis.AnalogOutputs[1]) };
            }
            else if (xalis.AnalogOutputsCount == 2)
            {
                output1Separator.Visible = true;
                output2Separator.Visible = true;                
                outputs = new SupervOutputPrototype[] { new Output1Prototype(xalis.AnalogOutputs[1]), new Output2Prototype(xalis.AnalogOutputs[2]) };
            }
            else
            {
                output1Separator.Visible = false;
                output2Separator.Visible = false;
                // With no outputs, or more than two, both output sections are hidden and no output
                // charts are created.
                outputs = new SupervOutputPrototype[] { };
            }
        }

        // Supervision panel charts in device
        private SupervInputPrototype input1Measure;
        /// <summary>
        /// input1Measure charts the raw measured value, and input1Display charts the formatted
        /// value with its minimum and maximum. Both are created in InitializeCharts and stay null
        /// for a panel built with the parameterless constructor.
        /// </summary>
        private SupervInputPrototype input1Display;
        /// <summary>
        /// Holds 0, 1, 2 or 4 alarm prototypes; alarms[k] charts device alarm k+1.
        /// </summary>
        private SupervAlarmPrototype[] alarms;
        /// <summary>
        /// Holds 0, 1 or 2 output prototypes; outputs[k] charts device output k+1 and is read by
        /// index in the caliber handlers and UpdateCurrentValues.
        /// </summary>
        private SupervOutputPrototype[] outputs;

        #region All chart prototypes

        /// <summary>
        /// Charts the input's measured value, the one property handed to the base.
        /// </summary>
        public class Input1MeasurePrototype : SupervInputPrototype
        {
            /// <summary>
            /// Each prototype calls Clear in its constructor, after the base constructor has run.
            /// </summary>
            public Input1MeasurePrototype(ScalableInputValue siv) : base(siv) { Clear(); }

            /// <summary>
            /// The base builds the chart view first; this override only replaces the title and the
            /// X-axis title.
            /// </summary>
            protected override void CreateView()
            {
                base.CreateView();
                // The input titles come from the shared m_traduction instance, while the time axis
                // title uses the static Trad.GetString lookup.
                supervChartView.Title = m_traduction.inputs(Trad.input.AI_MEASURED);
                supervChartView.XTitle = Trad.GetString("APP_TIME");
            }

            /// <summary>
            /// Report keys must match the column ids created in GenerateReport, or UpdateReport
            /// writes to a column that does not exist.
            /// </summary>
            protected override string ReportKey
            {
                get { return "measured_value"; }
            }
        }

        /// <summary>
        /// Charts the formatted input value. It passes the formatted minimum and maximum properties
        /// to the base as well, which is why this prototype has min and max sliders.
        /// </summary>
        public class Input1DisplayPrototype : SupervInputPrototype
        {
            /// <summary>
            /// Kept so that InputValueProperty can check SimulationEnabled on each read.
            /// </summary>
            private ZENRETIX_XALIS_9000_AI input1;
            public Input1DisplayPrototype(ZENRETIX_XALIS_9000_AI ai1)
                : base(ai1.FormattedValueProperty, ai1.FormattedValueMinimumProperty, ai1.FormattedValueMaximumProperty)
            {
                input1 = ai1;
                Clear();
            }

            /// <summary>
            /// The getter is read on each access, so switching simulation on or off changes the
            /// charted source without rebuilding the prototype.
            /// </summary>
            protected override ScalableValue InputValueProperty{
                get{
                    // For example, while simulation is on, samples come from
                    // SimulatedValueProperty; when simulation is turned off, the next read returns
                    // FormattedValueProperty.
                    if (input1.SimulationEnabled)
			            return input1.SimulatedValueProperty;
                    else
                        return input1.FormattedValueProperty;
                }
            }

            protected override void CreateView()
            {
                base.CreateView();
                supervChartView.Title = m_traduction.inputs(Trad.input.AI_DISPLAY);
                supervChartView.XTitle = Trad.GetString("APP_TIME");
            }
            /// <summary>
            /// The base creates the sliders, icons and band first. This override then restyles them
            /// with the device's primary and secondary colours and icons.
            /// </summary>
            protected override void CreateMinMax()
            {
                base.CreateMinMax();
                // Both slider lines use the primary colour at one pixel wide.
                this.minimumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1);
                this.maximumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1);
                minIcon.Icon = XalisResources.MinIcon;
                maxIcon.Icon = XalisResources.MaxIcon;
                this.minMaxBand.Brush = new SolidBrush(ZENRETIX_XALIS_Const.SecondaryColor);
            }

            /// <summary>
            /// An empty or null unit is replaced by a translated placeholder so the chart never
            /// shows a blank unit.
            /// </summary>
            public override void UpdateUnit(string u)
            {
                // For example, "" and null both become the ZENRETIX_DISPLAY text, while "bar" is
                // passed through unchanged.
                if (string.IsNullOrEmpty(u))
                {
                    u = Trad.GetString("ZENRETIX_DISPLAY");
                }
                base.UpdateUnit(u);
            }

            /// <summary>
            /// GenerateReport creates a matching "formatted_value" column.
            /// </summary>
            protected override string ReportKey
            {
                get { return "formatted_value"; }
            }
        }

        /// <summary>
        /// Charts alarm relay 1 against the input value. AnalogInput is a member of the base
        /// prototype and is not set here.
        /// </summary>
        public class Alarm1Prototype : SupervAlarmPrototype
        {
            /// <summary>
            /// The relay is passed to the base, and the chart is cleared once the base is built.
            /// </summary>
            public Alarm1Prototype(ZENRETIX_AlarmRelay ar) : base(ar) { Clear(); }
            /// <summary>
            /// Alarms chart the simulated or displayed input value, which is why UpdateUnit gives
            /// them the display unit rather than the measured unit.
            /// </summary>
            protected override ScalableValue InputValueProperty
            {
                get
                {
                    if (AnalogInput.SimulationEnabled)
                        return AnalogInput.SimulatedValueProperty;
                    else
                        return AnalogInput.FormattedValueProperty;
                }
            }
            /// <summary>
            /// Matches the id GenerateReport builds with string.Format("alarm{0}", 1).
            /// </summary>
            protected override string ReportKey
            {
                get { return "alarm1"; }
            }

            /// <summary>
            /// The chart title is the ZENRETIX_ALARM_ID pattern filled with the alarm number, the
            /// same text GenerateReport uses for the column header.
            /// </summary>
            protected override void CreateView()
            {
                base.CreateView();
                string pattern = Trad.GetString("ZENRETIX_ALARM_ID");
                supervChartView.Title = string.Format(pattern, 1);
                supervChartView.XTitle = Trad.GetString("APP_TIME");
            }
        }

        /// <summary>
        /// Same as Alarm1Prototype except for the alarm number in the title and the "alarm2" report
        /// key.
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
                    if (AnalogInput.SimulationEnabled)
                        return AnalogInput.SimulatedValueProperty;
                    else
                        return AnalogInput.FormattedValueProperty;
                }
            }
            protected override string ReportKey
            {
                get { return "alarm2"; }
            }

            protected override void CreateView()
            {
                base.CreateView();
                string pattern = Trad.GetString("ZENRETIX_ALARM_ID");
                supervChartView.Title = string.Format(pattern, 2);
                supervChartView.XTitle = Trad.GetString("APP_TIME");
            }

        }

        /// <summary>
        /// Same as Alarm1Prototype except for the alarm number 3 and the "alarm3" key. It is
        /// created only when the device reports four alarms.
        /// </summary>
        public class Alarm3Prototype : SupervAlarmPrototype
        {
            public Alarm3Prototype(ZENRETIX_AlarmRelay ar)
                : base(ar)
            {
                Clear();
            }
            protected override ScalableValue InputValueProperty
            {
                get
                {
                    if (AnalogInput.SimulationEnabled)
                        return AnalogInput.SimulatedValueProperty;
                    else
                        return AnalogInput.FormattedValueProperty;
                }
            }
            protected override string ReportKey
            {
                get { return "alarm3"; }
            }

            protected override void CreateView()
            {
                base.CreateView();
                string pattern = Trad.GetString("ZENRETIX_ALARM_ID");
                supervChartView.Title = string.Format(pattern, 3);
                supervChartView.XTitle = Trad.GetString("APP_TIME");
            }

        }

        /// <summary>
        /// Same as Alarm1Prototype except for the alarm number 4 and the "alarm4" key, the last
        /// entry of a four-alarm array.
        /// </summary>
        public class Alarm4Prototype : SupervAlarmPrototype
        {
            public Alarm4Prototype(ZENRETIX_AlarmRelay ar)
                : base(ar)
            {
                Clear();
            }
            protected override ScalableValue InputValueProperty
            {
                get
                {
                    if (AnalogInput.SimulationEnabled)
                        return AnalogInput.SimulatedValueProperty;
                    else
                        return AnalogInput.FormattedValueProperty;
                }
            }
            protected override string ReportKey
            {
                get { return "alarm4"; }
            }

            protected override void CreateView()
            {
                base.CreateView();
                string pattern = Trad.GetString("ZENRETIX_ALARM_ID");
                supervChartView.Title = string.Format(pattern, 4);
                supervChartView.XTitle = Trad.GetString("APP_TIME");
            }
        }

        /// <summary>
        /// Charts analog output 1 with min and max sliders. The relation to the device output comes
        /// entirely from the base constructor.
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
                // The OP_OUTPUT pattern takes the output number as its first argument, as the
                // report column headers do.
                string pattern = m_traduction.outputs(Trad.output.OP_OUTPUT);
                supervChartView.Title = string.Format(pattern, 1);
                supervChartView.XTitle = Trad.GetString("APP_TIME");
            }

            /// <summary>
            /// Uses the same styling as Input1DisplayPrototype.CreateMinMax, so the output and
            /// display charts look alike.
            /// </summary>
            protected override void CreateMinMax()
            {
                base.CreateMinMax();
                this.minimumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1);
                this.maximumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1);
                minIcon.Icon = XalisResources.MinIcon;
                maxIcon.Icon = XalisResources.MaxIcon;
                this.minMaxBand.Brush = new SolidBrush(ZENRETIX_XALIS_Const.SecondaryColor);
            }

            /// <summary>
            /// GenerateReport creates "output1" along with "output1_min" and "output1_max" for this
            /// output.
            /// </summary>
            protected override string ReportKey
            {
                get { return "output1"; }
            }
        }

        /// <summary>
        /// Same as Output1Prototype except for the number 2 in the title and the "output2" report
        /// key.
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
                string pattern = m_traduction.outputs(Trad.output.OP_OUTPUT);
                supervChartView.Title = string.Format(pattern, 2);
                supervChartView.XTitle = Trad.GetString("APP_TIME");
            }

            protected override void CreateMinMax()
            {
                base.CreateMinMax();
                this.minimumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1);
                this.maximumSlider.LinePen = new Pen(ZENRETIX_XALIS_Const.PrimaryColor, 1);
                minIcon.Icon = XalisResources.MinIcon;
                maxIcon.Icon = XalisResources.MaxIcon;
                this.minMaxBand.Brush = new SolidBrush(ZENRETIX_XALIS_Const.SecondaryColor);
            }

            protected override string ReportKey
            {
                get { return "output2"; }
            }
        }

        #endregion

        /// <summary>
        /// Returns the views in the same order the other fan-out methods use: measured input,
        /// displayed input, alarms in array order, then outputs in array order.
        /// </summary>
        [Obsolete]
        protected override List<ChartView> GetChartViews()
        {
            List<ChartView> charts = new List<ChartView>();
            charts.Add(input1Measure.ChartView);
            charts.Add(input1Display.ChartView);
            foreach (SupervAlarmPrototype alarm in alarms)
                charts.Add(alarm.ChartView);
            foreach (SupervOutputPrototype output in outputs)
                charts.Add(output.ChartView);
            return charts;
        }

        #endregion

        #region Update user interface

        // Panel variables updated periodically
        protected override void UpdateCurrentValues()
        {
            // The measured value fills one text box; the displayed value also fills the minimum
            // and maximum boxes.
            input1Measure.UpdateValue(mesurePhysiqueTextBox);
            input1Display.UpdateValue(valeurAffichageTextBox, minAffichageTextBox, maxAffichageTextBox);
            // outputs indexes are guarded by the device count because outputs may hold fewer
            // entries than the maximum of two.
            if (xalis.AnalogOutputsCount >= 1)
            {
                // Guarded by the device count rather than outputs.Length, so this relies on
                // InitializeCharts having created an entry for each output counted here.
                outputs[0].UpdateValue(output1TextBox, minSortie1TextBox, maxSortie1TextBox);
            }
            if (xalis.AnalogOutputsCount >= 2)
            {
                outputs[1].UpdateValue(output2TextBox, minSortie2TextBox, maxSortie2TextBox);
            }

        }

        // Supervision starting
        public override void Start(decimal period_s, decimal window)
        {
            // The base starts first, then every prototype gets the same period and window so all
            // charts sample in step.
            base.Start(period_s, window);
            // Starting of the plotting of input charts
            input1Measure.Start(period_s, window);
            // Every prototype receives the same period and window.
            input1Display.Start(period_s, window);
            foreach (SupervAlarmPrototype alarm in alarms)
                alarm.Start(period_s, window);
            foreach (SupervOutputPrototype output in outputs)
                output.Start(period_s, window);
       }

        // Clear of the panel display
        public override void Clear()
        {
            // The base clears first, then each prototype in the usual order.
            base.Clear();

            input1Measure.Clear();
            input1Display.Clear();
            foreach (SupervAlarmPrototype alarm in alarms)
                alarm.Clear();
            foreach (SupervOutputPrototype output in outputs)
                output.Clear();
        }

		/// <summary>
		/// Elapsed time is rounded to whole seconds with Math.Round's default to-even rule, so 12.6
		/// s gives 13 and 2.5 s gives 2. Keep this identical to UpdateCharts so breaks and points
		/// share one time axis.
		/// </summary>
		protected override void Break(DateTime startTime)
		{
				// Compute current time since Panel started
				DateTime dateNow = System.DateTime.Now;
				// Elapsed time is measured from the supervision start time given by the caller,
				// not from this panel's creation.
				TimeSpan t = dateNow - startTime;
				decimal timeNow = (decimal)Math.Round(t.TotalSeconds);

				// Display the value
                input1Measure.BreakChart(timeNow);
                // All charts get a break at the same rounded second, so gaps line up across every
                // chart.
                input1Display.BreakChart(timeNow);
                foreach (SupervAlarmPrototype alarm in alarms)
                    alarm.BreakChart(timeNow);
                foreach (SupervOutputPrototype output in outputs)
                    output.BreakChart(timeNow);
        }

        /// <summary>
        /// This must compute time exactly as Break does, rounded to whole seconds from the same
        /// start time.
        /// </summary>
        protected override void UpdateCharts(DateTime startTime)
        {
            // Compute current time since Panel started
            DateTime dateNow = System.DateTime.Now;
            TimeSpan t = dateNow - startTime;
            // For example, a start at 10:00:00 and a call at 10:00:07.4 give 7.4 s, which rounds
            // to a timestamp of 7.
            decimal timeNow = (decimal)Math.Round(t.TotalSeconds);

            // Display the value
            input1Measure.UpdateChart(timeNow);
            // Each prototype receives the same rounded timestamp, which keeps the point lists
            // aligned for GenerateReport.
            input1Display.UpdateChart(timeNow);
            foreach (SupervAlarmPrototype alarm in alarms)
                alarm.UpdateChart(timeNow);
            foreach (SupervOutputPrototype output in outputs)
                output.UpdateChart(timeNow);
        }

        #endregion

        #region Actions

        // Action of the button "Reset" for mini al and maxima
        private void resetMinMaxButton_Click(object sender, EventArgs e)
        {
            // The input index passed here is 1-based.
            xalis.Mapping.ResetInputMinMax(1);
        }
        /// <summary>
        /// Resets the minimum and maximum of output 1 through the device mapping.
        /// </summary>
        private void resetOutput1Button_Click(object sender, EventArgs e)
        {
            // The as cast yields null unless Mapping is an ZENRETIX_XALIS_9000_Mapping, and the
            // next line dereferences it.
            ZENRETIX_XALIS_9000_Mapping mapping = xalis.Mapping as ZENRETIX_XALIS_9000_Mapping;
            mapping.ResetOutput1MinMax();
        }
        private void resetOutput2Button_Click(object sender, EventArgs e)
        {
            ZENRETIX_XALIS_9000_Mapping mapping = xalis.Mapping as ZENRETIX_XALIS_9000_Mapping;
            mapping.ResetOutput2MinMax();
        }

        /// <summary>
        /// Acknowledges alarm 1. The button does not change the link label; the label changes when
        /// the device raises AlarmsChanged.
        /// </summary>
        private void alarme1LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Clearing the memorized state acknowledges alarm 1. UpdateAlarms then hides the label
            // unless the alarm is still active.
            xalis.Alarms[1].MemorizedAlarmState = false;
        }

        private void alarme2LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Acknowledges alarm 2 the same way as alarm 1.
            xalis.Alarms[2].MemorizedAlarmState = false;
        }

        private void alarme3LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            xalis.Alarms[3].MemorizedAlarmState = false;
        }

        private void alarme4LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            xalis.Alarms[4].MemorizedAlarmState = false;
        }

        /// <summary>
        /// Called at registration with null args and on each device AlarmsChanged event; the args
        /// are never read.
        /// </summary>
        private void xalis_AlarmsChanged(object sender, EventArgs e)
        {
            // AlarmsChanged may come from a device thread; UpdateAlarms touches controls, so it
            // must run on the UI thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke((MethodInvoker)delegate
                {
                    UpdateAlarms();
                });
            }
            else
            {
                UpdateAlarms();
            }
        }

        /// <summary>
        /// Refreshes the four alarm link labels from the device state. Labels beyond AlarmsCount
        /// are hidden, so with a count of 2 labels 3 and 4 stay hidden.
        /// </summary>
        private void UpdateAlarms()
        {
            if (xalis.AlarmsCount >= 1)
            {
                // The label is shown while the alarm is active or latched, but enabled only while
                // latched. An active alarm that is not memorized therefore cannot be acknowledged
                // from here.
                alarme1LinkLabel.Visible = xalis.Alarms[1].AlarmState | xalis.Alarms[1].MemorizedAlarmState;
                // For example, AlarmState true with MemorizedAlarmState false gives a visible but
                // disabled label; after the alarm clears and is acknowledged, both flags are false
                // and the label is hidden.
                alarme1LinkLabel.Enabled = xalis.Alarms[1].MemorizedAlarmState;
            }
            else
            {
                alarme1LinkLabel.Visible = false;
            }
            if (xalis.AlarmsCount >= 2)
            {
                alarme2LinkLabel.Visible = xalis.Alarms[2].AlarmState | xalis.Alarms[2].MemorizedAlarmState;
                alarme2LinkLabel.Enabled = xalis.Alarms[2].MemorizedAlarmState;
            }
            else
            {
                alarme2LinkLabel.Visible = false;
            }
            if (xalis.AlarmsCount >= 3)
            {
                alarme3LinkLabel.Visible = xalis.Alarms[3].AlarmState | xalis.Alarms[3].MemorizedAlarmState;
                alarme3LinkLabel.Enabled = xalis.Alarms[3].MemorizedAlarmState;
            }
            else
            {
                alarme3LinkLabel.Visible = false;
            }
            if (xalis.AlarmsCount >= 4)
            {
                alarme4LinkLabel.Visible = xalis.Alarms[4].AlarmState | xalis.Alarms[4].MemorizedAlarmState;
                alarme4LinkLabel.Enabled = xalis.Alarms[4].MemorizedAlarmState;
            }
            else
            {
                alarme4LinkLabel.Visible = false;
            }
        }

        #endregion

        /// <summary>
        /// Builds a single "charts" table with time columns, input columns, one column per alarm
        /// and three per output. It then fills one row per sample of input1Measure and appends the
        /// device configuration.
        /// </summary>
        public override void GenerateReport(AbstractFileReport report, DateTime startTime)
        {
            ReportTable table;
            string id;

            // Column ids here must equal the prototypes' ReportKey values: measured_value,
            // formatted_value, alarmN and outputN.
            table = report.CreateTable("charts", "Charts");
            // abs_time holds the wall-clock time of each point and rel_time holds the seconds
            // since start.
            table.AddColumn("abs_time", m_traduction.diverse(Trad.miscellaneous.ABSOLUTE_TIME));
            table.AddColumn("rel_time", m_traduction.diverse(Trad.miscellaneous.RELATIVE_TIME));
            table.AddColumn("measured_value", m_traduction.inputs(Trad.input.AI_MEASURED));
            table.AddColumn("formatted_value", m_traduction.inputs(Trad.input.AI_DISPLAY));
            table.AddColumn("formatted_value_min", m_traduction.inputs(Trad.input.AI_MIN));
            table.AddColumn("formatted_value_max",m_traduction.inputs(Trad.input.AI_MAX));

            // Alarm columns are created from AlarmsCount, not from the alarms array. When the
            // count is 3 or above 4 the array is empty, so no prototype writes to these columns.
            for (int i = 1; i <= xalis.AlarmsCount; ++i)
            {
                // For example, i = 2 gives the id "alarm2", which is Alarm2Prototype's ReportKey.
                id = string.Format("alarm{0}", i);
                // The alarm pattern takes the alarm number as its first format argument, matching
                // the chart titles.
                var pattern = Trad.GetString("ZENRETIX_ALARM_ID");
                table.AddColumn(id, string.Format(pattern, i));
            }

            // For example, output 1 gets the columns output1, output1_min and output1_max, each
            // with its own translated header pattern.
            for (int i = 1; i <= xalis.AnalogOutputsCount; ++i)
            {
                id = string.Format("output{0}", i);
                var pattern = m_traduction.outputs(Trad.output.OP_OUTPUT);
                table.AddColumn(id, string.Format(pattern, i));
                id = string.Format("output{0}_min", i);
                pattern = m_traduction.outputs(Trad.output.OP_OUTPUT_MIN);
                table.AddColumn(id, string.Format(pattern, i));
                id = string.Format("output{0}_max", i);
                pattern = m_traduction.outputs(Trad.output.OP_OUTPUT_MAX);
                table.AddColumn(id, string.Format(pattern, i));
            }

            // Rows follow input1Measure's point count and index every other prototype by the same
            // i. This relies on all prototypes being started, updated, broken and cleared together
            // so their point lists stay aligned.
            for (int i = 0; i < input1Measure.PointsCount; i++)
            {
                // Each row covers one sample index i across all prototypes.
                var row = table.CreateRow();
                var timestamp = input1Measure.GetTimestamp(i);
                // The relative time is the prototype's timestamp written with the invariant
                // culture, so 75 is written as "75" in every locale.
                row.SetValue("rel_time",timestamp.ToString(CultureInfo.InvariantCulture));
                // Rebuilding from Ticks gives a DateTime of unspecified kind. A relative time of
                // 75 s from a 10:00:00 start prints as 10:01:15 in the current culture, while
                // rel_time uses the invariant culture.
                DateTime dnew = new System.DateTime(startTime.Ticks);
                // The relative seconds are added back to the start ticks to rebuild the absolute
                // time of the sample.
                dnew = dnew.AddSeconds((double)timestamp);
                row.SetValue("abs_time", dnew.ToString());
                // Each prototype fills the column named by its ReportKey for sample i.
                input1Measure.UpdateReport(row, i);
                input1Display.UpdateReport(row, i);
                foreach (SupervAlarmPrototype alarm in alarms)
                    alarm.UpdateReport(row, i);
                foreach (SupervOutputPrototype output in outputs)
                    output.UpdateReport(row, i);
            }

            // The device configuration is appended after the data table.
            xalis.PrintConfiguration(report);
        }

        /// <summary>
        /// Taring subtracts the current displayed value from the offset. For example, an offset of
        /// 2 with a reading of 12.5 becomes -10.5. If the display moves one for one with the
        /// offset, the next reading is about 0.
        /// </summary>
        private void taring_button_Click(object sender, EventArgs e)
        {
            // taring does correction to screen reading, so we have to update offset to account for it
            xalis.AnalogInput.Offset -= xalis.AnalogInput.FormattedValueProperty.Value;
        }

        /// <summary>
        /// Runs when the separator is shown or hidden and when it is toggled.
        /// </summary>
        private void output1Separator_Changed(object sender, EventArgs e)
        {
            // A panel is shown only when its separator is both visible and checked, so this
            // handler is wired to VisibleChanged and CheckedChanged alike.
            output1Panel.Visible = output1Separator.Visible && output1Separator.Checked;
            // The flow panel height is recomputed after every show or hide so the layout follows
            // the visible panels.
            FixPanelHeight(this.mainFlowLayoutPanel);
        }

        /// <summary>
        /// Same rule as output 1: output2Panel shows only while output2Separator is visible and
        /// checked.
        /// </summary>
        private void output2Separator_Changed(object sender, EventArgs e)
        {
            output2Panel.Visible = output2Separator.Visible && output2Separator.Checked;
            FixPanelHeight(this.mainFlowLayoutPanel);
        }

        /// <summary>
        /// The input panel follows the same rule as the output panels; inputSeparator starts
        /// checked.
        /// </summary>
        private void inputSeparator_Changed(object sender, EventArgs e)
        {
            inputPanel.Visible = inputSeparator.Visible && inputSeparator.Checked;
            FixPanelHeight(this.mainFlowLayoutPanel);
        }

        /// <summary>
        /// Refreshes the taring button once the panel has loaded, in addition to the updates driven
        /// by property events.
        /// </summary>
        protected override void OnLoad()
        {
            base.OnLoad();

            update_taring_button();
        }

        /// <summary>
        /// Visibility follows whether offset taring is supported. Enabled additionally requires a
        /// writable offset and a valid formatted value.
        /// </summary>
        void update_taring_button()
        {
            // BeginInvoke is used even on the UI thread because the property events may come from
            // other threads. It needs the control handle, which is why OnLoad also calls this.
            this.BeginInvoke((MethodInvoker)delegate
            {
                // A supported but read-only offset leaves the button visible and disabled.
                taring_button.Visible = xalis.AnalogInput.FormattedValueOffsetProperty.IsSupported;
                // Taring reads the current formatted value, so the button is enabled only when the
                // offset is writable and that value is valid.
                taring_button.Enabled = !xalis.AnalogInput.FormattedValueOffsetProperty.IsReadOnly && xalis.AnalogInput.FormattedValueProperty.Valid;
            });
        }

        #region Dispose

        /// <summary>
        /// Chart prototypes are disposed before the base disposes its own charts.
        /// </summary>
        protected override void DisposeCharts()
        {
            // The prototypes are disposed in the same order they are started and updated.
            input1Measure.Dispose();
            input1Display.Dispose();
            foreach (SupervAlarmPrototype x in alarms)
                x.Dispose();
            foreach (SupervOutputPrototype output in outputs)
                output.Dispose();
            base.DisposeCharts();
        }

        /// <summary>
        /// Detaches every handler RegisterEvents attached, guarded by the same output counts, so
        /// the device does not keep calling into a disposed panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // xalis is null for a panel built with the parameterless constructor, which never
            // subscribed to anything.
            if (disposing && xalis != null)
            {
                xalis.AnalogInput.FormattedValueOffsetProperty.PropertyChanged -= FormattedValueOffsetProperty_PropertyChanged;
                xalis.AnalogInput.FormattedValueProperty.PropertyChanged -= FormattedValueProperty_PropertyChanged;
                xalis.AnalogInput.CaliberChanged -= AnalogInput_CaliberChanged;
                xalis.AlarmsChanged -= xalis_AlarmsChanged;
                if (xalis.AnalogOutputsCount >= 1)
                    xalis.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated -= Output1CaliberProperty_PropertyUpdated;
                if (xalis.AnalogOutputsCount >= 2)
                    xalis.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated -= Output2CaliberProperty_PropertyUpdated;
            }
            // components is never assigned in InitializeComponent, so this branch runs only if it
            // is set somewhere else.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The base disposal runs last, after the handlers are gone.
            base.Dispose(disposing);
        }

        #endregion

        #region Generated Code

        /// <summary>
        /// The fields below are designer controls. Their text, position and size come from the
        /// resources applied in InitializeComponent.
        /// </summary>
        private Panel output2Panel;
        private Button resetOutput2Button;
        private Label label9;
        private Label label10;
        private TextBox maxSortie2TextBox;
        private TextBox minSortie2TextBox;
        private Label output2UnitLabel;
        private TextBox output2TextBox;
        private Label label7;
        private Panel output1Panel;
        private Button resetOutput1Button;
        private Label label6;
        private Label label8;
        private TextBox maxSortie1TextBox;
        private TextBox minSortie1TextBox;
        private Label output1UnitLabel;
        private TextBox output1TextBox;
        private Label label5;
        private Label displayUnitLabel;
        private Button resetMinMaxButton;
        private Label label4;
        private Label label3;
        private TextBox maxAffichageTextBox;
        private TextBox minAffichageTextBox;
        private TextBox valeurAffichageTextBox;
        private Label label2;
        private Label measureUnitLabel;
        private TextBox mesurePhysiqueTextBox;
        private Label label1;
        private Panel alarme12Panel;
        private LinkLabel alarme2LinkLabel;
        private LinkLabel alarme1LinkLabel;
        
        private FlowLayoutPanel mainFlowLayoutPanel;
        private Separator inputSeparator;
        private Panel inputPanel;
        private Separator output1Separator;
        
        private Separator output2Separator;
        private Button taring_button;
        private LinkLabel alarme4LinkLabel;
        private LinkLabel alarme3LinkLabel;

        /// <summary>
        /// Container passed to Dispose for components; it is left null here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Creates and nests the controls, applies their resources and wires the click and
        /// separator handlers inside suspended layout. Each separator is set Checked before its
        /// handlers are attached, so none of them runs during construction. The flow panel stacks
        /// the alarm panel, the input section, then output 1 and output 2 in that order.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupervisionPanel_Xalis9000));
            this.output2Panel = new System.Windows.Forms.Panel();
            this.resetOutput2Button = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.maxSortie2TextBox = new System.Windows.Forms.TextBox();
            this.minSortie2TextBox = new System.Windows.Forms.TextBox();
            this.output2UnitLabel = new System.Windows.Forms.Label();
            this.output2TextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.output1Panel = new System.Windows.Forms.Panel();
            this.resetOutput1Button = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.maxSortie1TextBox = new System.Windows.Forms.TextBox();
            this.minSortie1TextBox = new System.Windows.Forms.TextBox();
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
            this.alarme12Panel = new System.Windows.Forms.Panel();
            this.alarme4LinkLabel = new System.Windows.Forms.LinkLabel();
            this.alarme2LinkLabel = new System.Windows.Forms.LinkLabel();
            this.alarme3LinkLabel = new System.Windows.Forms.LinkLabel();
            this.alarme1LinkLabel = new System.Windows.Forms.LinkLabel();
            this.mainFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.inputSeparator = new DrareNo.Separator();
            this.inputPanel = new System.Windows.Forms.Panel();
            this.taring_button = new System.Windows.Forms.Button();
            this.output1Separator = new DrareNo.Separator();
            this.output2Separator = new DrareNo.Separator();
            this.output2Panel.SuspendLayout();
            this.output1Panel.SuspendLayout();
            this.alarme12Panel.SuspendLayout();
            this.mainFlowLayoutPanel.SuspendLayout();
            this.inputPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // output2Panel
            // 
            this.output2Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.output2Panel.Controls.Add(this.resetOutput2Button);
            this.output2Panel.Controls.Add(this.label9);
            this.output2Panel.Controls.Add(this.label10);
            this.output2Panel.Controls.Add(this.maxSortie2TextBox);
            this.output2Panel.Controls.Add(this.minSortie2TextBox);
            this.output2Panel.Controls.Add(this.output2UnitLabel);
            this.output2Panel.Controls.Add(this.output2TextBox);
            this.output2Panel.Controls.Add(this.label7);
            resources.ApplyResources(this.output2Panel, "output2Panel");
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
            // output1Panel
            // 
            this.output1Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.output1Panel.Controls.Add(this.resetOutput1Button);
            this.output1Panel.Controls.Add(this.label6);
            this.output1Panel.Controls.Add(this.label8);
            this.output1Panel.Controls.Add(this.maxSortie1TextBox);
            this.output1Panel.Controls.Add(this.minSortie1TextBox);
            this.output1Panel.Controls.Add(this.output1UnitLabel);
            this.output1Panel.Controls.Add(this.output1TextBox);
            this.output1Panel.Controls.Add(this.label5);
            resources.ApplyResources(this.output1Panel, "output1Panel");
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
            // alarme12Panel
            // 
            this.alarme12Panel.Controls.Add(this.alarme4LinkLabel);
            this.alarme12Panel.Controls.Add(this.alarme2LinkLabel);
            this.alarme12Panel.Controls.Add(this.alarme3LinkLabel);
            this.alarme12Panel.Controls.Add(this.alarme1LinkLabel);
            resources.ApplyResources(this.alarme12Panel, "alarme12Panel");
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
            this.mainFlowLayoutPanel.Controls.Add(this.alarme12Panel);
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
            // SupervisionPanel_Xalis9000
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainFlowLayoutPanel);
            this.Name = "SupervisionPanel_Xalis9000";
            this.output2Panel.ResumeLayout(false);
            this.output2Panel.PerformLayout();
            this.output1Panel.ResumeLayout(false);
            this.output1Panel.PerformLayout();
            this.alarme12Panel.ResumeLayout(false);
            this.mainFlowLayoutPanel.ResumeLayout(false);
            this.inputPanel.ResumeLayout(false);
            this.inputPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
