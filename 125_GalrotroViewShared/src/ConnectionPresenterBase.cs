/*
 * Links a connection view to a status model and relays calls between them: view requests such as
 * unlocking a SIM or opening the device-unlock URL go to the model, and model changes such as the
 * connection list or the mode status are pushed to the view. Requests for the UmtsGprsEdge service
 * type open the dial-up presenter's dialog instead of the model's network list. The constructors
 * only store the collaborators; none of the handlers is subscribed to any event here.
 */
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Shared
{
    public abstract class ConnectionPresenterBase : FunctionProviderBase<IConnectionViewBase, IStatusModel> 
    {
        private readonly IAbcModel abcModel;

        /// <summary>
        /// Protected and not readonly, so derived classes can replace it; its ActiveForm becomes
        /// the owner of the dial-up dialog.
        /// </summary>
        protected ISwitchingPresenter switchingPresenter;

        private readonly IDialUpPresenter Presenter;

        protected ConnectionPresenterBase(IConnectionViewBase view, IStatusModel model, IAbcModel abcModel, IDialUpPresenter presenter, ISwitchingPresenter switchingPresenter)
            : base(view, model)
        {
            this.abcModel = abcModel;
            Presenter = presenter;
            this.switchingPresenter = switchingPresenter;
        }

        protected ConnectionPresenterBase(IConnectionViewBase view, IStatusModel model, IAbcModel abcModel, IDialUpPresenter presenter, ISwitchingPresenter switchingPresenter, string displayName)
            : base(view, model, displayName)
        {
            this.abcModel = abcModel;
            Presenter = presenter;
            this.switchingPresenter = switchingPresenter;
        }

        protected void abcModel_AbcModeChanged()
        {
            View.ShowCurrentAbcState(abcModel.AbcStatusDescription);
        }

        /// <summary>
        /// Virtual so subclasses can change the routing; only UmtsGprsEdge goes to the dialog, and
        /// every other type is passed straight to the model.
        /// </summary>
        protected virtual void view_ShowAvailableNetworks(ServiceType type)
        {
            //Check to see if we want to show the Enhanced Switching screen 
            //instead of the Available Networks screen.
            if (type == ServiceType.UmtsGprsEdge)
            {
                Presenter.ShowDialog(switchingPresenter.ActiveForm);
            }
            else
            {
                Model.ViewAvailableNetworks(type);
            }
        }

        protected void view_UnlockSim(IMainConnection main)
        {
            Model.UnlockSim(main);
        }

        protected void model_ConnectionListChanged()
        {
            // Each change replaces the view's whole list with the model's current collection.
            View.MainConnections = Model.Connections;
        }

        /// <summary>
        /// The main argument is ignored; the model opens a single URL.
        /// </summary>
        protected void ViewOnUnlockDevice(IMainConnection main)
        {
            Model.OpenUnlockDeviceUrl();
        }

        public void CallNotifier()
        {
            Model.CallNotifier();
        }
    }
}
