using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using TRANSLATIONS;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// Simulation of the instrument's inputs: per counted input, its simulation switch and the
	/// simulated value (Apply writes the valid edits, which go to the instrument), beside the value
	/// it shows now, refreshed twice a second while the welcome page polls the live values.
	/// </summary>
	public class SimulationValueDialog : Form
	{
		private readonly List<ZENRETIX_PropertyRow> rows = new List<ZENRETIX_PropertyRow>();
		private readonly Timer timer = new Timer();

		public SimulationValueDialog(Form owner, ZENRETIX_ModbusBasedDevice device)
		{
			Owner = owner;
			Text = Trad.GetString(device.SimulationIsPilotage ? "ZENRETIX_PILOTAGE" : "ZENRETIX_SIMULATION");
			List<object> items = new List<object>();
			for (int i = 1; i <= device.AnalogInputsCount; i++)
			{
				ZENRETIX_Input input = device.AnalogInputs[i];
				Label live = new Label();
				live.AutoSize = true;
				live.Margin = new Padding(3, 8, 0, 0);
				items.AddRange(new object[] { input.DisplayName, Row(input.SimulationEnabledProperty), Row(input.SimulatedValueProperty), live, null });
				timer.Tick += delegate { live.Text = string.Format("{0} {1}", input.FormattedValueProperty.Value, input.DisplayUnitString); };
			}
			Button apply = ControlRows.Button(Trad.GetString("APP_WRITE"), delegate { rows.ForEach(r => r.Store()); });
			Button close = ControlRows.Button("Close", Close);
			items.Add(apply);
			items.Add(close);
			FlowLayoutPanel panel = ControlRows.Build(items.ToArray());
			Controls.Add(panel);
			CancelButton = close;
			// Sized from the rows at a set width: a form sizing itself to a panel docked in it shrinks to nothing under Mono.
			ControlRows.Dialog(this, Text, new Size(480, panel.GetPreferredSize(new Size(480, 0)).Height));
			timer.Interval = 500;
			timer.Start();
			FormClosed += delegate { timer.Dispose(); };
		}

		private Control Row(InteractiveProperty property)
		{
			ZENRETIX_PropertyRow row = new ZENRETIX_PropertyRow(property);
			row.Load();
			rows.Add(row);
			return row.Control;
		}
	}
}
