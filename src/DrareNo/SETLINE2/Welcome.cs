/*
 * Reads the most recently used workspace list once when built and hands it to its UI; it saves and
 * loads nothing, and it never blocks closing, switching away, or removing objects.
 */
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	// ===============================================================================
	public class Welcome : Activity
	{
		public const string ACTIVITY_NAME = "welcome";
		readonly WelcomeUI welcomeUI;
		readonly string[] mostRecentlyUsedWorkspaces;

		public Welcome()
		{
			// Read only here, so workspaces used later appear only in a new instance.
			mostRecentlyUsedWorkspaces = MainWindow.ReadMostRecentlyUsedWorkspaces();
			welcomeUI = new WelcomeUI(this);
		}

		public string[] MostRecentlyUsedWorkspaces { get { return mostRecentlyUsedWorkspaces; } }
		protected override void WriteXML(string dstFile, StreamWriter output)
		{
		}
		protected override void ReadXML(string srcFile, XmlReader input)
		{
		}
		public override Control ActivityUI
		{
			get { return welcomeUI; }
		}
		public override string BaseTitle { get { return "Welcome"; } }
		protected override string XmlTagName { get { return ACTIVITY_NAME; } }
		/// <summary>
		/// Null, as this activity is tied to no object (see TiedToAnObject).
		/// </summary>
		public override string ActivityContext { get { return null; } }
		public override bool IsActivitySafeToClose { get { return true; } }
		public override bool IsActivitySafeToSwitch { get { return true; } }
		public override bool MultipleInstancesAllowed { get { return false; } }
		public override void Dispose()
		{
		}
		/// <summary>
		/// Returns true whatever is passed, so removal is never vetoed and nothing here is
		/// released.
		/// </summary>
		public override bool RemoveFromActivity(object[] objects, bool vetoable)
		{
			return true;
		}
		public override bool TiedToAnObject { get { return false; } }

	}
}
