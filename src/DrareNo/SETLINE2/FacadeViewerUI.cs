/*
 * Hosts a FacadeRenderer inside a scrolling panel that fills the control, and passes XML loading
 * straight through to it. FromXML hands the source file name and reader to the renderer, and
 * FinalizeXML forwards to the renderer's own FinalizeXML. When the panel is resized, the renderer
 * is asked to adjust its size.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
    /// <summary>
    /// A user interface for the facade viewer
    /// </summary>
    public class FacadeViewerUI : UserControl
    {
        private IContainer components = null;

        private readonly FacadeViewer facadeViewer;
        private FacadeRenderer facadeRenderer1;
        private ImageList imageList1;
        private Panel panel2;

        /// <summary>
        /// Constructor
        /// </summary>
        public FacadeViewerUI(FacadeViewer e)
        {
            facadeViewer = e;
            InitializeComponent();
        }

        public void FinalizeXML() {
            facadeRenderer1.FinalizeXML();
        }

        public void FromXML(string srcFile, System.Xml.XmlReader input)
        {
            facadeRenderer1.FromXML(srcFile, input);
        }

        /// <summary>
        /// Gives callers direct access to the hosted renderer.
        /// </summary>
        public FacadeRenderer Renderer {
            get { return facadeRenderer1; }
        }

        /// <summary>
        /// The panel is docked to fill this control, so this runs whenever the control is resized.
        /// Because the panel auto-scrolls, a renderer larger than the visible area gets scroll bars
        /// instead of being clipped.
        /// </summary>
        private void panel2_SizeChanged(object sender, EventArgs e)
        {
            facadeRenderer1.AdjustRendererSize();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FacadeViewerUI));
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.facadeRenderer1 = new DrareNo.SETLINE2.FacadeRenderer();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "busy.gif");
            // 
            // facadeRenderer1
            // 
            this.facadeRenderer1.AllowDrop = true;
            this.facadeRenderer1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.facadeRenderer1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("facadeRenderer1.BackgroundImage")));
            this.facadeRenderer1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.facadeRenderer1.EditionAllowed = false;
            this.facadeRenderer1.Location = new System.Drawing.Point(0, 0);
            this.facadeRenderer1.Name = "facadeRenderer1";
            this.facadeRenderer1.Size = new System.Drawing.Size(278, 273);
            this.facadeRenderer1.TabIndex = 2;
            // 
            // panel2
            // 
            this.panel2.AutoScroll = true;
            this.panel2.Controls.Add(this.facadeRenderer1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1015, 570);
            this.panel2.TabIndex = 7;
            this.panel2.SizeChanged += new System.EventHandler(this.panel2_SizeChanged);
            // 
            // FacadeViewerUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel2);
            this.Name = "FacadeViewerUI";
            this.Size = new System.Drawing.Size(1015, 570);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
