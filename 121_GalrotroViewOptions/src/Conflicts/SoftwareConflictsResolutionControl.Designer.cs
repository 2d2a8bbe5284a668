namespace Galrotro.View.Options.Conflicts
{
    partial class SoftwareConflictsResolutionControl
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
			this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.labelManageConflicts = new System.Windows.Forms.Label();
			this.labelAutoResolve = new System.Windows.Forms.Label();
			this.rdAutoResolve = new System.Windows.Forms.RadioButton();
			this.rdIndividually = new System.Windows.Forms.RadioButton();
			this.labelIndividually = new System.Windows.Forms.Label();
			this.chkManage = new System.Windows.Forms.CheckBox();
			this.tableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel
			// 
			this.tableLayoutPanel.AutoSize = true;
			this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel.ColumnCount = 3;
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel.Controls.Add(this.labelManageConflicts, 1, 0);
			this.tableLayoutPanel.Controls.Add(this.labelAutoResolve, 2, 1);
			this.tableLayoutPanel.Controls.Add(this.rdAutoResolve, 1, 1);
			this.tableLayoutPanel.Controls.Add(this.rdIndividually, 1, 2);
			this.tableLayoutPanel.Controls.Add(this.labelIndividually, 2, 2);
			this.tableLayoutPanel.Controls.Add(this.chkManage, 0, 0);
			this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel.MaximumSize = new System.Drawing.Size(383, 0);
			this.tableLayoutPanel.MinimumSize = new System.Drawing.Size(383, 0);
			this.tableLayoutPanel.Name = "tableLayoutPanel";
			this.tableLayoutPanel.RowCount = 3;
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel.Size = new System.Drawing.Size(383, 58);
			this.tableLayoutPanel.TabIndex = 18;
			// 
			// labelManageConflicts
			// 
			this.labelManageConflicts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.labelManageConflicts.AutoSize = true;
			this.tableLayoutPanel.SetColumnSpan(this.labelManageConflicts, 2);
			this.labelManageConflicts.Location = new System.Drawing.Point(21, 3);
			this.labelManageConflicts.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.labelManageConflicts.MaximumSize = new System.Drawing.Size(360, 0);
			this.labelManageConflicts.Name = "labelManageConflicts";
			this.labelManageConflicts.Size = new System.Drawing.Size(131, 13);
			this.labelManageConflicts.TabIndex = 39;
			this.labelManageConflicts.Text = "Manage software conflicts";
			// 
			// labelAutoResolve
			// 
			this.labelAutoResolve.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.labelAutoResolve.AutoSize = true;
			this.labelAutoResolve.Location = new System.Drawing.Point(41, 23);
			this.labelAutoResolve.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.labelAutoResolve.MaximumSize = new System.Drawing.Size(340, 0);
			this.labelAutoResolve.Name = "labelAutoResolve";
			this.labelAutoResolve.Size = new System.Drawing.Size(142, 13);
			this.labelAutoResolve.TabIndex = 40;
			this.labelAutoResolve.Text = "Auto-resolve (recommended)";
			// 
			// rdAutoResolve
			// 
			this.rdAutoResolve.AutoSize = true;
			this.rdAutoResolve.Location = new System.Drawing.Point(24, 23);
			this.rdAutoResolve.Name = "rdAutoResolve";
			this.rdAutoResolve.Size = new System.Drawing.Size(14, 13);
			this.rdAutoResolve.TabIndex = 12;
			this.rdAutoResolve.UseVisualStyleBackColor = true;
			this.rdAutoResolve.CheckedChanged += new System.EventHandler(this.rdAutoResolve_CheckedChanged);
			// 
			// rdIndividually
			// 
			this.rdIndividually.AutoSize = true;
			this.rdIndividually.Location = new System.Drawing.Point(24, 42);
			this.rdIndividually.Name = "rdIndividually";
			this.rdIndividually.Size = new System.Drawing.Size(14, 13);
			this.rdIndividually.TabIndex = 13;
			this.rdIndividually.UseVisualStyleBackColor = true;
			this.rdIndividually.CheckedChanged += new System.EventHandler(this.rdIndividually_CheckedChanged);
			// 
			// labelIndividually
			// 
			this.labelIndividually.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.labelIndividually.AutoSize = true;
			this.labelIndividually.Location = new System.Drawing.Point(41, 42);
			this.labelIndividually.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
			this.labelIndividually.MaximumSize = new System.Drawing.Size(340, 0);
			this.labelIndividually.Name = "labelIndividually";
			this.labelIndividually.Size = new System.Drawing.Size(96, 13);
			this.labelIndividually.TabIndex = 41;
			this.labelIndividually.Text = "Individually resolve";
			// 
			// chkManage
			// 
			this.chkManage.AutoSize = true;
			this.chkManage.Location = new System.Drawing.Point(3, 3);
			this.chkManage.Name = "chkManage";
			this.chkManage.Size = new System.Drawing.Size(15, 14);
			this.chkManage.TabIndex = 42;
			this.chkManage.UseVisualStyleBackColor = true;
			this.chkManage.CheckedChanged += new System.EventHandler(this.chkManage_CheckedChanged);
			// 
			// SoftwareConflictsResolutionControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.tableLayoutPanel);
			this.Name = "SoftwareConflictsResolutionControl";
			this.Size = new System.Drawing.Size(383, 76);
			this.tableLayoutPanel.ResumeLayout(false);
			this.tableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
		private System.Windows.Forms.Label labelIndividually;
		private System.Windows.Forms.Label labelAutoResolve;
		private System.Windows.Forms.RadioButton rdAutoResolve;
		private System.Windows.Forms.RadioButton rdIndividually;
		private System.Windows.Forms.Label labelManageConflicts;
		private System.Windows.Forms.CheckBox chkManage;
    }
}
