namespace Galrotro.Plugin.SmsDataBundle
{
    partial class frmDataBundleES
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblHeader = new System.Windows.Forms.Label();
            this.optMensual1_5GB = new System.Windows.Forms.RadioButton();
            this.optMensual750MB = new System.Windows.Forms.RadioButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.lblNote = new System.Windows.Forms.Label();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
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
            // optMensual1_5GB
            // 
            this.optMensual1_5GB.AutoSize = true;
            this.optMensual1_5GB.Location = new System.Drawing.Point(12, 79);
            this.optMensual1_5GB.Name = "optMensual1_5GB";
            this.optMensual1_5GB.Size = new System.Drawing.Size(181, 17);
            this.optMensual1_5GB.TabIndex = 18;
            this.optMensual1_5GB.Text = "MENSUAL 1,5GB/15€ (IVA incl.)";
            this.optMensual1_5GB.UseVisualStyleBackColor = true;
            // 
            // optMensual750MB
            // 
            this.optMensual750MB.AutoSize = true;
            this.optMensual750MB.Checked = true;
            this.optMensual750MB.Location = new System.Drawing.Point(12, 56);
            this.optMensual750MB.Name = "optMensual750MB";
            this.optMensual750MB.Size = new System.Drawing.Size(185, 17);
            this.optMensual750MB.TabIndex = 17;
            this.optMensual750MB.TabStop = true;
            this.optMensual750MB.Text = "MENSUAL 750MB/10€ (IVA incl.)";
            this.optMensual750MB.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(9, 202);
            this.progressBar1.MarqueeAnimationSpeed = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(238, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 15;
            this.progressBar1.Visible = false;
            // 
            // lblInfo1
            // 
            this.lblInfo1.Location = new System.Drawing.Point(9, 145);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(239, 44);
            this.lblInfo1.TabIndex = 14;
            this.lblInfo1.Text = "If you have an existing data add on with data remaining, this balance will be los" +
    "t when you purchase a new data add on.";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(151, 239);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(99, 23);
            this.btnCancel.TabIndex = 13;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(11, 239);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(102, 23);
            this.btnOK.TabIndex = 12;
            this.btnOK.Text = "Buy add-on";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.Location = new System.Drawing.Point(9, 126);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(80, 13);
            this.lblNote.TabIndex = 11;
            this.lblNote.Text = "IMPORTANT";
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(12, 212);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(196, 13);
            this.linkLabel.TabIndex = 23;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "Visit our web site for data Add on pricing";
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // frmDataBundleES
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(259, 274);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.optMensual1_5GB);
            this.Controls.Add(this.optMensual750MB);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblInfo1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.lblNote);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDataBundleES";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Purchase Information";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.RadioButton optMensual1_5GB;
        private System.Windows.Forms.RadioButton optMensual750MB;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label lblInfo1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.LinkLabel linkLabel;
    }
}
