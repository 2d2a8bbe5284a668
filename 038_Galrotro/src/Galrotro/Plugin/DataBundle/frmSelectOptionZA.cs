/*
 * Lets the user pick a radio option, builds an outgoing message from its Tag, sends it on a pool
 * thread through Simu, and waits for the reply with a one-second UI timer. The worker only writes
 * responseMessage. Each tick reads it, moves RC out of PENDING to COMPLETE or TIMEOUT, then shows
 * the result and hides the form with DialogResult.OK. Cancel sets RC to ERROR, stops the timer and
 * hides the form with Abort. SendPattern and Simu must be set before Buy is clicked.
 */
using System;
using System.Windows.Forms;
using Galrotro.Data;
using Galrotro.LogEngine;
using System.Threading;

namespace Galrotro.Plugin.DataBundle
{


    public class frmSelectOptionZA : CommonDataBundle
    {


        #region "Variables"
        /// <summary>
        /// Template whose "%PARAM%" is replaced by the chosen option's Tag; for example, a pattern
        /// "X%PARAM%" with Tag "3" sends "X3".
        /// </summary>
        public string SendPattern { get; set; }
        /// <summary>
        /// Written by SendReceive on the pool thread and polled by the timer; empty means no reply
        /// yet, so it is cleared before each send.
        /// </summary>
        string responseMessage = string.Empty;
        #endregion


