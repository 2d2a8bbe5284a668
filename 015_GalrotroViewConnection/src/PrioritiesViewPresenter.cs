/*
 * Connects the connection priorities page view to the connections model. The constructor hands the
 * model its dial-up profiles and WLAN connector, initialises it, pushes its profile lists and rank
 * modules into the view, and then subscribes to events on the view, the model and the rank mover.
 * View events for moving, selecting, editing and choosing the current setting go to the mover, the
 * model or an editor. Model and mover events push fresh lists, selections or positions back into
 * the view. Module and profile selections are raised again through the presenter's own two events.
 */
namespace Galrotro.View.Connection
{
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;
    using Galrotro.Gui.Interfaces.Adapter;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.Model;
    using Galrotro.Gui.Interfaces.Presenter;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.LogEngine;
    using IConnectionProfile = Galrotro.Gui.Interfaces.Common.IConnectionProfile;

    internal class PrioritiesViewPresenter
    {
        private readonly IConnectionPageView view;
        private readonly IConnectionsModel model;
        private readonly IAbcModel abcModel;
        private readonly IRankModuleMoving rankModuleMoving;
        private readonly IStatusModel statusModel;
        private readonly IProgressbarAdapter progressbarAdapter;
        private readonly IGuiVisibles guiVisibles;
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IDialUpPresenter dialUpPresenter;
        private readonly ISwitchingPresenter switchingPresenter;
        private readonly IDisplayResolution displayResolutionProvider;
        private readonly IWlanLogicModel wlanLogic;
        private readonly IControlPanelLogicModel controlPanelLogic;
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiChange);

        internal PrioritiesViewPresenter(IDisplayResolution displayResolutionProvider,
            IConnectionPageView view,
            IConnectionsModel model,
            IStatusModel statusModel,
            IAbcModel abcModel,
            IRankModuleMoving rankModuleMoving,
            IDialUpPresenter dialUpPresenter,
            ISwitchingPresenter switchingPresenter,
            IProgressbarAdapter progressbarAdapter,
            ICoreInstanceProvider coreInstanceProvider,
            IWlanLogicModel wlanLogic,
            IControlPanelLogicModel controlPanelLogic)
        {
            this.wlanLogic = wlanLogic;
            this.displayResolutionProvider = displayResolutionProvider;
            this.view = view;
            this.model = model;
            this.abcModel = abcModel;
            this.rankModuleMoving = rankModuleMoving;
            this.statusModel = statusModel;
            this.dialUpPresenter = dialUpPresenter;
            this.switchingPresenter = switchingPresenter;
            this.progressbarAdapter = progressbarAdapter;
            this.coreInstanceProvider = coreInstanceProvider;
            // Taken from the core provider rather than the constructor, and used only for the
            // mobile profile dialog.
            this.guiVisibles = coreInstanceProvider.GetInstanceOf<IGuiVisibles>();
            this.controlPanelLogic = controlPanelLogic;

            // The dial-up presenter must also implement IDialUpConnector, or the next call fails
            // on a null connector.
            var connector = this.dialUpPresenter as IDialUpConnector;
            // Dial-up profiles and the WLAN logic are handed over before InitFromData so that
            // initialisation already sees their profiles.
            this.model.TransferCurrentDialUpProfiles(connector.DialUpModel);
            this.model.SetWlanConnector(this.wlanLogic);

            // init model: before the view, which shows the lists as they are when it gets them
            this.model.InitFromData();

            // init view
            view.ProfileLists = model.ProfileLists;
            // This is attached before ServiceModules is set, so any selection change the view
            // raises while taking the modules already reaches the handler.
            view.SelectedServiceModuleChanged += ViewSelectedServiceModuleChanged;
            view.ServiceModules = model.RankModules;
            view.ShowListSelection(model.SelectedRoamingSituation);
            view.ShowEditDialog += OnShowEditDialog;
            view.SelectedProfileChanged += ViewSelectedProfileChanged;
            view.MoveSelectedItem += Move;
            view.CurrentSettingSelected += OnCurrentSettingSelected;

            // The model and mover handlers come after initialisation, so changes made during
            // InitFromData do not reach the half-built view.
            this.model.ModuleListChanged += ConnectionListChanged;
            this.model.SelectedRoamingSituationChanged += model_SelectedRoamingSituationChanged;
            this.model.ProfileListChanged += ProfileListChanged;
            this.rankModuleMoving.Moved += Moved;
        }

        /// <summary>
        /// Raised with the newly selected module, which can be null when the view clears its
        /// selection.
        /// </summary>
        public event Action<IL0RankModule> SelectedServiceModuleChanged;

        /// <summary>
        /// Raised with the profile the view now reports as selected.
        /// </summary>
        public event Action<IConnectionProfile> SelectedProfileChanged;

        private void ExecuteEditDialUpConnection(string entryName)
        {
            this.dialUpPresenter.DisplayEditDialog(entryName, this.switchingPresenter.ActiveForm);
        }

