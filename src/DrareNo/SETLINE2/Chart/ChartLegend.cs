using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Chart {
    /// <summary>
    /// One line per chart: a stroke of the chart's pen and its name (grey when hidden). It sits
    /// in a corner of the ChartControl; Relocate moves it to the corner away from a point.
    /// </summary>
    public class ChartLegend : Control {

        private const int SAMPLE_WIDTH = 20;

        private readonly List<ChartData> charts = new List<ChartData>();

        public ChartLegend() {
            DoubleBuffered = true;
            BackColor = Color.White;
            Size = Size.Empty;
        }

        public void Add(ChartData chart) {
            if (!charts.Contains(chart)) {
                charts.Add(chart);
                chart.ChartNameChanged += chart_Changed;
                chart.ChartStyleChanged += chart_Changed;
                chart.ChartVisibleChanged += chart_Changed;
                UpdateSize();
            }
        }

        public void Remove(ChartData chart) {
            if (charts.Remove(chart)) {
                chart.ChartNameChanged -= chart_Changed;
                chart.ChartStyleChanged -= chart_Changed;
                chart.ChartVisibleChanged -= chart_Changed;
                UpdateSize();
            }
        }

        void chart_Changed(object sender, EventArgs e) {
            UpdateSize();
        }

        private void UpdateSize() {
            int width = 0;
            foreach (ChartData cd in charts) {
                width = Math.Max(width, TextRenderer.MeasureText(cd.Name, Font).Width);
            }
            Size = charts.Count == 0 ? Size.Empty : new Size(SAMPLE_WIDTH + width + 12, charts.Count * Font.Height + 6);
            Invalidate();
        }

        /// <summary>
        /// Moves to the corner of the parent on the other side of (x, y) on both axes.
        /// </summary>
        public void Relocate(int x, int y) {
            if (Parent == null) { return; }
            int left = x < Parent.Width / 2 ? Parent.Width - Width - Margin.Right : Margin.Left;
            int top = y < Parent.Height / 2 ? Parent.Height - Height - Margin.Bottom : Margin.Top;
            Location = new Point(left, top);
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            g.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
            for (int i = 0; i < charts.Count; i++) {
                int y = 3 + i * Font.Height;
                g.DrawLine(charts[i].Pen, 4, y + Font.Height / 2, 4 + SAMPLE_WIDTH, y + Font.Height / 2);
                TextRenderer.DrawText(g, charts[i].Name, Font, new Point(8 + SAMPLE_WIDTH, y),
                    charts[i].Visible ? ForeColor : Color.Gray);
            }
            base.OnPaint(e);
        }
    }
}
