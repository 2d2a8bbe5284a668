using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// Interface representing the NotificationArea in the Taskbar
    /// </summary>
    public interface INotificationArea
    {
        /// <summary>
        /// Tray state flags used during the first run and in the background.
        /// </summary>
        bool InFirstRun { get; set; }

        bool InBackground { get; set; }

        bool IsSystrayInitialized { get; set; }

        /// <summary>
        /// Updates the time which is shown on the NotificationIcon via
        /// the _contextMenuNotification.
        /// </summary>
        /// <param name="service"></param>
        void UpdateConnectionTime(IService service);

        /// <summary>
        /// Updates the notification area.
        /// </summary>
        /// <param name="service"></param>
        void UpdateNotification(IService service);

        /// <summary>
        /// Manages the basics for notification icon using the SysTray API
        /// </summary>
        /// <param name="systrayText"></param>
        /// <param name="newDefaultIcon"></param>
        void SetNotification(ContextMenuStrip contextMenuNotification, string systrayText, System.Drawing.Icon newDefaultIcon);

        /// <summary>
        /// Method which does update all icons depending on the state of each connection
        /// </summary>
        /// <param name="service"></param>
        void UpdateSysTrayIcon(IService service);

        /// <summary>
        /// Method removing the notification icon from system tray
        /// </summary>
        /// <returns></returns>
        void RemoveNotification();

        /// <summary>
        /// Hide the notification balloon if it is shown
        /// </summary>
        void HideBalloon();

        /// <summary>
        /// Set the visibility of the notification icon.
        /// </summary>
        bool Visible { get; set; }

        /// <summary>
        /// Determines whether the Eula is set or not
        /// </summary>
        bool EulaIsSet { get; set; }

        /// <summary>
        /// Gets the notification icon
        /// </summary>
        NotifyIcon NotificationIcon { get; }

        /// <summary>
        /// Closes the notification area
        /// </summary>
        void CloseNotificationArea();

        /// <summary>
        /// Informs the _presenter that there are no notifications.
        /// </summary>
        void RemoveAttachments();

        /// <summary>
        /// Identify the notification close event
        /// </summary>
        bool NotificationClosed { get; set; }

        /// <summary>
        /// Call functions to reset the tray icon options
        /// </summary>
        void SetNoConnectionAvailable();

        /// <summary>
        /// Hide the tray icon
        /// </summary>
        void HideNotification();

        /// <summary>
        /// Gets or sets a value which decides whether the tray icon has been doubleclicked or not
        /// </summary>
        int DoubleClick { get; set; }

        /// <summary>
        /// Informs the presenter that there are new notification entries.
        /// </summary>
        void CreateAttachments();

        /// <summary>
        /// Hides the notification menu
        /// </summary>
        void HideNotificationMenu();

        /// <summary>
        /// Shows the notification menu; the counterpart of HideNotificationMenu.
        /// </summary>
        void ShowNotificationMenu();
    }
}
