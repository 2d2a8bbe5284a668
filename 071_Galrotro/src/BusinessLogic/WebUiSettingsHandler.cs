/*
 * Keeps a current set of web UI addresses for the current WAN device by polling on a background
 * thread. The first read of WebUiSettings queues one thread-pool worker. That worker loops with up
 * to one second between passes until stopPollingEvent is signalled. Each pass reads the current
 * device, resolves its IPv4 address and formats the device's six URL templates with it. Results go
 * through InvokeWebUiSettingsChanged, which stores them under the getter's lock and raises
 * WebUiSettingsChanged only when the comparer reports a difference. Until a pass has stored
 * settings, the getter returns null.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
    /// <summary>Handling of detection of webui ip address.</summary>
    internal sealed class WebUiSettingsHandler : IWebUiSettingsHandler
    {
        private readonly IL0DelegateHandler delegateHandler;
        private readonly IIpV4AddressForWanDevice ipV4AddressForWanDevice;
        /// <summary>
        /// Device handled in the previous pass, compared by reference so that the same device
        /// object with settings already stored is skipped.
        /// </summary>
        private WanDevice lastDevice;
        /// <summary>
        /// Only ever set to true, so at most one polling worker is queued for the life of this
        /// handler.
        /// </summary>
        private bool isThreadAlreadyRunning;
        /// <summary>
        /// Shared by the getter, which runs on caller threads, and the polling worker; it guards
        /// isThreadAlreadyRunning and webUiSettings.
        /// </summary>
        private readonly object determineIpAddressThreadLock = new object();
        private IWebUiSettings webUiSettings;
        /// <summary>
        /// The loop waits on this for up to one second after each pass and ends once it is
        /// signalled.
        /// </summary>
        private readonly ManualResetEvent stopPollingEvent;
        private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.L0Event);

        /// <summary>Constructor</summary>
        public WebUiSettingsHandler(IL0DelegateHandler delegateHandler, IIpV4AddressForWanDevice ipV4AddressForWanDevice)
        {
            this.delegateHandler = delegateHandler;
            this.ipV4AddressForWanDevice = ipV4AddressForWanDevice;
            stopPollingEvent = new ManualResetEvent(false);
        }

        public event MisaliaAction WebUiSettingsChanged;

        /// <summary>
        /// Gets the settings of the WebUI. Only of it is set if the device is in the 
        /// Data Connected state and the device extra information returns web ui settings.
        /// </summary>
        public IWebUiSettings WebUiSettings
        {
            get
            {
                // Checking and setting the flag inside the lock means two concurrent first reads
                // still queue only one worker.
                lock (determineIpAddressThreadLock)
                {
                    if (!isThreadAlreadyRunning)
                    {
                        isThreadAlreadyRunning = true;
                        ThreadPool.QueueUserWorkItem(state => DetectIpAddressObtained());
                    }
                    return webUiSettings;
                }
            }
        }

        private string GetIpAddresForDevice(WanDevice device)
        {
            try
            {
                var ipAddress = ipV4AddressForWanDevice.GetIpAddressAsString(device);
                if (string.IsNullOrEmpty(ipAddress) || (ipAddress == "0.0.0.0"))
                {
                    Logger.Log(TraceLevel.Warning, "WebUiSettingsHandler: No QuickStart IP address found.");
                    return null;
                }
                Logger.Log(TraceLevel.Info, "WebUiSettingsHandler: Using QuickStart IP address: {0}", ipAddress);
                return ipAddress;
            }
            catch (Exception err)
            {
                Logger.Log(TraceLevel.Error, err, "WebUiSettingsHandler: Unable to find ip address");
            }
            return null;
        }

        private void DetectIpAddressObtained()
        {
            Thread.CurrentThread.Name = "WEBUIIP";
            Logger.Log(TraceLevel.Info, "WebUiSettingsHandler: Polling started");
            do 
            {
                // Re-read on every pass, so a change of current device is picked up within about a
                // second.
                var device = MisaliaSettings.Profile.Wans.Current;
                if (device == null)
                {
                    Logger.Log(TraceLevel.Verbose, "WebUiSettingsHandler: No device.");
                    InvokeWebUiSettingsChanged(null);
                } else if (((object) lastDevice == (object) device) && (webUiSettings != null))
                {
                    Logger.Log(TraceLevel.Verbose, "WebUiSettingsHandler: Last=Current");
                } else
                {
                    // Recorded before the checks below. If the device lacks web UI data or an
                    // address, webUiSettings becomes null, so the next pass does not skip the same
                    // device and tries it again.
                    lastDevice = device;
                    var deviceWebUi = device.DeviceExtraInformationWebUi;
                    if (deviceWebUi == null)
                    {
                        Logger.Log(TraceLevel.Warning, "WebUiSettingsHandler: No WebUiSettings");
                        InvokeWebUiSettingsChanged(null);
                        // In a do-while, continue jumps to the loop condition, so the one-second
                        // wait still happens before the retry.
                        continue;
                    }
                    var ipAddress = GetIpAddresForDevice(device);
                    if (string.IsNullOrEmpty(ipAddress))
                    {
                        InvokeWebUiSettingsChanged(null);
                        continue;
                    }
                    IWebUiSettings newWebUiSettings = null;
                    try
                    {
                        newWebUiSettings = new WebUiSettings(
                            string.Format(deviceWebUi.Home, ipAddress),
                            string.Format(deviceWebUi.Sms, ipAddress),
                            string.Format(deviceWebUi.Account, ipAddress),
                            string.Format(deviceWebUi.Settings, ipAddress),
                            string.Format(deviceWebUi.Help, ipAddress),
                            string.Format(deviceWebUi.Locked, ipAddress));
                    } catch (Exception ex)
                    {
                        Logger.Log(TraceLevel.Error, ex, "WebUiSettingsHandler: Unable to create WebUiSettings");
                    }
                    InvokeWebUiSettingsChanged(newWebUiSettings);
                }
            }
            while (!stopPollingEvent.WaitOne(1000, false));

            Logger.Log(TraceLevel.Info, "WebUiSettingsHandler: Polling stopped");
        }

        private void InvokeWebUiSettingsChanged(IWebUiSettings foundWebUiSettings)
        {
            lock (determineIpAddressThreadLock)
            {
                try
                {
                    // A result of 0 means equal for WebUiSettingsComparer, so an unchanged result
                    // raises no event.
                    if (new WebUiSettingsComparer().Compare(foundWebUiSettings, webUiSettings) == 0)
                    {
                        return;
                    }
                    Logger.Log(TraceLevel.Info, "WebUiSettingsHandler: New WebUiSettings");
                    webUiSettings = foundWebUiSettings;
                    // The field is updated before the event's delegate is handed to AsyncInvoke,
                    // so a listener that reads WebUiSettings gets the new value.
                    delegateHandler.AsyncInvoke(WebUiSettingsChanged);
                }
                catch (Exception err)
                {
                    Logger.Log(TraceLevel.Error, err, "WebUiSettingsHandler: Error while invoking event");
                }
            }
        }
    }
}
