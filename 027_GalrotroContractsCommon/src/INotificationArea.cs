/*
 * Contract for the application's system tray presence. SetNotification installs a context menu,
 * tooltip text and default icon in one call. Update methods refresh the icon, the notification and
 * the connection time from an IService. Other members hide, remove or close the tray icon, its
 * menu and its balloon. Boolean flags track first run, background mode, tray initialisation, EULA
 * state and closure.
 */
using System.Windows.Forms;

namespace Galrotro.Contracts.Common
{
    public interface INotificationArea
    {
        bool InFirstRun { get; set; }

        bool InBackground { get; set; }

        bool IsSystrayInitialized { get; set; }

        void UpdateConnectionTime(IService service);

        void UpdateNotification(IService service);

        void SetNotification(ContextMenuStrip contextMenuNotification, string systrayText, System.Drawing.Icon newDefaultIcon);

        void UpdateSysTrayIcon(IService service);

        void RemoveNotification();       

        void HideBalloon();

        bool Visible { get; set; }

        bool EulaIsSet { get; set; }

        /// <summary>
        /// Gives callers direct access to the underlying WinForms NotifyIcon.
        /// </summary>
        System.Windows.Forms.NotifyIcon NotificationIcon { get; }               

        void CloseNotificationArea();

        void RemoveAttachments();

        bool NotificationClosed { get; set; }

        void SetNoConnectionAvailable();

        void HideNotification();

        /// <summary>
        /// DoubleClick is an int property here, not an event.
        /// </summary>
        int DoubleClick { get; set; }

        void CreateAttachments();

        void HideNotificationMenu();

        void ShowNotificationMenu();

        bool ResetMisalia { get; set; }

        /// <summary>
        /// Resets the name and the icon of the OpCo bitmaps in SysTray
        /// </summary>
        void ResetOpCo();
    }
}
