/*
 * Shows alerts in a flyout as a top-down, scrollable list that matches the flyout's width and is
 * capped in height. DisplayAlerts rebuilds the list on each call, adds dividers between entries
 * and hides the flyout when there are no alerts, while opening or closing the flyout resets the
 * title.
 */
using System;
using System.Windows.Forms;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.View.Shared;

namespace Galrotro.View.VsraPushingUpdates
{
    sealed class View : Flyout, IUserControl, IVsraUpdatesView
    {
        /// <summary>
        /// Height cap for the alert panel; with AutoScroll on, taller content scrolls.
        /// </summary>
        private const int DefaultMaxHeight = 143;
        private FlowLayoutPanel vsraAlertsPanel;

        public View()
        {
            InitializeComponent();
            FlyoutContent = vsraAlertsPanel;
        }

        public void Init()
        {
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            vsraAlertsPanel = new FlowLayoutPanel
                                  {
                                      FlowDirection = FlowDirection.TopDown,
                                      WrapContents = false,
                                      AutoScroll = true, 
                                      BackColor = Appearance.BackColor,
                                      AutoSize = true,
                                      AutoSizeMode = AutoSizeMode.GrowAndShrink,
                                  };
            Text = Resources.Strings.Alerts;
            BackColor = System.Drawing.Color.FromArgb(0, 153, 218);
            Controls.Add(vsraAlertsPanel);
            ResumeLayout(false);
            PerformLayout();
        }

        public UserControl UserControl { get { return this; } }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A resize can arrive before InitializeComponent has created the panel.
            if(vsraAlertsPanel == null)
                return;

            vsraAlertsPanel.Size = new System.Drawing.Size(Width, DefaultMaxHeight);
            vsraAlertsPanel.MaximumSize =  new System.Drawing.Size(Width, DefaultMaxHeight);
            vsraAlertsPanel.MinimumSize = new System.Drawing.Size(Width, 0);
        }

        public void DisplayAlerts(bool hasNewAlerts, System.Collections.Generic.IEnumerable<IVsraAlert> alerts)
        {
            Text = hasNewAlerts ? Resources.Strings.NewAlerts : Resources.Strings.Alerts;
            SuspendLayout();
            vsraAlertsPanel.SuspendLayout();
            // Disposing a control removes it from its parent, so index 0 keeps moving to the next
            // child until the panel is empty.
            while (vsraAlertsPanel.Controls.Count > 0)
                vsraAlertsPanel.Controls[0].Dispose();
            vsraAlertsPanel.Controls.Clear();
            VsraAlertControl lastAlertControl= null;
            foreach (IVsraAlert alert in alerts)
            {
                VsraAlertControl vsraAlertControl = new VsraAlertControl(alert);
                vsraAlertsPanel.Controls.Add(vsraAlertControl);
                // Only earlier entries get a divider: with three alerts, the first two show one
                // and the last does not.
                if(lastAlertControl != null)
                    lastAlertControl.IsDividerVisible = true;
                lastAlertControl = vsraAlertControl;
            }
            // With no alerts the flyout is hidden.
            Visible = lastAlertControl != null;

            vsraAlertsPanel.ResumeLayout();
            ResumeLayout();

            RecalculateHeight();

            Invalidate();
        }

        protected override void OnIsFlyOutOpenChanged()
        {
            base.OnIsFlyOutOpenChanged();
            // Opening or closing the flyout drops the new-alerts title.
            Text = Resources.Strings.Alerts;
        }
    }
}
