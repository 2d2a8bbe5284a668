/*
 * Builds the auto-sizing flow panel, offset 25 pixels, that holds the heading, spacer and buttons.
 */
using System.Windows.Forms;
using System.Drawing;

using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.View.SecondaryWindows
{
    internal partial class DeviceSettingsNetworkPage
    {
        private void InitializeComponent()
        {
            FlowIntegrationPanel = new FlowLayoutPanel();

            FlowIntegrationPanel.SuspendLayout();
            SuspendLayout();

            // FlowIntegrationPanel
            FlowIntegrationPanel.AutoSize = true;
            FlowIntegrationPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FlowIntegrationPanel.FlowDirection = FlowDirection.LeftToRight;
            FlowIntegrationPanel.Location = new Point(25, 25);
            FlowIntegrationPanel.Name = "FlowIntegrationPanel";
            FlowIntegrationPanel.Margin = new Padding(25, 25, 5, 5);
            FlowIntegrationPanel.Name = "FlowIntegrationPanel";
            FlowIntegrationPanel.Size = new Size(480, 16);
            FlowIntegrationPanel.TabIndex = 0;

            // DeviceSettingsNetworkPage
            AutoScaleMode = AutoScaleMode.Dpi;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            BackColor = Color.Transparent;
            Controls.Add(FlowIntegrationPanel);
            Margin = new Padding(2);
            Name = "DeviceSettingsNetworkPage";
            Size = new Size(500, 301);

            FlowIntegrationPanel.ResumeLayout(false);
            FlowIntegrationPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
