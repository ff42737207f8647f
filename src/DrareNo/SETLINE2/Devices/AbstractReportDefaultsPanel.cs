/*
 * A Windows Forms panel that lets the user edit a report's default title, subtitle, operator name,
 * introduction and conclusion. Populate copies those values from an AbstractReport into the text
 * boxes, and Validate writes the edited text back onto the same kind of object. Both methods cast
 * their PropertyStub argument to AbstractReport, so they must only be given a report of that type.
 * The layout, tab order and captions are all set in InitializeComponent.
 */
using System;

namespace DrareNo.SETLINE2.Devices
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using DrareNo.SETLINE2;

    public class AbstractReportDefaultsPanel : ConfigurationPanel
    {
        private Label label1;
        private Label label2;
        private TextBox subTitleTextBox;
        private Label label3;
        private TextBox operatorTextBox;
        private Label defaultOperatorNameLabel;
        private TextBox introTextBox;
        private Label label5;
        private Label label6;
        private TextBox outroTextBox;
        private TextBox titleTextBox;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run before Populate or Validate, because the text box fields
        /// stay null until it creates them.
        /// </summary>
        public AbstractReportDefaultsPanel()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The child controls added to Controls are released by base.Dispose, while components
            // only holds designer-created components that have no parent control.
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.subTitleTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.operatorTextBox = new System.Windows.Forms.TextBox();
            this.defaultOperatorNameLabel = new System.Windows.Forms.Label();
            this.introTextBox = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.outroTextBox = new System.Windows.Forms.TextBox();
            this.titleTextBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(17, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(30, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Title:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(17, 37);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Subtitle:";
            // 
            // subTitleTextBox
            // 
            this.subTitleTextBox.Location = new System.Drawing.Point(95, 34);
            this.subTitleTextBox.Name = "subTitleTextBox";
            this.subTitleTextBox.Size = new System.Drawing.Size(326, 20);
            this.subTitleTextBox.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(17, 63);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Operator:";
            // 
            // operatorTextBox
            // 
            this.operatorTextBox.Location = new System.Drawing.Point(95, 60);
            this.operatorTextBox.Name = "operatorTextBox";
            this.operatorTextBox.Size = new System.Drawing.Size(326, 20);
            this.operatorTextBox.TabIndex = 5;
            // 
            // defaultOperatorNameLabel
            // 
            this.defaultOperatorNameLabel.AutoSize = true;
            this.defaultOperatorNameLabel.Location = new System.Drawing.Point(92, 83);
            this.defaultOperatorNameLabel.Name = "defaultOperatorNameLabel";
            this.defaultOperatorNameLabel.Size = new System.Drawing.Size(34, 13);
            this.defaultOperatorNameLabel.TabIndex = 6;
            this.defaultOperatorNameLabel.Text = "Blank";
            // 
            // introTextBox
            // 
            this.introTextBox.Location = new System.Drawing.Point(20, 125);
            this.introTextBox.Multiline = true;
            this.introTextBox.Name = "introTextBox";
            this.introTextBox.Size = new System.Drawing.Size(401, 70);
            this.introTextBox.TabIndex = 7;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(17, 109);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(66, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Introduction:";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(17, 209);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(62, 13);
            this.label6.TabIndex = 9;
            this.label6.Text = "Conclusion:";
            // 
            // outroTextBox
            // 
            this.outroTextBox.Location = new System.Drawing.Point(20, 225);
            this.outroTextBox.Multiline = true;
            this.outroTextBox.Name = "outroTextBox";
            this.outroTextBox.Size = new System.Drawing.Size(401, 70);
            this.outroTextBox.TabIndex = 10;
            // 
            // titleTextBox
            // 
            this.titleTextBox.Location = new System.Drawing.Point(95, 8);
            this.titleTextBox.Name = "titleTextBox";
            this.titleTextBox.Size = new System.Drawing.Size(326, 20);
            this.titleTextBox.TabIndex = 1;
            // 
            // ReportDefaultsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.outroTextBox);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.introTextBox);
            this.Controls.Add(this.defaultOperatorNameLabel);
            this.Controls.Add(this.operatorTextBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.subTitleTextBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.titleTextBox);
            this.Controls.Add(this.label1);
            this.Name = "ReportDefaultsPanel";
            this.Size = new System.Drawing.Size(443, 310);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Human readable forms of this panel's name.
        /// </summary>
        public override String InternalTitle
        {
            get
            {
                // This fixed caption is returned for every report, whatever its type.
                return "Default values";
            }
        }

        /// <summary>
        /// This method is called when the user clicks OK after having changed the configuration.
        /// It must update the <paramref name="io"/> with the new values.
        /// </summary>
        /// <param name="io"></param>
        public override void Validate(PropertyStub io)
        {
            // The text is copied exactly as typed, with no trimming, so an empty box stores an
            // empty string rather than null.
            AbstractReport report = (AbstractReport)io;
            report.DefaultTitle = titleTextBox.Text;
            report.DefaultSubTitle = subTitleTextBox.Text;
            report.DefaultOperatorName = operatorTextBox.Text;
            report.DefaultIntroduction = introTextBox.Text;
            report.DefaultConclusion = outroTextBox.Text;
        }

        /// <summary>
        /// This method is called whenever the control is displayed. 
        /// It initializes the entries on the control according to settings from the <paramref name="io"/>.
        /// </summary>
        /// <param name="io"></param>
        public override void Populate(PropertyStub io)
        {
            AbstractReport report = (AbstractReport)io;
            titleTextBox.Text = report.DefaultTitle;
            subTitleTextBox.Text = report.DefaultSubTitle;
            operatorTextBox.Text = report.DefaultOperatorName;
            introTextBox.Text = report.DefaultIntroduction;
            outroTextBox.Text = report.DefaultConclusion;

            // The hint is rebuilt on each Populate call, so it always shows the
            // DEFAULT_OPERATOR_NAME of the report that is currently shown.
            defaultOperatorNameLabel.Text = "If empty, the default operator name will be \"" + report.DEFAULT_OPERATOR_NAME + "\".";
        }
    }
}
