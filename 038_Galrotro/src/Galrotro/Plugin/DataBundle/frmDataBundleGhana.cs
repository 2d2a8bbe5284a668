/*
 * Lets the user pick one of four bundle options and sends the matching USSD code through a VMCAPI
 * instance. The code replaces "%PARAM%" in Message. The send runs on a thread-pool thread while a
 * one-second WinForms timer on the UI thread polls RC. RC is the shared state: the worker sets OK
 * or Error through SetResult, Cancel sets Cancelled, and the timer sets Timeout after TIMEOUT
 * ticks. Once Cancelled is set, SetResult cannot replace it. Reply and error text reach the timer
 * through Plugin.Parameter, and the timer shows that text before hiding the form.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.LogEngine;


namespace Galrotro.Plugin.DataBundle
{
    public class frmDataBundleGhana : CommonDataBundle
    {
        #region Attributes
        /// <summary>
        /// Used both as the seconds passed to SendReceiveUssd and as the progress bar maximum that
        /// the tick counter is compared to, so with 1000 ms ticks the UI gives up after about 60
        /// seconds.
        /// </summary>
        private const int TIMEOUT = 60;
        private const string TITLE = "Purchase Information";
        private const string PLEASE_SELECT = "Please select the data bundle you wish to purchase:";
        private const string IMPORTANT = "IMPORTANT";
        private const string INFO = "This service is only available to \r\nPrepaid and TopUp accounts only. \r\nPostpaid customers please call your \r\nservice provider.";
        private const string LINK_TEXT = "View Data Bundle information online";
        private const string LINK = "http://www.operator.example/Personal/Internet/Mobile-Broadband.aspx";
        private const string OK = "Buy add-on";
        private const string CANCEL = "Cancel";
        private const string TIMEOUT_MESSAGE = "Code could not be verified.\n\nPlease try entering your code again in a few minutes.\n\nIf this error persists, please contact Support at your \nmobile network operator.";
        private const string ERROR_NO_TEXT = "No return text from SIM";
        private const string ERROR_INVALID_TEXT = "Invalid reply: ";
        /// <summary>
        /// Compared case-insensitively against the whole reply; any other reply is treated as an
        /// error.
        /// </summary>
        private const string SUCCESS = "you successfully subscribed to a data bundle";

        /// <summary>
        /// Created in btnOK_Click, used from the worker thread, and dropped when the form closes.
        /// </summary>
        private QUALALIA.VMCAPI qualalia;
        private RcCode RC;
        /// <summary>
        /// Guards the writes to RC from the Cancel button and from the worker's SetResult.
        /// </summary>
        private readonly object rcLock = new object();
        /// <summary>
        /// Counts timer ticks since OK was pressed.
        /// </summary>
        private int secondsTimeout;
        private System.Windows.Forms.Timer myTimer;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.RadioButton optM2;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.RadioButton optM1;
        private System.Windows.Forms.RadioButton optW1;
        private System.Windows.Forms.RadioButton optD1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.Label lblInfo1;

        /// <summary>
        /// NotStarted until OK is pressed, Running while waiting for a reply, then one of the
        /// terminal states.
        /// </summary>
        private enum RcCode
        {
            NotStarted = 0,
            Running = 1,
            OK = 2,
            Error = 3,
            Cancelled = 4,
            Timeout = 5,
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Replaces the designer texts with the constants and stores LINK as the data of the link
        /// label's first link.
        /// </summary>
        public frmDataBundleGhana()
        {
            InitializeComponent();
            this.Text = TITLE;
            this.lblHeader.Text = PLEASE_SELECT;
            this.lblNote.Text = IMPORTANT;
            this.lblInfo1.Text = INFO;
            this.linkLabel.Links[0].LinkData = LINK;
            this.linkLabel.Text = LINK_TEXT;
            this.btnOK.Text = OK;
            this.btnCancel.Text = CANCEL;
            RC = RcCode.NotStarted;
        }
        #endregion


        #region Events

        /// <summary>
        /// Stops the timer if it is still running so no tick fires after the form closes, then
        /// drops the API object.
        /// </summary>
        private void frmDataBundleGhana_FormClosing(object sender, FormClosingEventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                if (myTimer != null)
                {
                    ResetTimer();
                }
                if (qualalia != null)
                {
                    qualalia = null;
                }
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Opens the link data with Process.Start; any failure is only logged.
        /// </summary>
        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                string lnk = e.Link.LinkData as string;
                tracer.WriteTraceLine(lnk);
                Process.Start(lnk);
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// RC is set to Running before the timer starts because the tick treats every state other
        /// than Running and Cancelled as finished, so NotStarted would end the dialog on the first
        /// tick. OK is disabled to prevent a second send.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                secondsTimeout = 0;
                RC = RcCode.Running;
                myTimer = new System.Windows.Forms.Timer();
                myTimer.Interval = 1000;
                myTimer.Tick += new EventHandler(myTimer_Tick);
                myTimer.Start();
                this.btnOK.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;

                qualalia = new QUALALIA.VMCAPI();
                qualalia.Logging = false;
                // The states are read only to trace them.
                Galrotro.Data.States states = qualalia.ReadStates();
                tracer.WriteTraceLine(states);

                // The progress bar sits at the same location as the link label, so it replaces the
                // link on screen.
                this.linkLabel.Visible = false;
                this.progressBar1.Visible = true;
                this.progressBar1.Enabled = true;
                this.progressBar1.Maximum = TIMEOUT;

                string code = string.Empty;
                // Each option maps to one code; with none checked the error is logged and the
                // first code is used. For example, optW1 with Message "%PARAM%" gives "*125*5#".
                if (this.optD1.Checked) code = "*125*4#";
                else if (this.optW1.Checked) code = "*125*5#";
                else if (this.optM1.Checked) code = "*125*6#";
                else if (this.optM2.Checked) code = "*125*7#";
                else
                {
                    tracer.WriteErrorLine("NOT CHECKED!");
                    code = "*125*4#";
                }

                string ussdMessage = Message.Replace("%PARAM%", code);
                tracer.WriteTraceLine("Number=" + Number + ";Msg=" + ussdMessage);
                // Sending on a pool thread keeps the UI thread free, so the timer keeps ticking
                // during the blocking USSD call.
                ThreadPool.QueueUserWorkItem(new WaitCallback(delegate(object state)
                {
                    SendUssd(Number, ussdMessage);
                }));
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Cancelled is written under the lock so a reply arriving later cannot overwrite it.
        /// Hiding the form with Abort ends ShowDialog in the caller.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                lock (rcLock)
                {
                    RC = RcCode.Cancelled;
                }
                DialogResult = DialogResult.Abort;
                this.Hide();
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Each tick counts one second. At the limit it marks Timeout unless the user cancelled.
        /// Any terminal state other than Cancelled stops the timer, shows a message, and hides the
        /// form.
        /// </summary>
        private void myTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.Refresh();
                secondsTimeout++;
                if (secondsTimeout >= this.progressBar1.Maximum && RC != RcCode.Cancelled)
                {
                    RC = RcCode.Timeout;
                }

                if (RC != RcCode.Running && RC != RcCode.Cancelled)
                {
                    Tracer tracer = new Tracer(RC);
                    try
                    {
                        ResetTimer();
                        if (RC == RcCode.Timeout)
                        {
                            MessageBox.Show(string.Format(TIMEOUT_MESSAGE, RC.ToString()), TITLE,
                                MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                        else if (RC == RcCode.Error)
                        {
                            // For Error, Parameter holds "Invalid reply: " plus the reply, or the
                            // exception message set in SendUssd.
                            MessageBox.Show(this.Plugin.Parameter, TITLE,
                                MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else
                        {
                            // Reached for OK; falls back to ERROR_NO_TEXT if no text was stored.
                            if (this.Plugin.Parameter == null)
                            {
                                this.Plugin.Parameter = ERROR_NO_TEXT;
                            }
                            MessageBox.Show(this.Plugin.Parameter, TITLE,
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                        // Every outcome shown here, including Timeout and Error, ends the dialog
                        // with DialogResult.OK.
                        DialogResult = DialogResult.OK;
                        this.Hide();
                    }
                    catch (Exception ex)
                    {
                        tracer.WriteErrorLine(ex);
                    }
                    finally
                    {
                        tracer.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Stops the timer so a failing tick is not repeated every second.
                Trace.WriteLine("DataBundle-TimerTick: " + ex);
                ResetTimer();
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Nulls the field after disposing it, so the FormClosing check skips a timer that is
        /// already stopped.
        /// </summary>
        private void ResetTimer()
        {
            Tracer tracer = new Tracer(RC);
            try
            {
                myTimer.Stop();
                myTimer.Dispose();
                myTimer = null;
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Runs on a pool thread and blocks for up to TIMEOUT seconds. Parameter is written before
        /// SetResult so the tick has the text by the time it sees the terminal state. A null reply
        /// throws in ToLower and ends up as Error with the exception message.
        /// </summary>
        private void SendUssd(string number, string ussdMessage)
        {
            Tracer tracer = new Tracer(ussdMessage);
            try
            {
                string reply = qualalia.SendReceiveUssd(Galrotro.Data.USSD.Default, ussdMessage, TIMEOUT);
                if (reply.ToLower() == SUCCESS.ToLower())
                {
                    tracer.WriteTraceLine(reply);
                    this.Plugin.Parameter = reply;
                    SetResult(RcCode.OK);
                }
                else
                {
                    tracer.WriteErrorLine(reply);
                    this.Plugin.Parameter = ERROR_INVALID_TEXT + reply;
                    SetResult(RcCode.Error);
                }
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
                this.Plugin.Parameter = ex.Message;
                SetResult(RcCode.Error);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Takes the lock so that Cancelled always takes precedence over a late result from the
        /// worker.
        /// </summary>
        private void SetResult(RcCode rc)
        {
            lock (rcLock)
            {
                if (RC != RcCode.Cancelled)
                {
                    RC = rc;
                }
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout only. The constructor later overrides several of these texts, and the link label
        /// and progress bar share the position (12, 242).
        /// </summary>
        private void InitializeComponent()
        {
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.optM2 = new System.Windows.Forms.RadioButton();
            this.lblHeader = new System.Windows.Forms.Label();
            this.optM1 = new System.Windows.Forms.RadioButton();
            this.optW1 = new System.Windows.Forms.RadioButton();
            this.optD1 = new System.Windows.Forms.RadioButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblNote = new System.Windows.Forms.Label();
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(12, 242);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(196, 13);
            this.linkLabel.TabIndex = 33;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "Visit our web site for data Add on pricing";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // optM2
            // 
            this.optM2.AutoSize = true;
            this.optM2.Location = new System.Drawing.Point(12, 123);
            this.optM2.Name = "optM2";
            this.optM2.Size = new System.Drawing.Size(119, 17);
            this.optM2.TabIndex = 32;
            this.optM2.Text = "Two-month session ";
            this.optM2.UseVisualStyleBackColor = true;
            // 
            // lblHeader
            // 
            this.lblHeader.Location = new System.Drawing.Point(12, 20);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(238, 31);
            this.lblHeader.TabIndex = 31;
            this.lblHeader.Text = "Please select the data add on you wish to purchase";
            // 
            // optM1
            // 
            this.optM1.AutoSize = true;
            this.optM1.Location = new System.Drawing.Point(12, 100);
            this.optM1.Name = "optM1";
            this.optM1.Size = new System.Drawing.Size(118, 17);
            this.optM1.TabIndex = 30;
            this.optM1.Text = "One-month session ";
            this.optM1.UseVisualStyleBackColor = true;
            // 
            // optW1
            // 
            this.optW1.AutoSize = true;
            this.optW1.Location = new System.Drawing.Point(12, 77);
            this.optW1.Name = "optW1";
            this.optW1.Size = new System.Drawing.Size(112, 17);
            this.optW1.TabIndex = 29;
            this.optW1.Text = "One-week session";
            this.optW1.UseVisualStyleBackColor = true;
            // 
            // optD1
            // 
            this.optD1.AutoSize = true;
            this.optD1.Checked = true;
            this.optD1.Location = new System.Drawing.Point(12, 54);
            this.optD1.Name = "optD1";
            this.optD1.Size = new System.Drawing.Size(103, 17);
            this.optD1.TabIndex = 28;
            this.optD1.TabStop = true;
            this.optD1.Text = "One-day session";
            this.optD1.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(12, 242);
            this.progressBar1.MarqueeAnimationSpeed = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(235, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 27;
            this.progressBar1.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(151, 280);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 23);
            this.btnCancel.TabIndex = 26;
            this.btnCancel.Text = CANCEL;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(12, 280);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(101, 23);
            this.btnOK.TabIndex = 25;
            this.btnOK.Text = OK;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.Location = new System.Drawing.Point(12, 165);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(80, 13);
            this.lblNote.TabIndex = 24;
            this.lblNote.Text = IMPORTANT;
            // 
            // lblInfo1
            // 
            this.lblInfo1.Location = new System.Drawing.Point(12, 178);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(239, 61);
            this.lblInfo1.TabIndex = 34;
            this.lblInfo1.Text = "This service is only available to Prepaid and TopUp accounts only. Postpaid custo" +
                "mers please call your service provider.";
            // 
            // frmDataBundleGhana
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(271, 323);
            this.Controls.Add(this.lblInfo1);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.optM2);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.optM1);
            this.Controls.Add(this.optW1);
            this.Controls.Add(this.optD1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblNote);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDataBundleGhana";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = TITLE;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDataBundleGhana_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
