using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// A picture shown as large as the window lets it, kept in proportion; a click closes it.
	/// </summary>
	public class ZoomedPicture : Form
	{
		private readonly PictureBox pictureBox = new PictureBox();

		public ZoomedPicture(Image image)
		{
			pictureBox.Image = image;
			pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			pictureBox.Dock = DockStyle.Fill;
			pictureBox.Click += delegate { Close(); };
			Controls.Add(pictureBox);
			StartPosition = FormStartPosition.CenterParent;
			ShowInTaskbar = false;
		}
	}
}
