/*
 * Options presenter for the account-type page. Init loads market-segment data from the model into
 * the view. On OK, a changed segment is applied only after the user answers yes to the restart
 * message, and the model is then flagged for restart.
 */
using Galrotro.Core.Contracts;
using Galrotro.CommonDialogs;
using Galrotro.Data;
using MessageID = Galrotro.Base.Contracts.MessageID;
using Galrotro.Gui.Interfaces;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.Options
{
    internal class AccountTypePresenter : DialogPagePresenterBase<IAccountTypeView, IAccountTypeModel>
    {
        internal AccountTypePresenter(IAccountTypeView page, IAccountTypeModel model)
            : base(page, model, OptionPresenterNames.AccountType)
        {
        }

        public override void Init()
        {
            View.Init();
            View.MarketSegmentViewData = Model.GetAccountAndMarketSegmentViewData();
            // View.Init runs here and again inside base.Init, which also sets Enabled from the
            // lock state.
            base.Init();
        }

        public override void DialogResultOk()
        {
            // Restart is cleared first so that every early return below leaves it false; it
            // becomes true only after the data is set.
            Model.Restart = false;

            if (View.MarketSegmentViewData == null)
            {
                return;
            }

            if (!View.MarketSegmentViewData.IsMarketSegmentChanged)
            {
                return;
            }

            bool yes = DisplayMessages.ShowInformationMessage(MessageID.PleaseRestartApplicationToChangeTheMarketSegment);
            
            if (!yes)
            {
                return;
            }

            View.MarketSegmentViewData.SetData();
            Model.Restart = true;
        }
    }
}
