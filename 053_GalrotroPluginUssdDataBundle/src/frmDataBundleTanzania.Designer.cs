namespace Galrotro.Plugin.UssdDataBundle {
    partial class frmDataBundleTanzania {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) { components.Dispose(); }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent() {
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.opt4 = new System.Windows.Forms.RadioButton();
            this.lblHeader = new System.Windows.Forms.Label();
            this.opt3 = new System.Windows.Forms.RadioButton();
            this.opt2 = new System.Windows.Forms.RadioButton();
            this.opt1 = new System.Windows.Forms.RadioButton();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnSelect = new System.Windows.Forms.Button();
            this.lblNote = new System.Windows.Forms.Label();
            this.lblInfo1 = new System.Windows.Forms.Label();
            this.opt5 = new System.Windows.Forms.RadioButton();
            this.opt6 = new System.Windows.Forms.RadioButton();
            this.opt7 = new System.Windows.Forms.RadioButton();
            this.opt8 = new System.Windows.Forms.RadioButton();
            this.opt9 = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // linkLabel
            // 
            this.linkLabel.AutoSize = true;
            this.linkLabel.Location = new System.Drawing.Point(12, 261);
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.Size = new System.Drawing.Size(196, 13);
            this.linkLabel.TabIndex = 33;
            this.linkLabel.TabStop = true;
            this.linkLabel.Text = "Visit our web site for data Add on pricing";
            this.linkLabel.Visible = false;
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // opt4
            // 
            this.opt4.AutoSize = true;
            this.opt4.Location = new System.Drawing.Point(12, 123);
            this.opt4.Name = "opt4";
            this.opt4.Size = new System.Drawing.Size(88, 17);
            this.opt4.TabIndex = 32;
            this.opt4.Text = "Checka SMS";
            this.opt4.UseVisualStyleBackColor = true;
            // 
            // lblHeader
            // 
            this.lblHeader.Location = new System.Drawing.Point(12, 20);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(238, 31);
            this.lblHeader.TabIndex = 31;
            this.lblHeader.Text = "Please select the data add on you wish to purchase";
            // 
            // opt3
            // 
            this.opt3.AutoSize = true;
            this.opt3.Location = new System.Drawing.Point(12, 100);
            this.opt3.Name = "opt3";
            this.opt3.Size = new System.Drawing.Size(101, 17);
            this.opt3.TabIndex = 30;
            this.opt3.Text = "Checka Internet";
            this.opt3.UseVisualStyleBackColor = true;
            // 
            // opt2
            // 
            this.opt2.AutoSize = true;
            this.opt2.Location = new System.Drawing.Point(12, 77);
            this.opt2.Name = "opt2";
            this.opt2.Size = new System.Drawing.Size(88, 17);
            this.opt2.TabIndex = 29;
            this.opt2.Text = "Checka Time";
            this.opt2.UseVisualStyleBackColor = true;
            // 
            // opt1
            // 
            this.opt1.AutoSize = true;
            this.opt1.Checked = true;
            this.opt1.Location = new System.Drawing.Point(12, 54);
            this.opt1.Name = "opt1";
            this.opt1.Size = new System.Drawing.Size(104, 17);
            this.opt1.TabIndex = 28;
            this.opt1.TabStop = true;
            this.opt1.Text = "Mirirex Jamaa";
            this.opt1.UseVisualStyleBackColor = true;
            // 
            // progressBar1
            // 
            this.progressBar1.Enabled = false;
            this.progressBar1.Location = new System.Drawing.Point(12, 261);
            this.progressBar1.MarqueeAnimationSpeed = 500;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(235, 23);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 27;
            this.progressBar1.Visible = false;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(154, 299);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 23);
            this.btnCancel.TabIndex = 26;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnSelect
            // 
            this.btnSelect.Location = new System.Drawing.Point(12, 299);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(101, 23);
            this.btnSelect.TabIndex = 25;
            this.btnSelect.Text = "&Select";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblNote.Location = new System.Drawing.Point(50, 309);
            this.lblNote.Name = "lblNote";
            this.lblNote.Size = new System.Drawing.Size(80, 13);
            this.lblNote.TabIndex = 24;
            this.lblNote.Text = "IMPORTANT";
            this.lblNote.Visible = false;
            // 
            // lblInfo1
            // 
            this.lblInfo1.Location = new System.Drawing.Point(119, 299);
            this.lblInfo1.Name = "lblInfo1";
            this.lblInfo1.Size = new System.Drawing.Size(119, 19);
            this.lblInfo1.TabIndex = 34;
            this.lblInfo1.Text = "..";
            this.lblInfo1.Visible = false;
            // 
            // opt5
            // 
            this.opt5.AutoSize = true;
            this.opt5.Location = new System.Drawing.Point(12, 146);
            this.opt5.Name = "opt5";
            this.opt5.Size = new System.Drawing.Size(80, 17);
            this.opt5.TabIndex = 35;
            this.opt5.Text = "Nipige Tafu";
            this.opt5.UseVisualStyleBackColor = true;
            // 
            // opt6
            // 
            this.opt6.AutoSize = true;
            this.opt6.Location = new System.Drawing.Point(12, 169);
            this.opt6.Name = "opt6";
            this.opt6.Size = new System.Drawing.Size(144, 17);
            this.opt6.TabIndex = 36;
            this.opt6.Text = "FREE Services and more";
            this.opt6.UseVisualStyleBackColor = true;
            // 
            // opt7
            // 
            this.opt7.AutoSize = true;
            this.opt7.Location = new System.Drawing.Point(12, 192);
            this.opt7.Name = "opt7";
            this.opt7.Size = new System.Drawing.Size(99, 17);
            this.opt7.TabIndex = 37;
            this.opt7.Text = "Mirirex Flava";
            this.opt7.UseVisualStyleBackColor = true;
            // 
            // opt8
            // 
            this.opt8.AutoSize = true;
            this.opt8.Location = new System.Drawing.Point(12, 215);
            this.opt8.Name = "opt8";
            this.opt8.Size = new System.Drawing.Size(96, 17);
            this.opt8.TabIndex = 38;
            this.opt8.Text = "not used (opt8)";
            this.opt8.UseVisualStyleBackColor = true;
            // 
            // opt9
            // 
            this.opt9.AutoSize = true;
            this.opt9.Location = new System.Drawing.Point(12, 238);
            this.opt9.Name = "opt9";
            this.opt9.Size = new System.Drawing.Size(96, 17);
            this.opt9.TabIndex = 39;
            this.opt9.Text = "not used (opt9)";
            this.opt9.UseVisualStyleBackColor = true;
            // 
            // frmDataBundleTanzania
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(271, 338);
            this.Controls.Add(this.opt9);
            this.Controls.Add(this.opt8);
            this.Controls.Add(this.opt7);
            this.Controls.Add(this.opt6);
            this.Controls.Add(this.opt5);
            this.Controls.Add(this.lblInfo1);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.opt4);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.opt3);
            this.Controls.Add(this.opt2);
            this.Controls.Add(this.opt1);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.lblNote);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDataBundleTanzania";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Purchase Information";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDataBundleTanzania_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.LinkLabel linkLabel;
        private System.Windows.Forms.RadioButton opt4;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.RadioButton opt3;
        private System.Windows.Forms.RadioButton opt2;
        private System.Windows.Forms.RadioButton opt1;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnSelect;
        private System.Windows.Forms.Label lblNote;
        private System.Windows.Forms.Label lblInfo1;
        private System.Windows.Forms.RadioButton opt5;
        private System.Windows.Forms.RadioButton opt6;
        private System.Windows.Forms.RadioButton opt7;
        private System.Windows.Forms.RadioButton opt8;
        private System.Windows.Forms.RadioButton opt9;
    }
}
