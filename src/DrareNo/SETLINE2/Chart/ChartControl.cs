/*
 * Plots one or more data series against an X axis and two Y axes, together with slider lines,
 * filled bands, a crosshair and a tooltip for the series nearest the mouse. Adding a series or
 * changing its data runs UpdateView, which updates each axis and calls OnViewChanged. That asks
 * every series to select its points inside the X view, and then UpdateChartControl converts those
 * points to pixel positions in selectionCache, refreshes the mouse highlight, invalidates and
 * recomputes axis marks. OnPaint and hit testing read only that pixel cache, under chartDataLock.
 * The lists charts and selectionCache are parallel by index, and highlightedChart indexes both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Reflection;

namespace DrareNo.SETLINE2.Chart {
    public class ChartControl : Control {

        /// <summary>
        /// Empty placeholder series, so the parameterless constructor still has one chart; each
        /// later _Add of a new series calls Remove(NullChart) and so drops it.
        /// </summary>
        private static readonly ChartData NullChart = new ChartData();

        /// <summary>
        /// Parallel to selectionCache: entry i of one always matches entry i of the other, so every
        /// insert and removal must touch both lists at the same index.
        /// </summary>
        private readonly List<ChartData> charts = new List<ChartData>();
        /// <summary>
        /// Mixed list of charts, bands and sliders whose Y values map through yAxis2; yAxisOf
        /// returns yAxis1 for anything not listed here.
        /// </summary>
        private readonly List<object> usesAxis2 = new List<object>();

        /// <summary>
        /// Per chart, its selected points already converted to pixel coordinates by UpdateCache;
        /// drawing and SelectClosestChart work on these, not on chart values.
        /// </summary>
        private readonly List<ChartData> selectionCache = new List<ChartData>();

        /// <summary>
        /// Sliders are sorted by IsHorizontal: DrawHSlider draws members of hSliders as lines at a
        /// mapped Y, and DrawVSlider draws members of vSliders at a mapped X.
        /// </summary>
        private readonly List<ChartSlider> hSliders = new List<ChartSlider>();
        private readonly List<ChartSlider> vSliders = new List<ChartSlider>();
        private readonly List<ChartBand> bands = new List<ChartBand>();

        /// <summary>
        /// Guards selectionCache while UpdateChartControl rebuilds it, OnPaint draws from it and
        /// SelectClosestChart tests against it; the lock is re-entrant, so nested use on one thread
        /// does not block.
        /// </summary>
        private readonly object chartDataLock = new object();

        private readonly ChartAxis xAxis;
        private readonly ChartAxis yAxis1;
        private readonly ChartAxis yAxis2;

        private Pen highlightPen;
        /// <summary>
        /// Index into charts and selectionCache, or -1 when no series is highlighted.
        /// </summary>
        private int highlightedChart = -1;
        /// <summary>
        /// highlightedPoint is an actual data point in chart units, converted with ChartToScreen
        /// when drawn; interpolatedPoint comes from the pixel cache and is already in screen
        /// pixels.
        /// </summary>
        private ChartPoint highlightedPoint = null;
        private ChartPoint interpolatedPoint = null;

        public event EventHandler ViewChanged;
        public event EventHandler SliderAdded;
        public event EventHandler SliderRemoved;
        public event EventHandler ChartDataChanged;

        /// <summary>
        /// Three built-in zero sliders made by CreateZeros; Remove(ChartSlider) returns early for
        /// each of them, so they stay for the control's lifetime.
        /// </summary>
        private ChartSlider xZero;
        private ChartSlider yZero1;
        private ChartSlider yZero2;

        private bool tooltipEnabled = true;
        /// <summary>
        /// Sticky sides for the tooltip: SetTooltipLocation flips them only when the tooltip would
        /// not fit, so it does not jump sides on every move.
        /// </summary>
        private bool tooltipOnTheLeft = false;
        private bool tooltipOnTheTop = false;
        private readonly ChartTooltip tooltip;
        private readonly ChartLegend legend;

        private bool xCrosshairEnabled = true;
        private bool yCrosshairEnabled = true;
        private Pen crosshairPen;


        /// <summary>
        /// Starts with the empty placeholder series so the lists are never built from null.
        /// </summary>
        public ChartControl() : this(NullChart) {
        }
        /// <summary>
        /// The axes, legend and tooltip are created before Add(data) because _Add reaches
        /// UpdateView, OnViewChanged and UpdateMouse, which use all of them.
        /// </summary>
        public ChartControl(ChartData data) {

            xAxis = new ChartAxis(this, ChartAxis.Direction.X);
            yAxis1 = new ChartAxis(this, ChartAxis.Direction.Y);
            yAxis2 = new ChartAxis(this, ChartAxis.Direction.Y);
            legend = new ChartLegend();
            // Puts the legend at its own margin from the top-left corner.
            legend.Location = new Point(legend.Margin.Left, legend.Margin.Top);
            tooltip = new ChartTooltip();
            // Hidden until MouseHasMoved finds a series near the cursor.
            tooltip.Visible = false;

            Add(data);

            // Every mouse move invalidates the whole control, so double buffering keeps the full
            // redraw from flickering.
            DoubleBuffered = true;

            CreatePens();
            CreateZeros();

            // Wires the mouse and resize handlers and sets the background and cross cursor.
            InitializeComponent();

            Controls.Add(legend);
            Controls.Add(tooltip);
            Disposed += new EventHandler(ChartControl_Disposed);
        }
        /// <summary>
        /// Releases the two pens and the legend and tooltip when the control is disposed.
        /// </summary>
        void ChartControl_Disposed(object sender, EventArgs e) {
            if (highlightPen != null) { highlightPen.Dispose(); }
            if (crosshairPen != null) { crosshairPen.Dispose(); }
            if (legend != null) { legend.Dispose(); }
            if (tooltip != null) { tooltip.Dispose(); }
        }
        /*
         *  Setup
         */
        private void CreatePens() {
            crosshairPen = new Pen(Color.LightGray);
            // Ten-pixel round-capped pen for the wide shadow DrawCacheShadow paints under the
            // highlighted series.
            highlightPen = new Pen(Color.LightGray, 10);
            highlightPen.SetLineCap(LineCap.Round, LineCap.Round, DashCap.Flat);
        }
        /// <summary>
        /// The third zero slider is registered with useY2, so its position maps through yAxis2.
        /// </summary>
        private void CreateZeros() {
            xZero = new ChartSlider(true);
            xZero.LineVisible = true;
            Add(xZero);
            yZero1 = new ChartSlider(false);
            yZero1.LineVisible = true;
            Add(yZero1);
            yZero2 = new ChartSlider(false);
            yZero2.LineVisible = true;
            Add(yZero2, true);
        }

        /*
         *  Charts
         */
        public void Add(ChartData chart) {
            Add(chart, false);
        }
        /// <summary>
        /// Invoke waits for the UI thread, so when Add returns the series is registered no matter
        /// which thread called it.
        /// </summary>
        public void Add(ChartData chart, bool useY2) {
            if (InvokeRequired) {
                Invoke(new MethodInvoker(() => _Add(chart, useY2)));
            }
            else {
                _Add(chart, useY2);
            }
        }
        /// <summary>
        /// A series already present is ignored, including any new useY2 value. Otherwise it gets a
        /// legend entry, change subscriptions and a fresh pixel cache, and the view is recomputed.
        /// </summary>
        private void _Add(ChartData chart, bool useY2) {
            if (!charts.Contains(chart)) {
                Remove(NullChart);
                charts.Add(chart);
                // Empty cache appended at the same index as the new chart to keep the two lists
                // parallel.
                selectionCache.Add(new ChartData());
                legend.Add(chart);
                chart.ChartDataChanged += chartData_ChartDataChanged;
                chart.ChartVisibleChanged += chart_ChartVisibleChanged;
                if (useY2) {
                    usesAxis2.Add(chart);
                }
                // UpdateView already ends with OnViewChanged, so selection, cache rebuild and the
                // ViewChanged event run twice for each new series.
                UpdateView();
                OnViewChanged();
            }
        }
        /// <summary>
        /// True when no series holds a point, which includes an empty list and the placeholder-only
        /// state.
        /// </summary>
        public bool IsEmpty {
            get {
                foreach (ChartData cd in charts) {
                    if (cd.PointsCount > 0) {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Membership in usesAxis2 alone decides the axis; the same rule serves charts, bands and
        /// sliders.
        /// </summary>
        internal ChartAxis yAxisOf(object o) {
            if (usesAxis2.Contains(o)) {
                return yAxis2;
            }
            return yAxis1;
        }
        /*
         *  Bands
         */
        public void Add(ChartBand band) { Add(band, false); }
        /// <summary>
        /// Duplicates are ignored; bands do not change point selection, so only a repaint is
        /// needed.
        /// </summary>
        public void Add(ChartBand band, bool useY2) {
            if (!bands.Contains(band)) {
                bands.Add(band);
                if (useY2) { usesAxis2.Add(band); }
                band.BandStyleChanged += new EventHandler(band_BandStyleChanged);
                Invalidate();
            }
        }
        void band_BandStyleChanged(object sender, EventArgs e) {
            Invalidate();
        }

        void chart_ChartVisibleChanged(object sender, EventArgs e) {
            Invalidate();
        }

        /// <summary>
        /// Works on an array copy because Remove(ChartBand) edits bands, and removing from a List
        /// while enumerating it throws InvalidOperationException.
        /// </summary>
        public void RemoveAllVerticalBands() {
            ChartBand[] bs = new ChartBand[bands.Count];
            bands.CopyTo(bs);
            foreach (ChartBand band in bs) {
                if (band.IsVertical) {
                    Remove(band);
                }
            }
        }

        // internal use
        internal List<ChartData> Charts {
            // Returns the live list, not a copy.
            get { return charts; }
        }

        public void Remove(ChartData chart) {
            if (InvokeRequired) {
                Invoke(new MethodInvoker(() => _Remove(chart)));
            }
            else {
                _Remove(chart);
            }
        }
        /// <summary>
        /// legend.Remove runs even when the series is not in charts, as happens when _Add removes
        /// an absent NullChart.
        /// </summary>
        private void _Remove(ChartData chart) {
            if (charts.Contains(chart)) {
                // The highlight indexes charts: it is dropped first, and the control repainted.
                MouseHasLeft();
                int index = charts.IndexOf(chart);
                charts.RemoveAt(index);
                // Same index as in charts, keeping the parallel lists aligned.
                selectionCache.RemoveAt(index);
                usesAxis2.Remove(chart);
                chart.ChartDataChanged -= chartData_ChartDataChanged;
                chart.ChartVisibleChanged -= chart_ChartVisibleChanged;
            }
            legend.Remove(chart);
        }
        /// <summary>
        /// Unsubscribing through a new EventHandler works because delegates compare equal by target
        /// and method.
        /// </summary>
        public void Remove(ChartBand cb) {
            if (bands.Contains(cb)) {
                bands.Remove(cb);
                usesAxis2.Remove(cb);
                cb.BandStyleChanged -= new EventHandler(band_BandStyleChanged);
                Invalidate();
            }
        }

        /*
         *  Sliders
         */
        public bool Contains(ChartSlider slider) {
            // A slider counts as present if it is in either orientation list.
            return hSliders.Contains(slider) || vSliders.Contains(slider);
        }
        public void Add(ChartSlider slider) {
            Add(slider, false);
        }
        /// <summary>
        /// Duplicates are ignored; the slider's position, style and visibility changes all lead to
        /// a repaint.
        /// </summary>
        public void Add(ChartSlider slider, bool useY2) {
            if (!Contains(slider)) {
                if (slider.IsHorizontal) {
                    hSliders.Add(slider);
                }
                else {
                    vSliders.Add(slider);
                }
                if (useY2) {
                    usesAxis2.Add(slider);
                }
                slider.SliderPositionChanged += new EventHandler(sliderData_SliderLocationChanged);
                slider.SliderStyleChanged += new EventHandler(slider_SliderStyleChanged);
                slider.SliderVisibleChanged += new EventHandler(slider_SliderVisibleChanged);
                OnSliderAdded(slider);
            }
        }
        void slider_SliderVisibleChanged(object sender, EventArgs e) {
            Invalidate();
        }
        void slider_SliderStyleChanged(object sender, EventArgs e) {
            Invalidate();
        }
        /// <summary>
        /// A slider that is in neither list, or is a zero slider, returns before any state or
        /// subscription changes.
        /// </summary>
        public void Remove(ChartSlider slider) {
            if (hSliders.Contains(slider)) {
                if (slider == xZero) { return; }
                hSliders.Remove(slider);
            }
            else if (vSliders.Contains(slider)) {
                if (slider == yZero1 || slider == yZero2) { return; }
                vSliders.Remove(slider);
            }
            else {
                return;
            }
            usesAxis2.Remove(slider);
            slider.SliderPositionChanged -= new EventHandler(sliderData_SliderLocationChanged);
            slider.SliderStyleChanged -= new EventHandler(slider_SliderStyleChanged);
            slider.SliderVisibleChanged -= new EventHandler(slider_SliderVisibleChanged);
            OnSliderRemoved(slider);
        }

        /*
         * Events and Zooms
         */

        protected void OnSliderAdded(ChartSlider cs) {
            Invalidate();
            if (SliderAdded != null) {
                SliderAdded(cs, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Raises SliderRemoved with the slider, not the control, as sender.
        /// </summary>
        protected void OnSliderRemoved(ChartSlider cs) {
            Invalidate();
            if (SliderRemoved != null) {
                SliderRemoved(cs, EventArgs.Empty);
            }
        }
        /// <summary>
        /// New data can change the axis ranges and the selected points, so the whole view is
        /// recomputed before ChartDataChanged is raised with the control as sender.
        /// </summary>
        void chartData_ChartDataChanged(object sender, EventArgs e) {
            UpdateView();
            OnChartDataChanged();
        }
        private void OnChartDataChanged() {
            if (ChartDataChanged != null) {
                ChartDataChanged(this, EventArgs.Empty);
            }
        }

        void sliderData_SliderLocationChanged(object sender, EventArgs e) {
            Invalidate();
        }

        /// <summary>
        /// Resets all three axes to their full ranges, then reselects points and rebuilds the
        /// cache.
        /// </summary>
        public void SetFullView() {
            if (xAxis != null) { xAxis.SetFullView(); }
            if (yAxis1 != null) { yAxis1.SetFullView(); }
            if (yAxis2 != null) { yAxis2.SetFullView(); }
            OnViewChanged();
        }
        /// <summary>
        /// Changes only the X axis; the Y axes keep their views.
        /// </summary>
        public void SetXSlidingView(decimal window) {
            xAxis.SetSlidingView(window);
            OnViewChanged();
        }
        /// <summary>
        /// Applies to yAxis1 only; yAxis2 keeps its view.
        /// </summary>
        public void SetYSlidingView(decimal window) {
            yAxis1.SetSlidingView(window);
            OnViewChanged();
        }
        public void SetXFixedView(decimal percentage) {
            xAxis.SetFixedView(percentage);
            OnViewChanged();
        }
        /// <summary>
        /// Applies to yAxis1 only; yAxis2 keeps its view.
        /// </summary>
        public void SetYFixedView(decimal min, decimal max) {
            yAxis1.SetFixedView(min, max);
            OnViewChanged();
        }

        /// <summary>
        /// Lets each axis recompute its own view, then refreshes selection, cache and marks through
        /// OnViewChanged.
        /// </summary>
        private void UpdateView() {
            if (xAxis != null) { xAxis.UpdateView(); }
            if (yAxis1 != null) { yAxis1.UpdateView(); }
            if (yAxis2 != null) { yAxis2.UpdateView(); }
            OnViewChanged();
        }

        /// <summary>
        /// Turns a rectangle into min/max corners; a negative width or height gives min above max.
        /// Casting a NaN, infinite or too large float to decimal throws OverflowException.
        /// </summary>
        public void SetView(RectangleF r) {
            SetView(
                    (decimal)r.X,
                    (decimal)r.Y,
                    (decimal)(r.X + r.Width),
                    (decimal)(r.Y + r.Height));
        }

        /// <summary>
        /// Equal bounds are widened by one on each side, so xmin = xmax = 5 becomes 4..6 and the
        /// axis length is never zero. Only yAxis1 receives the Y range.
        /// </summary>
        public void SetView(decimal xmin, decimal ymin, decimal xmax, decimal ymax) {

            if (xmin == xmax) { xmin--; xmax++; }
            if (ymin == ymax) { ymin--; ymax++; }

            xAxis.ViewStart = xmin;
            xAxis.ViewEnd = xmax;
            yAxis1.ViewStart = ymin;
            yAxis1.ViewEnd = ymax;

            OnViewChanged();
        }
        /// <summary>
        /// Widening here applies only to the selection range and leaves the axis untouched: a view
        /// of 3..3 selects points in 2..4.
        /// </summary>
        private void OnViewChanged() {

            decimal x_start = xAxis.ViewStart;
            decimal x_end = xAxis.ViewEnd;

            if (x_start == x_end) {
                x_start--;
                x_end++;
            }

            foreach (ChartData cd in charts) {
                cd.SelectPointsByX(x_start, x_end);
            }

            UpdateChartControl();

            if (ViewChanged != null) {
                ViewChanged(this, EventArgs.Empty);
            }
        }

        internal int PaintWidth {
            // Width of the plot area inside Padding; every chart-to-pixel rate in this control
            // divides by this or PaintHeight.
            get { return Width - Padding.Left - Padding.Right; }
        }

        internal int PaintHeight {
            get { return Height - Padding.Top - Padding.Bottom; }
        }

        internal int PaintBottom {
            // Pixel row of Y view start: screen Y grows downward, so chart Y is measured upward
            // from here.
            get { return Height - Padding.Bottom; }
        }

        internal int PaintLeft {
            get { return Padding.Left; }
        }

        internal int PaintTop {
            get { return Padding.Top; }
        }

        private int PaintRight {
            get { return Width - Padding.Right; }
        }

        /// <summary>
        /// Maps each selected point with x = PaintLeft + (X - ViewStart) * PaintWidth / ViewLength
        /// and y = PaintBottom - (Y - ViewStart) * PaintHeight / ViewLength, truncated to int.
        /// Example: width 400 and X view 0..100 give rate 4, so X = 25 lands 100 pixels right of
        /// PaintLeft. A zero ViewLength makes the decimal division throw DivideByZeroException.
        /// </summary>
        private void UpdateCache() {
            for (int i = 0; i < charts.Count; i++) {
                ChartAxis yAxis = yAxisOf(charts[i]);
                decimal rate_x = (decimal)PaintWidth / xAxis.ViewLength;
                decimal rate_y = (decimal)PaintHeight / yAxis.ViewLength;
                // The cache is refilled from scratch with one entry per selected point, blanks
                // included, so cache index j always matches SelectedPoints index j.
                selectionCache[i].RemoveAllPointsSilently();
                if (charts[i].SelectedPoints.Count > 0) {
                    List<ChartPoint> points = charts[i].SelectedPoints;
                    for (int j = 0; j < points.Count; j++) {
                        ChartPoint p = points[j];
                        int x = PaintLeft + (int)((p.X - xAxis.ViewStart) * rate_x);
                        int y = PaintBottom - (int)((p.Y - yAxis.ViewStart) * rate_y);
                        // Blank points are kept as blanks so DrawCache can break the line there.
                        if (p.IsBlank) {
                            selectionCache[i].AddBlankSilently(x, y);
                        }
                        else {
                            selectionCache[i].AddPointSilently(x, y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws with anti-aliasing and then restores the caller's smoothing mode.
        /// </summary>
        protected override void OnPaint(PaintEventArgs pe) {

            Graphics graphics = pe.Graphics;
            SmoothingMode orig = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.HighQuality;

            // The cache may be rebuilt meanwhile on a thread that changes the chart data.
            lock (chartDataLock) {
                Draw(graphics);
            }

            graphics.SmoothingMode = orig;

            base.OnPaint(pe);
        }

        internal void Draw(Graphics g) {
            /*
             * The draw order is the following
             * 
             *   - bands
             *   - horiz. sliders
             *   - vert. sliders
             *   - crosshair
             *   - highlighted chart's shadow (fat line)
             *   - all but highlighted chart's cache
             *   - highlighted chart's cache
             *   - highlighted chart's highlighted point
             * 
             */

            foreach (ChartBand band in bands) { DrawBand(g, band); }

            foreach (ChartSlider slider in hSliders) { DrawHSlider(g, slider); }
            foreach (ChartSlider slider in vSliders) { DrawVSlider(g, slider); }

            DrawCrosshair(g);

            // The wide shadow is drawn before any series so the highlighted line appears on top of
            // it.
            if (highlightedChart >= 0) {
                if (charts[highlightedChart].SelectedPoints.Count > 0) {
                    DrawCacheShadow(g, highlightedChart);
                }
            }
            for (int i = 0; i < charts.Count; i++) {
                if (i != highlightedChart) {
                    if (charts[i].SelectedPoints.Count > 0) {
                        DrawCache(g, i);
                    }
                }
            }
            // The highlighted series is drawn last so it stays above the others.
            if (highlightedChart >= 0) {
                if (charts[highlightedChart].SelectedPoints.Count > 0) {
                    DrawCache(g, highlightedChart);
                }
            }

            // highlightedPoint is only set together with a valid highlightedChart, so the index is
            // safe here. The exact point gets a filled 10-pixel disc, while the interpolated one
            // gets an outline circle.
            if (highlightedPoint != null) {
                ChartData cache = charts[highlightedChart];
                ChartAxis yAxis = yAxisOf(cache);
                decimal x = xAxis.ChartToScreen(highlightedPoint.X);
                decimal y = yAxis.ChartToScreen(highlightedPoint.Y);
                g.FillEllipse(cache.Pen.Brush, (float)x - 5, (float)y - 5, 10, 10);
            }
            else if (interpolatedPoint != null) {
                ChartData cache = charts[highlightedChart];
                ChartAxis yAxis = yAxisOf(cache);
                decimal x = interpolatedPoint.X;
                decimal y = interpolatedPoint.Y;
                g.DrawEllipse(cache.Pen, (float)x - 5, (float)y - 5, 10, 10);
            }
        }

        /// <summary>
        /// Maps both slider positions to pixel rows, then fills full control width. topValue and
        /// bottomValue make the result independent of slider order. Example: PaintBottom 300,
        /// PaintHeight 200, view 0..100 gives rate 2, so positions 20 and 80 become rows 260 and
        /// 140 and BETWEEN_SLIDERS fills rows 140 to 260.
        /// </summary>
        private void DrawBand(Graphics g, ChartBand band) {
            if (!band.Visible) {
                return;
            }
            if (band.IsHorizontal) {
                ChartAxis yAxis = yAxisOf(band);
                decimal rate_y = (decimal)PaintHeight / yAxis.ViewLength;
                int bottomEdge = PaintBottom - (int)((band.Slider1.Position - yAxis.ViewStart) * rate_y);
                int topEdge = PaintBottom - (int)((band.Slider2.Position - yAxis.ViewStart) * rate_y);
                // Smaller row means higher on screen, so the minimum is the visually upper edge.
                int topValue = Math.Min(bottomEdge, topEdge);
                int bottomValue = Math.Max(bottomEdge, topEdge);
                switch (band.FillMethod) {

                    case ChartBand.FillMethods.BETWEEN_SLIDERS:
                        g.FillRectangle(band.Brush, 0, topValue, Width, bottomValue - topValue);
                        break;

                    case ChartBand.FillMethods.ABOVE_AND_BELOW_SLIDERS:
                        g.FillRectangle(band.Brush, 0, 0, Width, topValue);
                        g.FillRectangle(band.Brush, 0, bottomValue, Width, Height - bottomValue);
                        break;

                    case ChartBand.FillMethods.ABOVE_TOP_SLIDER:
                        g.FillRectangle(band.Brush, 0, 0, Width, topValue);
                        break;

                    case ChartBand.FillMethods.ABOVE_SLIDER1:
                        g.FillRectangle(band.Brush, 0, 0, Width, bottomEdge);
                        break;

                    case ChartBand.FillMethods.ABOVE_SLIDER2:
                        g.FillRectangle(band.Brush, 0, 0, Width, topEdge);
                        break;

                    case ChartBand.FillMethods.BELOW_BOTTOM_SLIDER:
                        g.FillRectangle(band.Brush, 0, bottomValue, Width, Height - bottomValue);
                        break;

                    case ChartBand.FillMethods.BELOW_SLIDER1:
                        g.FillRectangle(band.Brush, 0, bottomEdge, Width, Height - bottomEdge);
                        break;

                    case ChartBand.FillMethods.BELOW_SLIDER2:
                        g.FillRectangle(band.Brush, 0, topEdge, Width, Height - topEdge);
                        break;

                    default:
                        throw new Exception(string.Format(@"ChartControl#DrawBand(): unknown case ""{0}""", band.FillMethod));
                }
            }
            else {
                // Vertical bands always map through the X axis and fill the full control height.
                decimal rate_x = (decimal)PaintWidth / xAxis.ViewLength;
                int leftEdge = PaintLeft + (int)((band.Slider1.Position - xAxis.ViewStart) * rate_x);
                int rightEdge = PaintLeft + (int)((band.Slider2.Position - xAxis.ViewStart) * rate_x);
                int leftValue = Math.Min(leftEdge, rightEdge);
                int rightValue = Math.Max(leftEdge, rightEdge);
                switch (band.FillMethod) {
                    // for vertical bands, only BETWEEN_SLIDERS is allowed
                    case ChartBand.FillMethods.BETWEEN_SLIDERS:
                        g.FillRectangle(band.Brush, leftValue, 0, rightValue - leftValue, Height);
                        break;
                    default:
                        throw new Exception(string.Format(@"ChartControl#DrawBand(): unknown case ""{0}""", band.FillMethod));
                }
            }
        }

        /// <summary>
        /// Maps the position through the slider's own Y axis and draws across the full control
        /// width.
        /// </summary>
        private void DrawHSlider(Graphics g, ChartSlider slider) {
            if (slider.LineVisible) {
                ChartAxis yAxis = yAxisOf(slider);
                decimal rate_y = (decimal)PaintHeight / yAxis.ViewLength;
                int y = PaintBottom - (int)((slider.Position - yAxis.ViewStart) * rate_y);
                g.DrawLine(slider.LinePen, 0, y, Width - 1, y);
            }
        }

        /// <summary>
        /// Maps the position through the X axis and draws across the full control height.
        /// </summary>
        private void DrawVSlider(Graphics g, ChartSlider slider) {
            if (slider.LineVisible) {
                decimal rate_x = (decimal)PaintWidth / xAxis.ViewLength;
                int x = PaintLeft + (int)((slider.Position - XAxis.ViewStart) * rate_x);
                g.DrawLine(slider.LinePen, x, 0, x, Height - 1);
            }
        }

        /// <summary>
        /// Walks the pixel cache, joining each point to the previous non-blank one. A blank resets
        /// prev, so the line breaks there.
        /// </summary>
        private void DrawCache(Graphics g, int chartIndex) {

            ChartData chart = charts[chartIndex];
            ChartData cache = selectionCache[chartIndex];

            if (!chart.Visible) {
                return;
            }

            ChartPoint[] points = cache.Points;

            int i = 0;
            ChartPoint prev = null;
            for (i = 0; i < points.Length; i++) {
                bool last = (i + 1 == points.Length);
                ChartPoint curr = points[i];
                if (curr.IsBlank) {
                    prev = null;
                    continue;
                }

                int x = (int)curr.X;
                int y = (int)curr.Y;

                // A dot appears for every point when DrawDots is set, and also for a final point
                // with no non-blank predecessor, which would otherwise leave no mark.
                if (chart.DrawDots || (last && prev == null)) {
                    DrawDot(g, chart, x, y);
                }
                if (chart.DrawSegments && prev != null) {
                    int previous_x = (int)prev.X;
                    int previous_y = (int)prev.Y;
                    g.DrawLine(chart.Pen, previous_x, previous_y, x, y);
                }

                prev = curr;
            }
        }

        /// <summary>
        /// Same walk as DrawCache, but it only draws segments, using the wide highlight pen, and no
        /// dots.
        /// </summary>
        private void DrawCacheShadow(Graphics g, int chartIndex) {

            ChartData chart = charts[chartIndex];
            ChartData cache = selectionCache[chartIndex];

            if (!chart.Visible) {
                return;
            }

            ChartPoint[] points = cache.Points;

            int i = 0;
            ChartPoint prev = null;
            for (i = 0; i < points.Length; i++) {
                bool last = (i + 1 == points.Length);
                ChartPoint curr = points[i];
                if (curr.IsBlank) {
                    prev = null;
                    continue;
                }

                int x = (int)curr.X;
                int y = (int)curr.Y;

                if (chart.DrawSegments && prev != null) {
                    int previous_x = (int)prev.X;
                    int previous_y = (int)prev.Y;
                    g.DrawLine(highlightPen, previous_x, previous_y, x, y);
                }

                prev = curr;
            }
        }


        private void DrawDot(Graphics g, ChartData chart, int x, int y) {
            // Outline square centred on the point, from x-2 to x+2.
            g.DrawRectangle(chart.Pen, x - 2, y - 2, 5, 5);
        }

        /// <summary>
        /// The cache is rebuilt before UpdateMouse so hit testing sees fresh pixel positions. All
        /// of it runs under the lock so OnPaint never draws a half-built cache.
        /// </summary>
        private void UpdateChartControl() {
            lock (chartDataLock) {
                UpdateCache();
                UpdateMouse();
                Invalidate();
                ComputeMarks();
            }
        }

        /// <summary>
        /// A new size changes PaintWidth and PaintHeight, so every cached pixel position is stale.
        /// </summary>
        void ChartControl_SizeChanged(object sender, EventArgs e) {
            UpdateChartControl();
        }

        /// <summary>
        /// Lets each axis recompute its marks for the current view.
        /// </summary>
        private void ComputeMarks() {
            if (xAxis != null) {
                xAxis.ComputeMarks();
            }
            if (yAxis1 != null) {
                yAxis1.ComputeMarks();
            }
            if (yAxis2 != null) {
                yAxis2.ComputeMarks();
            }
        }

        public ChartAxis XAxis {
            get { return xAxis; }
        }

        public ChartAxis YAxis1 {
            get { return yAxis1; }
        }
        public ChartAxis YAxis2 {
            get { return yAxis2; }
        }

        public int VerticalSlidersCount {
            get { return vSliders.Count; }
        }

        public int HorizontalSlidersCount {
            get { return hSliders.Count; }
        }

        public int IndexOfVerticalSlider(ChartSlider s) {
            return vSliders.IndexOf(s);
        }

        public int IndexOfHorizontalSlider(ChartSlider s) {
            return hSliders.IndexOf(s);
        }

        /// <summary>
        /// Returns the live list; slider changes made through it skip the event wiring that Add and
        /// Remove do.
        /// </summary>
        public List<ChartSlider> VerticalSliders {
            get { return vSliders; }
        }

        public List<ChartSlider> HorizontalSliders {
            get { return hSliders; }
        }

        public bool LegendVisible {
            get { return legend.Visible; }
            set {
                legend.Visible = value;
            }
        }

        /// <summary>
        /// Disabling hides the tooltip at once; MouseHasMoved keeps it hidden while this flag is
        /// false.
        /// </summary>
        public bool TooltipEnabled {
            get {
                return tooltipEnabled;
            }
            set {
                tooltipEnabled = value;
                if (!tooltipEnabled) {
                    tooltip.Visible = false;
                }
            }
        }

        void ChartControl_MouseEnter(object sender, EventArgs e) {
        }

        /// <summary>
        /// From another thread, BeginInvoke queues the work without waiting, so it runs later on
        /// the UI thread outside the caller's lock. On the UI thread it runs inline.
        /// </summary>
        private void UpdateMouse() {
            if (InvokeRequired) {
                BeginInvoke(new MethodInvoker(() => { UpdateMouse_delegate(); }));
            }
            else {
                UpdateMouse_delegate();
            }
        }

        // to be always invoked from the UI thread
        private void UpdateMouse_delegate() {
            // Reads the cursor in screen coordinates and converts them to client coordinates,
            // because this runs without a mouse event.
            Point p = System.Windows.Forms.Cursor.Position;
            Point local = PointToClient(p);
            if (!ClientRectangle.Contains(local)) {
                MouseHasLeft();
            }
            else {
                MouseHasMoved(local);
            }
        }

        void ChartControl_MouseLeave(object sender, EventArgs e) {
            MouseHasLeft();
        }

        /// <summary>
        /// Clears every kind of highlight and hides the tooltip, then repaints.
        /// </summary>
        private void MouseHasLeft() {
            tooltip.Visible = false;
            highlightedChart = -1;
            highlightedPoint = null;
            interpolatedPoint = null;
            Invalidate();
        }

        void ChartControl_MouseMove(object sender, MouseEventArgs e) {
            MouseHasMoved(e.Location);
        }

        /// <summary>
        /// Picks the series under the cursor, then fills the tooltip. An exact point shows "=" with
        /// its chart values. An interpolated point shows "≈" with its pixel position converted back
        /// to chart values. With neither, the cursor position is used.
        /// </summary>
        private void MouseHasMoved(Point p) {

            int currentHighlighted = highlightedChart;

            ChartPoint interpolated;
            SelectClosestChart(p, out interpolated);
            interpolatedPoint = interpolated;

            if (highlightedChart == -1) {
                tooltip.Visible = false;
            }
            else {
                ChartData cd = charts[highlightedChart];
                // The series name is set only when the highlight moves to another series.
                if (currentHighlighted != highlightedChart) {
                    tooltip.ChartName = cd.Name;
                }
                int x, y;

                ChartAxis yAxis = yAxisOf(cd);
                if (highlightedPoint != null) {
                    // there is a point
                    tooltip.X = string.Format("{0} = {1}", xAxis.Title, XAxis.ToString(highlightedPoint.X));
                    tooltip.Y = string.Format("{0} = {1}", yAxis.Title, yAxis.ToString(highlightedPoint.Y));
                    x = xAxis.ChartToScreen(highlightedPoint.X);
                    y = yAxis.ChartToScreen(highlightedPoint.Y);
                }
                else if (interpolatedPoint != null) {
                    // there is an interpolated point
                    x = (int)Math.Round(interpolatedPoint.X);
                    y = (int)Math.Round(interpolatedPoint.Y);
                    tooltip.X = string.Format("{0} ≈ {1}", xAxis.Title, XAxis.ToString(xAxis.ScreenToChart(x)));
                    tooltip.Y = string.Format("{0} ≈ {1}", yAxis.Title, yAxis.ToString(yAxis.ScreenToChart(y)));
                }
                else {
                    // no point at all
                    x = p.X;
                    y = p.Y;
                    tooltip.X = string.Format("{0} ≈ {1}", xAxis.Title, XAxis.ToString(xAxis.ScreenToChart(x)));
                    tooltip.Y = string.Format("{0} ≈ {1}", yAxis.Title, yAxis.ToString(yAxis.ScreenToChart(y)));
                }
                SetTooltipLocation(x, y);
                tooltip.Visible =  tooltipEnabled;
            }

            // On overlap, the legend is given the centre of the overlap. Example: legend at 10,10
            // size 100x50 and tooltip at 80,40 size 60x40 overlap in x 80..110 and y 40..60, so
            // Relocate receives 95,50.
            if (tooltip.Visible && legend.Visible) {
                if (legend.Bounds.IntersectsWith(tooltip.Bounds)) {
                    Rectangle intersect = new Rectangle(legend.Location, legend.Size);
                    intersect.Intersect(tooltip.Bounds);
                    int x = intersect.X + intersect.Width / 2;
                    int y = intersect.Y + intersect.Height / 2;
                    legend.Relocate(x, y);
                }
            }

            Invalidate();
        }

        /// <summary>
        /// w and h include a 10-pixel gap. Example with Width 500 and tooltip width 100, so w =
        /// 110: at x = 450 the tooltip moves left to 340. At x = 300 it stays on the left, at 190.
        /// At x = 50 it returns right, at 60.
        /// </summary>
        private void SetTooltipLocation(int x, int y) {
            int w = tooltip.Width + 10;
            int h = tooltip.Height + 10;
            if (x - w < 0) {
                tooltipOnTheLeft = false;
            }
            else if (x + w > Width) {
                tooltipOnTheLeft = true;
            }

            if (tooltipOnTheLeft) {
                x -= w;
            }
            else {
                x += 10;
            }

            if (y - h < 0) {
                tooltipOnTheTop = false;
            }
            else if (y + h > Height) {
                tooltipOnTheTop = true;
            }
            if (tooltipOnTheTop) {
                y -= h;
            }
            else {
                y += 10;
            }
            tooltip.Location = new Point(x, y);
        }

        /// <summary>
        /// Tests each visible series' pixel cache for a point within 5 pixels of the cursor. The
        /// series already highlighted wins when it qualifies, which stops the loop. Otherwise the
        /// lowest-index series that qualifies is taken. An index of -1 means only an interpolated
        /// pixel point was found; any other index refers into SelectedPoints, which matches the
        /// cache index by index.
        /// </summary>
        private void SelectClosestChart(Point mouseCursor, out ChartPoint closestPoint) {

            lock (chartDataLock) {

                int closestChartCandidate = -1;
                bool foundCurrent = false;
                int currentHighlighted = highlightedChart;
                int indexOfClosestInSelected = -1;

                closestPoint = null;
                highlightedPoint = null;
                for (int i = 0; i < selectionCache.Count; i++) {
                    if (!charts[i].Visible) { continue; }
                    ChartPoint candidateClosestPoint = null;
                    if (selectionCache[i].IsNear(mouseCursor, 5, out indexOfClosestInSelected, out candidateClosestPoint)) {
                        if (i == highlightedChart) {
                            foundCurrent = true;
                            if (indexOfClosestInSelected == -1) {
                                closestPoint = candidateClosestPoint;
                                // An earlier chart's exact point is not this chart's.
                                highlightedPoint = null;
                            }
                            else {
                                highlightedPoint = charts[i].SelectedPoints[indexOfClosestInSelected];
                            }
                            break;
                        }
                        else if (closestChartCandidate == -1) {
                            if (indexOfClosestInSelected == -1) {
                                closestPoint = candidateClosestPoint;
                            }
                            else {
                                highlightedPoint = charts[i].SelectedPoints[indexOfClosestInSelected];
                            }
                            closestChartCandidate = i;
                        }
                    }
                }

                // When the current series is no longer near, the highlight moves to the first
                // candidate, or to -1 if none was found.
                if (!foundCurrent) {
                    highlightedChart = closestChartCandidate;
                }

            }
        }

        /*
         * Crosshair
         */

        public bool EnableXCrosshair {
            // Changing either crosshair flag repaints at once.
            get {
                return xCrosshairEnabled;
            }
            set {
                xCrosshairEnabled = value;
                Invalidate();
            }
        }

        public bool EnableYCrosshair {
            get {
                return yCrosshairEnabled;
            }
            set {
                yCrosshairEnabled = value;
                Invalidate();
            }
        }

        /// <summary>
        /// With no highlight, the lines span the whole control. With one, the horizontal line runs
        /// from the left edge to the cursor for yAxis1 series, or from the cursor to the right edge
        /// for yAxis2 series, and the vertical line runs from the cursor down.
        /// </summary>
        private void DrawCrosshair(Graphics g) {

            Point p = System.Windows.Forms.Cursor.Position;
            p = PointToClient(p);
            // Each line is drawn only while the cursor lies within the control along that line's
            // other coordinate.
            if (p.X >= 0 && p.X < Width) {
                if (xCrosshairEnabled) {
                    if (highlightedChart == -1) {
                        g.DrawLine(crosshairPen, 0, p.Y, Width, p.Y);
                    }
                    else {
                        ChartAxis yAxis = yAxisOf(charts[highlightedChart]);
                        if (yAxis == yAxis1) {
                            g.DrawLine(crosshairPen, 0, p.Y, p.X, p.Y);
                        }
                        else {
                            g.DrawLine(crosshairPen, p.X, p.Y, Width, p.Y);
                        }
                    }
                }
            }

            if (p.Y >= 0 && p.Y < Height) {
                if (yCrosshairEnabled) {
                    if (highlightedChart == -1) {
                        g.DrawLine(crosshairPen, p.X, 0, p.X, Height);
                    }
                    else {
                        g.DrawLine(crosshairPen, p.X, p.Y, p.X, Height);
                    }
                }
            }
        }

        /*
         *  Boilerplate
         */
        protected override void Dispose(bool disposing) {
            // Drops the public event handlers after base disposal so the control no longer holds
            // references to subscribers.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);

            ViewChanged = null;
            SliderAdded = null;
            SliderRemoved = null;

        }

        #region Component Designer generated code

        /// <summary>
        /// Designer container; stays null unless the designer code fills it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            this.SuspendLayout();
            this.BackColor = Color.White;
            this.Cursor = Cursors.Cross;

            this.MouseLeave += ChartControl_MouseLeave;
            this.MouseMove += ChartControl_MouseMove;
            this.SizeChanged += ChartControl_SizeChanged;
            this.MouseEnter += ChartControl_MouseEnter;

            this.ResumeLayout(false);
        }

        #endregion
    }
}
