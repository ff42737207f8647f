/*
 * Maps between chart values and screen pixels along one axis of a ChartControl, keeps the visible
 * value range (the viewport) and places tick marks inside it. UpdateView rebuilds the range from
 * the extents of the visible charts on this axis. It then narrows the range by the current view
 * mode (full, sliding window or fixed) and widens it to the minimum length. The screen conversions
 * and ComputeMarks read ViewStart and ViewLength, so they reflect the last UpdateView.
 * ComputeMarks also stores the decimal precision that ToString uses for labels.
 */
using System;
using System.Collections.Generic;

namespace DrareNo.SETLINE2.Chart
{
    /// <summary>
    /// This class (partialy) manages visibles data sets
    /// </summary>
    public class ChartAxis
    {
        /// <summary>
        /// The paint width or height is divided by this to give the most marks an axis may show, so
        /// marks fall at least about 80 pixels apart.
        /// </summary>
        private const int minWidthBetweenMarks = 80;
        private const int minHeightBetweenMarks = 80;

        private readonly ChartControl chartControl;
        private readonly Direction axisDirection;
        /// <summary>
        /// Rebuilt by ComputeMarks; each point holds a value and its pixel offset from the view
        /// start.
        /// </summary>
        private List<ChartPoint> marks = new List<ChartPoint>();
        /// <summary>
        /// Digits after the decimal point for labels; set by ComputeMarks and read by ToString and
        /// Decimals.
        /// </summary>
        private int precision = 0;
        private string title = null;
        private decimal minViewportSize = 0;
        private decimal viewportMin = 0;
        /// <summary>
        /// Starts at 0..1, so conversions made before the first UpdateView have a non-zero
        /// ViewLength.
        /// </summary>
        private decimal viewportMax = 1;
        private ViewModes viewMode = ViewModes.FullView;
        /// <summary>
        /// Width of the window in SlidingView mode, in chart units.
        /// </summary>
        private decimal slidingView = 0;
        private decimal fixedMin = 0;
        private decimal fixedMax = 0;
        /// <summary>
        /// Fraction from 0 to 1 along the data extent at which to place a fixed view; -1 means none
        /// is pending, and UpdateFixedView consumes it once.
        /// </summary>
        private decimal fixedPercentage = -1;
        private MarksTypes marksType = MarksTypes.as_integer;

        public ChartAxis(ChartControl cc, Direction dir)
        {
            chartControl = cc;
            axisDirection = dir;
        }

        /// <summary>
        /// These are the charts this axis scales: every chart for the X axis, and for a Y axis only
        /// those whose yAxisOf is this instance. Removal works on a copy, so the control's own list
        /// is iterated unchanged.
        /// </summary>
        private List<ChartData> Charts
        {
            get
            {
                List<ChartData> charts = new List<ChartData>(chartControl.Charts);
                if (axisDirection == Direction.Y)
                {
                    foreach (ChartData cd in chartControl.Charts)
                    {
                        if (chartControl.yAxisOf(cd) != this)
                        {
                            charts.Remove(cd);
                        }
                    }
                }
                return charts;
            }
        }

        /// <summary>
        /// Converts a pixel coordinate to a chart value. Screen Y grows downward, so Y is measured
        /// up from PaintBottom: with view 0..100 and PaintHeight 200, a point 50 pixels above
        /// PaintBottom gives 25.
        /// </summary>
        public decimal ScreenToChart(int p)
        {
            if (axisDirection == Direction.X)
            {
                p -= chartControl.PaintLeft;
                decimal pp = ((decimal)p) / ((decimal)chartControl.PaintWidth);
                return ViewStart + (pp * ViewLength);
            }
            else
            {
                p = chartControl.PaintBottom - p;
                decimal pp = ((decimal)p) / ((decimal)chartControl.PaintHeight);
                return ViewStart + (pp * ViewLength);
            }
        }

        /// <summary>
        /// Inverse of ScreenToChart, rounded to the nearest pixel; for Y, 1 - pp flips the value so
        /// ViewStart lands at PaintTop + PaintHeight, the bottom edge.
        /// </summary>
        public int ChartToScreen(decimal p)
        {
            if (axisDirection == Direction.X)
            {
                decimal pp = (p - ViewStart) / (ViewLength);
                return chartControl.PaintLeft
                    + (int)decimal.Round(chartControl.PaintWidth * pp);
            }
            else
            {
                decimal pp = (p - ViewStart) / (ViewLength);
                return chartControl.PaintTop
                    + (int)decimal.Round(chartControl.PaintHeight * (1 - pp));
            }
        }

        public ViewModes ViewMode
        {
            get { return viewMode; }
        }

        public void SetFullView()
        {
            viewMode = ViewModes.FullView;
            UpdateView();
        }

        /// <summary>
        /// window is the view width in chart units; UpdateSlidingView decides where that width is
        /// placed.
        /// </summary>
        public void SetSlidingView(decimal window)
        {
            slidingView = window;
            viewMode = ViewModes.SlidingView;
            UpdateView();
        }

