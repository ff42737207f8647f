/*
 * Starts the application: it names the UI thread, sets up branding and crash-report details,
 * builds the main window through the JALNERIX window manager and runs the message loop, showing a
 * crash report for any exception that escapes the try block.
 */
using System;
using System.Windows.Forms;

using Jalnerix.BLOG.Devices;
using JALNERIX.BLOG.Properties;
using DrareNo.SETLINE2;
using DrareNo;
using DrareNo.IXLOG;

namespace JALNERIX.BLOG
{
    static class Program
    {
        /// <summary>
        /// Set once in Main from CreateWindow's result and null before that.
        /// </summary>
        internal static MainWindow mainWindow;

        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                System.Threading.Thread.CurrentThread.Name = "BLOG-CUB";
                BrandManager.Override(Branding.ResourceManager);
                CrashReport.DllImport("FTD2XX.dll");
                CrashReport.DllImport("libusb0.dll");
                CrashReport.Title = "BLOG-CUB Crash report";
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                string fileToOpen = null;
                // Only args[0] is used, as a file to open; with no arguments null reaches
                // CreateWindow, and extra arguments are ignored.
                if (args.Length >= 1)
                {
                    fileToOpen = args[0];
                }

                AbstractWindowManager winManager = new JalnerixWindowManager();
                mainWindow = winManager.CreateWindow(fileToOpen);
                Application.Run(mainWindow);
            }
            catch (Exception e)
            {
                // The report is disposed once its dialog closes, and Main then returns.
                using (CrashReport rapport = new CrashReport(e))
                {
                    rapport.ShowDialog();
                }
            }
        }
    }
}
