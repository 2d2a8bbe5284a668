/*
 * Decides whether the main GUI should be shown or kept hidden during startup and while devices
 * come and go, through one shared instance returned by GetInstance. Callers move the start state
 * from Init to InvisiblePart with ExitStartStateInit, then to VisiblePart or OnRcvThread with
 * ExitStartStateInvisible, then to VisiblePart or Exiting with ExitStartStateRcvThread;
 * EnterStartStateExiting jumps straight to Exiting. ProcessCurrentShowoffs turns device add and
 * remove events into a stored decision. MakeVisible combines that decision with the current state,
 * the profile and status start modes and the force-visible setting. When a running GUI must
 * change, GuiChanging runs on the thread pool and either switches the status start mode or raises
 * MbVisRequestsShutdown.
 */
namespace QUALALIA.ApplicationHost.Impl
{
    using System;
    using System.Threading;

    using Galrotro.Base.Contracts;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.Platform;

    internal class GuiVisibility : IGuiVisibility
    {
        /// <summary>
        /// Outcome of a device event; Unknown means no event has been stored yet, which MakeVisible
        /// treats as "use the start mode decision".
        /// </summary>
        private enum MbVisDecisionEnum
        {
            Show,
            Hide,
            DontChange,
            Unknown
        }

        /// <summary>
        /// Guards the lazy creation of the single instance in GetInstance.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static GuiVisibility instance = null;

        private readonly Logger logger;
        /// <summary>
        /// Backing field for MBStartState; several methods read it directly, while writes other
        /// than the constructor's go through the property so each transition is logged with old and
        /// new values.
        /// </summary>
        private MisaliaStartState mBStartState;
        /// <summary>
        /// Written by ProcessCurrentShowoffs and read by MakeVisible, ExitStartStateRcvThread and
        /// the queued GuiChanging calls.
        /// </summary>
        private MbVisDecisionEnum devEventDecision;
        /// <summary>
        /// Set once by OnFirstNetworkAvailable; from then on UserClickOverride returns false and
        /// the VisiblePart branch of MakeVisible no longer falls back to GuiStartDecision.
        /// </summary>
        private bool firstNetworkAvailableRecd;

        /// <summary>
        /// Status object read once at construction; GuiChanging overwrites its StartMode, so later
        /// decisions in this instance see the changed mode.
        /// </summary>
        private QualaliaStatus qualaliaStatus = QualaliaStatus.GetQualaliaStatus();

        /// <summary>
        /// Raised from GuiChanging, on a thread-pool thread, when a Hide decision arrives while the
        /// state is VisiblePart.
        /// </summary>
        public event System.Action MbVisRequestsShutdown;

