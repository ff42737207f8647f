using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SL2_ITF;

namespace DrareNo.SETLINE2
{
	/// <summary>
    /// The <see cref="StateControl"/> class is a <see cref="PictureControl"/> displaying a state status (indcator).
    /// </summary>
    public class StateControl : PictureControl
    {
        /// <summary>
        /// Shared by every instance. The lock guards both the one-time fill and later lookups.
        /// </summary>
        static private readonly System.Windows.Forms.ImageList imageList1 = new ImageList();

        /// <summary>
        /// Cean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if( disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }
        #endregion

        new private IContainer components = null;

        /// <summary>
        /// Constructor used for class creation through reflection.
        /// </summary>
        internal StateControl()
        {
            InitializeComponent();
            InitializePictures();
            SetPicture(imageList1.Images["StateNormal"]);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="ios"><see cref="InteractiveObjectState"/></param>
        public StateControl(InteractiveObjectState ios)
            : base(ios)
        {
            InitializeComponent();
            InitializePictures();
            SetPicture();
        }

        private void InitializePictures()
        {
            lock (imageList1) {
                // An empty list means no instance has filled it yet. Size and depth are set before
                // adding, since images are stored at the list's size and depth.
                if (imageList1.Images.Count == 0) {
                    imageList1.ImageSize = new System.Drawing.Size(128, 128);
                    imageList1.ColorDepth = ColorDepth.Depth32Bit;
                    imageList1.Images.Add("StateNormal", InteractiveObjectResources.StateNormal);
                    imageList1.Images.Add("StateWarning", InteractiveObjectResources.StateWarning);
                    imageList1.Images.Add("StateError", InteractiveObjectResources.StateError);
                }
            }
        }

        /// <see cref="FacadeControl"/>
        protected override void PropertyValueUpdated(object sender, EventArgs args)
        {
            // The lamp follows every value update.
            base.PropertyValueUpdated(sender, args);
            SetPicture();
        }

        /// <summary>
        /// Value to use.
        /// </summary>
        public override InteractiveProperty Property {
            // Assigning a new property refreshes the lamp at once.
            internal set {
                base.Property = value;
                SetPicture();
            }
        }

        /// <summary>
        /// Requires Property and its Device to be set. Warning and Error get their own pictures;
        /// any other state shows Normal.
        /// </summary>
        private void SetPicture()
        {
            lock (imageList1) {
                switch (Property.Device.State) {
	            case IOStateLevels.Warning: { SetPicture(imageList1.Images["StateWarning"]); break; }
	            case IOStateLevels.Error: { SetPicture(imageList1.Images["StateError"]); break; }
	            default: { SetPicture(imageList1.Images["StateNormal"]); break; }
                }
            }
        }

        /// <see cref="FacadeControl"/>
        public override bool   IsReadOnly      { get { return true; } }

        /// <see cref="FacadeControl"/>
        protected override void FinalizeProperty()
        {
            // Refreshes the lamp once the property has been resolved.
            SetPicture();
        }
    }

}
