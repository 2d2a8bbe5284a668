using Galrotro.CommonDialogs;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// Opens a modeless priorities window and hands every stored dependency to its presenter.
    /// </summary>
    internal class OpenPrioritiesFormCommand : ICommand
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
            prioritiesForm.Show();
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
