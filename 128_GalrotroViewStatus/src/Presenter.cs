/*
 * Presenter for the status view. It builds on ConnectionPresenterBase, fills the view with the
 * model's connections, and subscribes to ABC-mode, connection-list, messaging and locking changes.
 * It creates a status ribbon tab with two child presenters for that tab's ABC and connection-type
 * groups, then makes the tab its Function. View events are attached in Activate and removed in
 * Deactivate. The public methods forward ABC, VPN and corporate-scenario choices to the models.
 * Resume repeats the constructor's view setup.
 */
using System;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
    internal sealed class Presenter : ConnectionPresenterBase, IMainPresenter
    {
        private readonly IAbcModel abcModel;
        private readonly ISwitchingOptionsModel switchingOptionsModel;
        private readonly IDelayOptionsModel delayOptionsModel;
        private readonly ILockingModel lockingModel;
        private readonly IMessagingModel messagingModel;
        private readonly StatusRibbonTab statusRibbonTab;
        private readonly AbcPresenter abcPresenter;
        private readonly ShowConnectionStatusPresenter showConnectionStatusPresenter;
        public bool IsSuspended { get; private set; }

        public Presenter(IConnectionViewBase view, IStatusModel model, IAbcModel abcModel, IMessagingModel messagingModel,
                         IDelayOptionsModel delayOptionsModel,
                         ISwitchingOptionsModel switchingOptionsModel, IVpnModel vpnModel,
                         IConnectionsModel managedConnectionsModel, IDialUpPresenter dialUpPresenter,
                         ISwitchingPresenter switchingPresenter, string displayName, ILockingModel lockingModel,
                         IToolbar toolbar)
            : base(view, model, abcModel, dialUpPresenter, switchingPresenter, displayName)
        {
            this.abcModel = abcModel;
            this.delayOptionsModel = delayOptionsModel;
            this.switchingOptionsModel = switchingOptionsModel;
            this.messagingModel = messagingModel;

            // Init must come before the connections are assigned, because the setter refreshes the
            // container that Init has just collapsed.
            View.Init();
            View.MainConnections = Model.Connections;

            this.abcModel.AbcModeChanged += abcModel_AbcModeChanged;
            Model.ConnectionsListChanged += model_ConnectionListChanged;

            this.messagingModel.MessagingChanged += model_MessagingChanged;

            this.lockingModel = lockingModel;
            this.lockingModel.LockingChanged += lockingModel_LockingChanged;
            // The same locking handler also runs when the model raises GetLocking.
            Model.GetLocking += lockingModel_LockingChanged;

            statusRibbonTab = new StatusRibbonTab(toolbar);
            abcPresenter = new AbcPresenter(this.abcModel, vpnModel, this.lockingModel, statusRibbonTab.AbcRibbonGroup,
                                            statusRibbonTab.AbcRibbonGroup.AbcOffTool,
                                            statusRibbonTab.AbcRibbonGroup.AbcOnTool,
                                            statusRibbonTab.AbcRibbonGroup.AbcPromptTool,
                                            statusRibbonTab.AbcRibbonGroup.AbcAutoTool,
                                            statusRibbonTab.AbcRibbonGroup.CorporateVpnTool,
                                            statusRibbonTab.AbcRibbonGroup.AbcModeOptionSet);
            // Each tool of the connection-types group is passed separately, together with the
            // managed-connections model and the locking model.
            showConnectionStatusPresenter = new ShowConnectionStatusPresenter(managedConnectionsModel, Model,
                                                                              this.lockingModel,
                                                                              statusRibbonTab.
                                                                                  ConnectionTypesRibbonGroup,
                                                                              statusRibbonTab.
                                                                                  ConnectionTypesRibbonGroup.
                                                                                  ManageLanTool,
                                                                              statusRibbonTab.
                                                                                  ConnectionTypesRibbonGroup.
                                                                                  ManageWwanTool,
                                                                              statusRibbonTab.
                                                                                  ConnectionTypesRibbonGroup.
                                                                                  ManageWebSessionsTool,
                                                                              statusRibbonTab.
                                                                                  ConnectionTypesRibbonGroup.
                                                                                  ManageWiFiTool,
                                                                              statusRibbonTab.
                                                                                  ConnectionTypesRibbonGroup.
                                                                                  ManageDialUpTool);
            // The ribbon tab becomes this presenter's Function, which the locking handler enables
            // or disables.
            Function = statusRibbonTab;
        }
        public void Suspend()
        {
            // Only the flag changes, and the view keeps its current content until Resume.
            IsSuspended = true;
        }

        public void Resume()
        {
            IsSuspended = false;
            // Resuming rebuilds the view from the model's current connections, the same way the
            // constructor does.
            View.Init();
            View.MainConnections = Model.Connections;
        }

        protected override void OnFunctionChanged(IFunction function)
        {
            base.OnFunctionChanged(function);

            // A null function gets only the base handling.
            if (function == null)
            {
                return;
            }

            // The tab's visibility follows the model's IsFunctionEnabled at the moment of the
            // change.
            function.Visible = Model.IsFunctionEnabled;
        }

        protected override void Activate()
        {
            base.Activate();
            // Messaging is refreshed on every activation, so it reflects any model change made
            // while inactive.
            DisplayMessaging();
            View.ShowAvailableNetworks += view_ShowAvailableNetworks;
            View.UnlockSim += view_UnlockSim;
            View.UnlockDevice += ViewOnUnlockDevice;
        }

        protected override void Deactivate()
        {
            base.Deactivate();
            // These must mirror Activate. Two Activate calls without a Deactivate between them
            // would attach each handler twice, and it would then run twice per event.
            View.ShowAvailableNetworks -= view_ShowAvailableNetworks;
            View.UnlockSim -= view_UnlockSim;
            View.UnlockDevice -= ViewOnUnlockDevice;
        }

        private void model_MessagingChanged(object sender, EventArgs e)
        {
            DisplayMessaging();
        }

        #region Display Messaging

        private void DisplayMessaging()
        {
            // When messaging is disabled for the Status location, the method returns without
            // hiding anything, so the view keeps whatever message it already showed.
            if (!messagingModel.IsMessagingEnabledFor(MessagePanelLocation.Status))
            {
                return;
            }

            // A view that does not implement IMessagingView is skipped silently.
            var messagingView = View as IMessagingView;

            if (messagingView != null)
            {
                messagingView.DisplayMessaging(messagingModel.MessagingObject);
            }
        }

        #endregion

        private void lockingModel_LockingChanged(object sender, EventArgs e)
        {
            // If the locking model locks the "Status" view, the ribbon function is disabled.
            // Otherwise it is enabled.
            Function.IsEnabled = !lockingModel.LockView("Status");
        }

        public void ChangeAbcBehaviour(SwitchingBehaviourMode mode)
        {
            abcModel.SetAbcBehaviour(mode);
        }

        public void ShowAbcHtmlHelp()
        {
            abcModel.ShowAbcHtmlHelp();
        }

        #region VPN

        public void SetVpnOptions(SwitchingOptions options)
        {
            switchingOptionsModel.SetVpnOptions(options);
        }
        #endregion

        #region Corporate scenario
        public void SetCorporateVpnOption(YesNoOptions option)
        {
            // Any option other than Yes sets the corporate scenario to false.
            abcModel.InCorporateScenario = (option == YesNoOptions.Yes);
        }
        #endregion
        
        public void TurnAbcOn()
        {
            abcModel.TurnAbcOn();
        }

    }
}
