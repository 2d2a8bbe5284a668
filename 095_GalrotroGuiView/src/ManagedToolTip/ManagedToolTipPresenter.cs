/*
 * Keeps the tooltip view in step with its model: the constructor pushes the current location once,
 * then subscribes so that each ToolTipLocationChanged event pushes it again.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.ManagedToolTip
{
    internal class ManagedToolTipPresenter
    {
        private readonly IManagedToolTipLogicModel model;
        private readonly IManagedToolTipView view;

        /// <summary>
        /// Passes the location on as a whole; the view decides what each flag means.
        /// </summary>
        private void UpdateViewFromModel()
        {
            view.ToolTipLocation = model.ToolTipLocation;
        }

        internal ManagedToolTipPresenter(IManagedToolTipLogicModel model, IManagedToolTipView view)
        {
            this.model = model;
            this.view = view;

            UpdateViewFromModel();
            this.model.ToolTipLocationChanged += UpdateViewFromModel;
        }
    }
}
