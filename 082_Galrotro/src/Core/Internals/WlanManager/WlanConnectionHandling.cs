using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DataAccessor;
using ConnectReason = Galrotro.Core.Interfaces.ConnectReason;
using IWlanConnection = Galrotro.Core.Interfaces.IWlanConnection;

namespace Galrotro.Core.Internals.WlanManager
{
    // The class is used to handle a current wlan connection.
    internal class WlanConnectionHandling
    {
        //--- PRIVATE ---

        // Hold the reference to parent (owner) object for easier access
        private readonly WlanManager parent;

        // Hold all established L2 Wlan connections in a list
        private readonly List<WlanConnection> allWlanConnections;

        // Hold all established L2 Wlan connections (fully connected) in a list
        private readonly List<WlanConnection> establishedWlanConnections;

        // Hold all L2 Wlan connections (not yet connected) with preferred 
        // profiles in a list
        private readonly List<WlanConnection> notEstablishedWlanConnectionsWithPreferredProfile;

        // Hold all L2 Wlan connections (not yet connected) with other (i.e. 
        // non-preferred) profiles in a list
        private readonly List<WlanConnection> notEstablishedWlanConnectionsWithOtherProfile;

        // Hold all L2 Wlan connections (not yet connected) with no profiles in 
        // a list
        private readonly List<WlanConnection> notEstablishedWlanConnectionsWithoutProfile;

        // Hold all available L2 Win32 wlan networks in a list
        private readonly List<IWin32WlanAvailableNetwork> wifiAvailableNetworks;

        // The action to take on a network that duplicates the current one
        private enum DuplicateAction
        {
            // Keep both networks
            None,

            // Remove the other network
            RemoveOther,

            // Take over the other network's details and remove it
            TakeOther
        }

        // Return the number of currently available networks (i.e. non-wildcard 
        // Wlan connections)
        internal int CurrentNumberOfNetworks { get; private set; }

        //--- INTERNAL ---


        // Hold the reference to current wlan connection as well as some 
        // relevant attributes for faster retrieval

        // Return the reference to current wlan connection or null (if there is 
        // no current connection)

        internal WlanConnection CurrentConnection { get; private set; }

        //--- DEBUG ---

        // Hold the attributes values also for the purpose of reporting
        internal bool CurrentConnectionExists { get; private set; }
        internal bool CurrentConnectionIsEstablished { get; private set; }
        internal bool CurrentConnectionIsBeingEstablished { get; private set; }
        internal bool CurrentConnectionIsBeingBroken { get; private set; }
        internal bool CurrentConnectionIsWispr { get; private set; }

        //-----------

        // Get a reference to wlan connection object (IL2WlanConnection) by its 
        // name (unique identifier)
        // Return null if no connection found
        internal IL2WlanConnection GetConnection(string connectionName)
        {
            // Connection names are compared exactly with ==, so the lookup is ordinal and
            // case-sensitive, and the first match in list order is returned.
            if (connectionName == null)
            {
                throw new System.ArgumentNullException("connectionName");
            }

            // Iterate through all L2 wlan connections
            foreach (WlanConnection connection in allWlanConnections)
            {
                // If found connection with such name
                if (connectionName == connection.Name)
                {
                    // Return the reference to it
                    return connection;
                }
            }

            // Couldn't find a connection with requested name - return 
            // null
            return null;
        }

        // Get the references to connection objects (IL2WlanConnection) and 
        // add them to connections parameter
        internal void GetConnections(IList<IL2WlanConnection> connections)
        {
            if (connections == null)
            {
                throw new System.ArgumentNullException("connections");
            }

            // Empty the connections parameter
            connections.Clear();

            // Iterate through all L2 wlan connections
            foreach (WlanConnection connection in allWlanConnections)
            {
                // Add them to connections parameter
                connections.Add(connection);
            }
        }

        // Get the references to connection objects (IWlanConnection) and 
        // add them to connections parameter
        internal void GetConnections(IList<IWlanConnection> connections)
        {
            if (connections == null)
            {
                throw new System.ArgumentNullException("connections");
            }

            // Empty the connections parameter
            connections.Clear();

            // Iterate through all L2 wlan connections
            foreach (WlanConnection connection in allWlanConnections)
            {
                // Add them to connections parameter
                connections.Add(connection);
            }
        }

        // Manipulate the state of L2 connection object before connection 
        // request
        // Return true if connection's state is changed; otherwise false
        internal L2WlanManagerChange BeforeConnect(IWlanConnection connection, ConnectReason connectReason)
        {
            // Points out connection changes methods need to tell to its 
            // parent about
            L2WlanManagerChange change = 0;

            // Cast the connection to WlanConnection
            WlanConnection wlanConnection = connection as WlanConnection;

            // Ask the connection to do its own work
            wlanConnection.BeforeConnect(connectReason);

            // If connection is not already being connected
            if (!wlanConnection.ConnectionIsBeingEstablished)
            {
                // The status is only forced to BeingEstablished when it is not already in that
                // state. A repeated connect request therefore reports no attribute change and
                // skips recalculating the current connection.
                ConnectionStatus newStatus = ConnectionStatus.Connecting;

                // Tell about the status change in the log
                WlanManager.LogMessage(TraceLevel.Info,
                            "connection (name={0}) status is changed ({1} -> {2})",
                            wlanConnection.Name, wlanConnection.Status, newStatus);

                // Set a new value
                SetStatus(wlanConnection, newStatus);

                // Remember connection attribute is changed
                change |= Galrotro.Core.Contracts.L2WlanManagerChange.WlanConnectionStatusChange;
            }

            // It is not guaranteed that within the next few seconds (or minutes!) 
            // Net Monitor will be able to give us some information about our own 
            // connection state, so we need to notify about Connecting state right 
            // here before actual connection procedure is finished.
            parent.reportingHandling.Connecting();

            // If there are any changes
            if (change != 0)
            {
                // Update the Current Connection logic
                UpdateCurrentConnection();
            }

            // Return a value indicating whether anything has been changed
            return change;
        }

