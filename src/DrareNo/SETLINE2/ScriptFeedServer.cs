using System.Threading;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// The one server live-feed clients connect to. It listens on the port kept in the registry
	/// value "script_feed_port"; without one (or 0) the system picks a free port, which Port then
	/// gives.
	/// </summary>
	public class ScriptFeedServer : TcpServer
	{
		public const string PORT_KEY = "script_feed_port";
		private static ScriptFeedServer instance = null;
		private static readonly object _instance_lock_ = new object();

		private ScriptFeedServer()
		{
			DisplayName = "Script feed server";
			int port;
			int.TryParse(RegistryToolkit.ReadValue(PORT_KEY) as string, out port);
			ServerPortProperty.Update(port);
		}

		public static ScriptFeedServer GetInstance()
		{
			lock (_instance_lock_)
			{
				if (instance == null)
				{
					instance = new ScriptFeedServer();
				}
				return instance;
			}
		}

		/// <summary>
		/// Waits for the next client. While the server can't listen (the port is taken), a
		/// connection fails or the wait is interrupted, it tries again a second later: it never
		/// throws.
		/// </summary>
		public override TcpClient Accept()
		{
			while (true)
			{
				try
				{
					lock (_instance_lock_)
					{
						if (!Online)
						{
							Online = true;
						}
					}
					return base.Accept();
				}
				catch
				{
					// An editor going away interrupts its feed thread: that thread waits here
					// for a client again.
					try
					{
						Thread.Sleep(1000);
					}
					catch (ThreadInterruptedException)
					{
					}
				}
			}
		}
	}
}
