namespace Galrotro.View.Device
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Designer file to show the power management on device setting dialog.
    /// </summary>
    internal partial class DeviceSettingsPowerMgmPage
    {
        private System.ComponentModel.IContainer components;
        protected TableLayoutPanel FlowIntegrationPanel;
        private CheckBox chkEnableSoftware;
        private CheckBox chkDisableSoftware;

        /// <summary>
        /// Initializes a new instance of the DeviceSettingsPowerMgmPage class.
        /// </summary>
        /// <param name="enableOnStart">Whether the device is enabled after start</param>
        /// <param name="disableOnExit">Whether the device is disabled before exit</param>
        private DeviceSettingsPowerMgmPage(bool enableOnStart, bool disableOnExit)
        {
            InitializeComponent();
            InitResources();
            SelectConnection(enableOnStart, disableOnExit);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.FlowIntegrationPanel = new TableLayoutPanel();
            this.chkEnableSoftware = new CheckBox();
            this.chkDisableSoftware = new CheckBox();
            this.FlowIntegrationPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // FlowIntegrationPanel
            // 
            this.FlowIntegrationPanel.AutoSize = true;
            this.FlowIntegrationPanel.ColumnCount = 3;
            this.FlowIntegrationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 5F));
            this.FlowIntegrationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.FlowIntegrationPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 85F));
            this.FlowIntegrationPanel.Dock = DockStyle.Top;
            this.FlowIntegrationPanel.Name = "FlowIntegrationPanel";
            this.FlowIntegrationPanel.RowCount = 1;
            this.FlowIntegrationPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 60F));
            this.FlowIntegrationPanel.Size = new Size(480, 200);
            this.FlowIntegrationPanel.TabIndex = 0;
            // 
            // chkEnableSoftware
            // 
            this.chkEnableSoftware.AutoSize = true;
            this.chkEnableSoftware.Name = "chkEnableSoftware";
            this.chkEnableSoftware.TabIndex = 1;
            this.chkEnableSoftware.UseVisualStyleBackColor = true;
            // 
            // chkDisableSoftware
            // 
            this.chkDisableSoftware.AutoSize = true;
            this.chkDisableSoftware.Name = "chkDisableSoftware";
            this.chkDisableSoftware.TabIndex = 2;
            this.chkDisableSoftware.UseVisualStyleBackColor = true;
            // 
            // DeviceSettingsPowerMgmPage
            // 
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Margin = new Padding(10, 10, 2, 2);
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.FlowIntegrationPanel);
            this.Name = "DeviceSettingsPowerMgmPage";
            this.Size = new Size(500, 301);
            this.FlowIntegrationPanel.ResumeLayout(false);
            this.FlowIntegrationPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
