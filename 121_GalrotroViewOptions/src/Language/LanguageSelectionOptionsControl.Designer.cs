namespace Galrotro.View.Options.Language
{
   partial class LanguageSelectionOptionsControl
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
      /// Ändern Sie nicht den Inhalt dieser Methode mit dem Code-Editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
         this.labelOtherLanguage = new System.Windows.Forms.Label();
         this.rdOtherLanguage = new System.Windows.Forms.RadioButton();
         this.rdSystemLanguage = new System.Windows.Forms.RadioButton();
         this.labelSystemLanguage = new System.Windows.Forms.Label();
         this.cbLanguage = new System.Windows.Forms.ComboBox();
         this.labelNote = new System.Windows.Forms.Label();
         this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
         this.tableLayoutPanel.SuspendLayout();
         this.tableLayoutPanel1.SuspendLayout();
         this.SuspendLayout();
         // 
         // tableLayoutPanel
         // 
         this.tableLayoutPanel.AutoSize = true;
         this.tableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.tableLayoutPanel.ColumnCount = 2;
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
         this.tableLayoutPanel.Controls.Add(this.labelOtherLanguage, 1, 1);
         this.tableLayoutPanel.Controls.Add(this.rdOtherLanguage, 0, 1);
         this.tableLayoutPanel.Controls.Add(this.rdSystemLanguage, 0, 0);
         this.tableLayoutPanel.Controls.Add(this.labelSystemLanguage, 1, 0);
         this.tableLayoutPanel.Controls.Add(this.cbLanguage, 1, 2);
         this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
         this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
         this.tableLayoutPanel.MaximumSize = new System.Drawing.Size(383, 0);
         this.tableLayoutPanel.MinimumSize = new System.Drawing.Size(383, 0);
         this.tableLayoutPanel.Name = "tableLayoutPanel";
         this.tableLayoutPanel.RowCount = 3;
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
         this.tableLayoutPanel.Size = new System.Drawing.Size(383, 65);
         this.tableLayoutPanel.TabIndex = 18;
         // 
         // labelOtherLanguage
         // 
         this.labelOtherLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
         this.labelOtherLanguage.AutoSize = true;
         this.labelOtherLanguage.Location = new System.Drawing.Point(20, 22);
         this.labelOtherLanguage.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
         this.labelOtherLanguage.MaximumSize = new System.Drawing.Size(360, 0);
         this.labelOtherLanguage.Name = "labelOtherLanguage";
         this.labelOtherLanguage.Size = new System.Drawing.Size(103, 13);
         this.labelOtherLanguage.TabIndex = 40;
         this.labelOtherLanguage.Text = "labelOtherLanguage";
         // 
         // rdOtherLanguage
         // 
         this.rdOtherLanguage.AutoSize = true;
         this.rdOtherLanguage.Location = new System.Drawing.Point(3, 22);
         this.rdOtherLanguage.Name = "rdOtherLanguage";
         this.rdOtherLanguage.Size = new System.Drawing.Size(14, 13);
         this.rdOtherLanguage.TabIndex = 12;
         this.rdOtherLanguage.UseVisualStyleBackColor = true;
         // 
         // rdSystemLanguage
         // 
         this.rdSystemLanguage.AutoSize = true;
         this.rdSystemLanguage.Location = new System.Drawing.Point(3, 3);
         this.rdSystemLanguage.Name = "rdSystemLanguage";
         this.rdSystemLanguage.Size = new System.Drawing.Size(14, 13);
         this.rdSystemLanguage.TabIndex = 11;
         this.rdSystemLanguage.TabStop = true;
         this.rdSystemLanguage.UseVisualStyleBackColor = true;
         this.rdSystemLanguage.CheckedChanged += new System.EventHandler(this.rdSystemLanguage_CheckedChanged);
         // 
         // labelSystemLanguage
         // 
         this.labelSystemLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
         this.labelSystemLanguage.AutoSize = true;
         this.labelSystemLanguage.Location = new System.Drawing.Point(20, 3);
         this.labelSystemLanguage.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
         this.labelSystemLanguage.MaximumSize = new System.Drawing.Size(360, 0);
         this.labelSystemLanguage.Name = "labelSystemLanguage";
         this.labelSystemLanguage.Size = new System.Drawing.Size(111, 13);
         this.labelSystemLanguage.TabIndex = 39;
         this.labelSystemLanguage.Text = "labelSystemLanguage";
         // 
         // cbLanguage
         // 
         this.cbLanguage.Anchor = System.Windows.Forms.AnchorStyles.Left;
         this.cbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cbLanguage.FormattingEnabled = true;
         this.cbLanguage.Location = new System.Drawing.Point(23, 41);
         this.cbLanguage.Name = "cbLanguage";
         this.cbLanguage.Size = new System.Drawing.Size(148, 21);
         this.cbLanguage.Sorted = true;
         this.cbLanguage.TabIndex = 41;
         // 
         // labelNote
         // 
         this.labelNote.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
         this.labelNote.AutoSize = true;
         this.labelNote.Location = new System.Drawing.Point(3, 42);
         this.labelNote.Margin = new System.Windows.Forms.Padding(3);
         this.labelNote.MaximumSize = new System.Drawing.Size(360, 0);
         this.labelNote.Name = "labelNote";
         this.labelNote.Size = new System.Drawing.Size(52, 13);
         this.labelNote.TabIndex = 41;
         this.labelNote.Text = "labelNote";
         // 
         // tableLayoutPanel1
         // 
         this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
         this.tableLayoutPanel1.ColumnCount = 1;
         this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
         this.tableLayoutPanel1.Controls.Add(this.labelNote, 0, 0);
         this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 89);
         this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
         this.tableLayoutPanel1.Name = "tableLayoutPanel1";
         this.tableLayoutPanel1.RowCount = 1;
         this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
         this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 58F));
         this.tableLayoutPanel1.Size = new System.Drawing.Size(383, 58);
         this.tableLayoutPanel1.TabIndex = 42;
         // 
         // LanguageSelectionOptionsControl
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.AutoSize = true;
         this.Controls.Add(this.tableLayoutPanel1);
         this.Controls.Add(this.tableLayoutPanel);
         this.Name = "LanguageSelectionOptionsControl";
         this.Size = new System.Drawing.Size(383, 150);
         this.tableLayoutPanel.ResumeLayout(false);
         this.tableLayoutPanel.PerformLayout();
         this.tableLayoutPanel1.ResumeLayout(false);
         this.tableLayoutPanel1.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();

      }

      #endregion

      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
      private System.Windows.Forms.RadioButton rdOtherLanguage;
      private System.Windows.Forms.RadioButton rdSystemLanguage;
      private System.Windows.Forms.Label labelOtherLanguage;
      private System.Windows.Forms.Label labelSystemLanguage;
      private System.Windows.Forms.ComboBox cbLanguage;
      private System.Windows.Forms.Label labelNote;
      private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
   }
}
