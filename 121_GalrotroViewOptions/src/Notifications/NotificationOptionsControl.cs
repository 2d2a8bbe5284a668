/*
 * Maps a choice among three radio buttons to and from a Show value, with a label beside each
 * button. The constructor builds the designer layout and then, outside design mode, sets the label
 * texts from resource strings and makes each label click its own radio button.
 */
using System.Windows.Forms;
using Galrotro.Data.MobileConnectProfile;
using Galrotro.Data.MobileConnectProfile.Notifications;
using Galrotro.Resources;

namespace Galrotro.View.Options.Notifications
{
    public partial class NotificationOptionsControl : UserControl
    {
        public NotificationOptionsControl()
        {
            InitializeComponent();

            if (DesignMode)
            {
                return;
            }

            SetStringResources();
            RegisterEvents();
        }

        #region Public Input Controls

        public Show Notifications
        {
            get
            {
                // Checks run in order, so when no button is checked, as on a fresh control whose
                // value was never set, the getter falls through to Never.
                if (rdbWindowsNotification.Checked) return Show.Default;
                if (rdbAlways.Checked) return Show.Always;

                return Show.Never;
            }
            set
            {
                // A value outside the three cases leaves the current selection unchanged.
                switch (value)
                {
                        case Show.Default: 
                            rdbWindowsNotification.Checked = true;
                            break;

                        case Show.Always:
                            rdbAlways.Checked = true;
                            break;

                        case Show.Never:
                            rdbNever.Checked = true;
                            break;
                }
            }
        }

        #endregion

        #region Private Methods

        private void SetStringResources()
        {
            // The labels auto-size, so layout is suspended to redo it once after all three text
            // changes.
            tableLayoutPanel.SuspendLayout();

            lblWindowsNotification.Text = Strings.PrefNotifAreaDefault;
            lblAlways.Text = Strings.PrefNotifAreaAlways;
            lblNever.Text = Strings.PrefNotifAreaNever;

            tableLayoutPanel.ResumeLayout(true);
        }

        private void RegisterEvents()
        {
            // PerformClick lets a label click check its radio button, as if the button itself were
            // clicked.
            lblWindowsNotification.Click += (sender, e) => rdbWindowsNotification.PerformClick();
            lblAlways.Click += (sender, e) => rdbAlways.PerformClick();
            lblNever.Click += (sender, e) => rdbNever.PerformClick();
        }

        #endregion
    }
}
