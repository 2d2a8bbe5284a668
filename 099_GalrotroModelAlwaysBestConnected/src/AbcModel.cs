/*
 * Exposes the L2 core logic's Always Best Connected state to the user interface and turns user
 * choices into core calls. The read-only properties forward straight to the core, and two
 * status-text properties derive localized strapline strings from those values. A chosen switching
 * mode is sent to the core when ServiceManager has been set, saved in the profile settings, and
 * then announced through AbcModeChanged. Suspend and method changes reported by the core are
 * passed through the service manager's synchronization context and end in the same AbcModeChanged
 * notification, which reaches subscribers asynchronously.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Adapter;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.Model.AlwaysBestConnected
{
    using CommonDialogs;

    using DataAccessor;

    /// <summary>
    /// The Always Best Connected model.
    /// </summary>
    public class AbcModel : IAbcModel, IAbcUpdate, IAbcAdapter
    {
        #region Private member declarations

        /// <summary>
        /// Always Best Connected Model
        /// logger
        /// </summary>
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.ABCModel);

        /// <summary>
        /// Provides methods to retrieve L2 core functionality
        /// </summary>
        private readonly IL2CoreLogic coreLogic = null;

        /// <summary>
        /// Access to "Model" functionality for showing dialogs.
        /// </summary>
        private readonly IUserDialogsModel userDialogsModel = null;

        #endregion

        /// <summary>
        /// The abc change lock.
        /// </summary>
        private readonly object abcChangeLock = new object();

        #region (Model <-> Core) Event Dispatchers
        /// <summary>
        /// The abc mode changed.
        /// </summary>
        public event MisaliaAction AbcModeChanged;

        /// <summary>
        /// Notifies if the corporate scenario flag is changed.
        /// </summary>
        public event MisaliaAction CorporateScenarioChanged;

        /// <summary>
        /// The set rank modules.
        /// </summary>
        public event MisaliaAction SetRankModules;
        #endregion

        #region Public Interface Methods
        /// <summary>
        /// Gets or sets the service manager.
        /// </summary>
        /// <remarks>Yes.  NOT used in CTOR argument.  Must set this DURING Model CTOR assembly.</remarks>
        /// <value>The service manager.</value>
        public IServiceManager ServiceManager { get; set; }

        public bool HasAbc
        {
            get
            {
                return this.coreLogic.HasAbc;
            }
        }

        public bool IsAbcFullMode
        {
            get
            {
                return this.coreLogic.IsAbcFullMode;
            }
        }

        public bool HasSpecialModeChange
        {
            get
            {
                return this.coreLogic.HasSpecialModeChange;
            }
        }

        public bool IsAbcSuspended
        {
            get
            {
                return this.coreLogic.AbcSuspendMode;
            }
        }

        public SwitchingBehaviourMode SwitchingMode
        {
            get
            {
                return this.coreLogic.AbcSwitchingMode;
            }
        }

        public SwitchingBehaviourMode OnButtonSwitchingMode
        {
            get
            {
                return this.coreLogic.OnButtonAbcSwitchingMode;
            }
        }

        /// <summary>
        /// Setting writes through to the core and then raises CorporateScenarioChanged on the
        /// setter's own thread, even when the new value equals the old one.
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
                this.OnCorporateScenarioChanged();
            }
        }

        public bool HasCorporateAnchorpoint
        {
            get
            {
                return this.coreLogic.HasCorporateAnchorpoint;
            }
        }

        public bool IsSpecialManualSuspendMethod
        {
            get
            {
                return this.coreLogic.IsSpecialManualSuspendMethod;
            }
        }

        public string AbcStatusDescription
        {
            get
            {
                // Null is returned when ABC is absent or not in full mode, which is distinct from
                // the empty string returned for a switching mode that has no strapline.
                if (!this.HasAbc || !this.IsAbcFullMode)
                {
                    return null;
                }

                // A suspended state with a special mode change reads as On, whatever the switching
                // mode is; for example, with ABC present, full mode, not suspended and Automatic
                // switching, the Automatic strapline is returned instead.
                if (this.IsAbcSuspended && this.HasSpecialModeChange)
                {
                    return StringsResolverProxy.GetString(Strings.StatusStraplineAbcOn);
                }

                switch (this.SwitchingMode)
                {
                    case SwitchingBehaviourMode.ManualSpecial:
                        return StringsResolverProxy.GetString(Strings.StatusStraplineAbcPrompt);
                    case SwitchingBehaviourMode.Automatic:
                        return StringsResolverProxy.GetString(Strings.StatusStraplineAbcAutomatic);
                    case SwitchingBehaviourMode.Off:
                        return StringsResolverProxy.GetString(Strings.StatusStraplineAbcOff);
                    default:
                        return string.Empty;
                }
            }
        }

        public string BriefAbcStateDescription
        {
            get
            {
                // Same null and suspended rules as AbcStatusDescription, but only Off gets its own
                // text here; ManualSpecial, Automatic and any other mode all read as On.
                if (!this.HasAbc || !this.IsAbcFullMode)
                {
                    return null;
                }

                if (this.IsAbcSuspended && this.HasSpecialModeChange)
                {
                    return StringsResolverProxy.GetString(Strings.StatusStraplineAbcOn);
                }

                if (this.SwitchingMode == SwitchingBehaviourMode.Off)
                {
                    return StringsResolverProxy.GetString(Strings.StatusStraplineAbcOff);
                }

                return StringsResolverProxy.GetString(Strings.StatusStraplineAbcOn);
            }
        }

        /// <summary>
        /// Null until ServiceManager is assigned, and AbcChangedHandler checks for this before
        /// sending.
        /// </summary>
        public IUiSynchronizationProvider ThreadSynchronizer
        {
            get
            {
                if (this.ServiceManager != null)
                {
                    return this.ServiceManager.SyncContext;
                }

                return null;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="coreInstanceProvider">Core Instance Provider.</param>
        /// <param name="userDialogsModel">
        /// The User Dialogs Model.
        /// </param>
        public AbcModel(ICoreInstanceProvider coreInstanceProvider, IUserDialogsModel userDialogsModel)
        {
            // Keep dependencies
            this.userDialogsModel = userDialogsModel;

            this.coreLogic = coreInstanceProvider.GetInstanceOf<IL2CoreLogic>();
            // Both core events share one handler, so a suspend-mode change and a newly set method
            // each lead to the same AbcModeChanged notification.
            this.coreLogic.AbcSuspendModeChanged += this.AbcChangedHandler;
            this.coreLogic.AbcMethodSet += this.AbcChangedHandler;
        }

        public void TurnAbcOn()
        {
            // Uses whatever mode the core reports for the on button rather than a fixed mode.
            this.SetAbcBehaviour(this.coreLogic.OnButtonAbcSwitchingMode);
        }

        public void SetAbcBehaviour(SwitchingBehaviourMode mode)
        {
            // The change goes through when the mode differs or while ABC is suspended; in the
            // suspended case even the current mode is reapplied, so TurnAbcOn with the mode
            // already set still calls the core.
            if (this.IsAbcSuspended || this.coreLogic.AbcSwitchingMode != mode)
            {
                this.DoChangeAbcBehaviour(mode);
                // The mode is stored and saved even when DoChangeAbcBehaviour returned early
                // because ServiceManager was not yet set.
                MisaliaSettings.Profile.SwitchingBehaviour.SwitchingMode = mode;
                MisaliaSettings.Save();
                // Subscribers are notified only after the setting has been saved.
                this.OnAbcModeChanged();
            }
        }

        public void ShowAbcHtmlHelp()
        {
            this.logger.Log(TraceLevel.Info, "Help ABC clicked");
            this.ShowMainAdapterHtmlHelpAbc();
        }

        /// <summary>
        /// Function is used to update ABC button in the statuspageview.
        /// This function should only be used on app start up.
        /// </summary>
        public void DoUpdateAbcView()
        {
            // Reuses the normal change notification to push the current mode to the view.
            this.OnAbcModeChanged();
        }
        #endregion

        /// <summary>
        /// Raises the on abc mode changed.
        /// </summary>
        protected void OnAbcModeChanged()
        {
            // Copying the delegate keeps a concurrent unsubscribe from making it null between the
            // check and the call.
            MisaliaAction abcModeChanged = this.AbcModeChanged;

            if (abcModeChanged != null)
            {
                this.logger.Log(TraceLevel.Verbose, "OnAbcModeChanged");

                // The prompt flag is reset only when the property already exists in the profile;
                // it is not created here.
                if (MisaliaSettings.Profile.Notification.Properties.Exists("AskBeforeStartingApnChecker"))
                {
                    MisaliaSettings.Profile.Notification.WriteProperty("AskBeforeStartingApnChecker", true);
                }

                // Post queues the handler on the synchronization context and returns without
                // waiting, so subscribers run after this method has returned.
                this.ThreadSynchronizer.Post(
                    (g) =>
                        {
                            abcModeChanged();
                        });
            }
        }

        #region Private Abc Mode Control Functions
        /// <summary>   
        /// Informs Core Logic to change ABC behaviour to given mode.
        /// </summary>
        /// <param name="mode">Mode to change to.</param>
        private void DoChangeAbcBehaviour(SwitchingBehaviourMode mode)
        {
            // Without a service manager the core is not told, rank modules are not set and the
            // status view is not refreshed.
            if (this.ServiceManager == null)
            {
                return;
            }

            this.logger.Log(TraceLevel.Verbose, "SetSwitchingBehaviour:" + mode);

            // Whether an LTE rank module service is available is passed to the core together with
            // the mode.
            bool canStartLte = this.ServiceManager.HasServiceOf(RankModuleType.Lte);

            this.coreLogic.ChangeAbcBehaviour(mode, canStartLte);

            // Rank modules are set right after the core takes the new mode and before the
            // preferred service in the status view is updated.
            if (this.SetRankModules != null)
            {
                this.SetRankModules();
            }

            this.ServiceManager.UpdateStatusViewSetPreferredService();
        }

        private void ShowMainAdapterHtmlHelpAbc()
        {
            // Opens the ABC settings topic of the localized help file, with the main form as
            // owner.
            DisplayMessages.ShowHelp(
                this.userDialogsModel.MainForm,
                EnvironmentData.GetInstance().Languages.HelpfileMobileConnect,
                HelpNavigator.Topic,
                QualaliaHelpTopics.AbcSettings);
        }
        #endregion

        #region Private Abc View functions

        private void FireOnAbcModeChanged()
        {
            // Only calls from background or thread-pool threads are serialized by abcChangeLock; a
            // foreground thread calls straight through.
            if (Thread.CurrentThread.IsBackground || Thread.CurrentThread.IsThreadPoolThread)
            {
                lock (this.abcChangeLock)
                {
                    this.OnAbcModeChanged();
                }
            }
            else
            {
                this.OnAbcModeChanged();
            }
        }

        /// <summary>
        /// The abc changed handler.
        /// </summary>
        private void AbcChangedHandler()
        {
            try
            {
                // Send runs the callback on the synchronization context and waits for it; with no
                // service manager set, a core change produces no notification.
                if (this.ThreadSynchronizer != null)
                {
                    this.ThreadSynchronizer.Send(
                        (object callback) =>
                            {
                                this.FireOnAbcModeChanged();
                            });
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so they do not propagate back into the core's
                // event raising.
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Fire the corporate scenario changed.
        /// </summary>
        private void OnCorporateScenarioChanged()
        {
            // Raised synchronously on the calling thread, unlike AbcModeChanged, which is posted.
            MisaliaAction corporateScenarioChanged = this.CorporateScenarioChanged;
            if (corporateScenarioChanged != null)
            {
                corporateScenarioChanged();
            }
        }

        #endregion
    }
}
