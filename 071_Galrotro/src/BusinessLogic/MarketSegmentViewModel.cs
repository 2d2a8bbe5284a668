/*
 * Holds a market segment's name, account type, access, index, display name and description as
 * values fixed at construction, since every setter is private and only the constructor assigns
 * them.
 */
namespace Galrotro.BusinessLogic
{
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Data;

    internal sealed class MarketSegmentViewModel : IMarketSegmentViewModel
    {
        /// <summary>
        /// Arguments are positional: access comes third and index fourth, before displayName and
        /// description, so the two string arguments after index must not be swapped.
        /// </summary>
        public MarketSegmentViewModel(string name, AccountType accountType, MarketSegmentAccess access, int index, string displayName, string description)
        {
            this.Name = name;
            this.AccountType = accountType;
            this.DisplayName = displayName;
            this.Access = access;
            this.Description = description;
            this.Index = index;
        }

        public AccountType AccountType { get; private set; }

        public string DisplayName { get; private set; }

        public MarketSegmentAccess Access { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public int Index { get; private set; }
    }
}
