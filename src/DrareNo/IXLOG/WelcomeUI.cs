/*
 * A user control that serves as the welcome page for a `Welcome` object and hands every action to
 * it. It shows two RTF texts, the about text and the change log, and reloads them whenever the UI
 * culture changes. On load it opens either a file or an online device, depending on the
 * initializer. It starts the TCP/IP or serial wizards behind a wait dialog, and builds HTML
 * reports comparing two configurations. The splitter between the texts is custom painted and snaps
 * fully to one side when dragged near an edge.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using IXLOGbase;


namespace DrareNo.IXLOG
{
	public partial class WelcomeUI : System.Windows.Forms.UserControl
	{
		private readonly Welcome welcome;
		/// <summary>
		/// Read only in `WelcomeUI_Load`: a non-empty string is treated as a file path, a
		/// `ZENRETIX_ModbusBasedDevice` as an online device, and anything else does nothing.
		/// </summary>
		private readonly object initializer;

		public WelcomeUI(Welcome w, Image banner, object initializer )
		{
      welcome = w;
      this.initializer = initializer;
			
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			InitializeComponent();

			// Must follow `InitializeComponent`, since `customPictureBox1` is created there and
			// the designer code sets its `Image` to null.
			this.customPictureBox1.Image = banner;
			this.linkLabel1.BackColor = AbstractWindowManager.MainRibbonOfflineColor;
		}

		/// <summary>
		/// A null array clears the box; any other array is parsed as rich text from an in-memory
		/// stream. The stream is closed in `finally`, even if `LoadFile` rejects the data.
		/// </summary>
		private void SetRtfText( RichTextBox rtb, byte[] data )
		{
			if( data == null )
				rtb.Text = "";
			else
			{
				System.IO.Stream stream = new System.IO.MemoryStream( data );
				try
				{
					rtb.LoadFile( stream, RichTextBoxStreamType.RichText );
				}
				finally
				{
					stream.Close();
				}
		}
	}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The link text is the support address set in `cultureManager1_UICultureChanged`, and
			// the parent form's title is passed along with it.
			SystemToolkit.Mailto(this.linkLabel1.Text, this.ParentForm.Text );
		}

		/// <summary>
		/// This is the only place the two text boxes and the link text are filled, so they stay
		/// empty until the culture manager raises this event.
		/// </summary>
		private void cultureManager1_UICultureChanged(System.Globalization.CultureInfo newCulture)
		{
			this.SetRtfText(this.richTextBox1, welcome.APropos);
			this.SetRtfText(this.richTextBox2, welcome.ChangeLog);
			this.linkLabel1.Text = BrandManager.GetString( "SUPPORT_EMAIL_ADDRESS" );
		}

		private void WelcomeUI_Load(object sender, System.EventArgs e)
		{
			string path = initializer as string;
			// A null or empty path is ignored.
			if( !string.IsNullOrEmpty(path) )
			{
				welcome.loadRB_Click( path, System.EventArgs.Empty );
			}

			ZENRETIX_ModbusBasedDevice device = initializer as ZENRETIX_ModbusBasedDevice;
			if( device != null )
			{
				welcome.onlineConfRB_Click( device, System.EventArgs.Empty ); 
			}

			// Asks for a splitter distance equal to the full width, so the change log panel on the
			// right starts out pushed out of view.
			splitContainer1.SplitterDistance = splitContainer1.Width;
		}

		/// <summary>
		/// The dialog is pre-filled with the current device's Modbus address, if one exists.
		/// Cancelling returns before any connection attempt; otherwise the chosen address becomes
		/// `SlaveNumber` and `TcpConfigWizard` receives the options through the wait dialog.
		/// </summary>
		private void tcpIpWizardMenuItem_Click(object sender, System.EventArgs e)
		{
			AutoDetectHelper.ModbusOptions o = new AutoDetectHelper.ModbusOptions();
			using( StartTcpConfig t = new StartTcpConfig(welcome.tcpClientStream ) )
			{
				if( welcome.myDevice != null )
					t.ModbusAddress = welcome.myDevice.ModbusAddress;
				if( t.ShowDialog() != DialogResult.OK )
					return;
				o.SlaveNumber = t.ModbusAddress;
			}

			PleaseWaitDialog myDlg = new PleaseWaitDialog( new System.Threading.ParameterizedThreadStart(welcome.TcpConfigWizard),
				TRANSLATIONS.Trad.GetString( "IXL_PLEASE_WAIT_CONNECTING" ), this.ParentForm );
			myDlg.Execute( o );
		}

		/// <summary>
		/// Same flow as the TCP/IP wizard, using the COM port stream and `SerialConfigWizard`.
		/// </summary>
		private void serialWizardMenuItem_Click(object sender, System.EventArgs e)
		{
			AutoDetectHelper.ModbusOptions o = new AutoDetectHelper.ModbusOptions();
			using( StartSerialConfig t = new StartSerialConfig( welcome.comPortStream ) )
			{
				if( welcome.myDevice != null )
					t.ModbusAddress = welcome.myDevice.ModbusAddress;
				if( t.ShowDialog() != DialogResult.OK )
					return;
				o.SlaveNumber = t.ModbusAddress;
			}

			PleaseWaitDialog myDlg = new PleaseWaitDialog( new System.Threading.ParameterizedThreadStart(welcome.SerialConfigWizard),
				TRANSLATIONS.Trad.GetString( "IXL_PLEASE_WAIT_CONNECTING" ), this.ParentForm );
			myDlg.Execute( o );
		}

		/// <summary>
		/// The sources table has two rows, labelled `#1` and `#2`, giving what each side of the
		/// comparison came from.
		/// </summary>
		private AbstractFileReport InitComparisonReport( string src1, string src2 )
		{
			AbstractFileReport report = new HtmlReport();
			report.ReportTitle = BrandManager.GetString( "COMPANY_NAME" );
			report.ReportSubTitle = "Comparison report";

			ReportTable main = report.CreateTable( "sources", "Sources" );
			main.AddColumn( "device", "Device" );
			main.AddColumn( "source", "Source" );

			ReportGroup group1 = main.CreateRow();
			group1.SetValue( "device", "#1" );
			group1.SetValue( "source", src1 );

			ReportGroup group2 = main.CreateRow();
			group2.SetValue( "device", "#2" );
			group2.SetValue( "source", src2 );

			return report;
		}

		/// <summary>
		/// Compares the live device with one file. Cancelling the dialog returns before any report
		/// is built, and the temporary device is disposed in `finally` on every path.
		/// </summary>
		private void compareWithAConfigurationFileToolStripMenuItem_Click( object sender, EventArgs e )
		{
			ZENRETIX_ModbusBasedDevice tempDevice = null;
      string file1 = "Current IXLOG device";
      string file2 = null;
			try
			{
        using (System.Windows.Forms.OpenFileDialog dlg = welcome.CreateLoadDialog())
        {
          dlg.Title = "File";
          DialogResult ok = dlg.ShowDialog();
          if (ok == DialogResult.OK)
          {
            //open file
            file2 = dlg.FileName;
            tempDevice = welcome.CreateFromFile(file2);
            ((InteractiveObject)tempDevice).Import(file2);
          }
          else
            return;
        }

				// Each configuration is printed into its own `NullFileReport`, and the two are
				// then merged into the visible report.
				using( AbstractFileReport report = this.InitComparisonReport( file1, file2 ) )
				{
					using( NullFileReport subreport1 = new NullFileReport() )
					{
						welcome.Device.PrintConfiguration(subreport1);

						using( NullFileReport subreport2 = new NullFileReport() )
						{
							tempDevice.PrintConfiguration(subreport2);

							ZENRETIX_ModbusBasedDevice.MergeConfigurations( report, subreport1, subreport2 );
						}
					}

					// `GetTempFileName` creates an empty `.tmp` file, which is renamed to `.html`
					// before the report is written into that folder under that name. The file is
					// not deleted here.
					string path = System.IO.Path.GetTempFileName();
					string newPath = System.IO.Path.ChangeExtension( path, ".html" );
					System.IO.File.Move( path, newPath );
					path = newPath;

					report.ExportToFile( System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileName(path) );

					using( Previewer prd = new Previewer( path ) )
					{
						prd.Text = report.ReportSubTitle;
						prd.Icon = this.FindForm().Icon;
						prd.ShowDialog();
					}
				}
			}
			finally
			{
				if( tempDevice != null ) 
					tempDevice.Dispose();
			}
		}

		/// <summary>
		/// If the second dialog is cancelled, the `finally` block still disposes the device loaded
		/// from the first file.
		/// </summary>
		private void compareTwoConfigurationFilesToolStripMenuItem_Click( object sender, EventArgs e )
		{
			ZENRETIX_ModbusBasedDevice tempDevice1 = null;
			ZENRETIX_ModbusBasedDevice tempDevice2 = null;
			string file1 = null;
			string file2 = null;
			try
			{
				using( System.Windows.Forms.OpenFileDialog dlg = welcome.CreateLoadDialog() )
				{
					dlg.Title = "File 1";
					DialogResult ok = dlg.ShowDialog();
					if( ok == DialogResult.OK )
					{
						//open file
						file1 = dlg.FileName;
						tempDevice1 = welcome.CreateFromFile( file1 );
						((InteractiveObject)tempDevice1).Import( file1 );
					}
					else
						return;
				}

				using( System.Windows.Forms.OpenFileDialog dlg = welcome.CreateLoadDialog() )
				{
					dlg.Title = "File 2";
					DialogResult ok = dlg.ShowDialog();
					if( ok == DialogResult.OK )
					{
						//open file
						file2 = dlg.FileName;
						tempDevice2 = welcome.CreateFromFile( file2 );
						((InteractiveObject)tempDevice2).Import( file2 );
					}
					else
						return;
				}

				using( AbstractFileReport report = this.InitComparisonReport( file1, file2 ) )
				{
					using( NullFileReport subreport1 = new NullFileReport() )
					{
						tempDevice1.PrintConfiguration(subreport1);

						using( NullFileReport subreport2 = new NullFileReport() )
						{
							tempDevice2.PrintConfiguration(subreport2);

							ZENRETIX_ModbusBasedDevice.MergeConfigurations( report, subreport1, subreport2 );
						}
					}

					string path = System.IO.Path.GetTempFileName();
					string newPath = System.IO.Path.ChangeExtension( path, ".html" );
					System.IO.File.Move( path, newPath );
					path = newPath;

					report.ExportToFile( System.IO.Path.GetDirectoryName(path), System.IO.Path.GetFileName(path) );

					using( Previewer prd = new Previewer( path ) )
					{
						prd.Text = report.ReportSubTitle;
						prd.Icon = this.FindForm().Icon;
						prd.ShowDialog();
					}
				}
			}
			finally
			{
				if( tempDevice1 != null ) 
					tempDevice1.Dispose();
				if( tempDevice2 != null ) 
					tempDevice2.Dispose();
			}
		}

		/// <summary>
		/// Worked example: a splitter rectangle at x=300 with width 20 and height 400, and an image
		/// 16 wide and 100 high. The image is centred at x1 = 300 + (20 − 16) / 2 = 302. The grip
		/// fills y 0–30, the image sits at y 35–135 after a 5-pixel gap, and after another gap the
		/// grip fills the remaining 260 pixels from y=140.
		/// </summary>
		private void splitContainer1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Image img = IxlogResources.Changelog;
			int x = this.splitContainer1.SplitterRectangle.X;
			int y = this.splitContainer1.SplitterRectangle.Y;
			int w = this.splitContainer1.SplitterRectangle.Width;
			int h = this.splitContainer1.SplitterRectangle.Height;
			int x1 = x + (w - img.Width) / 2;			

			using( Brush brush = new TextureBrush( IxlogResources.Grip ) )
			{
				e.Graphics.FillRectangle( brush, x, y, w, 30 );
				y = y + 30;
				h = h - 30;

				y += 5;
				h -= 5;
				e.Graphics.DrawImage( img, x1, y, img.Width, img.Height );
				y += img.Height;				
				h = h - img.Height;

				y += 5;
				h -= 5;
				e.Graphics.FillRectangle( brush, x, y, w, h );
			}
		}

		/// <summary>
		/// Works in decimal so the percentage is not truncated. With `Width` 404 and
		/// `SplitterWidth` 4, width is 400: a distance of 80 gives 20% and snaps to 0, a distance
		/// of 320 gives 80% and snaps to 400, and anything from 25% to 75% is kept.
		/// </summary>
		private void splitContainer1_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			decimal width = splitContainer1.Width - splitContainer1.SplitterWidth;
			decimal dist = splitContainer1.SplitterDistance;
			decimal per = 100 * dist / width;
			if( per < 25 )
			{
				splitContainer1.SplitterDistance = 0;
			}
			else if( per > 75 )
			{
				splitContainer1.SplitterDistance = (int)width;
			}
		}
	}
}