        // Manipulate the state of L2 connection object before disconnection
        internal void BeforeDisconnect(IWlanConnection connection, L0DisconnectReason disconnectReason)
        {
            // Cast the connection to WlanConnection
            WlanConnection wlanConnection = connection as WlanConnection;

            // Ask the connection to do its own work
            wlanConnection.BeforeDisconnect();

            // Set disconnect reason locally
            SetDisconnectReasonInternal(wlanConnection, disconnectReason);

            // It is not guaranteed that within the next few seconds (or minutes!) 
            // Net Monitor will be able to give us some information about our own 
            // connection state, so we need to notify about Disconnecting state 
            // right here before actual disconnection procedure is finished.
            parent.reportingHandling.Disconnecting();
        }

        // Manipulate the state of L2 connection object after disconnection
        // Return true if connection's state is changed; otherwise false
        internal L2WlanManagerChange AfterDisconnect(IWlanConnection connection)
        {
            // Points out connection changes methods need to tell to its 
            // parent about
            L2WlanManagerChange change = 0;

            // Cast the connection to WlanConnection
            WlanConnection wlanConnection = connection as WlanConnection;

            // Ask the connection to do its own work
            wlanConnection.AfterDisconnect();

            // If connection is not already being broken
            if (!wlanConnection.ConnectionIsBeingBroken)
            {
                // This mirrors BeforeConnect: a connection already marked BeingBroken keeps its
                // status, and the method then returns NoChange.
                ConnectionStatus newStatus = ConnectionStatus.Disconnecting;

                // Tell about the status change in the log
                WlanManager.LogMessage(TraceLevel.Info,
                            "connection (name={0}) status is changed ({1} -> {2})",
                            wlanConnection.Name, wlanConnection.Status, newStatus);

                // Set a new value
                SetStatus(wlanConnection, newStatus);

                // Remember connection attribute is changed
                change |= Galrotro.Core.Contracts.L2WlanManagerChange.WlanConnectionStatusChange;

                // Update the Current Connection logic
                UpdateCurrentConnection();
            }

            // Return a value indicating whether anything has been changed
            return change;
        }

        // Sets disconnect reason into a queue
        internal void SetDisconnectReason(IWlanConnection connection, L0DisconnectReason reason)
        {
            // Cast the connection to L2 type
            WlanConnection wlanConnection = connection as WlanConnection;

            //--- Store both old and new disconnect reason values ---
            SetDisconnectReasonInternal(wlanConnection, reason);
        }

        // Notify Reporting service about wlan disconnection
        private void NotifyAboutDisconnected(WlanConnection connection)
        {
            // Notify Reporting about wlan disconnection depending on disconnect reason.
            parent.reportingHandling.Disconnected(connection.DisconnectReason);
        }

        // Clean up all internal information (change connection status value to 
        // unknown)
        internal void CleanInternalInformation()
        {
            // Iterate through all connections in a list
            foreach (WlanConnection connection in allWlanConnections)
            {
                // Each connection is invalidated before its status becomes Unknown, so holders of
                // the object can see it is no longer managed. Only allWlanConnections is emptied
                // here; CurrentConnection and the grouping lists keep their references until the
                // next update recalculates them.
                WlanManager.LogMessage(TraceLevel.Info,
                        "WLAN connection (name={0}) is removed from {1}.",
                        connection.Name, "WLAN core");

                connection.InvalidateObject();
                SetStatus(connection, ConnectionStatus.Unknown);
            }

            // Remove all connections from the list
            allWlanConnections.Clear();
        }

