using System.ComponentModel;
using System.Windows.Forms;

namespace DrareNo
{
	/// <summary>
	/// TrackBar ignorant la molette de la souris.
	/// </summary>
	public class TrackBar_without_mouse_wheel : System.Windows.Forms.TrackBar
	{
		private System.ComponentModel.IContainer components = null;
		
		public TrackBar_without_mouse_wheel()
		{
			this.MouseWheel += new MouseEventHandler(this.TrackBar_without_mouse_wheel_Disable);
		}
		private void TrackBar_without_mouse_wheel_Disable(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// WinForms passes HandledMouseEventArgs for wheel events. Setting Handled stops the
			// base TrackBar from moving the value.
			HandledMouseEventArgs hme = (HandledMouseEventArgs)e ;
			hme.Handled = true ;
			
			}
		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components is only created by InitializeComponent, which the constructor never
			// calls, so it can be null here.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
