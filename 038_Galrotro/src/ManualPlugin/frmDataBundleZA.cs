/*
 * Dialog that lets the user pick a data bundle and buy it by SMS. On OK it puts the chosen bundle
 * name into the inherited Message template, sends it to Number on a thread-pool thread, and starts
 * a one-second WinForms timer. Each tick checks for a non-null Plugin.Parameter, which counts as
 * success, or for TIMEOUT ticks, which counts as a timeout. The tick then sets DialogResult and
 * hides the form. Number and Message must be set first, for example through LoadRegistryValues. A
 * TEST registry value can replace the real send with a simulated reply SMS.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace ManualPlugin
{
    public class frmDataBundleZA : CommonDataBundle
    {
        /// <summary>
        /// Used both as the progress bar Maximum and as the tick limit, so 60 one-second ticks end
        /// the wait.
        /// </summary>
        private const Int32 TIMEOUT = 60; //seconds

        private const string TITLE = "Purchase Information";
        private const string PLEASE_SELECT = "Please select the data bundle you wish to purchase:";
        private const string IMPORTANT = "IMPORTANT";
        private const string INFO = "This service is only available to \r\nPrepaid and TopUp accounts only. \r\nPostpaid customers please call your \r\nservice provider.";
        private const string LINK_TEXT = "View Data Bundle information online";
        private const string LINK = "http://www.mobile-operator.example/data-bundles";
        private const string OK = "Buy add-on";
        private const string CANCEL = "Cancel";
        private const string TIMEOUT_MESSAGE = "Code could not be verified.\n\nPlease try entering your code again in a few minutes.\n\nIf this error persists, please contact Support at your \nmobile network operator.";

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Created anew on each OK click and used later from the pool thread that sends the SMS.
        /// </summary>
        private QUALALIA.VMCAPI qualalia;

        private enum RcCode
        {
            NotStarted = 0,
            Running,
            OK,
            Error,
            Cancelled,
            Timeout
        }
        /// <summary>
        /// Set to Running by the OK click and resolved by the timer tick or the Cancel button.
        /// </summary>
        private RcCode RC = RcCode.NotStarted;



        /// <summary>
        /// Counts timer ticks since OK was clicked and is reset to 0 on each click.
        /// </summary>
        Int32 secondsTimeout;
        System.Windows.Forms.Timer myTimer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.optMyMeg250 = new System.Windows.Forms.RadioButton();
            this.optMyMeg150 = new System.Windows.Forms.RadioButton();
            this.optMyMeg75 = new System.Windows.Forms.RadioButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblNote = new System.Windows.Forms.Label();
            this.optMyMeg500adv = new System.Windows.Forms.RadioButton();
            this.optMyGig1 = new System.Windows.Forms.RadioButton();
            this.optMyMeg500 = new System.Windows.Forms.RadioButton();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.optMyGig1adv = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // lblHeader
            // 
            this.lblHeader.Location = new System.Drawing.Point(12, 9);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(238, 31);
            this.lblHeader.TabIndex = 19;
            this.lblHeader.Text = "Please select the data add on you wish to purchase";
            // 
            // optMyMeg250
            // 
            this.optMyMeg250.AutoSize = true;
            this.optMyMeg250.Location = new System.Drawing.Point(12, 89);
            this.optMyMeg250.Name = "optMyMeg250";
            this.optMyMeg250.Size = new System.Drawing.Size(81, 17);
            this.optMyMeg250.TabIndex = 18;
            this.optMyMeg250.Text = "MyMeg 250";
            this.optMyMeg250.UseVisualStyleBackColor = true;
            // 
            // optMyMeg150
            // 
            this.optMyMeg150.AutoSize = true;
            this.optMyMeg150.Location = new System.Drawing.Point(12, 66);
            this.optMyMeg150.Name = "optMyMeg150";
            this.optMyMeg150.Size = new System.Drawing.Size(81, 17);
            this.optMyMeg150.TabIndex = 17;
            this.optMyMeg150.Text = "MyMeg 150";
            this.optMyMeg150.UseVisualStyleBackColor = true;
            // 
            // optMyMeg75
            // 
            this.optMyMeg75.AutoSize = true;
            this.optMyMeg75.Checked = true;
            this.optMyMeg75.Location = new System.Drawing.Point(12, 43);
            this.optMyMeg75.Name = "optMyMeg75";
            this.optMyMeg75.Size = new System.Drawing.Size(75, 17);
            this.optMyMeg75.TabIndex = 16;
            this.optMyMeg75.TabStop = true;
            this.optMyMeg75.Text = "MyMeg 75";
            this.optMyMeg75.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(11, 285);
            this.progressBar1.MarqueeAnimationSpeed = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(235, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 15;
            this.progressBar1.Visible = false;
            // 
            // lblInfo1
            // 
            this.lblInfo1.Location = new System.Drawing.Point(9, 221);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(239, 61);
            this.lblInfo1.TabIndex = 14;
            this.lblInfo1.Text = "This service is only available to Prepaid and TopUp accounts only. Postpaid custo" +
                "mers please call your service provider.";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(151, 323);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(12, 323);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(101, 23);
            this.btnOK.TabIndex = 12;
            this.btnOK.Text = "Buy add-on";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.Location = new System.Drawing.Point(9, 208);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(80, 13);
            this.lblNote.TabIndex = 11;
            this.lblNote.Text = "IMPORTANT";
            // 
            // optMyMeg500adv
            // 
            this.optMyMeg500adv.AutoSize = true;
            this.optMyMeg500adv.Location = new System.Drawing.Point(12, 158);
            this.optMyMeg500adv.Name = "optMyMeg500adv";
            this.optMyMeg500adv.Size = new System.Drawing.Size(132, 17);
            this.optMyMeg500adv.TabIndex = 22;
            this.optMyMeg500adv.Text = "MyMeg 500 advanced";
            this.optMyMeg500adv.UseVisualStyleBackColor = true;
            // 
            // optMyGig1
            // 
            this.optMyGig1.AutoSize = true;
            this.optMyGig1.Location = new System.Drawing.Point(12, 135);
            this.optMyGig1.Name = "optMyGig1";
            this.optMyGig1.Size = new System.Drawing.Size(64, 17);
            this.optMyGig1.TabIndex = 21;
            this.optMyGig1.Text = "MyGig 1";
            this.optMyGig1.UseVisualStyleBackColor = true;
            // 
            // optMyMeg500
            // 
            this.optMyMeg500.AutoSize = true;
            this.optMyMeg500.Location = new System.Drawing.Point(12, 112);
            this.optMyMeg500.Name = "optMyMeg500";
            this.optMyMeg500.Size = new System.Drawing.Size(81, 17);
            this.optMyMeg500.TabIndex = 20;
            this.optMyMeg500.Text = "MyMeg 500";
            this.optMyMeg500.UseVisualStyleBackColor = true;
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(12, 285);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(196, 13);
            this.linkLabel.TabIndex = 23;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "Visit our web site for data Add on pricing";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // optMyGig1adv
            // 
            this.optMyGig1adv.AutoSize = true;
            this.optMyGig1adv.Location = new System.Drawing.Point(12, 181);
            this.optMyGig1adv.Name = "optMyGig1adv";
            this.optMyGig1adv.Size = new System.Drawing.Size(115, 17);
            this.optMyGig1adv.TabIndex = 24;
            this.optMyGig1adv.Text = "MyGig 1 advanced";
            this.optMyGig1adv.UseVisualStyleBackColor = true;
            // 
            // frmDataBundleZA
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(259, 358);
            this.Controls.Add(this.optMyGig1adv);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.optMyMeg500adv);
            this.Controls.Add(this.optMyGig1);
            this.Controls.Add(this.optMyMeg500);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.optMyMeg250);
            this.Controls.Add(this.optMyMeg150);
            this.Controls.Add(this.optMyMeg75);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblInfo1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblNote);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDataBundleZA";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Purchase Information";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public frmDataBundleZA()
        {
            InitializeComponent();
            Text = TITLE;
            lblHeader.Text = PLEASE_SELECT;
            lblNote.Text = IMPORTANT;
            lblInfo1.Text = INFO;
            // The click handler reads this LinkData back as the target to open.
            linkLabel.Links[0].LinkData = LINK;
            linkLabel.Text = LINK_TEXT;
            btnOK.Text = OK;
            btnCancel.Text = CANCEL;
            RC = RcCode.NotStarted;
        }
		
        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                // If LinkData is not a string, target is null, and the resulting Process.Start
                // exception is logged rather than propagated.
                string target = e.Link.LinkData as string;
                tracer.WriteTraceLine(target);
                System.Diagnostics.Process.Start(target);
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

        private void btnOK_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                secondsTimeout = 0;

                RC = RcCode.Running;
                // The timer starts before the SMS is queued, so the timeout counts from the click.
                myTimer = new System.Windows.Forms.Timer();
                myTimer.Interval = 1000; // 1 second
                myTimer.Tick += new EventHandler(myTimer_Tick);
                myTimer.Start();

                btnOK.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;

                qualalia = new QUALALIA.VMCAPI();
                qualalia.Logging = false;
                // The state that is read is only traced. Nothing below depends on it.
                States balance = qualalia.ReadStates();
                tracer.WriteTraceLine((object)balance);

                linkLabel.Visible = false;
                progressBar1.Visible = true;
                progressBar1.Enabled = true;
                // The tick handler compares its counter against this Maximum, not against TIMEOUT
                // directly.
                progressBar1.Maximum = TIMEOUT;

                string parameter = string.Empty;
                // The radio buttons share one container, so at most one is checked. The else
                // branch falls back to the first bundle and logs an error.
                if (optMyMeg75.Checked)
                {
                    parameter = "MyMeg 75";
                }
                else if (optMyMeg150.Checked)
                {
                    parameter = "MyMeg 150";
                }
                else if (optMyMeg250.Checked)
                {
                    parameter = "MyMeg 250";
                }
                else if (optMyMeg500.Checked)
                {
                    parameter = "MyMeg 500";
                }
                else if (optMyGig1.Checked)
                {
                    parameter = "MyGig 1";
                }
                else if (optMyMeg500adv.Checked)
                {
                    parameter = "MyMeg 500 advanced";
                }
                else if (optMyGig1adv.Checked)
                {
                    parameter = "MyGig 1 advanced";
                }
                else
                {
                    tracer.WriteErrorLine("NOT CHECKED!");
                    parameter = "MyMeg 75";
                }

                // A template such as "X %PARAM%" becomes "X MyMeg 150" when the second option is
                // checked.
                string smsMessage = this.Message.Replace("%PARAM%", parameter);
                tracer.WriteTraceLine("Number=" + Number + ";Msg=" + smsMessage);
                // Sending runs off the UI thread so the timer keeps ticking. In simulation mode
                // SendSms also sleeps for 3 seconds.
                ThreadPool.QueueUserWorkItem(
                    delegate
                    {
                        SendSms(Number, smsMessage);
                    });
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine((object)ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                // The switch has only a default case, so every state, including Running, becomes
                // Cancelled and returns Abort.
                switch (RC)
                {
                    default:
                        RC = RcCode.Cancelled;
                        DialogResult = DialogResult.Abort;
                        Hide();
                        break;
                }
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine((object)ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        void myTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Repaints the form so the marquee progress bar keeps moving while the wait goes
                // on.
                Refresh();
                secondsTimeout++;

                if (secondsTimeout >= progressBar1.Maximum)
                {
                    RC = RcCode.Timeout;
                }

                // This check comes after the timeout check, so if both hold on the same tick, for
                // example tick 60 with Parameter set, the result is OK.
                if (Plugin.Parameter != null)
                {
                    RC = RcCode.OK;
                }

                // Only a state other than Running ends the wait. Otherwise the timer simply ticks
                // again.
                if (RC != RcCode.Running)
                {
                    Tracer tracer = new Tracer(RC);
                    try
                    {
                        ResetTimer();
                        if (RC == RcCode.Timeout)
                        {
                            MessageBox.Show(
                                string.Format(TIMEOUT_MESSAGE, RC.ToString()),
                                TITLE,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation
                                );
                        }
                        // Timeout, and any state other than OK, closes the dialog with Abort.
                        DialogResult = (RC == RcCode.OK) ? DialogResult.OK : DialogResult.Abort;
                        Hide();
                    }
                    catch (Exception ex)
                    {
                        tracer.WriteErrorLine((object)ex);
                    }
                    finally
                    {
                        tracer.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch writes through System.Diagnostics.Trace and stops the timer, so
                // an error is not repeated every second.
                System.Diagnostics.Trace.WriteLine("DataBundle-TimerTick: " + ex);
                ResetTimer();
            }
        }

        private void ResetTimer()
        {
            Tracer tracer = new Tracer(RC);
            try
            {
                myTimer.Stop();
                myTimer.Dispose();
                // After this the field is null, so a second call throws inside the try and that
                // exception is only logged.
                myTimer = null;
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine((object)ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        private void SendSms(string number, string smsMessage)
        {
            Tracer tracer = new Tracer((object)(number + ": " + smsMessage));
            try
            {
                string registryValue = string.Empty;
                string test = string.Empty;
                // Reads the TEST value. When it is empty or missing, the real SMS below is sent.
                RegistryHandler.GetRegistryValue<string>(
                    RegistryHive.CurrentUser,
                    CommonStrings.RegistryKeyCurrentUser,
                    "TEST",
                    RegistryValueKind.String,
                    out registryValue,
                    out test);

                if (!string.IsNullOrEmpty(registryValue))
                {
                    registryValue = registryValue.ToLower();
                    // The match ignores case because the value is lowercased first. In simulation
                    // mode the purchase SMS is never sent, and only a fake success reply is sent.
                    if (registryValue.Contains("simulatereplysms;"))
                    {
                        string sendToNumber = "+27000000000";
                        if (registryValue.Contains("sendto:"))
                        {
                            // For "simulatereplysms;sendto:+123;", Substring starts 7 characters
                            // after "sendto:" and stops at the next ';', giving "+123". Without a
                            // following ';', sep is -1, the length goes negative, and the
                            // exception is logged with nothing sent.
                            int pos = registryValue.IndexOf("sendto:");
                            int sep = registryValue.IndexOf(';', pos + 1);
                            sendToNumber = registryValue.Substring(pos + 7, sep - pos - 7);
                        }

                        tracer.WriteTraceLine("Simulation: Do NOT send!");
                        string smsReplyMessage = "Your add on purchase was successful."
                                                + "\n\n" +
                                                "Please disconnect and reconnect your session to ensure activation of this add on.";
                        // Delays the reply by 3 seconds to imitate the network answering.
                        SendReplySMS(sendToNumber, smsReplyMessage, 3);
                        return;
                    }
                }

                qualalia.SendSMS(number, smsMessage, false);
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine((object)ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }
        private void SendReplySMS(string number, string message, int waitSeconds)
        {
            // Blocks the calling thread-pool thread, for example for 3000 ms when waitSeconds is
            // 3.
            Thread.Sleep(waitSeconds * 1000);
            qualalia.SendSMS(number, message, false);
        }

        private void frmDataBundle_FormClosing(object sender, FormClosingEventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                // Only drops the reference to the API object. Nothing is disposed or closed here.
                if (qualalia != null)
                {
                    qualalia = null;
                }
            }
            catch (Exception ex)
            {
                tracer.WriteErrorLine((object)ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }





        private Label lblHeader;
        private RadioButton optMyMeg250;
        private RadioButton optMyMeg150;
        private RadioButton optMyMeg75;
        private ProgressBar progressBar1;
        private Label lblInfo1;
        private Button btnCancel;
        private Button btnOK;
        private Label lblNote;
        private RadioButton optMyMeg500adv;
        private RadioButton optMyGig1;
        private RadioButton optMyMeg500;
        private LinkLabel linkLabel;
        private RadioButton optMyGig1adv;
    }
}
