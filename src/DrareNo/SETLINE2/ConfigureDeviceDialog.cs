using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// A device's configuration panels, one tab each under the program's banner, filled from
	/// the device (Populate); OK and Apply write them back (Validate). Panels the dialog was
	/// given one by one stay their owner's when it closes; the others go with it.
	/// </summary>
	public class ConfigureDeviceDialog : Form
	{
		/// <summary>
		/// The picture shown above the panels (none while null).
		/// </summary>
		public static Image Banner { get; set; }

		private readonly InteractiveObject device;
		private readonly List<ConfigurationPanel> panels;
		private readonly TabControl tabs = new TabControl();
		private bool keepPanels = false;
		private bool isClosing = false;

		public ConfigureDeviceDialog(InteractiveObject io)
			: this(io, io.GetConfigurationPanels(), io.DisplayName)
		{
		}

		public ConfigureDeviceDialog(InteractiveObject io, ConfigurationPanel panel)
			: this(io, new List<ConfigurationPanel>() { panel }, io.DisplayName)
		{
			keepPanels = true;
		}

		public ConfigureDeviceDialog(InteractiveObject io, List<ConfigurationPanel> panels, string title)
		{
			device = io;
			this.panels = panels;
			Text = title;
			ClientSize = new Size(480, 400);
			StartPosition = FormStartPosition.CenterParent;

			tabs.Dock = DockStyle.Fill;
			foreach (ConfigurationPanel cp in panels)
			{
				TabPage page = new TabPage(cp.InternalTitle);
				cp.Dock = DockStyle.Fill;
				page.Controls.Add(cp);
				tabs.TabPages.Add(page);
				cp.Populate(io);
			}
			Controls.Add(tabs);

			FlowLayoutPanel buttons = new FlowLayoutPanel() { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			Button apply = new Button() { Text = "Apply" };
			apply.Click += delegate { Apply(); };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel };
			cancel.Click += delegate { Close(); };
			Button ok = new Button() { Text = "OK" };
			ok.Click += delegate
			{
				if (Apply())
				{
					DialogResult = DialogResult.OK;
					Close();
				}
			};
			buttons.Controls.AddRange(new Control[] { apply, cancel, ok });
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;

			if (Banner != null)
			{
				PictureBox banner = new PictureBox() { Image = Banner, Dock = DockStyle.Top, Height = Banner.Height, SizeMode = PictureBoxSizeMode.StretchImage };
				Controls.Add(banner);
			}
		}

		/// <summary>
		/// True from the moment the dialog starts closing.
		/// </summary>
		public bool IsClosing
		{
			get { return isClosing; }
		}

		/// <summary>
		/// Writes every panel to the device; a panel that refuses (throws) is shown with its
		/// message and the dialog stays open.
		/// </summary>
		private bool Apply()
		{
			foreach (ConfigurationPanel cp in panels)
			{
				try
				{
					cp.Validate(device);
				}
				catch (Exception e)
				{
					tabs.SelectedTab = (TabPage)cp.Parent;
					MessageBox.Show(this, e.Message, cp.InternalTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			return true;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			isClosing = true;
			base.OnFormClosing(e);
			isClosing = !e.Cancel;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && keepPanels)
			{
				foreach (ConfigurationPanel cp in panels)
				{
					if (cp.Parent != null)
					{
						cp.Parent.Controls.Remove(cp);
					}
				}
			}
			base.Dispose(disposing);
		}
	}
}
