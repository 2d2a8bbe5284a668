/*
 * Runs a USSD dialog. It sends a command string through the QUALALIA API on a worker thread and
 * shows the reply in a rich text box. SendReceive resets the shared state, starts a 500 ms UI
 * timer and queues SendUssdCommand. The worker writes ussdResponse and ussdResultCode, and
 * timer_Tick polls those fields. The tick maps the result code to an RcCode, or declares a timeout
 * after 20 seconds without a reply, then stops the timer. It then shows either an error box or the
 * response, leaving the input open when another reply is expected. Links in the reply open only
 * after CheckConnection confirms or establishes a connection.
 */
namespace Galrotro.Plugin.CallCommand
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using Galrotro.CommonDialogs;
    using Galrotro.Data;
    using Galrotro.LogEngine;
    using Galrotro.Platform;

    public class frmUssdClient : Form
    {
        
        /// <summary>
        /// Created in Load, used by the worker thread and the Exit handler, and disposed and nulled
        /// when the form closes.
        /// </summary>
        private QUALALIA.VMCAPI api = null;
        /// <summary>
        /// A new timer is created on every send and disposed by StopTimerProgressbar, so at most
        /// one is polling at a time.
        /// </summary>
        private System.Windows.Forms.Timer timer = null;

        /// <summary>
        /// Poll interval in milliseconds. At this rate a 20 second wait spans about 40 ticks.
        /// </summary>
        private const int TimerInverval = 500;
        private const int AnimationSpeed = 200;
        /// <summary>
        /// Seconds. It is passed to the API call and also used by timer_Tick as its own cutoff when
        /// no response has arrived.
        /// </summary>
        private const int UssdTimeout = 20;
        private const string TITLE = "Buy Internet & More";
        private const string EMPTY = "Please enter command";
        private const string PLEASE_WAIT = "Please wait a few seconds \r\nto get the data bundle options.";
        /// <summary>
        /// Placeholder {0} receives the RcCode name, for example "Error" or "Timeout", when shown
        /// in timer_Tick.
        /// </summary>
        private const string TIMEOUT_MESSAGE = "Your data add on could not be verified.\r\n\r\nIf this error persists, please contact Support \r\nat your mobile network operator.\r\n\r\nSupport information:\r\n{0}";
        private const string HELPFILE = "DataBundle.html";

        /// <summary>
        /// Set from the constants in the constructor and read only in Load, so a caller can replace
        /// the texts between construction and showing the form.
        /// </summary>
        public string Title {get; set;}
        public string Empty {get; set;}
        public string PleaseWait {get; set;}
        public string Timeout {get; set;}

        /// <summary>
        /// These three fields are the hand-off between the UI thread and the worker: command in,
        /// response out, and the start time used for the timeout.
        /// </summary>
        string ussdCommand = string.Empty;
        string ussdResponse = string.Empty;
        DateTime startTime = DateTime.MinValue;
        /// <summary>
        /// Running means a request is outstanding. Any other value makes the next timer tick stop
        /// polling and report.
        /// </summary>
        private enum RcCode
        {
            NotStarted,
            Running,
            OK,
            Error,
            Canceled,
            Timeout
        };
        private RcCode RC;
        /// <summary>
        /// Filled through the out parameter of the API call on the worker thread and read by the
        /// timer once ussdResponse is non-empty.
        /// </summary>
        private UssdResultCode ussdResultCode;
        /// <summary>
        /// The first command, sent automatically on Load. If it is null or empty, SendReceive only
        /// shows the Empty warning.
        /// </summary>
        private string startDataBundle = null;
        private string helpFilepath = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RichTextBox rtfBox;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.TextBox txtInput;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblInfo;

        /// <summary>
        /// The help button is shown only when the market-specific help file yields a non-empty
        /// path.
        /// </summary>
        public frmUssdClient(string p)
        {
            InitializeComponent();

            startDataBundle = p;

            this.Title = TITLE;
            this.Empty = EMPTY;
            this.PleaseWait = PLEASE_WAIT;
            this.Timeout = TIMEOUT_MESSAGE;

            helpFilepath = Tools.CheckEmptyFile(MarketSegments.MarketSegmentSpecificFile(HELPFILE));

            if (string.IsNullOrEmpty(helpFilepath))
            {
                this.HelpButton = false;
            }
           else
            {
                this.HelpButton = true;
            }
        }

        /// <summary>
        /// The API instance must exist before SendReceive, because the worker thread calls it
        /// directly.
        /// </summary>
        private void frmUssdClient_Load(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer(Title))
            {
                try
                {
                    tracer.WriteTraceLine("Empty={0} PleaseWait={1} Timeout={2}", Empty, PleaseWait, Timeout);

                    this.Text = Title;

                    lblInfo.Text = Empty;
                    lblInfo.Visible = false;

                    api = new QUALALIA.VMCAPI();
                    api.Logging = false;

                    rtfBox.Text = PleaseWait;

                    ussdCommand = this.startDataBundle;

                    SendReceive();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Always allows the close, and releases the API so no session object outlives the form.
        /// </summary>
        private void frmUssdClient_FormClosing(object sender, FormClosingEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    e.Cancel = false;

                    if(api != null)
                    {
                        api.Dispose();
                        api = null;
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Sends whatever the user typed. Empty text is rejected by SendReceive with a warning.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    ussdCommand = txtInput.Text;

                    SendReceive();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }
        /// <summary>
        /// Stops the timer first so no tick runs against a session that is being cancelled. Abort
        /// replaces the Cancel result set on the button.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    StopTimerProgressbar();

                    DialogResult = DialogResult.Abort;

                    api.CancelUssdSession();

                    Hide();
                    Close();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Opens the help page modelessly with this dialog's title, so both windows stay usable.
        /// </summary>
        private void frmUssdClient_HelpButtonClicked(object sender, CancelEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    frmShowHtml frm = new frmShowHtml(Title, helpFilepath);
                    

                    frm.Show();

                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// The progress bar and the input box occupy overlapping space, so the input and label are
        /// hidden while waiting. Maximum is 20 * 2 = 40.
        /// </summary>
        private void StartProgressbarTimer()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    txtInput.Visible = false;
                    lblInfo.Visible = false;

                    progressBar1.MarqueeAnimationSpeed = 200;
                    progressBar1.Visible = true;
                    progressBar1.Enabled = true;
                    progressBar1.Maximum = UssdTimeout * 2;

                    Cursor.Current = Cursors.WaitCursor;

                    timer = new System.Windows.Forms.Timer();

                    timer.Interval = TimerInverval;

                    timer.Tick += new EventHandler(timer_Tick);

                    timer.Start();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Repeated calls only toggle visibility, because the timer reference is nulled after
        /// disposal. It restores the input and label hidden by StartProgressbarTimer.
        /// </summary>
        private void StopTimerProgressbar()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    Cursor.Current = Cursors.Default;

                    if (timer != null)
                    {
                        timer.Stop();
                        timer.Dispose();
                        timer = null;
                    }
                    
                    progressBar1.Visible = false;
                    progressBar1.Enabled = false;

                    txtInput.Visible = true;
                    lblInfo.Visible = true;

                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread. A non-empty response decides the outcome from the result code.
        /// Otherwise, for example, a tick at 20.5 seconds with RC still Running sets Timeout. An RC
        /// set to Error by the worker also ends polling.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                bool retry = false;

                this.Refresh();

                TimeSpan duration = DateTime.Now - startTime;

                if (!string.IsNullOrEmpty(ussdResponse))
                {
                    switch(ussdResultCode)
                    {
                        case UssdResultCode.Success:
                            RC = RcCode.OK;
                            break;

                        // BusyOnBusy and MaskNotNumerical count as OK but set retry, so the user
                        // can type another command.
                        case UssdResultCode.BusyOnBusy:
                            retry = true;
                            RC = RcCode.OK;
                            break;

                        case UssdResultCode.NotSupported:
                            RC = RcCode.Error;
                            break;

                        case UssdResultCode.Aborted:
                            RC = RcCode.Error;
                            break;

                        case UssdResultCode.MaskNotNumerical:
                            retry = true;
                            RC = RcCode.OK;
                            break;

                        case UssdResultCode.Timeout:
                            RC = RcCode.Timeout;
                            break;

                        // A wrong-network result is reported the same way as a timeout.
                        case UssdResultCode.NetworkWrong:
                            RC = RcCode.Timeout;
                            break;

                        case UssdResultCode.SimNotReady:
                            RC = RcCode.Error;
                            break;

                        case UssdResultCode.Admission:
                            RC = RcCode.Error;
                            break;

                        default:
                            RC = RcCode.Error;
                            break;
                    }
                }
                else if (RC == RcCode.Running && duration.TotalSeconds > UssdTimeout)
                {
                    RC = RcCode.Timeout;
                }

                if (RC != RcCode.Running)
                {
                    using (Tracer tracer = new Tracer(string.Format("RC={0} duration={1}", RC, duration.TotalSeconds)))
                    {
                        try
                        {
                            StopTimerProgressbar();

                            // Every non-OK outcome shows the timeout text with the RcCode name
                            // filled in, and the response is not displayed.
                            if (RC != RcCode.OK)
                            {
                                MessageBox.Show(string.Format(Timeout, RC), Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            }
                            else if (RC == RcCode.OK)
                            {
                                // The session continues, so Send is re-enabled and the input is
                                // cleared and focused for the next command.
                                if(retry)
                                {
                                    btnOK.Enabled = true;

                                    lblInfo.Visible = true;
                                    txtInput.Clear();
                                    txtInput.Focus();
                                }
                                else
                                {
                                    // The exchange is finished: input is hidden, Send is disabled
                                    // and focus goes to Exit.
                                    btnOK.Enabled = false;

                                    lblInfo.Visible = false;
                                    txtInput.Clear();
                                    txtInput.Visible = false;

                                    btnExit.Focus();
                                }

                                // A response that already uses the platform newline is shown as
                                // is. Otherwise each lone '\n', or failing that each '\r', becomes
                                // a blank line. A response with neither passes through unchanged.
                                if(ussdResponse.Contains(Environment.NewLine))
                                {
                                    rtfBox.Text = ussdResponse;
                                }
                                else if(ussdResponse.Contains(char.ConvertFromUtf32(10)))
                                {
                                   rtfBox.Text = SetLewLine(char.ConvertFromUtf32(10).ToCharArray()[0], ussdResponse);
                                }
                                else
                                {
                                    rtfBox.Text = SetLewLine(char.ConvertFromUtf32(13).ToCharArray()[0], ussdResponse);
                                }

                                this.Refresh();
                                rtfBox.Refresh();
                            }

                        }
                        catch (Exception ex)
                        {
                            tracer.WriteErrorLine(ex);
                        }
                    }
                }
            }
            catch
            {
                StopTimerProgressbar();

            }
        }

        /// <summary>
        /// Replaces every occurrence of the character with two platform newlines. For example,
        /// "A\nB" becomes "A\r\n\r\nB".
        /// </summary>
        private static string SetLewLine(char lookFor, string response)
        {
            string find = lookFor.ToString();

            if(response.Contains(find))
            {
                response = response.Replace(find, Environment.NewLine + Environment.NewLine);
            }

            return response;
        }

        /// <summary>
        /// The order matters. The response is cleared and RC set to Running before the timer and
        /// worker start, so the first tick cannot see a previous reply or a stale result.
        /// </summary>
        private void SendReceive()
        {
            if (string.IsNullOrEmpty(ussdCommand))
            {
                MessageBox.Show(Empty, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            ussdResponse = null;
            btnOK.Enabled = false;
            startTime = DateTime.Now;;
            RC = RcCode.Running;

            StartProgressbarTimer();

            // The blocking API call runs on a pool thread so the UI stays responsive. Its results
            // come back only through the fields that timer_Tick polls.
            ThreadPool.QueueUserWorkItem(x =>
            {
                SendUssdCommand();
            });
        }

        /// <summary>
        /// Blocks for up to UssdTimeout in the API. On an exception, ussdResponse stays null and RC
        /// becomes Error, which the next tick reports.
        /// </summary>
        private void SendUssdCommand()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    ussdResponse = api.SendReceiveUssd(USSD.ForeColor, ussdCommand, UssdTimeout, out ussdResultCode);
                    tracer.WriteTraceLine(ussdResponse);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    RC = RcCode.Error;
                }
            }
        }

        /// <summary>
        /// The link text is opened only when a connection exists or the user agreed and connecting
        /// succeeded.
        /// </summary>
        private void rtfBox_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    if(CheckConnection())
                    {
                        OpenUrl(e.LinkText);
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Uses its own API instance to read the connection state. When the state is CanConnect, it
        /// asks the user, connects and re-reads the state. It returns true only when the final
        /// state is WiFiAndNwConnected, and every failure path shows the disconnect reason.
        /// </summary>
        private bool CheckConnection()
        {
            bool ret = false;

            using (Tracer tracer = new Tracer())
            {
                try
                {
                    QUALALIA.VMCAPI qualaliaAPI = new QUALALIA.VMCAPI();
                    qualaliaAPI.Logging = false;

                    States cs = qualaliaAPI.ReadStates();

                    switch (cs.State)
                    {
                        case State.WiFiAndNwConnected:
                            tracer.WriteTraceLine("Connection already exists.");
                            ret = true;
                            break;

                        case State.CanConnect:

                            bool bOK = DisplayMessages.AskUser(MessageID.ConnectionRequestText1);
                            
                            if (bOK)
                            {
                                qualaliaAPI.ConnectAndWait(10);

                                if (qualaliaAPI.ReadStates().State == State.WiFiAndNwConnected)
                                {
                                    tracer.WriteTraceLine("Connection successfully created.");
                                    ret = true;
                                }
                                else
                                {
                                    tracer.WriteTraceLine("Creating connection failed.");
                                    DisplayMessage(MessageID.ReasonForDisconnect);
                                }
                            }
                            break;

                        default:
                            tracer.WriteTraceLine("Connection not possible.");
                            DisplayMessage(MessageID.ReasonForDisconnect);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    tracer.WriteTraceLine("Connection not possible.");
                    DisplayMessage(MessageID.ReasonForDisconnect);
                }
            }

            return ret;
        }

        private void DisplayMessage(MessageID messageId)
        {
            DisplayMessages.DisplayMessage(messageId);
        }

        /// <summary>
        /// An empty link is ignored. Otherwise the URL is started as a process.
        /// </summary>
        private void OpenUrl(string url)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    tracer.WriteTraceLine("Open: " +  url);

                    if (!string.IsNullOrEmpty(url))
                    {
                        QualaliaProcess browser = new QualaliaProcess(url);
                        browser.Start(); 
                    }
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The progress bar and text box overlap vertically, which is why the code shows only one
        /// of them at a time. Input is capped at 160 characters, and Escape triggers btnExit
        /// through CancelButton.
        /// </summary>
        private void InitializeComponent()
        {
            this.rtfBox = new System.Windows.Forms.RichTextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.txtInput = new System.Windows.Forms.TextBox();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblInfo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // rtfBox
            // 
            this.rtfBox.Location = new System.Drawing.Point(8, 8);
            this.rtfBox.Margin = new System.Windows.Forms.Padding(6);
            this.rtfBox.Name = "rtfBox";
            this.rtfBox.ReadOnly = true;
            this.rtfBox.Size = new System.Drawing.Size(334, 183);
            this.rtfBox.TabIndex = 0;
            this.rtfBox.TabStop = false;
            this.rtfBox.Text = "";
            this.rtfBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtfBox_LinkClicked);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(8, 225);
            this.progressBar1.MarqueeAnimationSpeed = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(334, 21);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 2;
            this.progressBar1.Visible = false;
            // 
            // txtInput
            // 
            this.txtInput.Location = new System.Drawing.Point(8, 235);
            this.txtInput.MaxLength = 160;
            this.txtInput.Name = "txtInput";
            this.txtInput.Size = new System.Drawing.Size(334, 20);
            this.txtInput.TabIndex = 3;
            // 
            // btnExit
            // 
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Location = new System.Drawing.Point(274, 271);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(59, 26);
            this.btnExit.TabIndex = 5;
            this.btnExit.Text = "&Exit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(199, 271);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(59, 26);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "&Send";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(8, 194);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(35, 13);
            this.lblInfo.TabIndex = 1;
            this.lblInfo.Text = "label1";
            // 
            // frmUssdClient
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExit;
            this.ClientSize = new System.Drawing.Size(348, 310);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.txtInput);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.rtfBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmUssdClient";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "USSD Client";
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.frmUssdClient_HelpButtonClicked);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmUssdClient_FormClosing);
            this.Load += new System.EventHandler(this.frmUssdClient_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