        public void SetFixedView(decimal min, decimal max)
        {
            // Explicit bounds clear any pending percentage, so UpdateFixedView does not overwrite
            // them.
            viewMode = ViewModes.FixedView;
            fixedMin = min;
            fixedMax = max;
            fixedPercentage = -1;
            UpdateView();
        }

        /// <summary>
        /// percentage is a fraction of the free travel and is applied once, on this UpdateView; the
        /// current view length is kept.
        /// </summary>
        public void SetFixedView(decimal percentage)
        {
            viewMode = ViewModes.FixedView;
            fixedPercentage = percentage;
            UpdateView();
        }

        /// <summary>
        /// ViewStart and ViewEnd change only here or through their internal setters, so added,
        /// hidden or changed charts show up only after this runs.
        /// </summary>
        internal void UpdateView()
        {
            // The bounds start inverted, so the first visible chart's extent replaces both of
            // them.
            decimal vpMin = decimal.MaxValue;
            decimal vpMax = decimal.MinValue;
            bool visibleExists = false;
            List<ChartData> charts = Charts;
            if (charts.Count > 0)
            {
                foreach (ChartData cd in charts)
                {
                    if (cd.Visible)
                    {
                        visibleExists = true;

                        if (axisDirection == Direction.X)
                        {
                            vpMin = Math.Min(vpMin, cd.TransformedXMin);
                            vpMax = Math.Max(vpMax, cd.TransformedXMax);
                        }
                        else
                        {
                            vpMin = Math.Min(vpMin, cd.TransformedYMin);
                            vpMax = Math.Max(vpMax, cd.TransformedYMax);
                        }
                    }
                }
            }
            // With no visible chart the range falls back to 0..1.
            if (!visibleExists)
            {
                vpMin = 0;
                vpMax = 1;
            }
            switch (viewMode)
            {
                case ViewModes.FullView:
                    break;
                case ViewModes.SlidingView:
                    UpdateSlidingView(ref vpMin, ref vpMax);
                    break;
                case ViewModes.FixedView:
                    UpdateFixedView(ref vpMin, ref vpMax);
                    break;
            }

            // A range that is too short grows equally on both sides: 4..6 with MinViewLength 10
            // gives v = 4 and becomes 0..10.
            if (minViewportSize > 0)
            {
                if ((vpMax - vpMin) < minViewportSize)
                {
                    decimal v = minViewportSize;
                    v -= (vpMax - vpMin);
                    v /= new decimal(2);
                    vpMin -= v;
                    vpMax += v;
                }
            }

            // A zero-length range, from a single point or equal data, is widened by 1 each way, so
            // 5..5 becomes 4..6 and the divisions by ViewLength do not see zero from here.
            if (vpMin == vpMax)
            {
                vpMin--;
                vpMax++;
            }

            viewportMin = vpMin;
            viewportMax = vpMax;
        }

        /// <summary>
        /// min and max arrive as the data extent and leave as the fixed bounds. A pending
        /// percentage keeps the current view length delta and slides it over the free travel: data
        /// 0..100, delta 20 and percentage 0.5 give v = 80 and bounds 40..60.
        /// </summary>
        private void UpdateFixedView(ref decimal min, ref decimal max)
        {
            if (fixedPercentage >= 0)
            {
                decimal delta = viewportMax - viewportMin;
                decimal v = max - min;
                v = Math.Max(v - delta, 0);
                fixedMin = v * fixedPercentage;
                fixedMax = fixedMin + delta;
                Console.Out.WriteLine("FixedPercentage=" + fixedPercentage.ToString());
                // At 0.99 or more the mode turns to SlidingView, which takes effect from the next
                // UpdateView; this call still returns the fixed bounds.
                if (fixedPercentage >= ((decimal)0.99))
                {
                    viewMode = ViewModes.SlidingView;
                }
                fixedPercentage = -1;
            }
            min = fixedMin;
            max = fixedMax;
        }

        /// <summary>
        /// The window is placed by the length of the data extent: extent 0..100 with window 30
        /// gives 70..100, and a window wider than the extent starts at 0.
        /// </summary>
        private void UpdateSlidingView(ref decimal min, ref decimal max)
        {
            decimal v = max - min;
            decimal vMin = Math.Max(v - slidingView, 0);
            min = vMin;
            max = min + slidingView;
        }

        public decimal ViewStart
        {
            get { return viewportMin; }
            internal set { viewportMin = value; }
        }

        public decimal ViewEnd
        {
            get { return viewportMax; }
            internal set { viewportMax = value; }
        }

        public decimal ViewLength
        {
            get { return viewportMax - viewportMin; }
        }

        /// <summary>
        /// Minimum viewport length in chart units; 0 disables it, negative values throw, and
        /// setting it recomputes the view at once.
        /// </summary>
        public decimal MinViewLength
        {
            get { return minViewportSize; }
            set
            {
                if (value < 0) throw new System.ArgumentException();
                minViewportSize = value;
                UpdateView();
            }
        }

