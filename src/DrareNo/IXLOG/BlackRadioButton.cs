using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareNo.IXLOG
{
	/// <summary>
	/// A ribbon radio button styled as a BlackButton. A red frame marks a page whose editor holds
	/// an invalid value (AlarmState false), an orange corner a page worth another look
	/// (WarningState). Like BlackButton it can carry a companion button that shows and hides with
	/// it and sits right after it.
	/// </summary>
	public class BlackRadioButton : RadioButton
	{
		private bool valid = true;
		private bool warning = false;
		private BlackButton slaveButton = null;
		private bool clicking = false;
		private bool undoing = false;

		public BlackRadioButton()
		{
			BlackButton.ApplyStyling(this, Color.Black, BlackButton.Brighter(BlackButton.Brighter(Color.Black)), BlackButton.Brighter(Color.Black));
		}

		/// <summary>
		/// True when the values of the page behind the button are valid.
		/// </summary>
		public bool AlarmState
		{
			set { valid = value; Invalidate(); }
		}

		public bool WarningState
		{
			set { warning = value; Invalidate(); }
		}

		/// <summary>
		/// Mono toggles a radio button on a click even when AutoCheck is off; as on .NET, such a
		/// button changes only when its owner sets Checked, so that toggle is undone unseen.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			clicking = !AutoCheck;
			base.OnClick(e);
			clicking = false;
		}

		/// <summary>
		/// A checked button shows the pressed picture.
		/// </summary>
		protected override void OnCheckedChanged(EventArgs e)
		{
			if (undoing)
			{
				return;
			}
			if (clicking)
			{
				clicking = false;
				undoing = true;
				Checked = !Checked;
				undoing = false;
				return;
			}
			BackgroundImage = Checked ? global::TOOLKIT.ToolkitResources.BlackButton : global::TOOLKIT.ToolkitResources.BlackButtonUpsideDown;
			base.OnCheckedChanged(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!valid)
			{
				using (Pen pen = new Pen(Color.Red, 3))
				{
					e.Graphics.DrawRectangle(pen, 1, 1, Width - 3, Height - 3);
				}
			}
			if (warning)
			{
				e.Graphics.FillPolygon(Brushes.Orange, new Point[] { new Point(Width - 12, 0), new Point(Width, 0), new Point(Width, 12) });
			}
		}

		/// <summary>
		/// The companion follows this button's visibility; a companion may serve two buttons, the
		/// last one to show takes it. It takes the width of its picture (Mono lays a button out at
		/// its own size, and BlackButton.Enslave leaves it none).
		/// </summary>
		public void Enslave(BlackButton bb)
		{
			slaveButton = bb;
			Margin = new Padding(Margin.Left, Margin.Top, 0, Margin.Bottom);
			bb.Margin = new Padding(0, bb.Margin.Top, bb.Margin.Right, bb.Margin.Bottom);
			bb.AutoSize = true;
			VisibleChanged += delegate { FollowVisible(); };
			MouseEnter += delegate { slaveButton.OnMouseEnter(); };
			MouseLeave += delegate { slaveButton.OnMouseLeave(); };
			FollowVisible();
		}

		private void FollowVisible()
		{
			slaveButton.Visible = Visible;
			for (Control c = Parent; c != null && Visible; c = c.Parent)
			{
				if (c is Ribbon)
				{
					((Ribbon)c).MoveAfter(this, slaveButton);
				}
			}
		}
	}
}
