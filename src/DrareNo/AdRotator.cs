/*
 * Draws a main image stretched over the whole control, with one circle per image of the list
 * stacked down the left edge. A WinForms timer moves imageIndex through -1 (main image alone) and
 * then each list position. While the index is valid, OnPaint darkens the main image with
 * translucent black, draws that list image inset by thumbnailMargin with an outline, and fills the
 * matching circle. AdRotator_SizeChanged computes the circle rectangles and the inset. Moving the
 * mouse over a circle pauses rotation and shows that image, and clicking a circle opens a URL.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Diagnostics;

namespace DrareNo
{
	/// <summary>
	/// AdRotator: an Ad image, with thumbnails, clickable to go to a URL
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification="Generated methods")]
	public class AdRotator : Control
	{
		#region Constants
		/// <summary>
		/// Gates the Debug.WriteLineIf traces; while false those messages are not written.
		/// </summary>
		private const Boolean DEBUG = false;

		/// <summary>
		/// Share of width and height the inset image may take; on a 400x300 control thumbX =
		/// 0.2*400/2 = 40 and thumbY = 30, so the inset starts at 30 before the minimum below is
		/// applied.
		/// </summary>
		private const Double THUMBNAIL_RATIO = 0.8;
		/// <summary>
		/// Alpha out of 255 for the black overlay that dims the main image while an inset image is
		/// shown.
		/// </summary>
		private const Int32 SHADOW_ALPHA = 200;
		private const Int32 SHADOW_OFFSET = 2;
		private const Int32 ROTATION_DELAY_MS = 3000;

		#endregion Constants

		#region Fields
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components = null;

		private readonly Image mainImage;
		private readonly List<Image> imageList;
		#endregion Fields

		#region Constructors
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( Boolean disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer1
			// 
			this.timer1.Interval = 5000;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// AdRotator
			// 
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.AdRotator_MouseMove);
			this.Click += new EventHandler(AdRotator_Click);
			this.SizeChanged += new EventHandler(this.AdRotator_SizeChanged);
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="i">Main image</param>
		/// <param name="list">list of images</param>
		public AdRotator(Image i, List<Image> list)
		{
			mainImage = i;
			imageList = list;
			// Must run before StartTimer, because timer1 is created here.
			InitializeComponent();
			base.DoubleBuffered = true;
			Disposed += new EventHandler(AdRotator_Disposed);
			StartTimer();
		}

		void AdRotator_Disposed(object sender, EventArgs e)
		{
			timer1.Dispose();
		}
		#endregion Constructors

		#region Properties
		/// <summary>
		/// One rectangle per image, where index i matches imageList[i]. It is filled only in
		/// AdRotator_SizeChanged, so it stays empty until the control is first resized.
		/// </summary>
		readonly List<Rectangle> dotList = new List<Rectangle>();
		private Color inactiveRotatorColor = Color.Black;
		/// <summary>
		/// Color of the inactive part of the rotator
		/// </summary>
		public Color InactiveColor
		{
			get { return inactiveRotatorColor; }
			set
			{
				inactiveRotatorColor = value;
				Invalidate();
			}
		}

		private Color activeRotatorColor = Color.White;
		/// <summary>
		/// Color of the active part of the rotator
		/// </summary>
		public Color ActiveColor
		{
			get { return activeRotatorColor; }
			set
			{
				activeRotatorColor = value;
				Invalidate();
			}
		}

		private Single penWidth = 3;
		private Int32 thumbnailMargin = 0;
		/// <summary>
		/// -1 means no inset image; valid values run from 0 to imageList.Count-1.
		/// </summary>
		private Int32 imageIndex = -1;

		#endregion Properties

		#region Events
		/// <summary>
		/// OnPaint event override
		/// </summary>
		/// <param name="pe">Pain event args</param>
		protected override void OnPaint( PaintEventArgs pe )
		{
			Graphics g = pe.Graphics;

			Boolean thumbnailActive = (imageList!=null && imageIndex>=0 && imageIndex<imageList.Count);
			Color c = thumbnailActive ? activeRotatorColor : inactiveRotatorColor ;

			g.DrawImage(mainImage, ClientRectangle); // full size

			using(Pen p = new Pen(c, penWidth))
			{
				if(thumbnailActive)
				{
					Image im = imageList[imageIndex];
					Rectangle r = new Rectangle(
						base.ClientRectangle.X + thumbnailMargin,
						base.ClientRectangle.Y + thumbnailMargin,
						base.ClientRectangle.Width - 2*thumbnailMargin,
						base.ClientRectangle.Height - 2*thumbnailMargin);

					using(Brush br = new SolidBrush(Color.FromArgb(SHADOW_ALPHA, Color.Black) ))
					{
						g.FillRectangle(br, base.ClientRectangle);
					}

					g.DrawImage(im, r);
					g.DrawRectangle(p, r);
				}

				// The smoothing mode is saved and restored so that only the circles are
				// antialiased.
				SmoothingMode smoothingModeSaved = g.SmoothingMode;
				g.SmoothingMode = SmoothingMode.HighQuality ;

				for(Int32 i = 0; i < dotList.Count; i++)
				{
					Rectangle r = dotList[i];
					// Shrinks the circle by the pen width on each side, so the filled disc sits
					// inside the outline; a 25x25 circle with pen 3 gives a 19x19 disc offset by
					// 3.
					Rectangle rr = new Rectangle(r.Location, r.Size );
					rr.X += (Int32)(p.Width);
					rr.Y += (Int32)(p.Width);
					rr.Width -= (Int32)(2*p.Width);
					rr.Height -= (Int32)(2*p.Width);
					if(i==imageIndex)
					{
						using(Brush br = new SolidBrush(c))
						{
							g.FillEllipse(br, rr);
						}

					}
					g.DrawEllipse(p, r);
				}
				g.SmoothingMode = smoothingModeSaved;
			}

			base.OnPaint(pe);
		}

		void AdRotator_SizeChanged(object sender, EventArgs e)
		{
			dotList.Clear();
			if(imageList!=null)
			{
				if(imageList.Count>0)
				{
					Double DOT_SIZE = 25;
					Double MARGIN = 10;

					Double totalHeight = Height - 2*MARGIN;
					// Spreads the circles evenly, with one spare step shared between top and
					// bottom. For Height 300 and 4 images, totalHeight = 280 and maxDotHeight =
					// 56, so the 25-pixel size is kept.
					Double maxDotHeight = totalHeight / (imageList.Count+1);

					if(DOT_SIZE>maxDotHeight)
					{
						DOT_SIZE = maxDotHeight;
					}

					for(Int32 i = 1; i <= imageList.Count; i++)
					{
						Rectangle r = new Rectangle();
						r.X = (Int32)MARGIN;
						// Circle i is centred at MARGIN + i*maxDotHeight; for i=1 that is 66, so Y
						// = (Int32)(66 - 12.5) = 53.
						r.Y = (Int32)(MARGIN + i*maxDotHeight - DOT_SIZE/2);
						r.Width = (Int32)DOT_SIZE;
						r.Height = (Int32)DOT_SIZE;

						dotList.Add(r);
					}

					Double thumbX = (1 - THUMBNAIL_RATIO) * this.Width / 2;
					Double thumbY = (1 - THUMBNAIL_RATIO) * this.Height / 2;
					thumbnailMargin = (Int32) Math.Min(thumbX, thumbY) ;

					// Keeps the inset clear of the circle column: with DOT_SIZE 25 the margin is
					// at least 45, so 30 becomes 45.
					Int32 MIN_THUMBNAIL_MARGIN = (Int32)(DOT_SIZE + 2*MARGIN);

					if(thumbnailMargin<MIN_THUMBNAIL_MARGIN)
					{
						thumbnailMargin = MIN_THUMBNAIL_MARGIN;
					}
				}
			}
			Invalidate();
		}
		#endregion Events

		#region Mouse control
		void AdRotator_MouseMove(object sender, MouseEventArgs e)
		{
			// Any mouse movement stops rotation. It restarts only when the pointer is over no
			// circle, so rotation pauses while the pointer rests on a circle.
			timer1.Stop();
			if(imageList!=null)
			{
				if(imageList.Count>0)
				{
					Debug.WriteLineIf(DEBUG, "AdRotator_MouseMove " + dotList.Count);

					Int32 i = -1;
					for(Int32 j=0; j<dotList.Count; j++)
					{
						if (dotList[j].Contains(e.Location))
						{
							i=j;
							break;
						}
					}
					
					if(i==-1)
					{
						// we stopped
						timer1.Start();
					}

					// The control repaints only when the hovered circle changes; leaving all
					// circles sets the index back to -1.
					if (i != imageIndex)
					{
						imageIndex = i;
						Debug.WriteLineIf(DEBUG, "imageIndex= " + imageIndex);
						if (imageIndex == -1)
						{
							Cursor = Cursors.Default;
						}
						else
						{
							Cursor = Cursors.Hand;
						}
						Invalidate();
					}
				}
			}
		}
		#endregion Mouse control

		#region BackgroundWorker
		private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
		{
			while(!e.Cancel)
			{
				Thread.Sleep(ROTATION_DELAY_MS);
				if(e.Cancel)
				{
					return; // we leave the thread
				}

				imageIndex++;
				if(imageIndex >= imageList.Count)
				{
					imageIndex = 0; // restart
				}
				// refresh the UI here
				Invalidate();				
			}
		}
		#endregion BackgroundWorker

		#region Timer
		/// <summary>
		/// Runs every 5000 ms, as set in InitializeComponent. After the last image the index wraps
		/// to -1, so with 3 images the sequence is -1, 0, 1, 2, -1.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			Debug.WriteLineIf(DEBUG, "backgroundWorker1");
			Boolean works = true;
			if(works)
			{
				if(imageList!=null)
				{
					imageIndex++;
					if(imageIndex >= imageList.Count)
					{
						imageIndex = -1; // restart
					}
					Debug.WriteLineIf(DEBUG, "imageIndex=" + imageIndex);
					Invalidate();
					timer1.Start();
				}
			}
		}
		
		/// <summary>
		/// StartTimer and StopTimer let the host resume or pause rotation; the constructor already
		/// starts it.
		/// </summary>
		public void StartTimer()
		{
			if(timer1.Enabled==false)
			{
				Boolean works = true;
				if(works)
				{
					timer1.Enabled = true;
				}
			}
		}
		
		public void StopTimer()
		{
			if(timer1.Enabled==true)
			{
				Boolean works = true;
				if(works)
				{
					timer1.Enabled = false;
				}
			}
		}
		#endregion Timer

		#region Click
		/// <summary>
		/// For every circle under the pointer, passes the string from BrandManager.GetString to
		/// Process.Start.
		/// </summary>
		void AdRotator_Click(object sender, EventArgs e)
		{
			MouseEventArgs me = (MouseEventArgs)e;
			Debug.WriteLineIf(DEBUG, "AdRotator_Click");
			foreach(Rectangle r in dotList)
			{
				if(r.Contains(me.Location))
				{
					Debug.WriteLine("Let's click a dot!");
					String strUrl = BrandManager.GetString("GLOBAL_WEBSITE_URL");
					Process.Start(strUrl);
				}
			}
		}
		#endregion
	}
}
