/*
 * Builds the WinForms pages that edit a channel's settings and the workbench activities that host
 * them. ZENRETIX_PropertyEditorUI lays out a label and a ZENRETIX_PropertyRow for each of the
 * block's properties. It recomputes validity after every edit or device update and offers write
 * (ApplyToAll) and read (CancelToAll) buttons. Each channel editor activity pairs a block with its
 * editor control and creates that control only when ActivityUI is first read. The activity's
 * ActivityChanged flag is state shared between page and activity: edits set it, CancelToAll clears
 * it, and Edited and IsActivitySafeToSwitch read it to decide whether leaving the page needs a
 * question.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace DrareNo.SETLINE2.Devices
{
    /// <summary>
    /// A page editing settings: whether every edited value is valid, applying or dropping all the
    /// edits, the colour its header takes.
    /// </summary>
    public interface IActivityUI
    {
        bool Valid { get; }
        void ApplyToAll();
        void CancelToAll();
        Color HighlightColor { get; set; }
    }

    /// <summary>
    /// The editor page of one input, alarm or output: a row per setting of the channel. An invalid
    /// value (out of its range, not a number) is shown pink and is not written; ApplyToAll writes
    /// the valid edits (which the mapping sends to the device when online), CancelToAll shows the
    /// channel's values again. Values read from the device show in the rows not being edited.
    /// </summary>
    public class ZENRETIX_PropertyEditorUI : UserControl, IActivityUI
    {
        /// <summary>
        /// The hosting activity, whose ActivityChanged flag this page sets and clears.
        /// </summary>
        private readonly Activity activity;
        private readonly List<ZENRETIX_PropertyRow> rows = new List<ZENRETIX_PropertyRow>();
        private readonly Label header = new Label();
        private readonly Label message = new Label();
        /// <summary>
        /// Starts true and is changed only by CheckValidity, which raises ValidityChanged on each
        /// transition.
        /// </summary>
        private bool valid = true;

        public event EventHandler ValidityChanged;

        public ZENRETIX_PropertyEditorUI(Activity activity, ZENRETIX_FunctionBlock block)
        {
            this.activity = activity;
            TableLayoutPanel grid = new TableLayoutPanel();
            grid.ColumnCount = 2;
            grid.AutoSize = true;
            grid.Dock = DockStyle.Top;
            grid.Padding = new Padding(8);
            // The grid has two columns and fills left to right, so each property adds one line, a
            // label followed by its row control, in the order of block.Properties.
            foreach (InteractiveProperty p in block.Properties)
            {
                ZENRETIX_PropertyRow row = new ZENRETIX_PropertyRow(p);
                Label label = new Label();
                label.Text = p.DisplayName;
                label.AutoSize = true;
                label.Anchor = AnchorStyles.Left;
                row.Control.Width = 200;
                grid.Controls.Add(label);
                grid.Controls.Add(row.Control);
                row.Edited += Row_Edited;
                // Both events go to the same handler. Dispose removes them, because the properties
                // outlive this page.
                p.PropertyUpdated += Property_Updated;
                p.PropertyChanged += Property_Updated;
                rows.Add(row);
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Top;
            buttons.AutoSize = true;
            Button apply = new Button();
            // The apply button is labelled with the APP_WRITE text and the cancel button with
            // APP_READ.
            apply.Text = TRANSLATIONS.Trad.GetString("APP_WRITE");
            apply.Click += delegate { ApplyToAll(); };
            Button cancel = new Button();
            cancel.Text = TRANSLATIONS.Trad.GetString("APP_READ");
            cancel.Click += delegate { CancelToAll(); };
            buttons.Controls.Add(apply);
            buttons.Controls.Add(cancel);
            message.Dock = DockStyle.Top;
            message.ForeColor = Color.DarkRed;
            header.Text = block.DisplayName;
            header.Dock = DockStyle.Top;
            header.Font = new Font(Font, FontStyle.Bold);
            header.Height = 24;
            header.TextAlign = ContentAlignment.MiddleLeft;
            AutoScroll = true;
            // With Dock set to Top on all four, WinForms docks the last added control first. From
            // top to bottom the page therefore shows the header, the grid, the buttons, then the
            // message.
            Controls.Add(message);
            Controls.Add(buttons);
            Controls.Add(grid);
            Controls.Add(header);
            // Loads every row from its property and also clears the activity's ActivityChanged
            // flag at construction.
            CancelToAll();
        }

        public bool Valid
        {
            get { return valid; }
        }

        public bool Edited
        {
            // A page with an invalid value counts as edited only while the activity is marked
            // changed, which covers a bad value typed into a row.
            get { return rows.Exists(r => r.Changed) || (!valid && activity.ActivityChanged); }
        }

        public Color HighlightColor
        {
            get { return header.BackColor; }
            set { header.BackColor = value; }
        }

        private void Row_Edited(object sender, EventArgs e)
        {
            // The activity is marked changed before validity is rechecked, so Edited already sees
            // the flag when ValidityChanged fires.
            activity.ActivityChanged = true;
            CheckValidity();
        }

        private void CheckValidity()
        {
            bool all = true;
            foreach (ZENRETIX_PropertyRow row in rows)
            {
                // Uses &= rather than an early exit, so every row is marked even after an invalid
                // one is found.
                row.Mark();
                all &= row.Valid;
            }
            // ValidityChanged fires only when the overall result flips, not on every check.
            if (all != valid)
            {
                valid = all;
                if (ValidityChanged != null)
                    ValidityChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A value read from the device shows at once in a row not being edited.
        /// </summary>
        private void Property_Updated(object sender, EventArgs e)
        {
            // Property events can arrive off the UI thread and are re-posted to it with
            // BeginInvoke. Before the control's handle exists, such an update is not shown.
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                    BeginInvoke(new EventHandler(Property_Updated), sender, e);
                return;
            }
            // The row is found by reference identity with the sender. Rows the user is editing
            // keep their text and are not reloaded.
            ZENRETIX_PropertyRow row = rows.Find(r => r.Property == sender);
            if (row != null && !row.Changed)
                row.Load();
            CheckValidity();
        }

        /// <summary>
        /// Writes every valid edit; a write the device refuses is told below the buttons.
        /// </summary>
        public void ApplyToAll()
        {
            List<string> errors = new List<string>();
            foreach (ZENRETIX_PropertyRow row in rows)
            {
                try
                {
                    // Each row is stored in its own try, so one refused write does not stop the
                    // rows after it. PropertyStub.DontCatch picks the exceptions that must still
                    // propagate.
                    row.Store();
                }
                catch (Exception e)
                {
                    if (PropertyStub.DontCatch(e))
                        throw;
                    errors.Add(string.Format("{0}: {1}", row.Property.DisplayName, e.Message));
                }
            }
            // Only valid rows are reloaded, so an invalid row keeps the user's text for
            // correction.
            foreach (ZENRETIX_PropertyRow row in rows)
            {
                if (row.Valid)
                    row.Load();
            }
            // With no errors, the joined string is empty and the message line is cleared.
            message.Text = string.Join(Environment.NewLine, errors.ToArray());
            CheckValidity();
        }

        public void CancelToAll()
        {
            foreach (ZENRETIX_PropertyRow row in rows)
                row.Load();
            message.Text = "";
            activity.ActivityChanged = false;
            CheckValidity();
        }

        protected override void Dispose(bool disposing)
        {
            foreach (ZENRETIX_PropertyRow row in rows)
            {
                // Detaches from the properties so that later device updates no longer reach a
                // disposed control.
                row.Property.PropertyUpdated -= Property_Updated;
                row.Property.PropertyChanged -= Property_Updated;
            }
            base.Dispose(disposing);
        }
    }

    public class ZENRETIX_AnalogInputEditorUI : ZENRETIX_PropertyEditorUI
    {
        public ZENRETIX_AnalogInputEditorUI(Activity activity, ZENRETIX_Input input) : base(activity, input) { }
    }

    public class ZENRETIX_AlarmRelayEditorUI : ZENRETIX_PropertyEditorUI
    {
        public ZENRETIX_AlarmRelayEditorUI(Activity activity, ZENRETIX_AlarmRelay alarm) : base(activity, alarm) { }
    }

    public class ZENRETIX_AnalogOutputEditorUI : ZENRETIX_PropertyEditorUI
    {
        public ZENRETIX_AnalogOutputEditorUI(Activity activity, ZENRETIX_AnalogOutput output) : base(activity, output) { }
    }

    /// <summary>
    /// A workbench page of a ZENRETIX device (an editor, the supervision): one per device, saving
    /// nothing of its own, its control made when first shown.
    /// </summary>
    public abstract class ZENRETIX_DeviceActivity : Activity
    {
        protected readonly ZENRETIX_ModbusBasedDevice device;
        /// <summary>
        /// Null until ActivityUI is first read. IsActivitySafeToSwitch and Dispose both allow for
        /// that.
        /// </summary>
        private Control ui;

        protected ZENRETIX_DeviceActivity(ZENRETIX_ModbusBasedDevice device)
        {
            this.device = device;
        }

        protected abstract Control CreateUI();

        public override Control ActivityUI
        {
            get
            {
                if (ui == null)
                    ui = CreateUI();
                return ui;
            }
        }

        /// <summary>
        /// Both XML hooks are left empty, so nothing of this activity is saved or restored.
        /// </summary>
        protected override void WriteXML(string dstFile, StreamWriter output)
        {
        }

        protected override void ReadXML(string srcFile, XmlReader input)
        {
        }

        public override string ActivityContext
        {
            get { return device.DisplayName; }
        }

        public override bool MultipleInstancesAllowed
        {
            get { return false; }
        }

        public override bool TiedToAnObject
        {
            get { return true; }
        }

        public override bool IsActivitySafeToClose
        {
            get { return true; }
        }

        /// <summary>
        /// An editor showing edits not applied (an invalid value typed among them) asks before it is left.
        /// </summary>
        public override bool IsActivitySafeToSwitch
        {
            // Switching is allowed when no UI has been created yet, when the UI is not a property
            // editor, or when that editor reports no edits.
            get { return !(ui is ZENRETIX_PropertyEditorUI) || !((ZENRETIX_PropertyEditorUI)ui).Edited; }
        }

        public override bool RemoveFromActivity(object[] objects, bool vetoable)
        {
            return true;
        }

        public override void Dispose()
        {
            // Disposes the control only if it was ever created.
            if (ui != null)
                ui.Dispose();
        }
    }

    /// <summary>
    /// The editor page of a channel, titled by BASE_TITLE with the channel's number.
    /// </summary>
    public abstract class ZENRETIX_ChannelEditor : ZENRETIX_DeviceActivity
    {
        protected readonly ZENRETIX_FunctionBlock Block;

        protected ZENRETIX_ChannelEditor(ZENRETIX_FunctionBlock block)
            : base(block.Device)
        {
            Block = block;
        }

        public override string BaseTitle
        {
            // For example, an alarm relay block with ID 3 gives the title "Alarm relay 3".
            get { return string.Format(TitleFormat, Block.ID); }
        }

        protected abstract string TitleFormat { get; }
    }

    public class ZENRETIX_AnalogInputEditor : ZENRETIX_ChannelEditor
    {
        public const string BASE_TITLE = "Analog input {0}";

        public ZENRETIX_AnalogInputEditor(ZENRETIX_Input input) : base(input) { }

        /// <summary>
        /// The cast holds because this editor's constructor accepts only a ZENRETIX_Input as its
        /// block.
        /// </summary>
        protected override Control CreateUI() { return new ZENRETIX_AnalogInputEditorUI(this, (ZENRETIX_Input)Block); }
        protected override string TitleFormat { get { return BASE_TITLE; } }
        protected override string XmlTagName { get { return "zenretix_analog_input_editor"; } }
    }

    public class ZENRETIX_AlarmRelayEditor : ZENRETIX_ChannelEditor
    {
        public const string BASE_TITLE = "Alarm relay {0}";

        public ZENRETIX_AlarmRelayEditor(ZENRETIX_AlarmRelay alarm) : base(alarm) { }

        /// <summary>
        /// The cast holds because this editor's constructor accepts only a ZENRETIX_AlarmRelay.
        /// </summary>
        protected override Control CreateUI() { return new ZENRETIX_AlarmRelayEditorUI(this, (ZENRETIX_AlarmRelay)Block); }
        protected override string TitleFormat { get { return BASE_TITLE; } }
        protected override string XmlTagName { get { return "zenretix_alarm_relay_editor"; } }
    }

    public class ZENRETIX_AnalogOutputEditor : ZENRETIX_ChannelEditor
    {
        public const string BASE_TITLE = "Analog output {0}";

        public ZENRETIX_AnalogOutputEditor(ZENRETIX_AnalogOutput output) : base(output) { }

        /// <summary>
        /// The cast holds because this editor's constructor accepts only a ZENRETIX_AnalogOutput.
        /// </summary>
        protected override Control CreateUI() { return new ZENRETIX_AnalogOutputEditorUI(this, (ZENRETIX_AnalogOutput)Block); }
        protected override string TitleFormat { get { return BASE_TITLE; } }
        protected override string XmlTagName { get { return "zenretix_analog_output_editor"; } }
    }
}
