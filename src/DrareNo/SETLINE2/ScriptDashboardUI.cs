/*
 * Keeps one ScriptView per ScriptEditor in a scrolling flow panel. ScriptEditorAdded and
 * ScriptEditorRemoved come in pairs for each editor. The dictionary finds the view again so that
 * Wire can unhook exactly the handlers it hooked before the view is removed and disposed.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// The script dashboard: one ScriptView per open script editor, side by side, each following
	/// its editor (start, finish, title) and its console (state, status, comment, error,
	/// estimated time, dialogs).
	/// </summary>
	public class ScriptDashboardUI : UserControl
	{
		private readonly ScriptDashboard scriptDashboard;
		private readonly FlowLayoutPanel viewsPanel = new FlowLayoutPanel();
		/// <summary>
		/// Keyed by editor; a second add for the same editor overwrites the entry, so only the
		/// newest view can later be found and removed.
		/// </summary>
		private readonly Dictionary<ScriptEditor, ScriptView> views = new Dictionary<ScriptEditor, ScriptView>();

		public ScriptDashboardUI(ScriptDashboard sd)
		{
			scriptDashboard = sd;
			viewsPanel.Dock = DockStyle.Fill;
			viewsPanel.AutoScroll = true;
			Controls.Add(viewsPanel);
		}

		internal void ScriptEditorAdded(ScriptEditor se)
		{
			ScriptView sv = new ScriptView(scriptDashboard, se);
			views[se] = sv;
			viewsPanel.Controls.Add(sv);
			// The view marshals the events onto its thread, which takes its handle.
			sv.CreateControl();
			Wire(se, sv, true);
		}

		internal void ScriptEditorRemoved(ScriptEditor se)
		{
			ScriptView sv;
			// An editor that was never added, or was already removed, is ignored.
			if (views.TryGetValue(se, out sv))
			{
				// Handlers come off before disposal, so the editor and console stop calling into a
				// disposed view.
				Wire(se, sv, false);
				views.Remove(se);
				viewsPanel.Controls.Remove(sv);
				sv.Dispose();
			}
		}

		/// <summary>
		/// Both branches must list the same events and handlers; a handler added without its
		/// matching removal keeps a removed view subscribed.
		/// </summary>
		private static void Wire(ScriptEditor se, ScriptView sv, bool attach)
		{
			ScriptConsole c = se.Console;
			if (attach)
			{
				se.ScriptStarted += sv.ScriptEditorStarted;
				se.ScriptFinished += sv.ScriptEditorFinished;
				se.TitleChanged += sv.ActivityEventHandler;
				c.DialogUpdated += sv.ConsoleDisplayUpdated;
				c.EtcUpdated += sv.ConsoleEtcUpdated;
				c.CommentChanged += sv.ConsoleCommentChanged;
				c.ExceptionSet += sv.ConsoleErrorSet;
				c.StatusChanged += sv.ConsoleStatusChanged;
				c.DialogResetted += sv.ConsoleDialogResetted;
				c.StateProperty.PropertyUpdated += sv.ConsoleStateChanged;
			}
			else
			{
				se.ScriptStarted -= sv.ScriptEditorStarted;
				se.ScriptFinished -= sv.ScriptEditorFinished;
				se.TitleChanged -= sv.ActivityEventHandler;
				c.DialogUpdated -= sv.ConsoleDisplayUpdated;
				c.EtcUpdated -= sv.ConsoleEtcUpdated;
				c.CommentChanged -= sv.ConsoleCommentChanged;
				c.ExceptionSet -= sv.ConsoleErrorSet;
				c.StatusChanged -= sv.ConsoleStatusChanged;
				c.DialogResetted -= sv.ConsoleDialogResetted;
				c.StateProperty.PropertyUpdated -= sv.ConsoleStateChanged;
			}
		}

		internal void RequestFocus()
		{
			Focus();
		}
	}
}
