/*
 * An Activity that does nothing: it writes and reads no XML, shows an empty UserControl and has no
 * context. Any number of instances may exist, it is tied to no object, and it never objects to
 * closing, switching or having objects removed.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// A blank page, standing where no other activity is shown; nothing is saved.
	/// </summary>
	public class DummyActivity : Activity
	{
		public const string ACTIVITY_NAME = "dummy";
		private readonly UserControl dummyUI = new UserControl();

		protected override void WriteXML(string dstFile, StreamWriter output)
		{
		}

		protected override void ReadXML(string srcFile, XmlReader input)
		{
		}

		protected override string XmlTagName
		{
			get { return ACTIVITY_NAME; }
		}

		public override Control ActivityUI
		{
			get { return dummyUI; }
		}

		public override string BaseTitle
		{
			get { return "Dummy"; }
		}

		public override string ActivityContext
		{
			get { return null; }
		}

		public override bool MultipleInstancesAllowed
		{
			get { return true; }
		}

		public override bool TiedToAnObject
		{
			get { return false; }
		}

		public override bool IsActivitySafeToClose
		{
			get { return true; }
		}

		public override bool IsActivitySafeToSwitch
		{
			get { return true; }
		}

		/// <summary>
		/// Frees the empty control that ActivityUI hands out, which this activity owns.
		/// </summary>
		public override void Dispose()
		{
			dummyUI.Dispose();
		}

		/// <summary>
		/// Returns true whatever the objects and vetoable are, so a removal is never refused.
		/// </summary>
		public override bool RemoveFromActivity(object[] objects, bool vetoable)
		{
			return true;
		}
	}
}
