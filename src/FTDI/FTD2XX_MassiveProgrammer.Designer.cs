using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace FTDI
{
    partial class FTD2XX_MassiveProgrammer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        	this.startCheckBox = new System.Windows.Forms.CheckBox();
        	this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
        	this.countBeforeStartLabel = new System.Windows.Forms.Label();
        	this.label2 = new System.Windows.Forms.Label();
        	this.label1 = new System.Windows.Forms.Label();
        	this.serialLabel = new System.Windows.Forms.Label();
        	this.actionLabel = new System.Windows.Forms.Label();
        	this.countLabel = new System.Windows.Forms.Label();
        	this.label3 = new System.Windows.Forms.Label();
        	this.profileGroupBox = new System.Windows.Forms.GroupBox();
        	this.tte400RadioButton = new System.Windows.Forms.RadioButton();
        	this.ulcos100RadioButton = new System.Windows.Forms.RadioButton();
        	this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
        	this.profileGroupBox.SuspendLayout();
        	this.flowLayoutPanel1.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// startCheckBox
        	// 
        	this.startCheckBox.Appearance = System.Windows.Forms.Appearance.Button;
        	this.startCheckBox.AutoCheck = false;
        	this.startCheckBox.Location = new System.Drawing.Point(22, 23);
        	this.startCheckBox.Name = "startCheckBox";
        	this.startCheckBox.Size = new System.Drawing.Size(104, 39);
        	this.startCheckBox.TabIndex = 0;
        	this.startCheckBox.Text = "Start";
        	this.startCheckBox.UseVisualStyleBackColor = true;
        	this.startCheckBox.CheckedChanged += new System.EventHandler(this.startCheckBox_CheckedChanged);
        	this.startCheckBox.Click += new System.EventHandler(this.startCheckBox_Click);
        	// 
        	// backgroundWorker1
        	// 
        	this.backgroundWorker1.WorkerReportsProgress = true;
        	this.backgroundWorker1.WorkerSupportsCancellation = true;
        	this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
        	this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
        	// 
        	// countBeforeStartLabel
        	// 
        	this.countBeforeStartLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        	this.countBeforeStartLabel.Location = new System.Drawing.Point(22, 69);
        	this.countBeforeStartLabel.Name = "countBeforeStartLabel";
        	this.countBeforeStartLabel.Size = new System.Drawing.Size(36, 23);
        	this.countBeforeStartLabel.TabIndex = 1;
        	this.countBeforeStartLabel.Text = "0";
        	// 
        	// label2
        	// 
        	this.label2.AutoSize = true;
        	this.label2.Location = new System.Drawing.Point(64, 69);
        	this.label2.Name = "label2";
        	this.label2.Size = new System.Drawing.Size(106, 13);
        	this.label2.TabIndex = 2;
        	this.label2.Text = "device(s) before start";
        	// 
        	// label1
        	// 
        	this.label1.AutoSize = true;
        	this.label1.Location = new System.Drawing.Point(312, 24);
        	this.label1.Name = "label1";
        	this.label1.Size = new System.Drawing.Size(68, 13);
        	this.label1.TabIndex = 3;
        	this.label1.Text = "Programming";
        	// 
        	// serialLabel
        	// 
        	this.serialLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        	this.serialLabel.Location = new System.Drawing.Point(386, 23);
        	this.serialLabel.Name = "serialLabel";
        	this.serialLabel.Size = new System.Drawing.Size(100, 23);
        	this.serialLabel.TabIndex = 4;
        	this.serialLabel.Text = "(serial number)";
        	// 
        	// actionLabel
        	// 
        	this.actionLabel.AutoSize = true;
        	this.actionLabel.Location = new System.Drawing.Point(386, 50);
        	this.actionLabel.Name = "actionLabel";
        	this.actionLabel.Size = new System.Drawing.Size(42, 13);
        	this.actionLabel.TabIndex = 5;
        	this.actionLabel.Text = "(action)";
        	// 
        	// countLabel
        	// 
        	this.countLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        	this.countLabel.Location = new System.Drawing.Point(333, 234);
        	this.countLabel.Name = "countLabel";
        	this.countLabel.Size = new System.Drawing.Size(36, 23);
        	this.countLabel.TabIndex = 6;
        	this.countLabel.Text = "label3";
        	// 
        	// label3
        	// 
        	this.label3.AutoSize = true;
        	this.label3.Location = new System.Drawing.Point(375, 235);
        	this.label3.Name = "label3";
        	this.label3.Size = new System.Drawing.Size(165, 13);
        	this.label3.TabIndex = 7;
        	this.label3.Text = "device(s) have been programmed";
        	// 
        	// profileGroupBox
        	// 
        	this.profileGroupBox.Controls.Add(this.flowLayoutPanel1);
        	this.profileGroupBox.Location = new System.Drawing.Point(22, 111);
        	this.profileGroupBox.Name = "profileGroupBox";
        	this.profileGroupBox.Size = new System.Drawing.Size(200, 137);
        	this.profileGroupBox.TabIndex = 8;
        	this.profileGroupBox.TabStop = false;
        	this.profileGroupBox.Text = "Profile";
        	// 
        	// tte400RadioButton
        	// 
        	this.tte400RadioButton.AutoSize = true;
        	this.tte400RadioButton.Location = new System.Drawing.Point(3, 26);
        	this.tte400RadioButton.Name = "tte400RadioButton";
        	this.tte400RadioButton.Size = new System.Drawing.Size(67, 17);
        	this.tte400RadioButton.TabIndex = 1;
        	this.tte400RadioButton.Text = "TTE 400";
        	this.tte400RadioButton.UseVisualStyleBackColor = true;
        	this.tte400RadioButton.CheckedChanged += new System.EventHandler(this.profileRadioButton_CheckedChanged);
        	// 
        	// ulcos100RadioButton
        	// 
        	this.ulcos100RadioButton.AutoSize = true;
        	this.ulcos100RadioButton.Checked = true;
        	this.ulcos100RadioButton.Location = new System.Drawing.Point(3, 3);
        	this.ulcos100RadioButton.Name = "ulcos100RadioButton";
        	this.ulcos100RadioButton.Size = new System.Drawing.Size(82, 17);
        	this.ulcos100RadioButton.TabIndex = 0;
        	this.ulcos100RadioButton.TabStop = true;
        	this.ulcos100RadioButton.Text = "ULCOS 100";
        	this.ulcos100RadioButton.UseVisualStyleBackColor = true;
        	this.ulcos100RadioButton.CheckedChanged += new System.EventHandler(this.profileRadioButton_CheckedChanged);
        	// 
        	// flowLayoutPanel1
        	// 
        	this.flowLayoutPanel1.Controls.Add(this.ulcos100RadioButton);
        	this.flowLayoutPanel1.Controls.Add(this.tte400RadioButton);
        	this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
        	this.flowLayoutPanel1.Location = new System.Drawing.Point(3, 16);
        	this.flowLayoutPanel1.Name = "flowLayoutPanel1";
        	this.flowLayoutPanel1.Size = new System.Drawing.Size(194, 118);
        	this.flowLayoutPanel1.TabIndex = 2;
        	// 
        	// FTD2XX_MassiveProgrammer
        	// 
        	this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        	this.ClientSize = new System.Drawing.Size(608, 266);
        	this.Controls.Add(this.profileGroupBox);
        	this.Controls.Add(this.label3);
        	this.Controls.Add(this.countLabel);
        	this.Controls.Add(this.actionLabel);
        	this.Controls.Add(this.serialLabel);
        	this.Controls.Add(this.label1);
        	this.Controls.Add(this.label2);
        	this.Controls.Add(this.countBeforeStartLabel);
        	this.Controls.Add(this.startCheckBox);
        	this.Name = "FTD2XX_MassiveProgrammer";
        	this.Text = "FTD2XX_MassiveProgrammer";
        	this.Load += new System.EventHandler(this.FTD2XX_MassiveProgrammer_Load);
        	this.profileGroupBox.ResumeLayout(false);
        	this.flowLayoutPanel1.ResumeLayout(false);
        	this.flowLayoutPanel1.PerformLayout();
        	this.ResumeLayout(false);
        	this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.CheckBox startCheckBox;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.Label countBeforeStartLabel;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label serialLabel;
        private System.Windows.Forms.Label actionLabel;
        private System.Windows.Forms.Label countLabel;
        private System.Windows.Forms.Label label3;
        private GroupBox profileGroupBox;
        private RadioButton tte400RadioButton;
        private RadioButton ulcos100RadioButton;
        private FlowLayoutPanel flowLayoutPanel1;
    }
}
