namespace DrareNo.IXLOG
{
	public partial class WelcomeUI
	{
		#region Composants Windows Form

		private Infralution.Localization.CultureManager cultureManager1;
		private CustomPictureBox customPictureBox1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.LinkLabel linkLabel1;
		internal System.Windows.Forms.ContextMenuStrip altStreamMenuStrip;
		internal System.Windows.Forms.ToolStripMenuItem tcpIpWizardMenuItem;
		internal System.Windows.Forms.ToolStripMenuItem serialWizardMenuItem;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.RichTextBox richTextBox2;
		internal System.Windows.Forms.ContextMenuStrip altPrintMenuStrip;
		internal System.Windows.Forms.ToolStripMenuItem compare2MenuItem;
		internal System.Windows.Forms.ToolStripMenuItem compare1MenuItem;
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WelcomeUI));
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.richTextBox2 = new System.Windows.Forms.RichTextBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.altStreamMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tcpIpWizardMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.serialWizardMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.customPictureBox1 = new CustomPictureBox();
			this.cultureManager1 = new Infralution.Localization.CultureManager(this.components);
			this.altPrintMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.compare1MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.compare2MenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.altStreamMenuStrip.SuspendLayout();
			this.altPrintMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			resources.ApplyResources(this.splitContainer1, "splitContainer1");
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.richTextBox1);
			resources.ApplyResources(this.splitContainer1.Panel1, "splitContainer1.Panel1");
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.BackColor = System.Drawing.Color.White;
			this.splitContainer1.Panel2.Controls.Add(this.richTextBox2);
			resources.ApplyResources(this.splitContainer1.Panel2, "splitContainer1.Panel2");
			this.splitContainer1.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer1_Paint);
			this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
			// 
			// richTextBox1
			// 
			this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox1.DetectUrls = false;
			resources.ApplyResources(this.richTextBox1, "richTextBox1");
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.ReadOnly = true;
			// 
			// richTextBox2
			// 
			this.richTextBox2.BackColor = System.Drawing.Color.White;
			this.richTextBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBox2.DetectUrls = false;
			resources.ApplyResources(this.richTextBox2, "richTextBox2");
			this.richTextBox2.Name = "richTextBox2";
			this.richTextBox2.ReadOnly = true;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.splitContainer1);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.linkLabel1);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// linkLabel1
			// 
			resources.ApplyResources(this.linkLabel1, "linkLabel1");
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.TabStop = true;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// altStreamMenuStrip
			// 
			this.altStreamMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tcpIpWizardMenuItem,
				this.serialWizardMenuItem});
			this.altStreamMenuStrip.Name = "altStreamMenuStrip";
			resources.ApplyResources(this.altStreamMenuStrip, "altStreamMenuStrip");
			// 
			// tcpIpWizardMenuItem
			// 
			this.tcpIpWizardMenuItem.Name = "tcpIpWizardMenuItem";
			resources.ApplyResources(this.tcpIpWizardMenuItem, "tcpIpWizardMenuItem");
			this.tcpIpWizardMenuItem.Click += new System.EventHandler(this.tcpIpWizardMenuItem_Click);
			// 
			// serialWizardMenuItem
			// 
			this.serialWizardMenuItem.Name = "serialWizardMenuItem";
			resources.ApplyResources(this.serialWizardMenuItem, "serialWizardMenuItem");
			this.serialWizardMenuItem.Click += new System.EventHandler(this.serialWizardMenuItem_Click);
			// 
			// customPictureBox1
			// 
			resources.ApplyResources(this.customPictureBox1, "customPictureBox1");
			this.customPictureBox1.Image = null;
			this.customPictureBox1.Name = "customPictureBox1";
			// 
			// cultureManager1
			// 
			this.cultureManager1.ManagedControl = this;
			this.cultureManager1.UICultureChanged += new Infralution.Localization.CultureManager.CultureChangedHandler(this.cultureManager1_UICultureChanged);
			// 
			// altPrintMenuStrip
			// 
			this.altPrintMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.compare1MenuItem,
				this.compare2MenuItem});
			this.altPrintMenuStrip.Name = "altPrintMenuStrip";
			resources.ApplyResources(this.altPrintMenuStrip, "altPrintMenuStrip");
			// 
			// compare1MenuItem
			// 
			this.compare1MenuItem.Name = "compare1MenuItem";
			resources.ApplyResources(this.compare1MenuItem, "compare1MenuItem");
			this.compare1MenuItem.Click += new System.EventHandler(this.compareWithAConfigurationFileToolStripMenuItem_Click);
			// 
			// compare2MenuItem
			// 
			this.compare2MenuItem.Name = "compare2MenuItem";
			resources.ApplyResources(this.compare2MenuItem, "compare2MenuItem");
			this.compare2MenuItem.Click += new System.EventHandler(this.compareTwoConfigurationFilesToolStripMenuItem_Click);
			// 
			// WelcomeUI
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.customPictureBox1);
			this.DoubleBuffered = true;
			this.Name = "WelcomeUI";
			this.Load += new System.EventHandler(this.WelcomeUI_Load);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.altStreamMenuStrip.ResumeLayout(false);
			this.altPrintMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion		
	}
}