        public MisaliaStartState MBStartState
        {
            get
            {
                return this.mBStartState;
            }

            private set
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "mBStartState:old={0};new={1}", this.mBStartState.ToString(), value.ToString());
                this.mBStartState = value;
            }
        }

        /// <summary>
        /// The start state is set on the field rather than the property, so this first value is not
        /// logged as a transition.
        /// </summary>
        private GuiVisibility()
        {
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiVisibility);
            mBStartState = MisaliaStartState.Init;
            this.devEventDecision = MbVisDecisionEnum.Unknown;
        }

        public void ProcessCurrentShowoffs(bool showoffAdded, bool showoffRemoved, bool showoffPresent)
        {
            MbVisDecisionEnum startDecision = MbVisDecisionEnum.Unknown;
            
            var startWhenPluggedIn = OpcoSettings.Profile.Misc.StartWhenDevicePluggedIn;
            var exitWhenUnplugged = OpcoSettings.Profile.Misc.ExitWhenDeviceUnplugged;
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "StartWhenDevicePluggedIn={0};ExitWhenDeviceUnplugged={1}", startWhenPluggedIn.ToString(), exitWhenUnplugged.ToString());

            startDecision = MbVisDecisionEnum.Show;
            if (!showoffAdded && !showoffRemoved)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "OnShowoffsChanged: No device added or taken away");
                startDecision = MbVisDecisionEnum.DontChange;
            }

            if (showoffAdded)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "OnShowoffsChanged: Showoff added");
                // With StartWhenDevicePluggedIn off, a newly plugged device leaves visibility
                // unchanged.
                startDecision = startWhenPluggedIn ? MbVisDecisionEnum.Show : MbVisDecisionEnum.DontChange;
                if (!showoffPresent)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "Showoffs added, but no Showoffs present. Fix this!!");
                }
            }
            else if (showoffRemoved)
            {
                // Removal hides only when the last device is gone and ExitWhenDeviceUnplugged is
                // set; for example removed=true, present=false, exitWhenUnplugged=true gives Hide,
                // while present=true gives DontChange.
                if (showoffPresent)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "OnShowoffsChanged: a device is gone, but other Showoffs are still present");
                    startDecision = MbVisDecisionEnum.DontChange;
                }
                else
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "OnShowoffsChanged: a device is gone, and no Showoffs remain");
                    startDecision = exitWhenUnplugged ? MbVisDecisionEnum.Hide : MbVisDecisionEnum.DontChange;
                }
            }

            // A DontChange result is stored only once the start has left Init and InvisiblePart;
            // before that it is dropped, so an earlier Show, Hide or Unknown stays in place for
            // MakeVisible during startup.
            if ((startDecision != MbVisDecisionEnum.DontChange)
                || (this.mBStartState != MisaliaStartState.Init && this.mBStartState != MisaliaStartState.InvisiblePart))
            {
                this.devEventDecision = startDecision;
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "ProcessCurrentShowoffs: this.devEventDecision={0}", devEventDecision.ToString());
            }
            // The return value is ignored; the call matters for its side effect, since in
            // OnRcvThread with a Show decision, or in VisiblePart with a Hide decision after the
            // first network, MakeVisible queues GuiChanging.
            MakeVisible();
        }

        public void OnFirstNetworkAvailable()
        {
            try
            {   
                // Only the first call acts; later calls return without logging or touching
                // settings.
                if (!this.firstNetworkAvailableRecd)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "GuiVisibility.OnFirstNetworkAvailable");
                    
                    // Clearing ForceGuiVisible ends the force-visible override used by MakeVisible
                    // and DoNotStartDecision.
                    if (MisaliaSettings.Profile.Gui.ForceGuiVisible)
                    {
                        MisaliaSettings.Profile.Gui.ForceGuiVisible = false;
                    }

                    this.firstNetworkAvailableRecd = true;
                }
            }
            catch (Exception e)
            {
                // Exceptions from reading or writing the settings are logged and not rethrown.
                logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        /// <summary>
        /// Returns false in one case only: ForceGuiVisible is off, the status start mode is Auto
        /// and the profile start mode is Manual. For example status Auto with profile
        /// AutoDisableBoxCheck returns true.
        /// </summary>
        public bool DoNotStartDecision()
        {
            if (MisaliaSettings.Profile.Gui.ForceGuiVisible)
            {
                return true;
            }
            else if (qualaliaStatus.StartMode == L0QualaliaStartMode.Auto && MisaliaSettings.Profile.Gui.Start == L0QualaliaStartMode.Manual)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public void ExitStartStateInit()
        {
            if (mBStartState != MisaliaStartState.Init)
            {
                logger.Log(System.Diagnostics.TraceLevel.Info, "ExitStartStateInit:mBStartState={0}", mBStartState.ToString());
            }
            // The move to InvisiblePart happens whatever the previous state was; a state other
            // than Init is only logged.
            MBStartState = MisaliaStartState.InvisiblePart;
        }

        public void ExitStartStateInvisible()
        {
            using (var myTracer = new Tracer())
            {
                if (this.mBStartState != MisaliaStartState.InvisiblePart)
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "ExitStartStateInvisible:mBStartState={0}", this.mBStartState.ToString());
                }

                this.logger.Log(System.Diagnostics.TraceLevel.Info, "Profile: Start={0};Exit={1}", MisaliaSettings.Profile.Gui.Start.ToString(), MisaliaSettings.Profile.Gui.Exit.ToString());

                // MakeVisible runs while the state is still InvisiblePart, so its InvisiblePart
                // branch decides; the state changes only after the answer is known.
                bool make_visible = MakeVisible();

                if (make_visible)
                {
                    MBStartState = MisaliaStartState.VisiblePart;
                }
                else
                {
                    // A hidden start waits in OnRcvThread, where a stored Show decision can still
                    // bring the GUI up through ExitStartStateRcvThread or GuiChanging.
                    MBStartState = MisaliaStartState.OnRcvThread;
                }

                myTracer.WriteTraceLine("MBStartState Invisible->" + this.mBStartState.ToString());

                // When DevRemoved reads as anything other than false, it is reset by writing
                // "false" through WriteVfUser; GuiChanging writes "true" under the same name on a
                // Hide.
                if (!Tools.IsFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.LocalMachine, "DevRemoved", false)))
                {
                    RegistryData.WriteVfUser("DevRemoved", "false");
                    logger.Log(System.Diagnostics.TraceLevel.Info, "Set DevRemoved=false");
                }
            }
        }

        public void ExitStartStateRcvThread()
        {
            bool guiStarting = true;

            // A stored Show decision goes straight to VisiblePart without calling MakeVisible;
            // otherwise the OnRcvThread branch decides, which with no Show decision is true only
            // for ForceGuiVisible or the AutoDisableBoxCheckAndOverwriteStartMode status mode.
            if (devEventDecision != MbVisDecisionEnum.Show)
            {
                guiStarting = MakeVisible();
            }

            if (guiStarting)
            {
                MBStartState = MisaliaStartState.VisiblePart;
            }
            else
            {
                // A negative answer ends in Exiting, after which MakeVisible always answers false.
                MBStartState = MisaliaStartState.Exiting;
            }
        }

        public void EnterStartStateExiting()
        {
            MBStartState = MisaliaStartState.Exiting;
        }

        /// <summary>
        /// Maps the status start mode to a visibility answer: Manual and AutoSuppressPeriodicScans
        /// give false, Auto defers to the profile, and the two AutoDisableBoxCheck modes or any
        /// unlisted value give true.
        /// </summary>
        private bool QualaliaStartModeDecision()
        {
            bool make_visible = true;

            // The null check only matters for Auto. GuiStartDecision reads MisaliaSettings.Profile.Gui
            // without a check.
            bool guiSettingsIsNull = (MisaliaSettings.Profile.Gui == null);

            switch (qualaliaStatus.StartMode)
            {
                case L0QualaliaStartMode.Auto:
                    if (!guiSettingsIsNull)
                    {
                        make_visible = GuiStartDecision();
                    }
                    else
                    {
                        // Auto start without gui settings stays hidden. Auto with them
                        // defers to GuiStartDecision.
                        make_visible = false;
                    }
                    break;

                case L0QualaliaStartMode.AutoSuppressPeriodicScans:
                case L0QualaliaStartMode.Manual:
                    make_visible = false;
                    break;

                case L0QualaliaStartMode.AutoDisableBoxCheck:
                case L0QualaliaStartMode.AutoDisableBoxCheckAndOverwriteStartMode:
                default:
                    break;
            }
            logger.Log(System.Diagnostics.TraceLevel.Info, "guiVis:QualaliaStatus.StartMode={0}, QualaliaStartModeDecision={1}", qualaliaStatus.StartMode.ToString(), make_visible.ToString());
            return make_visible;
        }

        /// <summary>
        /// Maps the profile start mode: AutoDisableBoxCheck,
        /// AutoDisableBoxCheckAndOverwriteStartMode or an unlisted value give true; Auto,
        /// AutoSuppressPeriodicScans and Manual give false.
        /// </summary>
        private bool GuiStartDecision()
        {   
            bool make_visible = true;

            L0QualaliaStartMode profileStart = MisaliaSettings.Profile.Gui.Start;
            switch (profileStart)
            {
                case L0QualaliaStartMode.Auto:
                case L0QualaliaStartMode.AutoSuppressPeriodicScans:
                case L0QualaliaStartMode.Manual:
                    make_visible = false;
                    break;

                case L0QualaliaStartMode.AutoDisableBoxCheck:
                case L0QualaliaStartMode.AutoDisableBoxCheckAndOverwriteStartMode:
                default:
                    break;
            }
            logger.Log(System.Diagnostics.TraceLevel.Info, "guiVis:GuiStartDecision={0}", make_visible.ToString());
            return make_visible;
        }

        /// <summary>
        /// Forces a hidden start only when all three hold: status mode AutoSuppressPeriodicScans,
        /// no device event recorded in the profile, and DevRemoved reading as false under
        /// Tools.IsFalse. The &amp;&amp; chain stops early, so the registry is read only when the
        /// first two hold.
        /// </summary>
        private bool ForceGuiOff()
        {
            if (this.qualaliaStatus.StartMode == L0QualaliaStartMode.AutoSuppressPeriodicScans &&
                !MisaliaSettings.Profile.Gui.DeviceEventRecd &&
                Tools.IsFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.LocalMachine, "DevRemoved", true)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the start was manual or explicit and the first network has not yet been
        /// reported; for example WasManualStart=true before OnFirstNetworkAvailable gives true, and
        /// the same values after it give false.
        /// </summary>
        private bool UserClickOverride()
        {
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "WasManSt={0};Explicitly={1};FirstNetworkAvailableRecd={2}", qualaliaStatus.WasManualStart.ToString(), qualaliaStatus.Explicitly.ToString(), this.firstNetworkAvailableRecd.ToString());

            bool result = (qualaliaStatus.WasManualStart || qualaliaStatus.Explicitly) && !this.firstNetworkAvailableRecd;
            return result;
        }

        /// <summary>
        /// ForceGuiVisible is the starting answer and, when true, is kept in every state except
        /// Exiting and an unlisted state, which both give false. Otherwise each state applies its
        /// own rules, and two states may queue GuiChanging as a side effect.
        /// </summary>
        private bool MakeVisible()
        {
            bool make_visible;

            make_visible = MisaliaSettings.Profile.Gui.ForceGuiVisible;
            this.logger.Log(System.Diagnostics.TraceLevel.Info, "MakeVisible: ForceGuiVisible={0};mBStartState={1};devEventDecision={2}", make_visible.ToString(), mBStartState.ToString(), this.devEventDecision.ToString());

            switch (this.mBStartState)
            {
                case MisaliaStartState.Init:
                    if (!make_visible)
                    {
                        make_visible = QualaliaStartModeDecision();
                    }
                    break;

                // Precedence here is user click override, then ForceGuiOff, then the overwrite
                // mode, then the stored device decision, with the start mode decision used when no
                // device event is stored. Example: no override, ForceGuiOff false, profile Start
                // Manual, devEventDecision Hide gives false.
                case MisaliaStartState.InvisiblePart:
                    if (!make_visible)
                    {
                        if (UserClickOverride())
                        {
                            make_visible = true;
                        }
                        else if (ForceGuiOff())
                        {
                            make_visible = false;
                        }
                        else
                        {
                            Galrotro.Base.Contracts.L0QualaliaStartMode profileStart = MisaliaSettings.Profile.Gui.Start;
                            // This reads a fresh status object rather than the cached qualaliaStatus
                            // field. GuiChanging may have changed the field's StartMode.
                            if ((profileStart == L0QualaliaStartMode.AutoDisableBoxCheckAndOverwriteStartMode) &&
                                (QualaliaStatus.GetQualaliaStatus().StartMode == L0QualaliaStartMode.Auto))
                            {
                                //AutoDisableBoxCheckAndOverwriteStartMode is the MDT4_Rev3 requirement
                                this.logger.Log(System.Diagnostics.TraceLevel.Info, "MisaliaSettings.Profile.Gui.Start={0}", profileStart.ToString());
                                make_visible = true;
                            }
                            else if (this.devEventDecision == MbVisDecisionEnum.Unknown)
                            {
                                make_visible = QualaliaStartModeDecision();
                            }
                            else
                            {
                                make_visible = this.devEventDecision == MbVisDecisionEnum.Show;
                            }
                        }
                    }
                    break;

                case MisaliaStartState.OnRcvThread:
                    if (!make_visible)
                    {
                        // Visible when a Show decision is stored or the status mode already is
                        // AutoDisableBoxCheckAndOverwriteStartMode, the value GuiChanging sets.
                        if (this.devEventDecision == MbVisDecisionEnum.Show || (qualaliaStatus.StartMode == L0QualaliaStartMode.AutoDisableBoxCheckAndOverwriteStartMode))
                        {
                            //AutoDisableBoxCheckAndOverwriteStartMode is the MDT4_Rev3 requirement
                            make_visible = true;
                        }

                        if (this.devEventDecision == MbVisDecisionEnum.Show)
                        {
                            try
                            {
                                // The lambda reads this.devEventDecision when it runs on the pool
                                // thread, not when it is queued, so a newer decision stored in
                                // between is the one passed.
                                ThreadPool.QueueUserWorkItem((param0) => { GuiChanging(this.devEventDecision); });
                            }
                            catch (Exception e)
                            {
                                logger.Log(System.Diagnostics.TraceLevel.Error, e, "GuiChanging");
                            }
                        }
                    }
                    break;

                case MisaliaStartState.VisiblePart:
                    if (!make_visible)
                    {
                        // With no override, the profile decides before the first network;
                        // afterwards only a Hide decision acts, by queuing GuiChanging, and the
                        // answer stays false.
                        if (UserClickOverride())
                        {
                            make_visible = true;
                        }
                        else if (!this.firstNetworkAvailableRecd)
                        {
                            make_visible = GuiStartDecision();
                        }
                        else if (this.devEventDecision == MbVisDecisionEnum.Hide)
                        {
                            try
                            {
                                ThreadPool.QueueUserWorkItem((param0) => { GuiChanging(this.devEventDecision); });
                            }
                            catch (Exception e)
                            {
                                logger.Log(System.Diagnostics.TraceLevel.Error, e, "GuiChanging");
                            }
                        }
                    }
                    break;

                // Exiting overrides even ForceGuiVisible.
                case MisaliaStartState.Exiting:
                    make_visible = false;
                    break;

                // An unlisted state returns false without the final log line.
                default:
                    return false;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Info, "final decision={0}", make_visible.ToString());
            return make_visible;
        }

        private void GuiChanging(MbVisDecisionEnum decision)
        {
            try
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Info, "GuiChanging: mBStartState={0};decision={1}", this.mBStartState.ToString(), decision.ToString());

                // Show switches the shared status to AutoDisableBoxCheckAndOverwriteStartMode so
                // later OnRcvThread decisions answer true, and in OnRcvThread also moves the state
                // to VisiblePart; Show in any other state changes nothing.
                if (decision == MbVisDecisionEnum.Show)
                {
                    if (this.mBStartState == MisaliaStartState.OnRcvThread)
                    {
                        qualaliaStatus.StartMode = L0QualaliaStartMode.AutoDisableBoxCheckAndOverwriteStartMode;
                        MBStartState = MisaliaStartState.VisiblePart;
                    }
                    else if (this.mBStartState == MisaliaStartState.VisiblePart)
                    {
                        logger.Log(System.Diagnostics.TraceLevel.Info, "Set GUI to visible");
                        qualaliaStatus.StartMode = L0QualaliaStartMode.AutoDisableBoxCheckAndOverwriteStartMode;
                    }
                }
                else if (decision == MbVisDecisionEnum.Hide)
                {
                    // Hide acts only in VisiblePart: it records DevRemoved as "true" and asks
                    // subscribers to shut down.
                    if (this.mBStartState == MisaliaStartState.VisiblePart)
                    {
                        this.logger.Log(System.Diagnostics.TraceLevel.Info, "MbVis says Stop GUI.");
                        RegistryData.WriteVfUser("DevRemoved", "true");

                        // With more than one instance of the GuiHandler;
                        // each subscriber will request a separate shutdown
                        var mbVisRequestsShutdown = this.MbVisRequestsShutdown;
                        // Copying the delegate to a local before the null check keeps an
                        // unsubscribe on another thread from turning the call into a null
                        // invocation.
                        if (mbVisRequestsShutdown != null)
                            mbVisRequestsShutdown();
                    }
                }
                else
                {
                    this.logger.Log(System.Diagnostics.TraceLevel.Info, "In GuiChanging,  Did nowt.");
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown; this method runs on thread-pool threads
                // when queued by MakeVisible.
                this.logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }

        internal static GuiVisibility GetInstance()
        {
            // lockTaken becomes true only once Monitor.Enter holds the lock, so the finally block
            // releases it only if it was taken; every caller receives the same instance.
            var lockTaken = false;
            try
            {
                Monitor.Enter(singletonLock, ref lockTaken);
                if (instance == null)
                {                    
                    instance = new GuiVisibility();
                }

                return instance;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(singletonLock);
                }
            }
        }
    }
}
