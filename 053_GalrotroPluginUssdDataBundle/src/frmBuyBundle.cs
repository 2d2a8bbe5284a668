/*
 * Modal purchase confirmation form that shows a message and a link to online bundle information,
 * and reports the user's choice through DialogResult. The caller has to set messageText before
 * showing the form, because the Load handler copies it into the read-only rich text box once. Buy
 * sets OK and No Thanks sets Abort; both hide the form rather than close it. Links clicked in the
 * label or inside the message text are opened with Process.Start, and any failure is only logged.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.LogEngine;

namespace Galrotro.Plugin.UssdDataBundle
{
    public class frmBuyBundle : CommonDataBundle
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RichTextBox rtfBox;
        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnBuy;

        public string messageText { get; set; }

        public frmBuyBundle()
        {
            InitializeComponent();
            // A LinkLabel starts with one link covering its whole text; it carries the inherited
            // Link value that linkLabel1_LinkClicked opens.
            this.linkLabel.Links[0].LinkData = Link;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                tracer.WriteTraceLine("*DaBdlU* Bundle Request cancelled by user");
                try
                {
                    // Abort replaces the Cancel set on btnCancel in InitializeComponent, because a
                    // button sets the form's DialogResult before raising Click. The same applies
                    // when Esc triggers it as the CancelButton.
                    this.DialogResult = DialogResult.Abort;
                    Hide();
                }
                catch (Exception exp)
                {
                    tracer.WriteErrorLine(exp);
                }
            }
        }

        private void btnBuy_Click(object sender, EventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    this.DialogResult = DialogResult.OK;
                    Hide();
                }
                catch (Exception exp)
                {
                    tracer.WriteErrorLine(exp);
                }
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // If LinkData is not a string, target is null, Process.Start throws, and the
                    // catch below logs it.
                    string target = e.Link.LinkData as string;
                    tracer.WriteTraceLine("*DaBdlU* " + target);
                    Process.Start(target);
                }
                catch (Exception exp)
                {
                    tracer.WriteErrorLine(exp);
                }
            }
            
        }

        private void frmBuyBundle_Load(object sender, EventArgs e)
        {
            // Read only here, so setting messageText after the form has loaded does not change the
            // text shown.
            rtfBox.Text = messageText;
        }

        private void rtfBox_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Uses the link text the rich text box detected inside the message as the
                    // target to start.
                    string target = e.LinkText;
                    tracer.WriteTraceLine("*DaBdl *  " + target);
                    Process.Start(target);
                }
                catch (Exception exp)
                {
                    tracer.WriteErrorLine(exp);
                }
            }
        }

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
            this.rtfBox = new System.Windows.Forms.RichTextBox();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnBuy = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // rtfBox
            // 
            this.rtfBox.Location = new System.Drawing.Point(12, 1);
            this.rtfBox.Name = "rtfBox";
            this.rtfBox.ReadOnly = true;
            this.rtfBox.ShortcutsEnabled = false;
            this.rtfBox.Size = new System.Drawing.Size(314, 175);
            this.rtfBox.TabIndex = 0;
            this.rtfBox.Text = "";
            this.rtfBox.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtfBox_LinkClicked);
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(9, 207);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(177, 13);
            this.linkLabel.TabIndex = 1;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "View Data Bundle information online";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(251, 254);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "No Thanks";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnBuy
            // 
            this.btnBuy.Location = new System.Drawing.Point(157, 254);
            this.btnBuy.Name = "btnBuy";
            this.btnBuy.Size = new System.Drawing.Size(75, 23);
            this.btnBuy.TabIndex = 3;
            this.btnBuy.Text = "Buy now";
            this.btnBuy.UseVisualStyleBackColor = true;
            this.btnBuy.Click += new System.EventHandler(this.btnBuy_Click);
            // 
            // frmBuyBundle
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(338, 300);
            this.Controls.Add(this.btnBuy);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.rtfBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmBuyBundle";
            this.Text = "Purchase Information";
            this.Load += new System.EventHandler(this.frmBuyBundle_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