        // Update current info about wlan connection (e.g. if a new one 
        // appeared or some existing disappeared, changed signal quality and 
        // so on)
        internal L2WlanManagerChange WlanConnectionUpdate(
                WlanInterfaceInfo currentWlanInterface, IList<string> missingProfileSsids)
        {
            // Flush the current lists of established and not established 
            // connections
            establishedWlanConnections.Clear();
            // The grouping lists are rebuilt on every scan. Keeping old entries would add
            // connections twice when they are appended back to allWlanConnections at the end.
            notEstablishedWlanConnectionsWithPreferredProfile.Clear();
            notEstablishedWlanConnectionsWithOtherProfile.Clear();
            notEstablishedWlanConnectionsWithoutProfile.Clear();
            wifiAvailableNetworks.Clear();

            // If using the native WLAN subsystem 
            if (currentWlanInterface.Exists && parent.wlanApiProvider.Loaded)
            {
                // Get information about all available WLAN networks from 
                // the Windows API
                parent.wlanApiProvider.CliWlanGetAvailableNetworkList(
                        currentWlanInterface.UniqueId, true, true, wifiAvailableNetworks);
            }

            // Predefine the change information
            L2WlanManagerChange change = 0;

            // Count the number of existing connections
            int currentConnectionCount = allWlanConnections.Count;

            // Iterate through all available WLANs
            int availableCount = 0;
            // The loop uses an index instead of foreach because entries are removed while
            // iterating. After every RemoveAt the index stays put, so the entry that shifted into
            // that slot is examined next.
            while (availableCount < wifiAvailableNetworks.Count)
            {
                // Get the network information at this index
                IWin32WlanAvailableNetwork availableNetwork = wifiAvailableNetworks[availableCount];

                // Get internal information about the WiFi Network
                WifiNetworkInfo availableNetworkInfo = GetWifiNetworkInfo(availableNetwork);
                // An unusable network is dropped without advancing availableCount. For example,
                // with entries A (unusable), B, C, removing A puts B at index 0, and B is
                // processed on the next pass.
                if (!availableNetworkInfo.Usable)
                {
                    // This WLAN is completely unusable for this application, skip it
                    wifiAvailableNetworks.RemoveAt(availableCount);
                    continue;
                }

                // Combine the profile-SSID combination 
                bool combinationChanged = true;
                // The duplicate scan is repeated whenever the kept details are swapped to another
                // network, because the swapped-in network may match entries that the old one did
                // not. Each pass restarts right after availableCount. Every swap removes one
                // entry, so the loop always ends.
                while (combinationChanged)
                {
                    combinationChanged = false;

                    // Compare it with all other networks
                    int otherCount = availableCount + 1;
                    // Only entries after the current one are compared. Earlier entries have
                    // already been merged against everything that follows them.
                    while (otherCount < wifiAvailableNetworks.Count)
                    {
                        IWin32WlanAvailableNetwork otherNetwork = wifiAvailableNetworks[otherCount];

                        // Get internal information about the WiFi Network
                        WifiNetworkInfo otherNetworkInfo = GetWifiNetworkInfo(otherNetwork);

                        // Unusable entries found during the inner scan are removed on the spot,
                        // without advancing otherCount, so the outer loop never sees them.
                        if (!otherNetworkInfo.Usable)
                        {
                            // This WLAN is completely unusable for this application, skip it
                            wifiAvailableNetworks.RemoveAt(otherCount);
                            continue;
                        }
                        // End of if

                        bool sameHasProfile = availableNetworkInfo.HasProfile == otherNetworkInfo.HasProfile;
                        bool sameHasSsid = availableNetworkInfo.HasSsid == otherNetworkInfo.HasSsid;
                        bool sameConnected = availableNetwork.Connected == otherNetwork.Connected;

                        // By default both networks are kept
                        DuplicateAction action = DuplicateAction.None;

                        // If both networks have profiles
                        if (sameHasProfile && availableNetworkInfo.HasProfile)
                        {
                            // And both profiles have the same name
                            if (availableNetwork.ProfileName == otherNetwork.ProfileName)
                            {
                                // When exactly one of the two entries is connected, the connected
                                // one always survives, whether it is kept or taken over. Only when
                                // the connection state is equal does the SSID or profile decide.
                                if (!sameConnected)
                                {
                                    // Keep the connected network and drop the other one
                                    action = availableNetwork.Connected ? DuplicateAction.RemoveOther : DuplicateAction.TakeOther;
                                }
                                else if (sameHasSsid || availableNetworkInfo.HasSsid)
                                {
                                    // This is the duplicate connection
                                    action = DuplicateAction.RemoveOther;
                                }
                                else
                                {
                                    // Only the other network has an SSID, so take that one
                                    action = DuplicateAction.TakeOther;
                                }
                                // End of if
                            }
                            // End of if
                        }
                        else if (sameHasSsid && availableNetworkInfo.HasSsid && availableNetwork.Ssid == otherNetwork.Ssid)
                        {
                            // Both networks have the same SSID
                            if (!sameConnected)
                            {
                                // We should be preferentially using the CONNECTED 
                                // connection, so we drop the non-connected network
                                action = availableNetwork.Connected ? DuplicateAction.RemoveOther : DuplicateAction.TakeOther;
                            }
                            else if (sameHasProfile || availableNetworkInfo.HasProfile)
                            {
                                // This is the duplicate SSID connection
                                action = DuplicateAction.RemoveOther;
                            }
                            else
                            {
                                // Only the other network has a profile, so take that one
                                action = DuplicateAction.TakeOther;
                            }
                            // End of if
                        }
                        // End of if

                        if (action == DuplicateAction.None)
                        {
                            // Neither of our two connections matched so just skip it
                            otherCount++;
                        }
                        else if (action == DuplicateAction.RemoveOther)
                        {
                            // The duplicate is removed without advancing otherCount, so the next
                            // entry slides into the same index and is still compared.
                            wifiAvailableNetworks.RemoveAt(otherCount);
                        }
                        else
                        {
                            // Make remaining details from the undeleted connection available
                            availableNetwork = otherNetwork;
                            // On TakeOther only the local variables switch to the other network.
                            // The list slot at availableCount still holds the first entry, and all
                            // later reads in this pass use the local availableNetwork and
                            // availableNetworkInfo.
                            availableNetworkInfo = otherNetworkInfo;
                            wifiAvailableNetworks.RemoveAt(otherCount);
                            combinationChanged = true;
                            // Breaking out here restarts the inner scan from availableCount + 1
                            // with the taken-over details.
                            break;
                        }
                        // End of if
                    }
                    // End of while
                }
                // A connection is identified by its profile name when the network has a profile,
                // and otherwise by its SSID. The same SSID can therefore appear once as a profiled
                // connection and once as a profile-less one.
                WlanConnectionProfile profile = null;

                // Get the connection identifier (either SSID or PROFILE name)
                string connectionName = availableNetwork.Ssid;
                if (availableNetwork.HasProfile)
                {
                    // If it is a profile, the name is actually the profile name
                    connectionName = availableNetwork.ProfileName;

                    // And we also need to retrieve its profile so that it can be 
                    // stored as part of the connection
                    profile = parent.profileHandling.GetConnectionProfile(connectionName);

                    // If we could not find that profile skip this connection 
                    if (profile == null)
                    {
                        // A network whose profile cannot be resolved is removed from the available
                        // list without advancing the index, and it produces no connection.
                        wifiAvailableNetworks.RemoveAt(availableCount);
                        continue;
                    }
                }

                WlanConnection connection = null;

                // Attempt to find a connection in our current list with exactly 
                // the same name (either SSID or PROFILE name)
                for (int conCount = 0; conCount < currentConnectionCount; conCount++)
                {
                    // Only the first currentConnectionCount entries are searched. These are the
                    // connections from the previous scan that have not been matched yet; matched
                    // ones are removed below, so this prefix shrinks as matches are found.
                    WlanConnection currentConnection = allWlanConnections[conCount];

                    // If this is clearly a different connection skip it
                    if (connectionName != currentConnection.Name)
                    {
                        // Names alone are not enough. A match also needs both sides to have no
                        // profile, or both to refer to the very same profile object, as the
                        // reference comparison below checks.
                        continue;
                    }

                    // If no profiles are used or if identical profiles are in use 
                    // retrieve that connection
                    if ((profile == null && currentConnection.Profile == null) ||
                        (profile != null && currentConnection.Profile != null && profile == currentConnection.Profile))
                    {
                        // Remove the connection from the list of available 
                        // connections as it is no longer unhandled
                        connection = currentConnection;

                        // Removing the matched connection, and decrementing the count with it,
                        // keeps the invariant that the first currentConnectionCount entries are
                        // exactly the still-unmatched old connections. Whatever remains there
                        // after the loop is no longer visible and is removed.
                        allWlanConnections.RemoveAt(conCount);
                        currentConnectionCount--;

                        break;
                    }
                    // End of if
                }
                // End of for

                // Change the selected logic from negative logic to positive logic - 
                // this is becuase positive logic is easier to follow
                ConnectionStatus newStatus = ConnectionStatus.Available;
                // The status derived from the scan can only be Available or Established.
                // BeingEstablished and BeingBroken come solely from the connect and disconnect
                // calls.
                if (availableNetwork.Connected)
                {
                    // If the network is connected then we're talking about 
                    // connection establishment here even if this value is not 
                    // permanently set to 1
                    newStatus = ConnectionStatus.Established;
                }
                // End of if

                // Compile information about this connection and get its variables ready.
                int newSignalQualityInPercent = availableNetwork.SignalQuality;
                // The percentage is bucketed into bars. For example, 55 gives Level3 and 80 gives
                // Level5.
                SignalStrength newSignalQualityInFiveBars = Convert(newSignalQualityInPercent);

                bool newSecurityEnabled = availableNetwork.SecurityEnabled;
                L2WlanConnectionType newConnectionType = Convert(availableNetwork.BssType);
                L2WlanAuthenticationType newAuthenticationType = Convert(availableNetwork.AuthAlgorithm);
                L2WlanEncryptionType newEncryptionType = Convert(availableNetwork.CipherAlgorithm);

                // Was the connection present in the internal connection list?
                if (connection == null)
                {
                    // This is a new connection - create a suitable connection entry 
                    //and decide which list it goes into
                    connection = CreateWlanConnection(connectionName, newStatus, profile, newSignalQualityInPercent, newSignalQualityInFiveBars, newSecurityEnabled, newConnectionType, newAuthenticationType, newEncryptionType);

                    // If no entry is created, the network stays in the available list and the
                    // index advances, so it is not grouped or added to allWlanConnections.
                    if (connection == null)
                    {
                        // Weve not been told to create a connection, so skip this code
                        availableCount++;
                        continue;
                    }
                    // End of if

                    // Make sure that change is noted
                    change |= Galrotro.Core.Contracts.L2WlanManagerChange.WlanConnectionArrival;

                    // Record the fact that a new connection appeared
                    WlanManager.LogMessage(TraceLevel.Info, "connection (name={0}) is added", connectionName);

                    // if connection does not have a profile, then add it to a SSID list
                    // We will check this list later for profiles of our interest
                    if (profile == null)
                    {
                        // The caller's list is only appended to, never cleared here. Only newly
                        // created profile-less connections are added, so an SSID already known
                        // from an earlier scan is not repeated.
                        missingProfileSsids.Add(connectionName);
                    }
                    // end if
                }
                // End of if

                // Get the existing values of each attribute so that we can record 
                // changes in the status of a connection
                L2WlanConnectionType oldConnectionType = connection.ConnectionType;
                // Old values are read after a possible creation. A new connection was built with
                // the new values, so it raises only ConnectionAdded and no type, status, signal or
                // security change.
                ConnectionStatus oldStatus = connection.Status;
                int oldSignalQualityInPercent = connection.SignalQualityInPercent;
                SignalStrength oldSignalQualityInFiveBars = connection.SignalQualityInFiveBars;
                bool oldSecurityEnabled = connection.SecurityEnabled;

                // If the new connection type differs from the old one
                if (oldConnectionType != newConnectionType)
                {
                    // Change the connection type details
                    connection.ConnectionType = newConnectionType;

                    // Remember connection type is changed
                    change |= Galrotro.Core.Contracts.L2WlanManagerChange.WlanConnectionTypeChange;

                    // Tell about the change to the log
                    WlanManager.LogMessage(TraceLevel.Info, "connection (name={0}) type is changed ({1} -> {2})", connectionName, oldConnectionType, newConnectionType);
                }
                // End of if

                // If the new status of a connection differs from the old one
                if (UpdateWlanConnectionStatus(connection, newStatus))
                {
                    // Remember connection attribute is changed
                    change |= Galrotro.Core.Contracts.L2WlanManagerChange.WlanConnectionStatusChange;

                    // Note the change that has been made to this connection
                    WlanManager.LogMessage(TraceLevel.Info, "connection (name={0}) status is changed ({1} -> {2})", connectionName, oldStatus, newStatus);
                }
                // End of if

                // If the signal quality value of a connection differs from the old 
                // one
                if (newSignalQualityInPercent != oldSignalQualityInPercent)
                {
                    // Reset all internal information about signal quality
                    connection.SignalQualityInPercent = newSignalQualityInPercent;

                    // Remember connection attribute is changed
                    change |= Galrotro.Core.Contracts.L2WlanManagerChange.WlanConnectionSignalQualityInPercentChange;

                    // If the signal quality in bars differs from the old one
                    if (newSignalQualityInFiveBars != oldSignalQualityInFiveBars)
                    {
                        // Record these new correct signal strengths
                        connection.SignalQualityInFiveBars = newSignalQualityInFiveBars;

                        // Remember connection attribute is changed
                        change |= Galrotro.Core.Contracts.L2WlanManagerChange.WlanConnectionSignalQualityInFiveBarsChange;

                        // Note the change that has been made to this connection
                        WlanManager.LogMessage(TraceLevel.Info, "connection (name={0}) signal quality (in bars) is changed ({1} -> {2})", connectionName, oldSignalQualityInFiveBars, newSignalQualityInFiveBars);
                    }
                    // End of if
                }
                // End of if

                // If the security value of a connection differs from the old one
                if (oldSecurityEnabled != newSecurityEnabled)
                {
                    // Reset all internal information about security
                    connection.SecurityEnabled = newSecurityEnabled;

                    // Remember connection attribute is changed
                    change |= Galrotro.Core.Contracts.L2WlanManagerChange.WlanConnectionSecurityEnabledChange;

                    // Note the change that has been made to this connection
                    WlanManager.LogMessage(TraceLevel.Info, "connection (name={0}) security is changed ({1} -> {2})", connectionName, oldSecurityEnabled, newSecurityEnabled);
                }
                // End of if

                // If we have a connection we trust (i.e. we know about its settings)
                if (connection.ConnectionIsEstablished)
                {
                    // Move it into the latest wlan table
                    establishedWlanConnections.Add(connection);
                }
                else
                {
                    // Otherwise store it in either the preferred, other or 
                    // non-profiled lists for now
                    if (profile == null)
                    {
                        // The grouping lists decide the final order of allWlanConnections:
                        // established first, then preferred profiles, other profiles, and finally
                        // connections without a profile.
                        notEstablishedWlanConnectionsWithoutProfile.Add(connection);
                    }
                    else
                    {
                        if (profile.Preferred)
                        {
                            notEstablishedWlanConnectionsWithPreferredProfile.Add(connection);
                        }
                        else
                        {
                            notEstablishedWlanConnectionsWithOtherProfile.Add(connection);
                        }
                    }	// End of if
                }	// End of if

                // Move onto the next available network
                availableCount++;
            }
            // End of while

            // Remove all connections which are left in the list - if they are 
            // there they're no longer visible to the device
            while (currentConnectionCount > 0)
            {
                // Leftover old connections always sit at the front of the list, ahead of anything
                // appended later, so removing index 0 repeatedly drops exactly those
                // currentConnectionCount entries.
                change |= L2WlanManagerChange.WlanConnectionRemoval;
                WlanManager.LogMessage(TraceLevel.Info, "connection (name={0}) is removed",
                        allWlanConnections[0].Name);
                // The connection is invalidated and set to Unknown before removal, as in
                // CleanInternalInformation, so holders of the object can tell it is gone.
                allWlanConnections[0].InvalidateObject();
                SetStatus(allWlanConnections[0], ConnectionStatus.Unknown);
                allWlanConnections.RemoveAt(0);
                currentConnectionCount--;
            }
            // End of while

            // Add all the connections we know about back into the main connection 
            // list (this one just includes established connections)
            allWlanConnections.AddRange(establishedWlanConnections);

            // Add all the unconnected connections with a profile set to preferred
            allWlanConnections.AddRange(notEstablishedWlanConnectionsWithPreferredProfile);

            // Add all the unconnected connections with a different profile
            allWlanConnections.AddRange(notEstablishedWlanConnectionsWithOtherProfile);

            // Finally add all the unconnected network connections with no 
            // profiles.
            allWlanConnections.AddRange(notEstablishedWlanConnectionsWithoutProfile);

            // If there are any changes
            if (change != 0)
            {
                // Record the number of (non-wildcard) network connections in the list
                SetCurrentNumberOfNetworks(allWlanConnections.Count);

                // Update the Current Connection logic
                UpdateCurrentConnection();
            }

            // Return a value indicating whether any changes were made to the  
            // wlan connection
            return change;
        }

