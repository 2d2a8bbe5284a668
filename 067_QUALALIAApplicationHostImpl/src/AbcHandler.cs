/*
 * Bridges the core's ABC decision requests and notifications to the user interface. Each core
 * event is posted through the synchronization provider, and its synchronous counterpart then runs
 * under lockerObj. A decision request refreshes service states and hands the action id to the
 * core. It then reads prompt data for the connections involved and either shows a dialog or
 * decides directly. A decision is closed through PostPrompt or ResetAfterError: both report to the
 * core, count the action id down and clear the cached prompt data. Notifications only read prompt
 * data to pick a progress bar, and the two DataForPrompt fields carry data between the reading,
 * prompting and progress-bar steps.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Globalization;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;


namespace QUALALIA.ApplicationHost.Impl
{
    internal class AbcHandler
    {
        /// <summary>
        /// Guards uiDataConnect and uiDataDisconnect. Both synchronous handlers lock it, and Reset
        /// takes it again while they hold it, which works because C# monitors are reentrant on the
        /// same thread.
        /// </summary>
        private readonly object lockerObj;
        /// <summary>
        /// Core-side handler obtained from CoreInstanceProvider. It receives every decision,
        /// answers IsOutdatedAction, and keeps the action-id bookkeeping that SetupCurrentActionId
        /// and CountDownActionIds act on.
        /// </summary>
        private readonly IL2AbcHandler abcHandlerInCore;
        private readonly UserInterface userdialogs;
        private readonly ServiceManager serviceManager;
        private readonly IUiSynchronizationProvider synchProvider;

        /// <summary>
        /// Static, so all instances write to the same AbcHandling logger.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.AbcHandling, "ABC Hdl");

        /// <summary>
        /// Prompt data for the connection to be established. ReadData4UI fills it, the dialogs and
        /// ShowProgressBarConnect read it, and Reset sets it back to null after each decision or
        /// notification.
        /// </summary>
        private DataForPrompt uiDataConnect;
        /// <summary>
        /// Prompt data for the connection to be broken, with the same lifecycle as uiDataConnect;
        /// the disconnect dialog and ShowProgressBarDisconnect read it.
        /// </summary>
        private DataForPrompt uiDataDisconnect;

        private bool isStandardView;
        /// <summary>
        /// Consulted only by HandleConnect. When false, a ManualMode connect is confirmed without a
        /// dialog. When true, a ManualMode connect falls to the final branch and is declined.
        /// </summary>
        internal bool IsStandardView
            {
            get { return isStandardView; }
            set
                {
                isStandardView = value;
                logger.Log(TraceLevel.Verbose, "IsStandardView Set value = {0}", isStandardView.ToString());
                }
            }

        /// <summary>
        /// Throws ArgumentNullException for any missing dependency. The core events are subscribed
        /// as the last step, so every field is assigned before a callback can run.
        /// </summary>
        internal AbcHandler(ServiceManager serviceManager, UserInterface userdialogs, IUiSynchronizationProvider synchProvider)
        {
            if (serviceManager == null) { throw new ArgumentNullException("serviceManager"); }
            if (userdialogs == null) { throw new ArgumentNullException("userdialogs"); }
            if (synchProvider == null) { throw new ArgumentNullException("synchProvider"); }

            lockerObj = new object();
            uiDataConnect = null;
            uiDataDisconnect = null;

            isStandardView = true;

            ICoreInstanceProvider coreInstancePr = CoreInstanceProvider.Instance;
            abcHandlerInCore = coreInstancePr.GetInstanceOf<IL2AbcHandler>();

            // Assingning references to UI Classes
            this.serviceManager = serviceManager;
            this.userdialogs = userdialogs;
            this.synchProvider = synchProvider;

            // Register the callbacks from the library
            abcHandlerInCore.AbcDecisionRequest += new Action<IL2AbcDecisionRequestInfo>(OnAbcDecisionRequest);
            abcHandlerInCore.AbcNotification += new Action<IL2AbcNotificationInfo>(OnAbcNotification);
        }

        // EventHandling
        private void OnAbcDecisionRequest(IL2AbcDecisionRequestInfo e)
        {
            try
            {
                if (e == null)
                {
                    logger.Log(TraceLevel.Warning, "OnAbcDecisionRequest(): rerturn => e=null");
                    return;
                }

                // The posted callback ignores its state argument and takes the request from the
                // closure.
                SendOrPostCallback methodBody = delegate(object param0)
                {
                    logger.Log(TraceLevel.Verbose, "OnAbcDecisionRequest(): rerturn => methodBody = delegate;");
                    this.OnAbcDecisionRequestSynchronous(e);
                };

                logger.Log(TraceLevel.Verbose, "OnAbcDecisionRequest(): rerturn => call: this.synchProvider.Post");
                this.synchProvider.Post(methodBody, false);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Same marshalling as OnAbcDecisionRequest, for notifications: null is logged and dropped,
        /// and posting failures are logged.
        /// </summary>
        private void OnAbcNotification(IL2AbcNotificationInfo e)
        {
            try
            {
                if (e == null)
                {
                    logger.Log(TraceLevel.Warning, "OnAbcNotification: e=null");
                    return;
                }

                SendOrPostCallback methodBody = delegate(object param0)
                {
                    logger.Log(TraceLevel.Verbose, "OnAbcNotification: {0}", e);
                    this.OnAbcNotificationSynchronous(e);
                };

                this.synchProvider.Post(methodBody, false);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// For Established or Switched, disconnect data is read on a best-effort basis while
        /// connect data is required, and ShowProgressBarGenerally chooses the bar. For Broken or
        /// Left, the broken connection must be a WLAN or WWAN whose service is Connected. Any
        /// exception declines action id -1 through ResetAfterError.
        /// </summary>
        private void OnAbcNotificationSynchronous(IL2AbcNotificationInfo e)
        {
            lock (lockerObj)
            {
                // ProgressBar
                try
                {
                    if (e.Type == L2AbcNotificationType.Established || e.Type == L2AbcNotificationType.Switched)
                    {
                        // The result is ignored, so a missing or invalid broken connection still
                        // lets a connect bar appear.
                        this.ReadData4UI(e.FirstBeingBroken, "disconnect", ref this.uiDataDisconnect);

                        if (!this.ReadData4UI(e.FirstBeingEstablished, "connect", ref this.uiDataConnect))
                        {
                            logger.Log(TraceLevel.Warning, "OnAbcNotificationSynchronous ReadData4UI = false!; {0}", e);
                            return;
                        }

                        this.ShowProgressBarGenerally();
                        this.Reset();
                    }

                    if (e.Type == L2AbcNotificationType.Broken || e.Type == L2AbcNotificationType.Left)
                    {
                        // Passes -1 rather than a request id, so a failed check declines action -1
                        // in the core.
                        if (!this.ReadData4UI_WithCheck(-1, e.FirstBeingBroken, State.Connected, "disconnect", ref this.uiDataDisconnect))
                        {
                            logger.Log(TraceLevel.Warning, "OnAbcNotificationSynchronous ReadData4UI = false!; {0}", e);
                            return;
                        }

                        this.ShowProgressBarDisconnect();
                        this.Reset();
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "OnAbcNotificationSynchronous Exception");
                    this.ResetAfterError(-1);
                }
            }
        }

        /// <summary>
        /// A mismatch between the request's mode and the core's current mode is only logged.
        /// SetUp4HandleABC runs before any branch, so states are refreshed and the core has e.Id
        /// before a decision path reads CurrentActionId. Types other than the four handled are
        /// ignored.
        /// </summary>
        private void OnAbcDecisionRequestSynchronous(IL2AbcDecisionRequestInfo e)
        {
            lock (this.lockerObj)
            {
                try
                {
                    SwitchingBehaviourMode mode = e.Mode;
                    if (this.abcHandlerInCore.AbcSwitchingMode != mode)
                        logger.Log(TraceLevel.Error, "BL.AbcSwitchingMode = {0}; e.Mode = {1}", this.abcHandlerInCore.AbcSwitchingMode, mode);

                    this.SetUp4HandleABC(e.Id);

                    if (!this.CheckSwitchingMode(mode)) return;

                    if (e.Type == L2AbcNotificationType.Established) { this.HandleConnect(e); }
                    else if (e.Type == L2AbcNotificationType.Broken) { this.HandleDisconnect(e); }
                    else if (e.Type == L2AbcNotificationType.Switched || e.Type == L2AbcNotificationType.Left) { this.HandleSwitch(e); }
                }
                catch (Exception ex)
                {
                    logger.Log(TraceLevel.Error, ex, "OnAbcDecisionRequestSynchronous()");
                }
            }
        }

        // Decide
        private void SetUp4HandleABC(int actionId)
        {
            // Refreshes service states first, so the state checks in ReadData4UI_WithCheck compare
            // current values.
            this.serviceManager.RefreshStates();
            this.abcHandlerInCore.SetupCurrentActionId(actionId);
            this.Reset();
        }

        private void Reset()
        {
            lock (this.lockerObj)
            {
                this.uiDataConnect = null;
                this.uiDataDisconnect = null;
            }
        }

        /// <summary>
        /// Declines the action when the core is now in AutoMode but the request came in another
        /// non-None mode. Example: core AutoMode with a ManualMode request returns false after
        /// ResetAfterError; core AutoMode with a None request returns true.
        /// </summary>
        private bool CheckSwitchingMode(SwitchingBehaviourMode mode)
        {
            if (this.abcHandlerInCore.AbcSwitchingMode == SwitchingBehaviourMode.AutoMode && mode != SwitchingBehaviourMode.None)
            {
                logger.Log(TraceLevel.Warning, "HandleABC() : SwitchingMode changed to Auto");
                this.ResetAfterError(this.abcHandlerInCore.CurrentActionId);
                return false;
            }
            else
            {
                return true;
            }
        }

        // Handle different actions - IL2AbcDecisionRequestInfo interface
        private void HandleConnect(IL2AbcDecisionRequestInfo e)
        {
            string networkToConnect;
            Action<bool, bool> action;
            try
            {
                // Requires a WLAN or WWAN target whose service is Disconnected. On failure the
                // check has already declined e.Id, so a plain return is enough.
                if (!this.ReadData4UI_WithCheck(e.Id, e.FirstToBeEstablished, State.Disconnected, "connect", ref this.uiDataConnect))
                    return;

                logger.Log(TraceLevel.Info, "HandleConnect() IsStandardView = {0}", this.IsStandardView.ToString());

                // ManualMode outside the standard view picks a network name without prompting. The
                // fallback order is prompt data, then connection name, then service network. An
                // empty result is rejected; otherwise the connect is confirmed.
                if (e.Mode == SwitchingBehaviourMode.ManualMode && !this.IsStandardView)
                {
                    networkToConnect = this.uiDataConnect.Network;
                    if (string.IsNullOrEmpty(networkToConnect))
                    {
                        if (!string.IsNullOrEmpty(e.FirstToBeEstablished.Name))
                        {
                            networkToConnect = e.FirstToBeEstablished.Name;
                        }
                        else
                        {
                            // Service cannot be null here, because ReadData4UI returned false for
                            // a null Service.
                            networkToConnect = this.uiDataConnect.Service.Network;
                        }
                    }

                    // Than there is nothing to connect to
                    if (string.IsNullOrEmpty(networkToConnect))
                        this.ResetAfterError(e.Id);
                    else
                        this.PostPrompt(true, false, e.Id, this.ShowProgressBarConnect);
                }
                else if (e.Mode == SwitchingBehaviourMode.None)
                {
                    // Declines an outdated action before any dialog is shown.
                    if (!this.PrePrompt()) return;

                    // The dialog calls back later. The user's answer and suspend flag are then
                    // reported against e.Id and, when the core sends a response, the connect bar
                    // is shown.
                    action = delegate(bool confirmed, bool suspend)
                    {
                        this.PostPrompt(confirmed, suspend, e.Id, this.ShowProgressBarConnect);
                    };

                    this.userdialogs.WantsConnect(this.uiDataConnect.Service, this.uiDataConnect.Network, action);
                }
                else
                {
                    // Reached for AutoMode, and for ManualMode while IsStandardView is true; both
                    // are declined.
                    this.ResetAfterError(e.Id);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "HandleConnect()");
                this.ResetAfterError(e.Id);
            }
        }

        /// <summary>
        /// In AutoMode it returns after the checks without deciding or counting down. In ManualMode
        /// it confirms with no hard close. In None it asks a blocking dialog whose return value
        /// confirms and whose out flag requests a hard close. Unlike HandleConnect, the decision is
        /// sent under CurrentActionId rather than e.Id.
        /// </summary>
        private void HandleDisconnect(IL2AbcDecisionRequestInfo e)
        {
            try
            {
                if (!this.ReadData4UI_WithCheck(e.Id, e.FirstToBeBroken, State.Connected, "disconnect", ref this.uiDataDisconnect))
                    return;

                if (e.Mode == SwitchingBehaviourMode.AutoMode) return;

                bool hardCloseConnection = false;
                bool confirmed = true;

                if (e.Mode == SwitchingBehaviourMode.None)
                {
                    if (!this.PrePrompt()) return;

                    // WantsDisconnect returns synchronously, unlike the connect and switch
                    // dialogs, which take callbacks.
                    confirmed = this.userdialogs.WantsDisconnect(this.uiDataDisconnect.BearerString, out hardCloseConnection);
                }

                this.PostPrompt(confirmed, hardCloseConnection, this.abcHandlerInCore.CurrentActionId, this.ShowProgressBarDisconnect);
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "HandleDisconnect()");
                this.ResetAfterError(this.abcHandlerInCore.CurrentActionId);
            }
        }

        /// <summary>
        /// Only None mode prompts. In other modes the data is read and validated, but no decision
        /// is sent from here.
        /// </summary>
        private void HandleSwitch(IL2AbcDecisionRequestInfo e)
        {
            string to;
            Action<bool, bool> um;
            try
            {
                if (!this.ReadData4UI4Switch(e)) return;

                if (e.Mode == SwitchingBehaviourMode.None)
                {
                    if (!this.PrePrompt()) return;

                    // Dialog target label, for example bearer "WLAN" and network "Home" give "WLAN
                    // Home".
                    to = this.uiDataConnect.BearerString + " " + this.uiDataConnect.Network;

                    um = delegate(bool confirmed, bool suspend)
                    {
                        this.PostPrompt(confirmed, suspend, this.abcHandlerInCore.CurrentActionId, this.ShowProgressBarSwitch);
                    };

                    this.userdialogs.SwitchConnectionDialog(to, e.Reason, true, um);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "HandleSwitch()");
                this.ResetAfterError(this.abcHandlerInCore.CurrentActionId);
            }
        }

        /// <summary>
        /// Run just before a dialog. When the core reports the current action as outdated, it
        /// declines that action and returns false, so the caller shows no dialog.
        /// </summary>
        private bool PrePrompt()
        {
            logger.Log(TraceLevel.Info, "PrePrompt(): SwitchingBehaviourMode = {0}", this.abcHandlerInCore.AbcSwitchingMode);

            if (this.abcHandlerInCore.IsOutdatedAction(this.abcHandlerInCore.CurrentActionId))
            {
                this.ResetAfterError(this.abcHandlerInCore.CurrentActionId);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Signature shared by the ShowProgressBar* methods so PostPrompt can take whichever bar
        /// fits the action.
        /// </summary>
        private delegate bool ShowProgressBar();

        /// <summary>
        /// The bar is shown only when the core reports that a response was sent. showBar must run
        /// before Reset, because the bar methods read the prompt data that Reset clears.
        /// </summary>
        private void PostPrompt(bool confirmed, bool suspend, int actionId, ShowProgressBar showBar)
        {
            bool sendResponse = this.abcHandlerInCore.DecideAboutOldAbcAction(confirmed, suspend, actionId);
            if (sendResponse) showBar();

            this.abcHandlerInCore.CountDownActionIds(actionId);
            this.Reset();
        }

        // Used to create dataOutput -> DataForPrompt 
        private bool ReadData4UI(IL2Connection firstCon, string logAction, ref DataForPrompt prepareUiData)
        {
            // Cleared first, so a failed read leaves the field null rather than holding data from
            // an earlier action.
            prepareUiData = null;
            if (firstCon == null || !firstCon.IsValidObject)
            {
                logger.Log(TraceLevel.Warning, "ReadData4UI(1): No or invalid list to " + logAction);
                return false;
            }

            // The DataForPrompt constructor throws ArgumentException for unsupported module types;
            // the callers' try blocks catch it.
            prepareUiData = new DataForPrompt(firstCon, this.serviceManager);

            logger.Log(TraceLevel.Info, "ReadData4UI(2): To " + logAction + "; Bearer: " + prepareUiData.BearerString + "; Net: " + prepareUiData.Network);

            // Service is null when the service manager has no service for the module type or the
            // service is not a RadioService.
            if (prepareUiData.Service == null)
            {
                logger.Log(TraceLevel.Warning, "ReadData4UI(3): no service to " + logAction + ": " + firstCon.ModuleType);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Applies three checks: the data can be read, the bearer is WLAN or WWAN, and the service
        /// is in requiredState. Any failure declines actionID through ResetAfterError, so callers
        /// only need to return.
        /// </summary>
        private bool ReadData4UI_WithCheck(int actionID, IL2Connection firstCon, State requiredState, string logText, ref DataForPrompt prepareUiData)
        {
            if (!this.ReadData4UI(firstCon, logText, ref prepareUiData))
            {
                this.ResetAfterError(actionID);
                return false;
            }

            bool isValidConnectObj = (firstCon is IL2WlanConnection) || (firstCon is IL2WwanConnection);

            if (!isValidConnectObj)
            {
                logger.Log(TraceLevel.Error, "ReadData4UI_WithCheck(1): Can't " + logText + " Bearer is Lan or Unknown");
                this.ResetAfterError(actionID);
                return false;
            }

            if (prepareUiData.Service.State != requiredState)
            {
                logger.Log(TraceLevel.Warning, "ReadData4UI_WithCheck(2): ABC requires " + logText + " for service in state {0}", prepareUiData.Service.State);
                this.ResetAfterError(actionID);
                return false;
            }

            return true;
        }

        /// <summary>
        /// With nothing valid to break, this is checked as a plain connect. Otherwise the switch is
        /// rejected when either side is not in its expected state.
        /// </summary>
        private bool ReadData4UI4Switch(IL2AbcDecisionRequestInfo e)
        {
            // A failed disconnect read also nulls uiDataDisconnect and selects the plain-connect
            // path.
            bool noDisconnect = !ReadData4UI(e.FirstToBeBroken, "disconnect", ref this.uiDataDisconnect);

            if (noDisconnect)
            {
                return ReadData4UI_WithCheck(e.Id, e.FirstToBeEstablished, State.Disconnected, "connect", ref this.uiDataConnect);
            }

            if (!ReadData4UI(e.FirstToBeEstablished, "connect", ref this.uiDataConnect))
            {
                this.ResetAfterError(e.Id);
                return false;
            }

            // Passes only when the target service is Disconnected and the current one is
            // Connected. Unlike the plain-connect path, no WLAN or WWAN type check is applied
            // here.
            if (uiDataConnect.Service.State != State.Disconnected || uiDataDisconnect.Service.State != State.Connected)
            {
                logger.Log(TraceLevel.Warning, "ABC requires switch for services in state {0} {1}", uiDataConnect.Service.State, uiDataDisconnect.Service.State);
                this.ResetAfterError(e.Id);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same sequence as PostPrompt but always declining (confirmed and suspend false) and
        /// showing no progress bar.
        /// </summary>
        private void ResetAfterError(int actionId)
        {
            logger.Log(TraceLevel.Info, "ResetAfterError(): " + actionId.ToString(CultureInfo.CurrentCulture));

            this.abcHandlerInCore.DecideAboutOldAbcAction(false, false, actionId);
            this.abcHandlerInCore.CountDownActionIds(actionId);
            this.Reset();
        }

        // Show first progressbars

        private bool ShowProgressBarConnect()
        {
            // Returns false only when there is no data or service, so ShowProgressBarGenerally can
            // try the next bar. It returns true even when nothing is shown, for example for an
            // already connected service or a non-WLAN service.
            if (!IsDataValid4ProgressBar(this.uiDataConnect)) return false;

            // Remove ProgressBarObserver
            if (this.serviceManager.Progressbar.ProgressObserver != null)
                this.serviceManager.Progressbar.ProgressObserver = null;

            // Show progress bar only if we the current state is not in connected state.
            if (this.uiDataConnect.Service.State != State.Connected)
            {
                // "con.ConnectCallPending" is used, because only after these you modify some data
                this.uiDataConnect.Service.ConnectCallPending = true;
                // The service is marked Connecting in both its connection data and LastState
                // before the bar appears; only WLAN services get a bar.
                this.uiDataConnect.Service.Data.ConnectionState = State.Connecting;
                this.uiDataConnect.Service.LastState = State.Connecting;

                if (this.uiDataConnect.Service.ServiceType == ServiceType.Wlan)
                {
                    logger.Log(TraceLevel.Info, "ShowProgressBarConnect(WLAN)");
                    this.serviceManager.Progressbar.ShowProgressbar(ProgressbarType.WlanConnection,
                        ServiceType.Wlan, this.uiDataConnect.Service.Network);
                }
            }

            return true;
        }

        private bool ShowProgressBarDisconnect()
        {
            // Mirrors ShowProgressBarConnect for the service being broken, marking it
            // Disconnecting. The bar type is the same for every service type.
            if (!IsDataValid4ProgressBar(this.uiDataDisconnect)) return false;

            // Remove ProgressBarObserver
            if (this.serviceManager.Progressbar.ProgressObserver != null)
                this.serviceManager.Progressbar.ProgressObserver = null;

            if (this.uiDataDisconnect.Service.State != State.Disconnected)
            {
                logger.Log(TraceLevel.Info, "ShowProgressBarDisconnect()");

                // "con.DisconnectCallPending" is used, because only after d that you modify some data
                this.uiDataDisconnect.Service.DisconnectCallPending = true;
                this.uiDataDisconnect.Service.Data.ConnectionState = State.Disconnecting;
                this.uiDataDisconnect.Service.LastState = State.Disconnecting;

                this.serviceManager.Progressbar.ShowProgressbar(ProgressbarType.TerminateServicePriorToWlanConnection,
                    this.uiDataDisconnect.Service.ServiceType, this.uiDataDisconnect.Service.Network);
            }

            return true;
        }

        private bool ShowProgressBarSwitch()
        {
            // Needs both data sets. A mobile target shows the connect bar; otherwise the bar for
            // the service being left is shown.
            if (!IsDataValid4ProgressBar(this.uiDataConnect)) return false;
            if (!IsDataValid4ProgressBar(this.uiDataDisconnect)) return false;

            if (this.uiDataConnect.Service.ServiceType == ServiceType.Mobile || this.uiDataDisconnect == null)
            {
                return ShowProgressBarConnect();
            }
            else
            {
                return ShowProgressBarDisconnect();
            }
        }

        private static bool IsDataValid4ProgressBar(DataForPrompt uiData)
        {
            return (uiData != null && uiData.Service != null);
        }

        /// <summary>
        /// Tries switch, then connect, then disconnect, and the first with valid data wins.
        /// Example: with only connect data, the switch attempt returns false and the connect bar is
        /// used.
        /// </summary>
        private bool ShowProgressBarGenerally()
        {
            if (ShowProgressBarSwitch()) return true;
            if (ShowProgressBarConnect()) return true;
            if (ShowProgressBarDisconnect()) return true;

            return false;
        }
    }
}
