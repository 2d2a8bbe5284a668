/*
 * Base device view that exposes only a name; IGuiMobileDevice extends it.
 */
namespace Galrotro.Core.Contracts
{
    public interface IGuiDevice
    {
        #region properties

        string Name { get; }

        #endregion
    }
}
