/*
 * Central WLAN access. It exposes permission and API state, the current connection and network
 * count, sub-handlers for current info and system profiles, change and service events, and methods
 * for profiles, connections, usage and the WLAN service. Methods that return collections fill
 * lists supplied by the caller.
 */
using System;
using System.Collections.Generic;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    [System.CLSCompliant(false)]
    public interface IL2WlanManager
    {
        #region properties

        bool IsAllowed { get; }

        bool IsApiLoaded { get; }

        string DisplayName { get; }

        int CurrentNumberOfNetworks { get; }

        IL2WlanConnection CurrentConnection { get; }

        IL2WlanCurrentInfoHandling CurrentInfoHandling { get; }

        IL2WlanSystemProfileHandling SystemProfileHandling { get; }

        #endregion

        #region events

        event Action<L2WlanManagerChange> Changed;

        event Action WlanServiceStopped;

        event Action<bool> WlanServiceStartingFinished;

        event Action<string, string> ConnectingFailed;

        #endregion

        #region methods

        bool DeleteWlanSystemProfile(string profileName);
        /// <summary>
        /// All three results come back as out values, and the method itself returns nothing.
        /// </summary>
        void GetDefaultProfileOptions(out bool preferenceCanBeChanged, out bool preferred, out bool autoVpnIsConfigured);

        /// <summary>
        /// Loads a profile and its options in one call; the bool result comes with five out values,
        /// all of which the implementation must assign.
        /// </summary>
        bool LoadWlanSystemProfile(string profileName, out IL2WlanSystemProfile systemProfile, out bool supported,
            out bool preferenceCanBeChanged, out bool preferred, out bool autoVpnIsConfigured);

        /// <summary>
        /// profileShouldBeUpdated and optionsShouldBeUpdated are separate flags, so the profile and
        /// the options can be chosen independently.
        /// </summary>
        bool SaveWlanSystemProfileAndOptions(IL2WlanSystemProfile systemProfile,
            bool profileShouldBeUpdated, bool preferred, bool autoVpnIsConfigured, bool optionsShouldBeUpdated);

        IL2WlanConnection GetConnection(string connectionName);

        void GetConnections(IList<IL2WlanConnection> connections);

        /// <summary>
        /// Splits the profiles across two caller-supplied lists, preferred and other.
        /// </summary>
        void GetConnectionProfiles(IList<IL2WlanConnectionProfile> preferredConnectionProfiles, IList<IL2WlanConnectionProfile> otherConnectionProfiles);

        /// <summary>
        /// Returns five long out values covering duration, plus data and speed in each direction.
        /// </summary>
        void GetCurrentConnectionData(out long duration, out long dataDown, out long dataUp, out long speedDown,
            out long speedUp);

        IL2WlanCurrentInfo GetCurrentInfoForUpdateService();

        /// <summary>
        /// Fills the caller's list with device names and reports a current index through an out
        /// value.
        /// </summary>
        void GetKnownDevices(IList<string> devices, out int currentDeviceIndex);

        void CheckWlanServiceStatus();

        void StartWlanService();

        void DisconnectedUsage(State state);

        void ConnectedUsage(string networkName);

        #endregion
    }
}
