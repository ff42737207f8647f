/*
 * Lays out buttons, check boxes and radio buttons in one left-to-right row on an inner panel that
 * can grow wider than the Ribbon itself. The order comes from sortedControls, not from the panel's
 * own collection, and every add, remove, text or visibility change triggers LayoutControls to
 * rebuild positions and the total width. When the row is wider than the client area, moving the
 * mouse across the Ribbon scrolls it by shifting the inner panel left in proportion to the
 * pointer's horizontal position. The offset field records that shift and is reset once the row
 * fits again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo
{
    public partial class Ribbon : UserControl
    {
        /// <summary>
        /// Width of the visible controls including their horizontal margins, as of the last layout;
        /// AdjustScrollPosition uses it for the maximum scroll.
        /// </summary>
        private int totalWidth = 0;
        /// <summary>
        /// Defines the layout order; only controls listed here are positioned by LayoutControls.
        /// </summary>
        private readonly List<Control> sortedControls = new List<Control>();
        private bool widthOverflow = false;
        /// <summary>
        /// Pixels the inner panel is currently shifted left from its unscrolled position.
        /// </summary>
        private int offset = 0;

        public Ribbon()
        {
            InitializeComponent();

            // Handlers are attached after InitializeComponent because slavePanel exists only from
            // then on.
            this.ClientSizeChanged += new EventHandler(Ribbon_ClientSizeChanged);

            slavePanel.ControlAdded += new ControlEventHandler(SlavePanel_ControlAdded);
            slavePanel.ControlRemoved += new ControlEventHandler(SlavePanel_ControlRemoved);
            slavePanel.MouseMove += new MouseEventHandler(SlavePanel_MouseMove);            
        }

        void Ribbon_ClientSizeChanged(object sender, EventArgs e)
        {
            LayoutControls();
        }

        void SlavePanel_ControlRemoved(object sender, ControlEventArgs e)
        {
            LayoutControls();
            // Each control added to the panel gets this handler in ControlAdded, so it is detached
            // here to keep the pair balanced.
            e.Control.MouseMove -= Control_MouseMove;
        }

        void SlavePanel_ControlAdded(object sender, ControlEventArgs e)
        {
            e.Control.MouseMove += Control_MouseMove;

            LayoutControls();
        }

        /// <summary>
        /// Removes a control from the ribbon
        /// </summary>
        /// <param name="c">control to remove</param>
        public void Remove(Control c)
        {
            if (sortedControls.Contains(c))
            {
                // Out of the ordering first, so the layout that ControlRemoved runs closes its gap.
                sortedControls.Remove(c);
                slavePanel.Controls.Remove(c);
                c.TextChanged -= control_TextChanged;
                c.VisibleChanged -= control_VisibleChanged;
            }
        }
        
        /// <summary>
        /// Adds a ButtonBase to the end of the ribbon
        /// </summary>
        /// <param name="bb">ButtonBase to add</param>
        public void Add(ButtonBase bb)
        {
            // Dispatches on the runtime type; ButtonBase kinds other than these three are rejected
            // with an exception.
            if (bb is Button)
                Add((Button)bb);
            else if (bb is RadioButton)
                Add((RadioButton)bb);
            else if (bb is CheckBox)
                Add((CheckBox)bb);
            else
                throw new Exception("unsupported ButtonBase variant");
        }
        
        /// <summary>
        /// Adds a Button to the end of the ribbon
        /// </summary>
        /// <param name="b">Button to add</param>
        public void Add(Button b)
        {
            if (!sortedControls.Contains(b))
                sortedControls.Add(b);

            // The panel check keeps a repeated Add from attaching the handlers twice; adding to
            // the panel fires ControlAdded, which hooks mouse scrolling and runs the layout.
            if ( !slavePanel.Controls.Contains ( b ) )
            {
                b.TextChanged += new EventHandler(control_TextChanged);
                b.VisibleChanged += new EventHandler(control_VisibleChanged);
                slavePanel.Controls.Add(b);
            }
        }

        /// <summary>
        /// Adds a CheckBox to the end of the ribbon
        /// </summary>
        /// <param name="cb">CheckBox to add</param>
        public void Add(CheckBox cb)
        {
            if (!sortedControls.Contains(cb))
                sortedControls.Add(cb);

            if (!slavePanel.Controls.Contains(cb))
            {
                // Check boxes are shown as toggle buttons so they look like the other ribbon
                // entries.
                cb.Appearance = Appearance.Button;
                cb.TextChanged += new EventHandler(control_TextChanged);
                cb.VisibleChanged += new EventHandler(control_VisibleChanged);
                slavePanel.Controls.Add(cb);
            }
        }

        /// <summary>
        /// Adds a RadioButton to the end of the ribbon
        /// </summary>
        /// <param name="rb">RadioButton to add</param>
        public void Add(RadioButton rb)
        {
            if (!sortedControls.Contains(rb))
                sortedControls.Add(rb);

            if (!slavePanel.Controls.Contains(rb))
            {
                rb.Appearance = Appearance.Button;
                rb.TextChanged += new EventHandler(control_TextChanged);
                rb.VisibleChanged += new EventHandler(control_VisibleChanged);
                slavePanel.Controls.Add(rb);
            }
        }

        /// <summary>
        /// Inserts a ButtonBase at a certain position
        /// </summary>
        /// <param name="index">Position index</param>
        /// <param name="bb">buttonBase to insert</param>
        public void Insert(int index, ButtonBase bb)
        {
            // Putting the control into the ordering first makes Add's own check skip appending it,
            // so it keeps this index; an index outside 0..Count makes List.Insert throw, and a
            // control already in the ordering is not moved.
            if (!sortedControls.Contains(bb))
                sortedControls.Insert(index, bb);

            Add(bb);
        }

        /// <summary>
        /// Returns the underlying control collection of the slave panel
        /// </summary>
        public Control.ControlCollection GetControls()
        {
            // Controls added directly through this collection get mouse scrolling from
            // ControlAdded but are not positioned by LayoutControls, because they never enter
            // sortedControls.
            return slavePanel.Controls;
        }

        /// <summary>
        /// Inserts a ButtonBase after a certain button
        /// </summary>
        /// <param name="after">Button after which we want to insert</param>
        /// <param name="toBeInserted">Button to insert</param>
        public void InsertAfter(ButtonBase after, ButtonBase toBeInserted)
        {
            // Removing first drops any earlier position; if after is not in the ordering, IndexOf
            // gives -1 and the control is inserted at the start.
            Remove ( toBeInserted );

            int index = sortedControls.IndexOf(after);
            Insert(index + 1, toBeInserted);
        }


        public void MoveAfter(ButtonBase after, ButtonBase toBeMoved)
        {
            if (!sortedControls.Contains(after) || !sortedControls.Contains(toBeMoved))
                return;

            // toBeMoved is taken out before looking up after, so after's index is correct even
            // when toBeMoved came before it. Only the order changes, and the panel keeps the same
            // controls.
            sortedControls.Remove(toBeMoved);
            int index = sortedControls.IndexOf(after);
            sortedControls.Insert(index + 1, toBeMoved);

            LayoutControls();
        }

        private void control_TextChanged(object sender, EventArgs e)
        {
            LayoutControls();
        }

        private void control_VisibleChanged(object sender, EventArgs e)
        {
            LayoutControls();
        }


        /// <summary>
        /// Hidden controls take no space. Each control gets its preferred width and the panel
        /// height minus its vertical margins. For example, with widths 50 and 70 and margins of 3,
        /// the first control sits at X 3 and the second at X 59, giving a total width of 132.
        /// </summary>
        private void LayoutControls()
        {
            totalWidth = 0;

            foreach (Control c in sortedControls)
            {
                if (!c.Visible)
                    continue;

                Size s = new Size();                
                s.Width = c.PreferredSize.Width;
                s.Height = slavePanel.Height - c.Margin.Top - c.Margin.Bottom;

                c.Size = s;

                c.Location = new Point(totalWidth + c.Margin.Left , c.Margin.Top);
                totalWidth += c.Width + c.Margin.Left + c.Margin.Right;
            }

            slavePanel.Size = new Size(totalWidth, this.Height);
            SetWidthOverflow(totalWidth > this.ClientSize.Width);
        }

        /// <summary>
        /// Acts only when the flag changes; once the row fits again, the offset is cleared so the
        /// panel returns to its unscrolled position.
        /// </summary>
        private void SetWidthOverflow(bool b)
        {
            if (widthOverflow == b)
                return;

            widthOverflow = b;

            if (!widthOverflow)
                Offset = 0;
        }

        private int Offset
        {
            get
            {
                return offset;
            }

            set
            {
                // Moving the panel by the difference keeps the rule that its X position equals its
                // starting X minus offset.
                int diff = value - offset;
                if (diff == 0)
                    return;

               

                slavePanel.Location = new Point(
                    slavePanel.Location.X - diff,
                    slavePanel.Location.Y
                );

                offset = value;
            }
        }

        private void Control_MouseMove(object sender, MouseEventArgs e)
        {
            if(widthOverflow)
            {
                Control c = (Control) sender;
                // e.X is relative to the child control, so the panel's and the control's positions
                // are added to get a coordinate in the Ribbon.
                AdjustScrollPosition(slavePanel.Location.X + c.Location.X + e.X);
            }
        }

        private void SlavePanel_MouseMove(object sender, MouseEventArgs e)
        {
            if(widthOverflow)            
                AdjustScrollPosition(slavePanel.Location.X + e.X);            
        }

        private void AdjustScrollPosition(int mouseX)
        {
            // Bands 20 pixels wide at each edge pin the scroll to its start or end. For example,
            // with a visible width of 240, a total width of 400 and the mouse at X 120, factor is
            // 100/200 = 0.5, so the offset becomes 0.5 × 160 = 80.
            int visibleWidth = DisplayRectangle.Width;            

            double factor;
            if (mouseX < 20 || visibleWidth <= 40)
                factor = 0;
            else if (mouseX > visibleWidth - 20)
                factor = 1;
            else
                factor = (mouseX - 20) / (double)(visibleWidth - 40);
            

            double offsetMax = totalWidth - visibleWidth;
            double newOffset = factor * offsetMax;


            int o = (int) Math.Round ( newOffset );
            Offset = o;
        }
    }
}
