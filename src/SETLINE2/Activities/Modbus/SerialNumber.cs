using System.Windows.Forms;

using DrareNo.SETLINE2;

namespace SETLINE2.Activities.Modbus
{
	/// <summary>
	/// Asks for a serial number: a year letter, a month letter and a rank, e.g. "HC1234". OK is
	/// allowed only for a serial of that form.
	/// </summary>
	public class SerialNumber : Form
	{
		private readonly TextBox serialBox = new TextBox();
		private readonly Button okButton;

		public SerialNumber()
		{
			ControlRows.Dialog(this, "Serial number", new System.Drawing.Size(380, 70));
			serialBox.Width = 120;
			okButton = ControlRows.Button("OK", delegate { DialogResult = DialogResult.OK; });
			okButton.Enabled = false;
			Button cancelButton = ControlRows.Button("Cancel", delegate { DialogResult = DialogResult.Cancel; });
			serialBox.TextChanged += delegate { okButton.Enabled = IsSerial(serialBox.Text); };
			Controls.Add(ControlRows.Build("Serial (year letter, month letter, rank):", serialBox, null, okButton, cancelButton));
			AcceptButton = okButton;
			CancelButton = cancelButton;
		}

		private static bool IsSerial(string s)
		{
			ushort rank;
			return s.Length > 2 && char.IsLetter(s[0]) && s[0] < 128 && char.IsLetter(s[1]) && s[1] < 128
				&& ushort.TryParse(s.Substring(2), out rank);
		}

		public string Serial
		{
			get { return serialBox.Text; }
		}

		/// <summary>
		/// The ASCII code of the year letter.
		/// </summary>
		public int Year
		{
			get { return Serial[0]; }
		}

		/// <summary>
		/// The ASCII code of the month letter.
		/// </summary>
		public int Month
		{
			get { return Serial[1]; }
		}

		public int Rank
		{
			get { return int.Parse(Serial.Substring(2)); }
		}
	}
}
