/*
 * Keeps the IPv6 setting of the current WAN device's network adapter in line with a requested
 * value. When the mobile core reports Connecting, the current profile's EnableIpv6 flag is pushed
 * through SetIpv6EnabledWindows, and ChangeIpv6InWindows does the same for a value given by a
 * caller. Either path first reads the actual state. Only if that state differs or cannot be read
 * does it ask the communicator for a change, subscribe to the completion event and start a
 * two-second one-shot timer. Whichever of the completion event or the timer comes first runs
 * OnSettingIpSixSettingFinished, which unsubscribes, stops the timer and clears setEventExpected
 * so that a new request can be issued.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using System;
using System.Diagnostics;


namespace Galrotro.BusinessLogic
{
    internal class NicData :IL2NicData
    {
        private readonly IMobileCore mobileCore;
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MobileCore);
        private readonly IL0ProcessToServiceCommunicator communicator;
        private readonly IWin32NetcfgxDll networkConfigurator;
        
        /// <summary>
        /// One-shot fallback (AutoReset is false) that ends a pending request after 2000 ms if the
        /// communicator never raises its completion event.
        /// </summary>
        private System.Timers.Timer setIpv6Timer;
        /// <summary>
        /// True from the moment a change request is sent until it finishes or times out; while it
        /// is set, both request methods return without doing anything.
        /// </summary>
        private bool setEventExpected;
        /// <summary>
        /// needed for messages since communicator does not provide setting state
        /// </summary>
        private bool requestedSetting;

        /// <summary>
        /// Subscribes to connection state changes at construction, so IPv6 is adjusted from the
        /// first Connecting state on; the timer is created stopped and only started when a request
        /// is sent.
        /// </summary>
        internal NicData(IMobileCore mobileCore,IL0ProcessToServiceCommunicator communicator,IWin32NetcfgxDll networkConfigurator)
        {
            this.mobileCore = mobileCore;
            this.communicator = communicator;
            this.networkConfigurator = networkConfigurator;
            setIpv6Timer = new System.Timers.Timer(2000);
            setIpv6Timer.Elapsed += SetIpv6TimeoutHandler;
            setIpv6Timer.AutoReset = false;
            requestedSetting = false;
            setEventExpected = false;
            this.mobileCore.OnMobileConStateChange += OnMobileConStateChange;
        }

        /// <summary>
        /// Requests that IPv6 be enabled (true) or disabled (false) on the current WAN device, and
        /// does nothing while a request is pending or when there is no current device. Example:
        /// with change = true and IsIpSixEnabled returning ok with enabled = true, no request is
        /// sent; with ok = false, the request is sent whatever enabled holds.
        /// </summary>
        public void ChangeIpv6InWindows(bool change)
        {
            WanDevice dev = MisaliaSettings.Profile.Wans.Current;
            if (setEventExpected)
                return; //same for ipv6 and ipv4
            if (dev != null)
            {
                bool enabled = false;
                bool ok = networkConfigurator.IsIpSixEnabled(dev.Id, out enabled); //causes actual access to system
                logger.Log(TraceLevel.Info, "set:IsIpSixEnabled returned {0},Enabled= {1};curDev= {2}", ok.ToString(), enabled.ToString(), dev.Name);
                if (!ok || change != enabled)
                {
                    // The handler is attached once per outstanding request and removed again in
                    // OnSettingIpSixSettingFinished.
                    communicator.SettingIpSixSettingFinished += OnSettingIpSixSettingFinished;
                    requestedSetting = change;
                    setEventExpected = true;
                    communicator.SetIpSixSetting(dev.Id, change);
                    // If the timer elapses before the completion event, SetIpv6TimeoutHandler
                    // finishes the request the same way the event would.
                    setIpv6Timer.Start();
                }
            }
        }

        public event EventHandler<Ipv6StatusChangedEventArgs> Ipv6StatusChanged;

        /// <summary>
        /// Runs on a timer thread; exceptions are caught and logged so the timer callback itself
        /// does not throw.
        /// </summary>
        private void SetIpv6TimeoutHandler(object sender, System.Timers.ElapsedEventArgs e)
        {
            using (Tracer trc = new Tracer())
            {
                try
                {
                    OnSettingIpSixSettingFinished();
                }
                catch (Exception exc)
                {
                    logger.Log(TraceLevel.Error, exc, "SetIpv6TimeoutHandler");
                }
            }
        }

        /// <summary>
        /// Completes a pending request, whether reached from the communicator event or from the
        /// timeout. Clearing setEventExpected here is what allows the next request; the adapter
        /// state is read again afterwards only to log the result.
        /// </summary>
        private void OnSettingIpSixSettingFinished()
        {
            using (Tracer trc = new Tracer())
            {
                try
                {
                    bool enabled = requestedSetting;
                    communicator.SettingIpSixSettingFinished -= OnSettingIpSixSettingFinished;
                    setEventExpected = false;
                    if (setIpv6Timer.Enabled)
                    {
                        setIpv6Timer.Stop();
                    }
                    WanDevice dev = MisaliaSettings.Profile.Wans.Current;
                    if (dev == null)
                    {
                        logger.Log(TraceLevel.Error, "OnSettingIpSixSettingFinished:No current device.");
                    }
                    else
                    {
                        bool ok = networkConfigurator.IsIpSixEnabled(dev.Id, out enabled); //causes actual access to system
                        logger.Log(TraceLevel.Info, "OnSettingIpSixSettingFinished:IsIpSixEnabled returned {0},Enabled= {1};curDev= {2}", ok.ToString(), enabled.ToString(), dev.Name);
                    }
                }
                catch (Exception exc)
                {
                    logger.Log(TraceLevel.Error, exc, "OnSettingIpSixSettingFinished");
                }
            }
        }  

        /// <summary>
        /// Only the Connecting state triggers an adjustment and every other state is ignored; the
        /// target value comes from the current profile, and nothing is changed when there is no
        /// profile.
        /// </summary>
        private void OnMobileConStateChange(MobileConState state)
        {
            try
            {
                if (state == MobileConState.Connecting)
                {
                    logger.Log(TraceLevel.Info,"Set IPv6 in Windows at Connecting");
                    // Change accordingly to current profile
                    ConnectionPreference curProfile = ProfilesData.Current;
                    if (curProfile == null)
                    {
                        logger.Log(TraceLevel.Info, "No current profile - quit.");
                        return; //problem somewhere
                    }                  
                    SetIpv6EnabledWindows(curProfile.EnableIpv6);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Performs the same steps as ChangeIpv6InWindows, driven by the profile setting instead of
        /// a caller, and is skipped while a request is pending.
        /// </summary>
        private void SetIpv6EnabledWindows(bool enable)
        {
            WanDevice dev = MisaliaSettings.Profile.Wans.Current;
            if (setEventExpected)
                return; //same for ipv6 and ipv4
            if (dev != null)
            {
                bool enabled = false;
                bool ok = networkConfigurator.IsIpSixEnabled(dev.Id, out enabled); //causes actual access to system
                logger.Log(TraceLevel.Info, "set:IsIpSixEnabled returned {0},Enabled= {1};curDev= {2}", ok.ToString(), enabled.ToString(), dev.Name);
                if (!ok || enable != enabled)
                {
                    communicator.SettingIpSixSettingFinished += OnSettingIpSixSettingFinished;
                    requestedSetting = enable;
                    setEventExpected = true;
                    communicator.SetIpSixSetting(dev.Id, enable);
                    setIpv6Timer.Start();
                }
            }
        }
    }
}