        // Check whether a wifi network is usable, and get internal information about it
        private WifiNetworkInfo GetWifiNetworkInfo(IWin32WlanAvailableNetwork wifiNetwork)
        {
            // Predefine the parameter in structure
            WifiNetworkInfo wifiNetworkInfo = new WifiNetworkInfo();

            // Strip any connection which isn't actually possible to connect to (this 
            // is primarily to catch problems with the Windows driver where there are 
            // some duplicated connections)
            if (!wifiNetwork.Connectable)
            {
                // Return the default values
                return wifiNetworkInfo;
            }

            // Remember whether this is a profiled or SSID based connection
            wifiNetworkInfo.HasProfile = wifiNetwork.HasProfile && !string.IsNullOrEmpty(wifiNetwork.ProfileName);
            // A wildcard SSID does not count as an SSID, so such a network is usable only through
            // a non-empty profile name.
            wifiNetworkInfo.HasSsid = !wifiNetwork.WildcardSsid && !string.IsNullOrEmpty(wifiNetwork.Ssid);

            // If this wifiNetwork connection can nor be identified with a profile or an SSID ignore it
            wifiNetworkInfo.Usable = wifiNetworkInfo.HasProfile || wifiNetworkInfo.HasSsid;

            // Return the rest of the structure
            return wifiNetworkInfo;
        }

