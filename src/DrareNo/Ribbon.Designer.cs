namespace DrareNo
{
    partial class Ribbon
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            this.slavePanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // slavePanel
            // 
            this.slavePanel.Location = new System.Drawing.Point(0, 0);
            this.slavePanel.Name = "slavePanel";
            this.slavePanel.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.slavePanel.Size = new System.Drawing.Size(223, 30);
            this.slavePanel.TabIndex = 0;
            // 
            // Ribbon
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.Controls.Add(this.slavePanel);
            this.Name = "Ribbon";
            this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            this.Size = new System.Drawing.Size(598, 71);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.Panel slavePanel;
    }
}
