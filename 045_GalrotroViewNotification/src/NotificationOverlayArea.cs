/*
 * Keeps the tray icon and the taskbar task list in step with the background, EULA and first-run
 * state, and reapplies the connect-menu properties for a service. While in background, each
 * notification call only removes the task list. Otherwise the base class builds or updates the
 * area, the task list is added once the EULA is set and first run is over, and the icon is shown
 * unless the taskbar is. Tray icon updates are applied at once and again two seconds after the
 * last call.
 */
namespace Galrotro.View.Notification
{
    using System;
    using System.Windows.Forms;

    using Galrotro.Gui.Interfaces.Common;

    /// <summary>
    /// Provides service to apply service independent behavior.
    /// </summary>
    public class NotificationOverlayArea : NotificationArea
    {
        /// <summary>
        /// Last service passed to UpdateSysTrayIcon, read again by the deferred update.
        /// </summary>
        private IService currentService;

        /// <summary>
        /// Debounce timer, replaced on each UpdateSysTrayIcon call; it is a Windows Forms timer, so
        /// its Tick runs on the UI thread.
        /// </summary>
        private Timer waitUntilFinished;

        public NotificationOverlayArea(ITaskBar taskBar, INotificationModel model)
            : base(taskBar, model)
        {
            // Starts with the taskbar hidden, so the icon can become visible once the EULA is set.
            showTaskBar = false;
        }

        public override bool IsSystrayInitialized 
        {
            // Reports initialized only while balloon events are off; the setter stores the inverse
            // and refreshes visibility without checking first run.
            get 
            {
                if (systrayIcon == null)
                {
                    return false;
                }

                return !balloonEvents;
            }
            set 
            {
                balloonEvents = !value;
                if (systrayIcon != null)
                {
                    systrayIcon.Visible = !showTaskBar && EulaIsSet;    
                }
            }
        }

        public override void SetNotification(ContextMenuStrip ContextMenuNotification, string systrayText,
                                             System.Drawing.Icon newDefaultIcon)
        {
            try
            {
                if (InBackground)
                {
                    SetTaskList(false);
                    return;
                }
                
                SetNotificationArea(ContextMenuNotification, systrayText, newDefaultIcon);

                if ((taskBar != null) && (EulaIsSet) && (! InFirstRun))
                {
                    SetTaskList(true);
                }

                systrayIcon.Visible = ! showTaskBar && EulaIsSet && ! InFirstRun;
            }
            catch (Exception ex)
            {
                // Any exception from building the area is logged, not rethrown.
                logger.Log(System.Diagnostics.TraceLevel.Error, ex);
            }
        }

        public override void UpdateNotification(IService service)
        {
            try
            {
                if (InBackground)
                {
                    SetTaskList(false);
                    return;
                }
                
                base.UpdateNotification(service);

                // Only turns the icon on; an icon that is already visible is left as is, so this
                // path never hides it.
                if ((systrayIcon != null) && !systrayIcon.Visible)
                {
                    systrayIcon.Visible = !showTaskBar && EulaIsSet && ! InFirstRun;    
                }

                if (EulaIsSet && ! InFirstRun)
                {
                    SetTaskList(true);
                }
            }
            catch (Exception)
            {
            }
        }

        public override void UpdateSysTrayIcon(IService service)
        {
            this.currentService = service;

            this.SetPropertiesForConnectInMenu(this.currentService);

            // Disposing the old timer before making a new one restarts the two-second wait, so a
            // burst of calls yields one deferred update after the last.
            if (this.waitUntilFinished != null)
            {
                this.waitUntilFinished.Enabled = false;
                this.waitUntilFinished.Dispose();
            }

            this.waitUntilFinished = new Timer();
            
            this.waitUntilFinished.Interval = 2000;

            this.waitUntilFinished.Tick += 
                (sender, e) =>
                {
                    // Wait 2 seconds after last event, until texttooltips in taskbar are updated.
                    this.DoUpdate();
                };
           this.waitUntilFinished.Enabled = true;
        }

        public override void CloseNotificationArea()
        {
            taskBar.RemoveJumpList();

            base.CloseNotificationArea();
        }

        public override void CreateAttachments()
        {
            SetTaskList(true);
        }

        public override void RemoveAttachments()
        {
            SetTaskList(false);
        }

        private void DoUpdate()
        {
            try
            {
                // Stopping the timer first makes each deferred update run once.
                this.waitUntilFinished.Enabled = false;

                if (this.currentService != null)
                {
                    this.SetPropertiesForConnectInMenu(this.currentService);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
