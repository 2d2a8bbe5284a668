/*
 * A flyout listing alerts in a height-capped scrolling panel. DisplayAlerts rebuilds the list on
 * each call, hides the flyout when there are none and flags new alerts in the title, which opening
 * or closing the flyout resets.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;
using UI = Galrotro.View.Shared.Appearance;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.Gui.View.VsraPushingUpdates
{
    internal sealed class VsraUpdatesView : Flyout, IUserControl, IVsraUpdatesView
    {
        /// <summary>
        /// Panel height cap in pixels; content beyond it scrolls because AutoScroll is on.
        /// </summary>
        private const int DefaultMaxHeight = 143;

        private FlowLayoutPanel vsraAlertsPanel;

        public VsraUpdatesView()
        {
            InitializeComponent();
            FlyoutContent = vsraAlertsPanel;
        }
        public void Init() { }

        private void InitializeComponent()
        {
            SuspendLayout();

            vsraAlertsPanel = new FlowLayoutPanel();
            vsraAlertsPanel.FlowDirection = FlowDirection.TopDown;
            vsraAlertsPanel.WrapContents = false;
            vsraAlertsPanel.AutoScroll = true;
            vsraAlertsPanel.BackColor = UI.BackColor;
            vsraAlertsPanel.AutoSize = true;
            vsraAlertsPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Text = Strings.Alerts;

            BackColor = Color.FromArgb(0, 153, 218);

            Controls.Add(vsraAlertsPanel);
            ResumeLayout(false);
            PerformLayout();
        }

        public UserControl UserControl
        {
            get { return this; }
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            // Guards against a resize before InitializeComponent has created the panel.
            if (vsraAlertsPanel == null)
            {
                return;
            }
            // Width follows the flyout; height may shrink to zero with AutoSize but never exceeds
            // DefaultMaxHeight.
            vsraAlertsPanel.Size = new System.Drawing.Size(Width, DefaultMaxHeight);
            vsraAlertsPanel.MaximumSize = new System.Drawing.Size(Width, DefaultMaxHeight);
            vsraAlertsPanel.MinimumSize = new System.Drawing.Size(Width, 0);
        }

        public void DisplayAlerts(bool hasNewAlerts, IEnumerable<IVsraAlert> alerts)
        {
            Text = hasNewAlerts ? Strings.NewAlerts : Strings.Alerts;

            SuspendLayout();
            vsraAlertsPanel.SuspendLayout();
            // Disposing a control removes it from its parent, so index zero advances until the
            // panel is empty.
            while (vsraAlertsPanel.Controls.Count > 0)
                vsraAlertsPanel.Controls[0].Dispose();
            vsraAlertsPanel.Controls.Clear();

            VsraAlertControl current = null;

            foreach(var alert in alerts)
            {
                var vsraAlertControl = new VsraAlertControl(alert);
                vsraAlertsPanel.Controls.Add(vsraAlertControl);
                // Each control gets a divider once a later one follows, so of three alerts only
                // the last has none.
                if (current != null)
                {
                    current.IsDividerVisible = true;
                }
                current = vsraAlertControl;
            }

            Visible = current != null;

            vsraAlertsPanel.ResumeLayout();
            ResumeLayout();

            RecalculateHeight();
            Invalidate();
        }

        protected override void OnIsFlyOutOpenChanged()
        {
            base.OnIsFlyOutOpenChanged();
            Text = Strings.Alerts; // Necessary because the text changes depending on whether there are any new alerts
        }
    }
}
