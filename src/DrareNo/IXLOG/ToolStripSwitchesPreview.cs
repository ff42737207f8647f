/*
 * Shows one mark per relay that is currently counted in a status bar label. It rebuilds the whole
 * text whenever any relay state property reports an update.
 */
using System;
using System.Text;
using System.Windows.Forms;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// Status bar preview of an instrument's switches, its relay contacts: one mark per counted
	/// relay, filled while it is energised, following the live values.
	/// </summary>
	public class ToolStripSwitchesPreview : ToolStripStatusLabel
	{
		private readonly ZENRETIX_ModbusBasedDevice device;

		public ToolStripSwitchesPreview(ZENRETIX_ModbusBasedDevice device)
		{
			this.device = device;
			// Subscribes for every slot up to MaxAlarms, while ShowStates only shows AlarmsCount,
			// so a later count change is still covered. Dispose removes the same range.
			for (int i = 1; i <= device.MaxAlarms; i++)
			{
				device.Alarms[i].RelayStateProperty.PropertyUpdated += RelayState_PropertyUpdated;
			}
			ShowStates();
		}

		private void RelayState_PropertyUpdated(object sender, EventArgs e)
		{
			// Without an owning strip there is no UI thread to marshal to, so the text is set
			// directly.
			if (Owner != null && Owner.InvokeRequired)
			{
				Owner.BeginInvoke(new MethodInvoker(ShowStates));
			}
			else
			{
				ShowStates();
			}
		}

		private void ShowStates()
		{
			StringBuilder text = new StringBuilder();
			for (int i = 1; i <= device.AlarmsCount; i++)
			{
				// For example, two relays with only the first energised give "1 ■  2 □". TrimEnd
				// removes the final separator.
				text.AppendFormat("{0} {1}  ", i, device.Alarms[i].RelayStateProperty.Value ? "\u25A0" : "\u25A1");
			}
			Text = text.ToString().TrimEnd();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				for (int i = 1; i <= device.MaxAlarms; i++)
				{
					device.Alarms[i].RelayStateProperty.PropertyUpdated -= RelayState_PropertyUpdated;
				}
			}
			base.Dispose(disposing);
		}
	}
}
