/*
 * Keeps one process-wide view of the current mobile network and data connection and hands it to an
 * ISdkHandling handler. UpdateNetworkInfo asks the network handler for current data and derives a
 * registration status from it. It then builds new Network and Connection objects and compares them
 * with the stored ones. A network is created or removed as a whole; otherwise changes in radio
 * technology, roaming, signal strength, traffic counters and connection state each raise a handler
 * event after the new object has been handed over. NetworkHandler must be set before any update or
 * PLMN query.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using CommonObjects.Level0;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    internal class NetworkManager
    {
        /// <summary>
        /// Guards creation of the single instance so that concurrent first calls build only one
        /// manager.
        /// </summary>
        private static readonly object  singletonLock = new object();
        private static NetworkManager   singleton = null;
        /// <summary>
        /// Serialises UpdateNetworkInfo runs, so two refreshes never compare against and replace
        /// myNetwork at the same time.
        /// </summary>
        private readonly object         informationLock;
        /// <summary>
        /// Consulted for SimcardUnlocked; no network data is read while the SIM is locked.
        /// </summary>
        private readonly RndisDeviceManager parent;

        private IRndisNetworkHandler    networkHandler;
        /// <summary>
        /// The last network handed to tempHandler, or null when there is none; NetworkExists
        /// reports this.
        /// </summary>
        private Network                 myNetwork;
        /// <summary>
        /// Set on every refresh before CalculateNewNetwork and CalculateNewConnection run, because
        /// both read it rather than taking it as a parameter.
        /// </summary>
        private JalnetiaNetworkRegistrationStatus     networkRegistrationStatus;
        /// <summary>
        /// Mirrors myConnection.State after each connection update and keeps its last value when no
        /// connection object is produced.
        /// </summary>
        private JalnetiaConnectionState               networkState;
        private Connection              myConnection;
        /// <summary>
        /// Receives every new Network and Connection object and the change events, and is given
        /// nulls when the network is removed.
        /// </summary>
        private readonly ISdkHandling   tempHandler;

        /// <summary>
        /// Only the first call builds the manager; later calls return the same instance and their
        /// arguments are not used.
        /// </summary>
        public static NetworkManager GetObject(RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            lock ( singletonLock )
            {
                if ( singleton == null )
                {
                    singleton = new NetworkManager(parent, tempHandler);
                }

                return singleton;
            }
        }

        /// <summary>
        /// Has no getter and no default; until it is set, UpdateNetworkInfo ends in its catch and
        /// returns false, and GetAvailableNetworks has no handler to call.
        /// </summary>
        internal IRndisNetworkHandler NetworkHandler
        {
            set
            {
                this.networkHandler = value;
            }
        }
        internal JalnetiaConnectionState NetworkState
        {
            get
            {
                return networkState;
            }
        }

        internal JalnetiaNetworkRegistrationStatus NetworkRegistrationStatus
        {
            get
            {
                return networkRegistrationStatus;
            }
        }
        internal bool NetworkExists
        {
            get
            {
                return (this.myNetwork != null);
            }
        }

        /// <summary>
        /// RemoveJalnetiaObject calls tempHandler at once, so tempHandler must not be null.
        /// </summary>
        private NetworkManager(RndisDeviceManager parent, ISdkHandling tempHandler)
        {
            this.informationLock = new object();
            this.parent = parent;
            this.tempHandler = tempHandler;
            RemoveJalnetiaObject();
            LogInfo("created");
        }

        /// <summary>
        /// Drops both cached objects and hands nulls to the handler, so the next refresh that finds
        /// a network takes the creation path again. The constructor calls it so the handler starts
        /// out with no network and no connection.
        /// </summary>
        internal void RemoveJalnetiaObject()
        {
            myConnection = null;
            myNetwork = null;
            tempHandler.ConnectionSetObject(null);
            tempHandler.NetworkSetObject(null);
        }

        /// <summary>
        /// Builds a network only when there is data and the status just derived is
        /// RegisteredHomeNetwork; for example, state Registering yields null and so counts as no
        /// network.
        /// </summary>
        private Network CalculateNewNetwork(QsCurrentNetworkData rndisNetworkData)
        {
            if ((rndisNetworkData == null) ||
                (networkRegistrationStatus != JalnetiaNetworkRegistrationStatus.RegisteredHomeNetwork))
            {
                return null;
            }

            Network newNetwork = new Network();

            newNetwork.Name = rndisNetworkData.OperatorFullName;

            // Bearer values with no case here, such as TD_SCDMA or the EVDO ones, map to Unknown.
            switch (rndisNetworkData.Bearer)
            {
                case QsBearerType.EDGE:
                    newNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Edge;
                    break;
                case QsBearerType.GPRS:
                    newNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Gprs;
                    break;
                case QsBearerType.GSM:
                    newNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Gsm;
                    break;
                case QsBearerType.HSDPA:
                    newNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.HsDownlinkPa;
                    break;
                case QsBearerType.HSPA:
                    newNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Hspa;
                    break;
                case QsBearerType.HSPA_PLUS:
                    newNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.HspaPlus;
                    break;
                case QsBearerType.HSUPA:
                    newNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.HsUploadPa;
                    break;
                case QsBearerType.WCDMA:
                    newNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Wcdma;
                    break;
                default:
                    newNetwork.RadioAccessTechnology = JalnetiaRadioAccessTechnology.Unknown;
                    break;
            }

            // QsBool uses True = 0 and False = 1, so the value is compared with the enum rather
            // than cast to bool.
            if (rndisNetworkData.Roaming == QsBool.True)
            {
                newNetwork.Roaming = true;
            }
            else
            {
                newNetwork.Roaming = false;
            }

            newNetwork.SignalStrength = rndisNetworkData.SignalStrength;
            newNetwork.CarrierId = rndisNetworkData.PLMN;
            newNetwork.CellId = rndisNetworkData.CellID;
            newNetwork.Lac = rndisNetworkData.LAC;

            return newNetwork;
        }


        /// <summary>
        /// Returns true only when a network has just appeared or disappeared. It returns false when
        /// the SIM is locked, when there is still no network, after an ordinary property update and
        /// when an exception is caught.
        /// </summary>
        internal bool UpdateNetworkInfo()
        {
            lock (this.informationLock)
            {
                // The early return comes before any handler call, so cached objects stay as they
                // were while the SIM is locked.
                if (!this.parent.SimcardUnlocked)
                {
                    return false;
                }

                try
                {
                    QsCurrentNetworkData networkData =
                        networkHandler.GetCurrentNetwork();
                    // The status must be stored before CalculateNewNetwork runs, since that method
                    // reads the field.
                    networkRegistrationStatus =
                        this.GetNetworkRegistrationStatus(networkData);

                    Network newNetwork = this.CalculateNewNetwork(networkData);

                    // Propertys will change.
                    if (this.myNetwork != null && newNetwork == null)
                    {
                        LogError("NetworkManager.UpdateNetworkInfo(). RNDIS NetworkData is null. Network is gone!");

                        // Removing the network also drops the connection, so no connection events
                        // fire for a network that has gone.
                        this.RemoveJalnetiaObject();
                        return true;
                    }

                    if (this.myNetwork == null && newNetwork != null)
                    {
                        LogInfo("NetworkManager.UpdateNetworkInfo(). A new network will be created !");

                        // A new network is handed over without change events; its connection is
                        // set up straight after.
                        this.myNetwork = newNetwork;
                        this.tempHandler.NetworkSetObject(myNetwork);
                        UpdateConnectionInfo(networkData);
                        return true;
                    }

                    // Neither the old nor the new network exists, so there is nothing to compare
                    // or report.
                    if (myNetwork == null )
                    {
                        return false;
                    }

                    // Past this point newNetwork is non-null, since the null case returned above;
                    // its CarrierId or Name may still be null.
                    if (myNetwork.CarrierId == null || newNetwork.CarrierId == null || !myNetwork.CarrierId.ToLower().Equals(newNetwork.CarrierId.ToLower()))
                    {
                        LogVerbose(String.Format("CarrierId is {0}", newNetwork.CarrierId));
                    }

                    if (myNetwork.Name == null || newNetwork.Name == null || !myNetwork.Name.ToLower().Equals(newNetwork.Name.ToLower()))
                    {
                        LogVerbose(String.Format("Name is {0}", newNetwork.Name));
                    }

                    // Each flag is computed against the old object before myNetwork is replaced
                    // below. Carrier and name changes above are only logged and raise no event of
                    // their own.
                    bool acthChanged = false;

                    if (myNetwork.RadioAccessTechnology != newNetwork.RadioAccessTechnology)
                    {
                        acthChanged = true;

                        LogVerbose(String.Format("RadioAccessTechnology is {0}", newNetwork.RadioAccessTechnology));
                    }

                    bool roamingChanged = false;

                    if (myNetwork.Roaming != newNetwork.Roaming)
                    {
                        roamingChanged = true;

                        LogVerbose(String.Format("Roaming is {0}", newNetwork.Roaming));
                    }

                    bool signalChanged = false;

                    if (myNetwork.SignalStrength != newNetwork.SignalStrength)
                    {
                        signalChanged = true;

                        LogInfo(String.Format("NetworkManager.UpdateNetworkInfo(). Signal Strength {0} %", networkData.SignalStrength));
                        LogInfo(String.Format("NetworkManager.UpdateNetworkInfo(). Signal Strength converted {0}", newNetwork.SignalStrength));
                    }

                    // The new object is handed over before any event fires, so event handlers read
                    // the new values.
                    myNetwork = newNetwork;
                    this.tempHandler.NetworkSetObject(myNetwork);

                    if (acthChanged)
                    {
                        this.tempHandler.NetworkTriggerOnRadioAccessTechnologyChanged();
                    }

                    if (roamingChanged)
                    {
                        this.tempHandler.NetworkTriggerOnRoamingChanged();
                    }

                    if (signalChanged)
                    {
                        this.tempHandler.NetworkTriggerOnSignalStrength();
                    }

                    // The connection is refreshed on every update that keeps a network, even if no
                    // network property changed.
                    UpdateConnectionInfo(networkData);
                }
                catch
                {

                }

                // Also reached after a normal update or a caught exception, so false does not mean
                // nothing changed.
                return false;
            }
        }

        /// <summary>
        /// Returns null only when the status is RegistrationStateNone. States Forbidden and
        /// Registering still get a connection, and their state falls to Unknown in the switch
        /// below.
        /// </summary>
        private Connection CalculateNewConnection(QsCurrentNetworkData qsNetworkData)
        {
            if (networkRegistrationStatus == JalnetiaNetworkRegistrationStatus.RegistrationStateNone)
            {
                return null;
            }
            
            Connection newConnection = new Connection();

            newConnection.DataDownload = qsNetworkData.DataTransfetBytesDownload;
            newConnection.DataUpload = qsNetworkData.DataTransfetBytesUpload;

            // Allowed, Registered and Disconnected all mean no active data session, so they share
            // Disconnected.
            switch (qsNetworkData.State)
            {
                case QuickStartNetworkState.Allowed:
                case QuickStartNetworkState.Registered:
                case QuickStartNetworkState.Disconnected:

                    newConnection.State = JalnetiaConnectionState.Disconnected;
                    break;

                case QuickStartNetworkState.Disconnecting:

                    newConnection.State = JalnetiaConnectionState.Disconnecting;
                    break;

                case QuickStartNetworkState.Connected:

                    newConnection.State = JalnetiaConnectionState.Connected;
                    break;

                case QuickStartNetworkState.Connecting:

                    newConnection.State = JalnetiaConnectionState.Connecting;
                    break;

                default:

                    newConnection.State = JalnetiaConnectionState.Unknown;
                    break;
            }


            return newConnection;
        }

        /// <summary>
        /// Once a connection exists, a null result leaves the old object in place; only
        /// RemoveJalnetiaObject clears it.
        /// </summary>
        private void UpdateConnectionInfo(QsCurrentNetworkData qsNetworkData)
        {
            Connection newConnection = this.CalculateNewConnection(qsNetworkData);

            // A first connection is stored and handed over without any events.
            if ( this.myConnection == null )
            {
                if ( newConnection != null )
                {
                    myConnection = newConnection;
                    tempHandler.ConnectionSetObject(myConnection);
                    networkState = myConnection.State;

                    LogVerbose(String.Format("State is {0}", networkState));
                }

                return;
            }

            if (newConnection == null )
            {
                return;
            }

            bool dataTransferedChanged = false;
            bool stateChanged = false;

            // Traffic counters are compared separately from state, so a session that keeps
            // transferring data raises only the data-transferred event.
            if ((myConnection.DataDownload != newConnection.DataDownload) ||
                (myConnection.DataUpload != newConnection.DataUpload))
            {
                dataTransferedChanged = true;
            }


            if (myConnection.State != newConnection.State)
            {
                stateChanged = true;
            }

            // Handing over before the events lets their handlers read the new counters and state.
            myConnection = newConnection;
            this.tempHandler.ConnectionSetObject(myConnection);
            
            if ( dataTransferedChanged)
            {
                tempHandler.ConnectionTriggerOnDataTransferred();
            }

            if ( stateChanged )
            {
                tempHandler.ConnectionTriggerOnStateChange();
            }

            // Assigned after the events have fired, so during an OnStateChange handler
            // NetworkState still holds the previous state.
            networkState = myConnection.State;

            LogVerbose(String.Format("State is {0}", networkState));
        }

        private JalnetiaNetworkRegistrationStatus GetNetworkRegistrationStatus(QsCurrentNetworkData rndisNetworkData)
        {
            // Forbidden, Allowed and Registering fall outside the "registered" group;
            // Disconnecting counts as registered.
            JalnetiaNetworkRegistrationStatus retVal = JalnetiaNetworkRegistrationStatus.RegistrationStateNone;;

            // States outside the defined enum values fall to RegistrationStateNone, which also
            // stops a connection from being built.
            switch (rndisNetworkData.State)
            {
                case QuickStartNetworkState.Allowed:
                    retVal = JalnetiaNetworkRegistrationStatus.NotRegistered;
                    break;
                case QuickStartNetworkState.Forbidden:
                    retVal = JalnetiaNetworkRegistrationStatus.RegistrationDenied;
                    break;
                case QuickStartNetworkState.Registering:
                    retVal = JalnetiaNetworkRegistrationStatus.Registering;
                    break;
                case QuickStartNetworkState.Registered:
                case QuickStartNetworkState.Connecting:
                case QuickStartNetworkState.Connected:
                case QuickStartNetworkState.Disconnected:
                case QuickStartNetworkState.Disconnecting:
                    retVal = JalnetiaNetworkRegistrationStatus.RegisteredHomeNetwork;
                    break;
                default:
                    retVal = JalnetiaNetworkRegistrationStatus.RegistrationStateNone;
                    break;
            }

            return retVal;
        }

        /// <summary>
        /// Runs outside informationLock and sends the request straight to the handler on each call,
        /// without using the cached network.
        /// </summary>
        internal List<NetworkDescription> GetAvailableNetworks()
        {
            return this.networkHandler.GetPlmnList();
        }



        private static void LogError(string message)
        {
            Log(TraceLevel.Error, message);
        }

        private static void LogWarning(string message)
        {
            Log(TraceLevel.Warning, message);
        }

        private static void LogInfo(string message)
        {
            Log(TraceLevel.Info, message);
        }

        private static void LogVerbose(string message)
        {
            Log(TraceLevel.Verbose, message);
        }

        /// <summary>
        /// Prefixes every message with the class name so log lines from this manager can be told
        /// apart.
        /// </summary>
        private static void Log(TraceLevel level, string message)
        {
            Logger.Log(level, String.Format("NetworkManager: {0}", message));
        }
    }
}
