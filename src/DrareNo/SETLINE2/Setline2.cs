/*
 * Holds the single main window and the application title in static fields. Create sets both
 * fields, and a later call replaces both of them.
 */
using System.Windows.Forms;

namespace DrareNo.SETLINE2
{
	public static class Setline2
	{
		private static MainWindow appInstance;
		private static string appTitle;

		public static string AppTitle
		{
			get
			{
				return appTitle;
			}
		}

		public static MainWindow Create(string title)
		{
			return Create(title, new CommandLineArguments());
		}
		
		public static MainWindow Create(string title, CommandLineArguments args)
		{
			appTitle = title;
			appInstance = new MainWindow(args);
			return appInstance;
		}

		public static MainWindow MainWindow
		{
			get { return appInstance; }
		}
		
		/// <summary>
		///   The images to use in the property trees.
		/// </summary>
		public static ImageList DeviceImages
		{
			// This dereferences the stored window, so calling it before Create throws
			// NullReferenceException.
			get { return appInstance.DeviceImages; }
		}
	}
}
