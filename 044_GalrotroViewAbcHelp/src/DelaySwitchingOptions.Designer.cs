namespace Galrotro.View.AbcHelp
{
    partial class DelaySwitchingOptions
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
            Commands.MinMaxValidator validator = new Commands.MinMaxValidator(0, 1440);
            this.comboDelay = new Galrotro.View.Shared.DelayComboBox(validator, validator);
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.labelDelayDescription = new System.Windows.Forms.Label();
            this.delayOption = new System.Windows.Forms.CheckBox();
            this.labelSelectionDescription = new System.Windows.Forms.Label();
            this.panelContainer.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContainer
            // 
            this.panelContainer.Controls.Add(this.flowLayoutPanel1);
            // 
            // comboDelay
            // 
            this.comboDelay.Location = new System.Drawing.Point(3, 79);
            this.comboDelay.Name = "comboDelay";
            this.comboDelay.Size = new System.Drawing.Size(144, 21);
            this.comboDelay.TabIndex = 4;
            this.comboDelay.Text = "comboDelay";
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.labelDelayDescription);
            this.flowLayoutPanel1.Controls.Add(this.delayOption);
            this.flowLayoutPanel1.Controls.Add(this.labelSelectionDescription);
            this.flowLayoutPanel1.Controls.Add(this.comboDelay);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(489, 320);
            this.flowLayoutPanel1.TabIndex = 5;
            // 
            // labelDelayDescription
            // 
            this.labelDelayDescription.AutoSize = true;
            this.labelDelayDescription.Location = new System.Drawing.Point(3, 0);
            this.labelDelayDescription.Name = "labelDelayDescription";
            this.labelDelayDescription.Size = new System.Drawing.Size(109, 13);
            this.labelDelayDescription.TabIndex = 0;
            this.labelDelayDescription.Text = "labelDelayDescription";
            // 
            // delayOption
            // 
            this.delayOption.AutoSize = true;
            this.delayOption.Location = new System.Drawing.Point(3, 23);
            this.delayOption.Margin = new System.Windows.Forms.Padding(3, 10, 3, 10);
            this.delayOption.Name = "delayOption";
            this.delayOption.Size = new System.Drawing.Size(82, 17);
            this.delayOption.TabIndex = 1;
            this.delayOption.Text = "delayOption";
            this.delayOption.UseVisualStyleBackColor = true;
            // 
            // labelSelectionDescription
            // 
            this.labelSelectionDescription.AutoSize = true;
            this.labelSelectionDescription.Location = new System.Drawing.Point(3, 60);
            this.labelSelectionDescription.Margin = new System.Windows.Forms.Padding(3, 10, 3, 3);
            this.labelSelectionDescription.Name = "labelSelectionDescription";
            this.labelSelectionDescription.Size = new System.Drawing.Size(126, 13);
            this.labelSelectionDescription.TabIndex = 2;
            this.labelSelectionDescription.Text = "labelSelectionDescription";
            // 
            // DelaySwitchingOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DelaySwitchingOptions";
            this.panelContainer.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private Galrotro.View.Shared.DelayComboBox comboDelay;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Label labelDelayDescription;
        private System.Windows.Forms.CheckBox delayOption;
        private System.Windows.Forms.Label labelSelectionDescription;
    }
}
