using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Factory
{
    /// <summary>
    /// IndependentalvoZoDeviceAccessExtras.
    /// </summary>
    internal class IndependentalvoZoDeviceAccessExtras : IMobileDeviceAccessExtras
    {
        /// <summary>
        /// The delegate handler.
        /// </summary>
        private readonly IL0DelegateHandler delegateHandler;

        /// <summary>
        /// The interface lock.
        /// </summary>
        private readonly ReaderWriterLock interfaceLock;

        /// <summary>
        /// The sdk dependent interface.
        /// </summary>
        private IMobileDeviceAccessExtras sdkDependentInterface;

        /// <summary>
        /// The last needs throughput correction for vpn.
        /// </summary>
        private bool lastNeedsThroughputCorrectionForVpn;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<L1DeviceStatus> OnDeviceStatusChange;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<IEnumerable<IL1NetworkDescription>> OnQueryAvailableNetworks;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<L1SimStatus> OnSimStatus;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<ThroughputChangedEventArgs> NetworkAdapterActivated;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<BearerChangedEventArgs> BearerChanged;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<ConnectionBrokenEventArgs> ConnectionBreaking;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Galrotro.Base.Contracts.MisaliaAction ConnectionBreakingFailed;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<ConnectionBrokenEventArgs> ConnectionBroken;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<ConnectionEstablishedEventArgs> ConnectionEstablished;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Galrotro.Base.Contracts.MisaliaAction DeviceOrSimGone;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Galrotro.Base.Contracts.MisaliaAction FirstNetworkAvailable;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<LocationChangedEventArgs> LocationChanged;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<ConnectionEstablishedEventArgs> PppConnectionEstablished;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<RoamingChangedEventArgs> RoamingChanged;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<ThroughputChangedEventArgs> ThroughputChanged;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<NetworkAvailableData> NetworkAvailable;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<ConnectingFailedData> ConnectingFailed;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<UiConnectingData> UiConnecting;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<bool> UiDisconnecting;

        /// <summary>
        /// IndependentalvoZoDeviceAccessExtras event.
        /// </summary>
        public event Action<SmsReceivedData> SmsReceived;

        /// <summary>
        /// Sets sdk dependent interface.
        /// </summary>
        /// <param name="sdkInterface">The sdkInterface.</param>
        internal void SetSdkDependentInterface(IMobileDeviceAccessExtras sdkInterface)
        {
            // The writer lock serialises swaps against every forwarded call and the VPN getter, so
            // none of them can see a half-swapped interface. A timeout of -1 waits indefinitely.
            interfaceLock.AcquireWriterLock(-1);
            try
            {
                // Four cases: null to null and same-to-same (by Equals) do nothing; otherwise the
                // old interface is unhooked before the new one is hooked, so no handler is ever
                // attached to two implementations at once.
                bool nullOld = null == sdkDependentInterface;
                bool nullNew = null == sdkInterface;
                if (nullOld == nullNew)
                {
                    if (nullOld)
                    {
                        return;
                    }

                    // Replacing an interface with an equal one returns early; going on would
                    // unhook and rehook the same handlers and log a spurious swap.
                    if (sdkDependentInterface.Equals(sdkInterface))
                    {
                        return;
                    }
                }

                // Every handler attached below must be detached here with the same method; if a
                // pair is missed, a replaced implementation keeps raising events through this
                // relay.
                if (!nullOld)
                {
                    sdkDependentInterface.BearerChanged -= this.OnBearerChanged;
                    sdkDependentInterface.ConnectingFailed -= this.OnConnectingFailed;
                    sdkDependentInterface.ConnectionBreaking -= this.OnConnectionBreaking;
                    sdkDependentInterface.ConnectionBreakingFailed -= this.OnConnectionBreakingFailed;
                    sdkDependentInterface.ConnectionBroken -= this.OnConnectionBroken;
                    sdkDependentInterface.ConnectionEstablished -= this.OnConnectionEstablished;
                    sdkDependentInterface.DeviceOrSimGone -= this.OnDeviceOrSimGone;
                    sdkDependentInterface.FirstNetworkAvailable -= this.OnFirstNetworkAvailable;
                    sdkDependentInterface.LocationChanged -= this.OnLocationChanged;
                    sdkDependentInterface.NetworkAdapterActivated -= this.OnNetworkAdapterActivated;
                    sdkDependentInterface.NetworkAvailable -= this.OnNetworkAvailable;
                    sdkDependentInterface.OnSimStatus -= this.OnOnSimStatus;
                    sdkDependentInterface.OnDeviceStatusChange -= this.OnOnDeviceStatusChange;
                    sdkDependentInterface.PppConnectionEstablished -= this.OnPppConnectionEstablished;
                    sdkDependentInterface.RoamingChanged -= this.OnRoamingChanged;
                    sdkDependentInterface.SmsReceived -= this.OnSmsReceived;
                    sdkDependentInterface.ThroughputChanged -= this.OnThroughputChanged;
                    sdkDependentInterface.UiConnecting -= this.OnUiConnecting;
                    sdkDependentInterface.UiDisconnecting -= this.OnUiDisconnecting;
                    sdkDependentInterface.OnQueryAvailableNetworks -= this.OnOnQueryAvailableNetworks;
                    // Cleared before the new one is assigned, so passing null leaves the relay
                    // with no implementation and the pass-through calls become no-ops.
                    sdkDependentInterface = null;
                    DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "Old IMobileDeviceAccessExtras is removed");
                }

                // Subscriptions are made while the writer lock is still held, so the new
                // implementation is fully wired before any reader can reach it.
                if (!nullNew)
                {
                    sdkDependentInterface = sdkInterface;
                    sdkDependentInterface.BearerChanged += this.OnBearerChanged;
                    sdkDependentInterface.ConnectingFailed += this.OnConnectingFailed;
                    sdkDependentInterface.ConnectionBreaking += this.OnConnectionBreaking;
                    sdkDependentInterface.ConnectionBreakingFailed += this.OnConnectionBreakingFailed;
                    sdkDependentInterface.ConnectionBroken += this.OnConnectionBroken;
                    sdkDependentInterface.ConnectionEstablished += this.OnConnectionEstablished;
                    sdkDependentInterface.DeviceOrSimGone += this.OnDeviceOrSimGone;
                    sdkDependentInterface.FirstNetworkAvailable += this.OnFirstNetworkAvailable;
                    sdkDependentInterface.LocationChanged += this.OnLocationChanged;
                    sdkDependentInterface.NetworkAdapterActivated += this.OnNetworkAdapterActivated;
                    sdkDependentInterface.NetworkAvailable += this.OnNetworkAvailable;
                    sdkDependentInterface.OnSimStatus += this.OnOnSimStatus;
                    sdkDependentInterface.OnDeviceStatusChange += this.OnOnDeviceStatusChange;
                    sdkDependentInterface.PppConnectionEstablished += this.OnPppConnectionEstablished;
                    sdkDependentInterface.RoamingChanged += this.OnRoamingChanged;
                    sdkDependentInterface.SmsReceived += this.OnSmsReceived;
                    sdkDependentInterface.ThroughputChanged += this.OnThroughputChanged;
                    sdkDependentInterface.UiConnecting += this.OnUiConnecting;
                    sdkDependentInterface.UiDisconnecting += this.OnUiDisconnecting;
                    sdkDependentInterface.OnQueryAvailableNetworks += this.OnOnQueryAvailableNetworks;
                    DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "New IMobileDeviceAccessExtras is added");
                }
            }
            finally
            {
                interfaceLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Sets the exit reason.
        /// </summary>
        /// <param name="reason">The reason.</param>
        public void SetExitReason(CloseReason reason)
        {
            // A reader lock lets exit, resume, automatic mode and the VPN getter run concurrently
            // with each other while still being excluded from a swap.
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                // With no implementation attached, the call is dropped without error; the reason
                // is not stored for a later implementation.
                if (null == sdkDependentInterface)
                {
                    return;
                }

                sdkDependentInterface.SetExitReason(reason);
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Sets the resume state.
        /// </summary>
        /// <param name="isResume">The is resume.</param>
        public void SetResume(bool isResume)
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                // With no implementation attached, the resume state is dropped rather than kept
                // for a later implementation.
                if (null == sdkDependentInterface)
                {
                    return;
                }

                sdkDependentInterface.SetResume(isResume);
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Sets automatic mode.
        /// </summary>
        public void SetAutomatic()
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                // With no implementation attached, the request for automatic mode is dropped.
                if (null == sdkDependentInterface)
                {
                    return;
                }

                sdkDependentInterface.SetAutomatic();
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Forwards the OnSimStatus event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnOnSimStatus(L1SimStatus args)
        {
            // Every forwarder hands its event to the dispatcher rather than raising it directly,
            // so subscribers run in the way the dispatcher's SyncInvoke chooses, not necessarily
            // on the implementation's thread. The event field is read at call time, so subscribers
            // added after a swap are still reached.
            delegateHandler.SyncInvoke(OnSimStatus, args);
        }

        /// <summary>
        /// Forwards the OnQueryAvailableNetworks event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnOnQueryAvailableNetworks(IEnumerable<IL1NetworkDescription> args)
        {
            delegateHandler.SyncInvoke(OnQueryAvailableNetworks, args);
        }

        /// <summary>
        /// Forwards the OnDeviceStatusChange event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnOnDeviceStatusChange(L1DeviceStatus args)
        {
            delegateHandler.SyncInvoke(OnDeviceStatusChange, args);
        }

        /// <summary>
        /// Forwards the NetworkAdapterActivated event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnNetworkAdapterActivated(ThroughputChangedEventArgs args)
        {
            delegateHandler.SyncInvoke(NetworkAdapterActivated, args);
        }

        /// <summary>
        /// Forwards the BearerChanged event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnBearerChanged(BearerChangedEventArgs args)
        {
            delegateHandler.SyncInvoke(BearerChanged, args);
        }

        /// <summary>
        /// Forwards the ConnectionBreaking event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnConnectionBreaking(ConnectionBrokenEventArgs args)
        {
            delegateHandler.SyncInvoke(ConnectionBreaking, args);
        }

        /// <summary>
        /// Forwards the ConnectionBreakingFailed event.
        /// </summary>
        private void OnConnectionBreakingFailed()
        {
            // Events without arguments use the SyncInvoke overload that takes only the delegate,
            // an Action wrapped around the MisaliaAction listeners.
            delegateHandler.SyncInvoke(ConnectionBreakingFailed == null ? null : new Action(ConnectionBreakingFailed));
        }

        /// <summary>
        /// Forwards the ConnectionBroken event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnConnectionBroken(ConnectionBrokenEventArgs args)
        {
            delegateHandler.SyncInvoke(ConnectionBroken, args);
        }

        /// <summary>
        /// Forwards the ConnectionEstablished event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnConnectionEstablished(ConnectionEstablishedEventArgs args)
        {
            delegateHandler.SyncInvoke(ConnectionEstablished, args);
        }

        /// <summary>
        /// Forwards the DeviceOrSimGone event.
        /// </summary>
        private void OnDeviceOrSimGone()
        {
            delegateHandler.SyncInvoke(DeviceOrSimGone == null ? null : new Action(DeviceOrSimGone));
        }

        /// <summary>
        /// Forwards the FirstNetworkAvailable event.
        /// </summary>
        private void OnFirstNetworkAvailable()
        {
            delegateHandler.SyncInvoke(FirstNetworkAvailable == null ? null : new Action(FirstNetworkAvailable));
        }

        /// <summary>
        /// Forwards the LocationChanged event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnLocationChanged(LocationChangedEventArgs args)
        {
            delegateHandler.SyncInvoke(LocationChanged, args);
        }

        /// <summary>
        /// Forwards the PppConnectionEstablished event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnPppConnectionEstablished(ConnectionEstablishedEventArgs args)
        {
            delegateHandler.SyncInvoke(PppConnectionEstablished, args);
        }

        /// <summary>
        /// Forwards the RoamingChanged event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnRoamingChanged(RoamingChangedEventArgs args)
        {
            delegateHandler.SyncInvoke(RoamingChanged, args);
        }

        /// <summary>
        /// Forwards the ThroughputChanged event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnThroughputChanged(ThroughputChangedEventArgs args)
        {
            delegateHandler.SyncInvoke(ThroughputChanged, args);
        }

        /// <summary>
        /// Forwards the NetworkAvailable event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnNetworkAvailable(NetworkAvailableData args)
        {
            delegateHandler.SyncInvoke(NetworkAvailable, args);
        }

        /// <summary>
        /// Forwards the ConnectingFailed event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnConnectingFailed(ConnectingFailedData args)
        {
            delegateHandler.SyncInvoke(ConnectingFailed, args);
        }

        /// <summary>
        /// Forwards the UiConnecting event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnUiConnecting(UiConnectingData args)
        {
            delegateHandler.SyncInvoke(UiConnecting, args);
        }

        /// <summary>
        /// Forwards the UiDisconnecting event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnUiDisconnecting(bool args)
        {
            delegateHandler.SyncInvoke(UiDisconnecting, args);
        }

        /// <summary>
        /// Forwards the SmsReceived event.
        /// </summary>
        /// <param name="args">The args.</param>
        private void OnSmsReceived(SmsReceivedData args)
        {
            delegateHandler.SyncInvoke(SmsReceived, args);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IndependentalvoZoDeviceAccessExtras"/> class.
        /// </summary>
        /// <param name="delegateHandler">The delegate handler.</param>
        /// <exception cref="ArgumentNullException"><paramref name="delegateHandler"/> is null.</exception>
        internal IndependentalvoZoDeviceAccessExtras(IL0DelegateHandler delegateHandler)
        {
            // The dispatcher is required because every forwarded event goes through it; failing
            // here is better than a NullReferenceException on the first notification.
            if (null == delegateHandler)
            {
                throw new ArgumentNullException("delegateHandler");
            }

            this.delegateHandler = delegateHandler;
            this.interfaceLock = new ReaderWriterLock();
            // The relay starts with no implementation, so every pass-through call is a no-op until
            // SetSdkDependentInterface supplies one.
            this.sdkDependentInterface = null;
            // Until an implementation has been queried, the VPN throughput setting reports false.
            this.lastNeedsThroughputCorrectionForVpn = false;
        }

        /// <summary>
        /// Gets a value indicating whether needs throughput correction for vpn.
        /// </summary>
        public bool NeedsThroughputCorrectionForVpn
        {
            get
            {
                interfaceLock.AcquireReaderLock(-1);
                try
                {
                    // Each read with an implementation attached refreshes the cached value; with
                    // none attached, the last value seen is returned, so removing an
                    // implementation does not reset it to false. Example: an implementation
                    // reports true, it is then set to null, and later reads still return true.
                    if (null != sdkDependentInterface)
                    {
                        // This field is written while only a reader lock is held, so two
                        // concurrent readers may both write it; both write the value read from the
                        // same implementation, since a swap cannot happen in between.
                        lastNeedsThroughputCorrectionForVpn = sdkDependentInterface.NeedsThroughputCorrectionForVpn;
                    }

                    return lastNeedsThroughputCorrectionForVpn;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }
    }
}
