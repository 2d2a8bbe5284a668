/*
 * Keeps one shared cached Network and Connection, refreshed from an IRndisNetworkHandler and
 * published through ISdkHandling along with change events. UpdateNetworkInfo runs under a lock and
 * does nothing while the SIM is locked. It fetches the current data, derives the registration
 * status and builds a Network only when the status is Registered. The network can appear,
 * disappear or be updated in place, and each case then updates the Connection the same way.
 * NetworkHandler must be assigned before UpdateNetworkInfo or GetAvailableNetworks is called.
 */
using Galrotro.Jalnetia.Contracts;
using Quickstartsdk.Level0;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using CommonObjects.Level0;

namespace Quickstartsdk.Level2
{
    /// <summary>
    /// this class manages the lowest layer of jalnetia 
    /// </summary>
    internal class NetworkManager
    {
        #region singleton
        /// <summary>
        /// creator of the only instance
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="tempHandler"></param>
        /// <returns></returns>
        /// <remarks>pattern singleton</remarks>
        public static NetworkManager GetObject(RndisDeviceManager parent, ISdkHandling tempHandler) {
            // Only the first call's parent and tempHandler are used; later calls return the
            // existing instance and ignore their arguments.
            lock (singletonLock) {
                if (singleton == null) {
                    singleton = new NetworkManager(parent,tempHandler);
                }
                return singleton;
            }
        }

        private static readonly object singletonLock = new object();
        static NetworkManager singleton = null;
        #endregion

        #region Network overheid

        /// <summary>
        /// assigns the Network's Handler (is an interface) Level0. To the Modem /Router is connected to
        /// </summary>
        internal IRndisNetworkHandler NetworkHandler
        {
            // Write-only; until it is set, UpdateNetworkInfo fails inside its catch and returns
            // false, while GetAvailableNetworks throws a NullReferenceException.
            set { networkHandler = value; }
        }
        /// <summary>
        /// returns the Connection State (connected, disconnected, etc)
        /// </summary>
        internal JalnetiaConnectionState NetworkState
        {
            // Updated only in UpdateConnectionInfo; RemoveJalnetiaObject does not reset it, so it
            // keeps the last connection state after the network is gone.
            get { return networkState; }
        }

        /// <summary>
        /// returns the network registration status
        /// </summary>
        internal JalnetiaNetworkRegistrationStatus NetworkRegistrationStatus
        {
            // Refreshed on every successful fetch, including the one that removes the network.
            get { return networkRegistrationStatus; }
        }


        /// <summary>
        /// returns true if the network object exists
        /// </summary>
        internal bool NetworkExists { get { return (myNetwork != null); } }


        #endregion
        #region private
        /// <summary>
        /// Serializes UpdateNetworkInfo only; the properties and GetAvailableNetworks read fields
        /// without taking it.
        /// </summary>
        readonly object informationLock = new object();

        private readonly RndisDeviceManager parent;
        private IRndisNetworkHandler networkHandler;
        private Network myNetwork;
        private JalnetiaNetworkRegistrationStatus networkRegistrationStatus;
        private JalnetiaConnectionState networkState;
        private Connection myConnection;
        private readonly ISdkHandling tempHandler; 
        #endregion


        /// <summary>
        /// private construtor: singleton
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="tempHandler"></param>
        private NetworkManager(RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            this.parent = parent;
            this.tempHandler = tempHandler;
            // Publishes null network and connection objects to the SDK handler at creation, so it
            // starts from a known empty state.
            RemoveJalnetiaObject();
            LogInfo("created");
        }


        /// <summary>
        /// Disposes the network and connection
        /// </summary>
        internal void RemoveJalnetiaObject()
        {
            // Clears the cache and publishes nulls without firing any change event.
            myConnection = null;
            myNetwork = null;

            tempHandler.ConnectionSetObject(null);
            tempHandler.NetworkSetObject(null);
        }

        private Network CalculateNewNetwork(QsCurrentNetworkData rndisNetworkData)
        {
            // Reads networkRegistrationStatus, so the caller must update it first; any status
            // other than Registered yields no network.
            if( rndisNetworkData == null  || networkRegistrationStatus != JalnetiaNetworkRegistrationStatus.Registered) return null;

            var rn = new Network
                         {
                             Name = rndisNetworkData.Name,
                             RadioAccessTechnology = rndisNetworkData.RadioAccessTechnology,
                             Roaming = rndisNetworkData.Roaming,
                             SignalStrength = rndisNetworkData.SignalStrength,
                             CarrierId = rndisNetworkData.CarrierId,
                             CellId = rndisNetworkData.CellId,
                             Lac = rndisNetworkData.Lac
                         };
            return rn;
        }


