namespace DrareNo.IXLOG
{
    partial class JalnerixModelChooser
    {
        private System.Windows.Forms.Button jalnerixCub233200;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button jalnerixCubix;
        private System.Windows.Forms.Button JalnerixTOP281P;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
    }
}
