/*
 * Sets up and maintains one WLAN roaming session, including the WISPr hotspot login and logoff
 * around it. When the connection is established, PostConnect runs on a thread-pool thread and goes
 * through these steps in order: load the profile, run the base post-connect, check DNS, subscribe
 * to mobile core events, then for WISPr connections adjust routing and log in before starting VPN
 * and apps. The SIM property and device access event handlers decide between WISPr login and
 * logoff, all under one static lock. Results stored in wlanLastResult or WispRoaming.LastResult
 * are turned into disconnect reasons by ReportingCheck, and Deinitialize logs off, unsubscribes
 * and resets.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Core.Internals.WlanManager;
using Galrotro.LogEngine;
using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
using IWlanConnection = Galrotro.Core.Interfaces.IWlanConnection;
using IWlanInterface = Galrotro.Core.Interfaces.IWlanInterface;
using IConnection = Galrotro.Core.Interfaces.IConnection;


namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// Provides a session object that contains all needed calls 
    /// to create and maintain a roaming connection.
    /// </summary>
    internal class WlanSession : Session, IWlanSession
    {
        #region Private Trace of Handle Access Controller
        /// <summary>
        /// A single static logger is shared by every WlanSession instance, so log lines from
        /// different sessions are told apart by the Name embedded in each message.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.WlanSessionLog, "*Ses Wlan*");
        #endregion
        #region private methods (routing)

        /// <summary>
        /// Because this lock is static, PostConnect, WISPrPostConnectCarriedOut and both event
        /// handlers are serialized across all WlanSession instances, not per session. PostConnect
        /// and OnDeviceInfoChanged already hold it when they call WISPrPostConnectCarriedOut, which
        /// locks again; that nested lock works because Monitor locks are reentrant on the same
        /// thread.
        /// </summary>
        private static readonly object objectLocker = new object();

        /// <summary>
        /// When this is non-null and no address is cached yet, IPv4Address reads the first IPv4
        /// unicast address from this interface.
        /// </summary>
        private NetworkInterface            networkInterface;
        /// <summary>
        /// Lazily filled cache for IPv4Address; once set it is returned without rescanning until
        /// Reset clears it.
        /// </summary>
        private IPAddress                   ip4Address;
        /// <summary>
        /// Stored by LoadProfile from WLanConnection.Profile; WlanProfile exposes it to
        /// LoadWisprData and PostConnectVPN, so both depend on LoadProfile having succeeded first.
        /// </summary>
        private IL2WlanConnectionProfile    wlanProfile;
        /// <summary>
        /// Cache for the WLanConnection getter, holding Connection cast to WlanConnection.
        /// </summary>
        private WlanConnection              wlanConnection;



        /// <summary>
        /// Clears every cache so that after Deinitialize the getters recompute from Connection. It
        /// also empties lastSIMPropName so the next SIM event is not treated as a repeat, and sets
        /// the result back to Unknown.
        /// </summary>
        private void Reset()
        {
            networkInterface    = null;
            ip4Address          = null;
            wlanProfile         = null;
            wlanConnection      = null;

            lastSIMPropName     = String.Empty;
            wlanLastResult      = WlanSessionResult.Unknown;
        }

        internal IL2WlanConnectionProfile WlanProfile
        {
            get { return wlanProfile; }
        }


        /// <summary>
        /// Order of lookup: cached address first, then the base address when no interface is known,
        /// otherwise the first InterNetwork address found on the interface, which is then cached.
        /// If the interface has no IPv4 address, null is returned and the scan runs again on the
        /// next read.
        /// </summary>
        internal override IPAddress IPv4Address
        {
            get
            {
                if (null != ip4Address)
                {
                    return ip4Address;
                }
                if (null == networkInterface)
                {
                    return base.IPv4Address;
                }

                const AddressFamily adressFamilyInterNetwork = AddressFamily.InterNetwork;
                UnicastIPAddressInformationCollection ipCollection = networkInterface.GetIPProperties().UnicastAddresses;

                foreach (UnicastIPAddressInformation ip in ipCollection)
                {
                    if (ip.Address.AddressFamily != adressFamilyInterNetwork) continue;
                    ip4Address = ip.Address;
                    return ip4Address;
                }
                // Reached only when no IPv4 address was found, so this returns null and leaves the
                // cache empty.
                return ip4Address;
            }
        }

        /// <summary>
        /// wlanLastResult takes priority unless it is Default. Example: SetWisprRouting stores
        /// WISPrRequestUnsuccessful here, so that value is reported. If instead the login inside
        /// WispRoaming fails, wlanLastResult is still the Default set by PostConnect, so
        /// WispRoaming.LastResult is used.
        /// </summary>
        private WlanSessionResult LastResult
        {
            get
            {
                return ((WlanSessionResult.Default != wlanLastResult)
                        ? wlanLastResult
                        : WispRoaming.LastResult);
            }
        }

        /// <summary>
        /// Casts lazily and caches only a successful cast. On a wrong connection type the field
        /// stays null, so every later read casts again and logs the error again.
        /// </summary>
        internal WlanConnection WLanConnection
        {
            get
            {
                if (null != wlanConnection) return wlanConnection;
                if (null == Connection)
                {
                    logger.Log(TraceLevel.Error, "Connection is null");
                    return null;
                }
                wlanConnection = Connection as WlanConnection;
                if (null == wlanConnection)
                {
                    logger.Log(TraceLevel.Error, "connection has a wrong type");

                }
                return wlanConnection;
            }
        }

        /// <summary>
        /// Holds the last of the three SIM property names that OnSimChange acted on; cleared after
        /// a logoff, after a post-connect is queued, and by Reset.
        /// </summary>
        private string lastSIMPropName = String.Empty;

        /// <summary>
        /// Unknown is one of the results that ReportingCheck maps to notApplicable.
        /// </summary>
        private WlanSessionResult wlanLastResult = WlanSessionResult.Unknown;

        /// <summary>
        /// Reads the idle-time and idle-throughput limits for non-mobile connections and subscribes
        /// OnSimChange, which Deinitialize removes again. Post-connect is queued here only when the
        /// connection is already Established.
        /// </summary>
        internal WlanSession(
            SessionManager parent, string name, IConnection connection)
            : base(parent, "Wlan", name, connection)
        {
            long minimumIdleTime, maximumIdleThroughput;
            parent.globalSettings.GetMinimumIdleTimeAndMaximumIdleThroughput(forMobile: false, time: out minimumIdleTime,
                                                                           throughput: out maximumIdleThroughput);
            // The watcher gets this connection, OnGotIdle as its callback, and the two limits read
            // from the global settings just above.
            ThroughputWatcher = new ThroughputWatcher(connection, OnGotIdle, minimumIdleTime, maximumIdleThroughput);
            parent.mobileCore.UserProfileSimsPropertyChanged += OnSimChange;
            if (ConnectionStatus.Established == Connection.Status)
            {
                RunPostConnect();
            }
            logger.Log(TraceLevel.Info, "WlanSession(): return => success: " + name);
        }

        /// <summary>
        /// Runs only for WISPr connections whose object implements IWlanConnection. It maps
        /// LastResult to an L0DisconnectReason and passes it to wlanManager.SetDisconnectReason.
        /// Success, and any value not listed in the switch, returns without setting a reason.
        /// </summary>
        private void ReportingCheck()
        {
            if (!IsWISPr()) return;
            var lWlanConnection = connection as IWlanConnection;
            if (null == lWlanConnection) return;

            L0DisconnectReason reason;
            switch (LastResult)
            {
                // On success no reason is set, so whatever reason the wlan manager already holds
                // stays unchanged.
                case WlanSessionResult.Success:
                    return;
                case WlanSessionResult.OSBrowserNotDetected:
                    reason = L0DisconnectReason.OSBrowserNotDetected;
                    break;
                case WlanSessionResult.BrowserNotInstalled:
                case WlanSessionResult.BrowserUnknown:
                    reason = L0DisconnectReason.BrowserUnknown;
                    break;
                case WlanSessionResult.BrowserNotStarted:
                case WlanSessionResult.BrowserProcessNotStarted:
                    reason = L0DisconnectReason.BrowserProcessNotStarted;
                    break;
                case WlanSessionResult.BadHtmlWithRedirectToWISPr:
                    reason = L0DisconnectReason.BadHtmlWithRedirectToWISPr;
                    break;
                case WlanSessionResult.UrlDetected:
                    reason = L0DisconnectReason.UrlDetected;
                    break;
                case WlanSessionResult.DeviceDetected:
                    reason = L0DisconnectReason.DeviceDetected;
                    break;
                case WlanSessionResult.ReplyTimeOut:
                    reason = L0DisconnectReason.ReplyTimeOut;
                    break;
                case WlanSessionResult.NoOpenPageCancelled:
                    reason = L0DisconnectReason.NoOpenPageCancelled;
                    break;
                // These results still call SetDisconnectReason, but with notApplicable rather than
                // a specific reason.
                case WlanSessionResult.OK:
                case WlanSessionResult.DeviceNotDetected:
                case WlanSessionResult.Unknown:
                case WlanSessionResult.WISPrLogoffFailed:
                case WlanSessionResult.NoWISPrConnection:
                case WlanSessionResult.DnsNotDetected:
                case WlanSessionResult.NetworkNotDetected:
                    reason = L0DisconnectReason.notApplicable;
                    break;
                case WlanSessionResult.WISPrRequestUnsuccessful:
                    reason = L0DisconnectReason.WISPrRequestUnsuccessful;
                    break;
                case WlanSessionResult.NoUrlAvailable:
                    reason = L0DisconnectReason.NoUrlAvailable;
                    break;
                case WlanSessionResult.BrowserClosed:
                    reason = L0DisconnectReason.BrowserClosed;
                    break;
                case WlanSessionResult.HtmlUnknown:
                    reason = L0DisconnectReason.HtmlUnknown;
                    break;
                case WlanSessionResult.NoDnsRegistryPath:
                    reason = L0DisconnectReason.NoDnsRegistryPath;
                    break;
                case WlanSessionResult.PrivacySOP:
                    reason = L0DisconnectReason.PrivacySOP;
                    break;
                case WlanSessionResult.PrivacySession:
                    reason = L0DisconnectReason.PrivacySession;
                    break;
                case WlanSessionResult.WISPrWebAppFinishedWithError:
                    reason = L0DisconnectReason.WISPrWebAppFinishedWithError;
                    break;
                case WlanSessionResult.WISPrWebAppNotFinished:
                    reason = L0DisconnectReason.WISPrWebAppNotFinished;
                    break;
                case WlanSessionResult.WISPrBrowserFinishedWithError:
                    reason = L0DisconnectReason.WISPrBrowserFinishedWithError;
                    break;
                case WlanSessionResult.WISPrBrowserNotFinished:
                    reason = L0DisconnectReason.WISPrBrowserNotFinished;
                    break;
                // Unlisted values, such as Default, WlanProfileNotDetected and
                // AuthenticationInfoNotDetected, set no reason.
                default:
                    return;
            }
            parent.wlanManager.SetDisconnectReason(lWlanConnection, reason);
        }

        /// <summary>
        /// Logs off only when the SIM is not valid and the device status is not Active. It then
        /// marks the connection as logged out, opens the browser and reports the result. Any
        /// exception is logged at Info level and swallowed. Both event handlers call this while
        /// holding objectLocker.
        /// </summary>
        private void WisprLogoffWhenNeeded(string mn)
        {
            try
            {
                if (parent.IsSimValid())
                {
                    logger.Log(TraceLevel.Info, mn + "no action: SIM is valid; WISPr logged in");
                    return;
                }

                L1DeviceStatus infoAboutHandle = parent.mobileCore.DeviceStatus;
                if (L1DeviceStatus.Active == infoAboutHandle)
                {
                    logger.Log(TraceLevel.Info, mn + "no action: device is present");
                    return;
                }

                logger.Log(TraceLevel.Info, mn + "WisprLogoff called; no Device");
                WisprLogoff();
                // Clearing the name lets the same SIM property trigger the handler again after a
                // logoff.
                lastSIMPropName = String.Empty;

                if (null == WLanConnection)
                {
                    logger.Log(TraceLevel.Info, mn + "WisprLogoff called; WLanConnection=null");
                }
                else
                {
                    logger.Log(TraceLevel.Info, mn + "WisprLogoff called; WLanConnection.IsLoggedIn");
                    WLanConnection.IsLoggedIn = false;
                }
                // OpenBrowser runs before ReportingCheck, so the report reflects the result left
                // by the logoff and the browser step.
                OpenBrowser();
                ReportingCheck();
            }
            catch (Exception error)
            {
                logger.Log(TraceLevel.Info, mn + "WisprLogoff ", error.ToString());
            }
        }

        // ========================================================================================================================================
        // IsTriger4WISPrLogIn
        // ========================================================================================================================================
        private bool IsTriger4WISPrLogIn(L1MobileDeviceAccessChange change)
        {
            // True when any one of the three flags is present. Example: SignalSource combined with
            // an unrelated flag gives a nonzero mask, which triggers a login.
            return 0 != (change & (L1MobileDeviceAccessChange.LibraryName | L1MobileDeviceAccessChange.SignalSource | L1MobileDeviceAccessChange.HandleState));
        }

        /// <summary>
        /// Ignores the return value of WISPrPostConnectCarriedOut. It runs inside
        /// OnDeviceInfoChanged's lock, so the nested lock inside that method is taken again by the
        /// same thread.
        /// </summary>
        private void WISPrLoginWhenNeeded(L1MobileDeviceAccessChange change)
        {
            if (IsTriger4WISPrLogIn(change))
            {
                logger.Log(TraceLevel.Info, "WISPrLoginWhenNeeded(): return => WISPr-Login called");
                WISPrPostConnectCarriedOut();
            }
            else
            {
                logger.Log(TraceLevel.Info, "WISPrLoginWhenNeeded(): return => no WISPr-Login needed");
            }
        }

        // ========================================================================================================================================
        // IsTriger4WISPrLogOff
        // ========================================================================================================================================
        private bool IsTriger4WISPrLogOff(L1MobileDeviceAccessChange change)
        {
            // This is an equality test, so only a value exactly equal to NoDeviceDetachedByUser is
            // filtered out. A combination that includes that flag alongside others still passes.
            return (L1MobileDeviceAccessChange.NoDeviceDetachedByUser != change);
        }

        /// <summary>
        /// Subscribed by Register4EventalvoZoCore. If the connection is not logged in, it checks
        /// whether a login is needed; if it is logged in, it checks whether a logoff is needed. The
        /// whole decision runs under objectLocker.
        /// </summary>
        private void OnDeviceInfoChanged(L1MobileDeviceAccessChange change)
        {
            if (!IsTriger4WISPrLogOff(change))
            {
                return;
            }
            string mn = "OnDeviceInfoChanged( " + Name + ": " + change + " ): return => ";
            lock (objectLocker)
            {
                if (!IsWISPr())
                {
                    logger.Log(TraceLevel.Info, mn + "not WISPr connection");
                    return;
                }

                // ====================================================================================================================================
                // WisprLogin
                // ====================================================================================================================================
                if (!WLanConnection.IsLoggedIn)
                {
                    // Login is attempted only when the change carries one of the flags tested by
                    // IsTriger4WISPrLogIn.
                    logger.Log(TraceLevel.Info, mn + "WLanConnection.IsLoggedIn = false; check if WISPr-Login needed");
                    WISPrLoginWhenNeeded(change);
                    return;
                }

                // ====================================================================================================================================
                // WisprLogoff
                // ====================================================================================================================================
                logger.Log(TraceLevel.Info, mn + "WLanConnection.IsLoggedIn = true; check if WISPr-Logoff needed");
                WisprLogoffWhenNeeded(mn);
            }
        }

        /// <summary>
        /// A null event or an empty property name is dropped before the lock is taken. Only
        /// IsCurrent, CurrentIsVerified and OwnNumber lead to action. If logged in, the logoff
        /// check runs; otherwise a valid SIM queues a new post-connect. Exceptions are logged and
        /// not rethrown.
        /// </summary>
        private void OnSimChange(object notUsed, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                if ((null == e) || string.IsNullOrEmpty(e.PropertyName))
                {
                    return;
                }
                string propertyChangedType = e.PropertyName;
                string mn = "OnSimChange( " + Name + ": " + propertyChangedType + " ): return => ";

                lock (objectLocker)
                {
                    // -----------------------------------------------------------------------
                    if (!IsWISPr())
                    {
                        logger.Log(TraceLevel.Info, mn + "not WISPr connection");
                        return;
                    }
                    // -----------------------------------------------------------------------
                    logger.Log(TraceLevel.Info, mn + "enter; PropertyName={0};", propertyChangedType);

                    // Repeats of the same property name are ignored until a different one of the
                    // three names below arrives or the previous one led to a logoff or a new
                    // post-connect. The name is stored only after the filter, so other property
                    // names neither act nor reset the check.
                    if (lastSIMPropName.Equals(propertyChangedType))
                    {
                        logger.Log(TraceLevel.Info, mn + "property not changed");
                        return;
                    }

                    // Any other property name returns here, before lastSIMPropName is updated.
                    if (!(("IsCurrent" == propertyChangedType) || ("CurrentIsVerified" == propertyChangedType) || ("OwnNumber" == propertyChangedType)))
                        return;

                    lastSIMPropName = propertyChangedType;
                    if (WLanConnection.IsLoggedIn)
                    {
                        WisprLogoffWhenNeeded(mn);
                        return;
                    }
                    if (!parent.IsSimValid())
                    {
                        logger.Log(TraceLevel.Info, mn + "no action: SIM not valid; WISPr not logged in");
                        return;
                    }
                    logger.Log(TraceLevel.Info, mn + "RunPostConnect called");
                    lastSIMPropName = String.Empty;
                    // This only queues PostConnect. It runs on a pool thread and takes
                    // objectLocker after this handler has released it.
                    RunPostConnect();
                }
            }
            catch (Exception error)
            {
                logger.Log(TraceLevel.Error, error);
            }
        }

        /// <summary>
        /// Queues the work and returns at once, so the constructor and the SIM handler do not block
        /// on the lock or on the waits inside PostConnect. Those waits can last up to 2 seconds per
        /// mobileCore retry loop and up to 20 seconds for routing.
        /// </summary>
        internal override void RunPostConnect()
        {
            ThreadPool.QueueUserWorkItem(notUsed2 =>
            {
                PostConnect();
            });
        }

        /// <summary>
        /// Resets both results to Default so LastResult reflects only this run. Each step returns
        /// early on failure. The finally block always logs and calls ReportingCheck. VPN and apps
        /// start either here, for non-WISPr connections, or inside WISPrPostConnectCarriedOut after
        /// a successful login.
        /// </summary>
        private void PostConnect()
        {
            lock (objectLocker)
            {
                string mn = "RunPostConnect( " + Name + " ): ";

                // If a step fails without setting either result, LastResult stays Default, which
                // ReportingCheck ignores.
                wlanLastResult = WlanSessionResult.Default;
                WispRoaming.LastResult = WlanSessionResult.Default;
                try
                {
                    logger.Log(TraceLevel.Info, mn + "enter; {0}", connection);

                    // LoadProfile
                    if (!LoadProfile())
                    {
                        LoggerProvider.LogStatus("Error: Profile not loaded!!!");
                        return;
                    }
                    LoggerProvider.LogStatus("OK: Profile loaded");
                    // -------------------------------------------------------------------
                    // base.PostConnect
                    if (!PostConnectBase())
                    {
                        return;
                    }


                    // A missing DNS address stops post-connect before any event subscription, so
                    // neither device handler is attached on this path.
                    if (null == IPv4AddressDNS)
                    {
                        LoggerProvider.LogStatus("Error: DNS IPAddress not valid!!!");
                        return;
                    }
                    LoggerProvider.LogStatus("OK: DNS IPAddress is valid");
                    // -------------------------------------------------------------------
                    // Register4EventalvoZoDevAccProv
                    if (!Register4EventalvoZoDevAccProv())
                    {
                        // Returns false when mobileCore does not appear within about 2 seconds or
                        // has no current library name; both cases stop the WISPr step.
                        LoggerProvider.LogStatus("Error: Start listening to events failed!!!");
                        return;
                    }
                    // -------------------------------------------------------------------
                    // Register4EventalvoZoCore
                    if (!Register4EventalvoZoCore())
                    {
                        LoggerProvider.LogStatus("Error: Start listening to events failed!!!");

                        return;
                    }
                    // -------------------------------------------------------------------
                    LoggerProvider.LogStatus("OK: Start listening");
                    // -------------------------------------------------------------------------
                    // WISPr
                    if (WISPrPostConnectCarriedOut())
                    {
                        MsgWisprReady();
                    }
                    else
                    {
                        // Reaching here means WISPrPostConnectCarriedOut returned false, which
                        // happens only for a non-WISPr connection.
                        PostConnectVPN();
                        StartAppsOnConnect();
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions are logged as warnings and not rethrown; the finally block still
                    // reports.
                    logger.Log(TraceLevel.Warning, mn + "exit" + exc);
                }
                finally
                {
                    logger.Log(TraceLevel.Info, mn + "{0}", connection);
                    logger.Log(TraceLevel.Info, mn + "exit; WLanSesResult = {0}", WispRoaming.LastResult);
                    // Runs on every exit path, including the early returns above.
                    ReportingCheck();
                }
            }
        }

        /// <summary>
        /// Called when the mobile core reports a new current library. An empty library name is
        /// ignored; otherwise the device info handler is attached again.
        /// </summary>
        private void OnCurrentLibraryInfoChanged(string libraryName, bool notUsed)
        {
            if (String.IsNullOrEmpty(libraryName))
            {
                return;
            }
            // Unsubscribe before Register4EventalvoZoCore subscribes again, so a library change
            // does not attach OnDeviceInfoChanged twice.
            parent.mobileCore.InfoChangedInDeviceAccess -= OnDeviceInfoChanged;
            Register4EventalvoZoCore();
        }

        /// <summary>
        /// Waits for mobileCore and requires a non-empty CurrentLibraryName. Removing the handler
        /// before adding it keeps exactly one subscription when PostConnect runs more than once.
        /// </summary>
        private bool Register4EventalvoZoDevAccProv()
        {
            string mn = "Register4EventalvoZoDevAccProv(): return => ";
            int count = 0;
            // Polls every 100 ms for at most 20 rounds; example: if mobileCore stays null, the
            // loop ends after about 2 seconds with count 20.
            while ((null == parent.mobileCore) && (count < 20))
            {
                System.Threading.Thread.Sleep(100);
                count++;
            }
            if (null == parent.mobileCore)
            {
                logger.Log(TraceLevel.Info, mn + "false: mobileCore == null");
                return false;
            }
            if (string.IsNullOrEmpty(parent.mobileCore.CurrentLibraryName))
            {
                logger.Log(TraceLevel.Info, mn + "true: mobDevAccProv.CurrentLibrary is null or empty");
                return false;
            }
            parent.mobileCore.CurrentLibraryInfoChanged -= OnCurrentLibraryInfoChanged;
            parent.mobileCore.CurrentLibraryInfoChanged += OnCurrentLibraryInfoChanged;
            logger.Log(TraceLevel.Info, mn + "true: OnCurrentLibraryChanged registered");
            return true;
        }

        // ========================================================================================================================================
        // Register4EventalvoZoCore
        // ========================================================================================================================================
        private bool Register4EventalvoZoCore()
        {

            // Uses the same 2 second wait as Register4EventalvoZoDevAccProv. The count logged on
            // success shows how many 100 ms waits were needed.
            int count = 0;
            while ((null == parent.mobileCore) && (count < 20))
            {
                System.Threading.Thread.Sleep(100);
                count++;
            }

            string mn = "Register4EventalvoZoCore(): return => ";
            if (null == parent.mobileCore)
            {
                logger.Log(TraceLevel.Info, mn + "false: mobileCore == null");
                return false;
            }
            // Removing the handler before adding it makes repeated calls, from PostConnect and
            // from library changes, leave a single subscription.
            parent.mobileCore.InfoChangedInDeviceAccess -= OnDeviceInfoChanged;
            parent.mobileCore.InfoChangedInDeviceAccess += OnDeviceInfoChanged;
            logger.Log(TraceLevel.Info, mn + "true: OnDeviceInfoChanged registered/" + count);
            return true;
        }

        /// <summary>
        /// Returns false only for a non-WISPr connection and true in every WISPr case, including
        /// failures. That keeps PostConnect from starting VPN and apps after a failed WISPr setup.
        /// On a successful login it starts them itself.
        /// </summary>
        private bool WISPrPostConnectCarriedOut()
        {
            lock (objectLocker)
            {
                // -------------------------------
                // Is WISPr Connection ?
                // -------------------------------
                if (!IsWISPr())
                {
                    LoggerProvider.LogStatus("OK: Not WISPr connection");
                    return false;
                }

                // No WLAN connection, or an existing LAN session, skips the login but still counts
                // as handled.
                if (!IsValid4WISPrLogin())
                {
                    return true;
                }


                // -------------------------------
                // Wait until routing is adjusted
                // -------------------------------
                if (!SetWisprRouting(20))
                {
                    // The argument 20 allows up to 20 polls, one second apart, for the routing to
                    // become default.
                    LoggerProvider.LogStatus("Error: Routing adjustment failed!!!");
                    return true;
                }
                LoggerProvider.LogStatus("OK: Routing adjusted!!!");
                // -------------------------------
                // Login to WISPr
                // -------------------------------
                if (!WISPrLogin())
                {
                    // Reports the failure and may disconnect, depending on how the connection was
                    // started.
                    OnWISPrLoginError();
                    return true;
                }

                OnWISPrIsLoggedIn();
                PostConnectVPN();
                StartAppsOnConnect();
                return true;
            }
        }

        /// <summary>
        /// Uses the profile last stored by LoadProfile, so it depends on PostConnect having loaded
        /// it first.
        /// </summary>
        internal void PostConnectVPN()
        {
            StartVpnIfNeeded(WlanProfile);
        }

        /// <summary>
        /// On failure it sets wlanLastResult to WlanProfileNotDetected. That value overrides
        /// WispRoaming in LastResult but falls into ReportingCheck's default branch, so no reason
        /// is set.
        /// </summary>
        private bool LoadProfile()
        {
            string mn = "LoadProfile( " + Name + " ): return => ";
            if (null == WLanConnection)
            {
                logger.Log(TraceLevel.Warning, mn + "WLanConnection == null");
                wlanLastResult = WlanSessionResult.WlanProfileNotDetected;
                return false;
            }
            wlanProfile = WLanConnection.Profile;
            if (null == wlanProfile)
            {
                logger.Log(TraceLevel.Warning, mn + "wlanProfile == null");
                wlanLastResult = WlanSessionResult.WlanProfileNotDetected;
                return false;
            }
            logger.Log(TraceLevel.Info, mn + "success;");
            return true;
        }

        /// <summary>
        /// Not valid without a WLAN connection, or while the parent has a LAN session.
        /// </summary>
        private bool IsValid4WISPrLogin()
        {
            string mn = "IsValid4WISPrLogin( " + Name + " ): return => ";
            if (null == WLanConnection)
            {
                logger.Log(TraceLevel.Info, mn + "no: not valid connection");
                LoggerProvider.LogStatus("OK: Not WLan connection");
                return false;
            }

            if (parent.GetLanSession() != null)
            {
                logger.Log(TraceLevel.Info, mn + "no: LAN connection detected");
                LoggerProvider.LogStatus("OK: LAN connection detected");
                return false;
            }

            logger.Log(TraceLevel.Info, mn + "yes");
            return true;
        }

        private void MsgWisprReady()
        {
        }

        /// <summary>
        /// called when WISPr logon was not successful
        /// </summary>
        private void OnWISPrLoginError()
        {
            // Reporting runs first, before the current reason is read back from the connection.
            ReportingCheck();

            L0DisconnectReason lastDisconnectReason = connection.DisconnectReason;

            // Connections started automatically stay up after a failed login; all others are
            // disconnected with the connection's current reason.
            if (((IWlanConnection)connection).ConnectReason != ConnectReason.automatic)
            {
                parent.InternalDisconnect((IWlanConnection)connection, lastDisconnectReason);
            }
        }

        /// <summary>
        /// Clears WispRoaming.LastResult, loads the authentication info, requires a valid SIM and
        /// passes the WLAN address to WispRoaming before calling parent.WisprLogin. A failed SIM
        /// check sets no result, so LastResult stays Default.
        /// </summary>
        private bool WISPrLogin()
        {
            string mn = "WISPrLogin( " + Name + " ): return => ";
            WispRoaming.LastResult = WlanSessionResult.Default;
            if (null == this)
            {
                WispRoaming.LastResult = WlanSessionResult.DeviceNotDetected;
                logger.Log(TraceLevel.Warning, mn + "this == null");
                return false;
            }
            IL0OpcoWlanWispr wisprData = LoadWisprData(this);
            if (null == wisprData)
            {
                logger.Log(TraceLevel.Warning, mn + "wisprData == null");
                LoggerProvider.LogStatus("Error: WISPr data not loaded!!!");
                return false;
            }

            LoggerProvider.LogStatus("OK: WISPr data loaded");

            if (!parent.IsSimValid())
            {
                logger.Log(TraceLevel.Warning, mn + "SIM not valid");
                return false;
            }

            // Set before the login call; this may be null when the interface has no IPv4 address.
            WispRoaming.WlanIPv4Address = IPv4Address;
            bool bOk = parent.WisprLogin(wisprData);
            if (!bOk)
            {
                logger.Log(TraceLevel.Warning, mn + "WISPrLogin error;");
                LoggerProvider.LogStatus("Error: WISPr => NOT logged in");

                return false;
            }

            LoggerProvider.LogStatus("OK: WISPr => logged in");

            logger.Log(TraceLevel.Info, mn + "success;");
            return true;
        }

        /// <summary>
        /// Requires the profile to implement IWisprWlanConnectionProfile and to carry
        /// AuthenticationInfo. Failures are written to WispRoaming.LastResult, which LastResult
        /// reports because wlanLastResult is Default during PostConnect.
        /// </summary>
        private IL0OpcoWlanWispr LoadWisprData(WlanSession wlanSes)
        {
            string mn = "LoadWisprData( " + Name + " ): return => ";
            var wisprWlanProfile = wlanSes.WlanProfile as IWisprWlanConnectionProfile;
            if (null == wisprWlanProfile)
            {
                logger.Log(TraceLevel.Error, mn + "wisprWlanProfile = null");
                WispRoaming.LastResult = WlanSessionResult.WlanProfileNotDetected;
                return null;
            }
            if (null == wisprWlanProfile.AuthenticationInfo)
            {
                logger.Log(TraceLevel.Error, mn + "AuthenticationInfo = null");
                WispRoaming.LastResult = WlanSessionResult.AuthenticationInfoNotDetected;
                return null;
            }
            logger.Log(TraceLevel.Info, mn + "success");
            return wisprWlanProfile.AuthenticationInfo;
        }

        //**********************************************************************************
        // Set Routing

        private bool SetWisprRouting(int loops)
        {
            // Succeeds at once when the routing is already default. Otherwise it requests new
            // routing and polls IsDefault once per second, up to loops times. Example: with loops
            // 20 and the routing becoming default after 3 polls, it returns true after about 3
            // seconds.
            string mn = "SetWisprRouting( " + Name + " ): return => ";
            if (IsDefault())
            {
                logger.Log(TraceLevel.Info, mn + "IsDefault: success");
                return true;
            }

            if (!SetRouting4WISPr())
            {
                logger.Log(TraceLevel.Warning, mn + "SetRouting4WISPr(): error;");
                wlanLastResult = WlanSessionResult.WISPrRequestUnsuccessful;
                return false;
            }

            int index = 0;
            bool routingIsDefault = IsDefault();
            while ((!routingIsDefault) && (index < loops))
            {
                System.Threading.Thread.Sleep(1000);
                routingIsDefault = IsDefault();
                index++;
            }

            if (!routingIsDefault)
            {
                logger.Log(TraceLevel.Warning, mn + "error; WISPr routing not set!");
                wlanLastResult = WlanSessionResult.WISPrRequestUnsuccessful;
                return false;
            }
            logger.Log(TraceLevel.Info, mn + "success;");
            return true;
        }

        private bool SetRouting4WISPr()
        {
            // The adapter index and the metric 1 are set on the routing table manager before
            // CallService, whose result decides success.
            string mn = "SetRouting4WISPr( " + Name + " ): return => ";
            parent.routingTableManager.WlanAdapterIndex = AdapterIndex;

            parent.routingTableManager.SetWLanMetricToBest(1u);

            bool bOk = parent.routingTableManager.CallService();
            if (!bOk)
            {
                logger.Log(TraceLevel.Error, mn + "error: routingTableManager.CallService()");
                wlanLastResult = WlanSessionResult.WISPrRequestUnsuccessful;
                return false;
            }
            logger.Log(TraceLevel.Info, mn + "success;");
            return true;
        }

        //**********************************************************************************
        // Disconnect
        internal override void Disconnect(L0DisconnectReason reason)
        {
            // Needs a WLAN connection and returns silently without one. It stops the VPN client
            // before asking the parent to disconnect.
            string mn = "Disconnect( " + Name + " ): return => ";

            if (null == WLanConnection)
            {
                logger.Log(TraceLevel.Error, mn + "error: WLanConnection == null");
                return;
            }

            StopVpnClient();

            parent.Disconnect(WLanConnection, reason);
            logger.Log(TraceLevel.Info, mn + "success: WLanConnection.Disconnect called");
        }

        internal override void RunPreDisconnect()
        {
            // The only pre-disconnect step here is the WISPr logoff.
            PreDisconnectWISPr();
        }

        private void PreDisconnectWISPr()
        {
            // Resets wlanLastResult so reporting uses WispRoaming's result. It marks the
            // connection as logged out whether or not the logoff succeeded, and reports only when
            // the logoff failed.
            string mn = "PreDisconnectWISPr( " + Name + " ): return => ";
            wlanLastResult = WlanSessionResult.Default;
            if (!IsWISPr())
            {
                logger.Log(TraceLevel.Info, mn + "success: not WISPr connection");
                return;
            }
            bool isLoggedOff = WisprLogoff();
            if (null != WLanConnection)
            {
                WLanConnection.IsLoggedIn = false;
            }
            if (!isLoggedOff)
            {
                logger.Log(TraceLevel.Info, mn + "error: !isLoggedOff");
                ReportingCheck();
            }
            else
            {
                logger.Log(TraceLevel.Info, "success: WISPr logged off");
            }
        }

        //**********************************************************************************
        // Deinitialize
        internal override void Deinitialize()
        {
            // Logs off and reports only for WISPr connections. It then removes the three handlers
            // attached by the constructor and the two Register methods, clears the caches and
            // finally calls the base deinitialize.
            string mn = "Deinitialize( " + Name + " ): ";
            wlanLastResult = WlanSessionResult.Default;

            if (IsWISPr())
            {
                logger.Log(TraceLevel.Info, mn + "run WisprLogoff()");
                WisprLogoff();
                ReportingCheck();
            }

            // Removing a handler that was never attached leaves a C# event unchanged, so this is
            // fine even if post-connect stopped before subscribing.
            parent.mobileCore.UserProfileSimsPropertyChanged -= OnSimChange;
            parent.mobileCore.InfoChangedInDeviceAccess -= OnDeviceInfoChanged;
            parent.mobileCore.CurrentLibraryInfoChanged -= OnCurrentLibraryInfoChanged;

            Reset();
            base.Deinitialize();
            logger.Log(TraceLevel.Info, mn + "exit;");
        }

        //**********************************************************************************

        private bool IsWISPr()
        {
            // False when there is no WLAN connection or it is not a WISPr connection; every call
            // is logged.
            if (null == WLanConnection || !WLanConnection.IsWisprConnection())
            {
                logger.Log(TraceLevel.Info, "IsWISPr(): return => false");
                return false;
            }
            logger.Log(TraceLevel.Info, "IsWISPr(): return => true");
            return true;
        }

        private bool WisprLogoff()
        {
            // Non-WISPr connections return false. While a LAN session exists it returns true
            // without logging off; otherwise it returns WispRoaming's logoff result.
            if (!IsWISPr())
            {
                return false;
            }

            if (parent.GetLanSession() != null)
            {
                return true;
            }
            return WispRoaming.WisprLogoff();
        }

        // overrides
        protected override bool UpdateGuid()
        {
            // The Guid comes from the wlan manager's current interface rather than from this
            // connection. It fails when the connection, the interface or a non-empty Guid is
            // missing.
            string mn = "UpdateGuid( " + Name + " ): return => ";
            if (null == WLanConnection)
            {

                logger.Log(TraceLevel.Warning, mn + "warning: wlanConnection == null");
                return false;
            }
            IWlanInterface wlanInterface = parent.wlanManager.GetCurrentInterface();
            if (null == wlanInterface)
            {
                logger.Log(TraceLevel.Warning, mn + "warning: wlanInterface == null");
                return false;
            }
            Guid = wlanInterface.UniqueId;
            if (Guid.Equals(System.Guid.Empty))
            {
                logger.Log(TraceLevel.Warning, mn + "warning: guid == Guid.Empty");
                return false;
            }
            logger.Log(TraceLevel.Info, mn + "success: Guid = " + Guid);
            return true;
        }

        #endregion

        /// <summary>
        /// Reading IPv4Address here may trigger the interface scan and cache its result.
        /// </summary>
        public override string ToString()
        {
            var info = new System.Text.StringBuilder(400);
            info.AppendFormat(format: "WLan-Session => {0}", arg0: Name);
            info.AppendFormat(format: "; State:{0}", arg0: State);
            info.AppendFormat(format: "; Routing:{0}", arg0: Routing);
            info.AppendFormat(format: "; AdapterIndex:{0}", arg0: AdapterIndex);
            info.AppendFormat(format: "; IP4Address:{0}", arg0: IPv4Address);

            return info.ToString();
        }
    }
}
