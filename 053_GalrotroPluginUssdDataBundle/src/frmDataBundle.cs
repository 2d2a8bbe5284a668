/*
 * Asks for a three-digit bundle code and puts it into the operator message at the %PARAM% marker.
 * It then sends that text as USSD through VMCAPI on a thread-pool thread. The RC field links the
 * worker and the UI. SendUssd sets it to OK or Error and fills Plugin.Parameter, while a
 * one-second WinForms timer polls it and turns it into Timeout after 60 ticks. The timer then
 * shows the result and hides the form with DialogResult.OK. Cancel sets Cancelled, stops the timer
 * and hides the form with Abort.
 */
#region using
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using QUALALIA;
using Galrotro.Data;
using Galrotro.LogEngine;
using System.Threading;
using Galrotro.Resources;
#endregion

namespace Galrotro.Plugin.UssdDataBundle
{
    public class frmDataBundle : Form
    {
        #region Private
        /// <summary>
        /// One value serves two purposes: it is the tick count the timer allows (60 ticks at 1000
        /// ms, so 60 seconds), and it is the timeout argument passed to SendReceiveUssd.
        /// </summary>
        const int TIMEOUT = 60;
        const string LABEL = "Please enter bundle code";
        const string TITLE = "Bundle registration";
		const string LINK = "http://www.operator.example/Personal/Internet/Mobile-Broadband.aspx";
        const string ERROR_MESSAGE = "No return text from SIM";
        const string ERROR_PROVIDER = "3 digits required";
        /// <summary>
        /// The {0} placeholder is filled by String.Format in myTimer_Tick.
        /// </summary>
        const string TIMEOUT_MESSAGE = "Your data add on could not be verified.\r\n\r\n" +
                                       "If this error persists, please contact Support \r\nat your mobile network operator.\r\n\r\n" +
                                       "Support information:\r\n{0}";
        /// <summary>
        /// A new instance is created on each OK click and then used by SendUssd on the worker
        /// thread.
        /// </summary>
        VMCAPI qualalia;

        enum RcCode
        {
            NotStarted,
            Running,
            OK,
            Error,
            Cancelled,
            Timeout
        }

