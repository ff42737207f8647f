using System;
using System.Drawing;

namespace DrareNo.SETLINE2.Chart {
    /// <summary>
    /// A value on one axis drawn by ChartControl as a line across the plot: a horizontal slider
    /// holds a Y value, a vertical one an X value.
    /// </summary>
    public class ChartSlider : IDisposable {

        private static readonly Pen DEFAULT_LINE_PEN = new Pen(Color.DarkGray);

        public event EventHandler SliderPositionChanged;
        public event EventHandler SliderStyleChanged;
        public event EventHandler SliderVisibleChanged;

        private readonly bool horizontal;
        private decimal position = 0;
        private bool lineVisible = false;
        private Pen linePen = DEFAULT_LINE_PEN;

        public ChartSlider(bool horizontal) {
            this.horizontal = horizontal;
        }

        public bool IsHorizontal {
            get { return horizontal; }
        }

        public bool IsVertical {
            get { return !horizontal; }
        }

        public decimal Position {
            get { return position; }
            set {
                if (position != value) {
                    position = value;
                    if (SliderPositionChanged != null) { SliderPositionChanged(this, EventArgs.Empty); }
                }
            }
        }

        public bool LineVisible {
            get { return lineVisible; }
            set {
                if (lineVisible != value) {
                    lineVisible = value;
                    if (SliderVisibleChanged != null) { SliderVisibleChanged(this, EventArgs.Empty); }
                }
            }
        }

        // The pen set here becomes owned by the slider and is disposed with it unless it is the
        // default pen.
        public Pen LinePen {
            get { return linePen; }
            set {
                linePen = value;
                if (SliderStyleChanged != null) { SliderStyleChanged(this, EventArgs.Empty); }
            }
        }

        public void Dispose() {
            if (linePen != null && linePen != DEFAULT_LINE_PEN) {
                linePen.Dispose();
            }
            linePen = DEFAULT_LINE_PEN;
            SliderPositionChanged = null;
            SliderStyleChanged = null;
            SliderVisibleChanged = null;
        }
    }
}
