/*
 * Extends the device contract with the device's model, activity status, connection state,
 * supported connection preferences and connectivity, plus a StatusChanged event.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
    public interface IWanDevice : IGuiDevice
    {
        event EventHandler StatusChanged;

        string Model { get;}

        ActivityMode Status { get;}

        bool IsConnected { get;}

        PreferredWanConnection SupportedConnectionPreferences { get;}

        ConnectivityType Connectivity { get;}

        void OnStatusChanged();
    }
}
