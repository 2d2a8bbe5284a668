namespace Galrotro.Gui.Interfaces.Adapter
{
    /// <summary>
    /// The always-best-connected model as the host sees it: it is handed the service manager.
    /// </summary>
    public interface IAbcAdapter
    {
        IServiceManager ServiceManager { set; }
    }
}
