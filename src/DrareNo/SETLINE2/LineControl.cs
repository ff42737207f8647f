/*
 * Draws a path through up to four corners of the control and stores it as four corner ids in a
 * fixed array. In that array 0 marks a free slot, and the used ids are packed at the front.
 * AddPoint fills the first free slot. RemovePoint shifts the later entries left to keep the
 * packing. Draw, the XML writer and the XML reader all read this array in order.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DrareNo.SETLINE2
{
	public class LineControl : FacadeControl
	{
		public const int DEFAULT_THICKNESS = 4;
		private Pen borderPen;
		
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.ResumeLayout(false);
		}

		private IContainer components = null;
		/// <summary>
		/// Each slot holds 0 for none, or 1 to 4 for the top-left, top-right, bottom-right or
		/// bottom-left corner inset by 5 pixels.
		/// </summary>
		private readonly int[] points = new int[4];
		
		public LineControl() : base(2 * FacadeControl.MINIMUM_SIZE, 2 * FacadeControl.MINIMUM_SIZE)
		{
			this.InitializeComponent();
			this.borderPen = new Pen(Color.Black, DEFAULT_THICKNESS);
			this.DefaultPoints();
		}

		public override bool IsReadOnly
		{
			get
			{
				return !this.EditionAllowed;
			}
		}

		protected override void Draw(Graphics g, int width, int height)
		{
			// The value -1 means no previous point yet, so a segment needs two valid corners in a
			// row.
			int oldX = -1, oldY = -1;
			int x, y;
			for (int i = 0; i < 4; i++)
			{
				x = -1;
				y = -1;
				switch (this.points[i])
				{
					// A 0, or any id outside 1 to 4, sets i to 4 and ends the loop. For example,
					// the defaults 1, 3, 0, 0 draw a single diagonal from (5,5) to (width-5,
					// height-5).
					default :
					case 0 :
						i = 4;
						break;
					case 1 :
						x = 5;
						y = 5;
						break;
					case 2 :
						x = width - 5;
						y = 5;
						break;
					case 3 :
						x = width - 5;
						y = height - 5;
						break;
					case 4 :
						x = 5;
						y = height - 5;
						break;
				}
				if (x != -1 && y != -1)
				{
					if (oldX != -1 && oldY != -1)
					{
						g.DrawLine(borderPen, oldX, oldY, x, y);
					}
				}
				oldX = x;
				oldY = y;
			}
		}

		public override void FromXML(string srcFile, XmlReader input)
		{
			base.FromXML(srcFile, input);
		}

		protected override void XMLTags(string dstFile, StreamWriter output, bool stripDeviceInfo)
		{
			base.XMLTags(dstFile, output, stripDeviceInfo);
			// This is written as one comma-separated element, for example
			// "<points>1,3,0,0</points>", which XMLTag splits back into the four slots.
			string xml = string.Format("<points>{0},{1},{2},{3}</points>",
				                           this.points[0],
				                           this.points[1],
				                           this.points[2],
				                           this.points[3]);
			output.WriteLine(xml);
		}

		protected override void XMLTag(string srcFile, XmlReader input)
		{
			// THIS IS WHERE YOU'D HAVE TO LOAD YOUR ADDITIONAL PROPERTIES
			if (input.Name == "points")
			{
				// A non-numeric part makes int.Parse throw. Fewer than four parts throw
				// IndexOutOfRangeException, and parts after the fourth are ignored.
				string str = input.ReadString();
				string[] points = str.Split(',');
				this.points[0] = int.Parse(points[0]);
				this.points[1] = int.Parse(points[1]);
				this.points[2] = int.Parse(points[2]);
				this.points[3] = int.Parse(points[3]);
			}
			else
			{
				base.XMLTag(srcFile, input);
			}
		}

		public override void FinalizeXML()
		{
			base.FinalizeXML();
		}
		
		protected virtual void FinalizeProperty()
		{
		}

		protected override void ShowFacadeEditor(object sender, EventArgs e)
		{
			using (LineEditor dlg = new LineEditor(this))
			{
				dlg.ShowDialog();
			}
		}

		public int[] Points
		{
			get
			{
				// This returns the live array, so writing to it changes the line without the
				// repaint that the setter performs.
				return this.points;
			}
			
			internal set
			{
				// Only the first four entries of value are copied, and a shorter array throws.
				this.points[0] = value[0];
				this.points[1] = value[1];
				this.points[2] = value[2];
				this.points[3] = value[3];
				this.Invalidate();
			}
		}

		/// <summary>
		///   Makes internal points none.
		/// </summary>
		internal void ClearPoints()
		{
			this.points[0] = 0;
			this.points[1] = 0;
			this.points[2] = 0;
			this.points[3] = 0;
		}

		/// <summary>
		///   Makes internal points have the default values 1, 3 and the others
		///   none. This method is called in the constructor of this class.
		/// </summary>
		internal void DefaultPoints()
		{
			this.points[0] = 1;
			this.points[1] = 3;
			this.points[2] = 0;
			this.points[3] = 0;
		}
		
		internal void AddPoint(int id)
		{
			if (id < 1 || id > 4)
			{
				throw new IndexOutOfRangeException();
			}

			// The scan stops at the first free slot, so the duplicate check covers the used slots
			// in front of it. A repeated id throws a plain Exception.
			int freeID = -1;
			for (int i = 0; i < 4; i++)
			{
				if (this.points[i] == 0)
				{
					if (freeID == -1)
					{
						freeID = i;
						break;
					}
				}
				else if (this.points[i] == id)
				{
					throw new Exception();
				}
			}
			// If all four slots are already used, the add fails with IndexOutOfRangeException.
			if (freeID == -1)
			{
				throw new IndexOutOfRangeException();
			}
			this.points[freeID] = id;
		}

		internal void RemovePoint(int id)
		{
			if (id < 1 || id > 4)
			{
				throw new IndexOutOfRangeException();
			}
			int i;
			for (i = 0; i < 4; i++)
			{
				if (this.points[i] == id)
				{
					this.points[i] = 0;
					break;
				}
			}

			// An id that is not present leaves the array unchanged.
			if (i == 4)
			{
				return;
			}
			// Later entries move one place left. For example, removing 2 from 1, 2, 3, 0 gives 1,
			// 3, 0, 0.
			for (; i < (4 - 1); i++)
			{
				this.points[i] = this.points[i + 1];
			}
			this.points[3] = 0;
		}
	}
}
