/*
 * Setter-only hook through which an adapter receives the service manager it works with.
 */
namespace Galrotro.Gui.Interfaces.Adapter
{
    public interface IServiceManagerProviderAdapter
    {
        IServiceManager ServiceManager { set; }
    }
}
