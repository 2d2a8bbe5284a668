/*
 * Tracks the always-best-connected state for an AlwaysBestConnected manager. It holds whether ABC
 * is active, which SwitchingBehaviourDef is in use, the current and on-button switching modes, and
 * a suspend state. Suspending saves the mode in effect at that moment, lowers the mode and arms a
 * one-shot prompt timer; when that timer fires, it resets the manager's connection state and runs
 * its update. Resuming or reactivating restores the saved mode. A second one-shot timer, armed by
 * SetPreventTimer, delays the same reset and update until a new non-LAN session has lasted
 * PreventWhenNew minutes. SetAbcMethod must run first, because SwitchingBehaviour stays null until
 * it does and several members read it unguarded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.Platform.OPCO;

namespace Galrotro.Core.Internals.ServiceManager
{
    internal class AbcState
    {
        #region Constructors

        readonly LogEngine.Logger logger;

        /// <summary>
        /// Only the logger, the lock and the manager get real values here; IsActive and
        /// SwitchingBehaviour keep their null defaults.
        /// </summary>
        internal AbcState(AlwaysBestConnected abcMgr)
        {
            this.logger = LogEngine.LoggerProvider.GetKnownLogger(LogEngine.KnownLoggerType.BusinessLogic, "*ABC Sta*");
            this.lockingObject = new object(); 
            this.abcManager = abcMgr;

            this.StepFurtherDown = false;
            this.forcePromptTimer = null;
            this.connectionUpdateAfterPreventTimer = null;
            this.timerState = null;
            this.suspendSwitchingMode = null;
            logger.Log(TraceLevel.Info, "AbcState created");
        }

        #endregion Constructors

        #region Properties

        #region abc active state

        /// <summary>
        /// Null until the first SetIsActive. The guards elsewhere compare with false, so while this
        /// is null SwitchingMode and SetSuspend can still make changes.
        /// </summary>
        internal bool? IsActive { get; private set; }

        #endregion abc state

        #region switching mode (depends on active or not)

        /// <summary>
        /// if ABC is inactive => SwitchingMode is not expected to change
        /// </summary>
        internal bool SuspendMode
        {
            get
            {
                // Suspended exactly when SetUp4Suspend has saved a mode. Setting the property goes
                // through SetSuspend, which ignores the request while IsActive is false.
                return this.suspendSwitchingMode != null;
            }
            set
            {
                SetSuspend(value);
            }
        }

        internal Data.SwitchingBehaviourMode SwitchingMode
        {
            get
            {
                // Before SetAbcMethod has chosen a behaviour, the mode is read from the Misalia
                // profile settings.
                if (this.SwitchingBehaviour == null)
                {
                    return DataAccessor.MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode;
                }

                return this.SwitchingBehaviour.SwitchingMode;
            }
            set
            {
                if (this.IsActive == false) // if ABC is inactive => SwitchingMode is not expected to be changed 
                {
                    return;
                }

                // most probably, ABC is not needed.  
                if (this.AbcMethod == AbcMethodType.Off || this.SwitchingBehaviour == null)
                {
                    return;
                }

                // Only a real change is written and reported, so repeating the same mode does not
                // raise OnSwitchingModeChanged.
                if (this.SwitchingBehaviour.SwitchingMode == value)
                {
                    logger.Log(TraceLevel.Info, "SwitchingMode.set(): return => not changed: " + value);
                    return;
                }

                logger.Log(TraceLevel.Info, "SwitchingMode.set(): return => changed: " + this.SwitchingBehaviour.SwitchingMode + " -> " + value);
                this.SwitchingBehaviour.SwitchingMode = value;

                abcManager.OnSwitchingModeChanged(this.SwitchingBehaviour.SwitchingMode);
            }
        }

        /// <summary>
        /// This is the mode of SwitchingMode, when user presses the connect button.
        /// The onButtonSwitchingMode can NOT be Suspend.
        /// </summary>
        internal Data.SwitchingBehaviourMode OnButtonSwitchingMode
        {
            get
            {
                // While suspended, the mode saved at suspend time wins over all settings; for
                // example, suspending from Background gives Background here.
                if (this.SuspendMode)
                {
                    if (this.suspendSwitchingMode.Value == SwitchingBehaviourMode.Suspend) // onButton mode can NOT be Suspend
                    {
                        return SwitchingBehaviourMode.InternetAlways;
                    }
                    return this.suspendSwitchingMode.Value; // in case of suspend, return last saved onButtonSwitchingMode 
                }

                SwitchingBehaviourMode onButtonSwitchingMode = SwitchingBehaviourMode.InternetAlways;
                // With RememberOnButtonMode off, the fixed Opco value is used. With it on, the
                // remembered value comes from the current behaviour or, before SetAbcMethod, from
                // the Misalia profile.
                if (!DataAccessor.OpcoSettings.Profile.AlwaysBestConnected.SwitchingBehaviour.RememberOnButtonMode)
                {
                    onButtonSwitchingMode = DataAccessor.OpcoSettings.Profile.AlwaysBestConnected.SwitchingBehaviour.OnButtonSwitchingMode;
                }
                else if (this.SwitchingBehaviour == null)
                {
                    onButtonSwitchingMode = DataAccessor.MisaliaSettings.Profile.SwitchingBehaviour.OnButtonSwitchingMode;
                }
                else
                {
                    onButtonSwitchingMode = this.SwitchingBehaviour.OnButtonSwitchingMode; // case: RememberOnButtonMode=1
                }

                if (onButtonSwitchingMode == SwitchingBehaviourMode.Suspend) // onButton mode can NOT be Suspend
                {
                    return SwitchingBehaviourMode.InternetAlways;
                }
                return onButtonSwitchingMode;
            }
            // Writes into the current behaviour, so SwitchingBehaviour must already be set.
            private set
            {
                this.SwitchingBehaviour.OnButtonSwitchingMode = value;
            }
        }
        #endregion switching mode

        /// <summary>
        /// Currently used SwitchingBehaviour
        /// </summary>
        internal SwitchingBehaviourDef SwitchingBehaviour { get; private set; }

        internal bool StepFurtherDown { get; set; }

        /// <summary>
        /// Read live from the manager's IP connection on every access.
        /// </summary>
        internal bool IsIPv6SupportEnabled
        {
            get
            {
                return this.abcManager.ipConnection.AbcIp6Enabled;
            }
        }


        internal bool IsConnectivityCheckRequired
        {
            get
            {
                // The IPv6 check comes first, so SwitchingBehaviour is not read at all while IPv6
                // support is off.
                if (!IsIPv6SupportEnabled)
                {
                    logger.Log(TraceLevel.Verbose, "IsConnectivityCheckRequiredreturn => no: IPv6 support nor enabled");
                    return false;
                }
                if (SwitchingBehaviour.PreventWhenIpv4 == L0PreventMode.NoPrevent)
                {
                    logger.Log(TraceLevel.Verbose, "IsConnectivityCheckRequiredreturn => no: PreventWhenIpv4 = false");
                    return false;
                }
                logger.Log(TraceLevel.Verbose, "IsConnectivityCheckRequiredreturn => yes: PreventWhenIpv4 = {0}", SwitchingBehaviour.PreventWhenIpv4);
                return true;
            }
        }
        /// <summary>
        /// Read from the Opco feature flags on each access; AbcMethod depends only on this.
        /// </summary>
        internal bool HasFeatureAbc
        {
            get
            {
                return DataAccessor.OpcoSettings.Profile.Features.ABC;
            }
        }
        /// <summary>
        /// Only two results are ever returned here: Off without the ABC feature, otherwise
        /// GalrotroMobileBroadband.
        /// </summary>
        internal AbcMethodType AbcMethod
        {
            get
            {
                if (!HasFeatureAbc)
                {
                    return AbcMethodType.Off;
                }
                return AbcMethodType.GalrotroMobileBroadband;
            }
        }


        #region prompt timer

        /// <summary>
        /// True from the moment SetUp4Suspend arms the timer until its callback or a suspend change
        /// disposes it.
        /// </summary>
        internal bool IsPromptTimerOn
        {
            get
            {
                return this.forcePromptTimer != null;
            }
        }

        /// <summary>
        /// we're neither disconnecting or connecting. 
        /// But we have API-calls which should not be executed in case we don't decide the connection anywhere. 
        /// We identify this "anywhere" in the end of ConnectionUpdate() and use this flag to prevent API calls
        /// because our decision that there is no need to disconnect a connection.
        /// </summary>
        internal bool SuppressClearActions
        {
            get;
            set;
        }
        #endregion prompt timer

        #endregion properties

        #region Methods
        #region suspend switching mode


        /// <summary>
        /// Formats a saved suspend mode for logs: null gives "False", and a value such as
        /// Background gives "True(Background)".
        /// </summary>
        private string ToLogStr(SwitchingBehaviourMode? sbm)
        {
            if (sbm == null)
            {
                return (sbm != null).ToString();
            }

            return (sbm != null) + "(" + sbm + ")";
        }

        /// <summary>
        /// Turns a suspend request into the mode to save: null to leave suspend, or the current
        /// SwitchingMode to enter it.
        /// </summary>
        internal void SetSuspend(bool suspended)
        {
            if (this.IsActive == false) // if ABC is inactive => SwitchingMode is not expected to be changed 
            {
                return;
            }

            SwitchingBehaviourMode? ssmNew;

            if (suspended == false)
            {
                ssmNew = null;
            }
            else //suspended == true
            {
                // Captured before SetUp4Suspend lowers the mode, so that activation can restore it
                // later.
                ssmNew = SwitchingMode;
            }

            if (this.suspendSwitchingMode == ssmNew) // null or last suspend switching mode 
            {
                logger.Log(TraceLevel.Info, "SetSuspend(): return => not changed: " + ToLogStr(suspendSwitchingMode));
                return;
            }

            // A second suspend keeps the first saved mode instead of the already lowered one. For
            // example, with Background saved and InternetAlways now current, the new
            // InternetAlways request is dropped here.
            if (ssmNew != null && suspendSwitchingMode != null)
            {
                logger.Log(TraceLevel.Info, "SetSuspend(): return => ABC already suspended: " + ToLogStr(suspendSwitchingMode));
                return;
            }

            logger.Log(TraceLevel.Info, "SetSuspend(): return => changed: " + ToLogStr(suspendSwitchingMode) + " -> " + ToLogStr(ssmNew));
            
            SetUp4Suspend(ssmNew);
        }

        /// <summary>
        /// Stores the saved mode and disposes any pending prompt timer first, so neither leaving
        /// nor re-entering suspend leaves an old timer armed.
        /// </summary>
        private void SetUp4Suspend(SwitchingBehaviourMode? ssmNew)
        {
            this.suspendSwitchingMode = ssmNew;
            ResetPromptTimer();

            if (ssmNew == null)
            {
                logger.Log(TraceLevel.Info, "SetUp4Suspend(): return => PromptTimer not needed");
                return;
            }
            //case: ssmNew != null; suspend is true:

            if (SwitchingBehaviour.SuspendMethod == L0AbcSuspendMethod.Stepwise)
            {
                if (SwitchingMode == SwitchingBehaviourMode.Background)
                {
                    SwitchingMode = SwitchingBehaviourMode.InternetAlways;
                }
                else
                {
                    SwitchingMode = SwitchingBehaviourMode.Suspend;
                }
            }
            else // SuspendMethod == Immediate
            {
                SwitchingMode = SwitchingBehaviourMode.Suspend;
            }

            // The timer is created unarmed and then armed as a one-shot, because a period of 0
            // makes the callback run only once. For example, a StepDownPeriod of 30 gives a delay
            // of 30000 ms.
            forcePromptTimer = new Timer(new TimerCallback(ForcePromptOnTimer));
            forcePromptTimer.Change(1000 * SwitchingBehaviour.StepDownPeriod, 0);
            // Reports both the saved mode and the lowered mode now in effect.
            abcManager.OnSuspendModeChanged(suspendSwitchingMode, SwitchingMode);
            logger.Log(TraceLevel.Info, "SetUp4Suspend(): return => PromptTimer for suspend activated");
        }

        #endregion suspend


        /// <summary>
        /// sets ABC active state 
        /// </summary>
        /// <returns>false, if value was not changed.</returns>
        internal bool SetIsActive(bool active)
        {
            string str = "SetIsActive(" + active + "): return => ";

            // A nullable compared with a bool is false while IsActive is null, so the first call
            // always counts as a change.
            if (this.IsActive == active)
            {

                logger.Log(TraceLevel.Info, str + "state not changed:" + this.SwitchingBehaviour.SwitchingMode);
                return false;
            }
            // The on-button mode is applied before IsActive becomes false, because the
            // SwitchingMode setter ignores writes once IsActive is false. The saved suspend mode
            // is kept for the next activation.
            if (active == false && this.SuspendMode) //suspended by gui button.
            {
                this.SwitchingMode = this.SwitchingBehaviour.OnButtonSwitchingMode;
                this.IsActive = active;
                logger.Log(TraceLevel.Info, str + "SwitchingMode:{0}", this.SwitchingBehaviour.SwitchingMode);
                return true;
            }
            this.IsActive = active;

            // Reactivation after a suspend restores the saved mode, mapping anything other than
            // Background or InternetAlways to Suspend. Setting SuspendMode to false then reaches
            // SetUp4Suspend(null), which clears the saved mode and disposes the prompt timer.
            if (IsActive == true && suspendSwitchingMode != null) //switching mode saved during suspend state
            {
                if (this.suspendSwitchingMode == SwitchingBehaviourMode.Background)
                {
                    this.SwitchingMode = SwitchingBehaviourMode.Background;
                }
                else if (this.suspendSwitchingMode == SwitchingBehaviourMode.InternetAlways)
                {
                    this.SwitchingMode = SwitchingBehaviourMode.InternetAlways;
                }
                else
                {
                    this.SwitchingMode = SwitchingBehaviourMode.Suspend;
                }
                this.SuspendMode = false;
                logger.Log(TraceLevel.Info, str + "SwitchingMode:{0}", this.SwitchingBehaviour.SwitchingMode);
                return true;
            }

            logger.Log(TraceLevel.Info, str + "SwitchingMode:{0}", this.SwitchingBehaviour.SwitchingMode);
            return true;
        }

        /// <summary>
        /// Applies the switching behaviour and the auto connect settings of the service modules
        /// for the current ABC method.
        /// </summary>
        internal void SetAbcMethod()
        {
            List<ServiceModule> modules;
            // Any value outside the three listed cases throws NotSupportedException.
            switch (this.AbcMethod)
            {
                case AbcMethodType.GalrotroMobileBroadband:
                    // A null IsRoaming counts as not roaming when picking the module list.
                    modules = DataAccessor.MisaliaSettings.ServiceModules(abcManager.IsRoaming == true);
                    logger.Log(TraceLevel.Info, "SetAbcMethod(): AlwaysBestConnected (ON)");
                    // The Misalia profile's behaviour becomes current, and the three flags below
                    // are forced off for it.
                    this.SwitchingBehaviour = DataAccessor.MisaliaSettings.Profile.SwitchingBehaviour;
                    this.SwitchingBehaviour.ConnectionSpecific = false;
                    this.SwitchingBehaviour.RestrictToNewWwan = false;
                    this.SwitchingBehaviour.RequestDecisionInManualMode = false;
                    foreach (var module in modules)
                    {
                        // While ABC is on, every module both connects and disconnects
                        // automatically; the Off branch turns both off.
                        module.AutoConnect = module.AutoDisconnect = true;
                    }
                    abcManager.OnAbcMethodSet(AbcMethodType.GalrotroMobileBroadband);
                    break;

                case AbcMethodType.Unknown:
                case AbcMethodType.Off:
                    modules = DataAccessor.MisaliaSettings.ServiceModules(false);

                    logger.Log(TraceLevel.Info, "SetAbcMethod(): OFF/Unknown.");
                    // Off uses a fresh behaviour with every prevent and prompt setting below
                    // disabled, applied to the non-roaming module list.
                    this.SwitchingBehaviour = new SwitchingBehaviourDef();
                    this.SwitchingBehaviour.PreventWhenBusy = false;
                    this.SwitchingBehaviour.PreventWhenNew = 0;
                    this.SwitchingBehaviour.PreventWhenVpn = false;
                    this.SwitchingBehaviour.PreventWhenRoaming = false;
                    this.SwitchingBehaviour.PreventWhenWebSessions = false;
                    this.SwitchingBehaviour.PromptWhenBusy = false;
                    this.SwitchingBehaviour.PromptWhenRoaming = false;
                    this.SwitchingBehaviour.PromptWhenWebSessions = false;
                    this.SwitchingBehaviour.PromptWhenVpn = false;
                    this.SwitchingBehaviour.RequestDecisionInManualMode = false;
                    this.SwitchingBehaviour.ConnectionSpecific = false;
                    this.SwitchingBehaviour.RestrictToNewWwan = false;
                    foreach (var module in modules)
                    {
                        module.AutoConnect = module.AutoDisconnect = false;
                    }
                    abcManager.OnAbcMethodSet(AbcMethodType.Off);
                    break;

                default:
                    throw new NotSupportedException();
             }
        }


        /// <summary>
        /// Arms a one-shot timer that reruns the connection update once the default session has
        /// existed for PreventWhenNew minutes. It returns true only when that timer was armed. It
        /// returns false when there is no session, when the setting is zero or negative, when the
        /// connection is LAN, when the callback is running, or when the session is already old
        /// enough.
        /// </summary>
        internal bool SetPreventTimer()
        {
            logger.Log(TraceLevel.Info, "SetPreventTimer(): enter =>");
            var session = abcManager.DefaultSession;
            if (session == null)
            {
                logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: false => No active session => no ABC Switch Prevention");
                return false;
            }
            logger.Log(TraceLevel.Info, "SetPreventTimer(): Active Session:" + session.Name);
            if (this.SwitchingBehaviour.PreventWhenNew <= 0)
            { 
                logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: false => PreventWhenNew = 0");
                return false; 
            }
            if (session.Connection is Interfaces.ILanConnection)
            {
                logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: false => active Connection is ILanConnection");
                return false;
            }


            // timerState equals the prevent timer only while its callback is inside the reset and
            // update. A call made during that update therefore stops here instead of replacing the
            // timer that is running it.
            if (timerState != null && timerState == connectionUpdateAfterPreventTimer)
            {
                logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: false => timer already active"); 
                return false;
            }
            TimeSpan sinceConnected = TimeSpan.Zero;
            // An Established value of DateTime.MinValue counts as just connected, which gives the
            // full prevention interval.
            if (session.Established.Equals(DateTime.MinValue) == false)
            {
                sinceConnected = DateTime.Now - session.Established;
            }
            // PreventWhenNew is in minutes.
            TimeSpan preventInterval = new TimeSpan(0, this.SwitchingBehaviour.PreventWhenNew, 0);
            logger.Log(TraceLevel.Info, "SetPreventTimer(): time elapsed; period = {0}; privent time = {1}", sinceConnected, preventInterval);
            
            if (sinceConnected >= preventInterval)
            {
                return false;
            }

            // This is the remaining wait. For example, a 5-minute setting with 2 min 0.6 s
            // connected leaves 2 min 59.4 s; it is armed as 179000 ms because the whole-second
            // cast drops the fraction.
            sinceConnected = preventInterval.Subtract(sinceConnected);
            // Any earlier prevent timer is disposed first, so only one is pending.
            DisposeTimer(ref connectionUpdateAfterPreventTimer);
            connectionUpdateAfterPreventTimer = new Timer(new TimerCallback(ConnectionUpdateAfterPreventOnTimer));
            connectionUpdateAfterPreventTimer.Change(1000L * (long)sinceConnected.TotalSeconds, 0);
            logger.Log(TraceLevel.Info, "SetPreventTimer(): exit: true => Minimum connection time not exceeded.");
            return true;
        }

        /// <summary>
        /// Runs on a thread-pool thread and holds lockingObject for the whole reset and update. It
        /// catches every exception, because one escaping a timer callback would end the process.
        /// </summary>
        private void ConnectionUpdateAfterPreventOnTimer(Object state)
        {
            try
            {
                logger.Log(TraceLevel.Info, "ConnectionUpdateAfterPreventOnTimer(): enter;");
                lock (this.lockingObject)
                {
                    // Marks the running timer so that SetPreventTimer called from within
                    // PerformUpdate backs off. DisposeTimer takes the same lock again, which
                    // Monitor allows on the same thread.
                    timerState = connectionUpdateAfterPreventTimer;
                    abcManager.ResetConState();
                    abcManager.PerformUpdate();
                    DisposeTimer(ref connectionUpdateAfterPreventTimer);
                    timerState = null; //timerState used in SetPreventTimer 
                }
                logger.Log(TraceLevel.Info, "ConnectionUpdateAfterPreventOnTimer(): exit;");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex, "ConnectionUpdateAfterPreventOnTimer(): exit");
            }
        }


        #region force prompt timer
        /// <summary>
        /// Disposes the prompt timer first, so IsPromptTimerOn already reads false during the
        /// update that follows. Errors are logged instead of escaping the timer thread.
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
                logger.Log(TraceLevel.Error, "ForcePromptOnTimer(): return => " + ex);
            }
        }

        private void ResetPromptTimer()
        {
            DisposeTimer(ref forcePromptTimer);
        }
        #endregion force prompt timer

        /// <summary>
        /// Takes the field by ref so that the caller's field itself becomes null. Returns whether
        /// there was a timer to dispose.
        /// </summary>
        private bool DisposeTimer(ref System.Threading.Timer timer)
        {
            if (timer != null)
            {
                lock (this.lockingObject)
                {
                    timer.Dispose();
                    timer = null;
                }
                return true;
            }
            return false;
        }
        #endregion Methods

        #region Fields       

        /// <summary>
        /// Serializes the prevent-timer callback and every timer disposal.
        /// </summary>
        readonly object lockingObject;

        /// <summary>
        /// Null when not suspended; otherwise the switching mode that was in effect when suspend
        /// began.
        /// </summary>
        SwitchingBehaviourMode? suspendSwitchingMode;

        System.Threading.Timer forcePromptTimer;
        System.Threading.Timer connectionUpdateAfterPreventTimer;
        /// <summary>
        /// Holds the prevent timer only while its callback runs.
        /// </summary>
        Timer timerState;
        AlwaysBestConnected abcManager;
        #endregion Fields      
    }
}
