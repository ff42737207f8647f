using System;
using System.Windows.Forms;
using System.Drawing;

namespace DrareNo.IXLOG
{
    /// <summary>
    /// This class is used to provide specific information regarding a specific
    /// application, in order to simplify the creation of specific windows afterward.
    /// </summary>
    [Serializable]
    public abstract class AbstractWindowManager
    {
        /// <summary>
        /// The background color of the ribbon when ixl4 is offline.
        /// </summary>
        public static readonly Color MainRibbonOfflineColor = Color.FromArgb(175,170,170);

        /// <summary>
        /// The background color of the side ribbon when ixl4 is offline
        /// </summary>
        public static readonly Color SubRibbonOfflineColor  = Color.DodgerBlue;

        /// <summary>
        /// These stay null until CreateWindow(object, CommandLineArguments) has run, so MainWindow
        /// and WelcomeActivity return null before that.
        /// </summary>
        private SETLINE2.MainWindow mainWindow   = null;
        private Welcome             welcomeActivity = null;
        private Language            languageActivity = null;

        /// <summary>
        /// The window title
        /// </summary>
        public abstract string         WindowTitle      { get; }
        
        /// <summary>
        /// The registry key
        /// </summary>
        public abstract string         RegistryKey      { get; }

        /// <summary>
        /// The icon used for the title bar and the taskbar icon.
        /// </summary>
        public abstract Icon           WindowIcon       { get; }

        /// <summary>
        /// The image displayed to the user.
        /// </summary>
        public abstract Image          ApplicationBanner { get; }

        /// <summary>
        /// Create the welcome activity.
        /// </summary>
        /// <param name="ribbon">The ixlog ribbon to use</param>
        /// <param name="initializer">The initializer object, possibly a device.</param>
        public abstract Welcome        CreateWelcomeActivity(Ribbon ribbon, object initializer);
        
        /// <summary>
        /// The window background to be used
        /// </summary>
        public abstract Image WindowBackground
        {
            get;
        }

        /// <summary>
        /// The default path to the icon
        /// </summary>
        public virtual string  PathToFileIcon
        {
            get { return Application.ExecutablePath; }
        }

        /// <summary>
        /// The default command line arguments.
        /// </summary>
        /// <returns>By default, we don't want WORKSPACE to be created, ixlog scripts tend to use GETCFG INSTALL_DIR to guess DATA_DIR</returns>
        public SETLINE2.CommandLineArguments CreateArguments()
        {
            return new SETLINE2.CommandLineArguments() { HasWorkspace = false };
        }

        /// <summary>
        /// Create the main window.
        /// </summary>
        /// <param name="initializer">Often, a device. Can be null.</param>
        /// <returns>The created window.</returns>
        public SETLINE2.MainWindow CreateWindow(object initializer)
        {
            // This call must come first because it assigns welcomeActivity. Only this overload
            // creates the default configs; calling the two-argument overload directly skips them.
            SETLINE2.MainWindow wnd = CreateWindow(initializer, CreateArguments());
            welcomeActivity.CreateDefaultConfigs(WindowTitle);
            return wnd;
        }

        /// <summary>
        /// Create the main window.
        /// </summary>
        /// <param name="initializer">Often, a device. Can be null.</param>
        /// <param name="args">The command line args used for the window creation.</param>
        /// <returns>The created window.</returns>
        public SETLINE2.MainWindow CreateWindow(object initializer, SETLINE2.CommandLineArguments args)
        {
            // Each call replaces the stored window and activities, so only the most recent ones
            // are kept.
            mainWindow             = SETLINE2.Setline2.Create(WindowTitle, args);
            mainWindow.ActivityTabsVisible = false;
            mainWindow.SystemMenuVisible   = false;
            mainWindow.Icon        = WindowIcon;
            // Banner is static on ConfigureDeviceDialog, so the last manager to create a window
            // sets it for every dialog.
            SETLINE2.ConfigureDeviceDialog.Banner = ApplicationBanner;

            // The ribbon starts in the offline color. It is added before the welcome activity is
            // created, because that activity receives it.
            Ribbon      ribbon        = new Ribbon();
            ribbon.Height      = 50;
            ribbon.Dock        = DockStyle.Top;
            ribbon.BackColor   = MainRibbonOfflineColor;
            mainWindow.Controls.Add(ribbon);

            mainWindow.Size        = new Size(750, 550);
            mainWindow.WindowState = FormWindowState.Normal;

            welcomeActivity = CreateWelcomeActivity(ribbon, initializer);
            // Language needs the welcome activity, so it is built second. Its last argument is
            // true only when no initializer was given.
            languageActivity = new Language(welcomeActivity, WindowBackground, initializer == null);

            mainWindow.AddActivity(welcomeActivity);
            mainWindow.AddActivity(languageActivity);

            return mainWindow;
        }


        /// <summary>
        /// Gets the created win32 window.
        /// </summary>
        public SETLINE2.MainWindow MainWindow
        {
            get { return mainWindow; }
        }

        /// <summary>
        /// Gets the welcome activity created by this window manager.
        /// </summary>
        public Welcome WelcomeActivity
        {
            get { return welcomeActivity; }
        }
    }
}
