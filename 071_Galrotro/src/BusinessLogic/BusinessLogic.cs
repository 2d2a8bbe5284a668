/*
 * Acts as a static facade that builds the connection-management objects once, wires them together,
 * and then exposes their state, events and operations to callers. The static constructor gets
 * low-level services from the two factories, creates the LAN, WLAN and session managers, the VPN
 * handler, the always-best-connected object and the global wifi object, and cross-links them.
 * Initialize subscribes these objects to each other's events and starts periodic WLAN polling, and
 * Deinitialize stops the polling and removes those subscriptions again. Most other public members
 * forward straight to the always-best-connected object or the session manager.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Core.Internals;
using Galrotro.Core.Internals.GlobalWifi;
using Galrotro.Core.Internals.LanManager;
using Galrotro.Core.Internals.WlanManager;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LogEngine;
using Galrotro.SmsContactManager;
using Galrotro.SmsProfileManager;
using Galrotro.Vpn;

using Action = Galrotro.Base.Contracts.Action;

namespace Galrotro.BusinessLogic {
	public static class BusinessLogic {
		/// <summary>
		/// Runs once, before the first use of any member. A failure is traced and rethrown, so the
		/// runtime reports a TypeInitializationException and every later access to the class fails
		/// as well.
		/// </summary>
		static BusinessLogic() {
			using (Tracer tracer = new Tracer()) {
				try {
					IL0SynchronizedUpdaterProvider updaterProvider = BaseFactory.GetInstanceOf<IL0SynchronizedUpdaterProvider>();
					IL0DelegateHandler delegateHandler = BaseFactory.GetInstanceOf<IL0DelegateHandler>();
					IWin32IphlpapiDll win32IphlpapiDll = BaseFactory.GetInstanceOf<IWin32IphlpapiDll>();
					IWin32WlanapiDll win32WlanapiDll = BaseFactory.GetInstanceOf<IWin32WlanapiDll>();
					IL0ProcessToServiceCommunicator _ipcChannel = BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>();
					IL0RoutingTableCommandHandlerInProcess _routingTableCommandHandler = BaseFactory.GetInstanceOf<IL0RoutingTableCommandHandlerInProcess>();
					IProductData productData = BaseFactory.GetInstanceOf<IProductData>();

					lanDeviceAccess = DeviceAccessFactory.GetInstanceOf<IL1LanDeviceAccess>();
					wlanDeviceAccess = DeviceAccessFactory.GetInstanceOf<IL1WlanDeviceAccess>();

					lanManager = LanManager.GetObject();
					sessionManager = new SessionManager();
					wlanManager = new WlanManager();

					vpnHandler = VpnHandler.GetInstance;

					alwaysBestConnected = AlwaysBestConnected.GetObject();

					globalWifi = GlobalWifi.GetObject(delegateHandler, productData);

					// Linking starts only once every object exists, because the objects refer to
					// one another. The session manager receives nearly all of them, including the
					// VPN handler through its property.
					lanManager.LinkToObjects(delegateHandler, lanDeviceAccess, sessionManager);
					wlanManager.LinkToObjects(updaterProvider, delegateHandler, win32WlanapiDll, wlanDeviceAccess, sessionManager);
					vpnHandler.SessionManager = sessionManager;
					sessionManager.LinkToObjects(delegateHandler, win32IphlpapiDll, _ipcChannel, _routingTableCommandHandler, lanDeviceAccess,
						wlanDeviceAccess, wlanManager, alwaysBestConnected, vpnHandler, lanManager, globalWifi);
					alwaysBestConnected.LinkToObjects(delegateHandler, sessionManager, lanManager, wlanManager);
				}
				catch (Exception exception) {
					tracer.WriteErrorLine(exception);
					throw;
				}
			}
		}

		/// <summary>
		/// All references are readonly and are assigned only in the static constructor, so they
		/// cannot change after the type is initialized.
		/// </summary>
		private static readonly IL1LanDeviceAccess lanDeviceAccess;
		private static readonly IL1WlanDeviceAccess wlanDeviceAccess;

		private static readonly SessionManager sessionManager;
		private static readonly LanManager lanManager;
		private static readonly WlanManager wlanManager;
		
		private static readonly VpnHandler vpnHandler;

		private static readonly AlwaysBestConnected alwaysBestConnected;
		private static readonly GlobalWifi globalWifi;

		/// <summary>
		/// These properties keep no state of their own: reads and writes go straight through to the
		/// always-best-connected object.
		/// </summary>
		public static bool HasAbc { get { return alwaysBestConnected.HasAbc; } }
		public static bool IsAbcFullMode { get { return alwaysBestConnected.IsAbcFullMode; } }
		public static bool HasSpecialModeChange { get { return alwaysBestConnected.HasSpecialModeChange; } }
		public static bool InCorporateScenario { get { return alwaysBestConnected.InCorporateScenario; } set { alwaysBestConnected.InCorporateScenario = value; } }
		public static bool HasCorporateAnchorpoint { get { return alwaysBestConnected.HasCorporateAnchorpoint; } }
		public static bool PromptWhenSuspended { get { return alwaysBestConnected.PromptWhenSuspended; } set { alwaysBestConnected.PromptWhenSuspended = value; } }
		public static bool IsSpecialManualSuspendMethod { get { return alwaysBestConnected.IsSpecialManualSuspendMethod; } }
		public static bool AskBeforeSwitchingAbcBehaviour { get { return alwaysBestConnected.AskBeforeSwitchingAbcBehaviour; } set { alwaysBestConnected.AskBeforeSwitchingAbcBehaviour = value; } }
		public static bool AbcSuspendMode { get { return alwaysBestConnected.SuspendMode; } set { alwaysBestConnected.SuspendMode = value; } }
		public static SwitchingBehaviourMode AbcSwitchingMode { get { return alwaysBestConnected.SwitchingMode; } set { alwaysBestConnected.SwitchingMode = value; } }
		public static SwitchingBehaviourMode OnButtonAbcSwitchingMode { get { return alwaysBestConnected.OnButtonSwitchingMode; } }

		/// <summary>
		/// The add and remove accessors forward to the underlying object's events, so handlers are
		/// stored there and not in this class.
		/// </summary>
		public static event Action<ICollection<IConnection>> WlanConnectionsChanged { add { alwaysBestConnected.WlanConnectionsChanged += value; } remove { alwaysBestConnected.WlanConnectionsChanged -= value; } }
		public static event Action<ActionDecisionRequestEventArgs> AbcActionDecisionRequest { add { alwaysBestConnected.DecisionRequest += value; } remove { alwaysBestConnected.DecisionRequest -= value; } }
		public static event Action<ActionNotificationEventArgs> AbcActionNotification { add { alwaysBestConnected.Notification += value; } remove { alwaysBestConnected.Notification -= value; } }
		public static event Action AbcSuspendModeChanged { add { alwaysBestConnected.SuspendModeChanged += value; } remove { alwaysBestConnected.SuspendModeChanged -= value; } }
		public static event Action AbcMethodSet { add { alwaysBestConnected.AbcMethodSet += value; } remove { alwaysBestConnected.AbcMethodSet -= value; } }

		/// <summary>
		/// Unlike the events above, exception messages come from the session manager.
		/// </summary>
		public static event Action<Exception> ShowMessageWithException { add { sessionManager.OnShowMessageWithException += value; } remove { sessionManager.OnShowMessageWithException -= value; } }

		/// <summary>
		/// Passes active=false, which makes forceRefresh true for both managers' Initialize calls.
		/// </summary>
		public static void Initialize() {
			using (new Tracer()) {
				Initialize(false);
			}
		}

		/// <summary>
		/// The order matters. Handlers that feed a manager are attached before that manager's
		/// Initialize is called, so events raised from then on are delivered. Polling starts only
		/// after every handler is in place. Each call adds every subscription again, and
		/// Deinitialize removes each one once, so calls to the two methods should be paired.
		/// </summary>
		private static void Initialize(bool active) {
			using (new Tracer()) {
				bool forceRefresh = !active;
				LogMessage(TraceLevel.Info, "Initialize.new SessionManager(active=" + active + ")");
				// Two-way link: the always-best-connected object pushes selection updates to the
				// session manager, and the session manager reports its own changes back.
				alwaysBestConnected.SelectedConnectionUpdated += sessionManager.SelectedConnectionUpdated;
				sessionManager.SessionManagerChanged += alwaysBestConnected.HandleSessionManagerChanged;
				
				// Deinitialize fetches WwanManager again, and its unsubscriptions only take effect
				// if GetObject returns the same object used here.
				WwanManager wwanManager = WwanManager.GetObject();
				
				wwanManager.ConnectionAdded += sessionManager.ConnectionAdded;
				wwanManager.ConnectionRemoved += sessionManager.ConnectionRemoved;
				wwanManager.ConnectionUpdated += sessionManager.ConnectionUpdated;
				
				// ActionConnecting and ActionDisconnecting also get always-best-connected handlers
				// further down. Multicast delegates run in the order they were added, so the
				// session manager is notified first.
				wwanManager.ActionConnecting += sessionManager.WwanConnectionEstablishing;
				wwanManager.ActionDisconnecting += sessionManager.WwanConnectionBreaking;

				wwanManager.ConnectionEstablished += sessionManager.WwanConnectionEstablished;

				alwaysBestConnected.SwitchingModeChanged += sessionManager.UpdateSwitchingMode;
				alwaysBestConnected.AbcSpecialQosHandlingChanged += sessionManager.UpdateSpecialQosHandling;
				
				sessionManager.Initialize(forceRefresh);

				// These always-best-connected handlers are attached before its Initialize receives
				// the WwanManager.
				lanManager.Changed += alwaysBestConnected.HandleLanManagerChanged;
				wlanManager.Changed += alwaysBestConnected.HandleWlanManagerChanged;
				wwanManager.ConnectionsChanged += alwaysBestConnected.WwanConnectionsUpdate;
				wwanManager.RoamingChanged += alwaysBestConnected.RoamingUpdate;
				wwanManager.ActionConnecting += alwaysBestConnected.WwanActionConnecting;
				wwanManager.ActionDisconnecting += alwaysBestConnected.WwanActionDisconnecting;
				alwaysBestConnected.Initialize(forceRefresh, wwanManager);

				// The connection cycle runs five times as often as the profile refresh (10000 /
				// 2000).
				const int updateRssiCyclePeriod = 2000;
				const int updateProfilesPeriod = 10000;

				// These are added after the always-best-connected handlers on the same events, so
				// on each Changed event the always-best-connected object is called before the
				// session manager.
				lanManager.Changed += sessionManager.HandleLanManagerChanged;
				wlanManager.Changed += sessionManager.HandleWlanManagerChanged;
				
				// Device-level changes feed the LAN and WLAN managers. Their Changed events then
				// fan out to both handlers subscribed above, and WLAN adapter changes also go
				// directly to the session manager.
				lanDeviceAccess.Changed += lanManager.HandleChanges;
				wlanDeviceAccess.Changed += wlanManager.HandleChanges;
				wlanDeviceAccess.Changed += sessionManager.HandleNetworkAdaptersChanged;

				// Started last, so the first poll finds every subscriber already attached.
				wlanManager.StartUpdatingWlanConnections(updateRssiCyclePeriod);
				wlanManager.StartUpdatingWlanConnectionProfiles(updateProfilesPeriod);

				LogMessage(TraceLevel.Info, "CM is initialized");
			}
		}

		/// <summary>
		/// Connects the service's suspend requests to the always-best-connected object and gives
		/// the shared WwanManager the same service object. A null argument throws
		/// NullReferenceException on the first subscription.
		/// </summary>
		public static void InjectDependency(IServiceInformation serviceInformation) {
			serviceInformation.StepDownAbcSuspendMode += alwaysBestConnected.StepDownSuspendMode;
			serviceInformation.SuspendAbc += alwaysBestConnected.SetSuspendMode;

			WwanManager wwanManager = WwanManager.GetObject();
			wwanManager.ServiceInformation = serviceInformation;
		}

		/// <summary>
		/// Polling stops first so no WLAN updates arrive while handlers are being removed. Each
		/// subscription made in Initialize is then removed, and each manager's Deinitialize is
		/// called along the way.
		/// </summary>
		public static void Deinitialize() {
			using (new Tracer()) {
				LogMessage(TraceLevel.Info, "Deinitialize");
				wlanManager.StopUpdatingWlanConnectionProfiles();
				wlanManager.StopUpdatingWlanConnections();
				lanDeviceAccess.Changed -= lanManager.HandleChanges;
				wlanDeviceAccess.Changed -= wlanManager.HandleChanges;
				wlanDeviceAccess.Changed -= sessionManager.HandleNetworkAdaptersChanged;
				lanManager.Changed -= sessionManager.HandleLanManagerChanged;
				wlanManager.Changed -= sessionManager.HandleWlanManagerChanged;
				lanManager.Changed -= alwaysBestConnected.HandleLanManagerChanged;
				wlanManager.Changed -= alwaysBestConnected.HandleWlanManagerChanged;
				alwaysBestConnected.Deinitialize();
				alwaysBestConnected.SelectedConnectionUpdated -= sessionManager.SelectedConnectionUpdated;
				sessionManager.SessionManagerChanged -= alwaysBestConnected.HandleSessionManagerChanged;
				alwaysBestConnected.SwitchingModeChanged -= sessionManager.UpdateSwitchingMode;
				alwaysBestConnected.AbcSpecialQosHandlingChanged -= sessionManager.UpdateSpecialQosHandling;
				sessionManager.Deinitialize();
				// The WWAN handlers are removed only if GetObject returns the instance that
				// Initialize subscribed.
				WwanManager wwanManager = WwanManager.GetObject();
				wwanManager.ConnectionAdded -= sessionManager.ConnectionAdded;
				wwanManager.ConnectionRemoved -= sessionManager.ConnectionRemoved;
				wwanManager.ConnectionUpdated -= sessionManager.ConnectionUpdated;
				wwanManager.ActionConnecting -= sessionManager.WwanConnectionEstablishing;
				wwanManager.ActionDisconnecting -= sessionManager.WwanConnectionBreaking;
				wwanManager.ConnectionEstablished -= sessionManager.WwanConnectionEstablished;
				wwanManager.ConnectionsChanged -= alwaysBestConnected.WwanConnectionsUpdate;
				wwanManager.RoamingChanged -= alwaysBestConnected.RoamingUpdate;
				wwanManager.ActionConnecting -= alwaysBestConnected.WwanActionConnecting;
				wwanManager.ActionDisconnecting -= alwaysBestConnected.WwanActionDisconnecting;
				LogMessage(TraceLevel.Info, "CM is deinitialized");
			}
		}

		/// <summary>
		/// If the session manager is null, this logs an error and returns without touching either
		/// manager. Otherwise it sets the session manager first and then the always-best-connected
		/// object.
		/// </summary>
		public static void SetActiveState(bool active) {
			using (new Tracer()) {
				if (sessionManager == null) {
					LogMessage(TraceLevel.Error, "Could not set BL active");
					return;
				}
				LogMessage(TraceLevel.Verbose, "Set BL active:" + active);
				sessionManager.SetActiveState(active);
				alwaysBestConnected.SetActiveState(active);
			}
		}

		/// <summary>
		/// The out value is set to 0 before any check, so every false result carries duration 0. A
		/// null connection returns false here without reaching the session manager.
		/// </summary>
		public static bool GetDuration(IConnection connection, out long duration) {
			duration = 0;
			if (connection == null || sessionManager == null) {
				return false;
			}
			return sessionManager.GetDuration(connection, out duration);
		}
		/// <summary>
		/// All four out values start at 0 for the early-return path. Unlike GetDuration, the
		/// connection is passed on without a null check.
		/// </summary>
		public static bool GetCurrentWlanData(IConnection connection, out long dataDownload, out long dataUpload, out long speedDown, out long speedUp) {
			dataDownload = dataUpload = speedDown = speedUp = 0;
			if (sessionManager == null) {
				return false;
			}
			return sessionManager.GetCurrentWlanData(connection, out dataDownload, out dataUpload, out speedDown, out speedUp);
		}
		/// <summary>
		/// Like GetDuration, a null session manager gives false with dataTransfer 0; the connection
		/// is passed on unchecked.
		/// </summary>
		public static bool GetDataTransfer(IConnection connection, out long dataTransfer) {
			dataTransfer = 0;
			if (sessionManager == null) {
				return false;
			}
			return sessionManager.GetDataTransfer(connection, out dataTransfer);
		}

		public static void WaitUntilFinished(int millisecondsTimeout) {
			sessionManager.WaitUntilFinished(millisecondsTimeout);
		}

		/// <summary>
		/// The managers are handed out through their interfaces; only the WLAN manager is reachable
		/// from outside the assembly.
		/// </summary>
		internal static IL2LanManager GetLanManager() { return lanManager; }
		public static IL2WlanManager GetWlanManager() { return wlanManager; }
		internal static IL2GlobalWifi GetGlobalWifi() { return globalWifi; }
		internal static IL2SessionManager GetSessionManager() { return sessionManager; }

		/// <summary>
		/// These methods forward action-id bookkeeping, updates and behaviour changes to the
		/// always-best-connected object unchanged.
		/// </summary>
		public static bool IsOutdatedAction(int actionId) { return alwaysBestConnected.IsOutdatedAction(actionId); }
		public static bool DecideAboutOldAbcAction(bool actionConfirmed, bool suspend, int actionId) { return alwaysBestConnected.DecideAboutOldAction(actionConfirmed, suspend, actionId); }
		public static void PerformAbcUpdate() { alwaysBestConnected.PerformUpdate(); }
		public static ICollection<IConnection> GetWlanConnections() { return alwaysBestConnected.GetWlanConnections(); }
		public static List<IConnection> GetWwanConnections() { return alwaysBestConnected.GetWwanConnections(); }
		public static void ChangeAbcBehaviour(SwitchingBehaviourMode mode, bool hasServiceOfWebSessions) { alwaysBestConnected.ChangeAbcBehaviour(mode, hasServiceOfWebSessions); }

		/// <summary>
		/// Every log line from this class goes through BusinessLogicLogger.
		/// </summary>
		private static void LogMessage(TraceLevel level, string message) {
			BusinessLogicLogger.LogMessage(level, message);
		}
	}
}
