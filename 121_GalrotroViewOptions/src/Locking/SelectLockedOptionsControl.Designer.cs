namespace Galrotro.View.Options.Locking
{
    partial class SelectLockedOptionsControl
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
            this.chkListBoxLocked = new System.Windows.Forms.CheckedListBox();
            this.SuspendLayout();
            // 
            // chkListBoxLocked
            // 
            this.chkListBoxLocked.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.chkListBoxLocked.CheckOnClick = true;
            this.chkListBoxLocked.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.chkListBoxLocked.FormattingEnabled = true;
            this.chkListBoxLocked.Location = new System.Drawing.Point(0, 0);
            this.chkListBoxLocked.Name = "chkListBoxLocked";
            this.chkListBoxLocked.Size = new System.Drawing.Size(380, 199);
            this.chkListBoxLocked.TabIndex = 2;
            // 
            // SelectLockedOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.chkListBoxLocked);
            this.Name = "SelectLockedOptionsControl";
            this.Size = new System.Drawing.Size(383, 202);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckedListBox chkListBoxLocked;
    }
}
