/*
 * A view carrying read-write account and market segment view data.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.View
{
    public interface IAccountTypeView : IView
    {
        IAccountAndMarketSegmentViewData MarketSegmentViewData { get; set; }
    }
}
