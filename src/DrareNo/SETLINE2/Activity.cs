using System;
using System.IO;
using System.Security;
using System.Windows.Forms;
using System.Xml;

namespace DrareNo.SETLINE2 {

	/// <summary>
	/// One screen of the workbench (a tab). The workspace file keeps it as
	/// &lt;activity name="XmlTagName" title="InstanceTitle"&gt; around what WriteXML writes.
	/// </summary>
	public abstract class Activity : IDisposable {

		private string instanceTitle = null;

		/// <summary>
		/// Raised with the activity as sender when InstanceTitle changes.
		/// </summary>
		public event EventHandler TitleChanged;

		/// <summary>
		/// The title this instance shows; BaseTitle until it is given one.
		/// </summary>
		public string InstanceTitle {
			get { return instanceTitle ?? BaseTitle; }
			set {
				if (value != InstanceTitle) {
					instanceTitle = value;
					if (TitleChanged != null) {
						TitleChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Set by the activity when its content was edited, cleared by whoever saved it.
		/// </summary>
		public bool ActivityChanged { get; set; }

		protected abstract void WriteXML(string dstFile, StreamWriter output);
		protected abstract void ReadXML(string srcFile, XmlReader input);
		protected abstract string XmlTagName { get; }

		public abstract Control ActivityUI { get; }
		public abstract string BaseTitle { get; }
		public abstract string ActivityContext { get; }
		public abstract bool MultipleInstancesAllowed { get; }
		public abstract bool TiedToAnObject { get; }
		public abstract bool IsActivitySafeToClose { get; }
		public abstract bool IsActivitySafeToSwitch { get; }
		public abstract void Dispose();
		public abstract bool RemoveFromActivity(object[] objects, bool vetoable);

		/// <summary>
		/// Called once every activity and device of a workspace is loaded.
		/// </summary>
		public virtual void FinalizeXML() {
		}

		public void ActivityToXML(string dstFile, StreamWriter output) {
			output.WriteLine(string.Format("<activity name=\"{0}\" title=\"{1}\">", XmlTagName, SecurityElement.Escape(InstanceTitle)));
			WriteXML(dstFile, output);
			output.WriteLine("</activity>");
		}

		/// <summary>
		/// Takes a reader on the activity element not yet read (a subtree reader) and hands every
		/// element inside it to ReadXML.
		/// </summary>
		public void ActivityFromXML(string srcFile, XmlReader input) {
			input.MoveToContent();
			string title = input.GetAttribute("title");
			if (title != null) {
				InstanceTitle = title;
			}
			while (input.Read()) {
				if (input.NodeType == XmlNodeType.Element) {
					ReadXML(srcFile, input);
				}
			}
		}
	}
}
