/*
 * Shows the model's alerts in the view once on construction, then again whenever the model raises
 * AlertsChanged, but only when the model is configured.
 */
using System.Threading;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.VsraPushingUpdates
{
    internal sealed class VsraUpdatesPresenter : PresenterBase<IVsraUpdatesView, IVsraUpdatesModel>, IViewPlugin
    {
        private readonly SynchronizationContext synchronizationContext;

        public VsraUpdatesPresenter(IVsraUpdatesView view, IVsraUpdatesModel model) : base(view, model)
        {
            // An unconfigured model gets no initial display and no change subscription.
            if (!IsConfigured()) return;

            // Captured on the constructing thread; Send runs each redraw synchronously there, so
            // AlertsChanged raised on another thread still updates the controls on this one.
            synchronizationContext = SynchronizationContext.Current;
            View.DisplayAlerts(Model.HasNewAlerts, Model.Alerts);

            Model.AlertsChanged += () => synchronizationContext.Send(
                state =>
                {
                    View.DisplayAlerts(Model.HasNewAlerts, Model.Alerts);
                }, null);
        }

        public bool IsConfigured()
        {
            return Model.IsConfigured;
        }

        public IUserControl Content
        {
            get { return View as IUserControl; }
        }
    }
}
