namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// The connections model as the host sees it: it receives the service manager and the WLAN
    /// connector, and refreshes its WLAN profiles on request.
    /// </summary>
    public interface IConnectionsAdapter
    {
        /// <summary>
        /// Receives the service manager by injection; the property can only be set.
        /// </summary>
        IServiceManager ServiceManager { set; }

        /// <summary>
        /// Sets the WLAN connector the profiles are read from.
        /// </summary>
        void SetWlanConnector(IWLanAdapter model);

        /// <summary>
        /// Updates the WLAN profile list.
        /// </summary>
        void UpdateWlanList();
    }
}