        /// <summary>
        /// myTimer_Tick treats every value other than Running and Cancelled as finished. For that
        /// reason btnOK_Click sets Running before it starts the timer.
        /// </summary>
        RcCode RC; //default setting is NotStarted
        /// <summary>
        /// Counts timer ticks since OK was clicked. It is compared with progressBar1.Maximum.
        /// </summary>
        int secondsTimeout;
        System.Windows.Forms.Timer myTimer;
        /// <summary>
        /// This is the starting point size, which the constructor lowers until the label fits.
        /// </summary>
        float fontSize = 11f;
        #endregion
        #region Declaration
        public string Message { set; get; }
        public IPlugin Plugin { set; get; }
        #endregion
        #region Form Stuff
        public frmDataBundle()
        {
            using (Tracer t = new Tracer())
            try
            {
                InitializeComponent();
                this.Icon = Images.MISALIA_app_icon;

                lblEnterCode.Text = LABEL;
                Graphics g = this.CreateGraphics();
                float size = fontSize;
                lblEnterCode.Font = new Font("Microsoft Sans Serif", size, FontStyle.Bold, GraphicsUnit.Point, 0);

                // Shrinks the font by 0.1 pt at a time until the label text fits between the label
                // and the text box, less a 10 px margin. With the designer positions of 12 and
                // 209, the text must be at most 187 px wide.
                while (g.MeasureString(LABEL, lblEnterCode.Font).Width > txbBundleCode.Location.X - lblEnterCode.Location.X - 10)
                {
                    size -= 0.1f;
                    lblEnterCode.Font = new Font("Microsoft Sans Serif", size, FontStyle.Bold, GraphicsUnit.Point, 0);
                }

                errorProvider = new ErrorProvider(this);
                errorProvider.SetIconAlignment(txbBundleCode, ErrorIconAlignment.MiddleLeft);
                txbBundleCode.TextChanged += new EventHandler(txbBundleCode_TextChanged);
                txbBundleCode.KeyPress += new KeyPressEventHandler(txbBundleCode_KeyPress);
                // The KeyPress handler allows only digits and control keys, and ValidCode checks
                // the text again when OK is clicked.
                txbBundleCode.MaxLength = 3;

                rtbInfoWithLink.DetectUrls = false;
                rtbInfoWithLink.ScrollBars = RichTextBoxScrollBars.None;
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                // The RTF text ends with "Please click ", and the LinkLabel placed below fills in
                // the clickable word after it.
                sb.Append(@"{\rtf1\ansi\ansicpg1252\deff0\deflang1031\deflangfe1031\deftab708");
                sb.Append(@"{\fonttbl{\f0\fswiss\fprq2\fcharset0 Microsoft Sans Serif;}{\f1\fswiss\fprq2\fcharset0 Arial;}}");
                sb.Append(@"{\colortbl ;\red0\green0\blue255;}");
                sb.Append(@"{\viewkind4\uc1\pard\lang1033\b\f0\fs17 ");
                sb.Append(@"Important");
                sb.Append(@"\par\b0\par ");
                sb.Append(@"Please contact also our website \par ");
                sb.Append(@"for information about the bundles \par ");
                sb.Append(@"with bundle codes we offer.\par ");
                sb.Append(@" \par ");
                sb.Append(@"Please click ");
                sb.Append(@"\par }");
                rtbInfoWithLink.Rtf = sb.ToString();

                LinkLabel webSite = new LinkLabel();
                // ll_LinkClicked reads this LinkData and opens it.
                webSite.Links[0].LinkData = LINK;
                webSite.Text = @"here";
                webSite.LinkClicked += new LinkLabelLinkClickedEventHandler(ll_LinkClicked);

                // Finds the pixel position of "click ", measures that word and adds 10% as a gap,
                // then places the link on the same line. For example, a width of 30 px gives an
                // edge of 33.
                Point p = rtbInfoWithLink.GetPositionFromCharIndex(rtbInfoWithLink.Find(@"click "));
                SizeF s = rtbInfoWithLink.CreateGraphics().MeasureString(@"click ", rtbInfoWithLink.Font);
                int edge = Convert.ToInt32((s.Width * 1.1f));
                webSite.Location = new Point(p.X + edge, p.Y);

                rtbInfoWithLink.Controls.Add(webSite);
            }
            catch (Exception ex)
            {
                t.WriteErrorLine(ex);
            }
        }

