/*
 * A small dialog that holds an offset and a slope, each from 0 to 65535. Each Send button raises
 * its own event, and the handler reads Offset or Slope, so the dialog itself sends nothing. Close
 * ends it with OK, and Escape does the same through CancelButton.
 */
using System;
using System.Windows.Forms;

using DrareNo.SETLINE2;

namespace SETLINE2.Activities.Modbus
{
	/// <summary>
	/// Calibrates one analog output: the offset and the slope, each sent by its own button.
	/// </summary>
	public class AnalogOutputCalibration : Form
	{
		private readonly NumericUpDown offsetUpDown = ControlRows.Number(0, 65535, 0);
		private readonly NumericUpDown slopeUpDown = ControlRows.Number(0, 65535, 0);

		public event EventHandler OffsetButtonClicked;
		public event EventHandler SlopeButtonClicked;

		public AnalogOutputCalibration()
		{
			ControlRows.Dialog(this, "Analog output calibration", new System.Drawing.Size(280, 105));
			// Close sets OK rather than Cancel, so closing counts as finished.
			Button closeButton = ControlRows.Button("Close", delegate { DialogResult = DialogResult.OK; });
			Controls.Add(ControlRows.Build(
				"Offset:", offsetUpDown, ControlRows.Button("Send offset", delegate { OffsetButtonClicked?.Invoke(this, EventArgs.Empty); }), null,
				"Slope:", slopeUpDown, ControlRows.Button("Send slope", delegate { SlopeButtonClicked?.Invoke(this, EventArgs.Empty); }), null,
				closeButton));
			CancelButton = closeButton;
		}

		public int Offset
		{
			get { return (int) offsetUpDown.Value; }
		}

		public int Slope
		{
			get { return (int) slopeUpDown.Value; }
		}
	}
}
