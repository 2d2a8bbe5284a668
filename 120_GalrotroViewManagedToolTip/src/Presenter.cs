/*
 * Binds the model's tooltip location to the shared handler. The constructor passes in the toolbar,
 * copies the current location, then subscribes so later model changes reach the handler.
 */
using Galrotro.Base.Contracts;
using Galrotro.Contracts.Model;

namespace Galrotro.View.ManagedToolTip
{
    public class Presenter
    {
        private readonly IManagedToolTipModel model;

        public Presenter(IManagedToolTipModel model, Galrotro.Contracts.View.IToolbar toolbar)
        {
            this.model = model;

            // If the model's location equals the handler's current one, the location setter
            // returns early. The toolbar setter's own reapply is then what brings the new toolbar
            // in line.
            ManagedToolTipHandler.Instance.Toolbar = toolbar;
            ManagedToolTipHandler.Instance.ToolTipLocation = this.model.ToolTipLocation;

            this.model.ToolTipLocationChanged += new MisaliaAction(
                delegate()
                {
                    // Because the handler is a singleton, a second Presenter replaces its toolbar
                    // and adds another subscriber.
                    ManagedToolTipHandler.Instance.ToolTipLocation = this.model.ToolTipLocation;
                });
        }
    }
}
