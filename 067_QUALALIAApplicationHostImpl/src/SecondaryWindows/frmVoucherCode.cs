/*
 * Modal dialog that collects a voucher code, plus a password when Voucher.UsePass is true, sends
 * it through OpcoSettings.Profile.Voucher and waits for the outcome. The text-changed handlers
 * enable OK only while the inputs meet the configured minimum lengths. OK suspends the M3 poll,
 * calls Send and starts a timer. The timer's first tick reveals the progress area and restores the
 * height saved by the constructor; later ticks cycle the bar until the voucher state leaves
 * PROCESSING, and then the dialog hides with DialogResult.OK. Cancel and a user close call
 * Voucher.Cancel and use its return value as the dialog result.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Adapter;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace QUALALIA.ApplicationHost.Impl.SecondaryWindows
{
    internal class frmVoucherCode : DialogFormBase
    {
        /// <summary>
        /// Raised both by the Help button and by F1; the form does not show help itself.
        /// </summary>
        internal event EventHandler ShowHelp;

        /// <summary>
        /// Lets the first timer tick lay out the progress area once; later ticks only advance the
        /// bar.
        /// </summary>
        private bool firstTimerTick = true;
        /// <summary>
        /// Makes OnPaint move focus to the code box on the first paint only.
        /// </summary>
        private bool paintOnlyOnce = true;
        /// <summary>
        /// Base spacing unit; the layout code uses multiples of it (3, 5 or 8 times) for gaps
        /// between rows.
        /// </summary>
        private const int padding = 5;

        /// <summary>
        /// Created in CommonInitialization, started by OK, and stopped, disposed and set to null by
        /// ResetTimer.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Set only by the parameterless constructor; in that mode no timer is created and the
        /// profile-driven texts and the cancel and close handling are skipped.
        /// </summary>
        private bool uiTest;
        /// <summary>
        /// Scratch Y coordinate reused by each layout step, each time for whatever row is being
        /// placed.
        /// </summary>
        private int yLocation;
        /// <summary>
        /// Form height with the progress area visible, saved by the constructor and restored on the
        /// first timer tick.
        /// </summary>
        private int currentDefaultHeight;

        #region Constructors/Disposing

        private readonly IServiceManager serviceManager = null;

        /// <summary>
        /// Form constructor (mandatory)
        /// </summary>
        public frmVoucherCode()
        {
            // Must be set before CommonInitialization, which checks it to stop after the button
            // texts.
            uiTest = true;
            InitializeComponent();
            CommonInitialization();
        }

        /// <summary>
        /// Form constructor 
        /// </summary>
        /// <param name="serviceManager"></param>
        public frmVoucherCode(IServiceManager serviceManager)
        {
            // This constructor depends on the service manager for suspending and resuming the M3
            // poll, so null is rejected before any UI is built.
            if (serviceManager == null) throw new ArgumentNullException(nameof(serviceManager));
            this.serviceManager = serviceManager;
            try
            {
                InitializeComponent();
                // KeyPreview lets the form see F1 even while a text box has focus.
                KeyPreview = true;
                KeyDown += OnKeyDown;

                CommonInitialization();

                // auxilary information
                txtVoucherCode.MaxLength = OpcoSettings.Profile.Voucher.MaxLen;

                // With a password, the buttons go below the password box and the form shrinks by
                // the hidden progress area. Example: for a password box at Y 57 that is 21 high,
                // the buttons land at 57 + 21 + 25 = 103.
                if (OpcoSettings.Profile.Voucher.UsePass == true)
                {
                    txtPass.MaxLength = OpcoSettings.Profile.Voucher.PassMaxLen;
                    txtPass.TextChanged += OnPasswordTextChanged;
                    lblPass.Text = string.IsNullOrEmpty(OpcoSettings.Profile.Voucher.VoucherPassLabel) ? Strings.VoucherPassLabel : OpcoSettings.Profile.Voucher.VoucherPassLabel;

                    // The full height is saved before shrinking so the first timer tick can
                    // restore it.
                    this.currentDefaultHeight = Height;
                    this.yLocation = txtPass.Location.Y + txtPass.Height + 5 * padding;
                    btnOK.Location = new Point(btnOK.Location.X, yLocation);
                    btnCancel.Location = new Point(btnCancel.Location.X, yLocation);
                    btnHelp.Location = new Point(btnHelp.Location.X, yLocation);
                    // Shrinks by the progress label, the bar and 25 px of gaps, the space
                    // CommonInitialization freed by removing them.
                    Height -= (lblProgress.Height + vfProgressBar.Height + 5 * padding);
                }
                else
                {
                    // Without a password, its row is removed, the progress label and bar move up
                    // to sit below the code box, and the saved height loses the password row.
                    Controls.Remove(lblPass);
                    Controls.Remove(txtPass);

                    this.currentDefaultHeight = Height - txtPass.Height - 2 * padding;
                    yLocation = txtVoucherCode.Location.Y + txtVoucherCode.Height + 3 * padding;
                    lblProgress.Location = new Point(lblProgress.Location.X, yLocation);
                    yLocation = lblProgress.Location.Y + lblProgress.Height + 3 * padding;
                    vfProgressBar.Location = new Point(vfProgressBar.Location.X, yLocation);
                    // Buttons sit 25 px under the code box for now; the first timer tick moves
                    // them below the progress bar.
                    yLocation = txtVoucherCode.Location.Y + txtVoucherCode.Height + 5 * padding;
                    btnOK.Location = new Point(btnOK.Location.X, yLocation);
                    btnCancel.Location = new Point(btnCancel.Location.X, yLocation);
                    btnHelp.Location = new Point(btnHelp.Location.X, yLocation);
                    // Shrinks by the password row, the progress area and 40 px of gaps, leaving
                    // only the code row and the buttons visible.
                    Height -= (txtPass.Height + lblProgress.Height + vfProgressBar.Height + 8 * padding);
                }

                Update();
                Refresh();
            }
            catch (Exception exception)
            {
                // Layout errors are logged and the form is still created with whatever layout was
                // reached.
                logger.Log(TraceLevel.Error, exception);
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the form and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Form initialization

        #region Designer code

        private IContainer components;

        private Label lblInfo;
        private Button btnHelp;
        private Galrotro.CommonDialogs.Notifications.VfProgressBar vfProgressBar;
        private Label lblProgress;
        private TextBox txtVoucherCode;
        private TextBox txtPass;
        private Label lblPass;

        /// <summary>
        /// Designer layout with all seven controls added; the "???" texts are replaced in
        /// CommonInitialization. Each SetChildIndex(..., 0) brings a control to the front, so
        /// txtPass, handled last, ends up frontmost.
        /// </summary>
        private void InitializeComponent()
        {
            lblInfo = new Label();
            btnHelp = new Button();
            vfProgressBar = new Galrotro.CommonDialogs.Notifications.VfProgressBar();
            lblProgress = new Label();
            txtVoucherCode = new TextBox();
            txtPass = new TextBox();
            lblPass = new Label();
            SuspendLayout();
            // 
            // btnOK
            // 
            btnOK.FlatStyle = FlatStyle.System;
            btnOK.Font = new Font("Verdana", 8.25F);
            btnOK.Location = new Point(47, 163);
            btnOK.TabIndex = 6;
            btnOK.Text = "???";
            btnOK.Click += OnButtonOKClick;
            // 
            // btnCancel
            // 
            btnCancel.FlatStyle = FlatStyle.System;
            btnCancel.Font = new Font("Verdana", 8.25F);
            btnCancel.Location = new Point(148, 163);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "???";
            btnCancel.Click += OnButtonCancelClick;
            // 
            // lblInfo
            // 
            lblInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblInfo.AutoSize = true;
            lblInfo.BackColor = Color.Transparent;
            lblInfo.Font = new Font("Verdana", 8.25F);
            lblInfo.Location = new Point(14, 19);
            lblInfo.Name = "lblInfo";
            lblInfo.Size = new Size(25, 13);
            lblInfo.TabIndex = 0;
            lblInfo.Text = "???";
            // 
            // btnHelp
            // 
            btnHelp.FlatStyle = FlatStyle.System;
            btnHelp.Font = new Font("Verdana", 8.25F);
            btnHelp.ImeMode = ImeMode.NoControl;
            btnHelp.Location = new Point(249, 163);
            btnHelp.Name = "btnHelp";
            btnHelp.Size = new Size(82, 23);
            btnHelp.TabIndex = 8;
            btnHelp.Text = "???";
            btnHelp.UseVisualStyleBackColor = true;
            btnHelp.Click += OnHelpClick;
            // 
            // vfProgressBar
            // 
            vfProgressBar.BarBorderColor = Color.DodgerBlue;
            vfProgressBar.BarCenterColor = Color.FromArgb(0, 0, 192);
            vfProgressBar.ColorBackGround = Color.White;
            vfProgressBar.Location = new Point(14, 116);
            vfProgressBar.MaxPosition = 100;
            vfProgressBar.MinPosition = 0;
            vfProgressBar.Name = "vfProgressBar";
            vfProgressBar.Position = 0;
            vfProgressBar.Size = new Size(318, 20);
            vfProgressBar.TabIndex = 5;
            vfProgressBar.TabStop = false;
            vfProgressBar.Text = "vfProgressBar1";
            vfProgressBar.TextColor = Color.Black;
            // 
            // lblProgress
            // 
            lblProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblProgress.AutoSize = true;
            lblProgress.BackColor = Color.Transparent;
            lblProgress.Font = new Font("Verdana", 8.25F);
            lblProgress.Location = new Point(14, 89);
            lblProgress.Name = "lblProgress";
            lblProgress.Size = new Size(25, 13);
            lblProgress.TabIndex = 4;
            lblProgress.Text = "???";
            // 
            // txtVoucherCode
            // 
            txtVoucherCode.Location = new Point(182, 19);
            txtVoucherCode.Name = "txtVoucherCode";
            txtVoucherCode.Size = new Size(149, 21);
            txtVoucherCode.TabIndex = 1;
            txtVoucherCode.TextChanged += OnVoucherCodeTextChanged;
            // 
            // txtPass
            // 
            txtPass.Location = new Point(182, 57);
            txtPass.Name = "txtPass";
            txtPass.Size = new Size(149, 21);
            txtPass.TabIndex = 3;
            // 
            // lblPass
            // 
            lblPass.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            lblPass.AutoSize = true;
            lblPass.BackColor = Color.Transparent;
            lblPass.Font = new Font("Verdana", 8.25F);
            lblPass.Location = new Point(14, 57);
            lblPass.Name = "lblPass";
            lblPass.Size = new Size(25, 13);
            lblPass.TabIndex = 2;
            lblPass.Text = "???";
            // 
            // frmVoucherCode
            // 
            AutoScaleDimensions = new SizeF(7F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            ClientSize = new Size(347, 203);
            Controls.Add(txtPass);
            Controls.Add(lblPass);
            Controls.Add(txtVoucherCode);
            Controls.Add(btnHelp);
            Controls.Add(lblInfo);
            Controls.Add(lblProgress);
            Controls.Add(vfProgressBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Location = new Point(0, 0);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmVoucherCode";
            StartPosition = FormStartPosition.CenterParent;
            FormClosing += OnFormClosing;
            Controls.SetChildIndex(btnOK, 0);
            Controls.SetChildIndex(vfProgressBar, 0);
            Controls.SetChildIndex(lblProgress, 0);
            Controls.SetChildIndex(lblInfo, 0);
            Controls.SetChildIndex(btnCancel, 0);
            Controls.SetChildIndex(btnHelp, 0);
            Controls.SetChildIndex(txtVoucherCode, 0);
            Controls.SetChildIndex(lblPass, 0);
            Controls.SetChildIndex(txtPass, 0);
            ResumeLayout(false);
            PerformLayout();

        }

        #endregion

        /// <summary>
        /// Common initialization portions
        /// </summary>
        private void CommonInitialization()
        {
            btnOK.Text = Strings.ButtonOK;
            btnCancel.Text = Strings.ButtonCancel;
            btnHelp.Text = Strings.StringHelp;

            // Stops here in test mode, before anything that reads the profile or creates the
            // timer.
            if (uiTest)
            {
                return;
            }

            // Each text uses the profile's own value when one is set, otherwise the default
            // resource string.
            Text = string.IsNullOrEmpty(OpcoSettings.Profile.Voucher.VoucherCodeTitle) ? Strings.VoucherCodeTitle : OpcoSettings.Profile.Voucher.VoucherCodeTitle;
            lblInfo.Text = string.IsNullOrEmpty(OpcoSettings.Profile.Voucher.VoucherCodeLabel) ? Strings.VoucherCodeLabel : OpcoSettings.Profile.Voucher.VoucherCodeLabel;
            lblProgress.Text = string.IsNullOrEmpty(OpcoSettings.Profile.Voucher.VoucherCodeRunning) ? Strings.VoucherCodeRunning : OpcoSettings.Profile.Voucher.VoucherCodeRunning;

            Cursor.Current = Cursors.Default;
            // The bar starts at 1; each tick adds one and wraps past the maximum.
            vfProgressBar.Position = 1;

            // The timer is only created here and does not run until OK starts it.
            timer = new System.Windows.Forms.Timer();
            timer.Tick += OnTimerTick;
            timer.Interval = 800; // for the first tick
            // Stays disabled until the text-changed handlers see inputs that are long enough.
            btnOK.Enabled = false;

            // The progress label and bar are hidden until sending starts; the first timer tick
            // adds them back.
            Controls.Remove(vfProgressBar);
            Controls.Remove(lblProgress);
        }
        #endregion
        #region Painting

        /// <summary>
        /// Paints the form
        /// </summary>
        /// <param name="ev"></param>
        protected override void OnPaint(PaintEventArgs ev)
        {
            // Focus is set on the first paint because the form must be visible for Focus to take
            // effect.
            if (paintOnlyOnce == false)
            {
                return;
            }

            txtVoucherCode.Focus();
            paintOnlyOnce = false;
        }

        #endregion
        #region UI


        /// <summary>
        /// Monitors voucher code input 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVoucherCodeTextChanged(object sender, EventArgs e)
        {
            // Writing back the trimmed text can raise TextChanged again; the second pass finds
            // nothing to trim and leaves the text as it is.
            txtVoucherCode.Text = txtVoucherCode.Text.Trim();

            // OK is enabled only when the code has at least MinLen characters and, when UsePass is
            // true, the password has at least PassMinLen. Example: with MinLen 8 and PassMinLen 4,
            // a 10-character code with a 3-character password leaves OK disabled.
            if (txtVoucherCode.Text.Length >= OpcoSettings.Profile.Voucher.MinLen)
            {
                if (OpcoSettings.Profile.Voucher.UsePass == true)
                {
                    if (txtPass.Text.Length >= OpcoSettings.Profile.Voucher.PassMinLen)
                    {
                        btnOK.Enabled = true;
                    }
                    else
                    {
                        btnOK.Enabled = false;
                    }
                }
                else
                {
                    btnOK.Enabled = true;
                }
            }
            else
            {
                btnOK.Enabled = false;
            }
        }

        /// <summary>
        /// Monitors voucher pass input 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPasswordTextChanged(object sender, EventArgs e)
        {
            // Mirrors OnVoucherCodeTextChanged, so editing either box rechecks both lengths.
            txtPass.Text = txtPass.Text.Trim();

            if (txtPass.Text.Length >= OpcoSettings.Profile.Voucher.PassMinLen)
            {
                if (OpcoSettings.Profile.Voucher.UsePass == true)
                {
                    if (txtVoucherCode.Text.Length >= OpcoSettings.Profile.Voucher.MinLen)
                    {
                        btnOK.Enabled = true;
                    }
                    else
                    {
                        btnOK.Enabled = false;
                    }
                }
                else
                {
                    btnOK.Enabled = true;
                }
            }
            else
            {
                btnOK.Enabled = false;
            }
        }

        /// <summary>
        /// Does a sending progress visualization boxes and monitors a result of an operation
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                // The first tick lays out the progress area once, because CommonInitialization
                // removed the label and bar from the form.
                if (firstTimerTick)
                {
                    firstTimerTick = false;

                    Controls.Add(lblProgress);
                    Controls.Add(vfProgressBar);

                    // The buttons move 25 px below the bar, and the height saved by the
                    // constructor makes room for the progress area.
                    yLocation = vfProgressBar.Location.Y + vfProgressBar.Height + 5 * padding;
                    btnOK.Location = new Point(btnOK.Location.X, yLocation);
                    btnCancel.Location = new Point(btnCancel.Location.X, yLocation);
                    btnHelp.Location = new Point(btnHelp.Location.X, yLocation);
                    Height = this.currentDefaultHeight;

                    Refresh();

                    // Later ticks come every second instead of after the initial 800 ms.
                    timer.Interval = 1000; // to slow down
                }

                var position = vfProgressBar.Position;
                ++position;

                // for the cycling effect
                for (; position > vfProgressBar.MaxPosition; position -= vfProgressBar.MaxPosition) { }

                // The loop above wraps the position back into range. Example: with MaxPosition
                // 100, position 101 becomes 1.
                vfProgressBar.Position = position;
                Refresh();

                // Any state other than PROCESSING ends the wait; the dialog reports OK whatever
                // that state is, and callers can read the outcome from the voucher profile.
                if (OpcoSettings.Profile.Voucher.State != L0TwoWayState.PROCESSING)
                {
                    ResetTimer();
                    logger.Log(TraceLevel.Verbose, "frmVoucherCode-myTimer_Tick: exit: " + OpcoSettings.Profile.Voucher);
                    DialogResult = DialogResult.OK;
                    Hide();
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Error, exception, "frmVoucherCode: OnTimerTick");
                ResetTimer();
            }
        }

        /// <summary>
        /// Reset timer
        /// </summary>
        private void ResetTimer()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // After this the timer field is null, so ResetTimer and OK expect a timer
                    // created by CommonInitialization.
                    timer.Stop();
                    timer.Dispose();
                    timer = null;
                }
                catch (Exception exception)
                {
                    tracer.WriteErrorLine(exception);
                }
                finally
                {
                    // Runs even if stopping the timer fails, so the poll suspended by OK resumes
                    // once the wait ends.
                    serviceManager.ResumeM3Poll();
                }
            }
        }

        /// <summary>
        /// Key down event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Only F1 is handled; all other keys go on to the focused control as usual.
            if (e.KeyCode != Keys.F1) return;

            using (var tracer = new Tracer())
            {
                try
                {
                    // Raise the help event
                    var help = ShowHelp;
                    // The delegate is copied first so a handler that unsubscribes between the
                    // check and the call cannot cause a null call.
                    help?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception exception)
                {
                    tracer.WriteErrorLine(exception);
                }
            }
        }

        /// <summary>
        /// Raises the help event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHelpClick(object sender, EventArgs e)
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // Raise the help event
                    var help = ShowHelp;
                    help?.Invoke(this, EventArgs.Empty);
                }
                catch (Exception exception)
                {
                    tracer.WriteErrorLine(exception);
                }
            }
        }

        /// <summary>
        /// Send the voucher code
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonOKClick(object sender, EventArgs e)
        {
            var tracer = new Tracer();
            try
            {
                // Without a password, Send receives an empty string instead of the hidden box's
                // text.
                string pass = string.Empty;
                if (OpcoSettings.Profile.Voucher.UsePass == true)
                {
                    pass = txtPass.Text;
                }
                string code = txtVoucherCode.Text;

                // The poll is suspended around Send. Because the finally block also runs after the
                // return on success, ResumeM3Poll is called right after Send there as well, and
                // the cursor goes back to the default.
                serviceManager.SuspendM3Poll();
                Cursor.Current = Cursors.WaitCursor;

                OpcoSettings.Profile.Voucher.Send(code, pass, OpcoSettings.Profile, MisaliaSettings.Profile);
                // The timer starts only if Send returned without throwing, so a failed send leaves
                // the form idle with the inputs editable.
                timer.Start();
                btnOK.Enabled = false;

                Cursor.Current = Cursors.WaitCursor;
                return;
            }
            catch (QualaliaException exception)
            {
                // A QualaliaException is shown to the user and focus goes back to the code so it
                // can be fixed; other errors are only traced.
                DisplayMessages.ReportError(exception);
                txtVoucherCode.Focus();
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception);
            }
            finally
            {
                // The tracer is disposed here by hand because it is created outside a using block.
                tracer.Dispose();
                serviceManager.ResumeM3Poll();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Cancels the voucher operation and closes the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            if (uiTest)
            {
                return;
            }

            using var tracer = new Tracer("RC=" + OpcoSettings.Profile.Voucher.State);
            try
            {
                // The dialog result comes from Voucher.Cancel, so a caller can tell a cancel from
                // a completed wait.
                DialogResult = OpcoSettings.Profile.Voucher.Cancel();
                Hide();
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception);
            }
        }

        /// <summary>
        /// Cancels the process if the form was closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (uiTest)
            {
                return;
            }

            using var tracer = new Tracer(e.CloseReason + "; RC=" + OpcoSettings.Profile.Voucher.State);
            try
            {
                // Only a close started by the user cancels the voucher; any other close reason
                // lets the form close without calling Cancel.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    DialogResult = OpcoSettings.Profile.Voucher.Cancel();
                    Hide();
                }
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception);
            }
        }

        #endregion

        #region Test area

        /// <summary>
        /// Conditional("DEBUG") removes every call to this method from builds without DEBUG
        /// defined.
        /// </summary>
        [Conditional("DEBUG")]
        private void TEST(int i)
        {
            if (i != 12)
            {
                return;
            }

            // Only the argument 12 reaches this point, and the queued work item does nothing.
            ThreadPool.QueueUserWorkItem((WaitCallback)(delegate
            {
            }));
        }

        /// <summary>
        /// Test voucher receiving 
        /// </summary>
        [Conditional("DEBUG")]
        private void TEST()
        {
            using var tracer = new Tracer();
            try
            {
                OpcoSettings.Profile.Voucher.ShowOriginal = true;
                // Builds a response that starts with ResultOkPattern, as a success reply would,
                // then injects it through the voucher's channel.
                string response = $"{OpcoSettings.Profile.Voucher.ResultOkPattern} Voucher {DateTime.Now}";

                // SMS goes through RemoveSpecialIncomingSMS using the voucher's incoming number,
                // USSD goes through HandleSpecialUssd, and WAP does nothing.
                switch (OpcoSettings.Profile.Voucher.Type)
                {
                    case ChannelType.SMS_TEXT:
                        string number = OpcoSettings.Profile.Voucher.InSMS.Number;
                        string seatId = string.Empty;
                        OpcoSettings.Profile.RemoveSpecialIncomingSMS(number, response, DateTime.Now, MisaliaSettings.Profile, L0MessageClass.INCOMING_INBOX, out seatId);
                        break;
                    case ChannelType.USSD_HEX:
                        HandleSpecialUssd(response, USSD.USSD_RemoveApp);
                        break;
                    case ChannelType.WAP_URL:
                        break;
                }
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception);
            }
        }

        private void HandleSpecialUssd(string message, USSD type)
        {
            // The USSD test handler is resolved from the core instance provider on every call, not
            // cached.
            var coreProvider = Galrotro.Core.CoreInstanceProvider.CoreInstanceProvider.Instance;
            var specialUssdHandler = coreProvider.GetInstanceOf<ITestSpecialUssd>();
            specialUssdHandler.HandleSpecialUssd(message, type);
        }
        #endregion
    }
}
