namespace Galrotro.Core.Internals.Quickstart
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using LogEngine;

    /// <summary>
    /// Provides access to all known <see cref="IL0DeviceExtraInformationWebUi"/> instances.
    /// </summary>
    internal sealed class WebUiSettingsHandler : IWebUiSettingsHandler
    {
        /// <summary>
        /// Polls the current device's gateway once a second and fills the {0} placeholders in its
        /// web-UI link templates with that address.
        /// </summary>
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.L2);

        private readonly IL0DelegateHandler delegateHandler;
        /// <summary>
        /// Determines the IP address for a network adapter of the current mobile device.
        /// </summary>
        private readonly IpV4AddressForWanDevice ipV4AddressForWanDevice;
        /// <summary>
        /// A lock to secure the determination of the web UI settings.
        /// </summary>
        private readonly object determineIpAddressThreadLock = new object();
        /// <summary>
        /// The ID of the device whose web UI settings were determined last.
        /// </summary>
        private Guid lastDeviceId;
        /// <summary>
        /// Signals if the determination of the web UI settings has already been triggered or not.
        /// </summary>
        private bool isThreadAlreadyRunning;
        /// <summary>
        /// The web UI settings..
        /// </summary>
        private IL0DeviceExtraInformationWebUi webUiSettings;
        /// <summary>
        /// Represents the event to stop polling.
        /// </summary>
        private readonly ManualResetEvent stopPollingEvent;
        /// <summary>
        /// Represents the mobile core.
        /// </summary>
        private readonly IMobileCore mobileCore;
        /// <summary>
        /// Initializes a new instance of the <see cref="WebUiSettingsHandler"/> class.
        /// </summary>
        /// <param name="delegateHandler">Reference to the L0DelegateHandler.</param>
        /// <param name="mobileCore">Reference to MobileCore</param>
        internal WebUiSettingsHandler(IL0DelegateHandler delegateHandler, IMobileCore mobileCore)
        {
            this.delegateHandler = delegateHandler;
            this.mobileCore = mobileCore;
            this.ipV4AddressForWanDevice = new IpV4AddressForWanDevice();
            this.stopPollingEvent = new ManualResetEvent(false);
        }

        /// <summary>
        /// Occurs when [web UI settings changed].
        /// </summary>
        public event Action WebUiSettingsChanged;

        /// <summary>
        /// Gets the currently available web UI settings.
        /// </summary>
        public IL0DeviceExtraInformationWebUi WebUiSettings
        {
            get
            {
                // The first read starts the polling thread; it and every later read return the
                // last known settings, which are null until the first poll succeeds.
                lock (this.determineIpAddressThreadLock)
                {
                    if (!this.isThreadAlreadyRunning)
                    {
                        this.isThreadAlreadyRunning = true;
                        ThreadPool.QueueUserWorkItem(state => this.DetectIpAddressObtained());
                    }

                    return this.webUiSettings;
                }
            }
        }

        #region Private Functions

        /// <summary>
        /// Gets the ip address for the specified network adapter id.
        /// </summary>
        /// <param name="networkAdapterId">Reference to network adapter id.</param>
        /// <returns>Ip address as string</returns>
        private string GetIpAddresForDevice(Guid networkAdapterId)
        {
            try
            {
                string wanIpAddressFromWanDevice = this.ipV4AddressForWanDevice.GetIpAddressAsString(networkAdapterId);

                if (string.IsNullOrEmpty(wanIpAddressFromWanDevice) || wanIpAddressFromWanDevice == "0.0.0.0")
                {
                    Logger.Log(TraceLevel.Warning, "WebUiSettingsHandler: No QuickStart IP address found.");
                    return null;
                }

                Logger.Log(TraceLevel.Info, "WebUiSettingsHandler: Using QuickStart IP address: {0}", wanIpAddressFromWanDevice);
                return wanIpAddressFromWanDevice;

            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex, "WebUiSettingsHandler: Unable to find ip address");
            }

            return null;
        }

        /// <summary>
        /// Detects the ip address obtained.
        /// </summary>
        private void DetectIpAddressObtained()
        {
            try
            {
                // Runs on a pool thread; the name makes it easy to spot in logs and the debugger.
                Thread.CurrentThread.Name = "WEBUIIP";
                Logger.Log(TraceLevel.Info, "WebUiSettingsHandler: Polling started");
                do
                {
                    var currentDevice = this.mobileCore.CurrentDeviceInfo;
                    if (currentDevice == null)
                    {
                        Logger.Log(TraceLevel.Verbose, "WebUiSettingsHandler: No device.");
                        this.InvokeWebUiSettingsChanged(null);
                    }
                    else
                    {
                        var deviceId = currentDevice.UniqueId;
                        // The links are rebuilt only when the device changes or the last build
                        // gave null, so a new gateway for the same device is not picked up once
                        // links exist.
                        if ((this.lastDeviceId == deviceId) && (this.webUiSettings != null))
                        {
                            Logger.Log(TraceLevel.Verbose, "WebUiSettingsHandler: Last=Current");
                        }
                        else
                        {
                            this.lastDeviceId = deviceId;
                            var defaultWebUiSettings = currentDevice.DeviceExtraInformationWebUi;
                            if (defaultWebUiSettings == null)
                            {
                                Logger.Log(TraceLevel.Warning, "WebUiSettingsHandler: No WebUiSettings");
                                this.InvokeWebUiSettingsChanged(null);
                            }
                            else
                            {
                                var wanIpAddressFromWanDevice = this.GetIpAddresForDevice(currentDevice.NetAdapterId);
                                if (string.IsNullOrEmpty(wanIpAddressFromWanDevice))
                                {
                                    this.InvokeWebUiSettingsChanged(null);
                                }
                                else
                                {
                                    IL0DeviceExtraInformationWebUi foundWebUiSettings = null;
                                    try
                                    {
                                        // Each template must have a {0} slot for the address; a
                                        // malformed template throws FormatException, the links
                                        // become null, and they are built again on the next poll.
                                        foundWebUiSettings =
                                            new DeviceExtraInformationWebUi(
                                                string.Format(defaultWebUiSettings.Home, wanIpAddressFromWanDevice),
                                                string.Format(defaultWebUiSettings.Sms, wanIpAddressFromWanDevice),
                                                string.Format(defaultWebUiSettings.Account, wanIpAddressFromWanDevice),
                                                string.Format(defaultWebUiSettings.Settings, wanIpAddressFromWanDevice),
                                                string.Format(defaultWebUiSettings.Help, wanIpAddressFromWanDevice),
                                                string.Format(defaultWebUiSettings.Locked, wanIpAddressFromWanDevice));
                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Log(TraceLevel.Error, ex, "WebUiSettingsHandler: Unable to create WebUiSettings");
                                    }
                                    this.InvokeWebUiSettingsChanged(foundWebUiSettings);
                                }
                            }
                        }
                    }
                } while (!this.stopPollingEvent.WaitOne(1000, false));
                Logger.Log(TraceLevel.Info, "WebUiSettingsHandler: Polling stopped");
            }
            catch (Exception ex)
            {
                Logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Invokes the web UI settings changed.
        /// </summary>
        /// <param name="foundWebUiSettings">The found web UI settings.</param>
        private void InvokeWebUiSettingsChanged(IL0DeviceExtraInformationWebUi foundWebUiSettings)
        {
            // The same lock as the getter, so a reader never sees settings that are only half
            // replaced.
            lock (this.determineIpAddressThreadLock)
            {
                try
                {
                    var webUiSettingsComparer = new WebUiSettingsComparer();

                    // Raises the event only when the value actually changes, so polling once a
                    // second does not send repeat events.
                    if (webUiSettingsComparer.Compare(foundWebUiSettings, this.webUiSettings) == 0)
                    {
                        return;
                    }

                    Logger.Log(TraceLevel.Info, "WebUiSettingsHandler: New WebUiSettings");
                    this.webUiSettings = foundWebUiSettings;
                    // Raised asynchronously while holding the lock, so subscribers that read
                    // WebUiSettings do not deadlock with this thread.
                    this.delegateHandler.AsyncInvoke(this.WebUiSettingsChanged);
                }
                catch (Exception ex)
                {
                    Logger.Log(TraceLevel.Error, ex, "WebUiSettingsHandler: Error while invoking event");
                }
            }
        }
        #endregion
    }
}
