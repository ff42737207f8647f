using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DrareNo.SETLINE2.Chart;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// The base of a model's supervision panel: its own controls show the live values
    /// (UpdateCurrentValues after every poll of the device), its charts (GetChartViews) fill the
    /// rest of the panel. While recording (Start), every period UpdateCharts adds a point at the
    /// seconds elapsed since the start; Stop leaves a break in the charts, Clear empties them and
    /// starts the time again.
    /// </summary>
    public class ZENRETIX_SupervisionPanel : UserControl
    {
        protected readonly ZENRETIX_ModbusBasedDevice device;
        private readonly Timer timer = new Timer();
        private DateTime startTime = DateTime.Now;
        private bool started;
        private FlowLayoutPanel chartsPanel;

        public ZENRETIX_SupervisionPanel()
        {
            timer.Tick += delegate { UpdateCharts(startTime); };
        }

        public ZENRETIX_SupervisionPanel(ZENRETIX_ModbusBasedDevice device)
            : this()
        {
            this.device = device;
        }

        public DateTime StartTime
        {
            get { return startTime; }
        }

        public bool IsRecording
        {
            get { return timer.Enabled; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (device == null)
                return;
            chartsPanel = new FlowLayoutPanel();
            chartsPanel.Dock = DockStyle.Fill;
            chartsPanel.AutoScroll = true;
            foreach (ChartView view in GetChartViews())
            {
                view.Size = new System.Drawing.Size(480, 220);
                chartsPanel.Controls.Add(view);
            }
            Controls.Add(chartsPanel);
            chartsPanel.BringToFront();
            // The device's events are registered once the panel is made, on its thread: under Mono,
            // while OnLoad runs the child controls have no window yet and InvokeRequired is false on
            // every thread, so a poll arriving meanwhile would update the controls from the polling
            // thread (and fail the poll, which takes the device offline).
            BeginInvoke(new MethodInvoker(delegate
            {
                if (IsDisposed)
                    return;
                RegisterEvents();
                OnLoad();
                UpdateCurrentValues();
            }));
        }

        /// <summary>
        /// Runs once the panel is shown, its events registered.
        /// </summary>
        protected virtual void OnLoad()
        {
        }

        protected virtual void RegisterEvents()
        {
            device.PollPerformed += device_PollPerformed;
        }

        private void device_PollPerformed(object sender, EventArgs e)
        {
            if (InvokeRequired)
                BeginInvoke(new MethodInvoker(UpdateCurrentValues));
            else
                UpdateCurrentValues();
        }

        protected virtual void UpdateCurrentValues()
        {
        }

        [Obsolete]
        protected virtual List<ChartView> GetChartViews()
        {
            return new List<ChartView>();
        }

        /// <summary>
        /// Starts recording a point every period_s seconds, the charts showing the last window
        /// seconds; the time starts with the first recording (the charts' window counts from zero)
        /// and goes on from the last start unless cleared.
        /// </summary>
        public virtual void Start(decimal period_s, decimal window)
        {
            if (!started)
                startTime = DateTime.Now;
            started = true;
            timer.Interval = Math.Max(1, (int)(period_s * 1000));
            timer.Start();
        }

        /// <summary>
        /// Stops recording and leaves a break in the charts.
        /// </summary>
        public void Stop()
        {
            if (timer.Enabled)
            {
                timer.Stop();
                Break(startTime);
            }
        }

        public virtual void Clear()
        {
            startTime = DateTime.Now;
            started = IsRecording;
        }

        protected virtual void Break(DateTime startTime)
        {
        }

        protected virtual void UpdateCharts(DateTime startTime)
        {
        }

        /// <summary>
        /// Sizes a top-down flow panel to its visible controls.
        /// </summary>
        protected void FixPanelHeight(FlowLayoutPanel panel)
        {
            int height = panel.Padding.Vertical;
            foreach (Control c in panel.Controls)
            {
                if (c.Visible)
                    height += c.Height + c.Margin.Vertical;
            }
            panel.Height = height;
        }

        /// <summary>
        /// Puts the recording (a "charts" table) and the configuration into the report.
        /// </summary>
        public virtual void GenerateReport(AbstractFileReport report, DateTime startTime)
        {
            device.PrintConfiguration(report);
        }

        protected virtual void DisposeCharts()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
                if (device != null)
                {
                    device.PollPerformed -= device_PollPerformed;
                    DisposeCharts();
                }
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// One chart of a supervision panel: InputValueProperty recorded against time, with the unit as
    /// the Y title; a break is a gap; each point becomes the ReportKey cell of a row of the export.
    /// </summary>
    public abstract class SupervChartPrototype : IDisposable
    {
        protected ChartView supervChartView;
        protected readonly ChartData chartData = new ChartData();

        protected SupervChartPrototype()
        {
            CreateView();
        }

        protected virtual void CreateView()
        {
            supervChartView = new ChartView();
            supervChartView.ChartControl.Add(chartData);
        }

        public ChartView ChartView
        {
            get { return supervChartView; }
        }

        protected abstract string ReportKey { get; }

        protected abstract ScalableValue InputValueProperty { get; }

        public virtual void Start(decimal period_s, decimal window)
        {
            supervChartView.ChartControl.SetXSlidingView(window);
        }

        public virtual void Clear()
        {
            chartData.RemoveAllPoints();
        }

        public virtual void BreakChart(decimal t)
        {
            chartData.AddBlank(t, 0);
        }

        public virtual void UpdateChart(decimal t)
        {
            ScalableValue v = InputValueProperty;
            if (v.Valid)
                chartData.AddPoint(t, v.Value);
            else
                chartData.AddBlank(t, 0);
        }

        public int PointsCount
        {
            get { return chartData.PointsCount; }
        }

        public decimal GetTimestamp(int index)
        {
            return chartData.GetPoint(index).X;
        }

        public virtual void UpdateReport(ReportGroup row, int index)
        {
            ChartPoint p = chartData.GetPoint(index);
            row.SetValue(ReportKey, p.IsYBlank ? "" : Text(p.Y));
        }

        /// <summary>
        /// A value as the export writes it.
        /// </summary>
        protected static string Text(decimal v)
        {
            return v.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public void UpdateValue(TextBox box)
        {
            box.Text = InputValueProperty.ToString();
        }

        public virtual void UpdateUnit(string u)
        {
            supervChartView.ChartControl.YAxis1.Title = u;
            supervChartView.Invalidate();
        }

        /// <summary>
        /// Adds a horizontal slider to the chart, and gives the icon the view shows for it.
        /// </summary>
        protected ChartSlider AddSlider(out ChartViewIcon icon)
        {
            ChartSlider slider = new ChartSlider(true);
            supervChartView.ChartControl.Add(slider);
            icon = supervChartView.GetIcon(slider);
            return slider;
        }

        public virtual void Dispose()
        {
            supervChartView.Dispose();
            chartData.Dispose();
        }
    }

    /// <summary>
    /// The chart of an input value; given its min and max values, two sliders follow them with the
    /// band between them (CreateMinMax), and each point keeps them for the export's ReportKey_min
    /// and ReportKey_max cells.
    /// </summary>
    public abstract class SupervInputPrototype : SupervChartPrototype
    {
        private readonly ScalableValue value;
        private readonly ScalableValue minimum;
        private readonly ScalableValue maximum;
        protected internal ChartSlider minimumSlider;
        protected internal ChartSlider maximumSlider;
        protected internal ChartViewIcon minIcon;
        protected internal ChartViewIcon maxIcon;
        protected internal ChartBand minMaxBand;
        private readonly List<string[]> minMaxPoints = new List<string[]>();

        public SupervInputPrototype(ScalableValue value)
        {
            this.value = value;
        }

        public SupervInputPrototype(ScalableValue value, ScalableValue minimum, ScalableValue maximum)
            : this(value)
        {
            this.minimum = minimum;
            this.maximum = maximum;
            CreateMinMax();
        }

        protected virtual void CreateMinMax()
        {
            minimumSlider = AddSlider(out minIcon);
            maximumSlider = AddSlider(out maxIcon);
            minMaxBand = new ChartBand(minimumSlider, maximumSlider);
            minMaxBand.FillMethod = ChartBand.FillMethods.BETWEEN_SLIDERS;
            supervChartView.ChartControl.Add(minMaxBand);
        }

        protected override ScalableValue InputValueProperty
        {
            get { return value; }
        }

        public override void UpdateChart(decimal t)
        {
            base.UpdateChart(t);
            bool known = minimum != null && minimum.Valid && maximum.Valid;
            minMaxPoints.Add(known ? new[] { Text(minimum.Value), Text(maximum.Value) } : null);
            if (minimumSlider != null && known)
            {
                minimumSlider.Position = minimum.Value;
                maximumSlider.Position = maximum.Value;
            }
        }

        public override void BreakChart(decimal t)
        {
            base.BreakChart(t);
            minMaxPoints.Add(null);
        }

        public override void Clear()
        {
            base.Clear();
            minMaxPoints.Clear();
        }

        public override void UpdateReport(ReportGroup row, int index)
        {
            base.UpdateReport(row, index);
            if (minMaxPoints[index] != null)
            {
                row.SetValue(ReportKey + "_min", minMaxPoints[index][0]);
                row.SetValue(ReportKey + "_max", minMaxPoints[index][1]);
            }
        }

        public void UpdateValue(TextBox valueBox, TextBox minimumBox, TextBox maximumBox)
        {
            UpdateValue(valueBox);
            minimumBox.Text = minimum.ToString();
            maximumBox.Text = maximum.ToString();
        }
    }

    /// <summary>
    /// The chart of an analog output's value, with its min and max values (the XALIS panels show
    /// them and reset them).
    /// </summary>
    public abstract class SupervOutputPrototype : SupervInputPrototype
    {
        private readonly ZENRETIX_AnalogOutput output;

        public SupervOutputPrototype(ZENRETIX_AnalogOutput output)
            : base(output.OutputValueProperty, output.OutputValueMinimumProperty, output.OutputValueMaximumProperty)
        {
            this.output = output;
        }

        public ZENRETIX_AnalogOutput AnalogOutput
        {
            get { return output; }
        }
    }

    /// <summary>
    /// The chart of the value an alarm watches, with its two thresholds as sliders.
    /// </summary>
    public abstract class SupervAlarmPrototype : SupervInputPrototype
    {
        private readonly ZENRETIX_AlarmRelay alarm;

        public SupervAlarmPrototype(ZENRETIX_AlarmRelay alarm)
            : base(alarm.AnalogInput.FormattedValueProperty, alarm.AlarmThreshold1Property, alarm.AlarmThreshold2Property)
        {
            this.alarm = alarm;
        }

        public ZENRETIX_Input AnalogInput
        {
            get { return alarm.AnalogInput; }
        }
    }
}
