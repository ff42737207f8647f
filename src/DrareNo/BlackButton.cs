/*
 * Defines a flat black WinForms button that sets its colors and background image at construction
 * and ignores later changes made through a BlackButton reference. Construction applies the
 * styling, then hooks mouse-down and mouse-up to swap between two background images for a pressed
 * look. Enslave pairs it with a second button: the two sit flush, the second follows the first's
 * visibility, and the first forwards its mouse enter and leave so both highlight together.
 */
namespace DrareNo
{
    using System;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    public class BlackButton : Button
    {
        /// <summary>
        /// Adds 40 to red, green and blue, clamped at 255, and keeps alpha; (0,0,0) becomes
        /// (40,40,40), and a channel of 230 becomes 255 rather than wrapping.
        /// </summary>
        public static Color Brighter(Color src)
        {
            byte a = src.A;
            int r = src.R + 40;
            int g = src.G + 40;
            int b = src.B + 40;
            Color c = Color.FromArgb(a, (byte)Math.Min(255, r), (byte)Math.Min(255, g), (byte)Math.Min(255, b));
            return c;
        }

        private readonly Color BACK_COLOR = Color.Black;
        private readonly Color CHECKED_BACK_COLOR = Brighter(Color.Black);
        private readonly Color MOUSE_OVER_BACK_COLOR = Brighter(Brighter(Color.Black));

        public BlackButton()
        {
            this.InitComponent();
        }

        #region Make these properties "off limits"

        /// <summary>
        /// Each setter in this region discards its value, while the getters still report the base
        /// value. Code that sees the button as ButtonBase or Control reaches the base setters,
        /// which is how ApplyStyling and the mouse handlers still change these properties.
        /// </summary>
        public new bool UseVisualStyleBackColor { get { return base.UseVisualStyleBackColor; } set { } }

        public new Color BackColor { get { return base.BackColor; } set { } }

        public new FlatStyle FlatStyle { get { return base.FlatStyle; } set { } }

        public new Color ForeColor { get { return base.ForeColor; } set { } }

        public new Image BackgroundImage { get { return base.BackgroundImage; } set { } }

        public new ImageLayout BackgroundImageLayout { get { return base.BackgroundImageLayout; } set { } }

        #endregion Make these properties "off limits"

        /// <summary>
        /// Takes a ButtonBase so these assignments reach the base properties, not the hidden no-op
        /// setters. Mouse-over and mouse-down share one color, and normal is used for both border
        /// and back color.
        /// </summary>
        internal static void ApplyStyling(ButtonBase bb, Color normal, Color mouseOver, Color check)
        {
            bb.FlatStyle = FlatStyle.Flat;
            bb.FlatAppearance.BorderColor = normal;
            bb.FlatAppearance.BorderSize = 2;
            bb.FlatAppearance.MouseOverBackColor = mouseOver;
            bb.FlatAppearance.MouseDownBackColor = mouseOver;
            bb.FlatAppearance.CheckedBackColor = check;

            // THE FOLLOWING CODE IS NECESSARY TO PREVENT VisualStyles (WindowsXP and above) from overriding the black color
            bb.UseVisualStyleBackColor = false;
            bb.BackColor = normal;
            bb.BackgroundImage = global::TOOLKIT.ToolkitResources.BlackButtonUpsideDown;
            bb.BackgroundImageLayout = ImageLayout.Stretch;
            bb.ForeColor = Color.White;
        }

        private void InitComponent()
        {
            ApplyStyling(this, this.BACK_COLOR, this.MOUSE_OVER_BACK_COLOR, this.CHECKED_BACK_COLOR);
            this.MouseDown += new MouseEventHandler(this.BlackButton_MouseDown);
            this.MouseUp += new MouseEventHandler(this.BlackButton_MouseUp);
        }

        private void BlackButton_MouseUp(object sender, MouseEventArgs e)
        {
            base.BackgroundImage = global::TOOLKIT.ToolkitResources.BlackButtonUpsideDown;
        }

        private void BlackButton_MouseDown(object sender, MouseEventArgs e)
        {
            base.BackgroundImage = global::TOOLKIT.ToolkitResources.BlackButton;
        }

        // Used to make the background change on a slave button
        public void OnMouseEnter() { this.OnMouseEnter(EventArgs.Empty); }
        /// <summary>
        /// These public wrappers run the button's own protected enter and leave handling, so
        /// another button can trigger it without the pointer being over this one.
        /// </summary>
        public void OnMouseLeave() { this.OnMouseLeave(EventArgs.Empty); }

        private BlackButton slaveButton = null;

        public void Enslave(BlackButton bb)
        {
            // This whole section causes the buttons to be perfectly connected together,
            // show and hide together, and for one to control the BackgroundColor of the other
            if (this.slaveButton != null)
            {
                // A second Enslave call on the same button throws, so each master keeps one slave
                // and its handlers are never subscribed twice.
                throw new Exception();
            }
            this.slaveButton = bb;
            // Zeroing the master's right margin and the slave's left margin makes the two buttons
            // abut with no gap.
            this.Margin = new Padding(this.Margin.Left, this.Margin.Top, 0, this.Margin.Bottom);
            slaveButton.Margin = new Padding(0, slaveButton.Margin.Top, slaveButton.Margin.Right, slaveButton.Margin.Bottom);
            slaveButton.Width = 0;
            this.VisibleChanged += new EventHandler(BlackButton_VisibleChanged);
            this.MouseEnter += new EventHandler(BlackButton_MouseEnter);
            this.MouseLeave += new EventHandler(BlackButton_MouseLeave);
            // Runs the visibility handler once now, so the slave matches the master's current
            // Visible state without waiting for a change.
            this.BlackButton_VisibleChanged(null, EventArgs.Empty);
        }

        private void BlackButton_MouseLeave(object sender, EventArgs e)
        {
            if (this.slaveButton != null) { this.slaveButton.OnMouseLeave(); }
        }

        private void BlackButton_MouseEnter(object sender, EventArgs e)
        {
            if (this.slaveButton != null) { this.slaveButton.OnMouseEnter(); }
        }

        /// <summary>
        /// Only subscribed by Enslave after slaveButton is set, which is why there is no null check
        /// here.
        /// </summary>
        private void BlackButton_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                this.slaveButton.Visible = true;
                // The loop does not stop at the first Ribbon: every Ribbon ancestor gets a
                // MoveAfter call with this button and its slave.
                for (Control c = Parent; c != null; c = c.Parent)
                {
                    if (c is Ribbon)
                    {
                        Ribbon r = (Ribbon)c;
                        r.MoveAfter(this, this.slaveButton);
                    }
                }
            }
            else
            {
                this.slaveButton.Visible = false;
            }
        }
    }
}
