/*
 * Shows the notification settings as an options page and exposes them to a presenter through
 * INotificationOptionsView. The constructor sets the header and adds one group holding a
 * NotificationOptionsControl, and the Notifications property reads and writes that control
 * directly.
 */
using Galrotro.Gui.Interfaces.View;
using Galrotro.CommonDialogs;
using Galrotro.Data.MobileConnectProfile.Notifications;

namespace Galrotro.View.Options.Notifications
{
    public class NotificationsPage : OptionPage, INotificationOptionsView
    {
        readonly NotificationOptionsControl notificationOptionsControl;

        public NotificationsPage()
        {
            // In the designer the constructor stops here, so the control stays null and reading
            // Notifications would throw.
            if (DesignMode)
            {
                return;
            }

            Header.Image = Resources.Images.ImgOptionsNotifications;
            Header.Text = Resources.Strings.PageNotificationsTitle;
            notificationOptionsControl = new NotificationOptionsControl();
            AddGroup(Resources.Strings.PageNotificationsSubTitle).
                SetContentControl(notificationOptionsControl);
        }

        #region INotificationOptionsView Members

        public void Init()
        {
        }

        public Show Notifications
        {
            get { return notificationOptionsControl.Notifications; }
            set { notificationOptionsControl.Notifications = value; }
        }

        #endregion

        #region IView Members

        /// <summary>
        /// The explicit IView members forward to the page's inherited Visible and Enabled.
        /// </summary>
        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion
    }
}
