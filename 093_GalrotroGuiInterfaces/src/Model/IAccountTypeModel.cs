/*
 * Adds to the options model a getter for account and market segment view data.
 */
namespace Galrotro.Gui.Interfaces.Model
{
  public interface IAccountTypeModel : Common.IOptionsModel
  {
    Core.Contracts.IAccountAndMarketSegmentViewData GetAccountAndMarketSegmentViewData();
  }
}
