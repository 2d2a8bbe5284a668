/*
 * Decides, in a single shared instance, which LAN, WLAN and WWAN connections to establish or
 * break. Handlers for LAN, WLAN, session, settings, SIM and roaming changes refresh the cached
 * connection lists under lockingObject and call ConnectionUpdate, which runs PerformRules to rank
 * candidates by priorities taken from the configured service modules. The resulting AbcDecision
 * passes through IsValidDecision, special QoS handling, suspend state, earlier decisions and
 * switch prevention, and is then carried out at once and announced through Notification, or
 * offered to a listener through DecisionRequest under an action id. DecideAboutOldAction takes the
 * reply, checks the id against the latest prompt, and either performs the actions or records them
 * as refused so the same set is not offered again. The prompted and decided lists plus
 * actionsConfirmed are the memory these steps share, and GetObject, LinkToObjects and Initialize
 * must run before any update reaches the rule engine.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ComponentModel;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.Data.OPCO;
using Galrotro.DataAccessor;
using Galrotro.Helpers;
using Galrotro.Localization;
using Galrotro.LogEngine;
using Galrotro.DeviceAccess.Factory;
using Galrotro.DeviceAccess.Contracts;
/*
 * Datei besorgt sich nun neu über LogEngine einen Logger
 */
namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Keeps all mutable state in instance fields; most entry points that change that state take
    /// lockingObject, and the private rule and action methods expect the caller to hold it already.
    /// </summary>
    internal class AlwaysBestConnected : IAlwaysBestConnected
    {
        #region private members

        readonly Logger logger = null;

        /// <summary>
        /// These collaborators stay null until LinkToObjects runs; ConnectionUpdate,
        /// DefaultSession, the prevention checks and the event helpers dereference them without
        /// null checks, so LinkToObjects has to come before any update.
        /// </summary>
        IL0DelegateHandler delegateHandler = null;
        ISessionManager sessionManager = null;
        ILanManager lanManager = null;
        IL2WlanManager wlanManager = null;
        /// <summary>
        /// Supplied by Initialize rather than LinkToObjects and set back to null by Deinitialize;
        /// ConnectionUpdate returns early as long as it does not report IsInitialized.
        /// </summary>
        IWwanManager wwanManager = null;

        /// <summary>
        /// Set as the last step of Initialize and cleared by Deinitialize; while false,
        /// ConnectionUpdate(AbcOverrideType) returns before any rule runs.
        /// </summary>
        bool isInitializedObj = false;

        /// <summary>
        /// Monitor shared by every update path; Monitor locks are reentrant, so the nested lock
        /// inside ConnectionUpdate succeeds for callers that already hold it.
        /// </summary>
        readonly Object lockingObject;

        /// <summary>
        /// Re-sort requests for the WLAN and WWAN lists, consumed by PerformRules: handlers set
        /// them true when priorities or list contents may have changed and false when only another
        /// source changed, so a LAN or session change leaves the current order as it is.
        /// </summary>
        bool orderWlanConnections;
        bool orderWwanConnections;
        /// <summary>
        /// Holds the triggering LAN change only while HandleLanManagerChanged runs its update, and
        /// is None otherwise; IsValidDecision reads it to allow breaking connections in the
        /// presence of LAN only when LAN devices changed.
        /// </summary>
        LanManagerChange lanChange;
        /// <summary>
        /// True only during the single update started by WwanConnectionsUpdate when a WWAN
        /// connection was added; SwitchPrevention blocks every switch under RestrictToNewWwan while
        /// it is false.
        /// </summary>
        bool wwanConnectionAdded;

        /// <summary>
        /// Cached connection lists, refilled in place by the managers' GetConnections calls and
        /// reordered in place by OrderWlanConnections and OrderWwanConnections.
        /// </summary>
        readonly List<IConnection> lanConnections;
        readonly List<IConnection> wlanConnections;
        readonly List<IWwanConnection> wwanConnections;

        /// <summary>
        /// actionIdCounter hands out prompt ids in PostponeActions, starting at 0; promptedActionId
        /// holds the id of the open prompt, or -1 after ClearPromptedAndDecidedActions, so any
        /// reply carrying an earlier id counts as outdated.
        /// </summary>
        int actionIdCounter;
        int promptedActionId;
        /// <summary>
        /// The actions offered in the open prompt; ArePromptedActions compares each new decision
        /// with them so an identical set is not offered a second time.
        /// </summary>
        readonly List<IConnection> promptedConnectActions;
        readonly List<IConnection> promptedDisconnectActions;
        /// <summary>
        /// The last action set that was carried out or refused, with actionsConfirmed telling
        /// which; AreDecidedActions uses them to repeat or skip an identical later decision without
        /// asking the listener again.
        /// </summary>
        readonly List<IConnection> decidedConnectActions;
        readonly List<IConnection> decidedDisconnectActions;
        bool actionsConfirmed;

        /// <summary>
        /// Holds the active flag, ABC method, switching and suspend modes and the prompt and
        /// prevent timers; it receives this instance when it is created in the constructor.
        /// </summary>
        AbcState abcState;

        /// <summary>
        /// The connection reported through SelectedConnectionUpdated: set to BestConnection when
        /// actions are performed and cleared to null in Manual mode.
        /// </summary>
        IConnection selectedConnection;

        #endregion

        #region singleton implementation

        /// <summary>
        /// Change masks: a change is handled only if it shares at least one flag with its mask.
        /// Example: a WLAN change of Scan passes RelevantWlanChange; PotentialWlanOverrideChange
        /// selects the disconnect flags that HandleWlanManagerChanged turns into an
        /// AbcOverrideType.
        /// </summary>
        const LanManagerChange RelevantLanChange = LanManagerChange.LanDevices | LanManagerChange.LanConnections;
        const SessionManagerChange RELEVANT_SESSION_CHANGE = SessionManagerChange.USIM | SessionManagerChange.ConnectionProfile | SessionManagerChange.Offline | SessionManagerChange.Vpn;
        const L2WlanManagerChange PotentialWlanOverrideChange = L2WlanManagerChange.Disconnected | L2WlanManagerChange.LastDisconnected;
        const L2WlanManagerChange RelevantWlanChange = L2WlanManagerChange.Scan | L2WlanManagerChange.Preference | L2WlanManagerChange.Level | PotentialWlanOverrideChange;

        private static readonly Object singletonLock = new Object();
        private static AlwaysBestConnected singleton = null;

        /// <summary>
        /// Singleton
        /// </summary>
        /// <returns>AbcMgr implementation</returns>
        internal static AlwaysBestConnected GetObject()
        {
            // Creates the instance lazily under a static lock so concurrent first calls receive
            // the same object; creation only builds empty state and links no managers.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new AlwaysBestConnected();
                }

                return singleton;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        private AlwaysBestConnected()
        {
            // Builds empty lists, empty action memory and the AbcState only; managers stay null
            // and isInitializedObj stays false until LinkToObjects and Initialize run.
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogicLayerLogger, "*ABC Mgr*");

            logger.Log(TraceLevel.Info, "ABC Module created");

            #region set empty references to other objects

            delegateHandler = null;
            sessionManager = null;
            lanManager = null;
            wlanManager = null;

            #endregion

            isInitializedObj = false;

            lanConnections = new List<IConnection>();
            wlanConnections = new List<IConnection>();
            wwanConnections = new List<IWwanConnection>();

            lanChange = LanManagerChange.None;

            lockingObject = new Object();

            promptedConnectActions = new List<IConnection>();
            promptedDisconnectActions = new List<IConnection>();
            decidedConnectActions = new List<IConnection>();
            decidedDisconnectActions = new List<IConnection>();

            #region create all sub-objects

            abcState = new AbcState(this);

            #endregion
        }

        #endregion

        #region methods called from other BLL objects

        /// <summary>
        /// Stores the four collaborators; every argument is checked before anything is assigned, so
        /// a call that throws ArgumentNullException leaves the previous references untouched.
        /// </summary>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler, ISessionManager sessionManager, ILanManager lanManager, IL2WlanManager wlanManager)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            if (sessionManager == null)
            {
                throw new ArgumentNullException("sessionManager");
            }

            if (lanManager == null)
            {
                throw new ArgumentNullException("lanManager");
            }

            if (wlanManager == null)
            {
                throw new ArgumentNullException("wlanManager");
            }

            this.delegateHandler = delegateHandler;
            this.sessionManager = sessionManager;
            this.lanManager = lanManager;
            this.wlanManager = wlanManager;
        }

        #endregion

        #region events

        /// <summary> Wird ausgelöst wenn eine Benachrichtigung über eine Aktion an den WatchDog geschickt wird</summary>
        public event System.Action<ActionNotificationEventArgs> Notification;
        /// <summary>Wird ausgelöst wenn eine Anfrage an den WatchDog zur Entscheidung ansteht ob eine Aktion ausgeführt wird</summary>
        public event System.Action<ActionDecisionRequestEventArgs> DecisionRequest;
        /// <summary>Wird ausgelöst wenn eine Änderung der Wlan-Verbindungen vorgenommen wurde</summary>
        internal event System.Action<ICollection<IConnection>> WlanConnectionsChanged;
        /// <summary>Wird ausgelöst wenn eine Änderung der ABC Methode vorgenommen wurde</summary>
        internal event Galrotro.Base.Contracts.Action AbcMethodSet;
        /// <summary>Wird ausgelöst wenn eine Änderung des SuspendMode vorgenommen wurde</summary>
        internal event Galrotro.Base.Contracts.Action SuspendModeChanged;
        /// <summary>Wird ausgelöst wenn eine Änderung des SwitchingModes vorgenommen wurde</summary>
        internal event System.Action<SwitchingBehaviourMode> SwitchingModeChanged;
        /// <summary>Wird ausgelöst wenn eine Verbindung getrennt werden soll</summary>
        public event Galrotro.Base.Contracts.Action<IConnection, DisconnectReason> AbcDisconnect;
        /// <summary>Wird ausgelöst wenn eine Änderung des SelectedConnections vorgenommen wurde</summary>
        internal event System.Action<IConnection> SelectedConnectionUpdated;
        /// <summary>Wird ausgelöst wenn sich das QoS-Handling ändert.</summary>
        internal event Galrotro.Base.Contracts.Action AbcSpecialQosHandlingChanged;

        #endregion

        #region properties

        /// <summary>
        /// Aktiviert die Always best Connected
        /// </summary>
        /// <param name="notActive">true wenn nicht aktiv</param>
        /// <param name="wwanAwareness">WwanMgr</param>
        internal void Initialize(bool notActive, IWwanManager wwanAwareness)
        {
            #region initialize ABC variables

            // Resets roaming state, sort flags, cached lists and action memory, takes the WWAN
            // manager, subscribes to four settings PropertyChanged events and finally marks the
            // object initialized. Each += adds another subscription, so every Initialize must be
            // paired with Deinitialize before it is called again.
            abcState.SetIsActive(!notActive);

            SetAbcMethod();

            // IsRoaming starts null, which keeps PerformRules from ranking WWAN connections until
            // a WWAN update reads the roaming state from the manager.
            IsRoaming = null;
            orderWlanConnections = false;
            orderWwanConnections = false;
            wwanConnectionAdded = false;

            lanConnections.Clear();
            wlanConnections.Clear();
            wwanConnections.Clear();

            actionIdCounter = 0;
            ClearPromptedAndDecidedActions();

            #endregion

            wwanManager = wwanAwareness;

            SuspendMode = false;

            // Each of these handlers triggers a re-sort and a full update; the national and
            // international handlers skip the update depending on the known roaming state.
            MisaliaSettings.Profile.National.PropertyChanged += this.AbcNationalSettingsUpdate;
            MisaliaSettings.Profile.International.PropertyChanged += this.AbcInternationalSettingsUpdate;
            MisaliaSettings.Profile.NonAbc.PropertyChanged += this.AbcQualalia93SettingsUpdate;
            MisaliaSettings.Profile.Sims.PropertyChanged += this.SimChanged;

            abcState.SetIsActive(!notActive);
            SetAbcMethod();

            lock (lockingObject)
            {
                ConnectionUpdate();
            }

            logger.Log(System.Diagnostics.TraceLevel.Info, "ABC is initialized (notActive={0}).", new object[] { notActive });
            isInitializedObj = true;
        }

        /// <summary>
        /// Abschaltung des Automatic Broadband Connection
        /// </summary>
        internal void Deinitialize()
        {
            // A call before Initialize, or a second call, only logs a warning and changes nothing.
            if (!isInitializedObj)
            {
                logger.Log(TraceLevel.Warning, "ABC Deinitialize(): ABC is not initialized.");
                return;
            }

            try
            {
                // Removes the same four handlers Initialize added, then clears state the same way
                // Initialize does, drops the WWAN manager and switches AbcState to inactive; an
                // exception on the way is logged rather than thrown.
                MisaliaSettings.Profile.National.PropertyChanged -= this.AbcNationalSettingsUpdate;
                MisaliaSettings.Profile.International.PropertyChanged -= this.AbcInternationalSettingsUpdate;
                MisaliaSettings.Profile.NonAbc.PropertyChanged -= this.AbcQualalia93SettingsUpdate;
                MisaliaSettings.Profile.Sims.PropertyChanged -= this.SimChanged;

                IsRoaming = null;
                orderWlanConnections = false;
                orderWwanConnections = false;
                wwanConnectionAdded = false;

                lanConnections.Clear();
                wlanConnections.Clear();
                wwanConnections.Clear();

                actionIdCounter = 0;
                ClearPromptedAndDecidedActions();

                wwanManager = null;

                abcState.SetIsActive(false);
                logger.Log(System.Diagnostics.TraceLevel.Info, "ABC Deinitialize(): is deinitialized.");

                isInitializedObj = false;
            }
            catch (Exception e)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, "ABC Deinitialize():", e.ToString());
            }
        }

        /// <summary>
        /// Aktiviert/Deaktiviert die ABC
        /// </summary>
        /// <param name="active">true wenn ABC genutzt wird</param>
        internal void SetActiveState(bool active)
        {
            // The rules rerun only when SetIsActive returns true; otherwise the call ends without
            // an update.
            if (!abcState.SetIsActive(active))
            {
                return;
            }

            lock (lockingObject)
            {
                ConnectionUpdate();
            }
        }

        /// <summary>
        /// ruft die WLAN-Verbindungen ab
        /// </summary>
        /// <returns>Liste der WLAN-Verbindungen</returns>
        internal ICollection<IConnection> GetWlanConnections()
        {
            ICollection<IConnection> result;

            lock (lockingObject)
            {
                // Returns the cached list object itself, which the update paths later clear,
                // refill and reorder in place.
                result = wlanConnections;
            }

            return result;
        }

        internal List<IConnection> GetWwanConnections()
        {
            // Copies the WWAN entries into a new list under the lock, so later refills of the
            // cache do not change the list the caller received.
            var list = new List<IConnection>();
            List<IConnection> result;
            lock (lockingObject)
            {
                foreach (var c in wwanConnections)
                {
                    list.Add(c);
                }
                result = list;
            }
            return result;
        }

        /// <summary>
        /// ruft die L2WLAN-Verbindungen ab
        /// </summary>
        /// <param name="connections">Liste der WLAN-Verbindungen</param>
        internal void GetWlanConnections(IList<IWlanConnection> connections)
        {
            if (connections == null)
            {
                throw new ArgumentNullException("connections");
            }

            // Clears the caller's list first, so it ends up holding only the current WLAN entries
            // in their current order.
            connections.Clear();
            lock (lockingObject)
            {
                foreach (IWlanConnection con in wlanConnections)
                {
                    connections.Add(con);
                }
            }
        }

        /// <summary>
        /// Gibt an ob die übergebende Id einer veralteten Aktion entspricht
        /// </summary>
        /// <param name="actionId">Id der Aktion</param>
        /// <returns>true wenn veraltet</returns>
        public bool IsOutdatedAction(int actionId)
        {
            // Compares only with the id of the open prompt; after the prompt state is cleared the
            // id is -1, so every reply to an earlier prompt is reported as outdated.
            if (actionId != promptedActionId)
            {
                logger.Log(TraceLevel.Warning, "Outdated action (id={0}, promptedId={1})!", actionId, promptedActionId);
                return true;
            }
            return false;
        }

        /// <param name="actionConfirmed">Wenn die Aktion bestätigt wurde</param>
        /// <param name="suspend">Wenn suspend ausgelöst wird</param>
        /// <param name="actionId">Id der Aktion</param>
        public bool DecideAboutOldAction(bool actionConfirmed, bool suspend, int actionId)
        {
            // Handles a reply to DecisionRequest: an outdated id returns false with no change;
            // suspend switches into suspend mode and steps it down; a refusal records the prompted
            // actions as refused and returns false; a confirmation performs them and returns the
            // result of PerformActions.
            logger.Log(TraceLevel.Verbose, "DecideAboutOldAction(): enter => confirmed = {0}; suspend = {1}; actionId = {2}", actionConfirmed, suspend, actionId);

            lock (lockingObject)
            {
                if (IsOutdatedAction(actionId))
                {
                    logger.Log(TraceLevel.Info, "DecideAboutOldAction(): exit => Outdated action");
                    return false;
                }

                if (suspend)
                {
                    abcState.SuppressClearActions = true;
                    SuspendMode = true;
                    StepDownSuspendMode();
                }

                if (!actionConfirmed)
                {
                    logger.Log(TraceLevel.Info, "Action (id={0}) refused!", actionId);
                    SkipActions(promptedConnectActions, promptedDisconnectActions);
                    logger.Log(TraceLevel.Info, "DecideAboutOldAction(): exit => action not confirmed");
                    return false;
                }

                logger.Log(TraceLevel.Info, "DecideAboutOldAction(): exit => action confirmed");

                // PerformActions copies these lists before it clears the prompted lists, so
                // passing the live prompted lists here does not lose the actions.
                List<IConnection> connectActions = promptedConnectActions;
                List<IConnection> disconnectActions = promptedDisconnectActions;

                bool result = PerformActions(connectActions, disconnectActions);
                return result;
            }
        }

        /// <summary>
        /// Methode zur Veranlassung einer ABC Updates für CIM-/SPARK-Komponente
        /// </summary>
        internal void PerformUpdate()
        {
            logger.Log(TraceLevel.Verbose, "PerformAbcUpdate");

            lock (lockingObject)
            {
                // Asks for a re-sort of both lists before the update so that changed priorities
                // are reflected in the order; ChangeAbcBehaviour ends with this call.
                orderWlanConnections = true;
                orderWwanConnections = true;
                ConnectionUpdate();
            }
        }

        #region abc state management

        /// <summary>
        /// ruft die ABC Methode ab
        /// </summary>
        public AbcMethodType AbcMethod
        {
            get
            {
                return abcState.AbcMethod;
            }
        }

        /// <summary>
        /// Ruft den Modus der Verbindung-Umschaltung ab oder setzt ihn.
        /// </summary>
        public SwitchingBehaviourMode SwitchingMode
        {
            get
            {
                return abcState.SwitchingMode;
            }
            set
            {
                abcState.SwitchingMode =  value;
            }
        }

        /// <summary>
        /// Ruft den Modus der Verbindung-Umschaltung via Button ab.
        /// </summary>
        internal SwitchingBehaviourMode OnButtonSwitchingMode
        {
            get
            {
                return abcState.OnButtonSwitchingMode;
            }
        }

        /// <summary>
        /// Gibt an ob die ABC Methode gerade gesperrt ist oder nicht
        /// </summary>
        internal bool SuspendMode
        {
            get
            {
                return abcState.SuspendMode;
            }
            set
            {
                abcState.SuspendMode = value;
            }
        }

        /// <summary>
        /// Gibt an ob ABC aktiviert ist in 'settings.xml'
        /// </summary>
        public bool HasAbc
        {
            get
            {
                return OpcoSettings.Profile.Features.ABC;
            }
        }

        /// <summary>
        /// Gibt an ob sich ABC im DSL-Modus befindet
        /// </summary>
        public bool IsAbcFullMode
        {
            get
            {
                return AbcMethod == AbcMethodType.Full;
            }
        }

        /// <summary>
        /// Gibt an ob sich ABC im Spezialmodus befindet (AbcSwitchingBehaviour.HasSpecialModeChange == true)
        /// </summary>
        public bool HasSpecialModeChange
        {
            get
            {
                return  OpcoSettings.Profile.AlwaysBestConnected.SwitchingBehaviour.HasSpecialModeChange;
            }
        }

        /// <summary>
        /// Gibt an ob ein Verbinden im internationalen Modus 
        /// immer als corporate Verbindung (mit Option corporatAnchorpoint, i.d. Regel 65218) aufgebaut wird.
        /// </summary>
        public bool InCorporateScenario
        {
            get
            {
                return MisaliaSettings.Profile.ABC.InCorporateScenario;
            }
            set
            {
                MisaliaSettings.Profile.ABC.InCorporateScenario = value;
            }
        }

        /// <summary>
        /// Gibt an ob für die Corporate Verbindungen der "corporateAnchorpoint"-Schalter aktiv ist.
        /// </summary>
        public bool HasCorporateAnchorpoint
        {
            get
            {
                return MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint;
            }
        }

        /// <summary>
        /// lokale Methode für '_bPromptSuspended' (i.d. Regel 112215)
        /// </summary>
        public bool PromptWhenSuspended
        {
            get
            {
                return MisaliaSettings.Profile.Notification.ShowSuspendModeNotification;
            }
            set
            {
                MisaliaSettings.Profile.Notification.ShowSuspendModeNotification = value;
            }
        }

        /// <summary>
        /// Ruft ab: IsSpecialManualSuspendMethod IS => true und HasAbc => true
        /// </summary>
        public bool IsSpecialManualSuspendMethod
        {
            get
            {
                // True only when the configured suspend method is Manual and the ABC feature flag
                // is on as well.
                bool IsSpec = (MisaliaSettings.Profile.SwitchingBehaviour.SuspendMethod == AbcSuspendMethod.Manual);
                return (IsSpec && HasAbc);
            }
        }

        /// <summary>
        /// Lokale Methode für '_bAskBeforeSwitchingAbcBehaviour'(i.d.Regel 110100)
        /// </summary>
        public bool AskBeforeSwitchingAbcBehaviour
        {
            get
            {
                return MisaliaSettings.Profile.Notification.AskBeforeSwitchingAbcBehaviour;
            }
            set
            {
                MisaliaSettings.Profile.Notification.AskBeforeSwitchingAbcBehaviour = value;
            }
        }

        /// <summary>
        /// Holt die Standard-Session von SessionManager
        /// </summary>
        internal ISession DefaultSession
        {
            get
            {
                // Needs LinkToObjects to have run first, because sessionManager is null until
                // then.
                return sessionManager.GetDefaultSession();
            }
        }

        /// <summary>
        /// Ruft ab, ob der aktuelle Anchorpoint ein nationaler oder internationaler Anchorpoint ist
        /// </summary>
        public bool? IsRoaming
        {
            // Null until Init4WwanConnectionsUpdate reads it from the WWAN manager, and reset to
            // null by Initialize and Deinitialize; while null, PerformRules skips the WWAN rules
            // and both roaming-dependent settings handlers still run their update.
            get;
            private set;
        }

        /// <summary>
        /// ruft die aktuell beste Verbindung ab
        /// </summary>
        internal IConnection BestConnection
        {
            // Reset to null at the start of each PerformRules run and set to the connectable or
            // connected candidate with the lowest priority number; SwitchPrevention, ExtraPrompts,
            // SetUpSwitchingBehavior and PerformActions read it after the rules have run.
            get;
            private set;
        }

        /// <summary>
        /// Ruft den Zustand des QoS-Handlings ab (IsSpecial = true => QoS und Windows-Profil muss zusammenpassen).
        /// </summary>
        public bool SpecialQosHandling { get; private set; }

        #endregion

        #endregion

        #region state management methods

        public void SetAbcMethod()
        {
            abcState.SetAbcMethod();
        }

        #endregion

        internal void StepDownSuspendMode()
        {
            abcState.StepDownSuspendMode();
        }

        #region private methods

        /// <summary>
        /// primiert die Suspend-Mode
        /// </summary>
        /// <param name="value">suspend</param>
        internal void SetSuspendMode(bool value)
        {
            SuspendMode = value;
        }

        private bool ExistBearerSettingsTwice(ref bool bearerExist, string bearerName)
        {
            // Marks a bearer type as seen; seeing it a second time logs an error and returns true,
            // which makes GetAbcBearerSettings reject the whole configuration.
            if (bearerExist)
            {
                logger.Log(TraceLevel.Error, "GetAbcBearerSettings(): {0} settings are found twice!", new object[] { bearerName });
                return true;
            }
            bearerExist = true;
            return false;
        }

        /// <summary>
        /// ruft die ABC Bearer-Settings ab
        /// </summary>
        /// <returns>BearerSettings</returns>
        private List<AbcBearerSetting> GetAbcBearerSettings()
        {
            // Turns the current service modules into bearer settings whose priority is the
            // module's index in the list, so lower numbers win. SpeedOptimization entries are
            // skipped but still use up an index. Example: modules Lan, SpeedOptimization, Wwan
            // give Lan priority 0 and Wwan priority 2.
            bool lanExist = false;
            bool preferredWlanExist = false;
            bool otherWlanExist = false;
            bool wwanExist = false;
            bool webSessionsExist = false;

            // For every method other than Full the second ServiceModules argument is forced to
            // true; the first argument, IsRoaming == true, turns a null roaming state into false.
            bool isRoaming     = AbcMethod != AbcMethodType.Full ? true : false; // Erzwinge bei AbcMethodType.Lite das setzen von isRoaming = TRUE

            IList<Galrotro.Data.OPCO.ServiceModule> serviceModules = MisaliaSettings.ServiceModules(IsRoaming == true, isRoaming);

            List<AbcBearerSetting> bearerSettings = new List<AbcBearerSetting>( serviceModules.Count);

            Galrotro.Data.OPCO.ServiceModule current = null;

            for (int i = 0; i < serviceModules.Count; i++)
            {
                current = serviceModules[i];

                AbcBearerType abcBearerType = AbcBearerType.Lan;
                switch (current.ModuleType)
                {
                    case RankModuleType.SpeedOptimization:
                        continue;

                    case RankModuleType.Lan:
                        // A duplicate bearer type, like an unknown module type below, returns
                        // null, and PerformRules then ends without producing a decision.
                        if (ExistBearerSettingsTwice(ref lanExist, "Lan")) return null;
                        abcBearerType = AbcBearerType.Lan;
                        break;

                    case RankModuleType.PreferredWlan:
                        if (ExistBearerSettingsTwice(ref preferredWlanExist, "PreferredWlan")) return null;
                        abcBearerType = AbcBearerType.PreferredWlan;
                        break;

                    case RankModuleType.OtherWlan:
                        if (ExistBearerSettingsTwice(ref otherWlanExist, "OtherWlan")) return null;
                        abcBearerType = AbcBearerType.OtherWlan;
                        break;

                    case RankModuleType.Wwan:
                        if (ExistBearerSettingsTwice(ref wwanExist, "Wwan")) return null;
                        abcBearerType = AbcBearerType.Wwan;
                        break;

                    case RankModuleType.WebSessions:
                        if (ExistBearerSettingsTwice(ref webSessionsExist, "WebSessions")) return null;
                        abcBearerType = AbcBearerType.WebSessions;
                        break;

                    default:
                        logger.Log(TraceLevel.Error, "Unknown settings are found (type={0})!", new object[] { current.ModuleType });
                        return null;
                }

                AbcBearerSetting bearerSetting = new AbcBearerSetting(abcBearerType, current.Enabled);
                bearerSetting.priority = i;
                bearerSetting.connectEnabled = current.AutoConnect;
                bearerSetting.disconnectEnabled = current.AutoDisconnect;

                bearerSettings.Add(bearerSetting);

                logger.Log(TraceLevel.Info, bearerSetting.ToString());
            }

            // An empty result, for example a module list holding only SpeedOptimization entries,
            // is rejected in the same way as a duplicate.
            if (bearerSettings == null || bearerSettings.Count < 1)
            {
                logger.Log(TraceLevel.Error, "GetAbcBearerSettings(): List of bearer settings is not correct!");
                return null;
            }

            return bearerSettings;
        }

        /// <summary>
        /// sortiert die WLAN Verbindungen
        /// Sortierung aufsteigend
        /// zuerst verbundene Verbindungen, dann Preferred, Match, Other, Unknown
        /// </summary>
        private void OrderWlanConnections(bool preferredHasPriority)
        {
            // Rebuilds the list in four groups, each keeping its previous relative order:
            // connected entries, then the favoured profiles (Preferred flag equal to
            // preferredHasPriority), then the other profiles, then entries without a WLAN profile.
            // Entries whose IsValidObject is false are dropped from the list entirely.
            List<IConnection> connected = new List<IConnection>();
            var preferred = new List<IConnection>();
            var other = new List<IConnection>();
            var unknown = new List<IConnection>();

            foreach (var con in wlanConnections)
            {
                if (con.IsValidObject)
                {
                    if (con.Status == ConnectionStatus.Connected)
                    {
                        connected.Add(con);
                    }
                    else
                    {
                        var profile = con.Profile as IWlanConnectionProfile;
                        if (profile == null)
                        {
                            unknown.Add(con);
                        }
                        else if (profile.Preferred == preferredHasPriority)
                        {
                            preferred.Add(con);
                        }
                        else
                        {
                            other.Add(con);
                        }
                    }
                }
            }

            wlanConnections.Clear();
            wlanConnections.AddRange(connected);
            wlanConnections.AddRange(preferred);
            wlanConnections.AddRange(other);
            wlanConnections.AddRange(unknown);
        }

        /// <summary>
        /// sortiert die WWAN-Kommunikationswege
        /// Sortierung aufsteigend
        /// zuerst verbundene Profile, dann Normale oder Websessions je nach Subscribtion/Roaming
        /// </summary>
        private void OrderWwanConnections(bool webSessionsHasPriority)
        {
            // Same scheme for WWAN: connected entries first, then those whose web-session flag
            // equals webSessionsHasPriority, then the rest; invalid objects are dropped and there
            // is no group for unknown entries.
            List<IWwanConnection> connected = new List<IWwanConnection>();
            var preferred = new List<IWwanConnection>();
            var other = new List<IWwanConnection>();
            bool isWebSession;

            foreach(var con in wwanConnections)
            { 
                if (con.IsValidObject)
                {
                    if (con.Status == ConnectionStatus.Connected)
                    {
                        connected.Add(con);
                    }
                    else
                    {
                        isWebSession = false;
                        if (con.IsWebSession.Value)
                        {
                            isWebSession = true;
                        }

                            if (isWebSession == webSessionsHasPriority)
                            {
                                preferred.Add(con);
                            }
                            else
                            {
                                other.Add(con);
                            }                      

                    }
                }
            }
            
            wwanConnections.Clear();
            wwanConnections.AddRange(connected);
            wwanConnections.AddRange(preferred);
            wwanConnections.AddRange(other);
            logger.Log(TraceLevel.Verbose, "OrderWwanConnections found {0}", wwanConnections.Count);
        }

        /// <summary>
        /// Initialisierung der AbcConnectionPriority
        /// </summary>
        private bool InitAbcConnectionPriority(ref AbcConnectionPriority abcLan, ref AbcConnectionPriority abcPrefWLan, ref AbcConnectionPriority abcWWan, ref AbcConnectionPriority abcOtherWLan, ref AbcConnectionPriority abcWebSes, ref int highestPriorityValue)
        {
                // Fills the five bearer priorities from the settings and returns false when the
                // settings are rejected. highestPriorityValue becomes twice the number of settings
                // and serves as the no-candidate value above the real priorities; with 4 settings
                // it is 8. A bearer type without a setting keeps that value and the flags the
                // caller created it with.
                List<AbcBearerSetting> abcBearerSettings = GetAbcBearerSettings();
                if (abcBearerSettings == null)
                {
                    return false;
                }

                highestPriorityValue = abcBearerSettings.Count * 2;
                abcLan.priority = highestPriorityValue;
                abcPrefWLan.priority = highestPriorityValue;
                abcWWan.priority = highestPriorityValue;
                abcOtherWLan.priority = highestPriorityValue;
                abcWebSes.priority = highestPriorityValue;

                // A matching setting replaces the whole priority object, so the value assigned
                // above survives only for bearer types that have no setting.
                for (int i = 0; i < abcBearerSettings.Count; i++)
                {
                    AbcBearerSetting abcBearerSetting = abcBearerSettings[i];
                    switch (abcBearerSetting.type)
                    {
                        case AbcBearerType.Lan:
                            abcLan = new AbcConnectionPriority(abcBearerSetting);
                            continue;

                        case AbcBearerType.PreferredWlan:
                            abcPrefWLan = new AbcConnectionPriority(abcBearerSetting);
                            continue;

                        case AbcBearerType.OtherWlan:
                            abcOtherWLan = new AbcConnectionPriority(abcBearerSetting);
                            continue;

                        case AbcBearerType.Wwan:
                            abcWWan = new AbcConnectionPriority(abcBearerSetting);
                            continue;

                        case AbcBearerType.WebSessions:
                            abcWebSes = new AbcConnectionPriority(abcBearerSetting);
                            continue;

                        default:
                            continue;
                    }
                }

                return true;
        }

        /// <summary>
        /// Überprüft ob die Verbindung gültig ist
        /// </summary>
        private bool IsConnectionValid(IWlanConnection wlanConnection)
        {
            // Requires a WLAN profile and a status other than Invalid; PerformRules skips entries
            // that fail and afterwards casts Profile to IWlanConnectionProfile relying on this
            // check.
            IWlanConnectionProfile profile = wlanConnection.Profile as IWlanConnectionProfile;

            if ((profile == null) || (wlanConnection.Status == ConnectionStatus.Invalid))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// überprüft ob die Verbinung ein Wisper fähiges WLAN ist
        /// </summary>
        /// <param name="abcConnection">Profil oder Verbindung</param>
        /// <returns>true wenn es sich um eine WISPr fähige Verbindung handelt</returns>
        private bool IsWisprConnection(AbcConnectionPriority abcConnection)
        {
            // Only WLAN connections can be WISPr connections; anything else, including a null
            // connection, gives false.
            IWlanConnection wlanConnection = abcConnection.connection as IWlanConnection;
            if (wlanConnection == null)
            {
                return false;
            }
            return wlanConnection.IsWISPrConnection();
        }

        private void SetUp4Wispr(ref AbcConnectionPriority abcConnection)
        {
            // For a WISPr WLAN that the settings allow to connect, connecting stays allowed only
            // while the session manager reports a valid SIM; IsWisprToDisconnect later acts on the
            // flag set here.
            if (!abcConnection.ConnectEnabled)  // Enabled
            {
                return;    // WLAN-Profile connect is disabled. Nothing to be done.
            }

            if (!IsWisprConnection(abcConnection))
            {
                return; // Nothing to do
            }

            abcConnection.ConnectEnabled = sessionManager.IsSimValid();
            logger.Log(TraceLevel.Verbose, "SetUp4Wispr connectEnabled = {0}", abcConnection.ConnectEnabled);
        }

        private bool IsWisprToDisconnect(AbcConnectionPriority abcConnection, ref AbcDecision abcDecision)
        {

            // Breaks a connected WISPr WLAN whose connect flag is off, whether from the settings
            // or from SetUp4Wispr, as a hidden special-handling action, unless it came up as the
            // mobile-only default session or no SIM is current. A true result tells the caller the
            // entry is already handled, so the normal keep-or-break choice skips it.
            if (abcConnection.ConnectEnabled)  // Not disabled
            {
                return false;
            }

            if (!IsWisprConnection(abcConnection))
            {
                return false;  // Nothing to do
            }

            if (((IWlanConnection)abcConnection.connection).ConnectReason == ConnectReason.MobileOnlyDefaultSession)
            {
                return false; // automated Wispr connect should not be disconnected by WISPr handling
            }

            if (MisaliaSettings.Profile.Sims.Current == null)
            {
                return false;  // No valid Sim, ignore disconnect command
            }

            abcDecision.ToBeBroken.Add(abcConnection.connection);
            abcDecision.IsSpecialHandling = true;
            abcDecision.IsHiddenAction = true;
            logger.Log(TraceLevel.Info, "IsWisprToDisconnect() => WISPr-connection {0} must be brocken.", abcConnection.connection.Name);

            return true;
        }
     
        private bool IsRouteableConnection(IWlanConnection con)
        {
            // QoS-capable and WISPr WLAN connections are the ones PerformRules tracks for its QoS
            // conflict handling.
            if (con is IQosWlanConnection)
            {
                return true;
            }
            if (con.IsWISPrConnection())
            {
                return true;
            }
            return false;
        }

        private void SetRoutedConnection(IWlanConnection con, ref IWlanConnection bestRoutedWlanConnection)
        {
            // Stores the connection when it is QoS-capable or WISPr; PerformRules calls this only
            // after IsRouteableConnection, so one of the two branches always applies there.
            if (con is IQosWlanConnection)
            {
                bestRoutedWlanConnection = con as IQosWlanConnection;
                return;
            }
            if (con.IsWISPrConnection())
            {
                bestRoutedWlanConnection = con;
            }
        }

        /// <summary>
        /// Decides whether PerformRules may drop a connected WWAN in favour of this connected WLAN;
        /// the answer is false while a QoS check has not succeeded or while the connection is not
        /// logged in.
        /// </summary>
        private bool IsRoutedSwappable(IWlanConnection routedCon)
        {
            //Only possible to switch after successful og QoS check => need QoS check
            if (routedCon is IQosWlanConnection)
            {
                if (((IQosWlanConnection)routedCon).Quality != QosCheckResult.Success)
                {
                    return false;
                }
            }

            //If it is established and not yet logged in => perform login
            return routedCon.IsLoggedIn;
        }

        /// <summary>
        /// Only a QoS WLAN with a Failed quality result counts as unusable; non-QoS connections and
        /// pending results count as usable, which keeps PerformRules from bringing up WWAN as a
        /// fallback.
        /// </summary>
        private bool IsRoutedUseable(IWlanConnection routedCon)
        {
            if (routedCon is IQosWlanConnection)
            {
                if (((IQosWlanConnection)routedCon).Quality == QosCheckResult.Failed)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// überprüft ob AbcConnection verbindbar ist
        /// </summary>
        /// <returns>true wenn verbindbar</returns>
        private bool IsConnectable(AbcConnectionPriority abcConnection)
        {
            // A disabled connect flag rules out any bearer; WWAN and WLAN then get their own
            // checks, and any other type, such as LAN, counts as connectable.
            if (!abcConnection.ConnectEnabled)
            {
                return false;
            }

            IWwanConnection wwanCon = abcConnection.connection as IWwanConnection;
            if (wwanCon != null)
            {
                return IsConnectable(wwanCon);
            }

            IWlanConnection wlanCon = abcConnection.connection as IWlanConnection;
            if (wlanCon == null)
            {
                return true;
            }

            return IsConnectable(wlanCon);
        }

         /// <summary>
        /// überprüft ob WWAN-Kommunikationsweg verbindbar ist
        /// </summary>
        /// <returns>true wenn verbindbar</returns>
        private bool IsConnectable(IWwanConnection con)
        {
            logger.Log(TraceLevel.Verbose, "IsConnectable(Wwan): enter;");
            // Disconnects that came from the mobile band UI or from the mobile-only timer are not
            // undone automatically.
            if (con.DisconnectReason == DisconnectReason.MobileBandUiUsimModeSave || 
                con.DisconnectReason == DisconnectReason.MobileBandUiClose ||
                con.DisconnectReason == DisconnectReason.TimerMobileOnly)
            {
                logger.Log(TraceLevel.Verbose, "IsConnectable(Wwan): exit => false; DisconnectReason = {0}", con.DisconnectReason);
                return false;
            }

            // The remaining check reads device-wide mobile connection data rather than anything
            // from con; a DSPlus or HSPAPlus bearer makes the connection non-connectable.
            IL1MobileConnectionServices connectionServices = DeviceAccessFactory.GetInstanceOf<IL1MobileConnectionServices>();
            ConnectionData data = connectionServices.ReadMobileConnectionData();

            if ((data.Bearer == Bearer.DSPlus) || (data.Bearer == Bearer.HSPAPlus))
            {
                logger.Log(TraceLevel.Verbose, "IsConnectable(Wwan): exit => false; Bearer = " + data.Bearer.ToString());
                return false;
            }

            logger.Log(TraceLevel.Verbose, "IsConnectable(Wwan): exit => true;");
            return true;
        }

        /// <summary>
        /// überprüft ob WLAN-Verbindung verbindbar ist
        /// </summary>
        /// <returns>true wenn verbindbar</returns>
        private bool IsConnectable(IWlanConnection con)
        {
            // Global WiFi connections are never connected by these rules; for all others the last
            // disconnect reason decides.
            if (con.IsGlobalWiFiConnection())
            {
                return false;
            }

            return IsReconnectable(con);
        }

        /// <summary>
        /// überprüft ob Reconnect mit Fehler beim letzen Verbindungsaufbau nicht möglich
        /// </summary>
        /// <returns>true wenn wiederholt verbunden werden sollte</returns>
        private bool IsReconnectable(IWlanConnection con)
        {
            // The listed disconnect reasons block an automatic reconnect; any other reason,
            // including the default one, allows it.
            DisconnectReason reason = con.DisconnectReason;

            switch(reason)
            {
                case DisconnectReason.UnexpectedWsmState:
                case DisconnectReason.QosWiFiNoInternetConnectivity:
                case DisconnectReason.QosWiFiForcedAPChange:
                case DisconnectReason.QosWiFiNoAPAutomaticMode:
                case DisconnectReason.QosWiFiWeakSignal:
                case DisconnectReason.QosWiFiNotSupported:
                case DisconnectReason.QosWiFiRadioConflict:
                case DisconnectReason.Nightmode:
                case DisconnectReason.OpenInternetProfile:
                case DisconnectReason.OtherError:
                case DisconnectReason.SupportedSecurity:
                case DisconnectReason.IncompleteCredentials:
                case DisconnectReason.NetworkHasChanged:
                case DisconnectReason.QosBusyReconnectRefused:
                    return false;
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// ausführen der Regeln
        /// </summary>
        private bool PerformRules(ref AbcDecision abcDecision)
        {
            // Sorts every candidate into three lists, lower priority numbers winning:
            // connectedAbcs (connected and kept, no auto-disconnect), connectAbcs (not connected
            // but connectable) and disconnectAbcs (connected with auto-disconnect). It tracks the
            // best priority of each list, logged as U, A and E, plus the best connectable priority
            // overall, which also sets BestConnection. Returns false only when the bearer settings
            // are rejected.
            BestConnection = null;
            abcDecision.Reset();

            // The starting value of 100 is replaced inside InitAbcConnectionPriority before any
            // comparison uses it.
            int highestPriorityValue = 100;
            AbcConnectionPriority abcLan = new AbcConnectionPriority(null, highestPriorityValue, false, false);
            AbcConnectionPriority abcPrefWLan = new AbcConnectionPriority(null, highestPriorityValue, false, false);
            AbcConnectionPriority abcWWan = new AbcConnectionPriority(null, highestPriorityValue, false, false);
            AbcConnectionPriority abcOtherWLan = new AbcConnectionPriority(null, highestPriorityValue, false, false);
            AbcConnectionPriority abcWebSes = new AbcConnectionPriority(null, highestPriorityValue, false, false);

            if (!InitAbcConnectionPriority(ref abcLan, ref abcPrefWLan, ref abcWWan, ref abcOtherWLan, ref abcWebSes, ref highestPriorityValue))
            {
                return false;
            }

            List<AbcConnectionPriority> connectedAbcs = new List<AbcConnectionPriority>();
            List<AbcConnectionPriority> connectAbcs = new List<AbcConnectionPriority>();
            List<AbcConnectionPriority> disconnectAbcs = new List<AbcConnectionPriority>();

            // All four best values start at the no-candidate value, so an empty category never
            // beats a real priority. Example with 4 settings: no kept connection leaves U at 8.
            int highestPrioConnectedManagedValue = highestPriorityValue;
            int highestPrioConnectDesiredValue = highestPriorityValue;
            int highestPrioDisconnectDesiredValue = highestPriorityValue;
            int highestPrioConnectableValue = highestPriorityValue;

            IWlanConnection bestRoutedWlanConnection = null;
            int bestRoutedWlanPriority = highestPriorityValue;
            bool bestRoutedWlanIsDisconnected = false;

            IWwanConnection bestWwanConnection = null;
            int bestWwanPriority = highestPriorityValue;
            bool bestWwanIsDisconnected = false;

            #region Lan rules

            // A connected LAN entry always counts as kept and as established; these rules never
            // connect or break a LAN connection.
            foreach (ILanConnection lanCon in lanConnections)
            {
                if (lanCon.IsValidObject && lanCon.Status == ConnectionStatus.Connected)
                {
                    AbcConnectionPriority currCon = new AbcConnectionPriority(lanCon, abcLan.priority, abcLan.ConnectEnabled, abcLan.disconnectEnabled);
                    connectedAbcs.Add(currCon);
                    // Assigned rather than compared because LAN is processed first and every LAN
                    // entry shares the same priority.
                    highestPrioConnectedManagedValue = abcLan.priority;

                    // Strictly less than: on a tie the candidate seen earlier stays
                    // BestConnection, and the order is LAN, then WLAN, then WWAN.
                    if (abcLan.priority < highestPrioConnectableValue)
                    {
                        highestPrioConnectableValue = abcLan.priority;
                        BestConnection = lanCon;
                    }

                    abcDecision.Established.Add(lanCon);
                }
            }

            #endregion
            #region WLAN rules
            
            if (wlanConnections.Count > 0)
            {
                if (orderWlanConnections)
                {
                    // Ties between the preferred and the other WLAN priority favour preferred
                    // profiles; sorting happens before the loop, so within one priority the first
                    // entry in list order wins the strict comparisons below.
                    bool preferredHasPriority = abcPrefWLan.priority <= abcOtherWLan.priority;
                    OrderWlanConnections(preferredHasPriority);
                }

                foreach (IWlanConnection wlanConn in wlanConnections)
                {
                    AbcConnectionPriority abcCConn = null;
                    
                    if (IsConnectionValid(wlanConn))
                    {

                        // Preferred profiles take the PreferredWlan priority and flags and all
                        // others the OtherWlan ones; a new object is built per entry so the
                        // connection and the WISPr flag are set per connection.
                        if (((IWlanConnectionProfile)wlanConn.Profile).Preferred)
                        {
                            abcCConn = new AbcConnectionPriority(abcPrefWLan);
                        }
                        else
                        {
                            abcCConn = new AbcConnectionPriority(abcOtherWLan);
                        }             
                        abcCConn.connection = wlanConn;

                        SetUp4Wispr(ref abcCConn);        
                        logger.Log(TraceLevel.Info, abcCConn.ToString());
                        
                        // Only Connected counts here; a WLAN that is still Connecting goes down
                        // the not-connected branch as a connect candidate.
                        bool connectedStatus = ( wlanConn.Status == ConnectionStatus.Connected );

                        if (connectedStatus || IsConnectable(abcCConn))
                        {
                            if (abcCConn.priority < highestPrioConnectableValue)
                            {
                                highestPrioConnectableValue = abcCConn.priority;
                                BestConnection = wlanConn;
                            }

                            if (connectedStatus)
                            {
                                // A connected WLAN without auto-disconnect is kept; with
                                // auto-disconnect it becomes a disconnect candidate, and the best
                                // routed one among those is remembered as connected for the QoS
                                // check.
                                if (!abcCConn.disconnectEnabled)
                                {
                                    connectedAbcs.Add(abcCConn);
                                    if (abcCConn.priority < highestPrioConnectedManagedValue)
                                    {
                                        highestPrioConnectedManagedValue = abcCConn.priority;
                                    }
                                }
                                else
                                {
                                    disconnectAbcs.Add(abcCConn);
                                    if (abcCConn.priority < highestPrioDisconnectDesiredValue)
                                    {
                                        highestPrioDisconnectDesiredValue = abcCConn.priority;
                                    }

                                    if (abcCConn.priority < bestRoutedWlanPriority && IsRouteableConnection(wlanConn))
                                    {
                                        SetRoutedConnection(wlanConn, ref bestRoutedWlanConnection);
                                        bestRoutedWlanPriority = abcCConn.priority;
                                        bestRoutedWlanIsDisconnected = false;
                                    }
                                }
                            }
                            else
                            {
                                // Not connected but connectable: a connect candidate, and the best
                                // routed one is remembered as disconnected.
                                connectAbcs.Add(abcCConn);
                                if (abcCConn.priority < highestPrioConnectDesiredValue)
                                {
                                    highestPrioConnectDesiredValue = abcCConn.priority;
                                }

                                if (abcCConn.priority < bestRoutedWlanPriority && IsRouteableConnection(wlanConn))
                                {
                                    SetRoutedConnection(wlanConn, ref bestRoutedWlanConnection);
                                    bestRoutedWlanPriority = abcCConn.priority;
                                    bestRoutedWlanIsDisconnected = true;
                                }
                            }
                        }
                    }
                }
            }

            #endregion
            #region WWAN rules
            logger.Log(TraceLevel.Info, "PerformRules(): IsRoaming not null = {0}", IsRoaming.HasValue);

            if (wwanConnections.Count > 0)
            {
                // WWAN connections are ranked only once the roaming state is known.
                if (IsRoaming != null)
                {

                    if (orderWwanConnections)
                    {
                        // Strictly greater: on equal priorities ordinary WWAN entries sort before
                        // web sessions.
                        bool WebSessionsHasPriority = abcWWan.priority > abcWebSes.priority;
                        OrderWwanConnections(WebSessionsHasPriority);
                    }

                    foreach (IWwanConnection con in wwanConnections)
                    {
                        // Unlike WLAN, Connecting counts as connected here, so a WWAN that is
                        // being set up is kept or broken rather than offered for connecting.
                        bool isConnected = con.Status == ConnectionStatus.Connected || con.Status == ConnectionStatus.Connecting;
                        bool IsWebSession = false;

                        if (con.IsWebSession.Value)
                        {
                            IsWebSession = true;
                        }

                        // Web sessions use the WebSessions priority and flags, all other WWAN
                        // entries the Wwan ones.
                        int priority = highestPriorityValue;
                        if (IsWebSession)
                        {
                            priority = abcWebSes.priority;
                        }
                        else
                        {
                            priority = abcWWan.priority;
                        }

                        AbcConnectionPriority abcCon = null;
                        bool connectAutomatically = false;
                        bool disconnectAutomatically = false;
                        if (IsWebSession)
                        {
                            connectAutomatically = abcWebSes.ConnectEnabled;
                            disconnectAutomatically = abcWebSes.disconnectEnabled;
                        }
                        else
                        {
                            connectAutomatically = abcWWan.ConnectEnabled;
                            disconnectAutomatically = abcWWan.disconnectEnabled;
                        }

                        abcCon = new AbcConnectionPriority(con, priority, connectAutomatically, disconnectAutomatically);

                        bool isConnectable = IsConnectable(abcCon);

                        if (isConnected || isConnectable)
                        {
                            if (priority < highestPrioConnectableValue)
                            {
                                highestPrioConnectableValue = priority;
                                BestConnection = con;
                            }

                            if (isConnected) 
                            {
                                if (!abcCon.disconnectEnabled)
                                {
                                    connectedAbcs.Add(abcCon);
                                    if (priority < highestPrioConnectedManagedValue)
                                    {
                                        highestPrioConnectedManagedValue = priority;
                                    }
                                }
                                else 
                                {
                                    disconnectAbcs.Add(abcCon);
                                    if (priority < highestPrioDisconnectDesiredValue)
                                    {
                                        highestPrioDisconnectDesiredValue = priority;
                                    }
                                    // Best-WWAN tracking mirrors the routed WLAN tracking and
                                    // feeds the QoS conflict check below; it covers
                                    // auto-disconnect WWANs and connect candidates, not kept ones.
                                    if (priority < bestWwanPriority)
                                    {
                                        bestWwanConnection = con;
                                        bestWwanPriority = priority;
                                        bestWwanIsDisconnected = false;
                                    }
                                }                                
                            }
                            else
                            {
                                connectAbcs.Add(abcCon);
                                if (priority < highestPrioConnectDesiredValue)
                                {
                                    highestPrioConnectDesiredValue = priority;

                                }

                                if (priority < bestWwanPriority)
                                {
                                    bestWwanConnection = con;
                                    bestWwanPriority = priority;
                                    bestWwanIsDisconnected = true;
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            
            logger.Log(TraceLevel.Verbose, "PerformRules(): SwitchingMode = {0}; bestRoutedWlanPriority = {1}; bestWwanPriority = {2}", SwitchingMode, bestRoutedWlanPriority, bestWwanPriority);

            #region Handle Possible QoS Conflict

            // QoS conflict: in Auto or Prompt mode, when the best routed WLAN is the best
            // connectable candidate overall and beats the best tracked WWAN, the decision is made
            // here and the general rules below are skipped. Example: routed WLAN priority 1, WWAN
            // priority 2 and nothing better means this branch decides.
            if ((SwitchingMode == SwitchingBehaviourMode.Auto) || (SwitchingMode == SwitchingBehaviourMode.Prompt))
            {
                if ((bestRoutedWlanPriority == highestPrioConnectableValue) && (bestRoutedWlanPriority < bestWwanPriority)
                    && (bestRoutedWlanConnection != null) && (bestWwanConnection != null))
                {
                    logger.Log(TraceLevel.Verbose, "PerformRules(): IsSpecialHandling = true");

                    abcDecision.IsSpecialHandling = true;

                    // Both connected and the WLAN is ready: swap by breaking the WWAN and
                    // establishing the WLAN; when the WWAN is not connected nothing needs doing.
                    if (!bestRoutedWlanIsDisconnected && IsRoutedSwappable(bestRoutedWlanConnection))
                    {
                        if (!bestWwanIsDisconnected)
                        {
                            abcDecision.ToBeBroken.Add(bestWwanConnection);
                            abcDecision.ToBeEstablished.Add(bestRoutedWlanConnection);
                            bestRoutedWlanConnection.ConnectReason = ConnectReason.AlwaysBestNetwork;
                        }
                        return true;
                    }

                    // WLAN not connected: connect it, as a hidden action while the WWAN is up,
                    // except when the WLAN was closed from the mobile band UI or the WWAN is the
                    // mobile-only default session, where nothing is done.
                    if ( bestRoutedWlanIsDisconnected)
                    {
                        if (!bestWwanIsDisconnected)
                        {
                            if (bestRoutedWlanConnection.DisconnectReason == DisconnectReason.MobileBandUiClose ||
                                bestWwanConnection.ConnectReason == ConnectReason.MobileOnlyDefaultSession)
                            {
                                return true;
                            }
                            abcDecision.IsHiddenAction = true;
                        }
                        abcDecision.ToBeEstablished.Add(bestRoutedWlanConnection);
                        bestRoutedWlanConnection.ConnectReason = ConnectReason.AlwaysBestNetwork;
                        return true;
                    }

                    // WLAN connected but not swappable and WWAN down: bring up the WWAN only when
                    // the QoS check failed and the WLAN is not still connecting.
                    if (bestWwanIsDisconnected)
                    {
                        if (!IsRoutedUseable(bestRoutedWlanConnection) && bestRoutedWlanConnection.Status != ConnectionStatus.Connecting)
                        {
                            abcDecision.ToBeEstablished.Add(bestWwanConnection);
                        }
                    }

                    return true;
                }
            }
            #endregion

            int connectableConnections = connectAbcs.Count;
            int disconnectableConnections = disconnectAbcs.Count;

            // General rules start here. Without connect or disconnect candidates there is nothing
            // to do, even when kept connections exist.
            if (disconnectableConnections < 1 && connectableConnections < 1)
            {
                logger.Log(TraceLevel.Verbose, "No managed connections.");
                return true;
            }

            // Only connect candidates: the best one (priority A) is connected only if it beats
            // every kept connection (A < U). Example: U = 0 from LAN and A = 1 from WLAN gives no
            // action.
            if (disconnectableConnections < 1 && connectableConnections > 0)
            {
                if (highestPrioConnectedManagedValue <= highestPrioConnectDesiredValue)
                {
                    logger.Log(TraceLevel.Verbose, "U < A; U = A");
                    return true;
                }

                logger.Log(TraceLevel.Info, "A < U");
                // Picks the first entry in list order whose priority equals A; at most one
                // connection is established.
                foreach (var cur in connectAbcs)
                {
                    if (cur.priority <= highestPrioConnectDesiredValue)
                    {
                        if (!cur.ConnectEnabled)
                        {
                            break; // WLAN-Profile connect is disabled. Nothing to be done.
                        }

                        var establish = cur.connection;
                        abcDecision.ToBeEstablished.Add(establish);
                        break;
                    }
                }
                return true;
            }

            // When needConnect is true every disconnect candidate is broken; while it is false,
            // the first candidate at priority E is spared, which flips the flag, and the others
            // are broken.
            bool needConnect = false;
            // Only disconnect candidates. Example: kept LAN at 0, WLAN 2 and WWAN 3 to disconnect
            // gives U < E, so both go; with no kept connection U stays at the no-candidate value,
            // WLAN 2 survives and WWAN 3 is broken.
            if (disconnectableConnections > 0 && connectableConnections < 1)
            {
                if (highestPrioConnectedManagedValue < highestPrioDisconnectDesiredValue)
                {
                    logger.Log(TraceLevel.Info, "U < E");
                    needConnect = true;
                }
                else
                {
                    logger.Log(TraceLevel.Info, "E < U; E = U");
                }
                foreach (var cur in disconnectAbcs)
                {
                    // WISPr entries handled by IsWisprToDisconnect are already in ToBeBroken and
                    // skip the normal keep-or-break choice.
                    if (!IsWisprToDisconnect(cur, ref abcDecision))
                    {
                        if (!needConnect && cur.priority <= highestPrioDisconnectDesiredValue)
                        {
                            needConnect = true;
                        }
                        else if (cur.disconnectEnabled)
                        {
                            var disestablish = cur.connection;
                            abcDecision.ToBeBroken.Add(disestablish);
                        }
                    }
                }
                return true;
            }

            // Both lists are filled. A connect candidate that beats both kept and disconnect
            // candidates is established, and then every disconnect candidate is broken.
            if (highestPrioConnectDesiredValue < highestPrioConnectedManagedValue && highestPrioConnectDesiredValue < highestPrioDisconnectDesiredValue)
            {
                logger.Log(TraceLevel.Info, "A < U < E; A < U = E; A < E < U");
                foreach (var cur in connectAbcs)
                {
                    if (cur.priority <= highestPrioConnectDesiredValue)
                    {
                        if (!cur.ConnectEnabled)
                        {
                            break; // WLAN-Profile connect is disabled. Nothing to be done.
                        }
                        var establish = cur.connection;
                        abcDecision.ToBeEstablished.Add(establish);
                        break;
                    }
                }
                needConnect = true;
            }
            else if (highestPrioConnectedManagedValue < highestPrioDisconnectDesiredValue && highestPrioConnectedManagedValue <= highestPrioConnectDesiredValue)
            {
                // A kept connection beats every disconnect candidate and no connect candidate
                // beats it: nothing is connected and all disconnect candidates go.
                logger.Log(TraceLevel.Info, "U < E < A; U < E = A; U < A < E; U = A < E");
                needConnect = true;
            }
            else
            {
                // Otherwise the best disconnect candidate is the best connection and stays; the
                // loop below breaks only the remaining ones.
                logger.Log(TraceLevel.Info, "E < U < A; E < U = A; E < A < U; E = U < A; E = A < U; E = U = A");
            }

            foreach (var cur in disconnectAbcs)
            {
                if (!IsWisprToDisconnect(cur, ref abcDecision))
                {
                    if (!needConnect && cur.priority <= highestPrioDisconnectDesiredValue)
                    {
                        needConnect = true;
                    }
                    else if (cur.disconnectEnabled)
                    {
                        var disestablish = cur.connection;
                        abcDecision.ToBeBroken.Add(disestablish);
                    }
                }
            }

            return true;
        }

        #endregion

        #region event handler
        /// <summary>
        /// Aktualisiert den Lan-Zustand
        /// </summary>
        internal void HandleLanManagerChanged(LanManagerChange change)
        {
            // Only device or connection changes trigger an update; the change sits in lanChange
            // for IsValidDecision during that update and is set back to None afterwards. Neither
            // WLAN nor WWAN is re-sorted.
            logger.Log(TraceLevel.Info, "HandleLanManagerChanged: change={0}", change);
            if ((change & RelevantLanChange) == 0)
            {
                logger.Log(TraceLevel.Info, "HandleLanManagerChanged: change not ABC relevant; exit.");
                return;
            }
            lock (lockingObject)
            {
                try
                {
                    orderWlanConnections = false;
                    orderWwanConnections = false;
                    lanChange = change;
                    lanManager.GetConnections(lanConnections);
                    ConnectionUpdate();
                    // zurück zu normal
                    lanChange = LanManagerChange.None;
                }
                catch (Exception e)
                {
                    logger.Log(TraceLevel.Error, "HandleLanManagerChanged: {0}", e.ToString());
                }
            }
        }

        /// <summary>
        /// Handler für L2Wlan-Änderung
        /// </summary>
        internal void HandleWlanManagerChanged(L2WlanManagerChange change)
        {
            // Changes outside the mask still raise WlanConnectionsChanged with the cached list,
            // without refreshing it or running the rules.
            if ((change & RelevantWlanChange) == 0)
            {
                if (WlanConnectionsChanged != null)
                {
                    WlanConnectionsChanged(wlanConnections);
                }
                return;
            }

            logger.Log(TraceLevel.Verbose, "HandleWlanManagerChanged: enter; args = {0}", change.ToString());
            try
            {
                AbcOverrideType potentialOverride;

                lock (lockingObject)
                {
                    // Refreshes and re-sorts WLAN only. A disconnect flag becomes an override for
                    // SetUpSuspendMode, with LastDisconnected taking precedence. Example:
                    // Scan|LastDisconnected gives OverrideOnAnyWlanAction, Scan alone
                    // DoNotOverride.
                    orderWlanConnections = true;
                    orderWwanConnections = false;
                    wlanManager.GetConnections(wlanConnections);

                    potentialOverride = AbcOverrideType.DoNotOverride;
                    if ((change & PotentialWlanOverrideChange) != 0)
                    {
                        potentialOverride = AbcOverrideType.OverrideOnWlanDisconnect;
                        if ((change & L2WlanManagerChange.LastDisconnected) != 0)
                        {
                            potentialOverride = AbcOverrideType.OverrideOnAnyWlanAction;
                        } 
                    }
                    // Called directly with the override instead of through the wrapper
                    // ConnectionUpdate(), so its exceptions reach the catch below.
                    ConnectionUpdate(potentialOverride);

                    // Raised synchronously while the lock is held, after the rules have run on the
                    // refreshed list.
                    if (WlanConnectionsChanged != null)
                    {
                        WlanConnectionsChanged(wlanConnections);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, "HandleWlanManagerChanged(): {0}", e.ToString());
            }
        }


        /// <summary>
        /// Schnell-Aktualisierung des CIM-Zustands
        /// </summary>
        internal void HandleSessionManagerChanged(Galrotro.Core.Interfaces.SessionManagerChange change)
        {
            // USIM, connection profile, offline and VPN changes rerun the rules without refreshing
            // or re-sorting any list.
            if ((change & RELEVANT_SESSION_CHANGE) == 0)
            {
                logger.Log(TraceLevel.Warning, "HandleSessionManagerChanged(): change not relevant => {0}", change.ToString());
                return;
            }
            logger.Log(TraceLevel.Warning, "HandleSessionManagerChanged(): change OK => {0}", change.ToString());

            lock (lockingObject)
            {
                try
                {
                    orderWlanConnections = false;
                    orderWwanConnections = false;
                    ConnectionUpdate();
                }
                catch (Exception e)
                {
                    logger.Log(TraceLevel.Error, "HandleSessionManagerChanged(): {0}", e.ToString());
                }
            }
        }

        /// <summary>
        /// primiert die nationalen ABC-Settings
        /// </summary>
        private void AbcNationalSettingsUpdate(object sender, PropertyChangedEventArgs e)
        {
            // National settings matter unless roaming is known to be true; a null roaming state
            // still leads to an update.
            lock (lockingObject)
            {
                // ignoriere, weil beide Profile bereits eingelesen sind
                if( IsRoaming == true )
                {
                    return;
                }

                // falls national
                orderWlanConnections = true;
                orderWwanConnections = true;
                ConnectionUpdate();
            }
        }

        /// <summary>
        /// primiert die roaming-ABC-Settings
        /// </summary>
        private void AbcInternationalSettingsUpdate(object sender, PropertyChangedEventArgs e)
        {
            // International settings matter unless roaming is known to be false; a null roaming
            // state still leads to an update.
            lock (lockingObject)
            {
                // ignoriere, weil beide Profile bereits eingelesen sind
                if (IsRoaming == false)
                {
                    return;
                }

                // falls roaming
                orderWlanConnections = true;
                orderWwanConnections = true;
                ConnectionUpdate();
            }
        }

        /// <summary>
        /// primiert die QUALALIA(50/93)-Settings
        /// </summary>
        private void AbcQualalia93SettingsUpdate(object sender, PropertyChangedEventArgs e)
        {
            // Changes in these settings always trigger a re-sort of both lists and an update.
            lock (lockingObject)
            {
                orderWlanConnections = true;
                orderWwanConnections = true;
                ConnectionUpdate();
            }
        }

        /// <summary>
        /// primiert die Sim-Settings
        /// </summary>
        private void SimChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the IsCurrent property matters; the ABC method is recomputed before
            // the update, so GetAbcBearerSettings already sees the new method.
            if (e.PropertyName != "IsCurrent")
            {
                return;
            }

            lock (lockingObject)
            {
                orderWlanConnections = true;
                orderWwanConnections = true;
                SetAbcMethod();
                ConnectionUpdate();
            }
        }


        /// <summary>
        /// Aktualisiert WWAN-Zustand
        /// </summary>
        internal void RoamingUpdate(bool currentRoaming)
        {
            lock (lockingObject)
            {
                logger.Log(TraceLevel.Info, "RoamingUpdate(): enter => currentRoaming = {0}", currentRoaming);

                // currentRoaming is only logged; the roaming state used by the rules comes from
                // the WWAN manager inside Init4WwanConnectionsUpdate. Nothing happens while that
                // manager is not initialized.
                if (!Init4WwanConnectionsUpdate())
                {
                    return;
                }

                SetAbcMethod();
                ConnectionUpdate();

                logger.Log(TraceLevel.Info, "RoamingUpdate(): exit");
            }
        }

        /// <summary>
        /// Aktualisiert WWAN-Zustand
        /// </summary>
        internal void WwanConnectionsUpdate(bool connectionAdded)
        {
            lock(lockingObject)
            {
                if (!Init4WwanConnectionsUpdate())
                {
                    return;
                }

                // The flag lives only for this one update, where SwitchPrevention reads it, and is
                // set back to false right after.
                wwanConnectionAdded = connectionAdded;
                logger.Log(TraceLevel.Verbose, "WwanConnectionsUpdate(): connections.Count={0}; connectionAdded={1}({2})", wwanConnections.Count, wwanConnectionAdded, connectionAdded);
                ConnectionUpdate();
                wwanConnectionAdded = false;
            }
        }

        /// <summary>
        /// Initialisierung für WWAN-Zugriff
        /// </summary>
        /// <returns>false falls Init nicht möglich</returns>
        private bool Init4WwanConnectionsUpdate()
        {
            // Returns false and changes nothing while the manager is not initialized; otherwise
            // copies the roaming state, asks for a WWAN re-sort only and refills the WWAN list.
            // Callers hold the lock.
            if (!wwanManager.IsInitialized)
            {
                logger.Log(TraceLevel.Verbose, "Init4WwanConnectionsUpdate(): exit => wwanManager not initialized");
                return false;
            }

            IsRoaming = wwanManager.IsRoaming;

            orderWlanConnections = false;
            orderWwanConnections = true;
            wwanManager.GetConnections(wwanConnections);
            return true;
        }

        /// <summary>
        /// Behandlung einer Wwan-Connect-Action
        /// </summary>
        internal void WwanActionConnecting(IWwanConnection wwanConnection, bool requestedExternally)
        {
            // A WWAN connect started outside ABC forces suspend mode; a connect started by ABC
            // itself changes nothing.
            if (requestedExternally)
            {
                // Zwangs-Suspend
                SuspendMode = true;
            }
        }

        /// <summary>
        /// Behandlung einer Wwan-Disconnect-Action
        /// </summary>
        internal void WwanActionDisconnecting(IWwanConnection wwanConnection, bool requestedExternally)
        {
            // A WWAN disconnect started outside ABC forces suspend mode as well; one started by
            // ABC itself changes nothing.
            if (requestedExternally)
            {
                // Zwangs-Suspend
                SuspendMode = true;
            }
        }

        /// <summary>
        /// Behandlung einer Connect-Abc-Action - STANDARD
        /// </summary>
        internal void ConnectionUpdate()
        {
            // Wrapper used by most callers: runs without an override and logs exceptions instead
            // of passing them on, including errors about an invalid WWAN connection or profile.
            try
            {
                logger.Log(TraceLevel.Info, "ConnectionUpdate(): implicit DoNotOverride");
                ConnectionUpdate(AbcOverrideType.DoNotOverride);
            }
            catch (InvalidWwanConnection)
            {
                logger.Log(TraceLevel.Info, "ConnectionUpdate(): exit => wwan-connection is invalid");
            }
            catch (InvalidWwanConnectionProfile)
            {
                logger.Log(TraceLevel.Info, "ConnectionUpdate(): exit => wwan-connection profile is invalid");
            }
            catch (Exception e)
            {
                logger.Log(TraceLevel.Error, "ConnectionUpdate(): exit => " + e.ToString() );
            }
        }

        private bool SetUpConnectReason(List<IConnection> connectNeeded)
        {
            // Marks every connection that was asked to connect with AlwaysBestNetwork; it returns
            // true in every case, including an empty list.
            if (connectNeeded.Count < 1)
            {
                return true;
            }

            foreach (var toConnect in connectNeeded)
            {
                toConnect.ConnectReason = ConnectReason.AlwaysBestNetwork;
            }

            return true;
        }

        /// <summary>
        /// interner Aktualisierungsschritt
        /// </summary>
        private void ConnectionUpdate(AbcOverrideType potentialOverride)
        {
            logger.Log(TraceLevel.Verbose, "ConnectionUpdate(): enter => potentialOverride = " + potentialOverride.ToString());

            // Steps in order: gates (initialized, active, WWAN manager ready), rules,
            // IsValidDecision, QoS state, suspend state, earlier decisions, switch prevention,
            // switching behaviour, open prompt, and finally acting by mode. A failing step ends
            // the update and discards the decision.
            if (!isInitializedObj)
            {
                logger.Log(TraceLevel.Verbose, "ConnectionUpdate(): exit => object is not initialized");
                return;
            }

            #region sub-method, no updates needed

            // A null active state counts as inactive.
            if ( (abcState.IsActive==null) || (abcState.IsActive==false))
            {
                logger.Log(TraceLevel.Verbose, "ConnectionUpdate(): exit => ABC is not active");
                return;
            }

            if (!wwanManager.IsInitialized)
            {
                logger.Log(TraceLevel.Verbose, "ConnectionUpdate(): exit => WWan is not initialized => " + wwanManager.ToString());
                return;
            }
            
            logger.Log(TraceLevel.Verbose, "ConnectionUpdate(): " + wwanManager.ToString());

            #endregion

            #region Perform Rules

            AbcDecision abcDecision = new AbcDecision();
            bool success = PerformRules(ref abcDecision);

            if (!success)
            {
                logger.Log(TraceLevel.Error, "ConnectionUpdate(): exit => Error in rule engine!");
                return;
            }

            logger.Log(TraceLevel.Info, abcDecision.ToString());
            // A decision that breaks connections while LAN entries exist goes ahead only when LAN
            // devices changed; see IsValidDecision.
            if (!IsValidDecision(abcDecision))
            {
                return;
            }

            #endregion

            #region Update Special Qos Handling
            
            // The QoS flag is published only when it changes, and its event is raised
            // asynchronously.
            if ( abcDecision.IsSpecialHandling != SpecialQosHandling)
            {
                SpecialQosHandling = abcDecision.IsSpecialHandling;
                delegateHandler.AsyncInvoke(AbcSpecialQosHandlingChanged);
            }
            #endregion

            #region Perform Update

            List<IConnection> connectNeeded = abcDecision.ToBeEstablished;
            List<IConnection> disconnectNeeded = abcDecision.ToBeBroken;

            // Hidden special actions skip suspend state, earlier decisions, prevention and
            // prompting and run immediately as a seamless switch.
            if (SpecialQosHandling && abcDecision.IsHiddenAction)
            {
                logger.Log(TraceLevel.Info, "ConnectionUpdate(): SpecialQosHandling && IsHiddenAction");

                AbcNotificationType type = GetNotificationType(connectNeeded, disconnectNeeded);
                PerformAutoConUpdate(type, abcDecision);
                return;
            }

            lock (lockingObject)
            {
                // SetUpSuspendMode receives the WLAN override and the decision; the reentrant lock
                // lets this run for callers that already hold it.
                abcState.SetUpSuspendMode(potentialOverride, abcDecision);
            }

            // While the prompt timer runs and nothing has been decided yet, any new action set is
            // recorded as refused and AbcState is told to step further down.
            if (abcState.IsPromptTimerOn && !ExistDecidedActions())
            {
                if (connectNeeded.Count > 0 || disconnectNeeded.Count > 0)
                {
                    logger.Log(TraceLevel.Info, "Needed actions after suspending auto to prompt considered refused.");
                    SkipActions(connectNeeded, disconnectNeeded);
                    abcState.StepFurtherDown = true;
                }
            }

            bool confirmed;
            // A set decided before is repeated or skipped without prompting. Empty action lists
            // count as decided and refused, so an empty decision clears any open prompt through
            // SkipActions.
            if (AreDecidedActions(connectNeeded, disconnectNeeded, out confirmed))
            {
                if (confirmed)
                {
                    logger.Log(TraceLevel.Info, "ConnectionUpdate(1): AreDecidedActions = true; confirmed = true");
                    // On a confirmed repeat, targets already in the wanted state are dropped and
                    // the rest are performed again.
                    RemoveObsoleteActions(abcDecision);
                    if (abcDecision.ToBeEstablished.Count != 0 || abcDecision.ToBeBroken.Count != 0)
                    {
                        PerformActions(abcDecision.ToBeEstablished, abcDecision.ToBeBroken); 
                    }
                }
                else
                {
                    SkipActions(connectNeeded, disconnectNeeded);
                }
                logger.Log(TraceLevel.Info, "ConnectionUpdate(2): exit;");
                return;
            }

            // nothing happens if switch is prevented
            if (SwitchPrevention())
            {
                return;
            }

            // Starts as Manual; SetUpSwitchingBehavior replaces it and fails only for a
            // connection-specific mode with a null first target or profile.
            SwitchingBehaviourMode switchingBehaviour = SwitchingBehaviourMode.Manual;
            PromptReason promptReason = PromptReason.None;

            if (!SetUpSwitchingBehavior(connectNeeded, ref switchingBehaviour, ref promptReason))
            {
                return;
            }

            // A set already offered in the open prompt is not offered again.
            if (ArePromptedActions(connectNeeded, disconnectNeeded))
            {
                return;
            }

            AbcNotificationType notificationType = GetNotificationType(connectNeeded, disconnectNeeded);

            logger.Log(TraceLevel.Verbose, "ConnectionUpdate(): SwitchingBehaviour = " + switchingBehaviour );
            switch (switchingBehaviour)
            {
                case SwitchingBehaviourMode.Auto:
                    PerformAutoConUpdate(notificationType, abcDecision);
                    break;

                case SwitchingBehaviourMode.Manual:
                    // Manual: the selected connection is cleared, and a non-modal decision request
                    // is sent only when RequestDecisionInManualMode is set.
                    selectedConnection = null;
                    OnSelectedConnectionUpdated();
                    if (!abcState.SwitchingBehaviour.RequestDecisionInManualMode)
                    {
                        break;
                    }
                    PostponeActions(connectNeeded, disconnectNeeded);
                    OnActionDecisionRequest(notificationType, promptedActionId, false, promptReason, connectNeeded, disconnectNeeded, abcDecision.Established);
                    break;

                case SwitchingBehaviourMode.Prompt:
                    // Prompt: restarts the prompt timer, stores the actions under a new id and
                    // asks modally; DecideAboutOldAction handles the reply.
                    abcState.ResetPromptTimer();
                    PostponeActions(connectNeeded, disconnectNeeded);
                    OnActionDecisionRequest(notificationType, promptedActionId, true, promptReason, connectNeeded, disconnectNeeded, abcDecision.Established);
                    break;

                default:
                    logger.Log(TraceLevel.Error, "ConnectionUpdate default: " + switchingBehaviour );
                    break;
            }

            #endregion
        }

        /// <summary>
        /// wird im Auto-Modus automatisch ausgeführt
        /// </summary>
        /// <param name="type">AbcNotificationType</param>
        private void PerformAutoConUpdate(AbcNotificationType type, AbcDecision abcDecision)
        {
            // Filters obsolete actions again, then announces and performs the rest; a decision
            // whose actions are all obsolete ends without any notification.
            logger.Log(TraceLevel.Verbose, "PerformAutoConUpdate(0): enter;");

            RemoveObsoleteActions(abcDecision); // Double check

            if (abcDecision.ToBeEstablished.Count < 1 && abcDecision.ToBeBroken.Count < 1)
            {
                logger.Log(TraceLevel.Error, "PerformAutoConUpdate(1): exit => all obsolete;");
                return;
            }

            OnActionNotification(type, abcDecision.ToBeEstablished, abcDecision.ToBeBroken, abcDecision.Established);
            PerformActions(abcDecision.ToBeEstablished, abcDecision.ToBeBroken);

            logger.Log(TraceLevel.Verbose, "PerformAutoConUpdate(2): exit;");
        }

        private void RemoveObsoleteActions(AbcDecision abcDecision)
        {
            // Drops break targets that are no longer Connected and establish targets that are
            // already Connecting or Connected. Matches are collected first and removed afterwards,
            // because removing from a List during foreach throws; a status read that throws keeps
            // its entry.
            logger.Log(TraceLevel.Verbose, "RemoveObsoleteActions(0): enter;");
            List<IConnection> toBeRemoved = new List<IConnection>();
            foreach (IConnection con in abcDecision.ToBeBroken)
            {
                try
                {
                    if (con.Status != ConnectionStatus.Connected)
                    {
                        logger.Log(TraceLevel.Verbose, "RemoveObsoleteActions(1): obsolete => " + con.ToString());
                        toBeRemoved.Add(con);
                    }
                }
                catch (Exception e)
                {
                    logger.Log(TraceLevel.Error, "RemoveObsoleteActions(2): {0}", e.ToString());
                }
            }
            foreach (var con in toBeRemoved)
            {
                abcDecision.ToBeBroken.Remove(con);
            }
            toBeRemoved.Clear();

            foreach (IConnection con in abcDecision.ToBeEstablished)
            {
                try
                {
                    if (con.Status == ConnectionStatus.Connecting || con.Status == ConnectionStatus.Connected )
                    {
                        logger.Log(TraceLevel.Verbose, "RemoveObsoleteActions(3):  => " + con.ToString() );
                        toBeRemoved.Add(con);
                    }
                }
                catch (Exception e)
                {
                    logger.Log(TraceLevel.Error, "RemoveObsoleteActions(4): {0}", e.ToString());
                }
            }
            foreach (var con in toBeRemoved)
            {
                abcDecision.ToBeEstablished.Remove(con);
            }
            logger.Log(TraceLevel.Verbose, "RemoveObsoleteActions(5): exit;");
        }

        /// <summary>
        /// prüft ob Änderung in Decision darstellt
        /// </summary>
        /// <returns>true falls sinnvoll</returns>
        private bool IsValidDecision(AbcDecision abcDecision)
        {
            // Returns false only when LAN entries exist, the decision breaks something and the
            // triggering LAN change lacks LanDevices; every other case passes. Example: breaking a
            // WLAN during a session change with LAN cached is rejected, since lanChange is None
            // then.
            if (lanConnections.Count < 1)
            {
                logger.Log(TraceLevel.Info, "IsValidDecision() = true; lanConnections.Count < 1");
                return true;
            }

            if (abcDecision.ToBeBroken == null)
            {
                logger.Log(TraceLevel.Info, "IsValidDecision() = true; ToBeBroken == null");
                return true;
            }

            if (abcDecision.ToBeBroken.Count < 1)
            {
                logger.Log(TraceLevel.Info, "IsValidDecision() = true; ToBeBroken.Count < 1");
                return true;
            }

            if ((lanChange & LanManagerChange.LanDevices) != 0)
            {
                logger.Log(TraceLevel.Info, "IsValidDecision() = true; lanChange = {0}", lanChange);
                return true;
            }

            logger.Log(TraceLevel.Info, "IsValidDecision() = false; lanChange = {0}", lanChange);
            return false;
        }

        private bool SetUpSwitchingBehavior(List<IConnection> connectNeeded, ref SwitchingBehaviourMode behaviour, ref PromptReason promptReason)
        {
            // With connection-specific behaviour and at least one connect target, the first
            // target's profile decides the mode; otherwise the global SwitchingMode does.
            if (abcState.SwitchingBehaviour.ConnectionSpecific && connectNeeded.Count > 0)
            {
                if (connectNeeded[0] == null)
                {
                    logger.Log(TraceLevel.Error, "SetUpSwitchingBehavior(): connectNeeded == null!");
                    return false;
                }

                if (connectNeeded[0].Profile == null)
                {
                    logger.Log(TraceLevel.Error, "SetUpSwitchingBehavior(): connectNeeded.Profile == null!");
                    return false;
                }

                behaviour = connectNeeded[0].Profile.SwitchingBehaviour;
                logger.Log(TraceLevel.Verbose, "SetUpSwitchingBehavior(): SwitchingBehaviour.ConnectionSpecific");
            }
            else
            {
                behaviour = SwitchingMode;
            }

            logger.Log(TraceLevel.Verbose, "SetUpSwitchingBehavior(): " + (SuspendMode ? "suspended - " : "") + "SwitchingBehaviour = " + behaviour );
            // A LAN best connection never leads to a prompt: Prompt becomes Auto here, and extra
            // prompt reasons cannot turn Auto back into Prompt either.
            if (behaviour == SwitchingBehaviourMode.Prompt &&
                BestConnection is ILanConnection)
            {
                behaviour = SwitchingBehaviourMode.Auto;
                logger.Log(TraceLevel.Verbose, "SetUpSwitchingBehavior(): replacement Prompt => Auto (for LAN)");
            }

            // ExtraPrompts always runs, so promptReason is filled even when the mode is not Auto.
            bool existPrompts = ExtraPrompts(ref promptReason);
            if (behaviour == SwitchingBehaviourMode.Auto)
            {
                if (existPrompts && !(BestConnection is ILanConnection))
                {
                    logger.Log(TraceLevel.Verbose, "SetUpSwitchingBehavior(): replacement Auto => ExtraPrompts");
                    behaviour = SwitchingBehaviourMode.Prompt;
                }
            }

            return true;
        }

        /// <summary>
        /// Prüft ob ABC Verbindungswechsel zu früh kommen
        /// Wir kommen z.B. zu früh falls:
        /// - im Roaming nur eine WWAN Verbindung und keine neue hinzugefügt ist
        /// </summary>
        /// <returns>false falls ABC eingreifen darf</returns>
        private bool SwitchPrevention()
        {
            // Checks in order and stops at the first rule that blocks: no new WWAN, roaming with a
            // disconnected WWAN as best, a disconnected web session as best, a busy session, a
            // corporate VPN session, then the prevent timer in AbcState. Without a
            // SwitchingBehaviour object nothing is blocked.
            if( abcState.SwitchingBehaviour == null )
            {
                logger.Log(TraceLevel.Info, "SwitchingBehaviour is null, allow the switch");
                return false;
            } 

            // Fix for ACE 69 05.04121
            if (abcState.SwitchingBehaviour.RestrictToNewWwan && !wwanConnectionAdded)
            {
                logger.Log(TraceLevel.Info, "ABC Switch Prevention: No new WWAN.");
                return true;
            }

            if (abcState.SwitchingBehaviour.PreventWhenRoaming)
            {
                if (IsRoaming == true && BestConnection != null && BestConnection is IWwanConnection && BestConnection.Status == ConnectionStatus.Disconnected)
                {
                    logger.Log(TraceLevel.Info, "ABC Switch Prevention: Roaming.");
                    return true;
                }
            }

            if (abcState.SwitchingBehaviour.PreventWhenWebSessions)
            {
                if (BestConnection != null && BestConnection is IWwanConnection && BestConnection.Status == ConnectionStatus.Disconnected)
                {
                    if (((IWwanConnection)BestConnection).IsWebSession.Value)
                    {
                        logger.Log(TraceLevel.Info, "ABC Switch Prevention: WebSessions.");
                        return true;
                    }
                }
            }

            if (abcState.SwitchingBehaviour.PreventWhenBusy)
            {
                if (sessionManager.DoesSessionExist(session => session.Activity == SessionActivity.Busy))
                {
                    logger.Log(TraceLevel.Info, "ABC Switch Prevention: Busy.");
                    return true;
                }
            }

            if (abcState.SwitchingBehaviour.PreventWhenVpn)
            {
                if (sessionManager.DoesSessionExist(session => session.IsCorporate && session.IsVpnSession))
                {
                    logger.Log(TraceLevel.Info, "ABC Switch Prevention: VPN.");
                    return true;
                }
            }

            if (abcState.SetPreventTimer())
            {
                return true;
            }

            logger.Log(TraceLevel.Info, "ABC has decided not to prevent the switch.");
            return false;
        }

        /// <summary>
        /// Prüft ob zusätzliche ABC Prompts Häufiger kommen
        /// Wir kommen z.B. zu häufig falls:
        /// - im Roaming nur eine WWAN Verbindung aktiv ist
        /// </summary>
        /// <returns>false falls keine besonderen Bedingungen</returns>
        private bool ExtraPrompts( ref PromptReason reason)
        {
            // Unlike SwitchPrevention, every matching condition adds its flag, so reasons combine,
            // for example Roaming | Busy; the result is true when any flag is set.
            string prompt = "ExtraPrompt(): return => ";
            reason = PromptReason.None;
            if( abcState.SwitchingBehaviour == null )
            {
                logger.Log(TraceLevel.Info, prompt + "no ABC Extra Prompt: SwitchingBehaviour is null");
                return false;
            } 

            if (abcState.SwitchingBehaviour.PromptWhenRoaming)
            {
                if (IsRoaming == true && BestConnection != null && BestConnection is IWwanConnection && BestConnection.Status == ConnectionStatus.Disconnected)
                {
                    logger.Log(TraceLevel.Info, prompt + "ABC Extra Prompt: Roaming.");
                    reason |= PromptReason.Roaming;
            }
            }

            if (abcState.SwitchingBehaviour.PromptWhenWebSessions)
            {
                if (BestConnection != null && BestConnection is IWwanConnection && BestConnection.Status == ConnectionStatus.Disconnected)
                {
                    if (((IWwanConnection)BestConnection).IsWebSession.Value)
                    {
                        logger.Log(TraceLevel.Info, prompt + "ABC Extra Prompt: WebSessions.");
                        reason |= PromptReason.WebSessions;
                    }
                }
            }

            if (abcState.SwitchingBehaviour.PromptWhenBusy)
            {
                if (sessionManager.DoesSessionExist(session => session.Activity == SessionActivity.Busy))
                {
                    logger.Log(TraceLevel.Info, prompt + "ABC Extra Prompt: Busy.");
                    reason |= PromptReason.Busy;
                }
            }

            if (abcState.SwitchingBehaviour.PromptWhenVpn)
            {
                if (sessionManager.DoesSessionExist(session => session.IsCorporate && session.IsVpnSession))
                {
                    logger.Log(TraceLevel.Info, prompt + "ABC Extra Prompt: VPN.");
                    reason |= PromptReason.Vpn;
                }
            }

            if (reason != PromptReason.None)
            {
                return true;
            }

            logger.Log(TraceLevel.Info, prompt + "no ABC Extra Prompt.");
            return false;
        }

        internal void ClearPromptedAndDecidedActions()
        {
            // Forgets the open prompt (id -1) and the last decision; actionsConfirmed goes back to
            // false.
            promptedActionId = -1;
            promptedConnectActions.Clear();
            promptedDisconnectActions.Clear();
            decidedConnectActions.Clear();
            decidedDisconnectActions.Clear();
            actionsConfirmed = false;
        }

        private bool ExistDecidedActions()
        {
            return decidedConnectActions.Count > 0 || decidedDisconnectActions.Count > 0;
        }

        private bool AreDecidedActions(List<IConnection> connectActions, List<IConnection> disconnectActions, out bool confirmed)
        {
            // confirmed carries meaning only when true is returned, and then copies
            // actionsConfirmed. Order and repeats do not matter, since each current action only
            // needs a match among the decided ones.
            if (connectActions.Count == 0 && disconnectActions.Count == 0)
            {
                logger.Log(TraceLevel.Verbose, "Empty action lists are considered decided.");
                confirmed = false;
                return true;
            }

            bool areDecided = AreContainedActions(decidedConnectActions, connectActions) &&
                              AreContainedActions(decidedDisconnectActions, disconnectActions);

            confirmed = false;
            if (areDecided)
            {
                confirmed = actionsConfirmed;
                logger.Log(TraceLevel.Verbose, "Actions are already " + (confirmed ? "confirmed" : "refused") + "."); 
            }
            
            return areDecided;
        }

        private bool ArePromptedActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            // Same containment test as AreDecidedActions, but against the open prompt and without
            // any confirmation state.
            if (connectActions.Count == 0 && disconnectActions.Count == 0)
            {
                logger.Log(TraceLevel.Verbose, "Empty action lists are considered prompted.");
                return true;
            }

            bool arePrompted = AreContainedActions(promptedConnectActions, connectActions) &&
                              AreContainedActions(promptedDisconnectActions, disconnectActions);

            if (arePrompted)
            {
                logger.Log(TraceLevel.Verbose, "Actions are already prompted.");
            }
            return arePrompted;
        }

        private static bool AreContainedActions(List<IConnection> existingActions, List<IConnection> currentActions)
        {
            // Containment test using Equals: true when every current action appears in
            // existingActions, extra existing entries being allowed. isContained ends false when a
            // match is found, so a true value means missing. Example: current {A} with existing
            // {A, B} gives true; current {C} gives false.
            foreach (var current in currentActions)
            {
                bool isContained = true;

                foreach (var existing in existingActions)
                {
                    if (current.Equals(existing))
                    {
                        isContained = false;
                        break;
                    }
                }
                if (isContained)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// setzt hard Gründe zurück
        /// </summary>
        internal void ResetReasons()
        {
            // Refills both cached lists from the managers and sets every connect and disconnect
            // reason to DefaultNetwork, removing reasons that IsConnectable and IsReconnectable
            // use to block reconnects.
            wwanManager.GetConnections(wwanConnections);
            foreach (var con in wwanConnections)
            {
                con.ConnectReason = ConnectReason.DefaultNetwork;
                con.DisconnectReason = DisconnectReason.DefaultNetwork;
            }

            wlanManager.GetConnections(wlanConnections);
            foreach (var con in wlanConnections)
            {
                con.ConnectReason = ConnectReason.DefaultNetwork;
                con.DisconnectReason = DisconnectReason.DefaultNetwork;
            }
        }

        private bool PerformActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            logger.Log(TraceLevel.Verbose, "PerformActions(): enter;");

            // Disconnect reasons are set first, while the lists are still intact. The lists are
            // copied before ClearPromptedAndDecidedActions, because callers may pass the prompted
            // lists that this call empties.
            SetupDisconnectReason(connectActions, disconnectActions);

            var connect = new List<IConnection>(connectActions);
            var disconnect = new List<IConnection>(disconnectActions);
            ClearPromptedAndDecidedActions();
            // Set after the clear, which resets it to false; the decided lists are filled only on
            // success.
            actionsConfirmed = true;
            selectedConnection = BestConnection;
            OnSelectedConnectionUpdated();

            int attempts = 0;
            // Breaks run before connects; only Connected targets are disconnected and only
            // Disconnected or Unknown targets are connected, each in its own try so one failure
            // does not stop the others.
            foreach (var toDisestablish in disconnect)
            {
                try
                {
                    if (toDisestablish.Status == ConnectionStatus.Connected)
                    {
                        logger.Log(TraceLevel.Verbose, "PerformActions(): disconnect of " + toDisestablish.ToString() );
                        toDisestablish.Disconnect(toDisestablish.DisconnectReason);
                    }
                }
                catch (Exception e)
                {
                    logger.Log(TraceLevel.Error, "PerformActions(): by disconnect => {0}", e.ToString());
                    attempts++;
                }
            }

            foreach (var newConnection in connect)
            {
                try
                {
                    if (newConnection.Status == ConnectionStatus.Disconnected || newConnection.Status == ConnectionStatus.Unknown)
                    {
                        logger.Log(TraceLevel.Verbose, "PerformActions(3): connect to {0}", newConnection.ToString());
                        newConnection.Connect(ConnectReason.AlwaysBestNetwork);
                    }
                }
                catch (Exception e)
                {
                    logger.Log(TraceLevel.Error, "PerformActions(4): {0}", e.ToString() );
                    attempts++;
                }
            }


            // attempts counts failures, and the run fails only when every action threw. Example:
            // one break and one connect with one failure gives 1 != 2, success. Two empty lists
            // give 0 == 0 and are reported as failure.
            bool success = (attempts != (disconnect.Count + connect.Count));
            if (success)
            {
                // On success the connect targets get AlwaysBestNetwork and both sets are
                // remembered as confirmed.
                SetUpConnectReason(connectActions);
                decidedConnectActions.AddRange(connect);
                decidedDisconnectActions.AddRange(disconnect);
                logger.Log(TraceLevel.Verbose, "PerformActions(5): exit => success;");
            }
            else
            {
                logger.Log(TraceLevel.Verbose, "PerformActions(6): exit => error;");
            }

            return success;
        }

        private void SetupDisconnectReason(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            // Sets a reason only on the first disconnect target. Without connect targets the
            // pure-disconnect rules apply, and SetupDisconnectReason4Disconnect then always
            // returns true, so SetupDisconnectReason4Switch runs only when a connect target
            // exists.
            if (disconnectActions.Count < 1)
            {
                return;
            }

            if (SetupDisconnectReason4Disconnect(connectActions, disconnectActions))
            {
                return;
            }

            SetupDisconnectReason4Switch(connectActions, disconnectActions);
        }

        private bool SetupDisconnectReason4Disconnect(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            if (connectActions.Count != 0)
            {
                return false;
            }

            // With LAN entries cached, any pure disconnect gets NoProfile.
            if (lanConnections.Count > 0)
            {
                disconnectActions[0].DisconnectReason = DisconnectReason.NoProfile;
                return true;
            }

            // Dropping WWAN while a WLAN is connected: the reason names the kind of WLAN still up,
            // NoOtherProfile for a preferred profile and NoPreferredProfile otherwise.
            if (wlanConnections.Count > 0 && disconnectActions[0].Type == Bearer.Wwan)
            {
                foreach (WlanConnection r in wlanConnections)
                {
                    if (r.Status == ConnectionStatus.Connected)
                    {
                        if (((IWlanConnectionProfile)r.Profile).Preferred)
                        {
                            disconnectActions[0].DisconnectReason = DisconnectReason.NoOtherProfile;
                        }
                        else
                        {
                            disconnectActions[0].DisconnectReason = DisconnectReason.NoPreferredProfile;
                        }
                        return true;
                    }
                }
            }

            if (wwanConnections.Count > 0 && disconnectActions[0].Type == Bearer.Wlan)
            {
                foreach (WlanConnection r in wlanConnections)
                {
                    if (r.Status == ConnectionStatus.Connected)
                    {
                        disconnectActions[0].DisconnectReason = DisconnectReason.NoWLAN;
                        return true;
                    }
                }
            }

            return true;
        }

        private void SetupDisconnectReason4Switch(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            // The reason follows the first connect target: a preferred WLAN gives NoOtherProfile,
            // any other WLAN NoPreferredProfile, WWAN gives NoWLAN; a WLAN target that is not a
            // WlanConnection instance gets no reason.
            if (connectActions[0].Type == Bearer.Wlan)
            {
                var wlanConnect = connectActions[0] as WlanConnection;
                if (wlanConnect == null)
                {
                    return;
                }

                if (((IWlanConnectionProfile)wlanConnect.Profile).Preferred)
                {
                    disconnectActions[0].DisconnectReason = DisconnectReason.NoOtherProfile;
                }
                else
                {
                    disconnectActions[0].DisconnectReason = DisconnectReason.NoPreferredProfile;
                }
            }
            else if (connectActions[0].Type == Bearer.Wwan)
            {
                disconnectActions[0].DisconnectReason = DisconnectReason.NoWLAN;
            }
        }

        private void SetUpRoutedConnections4Skip( List<IConnection> connectActions)
        {
            // When a refused set starts with a WISPr WLAN that is already Connected, AbcDisconnect
            // is raised synchronously with DefaultNetwork; any other first target is left alone.
            if (connectActions == null)
            {
                return;
            }

            if (connectActions.Count < 1)
            {
                return;
            }

            IWlanConnection currUsedCon = connectActions[0] as IWlanConnection;

            if (currUsedCon == null)
            {
                return;
            }

            if (currUsedCon.IsWISPrConnection() && currUsedCon.Status == ConnectionStatus.Connected)
            {
                logger.Log(TraceLevel.Info, "SetUpRoutedConnections4Skip(1): disconnect; {0}", currUsedCon.ToString()) ;
                this.delegateHandler.SyncInvoke(AbcDisconnect, (IConnection)currUsedCon, DisconnectReason.DefaultNetwork);
            }
        }

        /// <summary>
        /// setzt Aktionen fest falls abgelehnt
        /// </summary>
        private void SkipActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            // Records the sets as decided and refused, so AreDecidedActions later skips an
            // identical decision without a new prompt.
            SetUpRoutedConnections4Skip(connectActions);

            // The passed lists may be the prompted lists, so they are copied before the clear.
            var connect = new List<IConnection>(connectActions);
            var disconnect = new List<IConnection>(disconnectActions);
            ClearPromptedAndDecidedActions();
            decidedConnectActions.Clear();
            decidedConnectActions.AddRange(connect);
            decidedDisconnectActions.Clear();
            decidedDisconnectActions.AddRange(disconnect);
            actionsConfirmed = false;
        }

        /// <summary>
        /// setzt Actions fest falls Postpone
        /// </summary>
        private void PostponeActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            // Clears both memories, then opens a new prompt with the next id, the first one being
            // 0, and copies the actions into the prompted lists.
            ClearPromptedAndDecidedActions();
            promptedActionId = actionIdCounter++;
            promptedConnectActions.Clear();
            promptedConnectActions.AddRange(connectActions);
            promptedDisconnectActions.Clear();
            promptedDisconnectActions.AddRange(disconnectActions);
        }

        private AbcNotificationType GetNotificationType(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            // Special QoS handling always reports SwitchSeamless; otherwise the type follows which
            // lists have entries, with Undetermined when both are empty.
            if (SpecialQosHandling)
            {
                logger.Log(TraceLevel.Info, "*ABC GetNotificationType() => AbcNotificationType.SwitchSeamless");
                return AbcNotificationType.SwitchSeamless;
            }

            if (connectActions.Count > 0)
            {
                if (disconnectActions.Count > 0)
                {
                    return AbcNotificationType.ConnectAndDisconnect;
                }
                return AbcNotificationType.Connect;
            }
            else if (disconnectActions.Count > 0)
            {
                return AbcNotificationType.Disconnect;
            }
            return AbcNotificationType.Undetermined;
        }

        private void OnActionNotification(AbcNotificationType type, List<IConnection> beingEstablished, List<IConnection> beingDisestablished, List<IConnection> established)
        {
            var args = new ActionNotificationEventArgs(type, beingEstablished, beingDisestablished, established);

            // Raised asynchronously through delegateHandler, so listeners run after this update
            // has moved on.
            this.delegateHandler.AsyncInvoke(this.Notification, args);
        }

        private void OnActionDecisionRequest(AbcNotificationType type, int id, bool modal, PromptReason reason, List<IConnection> toBeEstablished, List<IConnection> toBeDisestablished, List<IConnection> established)
        {
            // modal selects Prompt as display mode, otherwise Manual; the id lets the listener
            // answer through DecideAboutOldAction.
            SwitchingBehaviourMode displayMode = modal ? SwitchingBehaviourMode.Prompt : SwitchingBehaviourMode.Manual;
            var args = new ActionDecisionRequestEventArgs(type, id, displayMode, reason, toBeEstablished, toBeDisestablished, established);

            this.delegateHandler.AsyncInvoke(this.DecisionRequest, args);
        }

        private IConnection GetFirst(List<IConnection> list)
        {
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            return null;
        }

        internal void OnAbcMethodSet(AbcMethodType abcMethod)
        {
            // Raised asynchronously; the arguments of these three helpers are not forwarded,
            // except the current mode for SwitchingModeChanged.
            this.delegateHandler.AsyncInvoke(this.AbcMethodSet);
        }

        internal void OnSuspendModeChanged(SwitchingBehaviourMode? suspendedMode, SwitchingBehaviourMode currentMode)
        {
            this.delegateHandler.AsyncInvoke(this.SuspendModeChanged);
        }

        internal void OnSwitchingModeChanged(SwitchingBehaviourMode currentMode)
        {
            this.delegateHandler.AsyncInvoke(this.SwitchingModeChanged, currentMode);
        }

        private void OnSelectedConnectionUpdated()
        {
            // Raised synchronously, unlike the other events, so listeners see the new selection
            // before the calling update continues.
            this.delegateHandler.SyncInvoke(this.SelectedConnectionUpdated, this.selectedConnection);
        }

        #endregion

        #region Handling ABC - New Design - 10.3 - 2019


        public void ChangeAbcBehaviour(SwitchingBehaviourMode mode,
                                       bool hasServiceOfWebSessions)
        {
            // With HasSpecialModeChange, leaving Manual while not suspended enables the service
            // modules and choosing Manual disables them; choosing Manual while already in Manual
            // runs both blocks and ends disabled. The mode is then set in every case and
            // PerformUpdate reruns the rules.
            if ( HasSpecialModeChange == true)
            {
                if (SuspendMode == false && SwitchingMode == SwitchingBehaviourMode.Manual )
                {
                    SwitchingMode = mode;
                    EnableControlsAsFromSpecialModeChange(true, hasServiceOfWebSessions);
                }

                if ( mode == SwitchingBehaviourMode.Manual )
                {
                    SwitchingMode = mode;
                    EnableControlsAsFromSpecialModeChange(false, hasServiceOfWebSessions);
                }
            }
            SwitchingMode = mode;
            PerformUpdate();
        }
        /// <summary>
        /// Besonderes Verhalten für manuellen Modus bei ABC
        ///  - Im Umschaltmodus "manuell" (vgl. ACE.17.01980.Automatische Anbindungsumschaltung: Verhalten der Profile im Kommunikationsmanager und QUALALIA)
        ///  - Einschalten/Aktivieren der ABC steht immmer zur Verfügung, im manuellen Modus ohne MVist, Wechsel Session-Profil entfallen,
        ///    d.h., ohne aktive (MVist-)Session keine der Einstellungen von "Verbindungsmanagement" gültig. Wird auf Session umgeschaltet, 
        ///    dann werden die MVist-Einstellungen gültig.
        /// </summary>
        /// <param name="toOn">true - Einschalten der ABC, false - Deaktivieren/Ausschalten der ABC</param>
        private void EnableControlsAsFromSpecialModeChange(bool toOn,
                                                           bool hasServiceOfWebSessions)
        {
            // National list: LAN, both WLAN types and SpeedOptimization follow toOn, while WWAN
            // and WebSessions are enabled in every case.
            logger.Log(TraceLevel.Info, "SpecialModeChange: toOn=" + toOn);
            // Settings bezüglich National -> alle Servicemodule
            IList<Galrotro.Data.OPCO.ServiceModule> serviceModules = MisaliaSettings.ServiceModules(false, false);   // false - isRoaming, false - all
            foreach ( Galrotro.Data.OPCO.ServiceModule module in serviceModules)
            {
                // mit nationalen Serviceeinstellungen
                if ((module.ModuleType == RankModuleType.Lan) ||
                    (module.ModuleType == RankModuleType.OtherWlan) ||
                    (module.ModuleType == RankModuleType.PreferredWlan) ||
                    (module.ModuleType == RankModuleType.SpeedOptimization))
                {
                    module.Enabled = toOn;
                }

                if (module.ModuleType == RankModuleType.Wwan ||
                    module.ModuleType == RankModuleType.WebSessions)
                {
                    module.Enabled = true;
                }
            }
            
            // Settings bezüglich Roaming
            serviceModules = MisaliaSettings.ServiceModules(true, false);
            // Roaming list: the same four types follow toOn and WebSessions stays enabled; WWAN
            // follows toOn only when a web session service exists and is enabled otherwise.
            foreach (Galrotro.Data.OPCO.ServiceModule module in serviceModules)
            {
                if ((module.ModuleType == RankModuleType.Lan) ||
                    (module.ModuleType == RankModuleType.OtherWlan) ||
                    (module.ModuleType == RankModuleType.PreferredWlan) ||
                    (module.ModuleType == RankModuleType.SpeedOptimization))
                {
                    module.Enabled = toOn;
                }

                // mit internationalen Serviceeinstellungen
                if (module.ModuleType == RankModuleType.WebSessions)
                  {
                      module.Enabled = true;
                  }

                if ( module.ModuleType == RankModuleType.Wwan)
                {
                    if( hasServiceOfWebSessions == true )
                    {
                        module.Enabled = toOn;
                    }
                    else
                    {
                        module.Enabled = true;
                    }
                }
            }
        }
        #endregion
    }
}
