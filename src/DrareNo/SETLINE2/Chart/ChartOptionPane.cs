using System;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Chart
{
	public class ChartOptionPane : UserControl
	{
		public event EventHandler SynchronizedChanged;
		private bool synchronized = true;

		public ChartOptionPane ()
		{
		}
		protected void SetSynchronized (bool b)
		{
			if (synchronized != b) {
				synchronized = b;
				OnSynchronizedChanged ();
			}
		}
		/// <summary>
		/// Fires an event to indicate that the value of <see cref="Synchronized"/> has been changed.
		/// </summary>
		protected virtual void OnSynchronizedChanged ()
		{
			if (SynchronizedChanged != null)
				SynchronizedChanged (this, EventArgs.Empty);
		}
		/// <summary>
		/// Gets a value indicating if this option pane is synchronized with the chart
		/// it is viewing. The actual appearance of the chart and the values displayed in
		/// this option pane are synchronized only after the <see cref="Apply"/> function is
		/// called. After that this property returns <c>True</c>. It returns <c>False</c> after the user
		/// changes the values in the controls that can be changed in this Option Pane.
		/// </summary>
		public virtual bool Synchronized {
			get { return synchronized; }
		}
		/// <summary>
		/// Applies the editing done to the controls to the chart being viewed.
		/// </summary>
		public void Apply ()
		{
			this.Cursor = Cursors.WaitCursor;
			try {
				// Cleared directly, without an event, so that SetSynchronized(true) below always
				// sees a change and raises SynchronizedChanged, even if the pane was already
				// synchronized.
				synchronized = false;
				DoApply ();
				// Skipped if DoApply throws; the pane is then left unsynchronized.
				SetSynchronized (true);
			} finally {
				// Restored in finally so an exception from DoApply does not leave the wait cursor
				// showing.
				this.Cursor = Cursors.Default;
			}
		}
		protected virtual void DoApply ()
		{
		}
		/// <summary>
		/// It discards any editing done by the user and makes the option pane display
		/// the current state of the chart.
		/// </summary>
		public void Restore ()
		{
			// Same reset as in Apply so that Restore always raises SynchronizedChanged.
			synchronized = false;
			DoRestore ();
			SetSynchronized (true);
		}
		protected virtual void DoRestore ()
		{
		}
		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			// Drops all handlers so subscribers are not kept reachable through a disposed pane.
			SynchronizedChanged = null;
		}
	}
}