        // Convert an internal Windows WLAN Signal Quality (in percent) to appplication's SignalStrength enum
        private SignalStrength Convert(int signalQualityInPercent)
        {
            // Ranges: below 1 gives No, 1–19 Level1, 20–39 Level2, 40–59 Level3, 60–79 Level4, and
            // 80 or more Level5. Values above 100 also give Level5.
            if (signalQualityInPercent < 1)
            {
                return SignalStrength.No;
            }

            if (signalQualityInPercent < 20)
            {
                return SignalStrength.Level1;
            }

            if (signalQualityInPercent < 40)
            {
                return SignalStrength.Level2;
            }

            if (signalQualityInPercent < 60)
            {
                return SignalStrength.Level3;
            }

            if (signalQualityInPercent < 80)
            {
                return SignalStrength.Level4;
            }

            return SignalStrength.Level5;
        }

        // Convert an internal Windows WLAN connection type to appplication's equivalent type
        private L2WlanConnectionType Convert(Win32Dot11BssType bssType)
        {
            // Any BSS type other than infrastructure or independent is reported as Unknown rather
            // than rejected.
            switch (bssType)
            {
                case Win32Dot11BssType.BssTypeInfrastructure:
                    return L2WlanConnectionType.Infrastructure;

                case Win32Dot11BssType.BssTypeIndependent:
                    return L2WlanConnectionType.AdHoc;

                default:
                    return L2WlanConnectionType.Unknown;
            }
        }

