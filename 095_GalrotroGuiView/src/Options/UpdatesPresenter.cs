/*
 * Connects the updates page to its model. The page's check-now event is forwarded to the model.
 * Init loads the model's mode into the view.
 */
using Galrotro.Contracts.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.Options
{
    internal class UpdatesPresenter : DialogPagePresenterBase<IUpdatesView, IUpdatesModel>
    {
        internal UpdatesPresenter(IUpdatesView page, IUpdatesModel model)
            : base(page, model, OptionPresenterNames.Updates)
        {
            page.CheckUpdatesNow += CheckUpdatesNow;
        }

        private void CheckUpdatesNow()
        {
            Model.CheckUpdatesNow();
        }

        public override void DialogResultOk()
        {
            // The view's mode is written back to the model only here, on OK, before the base class
            // completes its own handling.
            Model.Updates = View.Updates;

            base.DialogResultOk();
        }

        public override void Init()
        {
            View.Updates = Model.Updates;
            base.Init();
        }
    }
}
