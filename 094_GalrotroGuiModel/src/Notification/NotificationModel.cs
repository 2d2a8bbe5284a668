/*
 * Keeps the last service state shown in the notification area and derives tray texts, menu icons,
 * labels and rank types from an IService. UpdateNotification compares the service's type, signal
 * strength, state and the item counter with the stored values. It reports a change only when one
 * of them differs, and then stores the new values and the connected flag for that service type.
 * UpdateConnectionTime later reads that flag. Start and finish progress bar signals from the
 * taskbar model are relayed through this model's own events. Most other members map a service
 * straight to text, an image or a rank type without touching the stored state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.LogEngine;
using Galrotro.Resources;

namespace Galrotro.Gui.Model.Notification
{
    public class NotificationModel : INotificationModel
    {
        /// <summary>
        /// Together with lastMode, lastStrength and lastState, holds the values from the last
        /// UpdateNotification call that reported a change; they start at their type defaults.
        /// </summary>
        private int lastItemsCounter;
        private ServiceType lastMode;
        private SignalStrength lastStrength;
        /// <summary>
        /// Starts at State.Unknown so the first UpdateNotification call with any other state counts as
        /// a change.
        /// </summary>
        private State lastState = State.Unknown;
        /// <summary>
        /// Connected flag per service type, seeded as false for the four known types.
        /// UpdateConnectionTime reads it with the indexer, so a type that was never added throws
        /// KeyNotFoundException there.
        /// </summary>
        private readonly Dictionary<ServiceType, bool> lastConnected;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        public bool EulaIsSet { get; set; }

        public NotificationModel(ITaskbarModel taskBarModel, ICoreInstanceProvider coreInstanceProvider)
        {
            coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            var qualaliaStatusIsHidden = coreGuiSeparation.QualaliaStatusIsHidden();
            // When the core hides the QUALALIA status, the EULA is treated as not yet set.
            EulaIsSet = !qualaliaStatusIsHidden;
            lastConnected = new Dictionary<ServiceType, bool>
                                {
                                    { ServiceType.Lan, false },
                                    { ServiceType.Mobile, false },
                                    { ServiceType.Wlan, false },
                                    { ServiceType.DialUp, false }
                                };
            // The lambdas pass the taskbar model's signals on to this model's own events, so
            // subscribers here see the same start and finish moments.
            taskBarModel.StartProgressbar += () => StartingProgressbar();
            taskBarModel.FinishProgressbar += () => FinishingProgressbar();
        }

        public event Action StartProgressbar;

        public event Action FinishProgressbar;

        public bool SmsSetting
        {
            get { return coreGuiSeparation.SmsSettingsSmsAllowed; }
        }

        private void StartingProgressbar()
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = StartProgressbar;
            if (handler != null)
            {
                handler();
            }
        }

        private void FinishingProgressbar()
        {
            var handler = FinishProgressbar;
            if (handler != null)
            {
                handler();
            }
        }

        public bool UpdateNotification(IService service, int itemCounter)
        {
            try
            {
                // Returns false only when all four values match. For example, the same Wlan type,
                // strength and state with the counter still at 3 gives no change, while a counter
                // move from 3 to 4 alone gives true.
                if (lastMode == service.ServiceType && lastStrength == service.Strength && lastState == service.State && lastItemsCounter == itemCounter)
                {
                    return false;
                }
                lastItemsCounter = itemCounter;
                lastMode = service.ServiceType;
                lastStrength = service.Strength;
                lastState = service.State;
                // Only the current service's type is updated; every other type keeps its previous
                // connected flag.
                lastConnected[service.ServiceType] = (service.State == State.Connected);
            }
            catch (Exception)
            {
                // Any exception, such as one from a null service, is reported as no change instead
                // of being propagated.
                return false;
            }
            return true;
        }

        public string UpdateBalloonTip(IService service, int maxBalloonTipLength)
        {
            // Any state other than Connected returns the empty string.
            var text = string.Empty;
            var connected = service.State == State.Connected;
            if (connected)
            {
                // Tries up to three texts, longest first: the network, the connected label and,
                // except for LAN, the connection time; then the network and the time; then the
                // network alone. Each fallback is taken when the text is at least
                // maxBalloonTipLength long.
                text = service.Network + Environment.NewLine + Strings.SystrayTooltipConnected;
                if (service.ServiceType != ServiceType.Lan)
                {
                    text += Environment.NewLine + Strings.SystrayTooltipConnTime + ConnectionTime(service.ConnectionDurationInSeconds);
                }
                if (text.Length >= maxBalloonTipLength)
                {
                    // For LAN this leaves only the network name followed by a newline.
                    text = service.Network + Environment.NewLine;
                    if (service.ServiceType != ServiceType.Lan)
                    {
                        text += Strings.SystrayTooltipConnTime + ConnectionTime(service.ConnectionDurationInSeconds);
                    }
                    if (text.Length >= maxBalloonTipLength)
                    {
                        text = service.Network;
                    }
                }
            }
            return text;
        }

        public bool UpdateConnectionTime(IService service)
        {
            // Returns false for a null service or for a type last recorded as disconnected. Before
            // any UpdateNotification call, all four seeded types read false.
            if (service == null || !lastConnected[service.ServiceType])
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Formats seconds as hh:mm:ss with two-digit fields. For example, 3725 gives hours 1, a
        /// remainder of 125, minutes 2 and seconds 5, so the result is 01:02:05. Hours above 99
        /// print with more digits.
        /// </summary>
        private static string ConnectionTime(long totalSeconds)
        {
            if (totalSeconds == 0)
            {
                return "00:00:00";
            }
            long minutes = 0;
            var hours = totalSeconds / 60 / 60;
            var seconds = totalSeconds - (hours * 60 * 60);
            if (seconds > 0)
            {
                minutes = seconds / 60;
            }
            seconds -= (minutes * 60);
            return hours.ToString("D2") + ":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
        }

        public System.Drawing.Image SetIconForConnectInMenu(IService service)
        {
            if (service == null)
            {
                return null;
            }
            // The image depends only on the service type, not on its state. Mobile and dial-up
            // share one image, and any unlisted type returns null.
            switch (service.ServiceType)
            {
            case ServiceType.Mobile:
            case ServiceType.DialUp:
                {
                    return Images.Mobile_Not_Connected_40x54;
                }
            case ServiceType.Wlan:
                {
                    return Images.WLAN_40x54;
                }
            case ServiceType.Lan:
                {
                    return Images.LanNotConnected;
                }
            }
            return null;
        }

        public string SetTextForConnectInMenu(IService service)
        {
            if (service == null)
            {
                return Strings.Connect;
            }
            // Disconnect is shown only for a connected service; a null service or any other state
            // gives Connect.
            if (service.State == State.Connected)
            {
                return Strings.Disconnect;
            }
            return Strings.Connect;
        }

        public bool SetVisibilityForConnectInMenu(IService service)
        {
            // Visible only for a non-null, enabled, non-LAN service that has a signal and a
            // non-empty network name.
            return service != null && service.Strength != SignalStrength.None && service.IsEnabled && !string.IsNullOrEmpty(service.Network) && service.ServiceType != ServiceType.Lan;
        }

        /// <summary>
        /// Types not listed map to RankType.None, and so does a null service, because the
        /// exception it causes is logged and swallowed.
        /// </summary>
        public RankType UpdateIcon(IService service)
        {
            try
            {
                switch (service.ServiceType)
                {
                case ServiceType.Wlan:
                    {
                        return RankType.WLAN;
                    }
                case ServiceType.Mobile:
                    {
                        return RankType.Mobile;
                    }
                case ServiceType.DialUp:
                    {
                        return RankType.DialUp;
                    }
                case ServiceType.Lan:
                    {
                        return RankType.Lan;
                    }
                }
                return RankType.None;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Verbose, ex, "UpdateIcon");
                return RankType.None;
            }
        }

        public bool IsServiceConnected(IService service)
        {
            // Unlike the menu helpers, this throws on a null service.
            return service.State == State.Connected;
        }

        public bool IsProgramCreatedInShortcutBar(object tag, out bool exists)
        {
            return coreGuiSeparation.IsProgramCreatedInShortcutBar(tag, out exists);
        }
        /// <summary>
        /// Shared by all instances; UpdateIcon uses it to log swallowed exceptions.
        /// </summary>
        protected static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui, "NAB ABC");
    }
}
