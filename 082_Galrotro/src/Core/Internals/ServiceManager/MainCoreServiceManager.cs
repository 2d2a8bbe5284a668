using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Internals.WwanManager;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
using IConnection = Galrotro.Core.Interfaces.IConnection;
using ILanManager = Galrotro.Core.Interfaces.ILanManager;
using IWlanConnection = Galrotro.Core.Interfaces.IWlanConnection;
using IWlanManager = Galrotro.Core.Interfaces.IWlanManager;
using IWwanConnection = Galrotro.Core.Interfaces.IWwanConnection;
using LanManagerChange = Galrotro.Core.Interfaces.LanManagerChange;

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// run active connection process
    /// </summary>
    internal class CoreWlanService
    {
        /// <summary>
        /// Only link back to the owning manager; every call below goes through its wlan manager and
        /// session manager.
        /// </summary>
        private readonly MainCoreServiceManager parent;

        /// <summary>
        /// Connects to wlan connection
        /// </summary>
        /// <param name="connectionName">ConnectionName to use</param>
        internal void ConnectToWlanConnection(string connectionName)
        {
            // The cast yields null when the named connection is not a wlan connection, and that
            // null is passed on to the session manager unchecked.
            var wlanConnection = parent.wlanManager.GetConnection(connectionName) as IWlanConnection;

            // A call from here is always marked as a user request, unlike calls coming from the
            // switching logic.
            this.ConnectWlanConnection(wlanConnection, ConnectReason.ByUser);
        }

        /// <summary>
        /// Disconnects from the current Wlan-Connection
        /// </summary>
        internal void DisconnectFromCurrentWlanConnection()
        {
            // The current connection may be a non-wlan one or none at all; in both cases null
            // reaches the session manager.
            var wlanConnection = parent.wlanManager.CurrentConnection as IWlanConnection;

            this.DisconnectWlanConnection(wlanConnection, L0DisconnectReason.User);
        }

        /// <summary>
        /// Connects the wlan connection.
        /// </summary>
        /// <param name="wlanConnection">The wlan connection.</param>
        /// <param name="reason">The reason.</param>
        internal void ConnectWlanConnection(IWlanConnection wlanConnection, ConnectReason reason)
        {
            // Both user and automatic connects meet here, so the session manager sees every wlan
            // connect with its reason.
            parent.SessionManager.Connect(wlanConnection, reason);
        }

        /// <summary>
        /// Disconnects the wlan connection.
        /// </summary>
        /// <param name="wlanConnection">The wlan connection.</param>
        /// <param name="reason">The reason.</param>
        internal void DisconnectWlanConnection(IWlanConnection wlanConnection, L0DisconnectReason reason)
        {
            parent.SessionManager.Disconnect(wlanConnection, reason);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreWlanService"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        internal CoreWlanService(MainCoreServiceManager parent)
        {
            // Built in the manager's constructor with "this", so parent is never null there; the
            // check guards other callers.
            if (parent == null) throw new ArgumentNullException("parent");

            this.parent = parent;
        }
    }

    /// <summary>
    /// class to manager the black box or the main core process
    /// </summary>
    internal class MainCoreServiceManager : IL2AbcHandler, IL2WlanService, IL2CoreLogic
    {
        #region private fields

        private readonly CoreWlanService wlanService;

        private readonly AlwaysBestConnected alwaysBestConnected;

        private readonly SessionManager sessionManager;

        private IL0DelegateHandler delegateHandler;

        private IMobileCore mobileCore;

        internal IWlanManager wlanManager;

        private WwanManager.WwanManager wwanManager;

        private readonly List<Int32> actionIds;

        #endregion private fields

        /// <summary>
        /// Initializes a new instance of the <see cref="MainCoreServiceManager" /> class.
        /// </summary>
        internal MainCoreServiceManager()
        {
            // One shared switching object; every instance of this manager subscribes to the same
            // events on it.
            this.alwaysBestConnected = AlwaysBestConnected.GetObject();
            this.sessionManager = new SessionManager();
            // Set for real only in LinkToObjects; wlan calls made before linking dereference null.
            this.wlanManager = null;

            this.wlanService = new CoreWlanService(this);
            this.actionIds = new List<int>();
            // -1 means no action id has been set up yet.
            this.CurrentActionId = -1;

            // The subscriptions below wire switching and sessions both ways, so each sees changes
            // made by the other; they are never removed here.
            this.alwaysBestConnected.AbcConnect += this.OnAbcConnect;
            this.alwaysBestConnected.AbcDisconnect += this.OnAbcDisconnect;
            this.alwaysBestConnected.SelectedConnectionUpdated +=
                this.sessionManager.SelectedConnectionUpdated;
            this.alwaysBestConnected.SwitchingModeChanged +=
                this.sessionManager.UpdateSwitchingMode;
            this.alwaysBestConnected.AbcSpecialQosHandlingChanged +=
                this.sessionManager.UpdateSpecialQosHandling;

            this.sessionManager.SessionManagerChanged +=
                this.alwaysBestConnected.HandleSessionManagerChanged;
        }

        #region Logger

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Master, "MASTER");

        #endregion

        internal SessionManager SessionManager
        {
            get
            {
                return this.sessionManager;
            }
        }

        #region Contructurs

        /// <summary>
        /// Links this instance to the objects it works with.
        /// </summary>
        /// <param name="delegateHandler">The delegate handler.</param>
        /// <param name="ipHelperApi">The ip helper API.</param>
        /// <param name="communicator">The communicator.</param>
        /// <param name="globalSettings">The global settings.</param>
        /// <param name="wlanDeviceAccess">The wlan device access.</param>
        /// <param name="wlanManager">The wlan manager.</param>
        /// <param name="vpnHandler"></param>
        /// <param name="lanManager">The lan manager.</param>
        /// <param name="wwanManager">The wwan manager.</param>
        /// <param name="mobileCore">The mobile core.</param>
        /// <param name="ipConnection"></param>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler,
            IWin32IphlpapiDll ipHelperApi, IL0ProcessToServiceCommunicator communicator,
            IL0GlobalSettings globalSettings, IL1WlanDeviceAccess wlanDeviceAccess, IWlanManager wlanManager,
            IVpnHandlerEx vpnHandler, ILanManager lanManager, IWwanManager wwanManager, IMobileCore mobileCore,
            IIpConnection ipConnection)
        {
            // Only these three are checked; the other dependencies are passed on as given.
            if (wlanManager == null) throw new ArgumentNullException("wlanManager");
            if (delegateHandler == null) throw new ArgumentNullException("delegateHandler");
            if (mobileCore == null) throw new ArgumentNullException("mobileCore");

            this.wlanManager = wlanManager;
            this.delegateHandler = delegateHandler;
            this.mobileCore = mobileCore;
            // Subscribed after storing the fields because the handler reads mobileCore and
            // delegateHandler.
            this.mobileCore.CurrentDeviceChanged += this.OnCurrentDeviceChanged;

            // Sessions are linked before switching, which receives the session manager as one of
            // its links.
            this.sessionManager.LinkToObjects(delegateHandler, ipHelperApi, communicator,
                globalSettings, wlanDeviceAccess, wlanManager, this.alwaysBestConnected, vpnHandler,
                lanManager, mobileCore);
            this.alwaysBestConnected.LinkToObjects(delegateHandler, this.sessionManager, lanManager,
                wlanManager, wwanManager, mobileCore, ipConnection);
            // The cast yields null for any other IWwanManager, and the wwan connect, disconnect
            // and ask-for-allow members then throw.
            this.wwanManager = wwanManager as WwanManager.WwanManager;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="notActive">if set to <c>true</c> [not active].</param>
        internal void Initialize(bool notActive)
        {
            // Start order is sessions then switching; Deinitialize runs the reverse order.
            this.sessionManager.Initialize(notActive);
            this.alwaysBestConnected.Initialize(notActive);
        }

        internal void SetIsResume()
        {
            this.alwaysBestConnected.SetIsResume();
        }

        /// <summary>
        /// Deinitializes this instance.
        /// </summary>
        internal void Deinitialize()
        {
            // Switching is stopped first so it issues no connects to a session manager that is
            // shutting down.
            this.alwaysBestConnected.Deinitialize();
            this.sessionManager.Deinitialize();
        }

        /// <summary>
        /// Handles the Lan manager changed1.
        /// </summary>
        /// <param name="change">The change.</param>
        internal void HandleLanManagerChanged1(LanManagerChange change)
        {
            // The same change goes to switching here and to sessions in HandleLanManagerChanged2;
            // the caller picks the order by which one it calls first.
            this.alwaysBestConnected.HandleLanManagerChanged(change);
        }

        /// <summary>
        /// Handles the Lan manager changed2.
        /// </summary>
        /// <param name="change">The change.</param>
        internal void HandleLanManagerChanged2(LanManagerChange change)
        {
            this.sessionManager.HandleLanManagerChanged(change);
        }

        /// <summary>
        /// Handles the network adapters changed.
        /// </summary>
        /// <param name="change">The change.</param>
        internal void HandleNetworkAdaptersChanged(L1WlanDeviceAccessChange change)
        {
            this.sessionManager.HandleNetworkAdaptersChanged(change);
        }

        /// <summary>
        /// Handles the wlan manager changed1.
        /// </summary>
        /// <param name="change">The change.</param>
        internal void HandleWlanManagerChanged1(L2WlanManagerChange change)
        {
            // As with lan, the "1" variant feeds switching and the "2" variant feeds sessions.
            this.alwaysBestConnected.HandleWlanManagerChanged(change);
        }

        /// <summary>
        /// Handles the wlan manager changed2.
        /// </summary>
        /// <param name="change">The change.</param>
        internal void HandleWlanManagerChanged2(L2WlanManagerChange change)
        {
            this.sessionManager.HandleWlanManagerChanged(change);
        }

        #region Important methods for WWan

        /// <summary>
        /// Action connection for MDC was added
        /// </summary>
        /// <param name="wwanConnection">The WWan connection.</param>
        internal void WwanConnectionAdded(IWwanConnection wwanConnection)
        {
            this.sessionManager.WwanConnectionAdded(wwanConnection);
        }

        /// <summary>
        /// Action connection for MDC was removed
        /// </summary>
        /// <param name="wwanConnection">The WWan connection.</param>
        internal void WwanConnectionRemoved(IWwanConnection wwanConnection)
        {
            this.sessionManager.WwanConnectionRemoved(wwanConnection);
        }

        /// <summary>
        /// Action connection for MDC was updated
        /// </summary>
        /// <param name="wwanConnection">The WWan connection.</param>
        internal void WwanConnectionUpdated(IWwanConnection wwanConnection)
        {
            this.sessionManager.WwanConnectionUpdated(wwanConnection);
        }

        /// <summary>
        /// Action connection for MDC is in connecting process
        /// </summary>
        /// <param name="wwanConnection">The WWan connection.</param>
        /// <param name="requestedExternally">if set to <c>true</c> [requested externally].</param>
        internal void WwanActionConnecting1(IWwanConnection wwanConnection, bool requestedExternally)
        {
            this.sessionManager.WwanConnectionEstablishing(wwanConnection, requestedExternally);
        }

        /// <summary>
        /// Action connection for MDC is in disconnecting process
        /// </summary>
        /// <param name="wwanConnection">The WWan connection.</param>
        /// <param name="requestedExternally">if set to <c>true</c> [requested externally].</param>
        internal void WwanActionDisconnecting1(IWwanConnection wwanConnection, bool requestedExternally)
        {
            this.sessionManager.WwanConnectionBreaking(wwanConnection, requestedExternally);
        }

        /// <summary>
        /// Action connection for MDC has established a connection
        /// </summary>
        /// <param name="wwanConnection">The WWan connection.</param>
        internal void WwanConnectionEstablished(IWwanConnection wwanConnection)
        {
            this.sessionManager.WwanConnectionEstablished(wwanConnection);
        }

        /// <summary>
        /// Udpate timer for WWan connections
        /// </summary>
        /// <param name="connectionAdded">if set to <c>true</c> [connection added].</param>
        internal void WwanConnectionsUpdate(bool connectionAdded)
        {
            this.alwaysBestConnected.WwanConnectionsUpdate(connectionAdded);
        }

        /// <summary>
        /// Roaming update.
        /// </summary>
        /// <param name="currentRoaming">if set to <c>true</c> [current roaming].</param>
        internal void RoamingUpdate(bool currentRoaming)
        {
            this.alwaysBestConnected.RoamingUpdate(currentRoaming);
        }

        /// <summary>
        /// Forces the update of the WWan connections.
        /// </summary>
        public void ForceWwanConnections()
        {
            // The field is readonly and set in the constructor, so this check never returns early
            // after construction.
            if (this.alwaysBestConnected == null) { return; }
            this.alwaysBestConnected.Init4WwanConnectionsUpdate();
        }

        #endregion Important methods for WWan

        #endregion

        #region IL2AbcHandler

        #region Properties

        /// <summary>
        /// Gets the current (requested) Abc ActionId.
        /// </summary>
        /// <value>The current Abc ActionId.</value>
        public Int32 CurrentActionId { get; private set; }

        /// <summary>
        /// Gets the Abc switching mode.
        /// </summary>
        /// <value>The Abc switching mode.</value>
        public SwitchingBehaviourMode AbcSwitchingMode
        {
            get
            {
                return this.alwaysBestConnected.SwitchingMode;
            }
        }

        /// <summary>
        /// Gets  true if the device has antenna always best connected.
        /// </summary>
        /// <value><c>true</c> if this instance has abc; otherwise, <c>false</c>.</value>
        public Boolean HasAbc
        {
            get
            {
                return this.alwaysBestConnected.HasAbc;
            }
        }

        /// <summary>
        ///  Gets a value indicating whether this instance is abc full mode.
        /// </summary>
        /// <value><c>true</c> if this instance is abc full mode; otherwise, <c>false</c>.</value>
        public Boolean IsAbcFullMode
        {
            get
            {
                return this.alwaysBestConnected.IsAbcFullMode;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has a special mode change.
        /// </summary>
        /// <value><c>true</c> if this instance has special mode change; otherwise, <c>false</c>.</value>
        public Boolean HasSpecialModeChange
        {
            get
            {
                return this.alwaysBestConnected.HasSpecialModeChange;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [Abc suspend mode].
        /// </summary>
        /// <value><c>true</c> if [Abc suspend mode]; otherwise, <c>false</c>.</value>
        public Boolean AbcSuspendMode
        {
            get
            {
                return this.alwaysBestConnected.SuspendMode;
            }
            set
            {
                this.alwaysBestConnected.SuspendMode = value;
            }
        }

        /// <summary>
        /// Gets the on button Abc switching mode.
        /// </summary>
        /// <value>The on button Abc switching mode.</value>
        public SwitchingBehaviourMode OnButtonAbcSwitchingMode
        {
            get
            {
                return this.alwaysBestConnected.OnButtonSwitchingMode;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is in corporate scenario.
        /// </summary>
        /// <value><c>true</c> if this instance is in corporate scenario; otherwise, <c>false</c>.</value>
        public Boolean InCorporateScenario
        {
            get
            {
                return this.alwaysBestConnected.InCorporateScenario;
            }
            set
            {
                this.alwaysBestConnected.InCorporateScenario = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has corporate anchorpoint.
        /// </summary>
        /// <value><c>true</c> if this instance has corporate anchorpoint; otherwise, <c>false</c>.</value>
        public Boolean HasCorporateAnchorpoint
        {
            get
            {
                return this.alwaysBestConnected.HasCorporateAnchorpoint;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ask before switching ABC behaviour].
        /// </summary>
        /// <value><c>true</c> if [ask before switching ABC behaviour]; otherwise, <c>false</c>.</value>
        public bool AskBeforeSwitchingAbcBehaviour
        {
            get
            {
                return this.alwaysBestConnected.AskBeforeSwitchingAbcBehaviour;
            }
            set
            {
                this.alwaysBestConnected.AskBeforeSwitchingAbcBehaviour = value;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the Abc manager requests a decision about a ABC switch.
        /// </summary>
        public event Action<IL2AbcDecisionRequestInfo> AbcDecisionRequest
        {
            add
            {
                this.alwaysBestConnected.DecisionRequest += value;
            }
            remove
            {
                this.alwaysBestConnected.DecisionRequest -= value;
            }
        }

        /// <summary>
        /// Occurs when an Abc-Notification is available.
        /// </summary>
        public event Action<IL2AbcNotificationInfo> AbcNotification
        {
            add
            {
                this.alwaysBestConnected.Notification += value;
            }
            remove
            {
                this.alwaysBestConnected.Notification -= value;
            }
        }

        /// <summary>
        /// Occurs when [Abc suspend mode changed].
        /// </summary>
        public event Action AbcSuspendModeChanged
        {
            add
            {
                this.alwaysBestConnected.SuspendModeChanged += value;
            }
            remove
            {
                this.alwaysBestConnected.SuspendModeChanged -= value;
            }
        }

        /// <summary>
        /// Occurs when [Abc method set].
        /// </summary>
        public event Action AbcMethodSet
        {
            add
            {
                this.alwaysBestConnected.AbcMethodSet += value;
            }
            remove
            {
                this.alwaysBestConnected.AbcMethodSet -= value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Determines whether the specified action id is an outdated action.
        /// </summary>
        /// <param name="actionId">The action id.</param>
        /// <returns><c>true</c> if the specified action id is an outdated action; otherwise, <c>false</c>.</returns>
        public Boolean IsOutdatedAction(Int32 actionId)
        {
            return this.alwaysBestConnected.IsOutdatedAction(actionId);
        }

        /// <summary>
        /// Decides the about an old action.
        /// </summary>
        /// <param name="actionConfirmed">if set to <c>true</c> [action confirmed].</param>
        /// <param name="suspend">if set to <c>true</c> [suspend].</param>
        /// <param name="actionId">The action id.</param>
        /// <returns><c>true</c> if the specified action id is an outdated action; otherwise, <c>false</c>.</returns>
        public Boolean DecideAboutOldAbcAction(Boolean actionConfirmed, Boolean suspend, Int32 actionId)
        {
            return this.alwaysBestConnected.DecideAboutOldAction(actionConfirmed, suspend, actionId);
        }

        /// <summary>
        /// looks up if actionid is the current one
        /// </summary>
        /// <param name="actionId">The action id.</param>
        public void SetupCurrentActionId(Int32 actionId)
        {
            this.CurrentActionId = actionId;
            // Ids form a stack: each setup pushes, and CountDownActionIds pops only when the id
            // matches the top.
            this.actionIds.Add(actionId);

            MainCoreServiceManager.logger.Log(TraceLevel.Verbose,
                "Action.Ids Count: {0}; currentActionId: {1} HandleABCEvent beginn",
                this.actionIds.Count.ToString(), actionId.ToString());
        }

        /// <summary>
        /// Removes the id only if it is the most recent one; an id lower in the stack is left in
        /// place and logged as not found.
        /// </summary>
        public void CountDownActionIds(Int32 actionId)
        {
            try
            {
                // The count check keeps an empty list from being indexed at -1.
                if (this.actionIds.Count > 0 && this.actionIds[this.actionIds.Count - 1] == actionId)
                {
                    this.actionIds.RemoveAt(this.actionIds.Count - 1);
                    MainCoreServiceManager.logger.Log(TraceLevel.Verbose,
                        "Action.Ids Count: {0}; currentActionId: {1} HandleABCEvent end => success",
                        this.actionIds.Count.ToString(), actionId.ToString());
                }
                else
                {
                    MainCoreServiceManager.logger.Log(TraceLevel.Verbose,
                        "Action.Ids Count: {0}; currentActionId: {1} HandleABCEvent end => ID not found",
                        this.actionIds.Count.ToString(), actionId.ToString());
                }
            }
            catch (Exception ex)
            {
                MainCoreServiceManager.logger.Log(TraceLevel.Verbose,
                    "Action.Ids Count: {0}; currentActionId: {1} HandleABCEvent end => Exception",
                    this.actionIds.Count.ToString(), actionId.ToString());
                MainCoreServiceManager.logger.Log(TraceLevel.Error, ex, "CountDownActionIds() :" + actionId.ToString());
            }
        }

        /// <summary>
        /// Returns false and sets -1 when no ids remain; otherwise gives the newest id without
        /// removing it.
        /// </summary>
        public Boolean GetLastActionId(out Int32 lastActionId)
        {
            lastActionId = -1;
            Int32 count = this.actionIds.Count;
            if (count < 1)
            {
                return false;
            }
            else
            {
                lastActionId = this.actionIds[count - 1];
                return true;
            }
        }

        #endregion

        #endregion

        #region IL2WlanService

        #region Methods

        /// <summary>
        /// Connects to wlan connection
        /// </summary>
        /// <param name="connectionName">Name of the connection.</param>
        public void ConnectToWlanConnection(String connectionName)
        {
            this.wlanService.ConnectToWlanConnection(connectionName);
        }

        /// <summary>
        /// Disconnects the current wlan connection.
        /// </summary>
        public void DisconnectFromCurrentWlanConnection()
        {
            this.wlanService.DisconnectFromCurrentWlanConnection();
        }

        #endregion Methods

        #endregion

        #region IL2CoreLogic

        /// <summary>
        /// Waits until the process hass finished
        /// </summary>
        /// <param name="millisecondsTimeout">The milliseconds timeout.</param>
        public void WaitUntilFinished(Int32 millisecondsTimeout)
        {
            this.sessionManager.WaitUntilFinished(millisecondsTimeout);
        }

        public void ChangeAbcBehaviour(SwitchingBehaviourMode mode, bool hasServiceOfWebSessions)
        {
            this.alwaysBestConnected.ChangeAbcBehaviour(mode, hasServiceOfWebSessions);
        }

        public void PerformAbcUpdate()
        {
            this.alwaysBestConnected.PerformUpdateAsync();
        }

        /// <summary>
        /// Sets the active state
        /// </summary>
        /// <param name="active">if set to<c>true</c> [active].</param>
        /// <param name="reset">if set to <c>true</c> [reset].</param>
        public void SetActiveState(Boolean active, bool reset = true)
        {
            // Sessions take the new state before switching, so switching acts on sessions already
            // set.
            logger.Log(TraceLevel.Info, "SetActiveState({0})", active);

            this.sessionManager.SetActiveState(active);
            this.alwaysBestConnected.SetActiveState(active, reset);
        }

        /// <summary>
        /// Abc the set suspend mode.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        public void AbcSetSuspendMode(Boolean value)
        {
            this.alwaysBestConnected.SetSuspendMode(value);
        }

        public ImsiType GetCurrentImsiType()
        {
            return this.mobileCore.GetCurrentImsiType();
        }

        #endregion

        #region Core Links Up

        /// <summary>
        /// called by the AlwaysBestConnected object to connect given connection
        /// </summary>
        private void OnAbcConnect(IConnection connection, ConnectReason reason)
        {
            // Raised by the switching object; every error is logged and swallowed so the raiser
            // never sees it.
            try
            {
                var wwanConnection = connection as IWwanConnection;

                // Wwan connections connect themselves, while wlan ones go through the session
                // manager.
                if (wwanConnection != null)
                {
                    wwanConnection.Connect(reason);
                }
                else
                {
                    var wlanConnection = connection as IWlanConnection;

                    if (wlanConnection != null)
                    {
                        this.wlanService.ConnectWlanConnection(wlanConnection, reason);
                    }
                    else
                    {
                        // A null connection throws here instead, which the catch also logs.
                        var type = connection.GetType();

                        throw new NotSupportedException(String.Format("wrong type for connect: {0}", type));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// called by the AlwaysBestConnected object to disconnect given connection
        /// </summary>
        private void OnAbcDisconnect(IConnection connection, L0DisconnectReason reason)
        {
            try
            {
                var wwanConnection = connection as IWwanConnection;

                if (wwanConnection != null)
                {
                    wwanConnection.Disconnect(reason);
                }
                else
                {
                    var wlanConnection = connection as IWlanConnection;

                    if (wlanConnection != null)
                    {
                        this.wlanService.DisconnectWlanConnection(wlanConnection, reason);
                    }
                    else
                    {
                        var type = connection.GetType();

                        throw new NotSupportedException(String.Format("wrong type for disconnect: {0}", type));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// connect wwan 
        /// </summary>
        public void ConnectToCurrentWwanConnection(ServiceType type)
        {
            this.wwanManager.ConnectCurrentConnection(type);
        }

        /// <summary>
        /// disconnect wwan 
        /// </summary>
        public void DisconnectToCurrentWwanConnection(ServiceType type, L0DisconnectReason reason)
        {
            this.wwanManager.DisconnectCurrentConnection(type, reason);
        }

        /// <summary>
        /// Event to ask for allow connect wwan
        /// </summary>
        public event Action<ServiceType> AskForAllowConnect
        {
            add
            {
                this.wwanManager.AskForAllowConnect += value;
            }
            remove
            {
                this.wwanManager.AskForAllowConnect -= value;
            }
        }

        /// <summary>
        /// called by the guide to tell the wwanmgr the result of the user
        /// answer to the question for allow connect  
        /// </summary>
        public void AllowConnectAnsweredBy(bool allow)
        {
            this.wwanManager.UserAllowedConnect = allow;
        }

        /// <summary>
        /// Raised asynchronously through the delegate handler, so subscribers run outside the
        /// device-change callback.
        /// </summary>
        public event Action CurrentDeviceRemoved;

        private void OnCurrentDeviceChanged()
        {
            try
            {
                // Only a null current device counts as removal; a change to another device raises
                // nothing.
                if (this.mobileCore.CurrentDeviceInfo == null)
                {
                    this.delegateHandler.AsyncInvoke(this.CurrentDeviceRemoved);
                }
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }

        }

        #endregion

    }
}
