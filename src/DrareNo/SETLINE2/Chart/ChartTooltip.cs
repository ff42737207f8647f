/*
 * Draws three text lines in a one-pixel bordered box in the system tooltip colours. Each setter
 * stores its line, with null becoming empty, then resizes the control to fit and repaints.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Chart {
    /// <summary>
    /// The box ChartControl shows next to the cursor: the highlighted chart's name over its X and
    /// Y values. It sizes itself to its three lines.
    /// </summary>
    public class ChartTooltip : Control {

        /// <summary>
        /// Index 0 is the name, 1 the X value and 2 the Y value. The array length also sets the
        /// height.
        /// </summary>
        private readonly string[] lines = { "", "", "" };

        public ChartTooltip() {
            DoubleBuffered = true;
            BackColor = SystemColors.Info;
            ForeColor = SystemColors.InfoText;
        }

        public string ChartName {
            set { SetLine(0, value); }
        }

        public string X {
            set { SetLine(1, value); }
        }

        public string Y {
            set { SetLine(2, value); }
        }

        private void SetLine(int index, string text) {
            lines[index] = text ?? "";
            int width = 0;
            foreach (string line in lines) {
                width = Math.Max(width, TextRenderer.MeasureText(line, Font).Width);
            }
            Size = new Size(width + 8, lines.Length * Font.Height + 8);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e) {
            e.Graphics.DrawRectangle(SystemPens.InfoText, 0, 0, Width - 1, Height - 1);
            for (int i = 0; i < lines.Length; i++) {
                TextRenderer.DrawText(e.Graphics, lines[i], Font, new Point(4, 4 + i * Font.Height), ForeColor);
            }
            base.OnPaint(e);
        }
    }
}
