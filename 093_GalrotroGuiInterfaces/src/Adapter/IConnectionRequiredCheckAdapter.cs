namespace Galrotro.Gui.Interfaces.Adapter
{
    /// <summary>
    /// The host's side of the connection-required check: it hands over the service manager.
    /// </summary>
    public interface IConnectionRequiredCheckAdapter
    {
        IServiceManager ServiceManager { set; }
    }
}
