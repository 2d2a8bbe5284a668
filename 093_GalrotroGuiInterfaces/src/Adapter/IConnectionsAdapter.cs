namespace Galrotro.Gui.Interfaces.Adapter
{
    /// <summary>
    /// The host's side of the connections model: it hands over the service manager.
    /// </summary>
    public interface IConnectionsAdapter
    {
        IServiceManager ServiceManager { set; }
    }
}
