using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Net;
using System.Text.RegularExpressions;
using System.Drawing;

namespace DrareNo
{
	/// <summary>
	/// For entering valid IP addresses
	/// </summary>
	public class IpTextBox : TextBox
	{
		/// <summary>
		/// For entering valid IP addresses
		/// </summary>
		public IpTextBox()
			: base()
		{
			this.Text = DefaultIp;
			this.KeyPress += new KeyPressEventHandler(IpTextBox_KeyPress);
			this.KeyDown += new KeyEventHandler(IpTextBox_KeyDown);
			this.Validating += new CancelEventHandler(IpTextBox_Validating);
			this.Validated += new EventHandler(IpTextBox_Validated);
		}

		/// <summary>
		/// Default value in case of error
		/// </summary>
		public static readonly string DefaultIp = "0.0.0.0";
		private String lastValidIp = DefaultIp;
		private void IpTextBox_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Escape:
					// Escape reverts to the last text that passed validation.
					this.Text = lastValidIp;
					this.BackColor = Color.LightGreen;
					break;
				case Keys.Enter:
                    // Enter moves focus forward, which triggers validation.
                    Parent.SelectNextControl(this, true, true, false, true);
					break;
			}
		}
		/// <summary>
		/// This list will store patterns to be excluded
		/// Example: "0\.0\.0\.0"
		/// </summary>
		public readonly List<string> ExcludePatterns = new List<string>();

		private void IpTextBox_Validating(object sender, CancelEventArgs e)
		{
			try
			{
				String textToverify = Text; // it will not be the final text, it will be perhaps modified later
				IPAddress address = IPAddress.Parse(textToverify);
				foreach (string pattern in ExcludePatterns)
				{
					Regex myRegex = new Regex(pattern);
					// Any exclusion match is treated like a parse failure.
					if (myRegex.IsMatch(textToverify) || myRegex.IsMatch(address.ToString()))
					{
						throw new Exception(String.Format("\"{0}\" matches exclusion pattern \"{1}\"", textToverify, pattern));
					}
				}
			}
			catch
			{
				BackColor = Color.LightSalmon;
				// Cancelling keeps focus in the box until the text is valid or Escape restores it.
				e.Cancel = true;
			}
		}

		private void IpTextBox_Validated(object sender, EventArgs e)
		{
			IPAddress address = IPAddress.Parse(this.Text);
			BackColor = Color.LightGreen;
			// The text is replaced by the normalised form of the address parsed from it.
			this.Text = address.ToString();
			lastValidIp = this.Text;
		}

		private void IpTextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (Char.IsControl(e.KeyChar))
			{
				return;
			}
			if (Char.IsDigit(e.KeyChar))
			{
				return;
			}
			if (e.KeyChar == '.')
			{
				return;
			}
			// Only digits, dots and control keys can be typed; pasted text is not filtered here.
			e.Handled = true;
		}
	}
}
