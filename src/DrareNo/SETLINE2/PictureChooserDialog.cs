/*
 * Shows the pictures named by a PictureList as 64 by 64 thumbnails in a single-select ListView.
 * OK, Enter or activating an item closes the dialog with OK, after which SelectedPicture gives the
 * chosen name. The dialog owns its ImageList and disposes it along with itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Chooses one of a device's pictures (its PictureList), shown as thumbnails.
	/// </summary>
	public class PictureChooserDialog : Form
	{
		private readonly ListView pictures = new ListView();
		private readonly ImageList thumbnails = new ImageList();

		public PictureChooserDialog(InteractiveList.PictureList plist)
		{
			thumbnails.ImageSize = new Size(64, 64);
			thumbnails.ColorDepth = ColorDepth.Depth32Bit;
			pictures.LargeImageList = thumbnails;
			pictures.MultiSelect = false;
			// Keeps the selection visible while focus is on the buttons.
			pictures.HideSelection = false;
			pictures.Dock = DockStyle.Fill;
			foreach (string name in plist.Items)
			{
				// Each image is keyed by its name, and the item uses the same name as both its
				// text and its image key, which ties the item to its thumbnail.
				thumbnails.Images.Add(name, plist.Device.GetPicture(name));
				pictures.Items.Add(name, name);
			}
			// A double-click or Enter on an item ends the dialog as if OK had been pressed.
			pictures.ItemActivate += delegate { DialogResult = DialogResult.OK; };

			Button ok = new Button() { Text = "OK", Dock = DockStyle.Right, DialogResult = DialogResult.OK };
			Button cancel = new Button() { Text = "Cancel", Dock = DockStyle.Right, DialogResult = DialogResult.Cancel };
			Panel buttons = new Panel() { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(4) };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);

			Controls.Add(pictures);
			Controls.Add(buttons);
			Text = plist.Device.DisplayName;
			ClientSize = new Size(400, 300);
			StartPosition = FormStartPosition.CenterParent;
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// The name of the picture chosen, null if none.
		/// </summary>
		public string SelectedPicture
		{
			get { return pictures.SelectedItems.Count == 0 ? null : pictures.SelectedItems[0].Text; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				thumbnails.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
