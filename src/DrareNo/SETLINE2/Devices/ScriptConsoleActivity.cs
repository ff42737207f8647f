/*
 * Wraps a ScriptConsole in an Activity that other code can show. Its UI control is built once, on
 * first request, and is then reused. It reports a fixed title and fixed flags, and it saves and
 * restores no XML state of its own.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using DrareNo;
using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2.Devices
{
	public class ScriptConsoleActivity : Activity
	{
		public static readonly string ACTIVITY_TITLE = "script_console";
		/// <summary>
		/// The console passed to the constructor, handed to the UI control when that control is
		/// first built.
		/// </summary>
		private readonly ScriptConsole console;
		
		/// <summary>
		/// Stays null until ActivityUI is first read; every later read returns the same control.
		/// </summary>
		private ScriptConsoleActivityUI consoleUI = null;
		
		public ScriptConsoleActivity (ScriptConsole console)
		{
			this.console = console;
		}

		/// <summary>
		/// Writes nothing, and ReadXML reads nothing, so this activity keeps no saved settings of
		/// its own.
		/// </summary>
		protected override void WriteXML (string dstFile, StreamWriter output)
		{
		}
		
		protected override void ReadXML (string srcFile, XmlReader input)
		{
		}

		protected override string XmlTagName {
			get {
				return ACTIVITY_TITLE;
			}
		}
		
		public override Control ActivityUI {
			get {
				if (consoleUI == null) 
				{
					consoleUI = new ScriptConsoleActivityUI(console);
				}
				return consoleUI;
			}
		}
		
		public override string BaseTitle {
			get {
				return ACTIVITY_TITLE;
			}
		}
		
		public override string ActivityContext {
			get{
				return null;
			}
		}
		
		public override bool MultipleInstancesAllowed {
			get {
				return false;
			}
		}
		
		public override bool TiedToAnObject {
			get {
				return true;
			}
		}
		
		public override bool IsActivitySafeToClose {
			get {
				return true;
			}
		}
		
		public override void Dispose ()
		{
		}
		
		public override bool IsActivitySafeToSwitch {
			get {
				return true;
			}
		}

		/// <summary>
		/// Always agrees to the removal and keeps nothing to clean up, whatever objects are given.
		/// </summary>
		public override bool RemoveFromActivity (System.Object[] objects, bool vetoable)
		{
			return true;
		}
	}
}
