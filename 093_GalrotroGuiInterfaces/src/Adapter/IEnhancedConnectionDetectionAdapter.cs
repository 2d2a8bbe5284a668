/*
 * Extends the service-manager adapter with a flag that tells whether a network is available.
 */
namespace Galrotro.Gui.Interfaces.Adapter
{
    public interface IEnhancedConnectionDetectionAdapter : IServiceManagerProviderAdapter
    {
        bool IsNetworkAvailable { get; }
    }
}
