/*
 * Parses the command line into a CommandLineArguments and builds the main window through
 * Setline2.Create. It then adds the script dashboard and a Welcome activity before running the
 * message loop on an STA thread.
 */
using System;
using System.IO;
using System.Windows.Forms;

using DrareNo.SETLINE2;

namespace SETLINE2
{
    static class Program
    {
        /// <summary>
        /// SETLINE2 [workspace.xml|workspace.jmw] [-culture xx]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            CommandLineArguments cla = new CommandLineArguments();
            for (int i = 0; i < args.Length; i++)
            {
                // Only "-culture" followed by a value sets the culture. Any other argument,
                // including a "-culture" left last, is taken as the workspace path, so the last
                // such argument wins.
                if (args[i] == "-culture" && i + 1 < args.Length)
                    cla.Culture = args[++i];
                else
                    cla.Workspace = Path.GetFullPath(args[i]);
            }

            MainWindow mainWindow = Setline2.Create("SETLINE2", cla);
            mainWindow.CreateScriptDashboard();
            mainWindow.AddActivity(new Welcome());
            Application.Run(mainWindow);
        }
    }
}
