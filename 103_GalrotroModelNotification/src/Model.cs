/*
 * Turns a network service's state into what a tray notification area shows: whether a refresh is
 * needed, balloon text, the connect menu entry's icon, text and visibility, and an icon rank. The
 * class remembers the last service type, strength, state and item count it accepted, so
 * UpdateNotification reports each new combination once. It also keeps a per-type connected flag
 * that only UpdateNotification writes and UpdateConnectionTime reads. The constructor relays the
 * taskbar model's progress bar events as this class's own events, with this instance as sender.
 */
namespace Galrotro.Model.Notification
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;

    using Galrotro.Contracts.Common;
    using Galrotro.Contracts.Model;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    using Utilities = Galrotro.Data.Utilities;

    public class Model : INotificationOverlayArea
    {
        /// <summary>
        /// Snapshot of the values last accepted by UpdateNotification. lastState starts at Unknown,
        /// so a first service in any other state counts as a change; the other fields start at
        /// their enum or numeric defaults.
        /// </summary>
        int lastItemsCounter;
        ServiceType lastMode;
        SignalStrength lastStrength;
        State lastState = State.Unknown;

        /// <summary>
        /// Starts with exactly six service types set to false; reading it for any other type throws
        /// KeyNotFoundException.
        /// </summary>
        readonly Dictionary<ServiceType, bool> lastConnected;

        public Model(ITaskbarModel taskBarModel)
        {
            QualaliaStatus qualaliaStatus = QualaliaStatus.GetQualaliaStatus();
            // EulaIsSet is true when the status is not hidden, and callers may overwrite it later
            // through the setter.
            EulaIsSet = !qualaliaStatus.IsHidden;

            this.lastConnected = new Dictionary<ServiceType, bool>
                {
                    { ServiceType.Bridge, false },
                    { ServiceType.Cs, false },
                    { ServiceType.Lan, false },
                    { ServiceType.Nomads, false },
                    { ServiceType.Wlan, false },
                    { ServiceType.Ps, false }
                };

            // Listeners subscribe to this class rather than to the taskbar model, and the
            // forwarded events carry this instance as sender.
            taskBarModel.StartProgressbar += delegate(object sender, EventArgs e) { StartingProgressbar(); };
            taskBarModel.FinishProgressbar += delegate(object sender, EventArgs e) { FinishingProgressbar(); };
        }

        void StartingProgressbar()
        {
            // Copying the delegate first means the null check and the call see the same subscriber
            // list, even if the last subscriber detaches in between.
            EventHandler handler = this.StartProgressbar;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        void FinishingProgressbar()
        {
            EventHandler handler = this.FinishProgressbar;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }

        public event EventHandler StartProgressbar;
        public event EventHandler FinishProgressbar;

        public bool EulaIsSet { get; set; }

        public bool SmsSetting
        {
            // Read from the shared settings on every access, so a change there shows up without
            // rebuilding the model.
            get { return Galrotro.DataAccessor.SmsSettings.SmsAllowed; }
        }

        public bool UpdateNotification(IService service, int itemCounter)
        {
            try
            {
                // Any one of the four values differing counts as a change. For example, with the
                // same service and lastItemsCounter 3, a call with itemCounter 4 stores the
                // snapshot and returns true, and an immediate repeat with 4 returns false.
                if (this.lastMode != service.ServiceType ||
                    this.lastStrength != service.Strength ||
                    this.lastState != service.State ||
                    this.lastItemsCounter != itemCounter)
                {
                    this.lastItemsCounter = itemCounter;
                    this.lastMode = service.ServiceType;
                    this.lastStrength = service.Strength;
                    this.lastState = service.State;
                    // The connected flag is updated only together with a detected change, so
                    // UpdateConnectionTime follows the last accepted state of each type.
                    this.lastConnected[service.ServiceType] = service.State == State.Connected;
                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                // A null service throws at the comparison and lands here, so it is reported as no
                // change and the snapshot is left as it was.
                return false;
            }
        }

        /// <summary>
        /// Updates the balloon tip.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="maxBalloonTipLength">Maximum length of the balloon tip.</param>
        public string UpdateBalloonTip(IService service, int maxBalloonTipLength)
        {
            // A service that is not connected gets an empty balloon text.
            string tooltip = string.Empty;

            bool state = service.State == State.Connected;

            if (state)
            {
                tooltip = service.Network + Environment.NewLine;
                tooltip += Galrotro.Resources.Strings.SystrayTooltipConnected;

                if (service.ServiceType != ServiceType.Lan)
                {
                    tooltip += Environment.NewLine + Galrotro.Resources.Strings.SystrayTooltipConnTime +
                               Utilities.ConnectionTime(service.ConnectionDurationInSeconds);
                }

                // The text shrinks in up to three steps: full text, then without the connected
                // line, then the network name alone. With a limit of 64 and an 80-character full
                // text, the second form is tried, and the name alone is used if that is still 64
                // or longer. A text exactly at the limit is shortened too, and the final name-only
                // form is not checked.
                if (tooltip.Length >= maxBalloonTipLength)
                {
                    tooltip = service.Network + Environment.NewLine;

                    if (service.ServiceType != ServiceType.Lan)
                    {
                        tooltip += Galrotro.Resources.Strings.SystrayTooltipConnTime +
                                   Utilities.ConnectionTime(service.ConnectionDurationInSeconds);
                    }

                    if (tooltip.Length >= maxBalloonTipLength)
                    {
                        tooltip = service.Network;
                    }
                }
            }

            return tooltip;
        }

        public bool UpdateConnectionTime(IService service)
        {
            // True only for a non-null service whose type was last accepted as connected; a null
            // service gives false without touching the dictionary.
            return !(service == null || !this.lastConnected[service.ServiceType]);
        }

        /// <summary>
        /// Sets the icon for connect in menu.
        /// </summary>
        /// <param name="service">The service.</param>
        public Image SetIconForConnectInMenu(IService service)
        {
            if (service == null)
            {
                return null;
            }

            // Bridge, Cs and Nomads share the mobile image; Ps and any other type get no image.
            switch (service.ServiceType)
            {
                case ServiceType.Bridge:
                case ServiceType.Cs:
                case ServiceType.Nomads:
                    return Galrotro.Resources.Images.Mobile_Not_Connected_40x54;

                case ServiceType.Wlan:
                    return Galrotro.Resources.Images.WLAN_40x54;

                case ServiceType.Lan:
                    return Galrotro.Resources.Images.LanNotConnected;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets the text for connect in menu.
        /// </summary>
        /// <param name="service">The service.</param>
        public string SetTextForConnectInMenu(IService service)
        {
            if (service == null)
            {
                return Galrotro.Resources.Strings.Connect;
            }
            // A null service is treated as not connected and offers Connect.
            return service.State != State.Connected ? Galrotro.Resources.Strings.Connect : Galrotro.Resources.Strings.Disconnect;
        }

        public bool SetVisibilityForConnectInMenu(IService service)
        {
            // The entry is hidden for null, out-of-coverage, disabled or unnamed services, and
            // always for Lan.
            return service != null && service.Strength != SignalStrength.OutOfCoverage && service.IsEnabled &&
                   !string.IsNullOrEmpty(service.Network) && service.ServiceType != ServiceType.Lan;
        }

        public RankType UpdateIcon(IService service)
        {
            try
            {
                // Ps and unlisted types map to NoAdapter. A null service throws here and is logged
                // at verbose level before also returning NoAdapter.
                switch (service.ServiceType)
                {
                    case ServiceType.Wlan:
                        return RankType.Wifi;

                    case ServiceType.Cs:
                    case ServiceType.Bridge:
                        return RankType.Mobile;

                    case ServiceType.Nomads:
                        return RankType.Mobile3G;

                    case ServiceType.Lan:
                        return RankType.Lan;

                    default:
                        return RankType.NoAdapter;
                }
            }
            catch (Exception exception)
            {
                logger.Log(TraceLevel.Verbose, exception, "UpdateIcon");
                return RankType.NoAdapter;
            }
        }

        public bool IsServiceConnected(IService service)
        {
            // Unlike the menu methods, this method does not check for null, so a null service
            // throws NullReferenceException.
            return service.State == State.Connected;
        }

        public QualaliaProgram GetProgram(object tag)
        {
            // Throws InvalidCastException when the tag is not a QualaliaProgram.
            return (QualaliaProgram)tag;
        }

        /// <summary>
        /// A single static logger is shared by every instance of this class and its subclasses.
        /// </summary>
        protected static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic, "NAB ABC");
    }
}
