/*
 * Lets the user pick one of two bundle options, sends the matching USSD code through the simulator
 * and, if the reply succeeds, opens a follow-up dialog filled from that reply. btnOK_Click picks
 * StandardNumber or AdvancedNumber and calls StartUssdRequest, which calls SendCommand, which
 * calls SendReceive. SendReceive stores the raw reply in viaUssd, and AnalyzeUssdMessage then
 * turns it into the options of frmSelectOptionZA. Because viaUssd is shared state, SendReceive
 * must run before the reply is parsed. Exceptions are traced and shown in a warning box rather
 * than passed to the caller.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;

using Galrotro.Simulator;
using System.Threading;
using Galrotro.Vsco.Simulator.API;
using Galrotro.Vsco.Simulator.API.TypedServices;
using Galrotro.Vsco.Simulator.API.TypedService;
using Galrotro.Vsco.Simulator.Common;
using Galrotro.Plugin.Common;

using Galrotro.CommonDialogs;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.CommonDialogs.Common;

namespace Galrotro.Plugin.UssdDataBundle
{
    public class frmSelectBundleZA : CommonDataBundle
    {
        /// <summary>
        /// Upper limit on the number of '/'-separated fields in a reply; a reply with more fields,
        /// or with none, throws.
        /// </summary>
        const int MaxDataBundles = 9;
        /// <summary>
        /// Every reply must begin with this prefix; it is removed before the body is split.
        /// </summary>
        const string header = "DataBundle:";

        string ussdNumber = string.Empty;
        /// <summary>
        /// Raw reply from the most recent SendReceive call, read by SendCommand when it fills the
        /// follow-up dialog.
        /// </summary>
        string viaUssd = string.Empty;
        private System.ComponentModel.IContainer components;
        private RadioButton optStandard;
        private RadioButton optAdvanced;
        private LinkLabel linkLabel;
        private Button btnCancel;
        private Button btnOK;
        private Label lblImportant;
        private Label ultraLabel1;
        private Label ultraLabelStandard;
        private Label ultraLabelAdvanced;
        private Label ultraLabelHeader;

        public frmSelectBundleZA()
        {
            InitializeComponent();
            // The link's data is the base-class Link value; linkLabel_LinkClicked reads it back as
            // a string and opens it.
            linkLabel.Links[0].LinkData = Link;
        }

        private void ErrorExit()
        {
            this.Hide();
            this.DialogResult = DialogResult.Abort;
        }

        #region Control events

        private void btnOK_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            SetUssdNumber();
            if (optStandard.Checked)
            {
                ussdNumber = StandardNumber;
                StartUssdRequest(ussdNumber);
                return;
            }
            else if (optAdvanced.Checked)
            {
                ussdNumber = AdvancedNumber;
                StartUssdRequest(ussdNumber);
                return;
            }
            // Reached only if neither option is checked; optStandard starts out checked.
            throw new System.ApplicationException("Invalid option!");
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
                try
                {
                    this.DialogResult = DialogResult.Abort;
                    this.Hide();
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
        }

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (Tracer tracer = new Tracer())
                try
                {
                    string target = e.Link.LinkData as string;
                    tracer.WriteTraceLine("*DaBdl*" + target);
                    // If the target cannot be started, the exception is caught and traced, and the
                    // form stays open.
                    System.Diagnostics.Process.Start(target);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
        }

        /// <summary>
        /// The send result only decides whether the follow-up dialog is shown. DialogResult becomes
        /// OK even after a failed send, because SendReceive has already warned the user. If parsing
        /// throws, the error is shown and DialogResult is left unchanged.
        /// </summary>
        public override void SendCommand(string ussdNumber)
        {
            bool result;
            using (Tracer tracer = new Tracer())
                try
                {
                    tracer.WriteTraceLine("*DaBdl* ReceivedAccountType=" + CurrentPaymentType.ToString() + ";Number=" + Number + ";message=" + Message);
                    result = this.SendReceive(ussdNumber, Timeout);
                    if (result)
                    {
                        frmSelectOptionZA dlg = new frmSelectOptionZA();
                        dlg.Plugin = this.Plugin;
                        dlg.Simu = this.Simu;
                        // Drops the last character of the code and appends the message. For
                        // example, "*100#" with Message "5" gives "*100*5".
                        dlg.SendPattern = ussdNumber.Substring(0, ussdNumber.Length - 1) + "*" + Message;
                        // The return value is ignored; a bad reply is reported only by an
                        // exception.
                        AnalyzeUssdMessage(tracer, viaUssd, dlg);
                        dlg.ShowDialog(this);
                        dlg.Close();
                        dlg = null;
                    }
                    DialogResult = DialogResult.OK;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    MessageBox.Show(ErrorMessage + Environment.NewLine + ex.Message, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
        }

        #endregion Control events

        private void StartUssdRequest(string ussdNumber)
        {
            SendCommand(ussdNumber);
            // Runs even if SendCommand caught an error, so the form always closes with OK after a
            // request.
            this.DialogResult = DialogResult.OK;
            this.Hide();
        }

        private bool SendReceive(string sendTo, int timeout)
        {
            UssdResultCode result = UssdResultCode.Unknown;
            viaUssd = Simu.SendReceiveUssd(sendTo, timeout, Simu.Response1, out result);
            // Only these two result codes count as success; any other code is shown by name in a
            // warning and gives false.
            if ((result == UssdResultCode.TransactionComplete) || (result == UssdResultCode.TranasactionSuccessful))
                return true;
            else
            {
                MessageBox.Show(ErrorMessage + Environment.NewLine + result.ToString(), Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
        }

        /// <summary>
        /// Example: "DataBundle:10MB:R5/50MB:R15" loses its header and splits into "10MB:R5" and
        /// "50MB:R15". Control opt1 gets the text "10MB     R5" and the Tag "1", and opt2 is filled
        /// the same way. Every other opt control is then hidden.
        /// </summary>
        private bool AnalyzeUssdMessage(Tracer tracer, string message, frmSelectOptionZA dlg)
        {
            char[] splitter = { '/' };
            char[] splitter2 = { ':' };
            tracer.WriteTraceLine("*DaBdl* Received: " + message + "; Len=" + message.Length);
            int i = 1;
            if (!message.StartsWith(header))
                throw new System.ApplicationException("Received USSD message = '" + message + "' No header!");
            message = message.Substring(header.Length);
            // RemoveEmptyEntries drops empty fields, so "a//b" gives two fields and an empty body
            // gives zero, which throws below.
            string[] fields = message.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            tracer.WriteTraceLine("*DaBdl* Number of pairs=" + fields.Length);
            if ((fields.Length < 1) || (fields.Length > MaxDataBundles))
                throw new System.ApplicationException("Received USSD message: '" + message + "' Length=" + fields.Length);
            foreach (string tag_value in fields)
            {
                string ctrlName = "opt" + i.ToString();
                // Field i fills the control named "opt" plus i. If the dialog has no such control,
                // the field is skipped, but i still advances.
                foreach (Control oControl in Simulation.GetChildControls(dlg))
                    if (oControl.Name == ctrlName)
                    {
                        tracer.WriteTraceLine("*DaBdl* " + i.ToString() + ": " + tag_value);
                        string[] tag_value_pair = tag_value.Split(splitter2, StringSplitOptions.RemoveEmptyEntries);
                        // Each field must split on ':' into exactly two non-empty parts; "a" or
                        // "a:b:c" throws. For prepaid accounts this form is hidden first.
                        if (tag_value_pair.Length != 2)
                        {
                            if (CurrentPaymentType == PaymentType.Prepaid)
                                this.Hide();
                            throw new System.ApplicationException("Received USSD message: '" + tag_value);
                        }
                        // PadRight(9) lines up the second part in a column when the first part is
                        // shorter than nine characters; a longer first part is not cut.
                        oControl.Text = tag_value_pair[0].PadRight(9) + tag_value_pair[1];
                        oControl.Tag = i.ToString();
                        break;
                    }
                i++;
            }
            string j = "Invisible: ";
            // Any opt control still without a Tag was not filled by a field and is hidden. This
            // relies on the dialog's opt controls starting with a null Tag.
            foreach (Control oControl in Simulation.GetChildControls(dlg))
                if (oControl.Name.StartsWith("opt"))
                    if (oControl.Tag == null)
                    {
                        j = j + oControl.Name + " ";
                        oControl.Visible = false;
                    }
            tracer.WriteTraceLine("*DaBdl* " + j);
            return true;
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose and only if it was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSelectBundleZA));
            this.optStandard = new System.Windows.Forms.RadioButton();
            this.optAdvanced = new System.Windows.Forms.RadioButton();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblImportant = new System.Windows.Forms.Label();
            this.ultraLabel1 = new System.Windows.Forms.Label();
            this.ultraLabelStandard = new System.Windows.Forms.Label();
            this.ultraLabelAdvanced = new System.Windows.Forms.Label();
            this.ultraLabelHeader = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // optStandard
            // 
            this.optStandard.AutoSize = true;
            this.optStandard.Checked = true;
            this.optStandard.Location = new System.Drawing.Point(9, 64);
            this.optStandard.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.optStandard.Name = "optStandard";
            this.optStandard.Size = new System.Drawing.Size(161, 21);
            this.optStandard.TabIndex = 1;
            this.optStandard.TabStop = true;
            this.optStandard.Text = "Broadband Standard";
            this.optStandard.UseVisualStyleBackColor = true;
            // 
            // optAdvanced
            // 
            this.optAdvanced.AutoSize = true;
            this.optAdvanced.Location = new System.Drawing.Point(9, 215);
            this.optAdvanced.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.optAdvanced.Name = "optAdvanced";
            this.optAdvanced.Size = new System.Drawing.Size(166, 21);
            this.optAdvanced.TabIndex = 2;
            this.optAdvanced.Text = "Broadband Advanced";
            this.optAdvanced.UseVisualStyleBackColor = true;
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(9, 426);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(235, 17);
            this.linkLabel.TabIndex = 5;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "View Data Bundle information online";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(295, 466);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(128, 28);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(9, 466);
            this.btnOK.Margin = new System.Windows.Forms.Padding(4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(135, 28);
            this.btnOK.TabIndex = 8;
            this.btnOK.Text = "Buy";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblImportant
            // 
            this.lblImportant.AutoSize = true;
            this.lblImportant.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblImportant.Location = new System.Drawing.Point(9, 323);
            this.lblImportant.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblImportant.Name = "lblImportant";
            this.lblImportant.Size = new System.Drawing.Size(76, 17);
            this.lblImportant.TabIndex = 67;
            this.lblImportant.Text = "Important";
            // 
            // ultraLabel1
            // 
            this.ultraLabel1.Location = new System.Drawing.Point(9, 343);
            this.ultraLabel1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ultraLabel1.Name = "ultraLabel1";
            this.ultraLabel1.Size = new System.Drawing.Size(415, 72);
            this.ultraLabel1.TabIndex = 68;
            this.ultraLabel1.Text = "This service is only available to Prepaid and TopUp accounts only. Postpaid custo" +
    "mers please call your service provider.";
            // 
            // ultraLabelStandard
            // 
            this.ultraLabelStandard.Location = new System.Drawing.Point(29, 91);
            this.ultraLabelStandard.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ultraLabelStandard.Name = "ultraLabelStandard";
            this.ultraLabelStandard.Size = new System.Drawing.Size(395, 107);
            this.ultraLabelStandard.TabIndex = 69;
            this.ultraLabelStandard.Text = resources.GetString("ultraLabelStandard.Text");
            // 
            // ultraLabelAdvanced
            // 
            this.ultraLabelAdvanced.Location = new System.Drawing.Point(29, 242);
            this.ultraLabelAdvanced.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ultraLabelAdvanced.Name = "ultraLabelAdvanced";
            this.ultraLabelAdvanced.Size = new System.Drawing.Size(395, 77);
            this.ultraLabelAdvanced.TabIndex = 70;
            this.ultraLabelAdvanced.Text = "Perfect for those who browse the internet a lot. The option offers the same in-bu" +
    "ndle and out-of-bundle rates.";
            // 
            // ultraLabelHeader
            // 
            this.ultraLabelHeader.Location = new System.Drawing.Point(9, 12);
            this.ultraLabelHeader.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ultraLabelHeader.Name = "ultraLabelHeader";
            this.ultraLabelHeader.Size = new System.Drawing.Size(415, 28);
            this.ultraLabelHeader.TabIndex = 71;
            this.ultraLabelHeader.Text = "Please select the data bundle you wish to purchase.";
            // 
            // frmSelectBundleZA
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(436, 507);
            this.Controls.Add(this.ultraLabelHeader);
            this.Controls.Add(this.ultraLabelAdvanced);
            this.Controls.Add(this.ultraLabelStandard);
            this.Controls.Add(this.ultraLabel1);
            this.Controls.Add(this.lblImportant);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.optAdvanced);
            this.Controls.Add(this.optStandard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSelectBundleZA";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Purchase Information";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
