namespace Galrotro.View.AbcHelp
{
    partial class SelectSwitchingPrompts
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
            this.checkBoxConnectingOutsideHomeZone = new Galrotro.View.Shared.PromptOptionsCheckBox();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.labelDescription = new System.Windows.Forms.Label();
            this.panelContainer.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContainer
            // 
            this.panelContainer.Controls.Add(this.flowLayoutPanel1);
            // 
            // checkBoxConnectingOutsideHomeZone
            // 
            this.checkBoxConnectingOutsideHomeZone.AutoSize = true;
            this.checkBoxConnectingOutsideHomeZone.Location = new System.Drawing.Point(10, 154);
            this.checkBoxConnectingOutsideHomeZone.Margin = new System.Windows.Forms.Padding(10);
            this.checkBoxConnectingOutsideHomeZone.Name = "checkBoxConnectingOutsideHomeZone";
            this.checkBoxConnectingOutsideHomeZone.Size = new System.Drawing.Size(80, 17);
            this.checkBoxConnectingOutsideHomeZone.TabIndex = 5;
            this.checkBoxConnectingOutsideHomeZone.Text = "checkBox4";
            this.checkBoxConnectingOutsideHomeZone.UseVisualStyleBackColor = true;
            this.checkBoxConnectingOutsideHomeZone.Value = Galrotro.Gui.Interfaces.Common.PromptOptions.None;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.labelDescription);
            this.flowLayoutPanel1.Controls.Add(this.checkBoxConnectingOutsideHomeZone);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(489, 320);
            this.flowLayoutPanel1.TabIndex = 5;
            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(10, 10);
            this.labelDescription.Margin = new System.Windows.Forms.Padding(10);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(82, 13);
            this.labelDescription.TabIndex = 0;
            this.labelDescription.Text = "labelDescription";
            // 
            // SelectSwitchingPrompts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SelectSwitchingPrompts";
            this.panelContainer.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Galrotro.View.Shared.PromptOptionsCheckBox checkBoxConnectingOutsideHomeZone;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label labelDescription;
    }
}
