/*
 * Tray-only form of the notification area: it passes no taskbar to the base, so the jump list,
 * thumbnail and overlay paths all stay off. It exposes the shared static balloonEvents flag,
 * inverted, as IsSystrayInitialized.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Notification
{
    public class NotificationIconArea : NotificationArea
    {
        public NotificationIconArea(INotificationModel model)
            : base(null, model)
        {
            showTaskBar = false;
        }

        public override bool IsSystrayInitialized
        {
            get { return !balloonEvents; }
            set { balloonEvents = !value; }
        }

        public override void SetNotification(ContextMenuStrip ContextMenuNotification, string systrayText, Icon newDefaultIcon)
        {
            try
            {
                SetNotificationArea(ContextMenuNotification, systrayText, newDefaultIcon);
                if (systrayIcon != null)
                {
                    // Set directly on the NotifyIcon, bypassing the base Visible rules, so the
                    // icon shows exactly when the EULA flag is set and first run is over.
                    systrayIcon.Visible = EulaIsSet && !InFirstRun;
                }
            }
            catch (Exception e)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        public override void UpdateSysTrayIcon(IService service)
        {
            UpdateIcon(service);
        }
    }
}
