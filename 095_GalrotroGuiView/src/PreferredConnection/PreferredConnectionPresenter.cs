/*
 * Adds the preferred-connection behaviour on top of ConnectionPresenterBase. The constructor
 * checks abcModel, hands all collaborators to the base class, initialises the view and sets
 * IsActive. Activate copies the model's connection list into the view and subscribes to the view's
 * network, unlock and notifier events, to the model's list changes and to ABC mode changes.
 * Deactivate removes those same subscriptions.
 */
using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.PreferredConnection
{
  internal sealed class PreferredConnectionPresenter : ConnectionPresenterBase
  {
    private readonly IAbcModel abcModel;

    public PreferredConnectionPresenter(IConnectionViewBase view, IStatusModel model, IAbcModel abcModel,
      IDialUpPresenter dialUpPresenter, ISwitchingPresenter switchingPresenter) : base(view, model,
        abcModel, dialUpPresenter, switchingPresenter)
    {
      // The base constructor has already run with abcModel at this point, so this check guards
      // only this class's own field.
      if (abcModel == null)
      {
        throw new ArgumentNullException("abcModel");
      }
      this.abcModel = abcModel;
      base.View.Init();
      base.IsActive = true;
    }

    protected override void Activate()
    {
      base.Activate();

      // Assigning MainConnections makes PreferredConnectionView subscribe to every connection in
      // the list and pick the one to display.
      base.View.MainConnections = base.Model.Connections;
      base.View.ShowAvailableNetworks += view_ShowAvailableNetworks;
      base.View.UnlockSim += view_UnlockSim;
      base.View.UnlockDevice += ViewOnUnlockDevice;
      base.View.CallNotifier += CallNotifier;

      // Handlers attached here are detached in Deactivate.
      base.Model.ConnectionsListChanged += model_ConnectionListChanged;
      abcModel.AbcModeChanged += abcModel_AbcModeChanged;
    }

    protected override void Deactivate()
    {
      // Every handler added in Activate is removed here. Any new subscription added in Activate
      // needs a matching removal here, or each later activation adds another copy of the handler
      // to the event.
      base.Deactivate();

      base.Model.ConnectionsListChanged -= model_ConnectionListChanged;
      base.View.ShowAvailableNetworks -= view_ShowAvailableNetworks;
      base.View.UnlockSim -= view_UnlockSim;
      abcModel.AbcModeChanged -= abcModel_AbcModeChanged;
      base.View.UnlockDevice -= ViewOnUnlockDevice;
      base.View.CallNotifier -= CallNotifier;
    }
  }
}
