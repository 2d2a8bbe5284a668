/*
 * Runs the Global WiFi (WISPr) login phase for a WLAN session once it has connected, and the
 * logoff before it disconnects. GetInstancePostConnect decides whether a helper is needed and, for
 * Global WiFi sessions, runs PostConnect. PostConnect arms a one-shot disconnect timer and then
 * logs on, making up to three attempts that each poll once a second for a result. The result
 * arrives through the WisprLoggingOnFinished event into gwifiResult; CancelLogIn, on another
 * thread, sets cancelLogIn to stop the polling. Success makes the session active and starts VPN.
 * Failure terminates it with a reason mapped from the last result, and PreDisconnect logs off and
 * disposes the timer.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;

using Galrotro.DataAccessor;

using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ServiceManager
{
    // -------------------------------------------------------------------------
    internal class WlanSessionGlobalWiFi
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.MISALIA, "*Ses GWF*");

        private WlanSession wlanSession;                //wlanSession container
        private SessionManager parent;                  //SessionManater  - parent of WlanSession

        /// <summary>
        /// One-shot timer that disconnects the session when the configured Global WiFi connect
        /// timeout expires; it is created idle and armed only by InitDisconnectTimer.
        /// </summary>
        private Timer tmDisconnect;
        /// <summary>
        /// Set by CancelLogIn and read by both polling loops, which stop at their next condition
        /// check.
        /// </summary>
        private bool cancelLogIn = false;
        private L2GlobalWifiFunctionResult? gwifiResult = null;  //null == not finished
        
        // ---------------------------------------------------------------------
        internal WlanSessionGlobalWiFi(WlanSession session, SessionManager parent)
        {
            // Timer(TimerCallback) starts with infinite due time and period, so nothing fires
            // until InitDisconnectTimer calls Change.
            if (session == null)
            {
                throw new ArgumentNullException("WlanSession");
            }
            if (parent == null)
            {
                throw new ArgumentNullException("SessionManager");
            }

            this.wlanSession = session;
            this.parent = parent;

            tmDisconnect = new Timer(DisconnectGlobalWiFiOnTimeOut);
        }

        // ---------------------------------------------------------------------
        internal static WlanSessionGlobalWiFi GetInstancePostConnect(WlanSession wlanSession, SessionManager parent)
        {
            // Three outcomes. If registration is needed, an instance is returned without running
            // PostConnect. If the session is not Global WiFi, null is returned. Otherwise
            // PostConnect runs synchronously, including any login polling, before the instance is
            // returned.
            if (parent.IsGlobalWiFiRegistationNeeded())
            {
                logger.Log(TraceLevel.Info, "GetInstance(): return => true: RegistationNeeded");

                return new WlanSessionGlobalWiFi(wlanSession, parent);
            }

            if (!wlanSession.IsGlobalWiFi)
            {
                logger.Log(TraceLevel.Info, "GetInstance(): return => false: not GlobalWiFiConnection");

                return null;
            }

            WlanSessionGlobalWiFi result = new WlanSessionGlobalWiFi(wlanSession, parent);
            result.PostConnect();

            return result;
        }

        // ---------------------------------------------------------------------
        private void PostConnect()
        {
            // Sessions whose connect reason is not START_SEARCH_CONNECT are disconnected inside
            // IsGlobalWiFiDisconnectNeeded; sessions that are not the default connection are left
            // connected without logging on.
            if (IsGlobalWiFiDisconnectNeeded())
            {
                logger.Log(TraceLevel.Info, "PostConnect(): return => true: GlobalWiFiDisconnectNeeded");

                return;
            }
            //WlanSession has to be default connection

            if (!wlanSession.IsDefault())
            {
                logger.Log(TraceLevel.Info, "PostConnect(): return => true: not default connection");

                return;
            }
            //Init timer deoending timeout
            InitDisconnectTimer();

            //Call profile logIn if required
            if (!GlobalWiFiLogOn())
            {
                OnLogOnFailed();
                logger.Log(TraceLevel.Info, "PostConnect(): return => true: GlobalWiFiLogOn failed");

                return;
            }
            OnLogOnSuccess();

            logger.Log(TraceLevel.Info, "PostConnect(): return => true: GlobalWiFi connect successful");
        }

        // ---------------------------------------------------------------------
        private void OnLogOnFailed()
        {
            // The state is set to Terminated before disconnecting; the reason comes from the last
            // WISPr result, and a timeout with no result maps to CONNECTFAILED_GWF_UNDEFINED.
            wlanSession.State = SessionState.Terminated;

            L0DisconnectReason reason = GetDisconnectReason(gwifiResult);
            wlanSession.Disconnect(reason);
        }


        // ---------------------------------------------------------------------
        private void OnLogOnSuccess()
        {
            wlanSession.State = SessionState.Active;

            wlanSession.PostConnectVPN();
        }

        // ---------------------------------------------------------------------
        private L0DisconnectReason GetDisconnectReason(L2GlobalWifiFunctionResult? result)
        {
            // Null (no result) maps to UNDEFINED, NO_ACCOUNT to CREDENTIAL_MISSING, and
            // INVALID_CREDENTIALS to CREDENTIAL_WRONG; any other result gives the enum's default
            // value.
            if (!result.HasValue)
            {
                return L0DisconnectReason.CONNECTFAILED_GWF_UNDEFINED;
            }
            if (result == L2GlobalWifiFunctionResult.WISPR_NO_ACCOUNT && result.HasValue)
            {
                return L0DisconnectReason.CONNECTFAILED_GWF_CREDENTIAL_MISSING;
            }
            if (result == L2GlobalWifiFunctionResult.WISPR_INVALID_CREDENTIALS && result.HasValue)
            {
                return L0DisconnectReason.CONNECTFAILED_GWF_CREDENTIAL_WRONG;
            }
            return default(L0DisconnectReason);
        }

        // -------------------------------------------------------------------
        private bool GlobalWiFiLogOn()
        {
            // An already Active session counts as logged on and shows no progress bar.
            if (wlanSession.State == SessionState.Active)
            {
                return true;
            }
            
            wlanSession.State = SessionState.GlobalWiFiLogOn;
            parent.ShowProgressbar(true, Il2SessionManagerChange.STATUS_CHANGE);

            bool result = false;
            // The loop body is empty and the attempt happens in the increment clause. Starting at
            // i=1, attempts run while i is 2, 3 and 4 after incrementing, so at most three
            // attempts of up to 30 one-second polls each (about 90 seconds). The loop stops early
            // on success or cancellation.
            for (int i = 1; (result == false && i < 4 && !cancelLogIn); result = GlobalWiFiLogOn(30), i++) ;

            // The progress bar is hidden with all three outcome flags set, whichever way the
            // attempts ended.
            parent.HideProgressbar(Il2SessionManagerChange.STATUS_SUCCESS | Il2SessionManagerChange.STATUS_FAILED | Il2SessionManagerChange.STATUS_CANCELLED);

            return result;
        }

        // -------------------------------------------------------------------
        private bool GlobalWiFiLogOn(int loops)
        {
            // The handler is subscribed and the result cleared before WisprLogOn, so a fast
            // completion event is not missed and a result from an earlier attempt is not read as
            // this attempt's result.
            parent.GlobalWiFi.WisprLoggingOnFinished += GlobalWiFiFinished;
            gwifiResult = null;
            parent.GlobalWiFi.WisprLogOn(wlanSession.WLanConnection.Name);

            int i;
            // Polls gwifiResult once per second for up to loops iterations, stopping early when a
            // result arrives or cancelLogIn is set.
            for (i = 1; (gwifiResult.HasValue == false && i <= loops && !cancelLogIn); i++)
            {
                Thread.Sleep(1000);
                logger.Log(TraceLevel.Info, "GlobalWiFiLogOn(): loop {0}", i);
            }

            // Unsubscribing after each attempt keeps handlers from stacking across the retries.
            parent.GlobalWiFi.WisprLoggingOnFinished -= GlobalWiFiFinished;

            if (gwifiResult.HasValue == false)
            {
                logger.Log(TraceLevel.Info, "GlobalWiFiLogOn(): return => false; TimeOut exceed");

                return false;
            }

            // Both a fresh logon and an existing one count as success; any other recorded result
            // fails this attempt, and the outer loop may retry.
            if (gwifiResult == L2GlobalWifiFunctionResult.WISPR_LOGON_SUCCEEDED || gwifiResult == L2GlobalWifiFunctionResult.WISPR_ALREADY_LOGGED_ON)
            {
                logger.Log(TraceLevel.Info, "GlobalWiFiLogOn(): return => true; result = {0}", gwifiResult.ToString());

                return true;
            }
            logger.Log(TraceLevel.Info, "GlobalWiFiLogOn(): return => false; result = {0}", gwifiResult.ToString());

            return false;
        }

        #region Cancel LogIn
        // -------------------------------------------------------------------
        internal void CancelLogIn()
        {
            // The cancel flag is set first, then there is an 1100 ms wait, longer than one 1000 ms
            // polling step, before the WISPr logon is cancelled. The session is disconnected with
            // USER_DISCONNECT whether or not a logon was in progress.
            if (wlanSession.State == SessionState.GlobalWiFiLogOn)
            {
                cancelLogIn = true;
                Thread.Sleep(1100);
                parent.GlobalWiFi.CancelWisprLogOn(wlanSession.WLanConnection.Name);
            }
            wlanSession.Disconnect(L0DisconnectReason.USER_DISCONNECT);
        }

        // -------------------------------------------------------------------
        private void GlobalWiFiFinished(L2GlobalWifiFunctionResult result)
        {
            // WISPR_NO_RESPONSE and NONE are ignored, so the polling loop keeps waiting until
            // another result arrives or the attempt times out.
            if (result == L2GlobalWifiFunctionResult.WISPR_NO_RESPONSE || result == L2GlobalWifiFunctionResult.NONE)
            {
                return;
            }
            gwifiResult = result;
            logger.Log(TraceLevel.Info, "GlobalWiFiFinished(): return => result = {0}", gwifiResult.ToString());
        }
        #endregion

        #region Global WiFi Disconnect
        // -------------------------------------------------------------------
        private void InitDisconnectTimer()
        {
            // The setting is in minutes and is converted to milliseconds; for example 5 gives
            // 5*60*1000 = 300000 ms. A period of Timeout.Infinite makes the timer fire once.
            int due = MisaliaSettings.Profile.SwitchingBehaviour.GlobalWiFiConnectTimeout * 60 * 1000;
            tmDisconnect.Change(due, Timeout.Infinite);
            
            logger.Log(TraceLevel.Info, "GlobalWiFiOnTimeOut(): Init! ({0} msec)", due.ToString());
        }

        // -------------------------------------------------------------------
        private void DisconnectGlobalWiFiOnTimeOut(object state)
        {
            // Runs on a timer thread; exceptions are logged rather than left to escape the timer
            // callback.
            try
            {
                logger.Log(TraceLevel.Info, "GlobalWiFiOnTimeOut(): disconnect envoked!");
                wlanSession.Disconnect(L0DisconnectReason.AUTO_DISCONNECT_GWF_TIMEOUT);
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, e);
            }
        }

        // -------------------------------------------------------------------
        private bool IsGlobalWiFiDisconnectNeeded()
        {
            // Returning true means the session has already been disconnected here with
            // USER_DISCONNECT, and PostConnect must stop.
            if (wlanSession.Connection.ConnectReason != ConnectReason.START_SEARCH_CONNECT)
            {
                wlanSession.Disconnect(L0DisconnectReason.USER_DISCONNECT);

                return true;
            }

            return false;
        }

        // -------------------------------------------------------------------
        internal void PreDisconnect()
        {
            // The state moves to GlobalWiFiLogOff, then WisprLogOff is called and there is a
            // one-second wait before the timer is disposed and the state is set to
            // GlobalWiFiLoggedOff.
            wlanSession.State = SessionState.GlobalWiFiLogOff;
            parent.GlobalWiFi.WisprLogOff(wlanSession.WLanConnection.Name);

            Thread.Sleep(1000);

            CleanUpTimer();

            wlanSession.State = SessionState.GlobalWiFiLoggedOff;

            logger.Log(TraceLevel.Info, "PreDisconnectGlobalWiFi(): called;");
        }
        #endregion

        #region CleanUp
        // -------------------------------------------------------------------
        public void Dispose()
        {
            CleanUpTimer();
        }

        // -------------------------------------------------------------------
        private void CleanUpTimer()
        {
            // Called from both PreDisconnect and Dispose; the field is not cleared, so a second
            // call disposes the same timer again.
            if (tmDisconnect != null)
            {
                tmDisconnect.Dispose();
                logger.Log(TraceLevel.Info, "CleanUpTimer(): GlobalWiFiOnTimeOut.Dispose");
            }
        }
        #endregion

        /// <summary>
        /// Identifies the helper by its session name in log output.
        /// </summary>
        public override string ToString()
        {
            return String.Format("WlanSessionGlobalWiFi => {0}", wlanSession.Name);
        }
    }
}
