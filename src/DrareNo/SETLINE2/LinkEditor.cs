/*
 * Edits a LinkControl in a form. The constructor fills the device list from DeviceRegistry and
 * shows the link's current values. Choosing a device refills the panel and activity lists through
 * ListTargets, and the OK button's Save copies the choices back onto the link. The panel and
 * activity lists hold titles (strings), so on saving the device is asked for the panel or activity
 * of that title. Cancel leaves the link untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Edits a link: its text, its device (among the workspace's) and what it opens, one of the
	/// device's configuration panels or one of its activities. OK writes them to the link.
	/// </summary>
	public class LinkEditor : Form
	{
		private readonly LinkControl link;
		private readonly TextBox textBox = new TextBox();
		private readonly ComboBox deviceBox = new ComboBox();
		private readonly RadioButton panelButton = new RadioButton() { Text = "Configuration panel", AutoSize = true };
		private readonly ComboBox panelBox = new ComboBox();
		private readonly RadioButton activityButton = new RadioButton() { Text = "Activity", AutoSize = true };
		private readonly ComboBox activityBox = new ComboBox();

		public LinkEditor(LinkControl edited)
		{
			link = edited;
			TableLayoutPanel fields = new TableLayoutPanel() { ColumnCount = 2, Dock = DockStyle.Fill, Padding = new Padding(8) };
			fields.Controls.Add(new Label() { Text = "Text", AutoSize = true });
			fields.Controls.Add(textBox);
			fields.Controls.Add(new Label() { Text = "Device", AutoSize = true });
			fields.Controls.Add(deviceBox);
			fields.Controls.Add(panelButton);
			fields.Controls.Add(panelBox);
			fields.Controls.Add(activityButton);
			fields.Controls.Add(activityBox);
			// All three lists are drop-down only, so a selection is always one of the listed items
			// or none.
			foreach (ComboBox box in new ComboBox[] { deviceBox, panelBox, activityBox })
			{
				box.DropDownStyle = ComboBoxStyle.DropDownList;
				box.Width = 220;
			}
			textBox.Width = 220;

			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK };
			ok.Click += delegate { Save(); };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
			FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			buttons.Controls.AddRange(new Control[] { cancel, ok });
			Controls.Add(fields);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
			Text = "Link";
			ClientSize = new Size(400, 180);
			StartPosition = FormStartPosition.CenterParent;

			textBox.Text = link.Text;
			deviceBox.DisplayMember = "DisplayName";
			// Hooked before the device is selected below, so selecting it fills the title lists
			// before their own selections are set.
			deviceBox.SelectedIndexChanged += delegate { ListTargets(); };
			deviceBox.Items.AddRange(DeviceRegistry.FindAllDevices().ToArray());
			deviceBox.SelectedItem = link.Device;
			panelButton.Checked = link.Activity == null;
			activityButton.Checked = link.Activity != null;
			// These match by title string against the lists that selecting link.Device has just
			// filled.
			panelBox.SelectedItem = link.ConfigPanel == null ? null : link.ConfigPanel.InternalTitle;
			activityBox.SelectedItem = link.Activity == null ? null : link.Activity.BaseTitle;
		}

		/// <summary>
		/// Lists the titles of the chosen device's panels and activities.
		/// </summary>
		private void ListTargets()
		{
			panelBox.Items.Clear();
			activityBox.Items.Clear();
			InteractiveObject io = (InteractiveObject)deviceBox.SelectedItem;
			if (io != null)
			{
				foreach (ConfigurationPanel cp in io.GetConfigurationPanels())
				{
					panelBox.Items.Add(cp.InternalTitle);
					// Each panel is made only to read its title, then disposed.
					cp.Dispose();
				}
				foreach (Activity a in io.GetActivities())
				{
					activityBox.Items.Add(a.BaseTitle);
				}
			}
		}

		private void Save()
		{
			InteractiveObject io = (InteractiveObject)deviceBox.SelectedItem;
			link.Text = textBox.Text;
			link.Device = io;
			// With no device chosen, the link's device is cleared and neither target is written;
			// otherwise the radio buttons decide which of the two is set.
			if (io != null && panelButton.Checked)
			{
				link.ConfigPanel = io.GetConfigurationPanel((string)panelBox.SelectedItem);
			}
			else if (io != null)
			{
				link.Activity = io.GetActivity((string)activityBox.SelectedItem);
			}
		}
	}
}
