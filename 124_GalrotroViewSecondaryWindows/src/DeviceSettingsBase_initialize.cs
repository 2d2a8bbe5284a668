/*
 * Lays out the dialog: a group box holding the network, power and SIM tabs, with the OK and Cancel
 * buttons placed below it.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Galrotro.View.SecondaryWindows
{
    internal partial class DeviceSettingsBase
    {
        private IContainer components;
        private GroupBox GroupSettings;
        protected TabControl PageContainer;
        protected TabPage tabPageSim;
        protected TabPage tabPageNetwork;
        protected TabPage tabPagePower;

        private void InitializeComponent()
        {
            GroupSettings = new GroupBox();
            PageContainer = new TabControl();
            tabPageNetwork = new TabPage();
            tabPagePower = new TabPage();
            tabPageSim = new TabPage();

            GroupSettings.SuspendLayout();
            PageContainer.SuspendLayout();
            SuspendLayout();

            // GroupSettings
            GroupSettings.Controls.Add(PageContainer);

            GroupSettings.BackColor = Color.Transparent;
            GroupSettings.Dock = DockStyle.Top;
            GroupSettings.Location = new Point(0, 0);
            GroupSettings.Margin = new Padding(2, 2, 2, 2);
            GroupSettings.Name = "GroupSettings";
            GroupSettings.Padding = new Padding(2, 2, 2, 2);
            GroupSettings.Size = new Size(492, 352);
            GroupSettings.TabIndex = 2;
            GroupSettings.TabStop = false;

            // btnOK
            btnOK.AutoSize = true;
            btnOK.Location = new Point(324, 353);
            btnOK.Margin = new Padding(2);
            btnOK.Size = new Size(72, 23);

            // btnCancel
            btnCancel.AutoSize = true;
            btnCancel.Location = new Point(402, 353);
            btnCancel.Margin = new Padding(2);
            btnCancel.Size = new Size(72, 23);

            // PageContainer
            PageContainer.Controls.Add(tabPageNetwork);
            PageContainer.Controls.Add(tabPagePower);
            PageContainer.Controls.Add(tabPageSim);
            PageContainer.Dock = DockStyle.Top;
            PageContainer.Location = new Point(2, 16);
            PageContainer.Margin = new Padding(4);
            PageContainer.Name = "PageContainer";
            PageContainer.SelectedIndex = 0;
            PageContainer.Size = new Size(488, 324);
            PageContainer.TabIndex = 0;
            
            // tabPageNetwork
            tabPageNetwork.Dock = DockStyle.Fill;
            tabPageNetwork.Location = new Point(4, 22);
            tabPageNetwork.Name = "tabPageNetwork";
            tabPageNetwork.Padding = new Padding(3);
            tabPageNetwork.Size = new Size(480, 298);
            tabPageNetwork.TabIndex = 4;
            tabPageNetwork.UseVisualStyleBackColor = true;

            // tabPagePower
            tabPagePower.Dock = DockStyle.Fill;
            tabPagePower.Location = new Point(4, 22);
            tabPagePower.Name = "tabPagePower";
            tabPagePower.Padding = new Padding(3);
            tabPagePower.Size = new Size(479, 285);
            tabPagePower.TabIndex = 2;
            tabPagePower.UseVisualStyleBackColor = true;

            // tabPageSim
            tabPageSim.Dock = DockStyle.Fill;
            tabPageSim.Location = new Point(4, 22);
            tabPageSim.Name = "tabPageSim";
            tabPageSim.Padding = new Padding(3);
            tabPageSim.Size = new Size(479, 285);
            tabPageSim.TabIndex = 5;
            tabPageSim.UseVisualStyleBackColor = true;

            // DeviceSettingsBase
            AutoSize = true;
            AutoScaleDimensions = new SizeF(7F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(492, 380);
            Controls.Add(GroupSettings);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            HelpButton = true;
            Margin = new Padding(2, 2, 2, 2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DeviceSettingsBase";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Device Settings";

            // Z order
            Controls.SetChildIndex(GroupSettings, 0);
            Controls.SetChildIndex(btnCancel, 0);
            Controls.SetChildIndex(btnOK, 0);

            GroupSettings.ResumeLayout(false);
            PageContainer.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
