using System;
using System.Collections.Generic;

namespace DrareNo.SETLINE2 {

	/// <summary>
	/// A choice among Items. Value is the chosen item's text (null when nothing is chosen, Index
	/// -1). A text given to Update or Write is an item, or else the item's index: an index out
	/// of range, -1 included, throws IndexOutOfRangeException there, while Update(int) and
	/// Write(int) accept -1 for "no selection".
	/// </summary>
	public class InteractiveList : InteractiveString {

		private readonly IList<string> items;

		public InteractiveList(InteractiveObject io, string name, bool readOnly, IList<string> items, int defaultIndex)
			: base(io, name, readOnly, null) {
			this.items = items;
			DefaultIndex = defaultIndex;
			Reset();
		}

		public virtual IList<string> Items {
			get { return items; }
		}

		public int Index {
			get { return Value == null ? -1 : Items.IndexOf(Value); }
		}

		public int DefaultIndex {
			get { return DefaultValue == null ? -1 : Items.IndexOf(DefaultValue); }
			set { DefaultValue = ItemAt(value); }
		}

		public override void Update(string s) {
			base.Update(ItemOf(s));
		}

		public override void Write(string s) {
			base.Write(ItemOf(s));
		}

		public void Update(int index) {
			base.Update(ItemAt(index));
		}

		public void Write(int index) {
			base.Write(ItemAt(index));
		}

		private string ItemAt(int index) {
			return index == -1 ? null : Items[index];
		}

		private string ItemOf(string s) {
			if (s == null || Items.Contains(s)) {
				return s;
			}
			int index = int.Parse(s);
			if (index < 0 || index >= Items.Count) {
				throw new IndexOutOfRangeException();
			}
			return Items[index];
		}

		/// <summary>
		/// The names of the device's pictures (InteractiveObject.PictureNames), read when asked
		/// for, since the device is still being built when this list is.
		/// </summary>
		public class PictureList : InteractiveList {
			public PictureList(InteractiveObject io, string name)
				: base(io, name, true, null, -1) {
			}

			public override IList<string> Items {
				get { return Device.PictureNames; }
			}
		}
	}
}
