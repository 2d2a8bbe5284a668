/*
 * Collects one line of log text in a small dialog. OK and Cancel each set DialogResult and close
 * the form, and the caller reads LogMessage afterwards. The buttons are laid out only in OnShown:
 * both start at the same bottom-right point and are then handed to ConfigureButtons.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using Galrotro.CommonDialogs;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    public class EnterLogMessage : DialogFormBase
    {
        IContainer components;
        
        public string LogMessage
        {
            get { return textBoxLogMessage.Text; }
        }

        public EnterLogMessage()
        {
            InitializeComponent();

            this.btnOK.Click += (sender, e) => {this.DialogResult = DialogResult.OK; this.Close(); };
            this.btnCancel.Click += (sender, e) => { this.DialogResult = DialogResult.Cancel; this.Close();};
            
            base.Icon = Images.MISALIA_app_icon;
        }

        protected override void OnShown(EventArgs e)
        {
            // At the designed 331x124 client size with 96x23 buttons, this gives X = 331-23-96 =
            // 212 and Y = 124-23-5 = 96.
            btnOK.Location = btnCancel.Location = new System.Drawing.Point(ClientSize.Width - 23 - btnCancel.Width, ClientSize.Height - btnCancel.Height - 5);
            ConfigureButtons(new List<Button>() { btnCancel, btnOK });
            
            textBoxLogMessage.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Forms generated code

        Label label1;
        TextBox textBoxLogMessage;

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxLogMessage = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(349, 12);
            this.btnOK.Size = new System.Drawing.Size(96, 23);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(349, 41);
            this.btnCancel.Size = new System.Drawing.Size(96, 23);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Location = new System.Drawing.Point(14, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(85, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Log Message:";
            // 
            // textBoxLogMessage
            // 
            this.textBoxLogMessage.Location = new System.Drawing.Point(14, 34);
            this.textBoxLogMessage.Name = "textBoxLogMessage";
            this.textBoxLogMessage.Size = new System.Drawing.Size(303, 21);
            this.textBoxLogMessage.TabIndex = 1;
            // 
            // EnterLogMessage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(331, 124);
            this.Controls.Add(this.textBoxLogMessage);
            this.Controls.Add(this.label1);
            this.Name = "EnterLogMessage";
            this.Text = "EnterLogMessage";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.textBoxLogMessage, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
