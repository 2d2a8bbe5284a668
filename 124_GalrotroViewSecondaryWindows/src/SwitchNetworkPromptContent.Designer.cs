namespace Galrotro.View.SecondaryWindows
{
    partial class SwitchNetworkPromptContent
    {
        private System.ComponentModel.IContainer components = null;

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
            this.labelClosesExistingConnection = new System.Windows.Forms.Label();
            this.labelExistingConnection = new System.Windows.Forms.Label();
            this.labelNewConnectionDetails = new System.Windows.Forms.Label();
            this.labelSwitchAnyway = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelClosesExistingConnection
            // 
            this.labelClosesExistingConnection.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelClosesExistingConnection.AutoSize = true;
            this.labelClosesExistingConnection.Font = new System.Drawing.Font("Galrotro Rg", 9F);
            this.labelClosesExistingConnection.Margin = new System.Windows.Forms.Padding(0);
            this.labelClosesExistingConnection.Name = "labelClosesExistingConnection";
            this.labelClosesExistingConnection.Size = new System.Drawing.Size(188, 14);
            this.labelClosesExistingConnection.TabStop = false;
            this.labelClosesExistingConnection.Text = "This will close your existing connection.";
            // 
            // labelExistingConnection
            // 
            this.labelExistingConnection.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelExistingConnection.AutoSize = true;
            this.labelExistingConnection.Font = new System.Drawing.Font("Galrotro Rg", 9F);
            this.labelExistingConnection.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.labelExistingConnection.Name = "labelExistingConnection";
            this.labelExistingConnection.Size = new System.Drawing.Size(128, 14);
            this.labelExistingConnection.TabStop = false;
            this.labelExistingConnection.Text = "The existing connection is:\r\n";
            // 
            // labelNewConnectionDetails
            // 
            this.labelNewConnectionDetails.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelNewConnectionDetails.AutoSize = true;
            this.labelNewConnectionDetails.Font = new System.Drawing.Font("Galrotro Rg", 9F);
            this.labelNewConnectionDetails.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.labelNewConnectionDetails.Name = "labelNewConnectionDetails";
            this.labelNewConnectionDetails.Size = new System.Drawing.Size(278, 28);
            this.labelNewConnectionDetails.TabStop = false;
            this.labelNewConnectionDetails.Text = "The new connection is a Roaming network, which may incur\r\nadditional costs.";
            // 
            // labelSwitchAnyway
            // 
            this.labelSwitchAnyway.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelSwitchAnyway.AutoSize = true;
            this.labelSwitchAnyway.Font = new System.Drawing.Font("Galrotro Rg", 9F);
            this.labelSwitchAnyway.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
            this.labelSwitchAnyway.Name = "labelSwitchAnyway";
            this.labelSwitchAnyway.Size = new System.Drawing.Size(137, 14);
            this.labelSwitchAnyway.TabStop = false;
            this.labelSwitchAnyway.Text = "Switch connections anyway?";
            // 
            // SwitchNetworkPromptContent
            // 
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.FlowDirection = System.Windows.Forms.FlowDirection.LeftToRight;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Size = new System.Drawing.Size(305, 128);
            this.Controls.Add(this.labelClosesExistingConnection);
            this.SetFlowBreak(this.labelClosesExistingConnection, true);
            this.Controls.Add(this.labelExistingConnection);
            this.SetFlowBreak(this.labelExistingConnection, true);
            this.Controls.Add(this.labelNewConnectionDetails);
            this.SetFlowBreak(this.labelNewConnectionDetails, true);
            this.Controls.Add(this.labelSwitchAnyway);
            this.SetFlowBreak(this.labelSwitchAnyway, true);
            this.Name = "SwitchNetworkPromptContent";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label labelClosesExistingConnection;
        private System.Windows.Forms.Label labelExistingConnection;
        private System.Windows.Forms.Label labelNewConnectionDetails;
        private System.Windows.Forms.Label labelSwitchAnyway;
    }
}