        public MarksTypes MarksType
        {
            get { return marksType; }
            set { marksType = value; }
        }

        public string ToString(decimal value)
        {
            return ToString(value, precision);
        }

        /// <summary>
        /// as_time treats value as whole seconds, truncated by the int cast, and ignores decimals,
        /// so 3725 gives 01:02:05. Other types use fixed-point with decimals digits, for example
        /// F2.
        /// </summary>
        public string ToString(decimal value, decimal decimals)
        {
            switch (marksType)
            {
                case MarksTypes.as_integer:
                    return value.ToString("F" + decimals);
                case MarksTypes.as_time:
                    TimeSpan ts = new TimeSpan(0, 0, (int)value);
                    return ts.ToString();
            }
            return value.ToString("F" + decimals);
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public int Decimals
        {
            get { return precision; }
        }

        /// <summary>
        /// The mark count is the paint size divided by 80 pixels, so a 400-pixel axis allows 5;
        /// precision is updated by reference.
        /// </summary>
        internal void ComputeMarks()
        {
            if (axisDirection == Direction.X)
            {
                marks = ComputeMarks(chartControl.PaintWidth / minWidthBetweenMarks,
                    ViewLength, chartControl.PaintWidth,
                    ViewStart, ViewEnd, ref precision);
            }
            else
            {
                marks = ComputeMarks(chartControl.PaintHeight / minWidthBetweenMarks,
                    ViewLength, chartControl.PaintHeight,
                    ViewStart, ViewEnd, ref precision);
            }
        }

        public List<ChartPoint> Marks
        {
            get { return marks; }
        }

        /// <summary>
        /// Returns vpMin and vpMax as end marks with any round-valued marks between them,
        /// positioned as pixel offsets from vpMin. The list is empty when divider or viewSize is
        /// not positive.
        /// </summary>
        protected virtual List<ChartPoint> ComputeMarks(
            int divider, decimal viewSize, int controlSize,
            decimal vpMin, decimal vpMax, ref int precision)
        {
            List<ChartPoint> marks = new List<ChartPoint>();

            if (divider <= 0 || viewSize <= 0)
            {
                return marks;
            }

            // Use the maximum precision to esure marks exactitude.
            // You should not see the real precision of datas !!!
            precision = 0;
            // precision counts the decimal digits needed for one pixel's worth of value to reach
            // 1: a view length of 1 over 400 pixels gives 0.0025, so precision is 3.
            decimal prec = (viewSize / controlSize);
            while (prec < 1)
            {
                prec *= 10; ;
                precision = precision + 1;
            }

            // The value per mark is scaled by powers of ten until it is at most 5, with the scale
            // kept in power: view 1000 with divider 5 gives 200, which becomes 2 with power 100.
            decimal viewForOneMark = viewSize / (decimal)divider;
            decimal power = 1;
            while (viewForOneMark < 1)
            {
                viewForOneMark *= 10;
                power /= 10;
            }
            while (viewForOneMark > 5)
            {
                viewForOneMark /= 10;
                power *= 10;
            }
            // aM is a margin, the rounded scaled value (2 × 100 = 200 in the example); the step bM
            // becomes 2 or 5 times power, here 200.
            decimal aM = Decimal.Round(viewForOneMark) * power;
            decimal bM = 1 * power;
            if (viewForOneMark <= 2)
            {
                bM = 2 * power;
            }
            else if (viewForOneMark <= 5)
            {
                bM = 5 * power;
            }
            marks.Add(new ChartPoint(vpMin, 0));
            // First multiple of the step at or above vpMin: vpMin 130 with step 200 gives 200.
            decimal mm = decimal.Ceiling(vpMin / bM) * bM;
            decimal ratio = (decimal)controlSize / viewSize;
            while (mm <= vpMax)
            {
                // Inner marks closer than aM to either end, after rounding the ends to precision,
                // are skipped, leaving room next to the end marks. For 0..1000 on 400 pixels, 0
                // and 1000 fail, while 200, 400, 600 and 800 are kept at 80, 160, 240 and 320
                // pixels.
                if (mm - aM >= decimal.Round(vpMin, precision))
                {
                    if (mm + aM <= decimal.Round(vpMax, precision))
                    {
                        ChartPoint mk = new ChartPoint(mm, (mm - vpMin) * ratio);
                        marks.Add(mk);
                    }
                }
                mm += bM;
            }
            // End mark at vpMax, whose offset equals controlSize.
            marks.Add(new ChartPoint(vpMax, (vpMax - vpMin) * ratio));

            return marks;
        }

        public enum Direction
        {
            X, Y
        }

        public enum MarksTypes
        {
            as_integer,
            as_time
        }

        public enum ViewModes
        {
            FullView,
            SlidingView,
            FixedView
        }
    }
}
