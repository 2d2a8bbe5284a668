namespace Galrotro.View.Options
{
	partial class LanguageControl
	{
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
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
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
            this.optionsPageHeader = new Galrotro.View.Options.OptionsPageHeader();
            this.rdSystemLanguage = new System.Windows.Forms.RadioButton();
            this.rdOtherLanguage = new System.Windows.Forms.RadioButton();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.labelNote = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelSystemLanguage = new System.Windows.Forms.Label();
            this.labelOtherLanguage = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // optionsPageHeader
            // 
            this.optionsPageHeader.BackColor = System.Drawing.SystemColors.Window;
            this.optionsPageHeader.Location = new System.Drawing.Point(3, 3);
            this.optionsPageHeader.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.optionsPageHeader.Name = "optionsPageHeader";
            this.optionsPageHeader.Size = new System.Drawing.Size(380, 80);
            this.optionsPageHeader.TabIndex = 0;
            this.optionsPageHeader.TabStop = false;
            // 
            // rdSystemLanguage
            // 
            this.rdSystemLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rdSystemLanguage.AutoSize = true;
            this.rdSystemLanguage.Location = new System.Drawing.Point(8, 8);
            this.rdSystemLanguage.Name = "rdSystemLanguage";
            this.rdSystemLanguage.Size = new System.Drawing.Size(17, 16);
            this.rdSystemLanguage.TabIndex = 1;
            this.rdSystemLanguage.TabStop = true;
            this.rdSystemLanguage.UseVisualStyleBackColor = true;
            this.rdSystemLanguage.CheckedChanged += new System.EventHandler(this.rdSystemLanguage_CheckedChanged);
            // 
            // rdOtherLanguage
            // 
            this.rdOtherLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.rdOtherLanguage.AutoSize = true;
            this.rdOtherLanguage.Location = new System.Drawing.Point(8, 30);
            this.rdOtherLanguage.Name = "rdOtherLanguage";
            this.rdOtherLanguage.Size = new System.Drawing.Size(17, 16);
            this.rdOtherLanguage.TabIndex = 2;
            this.rdOtherLanguage.UseVisualStyleBackColor = true;
            // 
            // cbLanguage
            // 
            this.cbLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguage.FormattingEnabled = true;
            this.cbLanguage.Location = new System.Drawing.Point(31, 52);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(148, 24);
            this.cbLanguage.Sorted = true;
            this.cbLanguage.TabIndex = 3;
            // 
            // labelNote
            // 
            this.labelNote.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelNote.AutoSize = true;
            this.tableLayoutPanel1.SetColumnSpan(this.labelNote, 2);
            this.labelNote.Location = new System.Drawing.Point(8, 191);
            this.labelNote.Name = "labelNote";
            this.labelNote.Size = new System.Drawing.Size(32, 17);
            this.labelNote.TabIndex = 10;
            this.labelNote.Text = "???";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.rdSystemLanguage, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelNote, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.rdOtherLanguage, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.cbLanguage, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelSystemLanguage, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelOtherLanguage, 1, 1);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 90);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(380, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(5);
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(380, 213);
            this.tableLayoutPanel1.TabIndex = 11;
            // 
            // labelSystemLanguage
            // 
            this.labelSystemLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelSystemLanguage.AutoSize = true;
            this.labelSystemLanguage.Location = new System.Drawing.Point(31, 7);
            this.labelSystemLanguage.Name = "labelSystemLanguage";
            this.labelSystemLanguage.Size = new System.Drawing.Size(148, 17);
            this.labelSystemLanguage.TabIndex = 4;
            this.labelSystemLanguage.Text = "labelSystemLanguage";
            // 
            // labelOtherLanguage
            // 
            this.labelOtherLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelOtherLanguage.AutoSize = true;
            this.labelOtherLanguage.Location = new System.Drawing.Point(31, 29);
            this.labelOtherLanguage.Name = "labelOtherLanguage";
            this.labelOtherLanguage.Size = new System.Drawing.Size(138, 17);
            this.labelOtherLanguage.TabIndex = 5;
            this.labelOtherLanguage.Text = "labelOtherLanguage";
            // 
            // LanguageControl
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.optionsPageHeader);
            this.Name = "LanguageControl";
            this.Size = new System.Drawing.Size(410, 331);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion

		private OptionsPageHeader optionsPageHeader;
		private System.Windows.Forms.RadioButton rdSystemLanguage;
		private System.Windows.Forms.RadioButton rdOtherLanguage;
		private System.Windows.Forms.ComboBox cbLanguage;
		private System.Windows.Forms.Label labelNote;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label labelSystemLanguage;
        private System.Windows.Forms.Label labelOtherLanguage;
    }
}
