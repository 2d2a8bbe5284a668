/*
 * Builds a ConnectionData snapshot from the connection and network state in CurrentInformation,
 * and keeps a cached carrier display name current. Register hooks OnInfoChanged to
 * CurrentInformation.InfoChanged. When a change carries a name, bearer or carrier-id flag,
 * OnNetworkCarrierChanged resolves a name through CalculateCarrierName and stores it in
 * networkName. ReadConnectionData copies that cached name into each snapshot, so it stays empty
 * until Register has run and a relevant change has arrived. SpeedCalculator is used on both the
 * connected and not-connected paths, so it must be assigned before the first ReadConnectionData
 * call.
 */
using System;
using System.Diagnostics;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Legacy
{
    static class DataProvider
    {
        /// <summary>
        /// Mask of the three change flags that affect the carrier name; a change carrying any one
        /// of them triggers a name update.
        /// </summary>
        const L1MobileDeviceAccessChange RelevantCarrierChange =
            L1MobileDeviceAccessChange.ExtNetworkName
            | L1MobileDeviceAccessChange.ExtNetworkBearer
            | L1MobileDeviceAccessChange.ExtNetworkCarrierId;

        /// <summary>
        /// Written only by OnNetworkCarrierChanged and read by ReadConnectionData; starts empty and
        /// goes back to empty when no network is present.
        /// </summary>
        static string networkName = String.Empty;

        static private Logger LG
        {
            get { return ObraTo.logger; }
        }

        /// <summary>
        /// Call at startup.
        /// </summary>
        internal static void Register()
        {
            CurrentInformation.InfoChanged += OnInfoChanged;
        }

        /// <summary>
        /// Only code in this class reads the calculator; callers just assign it, and
        /// ReadConnectionData relies on it being non-null.
        /// </summary>
        internal static IL1SpeedCalculator SpeedCalculator { private get; set; }

        /// <summary>
        /// Collect connection data.
        /// </summary>
        /// <returns>Prepared data set.</returns>
        internal static ConnectionData ReadConnectionData()
        {
            var recDataLoaded = 0L;
            var recDataUploaded = 0L;
            var data = new ConnectionData();
            // Defaults to not connected, so a missing connection object takes the reset branch
            // below.
            var connectionState = L1ConnectionState.NotConnecting_NotConnected;
            var connection = CurrentInformation.ExternalConnection;
            if (connection != null)
            {
                connectionState = connection.State;
            }
            // Real start time and duration are reported only while connected or canceling and once
            // a start time has been recorded; Year <= 1 catches an unset DateTime.MinValue, and in
            // any other case the start is now and the duration 0.
            if ((connectionState != L1ConnectionState.Connecting_Connected
                && connectionState != L1ConnectionState.Connecting_Canceling)
                || CurrentInformation.ConnectionStarted.Year <= 1)
            {
                data.ConnectionStarted = DateTime.Now;
                data.Duration = 0;
            }
            else
            {
                data.ConnectionStarted = CurrentInformation.ConnectionStarted;
                data.Duration = Utilities.DurationInSeconds(CurrentInformation.StartTicks);
            }
            data.ConnectionState = CurrentInformation.ConnectionState;
            data.DeviceName = CurrentInformation.Device.Model;
            // The credential-check phase is reported to consumers as plain Connecting.
            if (data.ConnectionState == State.CheckingUserCredentials)
            {
                data.ConnectionState = State.Connecting;
            }
            if (connectionState == L1ConnectionState.Connecting_Connected)
            {
                // Connecting, connected.
                recDataLoaded = connection.DataDownload;
                recDataUploaded = connection.DataUpload;
                var oldDLBytes = SpeedCalculator.OldDLBytes;
                var oldULBytes = SpeedCalculator.OldULBytes;
                // Counters must not go backwards: with old download 5000 and a new reading of 0/0,
                // a Warning is logged and 5000 is kept; a non-zero smaller reading such as 4000
                // logs an Error instead, and both totals are still replaced by the old values so
                // transfer and speed never drop.
                if (recDataLoaded < oldDLBytes
                    || recDataUploaded < oldULBytes)
                {
                    // sometimes it goes back to zero
                    var logLevel = TraceLevel.Warning;
                    if (recDataLoaded != 0 || recDataUploaded != 0)
                    {
                        logLevel = TraceLevel.Error;
                    }
                    LG.Log(logLevel, "ReadConnectionData: bytesReceived decreased. Old=" + oldDLBytes.ToString()
                        + " New=" + recDataLoaded.ToString()
                        + Environment.NewLine
                        + " bytesTransmitted decreased. Old=" + oldULBytes.ToString()
                        + " New=" + recDataUploaded.ToString());
                    recDataLoaded = oldDLBytes;
                    recDataUploaded = oldULBytes;
                }
                // Total transfer is the sum of the (possibly held) download and upload counters.
                data.DataTransfer = recDataLoaded + recDataUploaded;
                long downLinkSpeed;
                long uplinkSpeed;
                SpeedCalculator.CalculateSpeed(
                    recDataLoaded, recDataUploaded, out downLinkSpeed, out uplinkSpeed);
                data.DownlinkSpeed = downLinkSpeed;
                data.UplinkSpeed = uplinkSpeed;
            }
            else
            {
                // Not connected.
                // reset time between OldDLBytes and OldULBytes, so that
                // vague speed changes are not calculated...
                SpeedCalculator.ResetMeasurement();
            }
            // Defaults used when no network info is available: not roaming, signal 0, Unknown
            // bearer, empty location ids, carrier 0.
            var roaming = false;
            var signalStrength = 0;
            var bearer = ConnectionType.Unknown;
            var location = String.Empty;
            var cell = String.Empty;
            var rnc = String.Empty;
            var carrierId = 0;
            var network = CurrentInformation.ExternalNetwork;
            if (network != null)
            {
                roaming = network.Roaming;
                signalStrength = network.SignalStrength;
                bearer = network.RadioAccessTechnology;
                location = network.Lac;
                rnc = network.RncId;
                cell = network.CellId;
                carrierId = network.CarrierId;
            }
            data.Roaming = roaming;
            data.SetMsSignalStrength(signalStrength);
            data.Bearer = bearer;
            // The cached name is placed on data first because SetNetworkString receives the whole
            // data object; its result then replaces Network and is copied to NetworkString.
            data.Network = networkName;
            data.Network = OpcoSettings.Profile.DisplayNames.SetNetworkString(data);
            data.NetworkString = data.Network;
            data.LAC = location;
            data.RNC = rnc;
            data.CELL = cell;
            data.CarrierID = carrierId;
            return data;
        }

        private static void OnInfoChanged(L1MobileDeviceAccessChange change)
        {
            // Bitwise test: changes with none of the relevant flags are ignored.
            if ((change & RelevantCarrierChange) == 0)
            {
                return;
            }
            OnNetworkCarrierChanged();
        }

        private static void OnNetworkCarrierChanged()
        {
            LG.Log(TraceLevel.Info, "DataProvider: OnNetworkCarrierChanged");
            IL1MobileNetworkInfoAboutCarrier network = CurrentInformation.ExternalNetwork;
            string newNetworkName = string.Empty;
            if (network != null)
            {
                newNetworkName = CalculateCarrierName(network.CarrierId, network.Name);
            }

            // Assigns and logs only on an actual change, so repeated events with the same carrier
            // do not spam the log.
            if (networkName != newNetworkName)
            {
                networkName = newNetworkName;
                LG.Log(TraceLevel.Info, "Set WanServData.Network to " + networkName);
            }
        }


        /// <summary>
        /// Resolves a display name in priority order: ProfilesData for a positive id, then the
        /// DisplayNames.NetworkName entry keyed by the decimal id string, and finally the name
        /// reported by the device. For example, id 0 skips the first lookup, and an id missing from
        /// both tables returns carrierName unchanged.
        /// </summary>
        static string CalculateCarrierName(int carrierId, string carrierName)
        {
            string carrierIDStr = carrierId.ToString();
            LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName:CarrierID=" + carrierIDStr);
            if (carrierId > 0)
            {
                string networkName = ProfilesData.GetNetworkName(carrierId);
                if (!string.IsNullOrEmpty(networkName))
                {
                    return networkName;
                }
            }

            if (OpcoSettings.Profile.DisplayNames.NetworkName.Exists(carrierIDStr))
            {
                var networkName = OpcoSettings.Profile.DisplayNames.NetworkName[carrierIDStr].Val;
                LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: Network= " + networkName);
                return networkName;
            }
            else
            {
                LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: " + carrierIDStr + " not found!");
                LG.Log(TraceLevel.Verbose, "UpdateCurrentCarrierName: We will use DI.CarrierName=" + carrierName);
            }

            return carrierName;
        }
    } //class DataProvider
}
