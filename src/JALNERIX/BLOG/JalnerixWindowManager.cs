/*
 * Gives the shared window manager the BLOG-CUB branding: title, registry key, icons, banner and
 * background image, and creates the JALNERIX welcome screen bound to the manager's main window.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using DrareNo.SETLINE2;
using DrareNo;
using DrareNo.IXLOG;

namespace JALNERIX.BLOG
{
    public class JalnerixWindowManager : AbstractWindowManager
    {
        public override String WindowTitle
        {
            get { return "BLOG-CUB"; }
        }

        public override String RegistryKey
        {
            get { return "BLOGforBAMOconfig"; }
        }

        public override Icon WindowIcon
        {
            get { return Properties.Resources.app; }
        }

        public override string PathToFileIcon
        {
            get
            {
                // Built from the executable's folder rather than the current directory, so for an
                // executable in folder D the result is D\Resources\file.ico.
                String path = Application.ExecutablePath;
                String dir = Path.GetDirectoryName(path);
                String file = "Resources\\file.ico";
                return Path.Combine(dir, file);
            }
        }

        public override Image ApplicationBanner
        {
            get { return Properties.Resources.banner_BLOG; }
        }

        public override DrareNo.IXLOG.Welcome CreateWelcomeActivity(Ribbon ribbon, object initializer)
        {
            // Passes the manager's MainWindow so the welcome screen works on that same window.
            return new JalnerixWelcome(base.MainWindow, ribbon, initializer);
        }

        public override Image WindowBackground
        {
            get { return Properties.Resources.interface_BLOG; }
        }
    }
}
