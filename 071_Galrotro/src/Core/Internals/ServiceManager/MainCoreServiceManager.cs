/*
 * Acts as the single front object for the core connection logic by composing a SessionManager, the
 * AlwaysBestConnected object, a CoreWlanService and a WwanManager, and forwarding most calls and
 * event subscriptions to one of them. The constructor wires AlwaysBestConnected and SessionManager
 * to each other's events. It also routes AlwaysBestConnected connect and disconnect requests to
 * either the WWAN connection itself or the WLAN service. LinkToObjects must run before the WWAN
 * members are used, because it assigns the managers they depend on. A stack of action ids records
 * nested handling of AlwaysBestConnected events so callers can find the innermost one.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Internals.WwanManager;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ServiceManager
{
   internal class MainCoreServiceManager: IL2AbcHandler, IL2WlanService, IL2CoreLogic
   {
      #region fields

      /// <summary>
      /// Created in the constructor with this instance passed in; the IL2WlanService members and
      /// OnAbcConnect/OnAbcDisconnect delegate WLAN work to it.
      /// </summary>
      readonly CoreWlanService wlanService;
      /// <summary>
      /// Obtained from AlwaysBestConnected.GetObject() rather than constructed here.
      /// </summary>
      readonly AlwaysBestConnected alwaysBestConnected;
      readonly SessionManager sessionManager;
      /// <summary>
      /// Null from construction until LinkToObjects assigns it.
      /// </summary>
      internal IWlanManager wlanManager;
      /// <summary>
      /// Holds the concrete WwanManager cast in LinkToObjects; the WWAN region's members need that
      /// call to have run first.
      /// </summary>
      WwanManager wwanManager;
      private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.TCPROCESS, "MASTER");
      /// <summary>
      /// Used as a stack: SetupCurrentActionId pushes, CountDownActionIds pops only the top,
      /// GetLastActionId reads the top.
      /// </summary>
      readonly List<int> actionIds;

      #endregion

      #region properties

      internal AlwaysBestConnected AlwaysBestConnected { get { return alwaysBestConnected; } }
      internal SessionManager SessionManager { get { return sessionManager; } }
      #endregion

      #region internal methods

      /// <summary>
      /// Only wlanManager is checked for null. The session manager is linked before
      /// AlwaysBestConnected, and each receives the other, so their dependencies are complete after
      /// both calls. Here the wlanManager and wwanManager names refer to the parameters, not the
      /// fields.
      /// </summary>
      internal void LinkToObjects(IL0DelegateHandler delegateHandler, IWin32IphlpapiDll ipHelperApi, IL0ProcessToServiceCommunicator communicator, IL1WlanDeviceAccess wlanDeviceAccess, IWlanManager wlanManager, IVpnHandlerEx vpnHandler, ILanManager lanManager, IWwanManager wwanManager, IGlobalWifi globalWifi, IMobileCore mobileCore, IIpConnection ipConnection)
      {
          if (wlanManager == null)
          {
              throw new ArgumentNullException("wlanManager");
          }
          this.wlanManager = wlanManager;
          sessionManager.LinkToObjects(delegateHandler, ipHelperApi, communicator, wlanDeviceAccess, wlanManager, alwaysBestConnected, vpnHandler, lanManager, globalWifi, mobileCore);
          alwaysBestConnected.LinkToObjects(delegateHandler, sessionManager, lanManager, wlanManager, wwanManager, mobileCore, ipConnection);
          // The cast to the concrete WwanManager happens after both children are linked, so
          // another IWwanManager implementation throws InvalidCastException with the children
          // already linked.
          this.wwanManager = (WwanManager)wwanManager;
      }

      /// <summary>
      /// The session manager is initialized before AlwaysBestConnected; Deinitialize tears them
      /// down in the reverse order.
      /// </summary>
      internal void Initialize(bool notActive)
      {
         sessionManager.Initialize(notActive);
         alwaysBestConnected.Initialize(notActive);
      }

      internal void SetIsResume()
      {
         alwaysBestConnected.SetIsResume();
      }

      internal void Deinitialize()
      {
         alwaysBestConnected.Deinitialize();
         sessionManager.Deinitialize();
      }

      /// <summary>
      /// The numbered variants let callers notify AlwaysBestConnected (1) and the session manager
      /// (2) separately and choose the order themselves.
      /// </summary>
      internal void HandleLanManagerChanged1(LanManagerChange change)
      {
         alwaysBestConnected.HandleLanManagerChanged(change);
      }
      
      internal void HandleLanManagerChanged2(LanManagerChange change)
      {
         sessionManager.HandleLanManagerChanged(change);
      }
      
      /// <summary>
      /// Adapter changes reach only the session manager.
      /// </summary>
      internal void HandleNetworkAdaptersChanged(L1WlanDeviceAccessChange change)
      {
         sessionManager.HandleNetworkAdaptersChanged(change);
      }

      internal void HandleWlanManagerChanged1(L2WlanManagerChange change)
      {
         alwaysBestConnected.HandleWlanManagerChanged(change);
      }

      internal void HandleWlanManagerChanged2(L2WlanManagerChange change)
      {
         sessionManager.HandleWlanManagerChanged(change);
      }

      internal void WwanConnectionAdded(IWwanConnection wwanConnection)
      {
         sessionManager.WwanConnectionAdded(wwanConnection);
      }

      internal void WwanConnectionRemoved(IWwanConnection wwanConnection)
      {
         sessionManager.WwanConnectionRemoved(wwanConnection);
      }

      internal void WwanConnectionUpdated(IWwanConnection wwanConnection)
      {
         sessionManager.WwanConnectionUpdated(wwanConnection);
      }
      
      /// <summary>
      /// The connecting action maps to SessionManager.WwanConnectionEstablishing, and the
      /// disconnecting action below maps to WwanConnectionBreaking.
      /// </summary>
      internal void WwanActionConnecting1(IWwanConnection wwanConnection, bool requestedExternally)
      {
         sessionManager.WwanConnectionEstablishing(wwanConnection, requestedExternally);
      }

      internal void WwanActionDisconnecting1(IWwanConnection wwanConnection, bool requestedExternally)
      {
         sessionManager.WwanConnectionBreaking(wwanConnection, requestedExternally);
      }

      internal void WwanConnectionEstablished(IWwanConnection wwanConnection)
      {
         sessionManager.WwanConnectionEstablished(wwanConnection);
      }

      /// <summary>
      /// Aggregate WWAN list and roaming changes go to AlwaysBestConnected, whereas per-connection
      /// events go to the session manager.
      /// </summary>
      internal void WwanConnectionsUpdate(bool connectionAdded)
      {
          alwaysBestConnected.WwanConnectionsUpdate(connectionAdded);
      }

      internal void RoamingUpdate(bool currentRoaming)
      {
          alwaysBestConnected.RoamingUpdate(currentRoaming);
      }

      /// <summary>
      /// The null check covers the field being null after construction if
      /// AlwaysBestConnected.GetObject() returned null.
      /// </summary>
      public void ForceWwanConnections()
      {
          if (alwaysBestConnected == null)
              return;
          alwaysBestConnected.Init4WwanConnectionsUpdate();
      }
      #endregion

      #region IL2AbcHandler
      
      /// <summary>
      /// Set to the id most recently passed to SetupCurrentActionId and starts at -1;
      /// CountDownActionIds does not change it.
      /// </summary>
      public int CurrentActionId { get; private set; }

      /// <summary>
      /// All IL2AbcHandler properties read or write the AlwaysBestConnected object directly and
      /// keep no state here.
      /// </summary>
      public SwitchingBehaviourMode AbcSwitchingMode { get { return alwaysBestConnected.SwitchingMode; } }

      public bool HasAbc { get { return alwaysBestConnected.HasAbc; } }

      public bool IsAbcFullMode { get { return alwaysBestConnected.IsAbcFullMode; } }

      public bool HasSpecialModeChange { get { return alwaysBestConnected.HasSpecialModeChange; } }

      public bool AbcSuspendMode 
      { 
         get 
         { 
            return alwaysBestConnected.SuspendMode; 
         }
         set
         { 
            alwaysBestConnected.SuspendMode = value;
         } 
      }

      public SwitchingBehaviourMode OnButtonAbcSwitchingMode { get { return alwaysBestConnected.OnButtonSwitchingMode; } }

      public bool InCorporateScenario { get { return alwaysBestConnected.InCorporateScenario; } set { alwaysBestConnected.InCorporateScenario = value; } }

      public bool HasCorporateAnchorpoint { get { return alwaysBestConnected.HasCorporateAnchorpoint; } }

      public bool IsSpecialManualSuspendMethod { get { return alwaysBestConnected.IsSpecialManualSuspendMethod; } }

      public bool AskBeforeSwitchingAbcBehaviour
      {
          get
          {
            return alwaysBestConnected.AskBeforeSwitchingAbcBehaviour; 
          }
          set 
          {
              alwaysBestConnected.AskBeforeSwitchingAbcBehaviour = value;
          }
        
      }
      
      /// <summary>
      /// Handlers are attached to AlwaysBestConnected's own event, so it holds the subscriptions
      /// and calls handlers directly; removal must use the same delegate.
      /// </summary>
      public event Action<IL2AbcDecisionRequestInfo> AbcDecisionRequest 
      { 
         add
         {
             alwaysBestConnected.DecisionRequest += value;
         }
         remove
         { 
             alwaysBestConnected.DecisionRequest -= value;
         }
      }

      public event Action<IL2AbcNotificationInfo> AbcNotification
      {
          add
          {
              alwaysBestConnected.Notification += value;
          }
          remove
          {
              alwaysBestConnected.Notification -= value;
          }
      }

      public event MisaliaAction AbcSuspendModeChanged
      {
          add
          {
              alwaysBestConnected.SuspendModeChanged += value;
          }
          remove
          {
              alwaysBestConnected.SuspendModeChanged -= value;
          }
      }

      public event MisaliaAction AbcMethodSet
      {
          add
          {
              alwaysBestConnected.AbcMethodSet += value;
          }
          remove
          {
              alwaysBestConnected.AbcMethodSet -= value;
          }
      }

      public bool IsOutdatedAction(int actionId)
      {
         return alwaysBestConnected.IsOutdatedAction(actionId);
      }
      
      public bool DecideAboutOldAbcAction(bool actionConfirmed, bool suspend, int actionId)
      {
         return alwaysBestConnected.DecideAboutOldAction(actionConfirmed, suspend, actionId);
      }
      
      /// <summary>
      /// Pushes without checking for duplicates, so the same id can appear more than once and each
      /// copy needs its own CountDownActionIds.
      /// </summary>
      public void SetupCurrentActionId(int actionId)
      {
           CurrentActionId = actionId;
           actionIds.Add(actionId);
           logger.Log(TraceLevel.Verbose, "Action.Ids Count: {0}; currentActionId: {1} HandleABCEvent beginn", actionIds.Count.ToString(), actionId.ToString());
      }
      /// <summary>
      /// Pops only when the id matches the top of the stack. For example, with [3, 5],
      /// CountDownActionIds(5) leaves [3], while CountDownActionIds(3) logs "ID not found" and
      /// leaves [3, 5] unchanged. Exceptions are logged and not rethrown.
      /// </summary>
      public void CountDownActionIds(int actionId)
      {
         try
         {
             if (actionIds.Count != 0 && actionIds[actionIds.Count - 1] == actionId)
             {
                 actionIds.RemoveAt(actionIds.Count - 1);
                 logger.Log(TraceLevel.Verbose, "Action.Ids Count: {0}; currentActionId: {1} HandleABCEvent end => success", actionIds.Count.ToString(), actionId.ToString());
             }
             else
             {
                 logger.Log(TraceLevel.Verbose, "Action.Ids Count: {0}; currentActionId: {1} HandleABCEvent end => ID not found", actionIds.Count.ToString(), actionId.ToString());
             }
         }
         catch (Exception ex)
         {
             logger.Log(TraceLevel.Verbose, "Action.Ids Count: {0}; currentActionId: {1} HandleABCEvent end => Exception", actionIds.Count.ToString(), actionId.ToString());
             logger.Log(TraceLevel.Error, ex,"CountDownActionIds() :" + actionId.ToString());
         }
      }

      /// <summary>
      /// Reads the top without removing it. On an empty stack it returns false and sets
      /// lastActionId to -1.
      /// </summary>
      public bool GetLastActionId(out int lastActionId)
      {
         lastActionId = -1;
         int count = actionIds.Count;
         if (count < 1)
             return false;         

         lastActionId = actionIds[count - 1];
         return true;

      }
      #endregion
      
      #region IL2WlanService

      /// <summary>
      /// Each IL2WlanService member passes straight through to CoreWlanService.
      /// </summary>
      public bool UpdateCurrentWlanConnection(string connectionName)
      {
          return wlanService.UpdateCurrentWlanConnection(connectionName);
      }

      public void ConnectToCurrentWlanConnection()
      {
          wlanService.ConnectToCurrentWlanConnection();
      }

      public void DisconnectFromCurrentWlanConnection()
      {
          wlanService.DisconnectFromCurrentWlanConnection();
      }

      public void DisconnectUsage(bool standbyMode, State state)
      {
          wlanService.DisconnectUsage(standbyMode, state);
      }
      #endregion

      #region IL2CoreLogic
      /// <summary>
      /// Waits only on the session manager; AlwaysBestConnected is not waited on.
      /// </summary>
      public void WaitUntilFinished(int millisecondsTimeout)
      {
         sessionManager.WaitUntilFinished(millisecondsTimeout);
      }
      
      public void ChangeAbcBehaviour(SwitchingBehaviourMode mode, bool hasServiceOfWebSessions)
      {
         alwaysBestConnected.ChangeAbcBehaviour(mode, hasServiceOfWebSessions);
      }

      public void PerformAbcUpdate()
      {
         // Starts AlwaysBestConnected's update, and any value the call returns is dropped here.
         alwaysBestConnected.PerformUpdateAsync();
      }

      /// <summary>
      /// The session manager is updated before AlwaysBestConnected. By default reset is true and is
      /// passed only to AlwaysBestConnected.
      /// </summary>
      public void SetActiveState(bool active, bool reset = true)
      {
         logger.Log(TraceLevel.Info, "SetActiveState({0})", active);
         sessionManager.SetActiveState(active);
         alwaysBestConnected.SetActiveState(active, reset);
      }
      
      public void AbcSetSuspendMode(bool value)
      {
         alwaysBestConnected.SetSuspendMode(value);
      }
      #endregion
      
      #region building method

      /// <summary>
      /// CoreWlanService receives this instance before the event wiring below runs, and the action
      /// id stack starts empty with CurrentActionId at -1.
      /// </summary>
      internal MainCoreServiceManager()
      {
         alwaysBestConnected = AlwaysBestConnected.GetObject();
         sessionManager = new SessionManager();
         wlanManager = null;
         wlanService = new CoreWlanService(this);
          actionIds = new List<int>();
          CurrentActionId = -1;

         // AlwaysBestConnected's connect and disconnect requests are carried out by this class,
         // which dispatches them by connection type.
         alwaysBestConnected.AbcConnect += new MisaliaAction<IConnection, ConnectReason>(OnAbcConnect);
         alwaysBestConnected.AbcDisconnect += new MisaliaAction<IConnection, L0DisconnectReason>(OnAbcDisconnect);
         // Selection, switching mode and QoS handling changes made by AlwaysBestConnected are
         // pushed into the session manager.
         alwaysBestConnected.SelectedConnectionUpdated += new Action<IConnection>(sessionManager.SelectedConnectionUpdated);
         alwaysBestConnected.SwitchingModeChanged += new Action<SwitchingBehaviourMode>(sessionManager.UpdateSwitchingMode);
         alwaysBestConnected.AbcSpecialQosHandlingChanged += new MisaliaAction(sessionManager.UpdateSpecialQosHandling);
         // In the other direction, session manager changes feed back into AlwaysBestConnected.
         sessionManager.SessionManagerChanged += new Action<SessionManagerChange>(alwaysBestConnected.HandleSessionManagerChanged);
      }
      
      /// <summary>
      /// The WWAN check comes first, so a connection implementing both interfaces is connected as
      /// WWAN. Any other type leads to a NotSupportedException. A null connection fails both casts
      /// and throws at connection.GetType(). Every exception is caught and logged, so none reaches
      /// the code that raised AbcConnect.
      /// </summary>
      void OnAbcConnect(IConnection connection, ConnectReason reason)
      {
         try
         {
            IWwanConnection wwanConnection = connection as IWwanConnection;
            if (wwanConnection != null)
            {
               wwanConnection.Connect(reason);
               return;
            }

             IWlanConnection wlanConnection = connection as IWlanConnection;
             if (wlanConnection != null)
             {
                 wlanService.ConnectWlanConnection(wlanConnection, reason);
                 
                 return;
             }

            throw new NotSupportedException(string.Format("wrong type for connect: {0}", connection.GetType()));
         }
         catch (Exception ex) 
         {
             logger.Log(TraceLevel.Error, ex);
         }
      }

      /// <summary>
      /// Dispatches like OnAbcConnect, with the same WWAN-first order and the same catch-and-log
      /// handling of unsupported types, null and failures.
      /// </summary>
      void OnAbcDisconnect(IConnection connection, L0DisconnectReason reason)
      {
         try
         {
            IWwanConnection wwanConnection = connection as IWwanConnection;
            if (wwanConnection != null)
            {
               wwanConnection.Disconnect(reason);
               return;
            }

             IWlanConnection wlanconnection = connection as IWlanConnection;
             if (wlanconnection != null)
             {
                 wlanService.DisconnectWlanConnection(wlanconnection, reason);
                 
                 return;
             }
            throw new NotSupportedException(string.Format("wrong type for disconnect: {0}", connection.GetType()));
         }
         catch (Exception ex) 
         { 
            logger.Log(TraceLevel.Error, ex);
         }
      }
      #endregion

        #region wwanmanager

        /// <summary>
        /// Both calls act on the WwanManager's current connection for the given service type.
        /// </summary>
        public void ConnectToCurrentWwanConnection(ServiceType type)
        {
            wwanManager.ConnectCurrentConnection(type);  
        }

        public void DisconnectToCurrentWwanConnection(ServiceType type, L0DisconnectReason reason)
        {
            wwanManager.DisconnectCurrentConnection(type, reason);  
        }

        /// <summary>
        /// Subscriptions are held by the WwanManager assigned in LinkToObjects, so they must be
        /// made after that call.
        /// </summary>
        public event Action<ServiceType> AskForAllowConnect
        {
            add 
            {
                wwanManager.AskForAllowConnect += value;
            }
            remove 
            {
                wwanManager.AskForAllowConnect -= value;
            }
        }

        /// <summary>
        /// Answers an AskForAllowConnect request by setting WwanManager.UserAllowedConnect.
        /// </summary>
        public void AllowConnectAnsweredBy(bool allow)
        {
            wwanManager.UserAllowedConnect = allow;
        }

        #endregion
    }
}
