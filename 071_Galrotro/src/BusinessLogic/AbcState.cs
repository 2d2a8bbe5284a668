/*
 * Keeps the switching state for the AlwaysBestConnected manager: whether it is active, which
 * switching behaviour definition is in force, and whether switching is suspended. While suspended,
 * the mode that was in force is saved in suspendSwitchingMode. SetAbcMethod has to run first to
 * choose a behaviour object from the licence outcome; until then switchingBehaviour is null, the
 * mode getters fall back to profile settings and the setters do nothing. The SwitchingMode and
 * SuspendMode setters and StepDownSuspendMode all go through SetSuspendAndSwitchingModes, which
 * changes state under lockingObject and reports each change back to the manager. Two one-shot
 * timers, the forced-prompt timer and the prevent timer, call back into the manager's ResetReasons
 * and ConnectionUpdate when they fire.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Data.OPCO;

using CORE = Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
    internal class AbcState
    {
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.AlwaysBestConnected, "*ABC Sta*");
        /// <summary>
        /// Guards the suspend and switching-mode transitions and the timer callbacks, which run on
        /// thread-pool threads.
        /// </summary>
        private readonly object lockingObject = new object();

        /// <summary>
        /// Null until SetAbcMethod runs. In the AlwaysBestConnected case it is taken from the
        /// Misalia profile settings; otherwise it is a freshly built definition.
        /// </summary>
        private Galrotro.Data.OPCO.SwitchingBehaviourDef switchingBehaviour;
        /// <summary>
        /// Non-null only while suspended, because SuspendMode is derived from it. It holds the
        /// switching mode that was in force when suspension began, so leaving suspend can restore
        /// it.
        /// </summary>
        private SwitchingBehaviourMode? suspendSwitchingMode;

        /// <summary>
        /// Stays null until the first SetIsActive call.
        /// </summary>
        private bool? isActive = null;
        /// <summary>
        /// Set by StepDownSuspendMode so that a second suspend request gets past the no-op check
        /// and moves from Prompt to Suspended. It is cleared when that happens or when suspend is
        /// left.
        /// </summary>
        private bool stepFurtherDown = false;

        /// <summary>
        /// One-shot flag. When set, the next mode change skips ClearPromptedAndDecidedActions.
        /// SetSuspendAndSwitchingModes resets it on any pass that gets past its early exits.
        /// </summary>
        private bool suppressClearActions = false;

        /// <summary>
        /// Non-null while a step-down prompt period is running; IsPromptTimerOn reports exactly
        /// this.
        /// </summary>
        private Timer forcePromptTimer = null;
        private Timer connectionUpdateAfterPreventTimer = null;
        /// <summary>
        /// Points at the prevent timer only while that timer's callback runs. A SetPreventTimer
        /// call made during the callback therefore returns false instead of rearming the timer.
        /// </summary>
        private Timer timerState = null;

        private AlwaysBestConnected abcManager;


        internal AbcState(AlwaysBestConnected abcMgr)
        {
            this.abcManager = abcMgr;
            this.stepFurtherDown = false;
            this.forcePromptTimer = null;
            this.connectionUpdateAfterPreventTimer = null;
            this.timerState = null;
            logger.Log(TraceLevel.Info, "AbcState created");
        }

        /// <summary>
        /// Null until SetIsActive has been called once.
        /// </summary>
        internal bool? IsActive
        {
            get
            {
                return this.isActive;
            }
        }

        internal Galrotro.Data.OPCO.SwitchingBehaviourDef SwitchingBehaviour
        {
            get
            {
                return this.switchingBehaviour;
            }
        }

        internal bool StepFurtherDown
        {
            get
            {
                return this.stepFurtherDown;
            }
            set
            {
                this.stepFurtherDown = value;
            }
        }
        #region Mode-Getters

        /// <summary>
        /// Read from the OPCO profile on every access; nothing is cached here.
        /// </summary>
        private bool HasFeatureAbc
        {
            get
            {
                return DataAccessor.OpcoSettings.Profile.Features.ABC;
            }
        }

        /// <summary>
        /// Needs the ABC feature and a licence check type other than None.
        /// </summary>
        private bool HasSubscriptionCheck
        {
            get
            {
                if (!this.HasFeatureAbc)
                {
                    return false;
                }
                if (DataAccessor.OpcoSettings.Profile.AlwaysBestConnected.Subscription.Check == Galrotro.Data.LicenceCheck.None)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Three-valued result. It is false when the feature is off, and true when no check is
        /// configured or the licence check returns true. It is null when the licence check returns
        /// null or false, so a failed licence is never reported as false.
        /// </summary>
        private bool? FeatureIsSubscribed
        {
            get
            {
                if (!this.HasFeatureAbc)
                {
                    return false;
                }
                if (!this.HasSubscriptionCheck)
                {
                    return true;
                }

                bool? isLicenceOk = DataAccessor.MisaliaSettings.Profile.ABC.IsLicenceOK(DataAccessor.OpcoSettings.Profile, DataAccessor.MisaliaSettings.Profile.Sims.Current);
                if (!isLicenceOk.HasValue || !isLicenceOk.Value)
                {
                    return null;
                }
                else
                {
                    return isLicenceOk;
                }
            }
        }

        /// <summary>
        /// False maps to Qualalia93Compatibility, null (licence not OK) maps to NoAbc, and true maps to
        /// full AlwaysBestConnected.
        /// </summary>
        internal Galrotro.Core.Contracts.AbcMethodType AbcMethod
        {
            get
            {
                // Example: feature on, check configured, licence returns false, so subscribed is
                // null and the result is NoAbc, not Qualalia93Compatibility.
                bool? subscribed = this.FeatureIsSubscribed;
                if (subscribed.HasValue && !subscribed.Value)
                {
                    return Galrotro.Core.Contracts.AbcMethodType.Qualalia93Compatibility;
                }

                if (!subscribed.HasValue)
                {
                    return Galrotro.Core.Contracts.AbcMethodType.NoAbc;
                }

                return Galrotro.Core.Contracts.AbcMethodType.AlwaysBestConnected;
            }
        }

        /// <summary>
        /// SwitchingMode represents the current mode of DaActivity=SwitchingMode
        /// </summary>
        internal SwitchingBehaviourMode SwitchingMode
        {
            get
            {
                // Before SetAbcMethod has run, the Misalia profile's stored mode is reported
                // instead.
                if (this.switchingBehaviour == null)
                {
                    return DataAccessor.MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode;
                }
                return (this.switchingBehaviour.SwitchingMode);
            }
            set
            {                
                // Ignored in Qualalia93Compatibility or before SetAbcMethod. NoAbc is dropped
                // later, inside SetSuspendAndSwitchingModes.
                if (this.AbcMethod == Galrotro.Core.Contracts.AbcMethodType.Qualalia93Compatibility)
                {
                    return;
                }
                if (this.switchingBehaviour == null)
                {
                    return;
                }
                // Passing suspend=false means that assigning a mode also leaves suspend mode.
                this.SetSuspendAndSwitchingModes(false, value);
            }
        }

        internal SwitchingBehaviourMode OnButtonSwitchingMode
        {
            get
            {
                // While suspended, the mode saved at suspension is returned.
                if (this.SuspendMode)
                {
                    return (SwitchingBehaviourMode)this.suspendSwitchingMode;
                }

                SwitchingBehaviourMode obsm;
                // RememberOnButtonMode chooses between the remembered mode (behaviour object, else
                // Misalia profile) and the operator default.
                if (DataAccessor.OpcoSettings.Profile.AlwaysBestConnected.SwitchingBehaviour.RememberOnButtonMode)
                {
                    if (this.switchingBehaviour != null)
                    {
                        obsm = this.switchingBehaviour.OnButtonSwitchingMode;
                    }
                    else
                    {
                        obsm = DataAccessor.MisaliaSettings.Profile.SwitchingBehaviour.OnButtonSwitchingMode;
                    }
                }
                else
                {
                    obsm = DataAccessor.OpcoSettings.Profile.AlwaysBestConnected.SwitchingBehaviour.OnButtonSwitchingMode;
                }

                // Suspended is never handed out as the on-button mode; it is mapped to Prompt.
                if (obsm == SwitchingBehaviourMode.Suspended)
                {
                    return SwitchingBehaviourMode.Prompt;
                }
                return obsm;
            }
            private set
            {
                this.switchingBehaviour.OnButtonSwitchingMode = value;
            }
        }

        /// <summary>
        /// True if the client is in suspend mode.
        /// </summary>
        internal bool SuspendMode
        {
            get 
            {                
                return this.suspendSwitchingMode != null;
            }
            set
            {
                // Passes the saved mode as newMode. Turning suspend off therefore restores the
                // mode saved at suspension. Turning it on ignores newMode, because the entering
                // branch overwrites it.
                this.SetSuspendAndSwitchingModes(value, this.suspendSwitchingMode);
            }
        }

        internal bool IsPromptTimerOn
        {
            get
            {
                return (this.forcePromptTimer != null);
            }
        }

        internal bool SuppressClearActions
        {
            get
            {
                return this.suppressClearActions;
            }
            set
            {
                this.suppressClearActions = value;
            }
        }
        #endregion

        #region Mode-Calculation

        /// <summary>
        /// Returns whether the value changed. The first call returns true for either value, because
        /// null differs from both.
        /// </summary>
        internal bool SetIsActive(bool active)
        {
            if (isActive == active)
            {
                return false;
            }
            logger.Log(TraceLevel.Info, "SetIsActive: {0} -> {1}", new object[] { this.ToString(this.isActive), active });
            this.isActive = active;
            return true;
        }

        /// <summary>
        /// Chooses the behaviour definition and the service modules' auto-connect flags from
        /// AbcMethod, then tells the manager. Each call replaces switchingBehaviour, so a mode set
        /// on a previously built definition is not carried over.
        /// </summary>
        public void SetAbcMethod()
        {
            List<ServiceModule> modules;
            switch (this.AbcMethod)
            {
                case Galrotro.Core.Contracts.AbcMethodType.AlwaysBestConnected:
                    modules = DataAccessor.MisaliaSettings.ServiceModules(abcManager.IsRoaming == true, false);
                    logger.Log(TraceLevel.Info, "ABC: Using AlwaysBestConnected method.");

                    // Uses the profile's behaviour but forces connection-specific handling,
                    // new-WWAN restriction and manual-mode decision requests off. In this branch
                    // every module both auto-connects and auto-disconnects.
                    this.switchingBehaviour = DataAccessor.MisaliaSettings.Profile.SwitchingBehaviour;
                    this.switchingBehaviour.ConnectionSpecific = false;
                    this.switchingBehaviour.RestrictToNewWwan = false;
                    this.switchingBehaviour.RequestDecisionInManualMode = false;

                    foreach (ServiceModule module in modules)
                    {
                        module.AutoConnect = true;
                        module.AutoDisconnect = true;
                    }
                    this.abcManager.OnAbcMethodSet(Galrotro.Core.Contracts.AbcMethodType.AlwaysBestConnected);
                    break;

                // NoAbc shares this branch with Qualalia93Compatibility, and the manager is told
                // Qualalia93Compatibility in both cases.
                case Galrotro.Core.Contracts.AbcMethodType.NoAbc:
                case Galrotro.Core.Contracts.AbcMethodType.Qualalia93Compatibility:
                    modules = DataAccessor.MisaliaSettings.ServiceModules(false, true);
                    logger.Log(TraceLevel.Info, "ABC: Using Qualalia93Compatibility method.");

                    // Every prevent and prompt condition is off. PreventWhenNew of 0 makes
                    // SetPreventTimer return false. ConnectionSpecific true would also stop
                    // SetSuspendAndSwitchingModes from entering suspend.
                    this.switchingBehaviour = new Galrotro.Data.OPCO.SwitchingBehaviourDef();
                    this.switchingBehaviour.PreventWhenBusy = false;
                    this.switchingBehaviour.PreventWhenNew = 0;
                    this.switchingBehaviour.PreventWhenVpn = false;
                    this.switchingBehaviour.PreventWhenRoaming = false;
                    this.switchingBehaviour.PreventWhenWebSessions = false;

                    this.switchingBehaviour.PromptWhenBusy = false;
                    this.switchingBehaviour.PromptWhenRoaming = false;
                    this.switchingBehaviour.PromptWhenWebSessions = false;
                    this.switchingBehaviour.PromptWhenVpn = false;

                    this.switchingBehaviour.RequestDecisionInManualMode = false;
                    this.switchingBehaviour.ConnectionSpecific = true;
                    this.switchingBehaviour.RestrictToNewWwan = true;

                    foreach (ServiceModule module in modules)
                    {
                        // Only WWAN and LAN modules auto-connect, and no module auto-disconnects.
                        if ((module.ModuleType == RankModuleType.Wwan) || (module.ModuleType == RankModuleType.Lan))
                        {
                            module.AutoConnect = true;
                        }
                        else
                        {
                            module.AutoConnect = false;                        
                        }
                        module.AutoDisconnect = false;
                    }
                    this.abcManager.OnAbcMethodSet(Galrotro.Core.Contracts.AbcMethodType.Qualalia93Compatibility);
                    break;

                default:
                    // Any other enum value throws NotSupportedException.
                    throw new System.NotSupportedException();
            }
        }
        
        /// <summary>
        /// Second stage of the step-down sequence. It applies when suspension started from
        /// RequestDecision with the StepDown method and the mode is now Prompt. Setting
        /// stepFurtherDown lets the nested suspend call, otherwise a no-op because already
        /// suspended, switch to Suspended. Monitor locks are re-entrant, so the nested lock in
        /// SetSuspendAndSwitchingModes does not block this thread.
        /// </summary>
        internal void StepDownSuspendMode()
        {
            lock (this.lockingObject)
            {
                if (!this.SuspendMode)
                {
                    return;
                }
                if (this.suspendSwitchingMode == SwitchingBehaviourMode.RequestDecision && this.switchingBehaviour.SuspendMethod == AbcSuspendMethod.StepDown
                    && this.SwitchingMode == SwitchingBehaviourMode.Prompt)
                {
                    logger.Log(TraceLevel.Info, "Stepping down Switching mode from prompt to manual for suspended mode " + this.suspendSwitchingMode);
                    this.stepFurtherDown = true;
                    this.SetSuspendAndSwitchingModes(true, null);
                }
            }
        }
        
        /// <summary>
        /// SetSuspendAndSwitchingModes activates/ deactivates the <code>SuspendMode</code>
        /// </summary>
        /// <param name="suspend">activate (== true) / deactivate (== false) the <code>suspended</code> mode</param>
        /// <param name="newMode">to/ from which mode the <code>SwitchingMode</code> should be switch</param>
        internal void SetSuspendAndSwitchingModes(bool suspend, SwitchingBehaviourMode? newMode)
        {
            logger.Log(TraceLevel.Info, "SetSuspendAndSwitchingModes(): enter => suspend = {0}; newMode = {1};", new object[] { suspend, newMode });

            // Anything happens only in full AlwaysBestConnected mode with a behaviour definition
            // in place.
            if (this.AbcMethod == Galrotro.Core.Contracts.AbcMethodType.Qualalia93Compatibility 
                || this.AbcMethod == Galrotro.Core.Contracts.AbcMethodType.NoAbc
                || this.switchingBehaviour == null)
            {
                logger.Log(TraceLevel.Verbose, "SetSuspendAndSwitchingModes(): exit => switchingBehaviour == null");
                return;
            }

            // Runs outside the lock, before the no-op test.
            Check4Reset(suspend, newMode);

            bool updateSuspendStateNeeded = false;
            bool updateSwitchingModeNeeded = false;

            lock (this.lockingObject)
            {
                // check, if executing this function is really needed,
                if ((suspend == this.SuspendMode) && !(this.SuspendMode && this.stepFurtherDown) && (suspend || !newMode.HasValue || (newMode == this.SwitchingMode)))
                {
                    logger.Log(TraceLevel.Verbose, "SetSuspendAndSwitchingModes(3): exit;");
                    return;
                }

                // Connection-specific behaviour never enters suspend.
                if (suspend && this.switchingBehaviour.ConnectionSpecific)
                {
                    logger.Log(TraceLevel.Verbose, "SetSuspendAndSwitchingModes(4): exit;");
                    return;
                }
                // When the switching mode is already Suspended, suspend is not layered on top of
                // it.
                if (suspend && this.SwitchingMode == SwitchingBehaviourMode.Suspended)
                {
                    logger.Log(TraceLevel.Verbose, "SetSuspendAndSwitchingModes(5): exit;");
                    return;
                }          
      
                //the last prompt is about to get resolved
                this.ResetPromptTimer();

                // Entering suspend saves the current mode. Step-down from RequestDecision goes to
                // Prompt first and arms a one-shot timer (period 0) for StepDownPeriod seconds;
                // e.g. 30 gives 30000 ms. The ResetPromptTimer call above has already disposed any
                // older timer.
                if (!this.SuspendMode && suspend)
                {
                    this.suspendSwitchingMode = this.SwitchingMode;
                    if (this.suspendSwitchingMode == SwitchingBehaviourMode.RequestDecision && this.switchingBehaviour.SuspendMethod == AbcSuspendMethod.StepDown)
                    {
                        newMode = SwitchingBehaviourMode.Prompt;
                        this.forcePromptTimer = new Timer(this.ForcePromptOnTimer);
                        forcePromptTimer.Change(1000 * this.switchingBehaviour.StepDownPeriod, 0);
                        logger.Log(TraceLevel.Info, "SetSuspendAndSwitchingModes(): PromptTimer activated");
                    }
                    else
                    {
                        newMode = SwitchingBehaviourMode.Suspended;
                    }                    
                    updateSwitchingModeNeeded = true;
                    updateSuspendStateNeeded = true;
                }
                else if(suspend)
                {
                    newMode = SwitchingBehaviourMode.Suspended;
                    this.stepFurtherDown = false;
                    updateSwitchingModeNeeded = true;
                    updateSuspendStateNeeded = true;
                }
                else
                {          
                    updateSuspendStateNeeded = this.SuspendMode;
                    updateSwitchingModeNeeded = (newMode != this.SwitchingMode);
                    this.suspendSwitchingMode = null;
                    this.stepFurtherDown = false;
                }

                // The suppress flag is one-shot and is reset whether or not it skipped the clear.
                if (updateSwitchingModeNeeded && !this.suppressClearActions)
                {
                    abcManager.ClearPromptedAndDecidedActions();
                }
                this.suppressClearActions = false;

                // update the state
                this.switchingBehaviour.SwitchingMode = (SwitchingBehaviourMode)newMode;

                logger.Log(TraceLevel.Info, "SetSuspendAndSwitchingModes(): SwitchingMode = {0}, SuspendMode = {1}{2}", new object[] { this.SwitchingMode, this.SuspendMode, this.SuspendMode ? " (suspended: " + this.suspendSwitchingMode + ")" : "" });
                
                // notify the world about the changes
                if (updateSwitchingModeNeeded)
                {
                    abcManager.OnSwitchingModeChanged((SwitchingBehaviourMode)newMode);
                }

                if (updateSuspendStateNeeded)
                {
                    abcManager.OnSuspendModeChanged(this.suspendSwitchingMode, this.SwitchingMode);
                }
            }
        }

        /// <summary>
        /// Resets the manager's reasons only for a non-suspend request with a new, different,
        /// non-Suspended target, and only when the target is RequestDecision or the current mode is
        /// Suspended. Example: Suspended to Prompt resets, Prompt to RequestDecision resets,
        /// RequestDecision to Prompt does not.
        /// </summary>
        private void Check4Reset(bool suspend, SwitchingBehaviourMode? newMode)
        {
			if (suspend)
            {
                return;
            }
            if (!(newMode != null))
            {
                return;
            }
            if (this.SwitchingMode == newMode || newMode == SwitchingBehaviourMode.Suspended)
            {
                return;
            }

            if (newMode == SwitchingBehaviourMode.RequestDecision || this.SwitchingMode == SwitchingBehaviourMode.Suspended)
			{
					this.abcManager.ResetReasons();
			}
        }

        /// <summary>
        /// SetUpSuspendMode determines if the current mode should set to suspend (true) - depending on an
        /// action ...
        /// </summary>
        /// <param name="potentialOverride"></param>
        /// <param name="abcDecision"></param>
        /// <returns>true, if the current state requires a change in the <code>SuspendMode</code> of the client</returns>
        internal bool SetUpSuspendMode(AbcOverrideType potentialOverride, AbcDecision abcDecision)
        {
            // Returns true whenever the decision needs a suspend update, even if no WLAN
            // connection matched. Override values other than the two handled below change nothing
            // but still return true.
            logger.Log(TraceLevel.Verbose, "SetUpSuspendMode(): enter; potentialOverride = {0}", new object[] { potentialOverride });

            if (potentialOverride == AbcOverrideType.DoNotOverride)
            {
                logger.Log(TraceLevel.Verbose, "SetUpSuspendMode(): exit => DoNotOverride");
                return false;
            }

            if (abcDecision == null)
            {
                logger.Log(TraceLevel.Verbose, "SetUpSuspendMode(): exit => not override: abcDecision == null");
                return false;
            }

            if (!abcDecision.SuspendModeUpdateRequiered())
            {
                logger.Log(TraceLevel.Verbose, "SetUpSuspendMode(): exit => not override");
                return false;
            }

            bool checkForWlanConnected;
            switch (potentialOverride)
            {
                // Each WLAN connection to be established or broken sets SuspendMode. Once
                // suspended, repeated sets are no-ops unless stepFurtherDown is set.
                case AbcOverrideType.OverrideOnAnyWlanAction:
                    foreach (CORE.IConnection c in abcDecision.ToBeEstablished)
					{
						if (c is CORE.IWlanConnection)
						{
							this.SuspendMode = true;
						}
					}
					foreach (CORE.IConnection c in abcDecision.ToBeBroken)
					{
						if (c is CORE.IWlanConnection)
						{
							this.SuspendMode = true;
						}
					}
                    break;

                // Breaking a WLAN connection suspends only if no WLAN connection is being
                // established in the same decision.
                case AbcOverrideType.OverrideOnWlanDisconnect:
					checkForWlanConnected = false;
					foreach (CORE.IConnection c in abcDecision.ToBeEstablished)
					{
						if (c is CORE.IWlanConnection)
						{
							checkForWlanConnected = true;
							break;
						}
					}
					if (!checkForWlanConnected)
					{
						foreach (CORE.IConnection c in abcDecision.ToBeBroken)
						{
							if (c is CORE.IWlanConnection)
							{
								this.SuspendMode = true;
							}
						}
					}
                    break;
            }

            logger.Log(TraceLevel.Verbose, "SetUpSuspendMode(): exit => SuspendMode = {0}", new object[] { this.SuspendMode });
            return true;
        }

        /// <summary>
        /// Arms a one-shot timer and returns true when the default session is younger than
        /// PreventWhenNew minutes; otherwise returns false. Example: PreventWhenNew 5, session up
        /// for 2 min 30 s, so 2 min 30 s remain and the timer fires after 150000 ms. LAN sessions
        /// are never held back.
        /// </summary>
        internal bool SetPreventTimer()
        {
            string tag = "SetPreventTimer(): ";
            logger.Log(TraceLevel.Info, tag + "enter =>");
            ISession sess = this.abcManager.DefaultSession;
            if (sess == null)
            {
                logger.Log(TraceLevel.Info, tag + "exit: false => No active session => no ABC Switch Prevention");
                return false;
            }
            logger.Log(TraceLevel.Info, tag + "Active Session:" + sess.Name);
            if (this.SwitchingBehaviour.PreventWhenNew <= 0)
            {
                logger.Log(TraceLevel.Info, tag + "exit: false => PreventWhenNew = 0");
                return false;
            }
            if (sess.Connection is ILanConnection)
            {
                logger.Log(TraceLevel.Info, tag + "exit: false => active Connection is ILanConnection");
                return false;
            }
            // This matches only while the timer callback is running. An armed timer that has not
            // yet fired is disposed below and replaced, which restarts the countdown from the new
            // remaining time.
            if (this.timerState != null && this.timerState == this.connectionUpdateAfterPreventTimer)
            {
                logger.Log(TraceLevel.Info, tag + "exit: false => timer already active");
                return false;
            }
            TimeSpan timeSinceStart = TimeSpan.Zero;

            // An Established of DateTime.MinValue counts as just started, so the full period
            // applies.
            if (!sess.Established.Equals(DateTime.MinValue))
            {
                timeSinceStart = DateTime.Now - sess.Established;
            }
            TimeSpan pwn = new TimeSpan(0, this.SwitchingBehaviour.PreventWhenNew, 0);
            logger.Log(TraceLevel.Info, tag + "time elapsed; period = {0}; privent time = {1}", new object[] { timeSinceStart.ToString(), pwn.ToString() });
            if (timeSinceStart < pwn)
            {
                timeSinceStart = pwn.Subtract(timeSinceStart);
                this.DisposeTimer(ref this.connectionUpdateAfterPreventTimer);
                this.connectionUpdateAfterPreventTimer = new Timer(this.ConnectionUpdateAfterPreventOnTimer);
                // The cast drops fractional seconds. With 0.8 s left the due time is 0 ms and the
                // timer fires at once.
                this.connectionUpdateAfterPreventTimer.Change(1000 * (long)timeSinceStart.TotalSeconds, 0);
                logger.Log(TraceLevel.Info, tag + "exit: true => Minimum connection time not exceeded.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks itself running through timerState, resets reasons, reruns the connection update,
        /// then disposes its own timer and clears the marker. Exceptions are logged so they do not
        /// escape the timer thread.
        /// </summary>
        private void ConnectionUpdateAfterPreventOnTimer(object state)
        {
            try
            {
                logger.Log(TraceLevel.Info, "ConnectionUpdateAfterPreventOnTimer(): enter;");
                lock(this.lockingObject)
                {
                    this.timerState = this.connectionUpdateAfterPreventTimer;
                    this.abcManager.ResetReasons();
                    this.abcManager.ConnectionUpdate();
                    this.DisposeTimer(ref this.connectionUpdateAfterPreventTimer);
                    this.timerState = null;
                }
                logger.Log(TraceLevel.Info, "ConnectionUpdateAfterPreventOnTimer(): exit;");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "ConnectionUpdateAfterPreventOnTimer(): exit => {0}", new object[]{ex.ToString()});
            }
        }

        /// <summary>
        /// End of the step-down prompt period. ResetPromptTimer disposes the timer and, since one
        /// existed, clears prompted actions before reasons are reset and the connection update runs
        /// again.
        /// </summary>
        private void ForcePromptOnTimer(object state)
        {
            try
            {
                logger.Log(TraceLevel.Info, "ForcePromptOnTimer(): enter");
                lock(this.lockingObject)
                {
                    this.ResetPromptTimer();
                    this.abcManager.ResetReasons();
                    this.abcManager.ConnectionUpdate();
                }
                logger.Log(TraceLevel.Info, "ForcePromptOnTimer(): exit");
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, "ForcePromptOnTimer(): exit => {0}", new object[] { ex.ToString() });
            }
        }

        /// <summary>
        /// Prompted and decided actions are cleared only when a timer was actually disposed.
        /// </summary>
        internal void ResetPromptTimer()
        {
            if (this.DisposeTimer(ref this.forcePromptTimer))
            {
                this.abcManager.ClearPromptedAndDecidedActions();
            }
        }

        /// <summary>
        /// Takes the field by ref so the caller's field becomes null. Returns whether there was a
        /// timer to dispose.
        /// </summary>
        internal bool DisposeTimer(ref Timer timer)
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
                return true;
            }
            return false;
        }

        #region Helpers
        /// <summary>
        /// Renders a null value as the text "null" for log output.
        /// </summary>
        private string ToString(bool? nullBool)
        {
            if (nullBool == null)
            {
                return "null";
            }
            return nullBool.ToString();
        }
        #endregion

        #endregion
    } // class AbcState
}
