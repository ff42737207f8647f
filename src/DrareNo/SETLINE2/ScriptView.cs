/*
 * Shows one script editor's run state and the operator dialog its script console asks for, inside
 * a single user control. Console calls may come from other threads, so they are marshalled onto
 * the UI thread with Invoke or BeginInvoke before any control is touched. ShowDisplay stores a
 * callback and shows instructions, a picture, up to four buttons and an optional masked input. The
 * operator's answer, a button caption or the entered text, goes back through that callback after
 * every input is disabled. A 500 ms timer refreshes an elapsed or remaining time and blinks the
 * instructions. The last accepted input is kept in the registry per instance title and can be
 * recalled with the Insert key.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DrareNo;
using DrareNo.SETLINE2.Devices;

namespace DrareNo.SETLINE2 {

public class ScriptView : UserControl {

    /// <summary>
    /// Measures the current run. ConsoleStateChanged resets and starts it on Running and stops it
    /// on Ready or Error. RefreshTimes only reads it.
    /// </summary>
    private readonly Stopwatch elapsedTime = new Stopwatch();
    /// <summary>
    /// Estimated total run time in milliseconds, set by ConsoleEtcUpdated. StartTicker and
    /// StopTicker reset it to zero, and RefreshTimes subtracts the stopwatch from it in countdown
    /// mode.
    /// </summary>
    private Int64 estimatedTime_ms = 0;
    /// <summary>
    /// True shows a countdown prefixed "- ", false shows elapsed time prefixed "+ ".
    /// ConsoleEtcUpdated sets it, Ready and Error clear it, and clicking the time label toggles it.
    /// </summary>
    private Boolean timeDisplayMode = false;
    /// <summary>
    /// Callback of the dialog now shown. It receives the clicked button's caption or the entered
    /// text. When it is null, ResetConsoleDialog leaves every input disabled, so the dialog only
    /// displays.
    /// </summary>
    private ScriptConsole.StringEventDelegate showDisplayDelegate = null;
    private readonly ScriptDashboard scriptDashboard;
    private readonly ScriptEditor scriptEditor;
    private readonly Timer ticker;
    /// <summary>
    /// Error reported during the current run. It is cleared when a run starts and shown again in
    /// the comment label when the run finishes.
    /// </summary>
    private String lastError = null;
    /// <summary>
    /// Last non-empty text accepted from the input box. It is loaded from the registry in the
    /// constructor and put back into an empty box with the Insert key.
    /// </summary>
    private String memorizedInput = null;
    /// <summary>
    /// Serves two purposes: the whole control's background while the text box has focus, and the
    /// "on" color of the blinking instructions label.
    /// </summary>
    private readonly Color BlinkColor = Color.DeepSkyBlue;

    public ScriptView (ScriptDashboard sd, ScriptEditor se) {
        ticker = new Timer();
        // A Windows Forms timer ticks on the UI thread. At 500 ms the instructions label changes
        // color twice a second, so a full blink takes one second.
        ticker.Interval = 500;                                               //! ms
        ticker.Tick += ticker_Tick;
        scriptDashboard = sd;
        scriptEditor = se;
        // This must run before HideDisplay and UpdateDisplay, because both use controls that are
        // created here.
        InitializeComponent();
        // Passing false avoids asking the dashboard for focus during construction. All dialog
        // parts start hidden.
        HideDisplay(false);
        UpdateDisplay();
        // The "as" cast gives null when the stored value is missing or is not a string, and
        // memorizedInput then stays null.
        memorizedInput = RegistryToolkit.ReadValue(MemorizedInputKey) as String;
        // These handlers color the whole control while the text box has focus and restore the
        // default color when it loses focus.
        maskedTextBox1.GotFocus += maskedTextBox1_GotFocus;
        maskedTextBox1.LostFocus += maskedTextBox1_LostFocus;
        }

    /// <summary>
    /// The key is built from the current instance title, so each editor keeps its own value. A
    /// title "Line A" gives "memorizedInput_Line A". If the title changes, the key changes with it.
    /// </summary>
    private String MemorizedInputKey {
        get { return String.Format("memorizedInput_{0}", scriptEditor.InstanceTitle); }
        }

    private void maskedTextBox1_LostFocus (Object sender, EventArgs e) {
        BackColor = DefaultBackColor;
        }

    private void maskedTextBox1_GotFocus (Object sender, EventArgs e) {
        BackColor = BlinkColor;
        }

    /// <summary>
    /// The text box takes priority over the first button. If neither is visible, nothing gets
    /// focus.
    /// </summary>
    internal void RequestFocus () {
        if (maskedTextBox1.Visible) {
            maskedTextBox1.Focus();
            }
        else if (button1.Visible) {
            button1.Focus();
            }
        }

    /// <summary>
    /// Hides every dialog part. Disabling the text box raises EnabledChanged, which calls
    /// scriptDashboard.Unfocus(this). The stored callback is kept.
    /// </summary>
    private void HideDisplay (Boolean requestFocus) {
        label2.Visible = false;
        pictureBox2.Visible = false;
        button1.Visible = false;
        button2.Visible = false;
        button3.Visible = false;
        button4.Visible = false;
        maskedTextBox1.Enabled = false;
        maskedTextBox1.Visible = false;
        if (requestFocus) {
            scriptDashboard.RequestFocus();
            }
        }

    /// <summary>
    /// Console entry point. Invoke is synchronous, so a worker-thread caller waits until the dialog
    /// is on screen. Each null argument hides the matching part.
    /// </summary>
    internal void ConsoleDisplayUpdated (ScriptConsole.StringEventDelegate callback, String instructions, String picturePath, String btn1, String btn2, String btn3, String btn4, String inputMask) {
        if (InvokeRequired) {
            Invoke (((MethodInvoker) delegate { ShowDisplay (callback, instructions, picturePath, btn1, btn2, btn3, btn4, inputMask); }));
            }
        else {
            ShowDisplay (callback, instructions, picturePath, btn1, btn2, btn3, btn4, inputMask);
            }
        }

    /// <summary>
    /// Each part follows the same rule: null hides it, any other value sets its content and shows
    /// it. For inputMask, null hides the box, "" allows free text with no mask, and any other
    /// string becomes the MaskedTextBox mask.
    /// </summary>
    private void ShowDisplay (ScriptConsole.StringEventDelegate callback, String instructions, String picturePath, String btn1, String btn2, String btn3, String btn4, String inputMask) {
        showDisplayDelegate = callback;
        if (instructions == null) {
            label2.Visible = false;
            }
        else {
            label2.Text = instructions;
            label2.Visible = true;
            }
        if (picturePath == null) {
            pictureBox2.Visible = false;
            }
        else {
            // If setting the image location throws, the error image is shown instead, so the
            // picture area still appears.
            try {
                pictureBox2.ImageLocation = picturePath;
                pictureBox2.Visible = true;
                }
            catch {
                pictureBox2.Image = pictureBox2.ErrorImage;
                pictureBox2.Visible = true;
                }
            }
        if (btn1 == null) {
            button1.Visible = false;
            }
        else {
            button1.Text = btn1;
            button1.Visible = true;
            }
        if (btn2 == null) {
            button2.Visible = false;
            }
        else {
            button2.Text = btn2;
            button2.Visible = true;
            }
        if (btn3 == null) {
            button3.Visible = false;
            }
        else {
            button3.Text = btn3;
            button3.Visible = true;
            }
        if (btn4 == null) {
            button4.Visible = false;
            }
        else {
            button4.Text = btn4;
            button4.Visible = true;
            }
        if (inputMask == null) {
            maskedTextBox1.Visible = false;
            }
        else {
            // The box is cleared before the new mask is applied, so the previous prompt's text
            // does not carry over.
            maskedTextBox1.Text = "";
            if (inputMask == "") {
                maskedTextBox1.Mask = null;
                }
            else {
                maskedTextBox1.Mask = inputMask;
                }
            maskedTextBox1.Visible = true;
            }
        // Enables inputs only when a callback exists. It also clears the text box.
        ResetConsoleDialog();
        }

    /// <summary>
    /// Re-arms the current dialog. ShowDisplay calls it, and so does ConsoleDialogResetted.
    /// Enabling the text box raises EnabledChanged, which calls scriptDashboard.Focus(this).
    /// </summary>
    private void ResetConsoleDialog () {
        button1.Enabled = showDisplayDelegate != null;
        button2.Enabled = showDisplayDelegate != null;
        button3.Enabled = showDisplayDelegate != null;
        button4.Enabled = showDisplayDelegate != null;
        maskedTextBox1.ResetText();
        maskedTextBox1.Enabled = showDisplayDelegate != null;
        }

    /// <summary>
    /// Runs before the callback is invoked, so a second click or Enter cannot send another answer
    /// to the same prompt. Focus goes back to the dashboard.
    /// </summary>
    private void DisableInputs () {
        button1.Enabled = false;
        button2.Enabled = false;
        button3.Enabled = false;
        button4.Enabled = false;
        maskedTextBox1.Enabled = false;
        scriptDashboard.RequestFocus();
        }

    /// <summary>
    /// The answer passed on is the button's visible caption. Two buttons with the same caption
    /// therefore give the callback the same answer.
    /// </summary>
    private void ButtonClicked (Button btn) {
        System.Media.SystemSounds.Beep.Play();
        DisableInputs();
        if (showDisplayDelegate != null) {
            showDisplayDelegate.Invoke (btn.Text);
            }
        }

    private void button1_Click (Object sender, EventArgs e) {
        ButtonClicked (button1);
        }

    private void button2_Click (Object sender, EventArgs e) {
        ButtonClicked (button2);
        }

    private void button3_Click (Object sender, EventArgs e) {
        ButtonClicked (button3);
        }

    private void button4_Click (Object sender, EventArgs e) {
        ButtonClicked (button4);
        }

    /// <summary>
    /// Only applies when a mask is set. Once every required mask position is filled, the input is
    /// accepted without Enter. With no mask, only Enter submits.
    /// </summary>
    private void maskedTextBox1_TextChanged (Object sender, EventArgs e) {
        if (!String.IsNullOrEmpty (maskedTextBox1.Mask)) {
            if (maskedTextBox1.MaskCompleted) {
                ValidateInput();
                }
            }
        }

    /// <summary>
    /// Enter submits in both modes. With a mask, it submits even before the mask is complete.
    /// </summary>
    private void maskedTextBox1_KeyPress (Object sender, KeyPressEventArgs e) {
        if (e.KeyChar == '\r') {
            ValidateInput();
            }
        }

    /// <summary>
    /// Inputs are disabled first. Only non-empty text is remembered and written to the registry
    /// under this instance's key. The callback receives the text even when it is empty.
    /// </summary>
    private void ValidateInput () {
        DisableInputs();
        if (!String.IsNullOrEmpty (maskedTextBox1.Text)) {
            memorizedInput = maskedTextBox1.Text;
            RegistryToolkit.WriteValue (MemorizedInputKey, memorizedInput);
            }
        if (showDisplayDelegate != null) {
            showDisplayDelegate.Invoke (maskedTextBox1.Text);
            }
        }

    /// <summary>
    /// Keeps the dashboard's focus tracking in step with whether this view accepts typed input. It
    /// fires on every change, including those made by HideDisplay and DisableInputs.
    /// </summary>
    private void maskedTextBox1_EnabledChanged (Object sender, EventArgs e) {
        if (maskedTextBox1.Enabled) {
            scriptDashboard.Focus (this);
            }
        else {
            scriptDashboard.Unfocus (this);
            }
        }

    /// <summary>
    /// The ticker runs only between StartTicker and StopTicker, so the time display and the
    /// blinking stop together.
    /// </summary>
    private void ticker_Tick (Object sender, EventArgs e) {
        RefreshTimes();
        BlinkControls();
        }

    /// <summary>
    /// Any background other than DefaultBackColor counts as "on". The designer sets label2 to the
    /// same color as BlinkColor, so the first tick switches it to the default color.
    /// </summary>
    private void BlinkControls () {
        if (label2.BackColor == DefaultBackColor) {
            label2.BackColor = BlinkColor;
            }
        else {
            label2.BackColor = DefaultBackColor;
            }
        }

    /// <summary>
    /// In countdown mode the remaining time stops at 0 once elapsed passes the estimate. Integer
    /// division drops partial seconds. An estimate of 90 000 ms with 30 500 ms elapsed gives 59 500
    /// / 1000 = 59, shown as "- 00:00:59". In elapsed mode, 125 400 ms gives 125 s, shown as "+
    /// 00:02:05".
    /// </summary>
    private void RefreshTimes () {
        if (timeDisplayMode) {
            Int64 remainingTime = 0;
            if (estimatedTime_ms > elapsedTime.ElapsedMilliseconds) {
                remainingTime = (estimatedTime_ms - elapsedTime.ElapsedMilliseconds) / 1000;
                }
            timeLabel.Text = "- " + TimeSpan.FromSeconds (remainingTime).ToString();
            }
        else {
            Int64 elapsedTime_s = elapsedTime.ElapsedMilliseconds / 1000;
            timeLabel.Text = "+ " + TimeSpan.FromSeconds (elapsedTime_s).ToString();
            }
        }

    /// <summary>
    /// ts is in seconds. The Int64 cast makes the multiplication 64-bit, so a large value such as 5
    /// 000 000 s gives 5 000 000 000 ms without overflowing UInt32. The next tick shows the
    /// countdown.
    /// </summary>
    internal void ConsoleEtcUpdated (UInt32 ts) {
        estimatedTime_ms = ts * (Int64) 1000;
        timeDisplayMode = true;
        }

    /// <summary>
    /// BeginInvoke queues the work on the UI thread without waiting. The estimate is reset to zero,
    /// so an estimate set before this queued delegate runs is replaced by zero.
    /// </summary>
    private void StartTicker () {
        BeginInvoke (
            (MethodInvoker) delegate {
                ticker.Start();
                estimatedTime_ms = 0;
                RefreshTimes();
                }
            );
        }

    /// <summary>
    /// Zeroes the estimate and refreshes once more, so the label shows its last value.
    /// ConsoleStateChanged stops the stopwatch itself.
    /// </summary>
    private void StopTicker () {
        BeginInvoke (
            (MethodInvoker) delegate {
                ticker.Stop();
                estimatedTime_ms = 0;
                RefreshTimes();
                }
            );
        }

    /// <summary>
    /// Sets the header's starting state: the instance title, "Ready", and an empty comment.
    /// </summary>
    private void UpdateDisplay () {
        label1.Text = scriptEditor.InstanceTitle;
        stateLabel.Text = "Ready";
        commentLabel.Text = "";
        }

    public ScriptEditor ScriptEditor {
        get {
            return scriptEditor;
            }
        }

    /// <summary>
    /// Invoke waits until the controls switch to the running layout. The source argument is not
    /// used.
    /// </summary>
    internal void ScriptEditorStarted (ScriptEditor source) {
        Invoke (
            (MethodInvoker) delegate {
                ScriptEditorRunningDelegate (true);
                }
            );
        }

    /// <summary>
    /// Same as above, but switches back to the idle layout.
    /// </summary>
    internal void ScriptEditorFinished (ScriptEditor source) {
        Invoke (
            (MethodInvoker) delegate {
                ScriptEditorRunningDelegate (false);
                }
            );
        }

    /// <summary>
    /// While running, the busy picture shows, the start link is disabled, Abort and Suspend are
    /// usable, and Quarantine is hidden. After the run, the dialog is hidden with focus returned to
    /// the dashboard, and the comment shows lastError, which is null when no error was reported.
    /// </summary>
    private void ScriptEditorRunningDelegate (Boolean running) {
        pictureBox1.Visible = running;
        label1.Enabled = !running;
        abortButton.Enabled = running;
        suspendCheckBox.Enabled = running;
        quarantineCheckBox.Visible = !running;
        if (running) {
            // Clearing the error at start keeps a previous run's error from showing when this run
            // ends.
            lastError = null;
            StartTicker();
            }
        else {
            StopTicker();
            HideDisplay (true);
            commentLabel.Text = lastError;
            }
        }

    /// <summary>
    /// Passing null clears the comment.
    /// </summary>
    internal void ConsoleCommentChanged (String comment) {
        BeginInvoke (
            (MethodInvoker) delegate {
                commentLabel.Text = comment;
                }
            );
        }

    /// <summary>
    /// The error is stored as well as shown. ConsoleStateChanged later queues a null comment on
    /// Error, and the run's end puts lastError back in the comment label.
    /// </summary>
    internal void ConsoleErrorSet (String error) {
        BeginInvoke (
            (MethodInvoker) delegate {
                lastError = error;
                commentLabel.Text = lastError;
                }
            );
        }

    /// <summary>
    /// Color.Transparent tells the private overload to keep the current text color.
    /// </summary>
    internal void ConsoleStatusChanged (String status) {
        ConsoleStatusChanged (status, Color.Transparent);
        }

    /// <summary>
    /// The color changes only when a real color is given, so the one-argument overload leaves the
    /// last color in place.
    /// </summary>
    private void ConsoleStatusChanged (String status, Color c) {
        BeginInvoke (
            (MethodInvoker) delegate {
                stateLabel.Text = status;
                if (c != Color.Transparent) {
                    stateLabel.ForeColor = c;
                    }
                }
            );

        }

    /// <summary>
    /// Re-enables inputs for the current callback and clears the text box. Visible parts stay as
    /// they are.
    /// </summary>
    internal void ConsoleDialogResetted () {
        BeginInvoke (
            (MethodInvoker) delegate {
                ResetConsoleDialog();
                }
            );
        }

    /// <summary>
    /// Ignores events from other editors and refreshes the title shown in the link label.
    /// </summary>
    public void ActivityEventHandler (Object sender, EventArgs args) {
        if (sender != scriptEditor) {
            return;
            }
        label1.Text = scriptEditor.InstanceTitle;
        }

    private void commentLabel_Click (Object sender, EventArgs e) {
        }

    /// <summary>
    /// Clicking the title starts the script. The link is disabled while a run is in progress.
    /// </summary>
    private void label1_LinkClicked (Object sender, LinkLabelLinkClickedEventArgs e) {
        scriptEditor.StartScript();
        scriptDashboard.RequestFocus();
        }

    private void abortButton_Click (Object sender, EventArgs e) {
        // Disabled at once so a second click cannot repeat the abort. ScriptEditorRunningDelegate
        // enables it again at the next start.
        abortButton.Enabled = false;
        scriptEditor.AbortScript();
        scriptDashboard.RequestFocus();
        }

    /// <summary>
    /// Maps the console state to the stopwatch, time mode and header. Running restarts the
    /// stopwatch from zero. Ready and Error stop it and switch to elapsed mode, so the label keeps
    /// the run's total time. Any other state is ignored.
    /// </summary>
    internal void ConsoleStateChanged (Object sender, EventArgs args) {
        switch (scriptEditor.Console.State) {
            case ScriptConsole.IOStateLevels.Ready:
                elapsedTime.Stop();
                timeDisplayMode = false;
                ConsoleStatusChanged ("Ready", Color.Black);
                ConsoleCommentChanged (null);
                break;
            case ScriptConsole.IOStateLevels.Running:
                elapsedTime.Reset();
                elapsedTime.Start();
                ConsoleStatusChanged ("Running", Color.Black);
                ConsoleCommentChanged (null);
                break;
            case ScriptConsole.IOStateLevels.Error:
                elapsedTime.Stop();
                timeDisplayMode = false;
                ConsoleStatusChanged ("Error", Color.Red);
                ConsoleCommentChanged (null);
                break;
            }
        }

    /// <summary>
    /// In countdown mode with no estimate, the label shows "- 00:00:00".
    /// </summary>
    private void timeLabel_Click (Object sender, EventArgs e) {
        timeDisplayMode = !timeDisplayMode;
        RefreshTimes();
        scriptDashboard.RequestFocus();
        }

    /// <summary>
    /// Checked means suspended. The caption names the action that the next click will perform.
    /// </summary>
    private void checkBox1_CheckedChanged (Object sender, EventArgs e) {
        if (suspendCheckBox.Checked) {
            scriptEditor.Suspend();
            suspendCheckBox.Text = "Resume";
            }
        else {
            scriptEditor.Resume();
            suspendCheckBox.Text = "Suspend";
            }
        }

    /// <summary>
    /// Insert recalls the remembered input only into an empty box. Suppressing the key keeps it
    /// from reaching the text box's own handling. Setting Text raises TextChanged, so a memorized
    /// value that completes the mask is submitted immediately.
    /// </summary>
    private void maskedTextBox1_KeyDown (Object sender, KeyEventArgs e) {
        if (e.KeyData == Keys.Insert) {
            if (String.IsNullOrEmpty (maskedTextBox1.Text)) {
                maskedTextBox1.Text = memorizedInput;
                e.SuppressKeyPress = true;
                e.Handled = true;
                }
            }
        }

    /// <summary>
    /// The quarantine toggle is placed over the combined area of Suspend and Abort. The two never
    /// compete: it is visible only while idle, and they are enabled only while running.
    /// </summary>
    private void ScriptView_Load (Object sender, EventArgs e) {
        pictureBox2.Image = BrandManager.GetBitmap ("bigLogo");
        quarantineCheckBox.Bounds = Rectangle.Union (suspendCheckBox.Bounds, abortButton.Bounds);
        }

    /// <summary>
    /// Quarantine disables the start link and shows an orange warning with a hazard image.
    /// Unchecking enables the link again and hides the label and the picture.
    /// </summary>
    private void quarantineCheckBox_CheckedChanged (Object sender, EventArgs e) {
        if (quarantineCheckBox.Checked) {
            label1.Enabled = false;
            label2.Visible = true;
            label2.BackColor = Color.Orange;
            label2.Text = "Do not use.";
            pictureBox2.Image = global::SETLINE2.Setline2Resources.hazardous;
            pictureBox2.Visible = true;
            }
        else {
            label1.Enabled = true;
            label2.Visible = false;
            label2.BackColor = DefaultBackColor;
            label2.Text = null;
            pictureBox2.Visible = false;
            
            }
        }

    private void pictureBox2_MouseClick (Object sender, MouseEventArgs e) {
        // "using" disposes the dialog once the modal window closes.
        using (ZoomedPicture zoomedPicture = new ZoomedPicture (pictureBox2.Image)) {
            zoomedPicture.WindowState = FormWindowState.Maximized;
            zoomedPicture.ShowDialog();
            }
        }

    /// <summary>
    /// Container that owns the tooltip. Dispose releases it.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private PictureBox pictureBox1;
    private Label stateLabel;
    private Label commentLabel;
    private LinkLabel label1;
    private Button abortButton;
    private Label timeLabel;
    private Label label2;
    private PictureBox pictureBox2;
    private Button button1;
    private Button button2;
    internal MaskedTextBox maskedTextBox1;
    private CheckBox suspendCheckBox;
    private Panel panel1;
    private TableLayoutPanel tableLayoutPanel1;
    private Panel panel2;
    private Panel panel3;
    private TableLayoutPanel tableLayoutPanel2;
    private Panel panel4;
    private Panel panel5;
    private ToolTip toolTip1;
    private TableLayoutPanel tableLayoutPanel3;
    private Button button4;
    private Button button3;
    private CheckBox quarantineCheckBox;

    /// <summary>
    /// Releases designer-owned components before the base control disposes its child controls.
    /// </summary>
    protected override void Dispose (Boolean disposing) {
        if (disposing && (components != null)) {
            components.Dispose();
            }
        base.Dispose (disposing);
        }

    /// <summary>
    /// Builds the layout by docking. Panels docked Top or Bottom stack from the outside in, and
    /// panel3 fills whatever space remains.
    /// </summary>
    private void InitializeComponent () {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager (typeof (ScriptView));
        pictureBox1 = new PictureBox();
        stateLabel = new Label();
        commentLabel = new Label();
        label1 = new LinkLabel();
        abortButton = new Button();
        timeLabel = new Label();
        label2 = new Label();
        pictureBox2 = new PictureBox();
        button1 = new Button();
        button2 = new Button();
        maskedTextBox1 = new MaskedTextBox();
        suspendCheckBox = new CheckBox();
        panel1 = new Panel();
        tableLayoutPanel1 = new TableLayoutPanel();
        panel2 = new Panel();
        panel3 = new Panel();
        tableLayoutPanel2 = new TableLayoutPanel();
        panel4 = new Panel();
        panel5 = new Panel();
        quarantineCheckBox = new CheckBox();
        toolTip1 = new ToolTip (components);
        tableLayoutPanel3 = new TableLayoutPanel();
        button4 = new Button();
        button3 = new Button();
        ((System.ComponentModel.ISupportInitialize) pictureBox1).BeginInit();
        ((System.ComponentModel.ISupportInitialize) pictureBox2).BeginInit();
        // Layout is suspended while controls are configured and resumed at the end, so it is
        // computed only once.
        panel1.SuspendLayout();
        tableLayoutPanel1.SuspendLayout();
        panel2.SuspendLayout();
        panel3.SuspendLayout();
        tableLayoutPanel2.SuspendLayout();
        panel4.SuspendLayout();
        panel5.SuspendLayout();
        tableLayoutPanel3.SuspendLayout();
        SuspendLayout();
        //
        // pictureBox1
        //
        pictureBox1.Image = (Image) resources.GetObject ("pictureBox1.Image");
        pictureBox1.Location = new Point (3, 3);
        pictureBox1.Name = "pictureBox1";
        // The busy picture spans all three rows of the status table in its 60 px column.
        tableLayoutPanel2.SetRowSpan (pictureBox1, 3);
        pictureBox1.Size = new Size (50, 50);
        pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
        pictureBox1.TabIndex = 1;
        pictureBox1.TabStop = false;
        // Hidden until ScriptEditorRunningDelegate(true) shows it.
        pictureBox1.Visible = false;
        //
        // stateLabel
        //
        stateLabel.AutoSize = true;
        stateLabel.Font = new Font ("Microsoft Sans Serif", 14.25F, FontStyle.Bold, GraphicsUnit.Point, (Byte) 0);
        stateLabel.Location = new Point (63, 0);
        stateLabel.Name = "stateLabel";
        stateLabel.Size = new Size (66, 24);
        stateLabel.TabIndex = 8;
        stateLabel.Text = "label2";
        //
        // commentLabel
        //
        commentLabel.AutoSize = true;
        commentLabel.Location = new Point (63, 25);
        commentLabel.Name = "commentLabel";
        commentLabel.Size = new Size (35, 13);
        commentLabel.TabIndex = 9;
        commentLabel.Text = "label3";
        commentLabel.Click += commentLabel_Click;
        //
        // label1
        //
        label1.Dock = DockStyle.Fill;
        label1.Font = new Font ("Microsoft Sans Serif", 15.75F, FontStyle.Bold, GraphicsUnit.Point, (Byte) 0);
        label1.Location = new Point (10, 5);
        label1.Name = "label1";
        label1.Padding = new Padding (10, 5, 10, 5);
        label1.Size = new Size (280, 39);
        label1.TabIndex = 5;
        label1.TabStop = true;
        label1.Text = "linkLabel1";
        label1.LinkClicked += label1_LinkClicked;
        //
        // abortButton
        //
        abortButton.AutoSize = true;
        abortButton.Dock = DockStyle.Right;
        abortButton.Enabled = false;
        abortButton.Location = new Point (238, 5);
        abortButton.Name = "abortButton";
        abortButton.Size = new Size (52, 39);
        abortButton.TabIndex = 7;
        abortButton.Text = "Abort";
        abortButton.UseVisualStyleBackColor = true;
        abortButton.Click += abortButton_Click;
        //
        // timeLabel
        //
        timeLabel.AutoSize = true;
        timeLabel.Cursor = Cursors.Hand;
        timeLabel.Dock = DockStyle.Fill;
        timeLabel.Location = new Point (63, 45);
        timeLabel.Name = "timeLabel";
        timeLabel.Size = new Size (214, 20);
        timeLabel.TabIndex = 6;
        timeLabel.Text = "00:00:00";
        timeLabel.TextAlign = ContentAlignment.MiddleRight;
        timeLabel.Click += timeLabel_Click;
        //
        // label2
        //
        label2.BackColor = Color.DeepSkyBlue;
        label2.Dock = DockStyle.Fill;
        label2.Font = new Font ("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, (Byte) 0);
        label2.Location = new Point (10, 5);
        label2.Name = "label2";
        label2.Size = new Size (280, 127);
        label2.TabIndex = 10;
        label2.Text = "Instructions for the operator";
        label2.TextAlign = ContentAlignment.MiddleCenter;
        //
        // pictureBox2
        //
        pictureBox2.Cursor = Cursors.Hand;
        pictureBox2.Dock = DockStyle.Fill;
        pictureBox2.Location = new Point (10, 5);
        pictureBox2.Name = "pictureBox2";
        pictureBox2.Size = new Size (280, 146);
        pictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
        pictureBox2.TabIndex = 8;
        pictureBox2.TabStop = false;
        pictureBox2.MouseClick += pictureBox2_MouseClick;
        //
        // button1
        //
        button1.Dock = DockStyle.Fill;
        button1.Enabled = false;
        button1.Font = new Font ("Microsoft Sans Serif", 10.2F, FontStyle.Bold, GraphicsUnit.Point, (Byte) 0);
        button1.Location = new Point (10, 5);
        button1.Margin = new Padding (10, 5, 10, 5);
        button1.Name = "button1";
        button1.Size = new Size (130, 49);
        button1.TabIndex = 1;
        button1.Text = "button1";
        button1.UseVisualStyleBackColor = true;
        button1.Click += button1_Click;
        //
        // button2
        //
        button2.Dock = DockStyle.Fill;
        button2.Enabled = false;
        button2.Font = new Font ("Microsoft Sans Serif", 10.2F, FontStyle.Bold, GraphicsUnit.Point, (Byte) 0);
        button2.Location = new Point (160, 5);
        button2.Margin = new Padding (10, 5, 10, 5);
        button2.Name = "button2";
        button2.Size = new Size (130, 49);
        button2.TabIndex = 2;
        button2.Text = "button2";
        button2.UseVisualStyleBackColor = true;
        button2.Click += button2_Click;
        //
        // maskedTextBox1
        //
        maskedTextBox1.Dock = DockStyle.Fill;
        maskedTextBox1.Enabled = false;
        maskedTextBox1.Font = new Font ("Microsoft Sans Serif", 24F, FontStyle.Regular, GraphicsUnit.Point, (Byte) 0);
        maskedTextBox1.Location = new Point (10, 10);
        maskedTextBox1.Name = "maskedTextBox1";
        maskedTextBox1.Size = new Size (280, 44);
        maskedTextBox1.TabIndex = 0;
        maskedTextBox1.TextAlign = HorizontalAlignment.Center;
        // Describes the Insert-key recall implemented in maskedTextBox1_KeyDown.
        toolTip1.SetToolTip (maskedTextBox1, "Hit 'Insert' key when the text box is empty to recall previous content.");
        maskedTextBox1.KeyDown += maskedTextBox1_KeyDown;
        maskedTextBox1.EnabledChanged += maskedTextBox1_EnabledChanged;
        maskedTextBox1.KeyPress += maskedTextBox1_KeyPress;
        maskedTextBox1.TextChanged += maskedTextBox1_TextChanged;
        //
        // suspendCheckBox
        //
        suspendCheckBox.Appearance = Appearance.Button;
        suspendCheckBox.AutoSize = true;
        suspendCheckBox.Dock = DockStyle.Right;
        // Enabled only while a run is in progress.
        suspendCheckBox.Enabled = false;
        suspendCheckBox.Location = new Point (179, 5);
        suspendCheckBox.Margin = new Padding (2);
        suspendCheckBox.Name = "suspendCheckBox";
        suspendCheckBox.Size = new Size (59, 39);
        suspendCheckBox.TabIndex = 11;
        suspendCheckBox.Text = "Suspend";
        suspendCheckBox.TextAlign = ContentAlignment.MiddleCenter;
        suspendCheckBox.UseVisualStyleBackColor = true;
        suspendCheckBox.CheckedChanged += checkBox1_CheckedChanged;
        //
        // panel1
        //
        panel1.Controls.Add (maskedTextBox1);
        panel1.Dock = DockStyle.Bottom;
        panel1.Location = new Point (0, 533);
        panel1.Name = "panel1";
        panel1.Padding = new Padding (10);
        panel1.Size = new Size (300, 67);
        panel1.TabIndex = 12;
        //
        // tableLayoutPanel1
        //
        tableLayoutPanel1.ColumnCount = 2;
        // Two equal columns put button1 and button2 side by side.
        tableLayoutPanel1.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 50F));
        tableLayoutPanel1.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 50F));
        tableLayoutPanel1.Controls.Add (button1, 0, 0);
        tableLayoutPanel1.Controls.Add (button2, 1, 0);
        tableLayoutPanel1.Dock = DockStyle.Bottom;
        tableLayoutPanel1.Location = new Point (0, 474);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        tableLayoutPanel1.RowCount = 1;
        tableLayoutPanel1.RowStyles.Add (new RowStyle (SizeType.Percent, 50F));
        tableLayoutPanel1.Size = new Size (300, 59);
        tableLayoutPanel1.TabIndex = 13;
        //
        // panel2
        //
        panel2.Controls.Add (label2);
        panel2.Dock = DockStyle.Bottom;
        panel2.Location = new Point (0, 337);
        panel2.Name = "panel2";
        panel2.Padding = new Padding (10, 5, 10, 5);
        panel2.Size = new Size (300, 137);
        panel2.TabIndex = 14;
        //
        // panel3
        //
        panel3.Controls.Add (pictureBox2);
        panel3.Dock = DockStyle.Fill;
        panel3.Location = new Point (0, 122);
        panel3.Name = "panel3";
        panel3.Padding = new Padding (10, 5, 10, 5);
        panel3.Size = new Size (300, 156);
        panel3.TabIndex = 15;
        //
        // tableLayoutPanel2
        //
        tableLayoutPanel2.ColumnCount = 2;
        // A fixed 60 px column for the busy picture. The labels take the rest of the width.
        tableLayoutPanel2.ColumnStyles.Add (new ColumnStyle (SizeType.Absolute, 60F));
        tableLayoutPanel2.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 100F));
        tableLayoutPanel2.Controls.Add (pictureBox1, 0, 0);
        tableLayoutPanel2.Controls.Add (stateLabel, 1, 0);
        tableLayoutPanel2.Controls.Add (commentLabel, 1, 1);
        tableLayoutPanel2.Controls.Add (timeLabel, 1, 2);
        tableLayoutPanel2.Dock = DockStyle.Fill;
        tableLayoutPanel2.Location = new Point (10, 5);
        tableLayoutPanel2.Name = "tableLayoutPanel2";
        tableLayoutPanel2.RowCount = 3;
        tableLayoutPanel2.RowStyles.Add (new RowStyle (SizeType.Absolute, 25F));
        tableLayoutPanel2.RowStyles.Add (new RowStyle (SizeType.Absolute, 20F));
        tableLayoutPanel2.RowStyles.Add (new RowStyle (SizeType.Absolute, 20F));
        tableLayoutPanel2.Size = new Size (280, 63);
        tableLayoutPanel2.TabIndex = 16;
        //
        // panel4
        //
        panel4.Controls.Add (tableLayoutPanel2);
        panel4.Dock = DockStyle.Top;
        panel4.Location = new Point (0, 49);
        panel4.Name = "panel4";
        panel4.Padding = new Padding (10, 5, 10, 5);
        panel4.Size = new Size (300, 73);
        panel4.TabIndex = 17;
        //
        // panel5
        //
        panel5.Controls.Add (quarantineCheckBox);
        panel5.Controls.Add (suspendCheckBox);
        panel5.Controls.Add (abortButton);
        panel5.Controls.Add (label1);
        panel5.Dock = DockStyle.Top;
        panel5.Location = new Point (0, 0);
        panel5.Name = "panel5";
        panel5.Padding = new Padding (10, 5, 10, 5);
        panel5.Size = new Size (300, 49);
        panel5.TabIndex = 19;
        //
        // quarantineCheckBox
        //
        quarantineCheckBox.Appearance = Appearance.Button;
        // This position is replaced in ScriptView_Load.
        quarantineCheckBox.Location = new Point (121, 17);
        quarantineCheckBox.Name = "quarantineCheckBox";
        quarantineCheckBox.Size = new Size (53, 24);
        quarantineCheckBox.TabIndex = 12;
        quarantineCheckBox.Text = "Quarantine";
        quarantineCheckBox.UseVisualStyleBackColor = true;
        quarantineCheckBox.CheckedChanged += quarantineCheckBox_CheckedChanged;
        //
        // tableLayoutPanel3
        //
        tableLayoutPanel3.ColumnCount = 2;
        tableLayoutPanel3.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 50F));
        tableLayoutPanel3.ColumnStyles.Add (new ColumnStyle (SizeType.Percent, 50F));
        tableLayoutPanel3.Controls.Add (button4, 0, 0);
        tableLayoutPanel3.Controls.Add (button3, 0, 0);
        tableLayoutPanel3.Dock = DockStyle.Bottom;
        tableLayoutPanel3.Location = new Point (0, 278);
        tableLayoutPanel3.Name = "tableLayoutPanel3";
        tableLayoutPanel3.RowCount = 1;
        tableLayoutPanel3.RowStyles.Add (new RowStyle (SizeType.Percent, 50F));
        tableLayoutPanel3.Size = new Size (300, 59);
        tableLayoutPanel3.TabIndex = 20;
        //
        // button4
        //
        button4.Dock = DockStyle.Fill;
        button4.Enabled = false;
        button4.FlatStyle = FlatStyle.Popup;
        button4.Location = new Point (160, 5);
        button4.Margin = new Padding (10, 5, 10, 5);
        button4.Name = "button4";
        button4.Size = new Size (130, 49);
        button4.TabIndex = 5;
        button4.Text = "button4";
        button4.UseVisualStyleBackColor = true;
        button4.Click += button4_Click;
        //
        // button3
        //
        button3.Dock = DockStyle.Fill;
        button3.Enabled = false;
        button3.FlatStyle = FlatStyle.Popup;
        button3.Location = new Point (10, 5);
        button3.Margin = new Padding (10, 5, 10, 5);
        button3.Name = "button3";
        button3.Size = new Size (130, 49);
        button3.TabIndex = 4;
        button3.Text = "button3";
        button3.UseVisualStyleBackColor = true;
        button3.Click += button3_Click;
        //
        // ScriptView
        //
        AutoScaleDimensions = new SizeF (6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        BorderStyle = BorderStyle.FixedSingle;
        // Docking is applied from the last added control to the first. panel5 (Top) lands at y 0
        // and panel4 (Top) at y 49. panel1, tableLayoutPanel1, panel2 and tableLayoutPanel3 stack
        // upward from the bottom, and panel3 fills the gap between 122 and 278.
        Controls.Add (panel3);
        Controls.Add (tableLayoutPanel3);
        Controls.Add (panel4);
        Controls.Add (panel2);
        Controls.Add (tableLayoutPanel1);
        Controls.Add (panel1);
        Controls.Add (panel5);
        Name = "ScriptView";
        Size = new Size (300, 600);
        Load += ScriptView_Load;
        ((System.ComponentModel.ISupportInitialize) pictureBox1).EndInit();
        ((System.ComponentModel.ISupportInitialize) pictureBox2).EndInit();
        // PerformLayout runs only for containers whose children auto-size.
        panel1.ResumeLayout (false);
        panel1.PerformLayout();
        tableLayoutPanel1.ResumeLayout (false);
        panel2.ResumeLayout (false);
        panel3.ResumeLayout (false);
        tableLayoutPanel2.ResumeLayout (false);
        tableLayoutPanel2.PerformLayout();
        panel4.ResumeLayout (false);
        panel5.ResumeLayout (false);
        panel5.PerformLayout();
        tableLayoutPanel3.ResumeLayout (false);
        ResumeLayout (false);
        }

    }
}
