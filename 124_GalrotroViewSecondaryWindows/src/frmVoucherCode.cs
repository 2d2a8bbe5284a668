/*
 * A modal dialog where the user enters a voucher code, and optionally a password, which is then
 * sent through IVoucherData. OK stays disabled until the trimmed inputs reach the minimum lengths
 * set by the data object. Pressing OK suspends polling around Send and starts a timer. Each tick
 * advances a looping progress bar and checks voucherData.State, and once the state leaves
 * SendingRequest the dialog ends with OK. Cancel and a user close take their DialogResult from
 * voucherData.Cancel(). The parameterless constructor builds a test instance with no data object,
 * which skips every data-driven step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.LogEngine;
using Galrotro.Core.Contracts;
using System.Drawing;
using Galrotro.Resources;
using Galrotro.Data;
using Galrotro.Common;
using Galrotro.Base.Contracts;

namespace Galrotro.View.SecondaryWindows
{
    /// <summary>
    /// Summary description for frmVoucherCode.
    /// </summary>
    public class frmVoucherCode : DialogFormBase
    {
        #region Private constants

        /// <summary>
        /// The first tick comes 800 ms after OK is pressed. Later ticks come every 1000 ms.
        /// </summary>
        private const int MinTickMillisecs = 800;
        private const int TickMillisecs = 1000;

        #endregion


        #region Fields

        private readonly IVoucherData voucherData;
        private System.Windows.Forms.Timer timer;
        /// <summary>
        /// Marks that the next tick is the first, which reveals the progress controls and restores
        /// the full height.
        /// </summary>
        private bool firstTimerTick = true;
        /// <summary>
        /// True only for the parameterless constructor. In that case voucherData is null, so
        /// CommonInitialization, Cancel and FormClosing return before touching it.
        /// </summary>
        private bool uiTest;
        /// <summary>
        /// Lets OnPaint move focus to the code box only once, on the first paint.
        /// </summary>
        bool paintOnlyOnce = true;
        /// <summary>
        /// The spacing unit for the layout arithmetic below. Offsets are multiples of it, for
        /// example 5 * 5 = 25 pixels.
        /// </summary>
        int padding = 5;
        int yLocation;
        /// <summary>
        /// The height the form returns to on the first tick, so the progress label and bar fit
        /// again.
        /// </summary>
        int currentDefaultHeight;
        #endregion

        public event Action<Form, IVoucherData> ShowHelp;

        /// <summary>
        /// Initializes a new instance of the <see cref="frmVoucherCode"/> class.
        /// </summary>
        public frmVoucherCode()
        {
            // Set before CommonInitialization so that method returns early instead of reading the
            // null voucherData.
            this.uiTest = true;

            this.InitializeComponent();
            this.CommonInitialization();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="frmVoucherCode"/> class.
        /// </summary>
        /// <param name="voucherData">The voucher data.</param>
        public frmVoucherCode(IVoucherData voucherData)
        {
            // A null data object is rejected here, because every handler in the non-test path
            // dereferences it.
            if (voucherData == null) throw new ArgumentNullException("voucherData");

            this.voucherData = voucherData;
            try
            {
                this.InitializeComponent();
                // Must run before the layout code below, because it removes the progress label and
                // bar from Controls and disables OK.
                this.CommonInitialization();

                this.txtVoucherCode.MaxLength = this.voucherData.MaxLen;

                if (this.voucherData.UsePassword)
                {
                    this.txtPass.MaxLength = this.voucherData.PassMaxLen;
                    // The password TextChanged handler is wired only in this branch, so
                    // OnPasswordTextChanged runs only when UsePassword is true.
                    this.txtPass.TextChanged += OnPasswordTextChanged;
                    this.lblPass.Text = string.IsNullOrEmpty(this.voucherData.PassLabel) ? Strings.VoucherPassLabel
                                                                                    : this.voucherData.PassLabel;
                    // Captures the full designer height before shrinking, so the first tick can
                    // restore room for the progress controls.
                    currentDefaultHeight = Height;
                    // With designer sizes, txtPass is at Y 57 and 21 high, so the buttons move to
                    // 57 + 21 + 25 = 103.
                    yLocation = txtPass.Location.Y + txtPass.Height + 5 * padding;//the new location of the ok button
                    this.btnOK.Location = new Point(this.btnOK.Location.X, yLocation);
                    this.btnCancel.Location = new Point(this.btnCancel.Location.X, yLocation);
                    this.btnHelp.Location = new Point(this.btnHelp.Location.X, yLocation);
                    // Hides the progress area for now. With designer sizes this removes 13 + 20 +
                    // 25 = 58 pixels.
                    this.Height = this.Height - lblProgress.Height - this.vfProgressBar.Height - 5 * padding;
                }
                else
                {
                    this.Controls.Remove(lblPass);
                    this.Controls.Remove(txtPass);
                    // Without the password row, the restored height excludes the password box and
                    // 10 pixels of spacing.
                    currentDefaultHeight = this.Height - txtPass.Height - 2 * padding;
                    // The progress controls are repositioned although they are not in Controls
                    // yet. With designer sizes the label goes to 19 + 21 + 15 = 55, the bar to 55
                    // + 13 + 15 = 83, and the buttons to 19 + 21 + 25 = 65.
                    yLocation = txtVoucherCode.Location.Y + txtVoucherCode.Height + 3 * padding; //new location of the progress label
                    this.lblProgress.Location = new Point(lblProgress.Location.X, yLocation);
                    yLocation = lblProgress.Location.Y + lblProgress.Height + 3 * padding;//new location of the vfprogressbar
                    this.vfProgressBar.Location = new Point(this.vfProgressBar.Location.X, yLocation);
                    yLocation = txtVoucherCode.Location.Y + txtVoucherCode.Height + 5 * padding;//the new location of the OK button
                    this.btnOK.Location = new Point(this.btnOK.Location.X, yLocation);
                    this.btnCancel.Location = new Point(this.btnCancel.Location.X, yLocation);
                    this.btnHelp.Location = new Point(this.btnHelp.Location.X, yLocation);
                    // Shrinks by the password box, progress label, bar and 40 pixels of spacing,
                    // leaving only the code row and the buttons.
                    this.Height = this.Height - this.txtPass.Height - lblProgress.Height - this.vfProgressBar.Height - 8 * padding;
                }
                this.Update();
                Refresh();
            }
            catch (Exception ex)
            {
                // Construction errors are logged, not rethrown, so the caller still gets a form
                // even if this setup stopped partway through.
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void CommonInitialization()
        {
            List<Button> buttons = new List<Button>() { btnHelp, btnCancel, btnOK };
            ConfigureButtons(buttons);
            this.btnOK.Text = Strings.ButtonOK;
            this.btnCancel.Text = Strings.ButtonCancel;
            this.btnHelp.Text = Strings.StringHelp;
            // A test instance stops here, keeping the designer texts and creating no timer.
            if (this.uiTest)
            {
                return;
            }

            this.Text = string.IsNullOrEmpty(this.voucherData.Title) ? Strings.VoucherCodeTitle : this.voucherData.Title;
            this.lblInfo.Text = string.IsNullOrEmpty(this.voucherData.InfoLabel) ? Strings.VoucherCodeLabel
                                                                                    : this.voucherData.InfoLabel;
            this.lblProgress.Text = string.IsNullOrEmpty(this.voucherData.Progress) ? Strings.VoucherCodeRunning
                                                                                    : this.voucherData.Progress;
            Cursor.Current = Cursors.Default;
            // The bar starts at 1, so the first tick shows 2.
            this.vfProgressBar.Position = 1;
            // The timer is created but not started. OnButtonOKClick starts it.
            this.timer = new System.Windows.Forms.Timer();
            this.timer.Tick += OnTimerTick;
            this.timer.Interval = MinTickMillisecs;
            this.btnOK.Enabled = false;
            // The progress controls stay out of the form until the first timer tick adds them
            // back.
            this.Controls.Remove(this.vfProgressBar);
            this.Controls.Remove(this.lblProgress);
        }
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.Paint"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!paintOnlyOnce)
            {
                return;
            }
            // Puts the caret in the code box once the form is first painted.
            this.txtVoucherCode.Focus();
            paintOnlyOnce = false;
        }
        /// <summary>
        /// enables the OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVoucherCodeTextChanged(object sender, EventArgs e)
        {
            // Trims the text before measuring, so spaces never count toward MinLen. With MinLen 8
            // and no password, " ABCD1234 " trims to 8 characters and enables OK.
            this.txtVoucherCode.Text = this.txtVoucherCode.Text.Trim();
            if (this.txtVoucherCode.Text.Length >= this.voucherData.MinLen)
            {
                if (voucherData.UsePassword)
                {
                    // With a password in use, OK needs both fields at their minimum lengths,
                    // whichever field changed.
                    if (this.txtPass.Text.Length >= this.voucherData.PassMinLen)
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
        /// enables the OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPasswordTextChanged(object sender, EventArgs e)
        {
            this.txtPass.Text = this.txtPass.Text.Trim();
            // Mirrors the rule in OnVoucherCodeTextChanged from the password side, so typing in
            // either box re-evaluates both lengths.
            if (this.txtPass.Text.Length >= this.voucherData.PassMinLen)
            {
                if (voucherData.UsePassword)
                {
                    if (this.txtVoucherCode.Text.Length >= this.voucherData.MinLen)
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
        /// Handles the Tick event of the f_timer control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void OnTimerTick(object sender, EventArgs e)
        {
            try
            {
                if (firstTimerTick)
                {
                    firstTimerTick = false;
                    //don't show the progress bar and his label before the api was being called(now for certain)
                    Controls.Add(lblProgress);
                    Controls.Add(vfProgressBar);
                    yLocation = this.vfProgressBar.Location.Y + this.vfProgressBar.Height + 5 * padding;//the new location of the OK button
                    this.btnOK.Location = new Point(this.btnOK.Location.X, yLocation);
                    this.btnCancel.Location = new Point(this.btnCancel.Location.X, yLocation);
                    this.btnHelp.Location = new Point(this.btnHelp.Location.X, yLocation);

                    // Restores the height saved in the constructor.
                    this.Height = currentDefaultHeight;
                    Refresh();
                    // After the 800 ms first tick, switches to the steady 1000 ms interval.
                    this.timer.Interval = TickMillisecs;
                }

                var newPosition = this.vfProgressBar.Position;
                ++newPosition;
                // Wraps the position so the bar cycles. With MaxPosition 100, a position of 100
                // steps to 101 and wraps to 1.
                while (newPosition > this.vfProgressBar.MaxPosition)
                {
                    newPosition -= this.vfProgressBar.MaxPosition;
                }
                this.vfProgressBar.Position = newPosition;
                Refresh();

                // Any state other than SendingRequest ends the wait. Polling resumes through
                // ResetTimer, and the dialog returns OK.
                if (this.voucherData.State != L0TwoWayState.SendingRequest)
                {
                    this.ResetTimer();
                    logger.Log(TraceLevel.Verbose, "frmVoucherCode-myTimer_Tick: exit: " + this.voucherData);
                    this.DialogResult = DialogResult.OK;
                    this.Hide();
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "frmVoucherCode: OnTimerTick");
                // After a failure the timer stops and polling resumes, but the dialog stays open.
                this.ResetTimer();
            }
        }

        private void ResetTimer()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // Stopped, disposed and cleared in that order. Once cleared, the timer cannot
                    // tick again.
                    this.timer.Stop();
                    this.timer.Dispose();
                    this.timer = null;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
                finally
                {
                    // Runs even if stopping the timer throws, so polling is always requested to
                    // resume.
                    this.voucherData.RequestResumeM3Poll();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Form.HelpRequested"/> event.
        /// </summary>
        /// <param name="hevent">A <see cref="T:System.Windows.Forms.HelpEventArgs"/> that contains the event data.</param>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Routes F1 to the same path as the Help button. Setting Handled stops any further
            // handling of the request.
            this.OnHelpClick(this, EventArgs.Empty);
            hevent.Handled = true;
        }

        /// <summary>
        /// handles the framework help request by calling the Galrotro internal help
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHelpClick(object sender, EventArgs e)
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    // Copies the event to a local before the null check. Without a subscriber, the
                    // click does nothing.
                    var helpShow = ShowHelp;
                    if (helpShow != null)
                    {
                        helpShow(this,this.voucherData);
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the btnOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void OnButtonOKClick(object sender, System.EventArgs e)
        {
            var tracer = new Tracer();
            try
            {
                // Sent as an empty string when the voucher takes no password.
                var password = string.Empty;

                if (this.voucherData.UsePassword)
                {
                    password = this.txtPass.Text;
                }

                var code = this.txtVoucherCode.Text;

                // Polling is suspended only around Send. The finally block resumes it whether or
                // not Send succeeds.
                this.voucherData.RequestSuspendM3Poll();
                Cursor.Current = Cursors.WaitCursor;
                this.voucherData.Send(code, password);
                // The timer and the disabled OK button are reached only if Send returns. After an
                // exception, OK stays enabled so the user can retry.
                this.timer.Start();
                this.btnOK.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
            }
            catch (QualaliaException vmExcep)
            {
                DisplayMessages.ReportError(vmExcep);
                // Returns focus to the code box so the user can correct the entry.
                this.txtVoucherCode.Focus();
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                // Disposed by hand because the tracer is not in a using block.
                tracer.Dispose();
                this.voucherData.RequestResumeM3Poll();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="T:System.EventArgs"/> instance containing the event data.</param>
        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            // A test instance ignores Cancel and sets no DialogResult.
            if (uiTest)
            {
                return;
            }

            using (var tracer = new Tracer("RC=" + this.voucherData.State))
            {
                try
                {
                    // The result comes from the data object's Cancel, not from a fixed value. On a
                    // modally shown form, setting DialogResult also ends ShowDialog.
                    DialogResult = this.voucherData.Cancel();
                    this.Hide();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Called when [form closing].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (uiTest)
            {
                return;
            }

            using (var tracer = new Tracer(e.CloseReason + "; RC=" + this.voucherData.State))
            {
                try
                {
                    // Only a close started by the user cancels the voucher request. Other close
                    // reasons leave it alone.
                    if (e.CloseReason == CloseReason.UserClosing)
                    {
                        DialogResult = this.voucherData.Cancel();
                        this.Hide();
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Button btnHelp;
        private Galrotro.CommonDialogs.Notifications.VfProgressBar vfProgressBar;
        private System.Windows.Forms.Label lblProgress;
        private System.Windows.Forms.TextBox txtVoucherCode;
        private System.Windows.Forms.TextBox txtPass;
        private System.Windows.Forms.Label lblPass;

        #region Designer generated code

        /// <summary>
        /// Designer layout. The "???" texts are replaced in CommonInitialization, and the Y
        /// position 163 of the buttons is overwritten by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            //// ReSharper disable PossibleNullReferenceException
            this.lblInfo = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.vfProgressBar = new Galrotro.CommonDialogs.Notifications.VfProgressBar();
            this.lblProgress = new System.Windows.Forms.Label();
            this.txtVoucherCode = new System.Windows.Forms.TextBox();
            this.txtPass = new System.Windows.Forms.TextBox();
            this.lblPass = new System.Windows.Forms.Label();

            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Font = new System.Drawing.Font("Verdana", 8.25f);
            this.btnOK.Location = new System.Drawing.Point(47, 163);
            this.btnOK.TabIndex = 6;
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.OnButtonOKClick);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Font = new System.Drawing.Font("Verdana", 8.25f);
            this.btnCancel.Location = new System.Drawing.Point(148, 163);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.OnButtonCancelClick);
            // 
            // lblInfo
            // 
            this.lblInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInfo.AutoSize = true;
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo.Font = new System.Drawing.Font("Verdana", 8.25f);
            this.lblInfo.Location = new System.Drawing.Point(14, 19);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(25, 13);
            this.lblInfo.TabIndex = 0;
            this.lblInfo.Text = "???";
            // 
            // btnHelp
            // 
            this.btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnHelp.Font = new System.Drawing.Font("Verdana", 8.25f);
            this.btnHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnHelp.Location = new System.Drawing.Point(249, 163);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(82, 23);
            this.btnHelp.TabIndex = 8;
            this.btnHelp.Text = "???";
            this.btnHelp.UseVisualStyleBackColor = true;
            this.btnHelp.Click += new System.EventHandler(this.OnHelpClick);
            // 
            // vfProgressBar
            // 
            this.vfProgressBar.BarBorderColor = System.Drawing.Color.DodgerBlue;
            this.vfProgressBar.BarCenterColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.vfProgressBar.ColorBackGround = System.Drawing.Color.White;
            this.vfProgressBar.Location = new System.Drawing.Point(14, 116);
            this.vfProgressBar.MaxPosition = 100;
            this.vfProgressBar.MinPosition = 0;
            this.vfProgressBar.Name = "vfProgressBar";
            this.vfProgressBar.Position = 0;
            this.vfProgressBar.Size = new System.Drawing.Size(318, 20);
            this.vfProgressBar.TabIndex = 5;
            this.vfProgressBar.TabStop = false;
            this.vfProgressBar.Text = "vfProgressBar1";
            this.vfProgressBar.TextColor = System.Drawing.Color.Black;
            // 
            // lblProgress
            // 
            this.lblProgress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblProgress.AutoSize = true;
            this.lblProgress.BackColor = System.Drawing.Color.Transparent;
            this.lblProgress.Font = new System.Drawing.Font("Verdana", 8.25f);
            this.lblProgress.Location = new System.Drawing.Point(14, 89);
            this.lblProgress.Name = "lblProgress";
            this.lblProgress.Size = new System.Drawing.Size(25, 13);
            this.lblProgress.TabIndex = 4;
            this.lblProgress.Text = "???";
            // 
            // txtVoucherCode
            // 
            this.txtVoucherCode.Location = new System.Drawing.Point(182, 19);
            this.txtVoucherCode.Name = "txtVoucherCode";
            this.txtVoucherCode.Size = new System.Drawing.Size(149, 21);
            this.txtVoucherCode.TabIndex = 1;
            this.txtVoucherCode.TextChanged += new System.EventHandler(this.OnVoucherCodeTextChanged);
            // 
            // txtPass
            // 
            this.txtPass.Location = new System.Drawing.Point(182, 57);
            this.txtPass.Name = "txtPass";
            this.txtPass.Size = new System.Drawing.Size(149, 21);
            this.txtPass.TabIndex = 3;
            // 
            // lblPass
            // 
            this.lblPass.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPass.AutoSize = true;
            this.lblPass.BackColor = System.Drawing.Color.Transparent;
            this.lblPass.Font = new System.Drawing.Font("Verdana", 8.25f);
            this.lblPass.Location = new System.Drawing.Point(14, 57);
            this.lblPass.Name = "lblPass";
            this.lblPass.Size = new System.Drawing.Size(25, 13);
            this.lblPass.TabIndex = 2;
            this.lblPass.Text = "???";
            // 
            // frmVoucherCode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(347, 203);
            this.Controls.Add(this.txtPass);
            this.Controls.Add(this.lblPass);
            this.Controls.Add(this.txtVoucherCode);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.vfProgressBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Location = new System.Drawing.Point(0, 0);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmVoucherCode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.vfProgressBar, 0);
            this.Controls.SetChildIndex(this.lblProgress, 0);
            this.Controls.SetChildIndex(this.lblInfo, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.btnHelp, 0);
            this.Controls.SetChildIndex(this.txtVoucherCode, 0);
            this.Controls.SetChildIndex(this.lblPass, 0);
            this.Controls.SetChildIndex(this.txtPass, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
            //// ReSharper restore PossibleNullReferenceException
        }

        #endregion
    }
}
