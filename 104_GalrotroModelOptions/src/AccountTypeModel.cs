/*
 * Serves the account-type option page by forwarding to an account and market segment requester
 * that is fetched once from the core instance provider. Locking is tied to the LockAccountType
 * flag.
 */
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Contracts.Model;

namespace Galrotro.Model.Options
{
    using Data;

    internal class AccountTypeModel : OptionsModelBase, IAccountTypeModel
    {
        private readonly IAccountAndMarketSegmentRequester accountsRequester;

        internal AccountTypeModel(ICoreInstanceProvider coreInstanceProvider)
            : base(LockMode.LockAccountType)
        {
            accountsRequester = coreInstanceProvider.GetInstanceOf<IAccountAndMarketSegmentRequester>();
        }

        public override bool IsAvailable
        {
            get
            {
                // The page is offered only while the requester reports the market segment as
                // changeable.
                return accountsRequester.IsMarketSegmentChangeable;
            }
        }

        public IAccountAndMarketSegmentViewData GetAccountAndMarketSegmentViewData()
        {
            return accountsRequester.SupplyAccountAndMarketSegments();
        }

    }
}
