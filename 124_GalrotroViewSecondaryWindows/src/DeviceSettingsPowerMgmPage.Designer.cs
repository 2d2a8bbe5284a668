namespace Galrotro.View.SecondaryWindows
{
    internal partial class DeviceSettingsPowerMgmPage
    {
        private System.ComponentModel.IContainer components;

        #region Component Designer generated code

        protected System.Windows.Forms.TableLayoutPanel FlowIntegrationPanel;
        private System.Windows.Forms.CheckBox chkEnableSoftware;
        private System.Windows.Forms.CheckBox chkDisableSoftware;

        private void InitializeComponent()
        {
            this.FlowIntegrationPanel = new System.Windows.Forms.TableLayoutPanel();
            this.chkEnableSoftware = new System.Windows.Forms.CheckBox();
            this.chkDisableSoftware = new System.Windows.Forms.CheckBox();
            this.FlowIntegrationPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // FlowIntegrationPanel
            // 
            this.FlowIntegrationPanel.AutoSize = true;
            this.FlowIntegrationPanel.ColumnCount = 3;
            this.FlowIntegrationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 5F));
            this.FlowIntegrationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 10F));
            this.FlowIntegrationPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 85F));
            this.FlowIntegrationPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.FlowIntegrationPanel.Name = "FlowIntegrationPanel";
            this.FlowIntegrationPanel.RowCount = 1;
            this.FlowIntegrationPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 60F));
            this.FlowIntegrationPanel.Size = new System.Drawing.Size(480, 200);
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
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Margin = new System.Windows.Forms.Padding(10, 10, 2, 2);
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.FlowIntegrationPanel);
            this.Name = "DeviceSettingsPowerMgmPage";
            this.Size = new System.Drawing.Size(500, 301);
            this.FlowIntegrationPanel.ResumeLayout(false);
            this.FlowIntegrationPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
