using System;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// The device model as the host sees it: it receives the service manager and reports device
    /// changes.
    /// </summary>
    public interface IDeviceAdapter
    {
        /// <summary>
        /// Receives the service manager by injection.
        /// </summary>
        IServiceManager ServiceManager { set; }

        /// <summary>
        /// Raised when a property of the selected device changes.
        /// </summary>
        event EventHandler DevicePropertyChanged;

        event EventHandler DeviceListUpdated;
    }
}
