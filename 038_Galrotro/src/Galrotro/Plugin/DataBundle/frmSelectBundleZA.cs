/*
 * Lets the user choose between a standard and an advanced bundle request. On OK, Number is split
 * at '|' into two USSD codes, and the chosen code is sent through the Simulation's
 * SendReceiveUssd. The reply, "DataBundle:" followed by '/'-separated "name:value" pairs, fills
 * the controls named opt1..opt9 in a frmSelectOptionZA. That dialog is shown modally and is given
 * the send pattern built from the code and Message. Any failure shows a warning and leaves this
 * form open.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Galrotro.LogEngine;


namespace Galrotro.Plugin.DataBundle
{
    public class frmSelectBundleZA : CommonDataBundle
    {
        #region Attributes
        /// <summary>
        /// Upper limit on the number of pairs in a reply; matches the opt1..opt9 naming.
        /// </summary>
        private const int MaxDataBundles = 9;
        private const string header = "DataBundle:";

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RadioButton optStandard;
        private System.Windows.Forms.RadioButton optAdvanced;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblImportant;
        private Infragistics.Win.Misc.UltraLabel ultraLabel1;
        private Infragistics.Win.Misc.UltraLabel ultraLabelStandard;
        private Infragistics.Win.Misc.UltraLabel ultraLabelAdvanced;
        private Infragistics.Win.Misc.UltraLabel ultraLabelHeader;
        
        /// <summary>
        /// Both codes are replaced on every OK from Number; without a '|' the click throws before
        /// they are used.
        /// </summary>
        private string standard = "*911*4451#";
        private string advanced = "*911*4452#";
        private string ussdNumber = string.Empty;
        /// <summary>
        /// Filled by SendReceive and parsed by AnalyzeUssdMessage.
        /// </summary>
        private string viaUssd = string.Empty;
        
        #endregion

        #region Constructor

        public frmSelectBundleZA()
        {
            InitializeComponent();
            this.linkLabel.Links[0].LinkData = Link;
        }
        #endregion

    
        #region Events

        private void btnOK_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                // Only the first '|' splits: "*1#|*2#" gives standard "*1#" and advanced "*2#".
                int pos = Number.IndexOf('|');
                if (pos >= 0)
                {
                    standard = Number.Substring(0, pos);
                    advanced = Number.Substring(pos + 1, Number.Length - pos - 1);
                }
                else throw new ApplicationException("Invalid Number!");
 
                // Sends USSD and stores response data bundles in viaUssd
                if (this.optStandard.Checked)
                {
                    ussdNumber = standard;
                    SendReceive(ussdNumber, Timeout);
                }
                else if (this.optAdvanced.Checked)
                {
                    ussdNumber = advanced;
                    SendReceive(ussdNumber, Timeout);
                }
                else throw new ApplicationException("Invalid option!");

                // Start dialog to show data bundle
                frmSelectOptionZA dlg = new frmSelectOptionZA();
                dlg.Plugin = this.Plugin;
                dlg.Simu = this.Simu;
                // Drops the last character of the code and appends "*" and Message, so
                // "*911*4451#" with Message "M" becomes "*911*4451*M".
                dlg.SendPattern = ussdNumber.Substring(0, ussdNumber.Length - 1) + "*" + Message;
                tracer.WriteTraceLine("SendPattern=" + dlg.SendPattern);

                AnalyzeUssdMessage(tracer, viaUssd, dlg);
                dlg.ShowDialog(this);
                
                // Close parent dialoge too!
                DialogResult = DialogResult.OK;
                // Hidden only after the child dialog returns, which ends this form's ShowDialog in
                // the plugin.
                this.Hide();
            }
            catch (Exception ex)
            {
                // DialogResult is left unchanged, so the user can retry or cancel.
                tracer.WriteErrorLine(ex);
                MessageBox.Show(ErrorMessage + Environment.NewLine + ex.Message, Title,
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
                tracer.Dispose();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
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

        #endregion

    
        #region Methods

        /// <summary>
        /// The reply is kept in viaUssd rather than returned, so it must run before
        /// AnalyzeUssdMessage.
        /// </summary>
        private void SendReceive(string sendTo, int timeout)
        {
            this.viaUssd = Simu.SendReceiveUssd(sendTo, timeout, Simu.Response1);
        }

        /// <summary>
        /// For example, "DataBundle:A:10/B:20" loses its header and splits into two pairs. opt1
        /// gets text "A" padded to 9 characters plus "10" and Tag "1", and opt2 gets the same for
        /// "B". Each pair must split on ':' into exactly two non-empty parts, or the method throws.
        /// A pair with no matching control is skipped. Afterwards, every "opt" control still
        /// without a Tag is hidden.
        /// </summary>
        private void AnalyzeUssdMessage(Tracer tracer, string message, frmSelectOptionZA dlg)
        {
            char[] splitter =  { '/' };
            char[] delimiter =  { ':' };
            tracer.WriteTraceLine("Received: " + message + "; Len=" + message.Length);
            int i=1;
            string optX;

            if (!message.StartsWith(header)) throw new ApplicationException("Wrong USSD message: '" + message + "' No header!");
            message = message.Substring(header.Length);
            // Empty entries are removed, so "//" or a trailing '/' does not count as a pair.
            string[] bundles = message.Split(splitter, StringSplitOptions.RemoveEmptyEntries);
            tracer.WriteTraceLine("Number of pairs=" + bundles.Length);
            // A reply with zero pairs or more than nine is rejected.
            if (bundles.Length < 1 || bundles.Length > MaxDataBundles)
                throw new ApplicationException("Wrong USSD message: '" + message + "' Length=" + bundles.Length);


            foreach (string sImsi in bundles)
            {
                optX = "opt" + i.ToString();
                foreach (Control cx in CommonDataBundle.GetChildControls(dlg))
                {
                    if (cx.Name == optX)
                    {
                        tracer.WriteTraceLine(i + ": " + sImsi);
                        string[] values = sImsi.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
                        if (values.Length != 2) throw new ApplicationException("Wrong USSD message: " + sImsi);
                        // Padding to 9 aligns the second value in a column; names longer than 9
                        // characters are not cut.
                        cx.Text = values[0].PadRight(9) + values[1];
                        cx.Tag = i.ToString();
                        break;
                    }
                }
                i++;
            }

            {
                string mes = "Invisible: ";
                foreach (Control cx in CommonDataBundle.GetChildControls(dlg))
                {
                    if ((cx.Name.StartsWith("opt")) && (cx.Tag == null))
                    {
                        mes += cx.Name + " ";
                        cx.Visible = false;
                    }
                }
                tracer.WriteTraceLine(mes);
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
        /// The standard option's description is loaded from the form's resources; the other texts
        /// are set inline.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSelectBundleZA));
            this.optStandard = new System.Windows.Forms.RadioButton();
            this.optAdvanced = new System.Windows.Forms.RadioButton();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblImportant = new System.Windows.Forms.Label();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelStandard = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelAdvanced = new Infragistics.Win.Misc.UltraLabel();
            this.ultraLabelHeader = new Infragistics.Win.Misc.UltraLabel();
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
