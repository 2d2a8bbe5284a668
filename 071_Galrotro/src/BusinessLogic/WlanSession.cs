/*
 * Runs the life cycle of one WLAN session, from connect to disconnect. When a connection is up, a
 * background thread first waits for the connection, the adapter, the IPv4 address and DNS. It then
 * either logs on to Global WiFi or sets WISPr routing and logs in, and finally decides whether to
 * start a VPN. Failures are kept in wlanLastResult, alongside the WISPr component's own
 * LastResult. ReportingCheck turns the combined result into a DisconnectReason on the connection.
 * Before a disconnect, RunPreDisconnect logs off Global WiFi or, failing that, WISPr. A static
 * lock keeps post-connect work and SIM-change handling of all sessions from running at the same
 * time.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Diagnostics;
using System.Text;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Contracts;
using LogEngine = Galrotro.LogEngine;
using Galrotro.DataAccessor;
using Galrotro.SettingsManager;
using Ga = Galrotro.Common.GlobalAccess;
using Galrotro.Common;
using System.Threading;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// One instance per WLAN connection. The adapter, interface and address fields are filled by
    /// LoadNetworkAdapterData and read by IP4Address, IsDnsSet and the routing step.
    /// </summary>
    class WlanSession : Session, IWlanSession
    {
        #region Log and Result

        /// <summary>
        /// Shared by every WlanSession; each line is tagged with the same session label.
        /// </summary>
        private static readonly LogEngine.Logger logger =
            LogEngine.LoggerProvider.GetKnownLogger(LogEngine.KnownLoggerType.Web_Session, "*Ses Wlan*");

        #endregion

        /// <summary>
        /// Static, so one lock covers all WlanSession instances. PostConnect holds it through all
        /// of its sleeping waits, which can add up to minutes, and OnSimChange blocks until it is
        /// released.
        /// </summary>
        private static readonly object objectLocker = new object();

        /// <summary>
        /// Reloaded on every LoadNetworkAdapterData call; a null adapter makes that call return
        /// false.
        /// </summary>
        private IL1NetworkAdapter networkAdapter = null;
        /// <summary>
        /// The .NET interface whose Id matches GUID; needed by IP4Address and IsDnsSet, which both
        /// treat null as "not loaded".
        /// </summary>
        private System.Net.NetworkInformation.NetworkInterface networkInterface = null;
        /// <summary>
        /// Cached first IPv4 address; once set, IP4Address returns it without querying the
        /// interface again.
        /// </summary>
        private IPAddress ip4Address = null;
        private IWlanConnectionProfile wlanProfile = null;
        /// <summary>
        /// Most recent SIM property name that OnSimChange acted on; empty means the next relevant
        /// change is always processed.
        /// </summary>
        private string lastSIMPropName = string.Empty;
        /// <summary>
        /// Failure recorded by this session itself. Success means "no local failure", so LastResult
        /// then falls back to WispRoaming.LastResult.
        /// </summary>
        private WlanSessionResult wlanLastResult = WlanSessionResult.Unknown;
        /// <summary>
        /// Used as a loop count of one-second waits in SetWisprRouting, so about 20 seconds.
        /// </summary>
        private const int RETRY_INTERVALL = 20;

        /// <summary>
        /// Final Global WiFi logon result delivered by GlobalWiFiFinished; null means no final
        /// result has arrived for the current attempt.
        /// </summary>
        private L2GlobalWifiFunctionResult? gwifiResult = null;
        /// <summary>
        /// Set by CancelLogIn and checked by both Global WiFi retry loops, which end within about
        /// one second of it being set.
        /// </summary>
        private bool cancelLogIn = false;
        /// <summary>
        /// Global WiFi logon timeout, armed by InitDisconnectTimer and disposed by CleanUpTimer.
        /// </summary>
        private Timer tmDisconnect = null;
        private Timer tmCheckAuthorization = null;
        // Konstruktor
        internal WlanSession(SessionManager parent, string name, IConnection connection)
            : base(parent, Bearer.WLAN, name, connection)
        {
            // Idle time and idle threshold from the settings configure the ThroughputWatcher,
            // which calls OnGotIdle.
            long itmp = Galrotro.SettingsManager.Settings.GetSettings.Intern.WlanIdleTime; // Time
            ulong ivtmp = (ulong)Galrotro.SettingsManager.Settings.GetSettings.Intern.WlanIdleThreshold; // Threshold
            this.ThroughputWatcher = new ThroughputWatcher(connection, new ThroughputWatcher.Action(OnGotIdle), itmp, ivtmp);
            // Subscription to SIM property changes; Deinitialize removes it again.
            MisaliaSettings.Profile.Sims.PropertyChanged += OnSimChange;

            // A System.Threading.Timer created with only a callback does not fire until Change
            // gives it a due time.
            tmDisconnect = new Timer(DisconnectGlobalWiFiOnTimeOut);

            tmCheckAuthorization = new Timer(CheckAuthorization);

            
            // Otherwise post-connect work starts only when RunPostConnect is called later.
            if (this.connection.Status == ConnectionStatus.Connected) // This for adding Session for already connected connection..
            {
                RunPostConnect();
            }

            // ToString reads IP4Address, which may query the interface and cache the address.
            logger.Log(TraceLevel.Info, "WlanSession(): created => " + ToString());
        }

        /// <summary>
        /// Disposes the Global WiFi timeout timer so that DisconnectGlobalWiFiOnTimeOut cannot fire
        /// after the session is removed.
        /// </summary>
        public override void CleanUpSession()
        {
            CleanUpTimer();
            logger.Log(TraceLevel.Info, "WlanSession(): removed => " + ToString());
        }

        #region private Methods

        private void NotifyAboutFailure()
        {
            if (IsWISPr() == false)
            {
                return;
            }
            WlanSessionResult lastResult = this.LastResult;
        }

        /// <summary>
        /// Copies the outcome of LastResult into the connection's DisconnectReason, but only for
        /// WISPr connections. Success and values without a case, such as NotConnected or
        /// NoWlanProfile, leave the reason unchanged. Example: wlanLastResult NoDns gives
        /// WlanNoConfigSettings. Example: wlanLastResult Success with WispRoaming.LastResult
        /// WisprTimeout gives WlanTimeout.
        /// </summary>
        private void ReportingCheck()
        {
            if (IsWISPr() == false)
            {
                return;
            }
            // The "as" cast yields null if the connection is not a WlanConnection, and the method
            // then does nothing.
            IWlanConnection wlan = connection as WlanConnection;
            if (wlan == null)
            {
                return;
            }

            switch (this.LastResult)
            {
                case WlanSessionResult.Success:
                    break;

                case WlanSessionResult.NoDevice:
                    wlan.DisconnectReason = DisconnectReason.WlanNoDevice;
                    break;

                case WlanSessionResult.NoNetworkAdapterData:
                case WlanSessionResult.NoDns:
                    wlan.DisconnectReason = DisconnectReason.WlanNoConfigSettings;
                    break;

                case WlanSessionResult.NoIpAddress:
                    wlan.DisconnectReason = DisconnectReason.WlanNoIpAddress;
                    break;

                case WlanSessionResult.NoSim:
                case WlanSessionResult.NoValidSIM:
                    wlan.DisconnectReason = DisconnectReason.WlanNoSim;
                    break;

                case WlanSessionResult.RoutingError:
                    wlan.DisconnectReason = DisconnectReason.WlanRouting;
                    break;

                case WlanSessionResult.PlugInException:
                    wlan.DisconnectReason = DisconnectReason.WlanPlugin;
                    break;

                case WlanSessionResult.HttpException:
                    wlan.DisconnectReason = DisconnectReason.WlanHttp;
                    break;

                case WlanSessionResult.WisprLoginAborted:
                    wlan.DisconnectReason = DisconnectReason.WlanLoginAborted;
                    break;

                case WlanSessionResult.WisprLoginAccessReject:
                    wlan.DisconnectReason = DisconnectReason.WlanLoginAccessReject;
                    break;

                case WlanSessionResult.WisprMissingInitialEmbeddedXml:
                    wlan.DisconnectReason = DisconnectReason.WlanMissingInitialEmbeddedXml;
                    break;

                case WlanSessionResult.WisprNetworkAdministratorError:
                    wlan.DisconnectReason = DisconnectReason.WlanNetworkAdministratorError;
                    break;

                case WlanSessionResult.WisprResponseXmlNotWellFormed:
                    wlan.DisconnectReason = DisconnectReason.WlanXmlResponseNotWellFormed;
                    break;

                case WlanSessionResult.WisprRadiusServerError:
                    wlan.DisconnectReason = DisconnectReason.WlanRadiusServerError;
                    break;

                case WlanSessionResult.WisprServerInternalError:
                    wlan.DisconnectReason = DisconnectReason.WlanServerInternalError;
                    break;

                case WlanSessionResult.WisprTimeout:
                    wlan.DisconnectReason = DisconnectReason.WlanTimeout;
                    break;


                case WlanSessionResult.SslNoHttps:
                    wlan.DisconnectReason = DisconnectReason.WlanSslNoHttps;
                    break;

                case WlanSessionResult.SslException:
                    wlan.DisconnectReason = DisconnectReason.WlanSslException;
                    break;

                case WlanSessionResult.SslFingerprintNotEqual:
                    wlan.DisconnectReason = DisconnectReason.WlanSslFingerprintNotEqual;
                    break;

                case WlanSessionResult.SslPublicKeyNotEqual:
                    wlan.DisconnectReason = DisconnectReason.WlanSslPublicKeyNotEqual;
                    break;

                // All remaining internal or unclassified results collapse into one general WLAN
                // error.
                case WlanSessionResult.BusinessLogicException:
                case WlanSessionResult.ParameterException:
                case WlanSessionResult.MessageBodyException:
                case WlanSessionResult.NoWisprAlgorithm:
                case WlanSessionResult.NoWisprProfile:
                case WlanSessionResult.Unknown:
                case WlanSessionResult.XmlException:
                    wlan.DisconnectReason = DisconnectReason.WlanGeneralError;
                    break;
            }
        }
        //#####################################################################
        // GlobalWiFi
        private DisconnectReason GetDisconnectReason(L2GlobalWifiFunctionResult? result)
		{
            if (!result.HasValue)
            {
                return DisconnectReason.WlanGlobalWiFi_NoLogOnResult;
            }
            L2GlobalWifiFunctionResult? t1 = result;
            if (t1.GetValueOrDefault() == L2GlobalWifiFunctionResult.Unauthorised && t1.HasValue)
            {
                return DisconnectReason.WlanGlobalWiFi_Unauthorised;
            }
            L2GlobalWifiFunctionResult? t2 = result;
            if (t2.GetValueOrDefault() == L2GlobalWifiFunctionResult.NotRegistered && t2.HasValue)
            {
                return DisconnectReason.WlanGlobalWiFi_NotRegistered;
            }
            return DisconnectReason.None;
        }

        #endregion

        // Events
        private void OnSimChange(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same static lock as PostConnect, so a SIM change is not handled while a post-connect
            // run is in progress in any session.
            lock (objectLocker)
            {
                if (IsWISPr() == false)
                {
                    return;
                }

                logger.Log(TraceLevel.Info, "OnSimChange(1): enter; PropertyName={0};", e.PropertyName);
                // Only the most recent property name is remembered. A repeat of the same name is
                // ignored unless the previous one led to a logoff or a new post-connect, and
                // names that alternate (A, B, A) are each processed.
                if (lastSIMPropName.Equals(e.PropertyName) == true)
                {
                    return;
                }

                // Only these three SIM properties can trigger a logoff or a new post-connect;
                // other names are ignored and are not remembered.
                if (e.PropertyName.Equals("IsCurrent") == true ||
                    e.PropertyName.Equals("CurrentIsVerified") == true ||
                    e.PropertyName.Equals("OwnNumber") == true)
                {
                    lastSIMPropName = e.PropertyName;
                    logger.Log(TraceLevel.Info, "OnSimChange(2): property changed;{0}", lastSIMPropName);

                    // While logged in, a SIM that is still valid needs no action; an invalid one
                    // forces a WISPr logoff.
                    if (((IWlanConnection)connection).IsLoggedIn == true)
                    {
                        if (WispRoaming.IsSimValid() == true)
                        {
                            return;
                        }

                        logger.Log(TraceLevel.Info, "OnSimChange(3): WisprLogoff;");
                        WispRoaming.WisprLogoff();
                        ((IWlanConnection)connection).IsLoggedIn = false;
                        // Cleared after acting, so the same property name can trigger again later.
                        lastSIMPropName = string.Empty;

                        OpenBrowser(); // Open browser to get commercial messages after LogOff.
                        ReportingCheck();
                    }
                    else
                    {
                        // While logged out, only a valid SIM starts a new post-connect attempt.
                        if (WispRoaming.IsSimValid() == false)
                        {
                            return;
                        }
                        logger.Log(TraceLevel.Info, "OnSimChange(4): RunPostConnect;");
                        lastSIMPropName = string.Empty;
                        // This starts a new thread that waits on objectLocker, which is still held
                        // here. The new PostConnect therefore begins only after this handler
                        // returns.
                        RunPostConnect();
                    }
                }
            }
        }

        //##################################################################################

        // WISPr
        internal override void RunPostConnect()
        {
            // A background thread does not keep the process alive, and the caller returns at once.
            var t = new Thread(PostConnect) { IsBackground = true, Name = "SesWlan" };
            t.Start();
        }
        // using another thread to protect UI thread from blocking!
        private void PostConnect()
        {
            // The whole sequence runs under the static lock, so two post-connect runs never
            // overlap, even across sessions.
            lock (objectLocker)
            {
                // Both results are reset so that LastResult and ReportingCheck reflect only this
                // run.
                this.wlanLastResult = WlanSessionResult.Success;
                WispRoaming.LastResult = WlanSessionResult.Success;

                try
                {
                    logger.Log(TraceLevel.Info, "RunPostConnect(1): enter; {0}", connection.ToString());

                    // initializing and checking WlanSession
                    if (LoadProfile() == false)
                    {
                        return;
                    }
                    if (IsEstablished(20) == false)
                    {
                        return;
                    }
                    if (IsNetworkAdapterDataLoaded(30) == false)
                    {
                        return;
                    }
                    // True means the Global WiFi path handled the connection, including any
                    // disconnect and VPN step, so WISPr is not tried.
                    if (GlobalWiFiPostConnectCarriedOut()) 
                    {
                        return;
                    }
                    // True means the connection is WISPr and was handled there.
                    if (WISPrPostConnectCarriedOut()) 
                    {
                        return;
                    }

                    // Reached only by connections that are neither Global WiFi nor WISPr.
                    PostConnectVPN();
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, "RunPostConnect(2): exit => error {0}", ex.ToString());
                }
                finally
                {
                    logger.Log(TraceLevel.Info, "RunPostConnect(3): {0}", connection.ToString());
                    logger.Log(TraceLevel.Info, "RunPostConnect(4): exit; WLanSesResult = {0}", WispRoaming.LastResult.ToString());
                    // Runs after early returns and exceptions too, so the connection's
                    // DisconnectReason is updated on every path.
                    ReportingCheck();
                }
            }
        }
        //##################################################################################

        #region GlobalWiFi

        /// <summary>
        /// Perform global WiFi login if connected to SSID global WiFi 
        /// </summary>
        /// <returns>true if WLAN connected to SSID global WiFi</returns>
        private bool GlobalWiFiPostConnectCarriedOut()
        {
            // Returns false only when the connection is not Global WiFi and no registration is
            // needed, letting PostConnect go on to WISPr. Every other path, success or failure,
            // returns true.
            string src = "GobalWiFiPostConnectCarriedOut(): ";
            if (parent.IsGlobalWiFiRegistationNeeded())
            {
                logger.Log(TraceLevel.Info, src + "return => true: RegistationNeeded");
                return true;
            }

            // True when the connection is not a Global WiFi connection.
            if (!IsGlobalWiFi == true)
            {
                logger.Log(TraceLevel.Info, src + "return => false: not GlobalWiFiConnection");
                return false;
            }

            if (IsGlobalWiFiDisconnectNeeded())
            {
                logger.Log(TraceLevel.Info, src + "return => true: GlobalWiFiDisconnectNeeded");
                return true;
            }

            // A Global WiFi connection that is not the default route stays up but gets no logon
            // and no VPN.
            if (IsDefault() == false)
            {
                logger.Log(TraceLevel.Info, src + "return => true: not default connection");
                return true;
            }

            // Armed before logon so that the retries together are bounded by the configured
            // timeout; when it expires, the connection is disconnected.
            InitDisconnectTimer();
            if( GlobalWiFiLogOn() == false )
            {
                logger.Log(TraceLevel.Info, src + "return => true: GlobalWiFiLogOn failed");
                // State goes back to Initialize before disconnecting with the reason derived from
                // the last attempt's result.
                State = SessionState.Initialize;

                DisconnectReason reason = GetDisconnectReason(gwifiResult);
                Disconnect( reason );
                return true;
            }
            State = SessionState.Active;

            PostConnectVPN();
            logger.Log(TraceLevel.Info, src + "return => true: GlobalWiFi connect successful");
            return true;
        }

        /// <summary>
        /// Disconnect if the connection was not established automatically
        /// </summary>
        /// <returns></returns>
        private bool IsGlobalWiFiDisconnectNeeded()
        {
            // Any connect reason other than Automatic, such as a manual connect, causes an
            // immediate disconnect with UserRequest.
            if (Connection.ConnectReason != Galrotro.Core.Contracts.ConnectReason.Automatic )
            {
                Disconnect(DisconnectReason.UserRequest);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Initialize timer for global WiFi connect
        /// </summary>
        private void InitDisconnectTimer()
        {
            // setting is given in minutes
            int msec = MisaliaSettings.Profile.SwitchingBehaviour.GlobalWiFiConnectTimeout * 60 * 1000;
            // The product is an int, so the setting must stay below 35792 minutes to remain
            // positive. Example: 5 minutes gives 5 × 60 × 1000 = 300000 ms. A period of -1 makes
            // the timer fire once.
            tmDisconnect.Change( msec, -1 );
            logger.Log(TraceLevel.Info, "GlobalWiFiOnTimeOut(): Init! ({0} msec)", msec.ToString());
        }

        /// <summary>
        /// Initialize timer for authorization status checks
        /// </summary>
        private void SetUpAuthorizationTimer()
        {
            // 300000 ms is five minutes; the period of -1 makes the timer fire once.
            int msec = 300000;
            tmCheckAuthorization.Change(msec, -1);
            logger.Log(TraceLevel.Info, "UpAuthorizationTimer(): SetUp! ({0} msec)", msec.ToString());
        }

        /// <summary>
        /// Start global WiFi login process
        /// </summary>
        /// <returns></returns>
        private bool GlobalWiFiLogOn()
        {
            // An already active session counts as logged on, and no new request is sent.
            if( State == SessionState.Active )
                return true;

            State = SessionState.LoggingOn;
            parent.ShowProgressbar( true, Il2SessionManagerChange.LoggingIn );

            bool result = false;
            // At most three attempts (i = 1, 2, 3), each waiting up to 30 seconds. The loop stops
            // on the first success or on cancel, so the worst case is about 90 seconds.
            for( int i = 1; result == false && i < 4 && !cancelLogIn; i++ )
            {
                result = GlobalWiFiLogOn( 30 );
            }
            // The progress bar is hidden whatever the outcome.
            parent.HideProgressbar( Il2SessionManagerChange.Up | Il2SessionManagerChange.KeepSelection );

            return result;
        }

        /// <summary>
        /// Process global WiFi login attempt
        /// </summary>
        /// <param name="loops"></param>
        /// <returns></returns>
        private bool GlobalWiFiLogOn(int loops)
        {
            string src = "GlobalWiFiLogOn(): ";
            // Event for Login Finished
            parent.GlobalWiFi.WisprLoggingOnFinished += GlobalWiFiFinished;
            // Cleared before the request so that a result from an earlier attempt is not taken for
            // this one.
            this.gwifiResult = null;

            // name of WLAN session(profile).
            parent.GlobalWiFi.WisprLogOn(WLanConnection.Name);

            // Wait max 'loops' seconds for login result
            int i;
            // Polls once per second. GlobalWiFiFinished sets gwifiResult from the plugin's
            // callback, which ends the loop early.
            for (i = 1; !this.gwifiResult.HasValue && i <= loops && !cancelLogIn; i++)
            {
                Thread.Sleep(1000);
                logger.Log(TraceLevel.Info, src + "loop {0}", i);
            }

            // Event shutDown
            parent.GlobalWiFi.WisprLoggingOnFinished -= GlobalWiFiFinished;

            // Evaluate result
            if (!this.gwifiResult.HasValue)
            {
                logger.Log(TraceLevel.Info, src + "return => false; TimeOut exceed");
                return false;
            }

            // Both Success and WisprCancelled count as a successful logon. The lifted comparison
            // is false for null, but null has already been handled above.
            if (this.gwifiResult == L2GlobalWifiFunctionResult.Success || 
                this.gwifiResult == L2GlobalWifiFunctionResult.WisprCancelled )
            {
                logger.Log(TraceLevel.Info, src + "return => true; result = {0}", gwifiResult.ToString());
                return true;
            }

            logger.Log(TraceLevel.Info, src + "return => false; result = {0}", gwifiResult.ToString());
            return false;
        }

        private void GlobalWiFiFinished(L2GlobalWifiFunctionResult result)
        {
            // LogonStarted and Unknown are progress notices, not final results. Ignoring them
            // keeps the wait loop running.
            if (result == L2GlobalWifiFunctionResult.LogonStarted || 
                result == L2GlobalWifiFunctionResult.Unknown)
            {
                return;
            }
            this.gwifiResult = result;
            logger.Log(TraceLevel.Info, "GlobalWiFiFinished(): return => result = {0}", gwifiResult.ToString());
        }
        #endregion

        #region WISPr
        /// <summary>
        /// Perform WISPr login if connected to WISPr SSID
        /// </summary>
        /// <returns>true if WLAN connected to SSID with WISPr profile</returns>
        private bool WISPrPostConnectCarriedOut()
        {
            // Returns false only for connections that are not WISPr. Every WISPr connection
            // returns true whether or not login succeeded, so PostConnect ends here.
            if (IsWISPr() == false)
            {
                return false;
            }

            // Already logged in: nothing to do, and no VPN step either.
            if (IsValid4WISPrLogin() == false)
            {
                return true;
            }

            // Login needs this WLAN to be the default route first; on failure, wlanLastResult is
            // RoutingError.
            if (SetWisprRouting(RETRY_INTERVALL) == false)
            {
                return true;
            }

            // On failure, the result is reported and manual connections are disconnected. On
            // success, the logged-in handling runs and the VPN step follows.
            if (WISPrLogin() == false)
            {
                OnWISPrLoginError();
            }
            else
            {
                OnWISPrIsLoggedIn();
                PostConnectVPN();
            }
            return true;
        }

        //##################################################################################

        private void PostConnectVPN()
        {
            string src = "PostConnectVPN(): ";
            logger.Log(TraceLevel.Info, src + "enter =>");

            // Order of checks: an existing VPN, no profile, the profile's AutoVpn flag, then the
            // corporate scenario. Only AutoVpn, or a corporate scenario whose intranet cannot be
            // reached, starts a VPN.
            if (IsVpnSession == true)
            {
                logger.Log(TraceLevel.Info, src + "exit => VPN connection already esteblished");
                return;
            }

            if (WlanProfile == null)
            {
                logger.Log(TraceLevel.Info, src + "exit => WlanProfile == null");
                return;
            }

            if (WlanProfile.AutoVpn == true)
            {
                parent.vpnHandler.ConnectVpn();
                logger.Log(TraceLevel.Info, src + "exit => VPN auto connect");
                return;
            }

            // Check if profile is in corporate scenario
            if (MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint && MisaliaSettings.Profile.ABC.InCorporateScenario)
            {
                // establish VPN connection if intranet is not accessible
                if (!IsIntranetAccessible())
                {
                    parent.vpnHandler.ConnectVpn();
                }
                logger.Log(TraceLevel.Info, src + "exit => VPN auto connect: InCorporateScenario = true");
                return;
            }
            logger.Log(TraceLevel.Info, src + "exit => No VPN auto connect");
            return;
        }

        private bool LoadProfile()
        {
            logger.Log(TraceLevel.Info, "LoadProfile(): enter;");

            // The profile must be a WLAN profile; any other type, or none, ends post-connect with
            // NoWlanProfile.
            wlanProfile = Connection.Profile as IWlanConnectionProfile;
            if (wlanProfile == null)
            {
                logger.Log(TraceLevel.Warning, "LoadProfile(): exit => error;");
                this.wlanLastResult = WlanSessionResult.NoWlanProfile;
                return false;
            }

            logger.Log(TraceLevel.Info, "LoadProfile(): exit => success;");
            return true;
        }

        private bool IsValid4WISPrLogin()
        {
            logger.Log(TraceLevel.Info, "IsValid4WISPrLogin(): enter;");
            try
            {
                // Check if user has already logged in, if yes than login not required.
                WlanConnection wlan = connection as WlanConnection;
                // Login is needed only while the connection is not yet logged in.
                if (wlan.IsLoggedIn)
                {
                    return false;
                }                  
                return true;
            }
            finally
            {
                logger.Log(TraceLevel.Info, "IsValid4WISPrLogin(): exit;");
            }
        }
        
        /// <summary>
        /// ReportingCheck runs first so that the DisconnectReason read next already carries the
        /// mapped WISPr failure.
        /// </summary>
        private void OnWISPrLoginError()
        {
            ReportingCheck();

            // if ConnectReason is Auto then we we just established Connection with fallback mechanism,
            // do not disconnect if WISPr login could not be established successfully
            object reason = connection.DisconnectReason;
            // Automatic connections stay up after a failed login; other connections are
            // disconnected through the parent with that reason.
            if (((IWlanConnection)connection).ConnectReason != ConnectReason.Automatic)
            {
                parent.Disconnect((IWlanConnection)connection, reason);
            }
        }

        private bool WISPrLogin()
        {
            logger.Log(TraceLevel.Info, "WISPrLogin(): enter;");
            // WispRoaming records its own LastResult, which LastResult returns while
            // wlanLastResult is still Success.
            bool isOk = WispRoaming.WisprLogin(this);
            if (isOk == false)
            {
                logger.Log(TraceLevel.Warning, "WISPrLogin(): exit => error;");
                return false;
            }
            logger.Log(TraceLevel.Info, "WISPrLogin(): exit => success;");
            return true;
        }

        /// <summary>
        /// Set WISPr routing
        /// </summary>
        /// <returns>true if routing is set</returns>
        private bool SetWisprRouting(int loops)
        {
            logger.Log(TraceLevel.Info, "SetWisprRouting(): enter;");
            if (IsDefault() == true)
            {
                logger.Log(TraceLevel.Info, "SetWisprRouting(): exit => success;");
                return true;
            }

            if (SetRouting4WISPr() == false)
            {
                logger.Log(TraceLevel.Info, "SetWisprRouting(): exit => error;");
                this.wlanLastResult = WlanSessionResult.RoutingError;
                return false;
            }
            int i = 0;
            bool success = IsDefault();
            for (; success == false && i < loops; success = IsDefault(), i++)
            {
                logger.Log(TraceLevel.Info, "SetWisprRouting(): routing not set! {0}", i);
                Thread.Sleep(1000);
            }
            if (success == false)
            {
                logger.Log(TraceLevel.Warning, "SetWisprRouting(): exit => error; WISPr routing not set!");
                this.wlanLastResult = WlanSessionResult.RoutingError;
                return false;
            }
            logger.Log(TraceLevel.Info, "SetWisprRouting(): exit => success;");
            return true;
        }

        /// <summary>
        /// Set WISPr routing
        /// </summary>
        /// <returns>true if routing is set</returns>
        private bool SetRouting4WISPr()
        {
            logger.Log(TraceLevel.Info, "SetRouting4WISPr(): enter;");

            // The routing service needs the adapter index from LoadNetworkAdapterData. Metric 1
            // makes this adapter the preferred route, and CallService applies the change.
            parent.routingTableManager.WlanAdapterIndex = this.AdapterIndex;
            parent.routingTableManager.SetWLanMetricToBest(1u);

            bool success = parent.routingTableManager.CallService();
            if (success == false)
            {
                logger.Log(TraceLevel.Error, "SetRouting4WISPr(): exit => error; routingTableManager.CallService()");
                this.wlanLastResult = WlanSessionResult.RoutingError;
                return false;
            }
            logger.Log(TraceLevel.Info, "SetRouting4WISPr(): exit => success;");
            return true;
        }

        /// <summary>
        /// Check if connection is in state Connected. If connection is not in state Connected wait until timeout.
        /// </summary>
        /// <param name="loops">Timeout in sec.</param>
        /// <returns>true: if connected</returns>
        private bool IsEstablished(int loops)
        {
            // Example: with loops = 20 there is an immediate check, then up to 19 one-second
            // sleeps with rechecks, so about 19 seconds before NotConnected is recorded.
            logger.Log(TraceLevel.Info, "IsEstablished(): enter;");

            int i = 1;
            ConnectionStatus status = connection.Status;
            for (; status != ConnectionStatus.Connected && i < loops; i++)
            {
                logger.Log(TraceLevel.Info, "IsEstablished(): not established! {0}", i);
                Thread.Sleep(1000);
                status = connection.Status;
            }

            if (status != ConnectionStatus.Connected)
            {
                logger.Log(TraceLevel.Warning, "IsEstablished(): exit => error; ConnectionStatus = {0}", status);
                this.wlanLastResult = WlanSessionResult.NotConnected;
                return false;
            }

            // Whenever the state is not already Initialize, it is reset and the parent is told the
            // connection was added. A run from OnSimChange after an Active session therefore
            // notifies the parent again.
            if (State != SessionState.Initialize)
            {
                State = SessionState.Initialize;
                parent.ConnectionAdded(Connection);
            }

            logger.Log(TraceLevel.Info, "IsEstablished(): exit => success; ConnectionStatus = {0}", status);
            return true;
        }

        /// <summary>
        /// Three stages, each with its own budget of loops retries: the adapter (1 s sleeps), then
        /// IPv4 (0.5 s), then DNS (1 s). The else-if chain records only the first stage that fails.
        /// The disconnect always uses WlanNoNetworkAdapterData, while wlanLastResult keeps the
        /// specific cause for ReportingCheck.
        /// </summary>
        private bool IsNetworkAdapterDataLoaded(int loops)
        {
            const string src = "IsNetworkAdapterDataLoaded(): ";

            logger.Log(TraceLevel.Info, src + "enter;");

            int i = 1;
            bool isOk = LoadNetworkAdapterData();
            for ( ; isOk == false && i < loops; isOk = LoadNetworkAdapterData(), i++)
            {
                logger.Log(TraceLevel.Info, src + "not loaded! {0}", i);
                Thread.Sleep(1000);
            }

            if (isOk == false)
            {
                this.wlanLastResult = WlanSessionResult.NoNetworkAdapterData;
            }
            else if (IsIp4AddressLoaded(loops) == false)
            {
                this.wlanLastResult = WlanSessionResult.NoIpAddress;
            }
            else if (IsDNSLoaded(loops) == false)
            {
                this.wlanLastResult = WlanSessionResult.NoDns;
            }

            // Relies on PostConnect having set wlanLastResult to Success before this runs.
            if (this.wlanLastResult != WlanSessionResult.Success)
            {
                logger.Log(TraceLevel.Error, src + "exit => error; {0};", wlanLastResult.ToString());

                Disconnect(DisconnectReason.WlanNoNetworkAdapterData);

                return false;
            }
            logger.Log(TraceLevel.Info, src + "exit => success; " + ToString());
            return true;
        }

        private bool IsIp4AddressLoaded(int loops)
        {
            logger.Log(TraceLevel.Info, "IsIp4AddressLoaded(): enter;");

            int i = 1;
            // The getter caches the first IPv4 address it finds, so once found it is not re-read.
            bool isOk = IP4Address != null;
            for( ; isOk == false && i < loops; i++)
            {
                logger.Log(TraceLevel.Info, "IsIp4AddressLoaded(): not loaded! {0}", i);
                Thread.Sleep(500);
                // Reloading refreshes networkInterface, which the getter needs before an address
                // can be found.
                LoadNetworkAdapterData();
                isOk = IP4Address != null;
            }
            if (isOk == true)
            {
                logger.Log(TraceLevel.Info, "IsIp4AddressLoaded(): exit => success; {0}", IP4Address.ToString());
            }
            else
            {
                logger.Log(TraceLevel.Warning, "IsIp4AddressLoaded(): exit => error: no IP4Address !!!");
            }
            return isOk;
        }

        private bool IsDNSLoaded(int loops)
        {
            const string src = "IsDNSLoaded(): ";
            logger.Log(TraceLevel.Info, src + "enter;");

            int i = 1;
            bool isOk = IsDnsSet();
            for (; isOk == false && i < loops; i++)
            {
                logger.Log(TraceLevel.Info, src + "not loaded! {0}", i);
                Thread.Sleep(1000);
                // Reloading replaces networkInterface so that new DNS settings become visible.
                LoadNetworkAdapterData();
                isOk = IsDnsSet();
            }
            if (isOk == true)
            {
                logger.Log(TraceLevel.Info, src + "exit => success;");
            }
            else
            {
                logger.Log(TraceLevel.Warning, src + "exit => error: no DNS address !!!");
            }
            return isOk;
        }
        #endregion

        /// <summary>
        /// Global WiFi logoff is tried first; WISPr logoff runs only when the connection is not
        /// Global WiFi.
        /// </summary>
        internal override void RunPreDisconnect()
        {
            // If Global WiFi Logoff was ok, we can skip WISPr Logoff
            if (PreDisconnectGlobalWiFi() == false)
            {
                PreDisconnectWISPr();
            }
        }

        //##################################################################################
        // GlobalWiFi
        private bool PreDisconnectGlobalWiFi()
        {
            string src = "PreDisconnectGlobalWiFi(): ";
            if (WLanConnection.IsGlobalWiFiConnection( ) == false)
            {
                logger.Log(TraceLevel.Info, src + "return => false; no Global WiFi");
                return false;
            }
            // State moves LogOff, then LoggedOff around the logoff request and a one-second pause.
            State = SessionState.LogOff;
            parent.GlobalWiFi.WisprLogOff(WLanConnection.Name);

            // Just a little wait before disconnect...
            Thread.Sleep(1000);
            // Disposing the timeout timer keeps it from disconnecting again after logoff.
            CleanUpTimer();
            logger.Log(TraceLevel.Info, src + "return => true;");
            State = SessionState.LoggedOff;
            return true;
        }

        /// Disconnect connection when global WiFi login timer expires 
        private void DisconnectGlobalWiFiOnTimeOut(object state)
        {
            logger.Log( TraceLevel.Info, "GlobalWiFiOnTimeOut(): disconnect envoked!" );
            Disconnect( DisconnectReason.WlanGlobalWiFi_Timeout );
        }

        private void CleanUpTimer()
        {
            if (tmDisconnect != null) 
            {
                tmDisconnect.Dispose();
                logger.Log(TraceLevel.Info, "GlobalWiFiOnTimeOut(): Dispose");
            }
        }

        private void CheckAuthorization(object state)
        {
        }

        /// <summary>
        /// Send logoff request to the portal
        /// </summary>
        /// <returns></returns>
        private bool PreDisconnectWISPr()
        {
            string src = "PreDisconnectWISPr(): ";
            // Reset so that LastResult reflects only the WISPr logoff result.
            wlanLastResult = WlanSessionResult.Success;

            if (IsWISPr() == false)
            {
                logger.Log(TraceLevel.Info, src + "return => no WISPr");
                return false;
            }

            logger.Log(TraceLevel.Info, src + "run WisprLogoff();");
            bool isOk = WispRoaming.WisprLogoff();

            // Marked logged out even when the logoff request fails.
            WLanConnection.IsLoggedIn = false;

            if (isOk == false)
            {
                logger.Log(TraceLevel.Info, src + "return => error on LogOff");
                ReportingCheck();
                // Returns true for every WISPr connection, after reporting on failure; false only
                // when the connection is not WISPr.
                return true;
            }
            logger.Log(TraceLevel.Info, src + "return => success;");
            return true;
        }

        /// <summary>
        /// For WISPr connections, logs off, opens the browser and reports. For every connection,
        /// the SIM change subscription is removed so this session no longer reacts to SIM events.
        /// </summary>
        internal override void Deinitialize()
        {
            logger.Log(TraceLevel.Info, "Deinitialize(): enter;");
            wlanLastResult = WlanSessionResult.Success;

            if (IsWISPr() == true)
            {
                logger.Log(TraceLevel.Info, "Deinitialize(): run WisprLogoff()");
                WispRoaming.WisprLogoff();
                
                OpenBrowser(); // Open browser to get commercial messages after LogOff.
                ReportingCheck();
            }

            MisaliaSettings.Profile.Sims.PropertyChanged -= OnSimChange;
            logger.Log(TraceLevel.Info, "Deinitialize(): exit;");
        }

        //##################################################################################
        // Implementation

        private bool IsWISPr()
        {
            // WISPr requires a non-null WLAN connection that reports itself as WISPr; the cast is
            // reached only after the bearer check.
            if (connection == null)
            {
                return false;
            }

            if (connection.Type != Bearer.WLAN)
            {
                return false;
            }

            if (((IWlanConnection)connection).IsWISPrConnection() == false)
            {
                return false;
            }
            return true;
        }

        //##################################################################################

        private bool LoadNetworkAdapterData()
        {
            // The current WLAN interface's unique id selects the adapter from device access.
            IWlanInterface wlanInterface = parent.wlanManager.GetCurrentInterface();
            networkAdapter = parent.wlanDeviceAccess.GetAdapter( wlanInterface.UniqueId );
            if (networkAdapter == null)
            {
                logger.Log(TraceLevel.Warning, "LoadNetworkAdapter: wrong adapter");
                return false;
            }

            // Every reload resets both initial and current counters to the adapter's present
            // counts.
            this.InitialReceivedBytes = (uint)networkAdapter.ReceivedBytes;
            this.InitialSentBytes = (uint)networkAdapter.SentBytes;

            this.CurrentReceivedBytes = this.InitialReceivedBytes;
            this.CurrentSentBytes = this.InitialSentBytes;

            this.AdapterIndex = (uint)networkAdapter.Index;
            this.GUID = networkAdapter.UniqueId;

            if (LoadNetworkInterface() == false)
            {
                return false;
            }

            // An adapter index of 0 counts as not loaded, even when the interface was found.
            return (this.AdapterIndex != 0);
        }

        /// <summary>
        /// Finds the .NET interface whose Id, parsed as a GUID, equals GUID. The Guid constructor
        /// throws FormatException for an Id that is not a GUID. Inside the post-connect sequence,
        /// that exception reaches PostConnect's catch.
        /// </summary>
        private bool LoadNetworkInterface()
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
            if (networkInterfaces == null)
            {
                return false;
            }
            for (int i = 0; i < networkInterfaces.Length; i++)
            {
                Guid guid = new Guid(networkInterfaces[i].Id);
                if (guid.Equals(this.GUID) == true)
                {
                    networkInterface = networkInterfaces[i];
                    return true;
                }
            }
            return false;
        }

        //##################################################################################
        // Properties

        public uint InitialReceivedBytes { get; internal set; }

        public uint InitialSentBytes { get; internal set; }

        public System.DateTime LastTrafficUpdate { get; internal set; }

        /// <summary>
        /// Set equal to the initial counts by LoadNetworkAdapterData.
        /// </summary>
        public uint CurrentReceivedBytes { get; internal set; }

        public uint CurrentSentBytes { get; internal set; }

        public Guid GUID { get; internal set; }

        internal IWlanConnectionProfile WlanProfile
        {
            get { return wlanProfile; }
        }
       
        /// <summary>
        /// Written by LoadNetworkAdapterData and passed to the routing table manager by
        /// SetRouting4WISPr.
        /// </summary>
        internal override uint AdapterIndex { get; set; }

        /// <summary>
        /// Returns the cached address if there is one. With no interface loaded, the base class
        /// value is returned and nothing is cached. Otherwise the first InterNetwork unicast
        /// address is cached and returned, or null if the interface has none.
        /// </summary>
        internal override IPAddress IP4Address
        {
            get
            {
                if (ip4Address != null)
                {
                    return ip4Address;
                }

                if (networkInterface == null)
                {
                    return base.IP4Address;
                }

                foreach (UnicastIPAddressInformation unicastInfo in networkInterface.GetIPProperties().UnicastAddresses)
                {
                    if (unicastInfo.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ip4Address = unicastInfo.Address;
                        break;
                    }
                }
                return ip4Address;
            }
        }

        /// <summary>
        /// A local failure takes precedence over the WISPr result. Example: wlanLastResult
        /// RoutingError is returned even if WispRoaming reports Success; with wlanLastResult
        /// Success, WispRoaming.LastResult is returned.
        /// </summary>
        private WlanSessionResult LastResult
        {
            get
            {
                if (wlanLastResult != WlanSessionResult.Success)
                {
                    return wlanLastResult;
                }
                return WispRoaming.LastResult;
            }
        }

        private WlanConnection wlanConnection; //cached value
        /// <summary>
        /// Caches a successful cast. If Connection is not a WlanConnection, every access retries
        /// the cast, logs an error and returns null.
        /// </summary>
        private WlanConnection WLanConnection
        {
            get
            {
                if (wlanConnection != null)
                {
                    return wlanConnection;
                }
                wlanConnection = Connection as WlanConnection;
                if (wlanConnection == null)
                {
                    logger.Log(TraceLevel.Error, "connection has a wrong type");
                }
                return wlanConnection;
            }
        }

        internal bool IsGlobalWiFi
        {
            get { return WLanConnection.IsGlobalWiFiConnection(); }
        }

        internal override void Disconnect(DisconnectReason reason)
        {
            // Without a WlanConnection the request is logged and dropped.
            if (WLanConnection == null)
            {
                logger.Log(TraceLevel.Error, "Disconnect(): return => error: WLanConnection == null");
                return;
            }
            WLanConnection.Disconnect(reason);

            logger.Log(TraceLevel.Info, "Disconnect(): return => success: WLanConnection.Disconnect called");
        }

        internal void CancelLogIn()
        {
            // Only during logon is the flag set and the plugin cancelled. The 1.1-second pause
            // lets both retry loops, which sleep one second at a time, notice the flag first. The
            // disconnect follows in every state.
            if (State == SessionState.LoggingOn)
            {
                cancelLogIn = true;

                // Allow GlobalWiFi plugin to finish with no error.
                Thread.Sleep(1100);
                parent.GlobalWiFi.CancelWisprLogOn(WLanConnection.Name);
            }
            Disconnect(DisconnectReason.UserRequest);
        }

        private bool IsDnsSet()
        {
            // DNS counts as set when the loaded interface lists at least one DNS server address.
            if (networkInterface == null)
            {
                return false;
            }
            if (networkInterface.GetIPProperties().DnsAddresses.Count > 0)
            {
                return true;
            }
            return false;
        }

        //##################################################################################
        // Diag

        public override string ToString()
        {
            // Used in log lines. It reads IP4Address, which may look up and cache the address as a
            // side effect.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("WLan-Session => {0}", Name);
            sb.AppendFormat("; State:{0}", State);
            sb.AppendFormat("; Routing:{0}", Routing);
            sb.AppendFormat("; AdapterIndex:{0}", AdapterIndex);
            sb.AppendFormat("; IP4Address:{0}", IP4Address);
            sb.AppendFormat("; CurrentSentBytes:{0}", CurrentSentBytes);
            sb.AppendFormat("; CurrentReceivedBytes:{0}", CurrentReceivedBytes);
            sb.AppendFormat("; LastTrafficUpdate:{0}", LastTrafficUpdate);
            sb.AppendFormat("; InitialSentBytes:{0}", InitialSentBytes);
            sb.AppendFormat("; InitialReceivedBytes:{0}", InitialReceivedBytes);
            return sb.ToString();
        }
    }
}
