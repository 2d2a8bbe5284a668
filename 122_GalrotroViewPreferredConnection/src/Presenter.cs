/*
 * A presenter that connects a connection view to the status model and an abc model through
 * ConnectionPresenterBase. The constructor rejects a null abcModel, calls View.Init and then sets
 * IsActive to true. Activate pushes the model's connection list into the view and subscribes to
 * view requests, list changes and abc mode changes. Deactivate removes those same subscriptions.
 */
using System;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.View.Shared;

namespace Galrotro.View.PreferredConnection
{
    /// <summary>
    /// Presenter for PreferredConnNet and DualModeConnNet views. 
    /// </summary>
    sealed class Presenter : ConnectionPresenterBase
    {
        private readonly IAbcModel abcModel;

        /// <param name="view">IPreferredConnection or IDualModeConnection view.</param>
        /// <param name="model">IStatusModel model</param>
        /// <param name="abcModel">IAbcModel model</param>
        /// <param name="dialUpPresenter"> dial up presenter</param>
        /// <param name="switchingPresenter">switching presenter</param>
        public Presenter(Contracts.View.IConnectionViewBase view,
                         IStatusModel model,
                         IAbcModel abcModel,
                         Contracts.Common.IDialUpPresenter dialUpPresenter,
                         Contracts.Presenter.ISwitchingPresenter switchingPresenter)
            : base(view, model, abcModel, dialUpPresenter, switchingPresenter)
        {
            // The base constructor has already received abcModel by the time this check throws.
            if(abcModel == null)
            {
                throw new ArgumentNullException("abcModel");
            }

            this.abcModel = abcModel;
            // View.Init runs before IsActive is set to true.
            View.Init();

            IsActive = true;
        }

        protected override void Activate()
        {
            base.Activate();
            
            // On PreferredConnectionView this assignment unsubscribes from the previous list,
            // subscribes to the new one and chooses the connection to display.
            View.MainConnections = Model.Connections;
            
            View.ShowAvailableNetworks += view_ShowAvailableNetworks;
            View.UnlockSim += view_UnlockSim;
          
			Model.ConnectionsListChanged += model_ConnectionListChanged;
			abcModel.AbcModeChanged += abcModel_AbcModeChanged;
        }

        protected override void Deactivate()
        {
            // Removes the four handlers Activate added. The two methods must stay paired, or a
            // handler would be attached twice after another activation.
            base.Deactivate();
            
			Model.ConnectionsListChanged -= model_ConnectionListChanged;
           
            View.ShowAvailableNetworks -= view_ShowAvailableNetworks;
            View.UnlockSim -= view_UnlockSim;
            abcModel.AbcModeChanged -= abcModel_AbcModeChanged;
        }
    }
}
