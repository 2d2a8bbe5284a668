/*
 * Decides which LAN, WLAN and mobile (WWAN) connections to open or close from ranked bearer
 * settings, and then performs, announces or asks about each switch. Manager, settings and SIM
 * callbacks refresh the cached connection lists and call PerformUpdate. Under lockingObject,
 * PerformUpdate runs ConnectionUpdate: feasibility checks, the rule engine in PerformRulesSub
 * filling an AbcDecision, validity and prevention checks, and then the Auto, Manual or Prompt
 * path. A prompt stores its actions under a new id and waits for DecideAboutOldAction, while
 * performed or refused actions are kept as decided so the same decision is not acted on twice. The
 * single instance comes from GetObject, LinkToObjects must run before Initialize, and AbcState
 * keeps the mode, suspend and timer state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using AbcMethodType = Galrotro.Core.Interfaces.AbcMethodType;
using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
using IConnection = Galrotro.Core.Interfaces.IConnection;
using ILanConnection = Galrotro.Core.Interfaces.ILanConnection;
using ILanManager = Galrotro.Core.Interfaces.ILanManager;
using IWlanConnection = Galrotro.Core.Interfaces.IWlanConnection;
using IWlanManager = Galrotro.Core.Interfaces.IWlanManager;
using IWwanConnection = Galrotro.Core.Interfaces.IWwanConnection;
using RasBearerType = Galrotro.Data.ConnectionType;
using LanManagerChange = Galrotro.Core.Interfaces.LanManagerChange;

namespace Galrotro.Core.Internals.ServiceManager
{
  /// <summary>
  /// Single manager instance. Every rule evaluation reached through PerformUpdate or
  /// DecideAboutOldAction holds lockingObject, so two rule runs never overlap.
  /// </summary>
  internal class AlwaysBestConnected : IAlwaysBestConnected
  {
    #region Members

    /// <summary>
    /// Guards the lazy creation in GetObject.
    /// </summary>
    private static readonly object singletonLock = new object();
    private static AlwaysBestConnected singleton = null;

    /// <summary>
    /// Only the arrival or removal of a LAN connection makes HandleLanManagerChanged run an update;
    /// any other flag combination is ignored.
    /// </summary>
    private const LanManagerChange RelevantLanChange = LanManagerChange.LanConnectionArrival | LanManagerChange.LanConnectionRemoval;
    private const SessionManagerChange RELEVANT_SESSION_CHANGE =
      SessionManagerChange.SessionActivityChange;

    /// <summary>
    /// A WLAN status change is the only WLAN flag that triggers an update, and MustBeSuspended
    /// tests the same bit again before its dry run.
    /// </summary>
    private const L2WlanManagerChange PotentialWlanOverrideChange = L2WlanManagerChange.WlanConnectionStatusChange;
    private const L2WlanManagerChange RelevantWlanChange = PotentialWlanOverrideChange;

    private readonly Logger logger;


    /// <summary>
    /// These collaborators stay null until LinkToObjects runs, and most methods dereference them
    /// without checks.
    /// </summary>
    private IL0DelegateHandler delegateHandler;
    private ISessionManager sessionManager;
    private ILanManager lanManager;
    private IWlanManager wlanManager;
    /// <summary>
    /// Internal rather than private because AbcState reads its AbcIp6Enabled flag through the
    /// manager.
    /// </summary>
    internal IIpConnection ipConnection;

    /// <summary>
    /// Set only at the end of Initialize and cleared by Deinitialize; while it is false,
    /// IsConnectionUpdateFeasible rejects every update.
    /// </summary>
    private bool isInitializedObj;
    private readonly object lockingObject;
    /// <summary>
    /// Holds the triggering LAN change only while the PerformUpdate started by
    /// HandleLanManagerChanged runs. IsValidDecision reads it, and it is reset to zero afterwards.
    /// </summary>
    private LanManagerChange lanChange;
    /// <summary>
    /// Snapshots filled by the managers' GetConnections. The rule engine reads only these lists and
    /// never fetches connections itself, so callers refresh them before PerformUpdate.
    /// </summary>
    private readonly List<ILanConnection> lanConnections;
    private readonly List<IWlanConnection> wlanConnections;
    private readonly List<IWwanConnection> wwanConnections;
    /// <summary>
    /// Source of prompt ids. PostponeActions takes the current value and then increments it, and
    /// Initialize and Deinitialize reset it to 0.
    /// </summary>
    private int actionIdCounter;
    /// <summary>
    /// Id of the outstanding prompt. It is -1 after ClearPromptedAndDecidedActions, and then every
    /// answer counts as outdated.
    /// </summary>
    private int promptedActionId;
    /// <summary>
    /// Actions shown in the outstanding prompt; DecideAboutOldAction performs or skips exactly
    /// these lists.
    /// </summary>
    private readonly List<IConnection> promptedConnectActions;
    private readonly List<IConnection> promptedDisconnectActions;
    /// <summary>
    /// Actions already performed or refused. Together with actionsConfirmed they let
    /// ConnectionUpdate recognise a repeated decision and repeat or skip its outcome without
    /// prompting.
    /// </summary>
    private readonly List<IConnection> decidedConnectActions;
    private readonly List<IConnection> decidedDisconnectActions;
    /// <summary>
    /// True when the decided lists were performed, false when they were refused or skipped.
    /// </summary>
    private bool actionsConfirmed;
    private IWwanManager wwanManager;
    private IMobileCore mobileCore;
    private bool isResume;
    /// <summary>
    /// Mode, suspend, activity and timer state, which calls back into this instance.
    /// </summary>
    private AbcState abcState;

    /// <summary>
    /// Published through SelectedConnectionUpdated: set to BestConnection when actions are
    /// performed and to null on the Manual path.
    /// </summary>
    IConnection selectedConnection = null;

    /// <summary>
    /// One-shot timer that ends the resume delay started by SetIsResume.
    /// </summary>
    private System.Threading.Timer tmResume;

    #endregion

    #region Constructor

    private AlwaysBestConnected()
    {
      logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Abc, "*ABC Mgr*");
      logger.Log(TraceLevel.Info, "ABC Module created");

      delegateHandler = null;
      sessionManager = null;
      lanManager = null;
      wlanManager = null;
      wwanManager = null;
      mobileCore = null;
      ipConnection = null;
      isInitializedObj = false;
      lanConnections = new List<ILanConnection>();
      wlanConnections = new List<IWlanConnection>();
      wwanConnections = new List<IWwanConnection>();
      lanChange = 0;
      lockingObject = new object();
      promptedConnectActions = new List<IConnection>();
      promptedDisconnectActions = new List<IConnection>();
      decidedConnectActions = new List<IConnection>();
      decidedDisconnectActions = new List<IConnection>();
      isResume = false;
      // AbcState keeps this reference and later reads IsRoaming, DefaultSession and ipConnection
      // through it.
      abcState = new AbcState(this);
    }

    /// <summary>
    /// Creates the instance on the first call under singletonLock, so concurrent callers share one
    /// object. The returned object has no collaborators linked yet.
    /// </summary>
    internal static AlwaysBestConnected GetObject()
    {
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
    /// Checks all seven arguments before assigning any of them. A null argument therefore throws
    /// ArgumentNullException naming the first null parameter and leaves the previous links
    /// unchanged.
    /// </summary>
    internal void LinkToObjects(IL0DelegateHandler delegateHandler,
                                ISessionManager sessionManager,
                                ILanManager lanManager,
                                IWlanManager wlanManager,
                                IWwanManager wwanManager,
                                IMobileCore mobileCore,
                                IIpConnection ipConnection)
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

    #endregion

    #region Output to Handler

    /// <summary>
    /// Raised asynchronously by TriggerNotification when the Auto path performs a switch.
    /// </summary>
    public event Action<IL2AbcNotificationInfo> Notification;

    /// <summary>
    /// Raised asynchronously to ask for a decision. While it has no subscriber, prompts and Auto
    /// switches fall back to WaitTilDecisionRequestIsSet.
    /// </summary>
    public event Action<IL2AbcDecisionRequestInfo> DecisionRequest;

    internal event Action AbcMethodSet;

    internal event Action SuspendModeChanged;

    internal event Action<SwitchingBehaviourMode> SwitchingModeChanged;

    /// <summary>
    /// Invoked through delegateHandler.SyncInvoke by PerformActions for each Available connection
    /// to establish, passing that connection's ConnectReason.
    /// </summary>
    public event Action<IConnection, ConnectReason> AbcConnect;

    /// <summary>
    /// Invoked through delegateHandler.SyncInvoke for each Established connection to break, and by
    /// SetUpRoutedConnections4Skip with reason None.
    /// </summary>
    public event Action<IConnection, L0DisconnectReason> AbcDisconnect;

    #endregion

    /// <summary>
    /// Order matters. SetAbcMethod creates AbcState.SwitchingBehaviour before anything reads it.
    /// isInitializedObj is set only after SetActiveState, so the PerformUpdate inside
    /// SetActiveState stops at the feasibility check. The final Init4WwanConnectionsUpdate loads
    /// roaming and WWAN connections without running an update, and its result is ignored.
    /// </summary>
    internal void Initialize(bool notActive)
    {
      SetAbcMethod();
      // Unknown roaming makes PerformRulesSub skip WWAN connections until
      // Init4WwanConnectionsUpdate reads the real value.
      IsRoaming = null;

      lanConnections.Clear();
      wlanConnections.Clear();
      wwanConnections.Clear();
      actionIdCounter = 0;
      ClearPromptedAndDecidedActions();
      SuspendMode = false;

      // These subscriptions are removed again in Deinitialize.
      MisaliaSettings.Profile.National.PropertyChanged += AbcNationalSettingsUpdate;

      MisaliaSettings.Profile.International.PropertyChanged += AbcInternationalSettingsUpdate;

      mobileCore.UserProfileSimsPropertyChanged += this.SimChanged;

      SetActiveState(!notActive);

      logger.Log(TraceLevel.Info, "ABC is initialized (notActive={0}).", notActive.ToString());
      isInitializedObj = true;
      Init4WwanConnectionsUpdate();
    }

    /// <summary>
    /// Only logs a warning when not initialized. Any exception is logged and swallowed, and in that
    /// case isInitializedObj stays true because it is cleared last.
    /// </summary>
    internal void Deinitialize()
    {
      if (!isInitializedObj)
      {
        logger.Log(TraceLevel.Warning, "ABC Deinitialize(): ABC is not initialized.");
        return;
      }

      try
      {
        MisaliaSettings.Profile.National.PropertyChanged -= AbcNationalSettingsUpdate;
        MisaliaSettings.Profile.International.PropertyChanged -= AbcInternationalSettingsUpdate;
        mobileCore.UserProfileSimsPropertyChanged -= this.SimChanged;

        IsRoaming = null;
        isResume = false;

        lanConnections.Clear();
        wlanConnections.Clear();
        wwanConnections.Clear();
        actionIdCounter = 0;
        ClearPromptedAndDecidedActions();

        // Deactivating through AbcState first restores the on-button switching mode if ABC is
        // suspended.
        abcState.SetIsActive(false);

        logger.Log(TraceLevel.Info, "ABC Deinitialize(): is deinitialized.");

        isInitializedObj = false;
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex, "ABC Deinitialize()");
      }
    }

    /// <summary>
    /// With reset, prompted and decided actions and all connection reasons are cleared first. While
    /// a resume delay runs, the active flag is left alone; Resume calls this again with true once
    /// its timer fires.
    /// </summary>
    internal void SetActiveState(bool active, bool reset = true)
    {
      if (reset)
        ResetConState();

      if (isResume)
      {
        return;
      }

      abcState.SetIsActive(active);

      PerformUpdate();
    }

    /// <summary>
    /// Starts a 15 second one-shot delay, where a period of -1 disables repetition, and
    /// SetActiveState is ignored during it. An earlier resume timer is disposed first.
    /// </summary>
    internal void SetIsResume()
    {
      isResume = true;

      CleanUpResumeTimer();

      tmResume = new System.Threading.Timer(Resume);

      int onceInMSec = 15000;
      tmResume.Change(onceInMSec, -1);
      logger.Log(TraceLevel.Info, "SetIsResume(): return => resume timer = " + onceInMSec);
    }

    /// <summary>
    /// Runs on a timer thread. isResume is cleared before SetActiveState so that the call is not
    /// ignored. It is also cleared in the catch block, so a failed resume does not block later
    /// activation.
    /// </summary>
    private void Resume(object state)
    {
      try
      {
        logger.Log(TraceLevel.Info, "Resume(): activate ABC after resume");
        if (!this.wwanManager.IsInitialized)
        {
          this.wwanManager.Initialize();
        }

        CleanUpResumeTimer();
        isResume = false;
        SetActiveState(true);
      }
      catch (Exception ex)
      {
        isResume = false;
        logger.Log(TraceLevel.Error, "Resume(): return => " + ex.ToString());
      }
    }

    private void CleanUpResumeTimer()
    {
      if (tmResume != null)
      {
        tmResume.Dispose();
        logger.Log(TraceLevel.Info, "CleanUpResumeTimer(): return => OK");
      }
    }

    /// <summary>
    /// Example: an answer with id 3 arriving after a newer prompt set promptedActionId to 4 is
    /// outdated and returns true.
    /// </summary>
    public bool IsOutdatedAction(int actionId)
    {
      if (actionId != promptedActionId)
      {
        logger.Log(TraceLevel.Warning, "Outdated action (id={0}, promptedId={1})!", actionId.ToString(), promptedActionId.ToString());
        return true;
      }

      return false;
    }

    /// <summary>
    /// Applies the answer to the prompt identified by actionId. The suspend request is applied
    /// before the answer, so it takes effect even when the action is refused. A refusal records the
    /// prompted lists as decided but not confirmed, so the same decision is not prompted again. A
    /// confirmation performs the lists and returns the result of PerformActions.
    /// </summary>
    public bool DecideAboutOldAction(bool actionConfirmed, bool suspend, int actionId)
    {
      logger.Log(TraceLevel.Verbose, "DecideAboutOldAction(): enter => confirmed = {0}; suspend = {1}; actionId = {2}", actionConfirmed.ToString(), suspend.ToString(), actionId.ToString());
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
        }

        if (!actionConfirmed)
        {
          logger.Log(TraceLevel.Info, "Action (id={0}) refused!", actionId.ToString());

          SkipActions(promptedConnectActions, promptedDisconnectActions);

          logger.Log(TraceLevel.Info, "DecideAboutOldAction(): exit => action not confirmed");
          return false;
        }

        logger.Log(TraceLevel.Info, "DecideAboutOldAction(): exit => action confirmed");

        // PerformActions copies both lists before it clears the prompted lists, so passing them
        // directly keeps their content.
        var connectActions = promptedConnectActions;
        var disconnectActions = promptedDisconnectActions;

        return PerformActions(connectActions, disconnectActions);
      }
    }

    /// <summary>
    /// The feasibility check runs here on the calling thread without the lock, which avoids
    /// queueing work that would be rejected; ConnectionUpdate checks again under the lock.
    /// </summary>
    internal void PerformUpdateAsync ()
    {
      if (!IsConnectionUpdateFeasible())
      {
          return;
      }

      System.Threading.ThreadPool.QueueUserWorkItem((notUsed) =>
                                                    {
                                                      this.PerformUpdate();
                                                    });
    }

    /// <summary>
    /// Serialises rule runs on lockingObject and logs and swallows every exception, so event
    /// handlers and timer callbacks calling this never see a failure.
    /// </summary>
    internal void PerformUpdate()
    {
      lock (lockingObject)
      {
        try
        {
          logger.Log(TraceLevel.Verbose, "PerformUpdate(): return => ConnectionUpdate() called");
          ConnectionUpdate();
        }
        catch (InvalidWwanConnection)
        {
          logger.Log(TraceLevel.Info, "PerformUpdate(): return => wwan-connection is invalid");
        }
        catch (InvalidWwanConnectionProfile)
        {
          logger.Log(TraceLevel.Info, "PerformUpdate(): return => wwan-connection profile is invalid");
        }
        catch (Exception ex)
        {
          logger.Log(TraceLevel.Error, "PerformUpdate(): return => " + ex.ToString());
        }
      }
    }

    public AbcMethodType AbcMethod
    {
      get
      {
        return abcState.AbcMethod;
      }
    }

    /// <summary>
    /// Setting a mode clears prompted and decided actions and connection reasons, lifts suspend,
    /// and then lets AbcState store the mode. No update runs here; ChangeAbcBehaviour queues one
    /// afterwards.
    /// </summary>
    public SwitchingBehaviourMode SwitchingMode
    {
      get
      {
        return abcState.SwitchingMode;
      }

      set
      {
        logger.Log(TraceLevel.Verbose, "SwitchingMode.set = " + value.ToString());
        ResetConState();
        abcState.SetSuspend(false);
        abcState.SwitchingMode = value;
      }
    }

    internal SwitchingBehaviourMode OnButtonSwitchingMode
    {
      get
      {
        return abcState.OnButtonSwitchingMode;
      }
    }

    internal bool SuspendMode
    {
      get
      {
        return abcState.SuspendMode;
      }

      set
      {
        abcState.SetSuspend(value);
      }
    }

    internal bool HasAbc
    {
      get
      {
        return OpcoSettings.Profile.Features.ABC;
      }
    }

    internal bool IsAbcFullMode
    {
      get
      {
        return AbcMethod == AbcMethodType.AlwaysBestConnected;
      }
    }

    internal bool HasSpecialModeChange
    {
      get
      {
        return OpcoSettings.Profile.AlwaysBestConnected.SwitchingBehaviour.HasSpecialModeChange;
      }
    }

    internal bool InCorporateScenario
    {
      get { return MisaliaSettings.Profile.ABC.InCorporateScenario; }
      set { MisaliaSettings.Profile.ABC.InCorporateScenario = value; }
    }

    internal bool HasCorporateAnchorpoint
    {
      get { return MisaliaSettings.Profile.ABC.HasCorporateAnchorPoint; }
    }

    internal bool AskBeforeSwitchingAbcBehaviour
    {
      get { return MisaliaSettings.Profile.Notification.AskBeforeSwitchingAbcBehaviour; }
      set { MisaliaSettings.Profile.Notification.AskBeforeSwitchingAbcBehaviour = value; }
    }

    internal ISession DefaultSession
    {
      get
      {
        return sessionManager.GetDefaultSession();
      }
    }

    /// <summary>
    /// Null until Init4WwanConnectionsUpdate reads it from the WWAN manager. Null counts as not
    /// roaming when choosing bearer settings, but it makes PerformRulesSub skip all WWAN
    /// connections.
    /// </summary>
    public bool? IsRoaming
    {
      get;
      private set;
    }

    /// <summary>
    /// Set by each PerformRulesSub run to the candidate with the lowest priority number seen, or
    /// null when no connection qualified. The switching mode, prevention and prompt rules inspect
    /// it afterwards.
    /// </summary>
    internal IConnection BestConnection
    {
      get;
      private set;
    }

    /// <summary>
    /// Mirrors IsSpecialHandling of the last valid decision; ConnectionUpdate raises
    /// AbcSpecialQosHandlingChanged whenever it flips.
    /// </summary>
    public bool SpecialQosHandling
    {
      get;
      private set;
    }

    internal event Action<IConnection> SelectedConnectionUpdated;

    internal event Action AbcSpecialQosHandlingChanged;

    private void SetAbcMethod()
    {
      abcState.SetAbcMethod();
    }

    internal void SetSuspendMode(bool value)
    {
      SuspendMode = value;
    }

    /// <summary>
    /// Marks a bearer type as seen. It returns true on the type's second occurrence, so the caller
    /// rejects the whole settings list.
    /// </summary>
    private bool ExistBearerSettingsTwice(ref bool bearerExist, string bearerName)
    {
      if (bearerExist)
      {
        logger.Log(TraceLevel.Error, "GetAbcBearerSettings(): {0} settings are found twice!", bearerName);
        return true;
      }

      bearerExist = true;
      return false;
    }

    /// <summary>
    /// Turns the service modules for the current roaming state into bearer settings whose priority
    /// is the module's index, so a smaller number means more preferred. Dial-up modules are skipped
    /// but still use up an index; for example, LAN, DialUp, PreferredWLAN, WWAN give priorities 0,
    /// 2 and 3. A duplicate or unknown module type, or a list with no usable module, yields null.
    /// </summary>
    private List<AbcBearerSetting> GetAbcBearerSettings()
    {
      bool bLan = false, bPrefWlan = false, bOtherWlan = false, bWwan = false, bWebSes = false;
      var prefWlanEnabled = false;

      // Roaming settings are used only when roaming is known to be true.
      var bearerSettings = MisaliaSettings.ServiceModules(IsRoaming.GetValueOrDefault(false) && IsRoaming.HasValue);
      var abcBearerSettings = new List<AbcBearerSetting>(bearerSettings.Count);
      Galrotro.Platform.OPCO.ServiceModule bearerSetting = null;

      for (int i = 0; i < bearerSettings.Count; i++)
      {
        bearerSetting = bearerSettings[i];
        AbcBearerType type;

        switch (bearerSetting.ModuleType)
        {
          case RankModuleType.DialUp: //ignore
            continue;

          case RankModuleType.LAN:
            {
              if (ExistBearerSettingsTwice(ref bLan, "Lan"))
                return null;

              type = AbcBearerType.Lan;
              break;
            }

          case RankModuleType.PreferredWLAN:
            {
              if (ExistBearerSettingsTwice(ref bPrefWlan, "PreferredWlan"))
                return null;

              type = AbcBearerType.PreferredWlan;
              prefWlanEnabled = bearerSetting.Enabled;
              break;
            }

          case RankModuleType.OtherWLAN:
            {
              if (ExistBearerSettingsTwice(ref bOtherWlan, "OtherWlan"))
                return null;

              type = AbcBearerType.OtherWlan;
              break;
            }

          case RankModuleType.WWAN:
            {
              if (ExistBearerSettingsTwice(ref bWwan, "Wwan"))
                return null;

              type = AbcBearerType.Wwan;
              break;
            }

          case RankModuleType.WebSessions:
            {
              if (ExistBearerSettingsTwice(ref bWebSes, "WebSessions"))
                return null;

              type = AbcBearerType.WebSessions;
              break;
            }

          default:
            {
              logger.Log(TraceLevel.Error, "Unknown settings are found (type={0})!", bearerSetting.ModuleType);
              return null;
            }
        }

        var actual = new AbcBearerSetting(type, bearerSetting.Enabled)
        {
          priority = i
        };

        abcBearerSettings.Add(actual);

        logger.Log(TraceLevel.Info, actual);
      }

      // The first OtherWlan setting takes its enabled flag from PreferredWlan, so other WLANs are
      // off whenever preferred WLANs are off or absent. The struct is read, changed and written
      // back because list elements are copies.
      for (int i = 0; i < abcBearerSettings.Count; i++)
      {
        if (abcBearerSettings[i].type != AbcBearerType.OtherWlan)
        {
          continue;
        }

        var previous = abcBearerSettings[i];
        previous.isEnabled = prefWlanEnabled;
        abcBearerSettings[i] = previous;
        break;
      }

      if (abcBearerSettings == null || abcBearerSettings.Count < 1)
      {
        logger.Log(TraceLevel.Error, "GetAbcBearerSettings(): List of bearer settings is not correct!");
        return null;
      }

      return abcBearerSettings;
    }

    /// <summary>
    /// Rebuilds the cached WWAN list in three groups, keeping the relative order within each:
    /// established connections, then not-established ones whose web-session flag equals
    /// webSessionsHasPriority, then the rest. Invalid objects are dropped. The rule engine keeps
    /// the first WWAN with a strictly lower priority, so of two equal-priority entries the earlier
    /// one wins.
    /// </summary>
    private void OrderWwanConnections(bool webSessionsHasPriority)
    {
      var registeredWwanConnections = new List<IWwanConnection>();
      var connectedWwanConnections = new List<IWwanConnection>();
      var others = new List<IWwanConnection>();
      foreach (var iwwanCon in wwanConnections)
      {
        if (!iwwanCon.IsValidObject)
        {
          continue;
        }

        //Registered connections go at the top
        if (iwwanCon.Status == ConnectionStatus.Established)
        {
          registeredWwanConnections.Add(iwwanCon);
          continue;
        }

        //Connections that are preferred goes next
        var isWebSession = false;
        if (iwwanCon.IsWebSession.Value)
        {
          isWebSession = true;
        }

        if (isWebSession == webSessionsHasPriority)
        {
          connectedWwanConnections.Add(iwwanCon);
        }
        else
        {
          others.Add(iwwanCon);
        }
      }

      wwanConnections.Clear();
      wwanConnections.AddRange(registeredWwanConnections);
      wwanConnections.AddRange(connectedWwanConnections);
      wwanConnections.AddRange(others);
      logger.Log(TraceLevel.Verbose, "OrderWwanConnections found {0}", wwanConnections.Count.ToString());
    }

    /// <summary>
    /// Fills the five per-bearer templates from the settings. The sentinel highestPriorityValue is
    /// twice the settings count, so four settings give 8, a worse number than every index of a list
    /// without dial-up entries. Bearer types missing from the settings keep that sentinel and the
    /// flags the caller gave them. Returns false when the settings are unusable.
    /// </summary>
    private bool InitAbcConnectionPriority(ref AbcConnectionPriority abcLan, ref AbcConnectionPriority abcPrefWLan, ref AbcConnectionPriority abcWWan, ref AbcConnectionPriority abcOtherWLan, ref AbcConnectionPriority abcWebSes, ref int highestPriorityValue)
    {
      var abcBearerSettings = GetAbcBearerSettings();
      if (abcBearerSettings == null)
      {
        return false;
      }

      highestPriorityValue = (abcBearerSettings.Count) * 2;
      abcLan.priority = highestPriorityValue;
      abcPrefWLan.priority = highestPriorityValue;
      abcWWan.priority = highestPriorityValue;
      abcOtherWLan.priority = highestPriorityValue;
      abcWebSes.priority = highestPriorityValue;

      for (int i = 0; i < abcBearerSettings.Count; i++)
      {
        AbcBearerSetting setting = abcBearerSettings[i];
        switch (setting.type)
        {
          case AbcBearerType.Lan:
            abcLan = new AbcConnectionPriority(setting);
            break;

          case AbcBearerType.PreferredWlan:
            abcPrefWLan = new AbcConnectionPriority(setting);
            break;

          case AbcBearerType.OtherWlan:
            abcOtherWLan = new AbcConnectionPriority(setting);
            break;

          case AbcBearerType.Wwan:
            abcWWan = new AbcConnectionPriority(setting);
            break;

          case AbcBearerType.WebSessions:
            abcWebSes = new AbcConnectionPriority(setting);
            break;
        }
      }

      return true;
    }

    private bool IsConnectionValid(IWlanConnection wlanConnection)
    {
      if (!wlanConnection.HasProfile || !wlanConnection.IsValidObject)
      {
        return false;
      }

      return true;
    }

    private bool IsWisprConnection(AbcConnectionPriority abcConnection)
    {
      var con = abcConnection.connection as IWlanConnection;
      if (con == null)
      {
        return false;
      }

      return con.IsWisprConnection();
    }

    /// <summary>
    /// Changes only an enabled WLAN for which IsWisprConnection holds: connecting stays allowed
    /// only while the session manager reports a valid SIM.
    /// </summary>
    private void SetUp4Wispr(ref AbcConnectionPriority abcConnection)
    {
      if (!abcConnection.ConnectEnabled)
      {
        return;
      }

      if (!IsWisprConnection(abcConnection))
      {
        return;
      }

      abcConnection.ConnectEnabled = sessionManager.IsSimValid();

      logger.Log(TraceLevel.Verbose, "SetUp4Wispr connectEnabled = {0}", abcConnection.ConnectEnabled.ToString());
    }

    /// <summary>
    /// Handles a to-be-broken WISPr WLAN whose connect flag is off, for example after SetUp4Wispr
    /// found no valid SIM. It is skipped when the user connected it or when no current SIM info
    /// exists. Otherwise it is queued for disconnect as a hidden special action, and the caller
    /// then skips its normal break handling.
    /// </summary>
    private bool IsWisprToDisconnect(AbcConnectionPriority abcConnection, ref AbcDecision abcDecision)
    {
      if (abcConnection.ConnectEnabled)
      {
        return false;
      }

      if (!IsWisprConnection(abcConnection))
      {
        return false;
      }

      if (((IWlanConnection)abcConnection.connection).ConnectReason == ConnectReason.ByUser)
      {
        return false;
      }

      if (mobileCore.CurrentSimInfo == null)
      {
        return false;
      }

      abcDecision.ToBeBroken.Add(abcConnection.connection);
      abcDecision.IsSpecialHandling = true;
      abcDecision.IsHiddenAction = true;

      logger.Log(TraceLevel.Info, "IsWisprToDisconnect() => WISPr-connection {0} must be brocken.", abcConnection.connection.Name);

      return true;
    }

    /// <summary>
    /// QoS-checked WLANs and WISPr WLANs count as routed and take part in the special
    /// WLAN-versus-WWAN handling.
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
    /// Both branches store the same object; the QoS cast does not change the reference.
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
        return;
      }
    }

    /// <summary>
    /// A routed WLAN may replace the WWAN only when it is logged in and, for a QoS WLAN, only when
    /// its quality check is Valid.
    /// </summary>
    private bool IsRoutedSwappable(IWlanConnection routedCon)
    {
      if ((routedCon is IQosWlanConnection) && ((IQosWlanConnection)routedCon).Quality != QosCheckResult.Valid)
      {
        return false;
      }

      return routedCon.IsLoggedIn;
    }

    /// <summary>
    /// Unlike IsRoutedSwappable, only an explicit Invalid QoS result makes the WLAN unusable; any
    /// other result keeps it.
    /// </summary>
    private bool IsRoutedUseable(IWlanConnection routedCon)
    {
      if ((routedCon is IQosWlanConnection) && ((IQosWlanConnection)routedCon).Quality == QosCheckResult.Invalid)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// A disabled bearer is never connectable. WWAN and WLAN connections get their own checks, and
    /// any other connection type is connectable.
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
        return IsConnectable(wwanConnection);
      }

      var wlanConection = abcConnection.connection as IWlanConnection;
      if (wlanConection == null)
      {
        return true;
      }

      return IsConnectable(wlanConection);
    }

    /// <summary>
    /// A connection without a profile is not connectable. Web-session use set to Never blocks it
    /// while roaming, Always blocks it while at home, and unknown roaming blocks neither.
    /// </summary>
    private bool ConnectableByProfileSettings(IWwanConnection con)
    {
      if (con.Profile == null)
      {
        return false;
      }

      var useWebSession = con.Profile.Preference.UseWebSession;
      if (useWebSession == Allowed.Never && IsRoaming != null && IsRoaming.Value)
      {
        return false;
      }

      if (useWebSession == Allowed.Always && IsRoaming != null && !IsRoaming.Value)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Rejected when the connection was last dropped for no network or no SIM, when the mobile
    /// connection data reports a RASB_RUIM or RASB_SIM bearer, or when the profile settings forbid
    /// it in the current roaming state. The checks stop at the first failure.
    /// </summary>
    private bool IsConnectable(IWwanConnection con)
    {
      if(con.DisconnectReason == L0DisconnectReason.NetworkNotAvailable || con.DisconnectReason == L0DisconnectReason.NoSim)
      {
        logger.Log(TraceLevel.Verbose, "IsConnectable(Wwan): return => false; DisconnectReason = {0}", con.DisconnectReason);
        return false;
      }

      ConnectionData connectionData = mobileCore.ReadMobileConnectionData();
      if (connectionData.Bearer == RasBearerType.RASB_RUIM || connectionData.Bearer == RasBearerType.RASB_SIM)
      {
        logger.Log(TraceLevel.Verbose, "IsConnectable(Wwan): return => false; Bearer = " + connectionData.Bearer);
        return false;
      }

      if (!ConnectableByProfileSettings(con))
      {
        logger.Log(TraceLevel.Verbose, "IsConnectable(Wwan): return => false; ConnectableByProfileSettings = false");
        return false;
      }

      logger.Log(TraceLevel.Verbose, "IsConnectable(Wwan): return => true;");
      return true;
    }

    /// <summary>
    /// Any of the listed disconnect reasons keeps a WLAN from being reconnected automatically;
    /// every other reason, including None, allows it.
    /// </summary>
    private bool IsReconnectable(IWlanConnection con)
    {
      var reason = con.DisconnectReason;

      switch (reason)
      {
        case L0DisconnectReason.ConNotFound:
        case L0DisconnectReason.CredentialsNotSupplied:
        case L0DisconnectReason.Forbidden:
        case L0DisconnectReason.PacFailed:
        case L0DisconnectReason.UnsupportedMediaType:
        case L0DisconnectReason.ProxyFailed:
        case L0DisconnectReason.MITMFoundByCert:
        case L0DisconnectReason.MITMFoundByUser:
        case L0DisconnectReason.SaslFailed:
        case L0DisconnectReason.WisprInitFailed:
        case L0DisconnectReason.WisprProcFailed:
        case L0DisconnectReason.AuthenticationLog0:
        case L0DisconnectReason.AuthenticationLog1:
          return false;

        default:
          return true;
      }
    }

    private bool IsConnectable(IWlanConnection con)
    {
      return IsReconnectable(con);
    }

    /// <summary>
    /// Runs the rule engine up to three times while it throws InvalidOperationException, which a
    /// foreach raises when its list changes during enumeration. Each attempt resets the decision.
    /// Returns false after three such failures or when the settings are unusable.
    /// </summary>
    private bool PerformRules(ref AbcDecision abcDecision)
    {
      for (int i = 0; i < 3; i++)
      {
        try
        {
          return PerformRulesSub(ref abcDecision);
        }
        catch (InvalidOperationException e)
        {
          logger.Log(TraceLevel.Warning, "PerformRules(): Try again" + e.ToString());
          continue;
        }
      }
      return false;
    }

    /// <summary>
    /// Sorts every cached connection into one of three groups, tracking the best priority number of
    /// each, and then chooses actions. Kept means connected with disconnect not allowed, to be
    /// broken means connected with disconnect allowed, and to be established means not connected
    /// but connectable. Lower numbers are better. In the log texts U is the best kept priority, E
    /// the best to-be-broken priority and A the best to-be-established priority, all starting at
    /// the sentinel.
    /// </summary>
    private bool PerformRulesSub(ref AbcDecision abcDecision)
    {
      // Cleared first, so a failed or retried run never leaves the previous best connection
      // behind.
      BestConnection = null;

      abcDecision.Reset();

      // A placeholder; InitAbcConnectionPriority replaces it with twice the settings count.
      int highestPriorityValue = 100;
      var abcLan = new AbcConnectionPriority(null, highestPriorityValue, false, false);
      var abcPrefWLan = new AbcConnectionPriority(null, highestPriorityValue, false, false);
      var abcWWan = new AbcConnectionPriority(null, highestPriorityValue, false, false);
      var abcOtherWLan = new AbcConnectionPriority(null, highestPriorityValue, false, false);
      var abcWebSes = new AbcConnectionPriority(null, highestPriorityValue, false, false);

      if (!InitAbcConnectionPriority(ref abcLan, ref abcPrefWLan, ref abcWWan, ref abcOtherWLan, ref abcWebSes, ref highestPriorityValue))
      {
        return false;
      }

      var connected = new List<AbcConnectionPriority>();
      var toBeBroken = new List<AbcConnectionPriority>();
      var toBeEstablished = new List<AbcConnectionPriority>();

      int bestConnectedPriority = highestPriorityValue;
      int highestToBeBrokenPriority = highestPriorityValue;
      int lowestToBeEtablishedPriority = highestPriorityValue;
      int bestPriority = highestPriorityValue;

      var bestRoutedWlanConnection = (IWlanConnection)null;
      var bestRoutedWlanPriority = highestPriorityValue;
      var bestRoutedWlanToBeBroken = false;

      var bestWwanConnection = (IWwanConnection)null;
      var bestWwanPriority = highestPriorityValue;
      var bestWwanToBeBroken = false;

      AbcConnectionPriority currentCon;

      // Established LAN connections are always kept and never broken or established by the rules.
      // They also fill the Established list used in prompts.
      foreach (var con in lanConnections)
      {
        if (!con.IsValidObject || con.Status != ConnectionStatus.Established)
        {
          continue;
        }

        currentCon = new AbcConnectionPriority (con, abcLan.priority, abcLan.ConnectEnabled, abcLan.disconnectEnabled);
        connected.Add(currentCon);

        // All LAN connections share one priority, so a plain assignment gives the same value a
        // minimum would.
        bestConnectedPriority = abcLan.priority;
        if (abcLan.priority < bestPriority)
        {
          bestPriority = abcLan.priority;
          BestConnection = con;
        }

        abcDecision.Established.Add(con);
      }

      if (wlanConnections.Count > 0)
      {
        foreach (var con in wlanConnections)
        {
          if (!IsConnectionValid(con))
          {
            continue;
          }

          currentCon = null;

          // The preferred flag selects the PreferredWlan or OtherWlan template. The copy
          // constructor keeps the template unchanged when SetUp4Wispr edits the copy.
          bool? preferred = con.Preferred;
          if (preferred.HasValue && preferred.Value)
          {
            currentCon = new AbcConnectionPriority(abcPrefWLan);
          }
          else
          {
            currentCon = new AbcConnectionPriority(abcOtherWLan);
          }
          currentCon.connection = con;

          SetUp4Wispr(ref currentCon);

          logger.Log(TraceLevel.Info, currentCon);

          bool isConnected = (con.Status == ConnectionStatus.Established);
          // A disconnected WLAN that may not connect is ignored entirely, including for
          // BestConnection.
          if (!isConnected && !IsConnectable(currentCon))
          {
            continue;
          }

          if (currentCon.priority < bestPriority)
          {
            bestPriority = currentCon.priority;
            BestConnection = con;
          }

          if (isConnected)
          {
            if (!currentCon.disconnectEnabled)
            {
              connected.Add(currentCon);
              if (currentCon.priority < bestConnectedPriority)
              {
                bestConnectedPriority = currentCon.priority;
              }
            }
            else
            {
              toBeBroken.Add(currentCon);
              if (currentCon.priority < highestToBeBrokenPriority)
              {
                highestToBeBrokenPriority = currentCon.priority;
              }

              // Tracks the best routed WLAN for the special handling below; the flag records
              // whether it is connected and breakable.
              if (currentCon.priority < bestRoutedWlanPriority && IsRouteableConnection(con))
              {
                SetRoutedConnection(con, ref bestRoutedWlanConnection);
                bestRoutedWlanPriority = currentCon.priority;
                bestRoutedWlanToBeBroken = true;
              }
            }
          }
          else
          {
            toBeEstablished.Add(currentCon);
            if (currentCon.priority < lowestToBeEtablishedPriority)
            {
              lowestToBeEtablishedPriority = currentCon.priority;
            }

            if (currentCon.priority < bestRoutedWlanPriority && IsRouteableConnection(con))
            {
              SetRoutedConnection(con, ref bestRoutedWlanConnection);
              bestRoutedWlanPriority = currentCon.priority;
              bestRoutedWlanToBeBroken = false;
            }
          }
        }
      }

      logger.Log(TraceLevel.Info, "PerformRules(): IsRoaming not null = {0}", IsRoaming.HasValue.ToString());

      // WWAN connections are considered only once roaming is known.
      if (wwanConnections.Count > 0 && IsRoaming.HasValue)
      {
        // Web sessions are ordered first when they rank ahead of preferred WLAN; for example,
        // WebSessions at index 1 and PreferredWLAN at 2 give true.
        OrderWwanConnections(abcPrefWLan.priority > abcWebSes.priority);

        foreach (var con in wwanConnections)
        {
          // Connecting counts as connected, so a WWAN that is being dialled is never queued for a
          // second connect.
          var isConnected = (con.Status == ConnectionStatus.Established || con.Status == ConnectionStatus.Connecting);
          var webSession = false;
          var preferred = con.IsWebSession;
          if (preferred.Value)
          {
            webSession = true;
          }

          var currentPriority = highestPriorityValue;
          if (webSession)
          {
            currentPriority = abcWebSes.priority;
            currentCon = new AbcConnectionPriority(con, currentPriority, abcWebSes.ConnectEnabled, abcWebSes.disconnectEnabled);
          }
          else
          {
            currentPriority = abcWWan.priority;
            currentCon = new AbcConnectionPriority(con, currentPriority, abcWWan.ConnectEnabled, abcWWan.disconnectEnabled);
          }

          bool connectNeeded = IsConnectable(currentCon);

          // A WWAN that is neither connected nor connectable is ignored, including for
          // BestConnection.
          if (!isConnected && !connectNeeded)
          {
            continue;
          }

          if (currentPriority < bestPriority)
          {
            bestPriority = currentPriority;
            BestConnection = con;
          }

          if (isConnected)
          {
            if (!currentCon.disconnectEnabled)
            {
              connected.Add(currentCon);
              if (currentCon.priority < bestConnectedPriority)
              {
                bestConnectedPriority = currentCon.priority;
              }
            }
            else
            {
              toBeBroken.Add(currentCon);
              if (currentCon.priority < highestToBeBrokenPriority)
              {
                highestToBeBrokenPriority = currentCon.priority;
              }

              if (currentCon.priority < bestWwanPriority)
              {
                bestWwanConnection = con;
                bestWwanPriority = currentCon.priority;
                bestWwanToBeBroken = true;
              }
            }
          }
          else
          {
            toBeEstablished.Add(currentCon);
            if (currentCon.priority < lowestToBeEtablishedPriority)
            {
              lowestToBeEtablishedPriority = currentCon.priority;
            }

            if (currentCon.priority < bestWwanPriority)
            {
              bestWwanConnection = con;
              bestWwanPriority = currentCon.priority;
              bestWwanToBeBroken = false;
            }
          }
        }
      }

      logger.Log(TraceLevel.Verbose, "PerformRules(): SwitchingMode = {0}; bestRoutedWlanPriority = {1}; bestWwanPriority = {2}", SwitchingMode, bestRoutedWlanPriority.ToString(), bestWwanPriority.ToString());
      // Special handling for Auto and Prompt modes. It applies only when the best candidate
      // overall is a routed WLAN that outranks the best WWAN and both exist, and its outcome
      // replaces the general rules below.
      if (SwitchingMode == SwitchingBehaviourMode.Auto || SwitchingMode == SwitchingBehaviourMode.Prompt)
      {
        if (bestRoutedWlanPriority == bestPriority && bestRoutedWlanPriority < bestWwanPriority && bestRoutedWlanConnection != null && bestWwanConnection != null)
        {
          logger.Log(TraceLevel.Verbose, "PerformRules(): IsSpecialHandling = true");
          abcDecision.IsSpecialHandling = true;

          // The routed WLAN is connected and good enough. A connected, breakable WWAN is broken
          // and the WLAN is placed in ToBeEstablished with reason ByABC; a WWAN that is only a
          // connect candidate needs no action.
          if (bestRoutedWlanToBeBroken && IsRoutedSwappable(bestRoutedWlanConnection))
          {
            if (bestWwanToBeBroken)
            {
              abcDecision.ToBeBroken.Add(bestWwanConnection);
              abcDecision.ToBeEstablished.Add(bestRoutedWlanConnection);
              bestRoutedWlanConnection.SetConnectReason(ConnectReason.ByABC);
            }
            return true;
          }

          // The routed WLAN is not connected yet. If the best WWAN is connected, nothing happens
          // when the user disconnected the WLAN or connected the WWAN; otherwise the switch is
          // marked hidden. The WLAN is then queued for connect with reason ByABC.
          if (!bestRoutedWlanToBeBroken)
          {
            if (bestWwanToBeBroken)
            {
              if (bestRoutedWlanConnection.DisconnectReason == L0DisconnectReason.UserSelect || bestWwanConnection.ConnectReason == ConnectReason.ByUser)
              {
                return true;
              }
              abcDecision.IsHiddenAction = true;
            }

            abcDecision.ToBeEstablished.Add(bestRoutedWlanConnection);
            bestRoutedWlanConnection.SetConnectReason(ConnectReason.ByABC);
            return true;
          }

          // Reached only when the routed WLAN is connected but not swappable. With the WWAN only a
          // connect candidate, the WLAN is kept unless its QoS result is Invalid. In that case the
          // WWAN is queued, unless the WLAN reports Connecting.
          if (!bestWwanToBeBroken)
          {
            if (bestRoutedWlanToBeBroken && IsRoutedUseable(bestRoutedWlanConnection))
            {
              return true;
            }

            if (bestRoutedWlanConnection.Status != ConnectionStatus.Connecting)
            {
              abcDecision.ToBeEstablished.Add(bestWwanConnection);
            }
          }
          // With both connected and the WLAN not swappable, nothing changes.
          return true;
        }
      }

      // General rules: U, E and A decide the single connection to establish and which connected
      // ones to break.
      var toBeBrokenCount = toBeBroken.Count;
      var toBeEstablishedCount = toBeEstablished.Count;

      if (toBeBrokenCount < 1 && toBeEstablishedCount < 1)
      {
        logger.Log(TraceLevel.Verbose, "No managed connections.");
        return true;
      }

      // Only candidates to establish. Nothing happens when a kept connection is at least as good:
      // LAN kept at 0 and a WLAN available at 2 give U = 0 <= A = 2. Without a kept connection, U
      // is the sentinel and the WLAN is queued. Only the first candidate at priority A is added,
      // and none if its connect is disabled.
      if (toBeBrokenCount < 1 && toBeEstablishedCount > 0)
      {
        if (bestConnectedPriority <= lowestToBeEtablishedPriority)
        {
          logger.Log(TraceLevel.Verbose, "U < A; U = A");
          return true;
        }

        logger.Log(TraceLevel.Info, "A < U");
        foreach (var con in toBeEstablished)
        {
          if (con.priority <= lowestToBeEtablishedPriority)
          {
            if (!con.ConnectEnabled)
              break;

            var connection = con.connection;
            abcDecision.ToBeEstablished.Add(connection);
            break;
          }
        }
        return true;
      }

      // While this is false, the first to-be-broken connection at priority E is spared and the
      // flag is set, so one connection stays up. Once it is true, every disconnect-enabled
      // candidate is broken.
      var modeConnEveryTimeMustBeAvoided = false;
      // Only candidates to break. With LAN kept at 0 and a breakable WLAN at 2, U < E and the WLAN
      // is broken. With nothing kept, U is the sentinel, so the first WLAN at priority E stays
      // connected while worse ones are broken.
      if (toBeBrokenCount > 0 && toBeEstablishedCount < 1)
      {
        if (bestConnectedPriority < highestToBeBrokenPriority)
        {
          logger.Log(TraceLevel.Info, "U < E");
          modeConnEveryTimeMustBeAvoided = true;
        }
        else
        {
          logger.Log(TraceLevel.Info, "E < U; E = U");
        }

        foreach (var con in toBeBroken)
        {
          if (IsWisprToDisconnect(con, ref abcDecision))
          {
            continue;
          }

          if (!modeConnEveryTimeMustBeAvoided && con.priority <= highestToBeBrokenPriority)
          {
            modeConnEveryTimeMustBeAvoided = true;
            continue;
          }

          if (!con.disconnectEnabled)
          {
            continue;
          }

          var connection = con.connection;
          abcDecision.ToBeBroken.Add(connection);
        }

        return true;
      }

      // Mixed case. When A beats both U and E, the best candidate is established and all breakable
      // connections go. When U beats E and is not worse than A, all breakable connections go and
      // nothing is established. Otherwise the best breakable connection is spared. Example: a
      // breakable WWAN at 4, an available WLAN at 2 and nothing kept give A = 2, so the WLAN
      // connects and the WWAN is broken.
      if (lowestToBeEtablishedPriority < bestConnectedPriority && lowestToBeEtablishedPriority < highestToBeBrokenPriority)
      {
        logger.Log(TraceLevel.Info, "A < U < E; A < U = E; A < E < U");
        foreach (var con in toBeEstablished)
        {
          if (con.priority <= lowestToBeEtablishedPriority)
          {
            if (!con.ConnectEnabled)
              break;

            var connection = con.connection;
            abcDecision.ToBeEstablished.Add(connection);
            break;
          }
        }

        modeConnEveryTimeMustBeAvoided = true;
      }
      else if (bestConnectedPriority < highestToBeBrokenPriority && bestConnectedPriority <= lowestToBeEtablishedPriority)
      {
        logger.Log(TraceLevel.Info, "U < E < A; U < E = A; U < A < E; U = A < E");
        modeConnEveryTimeMustBeAvoided = true;
      }
      else
      {
        logger.Log(TraceLevel.Info, "E < U < A; E < U = A; E < A < U; E = U < A; E = A < U; E = U = A");
      }

      // WISPr connections to drop are handled first and skipped; the spare rule and the disconnect
      // flag decide the rest.
      foreach (var con in toBeBroken)
      {
        if (IsWisprToDisconnect(con, ref abcDecision))
        {
          continue;
        }

        if (!modeConnEveryTimeMustBeAvoided && con.priority <= highestToBeBrokenPriority)
        {
          modeConnEveryTimeMustBeAvoided = true;
          continue;
        }

        if (!con.disconnectEnabled)
        {
          continue;
        }

        var connection = con.connection;
        abcDecision.ToBeBroken.Add(connection);
      }

      return true;
    }

    /// <summary>
    /// Refreshes the LAN snapshot and exposes the change through lanChange only while this
    /// PerformUpdate runs, so IsValidDecision can tell a LAN arrival from other updates.
    /// </summary>
    internal void HandleLanManagerChanged(LanManagerChange change)
    {
      var notPerformString = "HandleLanManagerChanged(" + change.ToString() + "): return => ";

      if ((change & RelevantLanChange) == 0)
      {
        logger.Log(TraceLevel.Verbose, notPerformString + "change not ABC relevant");
        return;
      }

      this.lanChange = change;

      lanManager.GetConnections(lanConnections);

      PerformUpdate();

      this.lanChange = 0;

      logger.Log(TraceLevel.Info, notPerformString + "performed");
    }

    /// <summary>
    /// Updates on WLAN status changes unless IsUpdateRequired suspends ABC instead.
    /// </summary>
    internal void HandleWlanManagerChanged(L2WlanManagerChange change)
    {
      var strDbg = "HandleWlanManagerChanged(" + change.ToString() + "): return => ";
      if ((change & RelevantWlanChange) == 0)
      {
        return;
      }

      if (!IsUpdateRequired(change))
      {
        logger.Log(TraceLevel.Info, (strDbg + "PerformUpdate not called"));
        return;
      }

      logger.Log(TraceLevel.Info, strDbg + "PerformUpdate called");
      PerformUpdate();
    }
    
    /// <summary>
    /// Refreshes the WLAN snapshot under the lock and runs a suspend dry run. Returns false, which
    /// skips the update, when ABC was suspended or anything threw.
    /// </summary>
    private bool IsUpdateRequired(L2WlanManagerChange change)
    {
      try
      {
        lock (lockingObject)
        {
          wlanManager.GetConnections(wlanConnections);

          if (MustBeSuspended(change))
          {
            logger.Log(TraceLevel.Verbose, "IsUpdateRequired(Wlan): return => no; ABC has been suspended");
            return false;
          }
        }

        logger.Log(TraceLevel.Verbose, "IsUpdateRequired(Wlan): return => yes");
        return true;
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, "IsUpdateRequired(Wlan): return => " + ex.ToString());
        return false;
      }
    }

    /// <summary>
    /// Runs the rules without acting on them. When the first planned action hits a WLAN for which
    /// IsDisconnectedOutsideMisalia or IsConnectedOutsideMisalia holds, ABC is suspended instead.
    /// This dry run also updates BestConnection. Returns false when the rules fail.
    /// </summary>
    private bool MustBeSuspended(L2WlanManagerChange change)
    {
      if ((change & L2WlanManagerChange.WlanConnectionStatusChange) == 0)
      {
        return false;
      }

      var abcDecision = new AbcDecision();
      if (!PerformRules(ref abcDecision))
      {
        return false;
      }

      if (!abcDecision.SuspendModeUpdateRequired())
      {
        return false;
      }

      abcState.SetSuspend(true);

      return true;
    }

    /// <summary>
    /// Only session activity changes trigger an update; both outcomes are logged at Warning level.
    /// </summary>
    internal void HandleSessionManagerChanged(SessionManagerChange change)
    {
      var strDbg = "HandleSessionManagerChanged(" + change.ToString() + "): return => ";

      if ((change & RELEVANT_SESSION_CHANGE) == 0)
      {
        logger.Log(TraceLevel.Warning, (strDbg + "not relevant change"));
        return;
      }

      logger.Log(TraceLevel.Warning, (strDbg + "PerformUpdate called"));
      PerformUpdate();
    }

    /// <summary>
    /// National settings matter only while roaming is not known to be true; unknown roaming counts
    /// as national.
    /// </summary>
    private void AbcNationalSettingsUpdate(object sender, PropertyChangedEventArgs e)
    {
      if (IsRoaming.GetValueOrDefault(false) && IsRoaming.HasValue)
      {
        return;
      }
      PerformUpdate();
    }

    /// <summary>
    /// International settings matter while roaming or while roaming is still unknown; a known home
    /// state ignores them.
    /// </summary>
    private void AbcInternationalSettingsUpdate(object sender, PropertyChangedEventArgs e)
    {
      if (IsRoaming.GetValueOrDefault(false) == false && IsRoaming.HasValue)
      {
        return;
      }
      PerformUpdate();
    }

    /// <summary>
    /// Only a change of the IsCurrent property re-applies the ABC method and runs an update; null
    /// arguments and other properties are ignored.
    /// </summary>
    private void SimChanged(object notUsed, PropertyChangedEventArgs e)
    {
      if(e == null || string.IsNullOrEmpty (e.PropertyName) || e.PropertyName != "IsCurrent")
      {
        return;
      }

      SetAbcMethod();
      PerformUpdate();
    }


    /// <summary>
    /// The argument is only logged, because the roaming value is re-read from the WWAN manager.
    /// Nothing is updated if that read fails.
    /// </summary>
    internal void RoamingUpdate(bool currentRoaming)
    {
      var dbgStr = "RoamingUpdate(" + currentRoaming + "): return => ";

      if (!Init4WwanConnectionsUpdate())
      {
        logger.Log(TraceLevel.Info, dbgStr + "Init4WwanConnectionsUpdate() = false");
        return;
      }

      SetAbcMethod();

      logger.Log(TraceLevel.Info, dbgStr + "PerformUpdate() called");
      PerformUpdate();
    }

    internal void WwanConnectionsUpdate(bool connectionAdded)
    {
      var dbgStr = "WwanConnectionsUpdate(" + connectionAdded + "): return => ";

      if (!Init4WwanConnectionsUpdate())
      {
        logger.Log(TraceLevel.Info, dbgStr + "Init4WwanConnectionsUpdate() = false");
        return;
      }

      logger.Log(TraceLevel.Info, dbgStr + "PerformUpdate() called");
      PerformUpdate();
    }

    /// <summary>
    /// Reads roaming and the WWAN connections under the lock so that a rule run sees both changes
    /// together. Any exception is logged and reported as false, and IsRoaming may already hold the
    /// new value then.
    /// </summary>
    internal bool Init4WwanConnectionsUpdate()
    {
      try
      {
        lock (lockingObject)
        {
          IsRoaming = wwanManager.IsRoaming;
          wwanManager.GetConnections(wwanConnections);
        }
        return true;
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, "Init4WwanConnectionsUpdate(): " + ex.ToString());
        return false;
      }
    }

    /// <summary>
    /// A connection whose ConnectReason equals ByABC marks a connectivity check in progress, which
    /// blocks all updates while it lasts; ResetReasons sets reasons back to UnknownCause. The test
    /// is an equality, not a flag test.
    /// </summary>
    private bool IsConnectivityCheckOnGoing()
    {
      if (wwanConnections.Count > 0)
      {
        foreach (var con in wwanConnections)
        {
          if (con.ConnectReason == ConnectReason.ByABC)
          {
            logger.Log(TraceLevel.Verbose, "IsConnectivityCheckOnGoing(): return => true: wwan connectivity check");
            return true;
          }
        }
      }

      if (wlanConnections.Count > 0)
      {
        foreach (var con in wlanConnections)
        {
          if (con.ConnectReason == ConnectReason.ByABC)
          {
            logger.Log(TraceLevel.Verbose, "IsConnectivityCheckOnGoing(): return => true: wlan connectivity check");
            return true;
          }
        }
      }

      logger.Log(TraceLevel.Verbose, "IsConnectivityCheckOnGoing(): return => false");
      return false;
    }

    /// <summary>
    /// The checks run in order, and the first one that fails rejects the update: initialised,
    /// active, feature licensed, WWAN manager initialised, and no connectivity check running.
    /// </summary>
    private bool IsConnectionUpdateFeasible()
    {
      if (!isInitializedObj)
      {
        logger.Log(TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: object is not initialized");
        return false;
      }

      // Passes only when IsActive is true; null and false both reject.
      if (!abcState.IsActive.GetValueOrDefault(false) || abcState.IsActive == null)
      {
        logger.Log(TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: ABC is not active");
        return false;
      }

      if (!abcState.HasFeatureAbc)
      {
        logger.Log(TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: licence for ABC");
        return false;
      }

      if (!wwanManager.IsInitialized)
      {
        logger.Log(TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: WWan not initialized: " + wwanManager.ToString ());
        return false;
      }

      if (IsConnectivityCheckOnGoing())
      {
        logger.Log(TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => no: connectivity check is on going");
        return false;
      }

      logger.Log(TraceLevel.Verbose, "IsConnectionUpdateFeasible(): return => yes");
      return true;
    }

    /// <summary>
    /// One update, in order: feasibility, rules, validity, special-handling notice, hidden actions,
    /// refusal during suspend, repeat detection, prevention, mode selection, background connect,
    /// repeat-prompt detection, and finally the Auto, Manual or Prompt path. connectActions and
    /// disconnectActions alias the decision's lists, so removals by RemoveObsoleteActions and
    /// IsBackGroundConnectNeeded show through them.
    /// </summary>
    private void ConnectionUpdate()
    {
        if (!IsConnectionUpdateFeasible())
        {
            return;
        }

      logger.Log(TraceLevel.Verbose, "{0}{1}", "ConnectionUpdate(): ", wwanManager);

      var abcDecision = new AbcDecision();
      var success = PerformRules(ref abcDecision);

      if (!success)
      {
        logger.Log(TraceLevel.Error, "ConnectionUpdate(): exit => Error in rule engine!");
        return;
      }

      logger.Log(TraceLevel.Info, "{0}{1}", "ConnectionUpdate(): ", abcDecision);

      // IsValidDecision may switch on suspend mode when it rejects a decision.
      if (!IsValidDecision(abcDecision))
      {
        return;
      }

      if (abcDecision.IsSpecialHandling != SpecialQosHandling)
      {
        SpecialQosHandling = abcDecision.IsSpecialHandling;
        delegateHandler.AsyncInvoke(AbcSpecialQosHandlingChanged);
      }

      //perform connection switching actions
      var connectActions = abcDecision.ToBeEstablished;
      var disconnectActions = abcDecision.ToBeBroken;

      // A hidden special action is carried out at once, bypassing the decided-action checks,
      // prevention and the mode switch. GetNotificationType yields SwitchSeamless here because
      // SpecialQosHandling is true.
      if (SpecialQosHandling && abcDecision.IsHiddenAction)
      {
        logger.Log(TraceLevel.Info, "ConnectionUpdate(): SpecialQosHandling && IsHiddenAction");

        var notificationTyp = GetNotificationType(connectActions, disconnectActions);

        PerformAutoConUpdate(notificationTyp, abcDecision);
        return;
      }

      // While the suspend step-down timer runs and nothing is decided yet, any needed actions are
      // recorded as refused. AreDecidedActions then matches them, and they are skipped again.
      if (abcState.IsPromptTimerOn && !ExistDecidedActions())
      {
        if ((connectActions.Count > 0) || (disconnectActions.Count > 0))
        {
          logger.Log(TraceLevel.Info, "Needed actions after suspending auto to prompt considered refused.");
          SkipActions(connectActions, disconnectActions);
          abcState.StepFurtherDown = true;
        }
      }

      bool actionConfirmed;
      // An empty decision counts as decided and not confirmed, so SkipActions clears any
      // outstanding prompt and the update ends. An answer to that prompt is outdated afterwards.
      var isDecidedAction = AreDecidedActions(connectActions, disconnectActions, out actionConfirmed);

      if (isDecidedAction)
      {
        if (actionConfirmed)
        {
          logger.Log(TraceLevel.Info, "ConnectionUpdate(): AreDecidedActions = true; confirmed = true");
          // Repeats a confirmed decision only for the parts not already done.
          RemoveObsoleteActions(abcDecision);

          if (abcDecision.ToBeEstablished.Count != 0 || abcDecision.ToBeBroken.Count != 0)
          {
            PerformActions(abcDecision.ToBeEstablished, abcDecision.ToBeBroken);
          }
        }
        else
        {
          SkipActions(connectActions, disconnectActions);
        }

        logger.Log(TraceLevel.Info, "ConnectionUpdate(): exit => AreDecidedActions");
        return;
      }

      if (SwitchPrevention())
      {
        return;
      }

      var behaviour = SwitchingBehaviourMode.Manual;
      var promptReason = L2AbcPromptReason.None;

      // SetUpSwitchingBehavior always returns true.
      if (!SetUpSwitchingBehavior(ref behaviour, ref promptReason))
      {
        return;
      }

      if (IsBackGroundConnectNeeded(abcDecision, behaviour))
      {
        return;
      }

      // An identical prompt is already pending, so the user is not asked twice.
      if (ArePromptedActions(connectActions, disconnectActions))
      {
        return;
      }

      var type = GetNotificationType(connectActions, disconnectActions);

      logger.Log(TraceLevel.Verbose, "ConnectionUpdate(): SwitchingBehaviour = " + behaviour);
      switch (behaviour)
      {
        // Auto performs the switch only when DecisionRequest has a subscriber. Otherwise a
        // background thread waits for one and then re-runs the update.
        case SwitchingBehaviourMode.Auto:
          {
            if (DecisionRequest != null)
            {
              PerformAutoConUpdate(type, abcDecision);
            }
            else
            {
              WaitTilDecisionRequestIsSetAsync();
            }

            break;
          }

        // Manual clears the selected connection. No prompt is made when
        // RequestDecisionInManualMode is false, and both branches of AbcState.SetAbcMethod set it
        // to false.
        case SwitchingBehaviourMode.Manual:
          {
            selectedConnection = null;
            OnSelectedConnectionUpdated();

            bool requestDecision = abcState.SwitchingBehaviour.RequestDecisionInManualMode;
            if (!requestDecision)
            {
              return;
            }

            // PostponeActions must run first, because it assigns the new promptedActionId that the
            // request carries.
            PostponeActions(connectActions, disconnectActions);
            TriggerDecisionRequest(type, promptedActionId, SwitchingBehaviourMode.Manual, promptReason, connectActions, disconnectActions, abcDecision.Established);
            break;
          }

        case SwitchingBehaviourMode.Prompt:
          {
            PostponeActions(connectActions, disconnectActions);
            TriggerDecisionRequest(type, promptedActionId, SwitchingBehaviourMode.Prompt, promptReason, connectActions, disconnectActions, abcDecision.Established);
            break;
          }

        default:
          {
            logger.Log(TraceLevel.Error, "ConnectionUpdate(): default: " + behaviour);
            break;
          }
      }

      logger.Log(TraceLevel.Verbose, "ConnectionUpdate(): exit =>");
    }

    /// <summary>
    /// Applies in Auto mode when the first connection to establish needs a connectivity check.
    /// Breaking is dropped and the candidates are connected with reason ByABC, and that reason then
    /// blocks further updates through IsConnectivityCheckOnGoing until reasons are reset. Returns
    /// true when it acted, which ends the update.
    /// </summary>
    private bool IsBackGroundConnectNeeded(AbcDecision decision, SwitchingBehaviourMode behaviour)
    {
      if (behaviour != SwitchingBehaviourMode.Auto)
      {
        logger.Log(TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => NO: SwitchingBehaviourMode != Auto");
        return false;
      }

      var listCon = decision.ToBeEstablished;

      if (listCon == null)
      {
        logger.Log(TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => NO: listCon == null");
        return false;
      }

      if (listCon.Count < 1)
      {
        logger.Log(TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => NO: listCon.Count < 1");
        return false;
      }

      var con = listCon[0];

      if (!IsConnectivityCheckRequired(con))
      {
        logger.Log(TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => NO: Connectivity-Check NOT Required");
        return false;
      }

      if (decision.ToBeBroken != null && decision.ToBeBroken.Count > 0)
      {
        decision.ToBeBroken.Clear();
      }

      SetConnectReason(listCon[0], ConnectReason.ByABC);

      logger.Log(TraceLevel.Verbose, "IsBackGroundConnectNeeded(): return => YES");
      PerformActions(listCon, decision.ToBeBroken);
      return true;
    }

    /// <summary>
    /// Drops actions already done and stays silent while suspended. Otherwise it raises the
    /// notification first and then performs the actions.
    /// </summary>
    private void PerformAutoConUpdate(L2AbcNotificationType type, AbcDecision abcDecision)
    {
      logger.Log(TraceLevel.Verbose, "PerformAutoConUpdate(0): enter;");

      RemoveObsoleteActions(abcDecision);

      if (abcDecision.ToBeEstablished.Count < 1 &&
          abcDecision.ToBeBroken.Count < 1)
      {
        logger.Log(TraceLevel.Error, "PerformAutoConUpdate(1): exit => all obsolete;");
        return;
      }

      // While suspended, Auto switches are neither performed nor recorded as decided.
      if (SuspendMode)
      {
        return;
      }

      TriggerNotification(type, abcDecision.ToBeEstablished, abcDecision.ToBeBroken, abcDecision.Established);

      PerformActions(abcDecision.ToBeEstablished, abcDecision.ToBeBroken);

      logger.Log(TraceLevel.Verbose, "PerformAutoConUpdate(2): exit;");
    }

    /// <summary>
    /// Drops break actions whose connection is no longer Established and connect actions already
    /// Connecting or Established. Matches are collected first because a List cannot change inside
    /// its own foreach. A connection whose Status throws is logged and kept.
    /// </summary>
    private void RemoveObsoleteActions(AbcDecision abcDecision)
    {
      logger.Log(TraceLevel.Verbose, "RemoveObsoleteActions(0): enter;");

      List<IConnection> tmpObsolete = new List<IConnection>();
      foreach (IConnection con in abcDecision.ToBeBroken)
      {
        try
        {
          if (con.Status != ConnectionStatus.Established)
          {
            logger.Log(TraceLevel.Verbose, "RemoveObsoleteActions(1): obsolete => " + con);
            tmpObsolete.Add(con);
          }
        }
        catch (Exception ex)
        {
          logger.Log(TraceLevel.Error, ex, "RemoveObsoleteActions(2)");
        }
      }

      foreach (IConnection con in tmpObsolete)
      {
        abcDecision.ToBeBroken.Remove(con);
      }

      tmpObsolete.Clear();
      foreach (IConnection con in abcDecision.ToBeEstablished)
      {
        try
        {
          if (con.Status == ConnectionStatus.Connecting ||
              con.Status == ConnectionStatus.Established)
          {
            logger.Log(TraceLevel.Verbose, "RemoveObsoleteActions(3): " + " => " + con);
            tmpObsolete.Add(con);
          }
        }
        catch (Exception ex)
        {
          logger.Log(TraceLevel.Error, ex, "RemoveObsoleteActions(4)");
        }
      }

      foreach (IConnection con in tmpObsolete)
      {
        abcDecision.ToBeEstablished.Remove(con);
      }

      logger.Log(TraceLevel.Verbose, "RemoveObsoleteActions(5): exit;");
    }

    /// <summary>
    /// With any LAN connection cached, the decision is valid only for an update triggered by a LAN
    /// arrival, and that case skips the other checks. Otherwise the decision is rejected and ABC
    /// suspended in two cases. One is a first break target connected by the user, or by ABC unless
    /// the device was plugged in before start. The other is a first connect target dropped by user
    /// choice, a missing SIM or a missing network.
    /// </summary>
    private bool IsValidDecision(AbcDecision abcDecision)
    {
      if (lanConnections.Count > 0)
      {
        if ((lanChange & (LanManagerChange.LanConnectionArrival)) != 0)
        {
          logger.Log(TraceLevel.Info, "IsValidDecision(): return => true; lanChange = {0}", lanChange);
          return true;
        }

        logger.Log(TraceLevel.Info, "IsValidDecision(): return => false; lanChange = {0}", lanChange);
        return false;
      }

      IConnection con = null;
      if ((abcDecision.ToBeBroken != null) && abcDecision.ToBeBroken.Count > 0)
      {
        con = abcDecision.ToBeBroken[0];

        if (con != null)
        {
          var reason = con.ConnectReason;
          if ((reason == ConnectReason.ByABC && !wwanManager.DevicePluggedInBeforeMisaliaStart) ||
              reason == ConnectReason.ByUser)
          {
            logger.Log(TraceLevel.Info, "IsValidDecision(): return => false; ConnectReason = {0}; SuspendMode => true", reason);
            SuspendMode = true;
            return false;
          }
        }
      }

      if ((abcDecision.ToBeEstablished != null) && abcDecision.ToBeEstablished.Count > 0)
      {
        con = abcDecision.ToBeEstablished[0];

        if (con != null)
        {
          var reason = con.DisconnectReason;
          if (reason == L0DisconnectReason.UserSelect ||
              reason == L0DisconnectReason.NoSim ||
              reason == L0DisconnectReason.NetworkNotAvailable)
          {
            logger.Log(TraceLevel.Info, "IsValidDecision(): return => false; DisconnectReason = {0}; SuspendMode => true", reason.ToString());
            SuspendMode = true;
            return false;
          }
        }
      }

      logger.Log(TraceLevel.Info, "IsValidDecision(): return => true;");
      return true;
    }

    /// <summary>
    /// Needed only when AbcState requires checks, meaning IPv6 support is on and PreventWhenIpv4 is
    /// not None. The connection's IP version support must also not yet be IPv4IPv6, IPv4Only or
    /// IPv6Only.
    /// </summary>
    private bool IsConnectivityCheckRequired(IConnection con)
    {
      if (!abcState.IsConnectivityCheckRequired)
      {
        logger.Log(TraceLevel.Verbose, "IsConnectivityCheckRequired(): return => no");
        return false;
      }

      if (con.IPVersionSupport == IPVersionSupport.IPv4IPv6 || con.IPVersionSupport == IPVersionSupport.IPv4Only || con.IPVersionSupport == IPVersionSupport.IPv6Only)
      {
        logger.Log(TraceLevel.Verbose, "IsConnectivityCheckRequired(): return => no: detected connectivity = ", con.IPVersionSupport);
        return false;    
      }

      logger.Log(TraceLevel.Verbose, "IsConnectivityCheckRequired(): return => yes");
      return true;
    }

    /// <summary>
    /// Starts from the current mode. Prompt becomes Auto when the best connection is LAN, and Auto
    /// becomes Prompt when ExtraPrompts finds a reason and the best connection is not LAN.
    /// ExtraPrompts always runs, so promptReason is filled in every mode.
    /// </summary>
    private bool SetUpSwitchingBehavior(ref SwitchingBehaviourMode behaviour, ref L2AbcPromptReason promptReason)
    {
      behaviour = SwitchingMode;

      logger.Log(TraceLevel.Verbose, "SetUpSwitchingBehavior(): {0}SwitchingBehaviour = {1}", SuspendMode ? "suspended - " : String.Empty, behaviour);

      if (behaviour == SwitchingBehaviourMode.Prompt && BestConnection is ILanConnection)
      {
        behaviour = SwitchingBehaviourMode.Auto;
        logger.Log(TraceLevel.Verbose, "SetUpSwitchingBehavior(): replacement Prompt => Auto (for LAN)");
      }

      bool promptOverWriteDetected = ExtraPrompts(ref promptReason);

      if (behaviour == SwitchingBehaviourMode.Auto)
      {
        if (promptOverWriteDetected && !(BestConnection is ILanConnection))
        {
          logger.Log(TraceLevel.Verbose, "SetUpSwitchingBehavior(): replacement Auto => ExtraPrompts");
          behaviour = SwitchingBehaviourMode.Prompt;
        }
      }

      return true;
    }

    /// <summary>
    /// Any matching rule blocks the switch for this update. The rules are checked in order: an
    /// IPv4-only best connection with IPv6 on, a roaming or web-session WWAN that is still
    /// Available, a busy session, and a corporate VPN session. Last comes a young default session,
    /// which also starts a timer that re-runs the update later.
    /// </summary>
    private bool SwitchPrevention()
    {
      if (abcState.SwitchingBehaviour == null)
      {
        logger.Log(TraceLevel.Info, "SwitchPrevention(): return => false; SwitchingBehaviour is null");
        return false;
      }
      if (abcState.SwitchingBehaviour.PreventWhenIpv4 == L0PreventMode.Prevent && 
          abcState.IsIPv6SupportEnabled && 
          BestConnection != null && 
          BestConnection.IPVersionSupport == IPVersionSupport.IPv4Only)
      {
        logger.Log(TraceLevel.Info, "SwitchPrevention(): return => true; IPv4");
        return true;
      }

      if (abcState.SwitchingBehaviour.PreventWhenRoaming)
      {
        bool isRoaming = IsRoaming.GetValueOrDefault(false);
        if (isRoaming && IsRoaming.HasValue && BestConnection != null && BestConnection is IWwanConnection && BestConnection.Status == ConnectionStatus.Available)
        {
          logger.Log(TraceLevel.Info, "SwitchPrevention(): return => true; Roaming.");
          return true;
        }
      }

      if (abcState.SwitchingBehaviour.PreventWhenWebSessions && BestConnection != null && BestConnection is IWwanConnection && BestConnection.Status == ConnectionStatus.Available)
      {
        if (((IWwanConnection)BestConnection).IsWebSession.Value)
        {
          logger.Log(TraceLevel.Info, "SwitchPrevention(): return => true; WebSessions.");
          return true;
        }
      }

      if (abcState.SwitchingBehaviour.PreventWhenBusy)
      {
        if (sessionManager.DoesSessionExist(session => session.Activity == SessionActivity.Busy))
        {
          logger.Log(TraceLevel.Info, "SwitchPrevention(): return => true; Busy.");
          return true;
        }
      }

      if (abcState.SwitchingBehaviour.PreventWhenVpn)
      {
        if (sessionManager.DoesSessionExist(session => (session.IsCorporate && session.IsVpnSession) ))
        {
          logger.Log(TraceLevel.Info, "SwitchPrevention(): return => true; VPN.");
          return true;
        }
      }

      if (abcState.SetPreventTimer())
      {
        return true;
      }

      logger.Log(TraceLevel.Info, "SwitchPrevention(): return => false");
      return false;
    }

    /// <summary>
    /// Collects every matching prompt reason as flags, using the same conditions as
    /// SwitchPrevention but with the Prompt settings. Returns true when at least one reason was
    /// found.
    /// </summary>
    private bool ExtraPrompts(ref L2AbcPromptReason reason)
    {
      reason = L2AbcPromptReason.None;

      if (abcState.SwitchingBehaviour == null)
      {
        logger.Log(TraceLevel.Info, "ExtraPrompts(): return => false; SwitchingBehaviour is null");
        return false;
      }

      if (abcState.SwitchingBehaviour.PreventWhenIpv4 == L0PreventMode.Prevent && 
          abcState.IsIPv6SupportEnabled && 
          BestConnection != null && 
          BestConnection.IPVersionSupport == IPVersionSupport.IPv4Only)
      {
        reason |= L2AbcPromptReason.NoIPv6Support;
      }

      if (abcState.SwitchingBehaviour.PromptWhenRoaming)
      {
        bool isRoaming = IsRoaming.GetValueOrDefault(false);
        if (isRoaming && IsRoaming.HasValue && BestConnection != null && BestConnection is IWwanConnection && BestConnection.Status == ConnectionStatus.Available)
        {
          reason |= L2AbcPromptReason.Roaming;
        }
      }

      if (abcState.SwitchingBehaviour.PromptWhenWebSessions && BestConnection != null && BestConnection is IWwanConnection && BestConnection.Status == ConnectionStatus.Available)
      {
        if (((IWwanConnection)BestConnection).IsWebSession.Value)
        {
          reason |= L2AbcPromptReason.Websession;
        }
      }

      if (abcState.SwitchingBehaviour.PromptWhenBusy)
      {
        if (sessionManager.DoesSessionExist(session => session.Activity == SessionActivity.Busy))
        {
          reason |= L2AbcPromptReason.Busy;
        }
      }

      if (abcState.SwitchingBehaviour.PromptWhenVpn)
      {
        if (sessionManager.DoesSessionExist(session => (session.IsCorporate && session.IsVpnSession) ))
        {
          reason |= L2AbcPromptReason.Vpn;
        }
      }

      if (reason == L2AbcPromptReason.None)
      {
        logger.Log(TraceLevel.Info, "ExtraPrompts(): return => false;");
        return false;
      }

      logger.Log(TraceLevel.Info, "ExtraPrompts(): return => true; " + reason.ToString());
      return true;
    }

    /// <summary>
    /// Returns to the no-prompt state, after which any answer to an earlier prompt is outdated.
    /// </summary>
    internal void ClearPromptedAndDecidedActions()
    {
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

    /// <summary>
    /// A decision counts as decided when every action in both lists is already in the decided lists
    /// by reference. Decided connect [W1] matches current connect [W1] with no disconnects and
    /// returns actionsConfirmed, but current connect [W1, W2] does not match. Empty current lists
    /// count as decided and refused.
    /// </summary>
    private bool AreDecidedActions(List<IConnection> connectActions, List<IConnection> disconnectActions, out bool confirmed)
    {
      if (connectActions.Count == 0 && disconnectActions.Count == 0)
      {
        logger.Log(TraceLevel.Verbose, "Empty action lists are considered decided.");
        confirmed = false;
        return true;
      }

      bool decidedActions = false;
      if (AreContainedActions(decidedConnectActions, connectActions) && AreContainedActions(decidedDisconnectActions, disconnectActions))
      {
        decidedActions = true;
      }

      confirmed = false;
      if (decidedActions)
      {
        confirmed = actionsConfirmed;
        logger.Log(TraceLevel.Verbose, "Actions are already " + ((!confirmed) ? "refused." : "confirmed."));
      }
      return decidedActions;
    }

    /// <summary>
    /// The same containment test against the prompted lists; empty lists count as prompted.
    /// </summary>
    private bool ArePromptedActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
    {
      if (connectActions.Count == 0 && disconnectActions.Count == 0)
      {
        logger.Log(TraceLevel.Verbose, "Empty action lists are considered prompted.");
        return true;
      }

      bool prompedchange = AreContainedActions(promptedConnectActions, connectActions) &&
                           AreContainedActions(promptedDisconnectActions, disconnectActions);

      if (prompedchange)
      {
        logger.Log(TraceLevel.Verbose, "Actions are already prompted.");
      }
      return prompedchange;
    }

    /// <summary>
    /// Returns true when every element of currentActions also appears in existingActions by
    /// reference, so an empty currentActions always gives true. known stays true only when no match
    /// was found.
    /// </summary>
    private static bool AreContainedActions(List<IConnection> existingActions, List<IConnection> currentActions)
    {
      foreach (IConnection curr in currentActions)
      {
        bool known = true;

        foreach (IConnection existing in existingActions)
        {
          if (object.ReferenceEquals(curr, existing))
          {
            known = false;
            break;
          }
        }

        if (known)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Clears prompt state and all connection reasons under the manager lock.
    /// </summary>
    internal void ResetConState()
    {
      lock (lockingObject)
      {
        ClearPromptedAndDecidedActions();
        ResetReasons();
      }
    }

    /// <summary>
    /// Refreshes all three snapshots and resets WWAN and WLAN connect and disconnect reasons, which
    /// also ends any ByABC block in IsConnectivityCheckOnGoing. WLAN disconnect reasons are set
    /// through the WLAN manager.
    /// </summary>
    private void ResetReasons()
    {
      logger.Log(TraceLevel.Verbose, "ResetReasons:");

      wwanManager.GetConnections(wwanConnections);
      foreach (var con in wwanConnections)
      {
        con.SetConnectReason(ConnectReason.UnknownCause);
        con.SetDisconnectReason(L0DisconnectReason.None);
      }

      wlanManager.GetConnections(wlanConnections);
      foreach (var con in wlanConnections)
      {
        con.SetConnectReason(ConnectReason.UnknownCause);
        wlanManager.SetDisconnectReason(con, L0DisconnectReason.None);
      }

      lanManager.GetConnections(lanConnections);
    }

    /// <summary>
    /// Reasons are set first because the connect and disconnect calls pass them on. The lists are
    /// copied before ClearPromptedAndDecidedActions because they may be the prompted lists.
    /// Disconnects run before connects; only Established connections are broken and only Available
    /// ones connected.
    /// </summary>
    private bool PerformActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
    {
      logger.Log(TraceLevel.Verbose, "PerformActions(): enter;");

      SetupDisconnectReason(connectActions, disconnectActions);
      SetUpConnectReason(connectActions);

      var decidedConnectActions = new List<IConnection>(connectActions);
      var decidedDisconnectActions = new List<IConnection>(disconnectActions);

      ClearPromptedAndDecidedActions();
      actionsConfirmed = true;

      // The selected connection is published synchronously before any action runs.
      selectedConnection = BestConnection; 
      OnSelectedConnectionUpdated();

      int disconErrCount = 0;

      foreach (var con in decidedDisconnectActions)
      {
        try
        {
          ConnectionStatus status = con.Status;
          if (status == ConnectionStatus.Established)
          {
            logger.Log(TraceLevel.Verbose, "PerformActions(): disconnect of => " + con);
            delegateHandler.SyncInvoke(AbcDisconnect, con, con.DisconnectReason);
          }
        }
        catch (Exception ex)
        {
          logger.Log(TraceLevel.Error, "PerformActions(): error by disconnect => " + ex);
          disconErrCount++;
        }
      }

      int conErrCount = 0;

      foreach (var con in decidedConnectActions)
      {
        try
        {
          ConnectionStatus status = con.Status;
          if (status == ConnectionStatus.Available ||
              status == ConnectionStatus.Available)
          {
            logger.Log(TraceLevel.Verbose, "PerformActions(): connect to => " + con);
            delegateHandler.SyncInvoke(AbcConnect, con, con.ConnectReason);
          }
        }
        catch (Exception ex)
        {
          logger.Log(TraceLevel.Error, "PerformActions(): error by connect => " + ex);
          conErrCount++;
        }
      }

      // Success unless every action threw; with both lists empty, 0 != 0 gives false. Only on
      // success are the copies stored as confirmed decided actions. After a failure the decided
      // lists stay empty.
      bool success = (disconErrCount + conErrCount != decidedDisconnectActions.Count + decidedConnectActions.Count);

      if (success)
      {
        this.decidedConnectActions.AddRange(decidedConnectActions);
        this.decidedDisconnectActions.AddRange(decidedDisconnectActions);
        logger.Log(TraceLevel.Verbose, "PerformActions(): exit => success;");
      }
      else
      {
        logger.Log(TraceLevel.Verbose, "PerformActions(): exit => error;");
      }

      return success;
    }

    /// <summary>
    /// Connections without the ByABC bit get ByABC as their reason, replacing the old value. LAN
    /// connections are untouched because SetConnectReason handles only WLAN and WWAN. Always
    /// returns true.
    /// </summary>
    private bool SetUpConnectReason(List<IConnection> connectNeeded)
    {
      if (connectNeeded.Count < 1)
      {
        return true;
      }

      foreach (var con in connectNeeded)
      {
        if ((con.ConnectReason & ConnectReason.ByABC) == 0)
        {
          SetConnectReason(con, ConnectReason.ByABC);
        }
      }

      return true;
    }

    private void SetConnectReason(IConnection connection, ConnectReason reason)
    {
      var con = connection as IWlanConnection;
      if (con != null)
      {
        con.SetConnectReason(reason);
        return;
      }

      var wwanCon = connection as IWwanConnection;
      if (wwanCon != null)
      {
        wwanCon.SetConnectReason(reason);
      }
    }
    
    /// <summary>
    /// Only the first connection to break gets a reason. A pure disconnect is handled by
    /// SetupDisconnectReason4Disconnect. A switch takes the reason from the first connection to
    /// establish, and UserSelect is used when that still leaves None.
    /// </summary>
    private void SetupDisconnectReason(List<IConnection> connectActions, List<IConnection> disconnectActions)
    {
      if (disconnectActions.Count < 1)
      {
        return;
      }

      if (SetupDisconnectReason4Disconnect(connectActions, disconnectActions))
      {
        return;
      }

      SetupDisconnectReason4Switch(connectActions, disconnectActions);

      if (disconnectActions[0].DisconnectReason == L0DisconnectReason.None)
      {
        SetDisconnectReason(disconnectActions[0], L0DisconnectReason.UserSelect);
      }
    }

    private void SetDisconnectReason(IConnection connection, L0DisconnectReason reason)
    {
      var con = connection as IWlanConnection;
      if (con != null)
      {
        wlanManager.SetDisconnectReason(con, reason);
        return;
      }

      var wwanCon = connection as IWwanConnection;
      if (wwanCon != null)
      {
        wwanCon.SetDisconnectReason(reason);
      }
    }
    
    /// <summary>
    /// Returns false only when there are connect actions, which hands over to the switch case. For
    /// a pure disconnect with any LAN cached, the reason is LanMode. A WWAN broken while a WLAN is
    /// Established gets WlanPreferedMode or WlanOtherMode from that WLAN's preferred flag. A WLAN
    /// broken while WWANs are cached and a cached WLAN is Established gets MobileBroadbandMode.
    /// Otherwise the reason stays unchanged.
    /// </summary>
    private bool SetupDisconnectReason4Disconnect(List<IConnection> connectActions, List<IConnection> disconnectActions)
    {
      if (connectActions.Count > 0)
      {
        return false;
      }

      if (lanConnections.Count > 0)
      {
        SetDisconnectReason(disconnectActions[0], L0DisconnectReason.LanMode);
        return true;
      }

      bool? preferred = null;
      if (wlanConnections.Count > 0 && disconnectActions[0] is IWwanConnection)
      {
        foreach (var con in wlanConnections)
        {
          if (con.Status == ConnectionStatus.Established)
          {
            preferred = con.Preferred;
            L0DisconnectReason reason;

            if (preferred.HasValue && preferred.Value)
            {
              reason = L0DisconnectReason.WlanPreferedMode;
            }
            else
            {
              reason = L0DisconnectReason.WlanOtherMode;
            }

            SetDisconnectReason(disconnectActions[0], reason);
            
            return true;
          }
        }
      }

      if (wwanConnections.Count > 0 && disconnectActions[0] is IWlanConnection)
      {
        foreach (var con in wlanConnections)
        {
          if (con.Status == ConnectionStatus.Established)
          {
            SetDisconnectReason(disconnectActions[0], L0DisconnectReason.MobileBroadbandMode);
            
            return true;
          }
        }
      }

      return true;
    }
    
    /// <summary>
    /// The reason follows the type of the first connection to establish; a LAN target leaves it
    /// unchanged.
    /// </summary>
    private void SetupDisconnectReason4Switch(List<IConnection> connectActions, List<IConnection> disconnectActions)
    {
      var connection = connectActions[0];
      var wlanCon = connection as IWlanConnection;
      if (wlanCon != null)
      {
        bool? preferred = wlanCon.Preferred;
        L0DisconnectReason reason;

        if (preferred.HasValue && preferred.Value)
        {
          reason = L0DisconnectReason.WlanPreferedMode;
        }
        else
        {
          reason = L0DisconnectReason.WlanOtherMode;
        }

        SetDisconnectReason(disconnectActions[0], reason);
        return;
      }

      var wwanCon = connection as IWwanConnection;
      if (wwanCon != null)
      {
        SetDisconnectReason(disconnectActions[0], L0DisconnectReason.MobileBroadbandMode);
      }
    }

    /// <summary>
    /// When the skipped actions start with an Established WISPr WLAN, that WLAN is disconnected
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

      var wlanCon = connectActions[0] as IWlanConnection;
      if (wlanCon == null)
      {
        return;
      }

      if (wlanCon.IsWisprConnection() && wlanCon.Status == ConnectionStatus.Established)
      {
        logger.Log(TraceLevel.Info, "SetUpRoutedConnections4Skip(1): disconnect; {0}", wlanCon);
        delegateHandler.SyncInvoke(AbcDisconnect, wlanCon, L0DisconnectReason.None);
      }
    }

    /// <summary>
    /// Records the actions as decided but refused, so the same decision is skipped next time
    /// without a prompt.
    /// </summary>
    private void SkipActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
    {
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
    /// Stores the actions to prompt under a new id; with the counter at 0, promptedActionId becomes
    /// 0 and the counter is left at 1.
    /// </summary>
    private void PostponeActions(List<IConnection> connectActions, List<IConnection> disconnectActions)
    {
      ClearPromptedAndDecidedActions();

      promptedActionId = actionIdCounter++;

      promptedConnectActions.Clear();
      promptedConnectActions.AddRange(connectActions);

      promptedDisconnectActions.Clear();
      promptedDisconnectActions.AddRange(disconnectActions);
    }

    /// <summary>
    /// Special QoS handling always reports SwitchSeamless; otherwise the type follows which lists
    /// are non-empty.
    /// </summary>
    private L2AbcNotificationType GetNotificationType(List<IConnection> connectActions, List<IConnection> disconnectActions)
    {
      if (SpecialQosHandling)
      {
        logger.Log(TraceLevel.Info, "*ABC GetNotificationType() => AbcNotificationType.SwitchSeamless");
        return L2AbcNotificationType.SwitchSeamless;
      }

      if (connectActions.Count > 0)
      {
          if (disconnectActions.Count > 0)
          {
              return L2AbcNotificationType.EstablishBreak;
          }

            return L2AbcNotificationType.Establish;
      }

      if (disconnectActions.Count > 0)
      {
        return L2AbcNotificationType.Break;
      }

      return L2AbcNotificationType.None;
    }

    /// <summary>
    /// Only the first connection of each list goes into the notification, which is raised
    /// asynchronously.
    /// </summary>
    private void TriggerNotification(L2AbcNotificationType type, List<IConnection> beingEstablished, List<IConnection> beingBroken, List<IConnection> established)
    {
      var notificationData = new AbcNotificationInfo(type, GetFirst(beingEstablished), GetFirst(beingBroken));

      delegateHandler.AsyncInvoke(Notification, notificationData);
    }

    /// <summary>
    /// Without a subscriber the prompt is not lost: PostponeActions already stored it, and the
    /// waiting thread later clears it and re-runs the update.
    /// </summary>
    private void TriggerDecisionRequest(L2AbcNotificationType type, int id, SwitchingBehaviourMode mode, L2AbcPromptReason reason, List<IConnection> toBeEstablished, List<IConnection> toBeBroken, List<IConnection> established)
    {
      if (DecisionRequest == null)
      {
        logger.Log(TraceLevel.Info, "TriggerDecisionRequest(): return => DecisionRequest = null");
        WaitTilDecisionRequestIsSetAsync();
        return;
      }
      var decisionRequestData = new AbcDecisionRequestInfo(type, id, mode, reason, GetFirst(toBeEstablished), GetFirst(toBeBroken), GetFirst(established));
      logger.Log(TraceLevel.Info, "TriggerDecisionRequest(): return => call DecisionRequest: " + decisionRequestData.ToString());
      delegateHandler.AsyncInvoke(DecisionRequest, decisionRequestData);
    }

    private void WaitTilDecisionRequestIsSetAsync()
    {
      new System.Threading.Thread(WaitTilDecisionRequestIsSet)
      {
        IsBackground = true,
        Name = "WTDRIS"
      }.Start();
    }

    /// <summary>
    /// Polls every 2000 ms up to 30 times, about one minute. Once a subscriber exists, it clears
    /// pending actions so the same decision is not treated as already prompted. It then queues a
    /// new update, which prompts with a fresh id.
    /// </summary>
    private void WaitTilDecisionRequestIsSet()
    {
      int count = 0;
      while (DecisionRequest == null && count < 30)
      {
        count++;
        System.Threading.Thread.Sleep(2000);
      }

      if (DecisionRequest == null)
      {
        logger.Log(TraceLevel.Warning, "WaitTilDecisionRequestIsSet(): return => DecisionRequest = null");
        return;
      }

      logger.Log(TraceLevel.Info, "WaitTilDecisionRequestIsSet(): return => call PerformUpdateAsync()");

      ClearPromptedAndDecidedActions();
      PerformUpdateAsync();
    }

    private IConnection GetFirst(List<IConnection> list)
    {
      if ((list != null) && (list.Count > 0))
      {
        return list[0];
      }

      return null;
    }

    /// <summary>
    /// The event carries no arguments, so abcMethod is not passed on.
    /// </summary>
    internal void OnAbcMethodSet(AbcMethodType abcMethod)
    {
      delegateHandler.AsyncInvoke(AbcMethodSet);
    }

    internal void OnSuspendModeChanged(SwitchingBehaviourMode? suspendedMode, SwitchingBehaviourMode currentMode)
    {
      delegateHandler.AsyncInvoke(SuspendModeChanged);
    }

    internal void OnSwitchingModeChanged(SwitchingBehaviourMode currentMode)
    {
      delegateHandler.AsyncInvoke(SwitchingModeChanged, currentMode);
    }

    /// <summary>
    /// Synchronous, unlike the other notifications.
    /// </summary>
    private void OnSelectedConnectionUpdated()
    {
      this.delegateHandler.SyncInvoke(SelectedConnectionUpdated, selectedConnection);
    }

    /// <summary>
    /// With special mode change enabled, leaving Manual while not suspended switches the LAN and
    /// WLAN modules on, and choosing Manual switches them off. Each SwitchingMode assignment also
    /// resets prompt state and reasons. The final assignment stores the mode, and an update is
    /// queued.
    /// </summary>
    internal void ChangeAbcBehaviour(SwitchingBehaviourMode mode, bool hasServiceOfWebSessions)
    {
      if (HasSpecialModeChange)
      {
        if (!SuspendMode && (SwitchingMode == SwitchingBehaviourMode.Manual))
        {
          SwitchingMode = mode;
          EnableControlsAsFromSpecialModeChange(true, hasServiceOfWebSessions);
        }

        if (mode == SwitchingBehaviourMode.Manual)
        {
          SwitchingMode = mode;
          EnableControlsAsFromSpecialModeChange(false, hasServiceOfWebSessions);
        }
      }

      SwitchingMode = mode;

      PerformUpdateAsync();
    }

    /// <summary>
    /// National modules: LAN and WLAN follow toOn, while WWAN and WebSessions are always enabled.
    /// Roaming modules: LAN and WLAN follow toOn and WebSessions are enabled. Roaming WWAN follows
    /// toOn only when web-session service exists and is enabled otherwise.
    /// </summary>
    private void EnableControlsAsFromSpecialModeChange(bool toOn, bool hasServiceOfWebSessions)
    {
      logger.Log(TraceLevel.Info, "SpecialModeChange: toOn=" + toOn);

      var module = MisaliaSettings.ServiceModules(false);

      foreach (var svcModule in module)
      {
        if (svcModule.ModuleType == RankModuleType.LAN ||
            svcModule.ModuleType == RankModuleType.OtherWLAN ||
            svcModule.ModuleType == RankModuleType.PreferredWLAN ||
            svcModule.ModuleType == RankModuleType.LAN)
        {
          svcModule.Enabled = toOn;
        }

        if (svcModule.ModuleType == RankModuleType.WWAN ||
            svcModule.ModuleType == RankModuleType.WebSessions)
        {
          svcModule.Enabled = true;
        }
      }

      module = MisaliaSettings.ServiceModules(true);

      foreach (var svcModule in module)
      {
        if (svcModule.ModuleType == RankModuleType.LAN ||
            svcModule.ModuleType == RankModuleType.OtherWLAN ||
            svcModule.ModuleType == RankModuleType.PreferredWLAN ||
            svcModule.ModuleType == RankModuleType.LAN)
        {
          svcModule.Enabled = toOn;
        }

        if (svcModule.ModuleType == RankModuleType.WebSessions)
        {
          svcModule.Enabled = true;
        }

        if (hasServiceOfWebSessions)
        {
          if (svcModule.ModuleType == RankModuleType.WWAN)
          {
            svcModule.Enabled = toOn;
          }
        }
        else
        {
          if (svcModule.ModuleType == RankModuleType.WWAN)
          {
            svcModule.Enabled = true;
          }
        }
      }
    }
  }
}
