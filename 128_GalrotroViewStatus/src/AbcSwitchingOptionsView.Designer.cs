using System.Windows.Forms;
using Galrotro.View.Commands;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    partial class AbcSwitchingOptionsView
    {
        private System.ComponentModel.IContainer components = null;

        private FlowLayoutPanel flowLayoutPanel;
        private RadioButton radioButtonDataAllow;
        private RadioButton radioButtonDataPrompt;
        private RadioButton radioButtonDataDontAllow;
        private GroupBox groupBoxData;
        private RadioButton radioButtonRoamingAllow;
        private RadioButton radioButtonRoamingPrompt;
        private RadioButton radioButtonRoamingDontAllow;
        private GroupBox groupBoxRoaming;
        private RadioButton radioButtonVPNAllow;
        private RadioButton radioButtonVPNPrompt;
        private RadioButton radioButtonVPNDontAllow;
        private GroupBox groupBoxVPN;
        private RadioButton radioButtonWebSessionsAllow;
        private RadioButton radioButtonWebSessionsPrompt;
        private RadioButton radioButtonWebSessionsDontAllow;
        private GroupBox groupBoxWebSessions;
        private CheckBox checkBoxDelay;
        private DelayComboBox comboDelay;
        private GroupBox groupBoxDelay;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.radioButtonDataAllow = new RadioButton();
            this.radioButtonDataPrompt = new RadioButton();
            this.radioButtonDataDontAllow = new RadioButton();
            this.groupBoxData = new GroupBox();
            this.radioButtonRoamingAllow = new RadioButton();
            this.radioButtonRoamingPrompt = new RadioButton();
            this.radioButtonRoamingDontAllow = new RadioButton();
            this.groupBoxRoaming = new GroupBox();
            this.radioButtonVPNAllow = new RadioButton();
            this.radioButtonVPNPrompt = new RadioButton();
            this.radioButtonVPNDontAllow = new RadioButton();
            this.groupBoxVPN = new GroupBox();
            this.radioButtonWebSessionsAllow = new RadioButton();
            this.radioButtonWebSessionsPrompt = new RadioButton();
            this.radioButtonWebSessionsDontAllow = new RadioButton();
            this.groupBoxWebSessions = new GroupBox();
            this.checkBoxDelay = new CheckBox();
            var delayValidator = new MinMaxValidator(0, 1440);
            this.comboDelay = new DelayComboBox(delayValidator, delayValidator);
            this.groupBoxDelay = new GroupBox();
            this.flowLayoutPanel = new FlowLayoutPanel();
            this.flowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel.Controls.Add(this.groupBoxData);
            this.flowLayoutPanel.Controls.Add(this.groupBoxRoaming);
            this.flowLayoutPanel.Controls.Add(this.groupBoxVPN);
            this.flowLayoutPanel.Controls.Add(this.groupBoxWebSessions);
            this.flowLayoutPanel.Controls.Add(this.groupBoxDelay);
            this.flowLayoutPanel.FlowDirection = FlowDirection.TopDown;
            this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(442, 318);
            this.flowLayoutPanel.TabIndex = 0;
            this.flowLayoutPanel.WrapContents = false;
            this.flowLayoutPanel.AutoScroll = true;
            this.flowLayoutPanel.Dock = DockStyle.Top;
            this.flowLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            // 
            // groupBoxData
            // 
            this.groupBoxData.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxData.Controls.Add(this.radioButtonDataDontAllow);
            this.groupBoxData.Controls.Add(this.radioButtonDataPrompt);
            this.groupBoxData.Controls.Add(this.radioButtonDataAllow);
            this.groupBoxData.Location = new System.Drawing.Point(16, 15);
            this.groupBoxData.Margin = new Padding(4);
            this.groupBoxData.Name = "groupBoxData";
            this.groupBoxData.Padding = new Padding(4);
            this.groupBoxData.Size = new System.Drawing.Size(605, 111);
            this.groupBoxData.TabIndex = 0;
            this.groupBoxData.TabStop = false;
            this.groupBoxData.Text = "Data";
            // 
            // radioButtonDataAllow
            // 
            this.radioButtonDataAllow.AutoSize = true;
            this.radioButtonDataAllow.Location = new System.Drawing.Point(8, 23);
            this.radioButtonDataAllow.Margin = new Padding(4);
            this.radioButtonDataAllow.Name = "radioButtonDataAllow";
            this.radioButtonDataAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonDataAllow.TabIndex = 1;
            this.radioButtonDataAllow.TabStop = true;
            this.radioButtonDataAllow.Text = "radioButton1";
            this.radioButtonDataAllow.UseVisualStyleBackColor = true;
            // 
            // radioButtonDataPrompt
            // 
            this.radioButtonDataPrompt.AutoSize = true;
            this.radioButtonDataPrompt.Location = new System.Drawing.Point(8, 52);
            this.radioButtonDataPrompt.Margin = new Padding(4);
            this.radioButtonDataPrompt.Name = "radioButtonDataPrompt";
            this.radioButtonDataPrompt.Size = new System.Drawing.Size(110, 21);
            this.radioButtonDataPrompt.TabIndex = 2;
            this.radioButtonDataPrompt.TabStop = true;
            this.radioButtonDataPrompt.Text = "radioButton2";
            this.radioButtonDataPrompt.UseVisualStyleBackColor = true;
            // 
            // radioButtonDataDontAllow
            // 
            this.radioButtonDataDontAllow.AutoSize = true;
            this.radioButtonDataDontAllow.Location = new System.Drawing.Point(8, 80);
            this.radioButtonDataDontAllow.Margin = new Padding(4);
            this.radioButtonDataDontAllow.Name = "radioButtonDataDontAllow";
            this.radioButtonDataDontAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonDataDontAllow.TabIndex = 3;
            this.radioButtonDataDontAllow.TabStop = true;
            this.radioButtonDataDontAllow.Text = "radioButton3";
            this.radioButtonDataDontAllow.UseVisualStyleBackColor = true;
            // 
            // groupBoxRoaming
            // 
            this.groupBoxRoaming.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxRoaming.Controls.Add(this.radioButtonRoamingDontAllow);
            this.groupBoxRoaming.Controls.Add(this.radioButtonRoamingPrompt);
            this.groupBoxRoaming.Controls.Add(this.radioButtonRoamingAllow);
            this.groupBoxRoaming.Location = new System.Drawing.Point(16, 133);
            this.groupBoxRoaming.Margin = new Padding(4);
            this.groupBoxRoaming.Name = "groupBoxRoaming";
            this.groupBoxRoaming.Padding = new Padding(4);
            this.groupBoxRoaming.Size = new System.Drawing.Size(605, 111);
            this.groupBoxRoaming.TabIndex = 4;
            this.groupBoxRoaming.TabStop = false;
            this.groupBoxRoaming.Text = "Roaming";
            // 
            // radioButtonRoamingAllow
            // 
            this.radioButtonRoamingAllow.AutoSize = true;
            this.radioButtonRoamingAllow.Location = new System.Drawing.Point(8, 23);
            this.radioButtonRoamingAllow.Margin = new Padding(4);
            this.radioButtonRoamingAllow.Name = "radioButtonRoamingAllow";
            this.radioButtonRoamingAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonRoamingAllow.TabIndex = 5;
            this.radioButtonRoamingAllow.TabStop = true;
            this.radioButtonRoamingAllow.Text = "radioButton1";
            this.radioButtonRoamingAllow.UseVisualStyleBackColor = true;
            // 
            // radioButtonRoamingPrompt
            // 
            this.radioButtonRoamingPrompt.AutoSize = true;
            this.radioButtonRoamingPrompt.Location = new System.Drawing.Point(8, 52);
            this.radioButtonRoamingPrompt.Margin = new Padding(4);
            this.radioButtonRoamingPrompt.Name = "radioButtonRoamingPrompt";
            this.radioButtonRoamingPrompt.Size = new System.Drawing.Size(110, 21);
            this.radioButtonRoamingPrompt.TabIndex = 6;
            this.radioButtonRoamingPrompt.TabStop = true;
            this.radioButtonRoamingPrompt.Text = "radioButton2";
            this.radioButtonRoamingPrompt.UseVisualStyleBackColor = true;
            // 
            // radioButtonRoamingDontAllow
            // 
            this.radioButtonRoamingDontAllow.AutoSize = true;
            this.radioButtonRoamingDontAllow.Location = new System.Drawing.Point(8, 80);
            this.radioButtonRoamingDontAllow.Margin = new Padding(4);
            this.radioButtonRoamingDontAllow.Name = "radioButtonRoamingDontAllow";
            this.radioButtonRoamingDontAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonRoamingDontAllow.TabIndex = 7;
            this.radioButtonRoamingDontAllow.TabStop = true;
            this.radioButtonRoamingDontAllow.Text = "radioButton4";
            this.radioButtonRoamingDontAllow.UseVisualStyleBackColor = true;
            // 
            // groupBoxVPN
            // 
            this.groupBoxVPN.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxVPN.Controls.Add(this.radioButtonVPNDontAllow);
            this.groupBoxVPN.Controls.Add(this.radioButtonVPNPrompt);
            this.groupBoxVPN.Controls.Add(this.radioButtonVPNAllow);
            this.groupBoxVPN.Location = new System.Drawing.Point(16, 251);
            this.groupBoxVPN.Margin = new Padding(4);
            this.groupBoxVPN.Name = "groupBoxVPN";
            this.groupBoxVPN.Padding = new Padding(4);
            this.groupBoxVPN.Size = new System.Drawing.Size(605, 111);
            this.groupBoxVPN.TabIndex = 8;
            this.groupBoxVPN.TabStop = false;
            this.groupBoxVPN.Text = "VPN";
            // 
            // radioButtonVPNAllow
            // 
            this.radioButtonVPNAllow.AutoSize = true;
            this.radioButtonVPNAllow.Location = new System.Drawing.Point(8, 23);
            this.radioButtonVPNAllow.Margin = new Padding(4);
            this.radioButtonVPNAllow.Name = "radioButtonVPNAllow";
            this.radioButtonVPNAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonVPNAllow.TabIndex = 9;
            this.radioButtonVPNAllow.TabStop = true;
            this.radioButtonVPNAllow.Text = "radioButton1";
            this.radioButtonVPNAllow.UseVisualStyleBackColor = true;
            // 
            // radioButtonVPNPrompt
            // 
            this.radioButtonVPNPrompt.AutoSize = true;
            this.radioButtonVPNPrompt.Location = new System.Drawing.Point(8, 52);
            this.radioButtonVPNPrompt.Margin = new Padding(4);
            this.radioButtonVPNPrompt.Name = "radioButtonVPNPrompt";
            this.radioButtonVPNPrompt.Size = new System.Drawing.Size(110, 21);
            this.radioButtonVPNPrompt.TabIndex = 10;
            this.radioButtonVPNPrompt.TabStop = true;
            this.radioButtonVPNPrompt.Text = "radioButton2";
            this.radioButtonVPNPrompt.UseVisualStyleBackColor = true;
            // 
            // radioButtonVPNDontAllow
            // 
            this.radioButtonVPNDontAllow.AutoSize = true;
            this.radioButtonVPNDontAllow.Location = new System.Drawing.Point(8, 80);
            this.radioButtonVPNDontAllow.Margin = new Padding(4);
            this.radioButtonVPNDontAllow.Name = "radioButtonVPNDontAllow";
            this.radioButtonVPNDontAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonVPNDontAllow.TabIndex = 11;
            this.radioButtonVPNDontAllow.TabStop = true;
            this.radioButtonVPNDontAllow.Text = "radioButton7";
            this.radioButtonVPNDontAllow.UseVisualStyleBackColor = true;
            // 
            // groupBoxWebSessions
            // 
            this.groupBoxWebSessions.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxWebSessions.Controls.Add(this.radioButtonWebSessionsDontAllow);
            this.groupBoxWebSessions.Controls.Add(this.radioButtonWebSessionsPrompt);
            this.groupBoxWebSessions.Controls.Add(this.radioButtonWebSessionsAllow);
            this.groupBoxWebSessions.Location = new System.Drawing.Point(16, 369);
            this.groupBoxWebSessions.Margin = new Padding(4);
            this.groupBoxWebSessions.Name = "groupBoxWebSessions";
            this.groupBoxWebSessions.Padding = new Padding(4);
            this.groupBoxWebSessions.Size = new System.Drawing.Size(605, 111);
            this.groupBoxWebSessions.TabIndex = 12;
            this.groupBoxWebSessions.TabStop = false;
            this.groupBoxWebSessions.Text = "WebSessions";
            // 
            // radioButtonWebSessionsAllow
            // 
            this.radioButtonWebSessionsAllow.AutoSize = true;
            this.radioButtonWebSessionsAllow.Location = new System.Drawing.Point(8, 23);
            this.radioButtonWebSessionsAllow.Margin = new Padding(4);
            this.radioButtonWebSessionsAllow.Name = "radioButtonWebSessionsAllow";
            this.radioButtonWebSessionsAllow.Size = new System.Drawing.Size(110, 21);
            this.radioButtonWebSessionsAllow.TabIndex = 13;
            this.radioButtonWebSessionsAllow.TabStop = true;
            this.radioButtonWebSessionsAllow.Text = "radioButton1";
            this.radioButtonWebSessionsAllow.UseVisualStyleBackColor = true;
            // 
            // radioButtonWebSessionsPrompt
            // 
            this.radioButtonWebSessionsPrompt.AutoSize = true;
            this.radioButtonWebSessionsPrompt.Location = new System.Drawing.Point(8, 52);
            this.radioButtonWebSessionsPrompt.Margin = new Padding(4);
            this.radioButtonWebSessionsPrompt.Name = "radioButtonWebSessionsPrompt";
            this.radioButtonWebSessionsPrompt.Size = new System.Drawing.Size(110, 21);
            this.radioButtonWebSessionsPrompt.TabIndex = 14;
            this.radioButtonWebSessionsPrompt.TabStop = true;
            this.radioButtonWebSessionsPrompt.Text = "radioButton2";
            this.radioButtonWebSessionsPrompt.UseVisualStyleBackColor = true;
            // 
            // radioButtonWebSessionsDontAllow
            // 
            this.radioButtonWebSessionsDontAllow.AutoSize = true;
            this.radioButtonWebSessionsDontAllow.Location = new System.Drawing.Point(8, 80);
            this.radioButtonWebSessionsDontAllow.Margin = new Padding(4);
            this.radioButtonWebSessionsDontAllow.Name = "radioButtonWebSessionsDontAllow";
            this.radioButtonWebSessionsDontAllow.Size = new System.Drawing.Size(118, 21);
            this.radioButtonWebSessionsDontAllow.TabIndex = 15;
            this.radioButtonWebSessionsDontAllow.TabStop = true;
            this.radioButtonWebSessionsDontAllow.Text = "radioButton10";
            this.radioButtonWebSessionsDontAllow.UseVisualStyleBackColor = true;
            // 
            // groupBoxDelay
            // 
            this.groupBoxDelay.BackColor = System.Drawing.Color.Transparent;
            this.groupBoxDelay.Controls.Add(this.comboDelay);
            this.groupBoxDelay.Controls.Add(this.checkBoxDelay);
            this.groupBoxDelay.Location = new System.Drawing.Point(16, 487);
            this.groupBoxDelay.Margin = new Padding(4);
            this.groupBoxDelay.Name = "groupBoxDelay";
            this.groupBoxDelay.Padding = new Padding(4);
            this.groupBoxDelay.Size = new System.Drawing.Size(605, 92);
            this.groupBoxDelay.TabIndex = 16;
            this.groupBoxDelay.TabStop = false;
            this.groupBoxDelay.Text = "Delay";
            // 
            // checkBoxDelay
            // 
            this.checkBoxDelay.AutoSize = true;
            this.checkBoxDelay.Location = new System.Drawing.Point(9, 25);
            this.checkBoxDelay.Margin = new Padding(4);
            this.checkBoxDelay.Name = "checkBoxDelay";
            this.checkBoxDelay.Size = new System.Drawing.Size(98, 21);
            this.checkBoxDelay.TabIndex = 17;
            this.checkBoxDelay.Text = "checkBox1";
            this.checkBoxDelay.UseVisualStyleBackColor = true;
            // 
            // comboDelay
            // 
            this.comboDelay.Location = new System.Drawing.Point(9, 53);
            this.comboDelay.Margin = new Padding(4);
            this.comboDelay.Name = "comboDelay";
            this.comboDelay.Size = new System.Drawing.Size(60, 24);
            this.comboDelay.TabIndex = 18;
            this.comboDelay.Text = "comboDelay";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(546, 586);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 19;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.buttonOk_Click);
            this.btnOK.FlatStyle = FlatStyle.System;
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(455, 586);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 20;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            this.btnCancel.FlatStyle = FlatStyle.System;
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            // 
            // AbcSwitchingOptionsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(637, 631);
            this.Controls.Add(this.flowLayoutPanel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Margin = new Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AbcSwitchingOptionsView";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "AbcSwitchingOptionsView";
            this.flowLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
