/*
 * Keeps the Windows IPv6 setting of the current mobile adapter in line with a wanted state. On the
 * mobile core's Connecting state the wanted state comes from the profile's EnableIpv6;
 * ChangeIpv6InWindows takes it from its caller. The state the network configurator reads is
 * compared with the wanted one, and on a mismatch or failed read the service is asked through the
 * communicator to change it. Only one change is outstanding at a time, and it ends at the
 * communicator's finished event or at a two-second timer. Both paths run one completion handler
 * that detaches, clears the pending flag and logs the result.
 */
using System;
using System.Diagnostics;
using System.Timers;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    class NicData: IL2NicData
    {
        private readonly IMobileCore mobileCore;
        private readonly Logger logger;
        private readonly IL0ProcessToServiceCommunicator communicator;
        private readonly IWin32NetcfgxDll networkConfigurator;


        /// <summary>
        /// One-shot fallback timer: with AutoReset false, it fires at most once per Start.
        /// </summary>
        private Timer setIpv6Timer;
        /// <summary>
        /// True from sending a set request until the completion handler runs. While it is set, both
        /// request methods return without doing anything.
        /// </summary>
        private bool setEventExpected;

        internal NicData(IMobileCore mobileCore, IL0ProcessToServiceCommunicator communicator, IWin32NetcfgxDll networkConfigurator)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Common);

            this.mobileCore = mobileCore;
            this.communicator = communicator;
            this.networkConfigurator = networkConfigurator;

            setIpv6Timer = new Timer(2000);
            setIpv6Timer.Elapsed += SetIpv6TimeoutHandler;
            setIpv6Timer.AutoReset = false;
            requestedSetting = false;
            setEventExpected = false;

            this.mobileCore.OnMobileConStateChange += OnMobileConStateChange;

        }

        public void ChangeIpv6InWindows(bool change)
        {
            IL2CoreDeviceInfo nicInfo = mobileCore.CurrentDeviceInfo;

            // A pending request wins: calls made before its finished event or timeout are dropped,
            // not queued.
            if (setEventExpected)
            {
                return;
            }

            if (nicInfo != null)
            {
                bool areIpSixSettingsEnabled = false;
                bool ret = networkConfigurator.IsIpSixEnabled(nicInfo.UniqueId, out areIpSixSettingsEnabled);
                logger.Log(TraceLevel.Info, "set:IsIpSixEnabled returned {0},Enabled= {1}", ret.ToString(), areIpSixSettingsEnabled.ToString());
                // A request is sent when the current state could not be read (ret is false) or
                // differs from the wanted one. For example, change true with IPv6 already enabled
                // and ret true sends nothing.
                if (!ret || change != areIpSixSettingsEnabled)
                {
                    // The finished handler is attached before SetIpSixSetting is called, and the
                    // timeout starts only after the call returns.
                    communicator.SettingIpSixSettingFinished += OnSettingIpSixSettingFinished;
                    requestedSetting = change;
                    setEventExpected = true;

                    communicator.SetIpSixSetting(nicInfo.UniqueId, change);

                    setIpv6Timer.Start();

                }
            }
        }

        /// <summary>
        /// Runs on a thread pool thread when no finished event arrives within two seconds, and
        /// completes the request the same way the event would.
        /// </summary>
        private void SetIpv6TimeoutHandler(Object sender, ElapsedEventArgs e)
        {
            using(var tr = new Tracer())
            {
                try
                {
                    OnSettingIpSixSettingFinished();
                }
                catch(Exception error)
                {
                    logger.Log(TraceLevel.Error, error, "SetIpv6TimeoutHandler");
                }

            }

        }

        private bool requestedSetting;

        /// <summary>
        /// Shared completion for the event and the timeout. Unsubscribing and stopping the timer
        /// first means whichever path runs first ends the wait and detaches the other. The
        /// adapter's IPv6 state is then read again, but only to be logged.
        /// </summary>
        private void OnSettingIpSixSettingFinished()
        {
            using(var tr = new Tracer())
            {
                try
                {
                    bool wantedState = requestedSetting;
                    communicator.SettingIpSixSettingFinished -= OnSettingIpSixSettingFinished;
                    setEventExpected = false;
                    if (setIpv6Timer.Enabled)
                    {
                        setIpv6Timer.Stop();
                    }

                    IL2CoreDeviceInfo nicInfo = mobileCore.CurrentDeviceInfo;
                    if (nicInfo == null)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Error, "OnSettingIpSixSettingFinished:No current device.");
                        return;
                    }
                    bool nowEnabled = false;
                    bool ret = networkConfigurator.IsIpSixEnabled(nicInfo.UniqueId, out nowEnabled);
                    logger.Log(TraceLevel.Info, "OnSettingIpSixSettingFinished:IsIpSixEnabled returned {0},Enabled= {1}", ret.ToString(), nowEnabled.ToString());

                }
                catch(Exception error)
                {
                    logger.Log(TraceLevel.Error, error, "OnSettingIpSixSettingFinished");
                }
            }

        }

        void OnMobileConStateChange(MobileConState state)
        {
            try
            {
                // Only the Connecting state triggers an update; every other state is ignored.
                if (state == MobileConState.Connecting)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info, "Set IPv6 in Windows at Connecting");
                    Galrotro.Data.ConnectionPreference connection = ProfilesData.Current;

                    if (connection == null)
                    {
                        logger.Log(TraceLevel.Info, "No current profile - quit.");
                        return;
                    }

                    SetIpv6EnabledWindows(connection.EnableIpv6);
                }
            }catch(Exception error)
            {
                // Exceptions are logged here rather than passed on into the mobile core's event
                // raiser.
                logger.Log(TraceLevel.Error, error);
            }
        }


        #region IL2NicData Members

        public event EventHandler<Ipv6StatusChangedEventArgs>  Ipv6StatusChanged;

        #endregion

        private void SetIpv6EnabledWindows(bool enable)
        {
            // Same check-and-request sequence as ChangeIpv6InWindows, driven by the profile's
            // EnableIpv6 at Connecting.
            var nicInfo = mobileCore.CurrentDeviceInfo;

            if (setEventExpected)
            {
                return;
            }

            if (nicInfo != null)
            {
                bool areIpSixSettingsEnabled = false;
                bool ret = networkConfigurator.IsIpSixEnabled(nicInfo.UniqueId, out areIpSixSettingsEnabled);
                logger.Log(TraceLevel.Info, "set:IsIpSixEnabled returned {0},Enabled= {1}", ret.ToString(), areIpSixSettingsEnabled.ToString());
                if (!ret || enable != areIpSixSettingsEnabled)
                {
                    communicator.SettingIpSixSettingFinished += OnSettingIpSixSettingFinished;
                    requestedSetting = enable;
                    setEventExpected = true;

                    communicator.SetIpSixSetting(nicInfo.UniqueId, enable);

                    setIpv6Timer.Start();

                }
            }
        }
    }
}
