/*
 * Extends IModel with the status page's connection lists, change events, per-bearer connection
 * queries and commands such as viewing networks or unlocking a SIM.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    /// <summary>
    /// provides an overview of all available service connections.
    /// </summary>
    public interface IStatusModel : IModel
    {
        event Action ConnectionsListChanged;

        event Action GetLocking;

        /// <summary>
        /// Gets the current connections.
        /// </summary>
        IEnumerable<IMainConnection> Connections { get; }

        /// <summary>
        /// A separate sequence from Connections, so the shown list and the full service set can
        /// differ.
        /// </summary>
        IEnumerable<IMainConnection> AllServices { get; }

        void ViewAvailableNetworks(ServiceType serviceType);

        void UnlockSim(IMainConnection connection);

        void MobileProfilesChanged();

        bool IsConnected(RankModuleType bearerType);

        bool HasWebSessions { get; }

        bool HasHomezone { get; }

        void OpenUnlockDeviceUrl();

        void CallNotifier();
    }
}
