namespace Galrotro.View.Options
{
	partial class OptionsPageHeader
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
            this.lbFirstTitle = new System.Windows.Forms.Label();
            this.lbTitle = new System.Windows.Forms.Label();
            this.icon = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.icon)).BeginInit();
            this.SuspendLayout();
            // 
            // lbFirstTitle
            // 
            this.lbFirstTitle.BackColor = System.Drawing.SystemColors.Control;
            this.lbFirstTitle.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lbFirstTitle.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lbFirstTitle.Location = new System.Drawing.Point(0, 65);
            this.lbFirstTitle.Name = "lbFirstTitle";
            this.lbFirstTitle.Size = new System.Drawing.Size(384, 24);
            this.lbFirstTitle.TabIndex = 6;
            this.lbFirstTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbFirstTitle.Text = "First Title";
            this.lbFirstTitle.Margin = new System.Windows.Forms.Padding(0, 10, 0, 10);
            // 
            // lbTitle
            // 
            this.lbTitle.AutoSize = true;
            this.lbTitle.Location = new System.Drawing.Point(37, 10);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(127, 20);
            this.lbTitle.TabIndex = 5;
            this.lbTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lbTitle.Text = "Title";
            this.lbTitle.Margin = new System.Windows.Forms.Padding(0, 0, 0, 15);
            // 
            // icon
            // 
            this.icon.Location = new System.Drawing.Point(3, 3);
            this.icon.Name = "icon";
            this.icon.Size = new System.Drawing.Size(28, 27);
            this.icon.TabIndex = 4;
            this.icon.TabStop = false;
            this.icon.Margin = new System.Windows.Forms.Padding(0, 10, 0, 27);
            // 
            // OptionsPageHeader
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.lbFirstTitle);
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.icon);
            this.Name = "OptionsPageHeader";
            this.Size = new System.Drawing.Size(296, 83);
            ((System.ComponentModel.ISupportInitialize)(this.icon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lbFirstTitle;
		private System.Windows.Forms.Label lbTitle;
		private System.Windows.Forms.PictureBox icon;
	}
}
