using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Runs a job on a worker thread while a wait box shows. Execute returns once the job is done
	/// and throws what the job threw; meanwhile the calling (UI) thread keeps handling messages,
	/// so the job may Invoke onto it.
	/// </summary>
	public class PleaseWaitDialog : Form
	{
		private readonly ParameterizedThreadStart job;
		private readonly Form owner;
		private Exception failure = null;

		public PleaseWaitDialog(ParameterizedThreadStart job, string text, Form owner)
		{
			this.job = job;
			this.owner = owner;
			Text = Application.ProductName;
			ClientSize = new Size(300, 60);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
			ControlBox = ShowInTaskbar = false;
			Controls.Add(new Label() { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
		}

		public void Execute()
		{
			Execute(null);
		}

		public void Execute(object arg)
		{
			Shown += delegate
			{
				Thread worker = new Thread(delegate()
				{
					try
					{
						job(arg);
					}
					catch (Exception e)
					{
						failure = e;
					}
					finally
					{
						BeginInvoke(new MethodInvoker(Close));
					}
				});
				worker.IsBackground = true;
				worker.Start();
			};
			using (this)
			{
				ShowDialog(owner != null && owner.Visible ? owner : null);
			}
			if (failure != null)
			{
				throw failure;
			}
		}
	}
}
