namespace Galrotro.Gui.Model.AlwaysBestConnected
{
    using System;
    using LogEngine;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;

    using Galrotro.Gui.Interfaces.Adapter;
    using Galrotro.Gui.Interfaces.Model;

    /// <summary>
    /// The Always Best Connected model.
    /// </summary>
    internal class AbcModel 
        : IAbcModel, 
        IAbcUpdate,
        IAbcAdapter,
        IServiceManagerProviderAdapter
    {
        /// <summary>
        /// Locking object for AbcChanged.
        /// </summary>
        private readonly object abcChangeLock;

        /// <summary>
        /// The Logger
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// The core logic.
        /// </summary>
        private readonly IL2CoreLogic coreLogic;

        /// <summary>
        /// The core GUI separation.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// Synchronization Logic model.
        /// </summary>
        private readonly ISynchronizationLogicModel synchronization;
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AbcModel"/> class.
        /// </summary>
        /// <param name="synchronization">
        /// The synchronization.
        /// </param>
        /// <param name="coreInstanceProvider">
        /// The core instance provider.
        /// </param>
        internal AbcModel(ISynchronizationLogicModel synchronization, ICoreInstanceProvider coreInstanceProvider)
        {
            // Guards the background-thread path of FireOnAbcModeChanged so that two core
            // notifications raised off the GUI thread never run OnAbcModeChanged at the same time.
            this.abcChangeLock = new object();
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiModel);
            this.synchronization = synchronization;
            this.coreLogic = coreInstanceProvider.GetInstanceOf<IL2CoreLogic>();
            // Both core notifications go to the same handler, so a suspend-mode change and a
            // method change look the same to subscribers of AbcModeChanged.
            this.coreLogic.AbcSuspendModeChanged += this.AbcChangedHandler;
            this.coreLogic.AbcMethodSet += this.AbcChangedHandler;

            this.coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            // Changes reported by the service manager raise AbcModeChanged directly, skipping the
            // Send hop and the lock used for core-logic notifications.
            this.coreGuiSeparation.AbcModeIsUpdatedInServiceManager += this.OnAbcModeIsUpdatedInServiceManager;
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Gets or sets the service manager.
        /// </summary>
        /// <value>
        /// The service manager.
        /// </value>
        public IServiceManager ServiceManager { private get; set; }

        /// <summary>
        /// Event triggered when the device mode changes.
        /// </summary>
        public event Action AbcModeChanged;

        /// <summary>
        /// Event triggered when the corporate scenario flag changes.
        /// </summary>
        public event Action CorporateScenarioChanged;

        /// <summary>
        /// Event triggered when the module must be updated in the bubble.
        /// </summary>
        public event Action SetRankModules;
        #endregion

        #region Get Properties
        /// <summary>
        /// Property indicates if there is an ABC Activated.
        /// </summary>
        public bool HasAbc
        {
            get
            {
                return this.coreLogic.HasAbc;
            }
        }

        /// <summary>
        /// Property indicates if the ABC is in full mode
        /// </summary>
        public bool IsAbcFullMode
        {
            get
            {
                return this.coreLogic.IsAbcFullMode;
            }
        }

        /// <summary>
        /// Property indicates if there is any special mode change.
        /// </summary>
        public bool HasSpecialModeChange
        {
            get
            {
                return this.coreLogic.HasSpecialModeChange;
            }
        }

        /// <summary>
        /// Get property to indicate if ABC service is suspended.
        /// </summary>
        public bool IsAbcSuspended
        {
            get
            {
                return this.coreLogic.AbcSuspendMode;
            }
        }

        /// <summary>
        /// Get property for last ABC behaviour.
        /// </summary>
        public SwitchingBehaviourMode SwitchingMode
        {
            get
            {
                return this.coreLogic.AbcSwitchingMode;
            }
        }

        /// <summary>
        /// Gets a property which gives the mode that would be used if the "On" button were pressed.
        /// </summary>
        public SwitchingBehaviourMode OnButtonSwitchingMode
        {
            get { return this.coreLogic.OnButtonAbcSwitchingMode; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether in corporate scenario or not.
        /// </summary>
        public bool InCorporateScenario
        {
            get
            {
                return this.coreLogic.InCorporateScenario;
            }
            set
            {
                this.coreLogic.InCorporateScenario = value; 
                // Raises CorporateScenarioChanged on every set, even when the value is the same as
                // before.
                this.OnCorporateScenarioChanged();
            }
        }

        /// <summary>
        /// Gets whether the corporate anchorpoint has been established.
        /// </summary>
        public bool HasCorporateAnchorpoint
        {
            get
            {
                return this.coreLogic.HasCorporateAnchorpoint;
            }
        }

        /// <summary>
        /// Gets the abc string description depending on the current usage.
        /// </summary>
        public string AbcStatusDescription
        {
            get
            {
                // Null, not empty, means there is no ABC status to show, either because ABC is
                // absent or because it is not in full mode; an unknown switching mode gives
                // string.Empty below instead.
                if (!this.HasAbc || !this.IsAbcFullMode)
                {
                    return null;
                }

                // A suspended ABC with a pending special mode change is shown as "on" whatever
                // SwitchingMode reports.
                if (this.IsAbcSuspended && this.HasSpecialModeChange)
                {
                    return Galrotro.Resources.StringsResolverProxy.GetString(Resources.Strings.StatusStraplineAbcOn);
                }

                switch (this.SwitchingMode)
                {                
                    case SwitchingBehaviourMode.Prompt:
                        return Galrotro.Resources.StringsResolverProxy.GetString(Resources.Strings.StatusStraplineAbcPrompt);

                    case SwitchingBehaviourMode.Manual:
                        return Galrotro.Resources.StringsResolverProxy.GetString(Resources.Strings.StatusStraplineAbcOff);

                    case SwitchingBehaviourMode.Automatic:
                        return Galrotro.Resources.StringsResolverProxy.GetString(Resources.Strings.StatusStraplineAbcAutomatic);

                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets the abc string description only allowing “on” or “off” options.
        /// </summary>
        public string BriefAbcStateDescription
        {
            get
            {
                // Applies the same null and suspended rules as AbcStatusDescription, but folds
                // Prompt and Automatic (and any other mode) into "on", so only Off shows as off.
                if (!this.HasAbc || !this.IsAbcFullMode)
                {
                    return null;
                }

                if (this.IsAbcSuspended && this.HasSpecialModeChange)
                {
                    return Galrotro.Resources.StringsResolverProxy.GetString(Resources.Strings.StatusStraplineAbcOn);
                }

                if (this.SwitchingMode == SwitchingBehaviourMode.Manual)
                {
                    return Galrotro.Resources.StringsResolverProxy.GetString(Resources.Strings.StatusStraplineAbcOff);
                }

                return Galrotro.Resources.StringsResolverProxy.GetString(Resources.Strings.StatusStraplineAbcOn);
            }
        }
        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Turns the ABC on.
        /// </summary>
        public void TurnAbcOn()
        {
            // Applies whatever mode the core currently reports for the On button, so the result of
            // "on" depends on the core and not on a fixed mode.
            this.SetAbcBehaviour(this.coreLogic.OnButtonAbcSwitchingMode);
        }

        /// <summary>
        /// Changes the ABC behaviour.
        /// </summary>
        /// <param name="mode">
        /// The mode.
        /// </param>
        public void SetAbcBehaviour(SwitchingBehaviourMode mode)
        {
            // only do anything if the dropdown mode selected is different from the current value
            if (!this.IsAbcSuspended && this.coreLogic.AbcSwitchingMode == mode)
            {
                // A suspended ABC is never skipped, even for the same mode, so picking the current
                // mode again resumes it and persists it again.
                return;
            }

            // The core change runs first and the profile save follows; if ServiceManager is unset,
            // DoChangeAbcBehaviour does nothing, yet the mode is still written to the profile and
            // AbcModeChanged still fires.
            this.DoChangeAbcBehaviour(mode);
            this.coreGuiSeparation.UserProfileSwitchingSwitchingMode = mode;
            this.coreGuiSeparation.MisaliaSettingsSave();
            this.OnAbcModeChanged();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Called when abc mode is updated in service manager.
        /// </summary>
        private void OnAbcModeIsUpdatedInServiceManager()
        {
            this.OnAbcModeChanged();
        }
        /// <summary>
        /// Fires on the abc mode changed event.
        /// </summary>
        private void OnAbcModeChanged()
        {
            // Taking a local copy of the delegate keeps a handler that is removed between the null
            // check and the posted call from causing a null call.
            var eventHandler = this.AbcModeChanged;
            if (null == eventHandler)
            {
                return;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "OnAbcModeChanged");

            // Runs only when someone subscribes to AbcModeChanged, because of the early return
            // above.
            this.coreGuiSeparation.UserProfileNotificationWritePropertyAskBeforeStartingApnChecker(true);

            // Post queues the handler without waiting for it, and an exception thrown by a
            // subscriber is logged here instead of reaching the sync context.
            this.synchronization.Post(
                _ =>
                    {
                        try
                        {
                            eventHandler();
                        }
                        catch (Exception e)
                        {
                            this.logger.Log(System.Diagnostics.TraceLevel.Error, e);
                        }
                    });
        }

        /// <summary>
        /// Changes the ABC behaviour.
        /// </summary>
        /// <param name="mode">
        /// The mode.
        /// </param>
        private void DoChangeAbcBehaviour(SwitchingBehaviourMode mode)
        {
            // Without a service manager the Wi-Fi module check cannot run, so the core behaviour
            // is left unchanged.
            if (null == this.ServiceManager)
            {
                return;
            }

            this.logger.Log(System.Diagnostics.TraceLevel.Verbose, "SetSwitchingBehaviour:" + mode);
            // The core needs to know whether a Wi-Fi rank module exists before it applies the
            // mode.
            bool hasModule = this.ServiceManager.HasServiceOf(Galrotro.Data.RankModuleType.WLAN);
            this.coreLogic.ChangeAbcBehaviour(mode, hasModule);

            var handler = this.SetRankModules;
            if (handler != null)
            {
                // Fires synchronously on the calling thread, before the preferred-service status
                // is refreshed.
                handler();
            }

            this.ServiceManager.UpdateStatusViewSetPreferredService();
        }

        /// <summary>
        /// Fires the on abc mode changed.
        /// </summary>
        private void FireOnAbcModeChanged()
        {
            // Background and pool threads are serialized by the lock; any other thread calls
            // through without locking.
            if (System.Threading.Thread.CurrentThread.IsBackground
                || System.Threading.Thread.CurrentThread.IsThreadPoolThread)
            {
                bool lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(this.abcChangeLock, ref lockTaken);
                    this.OnAbcModeChanged();
                }
                finally
                {
                    if(lockTaken)
                        System.Threading.Monitor.Exit(this.abcChangeLock);
                }
            }
            else
            {
                // start if not background thread.
                this.OnAbcModeChanged();
            }
        }

        /// <summary>
        /// Handles ABC changes reported by the core logic.
        /// </summary>
        private void AbcChangedHandler()
        {
            try
            {
                // Send blocks the core's raising thread until the delegate has run on the
                // synchronization context, and both try blocks ensure a failure is only logged and
                // never reaches core logic.
                this.synchronization.Send(
                    _ =>
                        {
                            try
                            {
                                this.FireOnAbcModeChanged();
                            }
                            catch (Exception e)
                            {
                                this.logger.Log(System.Diagnostics.TraceLevel.Error, e);
                            }
                        });
            }
            catch (Exception e)
            {
                this.logger.Log(System.Diagnostics.TraceLevel.Error, e);
            }
        }
        /// <summary>
        /// Fires On Corporate Scenario Changed event.
        /// </summary>
        private void OnCorporateScenarioChanged()
        {
            var handler = this.CorporateScenarioChanged;
            if (handler != null)
            {
                handler();
            }
        }
        #endregion
    }
}
