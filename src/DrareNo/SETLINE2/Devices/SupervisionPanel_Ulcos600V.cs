/*
 * Displays live supervision of a ZENRETIX_ULCOS_600V: a frequency input, an analog display input,
 * up to two alarm relays and up to two analog outputs. Each channel has a prototype object that
 * owns its chart and writes into the read-only text boxes. The device constructor stores the
 * device, builds the controls, then lets InitializeCharts size the alarms and outputs arrays from
 * the device's counts. RegisterEvents, UpdateCurrentValues, Start, Clear, Break, UpdateCharts,
 * GenerateReport and DisposeCharts all walk those same arrays, and device events are brought to
 * the UI thread through BeginInvoke before any label changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DrareNo.SETLINE2.Chart;

namespace DrareNo.SETLINE2.Devices {
    /// <summary>
    /// Panneau de supervision pour l'ULCOS-600V
    /// </summary>
    public partial class SupervisionPanel_Ulcos600V : ZENRETIX_SupervisionPanel {
        #region Attributes

        /// <summary>
        /// Ulcos sur lequel le panneau s'appuie
        /// </summary>
        private readonly ZENRETIX_ULCOS_600V ulcos;

        /// <summary>
        /// Prototype de frequence d'entree
        /// </summary>
        private SupervInputPrototype input2Frequency;

        /// <summary>
        /// Prototype d'affichage de l'entree analogique
        /// </summary>
        private SupervInputPrototype input1Voltage;

        /// <summary>
        /// Prototypes des alarmes
        /// </summary>
        private SupervAlarmPrototype[] alarms;

        /// <summary>
        /// Prototypes des sorties analogiques
        /// </summary>
        private SupervOutputPrototype[] outputs;

        /// <summary>
        /// Aide a la translation
        /// </summary>
        protected static readonly TRANSLATIONS.Trad m_traduction = new TRANSLATIONS.Trad(System.Threading.Thread.CurrentThread.CurrentUICulture);

        #endregion Attributes

        #region Constructors

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="u">Ulcos a afficher</param>
        public SupervisionPanel_Ulcos600V(ZENRETIX_ULCOS_600V u):base(u) {
            // ulcos is set before InitializeComponent and InitializeCharts because
            // InitializeCharts reads the device's inputs and its alarm and output counts, and
            // Dispose later uses it to unhook the device events.
            this.ulcos = u;
            InitializeComponent();

            // Must come after InitializeComponent: it sets Visible on alarmesPanel and on the
            // output separators, which exist only once the designer code has created them.
            InitializeCharts();
        }

        /// <summary>
        /// Constructeur par defaut
        /// </summary>
        public SupervisionPanel_Ulcos600V() {
            // Builds the controls only; ulcos stays null and no prototypes or arrays are created,
            // so the device-driven members below need an instance made through the other
            // constructor.
            InitializeComponent();
        }
        #endregion Constructors

        #region Methods
        /// <summary>
        /// Hooks the device events, then calls each handler once by hand so units, labels and alarm
        /// links show the current state at once instead of waiting for the first change. Dispose
        /// unhooks the same handlers under the same Length checks, so both sides must change
        /// together.
        /// </summary>
        protected override void RegisterEvents()
        {
            base.RegisterEvents();
            this.ulcos.AnalogInput.CaliberChanged += new ZENRETIX_Input.CaliberEventDelegate(this.AnalogInput_CaliberChanged);
            this.ulcos.AlarmsChanged += new EventHandler(this.ulcos_AlarmsChanged);
            // Builds CaliberEventArgs from the input's current type and caliber, so the handler
            // runs as if a caliber change had just happened.
            this.AnalogInput_CaliberChanged(this, new ZENRETIX_Input.CaliberEventArgs(this.ulcos.AnalogInput.Type, this.ulcos.AnalogInput.Caliber));
            // null is passed as EventArgs; ulcos_AlarmsChanged never reads its arguments.
            this.ulcos_AlarmsChanged(this, null);

            // outputs holds one prototype per analog output when the device has 1 or 2 of them,
            // and is empty otherwise. AnalogOutputs is indexed from 1 while outputs is indexed
            // from 0, so Length decides which device outputs may be touched.
            if (this.outputs.Length >= 1)
            {
                this.ulcos.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated += this.Output1CaliberProperty_PropertyUpdated;
                // null EventArgs is fine here because the handler reads only the device.
                this.Output1CaliberProperty_PropertyUpdated(this, null);
            }
            if (this.outputs.Length >= 2)
            {
                this.ulcos.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated += this.Output2CaliberProperty_PropertyUpdated;
                this.Output2CaliberProperty_PropertyUpdated(this, null);
            }
        }

        /// <summary>
        /// Reads the unit of device output 1, posts the label change to the UI thread and passes
        /// the same unit to outputs[0], the prototype for AnalogOutputs[1]. BeginInvoke is called
        /// without an InvokeRequired check, so the label's window handle must already exist when
        /// this runs.
        /// </summary>
        private void Output1CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            // The unit is copied into a local first, so the posted delegate shows the value read
            // now and not what the device reports when the UI thread gets to it.
            string u = ulcos.AnalogOutputs[1].CaliberUnit;
            output1UnitLabel.BeginInvoke(new MethodInvoker(delegate()
            {
                output1UnitLabel.Text = u;
            }));
            this.outputs[0].UpdateUnit(u);
        }

        /// <summary>
        /// Same flow for the second output: AnalogOutputs[2] feeds output2UnitLabel and outputs[1].
        /// </summary>
        private void Output2CaliberProperty_PropertyUpdated(object sender, EventArgs e)
        {
            string u = ulcos.AnalogOutputs[2].CaliberUnit;
            output2UnitLabel.BeginInvoke(new MethodInvoker(delegate()
            {
                output2UnitLabel.Text = u;
            }));
            this.outputs[1].UpdateUnit(u);
        }

        /// <summary>
        /// Sets only the display unit label; frequencyUnitLabel keeps its resource text. It must
        /// run on the UI thread, which AnalogInput_CaliberChanged makes sure of.
        /// </summary>
        private void UpdateUnitLabels(string displayed) {
            this.displayUnitLabel.Text = displayed;
        }

        /// <summary>
        /// Methode sur changement de calibre de l'entrée analogique
        /// </summary>
        /// <param name="sender">Emetteur</param>
        /// <param name="args">Calibre et type d'entree</param>
        private void AnalogInput_CaliberChanged(object sender, ZENRETIX_Input.CaliberEventArgs args) {
            // inputUnit starts from MeasuredUnit, and resistive and DC mV input types replace it
            // with a fixed symbol. Only displayUnit is passed on below.
            string inputUnit = ulcos.AnalogInput.MeasuredUnit;
            string displayUnit = ulcos.AnalogInput.DisplayUnitString;
            switch (args.Type) {
                case ZENRETIX_Input.Types.In_Resistive: inputUnit = "Ω"; break;
                case ZENRETIX_Input.Types.In_DC_mV_P4: inputUnit = "mV"; break;
                default: break;
            }
            // Caliber events may arrive off the UI thread. InvokeRequired chooses between posting
            // the label change and making it directly, as in the direct call from RegisterEvents.
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(delegate() {
                    this.UpdateUnitLabels(displayUnit);
                }));

            } else {
                this.UpdateUnitLabels(displayUnit);
            }
            // The display unit goes to the input chart and to every alarm chart, since the alarm
            // prototypes plot the analog input's value (see their InputValueProperty).
            input1Voltage.UpdateUnit(displayUnit);
            foreach (SupervAlarmPrototype alarm in alarms) {
                alarm.UpdateUnit(displayUnit);
            }
        }

        /// <summary>
        /// Creates one prototype per channel. For alarms, a count of 1 gives [Alarm1] and a count
        /// of 2 gives [Alarm1, Alarm2]. Any other count, 0 or above 2, gives an empty array and a
        /// hidden alarm panel. Outputs follow the same rule and also set the separators. The arrays
        /// are never left null here, so the loops elsewhere simply run zero times when there is
        /// nothing to show.
        /// </summary>
        private void InitializeCharts() {
            input2Frequency = new Input2FrequencyPrototype(ulcos.FrequencyInput);
            input1Voltage = new Input1DisplayPrototype(ulcos.AnalogInput);

            if (ulcos.AlarmsCount == 1) {
                this.alarmesPanel.Visible = true;
                this.alarms = new SupervAlarmPrototype[] { new Alarm1Prototype(ulcos.Alarms[1]) };
            } else if (ulcos.AlarmsCount == 2) {
                this.alarmesPanel.Visible = true;
                this.alarms = new SupervAlarmPrototype[] { new Alarm1Prototype(ulcos.Alarms[1]), new Alarm2Prototype(ulcos.Alarms[2]) };
            } else {
                this.alarmesPanel.Visible = false;
                this.alarms = new SupervAlarmPrototype[] {  };
            }

            if (ulcos.AnalogOutputsCount == 1) {
                // Separator visibility also drives the matching output panel, through the
                // VisibleChanged handler wired in the designer code.
                this.output1Separator.Visible = true;
                this.output2Separator.Visible = false;
                this.outputs = new SupervOutputPrototype[] { new Output1Prototype(ulcos.AnalogOutputs[1]) };
            } else if (ulcos.AnalogOutputsCount == 2) {
                this.output1Separator.Visible = true;
                this.output2Separator.Visible = true;
                this.outputs = new SupervOutputPrototype[] { 
                    new Output1Prototype(ulcos.AnalogOutputs[1]), 
                    new Output2Prototype(ulcos.AnalogOutputs[2]) 
                };
            } else {
                this.output1Separator.Visible = false;
                this.output2Separator.Visible = false;
                this.outputs = new SupervOutputPrototype[] { };
            }
        }

        /// <summary>
        /// Returns the charts in a fixed order: frequency, display input, then alarms and outputs
        /// in array order.
        /// </summary>
        [Obsolete]
        protected override List<ChartView> GetChartViews() {
            List<ChartView> charts = new List<ChartView>();
            charts.Add(input2Frequency.ChartView);
            charts.Add(input1Voltage.ChartView);
            foreach (SupervAlarmPrototype alarm in alarms) {
                charts.Add(alarm.ChartView);
            }
            foreach (SupervOutputPrototype output in outputs) {
                charts.Add(output.ChartView);
            }
            return charts;
        }

        /// <summary>
        /// Copies the prototypes' current values into the read-only boxes. The display input fills
        /// its value, minimum and maximum boxes, and outputs[0] and outputs[1] fill the boxes of
        /// outputs 1 and 2 only when they exist.
        /// </summary>
        protected override void UpdateCurrentValues() {
            this.input2Frequency.UpdateValue(this.frequenceTextBox);
            this.input1Voltage.UpdateValue(this.valeurAffichageTextBox, this.minAffichageTextBox, this.maxAffichageTextBox);
            if (this.outputs.Length >= 1) {
                this.outputs[0].UpdateValue(this.output1TextBox);
            }
            if (this.outputs.Length >= 2) {
                this.outputs[1].UpdateValue(this.output2TextBox);
            }
        }

        /// <summary>
        /// Starts the base first, then every prototype with the same period and window, so all
        /// charts share one time base.
        /// </summary>
        public override void Start(decimal period_s, decimal window) {
            base.Start(period_s,window);
            input2Frequency.Start(period_s, window);
            input1Voltage.Start(period_s, window);
            foreach (SupervAlarmPrototype alarm in alarms) {
                alarm.Start(period_s, window);
            }
            foreach (SupervOutputPrototype output in outputs) {
                output.Start(period_s, window);
            }
        }

        public override void Clear() {
            base.Clear();
            input2Frequency.Clear();
            input1Voltage.Clear();
            foreach (SupervAlarmPrototype alarm in alarms) {
                alarm.Clear();
            }
            foreach (SupervOutputPrototype output in outputs) {
                output.Clear();
            }
        }

        /// <summary>
        /// offset_s is the whole-second time since startTime. In the example above, 24 s gives 24.
        /// Math.Round uses banker's rounding by default, so 24.5 s gives 24 and 25.5 s gives 26.
        /// </summary>
        protected override void Break(DateTime startTime) {
            // En supposant :
            // startTime = 14:58:49
            // Now = 14:59:13
            // --> Diff = 24 sec
            DateTime now = DateTime.Now;

            TimeSpan diff = now - startTime;
            decimal offset_s = (decimal)Math.Round(diff.TotalSeconds);

            // Every prototype receives the same offset, so the break falls at the same time on all
            // charts.
            input2Frequency.BreakChart(offset_s);
            input1Voltage.BreakChart(offset_s);
            foreach (SupervAlarmPrototype alarm in alarms) {
                alarm.BreakChart(offset_s);
            }
            foreach (SupervOutputPrototype output in outputs) {
                output.BreakChart(offset_s);
            }
        }

        /// <summary>
        /// Computes the offset exactly as Break does, so updates and breaks use the same
        /// whole-second scale.
        /// </summary>
        protected override void UpdateCharts(DateTime startTime) {
            // En supposant :
            // startTime = 14:58:49
            // Now = 14:59:13
            // --> Diff = 24 sec
            DateTime now = DateTime.Now;

            TimeSpan diff = now - startTime;
            decimal offset_s = (decimal)Math.Round(diff.TotalSeconds);

            // Each prototype is given the same rounded offset, which keeps the charts aligned
            // point by point for GenerateReport.
            input2Frequency.UpdateChart(offset_s);
            input1Voltage.UpdateChart(offset_s);
            foreach(SupervAlarmPrototype alarm in alarms ) {
                alarm.UpdateChart(offset_s);
            }
            foreach (SupervOutputPrototype output in outputs) {
                output.UpdateChart(offset_s);
            }
        }

        /// <summary>
        /// Asks the device mapping to reset the min/max of input 1. The min/max boxes are written
        /// only by UpdateCurrentValues, so they show the reset on its next call.
        /// </summary>
        private void resetMinMaxButton_Click(object sender, EventArgs e) {
            this.ulcos.Mapping.ResetInputMinMax(1);
        }

        /// <summary>
        /// Clearing MemorizedAlarmState acknowledges latched alarm 1. UpdateAlarms enables this
        /// link only while that state is true, so the click can only arrive then.
        /// </summary>
        private void alarme1LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            this.ulcos.Alarms[1].MemorizedAlarmState = false;
        }

        /// <summary>
        /// Same acknowledgment for alarm relay 2.
        /// </summary>
        private void alarme2LinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            this.ulcos.Alarms[2].MemorizedAlarmState = false;
        }

        /// <summary>
        /// Alarm changes may be raised off the UI thread, so UpdateAlarms is posted when
        /// InvokeRequired is true and called directly otherwise.
        /// </summary>
        private void ulcos_AlarmsChanged(object sender, EventArgs e) {
            if (this.InvokeRequired) {
                this.BeginInvoke(new MethodInvoker(delegate() {
                    this.UpdateAlarms();
                }));
            } else {
                this.UpdateAlarms();
            }
        }

        /// <summary>
        /// Each link is visible while its alarm is active or latched, and clickable only while
        /// latched. For example, AlarmState false with Memorized true gives a visible, enabled
        /// link, and AlarmState true with Memorized false gives a visible, disabled link. An index
        /// above AlarmsCount hides its link.
        /// </summary>
        private void UpdateAlarms() {
            if (ulcos.AlarmsCount >= 1) {
                this.alarme1LinkLabel.Visible = ulcos.Alarms[1].AlarmState || ulcos.Alarms[1].MemorizedAlarmState;
                this.alarme1LinkLabel.Enabled = ulcos.Alarms[1].MemorizedAlarmState;
            } else {
                this.alarme1LinkLabel.Visible = false;
            }
            if (ulcos.AlarmsCount >= 2) {
                this.alarme2LinkLabel.Visible = ulcos.Alarms[2].AlarmState || ulcos.Alarms[2].MemorizedAlarmState;
                this.alarme2LinkLabel.Enabled = ulcos.Alarms[2].MemorizedAlarmState;
            } else {
                this.alarme2LinkLabel.Visible = false;
            }
        }
        #endregion Methods

        #region Secondary Prototypes

        /// <summary>
        /// Prototype de frequence d'entree pour SupervisionPanel
        /// </summary>
        public class Input2FrequencyPrototype : SupervInputPrototype {
            
            /// <summary>
            /// Entree frequence
            /// </summary>
            private ZENRETIX_ULCOS_600_FI input2;


            /// <summary>
            /// Constructeur
            /// </summary>
            /// <param name="ai2">Entree frequence</param>
            public Input2FrequencyPrototype(ZENRETIX_ULCOS_600_FI ai2)
                : base(ai2.FormattedValueProperty) {
                // The base gets FormattedValueProperty; input2 is kept so InputValueProperty can
                // switch to the simulated value.
                this.input2 = ai2;
                // Each prototype constructor ends with Clear, after its own fields are set, so it
                // starts with no recorded points.
                this.Clear();
            }

            #region Prototype implementation
            /// <summary>
            /// Value gatered from the input
            /// </summary>
            protected override ScalableValue InputValueProperty {
                // Evaluated on each access, so turning SimulationEnabled on or off switches the
                // plotted source without rebuilding the prototype.
                get {
                    return 
                        this.input2.SimulationEnabled ?
                            this.input2.SimulatedValueProperty :
                            this.input2.FormattedValueProperty;
                }
            }

            protected override void CreateView() {
                base.CreateView();
                // Titles come from translation keys; the trailing comments show the French text.
                this.supervChartView.Title = TRANSLATIONS.Trad.GetString("ELEC_FREQUENCY");//"Frequence (Hz)";
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");//"Temps (s)";
            }
            #endregion Prototype implementation


            /// <summary>
            /// Key to use for this prototype report
            /// </summary>
            protected override string ReportKey
            {
                get
                {
                    // Must match the "frequency_value" column that GenerateReport declares.
                    return "frequency_value";
                }
            }
        }

        /// <summary>
        /// Prototype de tension d'entree pour SupervisionPanel
        /// </summary>
        public class Input1DisplayPrototype : SupervInputPrototype {
            /// <summary>
            /// Entree analogique
            /// </summary>
            private ZENRETIX_AlternatingInput input1;


            /// <summary>
            /// Constructeur
            /// </summary>
            /// <param name="ai1">Entree analogique</param>
            public Input1DisplayPrototype(ZENRETIX_AlternatingInput ai1)
                : base(ai1.FormattedValueProperty, ai1.FormattedValueMinimumProperty, ai1.FormattedValueMaximumProperty) {
                // The base receives the value, minimum and maximum properties, matching the
                // three-box UpdateValue call in UpdateCurrentValues.
                this.input1 = ai1;
                this.Clear();
            }

            /// <summary>
            /// Value gatered from the input
            /// </summary>
            protected override ScalableValue InputValueProperty {
                // Reads the simulated value while simulation is on and the formatted value
                // otherwise, and chooses again on every access.
                get {
                    return
                        this.input1.SimulationEnabled ?
                            this.input1.SimulatedValueProperty :
                            this.input1.FormattedValueProperty;
                }
            }

            protected override void CreateView() {
                base.CreateView();
                this.supervChartView.Title = TRANSLATIONS.Trad.GetString("ELEC_VOLTAGE");//"Tension (V)";
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");//"Temps (s)";
            }

            /// <summary>
            /// After the base creates the min/max elements, gives them the ULCOS primary colour for
            /// the slider lines, the secondary colour for the band and the ULCOS min/max icons.
            /// </summary>
            protected override void CreateMinMax() {
                base.CreateMinMax();
                this.minimumSlider.LinePen = new Pen(ZENRETIX_ULCOS_Const.PrimaryColor, 1.0f);
                this.maximumSlider.LinePen = new Pen(ZENRETIX_ULCOS_Const.PrimaryColor, 1.0f);
                this.minIcon.Icon = ULCOS.UlcosResources.MinIcon;
                this.maxIcon.Icon = ULCOS.UlcosResources.MaxIcon;
                this.minMaxBand.Brush = new SolidBrush(ZENRETIX_ULCOS_Const.SecondaryColor);
            }

            /// <summary>
            /// A null or empty unit becomes the translated "ZENRETIX_DISPLAY" text, so this chart
            /// never gets a blank unit. The alarm prototypes receive the raw unit from
            /// AnalogInput_CaliberChanged.
            /// </summary>
            public override void UpdateUnit(string u) {
                if (String.IsNullOrEmpty(u)) {
                    u = TRANSLATIONS.Trad.GetString("ZENRETIX_DISPLAY");//"Affichage";
                }
                base.UpdateUnit(u);
            }

            /// <summary>
            /// Key to use for this prototype report
            /// </summary>
            protected override string ReportKey
            {
                get
                {
                    // Matches the "formatted_value" column; GenerateReport also declares
                    // "formatted_value_min" and "formatted_value_max" columns with the same
                    // prefix.
                    return "formatted_value";
                }
            }
        }

        /// <summary>
        /// Prototype d'alarme d'entree pour SupervisionPanel
        /// </summary>
        public class Alarm1Prototype : SupervAlarmPrototype {
            /// <summary>
            /// Constructeur
            /// </summary>
            /// <param name="ar">Relais d'alarme</param>
            public Alarm1Prototype(ZENRETIX_AlarmRelay ar)
                : base(ar) {
                // The base keeps the relay; Clear runs once it is set.
                this.Clear();
            }

            #region Prototype implementation

            /// <summary>
            /// Value gatered from the input
            /// </summary>
            protected override ScalableValue InputValueProperty {
                // An alarm chart plots the value of the AnalogInput exposed by the base, simulated
                // or formatted, and not an on/off relay state.
                get {
                    return 
                        this.AnalogInput.SimulationEnabled ?
                            this.AnalogInput.SimulatedValueProperty :
                            this.AnalogInput.FormattedValueProperty;
                }
            }


            /// <summary>
            /// Key to use for this prototype report
            /// </summary>
            protected override string ReportKey
            {
                get
                {
                    // Matches the key that GenerateReport builds as "alarm{0}" with i = 1.
                    return "alarm1";
                }
            }

            protected override void CreateView() {
                base.CreateView();
                string traduction = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");//"Alarme {0}"
                // The translated format takes the alarm number as {0}, giving for example "Alarme
                // 1".
                this.supervChartView.Title = String.Format(traduction, 1);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");//"Temps (s)";
            }
            #endregion Prototype implementation

        }

        /// <summary>
        /// Prototype d'alarme d'entree pour SupervisionPanel
        /// </summary>
        public class Alarm2Prototype : SupervAlarmPrototype {
            /// <summary>
            /// Constructeur
            /// </summary>
            /// <param name="ar">Relais d'alarme</param>
            public Alarm2Prototype(ZENRETIX_AlarmRelay ar)
                : base(ar) {
                this.Clear();
            }

            #region Prototype implementation

            /// <summary>
            /// Value gatered from the input
            /// </summary>
            protected override ScalableValue InputValueProperty {
                // Same source choice as alarm 1, on the AnalogInput of the second relay's base.
                get {
                    return
                        this.AnalogInput.SimulationEnabled ?
                            this.AnalogInput.SimulatedValueProperty :
                            this.AnalogInput.FormattedValueProperty;
                }
            }


            /// <summary>
            /// Key to use for this prototype report
            /// </summary>
            protected override string ReportKey {
                get {
                    // Matches "alarm{0}" with i = 2 in GenerateReport.
                    return "alarm2";
                }
            }

            protected override void CreateView() {
                base.CreateView();
                string traduction = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID");//"Alarme {0}"
                // Same title format as alarm 1, filled with 2.
                this.supervChartView.Title = String.Format(traduction, 2);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");//"Temps (s)";
            }
            #endregion Prototype implementation

        }

        /// <summary>
        /// Prototype de sortie analogique 1 pour SupervisionPanel
        /// </summary>
        public class Output1Prototype : SupervOutputPrototype {
            /// <summary>
            /// Constructeur
            /// </summary>
            /// <param name="ao">Sortie analogique</param>
            public Output1Prototype(ZENRETIX_AnalogOutput ao)
                : base(ao) {
                // Output prototypes keep the value source of SupervOutputPrototype; only the view
                // title and report key differ.
                this.Clear();
            }

            #region Prototype implementation

            protected override void CreateView() {
                base.CreateView();
                // Uses the shared m_traduction instance, which is built once from the UI culture
                // of the thread that first uses the class, and not TRANSLATIONS.Trad.GetString.
                string traduction = m_traduction.outputs(TRANSLATIONS.Trad.output.luplTitleoutN);
                this.supervChartView.Title = String.Format(traduction, 1);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");//"Temps (s)";
            }

            /// <summary>
            /// Key to use for this prototype report
            /// </summary>
            protected override string ReportKey
            {
                get
                {
                    // Matches "output{0}" with i = 1 in GenerateReport.
                    return "output1";
                }
            }

            #endregion Prototype implementation
        }

        /// <summary>
        /// Prototype de sortie analogique 2 pour SupervisionPanel
        /// </summary>
        public class Output2Prototype : SupervOutputPrototype {
            /// <summary>
            /// Constructeur
            /// </summary>
            /// <param name="ao">Sortie analogique</param>
            public Output2Prototype(ZENRETIX_AnalogOutput ao)
                : base(ao) {
                this.Clear();
            }

            #region Prototype implementation

            protected override void CreateView() {
                base.CreateView();
                string traduction = m_traduction.outputs(TRANSLATIONS.Trad.output.luplTitleoutN);
                // Same title format as output 1, filled with 2.
                this.supervChartView.Title = String.Format(traduction, 2);
                this.supervChartView.XTitle = TRANSLATIONS.Trad.GetString("APP_TIME");//"Temps (s)";
            }

            /// <summary>
            /// Key to use for this prototype report
            /// </summary>
            protected override string ReportKey
            {
                get
                {
                    // Matches "output{0}" with i = 2 in GenerateReport.
                    return "output2";
                }
            }

            #endregion Prototype implementation
        }

        #endregion Secondary Prototypes

        /// <summary>
        /// Declares every column first, then writes one row per recorded point of the display
        /// input. Its PointsCount sets the row count, and every other prototype is asked for the
        /// same index i. For example, a start of 14:58:49 and a rel_time of 24 give an abs_time of
        /// 14:59:13. The device configuration follows the table.
        /// </summary>
        public override void GenerateReport(AbstractFileReport report, DateTime startTime)
        {
            DrareNo.SETLINE2.ReportTable chartsTable = report.CreateTable("charts", "Charts");
            chartsTable.AddColumn("abs_time", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.joutChronoAbs));
            chartsTable.AddColumn("rel_time", m_traduction.diverse(TRANSLATIONS.Trad.miscellaneous.joutChronoRel));
            chartsTable.AddColumn("measured_value", m_traduction.inputs(TRANSLATIONS.Trad.input.lDispMesurVal));
            chartsTable.AddColumn("frequency_value", TRANSLATIONS.Trad.GetString("ELEC_FREQUENCY"));
            chartsTable.AddColumn("formatted_value", m_traduction.inputs(TRANSLATIONS.Trad.input.lformattedValue));
            chartsTable.AddColumn("formatted_value_min", m_traduction.inputs(TRANSLATIONS.Trad.input.lInValuemin));
            chartsTable.AddColumn("formatted_value_max", m_traduction.inputs(TRANSLATIONS.Trad.input.lInValuemax));
            
            // Column keys are built the same way as the prototypes' ReportKey values; for example,
            // i = 2 gives "alarm2" and "Alarme 2".
            for (int i = 1; i <= ulcos.AlarmsCount; ++i) {
                string key = String.Format("alarm{0}", i);
                string text = TRANSLATIONS.Trad.GetString("ZENRETIX_ALARM_ID"); //"Alarme {0}"
                chartsTable.AddColumn(key, String.Format(text, i));
            }
            
            for (int i = 1; i <= ulcos.AnalogOutputsCount; ++i) {
                string key = String.Format("output{0}", i);
                string text = m_traduction.outputs(TRANSLATIONS.Trad.output.luplTitleoutN);
                chartsTable.AddColumn(key, String.Format(text, i));
            }

            for (int i = 0; i < input1Voltage.PointsCount; ++i) {
                
                DrareNo.SETLINE2.ReportGroup row = chartsTable.CreateRow();
                decimal rel_time = input1Voltage.GetTimestamp(i);
                // rel_time uses the invariant culture, so decimals always use '.', while abs_time
                // below uses the default format of the current culture.
                row.SetValue("rel_time", rel_time.ToString(System.Globalization.CultureInfo.InvariantCulture));

                // new DateTime(startTime.Ticks) copies only the ticks, so the result's Kind is
                // Unspecified.
                DateTime abs_time = new DateTime(startTime.Ticks);
                abs_time = abs_time.AddSeconds((double)rel_time);
                row.SetValue("abs_time", abs_time.ToString());

                // Each prototype writes its own column for index i, using its ReportKey.
                input2Frequency.UpdateReport(row, i);
                input1Voltage.UpdateReport(row, i);

                foreach (SupervAlarmPrototype alarm in alarms) {
                    alarm.UpdateReport(row, i);
                }
                foreach (SupervOutputPrototype output in outputs) {
                    output.UpdateReport(row, i);
                }
            }
            // Adds the device configuration to the report after the chart table.
            ulcos.PrintConfiguration(report);
        }

        /// <summary>
        /// Shows the panel only when its separator is both visible and checked. The same handler
        /// serves CheckedChanged and VisibleChanged, and FixPanelHeight then re-fits the flow
        /// layout to the panels still shown.
        /// </summary>
        private void input1Separator_CheckedChanged(object sender, EventArgs e) {
            this.input1Panel.Visible = this.input1Separator.Visible && this.input1Separator.Checked;
            this.FixPanelHeight(this.mainFlowLayoutPanel);
        }

        private void output1Separator_CheckedChanged(object sender, EventArgs e) {
            this.output1Panel.Visible = this.output1Separator.Visible && this.output1Separator.Checked;
            this.FixPanelHeight(this.mainFlowLayoutPanel);
        }

        private void output2Separator_CheckedChanged(object sender, EventArgs e) {
            this.output2Panel.Visible = this.output2Separator.Visible && this.output2Separator.Checked;
            this.FixPanelHeight(this.mainFlowLayoutPanel);
        }

        protected override void OnLoad() {
            base.OnLoad();
        }

        /// <summary>
        /// Disposes the input, frequency, alarm and output prototypes before base.DisposeCharts
        /// runs.
        /// </summary>
        protected override void DisposeCharts() {
            this.input1Voltage.Dispose();
            this.input2Frequency.Dispose();
            foreach (SupervAlarmPrototype alm in this.alarms) {
                alm.Dispose();
            }
            foreach (SupervOutputPrototype output in this.outputs) {
                output.Dispose();
            }
            base.DisposeCharts();
        }

        
    }

    
}
