using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Picks a stream among the InteractiveStream devices registered when it drops down; choosing
	/// one raises StreamSelected with it.
	/// </summary>
	public class StreamComboBox : ComboBox
	{
		private List<InteractiveObject> streams = new List<InteractiveObject>();

		internal event Action<InteractiveStream> StreamSelected;

		public StreamComboBox()
		{
			DropDownStyle = ComboBoxStyle.DropDownList;
			Width = 200;
		}

		protected override void OnDropDown(EventArgs e)
		{
			List(DeviceRegistry.FindDevicesOfType(typeof(InteractiveStream), false));
			base.OnDropDown(e);
		}

		/// <summary>
		/// Shows the given stream as chosen (null: none) and raises StreamSelected.
		/// </summary>
		internal void Choose(InteractiveStream stream)
		{
			List(stream == null ? new List<InteractiveObject>() : new List<InteractiveObject> { stream });
			if (stream == null)
				StreamSelected?.Invoke(null);
			else
				SelectedIndex = 0;
		}

		private void List(List<InteractiveObject> found)
		{
			streams = found;
			Items.Clear();
			foreach (InteractiveObject io in streams)
				Items.Add(io.DisplayName);
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			if (SelectedIndex >= 0 && SelectedIndex < streams.Count)
				StreamSelected?.Invoke((InteractiveStream) streams[SelectedIndex]);
		}
	}
}
