using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// A ribbon check box styled as a BlackButton; checked, it shows the pressed picture.
	/// </summary>
	public class BlackCheckBox : CheckBox
	{
		public BlackCheckBox()
		{
			BlackButton.ApplyStyling(this, Color.Black, BlackButton.Brighter(BlackButton.Brighter(Color.Black)), BlackButton.Brighter(Color.Black));
		}

		protected override void OnCheckedChanged(EventArgs e)
		{
			BackgroundImage = Checked ? global::TOOLKIT.ToolkitResources.BlackButton : global::TOOLKIT.ToolkitResources.BlackButtonUpsideDown;
			base.OnCheckedChanged(e);
		}
	}
}
