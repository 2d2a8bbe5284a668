/*
 * Supplies account and market segment view data; a flag says whether to ask for the segment.
 */
namespace Galrotro.Core.Contracts
{
	public interface ISecondaryWindows
	{
		IAccountAndMarketSegmentViewData SupplyAccountAndMarketSegments(bool askMarketSegment);
	}
}
