/*
 * Declares one callback for application shutdown or system shutdown.
 */
namespace Galrotro.Core.Contracts
{
	public interface IL2ShutdownNotifier
	{
		void OnShutdownOrSystemShutdown();
	}
}