        /// <summary>
        /// Returns true only when the network appears or disappears. It returns false when the SIM
        /// is locked, the fetch fails, no network exists before or after, after an in-place update,
        /// or on any exception, which is swallowed without logging.
        /// </summary>
        internal bool UpdateNetworkInfo()
        {
            lock (informationLock)
            {
                if (!parent.SimcardUnlocked) return false;
                try
                {
                    var rndisNetworkData = networkHandler.GetCurrentNetwork();
                    if (rndisNetworkData == null)
                        return false;
                    // Must run before CalculateNewNetwork and UpdateConnectionInfo, because both
                    // read this field.
                    networkRegistrationStatus = GetNetworkRegistrationStatus(rndisNetworkData);
                    

                    var newNetwork = CalculateNewNetwork(rndisNetworkData);

                    // Example: the previous state was Connected and the device now reports
                    // Forbidden; the status is no longer Registered, newNetwork is null, and the
                    // cached objects are cleared.
                    if (myNetwork != null && newNetwork == null) // sim was registered before, now registered is false therfore we copy the data and state in our network
                    {
                        LogError("NetworkManager.UpdateNetworkInfo(). RNDIS NetworkData is null. Network is gone!");
                        RemoveJalnetiaObject();
                        return true;
                    }
                    // First registration: publish the network, then build the connection from the
                    // same data; no network change events fire here.
                    if (myNetwork == null && newNetwork != null) // registered before is false and now the registered is true (we got new object with data)
                    {
                        LogInfo("NetworkManager.UpdateNetworkInfo(). A new network will be created !");
                        myNetwork = newNetwork;
                        tempHandler.NetworkSetObject(myNetwork);
                        UpdateConnectionInfo(rndisNetworkData);
                        return true;
                    }


                    // Reached with both objects null, for example while the device is still
                    // Registering.
                    if (myNetwork == null) return false; // when network data fills our Jalnetia-Network  object, this will occur when our myNetwork != null
                    
                    // CarrierId and Name are compared case-insensitively and only logged; a null
                    // on either side also logs, and neither field fires an event.
                    if(myNetwork.CarrierId == null || newNetwork.CarrierId == null || !myNetwork.CarrierId.ToLower().Equals(newNetwork.CarrierId.ToLower()))
                        LogVerbose(string.Format("CarrierId is {0}", newNetwork.CarrierId)); 
                    if (myNetwork.Name == null || newNetwork.Name == null || !myNetwork.Name.ToLower().Equals(newNetwork.Name.ToLower()))
                        LogVerbose(string.Format("Name is {0}", newNetwork.Name));

                    //New RadioAccessTechnology ?
                    var radioAccessTechnologyChanged = false;
                    // Only radio access technology, roaming and signal strength raise events, and
                    // each is tracked by its own flag.
                    if (myNetwork.RadioAccessTechnology != newNetwork.RadioAccessTechnology)
                    {
                        radioAccessTechnologyChanged = true;
                        LogVerbose(string.Format("RadioAccessTechnology is {0}", newNetwork.RadioAccessTechnology));
                    }

                    //New Roaming ?
                    var roamingChanged = false;
                    if (myNetwork.Roaming != newNetwork.Roaming)
                    {
                        roamingChanged = true;
                        LogVerbose(string.Format("Roaming is {0}", newNetwork.Roaming));
                    }

                    //New SignalStrentgh ?
                    var signalStrengthChanged = false;
                    {
                        if (myNetwork.SignalStrength != newNetwork.SignalStrength)
                        {
                            signalStrengthChanged = true;
                            // Logs the value from the device data and the value held by the new
                            // Network object.
                            LogInfo(string.Format("NetworkManager.UpdateNetworkInfo(). Signal Strength {0} %", rndisNetworkData.SignalStrength));
                            LogInfo(string.Format("NetworkManager.UpdateNetworkInfo(). Signal Strength converted {0}", newNetwork.SignalStrength));
                        }
                    }


                    // The new object replaces the old one and is published before any event fires.
                    myNetwork = newNetwork;
                    tempHandler.NetworkSetObject(myNetwork);
                    if (radioAccessTechnologyChanged)
                        tempHandler.NetworkTriggerOnRadioAccessTechnologyChanged();
                    if (roamingChanged)
                        tempHandler.NetworkTriggerOnRoamingChanged();
                    if (signalStrengthChanged)
                        tempHandler.NetworkTriggerOnSignalStrength();

                    // The connection is refreshed after the network events; newNetwork is non-null
                    // here, so the status is Registered.
                    UpdateConnectionInfo(rndisNetworkData);
                }
                catch
                {
                }
                return false;
            }
        }




