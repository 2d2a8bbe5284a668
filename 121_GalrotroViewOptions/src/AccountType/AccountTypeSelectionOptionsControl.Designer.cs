namespace Galrotro.View.Options.AccountType
{
    partial class AccountTypeSelectionOptionsControl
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
			this.tableLayoutPanelMarketSegments = new System.Windows.Forms.TableLayoutPanel();
			this.SuspendLayout();
			// 
			// tableLayoutPanelMarketSegments
			// 
			this.tableLayoutPanelMarketSegments.AutoScroll = true;
			this.tableLayoutPanelMarketSegments.AutoSize = true;
			this.tableLayoutPanelMarketSegments.BackColor = System.Drawing.Color.Transparent;
			this.tableLayoutPanelMarketSegments.ColumnCount = 2;
			this.tableLayoutPanelMarketSegments.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			this.tableLayoutPanelMarketSegments.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelMarketSegments.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanelMarketSegments.MaximumSize = new System.Drawing.Size(380, 350);
			this.tableLayoutPanelMarketSegments.MinimumSize = new System.Drawing.Size(380, 0);
			this.tableLayoutPanelMarketSegments.Name = "tableLayoutPanelMarketSegments";
			this.tableLayoutPanelMarketSegments.Size = new System.Drawing.Size(380, 0);
			this.tableLayoutPanelMarketSegments.TabIndex = 4;
			// 
			// AccountTypeSelectionOptionsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.Controls.Add(this.tableLayoutPanelMarketSegments);
			this.Name = "StartOptionsControl";
			this.Size = new System.Drawing.Size(383, 76);
			this.tableLayoutPanelMarketSegments.ResumeLayout(false);
			this.tableLayoutPanelMarketSegments.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

        }

        #endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanelMarketSegments;
    }
}
