/*
 * A text facade that links a device to one target, either a configuration panel or an activity.
 * Activating the link opens a ConfigureDeviceDialog for the panel or hands the activity to the
 * main window, and the editor action opens a LinkEditor on this control. Saving writes a link
 * element naming the target, followed by a device element. Loading keeps those names as strings
 * until FinalizeXML resolves the device by display name and then resolves the target on that
 * device. The ConfigPanel and Activity setters keep at most one target set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DrareNo.SETLINE2
{
    /// <summary>
    /// <p>
    /// General Purpose Link Facade for anything from different
    /// SLP pages to launching user-defined activities.
    /// </p>
    /// </summary>
    public class LinkControl : TextControl
    {
        /// <summary>
        /// Cean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if( disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
        }
        #endregion

        new private IContainer components = null;
        /// <summary>
        /// Shown until Text is assigned; the Text setter repaints the control.
        /// </summary>
        private string linkText = "<link/>";
        private InteractiveObject device = null;
        private ConfigurationPanel configPanel = null;
        private Activity activity = null;
        /// <summary>
        /// These names are gathered by XMLTag while reading and turned into objects only in
        /// FinalizeXML.
        /// </summary>
        private string _jit_device_ = null;
        private string _jit_configpanel_ = null;
        private string _jit_activity_ = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public LinkControl() : base(5 * MINIMUM_SIZE, MINIMUM_SIZE)
        {
            translationsEnabled = true;
        }

        internal InteractiveObject Device {
            get { return device; }
            set { device = value; }
        }

        internal ConfigurationPanel ConfigPanel {
            get { return configPanel; }
            // Assigning a non-null panel clears the activity. Assigning null leaves the activity
            // untouched.
            set {
                configPanel = value;
                if (configPanel != null)
                    activity = null;
            }
        }

        internal Activity Activity {
            get { return activity; }
            // Assigning a non-null activity clears the panel, mirroring ConfigPanel.
            set {
                activity = value;
                if (activity != null)
                    configPanel = null;
            }
        }

        /// <summary>
        /// A valid link is not read-only even when editing is off. Only an invalid link with
        /// editing disabled reports read-only.
        /// </summary>
        public override bool IsReadOnly {
            get {
                return !EditionAllowed && !IsLinkValid;
            }
        }

        /// <summary>
        /// Needs a device and exactly one target. For example, a device with both targets null is
        /// invalid, and so is a device with both targets set.
        /// </summary>
        public bool IsLinkValid {
            get {
                if (device != null) {
                    if (activity != null && configPanel == null)
                        return true;
                    else if (activity == null && configPanel != null)
                        return true;
                }
                return false;
            }
        }

        public override string Text
        {
            get { return linkText; }
            set {
                linkText = value;
                Invalidate();
            }
        }

        /// <see cref="FacadeControl"/>
        protected override void ChangeFacadeValue(Object sender, EventArgs e)
        {
            // Nothing happens without a device. The panel is checked before the activity, and the
            // using block disposes the dialog once it closes.
            if (device != null)
                if (configPanel != null) {
                    using (ConfigureDeviceDialog d = new ConfigureDeviceDialog(device,configPanel)) {
                        d.ShowDialog();
                    }
                } else if (activity != null)
                    Setline2.MainWindow.AddActivity(activity);
        }

        protected override void ShowFacadeEditor(object sender, EventArgs e)
        {
            using (LinkEditor editor = new LinkEditor(this)) {
                editor.ShowDialog();
            }
        }

        /// <summary>
        /// Draws a bottom rule and a right edge that rises to half height, then the text. For width
        /// 100 and height 20, the lines run from (0,19) to (99,19) and from (99,19) to (99,10).
        /// </summary>
        protected virtual void Draw_Style1(Graphics g, int width, int height)
        {
            int w = width - 1;
            int h = height - 1;
            g.DrawLine(borderPen, 0, h, w, h);
            g.DrawLine(borderPen, w, h, w, height / 2);

            OnPaint_DrawText(g, width, height);
        }

        /// <see cref="FacadeControl"/>
        protected override void Draw(Graphics g, int width, int height)
        {
            switch (Style) {
                case 1 : { Draw_Style1(g, width, height); break; }
                default: { base.Draw(g, width, height); break; }
            }
        }

        /// <see cref="FacadeControl"/>
        protected override int DefaultStyle
        {
            get { return 1; }
        }

        /// <inheritdoc/>
        public override int StylesCount
        {
            // Reports two styles: index 1 is this class's hyperlink style, and any other index is
            // named and drawn by the base class.
            get { return 1+1; }
        }

        /// <inheritdoc/>
        public override string GetStyleName(int index)
        {
            switch (index) {
                case 1: { return "Hyperlink"; }
                default: { return base.GetStyleName(index); }
            }
        }

        /// <summary>
        /// After the base tags, writes one link element whose attribute names the panel if there is
        /// one, otherwise the activity. For example, an activity titled X gives &lt;link
        /// activity="X" /&gt;. A device element follows only when a device is set: it carries the
        /// escaped display name, or no name when stripDeviceInfo is true.
        /// </summary>
        protected override void XMLTags(String dstFile, StreamWriter output, Boolean stripDeviceInfo)
        {
            base.XMLTags(dstFile, output, stripDeviceInfo);
            
            StringBuilder line1 = new StringBuilder(); line1.Append("<link ");
            if (configPanel != null)
                line1.AppendFormat("configpanel=\"{0}\" ", configPanel.InternalTitle);
            else if (activity != null)
                line1.AppendFormat("activity=\"{0}\" ", activity.BaseTitle);
            line1.Append("/>");

            output.WriteLine(line1.ToString());

            if (Device != null)
                if (!stripDeviceInfo) {
                    string line = string.Format("<device name=\"{0}\" />", System.Security.SecurityElement.Escape(Device.DisplayName));
                    output.WriteLine(line);
                } else
                    output.WriteLine("<device />");
        }

        /// <summary>
        /// A missing attribute is read as null. A device element without a name falls back to
        /// DefaultDevice's display name when there is one. All other elements go to the base class.
        /// </summary>
        protected override void XMLTag(String srcFile, XmlReader input)
        {
            if (input.Name == "link") {
                _jit_configpanel_ = input.GetAttribute("configpanel");
                _jit_activity_ = input.GetAttribute("activity");

            } else if (input.Name == "device") {
                _jit_device_ = input.GetAttribute("name");

                if (_jit_device_ == null)
                    if (DefaultDevice != null)
                        _jit_device_ = DefaultDevice.DisplayName;

            } else
                base.XMLTag(srcFile, input);

        }

        /// <see cref="FacadeControl"/>
        public override void FinalizeXML()
        {
            base.FinalizeXML();

            // With no device name the link is not resolved, and any existing targets are kept. A
            // device the workspace doesn't hold leaves the link invalid.
            if (_jit_device_ != null) {
                // If no device has that display name, device becomes null and the stored target
                // names are not resolved.
                device = DeviceRegistry.FindDeviceByDisplayName(_jit_device_);
                if (device == null)
                    return;
                // When both names were read, only the panel is resolved. The fields are assigned
                // directly rather than through the ConfigPanel and Activity properties, so the
                // other target is not cleared here. A lookup that finds nothing leaves the field
                // null.
                if (_jit_configpanel_ != null)
                    configPanel = device.GetConfigurationPanel(_jit_configpanel_);
                else if (_jit_activity_ != null)
                    activity = device.GetActivity(_jit_activity_);
            }
        }

}

}
