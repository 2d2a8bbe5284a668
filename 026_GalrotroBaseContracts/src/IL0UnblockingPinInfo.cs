/*
 * Holds the IMEI, PUK and new PIN for one unblock request, matching the three arguments of
 * UnblockPin.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0UnblockingPinInfo
    {
        string Imei { get; }
        string Puk { get; }
        string NewPin { get; }
    }
}
