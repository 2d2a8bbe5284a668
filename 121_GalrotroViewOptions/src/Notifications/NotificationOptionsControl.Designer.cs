namespace Galrotro.View.Options.Notifications
{
    partial class NotificationOptionsControl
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.lblNever = new System.Windows.Forms.Label();
            this.lblAlways = new System.Windows.Forms.Label();
            this.lblWindowsNotification = new System.Windows.Forms.Label();
            this.rdbWindowsNotification = new System.Windows.Forms.RadioButton();
            this.rdbAlways = new System.Windows.Forms.RadioButton();
            this.rdbNever = new System.Windows.Forms.RadioButton();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.lblNever, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.lblAlways, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.rdbAlways, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.rdbNever, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.rdbWindowsNotification, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.lblWindowsNotification, 1, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.MaximumSize = new System.Drawing.Size(383, 0);
            this.tableLayoutPanel.MinimumSize = new System.Drawing.Size(383, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 3;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(383, 57);
            this.tableLayoutPanel.TabIndex = 17;
            // 
            // lblNever
            // 
            this.lblNever.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblNever.AutoSize = true;
            this.lblNever.Location = new System.Drawing.Point(20, 41);
            this.lblNever.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.lblNever.MaximumSize = new System.Drawing.Size(360, 0);
            this.lblNever.Name = "lblNever";
            this.lblNever.Size = new System.Drawing.Size(164, 13);
            this.lblNever.TabIndex = 41;
            this.lblNever.Text = "Never show desktop notifications";
            // 
            // lblAlways
            // 
            this.lblAlways.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblAlways.AutoSize = true;
            this.lblAlways.Location = new System.Drawing.Point(20, 22);
            this.lblAlways.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.lblAlways.MaximumSize = new System.Drawing.Size(360, 0);
            this.lblAlways.Name = "lblAlways";
            this.lblAlways.Size = new System.Drawing.Size(168, 13);
            this.lblAlways.TabIndex = 40;
            this.lblAlways.Text = "Always show desktop notifications";
            // 
            // lblWindowsNotification
            // 
            this.lblWindowsNotification.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblWindowsNotification.AutoSize = true;
            this.lblWindowsNotification.Location = new System.Drawing.Point(20, 3);
            this.lblWindowsNotification.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.lblWindowsNotification.MaximumSize = new System.Drawing.Size(360, 0);
            this.lblWindowsNotification.Name = "lblWindowsNotification";
            this.lblWindowsNotification.Size = new System.Drawing.Size(177, 13);
            this.lblWindowsNotification.TabIndex = 39;
            this.lblWindowsNotification.Text = "Use Windows notification behaviour";
            // 
            // rdbWindowsNotification
            // 
            this.rdbWindowsNotification.AutoSize = true;
            this.rdbWindowsNotification.Location = new System.Drawing.Point(3, 3);
            this.rdbWindowsNotification.Name = "rdbWindowsNotification";
            this.rdbWindowsNotification.Size = new System.Drawing.Size(14, 13);
            this.rdbWindowsNotification.TabIndex = 11;
            this.rdbWindowsNotification.TabStop = true;
            this.rdbWindowsNotification.UseVisualStyleBackColor = true;
            // 
            // rdbAlways
            // 
            this.rdbAlways.AutoSize = true;
            this.rdbAlways.Location = new System.Drawing.Point(3, 22);
            this.rdbAlways.Name = "rdbAlways";
            this.rdbAlways.Size = new System.Drawing.Size(14, 13);
            this.rdbAlways.TabIndex = 12;
            this.rdbAlways.UseVisualStyleBackColor = true;
            // 
            // rdbNever
            // 
            this.rdbNever.AutoSize = true;
            this.rdbNever.Location = new System.Drawing.Point(3, 41);
            this.rdbNever.Name = "rdbNever";
            this.rdbNever.Size = new System.Drawing.Size(14, 13);
            this.rdbNever.TabIndex = 13;
            this.rdbNever.UseVisualStyleBackColor = true;
            // 
            // NotificationOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "NotificationOptionsControl";
            this.Size = new System.Drawing.Size(383, 76);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label lblNever;
        private System.Windows.Forms.Label lblAlways;
        private System.Windows.Forms.Label lblWindowsNotification;
        private System.Windows.Forms.RadioButton rdbWindowsNotification;
        private System.Windows.Forms.RadioButton rdbAlways;
        private System.Windows.Forms.RadioButton rdbNever;
    }
}