        public frmSelectOptionZA()
        {
            InitializeComponent();
            // The tick handler treats any state other than PENDING as finished, so RC must become
            // PENDING before the timer starts.
            this.RC = TwoWayState.NONE;

        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                responseMessage = string.Empty;
                // Null when no visible, tagged option is checked; in that case nothing is sent and
                // only a trace line is written.
                string selectedServiceCode = GetSelectedOption(tracer);
                if (selectedServiceCode != null)
                {
                    // Prevents a second click from starting another send while one is pending.
                    btnOK.Enabled = false;
                    Cursor.Current = Cursors.WaitCursor;
                    string sendMessage = SendPattern.Replace("%PARAM%", selectedServiceCode);
                    tracer.WriteTraceLine("SendMessage=" + sendMessage);

                    // Restarts the tick count so each send waits the full Timeout ticks.
                    secondsTimeout = 0;
                    progressBar1.Visible = true;
                    progressBar1.Enabled = true;
                    progressBar1.Maximum = Timeout;

                    // Set before the timer starts; with RC still NONE, the first tick would treat
                    // the request as finished and show an empty reply.
                    this.RC = TwoWayState.PENDING;
                    this.myTimer = new System.Windows.Forms.Timer();
                    this.myTimer.Interval = 1000;
                    this.myTimer.Tick += new EventHandler(myTimer_Tick);
                    // The timer is running before the request is queued to the thread pool, so the
                    // wait is counted from the send and the UI stays responsive.
                    this.myTimer.Start();
                    
                    //async request/response
                    ThreadPool.QueueUserWorkItem(p => SendReceive(sendMessage));
                }
                else
                {
                    tracer.WriteErrorLine("Nothing selected!");
                }
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
                // Any exception while building or starting the request is shown with the
                // ErrorMessage prefix.
                MessageBox.Show(this.ErrorMessage + Environment.NewLine + ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Returns the Tag of the first checked control that is named "opt…", visible and tagged.
        /// Every matching control is cast to RadioButton, so any control meeting those conditions
        /// must be one.
        /// </summary>
        private string GetSelectedOption(Tracer tracer)
        {
            RadioButton optionControl = null;
            foreach (Control item in CommonDataBundle.GetChildControls(this))
            {
                if ((item.Name.StartsWith("opt")) && (item.Visible) && (item.Tag != null))
                {
                    optionControl = (RadioButton)item;
                    if (optionControl.Checked)
                    {
                        tracer.WriteTraceLine("Checked: " + item.Name + " Tag=" + item.Tag.ToString());
                        return item.Tag.ToString();
                    }
                }
            }
            return null;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                // Leaving PENDING and stopping a running timer ends the wait.
                this.RC = TwoWayState.ERROR;
                // myTimer is null before the first send and after ResetTimer, so the timer is only
                // stopped if one is running.
                if (myTimer != null)
                {
                    ResetTimer();
                }
                DialogResult = System.Windows.Forms.DialogResult.Abort;
                 Hide();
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
        /// Counts one second per tick. The TIMEOUT check runs before the reply check, so a reply
        /// present on the last tick still wins. With Timeout 60, the 60th tick sets TIMEOUT, but a
        /// non-empty responseMessage turns RC into COMPLETE.
        /// </summary>
        void myTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.Refresh();
                secondsTimeout++;
                if (secondsTimeout >= progressBar1.Maximum)
                {
                    this.RC = TwoWayState.TIMEOUT;
                }
                if (!string.IsNullOrEmpty(responseMessage))
                {
                    this.RC = TwoWayState.COMPLETE;
                }
                if (this.RC != TwoWayState.PENDING)
                {
                    MessageBoxIcon icon;
                    string message = string.Empty;
                    Tracer tracer = new Tracer(RC);
                    
                    try
                    {
                        // Stops the timer before MessageBox.Show pumps messages, so no further
                        // tick can open a second box.
                        ResetTimer();
                        if (this.RC == TwoWayState.TIMEOUT)
                        {
                            message = String.Format(TimeoutMessage, RC.ToString());
                            icon = MessageBoxIcon.Exclamation;
                        }
                        else
                        {
                            // The icon comes from the lower-cased reply: containing OkPattern
                            // gives Asterisk, else containing ErrorPattern gives Exclamation, else
                            // None. For example, "Transaction Successful." gives Asterisk.
                            message = responseMessage;
                            string test = responseMessage.ToLower();
                            if (test.Contains(OkPattern))
                            {
                                icon = MessageBoxIcon.Asterisk;
                            }
                            else if (test.Contains(ErrorPattern))
                            {
                                icon = MessageBoxIcon.Exclamation;
                            }
                            else
                            {
                                icon = MessageBoxIcon.None;
                            }
                        }
                        tracer.WriteTraceLine(icon + ": " + message);
                        MessageBox.Show(message, this.Title, MessageBoxButtons.OK, icon);
                        // Both COMPLETE and TIMEOUT end with DialogResult.OK; only Cancel uses
                        // Abort.
                        this.DialogResult = DialogResult.OK;
                        this.Hide();

                    }
                    catch (Exception ex)
                    {
                        tracer.WriteErrorLine(ex);
                        MessageBox.Show(this.ErrorMessage + Environment.NewLine + ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                    finally
                    {
                        tracer.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs to System.Diagnostics trace and stops the timer so the failure does not
                // repeat every second.
                System.Diagnostics.Trace.WriteLine("DataBundle-TimerTick: " + ex);
                ResetTimer();
            }
        }

        /// <summary>
        /// Stops and releases the timer, clears myTimer so Cancel can detect that it is idle, and
        /// hides the progress bar; any exception is only logged.
        /// </summary>
        private void ResetTimer()
        {
            Tracer tracer = new Tracer(RC);
            try
            {
                myTimer.Stop();
                myTimer.Dispose();
                myTimer = null;
                progressBar1.Enabled = false;
                progressBar1.Visible = false;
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
        /// Runs on a pool thread and blocks until SendReceiveUssd returns. On an exception, its
        /// text becomes responseMessage, so the next tick shows the failure as a completed reply.
        /// </summary>
        void SendReceive(string sendMessage)
        {
            Tracer tracer = new Tracer(sendMessage);
            try
            {
                this.responseMessage = Simu.SendReceiveUssd(sendMessage, Timeout, Simu.Response2);
                tracer.WriteTraceLine("Received: " + this.responseMessage);
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine(ex);
                this.responseMessage = ex.ToString();
                return;
            }
            finally
            {
                tracer.Dispose();
            }
        }
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.opt6 = new System.Windows.Forms.RadioButton();
            this.opt5 = new System.Windows.Forms.RadioButton();
            this.opt4 = new System.Windows.Forms.RadioButton();
            this.opt3 = new System.Windows.Forms.RadioButton();
            this.opt2 = new System.Windows.Forms.RadioButton();
            this.opt1 = new System.Windows.Forms.RadioButton();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.opt7 = new System.Windows.Forms.RadioButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.ultraLabelHeader = new Infragistics.Win.Misc.UltraLabel();
            this.opt9 = new System.Windows.Forms.RadioButton();
            this.opt8 = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // opt6
            // 
            this.opt6.AutoSize = true;
            this.opt6.Location = new System.Drawing.Point(14, 216);
            this.opt6.Margin = new System.Windows.Forms.Padding(4);
            this.opt6.Name = "opt6";
            this.opt6.Size = new System.Drawing.Size(143, 21);
            this.opt6.TabIndex = 27;
            this.opt6.Text = "2.3 GB    R389.00";
            this.opt6.UseVisualStyleBackColor = true;
            // 
            // opt5
            // 
            this.opt5.AutoSize = true;
            this.opt5.Location = new System.Drawing.Point(14, 188);
            this.opt5.Margin = new System.Windows.Forms.Padding(4);
            this.opt5.Name = "opt5";
            this.opt5.Size = new System.Drawing.Size(143, 21);
            this.opt5.TabIndex = 26;
            this.opt5.Text = "1.2 GB    R289.00";
            this.opt5.UseVisualStyleBackColor = true;
            // 
            // opt4
            // 
            this.opt4.AutoSize = true;
            this.opt4.Location = new System.Drawing.Point(14, 160);
            this.opt4.Margin = new System.Windows.Forms.Padding(4);
            this.opt4.Name = "opt4";
            this.opt4.Size = new System.Drawing.Size(143, 21);
            this.opt4.TabIndex = 25;
            this.opt4.Text = "600 MB   R189.00";
            this.opt4.UseVisualStyleBackColor = true;
            // 
            // opt3
            // 
            this.opt3.AutoSize = true;
            this.opt3.Location = new System.Drawing.Point(14, 132);
            this.opt3.Margin = new System.Windows.Forms.Padding(4);
            this.opt3.Name = "opt3";
            this.opt3.Size = new System.Drawing.Size(143, 21);
            this.opt3.TabIndex = 24;
            this.opt3.Text = "300 MB   R139.00";
            this.opt3.UseVisualStyleBackColor = true;
            // 
            // opt2
            // 
            this.opt2.AutoSize = true;
            this.opt2.Location = new System.Drawing.Point(14, 104);
            this.opt2.Margin = new System.Windows.Forms.Padding(4);
            this.opt2.Name = "opt2";
            this.opt2.Size = new System.Drawing.Size(143, 21);
            this.opt2.TabIndex = 23;
            this.opt2.Text = "175 MB   R119.00";
            this.opt2.UseVisualStyleBackColor = true;
            // 
            // opt1
            // 
            this.opt1.AutoSize = true;
            this.opt1.Checked = true;
            this.opt1.Location = new System.Drawing.Point(14, 76);
            this.opt1.Margin = new System.Windows.Forms.Padding(4);
            this.opt1.Name = "opt1";
            this.opt1.Size = new System.Drawing.Size(135, 21);
            this.opt1.TabIndex = 22;
            this.opt1.TabStop = true;
            this.opt1.Text = "110 MB   R88.00";
            this.opt1.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(168, 364);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(103, 28);
            this.btnCancel.TabIndex = 30;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(14, 364);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(100, 28);
            this.btnOK.TabIndex = 29;
            this.btnOK.Text = "Buy";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // opt7
            // 
            this.opt7.AutoSize = true;
            this.opt7.Location = new System.Drawing.Point(14, 244);
            this.opt7.Margin = new System.Windows.Forms.Padding(4);
            this.opt7.Name = "opt7";
            this.opt7.Size = new System.Drawing.Size(143, 21);
            this.opt7.TabIndex = 31;
            this.opt7.Text = "3 GB       R520.00";
            this.opt7.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(14, 330);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(4);
            this.progressBar1.MarqueeAnimationSpeed = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(257, 26);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 32;
            this.progressBar1.Visible = false;
            // 
            // ultraLabelHeader
            // 
            this.ultraLabelHeader.Location = new System.Drawing.Point(12, 12);
            this.ultraLabelHeader.Name = "ultraLabelHeader";
            this.ultraLabelHeader.Size = new System.Drawing.Size(260, 57);
            this.ultraLabelHeader.TabIndex = 72;
            this.ultraLabelHeader.Text = "Please select the data bundle you wish to purchase.";
            // 
            // opt9
            // 
            this.opt9.AutoSize = true;
            this.opt9.Location = new System.Drawing.Point(14, 300);
            this.opt9.Margin = new System.Windows.Forms.Padding(4);
            this.opt9.Name = "opt9";
            this.opt9.Size = new System.Drawing.Size(143, 21);
            this.opt9.TabIndex = 74;
            this.opt9.Text = "3 GB       R520.00";
            this.opt9.UseVisualStyleBackColor = true;
            // 
            // opt8
            // 
            this.opt8.AutoSize = true;
            this.opt8.Location = new System.Drawing.Point(14, 272);
            this.opt8.Margin = new System.Windows.Forms.Padding(4);
            this.opt8.Name = "opt8";
            this.opt8.Size = new System.Drawing.Size(143, 21);
            this.opt8.TabIndex = 73;
            this.opt8.Text = "2.3 GB    R389.00";
            this.opt8.UseVisualStyleBackColor = true;
            // 
            // frmSelectOptionZA
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 405);
            this.Controls.Add(this.opt9);
            this.Controls.Add(this.opt8);
            this.Controls.Add(this.ultraLabelHeader);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.opt7);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.opt6);
            this.Controls.Add(this.opt5);
            this.Controls.Add(this.opt4);
            this.Controls.Add(this.opt3);
            this.Controls.Add(this.opt2);
            this.Controls.Add(this.opt1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSelectOptionZA";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Purchase Information";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private RadioButton opt6;
        private RadioButton opt5;
        private RadioButton opt4;
        private RadioButton opt3;
        private RadioButton opt2;
        private RadioButton opt1;
        private Button btnCancel;
        private Button btnOK;
        private RadioButton opt7;
        private ProgressBar progressBar1;
        /// <summary>
        /// Request state shared by the click handlers and the tick handler.
        /// </summary>
        private TwoWayState RC;
        /// <summary>
        /// Ticks elapsed since the last send began.
        /// </summary>
        private int secondsTimeout;
        private Infragistics.Win.Misc.UltraLabel ultraLabelHeader;
        /// <summary>
        /// Created anew for each send; null while no request is waiting.
        /// </summary>
        System.Windows.Forms.Timer myTimer;
        private RadioButton opt9;
        private RadioButton opt8;
    }


}
