/*
 * Abstract WinForms control that draws a label for a ChartSlider and reads or moves the slider's
 * position. It sizes itself 90 by 20 for a horizontal slider and 20 by 90 for a vertical one. For
 * vertical sliders, OnPaint rotates the graphics so that subclasses implement Draw as if the label
 * were horizontal. The box treats the slider as its own and disposes it along with itself.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DrareNo.SETLINE2.Chart
{
    /// <summary>
    /// This class is a generic displayer for the text box that moves on
    /// horizontal or vertical sliders.
    /// </summary>
    public abstract class ChartViewBox : Control
    {
        public const int TICK_LENGTH = 10;
        /// <summary>
        /// Constants are fixed at compile time, so this 90 by 20 size is correct even though it is
        /// declared above them.
        /// </summary>
        public static readonly Size LABEL_SIZE = new Size(LABEL_WIDTH, LABEL_HEIGHT);
        public const int LABEL_WIDTH = 90;
        public const int TEXT_WIDTH = 80;
        public const int LABEL_HEIGHT = 20;
        public const int LABEL_HALF_WIDTH = 45;
        public const int LABEL_HALF_HEIGHT = 10;

        protected ChartSlider slider;

        public ChartViewBox(ChartSlider cs)
        {
            slider = cs;
            InitializeComponent();
            if (slider.IsHorizontal)
            {
                Size = new Size(LABEL_WIDTH, LABEL_HEIGHT);
            }
            else
            {
                Size = new Size(LABEL_HEIGHT, LABEL_WIDTH);
            }
        }

        public bool IsSliderHorizontal
        {
            get { return slider.IsHorizontal; }
        }

        public bool IsSliderVertical
        {
            get { return slider.IsVertical; }
        }

        public decimal SliderPosition
        {
            get
            {
                return slider.Position;
            }
            set
            {
                slider.Position = value;
            }
        }

        public int HalfHeight
        {
            get { return ChartViewBox.LABEL_HALF_HEIGHT; }
        }

        /// <summary>
        /// Subclasses draw in horizontal coordinates, LABEL_WIDTH wide and LABEL_HEIGHT high,
        /// whatever the slider's direction.
        /// </summary>
        protected abstract void Draw(Graphics g);

        protected override void OnPaint(PaintEventArgs pe)
        {
            Graphics g = pe.Graphics;

            // Translating by Height and then rotating by -90 degrees maps a drawing point (x, y)
            // to (y, Height - x), so text runs from bottom to top.
            if (slider.IsVertical)
            {
                g.TranslateTransform(0, Height);
                g.RotateTransform(-90);
            }

            Draw(g);

            // Undoes the transform in reverse order before the base paint raises the Paint
            // handlers.
            if (slider.IsVertical)
            {
                g.RotateTransform(+90);
                g.TranslateTransform(0, -Height);
            }

            base.OnPaint(pe);
        }

        public ChartSlider Slider
        {
            get { return slider; }
        }

        /// <summary>
        /// Tells whether cvb, placed with its top-left corner at (x, y) in the parent's
        /// coordinates, would overlap this box.
        /// </summary>
        public bool Intersects(int x, int y, ChartViewBox cvb)
        {
            Rectangle r = new Rectangle(x, y, cvb.Width, cvb.Height);
            return Bounds.IntersectsWith(r);
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The slider is disposed after the control itself and the field is cleared, so a
            // repeated Dispose skips it.
            if (slider != null)
            {
                slider.Dispose();
                slider = null;
            }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ChartViewBox
            // 
            this.ResumeLayout(false);

        }
    }
}