        // Convert an internal Windows WLAN authentication type to appplication's equivalent type
        private L2WlanAuthenticationType Convert(Win32Dot11AuthAlgorithm authAlgorithm)
        {
            // Unlisted algorithms map to Unknown.
            switch (authAlgorithm)
            {
                case Win32Dot11AuthAlgorithm.IEEE80211OpenSystem:
                    return L2WlanAuthenticationType.OpenSystem;

                case Win32Dot11AuthAlgorithm.IEEE80211SharedKey:
                    return L2WlanAuthenticationType.SharedKey;

                case Win32Dot11AuthAlgorithm.WPA:
                    return L2WlanAuthenticationType.Wpa;

                case Win32Dot11AuthAlgorithm.WPAPSK:
                    return L2WlanAuthenticationType.WpaPsk;

                case Win32Dot11AuthAlgorithm.RSNA:
                // RSNA and RSNAPSK are deliberately folded into the single Rsna value, so the PSK
                // distinction is lost for RSN networks.
                case Win32Dot11AuthAlgorithm.RSNAPSK:
                    return L2WlanAuthenticationType.Rsna;

                default:
                    return L2WlanAuthenticationType.Unknown;
            }
        }

        // Convert an internal Windows WLAN authentication encryption type to appplication's equivalent type
        private L2WlanEncryptionType Convert(Win32Dot11CipherAlgorithm cipherAlgorithm)
        {
            switch (cipherAlgorithm)
            {
                case Win32Dot11CipherAlgorithm.WEP40:
                    return L2WlanEncryptionType.Wep40;

                case Win32Dot11CipherAlgorithm.WEP104:
                    return L2WlanEncryptionType.Wep104;

                // CCMP maps to the value named Rna.
                case Win32Dot11CipherAlgorithm.CCMP:
                    return L2WlanEncryptionType.Rna;

                case Win32Dot11CipherAlgorithm.TKIP:
                    return L2WlanEncryptionType.Tkip;

                default:
                    return L2WlanEncryptionType.Unknown;
            }
        }

        /// Use this method to create either normal or QoS WLAN connections
        private WlanConnection CreateWlanConnection(
                string name, ConnectionStatus status, WlanConnectionProfile profile,
                int signalQualityInPercent, SignalStrength signalQualityInFiveBars,
                bool securityEnabled, L2WlanConnectionType connectionType, L2WlanAuthenticationType authenticationType,
                L2WlanEncryptionType encryptionType)
        {
            // Only whether a profile exists is logged, not its contents.
            bool profileExists = profile != null;

            // Create a log entry about the new connection
            WlanManager.LogMessage(TraceLevel.Info,
                    "WC: created (name={0};status={1};profile={2};quality={3};" +
                    "security={4};type={5};auth={6};encr={7})", name, status,
                    profileExists, signalQualityInPercent, securityEnabled, connectionType,
                    authenticationType, encryptionType);

            // The global QoS algorithm setting decides the concrete type. Changing the setting
            // affects only connections created afterwards; existing ones keep their type.
            if (OpcoSettings.Profile.AlwaysBestConnected.Qos.Algorithm == L0QosAlgorithm.QoS)
            {
                return new QosWlanConnection(name, status, profile, signalQualityInPercent,
                                signalQualityInFiveBars, securityEnabled, connectionType, authenticationType, encryptionType, parent.delegateHandler);
            }
            else
            {
                return new WlanConnection(name, status, profile, signalQualityInPercent,
                                signalQualityInFiveBars, securityEnabled, connectionType, authenticationType, encryptionType, parent.delegateHandler);
            }
        }

        // A method to update connection status, with some clear sanity checks
        // Return value indicates whether connection status is changed
        private bool UpdateWlanConnectionStatus(WlanConnection connection, ConnectionStatus newStatus)
        {
            // Get the existing status of the wlan connection
            ConnectionStatus oldStatus = connection.Status;

            // If connection state is no changed
            if (oldStatus == newStatus)
            {
                // Return a value indicating that the status wasnt changed
                return false;
            }

            // Check whether our connection is being established
            bool connectionIsBeingEstablished = connection.ConnectionIsBeingEstablished;

            // If the connection is being established (by us), only a change to 
            // the established status is accepted
            if (connectionIsBeingEstablished && newStatus != ConnectionStatus.Established)
            {
                // While a connect started by this class is in progress, scan results are allowed
                // to move the status only to Established. Otherwise a scan reporting the network
                // as merely Available would overwrite BeingEstablished before the connect
                // finishes.
                return false;
            }
            // End of if

            // At this point, we are sure that we are going to change connection's status.

            // Change status
            SetStatus(connection, newStatus);

            // Return a flag indicating that connection status is changed
            return true;
        }

