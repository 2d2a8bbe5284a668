/*
 * Keeps a Windows tray icon, its context menu and optional taskbar extras in step with the state
 * of a network service. Callers pass an IService to UpdateNotification or to a subclass's
 * UpdateSysTrayIcon. UpdateIcon then picks an icon from the model's rank type and the signal
 * strength. SetPropertiesForConnectInMenu rewrites the Connect/Disconnect menu item and, when a
 * taskbar is present, its thumbnail and jump list. The last seen service type, state and strength
 * are cached so that updates repeating those values are skipped, and SetNotificationArea must
 * create the icon first because most updates return early while it is null.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;
using SignalStrength = Galrotro.Data.SignalStrength;

namespace Galrotro.View.Notification
{
    public abstract class NotificationArea : INotificationArea
    {
        /// <summary>
        /// Static, so one logger is shared by every instance and subclass.
        /// </summary>
        protected static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.NabAbc, "NAB ABC");
        /// <summary>
        /// Length limit handed to model.UpdateBalloonTip; the returned text becomes the tray icon's
        /// tooltip.
        /// </summary>
        protected const int MaxBalloonTipLength = 64;
        /// <summary>
        /// lastState and lastServiceType are written only by SetPropertiesForConnectInMenu but read
        /// by UpdateIcon too, so both methods share one change detector.
        /// </summary>
        private State lastState;
        private ServiceType lastServiceType;
        /// <summary>
        /// Written only by UpdateIcon, so a strength change alone re-evaluates the icon but never
        /// the menu item.
        /// </summary>
        private SignalStrength lastSignalStrength;

        /// <summary>
        /// Created once, together with the first tray icon; later SetNotificationArea calls reuse
        /// it to obtain an icon for a new menu.
        /// </summary>
        private SystrayIconProvider systrayTool;
        /// <summary>
        /// Static; when true, UpdateNotification returns before doing anything.
        /// </summary>
        protected static bool shuttingDown;
        /// <summary>
        /// Static and shared by all instances; NotificationIconArea exposes its negation as
        /// IsSystrayInitialized, and HideBalloon acts only while it is true.
        /// </summary>
        protected static bool balloonEvents;
        /// <summary>
        /// Fallback icon for unmatched rank types or strengths and for a LAN downlink speed below
        /// 1; replaced on each SetNotificationArea call that is not in first run.
        /// </summary>
        protected Icon defaultIcon;
        /// <summary>
        /// Last icon handed to the tray; SafeSetIcon compares it by reference to skip reapplying
        /// the same object.
        /// </summary>
        protected Icon setIcon;
        /// <summary>
        /// Null when constructed without a taskbar; SetTaskList and SetPropertiesForConnectInMenu
        /// test for null, while SafeSetIcon relies on showTaskBar instead.
        /// </summary>
        protected ITaskBar taskBar;
        protected NotifyIcon systrayIcon;
        /// <summary>
        /// Gates the taskbar overlay in SafeSetIcon and decides the icon's visibility at the end of
        /// HideBalloon.
        /// </summary>
        protected bool showTaskBar;

        public INotificationModel model;

        public abstract bool IsSystrayInitialized { get; set; }

        public int DoubleClick { get; set; }

        /// <summary>
        /// Reads false when no icon exists. The setter is ignored once NotificationClosed is true,
        /// and it forces the icon hidden while InBackground is set. For example, setting true with
        /// InBackground true still leaves the icon invisible.
        /// </summary>
        public bool Visible
        {
            get
            {
                return systrayIcon != null && systrayIcon.Visible;
            }
            set
            {
                if (NotificationClosed)
                {
                    return;
                }

                if (systrayIcon != null)
                {
                    systrayIcon.Visible = value && !InBackground;
                }
            }
        }

        public bool InFirstRun { get; set; }

        /// <summary>
        /// Starts as true in the constructor, so the Visible setter keeps the icon hidden until
        /// this is cleared.
        /// </summary>
        public bool InBackground { get; set; }

        public bool NotificationClosed { get; set; }

        protected bool MenuIsVisible { get; set; }

        public NotifyIcon NotificationIcon
        {
            get { return systrayIcon; }
        }

        public bool EulaIsSet { get; set; }

        /// <summary>
        /// Caches start at type 0, Disabled and NoSignal, so the first real service usually counts
        /// as a change. A jump-list rebuild is wired to the taskbar only when one is supplied.
        /// model must not be null because its events are subscribed here.
        /// </summary>
        protected NotificationArea(ITaskBar taskBar, INotificationModel model)
        {
            if (taskBar != null)
            {
                this.taskBar = taskBar;
                this.taskBar.AdjustJumpList +=
                    delegate
                    {
                        SetTaskList(true);
                    };
            }

            lastServiceType = 0;
            lastState = State.Disabled;
            lastSignalStrength = SignalStrength.NoSignal;

            this.model = model;

            MenuIsVisible = true;
            NotificationClosed = false;
            InFirstRun = false;
            InBackground = true;
            DoubleClick = 0;
            // A running progress bar disables the tray menu and drops the jump list; finishing
            // restores both through ManageVisibilityOfMenuItems.
            this.model.StartProgressbar += HideNotificationMenu;
            this.model.FinishProgressbar += ShowNotificationMenu;
            EulaIsSet = model.EulaIsSet;
        }

        /// <summary>
        /// Passing null makes SetPropertiesForConnectInMenu return at once, so the visible effect
        /// is the disabled-LAN icon.
        /// </summary>
        public void SetNoConnectionAvailable()
        {
            SetPropertiesForConnectInMenu(null);
            SafeSetIcon(OverlayResources.LanDisabled);
        }

        public void ShowNotificationMenu()
        {
            ManageVisibilityOfMenuItems(true);
        }

        public void HideNotificationMenu()
        {
            ManageVisibilityOfMenuItems(false);
        }

        public abstract void UpdateSysTrayIcon(IService service);

        public abstract void SetNotification(ContextMenuStrip ContextMenuNotification, string systrayText, Icon newDefaultIcon);

        /// <summary>
        /// Does nothing when the icon has no ContextMenuStrip; exceptions are swallowed.
        /// </summary>
        public void HideNotification()
        {
            try
            {
                if (systrayIcon == null || systrayIcon.ContextMenuStrip == null)
                {
                    return;
                }

                systrayIcon.Visible = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The ContextMenuStrip check applies here too, so an icon without one is neither hidden
        /// nor disposed by this method.
        /// </summary>
        public void RemoveNotification()
        {
            try
            {
                if (systrayIcon == null || systrayIcon.ContextMenuStrip == null)
                {
                    return;
                }

                systrayIcon.Visible = false;
                systrayIcon.Dispose();
                systrayIcon = null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the first menu item whose text is Connect or Disconnect from the model's text,
        /// icon and visibility for the service, and stores the service in its Tag. Returns early
        /// for a null service, a missing icon or menu, or an unchanged type and state.
        /// </summary>
        protected void SetPropertiesForConnectInMenu(IService service)
        {
            if (service == null)
            {
                return;
            }

            if (systrayIcon == null ||
                systrayIcon.ContextMenuStrip == null)
            {
                return;
            }

            // Only type and state are compared here; a service whose signal strength alone changed
            // leaves the menu item untouched.
            if (service.ServiceType == lastServiceType &&
                service.State == lastState)
            {
                return;
            }

            lastServiceType = service.ServiceType;
            lastState = service.State;

            // A state change brings back an icon that was hidden while not in background.
            if (Visible == false && InBackground == false)
            {
                Visible = true;
            }

            foreach (ToolStripMenuItem item in systrayIcon.ContextMenuStrip.Items)
            {
                if (item.Text == Strings.Connect ||
                    item.Text == Strings.Disconnect)
                {
                    item.Text = model.SetTextForConnectInMenu(service);
                    item.Tag = service;
                    item.Image = model.SetIconForConnectInMenu(service);
                    // ANDed with MenuIsVisible so that the item stays hidden while a progress bar
                    // has disabled the menu.
                    item.Visible = model.SetVisibilityForConnectInMenu(service) && MenuIsVisible;
                    // Without a taskbar, or while in background, only the menu item is updated.
                    if (taskBar == null ||
                        InBackground)
                    {
                        break;
                    }

                    taskBar.AdjustThumbnail(service, item);

                    // An enabled service ends after the thumbnail update. A disabled one also
                    // rebuilds the jump list from the current menu and hides the thumbnail.
                    if (service.IsEnabled)
                    {
                        break;
                    }

                    taskBar.GenerateJumpList(systrayIcon.ContextMenuStrip);
                    taskBar.HideThumbnail();

                    break;
                }
            }
        }

        /// <summary>
        /// Applies an icon to the tray and, when a taskbar is shown and not in background, to the
        /// taskbar overlay. A null icon or the already applied object is ignored. The
        /// ArgumentException for a missing tray icon is not caught here, so it reaches the caller;
        /// UpdateIcon's handler logs it.
        /// </summary>
        protected void SafeSetIcon(Icon icon)
        {
            try
            {
                if (systrayIcon == null)
                {
                    throw new ArgumentException("Systray icon should not be null!");
                }

                if (icon == null)
                {
                    return;
                }

                if (setIcon == icon)
                {
                    return;
                }

                setIcon = icon;
                systrayIcon.Icon = icon;
                if (showTaskBar && !InBackground)
                {
                    taskBar.SetOverlayIcon(icon);
                }
            }
            catch (NullReferenceException)
            {
                // This occurs if we try to set the icon after shutdown. It is fine - continue as usual.
                logger.Log(TraceLevel.Verbose,
                    "Expected NullReferenceException when setting icon after shutdown.");
            }
        }

        public virtual void RemoveAttachments()
        {
        }

        /// <summary>
        /// NotificationClosed is set first, which turns the following Visible assignment into a
        /// no-op; the direct NotifyIcon assignment below is what actually hides the icon.
        /// </summary>
        public virtual void CloseNotificationArea()
        {
            NotificationClosed = true;
            Visible = false;
            if (systrayIcon != null)
            {
                systrayIcon.Visible = false;
            }
        }

        /// <summary>
        /// Skipped entirely during first run. It sets the SMS item's visibility, creates the tray
        /// icon on the first call with a double-click handler that rebuilds the jump list, and on
        /// later calls replaces the icon with whatever the provider returns for the new menu. That
        /// handler is attached only on creation. Every exception is swallowed.
        /// </summary>
        protected void SetNotificationArea(ContextMenuStrip contextMenuNotification, string systrayText, Icon newDefaultIcon)
        {
            try
            {
                if (InFirstRun)
                {
                    return;
                }

                defaultIcon = newDefaultIcon;

                foreach (ToolStripMenuItem item in contextMenuNotification.Items)
                {
                    if (item.Text == Strings.ContextOpenSMS)
                    {
                        bool shown;
                        // When the model reports the shortcut-bar check as shown, the SMS item
                        // needs both the setting and that check; otherwise the setting alone
                        // decides.
                        bool sms = model.IsProgramCreatedInShortcutBar(item.Tag, out shown);
                        if (shown)
                        {
                            item.Visible = model.SmsSetting && sms;
                        }
                        else
                        {
                            item.Visible = model.SmsSetting;
                        }

                        break;
                    }
                }

                if (systrayIcon == null)
                {
                    systrayTool = new SystrayIconProvider();
                    systrayIcon = systrayTool.GetNotifyIcon(contextMenuNotification);
                    systrayIcon.DoubleClick +=
                        delegate
                        {
                            SetTaskList(true);
                        };
                }
                else
                {
                    systrayIcon = systrayTool.GetNotifyIcon(contextMenuNotification);
                }

                systrayIcon.Text = systrayText;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Chooses an icon for the service by the model's rank type. It skips the work when type,
        /// state and strength all match the cache. For example, the same Wlan type and state with
        /// strength moving from Weak to Strong still proceeds. Exceptions, including SafeSetIcon's
        /// for a missing tray icon, are logged at Verbose.
        /// </summary>
        protected void UpdateIcon(IService service)
        {
            try
            {
                if (service.ServiceType == lastServiceType &&
                    service.State == lastState &&
                    lastSignalStrength == service.Strength)
                {
                    return;
                }

                // Only strength is cached here; type and state are left for
                // SetPropertiesForConnectInMenu to record.
                lastSignalStrength = service.Strength;
                var type = model.UpdateIcon(service);
                switch (type)
                {
                    case RankType.Wlan:
                        SetWlanSysTrayIcon(service);
                        break;
                    case RankType.Mobile:
                        SetalvoZoSysTrayIcon(service);
                        break;
                    case RankType.DialUp:
                        SetDialUpSysTrayIcon(service);
                        break;
                    case RankType.Lan:
                        SetLanSysTrayIcon(service);
                        break;
                    default:
                        SafeSetIcon(defaultIcon);
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Verbose, e);
            }
        }

        /// <summary>
        /// Enables or disables the whole tray menu and the jump list; it returns if there is no
        /// menu or the state is already the requested one. On re-enable, only the first
        /// Connect/Disconnect item tagged with an IService regains the model's visibility, undoing
        /// the MenuIsVisible mask from SetPropertiesForConnectInMenu.
        /// </summary>
        private void ManageVisibilityOfMenuItems(bool visible)
        {
            try
            {
                if (systrayIcon == null ||
                    systrayIcon.ContextMenuStrip == null ||
                    MenuIsVisible == visible)
                {
                    return;
                }

                MenuIsVisible = visible;
                SetTaskList(visible);
                systrayIcon.ContextMenuStrip.Enabled = visible;
                if (visible)
                {
                    foreach (ToolStripMenuItem item in systrayIcon.ContextMenuStrip.Items)
                    {
                        IService service = item.Tag as IService;
                        if (service != null && (item.Text == Strings.Connect || item.Text == Strings.Disconnect))
                        {
                            item.Visible = model.SetVisibilityForConnectInMenu(service);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Verbose, e);
            }
        }

        /// <summary>
        /// Picks a LAN icon by downlink-speed thresholds. A speed of at least 1,000,000,000 gives
        /// LAN1000 and at least 100,000,000 gives LAN100. Anything from 1 up to that gives LAN10,
        /// and below 1 gives defaultIcon. For example, 250,000,000 yields LAN100 and 0 yields the
        /// default icon.
        /// </summary>
        private void SetLanSysTrayIcon(IService service)
        {
            if (service.IsEnabled == false)
            {
                SafeSetIcon(OverlayResources.LanDisabled);
                return;
            }

            if (service.DownlinkSpeed >= 1000000000)
            {
                SafeSetIcon(OverlayResources.LAN1000);
                return;
            }

            if (service.DownlinkSpeed >= 100000000)
            {
                SafeSetIcon(OverlayResources.LAN100);
                return;
            }

            SafeSetIcon((service.DownlinkSpeed < 1) ? defaultIcon : OverlayResources.LAN10);
        }

        /// <summary>
        /// Dial-up ignores signal strength and always uses the strong pair, choosing the connected
        /// variant from the model.
        /// </summary>
        private void SetDialUpSysTrayIcon(IService service)
        {
            if (service.IsEnabled == false)
            {
                SafeSetIcon(OverlayResources.WWanDisabled);
                return;
            }

            bool isConnected = model.IsServiceConnected(service);
            SafeSetIcon(isConnected ? OverlayResources.WWanStrongCONN : OverlayResources.WWanStrong);
        }

        /// <summary>
        /// Mobile icons are chosen by signal strength and the model's connected flag; an unlisted
        /// strength value falls back to defaultIcon.
        /// </summary>
        private void SetalvoZoSysTrayIcon(IService service)
        {
            if (service.IsEnabled == false)
            {
                SafeSetIcon(OverlayResources.WWanDisabled);
                return;
            }

            bool isConnected = model.IsServiceConnected(service);

            switch (service.Strength)
            {
                case SignalStrength.Excellent:
                    SafeSetIcon(isConnected ? OverlayResources.WWanExcellentCONN : OverlayResources.WWanExcellent);
                    break;
                case SignalStrength.Strong:
                    SafeSetIcon(isConnected ? OverlayResources.WWanStrongCONN : OverlayResources.WWanStrong);
                    break;
                case SignalStrength.Nice:
                    SafeSetIcon(isConnected ? OverlayResources.WWanNiceCONN : OverlayResources.WWanNice);
                    break;
                case SignalStrength.Weak:
                    SafeSetIcon(isConnected ? OverlayResources.WWanWeakCONN : OverlayResources.WWanWeak);
                    break;
                case SignalStrength.Poor:
                    SafeSetIcon(isConnected ? OverlayResources.WWanPoorCONN : OverlayResources.WWanPoor);
                    break;
                case SignalStrength.NoSignal:
                    SafeSetIcon(isConnected ? OverlayResources.WWanNo_signalCONN : OverlayResources.WWanNo_signal);
                    break;
                default:
                    SafeSetIcon(defaultIcon);
                    break;
            }
        }

        /// <summary>
        /// Same mapping as the mobile case but using the WLAN icon set.
        /// </summary>
        private void SetWlanSysTrayIcon(IService service)
        {
            if (service.IsEnabled == false)
            {
                SafeSetIcon(OverlayResources.WlanDisabled);
                return;
            }

            bool isConnected = model.IsServiceConnected(service);

            switch (service.Strength)
            {
                case SignalStrength.Excellent:
                    SafeSetIcon(isConnected ? OverlayResources.WlanExcellentCONN : OverlayResources.WlanExcellent);
                    break;
                case SignalStrength.Strong:
                    SafeSetIcon(isConnected ? OverlayResources.WlanStrongCONN : OverlayResources.WlanStrong);
                    break;
                case SignalStrength.Nice:
                    SafeSetIcon(isConnected ? OverlayResources.WlanNiceCONN : OverlayResources.WlanNice);
                    break;
                case SignalStrength.Weak:
                    SafeSetIcon(isConnected ? OverlayResources.WlanWeakCONN : OverlayResources.WlanWeak);
                    break;
                case SignalStrength.Poor:
                    SafeSetIcon(isConnected ? OverlayResources.WlanPoorCONN : OverlayResources.WlanPoor);
                    break;
                case SignalStrength.NoSignal:
                    SafeSetIcon(isConnected ? OverlayResources.WlanNo_signalCONN : OverlayResources.WlanNo_signal);
                    break;
                default:
                    SafeSetIcon(defaultIcon);
                    break;
            }
        }

        /// <summary>
        /// Does nothing without a taskbar. With the menu disabled, it only removes the jump list
        /// and leaves the thumbnail as is. When asked not to build, or while in background, it
        /// removes the jump list and hides the thumbnail. Otherwise it shows the thumbnail and
        /// rebuilds the jump list from the current menu if one exists.
        /// </summary>
        protected void SetTaskList(bool build)
        {
            if (taskBar == null)
            {
                return;
            }

            if (MenuIsVisible == false)
            {
                taskBar.RemoveJumpList();
            }
            else
            {
                if (!build || InBackground)
                {
                    taskBar.RemoveJumpList();
                    taskBar.HideThumbnail();
                }
                else
                {
                    taskBar.ShowThumbnail();
                    if (systrayIcon != null && systrayIcon.ContextMenuStrip != null)
                    {
                        taskBar.GenerateJumpList(systrayIcon.ContextMenuStrip);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only while balloonEvents is true. It hides the icon, leaves balloonEvents false and
        /// then shows the icon again only when no taskbar is shown.
        /// </summary>
        public void HideBalloon()
        {
            if ((systrayIcon == null) || (balloonEvents == false))
            {
                return;
            }

            systrayIcon.Visible = false;
            balloonEvents = true;
            balloonEvents = false;
            systrayIcon.Visible = !showTaskBar;
        }

        /// <summary>
        /// Assumes the tray icon exists; both callers check it before calling.
        /// </summary>
        protected void UpdateBalloonTip(IService service)
        {
            var balloonTipText = model.UpdateBalloonTip(service, MaxBalloonTipLength);
            systrayIcon.Text = balloonTipText;
        }

        /// <summary>
        /// Only re-enables the item; its text is set elsewhere by SetPropertiesForConnectInMenu.
        /// </summary>
        protected void UpdateBalloonText(ToolStripItem connectDisconnect)
        {
            connectDisconnect.Enabled = true;
        }

        /// <summary>
        /// Refreshes only the tooltip, and only when the icon and a non-empty menu exist, the model
        /// reports a time update and a Connect/Disconnect item is present. Exceptions are
        /// swallowed.
        /// </summary>
        public void UpdateConnectionTime(IService service)
        {
            try
            {
                if (systrayIcon == null)
                {
                    return;
                }

                // Do not update if form is still not build.
                if ((systrayIcon.ContextMenuStrip == null) || (systrayIcon.ContextMenuStrip.Items.Count < 1))
                {
                    return;
                }

                if (!model.UpdateConnectionTime(service))
                {
                    return;
                }

                foreach (ToolStripMenuItem item in systrayIcon.ContextMenuStrip.Items)
                {
                    if ((item.Text == Strings.Connect) || (item.Text == Strings.Disconnect))
                    {
                        UpdateBalloonTip(service);
                        break;
                    }
                }
            }
            catch (Exception)
            {
                // Do not update if form is shutdown.
            }
        }

        public virtual void CreateAttachments()
        {
        }

        /// <summary>
        /// Entry point for service changes. Whether the model accepts the update or not, the icon
        /// and the connect item are refreshed. The tooltip, item enabling and jump list are
        /// refreshed only when the model accepts the update given the current menu item count.
        /// Exceptions are swallowed.
        /// </summary>
        public virtual void UpdateNotification(IService service)
        {
            if (shuttingDown)
            {
                return;
            }

            try
            {
                if (service == null)
                {
                    return;
                }

                if (systrayIcon == null)
                {
                    return;
                }

                // Do not update if form is still not build.
                if (model.UpdateNotification(service, systrayIcon.ContextMenuStrip.Items.Count) == false)
                {
                    // In order to update the overall coverage in menu
                    UpdateIcon(service);
                    SetPropertiesForConnectInMenu(service);
                    return;
                }

                foreach (ToolStripMenuItem item in systrayIcon.ContextMenuStrip.Items)
                {
                    if ((item.Text == Strings.Connect) || (item.Text == Strings.Disconnect))
                    {
                        UpdateBalloonText(item);
                        UpdateBalloonTip(service);
                        break;
                    }
                }

                // UpdateIcon must run before SetPropertiesForConnectInMenu, which stores the new
                // type and state. In the reverse order, UpdateIcon would see them as unchanged and
                // skip a type or state change unless the strength also moved.
                UpdateIcon(service);
                SetPropertiesForConnectInMenu(service);
                SetTaskList(true);
            }
            catch (Exception)
            {
                // Do not update if form is shutdown.
            }
        }

        /// <summary>
        /// Overwrites the value with an empty string instead of deleting it; a failure is logged at
        /// Info rather than Error.
        /// </summary>
        private void RemoveMisaliaLanguageKey()
        {
            try
            {
                RegistryData.WriteVfUser("CurrentLanguage", string.Empty);
            }
            catch (Exception)
            {
                logger.Log(TraceLevel.Info, "Reset current language wasn't yet set!");
            }
        }

        /// <summary>
        /// Deletes the whole subkey tree under the current user's hive; a missing key makes
        /// DeleteSubKeyTree throw, which is logged as an error.
        /// </summary>
        private void RemoveLruEntries()
        {
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(CommonStrings.RegistryKeyMisaliaLru);
                logger.Log(TraceLevel.Verbose, "Delete " + CommonStrings.RegistryKeyMisaliaLru);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Deletes only top-level files of the temp directory; subfolders remain. The try wraps the
        /// loop, so the first file that fails to delete stops the rest.
        /// </summary>
        private void RemoveTempFiles(IFileSystemData fs)
        {
            try
            {
                var path = fs.TempDirectory;
                logger.Log(TraceLevel.Verbose, "Delete " + path);
                DirectoryInfo tempFolder = new DirectoryInfo(path);
                var files = tempFolder.GetFiles();
                foreach (var t in files)
                {
                    logger.Log(TraceLevel.Verbose,  "Delete Temp: " + t.FullName);
                    t.Delete();
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Each fixed file goes through RemoveFile with its own handler, so one failure does not
        /// stop the others. The Reporting*.xml loop, however, stops at its first failing file. The
        /// first path is built by plain concatenation, so UserProfileDirectory must end with a
        /// separator.
        /// </summary>
        private void RemoveUserDataFiles(IFileSystemData fs)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "Delete UserData");

                // Conflicting Applications
                RemoveFile(fs.UserProfileDirectory + "SpecificConflictingApplications.xml");
                
                // SMS
                RemoveFile(fs.SmsProfileFileName);

                // Mobile Connect
                RemoveFile(fs.MobileConnectProfileFileName);

                // Mobile Broadband Phonebook
                RemoveFile(fs.MobileBroadbandPhonebookFilename);

                // Reporting
                var path = fs.UserProfileDirectory;
                DirectoryInfo tempFolder = new DirectoryInfo(path);
                var files = tempFolder.GetFiles("Reporting*.xml");
                foreach (var t in files)
                {
                    logger.Log(TraceLevel.Verbose, "Delete UserData: " + t.FullName);
                    t.Delete();
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// A missing file is skipped quietly; any delete error is logged, not rethrown.
        /// </summary>
        private void RemoveFile(string fn)
        {
            try
            {
                if (File.Exists(fn))
                {
                    logger.Log(TraceLevel.Verbose, "RemoveFile " + fn);
                    File.Delete(fn);
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }
    }
}
