/*
 * Lets the user choose which of four corners a LineControl's point list holds, and in what order,
 * by editing a preview LineControl shown in the dialog. Each corner toggle, Clear or Default
 * changes only the preview, and UpdateGui then redraws the corner buttons from its Points. Only OK
 * writes the preview's Points back to the edited control; Cancel closes without copying.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	public class LineEditor : Form
	{
		/// <summary>
		/// Set only by the constructor that takes a control; it stays null with the parameterless
		/// constructor.
		/// </summary>
		private readonly LineControl editedLineControl;
		private Panel panel1;
		private Panel panel2;
		private LineControl lineControlMock;
		private Button button5;
		private Button button6;
		private Button button7;
		private Button button8;
		private CheckBox corner1;
		private CheckBox corner4;
		private CheckBox corner3;
		private CheckBox corner2;
		private System.ComponentModel.IContainer components = null;

		public LineEditor()
		{
			InitializeComponent();
			UpdateGui();
		}

		public LineEditor(LineControl edited)
		{
			editedLineControl = edited;
			// InitializeComponent must run before CopyToMock, because the preview control is
			// created there.
			InitializeComponent();
			CopyToMock();
			UpdateGui();
		}

		private void CopyToSource()
		{
			editedLineControl.Points = lineControlMock.Points;
		}

		private void CopyToMock()
		{
			lineControlMock.Points=editedLineControl.Points;
		}

		/// <summary>
		/// Every corner is reset first so that a corner absent from Points shows no label and is
		/// unchecked. Each id from 1 to 4 then gets its 1-based position among the recognised ids,
		/// so Points {3, 1} labels corner3 "1" and corner1 "2". Other values are skipped without
		/// advancing the count.
		/// </summary>
		private void UpdateGui()
		{
			panel1.SuspendLayout();
			panel2.SuspendLayout();

			corner1.Text = null;
			corner1.Checked = false;

			corner2.Text = null;
			corner2.Checked = false;

			corner3.Text = null;
			corner3.Checked = false;

			corner4.Text = null;
			corner4.Checked = false;

			int[] points = lineControlMock.Points;
			int num = 0;
			foreach (int item in points)
			{
				switch (item)
				{
					case 1:
						corner1.Text = (++num).ToString();
						corner1.Checked = true;
						break;
					case 2:
						corner2.Text = (++num).ToString();
						corner2.Checked = true;
						break;
					case 3:
						corner3.Text = (++num).ToString();
						corner3.Checked = true;
						break;
					case 4:
						corner4.Text = (++num).ToString();
						corner4.Checked = true;
						break;
				}
			}
			panel2.ResumeLayout(true);
			panel1.ResumeLayout(true);
			lineControlMock.Refresh();
		}

		private void corner1_Click(object sender, EventArgs e)
		{
			cornerX_Click(sender, 1);
		}

		private void corner2_Click(object sender, EventArgs e)
		{
			cornerX_Click(sender, 2);
		}

		private void corner3_Click(object sender, EventArgs e)
		{
			cornerX_Click(sender, 3);
		}

		private void corner4_Click(object sender, EventArgs e)
		{
			cornerX_Click(sender, 4);
		}

		private void cornerX_Click(object sender, int id)
		{
			// Checked already holds the state after this click, so checking adds the id and
			// unchecking removes it.
			CheckBox checkBox = (CheckBox)sender;
			if (checkBox.Checked)
			{
				lineControlMock.AddPoint(id);
			}
			else
			{
				lineControlMock.RemovePoint(id);
			}
			UpdateGui();
		}

		private void button5_Click(object sender, EventArgs e)
		{
			lineControlMock.ClearPoints();
			UpdateGui();
		}

		private void button6_Click(object sender, EventArgs e)
		{
			lineControlMock.DefaultPoints();
			UpdateGui();
		}

		private void button8_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void button7_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			CopyToSource();
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			panel1 = new System.Windows.Forms.Panel();
			corner4 = new System.Windows.Forms.CheckBox();
			corner3 = new System.Windows.Forms.CheckBox();
			corner2 = new System.Windows.Forms.CheckBox();
			corner1 = new System.Windows.Forms.CheckBox();
			panel2 = new System.Windows.Forms.Panel();
			button5 = new System.Windows.Forms.Button();
			button6 = new System.Windows.Forms.Button();
			button7 = new System.Windows.Forms.Button();
			button8 = new System.Windows.Forms.Button();
			lineControlMock = new DrareNo.SETLINE2.LineControl();
			panel1.SuspendLayout();
			panel2.SuspendLayout();
			SuspendLayout();
			// 
			// panel1
			// 
			panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			panel1.Controls.Add(corner4);
			panel1.Controls.Add(corner3);
			panel1.Controls.Add(corner2);
			panel1.Controls.Add(corner1);
			panel1.Controls.Add(panel2);
			panel1.Location = new System.Drawing.Point(111, 34);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(152, 152);
			panel1.TabIndex = 0;
			// 
			// corner4
			// 
			corner4.Appearance = System.Windows.Forms.Appearance.Button;
			corner4.Location = new System.Drawing.Point(3, 122);
			corner4.Name = "corner4";
			corner4.Size = new System.Drawing.Size(23, 23);
			corner4.TabIndex = 8;
			corner4.Text = "X";
			corner4.UseVisualStyleBackColor = true;
			corner4.Click += new System.EventHandler(corner4_Click);
			// 
			// corner3
			// 
			corner3.Appearance = System.Windows.Forms.Appearance.Button;
			corner3.Location = new System.Drawing.Point(122, 122);
			corner3.Name = "corner3";
			corner3.Size = new System.Drawing.Size(23, 23);
			corner3.TabIndex = 7;
			corner3.Text = "X";
			corner3.UseVisualStyleBackColor = true;
			corner3.Click += new System.EventHandler(corner3_Click);
			// 
			// corner2
			// 
			corner2.Appearance = System.Windows.Forms.Appearance.Button;
			corner2.Location = new System.Drawing.Point(122, 3);
			corner2.Name = "corner2";
			corner2.Size = new System.Drawing.Size(23, 23);
			corner2.TabIndex = 6;
			corner2.Text = "X";
			corner2.UseVisualStyleBackColor = true;
			corner2.Click += new System.EventHandler(corner2_Click);
			// 
			// corner1
			// 
			corner1.Appearance = System.Windows.Forms.Appearance.Button;
			corner1.Location = new System.Drawing.Point(3, 3);
			corner1.Name = "corner1";
			corner1.Size = new System.Drawing.Size(23, 23);
			corner1.TabIndex = 5;
			corner1.Text = "X";
			corner1.UseVisualStyleBackColor = true;
			corner1.Click += new System.EventHandler(corner1_Click);
			// 
			// panel2
			// 
			panel2.Controls.Add(lineControlMock);
			panel2.Location = new System.Drawing.Point(24, 24);
			panel2.Name = "panel2";
			panel2.Size = new System.Drawing.Size(100, 100);
			panel2.TabIndex = 4;
			// 
			// button5
			// 
			button5.Location = new System.Drawing.Point(301, 34);
			button5.Name = "button5";
			button5.Size = new System.Drawing.Size(75, 23);
			button5.TabIndex = 1;
			button5.Text = "Clear";
			button5.UseVisualStyleBackColor = true;
			button5.Click += new System.EventHandler(button5_Click);
			// 
			// button6
			// 
			button6.Location = new System.Drawing.Point(301, 64);
			button6.Name = "button6";
			button6.Size = new System.Drawing.Size(75, 23);
			button6.TabIndex = 2;
			button6.Text = "Default";
			button6.UseVisualStyleBackColor = true;
			button6.Click += new System.EventHandler(button6_Click);
			// 
			// button7
			// 
			button7.Location = new System.Drawing.Point(401, 215);
			button7.Name = "button7";
			button7.Size = new System.Drawing.Size(75, 23);
			button7.TabIndex = 3;
			button7.Text = "OK";
			button7.UseVisualStyleBackColor = true;
			button7.Click += new System.EventHandler(button7_Click);
			// 
			// button8
			// 
			button8.Location = new System.Drawing.Point(310, 215);
			button8.Name = "button8";
			button8.Size = new System.Drawing.Size(75, 23);
			button8.TabIndex = 4;
			button8.Text = "Cancel";
			button8.UseVisualStyleBackColor = true;
			button8.Click += new System.EventHandler(button8_Click);
			// 
			// lineControlMock
			// 
			lineControlMock.Dock = System.Windows.Forms.DockStyle.Fill;
			lineControlMock.Location = new System.Drawing.Point(0, 0);
			lineControlMock.MinimumSize = new System.Drawing.Size(20, 20);
			lineControlMock.Name = "lineControlMock";
			lineControlMock.Size = new System.Drawing.Size(100, 100);
			lineControlMock.Style = 0;
			lineControlMock.TabIndex = 0;
			lineControlMock.Text = "lineControl1";
			// 
			// LineEditor
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(488, 250);
			Controls.Add(button8);
			Controls.Add(button7);
			Controls.Add(button6);
			Controls.Add(button5);
			Controls.Add(panel1);
			Name = "LineEditor";
			Text = "LineEditor";
			panel1.ResumeLayout(false);
			panel2.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
