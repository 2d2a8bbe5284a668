/*
 * Option page model for the account type, lockable through L0LockMode.AccountType. It is available
 * only when the core's account requester reports that the market segment can be changed, and it
 * gives the view the account and market segment data supplied by that requester.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.Model.Options
{
    internal class AccountTypeModel : OptionsModelBase, IAccountTypeModel
    {
        private readonly IAccountAndMarketSegmentRequester accountsRequester;

        internal AccountTypeModel(ICoreInstanceProvider coreInstanceProvider): base(coreInstanceProvider, L0LockMode.AccountType)
        {
            accountsRequester = coreInstanceProvider.GetInstanceOf<IAccountAndMarketSegmentRequester>();
        }

        public override bool IsAvailable
        {
            get
            {
                return accountsRequester.IsMarketSegmentChangeable;
            }
        }

        public IAccountAndMarketSegmentViewData GetAccountAndMarketSegmentViewData()
        {
            return accountsRequester.SupplyAccountAndMarketSegments();
        }
    }
}
