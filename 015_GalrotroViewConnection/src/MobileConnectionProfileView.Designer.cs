namespace Galrotro.View.Connection
{
    partial class MobileConnectionProfileView
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabPage tabPageSecurity;
        private System.Windows.Forms.TabPage tabPageNetwork;
        private System.Windows.Forms.TabPage tabPageIpv4AndWinsSettings;
        private System.Windows.Forms.TabPage tabPageIpv6Settings;
        private System.Windows.Forms.TabPage tabPageGeneral;
        private System.Windows.Forms.TabControl tabControl1;
        private NetworkMobileConnectionProfileTabPage networkPage;
        private Ipv4AndWinsSettingTabPage ipv4AndWinsSettingPage;
        private Ipv6SettingsTabPage ipv6SettingsTabPage;
        private GeneralMobileConnectionProfileTabPage generalPage;
        private SecurityMobileConnectionProfileTabPage securityPage;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabPageSecurity = new System.Windows.Forms.TabPage();
            this.tabPageNetwork = new System.Windows.Forms.TabPage();
            this.tabPageIpv4AndWinsSettings = new System.Windows.Forms.TabPage();
            this.tabPageIpv6Settings = new System.Windows.Forms.TabPage();
            this.generalPage = new GeneralMobileConnectionProfileTabPage();
            this.securityPage = new SecurityMobileConnectionProfileTabPage();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.tabPageSecurity.SuspendLayout();
            this.tabPageNetwork.SuspendLayout();
            this.tabPageIpv4AndWinsSettings.SuspendLayout();
            this.tabPageIpv6Settings.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPageGeneral);
            this.tabControl1.Controls.Add(this.tabPageNetwork);
            this.tabControl1.Controls.Add(this.tabPageIpv4AndWinsSettings);
            this.tabControl1.Controls.Add(this.tabPageIpv6Settings);
            this.tabControl1.Controls.Add(this.tabPageSecurity);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(692, 593);
            this.tabControl1.TabIndex = 0;
            // 
            // generalPage
            // 
            this.generalPage.AutoSize = true;
            this.generalPage.AutoScroll = true;
            this.generalPage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.generalPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.generalPage.Location = new System.Drawing.Point(4, 4);
            this.generalPage.Margin = new System.Windows.Forms.Padding(5);
            this.generalPage.Name = "generalPage";
            this.generalPage.ShowVpn = true;
            this.generalPage.Size = new System.Drawing.Size(676, 556);
            this.generalPage.TabIndex = 1;
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.generalPage);
            this.tabPageGeneral.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 25);
            this.tabPageGeneral.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageGeneral.Size = new System.Drawing.Size(684, 564);
            this.tabPageGeneral.TabIndex = 2;
            this.tabPageGeneral.Text = "General";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            // 
            // networkPage
            // 
            this.networkPage.AutoSize = true;
            this.networkPage.AutoScroll = true;
            this.networkPage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.networkPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.networkPage.Location = new System.Drawing.Point(4, 4);
            this.networkPage.Margin = new System.Windows.Forms.Padding(5);
            this.networkPage.Name = "networkPage";
            this.networkPage.Size = new System.Drawing.Size(658, 556);
            this.networkPage.TabIndex = 3;
            // 
            // tabPageNetwork
            // 
            this.tabPageNetwork.Controls.Add(this.networkPage);
            this.tabPageNetwork.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageNetwork.Location = new System.Drawing.Point(4, 25);
            this.tabPageNetwork.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageNetwork.Name = "tabPageNetwork";
            this.tabPageNetwork.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageNetwork.Size = new System.Drawing.Size(666, 564);
            this.tabPageNetwork.TabIndex = 4;
            this.tabPageNetwork.Text = "APN";
            this.tabPageNetwork.UseVisualStyleBackColor = true;
            // 
            // ipv4AndWinsSettingPage
            // 
            this.ipv4AndWinsSettingPage.AutoSize = true;
            this.ipv4AndWinsSettingPage.AutoScroll = true;
            this.ipv4AndWinsSettingPage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ipv4AndWinsSettingPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ipv4AndWinsSettingPage.Location = new System.Drawing.Point(4, 4);
            this.ipv4AndWinsSettingPage.Margin = new System.Windows.Forms.Padding(5);
            this.ipv4AndWinsSettingPage.Name = "ipv4AndWinsSettingPage";
            this.ipv4AndWinsSettingPage.Size = new System.Drawing.Size(658, 556);
            this.ipv4AndWinsSettingPage.TabIndex = 5;
            // 
            // tabPageIpv4AndWinsSettings
            // 
            this.tabPageIpv4AndWinsSettings.Controls.Add(this.ipv4AndWinsSettingPage);
            this.tabPageIpv4AndWinsSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageIpv4AndWinsSettings.Location = new System.Drawing.Point(4, 25);
            this.tabPageIpv4AndWinsSettings.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageIpv4AndWinsSettings.Name = "tabPageIpv4AndWinsSettings";
            this.tabPageIpv4AndWinsSettings.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageIpv4AndWinsSettings.Size = new System.Drawing.Size(666, 564);
            this.tabPageIpv4AndWinsSettings.TabIndex = 6;
            this.tabPageIpv4AndWinsSettings.Text = "IPv4 and Wins";
            this.tabPageIpv4AndWinsSettings.UseVisualStyleBackColor = true;
            // 
            // ipv6SettingsTabPage
            // 
            this.ipv6SettingsTabPage.AutoSize = true;
            this.ipv6SettingsTabPage.AutoScroll = true;
            this.ipv6SettingsTabPage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ipv6SettingsTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ipv6SettingsTabPage.Location = new System.Drawing.Point(4, 4);
            this.ipv6SettingsTabPage.Margin = new System.Windows.Forms.Padding(5);
            this.ipv6SettingsTabPage.Name = "ipv6SettingsTabPage";
            this.ipv6SettingsTabPage.Size = new System.Drawing.Size(658, 556);
            this.ipv6SettingsTabPage.TabIndex = 5;
            // 
            // tabPageIpv6Settings
            // 
            this.tabPageIpv6Settings.Controls.Add(this.ipv6SettingsTabPage);
            this.tabPageIpv6Settings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageIpv6Settings.Location = new System.Drawing.Point(4, 25);
            this.tabPageIpv6Settings.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageIpv6Settings.Name = "tabPageIpv6Settings";
            this.tabPageIpv6Settings.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageIpv6Settings.Size = new System.Drawing.Size(666, 564);
            this.tabPageIpv6Settings.TabIndex = 6;
            this.tabPageIpv6Settings.Text = "IPv6";
            this.tabPageIpv6Settings.UseVisualStyleBackColor = true;
            // 
            // securityPage
            // 
            this.securityPage.AutoSize = true;
            this.securityPage.AutoScroll = true;
            this.securityPage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.securityPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.securityPage.Location = new System.Drawing.Point(4, 4);
            this.securityPage.Margin = new System.Windows.Forms.Padding(5);
            this.securityPage.Name = "securityPage";
            this.securityPage.Size = new System.Drawing.Size(658, 556);
            this.securityPage.TabIndex = 7;
            // 
            // tabPageSecurity
            // 
            this.tabPageSecurity.Controls.Add(this.securityPage);
            this.tabPageSecurity.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabPageSecurity.Location = new System.Drawing.Point(4, 25);
            this.tabPageSecurity.Margin = new System.Windows.Forms.Padding(4);
            this.tabPageSecurity.Name = "tabPageSecurity";
            this.tabPageSecurity.Padding = new System.Windows.Forms.Padding(4);
            this.tabPageSecurity.Size = new System.Drawing.Size(666, 564);
            this.tabPageSecurity.TabIndex = 8;
            this.tabPageSecurity.Text = "Security";
            this.tabPageSecurity.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(522, 600);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 6;
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.ButtonOkClick);
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(613, 600);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 7;
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.ButtonCancelClick);
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            // 
            // MobileConnectionProfileView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(692, 642);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MobileConnectionProfileView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "MobileConnectionProfileView";
            this.tabPageSecurity.ResumeLayout(false);
            this.tabPageSecurity.PerformLayout();
            this.tabPageNetwork.ResumeLayout(false);
            this.tabPageNetwork.PerformLayout();
            this.tabPageIpv4AndWinsSettings.ResumeLayout(false);
            this.tabPageIpv4AndWinsSettings.PerformLayout();
            this.tabPageIpv6Settings.ResumeLayout(false);
            this.tabPageIpv6Settings.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
