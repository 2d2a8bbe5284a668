/*
 * Wraps a replaceable inner IAbcNotifier so that callers can hold one stable object while the
 * underlying notifier is attached, swapped or removed at runtime through SetSdkDependentInterface.
 * Every property read and method call takes the reader side of a shared ReaderWriterLock and
 * forwards to the inner notifier if one is attached. Swapping takes the writer side, so it waits
 * until all forwarded calls have returned. Each property getter stores the inner value it reads,
 * so after the inner notifier is removed the last seen value is still returned. ChangedABC events
 * from the current inner notifier are re-raised from this wrapper through the delegate handler.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Net;

using Galrotro.DeviceAccess.Contracts;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Factory
{
    internal class IndependentAbcNotifier : IAbcNotifier
    {
        #region Constructors

        /// <summary>
        /// Throws ArgumentNullException for a null handler. Starts with no inner notifier, so until
        /// one is attached the getters return false, null, ConnectionStatus.Unknown, an empty
        /// ThroughputSample and 0.
        /// </summary>
        internal IndependentAbcNotifier(IL0DelegateHandler delegateHandler)
        {
            if (delegateHandler == null)
            {
                throw new ArgumentNullException("delegateHandler");
            }
            this.delegateHandler = delegateHandler;
            // One lock guards both the inner reference and the cached values. Readers may run
            // together, and the writer in SetSdkDependentInterface waits for all of them.
            interfaceLock = new ReaderWriterLock();
            this.sdkDependentInterface = null;
            lastNetworkAvailability = false;
            lastNetworkName = null;
            lastNetworkStatus = ConnectionStatus.Unknown;
            lastNetworkThroughput = new ThroughputSample();
            lastRoaming = false;
            lastNetworkAdapterIndex = 0;
            lastIp4Address = null;
        }

        #endregion Constructors

        #region IInterface0 Members

        /// <summary>
        /// Replaces the inner notifier, with null meaning none. It moves the ChangedABC
        /// subscription from the old instance to the new one, so at most one inner notifier ever
        /// feeds this wrapper's event.
        /// </summary>
        internal void SetSdkDependentInterface(IAbcNotifier sdkInterface)
        {
            interfaceLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                bool oldNull = sdkDependentInterface == null;
                bool newNull = sdkInterface == null;
                // Both null, or an inner that equals the current one, returns early. Otherwise
                // passing the same notifier again would unhook it, hook it again and log both
                // steps for no change.
                if (oldNull == newNull)
                {
                    if (oldNull)
                    {
                        return;
                    } 
                    else if (sdkDependentInterface.Equals(sdkInterface))
                    {
                        return;
                    }
                }
                if (!oldNull)
                {
                    // Unhooking before dropping the reference stops a removed notifier's later
                    // events from reaching subscribers of this wrapper.
                    sdkDependentInterface.ChangedABC -= OnChangedAbc;
                    sdkDependentInterface = null;
                    DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "Old IAbcNotifier is removed");
                }
                if (!newNull)
                {
                    sdkDependentInterface = sdkInterface;
                    sdkDependentInterface.ChangedABC += OnChangedAbc;
                    DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "New IAbcNotifier is added");
                }
            }
            finally
            {
                interfaceLock.ReleaseWriterLock();
            }
        }

        #endregion

        #region IAbcNotifier Members

        /// <summary>
        /// Subscribers attach to the wrapper rather than the inner notifier, so their subscriptions
        /// survive any number of swaps.
        /// </summary>
        public event EventHandler<AbcNotifierEventArgs> ChangedABC;

        public bool? NetworkAvailability
        {
            get
            { 
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        // Refreshes the cache on every read while a notifier is attached. For
                        // example, if the inner notifier reports true and is then removed with
                        // SetSdkDependentInterface(null), later reads still return true.
                        lastNetworkAvailability = sdkDependentInterface.NetworkAvailability;
                    }
                    return lastNetworkAvailability;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public string NetworkName
        {
            get
            { 
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        lastNetworkName = sdkDependentInterface.NetworkName;
                    }
                    return lastNetworkName;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public ConnectionStatus NetworkStatus
        {
            get
            { 
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        lastNetworkStatus = sdkDependentInterface.NetworkStatus;
                    }
                    return lastNetworkStatus;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public ThroughputSample NetworkThroughput
        {
            get
            { 
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        // Defaults to a new ThroughputSample from the constructor rather than
                        // null, so callers get an instance even before anything is attached.
                        lastNetworkThroughput = sdkDependentInterface.NetworkThroughput;
                    }
                    return lastNetworkThroughput;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public bool Roaming
        {
            get
            { 
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        lastRoaming = sdkDependentInterface.Roaming;
                    }
                    return lastRoaming;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public long NetworkAdapterIndex
        {
            get {
            
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {       
                        lastNetworkAdapterIndex = sdkDependentInterface.NetworkAdapterIndex;
                    }
                    return lastNetworkAdapterIndex;
                } 
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public IPAddress Ip4Address
        {
            get
            {
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        lastIp4Address = sdkDependentInterface.Ip4Address;
                    }
                    return lastIp4Address;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Does nothing when no notifier is attached. The forwarded call runs while the reader lock
        /// is held, so a concurrent swap is blocked until Start returns.
        /// </summary>
        public void Start()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface == null)
                {
                    return;
                }
                sdkDependentInterface.Start();
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public void UpdateState()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface == null)
                {
                    return;
                }
                sdkDependentInterface.UpdateState();
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Like the other void members, this is silently dropped when no inner notifier is present.
        /// </summary>
        public void ErrorOnConnect()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface == null)
                {
                    return;
                }
                sdkDependentInterface.ErrorOnConnect();
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public void Reset()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface == null)
                {
                    return;
                }
                sdkDependentInterface.Reset();
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        #endregion IAbcNotifier Members

        #region Event Handlers

        /// <summary>
        /// Runs on the inner notifier's raising thread. It passes this wrapper, not the inner
        /// sender, as the event source to delegateHandler.SyncInvoke, so handlers never see which
        /// inner instance fired.
        /// </summary>
        private void OnChangedAbc(object sender, AbcNotifierEventArgs args)
        {
            delegateHandler.SyncInvoke<AbcNotifierEventArgs>(ChangedABC, this, args);
        }

        #endregion Event Handlers

        #region Data Members

        private readonly IL0DelegateHandler delegateHandler;
        private readonly ReaderWriterLock interfaceLock;
        /// <summary>
        /// Read under the reader lock and written only under the writer lock in
        /// SetSdkDependentInterface.
        /// </summary>
        private IAbcNotifier sdkDependentInterface;

        /// <summary>
        /// These hold the last value read from an inner notifier, or the constructor defaults if
        /// none was ever read. The getters write them while holding only the reader lock.
        /// </summary>
        private bool? lastNetworkAvailability;
        private string lastNetworkName;
        private ConnectionStatus lastNetworkStatus;
        private ThroughputSample lastNetworkThroughput;
        private bool lastRoaming;
        private long lastNetworkAdapterIndex;
        private IPAddress lastIp4Address;
        #endregion Data Members

    }
}
