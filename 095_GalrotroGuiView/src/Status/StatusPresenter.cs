/*
 * Drives the connection status view and builds its ribbon tab. The constructor initialises the
 * view with the model's connections and subscribes to ABC-mode, connection-list, messaging and
 * locking events. It then creates the StatusRibbonTab and hands the tab's groups and tools to an
 * AbcPresenter and a ShowConnectionStatusPresenter, before installing the tab as Function.
 * Activate and Deactivate attach and detach the view's four user-action events in matching pairs.
 * The public ABC and VPN methods pass their arguments straight to the models.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Windows.Forms;

    using Galrotro.Base.Contracts;
    using Galrotro.CommonDialogs;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Gui.Interfaces.Presenter;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class StatusPresenter : ConnectionPresenterBase, IMainPresenter, IPresenter, ISuspendableFunction, IFunctionProvider
    {
        private readonly IAbcModel abcModel;
        private readonly ISwitchingOptionsModel switchingOptionsModel;
        private readonly IDelayOptionsModel delayOptionsModel;
        private readonly ILockingModel lockingModel;
        private readonly IMessagingModel messagingModel;
        private readonly StatusRibbonTab statusRibbonTab;
        private readonly AbcPresenter abcPresenter;
        private readonly ShowConnectionStatusPresenter showConnectionStatusPresenter;
        /// <summary>
        /// Resolved from the core instance provider in the constructor. Its help-file path is used
        /// by ShowAbcHtmlHelp.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;
        
        public StatusPresenter(
            ICoreInstanceProvider coreInstanceProvider,
            IConnectionViewBase view,
            IStatusModel model,
            IAbcModel abcModel,
            IMessagingModel messagingModel,
            IDelayOptionsModel delayOptionsModel,
            ISwitchingOptionsModel switchingOptionsModel,
            IVpnModel vpnModel,
            IConnectionsModel managedConnectionsModel,
            IDialUpPresenter dialUpPresenter,
            ISwitchingPresenter switchingPresenter,
            string displayName,
            ILockingModel lockingModel,
            IToolbar toolbar)
            : base(view, model, abcModel, dialUpPresenter, switchingPresenter, displayName)
        {
            this.abcModel = abcModel;
            this.delayOptionsModel = delayOptionsModel;
            this.switchingOptionsModel = switchingOptionsModel;
            this.messagingModel = messagingModel;

            // The view is initialised before MainConnections is assigned, and Resume repeats the
            // same two steps in the same order.
            this.View.Init();

            this.View.MainConnections = this.Model.Connections;

            this.abcModel.AbcModeChanged += this.abcModel_AbcModeChanged;

            this.Model.ConnectionsListChanged += this.model_ConnectionListChanged;

            this.messagingModel.MessagingChanged += this.model_MessagingChanged;

            // Add locking handling
            this.lockingModel = lockingModel;
            this.lockingModel.LockingChanged += this.lockingModel_LockingChanged;
            // Locking is applied both when the locking model changes and when the status model
            // raises GetLocking.
            this.Model.GetLocking += this.lockingModel_LockingChanged;

            // The tab must exist before the two sub-presenters are built, since each is handed the
            // tab's groups and tools.
            this.statusRibbonTab = new StatusRibbonTab(toolbar);

            this.abcPresenter = new AbcPresenter(
                this.abcModel,
                vpnModel,
                this.lockingModel,
                this.statusRibbonTab.AbcRibbonGroup,
                this.statusRibbonTab.AbcRibbonGroup.AbcOffTool,
                this.statusRibbonTab.AbcRibbonGroup.AbcOnTool,
                this.statusRibbonTab.AbcRibbonGroup.AbcPromptTool,
                this.statusRibbonTab.AbcRibbonGroup.AbcAutoTool,
                this.statusRibbonTab.AbcRibbonGroup.CorporateVpnTool,
                this.statusRibbonTab.AbcRibbonGroup.AbcModeOptionSet);

            this.coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.showConnectionStatusPresenter = new ShowConnectionStatusPresenter(
                this.coreGuiSeparation,
                managedConnectionsModel, 
                this.Model,
                this.lockingModel,
                this.statusRibbonTab.ConnectionTypesRibbonGroup,
                this.statusRibbonTab.ConnectionTypesRibbonGroup.ManageLanTool,
                this.statusRibbonTab.ConnectionTypesRibbonGroup.ManageWwanTool,
                this.statusRibbonTab.ConnectionTypesRibbonGroup.ManageWebSessionsTool,
                this.statusRibbonTab.ConnectionTypesRibbonGroup.ManageWiFiTool,
                this.statusRibbonTab.ConnectionTypesRibbonGroup.ManageDialUpTool);

            // Assigned only after both sub-presenters have been wired to the tab's tools.
            this.Function = this.statusRibbonTab;
        }

        /// <summary>
        /// Set by Suspend and cleared by Resume.
        /// </summary>
        public bool IsSuspended { get; private set; }

        public void Suspend()
        {
            this.IsSuspended = true;
        }

        public void Resume()
        {
            this.IsSuspended = false;
            // Resuming re-initialises the view and reloads the connection list, matching the setup
            // the constructor does.
            this.View.Init();
            this.View.MainConnections = this.Model.Connections;
        }

        protected override void OnFunctionChanged(IFunction function)
        {
            base.OnFunctionChanged(function);

            // A null function leaves nothing to show or hide.
            if (function == null)
            {
                return;
            }

            function.Visible = this.Model.IsFunctionEnabled;
        }

        protected override void Activate()
        {
            base.Activate();

            // Messaging is displayed on every activation, not only when the messaging model raises
            // MessagingChanged.
            this.DisplayMessaging();
            this.View.ShowAvailableNetworks += this.view_ShowAvailableNetworks;
            this.View.UnlockSim += this.view_UnlockSim;
            // Like the two handlers above, these two are detached in Deactivate.
            this.View.UnlockDevice += this.ViewOnUnlockDevice;
            View.CallNotifier += CallNotifier;
        }

        protected override void Deactivate()
        {
            base.Deactivate();

            // Each removal mirrors an addition in Activate, so the view's handlers do not pile up
            // across repeated activations.
            this.View.ShowAvailableNetworks -= this.view_ShowAvailableNetworks;
            this.View.UnlockSim -= this.view_UnlockSim;
            this.View.UnlockDevice -= this.ViewOnUnlockDevice;
            View.CallNotifier -= CallNotifier;
        }

        private void model_MessagingChanged()
        {
            this.DisplayMessaging();
        }

        private void DisplayMessaging()
        {
            // Nothing is shown when messaging is off for the Status panel location, or when the
            // view does not implement IMessagingView.
            if (!this.messagingModel.IsMessagingEnabledFor(L0MessagePanelLocation.Status))
            {
                return;
            }

            var dmlview = this.View as IMessagingView;

            if (dmlview != null)
            {
                dmlview.DisplayMessaging(this.messagingModel.MessagingObject);
            }
        }

        private void lockingModel_LockingChanged()
        {
            // Function holds the status tab set in the constructor, and it is disabled whenever
            // LockView reports the Status view as locked.
            this.Function.IsEnabled = !this.lockingModel.LockView("Status");
        }

        public void ChangeAbcBehaviour(SwitchingBehaviourMode mode)
        {
            this.abcModel.SetAbcBehaviour(mode);
        }

        public void ShowAbcHtmlHelp()
        {
            // Opens the ABC settings topic of the help file supplied by the core-GUI separation,
            // with the switching presenter's current view as the owner.
            DisplayMessages.ShowHelp(
                this.switchingPresenter.CurrentView,
                this.coreGuiSeparation.EnvironmentLanguagesHelpfileMobileConnect,
                HelpNavigator.Topic,
                QualaliaHelpTopics.AbcSettings);
        }

        public void SetVpnOptions(SwitchingOptions options)
        {
            this.switchingOptionsModel.SetVpnOptions(options);
        }

        public void SetCorporateVpnOption(YesNoOptions option)
        {
            // Only Yes turns the corporate scenario on, and every other option turns it off.
            this.abcModel.InCorporateScenario = option == YesNoOptions.Yes;
        }

        public void TurnAbcOn()
        {
            this.abcModel.TurnAbcOn();
        }
    }
}
