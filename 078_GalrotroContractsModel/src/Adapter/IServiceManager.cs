using System;
using System.Collections.Generic;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Platform;

namespace Galrotro.Contracts.Adapter
{
    /// <summary>
    /// The host's manager of the radio services: looks services up by bearer, connects and
    /// disconnects WLAN, and reports state, roaming and tool changes to the models.
    /// </summary>
    public interface IServiceManager
    {
        /// <summary>
        /// The indexer looks up a service by its bearer.
        /// </summary>
        IService this[RankModuleType bearer] { get; }

        IEnumerable<IService> Services { get; }

        bool HasServiceOf(RankModuleType bearer);

        IService GetPreferredService();

        void UpdateStatusViewSetPreferredService();

        /// <summary>
        /// Updates the notification menu for the given connection state.
        /// </summary>
        void UpdateNfMenu(State state);

        void ShowAvailableNetworks(ServiceType bearer);

        /// <summary>
        /// Connects the named WLAN; the observer is told when the progress ends.
        /// </summary>
        void ConnectWlan(string connectionName, IProgressObserver progressObserver);

        void DisconnectWlan(string connectionName);

        bool IsWanConnectionOpen();

        /// <summary>
        /// Switches international roaming on or off.
        /// </summary>
        void RoamI13y(bool roam);

        bool ChangePinAllowed { get; }

        bool Roaming { get; }

        bool IsGlobalWiFiSku { get; }

        IUiSynchronizationProvider SyncContext { get; }

        IL1DialUpHandler RasApi { get; }

        Galrotro.Core.Contracts.IDeviceManager DeviceManager { get; }

        /// <summary>
        /// Pauses and resumes the periodic polling.
        /// </summary>
        void SuspendM3Poll();

        void ResumeM3Poll();

        event EventHandler<GenericEventArgs<IService>> ServiceStateChanged;

        event Action<bool> RoamingChanged;

        /// <summary>
        /// Carries whether "View Available Networks" is to be enabled.
        /// </summary>
        event Action<bool> OnSetViewAvailableMobileToolEnabled;
    }
}
