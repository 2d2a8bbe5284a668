/*
 * Runs the software-conflicts options page: on Init it loads the model's data into the view, and
 * on OK it copies the view back into the model.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.Options
{
    internal class SoftwareConflictsPresenter : DialogPagePresenterBase<ISoftwareConflictsView, ISoftwareConflictsModel>
    {
        public override void DialogResultOk()
        {
            // The view fills a fresh data object rather than the one shown at Init, so the model
            // is set only from what the view reports.
            ISoftwareConflictsViewData viewData = Model.CreateCleanViewData();
            View.GetViewData(viewData);
            Model.SetModelFromViewData(viewData);
            base.DialogResultOk();
        }

        public override void Init()
        {
            ISoftwareConflictsViewData viewData = Model.GetViewData();
            View.SetViewData(viewData);
            base.Init();
        }

        internal SoftwareConflictsPresenter(
            ISoftwareConflictsView page,
            ISoftwareConflictsModel model)
            : base(page, model, OptionPresenterNames.SoftwareConflicts)
        { }
    }
}
