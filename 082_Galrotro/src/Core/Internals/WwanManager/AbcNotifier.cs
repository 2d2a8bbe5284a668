/*
 * Translates the mobile core's connection-state, device-info and connect-error events into the
 * network values the WWAN manager reads, plus a set of AbcNotifierChange flags for each event.
 * Every handler updates the values under one lock and collects only the flags that actually
 * changed. It then leaves the lock and hands the flags to the delegate handler's AsyncInvoke, so
 * subscribers run outside the lock. Reset clears the values without reporting, while Refresh
 * rereads them and reports them as changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.WwanManager
{
    /// <summary>
    /// Turns the mobile core's connection states and device-access changes into the network values
    /// the WWAN manager reads (availability, name, status, roaming, throughput) and reports each
    /// change as AbcNotifierChange flags through AbcChanged, asynchronously.
    /// </summary>
    internal class AbcNotifier
    {
        private readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.WwanManager, "*ABC Not*");
        /// <summary>
        /// Guards all network values. ReadNetworkInfo expects its caller to hold this lock.
        /// </summary>
        private readonly object locker = new object();
        private readonly IL0DelegateHandler delegateHandler;
        private readonly IMobileCore mobileCore;
        private ThroughputSample networkThroughput;

        internal AbcNotifier(IL0DelegateHandler delegateHandler, IMobileCore mobileCore)
        {
            this.delegateHandler = delegateHandler;
            this.mobileCore = mobileCore;
            // Reset runs before the subscriptions below, so the first event starts from null
            // availability and Unknown status.
            Reset();

            var devices = new List<WanDevice>();
            mobileCore.GetClonedDevices(devices);
            // True when the core already lists at least one device at construction.
            DevicePluggedInBeforeMisaliaStart = devices.Count > 0;

            mobileCore.OnMobileConStateChange += OnMobileConStateChange;
            mobileCore.InfoChangedInDeviceAccess += OnInfoChanged;
            mobileCore.AbcErrorOnConnect += OnErrorOnConnect;
        }

        internal event Action<AbcNotifierChange> AbcChanged;

        internal bool DevicePluggedInBeforeMisaliaStart { get; private set; }

        /// <summary>
        /// Null until the core has reported a state.
        /// </summary>
        internal bool? NetworkAvailability { get; private set; }

        internal string NetworkName { get; private set; }

        internal ConnectionStatus NetworkStatus { get; set; }

        internal bool Roaming { get; private set; }

        internal ThroughputSample NetworkThroughput
        {
            get { lock (locker) { return networkThroughput; } }
        }

        /// <summary>
        /// Reports the current network values again, so the manager rebuilds its connections.
        /// </summary>
        internal void Refresh()
        {
            lock (locker)
            {
                ReadNetworkInfo();
            }

            // Both flags are sent even when nothing has changed.
            Fire(AbcNotifierChange.NetworkAvailability | AbcNotifierChange.NetworkStatus);
        }

        internal void Reset()
        {
            lock (locker)
            {
                NetworkAvailability = null;
                NetworkName = string.Empty;
                NetworkStatus = ConnectionStatus.Unknown;
                Roaming = false;
                // A fresh sample replaces the old one, so later data changes count from it.
                networkThroughput = new ThroughputSample();
            }
        }

        private void OnMobileConStateChange(MobileConState reported)
        {
            AbcNotifierChange change = 0;

            lock (locker)
            {
                ConnectionStatus oldStatus = NetworkStatus;
                ConnectionStatus newStatus;

                // The core raises each change on the thread pool, so changes may arrive out of
                // order: the state is read from the core rather than taken from the change.
                State state = mobileCore.ReadMobileConnectionData().ConnectionState;
                // NoConnection and NetworkIsReady both mean a network is present but no data
                // connection exists. Any state not listed maps to Unknown.
                switch (state)
                {
                    case State.Connected:
                        newStatus = ConnectionStatus.Established;
                        break;
                    case State.Connecting:
                        newStatus = ConnectionStatus.Connecting;
                        break;
                    case State.Disconnecting:
                        newStatus = ConnectionStatus.Disconnecting;
                        break;
                    case State.NoConnection:
                    case State.NetworkIsReady:
                        newStatus = ConnectionStatus.Available;
                        break;
                    default:
                        newStatus = ConnectionStatus.Unknown;
                        break;
                }

                // Availability is true for every status except Unknown. The first report after
                // Reset always flags a change, because null differs from both true and false.
                bool available = newStatus != ConnectionStatus.Unknown;
                if (NetworkAvailability != available)
                {
                    NetworkAvailability = available;
                    change |= AbcNotifierChange.NetworkAvailability;
                }

                if (available)
                {
                    // Name and roaming are reread only while a network is available, so the last
                    // values stay when it goes away.
                    ReadNetworkInfo();
                }

                if (oldStatus != newStatus)
                {
                    logger.Log(TraceLevel.Info, "NetworkStatus: {0} -> {1} ({2})", oldStatus, newStatus, state);
                    NetworkStatus = newStatus;
                    change |= AbcNotifierChange.NetworkStatus;

                    // Examples: Established to Available gives NetworkStatus and Disestablished.
                    // Connecting to Unknown gives NetworkAvailability, NetworkStatus and
                    // Disestablished. Available to Unknown gives no Disestablished, because no
                    // connection was up or in progress.
                    if (newStatus == ConnectionStatus.Established)
                        change |= AbcNotifierChange.Established;
                    else if (newStatus == ConnectionStatus.Connecting)
                        change |= AbcNotifierChange.Establishing;
                    else if (newStatus == ConnectionStatus.Disconnecting)
                        change |= AbcNotifierChange.Disestablishing;
                    else if (oldStatus == ConnectionStatus.Established || oldStatus == ConnectionStatus.Connecting || oldStatus == ConnectionStatus.Disconnecting)
                        change |= AbcNotifierChange.Disestablished;
                }
            }

            // Fired after the lock is released; a change of zero sends nothing.
            Fire(change);
        }

        private void OnInfoChanged(L1MobileDeviceAccessChange infoChange)
        {
            AbcNotifierChange change = 0;

            lock (locker)
            {
                // A carrier change rereads both name and roaming, but only a roaming change raises
                // a flag; a new network name alone is not reported.
                if ((infoChange & (L1MobileDeviceAccessChange.NetworkCarrierChanged | L1MobileDeviceAccessChange.NetworkRoamingChanged)) != 0)
                {
                    bool oldRoaming = Roaming;
                    ReadNetworkInfo();
                    if (oldRoaming != Roaming)
                        change |= AbcNotifierChange.Roaming;
                }

                IL1MobileConnectionInfo connectionInfo = mobileCore.ConnectionInfoInDeviceAccess;
                // Each data change writes one sample: the core's download and upload totals
                // converted to ulong, a count raised by one, and the tick time of the reading.
                if ((infoChange & L1MobileDeviceAccessChange.ConnectionDataChanged) != 0 && connectionInfo != null)
                {
                    networkThroughput.BytesReceived = (ulong)connectionInfo.DataDownload;
                    networkThroughput.BytesTransmitted = (ulong)connectionInfo.DataUpload;
                    networkThroughput.Number++;
                    networkThroughput.Timestamp = TickProvider.GetTickCount();
                    change |= AbcNotifierChange.ThroughputSample;
                }
            }

            Fire(change);
        }

        /// <summary>
        /// A failed connect ends the attempt: reported as Disestablished with ErrorOnConnect.
        /// </summary>
        private void OnErrorOnConnect()
        {
            lock (locker)
            {
                // Only an attempt still in Connecting is rolled back: to Available when a network
                // is known to be present, otherwise to Unknown. Both flags are sent whatever the
                // status was.
                if (NetworkStatus == ConnectionStatus.Connecting)
                    NetworkStatus = NetworkAvailability == true ? ConnectionStatus.Available : ConnectionStatus.Unknown;
            }

            Fire(AbcNotifierChange.ErrorOnConnect | AbcNotifierChange.Disestablished);
        }

        private void ReadNetworkInfo()
        {
            IL1MobileNetworkInfo networkInfo = mobileCore.NetworkInfoInDeviceAccess;
            // Without network info, the previous name and roaming values are kept.
            if (networkInfo != null)
            {
                NetworkName = networkInfo.Name ?? string.Empty;
                Roaming = networkInfo.Roaming;
            }
        }

        private void Fire(AbcNotifierChange change)
        {
            if (change != 0)
            {
                // Subscribers are called asynchronously through the delegate handler, not on the
                // thread that raised the core event.
                delegateHandler.AsyncInvoke(AbcChanged, change);
            }
        }
    }
}
