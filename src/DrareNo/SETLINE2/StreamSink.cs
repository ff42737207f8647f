using System;
using System.Xml;
using System.Threading;
using System.Windows.Forms;
using System.IO;

namespace DrareNo.SETLINE2
{ 
	// ===============================================================================
	public class StreamSink : Activity
	{
		public const string ACTIVITY_NAME = "stream_sink";

		readonly StreamSinkUI streamSinkUI;

		InteractiveStream stream = null;
		readonly Devices.ScriptConsole console;

		readonly Object _lock_ = new Object();
		Thread _sinkThread_ = null;
		bool _runThread_ = false;

		public StreamSink()
		{
			this.console = new Devices.ScriptConsole();
			this.streamSinkUI = new StreamSinkUI(this);
		}

		#region - - - - - - Activity implementation - - - - - -

		/// <summary>This activity works as in input sink.</summary>
		internal InteractiveStream Connection
		{
			get { return this.stream; }
			set { this.stream = value; }
		}

		/// <summary>The console used by this activity.</summary>
		internal Devices.ScriptConsole Console { get { return this.console; } }

		/// <summary>Force thread to abort, and wait until it has taken the stream offline.</summary>
		internal void Abort()
		{
			lock(_lock_)
			{ if(_sinkThread_ != null) if(_sinkThread_.IsAlive) { _sinkThread_.Abort(); _sinkThread_.Join(); } }
		}

		/// <summary>Start the sink thread and actually start reading and display received bytes.</summary>
		internal void Start()
		{
			lock(_lock_)
			{
				if(!_runThread_)
				{
					// The flag is set before the thread starts, so the first loop pass runs and a
					// repeated Start does nothing.
					_runThread_ = true;
					_sinkThread_ = new Thread(new ThreadStart(SinkThread));
					_sinkThread_.Name = XmlTagName;
					_sinkThread_.Start();
				}
			}
		}

		/// <summary>Stop the sink thread.</summary>
		internal void Stop()
		{
			lock(_lock_)
			{
				if(_runThread_)
				{
					_runThread_ = false;
					// Join waits for the read under way (ReadTimeout at most) and for the finally
					// block, so GoOffline has run before Stop returns. No Interrupt: it can't wake
					// a stream read, and left pending it was thrown by GoOffline's wait.
					_sinkThread_.Join();
				}
			}
		}
		#region - - - - - - Sink thread - - - - - -
		private void SinkThread()
		{
			// The GoXX functions are from InteractiveObject
			Guid current = Guid.Empty;

			OnSinkStarted();
			try
			{
				// If GoOnline throws, current stays Guid.Empty and that value still reaches
				// GoOffline.
				current = this.Connection.GoOnline();

				do
				{
					byte[] data = stream.RecvBytes();

					// Null or empty reads print nothing. The loop checks the flag only after each
					// read returns.
					if(data != null && data.Length > 0)
						console.Debug = "0x" + DrareNo.Toolkit.ToHexaString(data);
				}
				while(_runThread_);
			}
			catch(ThreadAbortException) {}
			catch(Exception e) { console.Exception = e.Message; }	// shown on the console
			// The flag is cleared however the thread ends, so a failed start can be started again.
			finally { _runThread_ = false; this.Connection.GoOffline(current); OnSinkStopped(); }
		}
		private void OnSinkStarted()
		{
			// BeginInvoke posts to the UI thread without blocking, so the sink thread never waits
			// on the UI.
			streamSinkUI.BeginInvoke((MethodInvoker)delegate
				{
					streamSinkUI.startStopCheckBox.Checked = true;
					streamSinkUI.startStopCheckBox.Enabled = true;
				}
			);
			console.Status = "Running.";
		}
		private void OnSinkStopped()
		{
			streamSinkUI.BeginInvoke((MethodInvoker)delegate
				{
					streamSinkUI.startStopCheckBox.Checked = false;
					streamSinkUI.startStopCheckBox.Enabled = true;
				}
			);
		}
		#endregion

		protected override void WriteXML(string dstFile, StreamWriter output) { }
		protected override void ReadXML(string srcFile, XmlReader input) { }
		protected override string XmlTagName { get { return ACTIVITY_NAME; } }

		public override Control ActivityUI { get { return streamSinkUI; } }

		public override string BaseTitle { get { return "Stream sink"; } }
		public override string ActivityContext { get { return Connection.DisplayName; } }
		public override bool MultipleInstancesAllowed { get { return true; } }
		public override bool TiedToAnObject { get { return true; } }
		public override bool IsActivitySafeToClose {
			// Closing is refused while the thread is alive. A stopped or never started sink may
			// close.
			get { lock(_lock_) { if(_sinkThread_ != null) if(_sinkThread_.IsAlive) return false; } return true; }
		}
		public override void Dispose()
		{
			Abort();
			this.Connection = null;
			this.streamSinkUI.Dispose();
		}

		public override bool IsActivitySafeToSwitch { get { return true; } }
		public override bool RemoveFromActivity(object[] objects, bool vetoable)
		{
			object obj;

			// When vetoable, removing the connected stream is refused. Otherwise the thread is
			// aborted and the connection dropped before agreeing.
			if(vetoable)
			{
				foreach(object o in objects)
				{
					obj = o;
					if(this.stream != null && obj == this.stream) return false;
				}
				return true;
			}
			else
			{
				foreach(object o in objects)
				{
					obj = o;
					if(this.stream != null && obj == this.stream)
					{
						Abort();
						this.Connection = null;
						break;
					}
				}
				return true;
			}
		}
		#endregion
	}
}
