namespace Galrotro.Plugin.SmsDataBundle
{
   partial class frmDataBundleIE
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
         this.lblNote = new System.Windows.Forms.Label();
         this.linkLabel = new System.Windows.Forms.LinkLabel();
         this.btnOK = new System.Windows.Forms.Button();
         this.btnCancel = new System.Windows.Forms.Button();
         this.lblInfo1 = new System.Windows.Forms.Label();
         this.progressBar1 = new System.Windows.Forms.ProgressBar();
         this.optMonthly = new System.Windows.Forms.RadioButton();
         this.optWeekly = new System.Windows.Forms.RadioButton();
         this.optDaily = new System.Windows.Forms.RadioButton();
         this.lblHeader = new System.Windows.Forms.Label();
         this.SuspendLayout();
         // 
         // lblNote
         // 
         this.lblNote.AutoSize = true;
         this.lblNote.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
         this.lblNote.Location = new System.Drawing.Point(15, 119);
         this.lblNote.Name = "lblNote";
         this.lblNote.Size = new System.Drawing.Size(80, 13);
         this.lblNote.TabIndex = 1;
         this.lblNote.Text = "IMPORTANT";
         // 
         // linkLabel
         // 
         this.linkLabel.AutoSize = true;
         this.linkLabel.Location = new System.Drawing.Point(15, 195);
         this.linkLabel.Name = "linkLabel";
         this.linkLabel.Size = new System.Drawing.Size(196, 13);
         this.linkLabel.TabIndex = 2;
         this.linkLabel.TabStop = true;
         this.linkLabel.Text = "Visit our web site for data Add on pricing";
         this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
         // 
         // btnOK
         // 
         this.btnOK.Location = new System.Drawing.Point(17, 232);
         this.btnOK.Name = "btnOK";
         this.btnOK.Size = new System.Drawing.Size(82, 23);
         this.btnOK.TabIndex = 3;
         this.btnOK.Text = "Buy add-on";
         this.btnOK.UseVisualStyleBackColor = true;
         this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
         // 
         // btnCancel
         // 
         this.btnCancel.Location = new System.Drawing.Point(174, 232);
         this.btnCancel.Name = "btnCancel";
         this.btnCancel.Size = new System.Drawing.Size(82, 23);
         this.btnCancel.TabIndex = 4;
         this.btnCancel.Text = "Cancel";
         this.btnCancel.UseVisualStyleBackColor = true;
         this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
         // 
         // lblInfo1
         // 
         this.lblInfo1.Location = new System.Drawing.Point(15, 138);
         this.lblInfo1.Name = "lblInfo1";
         this.lblInfo1.Size = new System.Drawing.Size(239, 44);
         this.lblInfo1.TabIndex = 5;
         this.lblInfo1.Text = "If you have an existing data add on with data remaining, this balance will be lost when you purchase a new data add on.";
         // 
         // progressBar1
         // 
         this.progressBar1.Enabled = false;
         this.progressBar1.Location = new System.Drawing.Point(15, 195);
         this.progressBar1.MarqueeAnimationSpeed = 500;
         this.progressBar1.Name = "progressBar1";
         this.progressBar1.Size = new System.Drawing.Size(238, 23);
         this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
         this.progressBar1.TabIndex = 6;
         this.progressBar1.Visible = false;
         // 
         // optMonthly
         // 
         this.optMonthly.AutoSize = true;
         this.optMonthly.Location = new System.Drawing.Point(15, 89);
         this.optMonthly.Name = "optMonthly";
         this.optMonthly.Size = new System.Drawing.Size(117, 17);
         this.optMonthly.TabIndex = 9;
         this.optMonthly.TabStop = true;
         this.optMonthly.Text = "Broadband Monthly";
         this.optMonthly.UseVisualStyleBackColor = true;
         // 
         // optWeekly
         // 
         this.optWeekly.AutoSize = true;
         this.optWeekly.Location = new System.Drawing.Point(15, 66);
         this.optWeekly.Name = "optWeekly";
         this.optWeekly.Size = new System.Drawing.Size(116, 17);
         this.optWeekly.TabIndex = 8;
         this.optWeekly.TabStop = true;
         this.optWeekly.Text = "Broadband Weekly";
         this.optWeekly.UseVisualStyleBackColor = true;
         // 
         // optDaily
         // 
         this.optDaily.AutoSize = true;
         this.optDaily.Checked = true;
         this.optDaily.Location = new System.Drawing.Point(15, 43);
         this.optDaily.Name = "optDaily";
         this.optDaily.Size = new System.Drawing.Size(103, 17);
         this.optDaily.TabIndex = 7;
         this.optDaily.TabStop = true;
         this.optDaily.Text = "Broadband Daily";
         this.optDaily.UseVisualStyleBackColor = true;
         // 
         // lblHeader
         // 
         this.lblHeader.Location = new System.Drawing.Point(15, 9);
         this.lblHeader.Name = "lblHeader";
         this.lblHeader.Size = new System.Drawing.Size(238, 31);
         this.lblHeader.TabIndex = 10;
         this.lblHeader.Text = "Please select the data add on you wish to purchase";
         // 
         // frmDataBundleIE
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(268, 267);
         this.Controls.Add(this.lblHeader);
         this.Controls.Add(this.optMonthly);
         this.Controls.Add(this.optWeekly);
         this.Controls.Add(this.optDaily);
         this.Controls.Add(this.progressBar1);
         this.Controls.Add(this.lblInfo1);
         this.Controls.Add(this.btnCancel);
         this.Controls.Add(this.btnOK);
         this.Controls.Add(this.linkLabel);
         this.Controls.Add(this.lblNote);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "frmDataBundleIE";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
         this.Text = TITLE;
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmDataBundleIE_FormClosing);
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion

      private System.Windows.Forms.Label lblNote;
      private System.Windows.Forms.LinkLabel linkLabel;
      private System.Windows.Forms.Button btnOK;
      private System.Windows.Forms.Button btnCancel;
      private System.Windows.Forms.Label lblInfo1;
      private System.Windows.Forms.ProgressBar progressBar1;
      private System.Windows.Forms.RadioButton optMonthly;
      private System.Windows.Forms.RadioButton optWeekly;
      private System.Windows.Forms.RadioButton optDaily;
      private System.Windows.Forms.Label lblHeader;
   }
}
