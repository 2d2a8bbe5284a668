/*
 * Read-only PIN options for one device, as returned by IL2MobileCore.GetPinOptions for a device
 * Guid.
 */
namespace Galrotro.Core.Contracts
{
    public interface IL2MobileSimPinOptions
    {
        #region properties

        bool SavingPinIsAllowed { get; }

        bool PinIsSaved { get; }

        bool ChangingPinIsAllowed { get; }

        bool TogglingPinIsAllowed { get; }

        bool PinIsEnabled { get; }
        #endregion
    }
}
