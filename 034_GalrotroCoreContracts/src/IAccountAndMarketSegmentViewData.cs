/*
 * View data for a market segment dialog. It extends the result interface, so one object both feeds
 * the dialog and carries its outcome back.
 */
using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    public interface IAccountAndMarketSegmentViewData : IAccountAndMarketSegmentRequestResult
    {
        #region properties

        IEnumerable<IMarketSegmentViewModel> MarketSegmentViewModels { get; }
        IMarketSegmentViewModel SelectedMarketSegment { get; set; }

        #endregion properties

        #region methods

        void SetData();

        void SaveMarketSegment(string ms);

        #endregion methods
    }
}
