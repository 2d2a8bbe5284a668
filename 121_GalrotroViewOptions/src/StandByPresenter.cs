/*
 * Loads the model's Standby flag into the view on Init and writes the view's value back to the
 * model on DialogResultOk.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Options
{
    class StandByPresenter : DialogPagePresenterBase<IStandbyOrHibernateView, IStandbyOrHibernateModel>
    {
        public StandByPresenter(IStandbyOrHibernateView page, IStandbyOrHibernateModel model)
            : base(page, model, OptionPresenterNames.StandBy)
        {

        }

        public override void DialogResultOk()
        {
            // The model is updated before the base handler runs.
            this.Model.Standby = this.View.Standby;
            base.DialogResultOk();

        }

        public override void Init()
        {
            this.View.Standby = this.Model.Standby;
            base.Init();
        }
    }
}