        // A private method to set connection status, and to handle some 
        // irregularities involved with its setting
        private void SetStatus(WlanConnection connection, ConnectionStatus newStatus)
        {
            // Remember the status change (or its attempt)
            bool justRemembered = connection.SetStatus(newStatus);

            // If ewStatus parameter was applied
            if (justRemembered)
            {
                // The follow-up resets run only when the connection reports the status as actually
                // applied. Reaching Established clears the disconnect reason, and returning to
                // Available clears the connect reason.
                switch (connection.Status)
                {
                    case ConnectionStatus.Established:
                        // Clearing the reason goes through SetDisconnectReasonInternal, so a valid
                        // reason change can also trigger a Disconnected notification.
                        SetDisconnectReasonInternal(connection, L0DisconnectReason.None);
                        return;
                    case ConnectionStatus.Available:
                        connection.SetConnectReason(ConnectReason.UnknownCause);
                        return;
                }
            }
        }

        // Set disconnect reason for a connection object
        private void SetDisconnectReasonInternal(WlanConnection connection, L0DisconnectReason reason)
        {
            // The Disconnected report is sent only when the reason was actually applied and the
            // connection considers it valid. Setting the same reason twice, or an invalid one,
            // reports nothing.
            bool justRemembered = connection.SetDisconnectReason(reason);

            // If the reason parameter was applied
            if (justRemembered)
            {
                // If the disconnect reason is valid notify an interested party 
                // about it
                if (connection.IsDisconnectReasonValid())
                {
                    // Reporting receives the reason stored on the connection, not the raw
                    // argument.
                    NotifyAboutDisconnected(connection);
                }
            }
        }

        // Equivalent to: AvailableWlanNetworks
        // Record the number of L2 connections available
        private void SetCurrentNumberOfNetworks(int newValue)
        {
            // If the new value equals the current one
            if (CurrentNumberOfNetworks == newValue)
            {
                // Postpone any changes, abort
                return;
            }

            // Create a private reference to LogLevel
            TraceLevel logLevel = TraceLevel.Info;

            // Log data about the change
            LogChange(logLevel, "CurrentNumberOfNetworks",
                    CurrentNumberOfNetworks.ToString(), newValue.ToString());

            // Do actual value change
            CurrentNumberOfNetworks = newValue;
        }


        // A method that is used to update the current connection party
        private void UpdateCurrentConnection()
        {
            // Apply connection selection logic
            WlanConnection connection = ChooseCurrentConnection();

            // Change the current connection since it's changed
            SetCurrentConnection(connection);

            // Record findings from part of the connection selection logic
            UpdateCurrentConnectionExists();
            // These flags read CurrentConnection, so they must run after SetCurrentConnection.
            // Each one logs and stores only when its value actually changes.
            UpdateCurrentConnectionIsEstablished();
            UpdateCurrentConnectionIsBeingEstablished();
            UpdateCurrentConnectionIsBeingBroken();
            UpdateCurrentConnectionIsWispr();
        }

        // Connection selection logic
        private WlanConnection ChooseCurrentConnection()
        {
            // if there are no connections in the list, 
            if (allWlanConnections.Count < 1)
            {
                // there is no point in looking further
                return null;
            }

            // If there is any connection that is connected right now
            if (establishedWlanConnections.Count > 0)
            {
                // Retrieve the first one
                return establishedWlanConnections[0];
            }

            // Look for a connection that is being connected or disconnected 
            // right now
            foreach (WlanConnection connection in allWlanConnections)
            {
                // Priority: an established connection first (the earliest in
                // establishedWlanConnections), then the first connection in list order that is
                // being connected or disconnected, and otherwise the head of allWlanConnections.
                if (connection.ConnectionIsBeingEstablished ||
                        connection.ConnectionIsBeingBroken)
                {
                    return connection;
                }
            }

            // Fallback behaviour: just grab the first one
            return allWlanConnections[0];
        }

        // Set current connection object but first check whether it is really 
        // changed or it refers to the reference which is already stored in 
        // current variable
        private void SetCurrentConnection(WlanConnection newValue)
        {
            // If the current connection was not changed
            if (CurrentConnection == newValue)
            {
                // Postpone any changes and abort
                return;
            }

            // Create a private reference to LogLevel
            TraceLevel logLevel = TraceLevel.Info;

            // Use the console to log the change
            string oldValue = (CurrentConnection == null) ? "null" : CurrentConnection.ToString();

            // A null connection is logged as the text "null" so a change to or from no connection
            // is still visible.
            string actualnewValue = (newValue == null) ? "null" : newValue.ToString();

            // Logging happens before the store so the message shows the old value.
            LogChange(logLevel, "CurrentConnection", oldValue, actualnewValue);

            // Store the new value
            CurrentConnection = newValue;
        }

        // X = (CurrentConnection != null)
        private void UpdateCurrentConnectionExists()
        {
            // The flag is derived only from CurrentConnection and must be refreshed after it
            // changes.
            bool newValue = CurrentConnection != null;

            // If the current value of Connected is already up to date
            if (CurrentConnectionExists == newValue)
            {
                // Abort any changes
                return;
            }

            // Create a private reference to LogLevel
            TraceLevel logLevel = TraceLevel.Info;

            // Use the console to log the change
            LogChange(logLevel, "CurrentConnectionExists",
                    CurrentConnectionExists.ToString(), newValue.ToString());

            // Store the new value
            CurrentConnectionExists = newValue;
        }