        void txbBundleCode_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Control characters are allowed so that Backspace still works. Any other non-digit
            // beeps and is discarded.
            if (Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar))
                return;
            System.Media.SystemSounds.Beep.Play();
            e.Handled = true;
        }

        void txbBundleCode_TextChanged(object sender, EventArgs e)
        {
            // Clears the error icon as soon as the user edits the code.
            errorProvider.SetError(txbBundleCode, string.Empty);
        }

        /// <summary>
        /// Returns true when the code is valid. When it is invalid, the method selects all of the
        /// text so that the next keystrokes replace it, and shows the error icon.
        /// </summary>
        private bool SetErrorProvider()
        {
            string errorMessage = string.Empty;
            if (!ValidCode(txbBundleCode.Text, out errorMessage))
                txbBundleCode.Select(0, txbBundleCode.Text.Length);
            errorProvider.SetError(txbBundleCode, errorMessage);
            return string.IsNullOrEmpty(errorMessage);
        }

        public bool ValidCode(string text, out string errorMessage)
        {
            int value;
            // "042" passes this check, "42" fails on length and "4a2" fails to parse.
            if ((text.Length != 3) || !int.TryParse(text, out value))
            {
                errorMessage = ERROR_PROVIDER;
                return false;
            }
            errorMessage = "";
            return true;
        }

        private void ll_LinkClicked(Object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (Tracer t = new Tracer())
            try
            {
                string link = e.Link.LinkData.ToString();
                if (link != null)
                    Process.Start(link);
            }
            catch (Exception ex)
            {
                t.WriteErrorLine(ex);
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            using (Tracer t = new Tracer())
            try
            {
                // An invalid code stops the click before the timer or the send starts.
                if (!SetErrorProvider())
                    return;
                secondsTimeout = 0;
                this.RC = RcCode.Running;
                this.myTimer = new System.Windows.Forms.Timer();
                this.myTimer.Interval = 1000;
                this.myTimer.Tick += new System.EventHandler(this.myTimer_Tick);
                this.myTimer.Start();
                // Disabling the button keeps a second click from starting a second send.
                this.btnOK.Enabled = false;
                Cursor.Current = Cursors.WaitCursor;
                qualalia = new VMCAPI { Logging = false };
                States states = qualalia.ReadStates();
                t.WriteTraceLine(states);
                this.btnOK.Visible = false;
                this.progressBar1.Visible = true;
                this.progressBar1.Enabled = true;
                // Maximum sets the tick count that myTimer_Tick treats as a timeout. The Marquee
                // style does not display a value.
                this.progressBar1.Maximum = TIMEOUT;

                string productCode = txbBundleCode.Text;
                // For example, a template of "*123*%PARAM%#" with code 042 becomes "*123*042#". A
                // template without the marker is sent unchanged.
                string ussdMessage = this.Message.Replace("%PARAM%", productCode);
                t.WriteTraceLine("Msg=" + ussdMessage);
                // Sending off the UI thread keeps the dialog and the timer responsive. The result
                // comes back only through RC and Plugin.Parameter.
                ThreadPool.QueueUserWorkItem(d => SendUssd(ussdMessage));
            }
            catch (Exception ex)
            {
                t.WriteErrorLine(ex);
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (Tracer t = new Tracer())
            try
            {
                // Setting Cancelled first stops any pending tick from reporting a result.
                this.RC = RcCode.Cancelled;
                // The timer is null when OK was never clicked or when the timer has already been
                // reset.
                if (this.myTimer != null)
                    ResetTimer();
                this.DialogResult = DialogResult.Abort;
                this.Hide();
            }
            catch (Exception ex)
            {
                t.WriteErrorLine(ex);
            }
        }

        private void myTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.Refresh();
                this.secondsTimeout++;
                // After 60 ticks the state becomes Timeout, even if the worker has not finished.
                if (this.secondsTimeout >= this.progressBar1.Maximum)
                    this.RC = RcCode.Timeout;
                if ((this.RC != RcCode.Running) && (this.RC != RcCode.Cancelled))
                {
                    using (Tracer t = new Tracer(this.RC))
                    try
                    {
                        // The timer is stopped before the modal MessageBox appears, so later ticks
                        // cannot open more boxes while it is shown.
                        ResetTimer();
                        if (this.RC == RcCode.Timeout)
                            MessageBox.Show(String.Format(TIMEOUT_MESSAGE, this.RC), TITLE, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        else if (this.RC == RcCode.Error)
                            MessageBox.Show(this.Plugin.Parameter, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        else
                        {
                            // A null reply is replaced here, so the caller of Execute also sees
                            // ERROR_MESSAGE in Parameter.
                            if (this.Plugin.Parameter == null)
                                this.Plugin.Parameter = ERROR_MESSAGE;
                            MessageBox.Show(this.Plugin.Parameter, TITLE, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        // The result is OK for every finished state, including Timeout and Error.
                        // The state reaches the caller only through Parameter.
                        this.DialogResult = DialogResult.OK;
                        this.Hide();
                    }
                    catch (Exception ex)
                    {
                        t.WriteErrorLine(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("DataBundle-TimerTick: " + ex);
                // The outer handler logs through Trace rather than Tracer and stops the timer so
                // that the failure does not repeat every second.
                ResetTimer();
            }
        }

        private void ResetTimer()
        {
            using (Tracer t = new Tracer(this.RC))
            try
            {
                this.myTimer.Stop();
                this.myTimer.Dispose();
                // Setting the field to null lets the null check in btnCancel_Click skip a timer
                // that is already gone.
                this.myTimer = null;
            }
            catch (Exception ex)
            {
                t.WriteErrorLine(ex);
            }
        }
        #endregion

        private void SendUssd(string ussdMessage)
        {
            using (Tracer t = new Tracer(ussdMessage))
            try
            {
                // Parameter is written before RC becomes OK, so a tick that sees OK always finds
                // the reply.
                this.Plugin.Parameter = this.qualalia.SendReceiveUssd(USSD.SendShortCode, ussdMessage, TIMEOUT);
                this.RC = RcCode.OK;
            }
            catch (Exception ex)
            {
                // The exception message becomes the text that myTimer_Tick shows in the error box.
                this.Plugin.Parameter = ex.Message;
                this.RC = RcCode.Error;
                t.WriteErrorLine(ex);
            }
        }
        #region Designer Stuff
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDataBundle));
            this.lblEnterCode = new System.Windows.Forms.Label();
            this.txbBundleCode = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.rtbInfoWithLink = new System.Windows.Forms.RichTextBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblEnterCode
            // 
            this.lblEnterCode.AutoSize = true;
            this.lblEnterCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblEnterCode.Location = new System.Drawing.Point(12, 21);
            this.lblEnterCode.Name = "lblEnterCode";
            this.lblEnterCode.Size = new System.Drawing.Size(15, 15);
            this.lblEnterCode.TabIndex = 0;
            this.lblEnterCode.Text = "?";
            // 
            // txbBundleCode
            // 
            this.txbBundleCode.AllowDrop = true;
            this.txbBundleCode.Location = new System.Drawing.Point(209, 21);
            this.txbBundleCode.Name = "txbBundleCode";
            this.txbBundleCode.Size = new System.Drawing.Size(174, 20);
            this.txbBundleCode.TabIndex = 1;
            this.txbBundleCode.WordWrap = false;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.LightGray;
            this.tableLayoutPanel1.CellBorderStyle = System.Windows.Forms.TableLayoutPanelCellBorderStyle.Single;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.rtbInfoWithLink, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(15, 63);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(214, 116);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // rtbInfoWithLink
            // 
            this.rtbInfoWithLink.BackColor = System.Drawing.Color.LightGray;
            this.rtbInfoWithLink.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbInfoWithLink.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbInfoWithLink.Location = new System.Drawing.Point(4, 4);
            this.rtbInfoWithLink.Name = "rtbInfoWithLink";
            this.rtbInfoWithLink.ReadOnly = true;
            this.rtbInfoWithLink.Size = new System.Drawing.Size(206, 108);
            this.rtbInfoWithLink.TabIndex = 0;
            this.rtbInfoWithLink.Text = "";
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(12, 198);
            this.progressBar1.MarqueeAnimationSpeed = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(238, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 6;
            this.progressBar1.Visible = false;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(209, 198);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(308, 198);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // frmDataBundle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(395, 233);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.txbBundleCode);
            this.Controls.Add(this.lblEnterCode);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDataBundle";
            this.Text = TITLE;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        /// <summary>
        /// This field is created in the constructor, not in InitializeComponent.
        /// </summary>
        private ErrorProvider errorProvider;
        private System.ComponentModel.IContainer components;
        private Label lblEnterCode;
        private TextBox txbBundleCode;
        private TableLayoutPanel tableLayoutPanel1;
        private ProgressBar progressBar1;
        private RichTextBox rtbInfoWithLink;
        private Button btnOK;
        private Button btnCancel;
        #endregion
    }
}
