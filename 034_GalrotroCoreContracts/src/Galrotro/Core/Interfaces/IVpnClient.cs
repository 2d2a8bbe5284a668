using System.Collections;

namespace Galrotro.Core.Interfaces
{
    /// <summary>
    /// Provides common methods and properties to work with vpn client
    /// </summary>
    public interface IVpnClient
    {
        /// <summary>
        /// Return vpn client name
        /// </summary>
        string ClientName { get; }
        /// <summary>
        /// Return whether client is installed or not
        /// </summary>
        bool IsClientInstalled { get; }
        /// <summary>
        /// Set and get the UseClient option. Method change the client's settings
        /// and set to use or not to use client automatically
        /// </summary>
        bool UseClient { get; set; }
        /// <summary>
        /// Return the list of client profile names
        /// </summary>
        ArrayList ClientProfiles { get;}
        /// <summary>
        /// Set and get the name of settings profile that will use to connect
        /// </summary>
        string SettingsName { get; set; }
        /// <summary>
        /// Return whether check on startup if client is in use
        /// </summary>
        bool CheckOnStartup { get; }
    }
}