        // X = ((CurrentConnection ≠ null) ∧ CurrentConnection.ConnectionIsEstablished)
        private void UpdateCurrentConnectionIsEstablished()
        {
            // The null guard is needed because the current connection is null whenever
            // allWlanConnections is empty.
            bool newValue = (CurrentConnection != null) && CurrentConnection.ConnectionIsEstablished;

            // If the current value of Connected is already up to date
            if (CurrentConnectionIsEstablished == newValue)
            {
                // Abort any changes
                return;
            }

            // Create a private reference to LogLevel
            TraceLevel logLevel = TraceLevel.Info;

            // Use the console to log the change
            LogChange(logLevel, "CurrentConnectionIsEstablished",
                    CurrentConnectionIsEstablished.ToString(), newValue.ToString());

            // Store the new value
            CurrentConnectionIsEstablished = newValue;
        }

        // X = ((CurrentConnection ≠ null) ∧ CurrentConnection.ConnectionIsBeingEstablished)	
        private void UpdateCurrentConnectionIsBeingEstablished()
        {
            // This flag is true between BeforeConnect and the scan that sees the network
            // connected.
            bool newValue = (CurrentConnection != null) && CurrentConnection.ConnectionIsBeingEstablished;

            // If the current value of ConnectedInProcess is already up to date
            if (CurrentConnectionIsBeingEstablished == newValue)
            {
                // Abort any changes
                return;
            }

            // Create a private reference to LogLevel
            TraceLevel logLevel = TraceLevel.Info;

            // Use the console to log the change
            LogChange(logLevel, "CurrentConnectionIsBeingEstablished",
                    CurrentConnectionIsBeingEstablished.ToString(), newValue.ToString());

            // Store the new value
            CurrentConnectionIsBeingEstablished = newValue;
        }

        /// <summary>
        /// X = ((CurrentConnection ≠ null) ∧ CurrentConnection.ConnectionIsBeingBroken)
        /// </summary>
        private void UpdateCurrentConnectionIsBeingBroken()
        {
            // This flag is set by AfterDisconnect and stays true until a scan or a status reset
            // replaces BeingBroken.
            bool newValue = (CurrentConnection != null) && CurrentConnection.ConnectionIsBeingBroken;

            // If the current value of CurrentConnectionIsBeingBroken is already 
            // up to date
            if (CurrentConnectionIsBeingBroken == newValue)
            {
                // Abort any changes
                return;
            }

            // Create a private reference to LogLevel
            TraceLevel logLevel = TraceLevel.Info;

            // Use the console to log the change
            LogChange(logLevel, "CurrentConnectionIsBeingBroken",
                    CurrentConnectionIsBeingBroken.ToString(), newValue.ToString());

            // Store the new value
            CurrentConnectionIsBeingBroken = newValue;
        }

        // X = ((CurrentConnection ≠ null) ∧ CurrentConnection.IsWisprConnection())
        private void UpdateCurrentConnectionIsWispr()
        {
            // The null guard keeps the Wispr check from running when there is no current
            // connection.
            bool newValue = (CurrentConnection != null) && CurrentConnection.IsWisprConnection();

            // If the current value of CurrentConnectionIsWispr is already 
            // up to date
            if (CurrentConnectionIsWispr == newValue)
            {
                // Abort any changes
                return;
            }

            // Create a private reference to LogLevel
            TraceLevel logLevel = TraceLevel.Info;

            // Use the console to log the change
            LogChange(logLevel, "CurrentConnectionIsWispr",
                    CurrentConnectionIsWispr.ToString(), newValue.ToString());

            // Store the new value
            CurrentConnectionIsWispr = newValue;
        }

        /// <summary>
        /// The format arguments are {0} for the member name, {1} for the old value and {2} for the
        /// new value.
        /// </summary>
        private const string SomethingIsChanged = "WlanConnectionHandling.{0} is changed: {1} -> {2}";

        // Create a standard log message about a value change.
        private void LogChange(TraceLevel logLevel, string changeName, string oldValue, string newValue)
        {
            // All change messages share one format so the log lines stay uniform and searchable.
            WlanManager.LogMessage(logLevel, SomethingIsChanged, changeName, oldValue, newValue);
        }

        //----- Class Constructor / Destructor -----
        internal WlanConnectionHandling(WlanManager parent)
        {
            // Create a reference to our owner (parent) class
            this.parent = parent;

            // Create a list of all L2 Connections
            allWlanConnections = new List<WlanConnection>();

            // Create a list of all known (e.g. preconfigured) L2 Connections
            establishedWlanConnections = new List<WlanConnection>();

            // Create a list of all preconfigured L2 connections with preferred 
            // profile assigned
            notEstablishedWlanConnectionsWithPreferredProfile = new List<WlanConnection>();

            // Create a list of all preconfigured L2 connections with other 
            // profile assigned
            notEstablishedWlanConnectionsWithOtherProfile = new List<WlanConnection>();

            // Create a list of all preconfigured L2 connections with no profile 
            // assigned
            notEstablishedWlanConnectionsWithoutProfile = new List<WlanConnection>();

            // Create a list of all available connections accessible from the 
            // Win32Wlan
            wifiAvailableNetworks = new List<IWin32WlanAvailableNetwork>();

            // Start with no networks and no current connection, matching the empty lists above, so
            // the first update logs real changes.
            CurrentNumberOfNetworks = 0;

            CurrentConnection = null;

            // Initialise the debug information
            CurrentConnectionExists = false;
            // All flags start false because there is no current connection yet.
            CurrentConnectionIsEstablished = false;
            CurrentConnectionIsBeingEstablished = false;
            CurrentConnectionIsBeingBroken = false;
            CurrentConnectionIsWispr = false;
        }
    }
}
