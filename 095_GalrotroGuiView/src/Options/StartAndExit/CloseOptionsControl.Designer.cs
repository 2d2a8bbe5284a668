namespace Galrotro.Gui.View.Options.StartAndExit
{
    public partial class CloseOptionsControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label labelExit;
        private System.Windows.Forms.Label labelCloseNormal;
        private System.Windows.Forms.Label labelCloseBackground;
        private System.Windows.Forms.Label labelCloseOptions;
        private System.Windows.Forms.RadioButton rdCloseBackground;
        private System.Windows.Forms.RadioButton rdCloseNormal;
        private System.Windows.Forms.RadioButton rdExit;
        private System.Windows.Forms.CheckBox chkAsk;
        private System.Windows.Forms.Label labelAsk;

        /// <summary>Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.labelExit = new System.Windows.Forms.Label();
            this.labelAsk = new System.Windows.Forms.Label();
            this.labelCloseNormal = new System.Windows.Forms.Label();
            this.labelCloseBackground = new System.Windows.Forms.Label();
            this.labelCloseOptions = new System.Windows.Forms.Label();
            this.chkAsk = new System.Windows.Forms.CheckBox();
            this.rdCloseBackground = new System.Windows.Forms.RadioButton();
            this.rdCloseNormal = new System.Windows.Forms.RadioButton();
            this.rdExit = new System.Windows.Forms.RadioButton();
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
            this.tableLayoutPanel.Controls.Add(this.labelExit, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.labelAsk, 1, 5);
            this.tableLayoutPanel.Controls.Add(this.labelCloseNormal, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.labelCloseBackground, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.labelCloseOptions, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.chkAsk, 0, 5);
            this.tableLayoutPanel.Controls.Add(this.rdCloseBackground, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.rdCloseNormal, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.rdExit, 0, 3);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.MaximumSize = new System.Drawing.Size(383, 0);
            this.tableLayoutPanel.MinimumSize = new System.Drawing.Size(383, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 6;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(383, 111);
            this.tableLayoutPanel.TabIndex = 17;
            // 
            // labelExit
            // 
            this.labelExit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelExit.AutoSize = true;
            this.labelExit.Location = new System.Drawing.Point(21, 60);
            this.labelExit.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.labelExit.MaximumSize = new System.Drawing.Size(360, 0);
            this.labelExit.Name = "labelExit";
            this.labelExit.Size = new System.Drawing.Size(97, 13);
            this.labelExit.TabIndex = 41;
            this.labelExit.Text = "Exit this application";
            // 
            // labelAsk
            // 
            this.labelAsk.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelAsk.AutoSize = true;
            this.labelAsk.Location = new System.Drawing.Point(21, 94);
            this.labelAsk.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.labelAsk.MaximumSize = new System.Drawing.Size(360, 0);
            this.labelAsk.Name = "labelAsk";
            this.labelAsk.Size = new System.Drawing.Size(322, 13);
            this.labelAsk.TabIndex = 42;
            this.labelAsk.Text = "Ask before closing the application window or exiting the application";
            // 
            // labelCloseNormal
            // 
            this.labelCloseNormal.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCloseNormal.AutoSize = true;
            this.labelCloseNormal.Location = new System.Drawing.Point(21, 41);
            this.labelCloseNormal.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.labelCloseNormal.MaximumSize = new System.Drawing.Size(360, 0);
            this.labelCloseNormal.Name = "labelCloseNormal";
            this.labelCloseNormal.Size = new System.Drawing.Size(250, 13);
            this.labelCloseNormal.TabIndex = 40;
            this.labelCloseNormal.Text = "Close the window, but run this application as normal";
            // 
            // labelCloseBackground
            // 
            this.labelCloseBackground.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelCloseBackground.AutoSize = true;
            this.labelCloseBackground.Location = new System.Drawing.Point(21, 22);
            this.labelCloseBackground.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.labelCloseBackground.MaximumSize = new System.Drawing.Size(360, 0);
            this.labelCloseBackground.Name = "labelCloseBackground";
            this.labelCloseBackground.Size = new System.Drawing.Size(291, 13);
            this.labelCloseBackground.TabIndex = 39;
            this.labelCloseBackground.Text = "Close the window, but run this application in the background";
            // 
            // labelCloseOptions
            // 
            this.labelCloseOptions.AutoSize = true;
            this.tableLayoutPanel.SetColumnSpan(this.labelCloseOptions, 2);
            this.labelCloseOptions.Location = new System.Drawing.Point(3, 3);
            this.labelCloseOptions.Margin = new System.Windows.Forms.Padding(3);
            this.labelCloseOptions.MaximumSize = new System.Drawing.Size(380, 0);
            this.labelCloseOptions.Name = "labelCloseOptions";
            this.labelCloseOptions.Size = new System.Drawing.Size(288, 13);
            this.labelCloseOptions.TabIndex = 4;
            this.labelCloseOptions.Text = "When the Close button is clicked in the application window:";
            // 
            // chkAsk
            // 
            this.chkAsk.AutoSize = true;
            this.chkAsk.Location = new System.Drawing.Point(3, 94);
            this.chkAsk.Name = "chkAsk";
            this.chkAsk.Size = new System.Drawing.Size(15, 14);
            this.chkAsk.TabIndex = 39;
            this.chkAsk.UseVisualStyleBackColor = true;
            // 
            // rdCloseBackground
            // 
            this.rdCloseBackground.AutoSize = true;
            this.rdCloseBackground.Location = new System.Drawing.Point(3, 22);
            this.rdCloseBackground.Name = "rdCloseBackground";
            this.rdCloseBackground.Size = new System.Drawing.Size(14, 13);
            this.rdCloseBackground.TabIndex = 11;
            this.rdCloseBackground.TabStop = true;
            this.rdCloseBackground.UseVisualStyleBackColor = true;
            // 
            // rdCloseNormal
            // 
            this.rdCloseNormal.AutoSize = true;
            this.rdCloseNormal.Location = new System.Drawing.Point(3, 41);
            this.rdCloseNormal.Name = "rdCloseNormal";
            this.rdCloseNormal.Size = new System.Drawing.Size(14, 13);
            this.rdCloseNormal.TabIndex = 12;
            this.rdCloseNormal.UseVisualStyleBackColor = true;
            // 
            // rdExit
            // 
            this.rdExit.AutoSize = true;
            this.rdExit.Location = new System.Drawing.Point(3, 60);
            this.rdExit.Name = "rdExit";
            this.rdExit.Size = new System.Drawing.Size(14, 13);
            this.rdExit.TabIndex = 13;
            this.rdExit.UseVisualStyleBackColor = true;
            // 
            // CloseOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "CloseOptionsControl";
            this.Size = new System.Drawing.Size(383, 181);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
