using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Text;
using Galrotro.Resources;

namespace Galrotro.View.SecondaryWindows
{
    partial class RemoveDevice : Galrotro.CommonDialogs.DialogFormBase
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lblRemoveDev = new System.Windows.Forms.Label();
            this.lblRemSelDev = new System.Windows.Forms.Label();
            this.lblSelectedDev = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.Location = new System.Drawing.Point(192, 140);
            this.btnOK.Text = "???";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCancel.Location = new System.Drawing.Point(285, 140);
            this.btnCancel.Text = "???";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblRemoveDev
            // 
            this.lblRemoveDev.BackColor = System.Drawing.Color.Transparent;
            this.lblRemoveDev.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.lblRemoveDev.ForeColor = System.Drawing.Color.Black;
            this.lblRemoveDev.Location = new System.Drawing.Point(25, 25);
            this.lblRemoveDev.Name = "lblRemoveDev";
            this.lblRemoveDev.Size = new System.Drawing.Size(334, 42);
            this.lblRemoveDev.TabIndex = 2;
            this.lblRemoveDev.Text = "???";
            // 
            // lblRemSelDev
            // 
            this.lblRemSelDev.AutoSize = true;
            this.lblRemSelDev.BackColor = System.Drawing.Color.Transparent;
            this.lblRemSelDev.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lblRemSelDev.Location = new System.Drawing.Point(25, 67);
            this.lblRemSelDev.Name = "lblRemSelDev";
            this.lblRemSelDev.Size = new System.Drawing.Size(25, 13);
            this.lblRemSelDev.TabIndex = 3;
            this.lblRemSelDev.Text = "???";
            // 
            // lblSelectedDev
            // 
            this.lblSelectedDev.AutoEllipsis = true;
            this.lblSelectedDev.AutoSize = false;
            this.lblSelectedDev.BackColor = System.Drawing.Color.Transparent;
            this.lblSelectedDev.Font = new System.Drawing.Font("Verdana", 8.25F, FontStyle.Italic | FontStyle.Bold);
            this.lblSelectedDev.Location = new System.Drawing.Point(25, 88);
            this.lblSelectedDev.Name = "lblSelectedDev";
            this.lblSelectedDev.Size = new System.Drawing.Size(334, 47);
            this.lblSelectedDev.TabIndex = 4;
            this.lblSelectedDev.Text = "???";
            // 
            // frmRemoveDevice
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 181);
            this.Controls.Add(this.lblRemSelDev);
            this.Controls.Add(this.lblRemoveDev);
            this.Controls.Add(this.lblSelectedDev);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmRemoveDevice";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.frmRemoveDevice_HelpRequested);
            this.Controls.SetChildIndex(this.lblSelectedDev, 0);
            this.Controls.SetChildIndex(this.btnCancel, 0);
            this.Controls.SetChildIndex(this.lblRemoveDev, 0);
            this.Controls.SetChildIndex(this.btnOK, 0);
            this.Controls.SetChildIndex(this.lblRemSelDev, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblRemoveDev;
        private System.Windows.Forms.Label lblRemSelDev;
        private System.Windows.Forms.Label lblSelectedDev;
    }
}
