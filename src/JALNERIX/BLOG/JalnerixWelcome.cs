/*
 * Supplies the JALNERIX-specific answers to the shared welcome screen: which connection and device
 * types it offers, the auto-detect helper, the model chooser, ribbon colours, the file extension
 * and which configuration panels each device type shows. The three static arrays are built once
 * and returned by the matching overrides, so every instance shares them. The welcome text and FAQ
 * are picked from the UI thread's culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using DrareNo.SETLINE2;
using DrareNo.SETLINE2.Devices;
using DrareNo.IXLOG;
using DrareNo;

using Jalnerix.BLOG.Devices;

namespace JALNERIX.BLOG
{
    public class JalnerixWelcome : DrareNo.IXLOG.Welcome
    {
        /// <summary>
        /// Returned as-is by SupportedConnectionTypes, so a change here changes what every instance
        /// offers.
        /// </summary>
        static private readonly Type[] ConnectionTypes = {
            typeof (JALNERIX_ICCUB_Usb),
            typeof (JALNERIX_CUBIX_Usb),
            typeof (SerialPort),
            typeof (TcpClient)
        };

        static private readonly Type[] DeviceTypes = {
            typeof (JALNERIX_CUB233_200),
            typeof (JALNERIX_TOP_281P),
            typeof (JALNERIX_CUBIX)
        };

        /// <summary>
        /// A single helper instance is created for the type and reused by every welcome screen.
        /// </summary>
        static private readonly AutoDetectHelper[] Helpers = {
            new JALNERIX_AutoDetect()
        };

        /// <summary>
        /// Passes the BLOG banner to the base along with the window, ribbon and initializer, which
        /// go through unchanged.
        /// </summary>
        public JalnerixWelcome(MainWindow mainWindow, Ribbon ribbon, Object initializer)
            : base(mainWindow, ribbon, Properties.Resources.banner_BLOG, initializer)
        {
        }

        #region Abstract methods implementation
        protected override Type[] SupportedConnectionTypes
        {
            get { return ConnectionTypes; }
        }

        protected override Type[] SupportedDeviceTypes
        {
            get { return DeviceTypes; }
        }

        protected override AutoDetectHelper[] AutoDetectHelpers
        {
            get { return Helpers; }
        }

        protected override String DeviceName
        {
            get { return "CUBXXX"; }
        }

        protected override String CableName
        {
            get { return "CUB233"; }
        }

        /// <summary>
        /// A new chooser on each call, so no earlier selection carries over.
        /// </summary>
        protected override ModelChooser CreateModelChooser()
        {
            return new JalnerixModelChooser();
        }

        public override System.Drawing.Color MainRibbonOfflineColor
        {
            // The offline colours come from the shared window manager. The online colours come
            // from the JALNERIX constants, so the ribbon changes colour when a device is
            // connected.
            get { return AbstractWindowManager.MainRibbonOfflineColor; }
        }

        public override System.Drawing.Color SubRibbonOfflineColor
        {
            get { return AbstractWindowManager.SubRibbonOfflineColor; }
        }

        public override System.Drawing.Color MainRibbonOnlineColor
        {
            get { return JALNERIX_Const.PrimaryColor; }
        }

        public override System.Drawing.Color SubRibbonOnlineColor
        {
            get { return JALNERIX_Const.SecondaryColor; }
        }
        #endregion Abstract methods implementation

        /// <summary>
        /// Create devices configuration panels
        /// </summary>
        /// <returns>A generic list of configuration panels</returns>
        protected override List<ConfigurationPanel> GetMiscPanels()
        {
            // Panels are added per concrete device type in display order; a device of any other
            // type, or a null Device, gets an empty list.
            List<ConfigurationPanel> panels = new List<ConfigurationPanel>();

            if (Device is JALNERIX_CUB233_200)
            {
                panels.Add(Device.GetConfigurationPanel(ZENRETIX_MiscPanel.TITLE));
                panels.Add(Device.GetConfigurationPanel(UlcosHmiPanel.TITLE));
            }
            else if (Device is JALNERIX_CUBIX)
            {
                // CUBIX gets five panels, while the other two models each get only the misc and
                // HMI panels.
                panels.Add(Device.GetConfigurationPanel(ZENRETIX_MiscPanel.TITLE));
                panels.Add(Device.GetConfigurationPanel(ZENRETIX_ModbusPanel.TITLE));
                panels.Add(Device.GetConfigurationPanel(ZENRETIX_RemappingPanel.TITLE));
                panels.Add(Device.GetConfigurationPanel(XalisHmiPanel.TITLE));
                panels.Add(Device.GetConfigurationPanel(ZENRETIX_CommentPanel.TITLE));
            }
            else if (Device is JALNERIX_TOP_281P)
            {
                panels.Add(Device.GetConfigurationPanel(ZENRETIX_MiscPanel.TITLE));
                panels.Add(Device.GetConfigurationPanel(UlcosHmiPanel.TITLE));
            }

            return panels;
        }

        public override string LoadSaveFileExtension
        {
            // Returned without a leading dot.
            get { return "blo"; }
        }

        #region Welcome screen and FAQ

        private void OpenPdf(String filename)
        {
            // With the executable in folder D, the file opened is D\Documentation\<filename>.
            String path = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            String doc = Path.Combine(path, "Documentation");
            String file = Path.Combine(doc, filename);
            SystemToolkit.OpenPdf(file);
        }

        public override byte[] APropos
        {
            get
            {
                // Only the two-letter language is compared, so fr-CA reads welcome_fr, while any
                // language other than es or fr, such as de, falls to default and reads welcome_en.
                switch (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "en":
                    default:
                        return Properties.Resources.welcome_en;
                    case "es":
                        return Properties.Resources.welcome_es;
                    case "fr":
                        return Properties.Resources.welcome_fr;
                }
            }
        }

        public override byte[] ChangeLog
        {
            get { return Properties.Resources.changelog; }
        }

        protected override void OpenFAQ()
        {
            // Every UI language reaches the same branch, so FAQ-fr.pdf is opened whatever the
            // culture.
            switch (Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "fr":
                default:
                    OpenPdf("FAQ-fr.pdf");
                    break;
            }
        }

        #endregion Welcome screen and FAQ
    }
}
