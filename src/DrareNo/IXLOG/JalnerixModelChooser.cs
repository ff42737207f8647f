/*
 * Dialog that lets the user pick one of three device models: each button builds the matching
 * device, stamps its product model string, sets DialogResult to OK and closes. Callers read
 * SelectedModel afterwards, which throws if the dialog was closed without a model button being
 * pressed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Jalnerix.BLOG.Devices;

namespace DrareNo.IXLOG
{
    public partial class JalnerixModelChooser : ModelChooser
    {
        #region Variables

        /// <summary>
        /// Stays null until a model button is clicked; SelectedModel relies on this to tell a
        /// closed dialog from a real choice.
        /// </summary>
        DrareNo.SETLINE2.Devices.ZENRETIX_ModbusBasedDevice selectedModel = null;

        #endregion Variables

        #region Constructor/Destructor

        public JalnerixModelChooser()
        {
            InitializeComponent();
        }

        #endregion Constructor/Destructor

        #region Methods

        /// <summary>
        /// Releases the designer components only on an explicit Dispose, not from a finalizer, then
        /// lets the base form clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(JalnerixModelChooser));
            this.jalnerixCub233200 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.jalnerixCubix = new System.Windows.Forms.Button();
            this.JalnerixTOP281P = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // jalnerixCub233200
            // 
            resources.ApplyResources(this.jalnerixCub233200, "jalnerixCub233200");
            this.jalnerixCub233200.Name = "jalnerixCub233200";
            this.jalnerixCub233200.UseVisualStyleBackColor = true;
            this.jalnerixCub233200.Click += new System.EventHandler(this.jalnerixCub233200_button_Click);
            // 
            // label1
            // 
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // jalnerixCubix
            // 
            resources.ApplyResources(this.jalnerixCubix, "jalnerixCubix");
            this.jalnerixCubix.Name = "jalnerixCubix";
            this.jalnerixCubix.UseVisualStyleBackColor = true;
            this.jalnerixCubix.Click += new System.EventHandler(this.jalnerixCubix_Click);
            // 
            // JalnerixTOP281P
            // 
            resources.ApplyResources(this.JalnerixTOP281P, "JalnerixTOP281P");
            this.JalnerixTOP281P.Name = "JalnerixTOP281P";
            this.JalnerixTOP281P.UseVisualStyleBackColor = true;
            this.JalnerixTOP281P.Click += new System.EventHandler(this.JalnerixTOP281P_Click);
            // 
            // JalnerixModelChooser
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.JalnerixTOP281P);
            this.Controls.Add(this.jalnerixCubix);
            this.Controls.Add(this.jalnerixCub233200);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "JalnerixModelChooser";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.JalnerixModelChooser_Load);
            this.ResumeLayout(false);

        }

        private void jalnerixCub233200_button_Click(object sender, EventArgs e)
        {
            selectedModel = new JALNERIX_CUB233_200();
            selectedModel.Identity.ProductModel = ".200";
            // Setting DialogResult before Close makes ShowDialog return OK to the caller.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void jalnerixCubix_Click(object sender, EventArgs e)
        {
            selectedModel = new JALNERIX_CUBIX();
            selectedModel.Identity.ProductModel = "V1";
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void JalnerixTOP281P_Click(object sender, EventArgs e)
        {
            selectedModel = new JALNERIX_TOP_281P();
            selectedModel.Identity.ProductModel = "281P";
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion Methods

        #region Properties

        public override DrareNo.SETLINE2.Devices.ZENRETIX_ModbusBasedDevice SelectedModel
        {
            get
            {
                // Closing the dialog without clicking a model leaves the field null, so this
                // throws UnsupportedDeviceException instead of returning null.
                if (selectedModel == null)
                {
                    throw new DrareNo.SETLINE2.UnsupportedDeviceException();
                }
                return selectedModel;
            }
        }

        #endregion Properties

        #region Central window centering

        /// <summary>
        /// Centers on the parent only after the base has raised Shown.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.CenterToParent();
        }

        #endregion Central window centering
        private void JalnerixModelChooser_Load(object sender, EventArgs e)
        {
        }

    }
}
