using System.Collections.Generic;

namespace DrareNo.SETLINE2
{
	/// <summary>
	/// Keeps the notifications waiting for the operator (a script asking something) until they
	/// are answered.
	/// </summary>
	public static class Notifier
	{
		public class Notification
		{
			public Notification(string title, string text)
			{
				Title = title;
				Text = text;
			}

			public string Title { get; private set; }
			public string Text { get; private set; }
		}

		private static readonly List<Notification> notifications = new List<Notification>();

		public static void Add(Notification n)
		{
			lock (notifications)
				notifications.Add(n);
		}

		/// <summary>
		/// A notification not (or no longer) waiting, null included, changes nothing.
		/// </summary>
		public static void Remove(Notification n)
		{
			lock (notifications)
				notifications.Remove(n);
		}
	}
}
