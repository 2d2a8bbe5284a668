namespace Galrotro.View.Options
{
	partial class SoftwareConflictsControl
	{
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gel?scht werden sollen; andernfalls False.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary> 
		/// Erforderliche Methode f?r die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor ge?ndert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.optionsPageHeader = new Galrotro.View.Options.OptionsPageHeader();
			this.chkManage = new System.Windows.Forms.CheckBox();
			this.rdAutoResolve = new System.Windows.Forms.RadioButton();
			this.rdIndividually = new System.Windows.Forms.RadioButton();
			this.lbHeader = new System.Windows.Forms.Label();
			this.lbApplications = new System.Windows.Forms.CheckedListBox();
			this.SuspendLayout();
			// 
			// optionsPageHeader
			// 
			this.optionsPageHeader.BackColor = System.Drawing.SystemColors.Window;
			this.optionsPageHeader.Location = new System.Drawing.Point(12, 0);
			this.optionsPageHeader.Name = "optionsPageHeader";
			this.optionsPageHeader.Size = new System.Drawing.Size(380, 80);
			this.optionsPageHeader.TabIndex = 0;
			this.optionsPageHeader.TabStop = false;
			// 
			// chkManage
			// 
			this.chkManage.AutoSize = true;
			this.chkManage.Location = new System.Drawing.Point(27, 89);
			this.chkManage.Name = "chkManage";
			this.chkManage.Size = new System.Drawing.Size(44, 17);
			this.chkManage.TabIndex = 1;
			this.chkManage.Text = "???";
			this.chkManage.UseVisualStyleBackColor = true;
			this.chkManage.CheckedChanged += new System.EventHandler(this.chkManage_CheckedChanged);
			// 
			// rdAutoResolve
			// 
			this.rdAutoResolve.AutoSize = true;
			this.rdAutoResolve.Location = new System.Drawing.Point(40, 112);
			this.rdAutoResolve.Name = "rdAutoResolve";
			this.rdAutoResolve.Size = new System.Drawing.Size(43, 17);
			this.rdAutoResolve.TabIndex = 2;
			this.rdAutoResolve.TabStop = true;
			this.rdAutoResolve.Text = "???";
			this.rdAutoResolve.UseVisualStyleBackColor = true;
			this.rdAutoResolve.CheckedChanged += new System.EventHandler(this.rdAutoResolve_CheckedChanged);
			// 
			// rdIndividually
			// 
			this.rdIndividually.AutoSize = true;
			this.rdIndividually.Location = new System.Drawing.Point(40, 135);
			this.rdIndividually.Name = "rdIndividually";
			this.rdIndividually.Size = new System.Drawing.Size(43, 17);
			this.rdIndividually.TabIndex = 3;
			this.rdIndividually.Text = "???";
			this.rdIndividually.UseVisualStyleBackColor = true;
			// 
			// lbHeader
			// 
			this.lbHeader.BackColor = System.Drawing.SystemColors.Control;
			this.lbHeader.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lbHeader.Location = new System.Drawing.Point(14, 165);
			this.lbHeader.Name = "lbHeader";
			this.lbHeader.Size = new System.Drawing.Size(384, 23);
			this.lbHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lbHeader.TabIndex = 4;
			this.lbHeader.Text = "???";
			// 
			// lbApplications
			// 
			this.lbApplications.CheckOnClick = true;
			this.lbApplications.FormattingEnabled = true;
			this.lbApplications.Location = new System.Drawing.Point(32, 206);
			this.lbApplications.Name = "lbApplications";
			this.lbApplications.Size = new System.Drawing.Size(347, 139);
			this.lbApplications.TabIndex = 5;
			// 
			// SoftwareConflictsControl
			// 
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.lbApplications);
			this.Controls.Add(this.lbHeader);
			this.Controls.Add(this.rdIndividually);
			this.Controls.Add(this.rdAutoResolve);
			this.Controls.Add(this.chkManage);
			this.Controls.Add(this.optionsPageHeader);
			this.Name = "SoftwareConflictsControl";
			this.Size = new System.Drawing.Size(410, 413);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private OptionsPageHeader optionsPageHeader;
		private System.Windows.Forms.CheckBox chkManage;
		private System.Windows.Forms.RadioButton rdAutoResolve;
		private System.Windows.Forms.RadioButton rdIndividually;
		private System.Windows.Forms.Label lbHeader;
		private System.Windows.Forms.CheckedListBox lbApplications;
	}
}