        private void Move(PriorizationDirection direction)
        {
            // The result comes back through the mover's Moved event rather than from this call.
            this.rankModuleMoving.Move(direction, this.view.SelectedModule);
        }

        private void Moved(PriorizationChangedEventArgs<IL0RankModule> pe)
        {
            // The view first moves the item, and then the up/down panel is refreshed from its new
            // position, so the arrows match a module now at the top or bottom.
            this.view.ModuleMoved(pe.Direction, pe.Item);
            this.view.UpdateUpDownPanel(this.rankModuleMoving.PositionOf(pe.Item));
        }

        private void OnCurrentSettingSelected(IConnectionProfile profile)
        {
            this.model.SetCurrentProfile(profile);
            // The status model is told after the model has stored the new current profile.
            this.statusModel.MobileProfilesChanged();
        }

        private void ViewSelectedServiceModuleChanged(IL0RankModule module)
        {
            // A cleared selection leaves the up/down panel as it was, but the null module is still
            // passed on below.
            if (module != null)
            {
                this.view.UpdateUpDownPanel(this.rankModuleMoving.PositionOf(module));
            }

            // The check covers the case where no one has subscribed yet.
            if (this.SelectedServiceModuleChanged != null)
            {
                this.SelectedServiceModuleChanged(module);
            }
        }

        private void OnShowEditDialog(IConnectionProfile profile)
        {
            // WLAN (preferred and other) and WiMAX profiles share the Wi-Fi editor and dial-up has
            // its own dialog. Every other bearer is assumed to be a mobile profile, and the cast
            // fails for any other type.
            if (profile.Bearer == RankModuleType.WLAN || profile.Bearer == RankModuleType.OtherWLAN || profile.Bearer == RankModuleType.WimaxProfile)
            {
                this.wlanLogic.EditExistingProfile(profile.Name);
            }
            else if (profile.Bearer == RankModuleType.DialUpProfile)
            {
                this.ExecuteEditDialUpConnection(profile.Name);
            }
            else
            {
                var mobileConnectionProfile = (IMobileConnectionProfile)profile;
                this.OpenMobileOptionsView(mobileConnectionProfile);
            }
        }

        private void OpenMobileOptionsView(IMobileConnectionProfile mobileConnectionProfile)
        {
            // The dialog edits, and the save stores, the custom profile the model returns, not the
            // profile passed in.
            mobileConnectionProfile = this.model.CreateCustomProfile(mobileConnectionProfile);

            var profileView = new MobileConnectionProfileView(
                    this.displayResolutionProvider,
                    this.guiVisibles,
                    mobileConnectionProfile,
                    this.model.IsVpnConfigured,
                    this.abcModel.HasCorporateAnchorpoint,
                    this.OpenNetworkProperties,
                    this.coreInstanceProvider,
                    this.progressbarAdapter);

            // Cancel leaves the model unchanged, and the status model is not notified.
            if (profileView.ShowDialog() == DialogResult.OK)
            {
                this.model.SaveProfile(mobileConnectionProfile);
                this.statusModel.MobileProfilesChanged();
            }
        }

        private void OpenNetworkProperties()
        {
            this.controlPanelLogic.OpenNetworkPropertiesControlPanel();
        }

        /// <summary>
        /// A new profile of the selected module in its dialog, whose OK lists it. Of the model's
        /// modules the core makes profiles for the mobile one only.
        /// </summary>
        internal void AddConnectionSettings()
        {
            var module = this.view.SelectedModule;
            // Without a selection, or with any other module type, the call does nothing.
            if (module != null && module.ModuleType == RankModuleType.OnlineGeneric)
            {
                this.OpenMobileOptionsView(this.model.CreateMobileProfile(module.ModuleType));
            }
        }

        /// <summary>
        /// The model deletes nothing while no profile is selected.
        /// </summary>
        internal void DeleteProfile()
        {
            this.model.DeleteProfile(this.view.SelectedProfile);
        }

        /// <summary>
        /// The Guid argument is ignored; the selected profile is read back from the view.
        /// </summary>
        private void ViewSelectedProfileChanged(Guid obj)
        {
            var profile = this.view.SelectedProfile;
            if (this.SelectedProfileChanged != null)
            {
                this.SelectedProfileChanged(profile);
            }
        }

        private void ConnectionListChanged()
        {
            // The whole module list is handed over again instead of being patched.
            this.view.ServiceModules = this.model.RankModules;
        }

        private void model_SelectedRoamingSituationChanged()
        {
            this.view.ShowListSelection(this.model.SelectedRoamingSituation);
        }

        private void ProfileListChanged(Guid value)
        {
            // Failures while refreshing the view are logged at Error level and not rethrown, so
            // they do not propagate into the model that raised the event.
            try
            {
                this.logger.Log(TraceLevel.Verbose, "Connection.Presenter.ProfileListChanged {0}", value);
                this.view.ProfileLists = this.model.ProfileLists;
                // The view then shows the profiles for the Guid that came with the change.
                this.view.ShowProfiles(value);
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }
    }
}
