/*
 * Draws an image stretched over the control. The image comes from one of two sources. Without a
 * property it is a file chosen from disk and saved by path. When a PictureList property is bound,
 * it is a named picture from the property's device and only its name is saved. A name read from
 * XML is held in _jit_picture_name_ until FinalizeXML, which then asks the device for the image.
 * SetPicture is the single place that swaps the image and repaints.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DrareNo.SETLINE2
{
	public class PictureControl : FacadeControl
	{
		private string picturePath;
		private Image picture;
		private string pictureName;
		private IContainer components = null;
		private string _jit_picture_name_ = null;
		
		public PictureControl()
		{
			// Starts from the built-in resource image and sizes the control to it.
			this.picture = global::SETLINE2.Properties.Resources.picture;
			this.InitializeComponent();
			Size = picture.Size;
		}
		
		/// <summary>
		/// This chains to the property constructor first, then replaces the picture with the
		/// device's "Icon" image and resizes to fit it.
		/// </summary>
		public PictureControl(InteractiveList.PictureList plist)
				: this((InteractiveProperty)plist)
		{
			this.picture = Property.Device.GetPicture("Icon");
			Size = this.picture.Size;
		}
		
		protected PictureControl(InteractiveProperty ip)
				: base(ip, 3 * FacadeControl.MINIMUM_SIZE,
					3 * FacadeControl.MINIMUM_SIZE)
		{
			this.InitializeComponent();
		}
		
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
		
		public override bool IsReadOnly
		{
			get
			{
				return !this.EditionAllowed;
			}
		}
		
		// Accessors used by subclasses
		
		public Image Picture
		{
			get
			{
				return this.picture;
			}
		}
		
		protected override void Draw(Graphics g, int width, int height)
		{
			g.DrawImage(this.picture, 0, 0, width, height);
		}
		
		protected override void ShowFacadeEditor(object sender,	EventArgs e)
		{
			// A bound PictureList opens a chooser over its names. Otherwise a file dialog is used,
			// and the chosen file is loaded from disk.
			if (this.Property is InteractiveList.PictureList)
			{
				using (PictureChooserDialog pcd = new PictureChooserDialog((InteractiveList.PictureList)this.Property))
				{
					DialogResult result = pcd.ShowDialog();
					if (result == DialogResult.OK)
					{
						this.pictureName = pcd.SelectedPicture;
						this.SetPicture(this.Property.Device.GetPicture(this.pictureName));
					}
				}
			}
			else
			{
				using (OpenFileDialog ofd = new OpenFileDialog())
				{
					if (ofd.ShowDialog() == DialogResult.OK)
					{
						LoadPicture(ofd.FileName);
					}
				}
			}
		}
		
		private void LoadPicture(string path)
		{
			// The path is kept so that XMLTags can later write the file reference.
			this.picturePath = path;
			Stream s = new FileStream(this.picturePath, FileMode.Open, FileAccess.Read);
			// A copy: GDI+ needs the stream of an image read from it for as long as the image lives.
			this.SetPicture(new Bitmap(Image.FromStream(s)));
			s.Close();
		}
		
		protected void SetPicture(Image img)
		{
			this.picture = img;
			this.Invalidate();
		}
		
		public override void FromXML(string srcFile, XmlReader input)
		{
			// The reset ensures that a name left from an earlier load cannot be applied to this
			// one.
			this._jit_picture_name_ = null;
			base.FromXML(srcFile, input);
		}
		
		protected override void XMLTags(
			string dstFile, StreamWriter output, bool stripDeviceInfo)
		{
			base.XMLTags(dstFile, output, stripDeviceInfo);
			string xml;
			// Without a property the file is written relative to the destination's directory. With
			// a property only the chosen name is written, and nothing is written when no name was
			// chosen.
			if (this.Property == null)
			{
				if (this.picturePath != null)
				{
					xml = XMLToolkit.FileToXML(Path.GetDirectoryName(dstFile), this.picturePath, "picture");
					output.WriteLine(xml);
				}
			}
			else
			{
				if (this.pictureName != null)
				{
					xml = string.Format("<value>{0}</value>", pictureName);
					output.WriteLine(xml);
				}
			}
		}
		
		protected override void XMLTag(string srcFile, XmlReader input)
		{
			if (input.Name == "picture")
			{
				string fullName = XMLToolkit.XMLToFile(Path.GetDirectoryName(srcFile), input);
				this.LoadPicture(fullName);
			}
			else if (input.Name == "value")
			{
				// Only the name is stored here. It is resolved through the device in FinalizeXML,
				// after the whole element has been read.
				this._jit_picture_name_ = input.ReadString();
			}
			else
			{
				base.XMLTag(srcFile, input);
			}
		}
		
		public override void FinalizeXML()
		{
			base.FinalizeXML();
			// A saved name takes priority. Otherwise a bound property falls back to
			// FinalizeProperty, and an unbound control keeps whatever image it has.
			if (this._jit_picture_name_ != null)
			{
				this.pictureName = this._jit_picture_name_;
				this.SetPicture(this.Property.Device.GetPicture(
							this.pictureName));
			}
			else if (this.Property != null)
			{
				this.FinalizeProperty();
			}
		}
		
		/// <summary>
		/// This clears the name and asks the device for a picture with a null name. Subclasses can
		/// override it to choose another image.
		/// </summary>
		protected virtual void FinalizeProperty()
		{
			this.pictureName = null;
			this.SetPicture(this.Property.Device.GetPicture(this.pictureName));
		}
	}
}
