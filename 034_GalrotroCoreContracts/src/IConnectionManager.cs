using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// This is the base interface of a connection manager, that
    /// contain the common fuctionality for lan and wlan connections.
    /// </summary>
    [System.CLSCompliant(false)]
    public interface IConnectionManager
    {
        #region Connection methods

        /// <summary>
        /// Get the connection by connection name.
        /// </summary>
        /// <param name="connectionName">
        /// The connection name
        /// </param>
        /// <returns>
        /// The retrieved connection or null.
        /// </returns>
        IConnection GetConnection(string connectionName);

        /// <summary>
        /// Get the current connections.
        /// </summary>
        /// <param name="connections">
        /// The connections
        /// </param>
        void GetConnections(IList<IConnection> connections);

        #endregion

        #region Connection Profile methods

        /// <summary>
        /// Get the connection profile by connection profile name.
        /// </summary>
        /// <param name="connectionProfileName">
        /// The connection profile name
        /// </param>
        /// <returns>
        /// The retrieved connection profile or null.
        /// </returns>
        IConnectionProfile GetConnectionProfile(string connectionProfileName);

        /// <summary>
        /// Gets the current connection profiles.
        /// </summary>
        /// <param name="connectionProfiles">
        /// The connection profiles
        /// </param>
        void GetConnectionProfiles(IList<IConnectionProfile> connectionProfiles);

        #endregion

        #region Interface methods

        /// <summary>
        /// Gets an interface by name.
        /// </summary>
        /// <param name="interfaceName">
        /// The interface name
        /// </param>
        /// <returns>
        /// The interface with the given name or null.
        /// </returns>
        IInterface GetInterface(string interfaceName);

        /// <summary>
        /// Gets the available interfaces.
        /// </summary>
        /// <param name="interfaces">
        /// The interfaces
        /// </param>
        void GetInterfaces(IList<IInterface> interfaces);

        #endregion
    }

}
