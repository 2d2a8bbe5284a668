/*
 * Options model that also supplies view data for choosing the account and market segment.
 */
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IAccountTypeModel : Galrotro.Contracts.Common.IOptionsModel
  {
    IAccountAndMarketSegmentViewData GetAccountAndMarketSegmentViewData();
  }
}
