/*
 * Hosts a ChartView in a user control split into three docked areas. A ribbon runs across the top,
 * hidden until AddButton adds a button; a right-hand panel holds an optional ChartOptionPane and
 * stays hidden while none is set. A filling panel holds the view. The public constructor makes a
 * new ChartView and passes it to the private one, which builds the layout before placing the view,
 * and the panel disposes that view when it is disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Chart {
    // Chart panel is a panel that contains:
    // - a chart view
    // - a chart option panel

    public class ChartPanel : UserControl {

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private Ribbon ribbon1;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);

            // Disposes the hosted view after base disposal and clears the field, so ChartView
            // reads null afterwards.
            if (chartView != null) {
                chartView.Dispose();
                chartView = null;
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ribbon1 = new global::DrareNo.Ribbon();
            this.SuspendLayout();
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 49);
            this.panel2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(405, 443);
            this.panel2.TabIndex = 1;
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(405, 49);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(128, 443);
            this.panel1.TabIndex = 0;
            // 
            // ribbon1
            // 
            this.ribbon1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ribbon1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ribbon1.Location = new System.Drawing.Point(0, 0);
            this.ribbon1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.ribbon1.Name = "ribbon1";
            this.ribbon1.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.ribbon1.Size = new System.Drawing.Size(533, 49);
            this.ribbon1.TabIndex = 2;
            this.ribbon1.Visible = false;
            // 
            // ChartPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ribbon1);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "ChartPanel";
            this.Size = new System.Drawing.Size(533, 492);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Chains to the private constructor with a fresh view, then also disposes that view when
        /// the panel raises Disposed.
        /// </summary>
        public ChartPanel()
            : this(new ChartView()) {

            this.Disposed += new EventHandler(ChartPanel_Disposed);
        }

        void ChartPanel_Disposed(object sender, EventArgs e) {
            if (chartView != null)
                chartView.Dispose();
        }

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private ChartOptionPane optionPane = null;

        /// <summary>
        /// InitializeComponent must run first, since it creates the panel1 and panel2 used just
        /// below; the option area starts hidden.
        /// </summary>
        private ChartPanel(ChartView cv) {
            InitializeComponent();
            panel1.Visible = false;
            SetView(cv);
        }

        public ChartView ChartView {
            get {
                return chartView;
            }
        }

        private ChartView chartView;

        /// <summary>
        /// Replaces whatever panel2 held with the view docked to fill; a null view leaves that area
        /// empty.
        /// </summary>
        private void SetView(ChartView cv) {
            // remove the layout control
            chartView = cv;
            panel2.Controls.Clear();
            if (chartView != null) {
                chartView.Dock = DockStyle.Fill;
                panel2.Controls.Add(chartView);
            }
            // and rebuild
            this.Invalidate();
        }

        public void AddButton(Button b) {
            // The ribbon appears with the first button and stays visible afterwards.
            ribbon1.Visible = true;
            ribbon1.Add(b);
        }

        public ChartOptionPane OptionPane {
            get {
                return optionPane;
            }
            set {
                SetOptionPane(value);
            }
        }

        public Color RibbonBackColor {
            get {
                return ribbon1.BackColor;
            }
            set {
                ribbon1.BackColor = value;
            }
        }

        /// <summary>
        /// Setting the current pane again does nothing, and null hides the side panel. Otherwise
        /// the pane fills a side panel at least 300 pixels wide: a 250-pixel pane gets 300, and a
        /// 400-pixel pane keeps 400.
        /// </summary>
        private void SetOptionPane(ChartOptionPane cop) {
            if (optionPane == cop)
                return;
            optionPane = cop;
            // remove the layout control
            panel1.Controls.Clear();
            if (optionPane == null) {
                panel1.Visible = false;
            }
            else {
                panel1.Visible = true;
                panel1.Width = Math.Max(300, optionPane.Width);
                optionPane.Dock = DockStyle.Fill;
                panel1.Controls.Add(optionPane);
            }
        }
    }

}
