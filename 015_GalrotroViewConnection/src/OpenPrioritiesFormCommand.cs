using System;
using System.Windows.Forms;
using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.Shared;
using IConnectionProfile = Galrotro.Gui.Interfaces.Common.IConnectionProfile;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// Opens a modeless priorities window and hands every stored dependency to its presenter.
    /// It is also the connection commands' presenter: their model's work goes to the connections
    /// model, the work on the selection to the priorities window that is open.
    /// </summary>
    internal class OpenPrioritiesFormCommand : ICommand, IConnectionPresenter
    {
        private readonly IDisplayResolution displayResolutionProvider;
        private readonly IConnectionsModel model;
        private readonly IRankModuleMoving rankModuleMoving;
        private readonly IStatusModel statusModel;
        private readonly IAbcModel abcModel;
        private readonly IProgressbarAdapter progressbarAdapter;
        private readonly ICoreInstanceProvider coreInstanceProvider;
        private readonly IDialUpPresenter dialUpPresenter;
        private readonly ISwitchingPresenter switchingPresenter;
        private readonly IManagedToolTipLogicModel managedToolTip;
        private readonly IWlanLogicModel wlanLogic;
        private readonly IControlPanelLogicModel controlPanelLogic;

        /// <summary>
        /// The presenter of the window opened or activated last, while it is open; null while none is.
        /// </summary>
        private PrioritiesViewPresenter openPresenter;

        /// <summary>
        /// The tag arguments are ignored. Each call builds a new form and presenter, so repeated
        /// calls open separate windows.
        /// </summary>
        public void Execute(params object[] tag)
        {
            var prioritiesForm = new PrioritiesForm(this.managedToolTip, this.displayResolutionProvider);
            
            // The form is created first because its constructor builds the view that is passed
            // here. Argument order differs from this class's constructor order, so match the
            // parameters by type.
            var viewPresenter = new PrioritiesViewPresenter(this.displayResolutionProvider, prioritiesForm.View, this.model, this.statusModel, this.abcModel, this.rankModuleMoving, this.dialUpPresenter, this.switchingPresenter, this.progressbarAdapter, this.coreInstanceProvider, this.wlanLogic, this.controlPanelLogic);
            viewPresenter.SelectedProfileChanged += profile => this.SelectedProfileChanged?.Invoke(profile);
            viewPresenter.SelectedServiceModuleChanged += module => this.SelectedServiceModuleChanged?.Invoke();
            prioritiesForm.Activated += (sender, e) => this.openPresenter = viewPresenter;
            prioritiesForm.FormClosed += (sender, e) =>
                {
                    if (this.openPresenter == viewPresenter)
                    {
                        this.openPresenter = null;
                    }
                };
            this.openPresenter = viewPresenter;
            prioritiesForm.Show();
        }

        public event Action<IConnectionProfile> SelectedProfileChanged;

        public event Action SelectedServiceModuleChanged;

        /// <summary>
        /// The commands' presenter has no page of its own: each window shows its list.
        /// </summary>
        public Control ContentControl
        {
            get { return null; }
        }

        public bool IsActive { get; set; }

        public string DisplayName
        {
            get { return StringsResolverProxy.GetString(Strings.ConnectionPriorityTabName); }
        }

        /// <summary>
        /// The model tells every open window which list it shows now.
        /// </summary>
        public void SwitchConnectionList(RoamingSituation roamingSituation)
        {
            this.model.SwitchHomeAbroad(roamingSituation);
        }

        public void SwitchManageStatus(Galrotro.Data.RankModuleType bearer, bool manage)
        {
            this.model.SwitchManageStatus(bearer, manage);
        }

        public void ExecuteEditDialUpConnection(string entryName)
        {
            this.dialUpPresenter.DisplayEditDialog(entryName, this.switchingPresenter.ActiveForm);
        }

        /// <summary>
        /// Without an open window there is no selection, and nothing is deleted.
        /// </summary>
        public void DeleteProfile()
        {
            if (this.openPresenter != null)
            {
                this.openPresenter.DeleteProfile();
            }
        }

        public void AddConnectionSettings()
        {
            if (this.openPresenter != null)
            {
                this.openPresenter.AddConnectionSettings();
            }
        }

        /// <summary>
        /// Stores the arguments as given, with no null checks. A null only fails later, when
        /// Execute uses it.
        /// </summary>
        internal OpenPrioritiesFormCommand(IDisplayResolution displayResolutionProvider, IConnectionsModel model, IRankModuleMoving rankModuleMoving, IStatusModel statusModel, IAbcModel abcModel, IDialUpPresenter dialUpPresenter, ISwitchingPresenter switchingPresenter, IProgressbarAdapter progressbarAdapter, ICoreInstanceProvider coreInstanceProvider, IManagedToolTipLogicModel managedToolTip, IWlanLogicModel wlanLogic, IControlPanelLogicModel controlPanelLogic)
        {
            this.displayResolutionProvider = displayResolutionProvider;
            this.model = model;
            this.rankModuleMoving = rankModuleMoving;
            this.statusModel = statusModel;
            this.abcModel = abcModel;
            this.progressbarAdapter = progressbarAdapter;
            this.coreInstanceProvider = coreInstanceProvider;
            this.dialUpPresenter = dialUpPresenter;
            this.switchingPresenter = switchingPresenter;
            this.managedToolTip = managedToolTip;
            this.wlanLogic = wlanLogic;
            this.controlPanelLogic = controlPanelLogic;
        }
    }
}
