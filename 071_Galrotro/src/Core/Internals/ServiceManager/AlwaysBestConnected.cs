/*
 * Chooses which LAN, WLAN and WWAN connections to keep, establish or break, ranking each bearer by
 * the index of its service module in the national or roaming settings list. Manager, session,
 * roaming, SIM and settings change handlers refresh the connection lists and call PerformUpdate,
 * which runs ConnectionUpdate under lockingObject: PerformRules fills an AbcDecision, then
 * validity checks, prevention rules and the switching mode decide whether actions run at once
 * through AbcConnect and AbcDisconnect or wait as prompted actions sent out through
 * DecisionRequest and answered by DecideAboutOldAction. Prompted and decided action lists remember
 * past outcomes, so an identical decision is neither prompted nor performed twice. The single
 * instance from GetObject needs LinkToObjects, then Initialize, before updates take effect.
 */
namespace Galrotro.Core.Internals.ServiceManager
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.Platform.OPCO;

    /// <summary>
    /// This is the ALWAYS BEST CONNECTED module
    /// </summary>
    internal class AlwaysBestConnected : IAlwaysBestConnected
    {
        #region Constant Members

        /// <summary>
        /// Mask used by HandleLanManagerChanged: a change with neither the added nor the removed
        /// bit set is logged and ignored, so no rule run happens for it.
        /// </summary>
        private const LanManagerChange RelevantLanChange = LanManagerChange.ConnectionAdded | LanManagerChange.ConnectionRemoved;

        /// <summary>
        /// Mask used by HandleSessionManagerChanged; a change sharing no bit with it returns
        /// without calling PerformUpdate.
        /// </summary>
        private const SessionManagerChange RELEVANT_SESSION_CHANGE = SessionManagerChange.BusinessStatusOfISession
                                                                    | SessionManagerChange.EsCardStatus
                                                                    | SessionManagerChange.IsLoggedInStatusOfISession
                                                                    | SessionManagerChange.SimConnectionStatus
                                                                    | SessionManagerChange.SimProfileOverriding;

        /// <summary>
        /// Defines changes which potentially required an connection-update. But only if
        /// there are certain conditions holding true, like the connection must be a available.
        /// </summary>
        private const L2WlanManagerChange PotentialWlanOverrideChange = L2WlanManagerChange.ConnectionAdded
                                                                      | L2WlanManagerChange.ConnectionRemoved;

        /// <summary>
        /// Mask used by HandleWlanManagerChanged after it has already raised
        /// WlanConnectionsChanged; only changes sharing a bit with this set go on to
        /// IsUpdateRequired and PerformUpdate.
        /// </summary>
        private const L2WlanManagerChange RelevantWlanChange = L2WlanManagerChange.AutoSwitchChanged
                                                             | L2WlanManagerChange.AutoScanTimeoutChanged
                                                             | L2WlanManagerChange.ConnectionAdded
                                                             | L2WlanManagerChange.ConnectionRemoved
                                                             | L2WlanManagerChange.PreferredChanged
                                                             | L2WlanManagerChange.ProfileUpdated;
        #endregion Constant Members

        #region Static Fields

        /// <summary>
        /// Guards the check-and-create in GetObject, so two threads calling it for the first time
        /// at once still end up with one instance.
        /// </summary>
        private static readonly object singletonLock = new object();
        
        /// <summary>
        /// Null until the first GetObject call; nothing in this class sets it back to null, so
        /// later calls return the same object.
        /// </summary>
        private static AlwaysBestConnected singleton = null;

        #endregion Static Fields

        #region Fields

        private readonly Logger logger;
        
        /// <summary>
        /// Raises this class's events synchronously (SyncInvoke) or asynchronously (AsyncInvoke);
        /// null until LinkToObjects, so any path that raises an event needs that call first.
        /// </summary>
        private IL0DelegateHandler delegateHandler;

        /// <summary>
        /// Used for the default session, SIM validity and the busy/VPN session checks in
        /// SwitchPrevention and ExtraPrompts; set only by LinkToObjects.
        /// </summary>
        private ISessionManager sessionManager;

        /// <summary>
        /// Source of the LAN connection list; GetConnections fills lanConnections in
        /// HandleLanManagerChanged and ResetReasons.
        /// </summary>
        private ILanManager lanManager;

        /// <summary>
        /// Source of the WLAN connection list, read in IsUpdateRequired and ResetReasons.
        /// </summary>
        private IWlanManager wlanManager;

        /// <summary>
        /// Assigned only by LinkToObjects, which rejects null, so after linking it is set.
        /// </summary>
        internal IIpConnection ipConnection;

        /// <summary>
        /// True from the end of Initialize until Deinitialize; while false,
        /// IsConnectionUpdateFeasible refuses every update and Deinitialize returns at once.
        /// </summary>
        private bool isInitializedObj;
        
        /// <summary>
        /// Monitor that serialises rule runs, list refreshes and decision handling; PerformUpdate,
        /// DecideAboutOldAction, IsUpdateRequired, Init4WwanConnectionsUpdate, GetWlanConnections
        /// and ResetConState take it, and C# lock is re-entrant, so nested calls on the same thread
        /// do not block.
        /// </summary>
        private readonly object lockingObject;
        
        /// <summary>
        /// Holds the triggering LAN change only while HandleLanManagerChanged runs PerformUpdate;
        /// IsValidDecision reads it to accept decisions only when a LAN connection was just added,
        /// and it is put back to None afterwards.
        /// </summary>
        private LanManagerChange lanChange;

        /// <summary>
        /// Filled in place by the managers' GetConnections calls; PerformRulesSub reads these three
        /// lists and the Order methods rewrite the WLAN and WWAN ones.
        /// </summary>
        private readonly List<ILanConnection> lanConnections;
        
        private readonly List<IWlanConnection> wlanConnections;

        /// <summary>
        /// Reused buffer handed out by GetWlanConnections; created on first use and cleared and
        /// refilled on each later call.
        /// </summary>
        private List<IL2WlanConnection> l2WlanConnections; 

        private readonly List<IWwanConnection> wwanConnections;

        /// <summary>
        /// Source of prompt ids; PostponeActions takes its value and then increments it, so the
        /// first prompt after Initialize gets id 0, the next id 1.
        /// </summary>
        private int actionIdCounter;

        /// <summary>
        /// Id of the prompt that is still waiting for an answer; -1 after
        /// ClearPromptedAndDecidedActions, which no counter value matches, so every answer then
        /// counts as outdated.
        /// </summary>
        private int promptedActionId;

        /// <summary>
        /// Connect actions sent out in the current decision request; DecideAboutOldAction performs
        /// or refuses exactly these.
        /// </summary>
        private readonly List<IConnection> promptedConnectActions;

        private readonly List<IConnection> promptedDisconnectActions;

        /// <summary>
        /// Connect actions that were already performed or refused; AreDecidedActions compares each
        /// new decision against these and actionsConfirmed says which of the two outcomes applied.
        /// </summary>
        private readonly List<IConnection> decidedConnectActions;

        private readonly List<IConnection> decidedDisconnectActions;

        /// <summary>
        /// True when the decided lists were performed, false when they were refused; set by
        /// PerformActions and SkipActions.
        /// </summary>
        private bool actionsConfirmed;

        private IWwanManager wwanManager;

        private IMobileCore mobileCore;

        /// <summary>
        /// While true, SetActiveState still resets the connection state but returns before changing
        /// the active flag or running an update; set by SetIsResume and cleared by Resume.
        /// </summary>
        private bool isResume;

        /// <summary>
        /// Holds the ABC method, switching mode, suspend and active flags and the
        /// switching-behaviour settings; several properties here only forward to it.
        /// </summary>
        private AbcState abcState;
        
        /// <summary>
        /// Connection passed to SelectedConnectionUpdated: PerformActions sets it to
        /// BestConnection, the manual branch of ConnectionUpdate sets it to null.
        /// </summary>
        private IConnection selectedConnection;

        /// <summary>
        /// One-shot timer started by SetIsResume whose callback is Resume.
        /// </summary>
        private Timer tmResume;

        #endregion Fields

        #region Public Events

        /// <summary>
        /// Raised asynchronously from TriggerNotification when actions are performed without
        /// asking, carrying the first connection to establish and the first to break.
        /// </summary>
        public event Action<IL2AbcNotificationInfo> Notification;

        /// <summary>
        /// Raised with a null argument on each HandleWlanManagerChanged call, before the relevance
        /// filter.
        /// </summary>
        public event Action<ICollection<IL2WlanConnection>> WlanConnectionsChanged;

        /// <summary>
        /// Raised to ask for a user decision in prompt or manual mode; while nobody subscribes,
        /// ConnectionUpdate and TriggerDecisionRequest start a thread that waits for a subscriber.
        /// </summary>
        public event Action<IL2AbcDecisionRequestInfo> DecisionRequest;

        #endregion Public Events

        #region Internal Events

        internal event MisaliaAction AbcMethodSet;

        internal event MisaliaAction SuspendModeChanged;

        internal event Action<SwitchingBehaviourMode> SwitchingModeChanged;

        /// <summary>
        /// Raised synchronously from OnSelectedConnectionUpdated, so handlers run on the thread
        /// that performs the actions.
        /// </summary>
        internal event Action<IConnection> SelectedConnectionUpdated;

        /// <summary>
        /// Raised synchronously once per connection to establish in PerformActions; the subscriber
        /// carries out the connect, and a thrown exception counts against that action.
        /// </summary>
        public event MisaliaAction<IConnection, ConnectReason> AbcConnect;

        /// <summary>
        /// Raised synchronously for each connected connection to break in PerformActions and for a
        /// refused connected WISPr connection in SetUpRoutedConnections4Skip.
        /// </summary>
        public event MisaliaAction<IConnection, L0DisconnectReason> AbcDisconnect;

        /// <summary>
        /// Raised asynchronously from ConnectionUpdate each time SpecialQosHandling flips.
        /// </summary>
        internal event MisaliaAction AbcSpecialQosHandlingChanged;

        #endregion Internal Events

        #region Internal Static Methods

        /// <summary>
        /// Singleton implement of the ABC object. And there is always a ABC Manager object after system launch
        /// </summary>
        /// <returns>The singleton instance.</returns>
        internal static AlwaysBestConnected GetObject()
        {
            // Lazy creation under a lock: the null test and the assignment happen as one step for
            // concurrent callers.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new AlwaysBestConnected();
                }

                return singleton;
            }
        }
        #endregion Internal Static Methods

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the AlwaysBestConnectedModule class
        /// </summary>
        private AlwaysBestConnected()
        {
            // The logger is created first so the constructor can already log.
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.AlwaysBestConnected, "*ABC Mgr*");
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "ABC Module created");

            // Every manager starts as null; LinkToObjects must run before any method that touches
            // them, such as ResetConState, Initialize or an update.
            this.delegateHandler = null;
            this.sessionManager = null;
            this.lanManager = null;
            this.wlanManager = null;
            this.wwanManager = null;
            this.mobileCore = null;
            this.ipConnection = null;
            this.isInitializedObj = false;                
            
            // The lists are created once and stay the same objects; later code only clears and
            // refills them, which lets the managers fill them by reference.
            this.lanConnections = new List<ILanConnection>(); 
            this.wlanConnections = new List<IWlanConnection>();
            this.wwanConnections = new List<IWwanConnection>();
            
            this.lanChange = LanManagerChange.None;
            
            this.lockingObject = new object();

            this.promptedConnectActions = new List<IConnection>();
            this.promptedDisconnectActions = new List<IConnection>();

            this.decidedConnectActions = new List<IConnection>();
            this.decidedDisconnectActions = new List<IConnection>();

            this.isResume = false;

            // The state object receives this instance; AbcMethod, SwitchingMode, SuspendMode and
            // the active flag are read from and written to it.
            this.abcState = new AbcState(this);
        }
 
        #endregion Constructors and Destructor

        #region Public Properties

        /// <summary>
        /// Gets the device-ABC support; HasDeviceAbc & remote management state must fit 
        /// </summary>
        public AbcMethodType AbcMethod
        {
            get
            {
                // Reads the method from abcState, which SetAbcMethod refreshes on Initialize, SIM
                // changes and roaming updates.
                return this.abcState.AbcMethod;
            }
        }

        /// <summary>
        /// Gets or sets the switchig mode, also known as automatic or prompt mode.
        /// </summary>
        public SwitchingBehaviourMode SwitchingMode
        {
            get
            {
                return this.abcState.SwitchingMode;
            }

            set
            {
                // Setting the mode throws away any prompted or decided actions and the connect and
                // disconnect reasons, lifts suspend and only then stores the mode, so a decision
                // made under the old mode is not reused under the new one.
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "SwitchingMode.set = " + value);

                // ResetConState also refills all three connection lists from their managers, so
                // the setter needs LinkToObjects to have run.
                this.ResetConState();
                this.abcState.SetSuspend(false);
                this.abcState.SwitchingMode = value;
            }
        }

        /// <summary>
        /// Gets the IsRoaming property
        /// </summary>
        public bool? IsRoaming { get; private set; }

        /// <summary>
        /// Gets the BestConnection
        /// </summary>
        internal IConnection BestConnection { get; private set; }

        /// <summary>
        /// Gets the OnButtonSwitchingMode
        /// </summary>
        internal SwitchingBehaviourMode OnButtonSwitchingMode
        {
            get
            {
                // Read-only forward to abcState.
                return this.abcState.OnButtonSwitchingMode;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether To switch or not.
        /// </summary>
        internal bool SuspendMode
        {
            get
            {
                return this.abcState.SuspendMode;
            }

            set
            {
                // Suspend is kept in abcState; DecideAboutOldAction, IsValidDecision and
                // MustBeSuspended turn it on, and the SwitchingMode setter and Initialize turn it
                // off.
                this.abcState.SetSuspend(value);
            }
        }

        /// <summary>
        /// Gets the Exist ABC or not
        /// </summary>
        internal bool HasAbc
        {
            get
            {
                // Comes from the OPCO profile feature flags, not from abcState.
                return OpcoSettings.Profile.Features.ABC;
            }
        }

        /// <summary>
        /// Gets a value indicating whether HasFullAbc.
        /// </summary>
        internal bool IsAbcFullMode
        {
            get
            {
                // True only when abcState reports the Full method.
                return this.AbcMethod == AbcMethodType.Full;
            }
        }

        /// <summary>
        /// Gets or sets the InCorporateScenario
        /// </summary>
        internal bool InCorporateScenario
        {
            get
            {
                return MisaliaSettings.Profile.ABC.InCorporateScenario;
            }

            set
            {
                // Writes straight into the user profile settings.
                MisaliaSettings.Profile.ABC.InCorporateScenario = value;
            }
        }

        /// <summary>
        /// Gets HasCorporateAnchorpoint
        /// </summary>
        internal bool HasCorporateAnchorpoint
        {
            get
            {
                return MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint;
            }
        }

        /// <summary>
        /// Gets a value indicating whether HasSpecialManualSuspendMethod.
        /// </summary>
        internal bool IsSpecialManualSuspendMethod
        {
            get
            {
                // True only when the suspend method in the switching-behaviour settings is Manual
                // and the ABC feature flag is set; either one false gives false.
                bool needHandling = (MisaliaSettings.Profile.SwitchingBehaviour.SuspendMethod == L0AbcSuspendMethod.Manual);
                return needHandling && this.HasAbc;
            }
        }

        internal bool HasSpecialModeChange
        {
            get
            {
                // Read by ChangeAbcBehaviour to decide whether service modules are switched on or
                // off along with the mode.
                return OpcoSettings.Profile.AlwaysBestConnected.SwitchingBehaviour.HasSpecialModeChange;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether AskBeforeSwitchingAbcBehaviour.
        /// </summary>
        internal bool AskBeforeSwitchingAbcBehaviour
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
        /// Gets a value indicating whether ISession object is valid
        /// </summary>
        internal ISession DefaultSession
        {
            get
            {
                // Needs LinkToObjects first, because sessionManager is null until then.
                return this.sessionManager.GetDefaultSession();
            }
        }

        /// <summary>
        /// Copy of the IsSpecialHandling flag of the last decision that passed IsValidDecision;
        /// while true, GetNotificationType returns SwitchSeamless.
        /// </summary>
        public bool SpecialQosHandling { get; private set; }

        #endregion Public Properties

        #region Internal Methods

        /// <summary>
        /// Wires this instance to its collaborators; must run before Initialize and before anything
        /// that reads the managers.
        /// </summary>
        internal void LinkToObjects(
            IL0DelegateHandler delegateHandler,
            ISessionManager sessionManager,
            ILanManager lanManager,
            IWlanManager wlanManager,
            IWwanManager wwanManager,
            IMobileCore mobileCore,
            IIpConnection ipConnection)
        {
            // Every argument is checked before any field is assigned, so a null argument leaves
            // earlier links untouched.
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

            if (wwanManager == null)
            {
                throw new ArgumentNullException("wwanManager");
            }

            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            if (ipConnection == null)
            {
                throw new ArgumentNullException("ipConnection");
            }
            
            this.delegateHandler = delegateHandler;
            this.sessionManager = sessionManager;
            this.lanManager = lanManager;
            this.wlanManager = wlanManager;
            this.wwanManager = wwanManager;
            this.mobileCore = mobileCore;
            this.ipConnection = ipConnection;
        }

        /// <summary>
        /// Readies the module: method, roaming flag, lists, prompt state and suspend are reset,
        /// settings handlers are attached, the active flag is set, and finally the WWAN list and
        /// roaming flag are read.
        /// </summary>
        internal void Initialize(bool notActive)
        {
            this.SetAbcMethod();
            // With IsRoaming null, PerformRulesSub skips WWAN evaluation and the national and
            // international settings handlers both run updates, until Init4WwanConnectionsUpdate
            // reads the real value.
            this.IsRoaming = null;

            this.lanConnections.Clear();
            this.wlanConnections.Clear();
            this.wwanConnections.Clear();

            this.actionIdCounter = 0;
            this.ClearPromptedAndDecidedActions();

            this.SuspendMode = false;

            // Deinitialize removes these handlers; += adds one more subscription on each call, so
            // a second Initialize without Deinitialize in between makes each handler run twice.
            MisaliaSettings.Profile.National.PropertyChanged += this.AbcNationalSettingsUpdate;
            MisaliaSettings.Profile.International.PropertyChanged += this.AbcInternationalSettingsUpdate;
            MisaliaSettings.Profile.Sims.PropertyChanged += this.SimChanged;
            
            // SetActiveState calls PerformUpdate, but isInitializedObj is still false here, so
            // IsConnectionUpdateFeasible stops that update; this call only sets the state.
            this.SetActiveState(!notActive, true);

            this.logger.Log(System.Diagnostics.TraceLevel.Info, "ABC is initialized (notActive={0}).", notActive.ToString());
            // The flag is set before the WWAN refresh so that later updates may run;
            // Init4WwanConnectionsUpdate itself refreshes data but starts no update.
            this.isInitializedObj = true;
            this.Init4WwanConnectionsUpdate();
        }

        internal void Deinitialize()
        {
            // Calling this twice, or before Initialize, only logs a warning.
            if (!this.isInitializedObj)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Warning, "ABC Deinitialize(): ABC is not initialized.");
                return;
            }

            // Any exception is logged and swallowed; if it happens before the last step,
            // isInitializedObj stays true.
            try
            {
                MisaliaSettings.Profile.National.PropertyChanged -= this.AbcNationalSettingsUpdate;
                MisaliaSettings.Profile.International.PropertyChanged -= this.AbcInternationalSettingsUpdate;
                MisaliaSettings.Profile.Sims.PropertyChanged -= this.SimChanged;

                // reset values
                this.IsRoaming = null;
                this.isResume = false;

                this.lanConnections.Clear();
                this.wlanConnections.Clear();
                this.wwanConnections.Clear();

                this.actionIdCounter = 0;
                this.ClearPromptedAndDecidedActions();

                // Marking ABC inactive makes IsConnectionUpdateFeasible turn down later updates
                // even if an event still arrives.
                this.abcState.SetIsActive(false);

                this.logger.Log(System.Diagnostics.TraceLevel.Info, "ABC Deinitialize(): is deinitialized.");
                this.isInitializedObj = false;
            }
            catch (Exception ex)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, ex, "ABC Deinitialize()");
            }
        }

        internal void SetActiveState(bool active, bool reset = true)
        {
            // The reset runs even during a resume, so prompted and decided actions are dropped at
            // once while the activation itself waits for the Resume timer.
            if (reset)
            {
                this.ResetConState();
            }

            // During the resume wait the requested state is not stored; Resume later calls this
            // with active = true.
            if(this.isResume)
            {
                return;
            }

            this.abcState.SetIsActive(active);

            // The update runs synchronously on the caller's thread under lockingObject.
            this.PerformUpdate();
        }

        /// <summary>
        /// Delays reactivation after a resume by 15 seconds; meanwhile SetActiveState does not
        /// change the active flag.
        /// </summary>
        internal void SetIsResume()
        {
            this.isResume = true;
            // Disposes a timer from an earlier call first, so calling this again restarts the 15
            // second wait instead of running Resume twice.
            this.CleanUpResumeTimer();
            this.tmResume = new Timer(this.Resume);

            int dueTime = 15000;

            // Timeout.Infinite as period makes the timer fire once, 15000 ms from now.
            this.tmResume.Change(dueTime, Timeout.Infinite);
            
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "SetIsResume(): return => resume timer = " + dueTime);
        }

        /// <summary>
        /// Timer callback on a thread-pool thread; brings the WWAN manager up if needed and
        /// reactivates ABC.
        /// </summary>
        private void Resume(object state)
        {
            try
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "Resume(): activate ABC after resume");

                if (!this.wwanManager.IsInitialized)
                {
                    // IsConnectionUpdateFeasible turns down every update while the WWAN manager is
                    // not initialized, so it is brought up before reactivating.
                    this.wwanManager.Initialize();
                }

                this.CleanUpResumeTimer();
                // isResume must be cleared before SetActiveState, or that call would return early
                // and ABC would stay inactive.
                this.isResume = false;
                this.SetActiveState(true, true);
            }
            catch (Exception ex)
            {
                // On failure the flag is still cleared, so a later SetActiveState call is no
                // longer blocked, but ABC is not activated here.
                this.isResume = false;
                this.logger.Log(System.Diagnostics.TraceLevel.Error, "Resume(): return => " + ex.ToString());
            }
        }

        private void CleanUpResumeTimer()
        {
            // Does nothing before the first SetIsResume; the field keeps the disposed timer
            // afterwards.
            if (this.tmResume != null)
            {
                this.tmResume.Dispose();
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "CleanUpResumeTimer(): return => OK");
            }
        }

        /// <summary>
        /// Copies the current WLAN connections into the shared l2WlanConnections buffer under
        /// lockingObject and returns that buffer, so every caller gets the same list object whose
        /// contents the next call replaces.
        /// </summary>
        internal IList<IL2WlanConnection> GetWlanConnections()
        {
            lock (this.lockingObject)
            {
                if (this.l2WlanConnections == null)
                {
                    // On first use the buffer is sized to the current WLAN count; later calls
                    // clear and refill the same list.
                    this.l2WlanConnections = new List<IL2WlanConnection>(this.wlanConnections.Count);
                }
                else
                {
                    this.l2WlanConnections.Clear();
                }

                foreach (var wlanConnection in this.wlanConnections)
                {
                    this.l2WlanConnections.Add(wlanConnection);
                }

                return this.l2WlanConnections;
            }
        }

        /// <summary>
        /// An answer counts as current only if its id equals promptedActionId; e.g. while prompt 3
        /// is pending, an answer for id 2 is outdated, and after the prompt state is cleared (id
        /// -1) every answer is.
        /// </summary>
        public bool IsOutdatedAction(int actionId)
        {
            if (actionId != this.promptedActionId)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Warning, "Outdated action (id={0}, promptedId={1})!", actionId.ToString(), this.promptedActionId.ToString());
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Applies the user's answer to the pending prompt under lockingObject; returns false for
        /// an outdated id or a refusal, otherwise the result of PerformActions.
        /// </summary>
        public bool DecideAboutOldAction(bool actionConfirmed, bool suspend, int actionId)
        {
            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "DecideAboutOldAction(): enter => confirmed = {0}; suspend = {1}; actionId = {2}", actionConfirmed.ToString(), suspend.ToString(), actionId.ToString());

            lock (this.lockingObject)
            {
                if (this.IsOutdatedAction(actionId))
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "DecideAboutOldAction(): exit => Outdated action");

                    return false;
                }

                // Suspend is set before the answer is applied, even for a refused action;
                // SuppressClearActions is set on abcState first.
                if (suspend)
                {
                    this.abcState.SuppressClearActions = true;
                    this.SuspendMode = true;
                }

                if (!actionConfirmed)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "Action (id={0}) refused!", actionId.ToString());
                    // The refused actions are recorded so the same decision is not prompted again. Copies are
                    // passed, because SkipActions clears the prompted lists before it records them.
                    this.SkipActions(new List<IConnection>(this.promptedConnectActions), new List<IConnection>(this.promptedDisconnectActions));
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "DecideAboutOldAction(): exit => action not confirmed");

                    return false;
                }

                this.logger.Log(System.Diagnostics.TraceLevel.Info, "DecideAboutOldAction(): exit => action confirmed");
                // The live prompted lists can be passed, because PerformActions copies them before
                // it clears the prompted state.
                var connectActions = this.promptedConnectActions;
                var disconnectActions = this.promptedDisconnectActions;

                // PerformActions returns false only when every action threw or when both lists are
                // empty (0 failures equals 0 actions).
                return this.PerformActions(connectActions, disconnectActions);
            }
        }

        /// <summary>
        /// Runs an update on a thread-pool thread; the feasibility check on the caller's thread
        /// avoids queueing work that would stop at once, and ConnectionUpdate checks again when the
        /// work item runs.
        /// </summary>
        internal void PerformUpdateAsync()
        {
            if (!this.IsConnectionUpdateFeasible())
            {
                return;
            }

            ThreadPool.QueueUserWorkItem((osw) => this.PerformUpdate());
        }

        /// <summary>
        /// Synchronous update under lockingObject; every exception from the rule run is caught and
        /// logged, so callers never see a failure.
        /// </summary>
        internal void PerformUpdate()
        {
            lock (this.lockingObject)
            {
                try
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformUpdate(): return => ConnectionUpdate() called");

                    this.ConnectionUpdate();
                }
                catch (InvalidWwanConnection)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "PerformUpdate(): return => wwan-connection is invalid");
                }
                catch (InvalidWwanConnectionProfile)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "PerformUpdate(): return => wwan-connection profile is invalid");
                }
                catch (Exception ex)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Error, "PerformUpdate(): return => " + ex.ToString());
                }
            }
        }

        #endregion Internal Methods

        #region Private Methods

        private void SetAbcMethod()
        {
            this.abcState.SetAbcMethod();
        }

        internal void SetSuspendMode(bool value)
        {
            this.SuspendMode = value;
        }

        #region Evaluation of settings method

        /// <summary>
        /// Turns the per-type flag from false to true on first sight and returns true on the
        /// second; e.g. two Lan modules make the second call log an error and return true.
        /// </summary>
        private bool ExistBearerSettingsTwice(ref bool bearerExist, string bearerName)
        {
            if (bearerExist)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, "GetAbcBearerSettings(): {0} settings are found twice!", bearerName);
                return true;
            }

            bearerExist = true;
            return false;
        }

        /// <summary>
        /// Turns the national or roaming service-module list into bearer settings whose priority is
        /// the module's list index (lower is better); returns null for a duplicate or unknown
        /// module type or when no bearer is left.
        /// </summary>
        private List<AbcBearerSetting> GetAbcBearerSettings()
        {
            bool lanModuleExist = false;
            bool prefWlanModuleExist = false;
            bool otherWlanModuleExist = false;
            bool wwanModuleExist = false;
            bool webSesModuleExist = false;
            bool otherWlanEnabled = false;
            
            // The roaming list is used only when IsRoaming is known and true; null and false both
            // select the national list.
            List<ServiceModule> serviceModules = MisaliaSettings.ServiceModules(this.IsRoaming.GetValueOrDefault() && this.IsRoaming != null);
            var abcBearerSettings = new List<AbcBearerSetting>(serviceModules.Count);
            ServiceModule serviceModule = null;

            for (int i = 0; i < serviceModules.Count; i++)
            {
                serviceModule = serviceModules[i];

                AbcBearerType type;
                switch (serviceModule.ModuleType)
                {
                    // OnlyServices modules are skipped but still use up an index, so e.g.
                    // [OnlyServices, Lan, Wwan] gives Lan priority 1 and Wwan priority 2.
                    case RankModuleType.OnlyServices:
                        continue;

                    case RankModuleType.Lan:
                        if (this.ExistBearerSettingsTwice(ref lanModuleExist, "Lan"))
                        {
                            return null;
                        }
                        type = AbcBearerType.Lan;
                        break;

                    case RankModuleType.PreferredWlan:
                        if (this.ExistBearerSettingsTwice(ref prefWlanModuleExist, "PreferredWlan"))
                        {
                            return null;
                        }
                        type = AbcBearerType.PreferredWlan;
                        // The Enabled flag of the preferred-WLAN module is remembered for the
                        // other-WLAN entry below.
                        otherWlanEnabled = serviceModule.Enabled;
                        break;

                    case RankModuleType.OtherWlan:
                        if (this.ExistBearerSettingsTwice(ref otherWlanModuleExist, "OtherWlan"))
                        {
                            return null;
                        }
                        type = AbcBearerType.OtherWlan;
                        break;
                    
                    case RankModuleType.Wwan:
                        if (this.ExistBearerSettingsTwice(ref wwanModuleExist, "Wwan"))
                        {
                            return null;
                        }
                        type = AbcBearerType.Wwan;
                        break;
                        
                    case RankModuleType.WebSessions:
                        if (this.ExistBearerSettingsTwice(ref webSesModuleExist, "WebSessions"))
                        {
                            return null;
                        }
                        type = AbcBearerType.WebSessions;                        
                        break;

                    default:
                        this.logger.Log(System.Diagnostics.TraceLevel.Error, "Unknown settings are found (type={0})!", serviceModule.ModuleType);
                        return null;
                }

                var abcBearerSetting = new AbcBearerSetting(type, serviceModule.Enabled);
                // The raw loop index becomes the priority, so priorities keep the settings order
                // and may have gaps where OnlyServices modules sit.
                abcBearerSetting.priority = i;

                abcBearerSettings.Add(abcBearerSetting);
                this.logger.Log(System.Diagnostics.TraceLevel.Info, abcBearerSetting);
            }

            // The other-WLAN entry takes the preferred-WLAN enabled flag instead of its own; with
            // no PreferredWlan module the flag stays false, so other WLAN is then disabled.
            for (int i = 0; i < abcBearerSettings.Count; i++)
            {
                if (abcBearerSettings[i].type == AbcBearerType.OtherWlan)
                {
                    // The element is read, changed and stored back, so the change reaches the list
                    // even if the element is a value type.
                    AbcBearerSetting abcSetting = abcBearerSettings[i];
                    abcSetting.isEnabled = otherWlanEnabled;
                    abcBearerSettings[i] = abcSetting;
                    break;
                }
            }

            // An empty result, e.g. a list holding only OnlyServices modules, is an error and
            // yields null.
            if (abcBearerSettings == null || abcBearerSettings.Count < 1)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, "GetAbcBearerSettings(): List of bearer settings is not correct!");
                return null;
            }

            return abcBearerSettings;
        }

        /// <summary>
        /// Orders the open WLAN connections accoring their connection/preference-state into the
        /// following four groups:
        /// 
        /// 1. connected
        /// 2. preferred
        /// 3. not preferred
        /// 4. unknown
        /// 
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown when value is invalid</exception>
        private void OrderWlanConnections()
        {
            // Rebuilds wlanConnections in place as connected, preferred, not preferred, then
            // unknown preference, keeping the original order inside each group; PerformRulesSub
            // relies on this order because at equal priority the first candidate wins.
            var connectedConnections = new List<IWlanConnection>();
            var preferredConnections = new List<IWlanConnection>();
            var notPreferredConnections = new List<IWlanConnection>();
            var unknownPreferredConnections = new List<IWlanConnection>();

            foreach (var con in this.wlanConnections)
            {
                // Invalid objects are dropped from the list, not just skipped, until the manager
                // refills it.
                if (!con.IsValidObject)
                {
                    continue;
                }

                if (con.Status == ConnectionStatus.Connected)
                {
                    connectedConnections.Add(con);
                    continue;
                }

                var preferred = con.Preferred;
                if (preferred == null)
                {
                    unknownPreferredConnections.Add(con);
                }
                else if (preferred.Value == true)
                {
                    preferredConnections.Add(con);
                }
                else
                {
                    notPreferredConnections.Add(con);
                }
            }

            // The list is rebuilt in place, so callers holding a reference see the new order.
            this.wlanConnections.Clear();
            this.wlanConnections.AddRange(connectedConnections);
            this.wlanConnections.AddRange(preferredConnections);
            this.wlanConnections.AddRange(notPreferredConnections);
            this.wlanConnections.AddRange(unknownPreferredConnections);
        }

        /// <summary>
        /// Orders the open WWAN connections accoring their connection/preference-state into the
        /// following three groups:
        /// 
        /// 1. connected
        /// 2. preferred
        /// 3. other
        /// 
        /// </summary>
        /// <param name="webSessionsHasPriority">True/False</param>
        /// <exception cref="InvalidOperationException">Thrown when value is invalid</exception>
        private void OrderWwanConnections(bool webSessionsHasPriority)
        {
            // Rebuilds wwanConnections in place as connected, then those whose web-session flag
            // equals webSessionsHasPriority, then the rest; invalid objects are dropped.
            var connectedSessionsConnections = new List<IWwanConnection>();
            var preferredConnections = new List<IWwanConnection>();
            var notPreferredConnections = new List<IWwanConnection>();
            
            foreach (var con in this.wwanConnections)
            {
                if (!con.IsValidObject)
                {
                    continue;
                }

                if (con.Status == ConnectionStatus.Connected)
                {
                    connectedSessionsConnections.Add(con);
                    continue;
                }

                bool webSession = false;
                var sessionSupport = con.IsWebSession;
                // Reading Value on a null IsWebSession throws InvalidOperationException, which
                // PerformRules catches and retries up to three times.
                if (sessionSupport.Value == true)
                {
                    webSession = true;
                }

                // E.g. with webSessionsHasPriority true, web-session connections go into the
                // second group and the others into the third; with false it is the other way
                // round.
                if (webSession == webSessionsHasPriority)
                {
                    preferredConnections.Add(con);
                }
                else
                {
                    notPreferredConnections.Add(con);
                }
            }

            this.wwanConnections.Clear();
            this.wwanConnections.AddRange(connectedSessionsConnections);
            this.wwanConnections.AddRange(preferredConnections);
            this.wwanConnections.AddRange(notPreferredConnections);

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "OrderWwanConnections found {0}", this.wwanConnections.Count.ToString());
        }

        /// <summary>
        /// Fills the five bearer templates from the settings; bearers missing from the settings
        /// keep the fallback priority Count * 2 (e.g. 4 settings give 8). Returns false when the
        /// settings are unusable.
        /// </summary>
        private bool InitAbcConnectionPriority(
            ref AbcConnectionPriority abcLan,
            ref AbcConnectionPriority abcPrefWLan,
            ref AbcConnectionPriority abcWWan,
            ref AbcConnectionPriority abcOtherWLan,
            ref AbcConnectionPriority abcWebSes,
            ref int highestPriorityValue)
        {
            // A null result (duplicate, unknown or empty settings) stops the whole rule run.
            List<AbcBearerSetting> abcBearerSettings = this.GetAbcBearerSettings();

            if (abcBearerSettings == null)
            {
                return false;
            }

            // The caller's starting value of 100 is replaced here and then serves as the priority
            // every best-priority tracker in PerformRulesSub starts from.
            highestPriorityValue = abcBearerSettings.Count * 2; // number of UNKNOWN;

            // Setting the fallback first matters: a bearer with no settings entry keeps this
            // priority and the enabled flags it was created with.
            abcLan.priority = highestPriorityValue;
            abcPrefWLan.priority = highestPriorityValue;
            abcWWan.priority = highestPriorityValue;
            abcOtherWLan.priority = highestPriorityValue;
            abcWebSes.priority = highestPriorityValue;

            for (int i = 0; i < abcBearerSettings.Count; i++)
            {
                AbcBearerSetting abcBearerSetting = abcBearerSettings[i];

                switch (abcBearerSetting.type)
                {
                    case AbcBearerType.Lan:
                        // A bearer with settings gets a new template built from its setting,
                        // replacing the fallback object in the caller.
                        abcLan = new AbcConnectionPriority(abcBearerSetting);
                        break;

                    case AbcBearerType.PreferredWlan:
                        abcPrefWLan = new AbcConnectionPriority(abcBearerSetting);
                        break;

                    case AbcBearerType.OtherWlan:
                        abcOtherWLan = new AbcConnectionPriority(abcBearerSetting);
                        break;

                    case AbcBearerType.Wwan:
                        abcWWan = new AbcConnectionPriority(abcBearerSetting);
                        break;

                    case AbcBearerType.WebSessions:
                        abcWebSes = new AbcConnectionPriority(abcBearerSetting);
                        break;
                }
            }

             return true;
        }

        private bool IsConnectionValid(IWlanConnection wlanConnection)
        {
            // A WLAN without a profile or with lost signal is not considered at all, not even when
            // it is connected.
            if (wlanConnection.HasProfile == false
                || wlanConnection.Status == ConnectionStatus.SignalLost)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only for a WLAN connection reporting itself as WISPr; LAN and WWAN give false.
        /// </summary>
        private bool IsWisprConnection(AbcConnectionPriority abcConnection)
        {
            IWlanConnection conn = abcConnection.connection as IWlanConnection;
            if (conn == null)
            {
                return false;
            }

            return conn.IsWisprConnection();
        }

        /// <summary>
        /// For a WISPr WLAN that the settings allow to connect, connecting stays allowed only while
        /// the session manager reports a valid SIM; other connections are left as they are.
        /// </summary>
        private void SetUp4Wispr(ref AbcConnectionPriority abcConnection)
        {
            if (!abcConnection.ConnectEnabled)
            {
                return;
            }

            if (!this.IsWisprConnection(abcConnection))
            {
                return;
            }

            if (this.sessionManager.IsSimValid())
            {
                // E.g. a WISPr WLAN with ConnectEnabled true keeps it only if IsSimValid() is
                // true; otherwise it is set to false and can no longer become a connect candidate.
                abcConnection.ConnectEnabled = true;
            }
            else
            {
                abcConnection.ConnectEnabled = false;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "SetUp4Wispr connectEnabled = {0}", abcConnection.ConnectEnabled.ToString());
        }

        /// <summary>
        /// Marks a WISPr WLAN for disconnection when connecting is not allowed, it was not
        /// connected by the selector manager and a current SIM exists; the callers then skip it in
        /// their normal disconnect loop.
        /// </summary>
        private bool IsWisprToDisconnect(AbcConnectionPriority abcConnection, ref AbcDecision abcDecision)
        {
            if (abcConnection.ConnectEnabled)
            {
                return false;
            }

            if (!this.IsWisprConnection(abcConnection))
            {
                return false;
            }

            if (((IWlanConnection)abcConnection.connection).ConnectReason == ConnectReason.SelectorManager)
            {
                return false;
            }

            if (this.mobileCore.CurrentSim == null)
            {
                return false;
            }

            // Besides the break action, the decision becomes special and hidden, which makes
            // ConnectionUpdate perform it through PerformAutoConUpdate without prompting.
            abcDecision.ToBeBroken.Add(abcConnection.connection);
            abcDecision.IsSpecialHandling = true;
            abcDecision.IsHiddenAction = true;

            this.logger.Log(System.Diagnostics.TraceLevel.Info, "IsWisprToDisconnect() => WISPr-connection {0} must be brocken.", ((IConnection)abcConnection.connection).Name);
            return true;
        }

        /// <summary>
        /// Only QoS WLAN connections and WISPr WLAN connections can be the routed WLAN candidate in
        /// PerformRulesSub.
        /// </summary>
        private bool IsRouteableConnection(IWlanConnection con)
        {
            if (con is IQosWlanConnection)
            {
                return true;
            }

            if (con.IsWisprConnection())
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Stores con as the routed candidate when it is a QoS or WISPr connection; callers test
        /// IsRouteableConnection first.
        /// </summary>
        private void SetRoutedConnection(IWlanConnection con, ref IWlanConnection bestRoutedWlanConnection)
        {
            if (con is IQosWlanConnection)
            {
                bestRoutedWlanConnection = con as IQosWlanConnection;
                return;
            }

            if (con.IsWisprConnection())
            {
                bestRoutedWlanConnection = con;
            }
        }

        /// <summary>
        /// A QoS connection must be Qualified and any candidate must be logged in before the
        /// special handling may switch to it.
        /// </summary>
        private bool IsRoutedSwappable(IWlanConnection routedCon)
        {
            if (routedCon is IQosWlanConnection && (routedCon as IQosWlanConnection).Quality != QosCheckResult.Qualified)
            {
                return false;
            }

            return routedCon.IsLoggedIn;
        }

        /// <summary>
        /// Only a NotQualified QoS result makes the routed WLAN unusable; any other quality, or a
        /// non-QoS connection, counts as usable.
        /// </summary>
        private bool IsRoutedUseable(IWlanConnection routedCon)
        {
            if (routedCon is IQosWlanConnection && (routedCon as IQosWlanConnection).Quality == QosCheckResult.NotQualified)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in this order: connecting disabled gives false, WWAN uses the WWAN rules,
        /// anything that is neither WWAN nor WLAN (such as LAN) gives true, WLAN uses the WLAN
        /// rules.
        /// </summary>
        private bool IsConnectable(AbcConnectionPriority abcConnection)
        {
            if (!abcConnection.ConnectEnabled)
            {
                return false;
            }

            var wwanConnection = abcConnection.connection as IWwanConnection;
            if (wwanConnection != null)
            {
                return this.IsConnectable(wwanConnection);
            }

            var wlanConnection = abcConnection.connection as IWlanConnection;
            if (wlanConnection == null)
            {
                return true;
            }

            return this.IsConnectable(wlanConnection);
        }

        /// <summary>
        /// Applies the profile's web-session preference against roaming: Always with IsRoaming true
        /// gives false, Never with IsRoaming false gives false, and every other case, including
        /// unknown roaming, gives true. A missing profile gives false.
        /// </summary>
        private bool ConnectableByProfileSettings(IWwanConnection con)
        {
            if (con.Profile == null)
            {
                return false;
            }

            // Check UserDefinedProfile if any
            Allowed uprofileUseWebSession = con.Profile.Preference.UseWebSession;
            if (uprofileUseWebSession == Allowed.Always)
            {
                bool? isRoaming = this.IsRoaming;
                if (isRoaming.GetValueOrDefault() == true && isRoaming != null)
                {
                    return false;
                }
            }

            if (uprofileUseWebSession == Allowed.Never)
            {
                bool? isRoaming = this.IsRoaming;
                if (isRoaming.GetValueOrDefault() == false && isRoaming != null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A WWAN connection is connectable unless it was dropped for an invalid SIM or device
        /// removal, the mobile bearer is Unknown or Idle, or its profile settings forbid it.
        /// </summary>
        private bool IsConnectable(IWwanConnection con)
        {
            if (con.DisconnectReason == L0DisconnectReason.SimInvalid
                || con.DisconnectReason == L0DisconnectReason.DeviceRemove)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectable(Wwan): return => false; DisconnectReason = {0}", con.DisconnectReason);
                return false;
            }

            // Mobile connection data is read on every call, so each WWAN connection evaluated in a
            // rule run triggers one read.
            var connectionData = this.mobileCore.ReadMobileConnectionData();
            if (connectionData.Bearer == TechnologyBearer.Unknown
                || connectionData.Bearer == TechnologyBearer.Idle)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectable(Wwan): return => false; Bearer = " + connectionData.Bearer);
                return false;
            }

            if (!this.ConnectableByProfileSettings(con))
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectable(Wwan): return => false; ConnectableByProfileSettings = false");
                return false;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectable(Wwan): return => true;");
            return true;
        }

        /// <summary>
        /// The listed disconnect reasons (missing profile, blocked session, auto switch off, policy
        /// limits, inconsistent static profile) block a reconnect; any other reason, including
        /// None, allows it.
        /// </summary>
        private bool IsReconnectable(IWlanConnection con)
        {
            var reason = con.DisconnectReason;
            switch (reason)
            {
                case L0DisconnectReason.NoProfile:
                case L0DisconnectReason.MissedProfile:
                case L0DisconnectReason.SessionBlockedByCriterion:
                case L0DisconnectReason.AutoSwitchOff:
                case L0DisconnectReason.PolicyDisable:
                case L0DisconnectReason.PolicyHideUserUi:
                case L0DisconnectReason.PolicyOnlyAllowedSsidsAlways:
                case L0DisconnectReason.PolicyMaxConnectionTimeExceeded:
                case L0DisconnectReason.PolicyConnectionCountExceeded:
                case L0DisconnectReason.PolicyBitrateTypeLimitExceeded:
                case L0DisconnectReason.PolicyProfileRestrictionNotSatisfied:
                case L0DisconnectReason.PolicyWeakEncryptionNotAllowedByPolicy:
                case L0DisconnectReason.StaticProfileNotConsistent:
                    {
                        return false;
                    }
                default:
                    {
                        break;
                    }
            }

            return true;
        }

        private bool IsConnectable(IWlanConnection con)
        {
            // A global WiFi connection is never a connect candidate.
            if (con.IsGlobalWiFiConnection())
            {
                return false;
            }

            return this.IsReconnectable(con);
        }

        #endregion Evaluation of settings method

        /// <summary>
        /// Runs the rules up to three times; only InvalidOperationException is retried, other
        /// exceptions reach PerformUpdate's catch, and three failed attempts return false.
        /// </summary>
        private bool PerformRules(ref AbcDecision abcDecision)
        {
            for (int tryCount = 0; tryCount < 3; tryCount++)
            {
                try
                {
                    // Each attempt resets the decision and BestConnection first, so a retry starts
                    // from a clean state.
                    return this.PerformRulesSub(ref abcDecision);
                }
                catch (InvalidOperationException ex)
                {
                    // try again - should NOT fail needed, but it does sometimes
                    this.logger.Log(System.Diagnostics.TraceLevel.Warning, "PerformRules(): Try again" + ex.ToString());
                }
            }

            return false;
        }

        /// <summary>
        /// Rule engine: sorts every relevant connection into kept (connected, not disconnectable),
        /// breakable (connected, disconnectable) and available (not connected, connectable), tracks
        /// the best priority of each group, and fills abcDecision with what to establish and break.
        /// Lower priority values are better.
        /// </summary>
        private bool PerformRulesSub(ref AbcDecision abcDecision)
        {
            // BestConnection ends as the best connected or connectable connection found, or null
            // if there is none.
            this.BestConnection = null;

            abcDecision.Reset();

            int bestPriorityValue = 100;
            // Placeholder templates; InitAbcConnectionPriority replaces or overwrites every one of
            // them.
            var bestLanConnectionPriority = new AbcConnectionPriority(null, bestPriorityValue, false, false);
            var bestPreferredWlanConnectionPriority = new AbcConnectionPriority(null, bestPriorityValue, false, false);
            var bestWwanConnectionPriority = new AbcConnectionPriority(null, bestPriorityValue, false, false);
            var bestOtherWlanConnectionPriority = new AbcConnectionPriority(null, bestPriorityValue, false, false);
            var bestWebSessConnectionPriority = new AbcConnectionPriority(null, bestPriorityValue, false, false);

            // On failure no decision is produced, and ConnectionUpdate logs a rule-engine error
            // and does nothing.
            if (!this.InitAbcConnectionPriority(
                ref bestLanConnectionPriority,
                ref bestPreferredWlanConnectionPriority,
                ref bestWwanConnectionPriority,
                ref bestOtherWlanConnectionPriority,
                ref bestWebSessConnectionPriority,
                ref bestPriorityValue))
            {
                // some error case. Stop ABC-process!
                return false;
            }

            // The log lines below name these groups U (connectActions), E (disconnectActions) and
            // A (unchangedConnections).
            List<AbcConnectionPriority> connectActions = new List<AbcConnectionPriority>();
            List<AbcConnectionPriority> disconnectActions = new List<AbcConnectionPriority>();
            List<AbcConnectionPriority> unchangedConnections = new List<AbcConnectionPriority>();

            // All trackers start at the fallback priority, so a group with no members compares as
            // worse than any bearer that has a settings entry.
            int bestConnectActionPriority = bestPriorityValue; // MTU
            int bestDisconnectActionPriority = bestPriorityValue; // CTM
            int bestUnchangedConnectionPriority = bestPriorityValue;  // own
            int bestConnectionPriority = bestPriorityValue;
            // The routed WLAN and best WWAN candidates feed only the special handling further
            // down.
            IWlanConnection bestRoutedWlanConnection = null;
            int bestRoutedWlanPriority = bestPriorityValue;
            bool bestRoutedIsEstablished = false;
            IWwanConnection bestWwanConnection = null;
            int bestWwanPriority = bestPriorityValue;
            bool bestWwanIsEstablished = false;

            // evaluate LAN-Connections
            foreach (var con in this.lanConnections)
            {
                // Only valid, connected LAN connections count; they always go to the kept group,
                // so the rules never plan to break or establish a LAN connection.
                if (con.IsValidObject && con.Status == ConnectionStatus.Connected)
                {
                    var abcConnectionPriority = new AbcConnectionPriority(con, bestLanConnectionPriority.priority, bestLanConnectionPriority.ConnectEnabled, bestLanConnectionPriority.disconnectEnabled);
                    connectActions.Add(abcConnectionPriority);
                    // Plain assignment instead of a minimum: every LAN shares one priority and
                    // this loop runs first, so the result is the same.
                    bestConnectActionPriority = bestLanConnectionPriority.priority;
                    if (bestLanConnectionPriority.priority < bestConnectionPriority)
                    {
                        bestConnectionPriority = bestLanConnectionPriority.priority;
                        this.BestConnection = con;
                    }

                    // Only LAN connections are added to Established in this method.
                    abcDecision.Established.Add(con);
                }
            }

            // evaluate WLAN-Connections to connect or disconnect
            if (this.wlanConnections.Count > 0)
            {
                // Ordering first puts connected and preferred WLANs ahead; with strict <
                // comparisons the first candidate wins a tie, so a connected WLAN beats an
                // unconnected one of equal priority.
                this.OrderWlanConnections();

                foreach (var con in this.wlanConnections)
                {
                    if (this.IsConnectionValid(con))
                    {
                        AbcConnectionPriority abcConnectionPriority = null;
                        
                        var preferred = con.Preferred;
                        // Preference true uses the preferred-WLAN settings; false or unknown uses
                        // the other-WLAN settings.
                        if (preferred != null && preferred.Value == true)
                        {
                            // A copy per connection, so setting its connection and the WISPr
                            // adjustment do not change the shared template.
                            abcConnectionPriority = new AbcConnectionPriority(bestPreferredWlanConnectionPriority);
                        }
                        else
                        {
                            abcConnectionPriority = new AbcConnectionPriority(bestOtherWlanConnectionPriority);
                        }

                        abcConnectionPriority.connection = con;

                        this.SetUp4Wispr(ref abcConnectionPriority);

                        this.logger.Log(System.Diagnostics.TraceLevel.Info, abcConnectionPriority);

                        bool isConnected = (con.Status == ConnectionStatus.Connected);
                        // A connected WLAN is always considered, even if it would no longer be
                        // connectable.
                        if (isConnected || this.IsConnectable(abcConnectionPriority))
                        {
                            if (abcConnectionPriority.priority < bestConnectionPriority)
                            {
                                bestConnectionPriority = abcConnectionPriority.priority;
                                this.BestConnection = con;
                            }

                            if (isConnected)
                            {
                                // Connected WLAN that the settings forbid to disconnect is kept; a
                                // disconnectable one becomes a break candidate.
                                if (!abcConnectionPriority.disconnectEnabled)
                                {
                                    connectActions.Add(abcConnectionPriority);
                                    if (abcConnectionPriority.priority < bestConnectActionPriority)
                                    {
                                        bestConnectActionPriority = abcConnectionPriority.priority;
                                    }
                                }
                                else
                                {
                                    disconnectActions.Add(abcConnectionPriority);
                                    if (abcConnectionPriority.priority < bestDisconnectActionPriority)
                                    {
                                        bestDisconnectActionPriority = abcConnectionPriority.priority;
                                    }

                                    // Only a breakable (connected) routeable WLAN becomes an
                                    // established routed candidate.
                                    if (abcConnectionPriority.priority < bestRoutedWlanPriority && this.IsRouteableConnection(con))
                                    {
                                        this.SetRoutedConnection(con, ref bestRoutedWlanConnection);
                                        bestRoutedWlanPriority = abcConnectionPriority.priority;
                                        bestRoutedIsEstablished = true;
                                    }
                                }
                            }
                            else
                            {
                                // Not connected but connectable: a candidate to establish.
                                unchangedConnections.Add(abcConnectionPriority);
                                if (abcConnectionPriority.priority < bestUnchangedConnectionPriority)
                                {
                                    bestUnchangedConnectionPriority = abcConnectionPriority.priority;
                                }

                                if (abcConnectionPriority.priority < bestRoutedWlanPriority && this.IsRouteableConnection(con))
                                {
                                    this.SetRoutedConnection(con, ref bestRoutedWlanConnection);
                                    bestRoutedWlanPriority = abcConnectionPriority.priority;
                                    bestRoutedIsEstablished = false;
                                }
                            } 
                        }
                    }
                }
            }

            // WWAN evaluation below depends on IsRoaming being known.
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "PerformRules(): IsRoaming not null = {0}", (this.IsRoaming != null).ToString());

            // evaluate WWAN-Connections to connect or disconnect
            if (this.wwanConnections.Count > 0 && this.IsRoaming != null)
            {
                // We need to re-order the connections to make sure our wanted connections are checked first
                bool webSessionsHasPriority = bestWwanConnectionPriority.priority > bestWebSessConnectionPriority.priority;

                this.OrderWwanConnections(webSessionsHasPriority);

                foreach (var con in this.wwanConnections)
                {
                    // For WWAN, Recovering counts as connected; WLAN treats only Connected as
                    // connected.
                    bool isConnected = (con.Status == ConnectionStatus.Connected) || (con.Status == ConnectionStatus.Recovering);

                    // Web session check
                    bool isWebSessionConnection = false;

                    bool? webSessionSupport = con.IsWebSession;
                    if (webSessionSupport.Value == true)
                    {
                        isWebSessionConnection = true;
                    }

                    // The starting value is always overwritten by one of the two branches.
                    int currentPriority = bestPriorityValue;
                    // A web-session connection takes both priority and enabled flags from the
                    // WebSessions template, any other WWAN connection from the Wwan template.
                    var abcBearerSetting = bestWwanConnectionPriority;

                    if (isWebSessionConnection)  // Web session
                    {  
                        currentPriority = bestWebSessConnectionPriority.priority;
                        abcBearerSetting = bestWebSessConnectionPriority;
                    }
                    else  // Other WWAN session
                    {  
                        currentPriority = bestWwanConnectionPriority.priority;
                    }

                    var abcConnectionPriority = new AbcConnectionPriority(
                        con,
                        currentPriority,
                        abcBearerSetting.ConnectEnabled,
                        abcBearerSetting.disconnectEnabled);

                    // Connectability is computed even for a connected WWAN, so the mobile data
                    // read happens in both cases.
                    bool connectable = this.IsConnectable(abcConnectionPriority);

                    if (isConnected || connectable)
                    {
                        if (currentPriority < bestConnectionPriority)
                        {
                            bestConnectionPriority = currentPriority;
                            this.BestConnection = con;
                        }

                        if (isConnected)
                        {
                            if (!abcConnectionPriority.disconnectEnabled)
                            {
                                connectActions.Add(abcConnectionPriority);
                                if (currentPriority < bestConnectActionPriority)
                                {
                                    bestConnectActionPriority = currentPriority;
                                }
                            }
                            else
                            {
                                disconnectActions.Add(abcConnectionPriority);
                                if (currentPriority < bestDisconnectActionPriority)
                                {
                                    bestDisconnectActionPriority = currentPriority;
                                }
                                
                                // Best breakable WWAN, marked established for the special
                                // handling.
                                if (currentPriority < bestWwanPriority)
                                {
                                    bestWwanConnection = con;
                                    bestWwanPriority = currentPriority;
                                    bestWwanIsEstablished = true;
                                }
                            }
                        }
                        else
                        {
                            unchangedConnections.Add(abcConnectionPriority);
                            if (currentPriority < bestUnchangedConnectionPriority)
                            {
                                bestUnchangedConnectionPriority = currentPriority;
                            }

                            // A not-yet-connected WWAN can also be the special-handling candidate,
                            // marked not established.
                            if (currentPriority < bestWwanPriority)
                            {
                                bestWwanConnection = con;
                                bestWwanPriority = currentPriority;
                                bestWwanIsEstablished = false;
                            }
                        }
                    }
                }
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformRules(): SwitchingMode = {0}; bestRoutedWlanPriority = {1}; bestWwanPriority = {2}",
                this.SwitchingMode, bestRoutedWlanPriority.ToString(), bestWwanPriority.ToString());

            // The special routed-WLAN handling applies only in Auto and Prompt mode, never in
            // manual (None) mode.
            if ((this.SwitchingMode == SwitchingBehaviourMode.Auto) || (this.SwitchingMode == SwitchingBehaviourMode.Prompt))
            {
                // Applies when the routed WLAN is the overall best, ranks better than the best
                // WWAN and both candidates exist; e.g. routed WLAN 1, WWAN 3 and best 1 qualify.
                // It returns without running the normal group rules below.
                if (bestRoutedWlanPriority == bestConnectionPriority && 
                    bestRoutedWlanPriority < bestWwanPriority &&
                    bestRoutedWlanConnection != null && bestWwanConnection != null)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformRules(): IsSpecialHandling = true");

                    abcDecision.IsSpecialHandling = true;

                    // Routed WLAN connected and swappable: if the WWAN is connected too, break it
                    // and list the WLAN to establish with reason SwitchManager; otherwise do
                    // nothing.
                    if (bestRoutedIsEstablished && this.IsRoutedSwappable(bestRoutedWlanConnection))
                    {
                        if (bestWwanIsEstablished)
                        {
                            abcDecision.ToBeBroken.Add(bestWwanConnection);
                            abcDecision.ToBeEstablished.Add(bestRoutedWlanConnection);
                            bestRoutedWlanConnection.ConnectReason = ConnectReason.SwitchManager;
                        }
                    
                        return true;
                    }

                    // Routed WLAN not connected: establish it, unless a connected WWAN exists and
                    // the WLAN was disconnected by the switch manager or the WWAN was connected by
                    // the selector manager.
                    if (!bestRoutedIsEstablished)
                    {
                        if (bestWwanIsEstablished)
                        {
                            if (bestRoutedWlanConnection.DisconnectReason == L0DisconnectReason.SwitchManager ||
                                bestWwanConnection.ConnectReason == ConnectReason.SelectorManager)
                            {
                                return true;
                            }

                            // Switching from a connected WWAN to the routed WLAN is marked hidden,
                            // so ConnectionUpdate performs it without prompting.
                            abcDecision.IsHiddenAction = true;
                        }

                        abcDecision.ToBeEstablished.Add(bestRoutedWlanConnection);
                        bestRoutedWlanConnection.ConnectReason = ConnectReason.SwitchManager;

                        return true;
                    }

                    // Here the routed WLAN is connected but not swappable; if the WWAN is not
                    // connected and the WLAN is NotQualified and not Recovering, the WWAN is
                    // listed to establish.
                    if (!bestWwanIsEstablished)
                    {
                        if (!bestRoutedIsEstablished || !this.IsRoutedUseable(bestRoutedWlanConnection))
                        { 
                            if (bestRoutedWlanConnection.Status != ConnectionStatus.Recovering) 
                            {
                                abcDecision.ToBeEstablished.Add(bestWwanConnection);
                            }
                        } 
                    }

                    return true;
                }
            }

            // all changes counted
            int numberDisconnectActions = disconnectActions.Count;
            int numberUnchangedConnections = unchangedConnections.Count;

            // No breakable and no available connection: nothing to decide.
            if (numberDisconnectActions < 1 && numberUnchangedConnections < 1)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "No managed connections.");
                return true;
            }
            else if (numberDisconnectActions < 1 && numberUnchangedConnections > 0)
            {
                // Only available connections: a kept connection at least as good stops any change;
                // e.g. kept LAN 0 and available WLAN 2 give no action, while no kept connection
                // (fallback e.g. 8) and available WLAN 2 establish that WLAN.
                if (bestConnectActionPriority <= bestUnchangedConnectionPriority)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "U < A; U = A");
                    return true;
                }
                else
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "A < U");
                    foreach (var con in unchangedConnections)
                    {
                        // The first available connection at the best priority is chosen; if
                        // connecting it is disabled, nothing is established.
                        if (con.priority <= bestUnchangedConnectionPriority)
                        {
                            if (!con.ConnectEnabled)
                            {
                                break;
                            }

                            IConnection preferred = con.connection;
                            abcDecision.ToBeEstablished.Add(preferred);
                            break;
                        }
                    }

                    return true;
                }
            }

            bool hasDisconnectAction = false;

            // Only breakable connections: if a kept one ranks better, every breakable one is
            // broken; otherwise the first one at the best priority survives and the rest are
            // broken. E.g. breakable WLAN 2 and WWAN 3 with no kept connection keep the WLAN and
            // break the WWAN.
            if (numberDisconnectActions > 0 && numberUnchangedConnections < 1)
            {
                if (bestConnectActionPriority < bestDisconnectActionPriority)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "U < E");
                    // Setting this flag up front means no breakable connection is spared in the
                    // loop below.
                    hasDisconnectAction = true;
                }
                else
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "E < U; E = U");
                }

                foreach (var con in disconnectActions)
                {
                    // special handling for WISPr (to disconnect)
                    if (this.IsWisprToDisconnect(con, ref abcDecision))
                    {
                        // abcDecision.ToBeBroken will be set within 'IsWisprToDisconnect()'
                        continue;
                    }

                    // The flag marks that the one surviving connection has been chosen; every
                    // later breakable connection is broken.
                    if (!hasDisconnectAction && con.priority <= bestDisconnectActionPriority)
                    {
                        hasDisconnectAction = true;
                    }
                    else
                    {
                        if (con.disconnectEnabled)
                        {
                            IConnection disconnected = con.connection;
                            abcDecision.ToBeBroken.Add(disconnected);
                        }
                    }
                }

                return true;
            }

            // Available ranks better than both others: establish the first best available one (if
            // connecting it is allowed) and break every breakable connection.
            if (bestUnchangedConnectionPriority < bestConnectActionPriority && bestUnchangedConnectionPriority < bestDisconnectActionPriority)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "A < U < E; A < U = E; A < E < U");
                foreach (var con in unchangedConnections)
                {
                    if (con.priority <= bestUnchangedConnectionPriority)
                    {
                        if (!con.ConnectEnabled)
                        {
                            break;
                        }

                        IConnection preferred = con.connection;
                        abcDecision.ToBeEstablished.Add(preferred);
                        break;
                    }
                }

                hasDisconnectAction = true;
            }
            else if (bestConnectActionPriority < bestDisconnectActionPriority && bestConnectActionPriority <= bestUnchangedConnectionPriority)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "U < E < A; U < E = A; U < A < E; U = A < E");
                hasDisconnectAction = true;
            }
            else
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "E < U < A; E < U = A; E < A < U; E = U < A; E = A < U; E = U = A");
            }

            foreach (var con in disconnectActions)
            {
                // special handling for WISPr (to disconnect)
                if (this.IsWisprToDisconnect(con, ref abcDecision))
                {
                    // abcDecision.ToBeBroken will be set within 'IsWisprToDisconnect()'
                    continue;
                }

                if (!hasDisconnectAction && con.priority <= bestDisconnectActionPriority)
                {
                    hasDisconnectAction = true;
                }
                else
                {
                    if (con.disconnectEnabled)
                    {
                        IConnection disconnected = con.connection;
                        abcDecision.ToBeBroken.Add(disconnected);
                    }
                }
            }

            return true;
        }

        internal void HandleLanManagerChanged(LanManagerChange change)
        {
            string prefix = string.Format("HandleLanManagerChanged({0}): return => ", change);

            // Flags test: any change without the added or removed bit is ignored.
            if ((change & AlwaysBestConnected.RelevantLanChange) == 0)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, prefix + "change not ABC relevant");
                return;
            }

            // lanChange must be set while PerformUpdate runs, because IsValidDecision reads it to
            // accept or reject the decision, and it is cleared right after.
            this.lanChange = change;
            // The LAN list is refilled before the rule run, outside lockingObject.
            this.lanManager.GetConnections(this.lanConnections);
            this.PerformUpdate();
            this.lanChange = LanManagerChange.None;

            this.logger.Log(System.Diagnostics.TraceLevel.Info, prefix + "performed");
        }

        internal void HandleWlanManagerChanged(L2WlanManagerChange change)
        {
            string prefix = string.Format("HandleWlanManagerChanged({0}): return => ", change);

            // Listeners learn of every WLAN manager change, relevant or not; the event is invoked
            // directly on this thread, not through delegateHandler.
            if (this.WlanConnectionsChanged != null)
            {
                this.WlanConnectionsChanged(null);
            }

            if ((change & AlwaysBestConnected.RelevantWlanChange) == 0)
            {
                return;
            }
            
            // IsUpdateRequired refreshes the WLAN list and may suspend ABC instead of updating.
            if (!this.IsUpdateRequired(change))
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, prefix + "PerformUpdate not called");
                return;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Info, prefix + "PerformUpdate called");
            this.PerformUpdate();
        }

        /// <summary>
        /// Refreshes the WLAN list under lockingObject and returns false when the change has just
        /// suspended ABC or when anything throws.
        /// </summary>
        private bool IsUpdateRequired(L2WlanManagerChange change)
        {
            try
            {
                lock (this.lockingObject)
                {
                    this.wlanManager.GetConnections(this.wlanConnections);

                    if (this.MustBeSuspended(change))
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsUpdateRequired(Wlan): return => no; ABC has been suspended");
                        return false;
                    }
                }

                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsUpdateRequired(Wlan): return => yes");
                return true;
            }
            catch (Exception ex)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, "IsUpdateRequired(Wlan): return => " + ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Only a removed WLAN connection can suspend ABC: the rules run on the fresh list with a
        /// throw-away decision, and if that decision says suspend mode needs updating, suspend is
        /// turned on. The rule run also updates BestConnection.
        /// </summary>
        private bool MustBeSuspended(L2WlanManagerChange change)
        {
            if ((change & L2WlanManagerChange.ConnectionRemoved) == 0)
            {
                return false;
            }

            var abcDecision = new AbcDecision();
            if (!this.PerformRules(ref abcDecision))
            {
                return false;
            }

            if (!abcDecision.SuspendModeUpdateRequired())
            {
                return false;
            }

            this.abcState.SetSuspend(true);

            return true;
        }

        internal void HandleSessionManagerChanged(SessionManagerChange change)
        {
            string prefix = string.Format("HandleSessionManagerChanged({0}): return => ", change);

            // Flags test against the relevant session changes; a non-matching change runs no
            // update.
            if ((change & RELEVANT_SESSION_CHANGE) == 0)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Warning, prefix + "not relevant change");
                return;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Warning, prefix + "PerformUpdate called");
            this.PerformUpdate();
        }

        /// <summary>
        /// Ignores national settings changes while roaming is known to be true; with roaming false
        /// or unknown an update runs.
        /// </summary>
        private void AbcNationalSettingsUpdate(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            bool? isRoaming = this.IsRoaming;
            if (isRoaming.GetValueOrDefault() == true && isRoaming != null)
            {
                return;
            }

            this.PerformUpdate();
        }

        /// <summary>
        /// Ignores international settings changes while roaming is known to be false; with roaming
        /// true or unknown an update runs.
        /// </summary>
        private void AbcInternationalSettingsUpdate(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            bool? isRoaming = this.IsRoaming;
            if (isRoaming.GetValueOrDefault() == false && isRoaming != null)
            {
                return;
            }

            this.PerformUpdate();
        }

        private void SimChanged(object notUsed, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of the IsCurrent property re-evaluates the ABC method and runs an
            // update; null arguments and other properties are ignored.
            if (e == null || string.IsNullOrEmpty(e.PropertyName) || e.PropertyName != "IsCurrent")
            {
                return;
            }

            this.SetAbcMethod();
            this.PerformUpdate();
        }

        /// <summary>
        /// Re-reads roaming and the WWAN list from the WWAN manager rather than using
        /// currentRoaming, which only goes into the log, then refreshes the ABC method and updates.
        /// </summary>
        internal void RoamingUpdate(bool currentRoaming)
        {
            string prefix = string.Format("RoamingUpdate({0}): return => ", currentRoaming);

            // A failed refresh skips the update, so the rules never run on a half-read state from
            // this path.
            if (!this.Init4WwanConnectionsUpdate())
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, prefix + "Init4WwanConnectionsUpdate() = false");
                return;
            }

            this.SetAbcMethod();

            this.logger.Log(System.Diagnostics.TraceLevel.Info, prefix + "PerformUpdate() called");
            this.PerformUpdate();
        }
        
        /// <summary>
        /// Refreshes roaming and the WWAN list and runs an update; connectionAdded only appears in
        /// the log text.
        /// </summary>
        internal void WwanConnectionsUpdate(bool connectionAdded)
        {
            string prefix = string.Format("WwanConnectionsUpdate({0}): return => ", connectionAdded);
            
            if (!this.Init4WwanConnectionsUpdate())
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, prefix + "Init4WwanConnectionsUpdate() = false");
                return;
            }
 
            this.logger.Log(System.Diagnostics.TraceLevel.Info, prefix + "PerformUpdate() called");
            this.PerformUpdate();
        }

        /// <summary>
        /// Reads roaming and the WWAN connections under lockingObject; an exception is logged and
        /// gives false, which the callers treat as "do not update".
        /// </summary>
        internal bool Init4WwanConnectionsUpdate()
        {
            try
            {
                lock (this.lockingObject)
                {
                    // This is where IsRoaming stops being null, which enables WWAN evaluation in
                    // PerformRulesSub.
                    this.IsRoaming = this.wwanManager.IsRoaming;
                    this.wwanManager.GetConnections(this.wwanConnections);
                }
            }
            catch (Exception ex)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, "Init4WwanConnectionsUpdate(): " + ex.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// True when any WWAN or WLAN connection in the current lists has exactly
        /// ConnectReason.ConnectivityCheck; the lists are not refreshed here.
        /// </summary>
        private bool IsConnectivityCheckOnGoing()
        {
            if (this.wwanConnections.Count > 0)
            {
                foreach (var connection in this.wwanConnections)
                {
                    if (connection.ConnectReason == ConnectReason.ConnectivityCheck)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectivityCheckOnGoing(): return => true: wwan connectivity check");
                        return true;
                    }
                }
            }

            if (this.wlanConnections.Count > 0)
            {
                foreach (var connection in this.wlanConnections)
                {
                    if (connection.ConnectReason == ConnectReason.ConnectivityCheck)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectivityCheckOnGoing(): return => true: wlan connectivity check");
                        return true;
                    }
                }
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectivityCheckOnGoing(): return => false");
            return false;
        }
    
        /// <summary>
        /// Gate for every update, checked in order: initialized, active, ABC feature, WWAN manager
        /// initialized, and no connectivity check running. An unknown active state counts as
        /// inactive.
        /// </summary>
        private bool IsConnectionUpdateFeasible()
        {
            if (!this.isInitializedObj)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: object is not initialized");
                return false;
            }

            bool? active = this.abcState.IsActive;
            if (active.GetValueOrDefault() == false || active == null)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: ABC is not active");
                return false;
            }

            if (!this.abcState.HasFeatureAbc)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: licence for ABC");
                return false;
            }

            if (!this.wwanManager.IsInitialized)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: WWan not initialized: " + this.wwanManager);
                return false;
            }

            // A connectivity check started by IsBackGroundConnectNeeded blocks all updates until
            // the connection's reason changes, e.g. through ResetReasons or SetUpConnectReason.
            if (this.IsConnectivityCheckOnGoing())
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: connectivity check is on going");
                return false;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => yes");
            return true;
        }
        /// <summary>
        /// Runs one decision cycle: gate, rules, validity, special QoS handling,
        /// refused-or-repeated decisions, prevention, switching behaviour, background connectivity
        /// check, already-prompted check, and finally performing, prompting or manual handling.
        /// </summary>
        private void ConnectionUpdate()
        {
            if (!this.IsConnectionUpdateFeasible())
            {
                return;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "{0}{1}", "ConnectionUpdate(): ", this.wwanManager); 

            var abcDecision = new AbcDecision();
            // A rule engine failure ends the cycle with no actions.
            bool perform = this.PerformRules(ref abcDecision);
            if (!perform)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, "ConnectionUpdate(): exit => Error in rule engine!");
                return;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Info, "{0}{1}", "ConnectionUpdate(): ", abcDecision);

            // An invalid decision may switch suspend on as a side effect.
            if (!this.IsValidDecision(abcDecision))
            {
                return;
            }

            // The event is raised only when the flag actually changes.
            if (abcDecision.IsSpecialHandling != this.SpecialQosHandling)
            {
                this.SpecialQosHandling = abcDecision.IsSpecialHandling;
                this.delegateHandler.AsyncInvoke(this.AbcSpecialQosHandlingChanged);
            }

            var listCon = abcDecision.ToBeEstablished;
            var listDis = abcDecision.ToBeBroken;

            // A hidden special action skips the decided and prompted checks, prevention and the
            // switching mode and goes straight to PerformAutoConUpdate.
            if (this.SpecialQosHandling && abcDecision.IsHiddenAction)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "ConnectionUpdate(): SpecialQosHandling && IsHiddenAction");
                var notificationType = this.GetNotificationType(listCon, listDis);
                this.PerformAutoConUpdate(notificationType, abcDecision);
                return;
            }

            // While the prompt timer runs and nothing has been decided, new actions are recorded
            // as refused; AreDecidedActions below then finds them refused and the cycle ends.
            if (this.abcState.IsPromptTimerOn && !this.ExistDecidedActions())
            {
                if (listCon.Count > 0 || listDis.Count > 0)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "Needed actions after suspending auto to prompt considered refused.");
                    
                    this.SkipActions(listCon, listDis);
                    this.abcState.StepFurtherDown = true;
                }
            }

            bool confirmed;
            // Decisions that match earlier ones are not prompted again. Empty lists also land here
            // as refused, and the SkipActions call then clears any pending prompt, so a later
            // answer to it is outdated.
            if (this.AreDecidedActions(listCon, listDis, out confirmed))
            {
                if (confirmed)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "ConnectionUpdate(): AreDecidedActions = true; confirmed = true");
                    // Earlier confirmed actions are repeated only where still needed; e.g. once
                    // the WLAN is connected and the WWAN already gone, both entries drop and
                    // nothing is performed.
                    this.RemoveObsoleteActions(abcDecision);
                    if (abcDecision.ToBeEstablished.Count != 0 || abcDecision.ToBeBroken.Count != 0)
                    {
                        this.PerformActions(abcDecision.ToBeEstablished, abcDecision.ToBeBroken);
                    }
                }
                else
                {
                    this.SkipActions(listCon, listDis);
                }

                this.logger.Log(System.Diagnostics.TraceLevel.Info, "ConnectionUpdate(): exit => AreDecidedActions");
                return;
            }

            // Prevention rules stop the cycle before any behaviour is chosen.
            if (this.SwitchPrevention())
            {
                return;
            }

            SwitchingBehaviourMode behaviour = SwitchingBehaviourMode.None;
            L2AbcPromptReason reason = L2AbcPromptReason.None;
            if (!this.SetUpSwitchingBehavior(listCon, ref behaviour, ref reason))
            {
                return;
            }

            // A background connectivity check performs the first connect action on its own and
            // ends the cycle.
            if (this.IsBackGroundConnectNeeded(abcDecision, behaviour))
            {
                return;
            }
            
            // An identical prompt is already waiting for an answer, so it is not sent again.
            if (this.ArePromptedActions(listCon, listDis))
            {
                return;
            }

            var notificationType2 = this.GetNotificationType(listCon, listDis);

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "ConnectionUpdate(): SwitchingBehaviour = " + behaviour);

            switch (behaviour)
            {
                case SwitchingBehaviourMode.Auto:
                    {
                        // Auto mode waits for a DecisionRequest subscriber before acting; the
                        // waiting thread reruns the update once one is there.
                        if (this.DecisionRequest != null)
                        {
                            this.PerformAutoConUpdate(notificationType2, abcDecision);
                        }
                        else
                        {
                            this.WaitTilDecisionRequestIsSetAsync();
                        }

                        break;
                    }

                case SwitchingBehaviourMode.None:
                    {
                        // In manual mode nothing is performed and the selected connection is
                        // cleared.
                        this.selectedConnection = null;
                        this.OnSelectedConnectionUpdated();

                        // A decision request in manual mode is sent only when the
                        // switching-behaviour settings ask for it.
                        if (!this.abcState.SwitchingBehaviour.RequestDecisionInManualMode)
                        {
                            return;
                        }

                        // Storing the actions as prompted gives them the new promptedActionId that
                        // the request carries and that DecideAboutOldAction checks.
                        this.PostponeActions(listCon, listDis);
                        this.TriggerDecisionRequest(
                            notificationType2,
                            this.promptedActionId,
                            SwitchingBehaviourMode.None,
                            reason,
                            listCon,
                            listDis,
                            abcDecision.Established);

                        break;
                    }

                case SwitchingBehaviourMode.Prompt:
                    {
                        this.PostponeActions(listCon, listDis);
                        this.TriggerDecisionRequest(
                            notificationType2,
                            this.promptedActionId,
                            SwitchingBehaviourMode.Prompt,
                            reason,
                            listCon,
                            listDis,
                            abcDecision.Established);
                        
                        break;
                    }

                default:
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Error, "ConnectionUpdate(): default: " + behaviour);
                        break;
                    }
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "ConnectionUpdate(): exit =>");
        }

        /// <summary>
        /// In Auto mode, when the first connection to establish needs a connectivity check, drops
        /// all break actions, marks that connection ConnectivityCheck and connects it; returns true
        /// when it did so.
        /// </summary>
        private bool IsBackGroundConnectNeeded(AbcDecision decision, SwitchingBehaviourMode behaviour)
        {
            if (behaviour == SwitchingBehaviourMode.Auto)
            {
                var listCon = decision.ToBeEstablished;
                if (listCon == null)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => NO: listCon == null");
                    return false;
                }

                if (listCon.Count < 1)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => NO: listCon.Count < 1");
                    return false;
                }

                if (!this.IsConnectivityCheckRequired(listCon[0]))
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => NO: Connectivity-Check NOT Required");
                    return false;
                }

                if (decision.ToBeBroken != null && decision.ToBeBroken.Count > 0)
                {
                    // Nothing is broken while the new connection's connectivity is still unknown.
                    decision.ToBeBroken.Clear();
                }

                // This reason makes IsConnectivityCheckOnGoing block further updates, and
                // SetUpConnectReason keeps it instead of writing SwitchManager.
                listCon[0].ConnectReason = ConnectReason.ConnectivityCheck;
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => YES");

                this.PerformActions(listCon, decision.ToBeBroken);
                return true;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => NO: SwitchingBehaviourMode != Auto");
            return false;
        }
        
        /// <summary>
        /// Drops actions that are already done; with nothing left or with ABC suspended it returns,
        /// otherwise it raises the notification and then performs the actions.
        /// </summary>
        private void PerformAutoConUpdate( L2AbcNotificationType type, AbcDecision abcDecision)
        {
            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformAutoConUpdate(0): enter;");
            
            this.RemoveObsoleteActions(abcDecision);
            if (abcDecision.ToBeEstablished.Count < 1 && abcDecision.ToBeBroken.Count < 1)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, "PerformAutoConUpdate(1): exit => all obsolete;");
                return;
            }

            // When suspended, nothing is performed and nothing is recorded, so the next update
            // computes the decision again.
            if (this.SuspendMode)
            {
                return;
            }

            this.TriggerNotification(type, abcDecision.ToBeEstablished, abcDecision.ToBeBroken, abcDecision.Established);
            this.PerformActions(abcDecision.ToBeEstablished, abcDecision.ToBeBroken);

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformAutoConUpdate(2): exit;");
        }
        
        /// <summary>
        /// Removes break actions whose connection is no longer Connected and establish actions
        /// whose connection is already Connected or Recovering.
        /// </summary>
        private void RemoveObsoleteActions(AbcDecision abcDecision)
        {
            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "RemoveObsoleteActions(0): enter;");
            // Removal is collected first and applied after the loop, because removing from a List
            // during foreach throws.
            var removeList = new List<IConnection>();

            foreach (var con in abcDecision.ToBeBroken)
            {
                // A connection whose status cannot be read is logged and left in the list.
                try
                {
                    if (con.Status != ConnectionStatus.Connected)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "RemoveObsoleteActions(1): obsolete => " + con);
                        removeList.Add(con);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Error, ex, "RemoveObsoleteActions(2)");
                }
            }

            foreach (var obsolete in removeList)
            {
                abcDecision.ToBeBroken.Remove(obsolete);
            }

            removeList.Clear();

            foreach (var con in abcDecision.ToBeEstablished)
            {
                try
                {
                    if (con.Status == ConnectionStatus.Recovering || con.Status == ConnectionStatus.Connected)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "RemoveObsoleteActions(3): " + " => " + con);
                        removeList.Add(con);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Error, ex, "RemoveObsoleteActions(4)");
                }
            }
            
            foreach (var obsolete in removeList)
            {
                abcDecision.ToBeEstablished.Remove(obsolete);
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "RemoveObsoleteActions(5): exit;");
        }

        /// <summary>
        /// Returns whether the decision may be acted on; some rejections also switch suspend on.
        /// </summary>
        private bool IsValidDecision(AbcDecision abcDecision)
        {
            // With any LAN connection in the list, a decision is accepted only during an update
            // started by an added LAN connection; e.g. a WLAN change while a LAN exists is
            // rejected.
            if (this.lanConnections.Count > 0)
            {
                if ((this.lanChange & LanManagerChange.ConnectionAdded) != 0)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "IsValidDecision(): return => true; lanChange = {0}", this.lanChange);
                    return true;
                }

                this.logger.Log(System.Diagnostics.TraceLevel.Info, "IsValidDecision(): return => false; lanChange = {0}", this.lanChange);
                return false;
            }

            IConnection con = null;

            // Only the first break action is checked: if its connection was connected by the
            // selector manager, or by a device added after start, suspend is turned on and the
            // decision rejected.
            if (abcDecision.ToBeBroken != null && abcDecision.ToBeBroken.Count > 0)
            { 
                con = abcDecision.ToBeBroken[0];

                if (con != null)
                {
                    var reason = con.ConnectReason;
                    if ((reason == ConnectReason.DeviceAdd && !this.wwanManager.DevicePluggedInBeforeMisaliaStart) || reason == ConnectReason.SelectorManager)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Info, "IsValidDecision(): return => false; ConnectReason = {0}; SuspendMode => true", reason);
                        this.SuspendMode = true;
                        return false;
                    }
                }   
            }
            
            // Only the first establish action is checked: a connection dropped for an invalid SIM,
            // by the switch manager or by device removal turns suspend on and rejects the
            // decision.
            if (abcDecision.ToBeEstablished != null && abcDecision.ToBeEstablished.Count > 0)
            {
                con = abcDecision.ToBeEstablished[0];

                if (con != null)
                {
                    if (con.DisconnectReason == L0DisconnectReason.SimInvalid 
                        || con.DisconnectReason == L0DisconnectReason.SwitchManager 
                        || con.DisconnectReason == L0DisconnectReason.DeviceRemove)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Info, "IsValidDecision(): return => false; DisconnectReason = {0}; SuspendMode => true", con.DisconnectReason);
                        this.SuspendMode = true;
                        return false;
                    }
                }   
            }
  
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "IsValidDecision(): return => true;");
            return true;
        }

        /// <summary>
        /// A check is needed only when abcState asks for it and the connection's IP support is none
        /// of Both, IPv4 or IPv6.
        /// </summary>
        private bool IsConnectivityCheckRequired(IConnection con)
        {
            if (!this.abcState.IsConnectivityCheckRequired)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectivityCheckRequired(): return => no");
                return false;
            }

            if (con.IPVersionSupport == IPVersionSupport.Both || con.IPVersionSupport == IPVersionSupport.IPv4 || con.IPVersionSupport == IPVersionSupport.IPv6)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectivityCheckRequired(): return => no: detected connectivity = ", con.IPVersionSupport);
                return false;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsConnectivityCheckRequired(): return => yes");
            return true;
        }

        /// <summary>
        /// Chooses the behaviour for this cycle from SwitchingMode and fills promptReason; it
        /// returns true on every path.
        /// </summary>
        private bool SetUpSwitchingBehavior(
            List<IConnection> connectNeeded, 
            ref SwitchingBehaviourMode behaviour, 
            ref L2AbcPromptReason promptReason)
        {
            behaviour = this.SwitchingMode;

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "SetUpSwitchingBehavior(): {0}SwitchingBehaviour = {1}", this.SuspendMode ? "suspended - " : string.Empty, behaviour);

            // if LAN connection is given the prompt is useless because ABC legacy expected LAN connection have ALWAY priority. 
            if (behaviour == SwitchingBehaviourMode.Prompt && 
                this.BestConnection is ILanConnection)
             {
                behaviour = SwitchingBehaviourMode.Auto;
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "SetUpSwitchingBehavior(): replacement Prompt => Auto (for LAN)");
             }

            // ExtraPrompts runs in every mode, so promptReason is filled even when it does not
            // change the behaviour.
            bool hasExtraPrompts = this.ExtraPrompts(ref promptReason);
            if (behaviour == SwitchingBehaviourMode.Auto)
            {
                // E.g. Auto mode, best connection a Ready WWAN while roaming and PromptWhenRoaming
                // set: the behaviour becomes Prompt with reason Roaming.
                if (hasExtraPrompts && !(this.BestConnection is ILanConnection))
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "SetUpSwitchingBehavior(): replacement Auto => ExtraPrompts");
                    behaviour = SwitchingBehaviourMode.Prompt;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when a configured prevention rule applies; the first matching rule wins and
        /// no switching-behaviour settings means no prevention.
        /// </summary>
        private bool SwitchPrevention()
        {
            if (this.abcState.SwitchingBehaviour == null)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "SwitchPrevention(): return => false; SwitchingBehaviour is null");
                return false;
            }

            // IPv4 prevention: IPv6 support is enabled and the best connection supports only IPv4.
            if (this.abcState.SwitchingBehaviour.PreventWhenIpv4 == L0PreventMode.Always)
            {
                if (this.abcState.IsIPv6SupportEnabled && this.BestConnection != null && this.BestConnection.IPVersionSupport == IPVersionSupport.IPv4)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "SwitchPrevention(): return => true; IPv4");
                    return true;
                }
            }

            // Roaming prevention needs roaming known true and a best connection that is a WWAN in
            // Ready state.
            if (this.abcState.SwitchingBehaviour.PreventWhenRoaming)
            { 
                bool? isRoaming = this.IsRoaming;
                if (isRoaming.GetValueOrDefault() == true && isRoaming != null)
                {
                    if (this.BestConnection != null && this.BestConnection is IWwanConnection && this.BestConnection.Status == ConnectionStatus.Ready)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Info, "SwitchPrevention(): return => true; Roaming.");
                        return true;
                    }
                }
            }

            if (this.abcState.SwitchingBehaviour.PreventWhenWebSessions)
            {
                if (this.BestConnection != null && this.BestConnection is IWwanConnection && this.BestConnection.Status == ConnectionStatus.Ready)
                {
                    // A null IsWebSession throws here, outside the retry in PerformRules;
                    // PerformUpdate's general catch logs it.
                    if (((IWwanConnection)this.BestConnection).IsWebSession.Value)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Info, "SwitchPrevention(): return => true; WebSessions.");
                        return true;
                    }
                }
            }

            if (this.abcState.SwitchingBehaviour.PreventWhenBusy)
            {
                // Busy prevention applies when any session is busy.
                if (this.sessionManager.DoesSessionExist(delegate(ISession session)
                    {
                        return session.Activity == SessionActivity.Busy;    
                    }))
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "SwitchPrevention(): return => true; Busy.");
                    return true;
                }
            }

            if (this.abcState.SwitchingBehaviour.PreventWhenVpn)
            {
                // VPN prevention applies only to a session that is both corporate and a VPN
                // session.
                if (this.sessionManager.DoesSessionExist(delegate(ISession session)
                {
                    return session.IsCorporate && session.IsVpnSession;
                }))
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "SwitchPrevention(): return => true; VPN.");
                    return true;
                }
            }

            // After the other rules, abcState.SetPreventTimer decides; true also prevents the
            // switch.
            if (this.abcState.SetPreventTimer())
            {
                return true;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Info, "SwitchPrevention(): return => false");
            return false;
        }

        /// <summary>
        /// Collects every prompt reason that applies as flags; e.g. roaming on a Ready WWAN plus a
        /// corporate VPN session give Roaming | Vpn. Returns true when at least one applies.
        /// </summary>
        private bool ExtraPrompts(ref L2AbcPromptReason reason)
        {
            reason = L2AbcPromptReason.None;

            if (this.abcState.SwitchingBehaviour == null)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "ExtraPrompts(): return => false; SwitchingBehaviour is null");
                return false;
            }

            if (this.abcState.SwitchingBehaviour.PreventWhenIpv4 == L0PreventMode.Always)
            {
                if (this.abcState.IsIPv6SupportEnabled && this.BestConnection != null && this.BestConnection.IPVersionSupport == IPVersionSupport.IPv4)
                {
                    // The IPv4 reason uses the same PreventWhenIpv4 setting as SwitchPrevention.
                    reason = reason | L2AbcPromptReason.Ipv4;
                }
            }

            if (this.abcState.SwitchingBehaviour.PromptWhenRoaming)
            {
                bool? isRoaming = this.IsRoaming;
                if (isRoaming.GetValueOrDefault() == true && isRoaming != null)
                {
                    if (this.BestConnection != null && this.BestConnection is IWwanConnection && this.BestConnection.Status == ConnectionStatus.Ready)
                    {
                        reason = reason | L2AbcPromptReason.Roaming;
                    }
                }
            }

            if (this.abcState.SwitchingBehaviour.PromptWhenWebSessions)
            {
                if (this.BestConnection != null && this.BestConnection is IWwanConnection && this.BestConnection.Status == ConnectionStatus.Ready)
                {
                    if (((IWwanConnection)this.BestConnection).IsWebSession.Value)
                    {
                        reason = reason | L2AbcPromptReason.WebSessions;
                    }
                }
            }

            if (this.abcState.SwitchingBehaviour.PromptWhenBusy)
            {
                if (this.sessionManager.DoesSessionExist(delegate(ISession session)
                {
                    return session.Activity == SessionActivity.Busy;
                }))
                {
                    reason = reason | L2AbcPromptReason.Busy;
                }
            }

            if (this.abcState.SwitchingBehaviour.PromptWhenVpn)
            {
                if (this.sessionManager.DoesSessionExist(delegate(ISession session)
                {
                    return session.IsCorporate && session.IsVpnSession;
                }))
                {
                    reason = reason | L2AbcPromptReason.Vpn;
                }
            }

            if (reason == L2AbcPromptReason.None)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "ExtraPrompts(): return => false;");
                return false;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Info, "ExtraPrompts(): return => true; " + reason);
            return true;
        }

        /// <summary>
        /// Puts the prompt and decision state back to empty; promptedActionId -1 makes every
        /// pending answer outdated.
        /// </summary>
        internal void ClearPromptedAndDecidedActions()
        {
            this.promptedActionId = -1;

            this.promptedConnectActions.Clear();
            this.promptedDisconnectActions.Clear();

            this.decidedConnectActions.Clear();
            this.decidedDisconnectActions.Clear();

            this.actionsConfirmed = false;
        }
        
        /// <summary>
        /// True when any confirmed or refused action is still remembered.
        /// </summary>
        private bool ExistDecidedActions()
        {
            return this.decidedConnectActions.Count > 0 || this.decidedDisconnectActions.Count > 0 ? true : false;
        }
        
        /// <summary>
        /// True when every new action is among the decided ones, with confirmed telling whether
        /// those were performed; the decided lists may hold more. Empty lists count as decided and
        /// refused.
        /// </summary>
        private bool AreDecidedActions(List<IConnection> connectActions, List<IConnection> disconnectActions, out bool confirmed)
        {
            if (connectActions.Count == 0 && disconnectActions.Count == 0)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "Empty action lists are considered decided.");
                confirmed = false;
                return true;
            }

            // Both lists must match; e.g. decided {WLAN} and {WWAN} cover new {WLAN} and {}, but
            // not new {WLAN} and {LAN}.
            bool areDecided = AreContainedActions(this.decidedConnectActions, connectActions) && AreContainedActions(this.decidedDisconnectActions, disconnectActions);
            
            confirmed = false;
            if (areDecided)
            {
                confirmed = this.actionsConfirmed;
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "Actions are already " + (!confirmed ? "refused." : "confirmed."));
            }

            return areDecided;
        }

        /// <summary>
        /// True when every new action is in the pending prompt; empty lists count as prompted.
        /// </summary>
        private bool ArePromptedActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            if (connectActions.Count == 0 && disconnectActions.Count == 0)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "Empty action lists are considered prompted.");
                return true;
            }

            bool arePrompted = AreContainedActions(this.promptedConnectActions, connectActions) && AreContainedActions(this.promptedDisconnectActions, disconnectActions);

            if (arePrompted)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "Actions are already prompted.");
            }

            return arePrompted;
        }

        /// <summary>
        /// Subset test by reference equality: true when each current action is the same object as
        /// some existing one; an empty current list gives true.
        /// </summary>
        private static bool AreContainedActions(List<IConnection> existingActions, List<IConnection> currentActions)
        {
            foreach (var currentAction in currentActions)
            {
                bool isFreshAction = true;
                foreach (var existingAction in existingActions)
                {
                    if (currentAction == existingAction)
                    {
                        isFreshAction = false;
                        break;
                    }
                }

                if (isFreshAction)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resets the prompted and decided actions and the reasons of all connections.
        /// </summary>
        internal void ResetConState()
        {
            // Clears the prompt and decision state and every connection's reasons as one step
            // under lockingObject.
            lock (this.lockingObject)
            {
                this.ClearPromptedAndDecidedActions();
                this.ResetReasons();
            }
        }
            
        /// <summary>
        /// Refills all three lists from their managers and clears both reasons on each connection;
        /// this also ends a ConnectivityCheck block and forgets SwitchManager reasons the rules and
        /// IsValidDecision look at.
        /// </summary>
        private void ResetReasons()
        {
            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "ResetReasons:");

            this.wwanManager.GetConnections(this.wwanConnections);
            foreach (var con in this.wwanConnections)
            {
                ((IConnection)con).ConnectReason = ConnectReason.None;
                ((IConnection)con).DisconnectReason = L0DisconnectReason.None;
            }

            this.wlanManager.GetConnections(this.wlanConnections);
            foreach (var con in this.wlanConnections)
            {
                ((IConnection)con).ConnectReason = ConnectReason.None;
                ((IConnection)con).DisconnectReason = L0DisconnectReason.None;
            }

            this.lanManager.GetConnections(this.lanConnections);
            foreach (var con in this.lanConnections)
            {
                ((IConnection)con).ConnectReason = ConnectReason.None;
                ((IConnection)con).DisconnectReason = L0DisconnectReason.None;
            }
        }

        /// <summary>
        /// Sets reasons, records the run as confirmed, raises SelectedConnectionUpdated, then
        /// breaks and connects; returns false only when every action threw, or when both lists are
        /// empty.
        /// </summary>
        private bool PerformActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformActions(): enter;");

            // Reasons are written to the connections before the lists are copied, so the copies
            // refer to the same updated objects.
            this.SetupDisconnectReason(connectActions, disconnectActions);
            this.SetUpConnectReason(connectActions);

            // Copies are taken before the prompt state is cleared, so passing the prompted lists
            // in is allowed.
            List<IConnection> listCon = new List<IConnection>(connectActions);
            List<IConnection> listDis = new List<IConnection>(disconnectActions);

            this.ClearPromptedAndDecidedActions();
            this.actionsConfirmed = true;

            this.selectedConnection = this.BestConnection;
            this.OnSelectedConnectionUpdated();

            int exceptionCounter = 0;

            // Breaks run before connects; only connections still Connected are broken, the rest
            // are skipped without counting as failures.
            foreach (var con in listDis)
            {
                try 
                {
                    if (con.Status == ConnectionStatus.Connected)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformActions(): disconnect of => " + con);
                        this.delegateHandler.SyncInvoke<IConnection, L0DisconnectReason>(this.AbcDisconnect, con, con.DisconnectReason);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Error, "PerformActions(): error by disconnect => " + ex.ToString());
                    ++exceptionCounter;
                }
            }

            foreach (IConnection con in listCon)
            {
                try 
                {
                    // Only Ready or LoggedOut connections are connected; other states are skipped.
                    if (con.Status == ConnectionStatus.Ready || con.Status == ConnectionStatus.LoggedOut)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformActions(): connect to => " + con);
                        this.delegateHandler.SyncInvoke<IConnection, ConnectReason>(this.AbcConnect, con, con.ConnectReason);
                    }
                }
                catch (Exception ex)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Error, "PerformActions(): error by connect => " + ex.ToString());
                    ++exceptionCounter;
                }
            }
            
            // E.g. two actions with one exception count as success; two with two exceptions count
            // as failure.
            bool success = (exceptionCounter != listDis.Count + listCon.Count);

            if (success)
            {
                // On success the actions become the confirmed decided actions, so the same
                // decision later is not performed twice.
                this.decidedConnectActions.AddRange(listCon);
                this.decidedDisconnectActions.AddRange(listDis);

                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformActions(): exit => success;");
            }
            else
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "PerformActions(): exit => error;");
            }

            return success;
        }

        /// <summary>
        /// Every connect target gets reason SwitchManager unless its reason already has the
        /// ConnectivityCheck bit.
        /// </summary>
        private bool SetUpConnectReason(List<IConnection> connectNeeded)
        {
            if (connectNeeded.Count < 1)
            {
                return true;
            }
            
            foreach (var con in connectNeeded)
            {
                if ((con.ConnectReason & ConnectReason.ConnectivityCheck) == ConnectReason.None)
                {
                    con.ConnectReason = ConnectReason.SwitchManager;
                }
            }

            return true;
        }

        /// <summary>
        /// Only the first break action gets a reason: a pure disconnect uses
        /// SetupDisconnectReason4Disconnect, a switch uses the connect target's type, with
        /// SwitchManager when that leaves None.
        /// </summary>
        private void SetupDisconnectReason(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            if (disconnectActions.Count < 1)
            {
                return;
            }

            // This returns true whenever there is no connect action, so the switch path below runs
            // only for switches.
            if (this.SetupDisconnectReason4Disconnect(connectActions, disconnectActions))
            {
                return;
            }

            this.SetupDisconnectReason4Switch(connectActions, disconnectActions);
            
            if (disconnectActions[0].DisconnectReason == L0DisconnectReason.None)
            {
                disconnectActions[0].DisconnectReason = L0DisconnectReason.SwitchManager;
            }
        }

        /// <summary>
        /// Picks the reason for a disconnect with nothing to connect: any LAN gives AbcLanSwitch; a
        /// WWAN break with a connected WLAN gives the preferred or other WiFi reason; a WLAN break
        /// with WWAN connections and a connected WLAN gives AbcWwanSwitch; otherwise the reason is
        /// left as it is.
        /// </summary>
        private bool SetupDisconnectReason4Disconnect(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            if (connectActions.Count > 0)
            {
                return false;
            }

            if (this.lanConnections.Count > 0)
            {
                disconnectActions[0].DisconnectReason = L0DisconnectReason.AbcLanSwitch;
                return true;
            }

            if (this.wlanConnections.Count > 0 && disconnectActions[0] is IWwanConnection)
            {
                foreach (IWlanConnection wlanCon in this.wlanConnections)
                {
                    if (wlanCon.Status == ConnectionStatus.Connected)
                    {
                        var preferred = wlanCon.Preferred;
                        // The first connected WLAN in the list decides; a null preference counts
                        // as not preferred.
                        if (preferred != null && preferred == true)
                        {
                            disconnectActions[0].DisconnectReason = L0DisconnectReason.AbcWifiSwitchPreferred;
                        }
                        else
                        {
                            disconnectActions[0].DisconnectReason = L0DisconnectReason.AbcWifiSwitchOther;
                        }

                        return true;
                    }
                }
            }

            if (this.wwanConnections.Count > 0 && disconnectActions[0] is IWlanConnection)
            {
                foreach (IWlanConnection wlanCon in this.wlanConnections)
                {
                    if (wlanCon.Status == ConnectionStatus.Connected)
                    {
                        disconnectActions[0].DisconnectReason = L0DisconnectReason.AbcWwanSwitch;
                        return true;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the first break's reason from the first connect target: preferred WLAN, other WLAN
        /// or WWAN; any other target leaves the reason unchanged.
        /// </summary>
        private void SetupDisconnectReason4Switch(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            IConnection cone = connectActions[0];

            IWlanConnection wlan = cone as IWlanConnection;

            if (wlan != null)
            {
                var preferred = wlan.Preferred;
                if (preferred != null && preferred == true)
                {
                    disconnectActions[0].DisconnectReason = L0DisconnectReason.AbcWifiSwitchPreferred;
                    return;
                }

                disconnectActions[0].DisconnectReason = L0DisconnectReason.AbcWifiSwitchOther;
                return;
            }

            IWwanConnection wwan = cone as IWwanConnection;
            if (wwan != null)
            {
                disconnectActions[0].DisconnectReason = L0DisconnectReason.AbcWwanSwitch;
            }
        }

        /// <summary>
        /// When the first refused connect target is a connected WISPr WLAN, it is disconnected
        /// synchronously with reason None.
        /// </summary>
        private void SetUpRoutedConnections4Skip(List<IConnection> connectActions)
        {
            if (connectActions == null)
            {
                return;
            }

            if (connectActions.Count < 1)
            {
                return;
            }

            IWlanConnection wlan = connectActions[0] as IWlanConnection;
            if (wlan == null)
            {
                return;
            }

            if (wlan.IsWisprConnection() && (wlan.Status == ConnectionStatus.Connected))
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "SetUpRoutedConnections4Skip(1): disconnect; {0}", wlan);
                this.delegateHandler.SyncInvoke<IConnection, L0DisconnectReason>(this.AbcDisconnect, wlan, L0DisconnectReason.None);
            }
        }

        /// <summary>
        /// Records the given actions as decided and refused, dropping any pending prompt; later
        /// identical decisions are then skipped by AreDecidedActions.
        /// </summary>
        private void SkipActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            this.SetUpRoutedConnections4Skip(connectActions);

            // Decided skipped actions
            this.ClearPromptedAndDecidedActions();
            this.decidedConnectActions.Clear();
            this.decidedConnectActions.AddRange(connectActions);
            this.decidedDisconnectActions.Clear();
            this.decidedDisconnectActions.AddRange(disconnectActions);
            this.actionsConfirmed = false;
        }

        /// <summary>
        /// Stores the actions as the pending prompt under a new id; decided actions are cleared, so
        /// an earlier refusal no longer suppresses anything.
        /// </summary>
        private void PostponeActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            // Archive actions as promptets actions.
            this.ClearPromptedAndDecidedActions();
            // Post-increment: the prompt gets the current counter value and the counter moves on
            // by one.
            this.promptedActionId = this.actionIdCounter++;
            this.promptedConnectActions.Clear();
            this.promptedConnectActions.AddRange(connectActions);
            this.promptedDisconnectActions.Clear();
            this.promptedDisconnectActions.AddRange(disconnectActions);
        }

        /// <summary>
        /// SpecialQosHandling gives SwitchSeamless; otherwise connect and disconnect give Switch,
        /// only connect Established, only disconnect Closed, neither None.
        /// </summary>
        private L2AbcNotificationType GetNotificationType(List<IConnection> connectActions, List<IConnection> disconnectActions)
        {
            if (this.SpecialQosHandling)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "*ABC GetNotificationType() => AbcNotificationType.SwitchSeamless");
                return L2AbcNotificationType.SwitchSeamless;
            }

            if (connectActions.Count > 0)
            {
                if (disconnectActions.Count > 0)
                {
                    return L2AbcNotificationType.Switch;
                }
                else
                {
                    return L2AbcNotificationType.Established;
                }
            }
            else
            {
                if (disconnectActions.Count > 0)
                {
                    return L2AbcNotificationType.Closed;
                }
                else
                {
                    return L2AbcNotificationType.None;
                }
            }
        }
        
        /// <summary>
        /// Only the first entry of each list is reported; the event is raised asynchronously.
        /// </summary>
        private void TriggerNotification(L2AbcNotificationType type, List<IConnection> beingEstablished, List<IConnection> beingBroken, List<IConnection> established)
        {
            var notificationInfo = new AbcNotificationInfo(
                type,
                this.GetFirst(beingEstablished),
                this.GetFirst(beingBroken));

            this.delegateHandler.AsyncInvoke<IL2AbcNotificationInfo>(this.Notification, notificationInfo);
        }

        private void TriggerDecisionRequest(
            L2AbcNotificationType type,
            int id,
            SwitchingBehaviourMode mode,
            L2AbcPromptReason reason,
            List<IConnection> toBeEstablished,
            List<IConnection> toBeBroken,
            List<IConnection> established)
        {
            // Without a subscriber the request is not sent; the waiting thread later clears the
            // prompt state and reruns the update so it is sent fresh.
            if (this.DecisionRequest == null)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "TriggerDecisionRequest(): return => DecisionRequest = null");
                this.WaitTilDecisionRequestIsSetAsync();
                return;
            }

            var decisionInfo = new AbcDecisionRequestInfo(
                type,
                id,
                mode,
                reason,
                this.GetFirst(toBeEstablished),
                this.GetFirst(toBeBroken),
                this.GetFirst(established));

            this.logger.Log(System.Diagnostics.TraceLevel.Info, "TriggerDecisionRequest(): return => call DecisionRequest: " + decisionInfo);
            this.delegateHandler.AsyncInvoke<IL2AbcDecisionRequestInfo>(this.DecisionRequest, decisionInfo);
        }

        /// <summary>
        /// A background thread, so it does not keep the process alive; every call starts a new one.
        /// </summary>
        private void WaitTilDecisionRequestIsSetAsync()
        {
            Thread t = new Thread(new ThreadStart(this.WaitTilDecisionRequestIsSet));
            t.IsBackground = true;
            t.Name = "WTDRIS";
            t.Start();
        }

        /// <summary>
        /// Polls every 2 seconds, up to 30 times (about one minute), for a DecisionRequest
        /// subscriber; gives up with a warning if none appears.
        /// </summary>
        private void WaitTilDecisionRequestIsSet()
        {
            int waitInterval = 0;
            while (this.DecisionRequest == null && waitInterval < 30)
            {
                ++waitInterval;
                Thread.Sleep(2000);
            }

            if (this.DecisionRequest == null)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Warning, "WaitTilDecisionRequestIsSet(): return => DecisionRequest = null");
                return;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Info, "WaitTilDecisionRequestIsSet(): return => call PerformUpdateAsync()");
            // The prompt state is cleared first, or ArePromptedActions would find the same
            // decision already prompted and the request would never be sent.
            this.ClearPromptedAndDecidedActions();
            this.PerformUpdateAsync();
        }

        /// <summary>
        /// Returns null for a null or empty list.
        /// </summary>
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
            // Raised asynchronously through delegateHandler.
            this.delegateHandler.AsyncInvoke(this.AbcMethodSet);
        }
        
        internal void OnSuspendModeChanged(SwitchingBehaviourMode? suspendedMode, SwitchingBehaviourMode currentMode)
        {
            this.delegateHandler.AsyncInvoke(this.SuspendModeChanged);
        }

        internal void OnSwitchingModeChanged(SwitchingBehaviourMode currentMode)
        {
            this.delegateHandler.AsyncInvoke<SwitchingBehaviourMode>(this.SwitchingModeChanged, currentMode);
        }

        private void OnSelectedConnectionUpdated()
        {
            // Synchronous, so handlers run inside the caller's flow, under lockingObject when
            // reached from PerformUpdate.
            this.delegateHandler.SyncInvoke<IConnection>(this.SelectedConnectionUpdated, this.selectedConnection);
        }

        /// <summary>
        /// Sets the switching mode and queues an update; with HasSpecialModeChange the service
        /// modules are switched along with the mode first.
        /// </summary>
        internal void ChangeAbcBehaviour(SwitchingBehaviourMode mode, bool hasServiceOfWebSessions)
        {
            if (this.HasSpecialModeChange)
            {
                // Leaving manual mode while not suspended switches the modules on; e.g. None to
                // Auto sets Auto and enables them.
                if (!this.SuspendMode && this.SwitchingMode == SwitchingBehaviourMode.None)
                {
                    this.SwitchingMode = mode;

                    this.EnableControlsAsFromSpecialModeChange(true, hasServiceOfWebSessions);
                }

                // Going to None disables the modules; from None to None both blocks run, so the
                // modules end up disabled.
                if (mode == SwitchingBehaviourMode.None)
                {
                    this.SwitchingMode = mode;
                    this.EnableControlsAsFromSpecialModeChange(false, hasServiceOfWebSessions);
                }
            }

            // Set again in every case; each set resets the connection state and lifts suspend.
            this.SwitchingMode = mode;
            this.PerformUpdateAsync();
        }

        /// <summary>
        /// Performs a specialized switching of ABC-behaviour depending on SpecialModeChange requirement.
        /// </summary>
        /// <param name="toOn">target state of the connection settings</param>
        /// <param name="hasServiceOfWebSessions">service feature 'web-sessions' supported</param>
        private void EnableControlsAsFromSpecialModeChange(bool toOn, bool hasServiceOfWebSessions)
        {
            // In the national list, LAN, both WLAN types and OnlyServices follow toOn while WWAN
            // and WebSessions are switched on.
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "SpecialModeChange: toOn=" + toOn.ToString());

            List<ServiceModule> serviceModules = MisaliaSettings.ServiceModules(false);

            foreach (ServiceModule serviceModule in serviceModules)
            {
                if (serviceModule.ModuleType == RankModuleType.Lan 
                    || serviceModule.ModuleType == RankModuleType.OtherWlan
                    || serviceModule.ModuleType == RankModuleType.PreferredWlan 
                    || serviceModule.ModuleType == RankModuleType.OnlyServices)
                {
                    serviceModule.Enabled = toOn;
                }

                if (serviceModule.ModuleType == RankModuleType.Wwan 
                    || serviceModule.ModuleType == RankModuleType.WebSessions)
                {
                    serviceModule.Enabled = true;
                }
            }
            
            // get and set roaming parameters
            serviceModules = MisaliaSettings.ServiceModules(true);

            foreach (ServiceModule serviceModule in serviceModules)
            {
                if (serviceModule.ModuleType == RankModuleType.Lan 
                    || serviceModule.ModuleType == RankModuleType.OtherWlan
                    || serviceModule.ModuleType == RankModuleType.PreferredWlan
                    || serviceModule.ModuleType == RankModuleType.OnlyServices)
                {
                    serviceModule.Enabled = toOn;
                }

                if (serviceModule.ModuleType == RankModuleType.WebSessions)
                {
                    serviceModule.Enabled = true;
                }

                // if service-code allows web-sessions - evaluate the call-parameter
                if (hasServiceOfWebSessions)
                {
                    if (serviceModule.ModuleType == RankModuleType.Wwan)
                    {
                        serviceModule.Enabled = toOn;
                    }
                }
                else
                {
                    if (serviceModule.ModuleType == RankModuleType.Wwan)
                    {
                        serviceModule.Enabled = true;
                    }
                }
            }
        }

        #endregion Private Methods
    }
}
