/*
 * Keeps a chart's points in ascending order by X or Y, derives a transformed copy through a
 * ChartTransform, caches the bounds of both lists, and hit-tests points and segments. Most edits
 * come in pairs: a Silently variant that only changes originalPoints, and a public one that then
 * calls OnChartDataChanged. OnChartDataChanged marks both bound caches stale, rebuilds
 * transformedPoints and raises ChartDataChanged. After a batch of silent edits, OnChartDataChanged
 * must be called by hand, or Transformed, First, Last, the bounds and the selection keep using the
 * old data. ChartViewIcon paints a bitmap for a ChartSlider and re-raises its position events, and
 * ChartPoint is the mutable X/Y pair, optionally Y-blank, shared by both.
 */
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Drawing;

namespace DrareNo.SETLINE2.Chart {
    // either a sine wave, a probability distribution or a bunch of manually placed points

    public class ChartData : IDisposable {

        /// <summary>
        /// Picks the key that keeps originalPoints ordered; AddPointSilently and
        /// SortAllPointsSilently throw for any other value.
        /// </summary>
        public enum SortingColumn {
            X, Y
        }

        #region data definition

        /// <summary>
        /// Central refresh step. It marks both min/max caches dirty so the next bound getter
        /// rescans, and rebuilds transformedPoints from originalPoints before listeners run, so
        /// handlers already see the new Transformed data.
        /// </summary>
        public event EventHandler ChartDataChanged; public void OnChartDataChanged() {
            originalPointsChanged = true;
            transformedPointsChanged = true;
            transformedPoints = currentTransform.Transform(originalPoints);
            if (ChartDataChanged != null)
                ChartDataChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised by the DrawDots, DrawSegments and Pen setters; it touches no cached data.
        /// </summary>
        public event EventHandler ChartStyleChanged; protected void OnChartStyleChanged() {
            if (ChartStyleChanged != null)
                ChartStyleChanged(this, EventArgs.Empty);
        }

        public event EventHandler ChartVisibleChanged; protected void OnChartVisibleChanged() {
            if (ChartVisibleChanged != null)
                ChartVisibleChanged(this, EventArgs.Empty);
        }

        public event EventHandler ChartNameChanged; private void OnChartNameChanged() {
            if (ChartNameChanged != null)
                ChartNameChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ordered by SortColumn through AddPointSilently's ordered insert; InsertPointSilently can
        /// leave points out of order until Sort runs.
        /// </summary>
        readonly List<ChartPoint> originalPoints = new List<ChartPoint>();

        /// <summary>
        /// Applied to originalPoints in OnChartDataChanged; replacing it through Transform triggers
        /// a full refresh.
        /// </summary>
        private ChartTransform currentTransform = new ChartTransform();
        /// <summary>
        /// Replaced as a whole on each OnChartDataChanged, never updated point by point, so it lags
        /// behind silent edits.
        /// </summary>
        private List<ChartPoint> transformedPoints = new List<ChartPoint>();

        /// <summary>
        /// Filled by SelectPointsByX/Y from transformedPoints and handed out as-is by
        /// SelectedPoints, so callers see it cleared and refilled on each selection.
        /// </summary>
        readonly List<ChartPoint> selectedPoints = new List<ChartPoint>();

        // cached values
        bool transformedPointsChanged = false;
        /// <summary>
        /// Bounds of transformedPoints, valid only while transformedPointsChanged is false.
        /// </summary>
        decimal transformed_xmin = 0, transformed_xmax = 0, transformed_ymin = 0, transformed_ymax = 0;

        /// <summary>
        /// Dirty flag for the original_* bounds: set by OnChartDataChanged and cleared once
        /// CheckOriginalPointsChanged has rescanned.
        /// </summary>
        bool originalPointsChanged = false;
        decimal original_xmin = 0, original_xmax = 0, original_ymin = 0, original_ymax = 0;

        // chart style
        bool dotsVisible = false; // hidden by default
        bool lineVisible = true; // visible by default
        private bool visible = true;//shown by default      
        /// <summary>
        /// One pen shared by every chart still on the default, which is why Dispose never disposes
        /// it.
        /// </summary>
        private static readonly Pen DEFAULT_LINE_PEN = new Pen(Color.Blue, 2);

        /// <summary>
        /// Once set through Pen, the chart owns it: Dispose disposes the current pen unless it is
        /// the shared default.
        /// </summary>
        private Pen linePen = DEFAULT_LINE_PEN;

        #endregion

        /// <summary>
        /// Runs the refresh with no points, so transformedPoints is built by the transform before
        /// anything reads it.
        /// </summary>
        public ChartData() {
            OnChartDataChanged();
        }

        /// <summary>
        /// Points go in through the ordered insert, and AddPoints ends with a refresh, so the
        /// transformed list and caches are ready once construction finishes.
        /// </summary>
        public ChartData(decimal[] x, decimal[] y) {
            AddPoints(x, y);
        }

        /// <summary>
        /// ToArray copies the list but not the points: editing a returned point changes the stored
        /// one, and OnChartPointUpdated must then be called to restore order and refresh.
        /// </summary>
        public ChartPoint[] Points {
            get {
                return originalPoints.ToArray();
            }
        }

        // can be slow
        public int PointExistsWithSameX(decimal x) {
            // Linear scan for an exact X match; returns the first index or -1. With X sorting,
            // that is the earliest of any duplicates.
            for (int i = 0; i < originalPoints.Count; i++) {
                ChartPoint temp = originalPoints[i];
                if (temp.X == x)
                    return i;
            }
            return -1;
        }

        // can be slow
        public int PointExistsWithSameY(decimal y) {
            // Same scan as PointExistsWithSameX but on Y; under X sorting, matches are not
            // grouped, so the whole list may be walked.
            for (int i = 0; i < originalPoints.Count; i++) {
                ChartPoint temp = originalPoints[i];
                if (temp.Y == y)
                    return i;
            }
            return -1;
        }

        public int PointsCount {
            get {
                return originalPoints.Count;
            }
        }

        /// <summary>
        /// Returns a copy including blank flags, so edits to it never reach the chart.
        /// </summary>
        public ChartPoint GetPoint(int index) {
            return new ChartPoint(originalPoints[index]);
        }

        /// <summary>
        /// Inserts the whole batch in sort order, then refreshes once rather than per point.
        /// </summary>
        public void AddPoints(ChartPoint[] points) {
            AddPoints_private(points);
            OnChartDataChanged();
        }

        protected void AddPoints_private(ChartPoint[] points) {
            foreach (ChartPoint p in points)
                AddPointSilently(p);
        }

        /// <summary>
        /// Pairs x[i] with y[i]; the length check runs before any insert, so a mismatch leaves the
        /// chart unchanged.
        /// </summary>
        public void AddPoints(decimal[] x, decimal[] y) {
            if (x.Length != y.Length)
                throw new Exception("arrays are not same size");
            for (int i = 0; i < x.Length; i++) {
                AddPointSilently(x[i], y[i]);
            }
            OnChartDataChanged();
        }

        public void AddPoint(decimal x, decimal y) {
            AddPointSilently(x, y);
            OnChartDataChanged();
        }

        /// <summary>
        /// adds a marker to indicate a gap in the chart.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void AddBlank(decimal x, decimal y) {
            AddBlankSilently(x, y);
            OnChartDataChanged();
        }

        public void AddBlankSilently(decimal x, decimal y) {
            // A blank is a Y-blank point: CheckPointsChanged leaves its Y out of the Y bounds and
            // IsNear skips it, though its X still sorts and counts.
            AddPointSilently(new ChartPoint(x, y, true));
        }

        /// <summary>
        /// Add a point without triggering any events,
        /// this is only ok to do if you know nothing is
        /// listening to changes, for example when building
        /// a chart in the constructor or if you will do 
        /// the event call later by yourself with OnChartDataChanged()
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void AddPointSilently(decimal x, decimal y) {
            AddPointSilently(new ChartPoint(x, y));
        }

        /// <summary>
        /// The returned index is the point's position in originalPoints right after the ordered
        /// insert.
        /// </summary>
        public int AddPoint(ChartPoint point) {
            int index = AddPointSilently(point);

            OnChartDataChanged();
            return index;
        }

        /// <summary>
        /// Ordered insert by linear scan: the point goes before the first stored point with a
        /// strictly greater key, so equal keys keep arrival order. Example with X sorting and Xs
        /// [1, 3, 3, 5]: adding X = 3 passes both 3s, stops at 5 and returns 3; adding X = 9 finds
        /// nothing greater and is appended at index 4. The scan assumes the list is already sorted
        /// by the current column.
        /// </summary>
        public int AddPointSilently(ChartPoint point) {
            // find where to insert
            for (int i = 0; i < originalPoints.Count; i++) {
                if (sortColumn == SortingColumn.X) {
                    // test X values
                    if (originalPoints[i].X > point.X) {
                        originalPoints.Insert(i, point);
                        return i;
                    }
                }
                else if (sortColumn == SortingColumn.Y) {
                    // test Y values
                    if (originalPoints[i].Y > point.Y) {
                        originalPoints.Insert(i, point);
                        return i;
                    }
                }
                else {
                    // Only reachable with at least one stored point, since an empty list skips the
                    // loop and appends.
                    throw new Exception("unhandled sorting column " + sortColumn);
                }
            }
            int index = originalPoints.Count;
            originalPoints.Add(point);
            return index;
        }

        public void InsertPoint(int index, ChartPoint point) {
            InsertPointSilently(index, point);
            OnChartDataChanged();
        }

        /// <summary>
        /// Places the point exactly at index with no ordering check; index may equal Count to
        /// append, and any value outside 0..Count throws from List.Insert.
        /// </summary>
        public void InsertPointSilently(int index, ChartPoint point) {
            originalPoints.Insert(index, point);
        }

        /// <summary>
        /// Clears only originalPoints; transformedPoints and the bound caches keep the old data
        /// until OnChartDataChanged.
        /// </summary>
        public void RemoveAllPointsSilently() {
            originalPoints.Clear();
        }

        public void RemoveAllPoints() {
            RemoveAllPointsSilently();
            OnChartDataChanged();
        }
        /// <summary>
        /// Copies the range first because the removals change the list under it; CopyTo throws if
        /// index + count runs past the end. Removal then goes by equality, not position, with one
        /// change event for the batch.
        /// </summary>
        internal void RemovePoints(int index, int count) {
            ChartPoint[] points = new ChartPoint[count];
            originalPoints.CopyTo(index, points, 0, count);
            RemovePoints(points);
        }

        /// <summary>
        /// List.Remove uses ChartPoint.Equals, which compares X and Y only, so each removal drops
        /// the first stored point at those coordinates, which can be another instance; points not
        /// found are ignored.
        /// </summary>
        public void RemovePoints(ChartPoint[] points) {
            foreach (ChartPoint p in points)
                RemovePoint_private(p);
            OnChartDataChanged();
        }

        public void RemovePoint(ChartPoint p) {
            RemovePoint_private(p);
            OnChartDataChanged();
        }
        protected void RemovePoint_private(ChartPoint p) {
            originalPoints.Remove(p);
        }

        /// <summary>
        /// Call after editing a stored point's X or Y in place. The point is taken out and
        /// reinserted through the ordered insert, moving it to its new sorted slot, and then one
        /// change event fires.
        /// </summary>
        internal void OnChartPointUpdated(int index) {
            ChartPoint p = originalPoints[index];
            originalPoints.RemoveAt(index);
            AddPointSilently(p); // this also refreshes the sort if needed
            OnChartDataChanged();
        }

        public ChartTransform Transform {
            get {
                return currentTransform;
            }
            set {
                // Only a value that differs by != swaps the transform and recomputes
                // transformedPoints; assigning the current one does nothing.
                if (currentTransform != value) {
                    currentTransform = value;
                    OnChartDataChanged();
                }
            }
        }

        public ChartPoint[] Transformed {
            get {
                return transformedPoints.ToArray();
            }
        }

        public ChartPoint First {
            get {
                // Indexes the list directly, so First and Last throw on an empty chart.
                return transformedPoints[0];
            }
        }

        public ChartPoint Last {
            get {
                return transformedPoints[transformedPoints.Count - 1];                
            }
        }

        /// <summary>
        /// Each bound getter returns 0 (min) or 1 (max) for an empty list, a unit range. Otherwise
        /// it rescans once after each data change through the dirty flag and reuses the cached
        /// value until the next change.
        /// </summary>
        public virtual decimal TransformedXMin {
            get {
                if (transformedPoints.Count == 0)
                    return 0;
                CheckTransformedPointsChanged();
                return transformed_xmin;
            }
        }

        public virtual decimal TransformedXMax {
            get {
                if (transformedPoints.Count == 0)
                    return 1;
                CheckTransformedPointsChanged();
                return transformed_xmax;
            }
        }

        public virtual decimal TransformedYMin {
            get {
                if (transformedPoints.Count == 0)
                    return 0;
                CheckTransformedPointsChanged();
                return transformed_ymin;
            }
        }

        public virtual decimal TransformedYMax {
            get {
                if (transformedPoints.Count == 0)
                    return 1;
                CheckTransformedPointsChanged();
                return transformed_ymax;
            }
        }

        /// <summary>
        /// Rescans only when OnChartDataChanged has marked the data dirty; the flag is cleared
        /// after all four out values are written.
        /// </summary>
        private void CheckTransformedPointsChanged() {
            if (transformedPointsChanged) {
                CheckPointsChanged(transformedPoints,
                    out transformed_xmin,
                    out transformed_xmax,
                    out transformed_ymin,
                    out transformed_ymax);
                transformedPointsChanged = false;
            }
        }

        /// <summary>
        /// Same caching scheme as the transformed bounds, but over originalPoints and its own flag.
        /// </summary>
        public decimal OriginalXMin {
            get {
                if (originalPoints.Count == 0)
                    return 0;
                CheckOriginalPointsChanged();
                return original_xmin;
            }
        }

        public decimal OriginalXMax {
            get {
                if (originalPoints.Count == 0)
                    return 1;
                CheckOriginalPointsChanged();
                return original_xmax;
            }
        }

        public decimal OriginalYMin {
            get {
                if (originalPoints.Count == 0)
                    return 0;
                CheckOriginalPointsChanged();
                return original_ymin;
            }
        }

        public decimal OriginalYMax {
            get {
                if (originalPoints.Count == 0)
                    return 1;
                CheckOriginalPointsChanged();
                return original_ymax;
            }
        }

        private void CheckOriginalPointsChanged() {
            if (originalPointsChanged) {
                CheckPointsChanged(originalPoints,
                    out original_xmin,
                    out original_xmax,
                    out original_ymin,
                    out original_ymax);
                originalPointsChanged = false;
            }
        }

        /// <summary>
        /// update the cached values, done once the points have been
        /// changed
        /// </summary>
        /// <param name="points"></param>
        private void CheckPointsChanged(List<ChartPoint> points,
            out decimal xmin,
            out decimal xmax,
            out decimal ymin,
            out decimal ymax) {

            // Not reached from the getters, which answer empty lists themselves before asking for
            // a rescan.
            if (points.Count == 0) {
                xmin = xmax = ymin = ymax = 0;
                return;
            }

            // Starts from opposite extremes, so the first non-blank value sets both ends. Blank
            // coordinates are skipped: points (1,5), (3, Y-blank), (2,-1) give X 1..3 and Y -1..5.
            // If every point is Y-blank, ymin stays decimal.MaxValue and ymax decimal.MinValue.
            xmin = decimal.MaxValue;
            xmax = decimal.MinValue;
            ymin = decimal.MaxValue;
            ymax = decimal.MinValue;
            for (int i = 0; i < points.Count; i++) {
                if (!points[i].IsXBlank) {
                    xmin = Math.Min(xmin, points[i].X);
                    xmax = Math.Max(xmax, points[i].X);
                }
                if (!points[i].IsYBlank) {
                    ymin = Math.Min(ymin, points[i].Y);
                    ymax = Math.Max(ymax, points[i].Y);
                }
            }
        }

        /// <summary>
        /// Rebuilds the selection from transformedPoints in order: each point with X in [xmin,
        /// xmax] inclusive, plus out-of-range points bordering the in-range runs. outside holds the
        /// latest out-of-range point since the last in-range one. The first out-of-range point is
        /// added at once, and the one just before an in-range run is added when that run starts.
        /// </summary>
        internal void SelectPointsByX(decimal xmin, decimal xmax) {
            selectedPoints.Clear();
            ChartPoint outside = null;
            foreach (ChartPoint p in transformedPoints) {
                if (p.X >= xmin && p.X <= xmax) {
                    if (outside != null) {
                        selectedPoints.Add(outside);
                        outside = null;
                    }
                    selectedPoints.Add(p);
                }
                else {
                    if (outside == null) {
                        selectedPoints.Add(p);
                    }
                    outside = p;
                }
            }
        }

        /// <summary>
        /// Same walk as SelectPointsByX, testing Y against [ymin, ymax] instead.
        /// </summary>
        internal void SelectPointsByY(decimal ymin, decimal ymax) {
            selectedPoints.Clear();
            ChartPoint outside = null;
            foreach (ChartPoint p in transformedPoints) {
                if (p.Y >= ymin && p.Y <= ymax) {
                    if (outside != null) {
                        selectedPoints.Add(outside);
                        outside = null;
                    }
                    selectedPoints.Add(p);
                }
                else {
                    if (outside == null) {
                        selectedPoints.Add(p);
                    }
                    outside = p;
                }
            }
        }

        /// <summary>
        /// Returns the live list, not a copy; the next selection call clears it.
        /// </summary>
        internal List<ChartPoint> SelectedPoints {
            get {
                return selectedPoints;
            }
        }

        /// <summary>
        /// Every set raises ChartStyleChanged even when the value is unchanged; DrawSegments and
        /// Pen behave the same.
        /// </summary>
        public bool DrawDots {
            get {
                return dotsVisible;
            }
            set {
                dotsVisible = value;
                OnChartStyleChanged();
            }
        }

        public bool DrawSegments {
            get {
                return lineVisible;
            }
            set {
                lineVisible = value;
                OnChartStyleChanged();
            }
        }

        // used to draw segments
        public Pen Pen {
            get {
                return linePen;
            }
            set {
                linePen = value;
                OnChartStyleChanged();
            }
        }

        // used to toggle off the chart, this allows
        // to switch between multiple datas
        // without removing/adding them from the chart
        public bool Visible {
            get {
                return visible;
            }
            set {
                // Unlike the style setters, only an actual change raises ChartVisibleChanged.
                if (visible != value) {
                    visible = value;
                    OnChartVisibleChanged();
                }
            }
        }

        /// <summary>
        /// Equal only when both the original and the transformed lists have equal lengths and
        /// pairwise equal X and Y in order; blank flags are not compared.
        /// </summary>
        private static bool AreChartsEqual(ChartData chart1, ChartData chart2) {
            ChartPoint[] p1 = chart1.Points;
            ChartPoint[] p2 = chart2.Points;
            if (p1.Length != p2.Length)
                return false;
            for (int i = 0; i < p1.Length; i++)
                if (!p1[i].Equals(p2[i]))
                    return false;

            p1 = chart1.Transformed;
            p2 = chart2.Transformed;
            if (p1.Length != p2.Length)
                return false;
            for (int i = 0; i < p1.Length; i++) {
                if (!p1[i].Equals(p2[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Defaults to X, so points stay ordered by X unless SortColumn is changed.
        /// </summary>
        private SortingColumn sortColumn = SortingColumn.X;

        public SortingColumn SortColumn {
            get {
                return sortColumn;
            }
            set {
                // Changing the column re-sorts every point and raises ChartDataChanged.
                if (sortColumn != value) {
                    sortColumn = value;
                    Sort();
                }
            }
        }

        /// <summary>
        /// sorts all points and calls a change event
        /// </summary>
        public void Sort() {
            SortAllPointsSilently();
            OnChartDataChanged();
        }

        /// <summary>
        /// sorts all points silently
        /// </summary>
        private void SortAllPointsSilently() {
            // List.Sort is not stable, so points with equal keys may change relative order here,
            // unlike the ordered insert.
            if (sortColumn == SortingColumn.X) {
                originalPoints.Sort(CompareByAscendingX);
            }
            else if (sortColumn == SortingColumn.Y) {
                originalPoints.Sort(CompareByAscendingY);
            }
            else {
                throw new Exception("unhandled sorting by " + sortColumn);
            }
        }

        /// <summary>
        /// Returns -1, 0 or 1 rather than a subtraction, which suits decimal keys of any size.
        /// </summary>
        public static int CompareByAscendingX(ChartPoint p1, ChartPoint p2) {
            // ascending order by X
            if (p1.X < p2.X)
                return -1;
            else if (p1.X > p2.X)
                return 1;
            else
                return 0;
        }

        public static int CompareByAscendingY(ChartPoint p1, ChartPoint p2) {
            // ascending order by Y
            if (p1.Y < p2.Y)
                return -1;
            else if (p1.Y > p2.Y)
                return 1;
            else
                return 0;
        }


        /// <summary>
        /// Returns the first difference between two chart. Is zero
        /// when completely equal.
        /// </summary>
        /// <param name="chart1"></param>
        /// <param name="chart2"></param>
        public static decimal Compare(ChartPoint[] chart1, ChartPoint[] chart2) {
            // Walks both arrays in step and returns the first nonzero difference, chart2 minus
            // chart1, checking X before Y; if the shared part matches, the length difference
            // decides. Example: [(1,2)] against [(1,5)] gives 3, and [(1,2)] against [(1,2),(4,0)]
            // gives 1. Blank flags are ignored.
            int min = Math.Min(chart1.Length, chart2.Length);
            for (int i = 0; i < min; i++) {
                ChartPoint p1 = chart1[i];
                ChartPoint p2 = chart2[i];
                decimal res;
                res = p2.X - p1.X;
                if (res != 0)
                    return res;
                res = p2.Y - p1.Y;
                if (res != 0)
                    return res;
            }
            return chart2.Length - chart1.Length;
        }

        #region IDisposable Members 

        public  void  Dispose() {
            // The shared default pen is skipped because other charts may still draw with it.
            // Clearing the events drops every subscriber reference.
            if (linePen != null && linePen != DEFAULT_LINE_PEN) {
                linePen.Dispose();
                linePen = null;
            }

            ChartDataChanged = null;
            ChartStyleChanged = null;
            ChartVisibleChanged = null;
            ChartNameChanged = null;
        }

        #endregion

        #region snap point

        public bool IsNear(Point mouseCursor, decimal r, out int closest, out ChartPoint approximate) {
            // Point's int coordinates convert implicitly to decimal.
            return IsNear(mouseCursor.X, mouseCursor.Y, r, out closest, out approximate);
        }

        /// <summary>
        /// Hit test over originalPoints in list order, skipping blank points. It returns true at
        /// the first point within r, setting closest, or at the first segment between consecutive
        /// non-blank points that passes within r. In that case it sets approximate to the
        /// perpendicular foot and leaves closest at -1. The first hit wins, not the nearest; a
        /// segment spans any blanks between its two ends.
        /// </summary>
        public bool IsNear(decimal x, decimal y, decimal r, out int closest, out ChartPoint approximate) {
            int lineStart = -1; // index of first non blank point
            int lineEnd = -1; // index of previous non blank point
            closest = -1; // index of point near mouseCursor 
            approximate = null;

            // find the closest points
            int index = 0;
            foreach (ChartPoint p in this.originalPoints) {
                // index still advances for blanks, so closest and lineEnd stay valid positions in
                // originalPoints.
                if (p.IsBlank) {
                    // skip empties
                    index++;
                }
                else {
                    if (IsAround(p, x, y, r)) {
                        closest = index;
                        return true;
                    }

                    if (lineStart == -1) {
                        lineStart = index;
                    }

                    if (lineEnd != -1) {
                        ChartPoint p1 = this.originalPoints[lineEnd];

                        if (IsAround(p1, p, x, y, r)) {
                            approximate = TriangleHeightLocation(p1, p, x, y);
                            return true;
                        }
                    }

                    lineEnd = index;
                    index++;
                }
            }
            // After the loop, re-tests the last non-blank point when at least two non-blank points
            // were seen.
            if (lineStart != lineEnd && lineEnd != -1) {
                if (IsAround(this.originalPoints[lineEnd], x, y, r)) {
                    closest = lineEnd;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Distance from (x, y) to the infinite line through p1 and p2 by Heron's formula: the
        /// three side lengths give the area, and height = 2 * area / base. Example: p1 (0,0), p2
        /// (4,0), point (2,3): sides 4, about 3.606 and 3.606, s about 5.606, area 6, height 12 / 4
        /// = 3. A zero base would divide by zero, so IsAround handles coincident points first.
        /// </summary>
        static double TriangleHeight(ChartPoint p1, ChartPoint p2, decimal x, decimal y) {

            double a = (double)(p2.X - p1.X);
            double b = (double)(p2.Y - p1.Y);
            double xx1 = Math.Pow(a, 2) + Math.Pow(b, 2);
            double xx2 = Math.Sqrt(xx1);

            // compute the distance between the line segment and the point           
            double l1 = (double)(x - p1.X);
            double l2 = (double)(y - p1.Y);
            double yy1 = Math.Pow(l1, 2) + Math.Pow(l2, 2);
            double yy2 = Math.Sqrt(yy1);

            double l3 = (double)(x - p2.X);
            double l4 = (double)(y - p2.Y);
            double zz1 = Math.Pow(l3, 2) + Math.Pow(l4, 2);
            double zz2 = Math.Sqrt(zz1);

            // http://en.wikipedia.org/wiki/Heron%27s_formula
            double s = (xx2 + yy2 + zz2) / 2;
            double v1 = s * (s - xx2) * (s - yy2) * (s - zz2);
            double xarea = Math.Sqrt(v1); // area of triangle
            double e = 2 * xarea / xx2; // e = height = (2 * area) / base;

            return e;
        }

        /// <summary>
        /// Rejects by the segment's bounding box widened by r on every side. Because TriangleHeight
        /// measures to the infinite line, this box is what keeps a hit near the segment itself.
        /// </summary>
        public static bool IsAround(ChartPoint p1, ChartPoint p2, decimal x, decimal y, decimal r) {
            decimal xmin = Math.Min(p1.X, p2.X) - r;
            decimal xmax = Math.Max(p1.X, p2.X) + r;
            decimal ymin = Math.Min(p1.Y, p2.Y) - r;
            decimal ymax = Math.Max(p1.Y, p2.Y) + r;

            // outside of bounds, so can't be near the line
            if (x < xmin || x > xmax)
                return false;
            if (y < ymin || y > ymax)
                return false;

            double distance;
            // A zero-length segment has no line, so the plain distance to that point is used.
            if (p1.X == p2.X && p1.Y == p2.Y) {
                // same points, can't really compute
                double c = Math.Pow((double)(p1.X - x), 2) + Math.Pow((double)(p1.Y - y), 2);
                distance = Math.Sqrt(c);
            }
            else {
                distance = TriangleHeight(p1, p2, x, y);
            }
            if (distance <= (double)r)
                return true;
            return false;
        }

        /// <summary>
        /// Foot of the perpendicular from (Xc, Yc): it intersects the line through A and B (slope
        /// g0, intercept B0) with the perpendicular through the point (slope -1/g0, intercept B1).
        /// Vertical and horizontal lines are handled first, since their slopes would divide by
        /// zero. Example: A (0,0), B (2,2), point (2,0): g0 = 1, g1 = -1, B0 = 0, B1 = 2, X = 2 / 2
        /// = 1, Y = 1. The result is not clamped to the segment.
        /// </summary>
        static public ChartPoint TriangleHeightLocation(ChartPoint A, ChartPoint B, decimal Xc, decimal Yc) {

            // If the line is vertical, project onto it
            if (A.X - B.X == 0) {
                ChartPoint P = new ChartPoint(A.X, Yc);
                return P;
            }

            decimal g0 = (B.Y - A.Y) / (B.X - A.X);
            // If the line is horizontal, project onto it
            if (g0 == 0) {
                ChartPoint P = new ChartPoint(Xc, A.Y);
                return P;
            }

            decimal g1 = -1 / g0;
            decimal B0 = A.Y - g0 * A.X;
            decimal B1 = Yc - g1 * Xc;

            decimal X = (B1 - B0) / (g0 - g1);
            decimal Y = (g0 * X) + B0;
            ChartPoint OP = new ChartPoint(X, Y);
            return OP;
        }

        /// <summary>
        /// Euclidean distance in double, inclusive of r.
        /// </summary>
        public static bool IsAround(ChartPoint p, decimal x, decimal y, decimal r) {
            double a = (double)(x - p.X);
            double b = (double)(y - p.Y);
            double c = Math.Pow(a, 2) + Math.Pow(b, 2);
            if (Math.Sqrt(c) <= (double)r)
                return true;
            return false;
        }

        #endregion

        #region names

        /// <summary>
        /// Reads as "Chart" when the stored name is null or empty. The setter compares with
        /// String.Compare, so only a real text change fires ChartNameChanged; null and empty count
        /// as different.
        /// </summary>
        public string Name {
            get {
                if (String.IsNullOrEmpty(chartName))
                    return "Chart";
                else
                    return chartName;
            }
            set {
                if (String.Compare(value, chartName) != 0) {
                    chartName = value;
                    OnChartNameChanged();
                }
            }
        }
        private string chartName;

        #endregion
    }

    // this is a visual representation of a point holder
    // it can be displayed on the screen and moves around

    public class ChartViewIcon : ChartViewBox {

        #region events

        /// <summary>
        /// Raises BoxIconChanged and then invalidates, so the new bitmap is painted.
        /// </summary>
        public event EventHandler BoxIconChanged; protected void OnBoxIconChanged() {
            if (BoxIconChanged != null)
                BoxIconChanged(this, EventArgs.Empty);
            Invalidate();
        }

        /// <summary>
        /// Re-raised from the wrapped ChartSlider with this icon as the sender; see
        /// cs_SliderPositionChanged.
        /// </summary>
        public event EventHandler SliderPositionChanged; 

        #endregion

        /// <summary>
        /// The control is sized to this square, and Draw stretches any bitmap to fill it.
        /// </summary>
        public const int ICON_SIZE = 20;
        
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sets the icon field directly, so no BoxIconChanged fires during construction; the slider
        /// subscription comes before layout and sizing.
        /// </summary>
        public ChartViewIcon(ChartSlider cs) : base (cs) {            
            this.icon = ChartResources.DefaultSliderIcon;
            cs.SliderPositionChanged += new EventHandler(cs_SliderPositionChanged);
            InitializeComponent();
            Size = new Size(ICON_SIZE, ICON_SIZE);
            Visible = true;
        }

        void cs_SliderPositionChanged(object sender, EventArgs e) {
            if (SliderPositionChanged != null)
                SliderPositionChanged(this, e);
        }

        #region Icon

        public Bitmap Icon {
            get {
                return icon;
            }
            set {
                // Only a different reference raises the event and repaints; null is accepted and
                // makes Draw paint nothing.
                if (icon != value) {
                    icon = value;
                    OnBoxIconChanged();
                }
            }
        }

        private Bitmap icon;

        #endregion

        protected override void Draw(Graphics g) {
            if (icon != null) {
                g.DrawImage(icon, 0, 0, ICON_SIZE, ICON_SIZE);
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Subscribers are dropped after the base disposal has run.
            BoxIconChanged = null;
            SliderPositionChanged = null;
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // ChartViewIcon
            // 
            this.ResumeLayout(false);
        }
        #endregion        
    }

    /// <summary>
    /// Mutable X/Y pair whose blank flags are fixed at construction. Equals compares X and Y only,
    /// so two points at the same place are equal whatever their flags.
    /// </summary>
    public class ChartPoint {
        readonly bool xBlank;
        readonly bool yBlank;
        private decimal x = 0;
        private decimal y = 0;

        public ChartPoint() {
            xBlank = false;
            yBlank = false;
        }

        public ChartPoint(decimal x, decimal y) {
            this.x = x;
            this.y = y;
            xBlank = false;
            yBlank = false;
        }

        // add y blanks
        public ChartPoint(decimal x, decimal y, bool yBlank) {
            // The constructors never set an X blank except by copying; only Y can be marked blank
            // here.
            this.x = x;
            this.y = y;
            xBlank = false;
            this.yBlank = yBlank;
        }

        /// <summary>
        /// Copies coordinates and both blank flags, giving an independent point.
        /// </summary>
        public ChartPoint(ChartPoint src) {
            this.x = src.x;
            this.y = src.y;
            xBlank = src.xBlank;
            yBlank = src.yBlank;
        }

        public decimal X {
            get {
                return x;
            }
            set {
                x = value;
            }
        }

        public decimal Y {
            get {
                return y;
            }
            set {
                y = value;
            }
        }

        public bool IsXBlank {
            get {
                return xBlank;
            }
        }

        public bool IsYBlank {
            get {
                return yBlank;
            }
        }

        /// <summary>
        /// True when either coordinate is blank; IsNear uses this to skip points.
        /// </summary>
        public bool IsBlank {
            get {
                return IsXBlank || IsYBlank;
            }
        }

        public override bool Equals(object obj) {
            if (obj is ChartPoint) {
                ChartPoint other = (ChartPoint)obj;
                return X == other.X && Y == other.Y;
            }
            return base.Equals(obj);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        /// Point on the line through p1 and p2 at height y, from y = A*x + B solved for x. Example:
        /// p1 (0,0), p2 (2,4), y = 2: A = 2, B = 0, x = 1. A vertical line answers p1.X at that
        /// height, and the result may lie outside the segment.
        /// </summary>
        public static ChartPoint HIntersect(ChartPoint p1, ChartPoint p2, decimal y) {
            // returns a new point on the seg p1-p2
            // with same Y but with different X
            if (p2.X == p1.X)
                return new ChartPoint(p1.X, y);

            // line equation
            // y = A * x + B
            // A = (y2-y1)/(x2-x1)
            // B = y1 - A * x1
            
            decimal A = (p2.Y - p1.Y) / (p2.X - p1.X);
            decimal B = p1.Y - A * p1.X;

            // want same y, so
            // y - B = A * x;
            decimal x = (y - B) / A;

            return new ChartPoint(x, y);
        }

        /// <summary>
        /// Point on the line through p1 and p2 at the given x, or null when the line is vertical.
        /// Example: p1 (0,0), p2 (2,4), x = 1: A = 2, B = 0, y = 2.
        /// </summary>
        public static ChartPoint VIntersect(ChartPoint p1, ChartPoint p2, decimal x) {
            // returns a new point on the seg p1-p2
            // with same X but with different Y
            if (p2.X == p1.X)
                return null;

            // line equation
            // y = A * x + B
            // A = (y2-y1)/(x2-x1)
            // B = y1 - A * x1
            // the need to use Y in equations is because we're looking for a Y

            decimal A = (p2.Y - p1.Y) / (p2.X - p1.X);
            decimal B = p1.Y - A * p1.X;

            decimal y = A * x + B;

            return new ChartPoint(x, y);
        }
    }
}
