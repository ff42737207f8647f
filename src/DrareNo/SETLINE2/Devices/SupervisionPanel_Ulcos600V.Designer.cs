namespace DrareNo.SETLINE2.Devices {
    public partial class SupervisionPanel_Ulcos600V : ZENRETIX_SupervisionPanel {
        private System.Windows.Forms.Panel input1Panel;
        private System.Windows.Forms.TextBox valeurAffichageTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox maxAffichageTextBox;
        private System.Windows.Forms.TextBox minAffichageTextBox;
        private System.Windows.Forms.Button resetAffichageButton;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label displayUnitLabel;
        private System.Windows.Forms.Panel alarmesPanel;
        private System.Windows.Forms.LinkLabel alarme2LinkLabel;
        private System.Windows.Forms.LinkLabel alarme1LinkLabel;
        private System.Windows.Forms.Panel output1Panel;
        private System.Windows.Forms.TextBox output1TextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label output1UnitLabel;
        private System.Windows.Forms.Panel output2Panel;
        private System.Windows.Forms.Label output2UnitLabel;
        private System.Windows.Forms.TextBox output2TextBox;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label frequencyUnitLabel;
        private System.Windows.Forms.TextBox frequenceTextBox;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.FlowLayoutPanel mainFlowLayoutPanel;
        private DrareNo.Separator input1Separator;
        private DrareNo.Separator output1Separator;
        private DrareNo.Separator output2Separator;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && this.ulcos != null) {
                this.ulcos.AnalogInput.CaliberChanged -= this.AnalogInput_CaliberChanged;
                this.ulcos.AlarmsChanged -= this.ulcos_AlarmsChanged;
                if (this.outputs.Length >= 1)
                    this.ulcos.AnalogOutputs[1].OutputCaliberProperty.PropertyUpdated -= this.Output1CaliberProperty_PropertyUpdated;
                if (this.outputs.Length >= 2)
                    this.ulcos.AnalogOutputs[2].OutputCaliberProperty.PropertyUpdated -= this.Output2CaliberProperty_PropertyUpdated;
            }
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupervisionPanel_Ulcos600V));
            this.output2Panel = new System.Windows.Forms.Panel();
            this.output2UnitLabel = new System.Windows.Forms.Label();
            this.output2TextBox = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.output1Panel = new System.Windows.Forms.Panel();
            this.output1UnitLabel = new System.Windows.Forms.Label();
            this.output1TextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.input1Panel = new System.Windows.Forms.Panel();
            this.frequencyUnitLabel = new System.Windows.Forms.Label();
            this.displayUnitLabel = new System.Windows.Forms.Label();
            this.frequenceTextBox = new System.Windows.Forms.TextBox();
            this.resetAffichageButton = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.maxAffichageTextBox = new System.Windows.Forms.TextBox();
            this.minAffichageTextBox = new System.Windows.Forms.TextBox();
            this.valeurAffichageTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.alarmesPanel = new System.Windows.Forms.Panel();
            this.alarme2LinkLabel = new System.Windows.Forms.LinkLabel();
            this.alarme1LinkLabel = new System.Windows.Forms.LinkLabel();
            this.mainFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.input1Separator = new DrareNo.Separator();
            this.output1Separator = new DrareNo.Separator();
            this.output2Separator = new DrareNo.Separator();
            this.output2Panel.SuspendLayout();
            this.output1Panel.SuspendLayout();
            this.input1Panel.SuspendLayout();
            this.alarmesPanel.SuspendLayout();
            this.mainFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // output2Panel
            // 
            this.output2Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.output2Panel.Controls.Add(this.output2UnitLabel);
            this.output2Panel.Controls.Add(this.output2TextBox);
            this.output2Panel.Controls.Add(this.label7);
            resources.ApplyResources(this.output2Panel, "output2Panel");
            this.output2Panel.Name = "output2Panel";
            // 
            // output2UnitLabel
            // 
            resources.ApplyResources(this.output2UnitLabel, "output2UnitLabel");
            this.output2UnitLabel.Name = "output2UnitLabel";
            // 
            // output2TextBox
            // 
            resources.ApplyResources(this.output2TextBox, "output2TextBox");
            this.output2TextBox.Name = "output2TextBox";
            this.output2TextBox.ReadOnly = true;
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // output1Panel
            // 
            this.output1Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.output1Panel.Controls.Add(this.output1UnitLabel);
            this.output1Panel.Controls.Add(this.output1TextBox);
            this.output1Panel.Controls.Add(this.label5);
            resources.ApplyResources(this.output1Panel, "output1Panel");
            this.output1Panel.Name = "output1Panel";
            // 
            // output1UnitLabel
            // 
            resources.ApplyResources(this.output1UnitLabel, "output1UnitLabel");
            this.output1UnitLabel.Name = "output1UnitLabel";
            // 
            // output1TextBox
            // 
            resources.ApplyResources(this.output1TextBox, "output1TextBox");
            this.output1TextBox.Name = "output1TextBox";
            this.output1TextBox.ReadOnly = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // input1Panel
            // 
            this.input1Panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.input1Panel.Controls.Add(this.frequencyUnitLabel);
            this.input1Panel.Controls.Add(this.displayUnitLabel);
            this.input1Panel.Controls.Add(this.frequenceTextBox);
            this.input1Panel.Controls.Add(this.resetAffichageButton);
            this.input1Panel.Controls.Add(this.label12);
            this.input1Panel.Controls.Add(this.label4);
            this.input1Panel.Controls.Add(this.label3);
            this.input1Panel.Controls.Add(this.maxAffichageTextBox);
            this.input1Panel.Controls.Add(this.minAffichageTextBox);
            this.input1Panel.Controls.Add(this.valeurAffichageTextBox);
            this.input1Panel.Controls.Add(this.label2);
            resources.ApplyResources(this.input1Panel, "input1Panel");
            this.input1Panel.Name = "input1Panel";
            // 
            // frequencyUnitLabel
            // 
            resources.ApplyResources(this.frequencyUnitLabel, "frequencyUnitLabel");
            this.frequencyUnitLabel.Name = "frequencyUnitLabel";
            // 
            // displayUnitLabel
            // 
            resources.ApplyResources(this.displayUnitLabel, "displayUnitLabel");
            this.displayUnitLabel.Name = "displayUnitLabel";
            // 
            // frequenceTextBox
            // 
            resources.ApplyResources(this.frequenceTextBox, "frequenceTextBox");
            this.frequenceTextBox.Name = "frequenceTextBox";
            this.frequenceTextBox.ReadOnly = true;
            // 
            // resetAffichageButton
            // 
            resources.ApplyResources(this.resetAffichageButton, "resetAffichageButton");
            this.resetAffichageButton.Name = "resetAffichageButton";
            this.resetAffichageButton.UseVisualStyleBackColor = true;
            this.resetAffichageButton.Click += new System.EventHandler(this.resetMinMaxButton_Click);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // maxAffichageTextBox
            // 
            resources.ApplyResources(this.maxAffichageTextBox, "maxAffichageTextBox");
            this.maxAffichageTextBox.Name = "maxAffichageTextBox";
            this.maxAffichageTextBox.ReadOnly = true;
            // 
            // minAffichageTextBox
            // 
            resources.ApplyResources(this.minAffichageTextBox, "minAffichageTextBox");
            this.minAffichageTextBox.Name = "minAffichageTextBox";
            this.minAffichageTextBox.ReadOnly = true;
            // 
            // valeurAffichageTextBox
            // 
            resources.ApplyResources(this.valeurAffichageTextBox, "valeurAffichageTextBox");
            this.valeurAffichageTextBox.Name = "valeurAffichageTextBox";
            this.valeurAffichageTextBox.ReadOnly = true;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // alarmesPanel
            // 
            this.alarmesPanel.Controls.Add(this.alarme2LinkLabel);
            this.alarmesPanel.Controls.Add(this.alarme1LinkLabel);
            resources.ApplyResources(this.alarmesPanel, "alarmesPanel");
            this.alarmesPanel.Name = "alarmesPanel";
            // 
            // alarme2LinkLabel
            // 
            this.alarme2LinkLabel.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.alarme2LinkLabel, "alarme2LinkLabel");
            this.alarme2LinkLabel.Name = "alarme2LinkLabel";
            this.alarme2LinkLabel.TabStop = true;
            this.alarme2LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.alarme2LinkLabel_LinkClicked);
            // 
            // alarme1LinkLabel
            // 
            this.alarme1LinkLabel.BackColor = System.Drawing.Color.Red;
            resources.ApplyResources(this.alarme1LinkLabel, "alarme1LinkLabel");
            this.alarme1LinkLabel.Name = "alarme1LinkLabel";
            this.alarme1LinkLabel.TabStop = true;
            this.alarme1LinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.alarme1LinkLabel_LinkClicked);
            // 
            // mainFlowLayoutPanel
            // 
            this.mainFlowLayoutPanel.Controls.Add(this.alarmesPanel);
            this.mainFlowLayoutPanel.Controls.Add(this.input1Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.input1Panel);
            this.mainFlowLayoutPanel.Controls.Add(this.output1Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.output1Panel);
            this.mainFlowLayoutPanel.Controls.Add(this.output2Separator);
            this.mainFlowLayoutPanel.Controls.Add(this.output2Panel);
            resources.ApplyResources(this.mainFlowLayoutPanel, "mainFlowLayoutPanel");
            this.mainFlowLayoutPanel.Name = "mainFlowLayoutPanel";
            // 
            // input1Separator
            // 
            resources.ApplyResources(this.input1Separator, "input1Separator");
            this.input1Separator.Checked = true;
            this.input1Separator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.input1Separator.FlatAppearance.BorderSize = 0;
            this.input1Separator.Name = "input1Separator";
            this.input1Separator.UseVisualStyleBackColor = true;
            this.input1Separator.CheckedChanged += new System.EventHandler(this.input1Separator_CheckedChanged);
            this.input1Separator.VisibleChanged += new System.EventHandler(this.input1Separator_CheckedChanged);
            // 
            // output1Separator
            // 
            resources.ApplyResources(this.output1Separator, "output1Separator");
            this.output1Separator.Checked = true;
            this.output1Separator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.output1Separator.FlatAppearance.BorderSize = 0;
            this.output1Separator.Name = "output1Separator";
            this.output1Separator.UseVisualStyleBackColor = true;
            this.output1Separator.CheckedChanged += new System.EventHandler(this.output1Separator_CheckedChanged);
            this.output1Separator.VisibleChanged += new System.EventHandler(this.output1Separator_CheckedChanged);
            // 
            // output2Separator
            // 
            resources.ApplyResources(this.output2Separator, "output2Separator");
            this.output2Separator.Checked = true;
            this.output2Separator.CheckState = System.Windows.Forms.CheckState.Checked;
            this.output2Separator.FlatAppearance.BorderSize = 0;
            this.output2Separator.Name = "output2Separator";
            this.output2Separator.UseVisualStyleBackColor = true;
            this.output2Separator.CheckedChanged += new System.EventHandler(this.output2Separator_CheckedChanged);
            this.output2Separator.VisibleChanged += new System.EventHandler(this.output2Separator_CheckedChanged);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mainFlowLayoutPanel);
            this.Name = "SupervisionPanel_Ulcos600V";
            this.output2Panel.ResumeLayout(false);
            this.output2Panel.PerformLayout();
            this.output1Panel.ResumeLayout(false);
            this.output1Panel.PerformLayout();
            this.input1Panel.ResumeLayout(false);
            this.input1Panel.PerformLayout();
            this.alarmesPanel.ResumeLayout(false);
            this.mainFlowLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;

    }
}
