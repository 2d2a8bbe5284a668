using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using AccountType = Galrotro.Base.Contracts.AccountType;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// all things MarketSegment which must be tracked (model) also by GUI runs over this interface
    /// </summary>
    public interface IMarketSegmentViewModel
    {
        /// <summary>
        /// Account type of the segment.
        /// </summary>
        AccountType AccountType { get; }

        string DisplayName { get; }

        MarketSegmentAccess Access { get; }

        /// <summary>
        /// available only under certain conditions - if so, corresponds to DB instance and can be displayed
        /// </summary>
        string Description { get; }

        /// <summary>
        /// for sorting
        /// </summary>
        int Index { get; }

        /// <summary>
        /// Name of the segment; DisplayName is kept separately for showing in the GUI.
        /// </summary>
        string Name { get; }
    }
} // Galrotro.Core.Contracts
