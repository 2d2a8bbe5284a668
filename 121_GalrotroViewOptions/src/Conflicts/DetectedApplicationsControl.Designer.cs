namespace Galrotro.View.Options.Conflicts
{
    partial class DetectedApplicationsControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.lbApplications = new System.Windows.Forms.CheckedListBox();
			this.SuspendLayout();
			// 
			// lbApplications
			// 
			this.lbApplications.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lbApplications.CheckOnClick = true;
			this.lbApplications.FormattingEnabled = true;
			this.lbApplications.Location = new System.Drawing.Point(0, 0);
			this.lbApplications.Name = "lbApplications";
			this.lbApplications.Size = new System.Drawing.Size(380, 199);
			this.lbApplications.TabIndex = 6;
			// 
			// DetectedApplicationsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.lbApplications);
			this.Name = "DetectedApplicationsControl";
			this.Size = new System.Drawing.Size(383, 202);
			this.ResumeLayout(false);

        }

        #endregion

		private System.Windows.Forms.CheckedListBox lbApplications;
    }
}
