using System.Collections.Generic;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// What a script implements (its class is found by this interface's name). The editor calls
	/// Initialize, then Run, then CleanUp, the last one also after a failure.
	/// </summary>
	public interface ScriptInterface
	{
		string Version();
		void Initialize(IOList ioList, string title, string dir);
		void Run(IOList ioList);
		void CleanUp(IOList ioList, bool success);
	}

	/// <summary>
	/// The devices a script runs against, found by their alias.
	/// </summary>
	public class IOList
	{
		private readonly List<InteractiveObject> devices;

		public IOList(List<InteractiveObject> devices)
		{
			this.devices = new List<InteractiveObject>(devices);
		}

		/// <summary>
		/// The first device with that alias, or null.
		/// </summary>
		public InteractiveObject get(string alias)
		{
			return devices.Find(io => io.Alias == alias);
		}
	}
}
