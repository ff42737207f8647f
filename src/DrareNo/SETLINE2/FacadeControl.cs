using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using System.Xml;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// How a control taller than wide is painted: as it is, or turned a quarter clockwise.
	/// </summary>
	public enum Orientations
	{
		FIXED_0,
		FIXED_90
	}

	/// <summary>
	/// Base of every facade control: a box on a FacadeRenderer, tied or not to a device property.
	/// In edition it is moved by dragging, resized by dragging its lower right corner, a double
	/// click opens its editor and its context menu offers the editor, its styles and deletion.
	/// Outside edition a click on a control that isn't read-only changes its value.
	/// A facade keeps it as &lt;control type="full type name"&gt; around its tags: here
	/// &lt;bounds x y width height/&gt;, &lt;style&gt;n&lt;/style&gt; and, tied to a property,
	/// &lt;property name="property's DisplayName" device="device's DisplayName"/&gt; (no device
	/// attribute: the renderer's DefaultDevice); subclasses add theirs. The renderer creates the
	/// controls by reflection through their parameterless, often non-public, constructors.
	/// </summary>
	public class FacadeControl : Control
	{
		public const int MINIMUM_SIZE = 20;
		private const int GRIP = 8;

		protected InteractiveProperty interactiveProperty;
		private bool editionAllowed = false;
		private int style;
		private Point grab;
		private bool moving = false, resizing = false;
		private ContextMenuStrip editionMenu = null;
		/// <summary>
		/// Names read from XML, resolved by FinalizeXML.
		/// </summary>
		private string _jit_property_ = null;
		private string _jit_device_ = null;

		protected FacadeControl() : this(MINIMUM_SIZE, MINIMUM_SIZE)
		{
		}

		protected FacadeControl(int width, int height)
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
				| ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;
			MinimumSize = new Size(MINIMUM_SIZE, MINIMUM_SIZE);
			Size = new Size(width, height);
			style = DefaultStyle;
		}

		protected FacadeControl(InteractiveProperty ip, int width, int height) : this(width, height)
		{
			Property = ip;
		}

		/// <summary>
		/// Updates come from the device's threads: they are handed to the control's thread.
		/// </summary>
		public virtual InteractiveProperty Property
		{
			get { return interactiveProperty; }
			internal set
			{
				if (interactiveProperty != null)
				{
					interactiveProperty.PropertyUpdated -= PropertyUpdated;
				}
				interactiveProperty = value;
				if (interactiveProperty != null)
				{
					interactiveProperty.PropertyUpdated += PropertyUpdated;
				}
				Invalidate();
			}
		}

		private void PropertyUpdated(object sender, EventArgs args)
		{
			if (!InvokeRequired)
			{
				PropertyValueUpdated(sender, args);
			}
			else if (IsHandleCreated)
			{
				BeginInvoke(new EventHandler(PropertyValueUpdated), sender, args);
			}
		}

		protected virtual void PropertyValueUpdated(object sender, EventArgs args)
		{
			Invalidate();
		}

		/// <summary>
		/// The device of the facade being shown (a device's own facade), or null.
		/// </summary>
		public InteractiveObject DefaultDevice { get; internal set; }

		public bool EditionAllowed
		{
			get { return editionAllowed; }
			set
			{
				editionAllowed = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Read-only controls react to no click; subclasses say when they do.
		/// </summary>
		public virtual bool IsReadOnly
		{
			get { return true; }
		}

		public int Style
		{
			get { return style; }
			set
			{
				style = value;
				Invalidate();
			}
		}

		public virtual int StylesCount
		{
			get { return 1; }
		}

		protected virtual int DefaultStyle
		{
			get { return 0; }
		}

		public virtual string GetStyleName(int index)
		{
			return "Style " + index;
		}

		/// <summary>
		/// Tied to a property, the text is the property's value.
		/// </summary>
		public override string Text
		{
			get
			{
				if (interactiveProperty == null)
				{
					return base.Text;
				}
				PropertyInfo value = interactiveProperty.GetType().GetProperty("Value");
				return value == null ? interactiveProperty.DisplayName : Convert.ToString(value.GetValue(interactiveProperty, null));
			}
			set
			{
				base.Text = value;
				Invalidate();
			}
		}

		protected virtual Orientations OrientationForVerticalPainting
		{
			get { return Orientations.FIXED_0; }
		}

		protected virtual void Draw(Graphics g, int width, int height)
		{
		}

		protected virtual void ChangeFacadeValue(object sender, EventArgs e)
		{
		}

		protected virtual void ShowFacadeEditor(object sender, EventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			Graphics g = e.Graphics;
			GraphicsState state = g.Save();
			if (Height > Width && OrientationForVerticalPainting == Orientations.FIXED_90)
			{
				g.TranslateTransform(Width, 0);
				g.RotateTransform(90);
				Draw(g, Height, Width);
			}
			else
			{
				Draw(g, Width, Height);
			}
			g.Restore(state);
			if (editionAllowed)
			{
				using (Pen frame = new Pen(Color.Gray))
				{
					frame.DashStyle = DashStyle.Dot;
					g.DrawRectangle(frame, 0, 0, Width - 1, Height - 1);
				}
				g.FillRectangle(Brushes.Gray, Width - GRIP, Height - GRIP, GRIP, GRIP);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (editionAllowed && e.Button == MouseButtons.Left)
			{
				resizing = e.X >= Width - GRIP && e.Y >= Height - GRIP;
				moving = !resizing;
				grab = resizing ? new Point(Width - e.X, Height - e.Y) : e.Location;
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (resizing)
			{
				Size = new Size(e.X + grab.X, e.Y + grab.Y);
			}
			else if (moving)
			{
				Location = new Point(Math.Max(0, Left + e.X - grab.X), Math.Max(0, Top + e.Y - grab.Y));
			}
			else if (editionAllowed)
			{
				Cursor = e.X >= Width - GRIP && e.Y >= Height - GRIP ? Cursors.SizeNWSE : Cursors.SizeAll;
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (moving || resizing)
			{
				moving = resizing = false;
				FacadeRenderer renderer = Parent as FacadeRenderer;
				if (renderer != null)
				{
					renderer.AdjustRendererSize();
				}
			}
			else if (editionAllowed && e.Button == MouseButtons.Right)
			{
				ShowEditionMenu(e.Location);
			}
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (!editionAllowed && !IsReadOnly)
			{
				ChangeFacadeValue(this, e);
			}
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			if (editionAllowed && !IsReadOnly)
			{
				ShowFacadeEditor(this, e);
			}
		}

		private void ShowEditionMenu(Point location)
		{
			if (editionMenu == null)
			{
				editionMenu = new ContextMenuStrip();
			}
			ToolStripItemCollection menu = editionMenu.Items;
			menu.Clear();
			menu.Add("Edit...", null, ShowFacadeEditor).Enabled = !IsReadOnly;
			for (int i = 0; StylesCount > 1 && i < StylesCount; i++)
			{
				int index = i;
				ToolStripMenuItem item = new ToolStripMenuItem(GetStyleName(i), null, delegate { Style = index; });
				item.Checked = i == style;
				menu.Add(item);
			}
			// Deleted once the menu is done with its click.
			menu.Add("Delete", null, delegate { BeginInvoke(new MethodInvoker(Dispose)); });
			editionMenu.Show(this, location);
		}

		internal void ToXML(string dstFile, StreamWriter output, bool stripDeviceInfo)
		{
			output.WriteLine(string.Format("<control type=\"{0}\">", GetType().FullName));
			XMLTags(dstFile, output, stripDeviceInfo);
			output.WriteLine("</control>");
		}

		protected virtual void XMLTags(string dstFile, StreamWriter output, bool stripDeviceInfo)
		{
			output.WriteLine(string.Format("<bounds x=\"{0}\" y=\"{1}\" width=\"{2}\" height=\"{3}\" />", Left, Top, Width, Height));
			output.WriteLine(string.Format("<style>{0}</style>", style));
			if (interactiveProperty != null)
			{
				string device = stripDeviceInfo || interactiveProperty.Device == null ? ""
					: string.Format(" device=\"{0}\"", SecurityElement.Escape(interactiveProperty.Device.DisplayName));
				output.WriteLine(string.Format("<property name=\"{0}\"{1} />", SecurityElement.Escape(interactiveProperty.DisplayName), device));
			}
		}

		/// <summary>
		/// Takes the reader on the control element and hands each element inside it to XMLTag.
		/// </summary>
		public virtual void FromXML(string srcFile, XmlReader input)
		{
			_jit_property_ = null;
			_jit_device_ = null;
			XmlReader subReader = input.ReadSubtree();
			subReader.Read();
			while (subReader.Read())
			{
				if (subReader.NodeType == XmlNodeType.Element)
				{
					XMLTag(srcFile, subReader);
				}
			}
		}

		protected virtual void XMLTag(string srcFile, XmlReader input)
		{
			switch (input.Name)
			{
				case "bounds":
					Bounds = new Rectangle(int.Parse(input.GetAttribute("x")), int.Parse(input.GetAttribute("y")),
						int.Parse(input.GetAttribute("width")), int.Parse(input.GetAttribute("height")));
					break;
				case "style":
					Style = int.Parse(input.ReadString());
					break;
				case "property":
					_jit_property_ = input.GetAttribute("name");
					_jit_device_ = input.GetAttribute("device");
					break;
			}
		}

		/// <summary>
		/// Finds the property read from XML on its device; a device the workspace doesn't hold
		/// leaves the control without property.
		/// </summary>
		public virtual void FinalizeXML()
		{
			if (_jit_property_ != null)
			{
				InteractiveObject io = _jit_device_ == null ? DefaultDevice : DeviceRegistry.FindDeviceByDisplayName(_jit_device_);
				InteractiveProperty ip = io == null ? null
					: io.StateProperty.DisplayName == _jit_property_ ? io.StateProperty : FindProperty(io, _jit_property_);
				if (ip != null)
				{
					Property = ip;
				}
			}
		}

		private static InteractiveProperty FindProperty(PropertyStub ps, string name)
		{
			InteractiveProperty found = ps.Properties.Find(ip => ip.DisplayName == name);
			for (int i = 0; found == null && i < ps.PropertyStubs.Count; i++)
			{
				found = FindProperty(ps.PropertyStubs[i], name);
			}
			return found;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (interactiveProperty != null)
				{
					interactiveProperty.PropertyUpdated -= PropertyUpdated;
				}
				if (editionMenu != null)
				{
					editionMenu.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
