using System;
using System.Collections.Generic;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
    /// <summary>
    /// Base View for connectionpages.
    /// </summary>
    public interface IConnectionViewBase : IView
    {
        /// <summary>
        /// Each event carries the target connection or service type, so the handler needs no extra
        /// lookup.
        /// </summary>
        event Action<ServiceType> ShowAvailableNetworks;

        event Action<IMainConnection> UnlockSim;

        event Action<IMainConnection> UnlockDevice;
        
        event Action CallNotifier;

        /// <summary>
        /// Gets or sets the main connections.
        /// </summary>
        IEnumerable<IMainConnection> MainConnections { get; set; }

        /// <summary>
        /// Displays the ABC status description it is given.
        /// </summary>
        void ShowCurrentAbcState(string abcStatusDescription);
    }
}
