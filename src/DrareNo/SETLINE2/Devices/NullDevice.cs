/*
 * A placeholder device that does nothing when connected or disconnected, is set to TRANSPARENT on
 * construction and offers no menu items.
 */
using System.Drawing;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2.Devices
{
	public class NullDevice : InteractiveObject
	{
		public NullDevice() : base()
		{
			StateProperty.Set(IOStateLevels.TRANSPARENT, this, "NullDevice");
		}
		
		protected override void Disconnect()
		{
		}
		
		protected override void Connect()
		{
		}
		
		public override string Manufacturer
		{
			get { return "DrareNo"; }
		}
		
		public override string ProductDesignation
		{
			get { return "NullDevice"; }
		}

		public override System.Windows.Forms.ToolStripItem[] MenuItems
		{
			get { return null; }
		}

		public override Image GetPicture(string name)
		{
			// Every name, including "Icon", falls through to the same Null image.
			switch(name)
			{
				case "Icon" :
				default:
					return DevicesResources.Null;
			}
		}
	}
}
