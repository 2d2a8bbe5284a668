using System;

namespace Galrotro.DeviceAccess.Contracts
{
    /// <summary>
    /// Device Access PlugIn-Interface
    /// </summary>
    public interface IMobileDeviceAccessProvider
    {
        /// <summary>
        /// Provider name
        /// </summary>
        String Name { get; }
        
        /// <summary>
        /// Provider version number
        /// </summary>
        Version Version { get; }
        
        /// <summary>
        /// Provider is loaded successfully
        /// </summary>
        bool IsLoaded { get; }
        
        /// <summary>
        /// API Function to load Mobile Device Access.
        /// </summary>
        bool Load();
    }
}
