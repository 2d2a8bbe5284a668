/*
 * Immutable description of one selectable market segment: its name, account type, access, index,
 * display name and description, exactly as given to the constructor. Every setter is private, so
 * the values cannot change after construction.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Platform;
using AccountType = Galrotro.Base.Contracts.AccountType;

namespace Galrotro.BusinessLogic
{
    sealed class MarketSegmentViewModel : IMarketSegmentViewModel
    {
        public MarketSegmentViewModel(string name, AccountType accountType, MarketSegmentAccess access, int index, string displayName, string description)
        {
            Name = name;
            AccountType = accountType;
            DisplayName = displayName;
            Access = access;
            Description = description;
            Index = index;
        }

        public AccountType AccountType { get; private set; }

        public string DisplayName { get; private set; }

        public MarketSegmentAccess Access { get; private set; }

        public string Name { get;  private set; }

        public string Description { get; private set; }

        public int Index { get; private set; }
    }
}
