/*
 * Applies a whole network adapter configuration, passed as IL0NetworkAdapterConfigData, in a
 * single call.
 */
namespace Galrotro.Base.Contracts
{
    public interface IL0NetworkAdapterConfigHandlerInService
    {
        void PerformAction(IL0NetworkAdapterConfigData configData);
    }
}