        /// <summary>
        /// Returns null only for NotRegistered. The callers here reach it with a Registered status,
        /// so they always get a Connection.
        /// </summary>
        private Connection CalculateNewConnection(QsCurrentNetworkData qsNetworkData)
        {
            if (networkRegistrationStatus == JalnetiaNetworkRegistrationStatus.NotRegistered) return null;
            var dc = new Connection
            {
                DataDownload = qsNetworkData.DataDownload,
                DataUpload = qsNetworkData.DataUpload,
            };
            // Example: Allowed, Registered and Disconnected all map to Disconnected; any state not
            // listed becomes Undefined.
            switch (qsNetworkData.State)
            {
                case QuickStartNetworkState.Allowed:
                case QuickStartNetworkState.Registered:
                case QuickStartNetworkState.Disconnected:
                    dc.State = JalnetiaConnectionState.Disconnected;
                    break;
                case QuickStartNetworkState.Disconnecting:
                    dc.State = JalnetiaConnectionState.Disconnecting;
                    break;
                case QuickStartNetworkState.Connected:
                    dc.State = JalnetiaConnectionState.Connected;
                    break;
                case QuickStartNetworkState.Connecting:
                    dc.State = JalnetiaConnectionState.Connecting;
                    break;
                default:
                    dc.State = JalnetiaConnectionState.Undefined;
                    break;
            }
            return dc;
        }
        private void UpdateConnectionInfo(QsCurrentNetworkData qsNetworkData)
        {
            var dataChanged = false;
            var stateChanged = false;

            var newConnection = CalculateNewConnection(qsNetworkData);

            // First connection: stored, published and copied into networkState without firing any
            // connection event.
            if (myConnection == null)
            {
                if (newConnection == null) return;

                myConnection = newConnection;
                tempHandler.ConnectionSetObject(myConnection);
                networkState = myConnection.State;
                LogVerbose(string.Format("State is {0}", networkState));
                stateChanged = true;
            }
            else
            {
                // A null new connection leaves the cached connection and networkState untouched.
                if (newConnection == null) return;
                // Example: DataDownload moving from 100 to 150 with an unchanged DataUpload sets
                // dataChanged and fires OnDataTransferred.
                if( myConnection.DataDownload != newConnection.DataDownload || myConnection.DataUpload != newConnection.DataUpload)
                {
                    dataChanged = true;
                }
                if (myConnection.State != newConnection.State)
                {
                    LogInfo(string.Format("NetworkManager.UpdateConnectionInfo(). State change from {0} to {1}.", myConnection.State, newConnection.State));
                    stateChanged = true;
                }
                // Published before the data and state events fire; networkState is updated after
                // them.
                myConnection = newConnection;
                tempHandler.ConnectionSetObject(myConnection);
                if (dataChanged)
                    tempHandler.ConnectionTriggerOnDataTransferred();
                if (stateChanged)
                    tempHandler.ConnectionTriggerOnStateChange();
                networkState = myConnection.State;
                LogVerbose(string.Format("State is {0}", networkState));
            }
        }



        /// <summary>
        /// Connecting, Connected, Disconnecting and Disconnected also count as Registered, because a
        /// data session implies registration. Any unlisted state maps to NotRegistered.
        /// </summary>
        private JalnetiaNetworkRegistrationStatus GetNetworkRegistrationStatus(QsCurrentNetworkData rndisNetworkData)
        {
            var result = JalnetiaNetworkRegistrationStatus.NotRegistered;
            // Example: Connected maps to Registered, which lets CalculateNewNetwork build a
            // Network while a data session is active.
            switch (rndisNetworkData.State)
            {
                case QuickStartNetworkState.Allowed:
                    result = JalnetiaNetworkRegistrationStatus.Allowed;
                    break;
                case QuickStartNetworkState.Forbidden:
                    result = JalnetiaNetworkRegistrationStatus.Forbidden;
                    break;
                case QuickStartNetworkState.Registering:
                    result = JalnetiaNetworkRegistrationStatus.Registering;
                    break;
                case QuickStartNetworkState.Registered:
                case QuickStartNetworkState.Connecting:
                case QuickStartNetworkState.Connected:
                case QuickStartNetworkState.Disconnecting:
                case QuickStartNetworkState.Disconnected:
                    result = JalnetiaNetworkRegistrationStatus.Registered;
                    break;
                default:
                    result = JalnetiaNetworkRegistrationStatus.NotRegistered;
                    break;
            }
            return result;
        }

        internal List<NetworkDescription> GetAvailableNetworks()
        {
            // Passes the handler's result through unchanged, including null on failure; the
            // handler call uses LongTimeout and runs outside informationLock.
            return networkHandler.GetPlmnList();
        }

        #region logging

        private static void LogError(String message)
        {
            Log(TraceLevel.Error, message);
        }
        private static void LogWarning(String message)
        {
            Log(TraceLevel.Warning, message);
        }
        private static void LogInfo(String message)
        {
            Log(TraceLevel.Info, message);
        }
        private static void LogVerbose(String message)
        {
            Log(TraceLevel.Verbose, message);
        }

        private static void Log(TraceLevel level, String message)
        {
            // Every message gets the "NetworkManager: " prefix before it reaches the shared
            // Logger.
            Logger.Log(level, String.Format("NetworkManager: {0}", message));
        }

        #endregion

    }
}
