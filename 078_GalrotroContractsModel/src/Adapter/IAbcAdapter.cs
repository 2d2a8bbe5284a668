namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// The always-best-connected model as the host sees it.
    /// </summary>
    public interface IAbcAdapter
    {
        /// <summary>
        /// Receives the service manager by injection.
        /// </summary>
        IServiceManager ServiceManager { set; }
    }
}
