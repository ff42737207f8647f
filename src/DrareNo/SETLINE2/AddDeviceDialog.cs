/*
 * Offers every device type under the tag InteractiveObject.MakeTag gives its master, and turns the
 * chosen tag back into a new device through DeviceProvider.Create. Double-click and OK both close
 * the dialog with OK, while Cancel or Escape close it with Cancel.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Lists every device type of the program; createDevice() makes one of the type chosen, or
	/// gives null when the dialog was cancelled.
	/// </summary>
	public class AddDeviceDialog : Form
	{
		private readonly ListBox typesList = new ListBox();

		public AddDeviceDialog()
		{
			Text = "New device";
			ClientSize = new Size(360, 320);
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			typesList.Dock = DockStyle.Fill;
			foreach (InteractiveObject master in DeviceProvider.GetMasters())
			{
				typesList.Items.Add(InteractiveObject.MakeTag(master));
			}
			// Double-click closes only when an item is selected. OK closes even with nothing
			// selected, and in that case createDevice gives null.
			typesList.DoubleClick += delegate { if (typesList.SelectedItem != null) { DialogResult = DialogResult.OK; Close(); } };

			FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			Button cancel = new Button() { Text = "Cancel" };
			cancel.Click += delegate { DialogResult = DialogResult.Cancel; Close(); };
			Button ok = new Button() { Text = "OK" };
			ok.Click += delegate { DialogResult = DialogResult.OK; Close(); };
			buttons.Controls.AddRange(new Control[] { cancel, ok });
			Controls.Add(typesList);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public InteractiveObject createDevice()
		{
			// This is read after the dialog closes. Before then DialogResult is None, so the
			// method gives null.
			if (DialogResult != DialogResult.OK || typesList.SelectedItem == null)
				return null;
			return DeviceProvider.Create((string)typesList.SelectedItem);
		}
	}
}
