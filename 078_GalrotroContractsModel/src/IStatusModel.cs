using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
    // Model for tool "Status"
    public interface IStatusModel : IModel
    {
        /// <summary>
        /// Listeners should re-read Connections and AllServices when this fires.
        /// </summary>
        event EventHandler ConnectionsListChanged;                  // issued when a connection is added / removed

        /// <summary>
        /// Handlers can veto a connection request, for example because of a SIM lock.
        /// </summary>
        event MisaliaAction GetLocking;                                  // issued right before a connection is establish. Should return true if the connection request can be dropped, e.g. SIM-Lock

        /// <summary>
        /// Connections holds manually usable services, while AllServices follows the ranking
        /// configuration.
        /// </summary>
        IEnumerable<IMainConnection> Connections { get; }           // List of services that can be used manually without Ranking
        IEnumerable<IMainConnection> AllServices { get; }           // List of services with the ranking configuration activated

        void ShowAvailableNetworks(ServiceType bearerType);         // Set focus on the corresponding connection and show available networks
        void UnlockSim(IMainConnection connection);                 // Open PIN/PUK-dialog
        void MobileProfilesChanged();                               // Profiles were changed (PinProtection)

        /// <summary>
        /// Queried per rank module type, not per single connection.
        /// </summary>
        bool IsConnected(RankModuleType bearerType);
        bool HasWebSessions { get; }
        bool HasHomezone { get; }
        void OpenUnlockDeviceUrl();
    }
}
