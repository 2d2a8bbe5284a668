namespace Galrotro.View.Options.Locking
{
    partial class LockingCodeOptionControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.btnChangeCode = new System.Windows.Forms.Button();
            this.txtLockingCode = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 2;
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel.Controls.Add(this.btnChangeCode, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.txtLockingCode, 0, 0);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.MaximumSize = new System.Drawing.Size(383, 0);
            this.tableLayoutPanel.MinimumSize = new System.Drawing.Size(383, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.Size = new System.Drawing.Size(383, 29);
            this.tableLayoutPanel.TabIndex = 18;
            // 
            // btnChangeCode
            // 
            this.btnChangeCode.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnChangeCode.AutoSize = true;
            this.btnChangeCode.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnChangeCode.Enabled = false;
            this.btnChangeCode.Location = new System.Drawing.Point(345, 3);
            this.btnChangeCode.Name = "btnChangeCode";
            this.btnChangeCode.Size = new System.Drawing.Size(35, 23);
            this.btnChangeCode.TabIndex = 19;
            this.btnChangeCode.Text = "???";
            // 
            // txtLockingCode
            // 
            this.txtLockingCode.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtLockingCode.Location = new System.Drawing.Point(3, 4);
            this.txtLockingCode.MaxLength = 8;
            this.txtLockingCode.Name = "txtLockingCode";
            this.txtLockingCode.Size = new System.Drawing.Size(141, 20);
            this.txtLockingCode.TabIndex = 19;
            this.txtLockingCode.UseSystemPasswordChar = true;
            // 
            // LockingCodeOptionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "LockingCodeOptionControl";
            this.Size = new System.Drawing.Size(383, 76);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.TextBox txtLockingCode;
        private System.Windows.Forms.Button btnChangeCode;
    }
}
