namespace Galrotro.Gui.View.Options.StartAndExit
{
    public partial class StartOptionsControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Label labelNoStart;
        private System.Windows.Forms.Label labelNormal;
        private System.Windows.Forms.Label labelBackground;
        private System.Windows.Forms.Label labelStartOptions;
        private System.Windows.Forms.RadioButton rdbBackground;
        private System.Windows.Forms.RadioButton rdNormal;
        private System.Windows.Forms.RadioButton rdbNoStart;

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
            this.labelNoStart = new System.Windows.Forms.Label();
            this.labelNormal = new System.Windows.Forms.Label();
            this.labelBackground = new System.Windows.Forms.Label();
            this.labelStartOptions = new System.Windows.Forms.Label();
            this.rdbBackground = new System.Windows.Forms.RadioButton();
            this.rdNormal = new System.Windows.Forms.RadioButton();
            this.rdbNoStart = new System.Windows.Forms.RadioButton();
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
            this.tableLayoutPanel.Controls.Add(this.labelNoStart, 1, 3);
            this.tableLayoutPanel.Controls.Add(this.labelNormal, 1, 2);
            this.tableLayoutPanel.Controls.Add(this.labelBackground, 1, 1);
            this.tableLayoutPanel.Controls.Add(this.labelStartOptions, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.rdbBackground, 0, 1);
            this.tableLayoutPanel.Controls.Add(this.rdNormal, 0, 2);
            this.tableLayoutPanel.Controls.Add(this.rdbNoStart, 0, 3);
            this.tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel.MaximumSize = new System.Drawing.Size(383, 0);
            this.tableLayoutPanel.MinimumSize = new System.Drawing.Size(383, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 4;
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel.Size = new System.Drawing.Size(383, 76);
            this.tableLayoutPanel.TabIndex = 16;
            // 
            // labelNoStart
            // 
            this.labelNoStart.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelNoStart.AutoSize = true;
            this.labelNoStart.Location = new System.Drawing.Point(20, 60);
            this.labelNoStart.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.labelNoStart.MaximumSize = new System.Drawing.Size(360, 0);
            this.labelNoStart.Name = "labelNoStart";
            this.labelNoStart.Size = new System.Drawing.Size(134, 13);
            this.labelNoStart.TabIndex = 41;
            this.labelNoStart.Text = "Do not start the application";
            // 
            // labelNormal
            // 
            this.labelNormal.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelNormal.AutoSize = true;
            this.labelNormal.Location = new System.Drawing.Point(20, 41);
            this.labelNormal.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.labelNormal.MaximumSize = new System.Drawing.Size(360, 0);
            this.labelNormal.Name = "labelNormal";
            this.labelNormal.Size = new System.Drawing.Size(150, 13);
            this.labelNormal.TabIndex = 40;
            this.labelNormal.Text = "Start this application as normal";
            // 
            // labelBackground
            // 
            this.labelBackground.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelBackground.AutoSize = true;
            this.labelBackground.Location = new System.Drawing.Point(20, 22);
            this.labelBackground.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.labelBackground.MaximumSize = new System.Drawing.Size(360, 0);
            this.labelBackground.Name = "labelBackground";
            this.labelBackground.Size = new System.Drawing.Size(191, 13);
            this.labelBackground.TabIndex = 39;
            this.labelBackground.Text = "Start this application in the background";
            // 
            // labelStartOptions
            // 
            this.labelStartOptions.AutoSize = true;
            this.tableLayoutPanel.SetColumnSpan(this.labelStartOptions, 2);
            this.labelStartOptions.Location = new System.Drawing.Point(3, 3);
            this.labelStartOptions.Margin = new System.Windows.Forms.Padding(3);
            this.labelStartOptions.MaximumSize = new System.Drawing.Size(380, 0);
            this.labelStartOptions.Name = "labelStartOptions";
            this.labelStartOptions.Size = new System.Drawing.Size(126, 13);
            this.labelStartOptions.TabIndex = 4;
            this.labelStartOptions.Text = "When windows starts up:";
            // 
            // rdbBackground
            // 
            this.rdbBackground.AutoSize = true;
            this.rdbBackground.Location = new System.Drawing.Point(3, 22);
            this.rdbBackground.Name = "rdbBackground";
            this.rdbBackground.Size = new System.Drawing.Size(14, 13);
            this.rdbBackground.TabIndex = 11;
            this.rdbBackground.TabStop = true;
            this.rdbBackground.UseVisualStyleBackColor = true;
            // 
            // rdNormal
            // 
            this.rdNormal.AutoSize = true;
            this.rdNormal.Location = new System.Drawing.Point(3, 41);
            this.rdNormal.Name = "rdNormal";
            this.rdNormal.Size = new System.Drawing.Size(14, 13);
            this.rdNormal.TabIndex = 12;
            this.rdNormal.UseVisualStyleBackColor = true;
            // 
            // rdbNoStart
            // 
            this.rdbNoStart.AutoSize = true;
            this.rdbNoStart.Location = new System.Drawing.Point(3, 60);
            this.rdbNoStart.Name = "rdbNoStart";
            this.rdbNoStart.Size = new System.Drawing.Size(14, 13);
            this.rdbNoStart.TabIndex = 13;
            this.rdbNoStart.UseVisualStyleBackColor = true;
            // 
            // StartOptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.tableLayoutPanel);
            this.Name = "StartOptionsControl";
            this.Size = new System.Drawing.Size(383, 76);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
