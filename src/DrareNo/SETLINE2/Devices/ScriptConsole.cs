using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;

namespace DrareNo.SETLINE2.Devices
{
	public class ScriptConsole : InteractiveObject
	{
		public const string			OK_BUTTON					= "OK";
		public const string			CANCEL_BUTTON			= "Cancel";
		public const string			YES_BUTTON				= "Yes";
		public const string			NO_BUTTON					= "No";
		
		public const string			CAPTION_FOR_RUNNING = "Running";
		public const string			CAPTION_FOR_ERROR		= "Error";
		public const string			CAPTION_FOR_READY		= "Ready";
		
		#region Delegates
		public delegate void StringEventDelegate		(string s);
		public delegate void TimeEventDelegate			(uint ts);
		public delegate void DialogEventDelegate		(StringEventDelegate callback,
																					string instructions,
																					string picturePath,
																					string btn1,
																					string btn2,
																					string btn3,
																					string btn4,
																					string inputMask);
		public delegate void NoArgEventDelegate			();
		#endregion
		
		#region Events
		public event StringEventDelegate DebugAdded;
		public event StringEventDelegate CommentChanged;
		public event StringEventDelegate StatusChanged;
		public event StringEventDelegate ExceptionSet;
		public event TimeEventDelegate EtcUpdated;
		public event DialogEventDelegate DialogUpdated;
		public event NoArgEventDelegate DialogResetted;
		#endregion
		
		/// <summary>
		/// Shared by all ScriptConsole instances; as a Mutex it must be released by the same thread
		/// that took it in StartTransaction, or ReleaseMutex throws.
		/// </summary>
		private static readonly Mutex		dialogsMutex			= new Mutex();

		/// <summary>
		/// The console as the script view shows it: a script runs (ACTIVE), failed (ERROR) or
		/// the console is ready.
		/// </summary>
		public enum IOStateLevels { Ready, Running, Error }

		/// <summary>
		/// Hides the base State with a three-value view: ACTIVE maps to Running, ERROR to Error,
		/// and every other base level to Ready.
		/// </summary>
		public new IOStateLevels State
		{
			get
			{
				switch (base.State)
				{
					case global::DrareNo.SETLINE2.IOStateLevels.ACTIVE: return IOStateLevels.Running;
					case global::DrareNo.SETLINE2.IOStateLevels.ERROR: return IOStateLevels.Error;
					default: return IOStateLevels.Ready;
				}
			}
		}
		
		public ScriptConsole()
		{
		}

		protected override void Disconnect()
		{
		}
		
		protected override void Connect()
		{
		}
		
		public override string Manufacturer
		{
			get { return "Generic"; }
		}
		
		public override string ProductDesignation
		{
			get { return "Console"; }
		}
		
		public override ToolStripItem[] MenuItems
		{
			get { return null; }
		}

		/// <summary>
		/// Blocks until no other thread holds the console transaction; pair each call with
		/// CommitTransaction on the same thread.
		/// </summary>
		public override void StartTransaction()
		{
			dialogsMutex.WaitOne();
		}
		
		public override void CommitTransaction()
		{
			dialogsMutex.ReleaseMutex();
		}

		/// <summary>
		/// Created on the first GetActivities call and reused, so each returned list ends with the
		/// same activity instance after the base activities.
		/// </summary>
		private ScriptConsoleActivity consoleActivity = null;
		public override List<Activity> GetActivities()
		{
			List<Activity> activities = base.GetActivities();
			if(consoleActivity == null)
			{
				consoleActivity = new ScriptConsoleActivity(this);
			}
			activities.Add(consoleActivity);
			return activities;
		}

		/// <summary>
		/// Always reports success; the string is only forwarded as a comment.
		/// </summary>
		public bool SendString(string s)
		{
			SetComment(s);
			return true;
		}

		private string FormatString(string s)
		{
			if(s != null)
			{
				if(s.StartsWith("file://"))
				{
					string ss = s.Substring(7);
					s = "file://" + HttpUtility.UrlEncode(ss);
				}
			}
			
			return s;
		}
		
		public string Status
		{
			set { SetStatus(value); }
		}

		/// <summary>
		/// Setting a status also clears the comment, raising CommentChanged with null.
		/// </summary>
		public void SetStatus(string status)
		{
			OnStatusChanged(FormatString(status));
			Comment = null;
		}

		public string Comment
		{
			set { SetComment(value); }
		}

		public void SetComment(string comment)
		{
			OnCommentChanged(FormatString(comment));
		}

		private void OnCommentChanged(string comment)
		{
			if(CommentChanged != null)
				CommentChanged(comment);
		}	
		
		private void OnStatusChanged(string status)
		{
			if(StatusChanged != null)
				StatusChanged(status);
		}	
		
		public string Debug
		{
			set { SetDebug(value); }
		}

		public void SetDebug(string debug)
		{
			OnDebugAdded(FormatString(debug));
		}

		private void OnDebugAdded(string debug)
		{
			if(DebugAdded != null)
				DebugAdded(debug);
		}

		
		public string Exception
		{
			set { SetException(value); }
		}

		public void SetException(string error)
		{
			OnExceptionSet(FormatString(error));
		}

		private void OnExceptionSet(string error)
		{
			if(ExceptionSet != null)
				ExceptionSet(error);
		}
		
		/// <summary>
		/// Passed straight to EtcUpdated without formatting or storing.
		/// </summary>
		public uint EstimatedTimeToCompletion
		{
			set { OnEtcUpdated(value); }
		}

		private void OnEtcUpdated(uint ts)
		{
			if(EtcUpdated != null)
				EtcUpdated(ts);
		}
	

