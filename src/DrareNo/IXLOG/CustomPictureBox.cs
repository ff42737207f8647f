using System.Windows.Forms;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// Shows a picture (the welcome page's banner) scaled to fit, keeping its proportions.
	/// </summary>
	public class CustomPictureBox : PictureBox
	{
		public CustomPictureBox()
		{
			SizeMode = PictureBoxSizeMode.Zoom;
		}
	}
}
