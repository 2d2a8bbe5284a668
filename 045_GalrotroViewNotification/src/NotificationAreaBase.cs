namespace Galrotro.View.Notification
{
    #region using directives

    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Galrotro.Contracts.Common;
    using Galrotro.Contracts.Model;
    using Galrotro.Data;
    using Galrotro.LogEngine;
    using Galrotro.Resources;
    using Galrotro.View.Notification.Properties;
    using System.Diagnostics;

    #endregion

    /// <summary>
    /// Class NotificationAreaBase
    /// </summary>
    public class NotificationAreaBase
    {
        /// <summary>
        /// Gets/sets if we are in the first run, so that we stay in notify area only
        /// </summary>
        public bool InFirstRun { get; set; }

        /// <summary>
        /// Gets/Sets if the MBB application is in foreground or background
        /// </summary>
        public bool InBackground { get; set; }

        /// <summary>
        /// Gets Set if the notification area (tray) was closed
        /// </summary>
        public bool NotificationClosed { get; set; }

        /// <summary>
        /// Gets/Sets Menu Is Visible
        /// </summary>
        protected bool MenuIsVisible { get; set; }

        /// <summary>
        /// Gets/Sets the double click value so it can be used by TaskBar and Systray icons...
        /// </summary>
        public int DoubleClick { get; set; }

        /// <summary>
        /// Is the notification is in standard view (one profile) or normal
        /// </summary>
        public bool IsInStandardView { get; set; }

        /// <summary>
        /// Logger instance
        /// </summary>
        protected static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.NotificationAreaBase, "NAB ABC");

        /// <summary>
        /// Max allowed maximized length of the notifications balloon tip
        /// </summary>
        protected const int MaxBalloonTipLength = 64;

        /// <summary>
        /// Last service type
        /// </summary>
        private ServiceType lastServiceType;

        /// <summary>
        /// Last service state
        /// </summary>
        private State lastState;

        /// <summary>
        /// Last signal strength
        /// </summary>
        private SignalStrength lastSignalStrength;

        /// <summary>
        /// SystrayIconProvider tool
        /// </summary>
        private SystrayIconProvider systrayTool;

        /// <summary>
        /// Gets or sets the notification model
        /// </summary>
        /// <value>The model.</value>
        public INotificationOverlayArea model;

        /// <summary>
        /// Gets or sets a value indicating whether in shutting down state or not
        /// </summary>
        /// <value>
        /// <c>true</c> if in shutting down state; otherwise, <c>false</c>.
        /// </value>
        protected static bool shuttingDown;

        /// <summary>
        /// Gets or sets a value indicating whether ballon events are accepted or not
        /// </summary>
        /// <value><c>true</c> if [accpet balloon events]; otherwise, <c>false</c>.</value>
        protected static bool balloonEvents;

        /// <summary>
        /// Default tray icon
        /// </summary>
        protected Icon defaultIcon;

        /// <summary>
        /// The icon set last
        /// </summary>
        protected Icon setIcon;

        /// <summary>
        /// Taskbar readonly object, used to manage thumbnails and jump lists
        /// </summary>
        protected readonly ITaskBar taskBar;

        /// <summary>
        /// Systray icon
        /// </summary>
        protected NotifyIcon systrayIcon;

        /// <summary>
        /// The show task bar
        /// </summary>
        protected bool showTaskBar;

        /// <summary>
        /// Gets value indicating whether NAB NotifyIcon Is Visible
        /// </summary>
        public bool Visible
        {
            get
            {
                if (systrayIcon == null) return false;
                return systrayIcon.Visible;
            }
            set
            {
                bool contextMenuStripEnabled = false;

                // Once the tray is closed, the setter ignores every change.
                if (NotificationClosed) return;

                if (systrayIcon != null)
                {
                    // The icon is never shown while InBackground is true. The constructor starts
                    // with InBackground true, so the icon stays hidden until a caller clears it.
                    systrayIcon.Visible = value && !InBackground;
                    contextMenuStripEnabled = systrayIcon.Visible;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the NotificationAreaBase class
        /// </summary>
        /// <param name="taskBar">Taskbar to use</param>
        /// <param name="model">Model object</param>
        public NotificationAreaBase(ITaskBar taskBar, INotificationOverlayArea model)
        {
            // taskBar may be null. The field then stays null, and the taskbar updates that check
            // for it are skipped.
            if (null != taskBar)
            {
                this.taskBar = taskBar;
            }

            // These starting values count as "already seen". A first service that is Mobile and
            // NotAccess is skipped by this class's connect-menu update, and with strength None
            // also by its icon update.
            this.lastServiceType = ServiceType.Mobile;
            this.lastState = State.NotAccess;
            this.lastSignalStrength = SignalStrength.None;
            this.model = model;
            this.MenuIsVisible = true;
            this.NotificationClosed = false;
            this.InFirstRun = false;
            this.InBackground = true;
            this.DoubleClick = 0;
            // model must not be null; it is used here and throughout the class.
            this.IsInStandardView = this.model.IsInStandardView;
            // While a progress bar runs, the menu and jump list are withdrawn, and they are
            // restored when it finishes.
            this.model.StartProgressbar += (sender, e) => { this.HideNotificationMenu(); };
            this.model.FinishProgressbar += (sender, e) => { this.ShowNotificationMenu(); };
        }

        /// <summary>
        /// Sets the lan disabled systray icon when service is set to NoConnectionAvailable
        /// </summary>
        public void SetNoConnectionAvailable()
        {
            this.SetPropertiesForConnectInMenu(null);
            // The disabled LAN icon is shown whatever kind of service is current.
            this.SafeSetIcon(OverlayResources.LanDisabled);
        }

        /// <summary>
        /// Shows the notification menu
        /// </summary>
        public void ShowNotificationMenu()
        {
            this.ManageVisibilityOfMenuItems(true);
        }

        /// <summary>
        /// Hides the notification menu
        /// </summary>
        public void HideNotificationMenu()
        {
            this.ManageVisibilityOfMenuItems(false);
        }

        /// <summary>
        /// Hide the notification area
        /// </summary>
        public void HideNotification()
        {
            try
            {
                // Acts only when a ContextMenuStrip is attached; otherwise the icon is left as it is.
                if (this.systrayIcon == null || this.systrayIcon.ContextMenuStrip == null)
                {
                    return;
                }

                this.systrayIcon.Visible = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Remove the notification area
        /// </summary>
        public void RemoveNotification()
        {
            try
            {
                if (this.systrayIcon == null || this.systrayIcon.ContextMenuStrip == null)
                {
                    return;
                }

                this.systrayIcon.Visible = false;
                this.systrayIcon.Dispose();
                // Cleared so the null checks elsewhere treat the icon as removed and Visible
                // reports false.
                this.systrayIcon = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Update Connect Text In Context
        /// </summary>
        /// <param name="service">The service.</param>
        protected void SetPropertiesForConnectInMenu(IService service)
        {
            // A null service leaves the menu and the remembered type and state unchanged.
            if (null == service)
            {
                return;
            }

            if (this.systrayIcon == null || systrayIcon.ContextMenuStrip == null)
            {
                return;
            }

            // lastServiceType and lastState are written only here. UpdateIcon compares against
            // them but never updates them, so once this method has recorded a service, UpdateIcon
            // redraws for that service only when its signal strength changes.
            if (service.ServiceType == this.lastServiceType && service.State == this.lastState)
            {
                return;
            }

            this.lastServiceType = service.ServiceType;
            this.lastState = service.State;

            // Brings the icon back in the foreground. The setter still does nothing once
            // NotificationClosed is set.
            if (!Visible && !InBackground)
            {
                Visible = true;
            }

            foreach (ToolStripMenuItem item in systrayIcon.ContextMenuStrip.Items)
            {
                // The item is found by its current text, so SetTextForConnectInMenu must return
                // Strings.Connect or Strings.Disconnect, or the item is not matched on later
                // calls. Only the first match is updated.
                if (item.Text == Strings.Connect || item.Text == Strings.Disconnect)
                {
                    item.Text = this.model.SetTextForConnectInMenu(service);
                    item.Tag = service;
                    item.Image = this.model.SetIconForConnectInMenu(service);
                    // While the menu is hidden by a running progress bar, the item stays hidden
                    // whatever the model says.
                    item.Visible = this.model.SetVisibilityForConnectInMenu(service) && this.MenuIsVisible;

                    if (null != this.taskBar && !this.InBackground)
                    {
                        this.taskBar.AdjustThumbnail(service, item);
                        // For a disabled service, the jump list is rebuilt from the current menu
                        // and the thumbnail is hidden.
                        if (!service.IsEnabled)
                        {
                            this.taskBar.GenerateJumpList(systrayIcon.ContextMenuStrip);
                            this.taskBar.HideThumbnail();
                        }
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Safe set of icon
        /// </summary>
        /// <param name="icon">Icon to set</param>
        protected void SafeSetIcon(Icon icon)
        {
            try
            {
                if (this.systrayIcon == null)
                {
                    // This ArgumentException is not caught by the handler below. It reaches the
                    // caller, for example when this runs after RemoveNotification has cleared the
                    // icon.
                    throw new ArgumentException("Systray icon should not be null!");
                }

                if (null == icon)
                {
                    return;
                }

                // Compares references. Passing the same Icon instance again skips both the tray
                // update and the taskbar overlay.
                if (this.setIcon == icon)
                {
                    return;
                }

                this.setIcon = icon;
                this.systrayIcon.Icon = icon;

                if (this.showTaskBar && !this.InBackground)
                {
                    this.taskBar.SetOverlayIcon(icon);
                }
            }
            catch (NullReferenceException)
            {
                logger.Log(TraceLevel.Verbose, "Expected NullReferenceException when setting icon after shutdown.");
            }
        }

        /// <summary>
        /// Update icon in the system tray and for thumbnail icon in the taskbar
        /// </summary>
        /// <param name="service">Service</param>
        public virtual void UpdateSysTrayIcon(IService service)
        {
            this.UpdateIcon(service);
        }

        /// <summary>
        /// Removes the attachments.
        /// </summary>
        public virtual void RemoveAttachments()
        {
        }

        /// <summary>
        /// Helper function to set notification area icon and text
        /// </summary>
        /// <param name="contextMenuNotification">Context menu to set</param>
        /// <param name="systrayText">Systray icon to set</param>
        /// <param name="newDefaultIcon">Default icon to set</param>
        protected void SetNotificationArea(ContextMenuStrip contextMenuNotification, string systrayText, Icon newDefaultIcon)
        {
            try
            {
                // During the first run nothing is set up, so systrayIcon can remain null and the
                // later null checks return early.
                if (this.InFirstRun)
                {
                    return;
                }

                this.defaultIcon = newDefaultIcon;

                // set SMS menu item
                foreach (ToolStripMenuItem item in contextMenuNotification.Items)
                {
                    if (item.Text == Strings.ContextOpenSMS)
                    {
                        QualaliaProgram program = this.model.GetProgram(item.Tag);
                        if (program != null)
                        {
                            // The SMS entry needs the SMS setting and, when a program is found,
                            // the NotifyIconContextMenu flag in its CreateIn.
                            item.Visible = this.model.SmsSetting && (program.CreateIn & CreateInType.NotifyIconContextMenu) == CreateInType.NotifyIconContextMenu;
                        }
                        else
                        {
                            item.Visible = this.model.SmsSetting;
                        }

                        break;
                    }
                }

                // set icon and text
                if (this.systrayIcon == null)
                {
                    // The provider is created once and reused. The double-click handler is
                    // attached only here, on first creation.
                    this.systrayTool = new SystrayIconProvider();
                    this.systrayIcon = this.systrayTool.GetNotifyIcon(contextMenuNotification);
                    // A double-click shows the thumbnail and jump list, subject to the checks in
                    // SetTaskList.
                    this.systrayIcon.DoubleClick += (sender, e) => { this.SetTaskList(true); };
                }
                else
                {
                    this.systrayIcon = this.systrayTool.GetNotifyIcon(contextMenuNotification);
                }

                // An exception at any step is swallowed, leaving the steps already done in place.
                this.systrayIcon.Text = systrayText;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Update Icon In Notification
        /// </summary>
        /// <param name="service">The service.</param>
        protected void UpdateIcon(IService service)
        {
            try
            {
                if (service.ServiceType == this.lastServiceType && service.State == this.lastState && this.lastSignalStrength == service.Strength)
                {
                    return;
                }

                // Recorded before the icon is chosen, so if drawing throws below, the same
                // strength will not be retried until a value changes.
                this.lastSignalStrength = service.Strength;

                // The model decides the connection kind. Any value not listed below gets the
                // default icon.
                RankType rt = this.model.UpdateIcon(service);
                switch (rt)
                {
                    case RankType.Wlan: // Wifi
                        this.SetWlanSysTrayIcon(service);
                        break;
                    case RankType.Mobile: // GPRS/Edge/Umts/HsdpaNet
                        this.SetalvoZoSysTrayIcon(service);
                        break;
                    case RankType.DialUp: // Dial-up
                        this.SetDialUpSysTrayIcon(service);
                        break;
                    case RankType.Lan: // LAN
                        this.SetLanSysTrayIcon(service);
                        break;
                    default: // Default
                        this.SafeSetIcon(this.defaultIcon);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at Verbose and never reach the caller.
                logger.Log(TraceLevel.Verbose, ex, "UpdateIcon");
            }
        }

        /// <summary>
        /// Show/Hide the Notification manu
        /// </summary>
        /// <param name="visible">If true, shows the menu...</param>
        private void ManageVisibilityOfMenuItems(bool visible)
        {
            try
            {
                // A request matching the current state does nothing, so the jump list is not
                // rebuilt repeatedly.
                if (this.systrayIcon == null || systrayIcon.ContextMenuStrip == null || MenuIsVisible == visible)
                {
                    return;
                }

                // Must be set before SetTaskList, which reads MenuIsVisible to decide whether to
                // remove or build the jump list.
                this.MenuIsVisible = visible;
                this.SetTaskList(visible);
                // The menu is disabled rather than removed, so its items stay in place for later
                // text and visibility updates.
                systrayIcon.ContextMenuStrip.Enabled = visible;
                if (visible)
                {
                    foreach (ToolStripMenuItem item in systrayIcon.ContextMenuStrip.Items)
                    {
                        IService service = item.Tag as IService;
                        if (service != null && (item.Text == Strings.Connect || item.Text == Strings.Disconnect))
                        {
                            item.Visible = this.model.SetVisibilityForConnectInMenu(service);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Verbose, ex, "ManageVisibilityOfMenuItems");
            }
        }

        /// <summary>
        /// Sets the Lan Systray icon.
        /// </summary>
        /// <param name="service">The service.</param>
        private void SetLanSysTrayIcon(IService service)
        {
            if (!service.IsEnabled)
            {
                this.SafeSetIcon(OverlayResources.LanDisabled);
                return;
            }

            // Chooses the icon by DownlinkSpeed. 1,000,000,000 and above gives LAN1000, and
            // 250,000,000 gives LAN100. 5,000,000 gives LAN10, and 0 or any value below 1 falls
            // back to the default icon.
            if (service.Data.DownlinkSpeed >= 1000000000)
            {
                this.SafeSetIcon(OverlayResources.LAN1000);
            }
            else if (service.Data.DownlinkSpeed >= 100000000)
            {
                this.SafeSetIcon(OverlayResources.LAN100);
            }
            else
            {
                this.SafeSetIcon(service.Data.DownlinkSpeed < 1 ? this.defaultIcon : OverlayResources.LAN10);
            }
        }

        /// <summary>
        /// Sets the DialUp Systray icon.
        /// </summary>
        /// <param name="service">The service.</param>
        private void SetDialUpSysTrayIcon(IService service)
        {
            if (!service.IsEnabled)
            {
                this.SafeSetIcon(OverlayResources.WWanDisabled);
                return;
            }

            // dial-up service was connected, state changed or the signal strength changed
            bool connected = this.model.IsServiceConnected(service);
            // Dial-up ignores signal strength and always uses the Strong images, with the CONN
            // variant when connected.
            this.SafeSetIcon(connected ? OverlayResources.WWanStrongCONN : OverlayResources.WWanStrong);
        }

        /// <summary>
        /// Sets the Mobile Systray icon.
        /// </summary>
        /// <param name="service">The service.</param>
        private void SetalvoZoSysTrayIcon(IService service)
        {
            if (!service.IsEnabled)
            {
                this.SafeSetIcon(OverlayResources.WWanDisabled);
                return;
            }

            // mobile service was connected, state changed or the signal strength changed
            bool connected = this.model.IsServiceConnected(service);
            switch (service.Strength)
            {
                case SignalStrength.Excellent:
                    this.SafeSetIcon(connected ? OverlayResources.WWanExcellentCONN : OverlayResources.WWanExcellent);
                    break;
                case SignalStrength.Strong:
                    this.SafeSetIcon(connected ? OverlayResources.WWanStrongCONN : OverlayResources.WWanStrong);
                    break;
                case SignalStrength.Nice:
                    this.SafeSetIcon(connected ? OverlayResources.WWanNiceCONN : OverlayResources.WWanNice);
                    break;
                case SignalStrength.Weak:
                    this.SafeSetIcon(connected ? OverlayResources.WWanWeakCONN : OverlayResources.WWanWeak);
                    break;
                case SignalStrength.Poor:
                    this.SafeSetIcon(connected ? OverlayResources.WWanPoorCONN : OverlayResources.WWanPoor);
                    break;
                case SignalStrength.None:
                    this.SafeSetIcon(connected ? OverlayResources.WWanNo_signalCONN : OverlayResources.WWanNo_signal);
                    break;
                // Strength values outside the listed cases show the default icon.
                default:
                    this.SafeSetIcon(this.defaultIcon);
                    break;
            }
        }

        /// <summary>
        /// Sets the Wlan Systray icon.
        /// </summary>
        /// <param name="service">The service.</param>
        private void SetWlanSysTrayIcon(IService service)
        {
            if (!service.IsEnabled)
            {
                this.SafeSetIcon(OverlayResources.WlanDisabled);
                return;
            }

            // wireless service was connected, state changed or the signal strength changed
            bool connected = this.model.IsServiceConnected(service);
            switch (service.Strength)
            {
                case SignalStrength.Excellent:
                    this.SafeSetIcon(connected ? OverlayResources.WlanExcellentCONN : OverlayResources.WlanExcellent);
                    break;
                case SignalStrength.Strong:
                    this.SafeSetIcon(connected ? OverlayResources.WlanStrongCONN : OverlayResources.WlanStrong);
                    break;
                case SignalStrength.Nice:
                    this.SafeSetIcon(connected ? OverlayResources.WlanNiceCONN : OverlayResources.WlanNice);
                    break;
                case SignalStrength.Weak:
                    this.SafeSetIcon(connected ? OverlayResources.WlanWeakCONN : OverlayResources.WlanWeak);
                    break;
                case SignalStrength.Poor:
                    this.SafeSetIcon(connected ? OverlayResources.WlanPoorCONN : OverlayResources.WlanPoor);
                    break;
                case SignalStrength.None:
                    this.SafeSetIcon(connected ? OverlayResources.WlanNo_signalCONN : OverlayResources.WlanNo_signal);
                    break;
                default:
                    this.SafeSetIcon(this.defaultIcon);
                    break;
            }
        }

        /// <summary>
        /// Set taskbar list styles
        /// </summary>
        /// <param name="build">Build or destroy the JumpList</param>
        protected void SetTaskList(bool build)
        {
            if (null == this.taskBar)
            {
                return;
            }

            // With the menu hidden, only the jump list is removed and the thumbnail is left as it
            // is.
            if (!this.MenuIsVisible)
            {
                this.taskBar.RemoveJumpList();
            }
            else
            {
                // Building is refused in the background, and both the jump list and the thumbnail
                // are cleared instead.
                if (!build || this.InBackground)
                {
                    this.taskBar.RemoveJumpList();
                    this.taskBar.HideThumbnail();
                }
                else
                {
                    // The thumbnail is shown even when no menu strip is present to build a jump
                    // list from.
                    this.taskBar.ShowThumbnail();
                    if (this.systrayIcon != null && systrayIcon.ContextMenuStrip != null)
                    {
                        this.taskBar.GenerateJumpList(systrayIcon.ContextMenuStrip);
                    }
                }
            }
        }
    }
}
