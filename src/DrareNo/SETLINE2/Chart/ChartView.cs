/*
 * Wraps a ChartControl that fills the inside of the padding, and paints the surroundings itself.
 * The title strip goes on top, X marks and title below, YAxis1 marks on the left, and YAxis2 marks
 * on the right only when some chart uses that axis. Slider icons are created and removed following
 * the control's SliderAdded and SliderRemoved events. Each icon is moved to its slider's screen
 * position whenever its slider moves or the view or the control's size changes. The control's
 * Bounds are the plot rectangle that every placement and mark is measured from.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Chart {
    /// <summary>
    /// A ChartControl framed by its title, the axis marks and titles, and one icon per slider
    /// added to the control: horizontal sliders' icons ride the right edge of the plot, vertical
    /// sliders' icons its top edge.
    /// </summary>
    public class ChartView : UserControl {

        private const int TITLE_HEIGHT = 20;

        private readonly ChartControl chartControl = new ChartControl();
        private readonly List<ChartViewBox> boxes = new List<ChartViewBox>();
        private string title;

        public ChartView() {
            DoubleBuffered = true;
            ResizeRedraw = true;
            BackColor = Color.White;
            // The left side fits a tick and a label. The top fits the title and a row of icons,
            // and the right fits an icon column, a tick and a label for YAxis2. The bottom fits
            // two label rows: marks and the X title.
            Padding = new Padding(ChartViewBox.TICK_LENGTH + ChartViewBox.LABEL_WIDTH, TITLE_HEIGHT + ChartViewIcon.ICON_SIZE,
                ChartViewIcon.ICON_SIZE + ChartViewBox.TICK_LENGTH + ChartViewBox.LABEL_WIDTH, 2 * ChartViewBox.LABEL_HEIGHT);
            chartControl.Dock = DockStyle.Fill;
            chartControl.SliderAdded += chartControl_SliderAdded;
            chartControl.SliderRemoved += chartControl_SliderRemoved;
            chartControl.ViewChanged += chartControl_Changed;
            chartControl.SizeChanged += chartControl_Changed;
            Controls.Add(chartControl);
        }

        public ChartControl ChartControl {
            get { return chartControl; }
        }

        public string Title {
            get { return title; }
            set {
                title = value;
                Invalidate();
            }
        }

        public string XTitle {
            get { return chartControl.XAxis.Title; }
            set {
                chartControl.XAxis.Title = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The icon riding that slider, or null for a slider the control doesn't hold.
        /// </summary>
        public ChartViewIcon GetIcon(ChartSlider slider) {
            // The as cast also gives null when the matching box is not a ChartViewIcon.
            return boxes.Find(b => b.Slider == slider) as ChartViewIcon;
        }

        void chartControl_SliderAdded(object sender, EventArgs e) {
            // The slider comes as the sender, so SliderAdded must be raised with the slider itself
            // as sender.
            ChartViewIcon icon = new ChartViewIcon((ChartSlider)sender);
            icon.SliderPositionChanged += box_SliderPositionChanged;
            boxes.Add(icon);
            Controls.Add(icon);
            PlaceBox(icon);
        }

        void chartControl_SliderRemoved(object sender, EventArgs e) {
            // Matches by reference, and a slider with no box is ignored.
            ChartViewBox box = boxes.Find(b => b.Slider == sender);
            if (box != null) {
                boxes.Remove(box);
                Controls.Remove(box);
                // The icon is disposed here, so nothing may keep using it after its slider is
                // removed.
                box.Dispose();
            }
        }

        void box_SliderPositionChanged(object sender, EventArgs e) {
            PlaceBox((ChartViewBox)sender);
        }

        // The view may change from the thread that feeds the charts.
        void chartControl_Changed(object sender, EventArgs e) {
            // BeginInvoke returns at once, and the update runs later on the UI thread's message
            // loop.
            if (InvokeRequired) {
                BeginInvoke(new MethodInvoker(() => chartControl_Changed(sender, e)));
                return;
            }
            foreach (ChartViewBox box in boxes) { PlaceBox(box); }
            Invalidate();
        }

        private void PlaceBox(ChartViewBox box) {
            // Bounds are in this control's coordinates, while ChartToScreen gives an offset within
            // the plot, so the plot's left or top is added.
            Rectangle r = chartControl.Bounds;
            if (box.IsSliderHorizontal) {
                int y = chartControl.yAxisOf(box.Slider).ChartToScreen(box.SliderPosition);
                // The icon sits just right of the plot, centred on the line. For example, a plot
                // top of 40, y of 100 and an icon 16 high give a top of 132.
                box.Location = new Point(r.Right, r.Top + y - box.Height / 2);
                // A line outside the plot hides its icon instead of clamping it to the edge.
                box.Visible = y >= 0 && y <= r.Height;
            }
            else {
                int x = chartControl.XAxis.ChartToScreen(box.SliderPosition);
                // The icon sits just above the plot, centred on the slider's vertical line.
                box.Location = new Point(r.Left + x - box.Width / 2, r.Top - box.Height);
                box.Visible = x >= 0 && x <= r.Width;
            }
        }

        protected override void OnPaint(PaintEventArgs e) {
            Graphics g = e.Graphics;
            Rectangle r = chartControl.Bounds;
            using (Font bold = new Font(Font, FontStyle.Bold)) {
                // The bold font is made and disposed on every paint.
                TextRenderer.DrawText(g, title, bold, new Rectangle(0, 0, Width, TITLE_HEIGHT), ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            ChartAxis x = chartControl.XAxis;
            foreach (ChartPoint mark in x.Marks) {
                // Within a mark, Y holds the pixel offset along the axis and X holds the chart
                // value that ToString turns into the label.
                int px = r.Left + chartControl.PaintLeft + (int)mark.Y;
                // The tick is half the usual length and hangs below the plot. The label starts
                // where the tick ends, centred on it by LABEL_HALF_WIDTH.
                g.DrawLine(Pens.Black, px, r.Bottom, px, r.Bottom + ChartViewBox.TICK_LENGTH / 2);
                DrawLabel(g, x.ToString(mark.X), px - ChartViewBox.LABEL_HALF_WIDTH, r.Bottom + ChartViewBox.TICK_LENGTH / 2, TextFormatFlags.HorizontalCenter);
            }
            DrawLabel(g, x.Title, r.Left + r.Width / 2 - ChartViewBox.LABEL_HALF_WIDTH, r.Bottom + ChartViewBox.LABEL_HEIGHT, TextFormatFlags.HorizontalCenter);
            DrawYMarks(g, chartControl.YAxis1, r.Left - ChartViewBox.TICK_LENGTH - ChartViewBox.LABEL_WIDTH, r.Left - ChartViewBox.TICK_LENGTH, TextFormatFlags.Right);
            if (chartControl.Charts.Exists(cd => chartControl.yAxisOf(cd) == chartControl.YAxis2)) {
                // Labels start past the icon column and one tick. The tick runs from the icon
                // column's outer edge to the labels.
                int left = r.Right + ChartViewIcon.ICON_SIZE + ChartViewBox.TICK_LENGTH;
                DrawYMarks(g, chartControl.YAxis2, left, left - ChartViewBox.TICK_LENGTH, TextFormatFlags.Left);
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Marks with their labels starting at labelLeft and ticks from tickLeft; the axis title
        /// goes above the top label.
        /// </summary>
        private void DrawYMarks(Graphics g, ChartAxis y, int labelLeft, int tickLeft, TextFormatFlags align) {
            Rectangle r = chartControl.Bounds;
            foreach (ChartPoint mark in y.Marks) {
                // Y grows upward, so the offset is counted up from PaintBottom and then shifted by
                // the plot's top.
                int py = r.Top + chartControl.PaintBottom - (int)mark.Y;
                g.DrawLine(Pens.Black, tickLeft, py, tickLeft + ChartViewBox.TICK_LENGTH, py);
                DrawLabel(g, y.ToString(mark.X), labelLeft, py - ChartViewBox.LABEL_HALF_HEIGHT, align);
            }
            DrawLabel(g, y.Title, labelLeft, r.Top - ChartViewBox.LABEL_HEIGHT - ChartViewBox.LABEL_HALF_HEIGHT, align);
        }

        private void DrawLabel(Graphics g, string text, int left, int top, TextFormatFlags align) {
            // Every label gets the same LABEL_SIZE box, and vertical centring is always added to
            // the caller's alignment.
            TextRenderer.DrawText(g, text, Font, new Rectangle(new Point(left, top), ChartViewBox.LABEL_SIZE), ForeColor,
                align | TextFormatFlags.VerticalCenter);
        }
    }
}
