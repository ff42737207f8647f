using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo
{
    /// <summary>
    /// A section header that folds its section: a check box drawn as a title with an arrow (down
    /// while checked, the section shown) and a line across.
    /// </summary>
    public class Separator : CheckBox
    {
        public Separator()
        {
            Appearance = Appearance.Button;
            FlatStyle = FlatStyle.Flat;
            TextAlign = ContentAlignment.MiddleLeft;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Parent != null ? Parent.BackColor : BackColor);
            string text = (Checked ? "\u25BC " : "\u25BA ") + Text;
            Size size = TextRenderer.MeasureText(text, Font);
            TextRenderer.DrawText(g, text, Font, new Point(0, (Height - size.Height) / 2), ForeColor);
            int y = Height / 2;
            g.DrawLine(SystemPens.ControlDark, size.Width + 4, y, Width - 1, y);
        }
    }
}