		public string Instruct(string instructions)
		{
			return Instruct(instructions, null);
		}
		
		/// <summary>
		/// OK and Cancel go in the first and fourth button slots; null is passed for the other
		/// slots and for the input mask.
		/// </summary>
		public string Instruct(string instructions, string picturePath)
		{
			return ShowDialog(instructions, picturePath, OK_BUTTON, null, null, CANCEL_BUTTON, null);
		}
		public string Notify(string instructions, string picturePath)
		{
			return ShowDialog(instructions, picturePath, OK_BUTTON, null, null, null, null);
		}
		
		public string AskInput(string instructions, string picturePath, string inputMask)
		{
			return ShowDialog(instructions, picturePath, null, null, null, CANCEL_BUTTON, inputMask);
		}
		
		/// <summary>
		/// Passes an empty input mask where the button dialogs pass null, and offers only a Cancel
		/// button.
		/// </summary>
		public string AskInput(string instructions, string picturePath)
		{
			return ShowDialog(instructions, picturePath, null, null, null, CANCEL_BUTTON, "");
		}
		
		public string AskInput(string instructions)
		{
			return ShowDialog(instructions, null, null, null, null, CANCEL_BUTTON, "");
		}
		
		public string AskYesNo(string instructions, string picturePath)
		{
			return ShowDialog(instructions, picturePath, YES_BUTTON, NO_BUTTON, null, CANCEL_BUTTON, null);
		}
		
		public string AskYesNo(string instructions)
		{
			return AskYesNo(instructions, null);
		}
		
		/// <summary>
		/// Guards displayResultString and dialogNotification, and is the monitor a blocked
		/// ShowDialog waits on.
		/// </summary>
		private readonly object		_dialog_result_lock_	= new object();
		private string						displayResultString		= null;
		private Notifier.Notification	dialogNotification			= null;

		
		/// <summary>
		/// Handed to subscribers as the dialog callback. Storing the result and pulsing wakes a
		/// ShowDialog waiting on the lock, or leaves the result for DialogResult after
		/// ShowDialogAsync.
		/// </summary>
		private void DisplayResult(string result)
		{
			lock(_dialog_result_lock_)
			{
				displayResultString = result;
				Monitor.Pulse(_dialog_result_lock_);
			}
		}
		
		private string TitleOfNotification
		{
			get { return "blah blah blah"; }
		}

		
		/// <summary>
		/// With no DialogUpdated subscriber it returns null at once. Otherwise it clears the
		/// previous result, registers a notification, raises the event and waits; Monitor.Wait
		/// releases the lock so DisplayResult can take it. A pulse only wakes a thread already
		/// waiting, so the callback has to run after the wait starts, as it does when called from
		/// another thread.
		/// </summary>
		public string ShowDialog(string instructions,
												string picturePath,
												string btn1,
												string btn2,
												string btn3,
												string btn4,
												string inputMask)
		{
			lock(_dialog_result_lock_)
			{
				displayResultString = null;
				if(DialogUpdated != null)
				{
					dialogNotification = new Notifier.Notification(TitleOfNotification, instructions);
					Notifier.Add(dialogNotification);
					DialogUpdated(new StringEventDelegate(DisplayResult),
												 instructions,
												 picturePath,
												 btn1,
												 btn2,
												 btn3,
												 btn4,
												 inputMask);
					
					Monitor.Wait(_dialog_result_lock_);
					// All-null arguments tell subscribers to take the dialog down before its
					// notification is removed.
					DialogUpdated(null,
											 null,
											 null,
											 null,
											 null,
											 null,
											 null,
											 null);
					Notifier.Remove(dialogNotification);
					dialogNotification = null;
					return displayResultString;		// returns null if no result at all...
				}
			}
			
			return null;
		}

		/// <summary>
		/// Same setup as ShowDialog but returns without waiting; the dialog stays up until
		/// HideDialog, and the answer arrives through DisplayResult into DialogResult.
		/// </summary>
		public void ShowDialogAsync(string instructions,
															 string picturePath,
															 string btn1,
															 string btn2,
															 string btn3,
															 string btn4,
															 string inputMask)
		{
			lock(_dialog_result_lock_)
			{
				displayResultString = null;
				if(DialogUpdated != null)
				{
					dialogNotification = new Notifier.Notification(TitleOfNotification, instructions);
					Notifier.Add(dialogNotification);
					DialogUpdated(new StringEventDelegate(DisplayResult),
												 instructions,
												 picturePath,
												 btn1,
												 btn2,
												 btn3,
												 btn4,
												 inputMask);
				}
			}
		}
		
		public string DialogResult
		{
			get {
				lock(_dialog_result_lock_)
				{
					return displayResultString;
				}
			}
		}
		
		/// <summary>
		/// Closes a dialog opened by ShowDialogAsync but leaves displayResultString as it is, so
		/// DialogResult still returns the last answer.
		/// </summary>
		public void HideDialog()
		{
			lock(_dialog_result_lock_)
			{
				if(DialogUpdated != null)
					DialogUpdated(null,
											 null,
											 null,
											 null,
											 null,
											 null,
											 null,
											 null);
				Notifier.Remove(dialogNotification);
				dialogNotification = null;
			}
		}

		/// <summary>
		/// Clears the stored result, so DialogResult reads null, and raises DialogResetted; the
		/// dialog and its notification are left as they are.
		/// </summary>
		public void ResetDialog()
		{
			lock(_dialog_result_lock_)
			{
				displayResultString = null;
				if(DialogResetted != null)
					DialogResetted();
			}
		}		
	}
}
