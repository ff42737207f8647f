/*
 * Form whose SelectedModel returns no model (null), with only a form size and name set in
 * InitializeComponent.
 */
using System.Drawing;
using System.Windows.Forms;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// Summary description for ModelChooser.
	/// </summary>
	public class ModelChooser : Form
	{
		public virtual ZENRETIX_ModbusBasedDevice SelectedModel
		{
			get
			{
				return null;
			}
		}
		
		
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// ModelChooser
			// 
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Name = "ModelChooser";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		
		public ModelChooser()
		{
		}
	}
}
