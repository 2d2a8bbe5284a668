/*
 * Dialog outcome: DialogOk can be written back, while IsMarketSegmentChanged can only be read.
 */
namespace Galrotro.Core.Contracts
{
    public interface IAccountAndMarketSegmentRequestResult
    {
        #region properties

        bool DialogOk { get; set; }

        bool IsMarketSegmentChanged {get; }

        #endregion
    }
}
