/*
 * Data and state types behind the ABC manager. AbcDecision is the rule engine's result,
 * AbcBearerSetting and AbcConnectionPriority carry per-bearer rank and enable flags, and the two
 * info classes are the payloads of the Notification and DecisionRequest events. AbcState holds the
 * active flag, the switching behaviour settings, the suspend state and two timers. It reads
 * roaming, the default session and the IPv6 setting back from AlwaysBestConnected and raises that
 * class's events through its On methods. Suspending saves the current mode, changes mode according
 * to the suspend method and starts a step-down timer whose expiry clears prompt state and re-runs
 * the update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

using System.ServiceProcess;
using System.Threading;

using Microsoft.Win32;

using Galrotro.Common;
using Galrotro.DataAccessor;              // for OpcoSettings, MisaliaSettings
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;                 // for logger
using Galrotro.Core.Interfaces;
using Galrotro.Platform;
using Galrotro.Data;
using Galrotro.Core.Contracts;


using Galrotro.Core.Internals.ServiceManager;
using ILanConnection = Galrotro.Core.Interfaces.ILanConnection;
using IWlanConnection = Galrotro.Core.Interfaces.IWlanConnection;
using AbcMethodType = Galrotro.Core.Interfaces.AbcMethodType;
using IConnection = Galrotro.Core.Interfaces.IConnection;
//Always Best Connected (ABC) Lib

namespace Galrotro.Core.Internals.ServiceManager
{
    /// <summary>
    /// Logical parts of the ABC
    /// </summary>
    internal class AbcDecision
    {
        /// <summary>
        /// Created once and only cleared by Reset, so references taken from the properties, such as
        /// connectActions in ConnectionUpdate, see later removals.
        /// </summary>
        private readonly List<IConnection> toBeEstablished;
        private readonly List<IConnection> toBeBroken;
        private readonly List<IConnection> established;

        internal List<IConnection> ToBeEstablished
        {
            get { return toBeEstablished; }
        }
        internal List<IConnection> ToBeBroken
        {
            get { return toBeBroken; }
        }
        internal List<IConnection> Established
        {
            get { return established; }
        }
        internal bool IsSpecialHandling { get; set; }
        internal bool IsHiddenAction { get; set; }

        /// <summary>
        /// The Established list is not part of this test.
        /// </summary>
        internal bool IsEmpty
        {
            get { return toBeEstablished.Count < 1 && toBeBroken.Count < 1; }
        }

        /// <summary>
        /// Returns true only when the first connection to open is a WLAN disconnected outside Misalia,
        /// or the first one to close is a WLAN connected outside Misalia. Only element 0 of each list
        /// is checked.
        /// </summary>
        internal bool SuspendModeUpdateRequired()
        {
            // An empty decision never requires a suspend.
            if (IsEmpty)
            {
                logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => no: decision is empty");
                return false;
            }

            if (ToBeEstablished.Count > 0 && ToBeEstablished[0] is IWlanConnection
                && ((IWlanConnection)ToBeEstablished[0]).IsDisconnectedOutsideMisalia())
            {
                logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => yes: on connect");
                return true;
            }

            if (ToBeBroken.Count > 0 && ToBeBroken[0] is IWlanConnection
                && ((IWlanConnection)ToBeBroken[0]).IsConnectedOutsideMisalia())
            {
                logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => yes: on disconnect");
                return true;
            }

            if (IsSpecialHandling)
            {
                logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => no: IsSpecialHandling");
                return false;
            }

            logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => no");
            return false;
        }

        internal AbcDecision()
        {
            toBeEstablished = new List<IConnection>();
            toBeBroken = new List<IConnection>();
            established = new List<IConnection>();
            IsSpecialHandling = false;
            IsHiddenAction = false;
        }
        /// <summary>
        /// Called at the start of every rule-engine attempt, so a retried run starts with empty
        /// lists and cleared flags.
        /// </summary>
        internal void Reset()
        {
            ToBeEstablished.Clear();
            ToBeBroken.Clear();
            Established.Clear();
            IsSpecialHandling = false;
            IsHiddenAction = false;
        }
        /// <summary>
        /// Renders each connection as its type name and name; an empty list is shown as a dash.
        /// </summary>
        private string GetText(List<IConnection> list)
        {
            string s = string.Empty;
            foreach (IConnection conn in list)
            {
                s += " " + conn.GetType().Name + "(" + conn.Name + ");";
            }
            if (string.IsNullOrEmpty(s))
            {
                s = " - ";
            }
            return s;
        }

        /// <summary>
        /// Shared by all decisions, which log only from SuspendModeUpdateRequired.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Managers, "*ABC Dcn*");

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(240);
            sb.Append("AbcDecision =>");
            sb.AppendFormat(" ToBeEstablished: {0}", GetText(ToBeEstablished));
            sb.AppendFormat(" ToBeBroken: {0}", GetText(ToBeBroken));
            sb.AppendFormat(" Established: {0}", GetText(Established));
            sb.AppendFormat(" IsSpecialHandling: {0};", IsSpecialHandling.ToString());
            sb.AppendFormat(" IsHiddenAction: {0};", IsHiddenAction.ToString());
            return sb.ToString();
        }
    }

    /// <summary>
    /// Logical parts of the ABC
    /// </summary>
    internal struct AbcBearerSetting
    {
        /// <summary>
        /// Bearer kind, rank and enabled flag for one service module. The struct is copied by
        /// value, so list elements must be written back after a change.
        /// </summary>
        public AbcBearerType type;
        public int priority;
        public bool isEnabled;
        /// <summary>
        /// Priority starts at -1 until GetAbcBearerSettings assigns the module index.
        /// </summary>
        public AbcBearerSetting(AbcBearerType type, bool isEnabled)
        {
            this.type = type;
            this.isEnabled = isEnabled;
            this.priority = -1;
        }

        public override string ToString()
        {
            return string.Format("AbcBearerSetting => type: {0,-13}; priority: {1} isEnabled: {2,-5}",
                type, priority.ToString(), isEnabled.ToString());
        }

    }

    /// <summary>
    /// Logical parts of the ABC
    /// </summary>
    internal class AbcConnectionPriority
    {
        /// <summary>
        /// The connection being ranked; null in the per-bearer templates built from settings.
        /// </summary>
        internal IConnection connection;
        /// <summary>
        /// Rank taken from the module index, where lower is preferred. The sentinel value marks
        /// bearer types missing from the settings.
        /// </summary>
        internal int priority;
        internal bool isEnabled;
        private bool connectEnabled;
        /// <summary>
        /// When true, a connected connection is a candidate to be broken; when false it is kept.
        /// </summary>
        internal bool disconnectEnabled;

        /// <summary>
        /// Copies every field, so the rule engine can change the connection and the connect flag on
        /// the copy without touching the bearer template.
        /// </summary>
        internal AbcConnectionPriority(AbcConnectionPriority inObj)
        {
            connection = inObj.connection;
            priority = inObj.priority;
            isEnabled = inObj.isEnabled;
            connectEnabled = inObj.ConnectEnabled;
            disconnectEnabled = inObj.disconnectEnabled;
        }

        /// <summary>
        /// isEnabled is always true here; only the connect and disconnect flags come from the
        /// caller.
        /// </summary>
        internal AbcConnectionPriority(IConnection connection, int priority, bool connectEnabled, bool disconnectEnabled)
        {
            this.connection = connection;
            this.priority = priority;
            this.isEnabled = true;
            this.connectEnabled = connectEnabled;
            this.disconnectEnabled = disconnectEnabled;
        }

        /// <summary>
        /// Derives both connect and disconnect permission from the setting's enabled flag.
        /// </summary>
        internal AbcConnectionPriority(AbcBearerSetting bearerSetting)
        {
            connection = null;
            priority = bearerSetting.priority;
            isEnabled = bearerSetting.isEnabled;
            if (isEnabled)
            {
                connectEnabled = true;
                disconnectEnabled = true;
            }
            else
            {
                connectEnabled = false;
                disconnectEnabled = false;
            }
        }

        /// <summary>
        /// Writable so that SetUp4Wispr can withdraw connect permission for one connection.
        /// </summary>
        internal bool ConnectEnabled
        {
            get { return connectEnabled; }
            set { connectEnabled = value; }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(240);
            sb.Append("AbcConnectionPriority =>");
            if (connection != null)
            {
                sb.AppendFormat(" connection: {0,-23};", connection.Name);
                sb.AppendFormat("({0,-11});", connection.Status);
            }
            else
            {
                sb.AppendFormat(" connection: {0,-13};", "null");
            }
            sb.AppendFormat(" priority: {0}", priority.ToString());
            sb.AppendFormat(" isEnabled: {0,-5}", isEnabled.ToString());
            sb.AppendFormat(" connectEnabled: {0,-5}", connectEnabled.ToString());
            sb.AppendFormat(" disconnectEnabled: {0,-5}", disconnectEnabled.ToString());
            return sb.ToString();
        }

    }

    /// <summary>
    /// Payload of DecisionRequest. It carries the prompt id that the answer passes back to
    /// DecideAboutOldAction, the mode and prompt reason, and only the first connection of each
    /// list.
    /// </summary>
    internal class AbcDecisionRequestInfo : IL2AbcDecisionRequestInfo
    {
        /// <summary>
        /// Specify what type of action was generated.
        /// </summary>
        public L2AbcNotificationType Type { get; private set; }

        /// <summary>
        /// Id of the action is be generated in uncertain action = AlwaysAsk.
        /// </summary>
        public int Id { get; private set; }
        ///<summary>
        ///auto;prompt:===自动选网的方式;
        ///</summary>
        public SwitchingBehaviourMode Mode { get; private set; }
        ///<summary>
        ///===为何提示;
        ///</summary>
        public L2AbcPromptReason Reason { get; private set; }
        /// <summary>
        /// Null when the matching list was empty.
        /// </summary>
        public IL2Connection FirstToBeEstablished { get; private set; }
        public IL2Connection FirstToBeBroken { get; private set; }
        public IL2Connection FirstEstablished { get; private set; }

        internal AbcDecisionRequestInfo(L2AbcNotificationType type, int id, SwitchingBehaviourMode mode, L2AbcPromptReason reason,
            IL2Connection firstToBeEstablished, IL2Connection firstToBeBroken, IL2Connection firstEstablished)
        {
            this.Type = type;
            this.Id = id;
            this.Mode = mode;
            this.Reason = reason;
            this.FirstToBeEstablished = firstToBeEstablished;
            this.FirstToBeBroken = firstToBeBroken;
            this.FirstEstablished = firstEstablished;
        }
        /// <summary>
        /// Any exception while formatting is turned into text instead of leaving this method.
        /// </summary>
        public override string ToString()
        {
            try
            {
                StringBuilder sb = new StringBuilder(160);
                sb.Append(@"ActionDecisionRequestEventArgs: ");

                sb.Append(@"Type=").Append(this.Type.ToString())
                    .Append(@";Id=").Append(this.Id.ToString())
                    .Append(@";Mode=").Append(this.Mode.ToString())
                    .Append(@";;Reason=").Append(this.Reason.ToString())
                    .Append(@";");

                sb.Append(" ToBeEstablished:");
                if (this.FirstToBeEstablished != null)
                {
                    sb.Append(@"  ").Append(this.FirstToBeEstablished.Name);
                }
                sb.Append(" ToBeBroken:");
                if (this.FirstToBeBroken != null)
                {
                    sb.Append(@"  ").Append(this.FirstToBeBroken.Name);
                }
                sb.Append(" Established:");
                if (this.FirstEstablished != null)
                {
                    sb.Append(@"  ").Append(this.FirstEstablished.Name);
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                return @"ActionDecisionRequestEventArgs: " + ex.ToString();
            }
        }
    }

    /// <summary>
    /// Payload of Notification for an automatic switch: the type plus the first connections being
    /// established and broken.
    /// </summary>
    internal class AbcNotificationInfo : IL2AbcNotificationInfo
    {
        /// <summary>
        /// Specify what type of action was generated.
        /// </summary>
        public L2AbcNotificationType Type { get; private set; }

        public IL2Connection FirstBeingEstablished { get; private set; }
        public IL2Connection FirstBeingBroken { get; private set; }

        internal AbcNotificationInfo(L2AbcNotificationType type, IL2Connection firstBeingEstablished, IL2Connection firstBeingBroken)
        {
            this.Type = type;
            this.FirstBeingEstablished = firstBeingEstablished;
            this.FirstBeingBroken = firstBeingBroken;
        }

        public override string ToString()
        {
            try
            {
                StringBuilder sb = new StringBuilder(160);
                sb.Append(@"ActionNotificationEventArgs: Type=").Append(this.Type.ToString());
                sb.Append(@"; BeingEstablished:");

                if (this.FirstBeingEstablished != null)
                {
                    sb.Append(@"  ").Append(this.FirstBeingEstablished.Name);
                }
                sb.Append(" BeingBroken:");
                if (this.FirstBeingBroken != null)
                {
                    sb.Append(@"  ").Append(this.FirstBeingBroken.Name);
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                // Only the exception message is kept here, unlike AbcDecisionRequestInfo, which
                // keeps the full text.
                return @"ActionNotificationEventArgs: " + ex.Message.ToString();
            }
        }
    }

    /// <summary>
    /// Some internal states of the WAB
    /// </summary>
    internal class AbcState
    {
        private readonly Logger logger;
        /// <summary>
        /// Own lock for timer disposal and the after-prevent callback, separate from the manager's
        /// lockingObject.
        /// </summary>
        private readonly object lockingObject;
        ///<summary>
        ///改变默认的WAB模式;
        ///</summary>
        private SwitchingBehaviourMode? suspendSwitchingMode;
        ///<summary>
        ///单次WAB模式的计时器;
        ///</summary>
        private Timer forcePromptTimer;
        ///<summary>
        ///重连的计时器;
        ///</summary>
        private Timer connectionUpdateAfterPreventTimer;
        ///<summary>
        ///占位作用;
        ///</summary>
        private Timer timerState;

        ///<summary>
        ///WAB 对象;
        ///</summary>
        private AlwaysBestConnected abcManager;
        /// <summary>
        /// ctor skeleton;
        /// </summary>
        internal AbcState(AlwaysBestConnected abcMgr)
        {
            // IsActive starts as null. SetSuspend and the SwitchingMode setter refuse only when it
            // is explicitly false, so they work before the first activation.
            IsActive = null;
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Managers, "*ABC Sta*");
            this.lockingObject = new object();
            this.abcManager = abcMgr;
            this.StepFurtherDown = false;
            this.forcePromptTimer = null;
            this.connectionUpdateAfterPreventTimer = null;
            this.timerState = null;
            this.suspendSwitchingMode = null;
            logger.Log(TraceLevel.Info, "AbcState created");
        }
        internal bool? IsActive
        {
            get;
            private set;
        }
        /// <summary>
        /// Null until SetAbcMethod runs. With ABC off it is a fresh object with all prevent and
        /// prompt rules off.
        /// </summary>
        internal OPCO.SwitchingBehaviourDef SwitchingBehaviour
        {
            get;
            private set;
        }
        /// <summary>
        /// Set by ConnectionUpdate when needed actions are refused while the suspend timer runs.
        /// </summary>
        internal bool StepFurtherDown
        {
            get;
            set;
        }

        /// <summary>
        /// Read through the manager, so LinkToObjects must have supplied ipConnection.
        /// </summary>
        internal bool IsIPv6SupportEnabled
        {
            get
            {
                return abcManager.ipConnection.AbcIp6Enabled;
            }
        }
        /// <summary>
        /// True only when IPv6 support is on and PreventWhenIpv4 is not None; SwitchingBehaviour
        /// must already be set.
        /// </summary>
        internal bool IsConnectivityCheckRequired
        {
            get
            {
                if (!IsIPv6SupportEnabled)
                {
                    logger.Log(TraceLevel.Verbose, "IsConnectivityCheckRequiredreturn => no: IPv6 support nor enabled");
                    return false;
                }
                if (SwitchingBehaviour.PreventWhenIpv4 == L0PreventMode.None)
                {
                    logger.Log(TraceLevel.Verbose, "IsConnectivityCheckRequiredreturn => no: PreventWhenIpv4 = false");
                    return false;
                }
                logger.Log(TraceLevel.Verbose, "IsConnectivityCheckRequiredreturn => yes: PreventWhenIpv4 = {0}", SwitchingBehaviour.PreventWhenIpv4);
                return true;
            }
        }
        /// <summary>
        /// 从配置文件获取;
        /// </summary>
        internal bool HasFeatureAbc
        {
            get
            {
                return OpcoSettings.Profile.Features.ABC;
            }
        }
        /// <summary>
        /// Only two values result: Off without the feature, AlwaysBestConnected with it.
        /// </summary>
        internal AbcMethodType AbcMethod
        {
            get
            {
                if (!HasFeatureAbc)
                {
                    return AbcMethodType.Off;
                }
                return AbcMethodType.AlwaysBestConnected;
            }
        }
        /// <summary>
        /// Falls back to the profile's mode until SetAbcMethod has set SwitchingBehaviour.
        /// </summary>
        internal SwitchingBehaviourMode SwitchingMode
        {
            get
            {
                if (SwitchingBehaviour == null)
                {
                    return MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode;
                }
                return SwitchingBehaviour.SwitchingMode;
            }
            // Ignored while explicitly inactive, while ABC is off, before SwitchingBehaviour
            // exists, or when the value is unchanged. Otherwise it stores the mode and raises
            // SwitchingModeChanged through the manager.
            set
            {
                if (IsActive == false)
                {
                    return;
                }

                if ((AbcMethod == AbcMethodType.Off) || (SwitchingBehaviour == null))
                    return;

                if (SwitchingBehaviour.SwitchingMode == value)
                {
                    logger.Log(TraceLevel.Info, "SwitchingMode.set(): return => not changed: " + value);
                    return;
                }
                logger.Log(TraceLevel.Info, "SwitchingMode.set(): return => changed: " + SwitchingBehaviour.SwitchingMode + " -> " + value);
                SwitchingBehaviour.SwitchingMode = value;
                abcManager.OnSwitchingModeChanged(SwitchingBehaviour.SwitchingMode);
            }
        }
        /// <summary>
        /// While suspended, returns the mode saved at suspension. Otherwise it returns the
        /// operator's fixed on-button mode, or the remembered one when RememberOnButtonMode is set.
        /// In both cases AlwaysAsk is reported as Automatic.
        /// </summary>
        internal SwitchingBehaviourMode OnButtonSwitchingMode
        {
            get
            {
                if (SuspendMode)
                {
                    if (suspendSwitchingMode.Value == SwitchingBehaviourMode.AlwaysAsk)
                        return SwitchingBehaviourMode.Automatic;
                    return suspendSwitchingMode.Value;
                }

                SwitchingBehaviourMode tmp = SwitchingBehaviourMode.Automatic;
                if (!OpcoSettings.Profile.AlwaysBestConnected.SwitchingBehaviour.RememberOnButtonMode)
                {
                    tmp = OpcoSettings.Profile.AlwaysBestConnected.SwitchingBehaviour.OnButtonSwitchingMode;
                }
                else if (SwitchingBehaviour == null)
                {
                    tmp = MisaliaSettings.Profile.SwitchingBehaviour.OnButtonSwitchingMode;
                }
                else
                {
                    tmp = SwitchingBehaviour.OnButtonSwitchingMode;
                }

                if (tmp == SwitchingBehaviourMode.AlwaysAsk)
                    return SwitchingBehaviourMode.Automatic;
                return tmp;
            }
            private set
            {
                SwitchingBehaviour.OnButtonSwitchingMode = value;
            }
        }

        /// <summary>
        /// ABC counts as suspended exactly when a pre-suspend mode is stored.
        /// </summary>
        internal bool SuspendMode
        {
            get
            {
                return suspendSwitchingMode != null;
            }
            set
            {
                SetSuspend(value);
            }
        }
        /// <summary>
        /// Suspending stores the current mode, and a second suspend keeps the first stored mode:
        /// suspended from Automatic, a later suspend while in AlwaysAsk is ignored. Clearing
        /// suspend drops the stored mode and the timer but does not restore the mode; SetIsActive
        /// does that on reactivation.
        /// </summary>
        internal void SetSuspend(bool suspended)
        {
            if (IsActive == false)
            {
                return;
            }
            SwitchingBehaviourMode? newSSM = suspended ? this.SwitchingMode : null;

            if (suspendSwitchingMode == newSSM)
            {
                logger.Log(TraceLevel.Info, "SetSuspend(): return => not changed: " + ToLogStr(suspendSwitchingMode));
                return;
            }

            if ((newSSM != null) && (suspendSwitchingMode != null))
            {
                logger.Log(TraceLevel.Info, "SetSuspend(): return => ABC already suspended: " + ToLogStr(suspendSwitchingMode));
                return;
            }
            logger.Log(TraceLevel.Info, "SetSuspend(): return => changed: " + ToLogStr(suspendSwitchingMode) + " -> " + ToLogStr(newSSM));
            SetUp4Suspend(newSSM);
        }
        /// <summary>
        /// Stops any running step-down timer first. On suspend, the Automatic suspend method moves
        /// Manual to Automatic and any other mode to AlwaysAsk, while other methods always use
        /// AlwaysAsk. A one-shot timer of StepDownPeriod seconds then starts, so 30 gives 30000 ms,
        /// and SuspendModeChanged is raised.
        /// </summary>
        private void SetUp4Suspend(SwitchingBehaviourMode? ssmNew)
        {
            suspendSwitchingMode = ssmNew;
            ResetPromptTimer();

            if (ssmNew == null)
            {
                logger.Log(TraceLevel.Info, "SetUp4Suspend(): return => PromptTimer not needed");
                return;
            }
            if (SwitchingBehaviour.SuspendMethod == L0AbcSuspendMethod.Automatic)
            {
                if (SwitchingMode == SwitchingBehaviourMode.Manual)
                {
                    SwitchingMode = SwitchingBehaviourMode.Automatic;
                }
                else
                {
                    SwitchingMode = SwitchingBehaviourMode.AlwaysAsk;
                }
            }
            else
            {
                SwitchingMode = SwitchingBehaviourMode.AlwaysAsk;
            }
            forcePromptTimer = new Timer(ForcePromptOnTimer);
            forcePromptTimer.Change(1000 * SwitchingBehaviour.StepDownPeriod, 0);
            abcManager.OnSuspendModeChanged(suspendSwitchingMode, SwitchingMode);
            logger.Log(TraceLevel.Info, "SetUp4Suspend(): return => PromptTimer for suspend activated");
        }
        /// <summary>
        /// Gives False for no mode, or True with the mode in parentheses.
        /// </summary>
        private string ToLogStr(SwitchingBehaviourMode? sbm)
        {
            if (sbm == null)
                return (sbm != null).ToString();
            return (sbm != null) + "(" + sbm + ")";
        }

        /// <summary>
        /// True from suspension until the step-down timer fires or suspend is cleared.
        /// </summary>
        internal bool IsPromptTimerOn
        {
            get
            {
                return forcePromptTimer != null;
            }
        }
        /// <summary>
        /// Set by DecideAboutOldAction when the answer asks to suspend.
        /// </summary>
        internal bool SuppressClearActions
        {
            get;
            set;
        }
        /// <summary>
        /// Returns false when the state is unchanged. Activating with a stored suspend mode
        /// restores Manual or Automatic as stored, maps anything else to AlwaysAsk, and then clears
        /// suspend. The log lines dereference SwitchingBehaviour, so SetAbcMethod must have run
        /// before.
        /// </summary>
        internal bool SetIsActive(bool active)
        {
            string t = "SetIsActive(" + active.ToString() + "): return => ";
            if (IsActive == active)
            {
                logger.Log(TraceLevel.Info, t + "state not changed:" + SwitchingBehaviour.SwitchingMode);
                return false;
            }
            // On deactivation during suspend, the mode is set to the on-button mode before IsActive
            // turns false, since the setter returns at once while IsActive is false.
            if (active == false && SuspendMode == true)
            {
                SwitchingMode = SwitchingBehaviour.OnButtonSwitchingMode;
            }
            IsActive = active;

            if (IsActive == true && suspendSwitchingMode != null)
            {
                if (suspendSwitchingMode == SwitchingBehaviourMode.Manual)
                {
                    SwitchingMode = SwitchingBehaviourMode.Manual;
                }
                else if (suspendSwitchingMode == SwitchingBehaviourMode.Automatic)
                {
                    SwitchingMode = SwitchingBehaviourMode.Automatic;
                }
                else
                    SwitchingMode = SwitchingBehaviourMode.AlwaysAsk;

                // Runs SetSuspend(false), which clears the stored mode and disposes the step-down
                // timer.
                SuspendMode = false;
            }
            logger.Log(TraceLevel.Info, t + "SwitchingMode:{0}", SwitchingBehaviour.SwitchingMode);
            return true;
        }
        /// <summary>
        /// With ABC on, takes the profile's switching behaviour, turns off its connection-specific,
        /// new-WWAN and manual-decision flags, and enables auto connect and disconnect on the
        /// modules for the current roaming state. With ABC off, it uses a fresh behaviour with
        /// every prevent and prompt rule off and disables auto connect and disconnect on the
        /// national modules. Either way AbcMethodSet is raised.
        /// </summary>
        internal void SetAbcMethod()
        {
            List<OPCO.ServiceModule> mods;
            switch (AbcMethod)
            {
                case AbcMethodType.AlwaysBestConnected:
                    // Unknown roaming selects the national modules.
                    mods = MisaliaSettings.ServiceModules(abcManager.IsRoaming == true);
                    logger.Log(TraceLevel.Info, "SetAbcMethod(): AlwaysBestConnected (ON)");

                    // Takes the profile object itself, so the flags set below and later
                    // SwitchingMode changes are made on MisaliaSettings.Profile.SwitchingBehaviour.
                    SwitchingBehaviour = MisaliaSettings.Profile.SwitchingBehaviour;
                    SwitchingBehaviour.ConnectionSpecific = false;
                    SwitchingBehaviour.RestrictToNewWwan = false;
                    SwitchingBehaviour.RequestDecisionInManualMode = false;

                    foreach (OPCO.ServiceModule module in mods)
                    {
                        //PRS327: set autoconnect;
                        module.AutoConnect = true;
                        //PRS405: set autodisconnect;
                        module.AutoDisconnect = true;
                    }
                    abcManager.OnAbcMethodSet(AbcMethodType.AlwaysBestConnected);
                    break;

                case AbcMethodType.Off:
                case AbcMethodType.Unknown:
                    mods = MisaliaSettings.ServiceModules(false);
                    logger.Log(TraceLevel.Info, "SetAbcMethod(): OFF/Unknown.");

                    SwitchingBehaviour = new OPCO.SwitchingBehaviourDef();
                    SwitchingBehaviour.PreventWhenBusy = false;
                    SwitchingBehaviour.PreventWhenNew = 0;
                    SwitchingBehaviour.PreventWhenVpn = false;
                    SwitchingBehaviour.PreventWhenRoaming = false;
                    SwitchingBehaviour.PreventWhenWebSessions = false;
                    SwitchingBehaviour.PromptWhenBusy = false;
                    SwitchingBehaviour.PromptWhenRoaming = false;
                    SwitchingBehaviour.PromptWhenWebSessions = false;
                    SwitchingBehaviour.PromptWhenVpn = false;
                    SwitchingBehaviour.RequestDecisionInManualMode = false;
                    SwitchingBehaviour.ConnectionSpecific = false;
                    SwitchingBehaviour.RestrictToNewWwan = false;

                    foreach (OPCO.ServiceModule module in mods)
                    {
                        module.AutoConnect = false;
                        module.AutoDisconnect = false;
                    }
                    abcManager.OnAbcMethodSet(AbcMethodType.Off);
                    break;
                // Reached only for AbcMethodType values other than the three handled above.
                default:
                    throw new NotSupportedException();
            }
        }
        /// <summary>
        /// Blocks switching while the default session's connection is younger than PreventWhenNew
        /// minutes and schedules an update for when it is old enough. No session, a zero limit or a
        /// LAN session connection never blocks. Example: a limit of 5 with the connection
        /// established 2 minutes ago gives a timer due in 180 s and returns true.
        /// </summary>
        internal bool SetPreventTimer()
        {
            logger.Log(TraceLevel.Info, "SetPreventTimer(): enter =>");
            ISession sesDef = abcManager.DefaultSession;

            if (sesDef == null)
            {
                logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: false => No active session => no ABC Switch Prevention");
                return false;
            }
            logger.Log(TraceLevel.Info, "SetPreventTimer(): Active Session:" + sesDef.Name);

            if (SwitchingBehaviour.PreventWhenNew <= 0)
            {
                logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: false => PreventWhenNew = 0");
                return false;
            }

            if (sesDef.Connection is ILanConnection)
            {
                logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: false => active Connection is ILanConnection");
                return false;
            }

            // timerState equals the after-prevent timer only while its callback runs, so the
            // update started from that callback is not blocked again.
            if (timerState != null && timerState == connectionUpdateAfterPreventTimer)
            {
                logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: false => timer already active");
                return false;
            }

            TimeSpan elapsed = TimeSpan.Zero;
            // An unset establish time counts as just established, so the full period applies.
            if (!sesDef.Established.Equals(DateTime.MinValue))
            {
                elapsed = DateTime.Now - sesDef.Established;
            }
            TimeSpan preventTime = new TimeSpan(0, SwitchingBehaviour.PreventWhenNew, 0);
            logger.Log(TraceLevel.Info, "SetPreventTimer(): time elapsed; period = {0}; privent time = {1}", elapsed, preventTime);
            if (elapsed >= preventTime)
            {
                return false;
            }

            //timer was not started and minimum connection time was not exceeded
            elapsed = preventTime.Subtract(elapsed);

            DisposeTimer(ref connectionUpdateAfterPreventTimer);
            connectionUpdateAfterPreventTimer = new Timer(ConnectionUpdateAfterPreventOnTimer);
            // Only whole seconds are used; the cast drops the fraction before the conversion to
            // milliseconds.
            connectionUpdateAfterPreventTimer.Change(1000 * (long)elapsed.TotalSeconds, 0);
            logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: true => Minimum connection time not exceeded.");
            return true;
        }
        /// <summary>
        /// Marks the timer as running, clears prompt state and reasons, runs the update and then
        /// disposes the timer. Exceptions are logged.
        /// </summary>
        private void ConnectionUpdateAfterPreventOnTimer(Object state)
        {
            try
            {
                logger.Log(TraceLevel.Info, "ConnectionUpdateAfterPreventOnTimer(): enter;");
                lock (lockingObject)
                {
                    timerState = connectionUpdateAfterPreventTimer;
                    abcManager.ResetConState();
                    abcManager.PerformUpdate();
                    DisposeTimer(ref connectionUpdateAfterPreventTimer);
                    timerState = null;
                }
                logger.Log(TraceLevel.Info, "ConnectionUpdateAfterPreventOnTimer(): exit;");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "ConnectionUpdateAfterPreventOnTimer(): exit");
            }
        }
        /// <summary>
        /// Fires once after the step-down period. The timer is disposed first, so IsPromptTimerOn
        /// is false during the update; then prompt state and reasons are cleared and the rules run
        /// again. Suspend itself is not cleared here.
        /// </summary>
        private void ForcePromptOnTimer(Object state)
        {
            try
            {
                ResetPromptTimer();
                abcManager.ResetConState();
                abcManager.PerformUpdate();
                logger.Log(TraceLevel.Info, "ForcePromptOnTimer(): return => ");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "ForcePromptOnTimer(): return => " + ex.ToString());
            }
        }

        private void ResetPromptTimer()
        {
            DisposeTimer(ref forcePromptTimer);
        }

        /// <summary>
        /// Disposes the given timer field and sets it to null under the state lock; returns whether
        /// there was a timer.
        /// </summary>
        private bool DisposeTimer(ref Timer timer)
        {
            if (timer != null)
            {
                lock (lockingObject)
                {
                    timer.Dispose();
                    timer = null;
                }
                return true;
            }
            return false;
        }
    }
}
