/*
 * Wraps an IL1MobileDeviceAccess held in the inherited sdkDependentInterface field, which may be
 * null, behind the same interface, so callers can keep one object whether or not an implementation
 * is attached. Every property and method takes interfaceLock as a reader and calls through to
 * sdkDependentInterface when it is non-null. Most of them also store the answer in a matching
 * last* field and return that field, so with nothing attached a caller gets the most recent answer
 * or the constructor's default. List results are filled into a private buffer under a lock on that
 * buffer, then copied into the caller's list. Events flow the other way: RegisterEvents hooks On*
 * handlers onto the inner interface, and each handler passes this object's subscriber delegate to
 * delegateHandler.SyncInvoke.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Galrotro.Data;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Action = System.Action;

namespace Galrotro.DeviceAccess.Factory
{
    /// <summary>
    /// Derives from IndependentBase&lt;IL1MobileDeviceAccess&gt; and also implements
    /// IL1MobileDeviceAccess, so it offers the same surface as the inner object it wraps. None of
    /// its members does device work itself: each one delegates, caches or forwards.
    /// </summary>
    internal class IndependentalvoZoDeviceAccess : IndependentBase<IL1MobileDeviceAccess>, IL1MobileDeviceAccess
    {
        #region last values

        /// <summary>
        /// The last* fields hold the most recent value read from sdkDependentInterface. Whenever
        /// that field is null, these values are returned in place of a live answer, so before the
        /// first successful call they still hold what the constructor set.
        /// </summary>
        private IL1MobileDeviceInfo lastDeviceInfo;
        private IL1MobileSimInfo lastSimInfo;
        private IL1MobileNetworkInfo lastNetworkInfo;
        private IL1MobileConnectionInfo lastConnectionInfo;
        private IL1MobileProfile lastProfileInfo;

        /// <summary>
        /// This field is handed straight to the inner Connect as its out argument, so the inner
        /// call writes the request id into it directly. The caller then receives a copy of it.
        /// </summary>
        private Int64 lastConnectRequestId;
        private Boolean lastConnectReturnValue;

        /// <summary>
        /// Kept apart from the Connect pair, so a cached disconnect answer never mixes with a
        /// cached connect answer.
        /// </summary>
        private Int64 lastDisconnectRequestId;
        private Boolean lastDisconnectReturnValue;

        private Boolean lastQueryAvailableNetworksReturnValue;

        private Boolean lastSelectOperatorReturnValue;

        private Boolean lastSetSelectedRadioAccessPreferenceReturnValue;

        private Boolean lastSetSoftwareEnabledReturnValue;

        private Boolean lastChangePinReturnValue;

        private Boolean lastEnterPinReturnValue;

        private Boolean lastEnterPukReturnValue;

        private Boolean lastTogglePinRequestReturnValue;

        /// <summary>
        /// Works as both the reusable buffer for the inner GetAvailableNetworks and the lock object
        /// that serialises its callers. It is readonly so the lock target cannot be swapped out.
        /// </summary>
        private readonly List<IL1MobileNetworkDescription> lastGetAvailableNetworksNetworks;
        /// <summary>
        /// The ticks value that goes with the buffered network list. It is written together with
        /// the list under the same lock, so the two always come from the same inner call.
        /// </summary>
        private Int64 lastGetAvailableNetworksTicks;

        /// <summary>
        /// Buffer and lock object for GetAvailableProfiles, used in the same way as the network
        /// buffer.
        /// </summary>
        private readonly List<IL1MobileProfile> lastGetAvailableProfilesProfiles;

        /// <summary>
        /// Status snapshot returned while nothing is attached. Before any live read it is
        /// default(L1SdkHandlerStatus).
        /// </summary>
        private L1SdkHandlerStatus lastStatus;

        private Boolean lastStartSdkReturnValue;

        private Boolean lastStopSdkReturnValue;

        private Boolean lastGetDeviceDescriptionsReturnValue;

        /// <summary>
        /// Shared by both SelectDevice overloads, so the cached answer comes from whichever
        /// overload last ran with an interface attached.
        /// </summary>
        private Boolean lastSelectDeviceReturnValue;

        /// <summary>
        /// Buffer and lock object for GetSupportedDevices.
        /// </summary>
        private readonly List<String> lastGetSupportedDevicesDevices;
        /// <summary>
        /// Cached separately from the device list, so with nothing attached the count and the list
        /// can come from different earlier calls.
        /// </summary>
        private Int32 lastGetSupportedDevicesCountReturnValue;

        #endregion
        #region events

        /// <summary>
        /// Backing delegates for the explicit event accessors below. A null field means no
        /// subscriber. The On* forwarders read these fields at the moment the inner event fires.
        /// </summary>
        private System.Action<L1MobileDeviceAccessChange> infoChanged;
        private System.Action<L1MobileFunctionType> mobileFunctionFailed;
        private System.Action<Boolean, Int64> disconnectingFinished;
        private Action queryingAvailableNetworksFinished;
        private System.Action<PreferredWanConnection> selectingRatPreferenceFinished;
        private System.Action<Boolean> selectingOperatorFinished;
        private System.Action<Boolean> changingPinFinished;
        private System.Action<Boolean> enteringPinFinished;
        private System.Action<Boolean> enteringPukFinished;
        private System.Action<Boolean> togglingPinRequestFinished;
        private Action currentProfileChanged;
        private Action availableProfilesChanged;
        private System.Action<L1SdkHandlerChange> sdkChanged;
        private System.Action<Boolean> unsolicitedOnStop;
        private System.Action<String, Object> selectingDeviceFinished;

        public event System.Action<L1MobileDeviceAccessChange> InfoChanged
        {
            // A lock-free add. The loop snapshots the field, builds a new combined delegate
            // (delegates are immutable), and CompareExchange installs it only if the field still
            // holds the snapshot. For example, if threads A and B both read null, A installs A;
            // B's exchange then returns A, which differs from null, so B retries with A and
            // installs A+B. No handler is lost.
            add
            {
                System.Action<L1MobileDeviceAccessChange> current = infoChanged;
                System.Action<L1MobileDeviceAccessChange> comparand;
                do
                {
                    comparand = current;
                    System.Action<L1MobileDeviceAccessChange> value2 = (System.Action<L1MobileDeviceAccessChange>) Delegate.Combine(comparand, value);
                    // ReferenceEquals is used on the returned value because == on delegates
                    // compares invocation lists. Only reference identity proves that no other
                    // thread replaced the field in between.
                    current = Interlocked.CompareExchange(ref infoChanged, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            // Delegate.Remove drops the last matching entry. Removing a handler that was never
            // added returns the same delegate, so the exchange succeeds with no change. Removing
            // the only handler stores null.
            remove
            {
                System.Action<L1MobileDeviceAccessChange> current = infoChanged;
                System.Action<L1MobileDeviceAccessChange> comparand;
                do
                {
                    comparand = current;
                    System.Action<L1MobileDeviceAccessChange> value2 = (System.Action<L1MobileDeviceAccessChange>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref infoChanged, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<L1MobileFunctionType> MobileFunctionFailed
        {
            // The same compare-exchange add as InfoChanged. Delegate.Combine appends duplicates,
            // so a handler added twice runs twice per failure and must be removed twice.
            add
            {
                System.Action<L1MobileFunctionType> current = mobileFunctionFailed;
                System.Action<L1MobileFunctionType> comparand;
                do
                {
                    comparand = current;
                    System.Action<L1MobileFunctionType> value2 = (System.Action<L1MobileFunctionType>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref mobileFunctionFailed, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<L1MobileFunctionType> current = mobileFunctionFailed;
                System.Action<L1MobileFunctionType> comparand;
                do
                {
                    comparand = current;
                    System.Action<L1MobileFunctionType> value2 = (System.Action<L1MobileFunctionType>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref mobileFunctionFailed, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<Boolean, Int64> DisconnectingFinished
        {
            // Subscribers receive the inner success flag and the request id, which can be matched
            // against the id that Disconnect handed out.
            add
            {
                System.Action<Boolean, Int64> current = disconnectingFinished;
                System.Action<Boolean, Int64> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean, Int64> value2 = (System.Action<Boolean, Int64>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref disconnectingFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<Boolean, Int64> current = disconnectingFinished;
                System.Action<Boolean, Int64> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean, Int64> value2 = (System.Action<Boolean, Int64>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref disconnectingFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        /// <summary>
        /// Uses System.Action, the alias declared at the top of the file, as IL1MobileDeviceAccess
        /// declares the event; MisaliaAction cannot be assigned to it.
        /// </summary>
        public event Action QueryingAvailableNetworksFinished
        {
            // The same loop on the parameterless delegate type. Adding null returns the current
            // delegate unchanged, so the exchange stores the same reference and the loop ends
            // after one pass.
            add
            {
                Action current = queryingAvailableNetworksFinished;
                Action comparand;
                do
                {
                    comparand = current;
                    Action value2 = (Action)Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref queryingAvailableNetworksFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            // If another thread changes the field between the read and the exchange, the loop
            // recomputes the removal against the new value rather than writing back a stale list.
            remove
            {
                Action current = queryingAvailableNetworksFinished;
                Action comparand;
                do
                {
                    comparand = current;
                    Action value2 =  (Action)Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref queryingAvailableNetworksFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<PreferredWanConnection> SelectingRatPreferenceFinished
        {
            // The same compare-exchange pattern. Subscribers receive the PreferredWanConnection
            // value reported by the inner interface.
            add
            {
                System.Action<PreferredWanConnection> current = selectingRatPreferenceFinished;
                System.Action<PreferredWanConnection> comparand;
                do
                {
                    comparand = current;
                    System.Action<PreferredWanConnection> value2 = (System.Action<PreferredWanConnection>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref selectingRatPreferenceFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<PreferredWanConnection> current = selectingRatPreferenceFinished;
                System.Action<PreferredWanConnection> comparand;
                do
                {
                    comparand = current;
                    System.Action<PreferredWanConnection> value2 = (System.Action<PreferredWanConnection>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref selectingRatPreferenceFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<Boolean> SelectingOperatorFinished
        {
            // The same compare-exchange pattern as the other Boolean-result events.
            add
            {
                System.Action<Boolean> current = selectingOperatorFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref selectingOperatorFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<Boolean> current = selectingOperatorFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref selectingOperatorFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<Boolean> ChangingPinFinished
        {
            // Each PIN-related event below uses this same add and remove loop on its own backing
            // field. They do not share state, so subscribing to one never affects another.
            add
            {
                System.Action<Boolean> current = changingPinFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref changingPinFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<Boolean> current = changingPinFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref changingPinFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<Boolean> EnteringPinFinished
        {
            add
            {
                System.Action<Boolean> current = enteringPinFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref enteringPinFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<Boolean> current = enteringPinFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref enteringPinFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<Boolean> EnteringPukFinished
        {
            add
            {
                System.Action<Boolean> current = enteringPukFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref enteringPukFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<Boolean> current = enteringPukFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref enteringPukFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<Boolean> TogglingPinRequestFinished
        {
            add
            {
                System.Action<Boolean> current = togglingPinRequestFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref togglingPinRequestFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<Boolean> current = togglingPinRequestFinished;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref togglingPinRequestFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event Action CurrentProfileChanged
        {
            // The same pattern on the parameterless Action type resolved through the alias.
            add
            {
                Action current = currentProfileChanged;
                Action comparand;
                do
                {
                    comparand = current;
                    Action value2 = (Action) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref currentProfileChanged, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                Action current = currentProfileChanged;
                Action comparand;
                do
                {
                    comparand = current;
                    Action value2 = (Action) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref currentProfileChanged, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event Action AvailableProfilesChanged
        {
            add
            {
                Action current = availableProfilesChanged;
                Action comparand;
                do
                {
                    comparand = current;
                    Action value2 = (Action) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref availableProfilesChanged, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                Action current = availableProfilesChanged;
                Action comparand;
                do
                {
                    comparand = current;
                    Action value2 = (Action) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref availableProfilesChanged, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<L1SdkHandlerChange> SdkChanged
        {
            // The same compare-exchange pattern, carrying an L1SdkHandlerChange value.
            add
            {
                System.Action<L1SdkHandlerChange> current = sdkChanged;
                System.Action<L1SdkHandlerChange> comparand;
                do
                {
                    comparand = current;
                    System.Action<L1SdkHandlerChange> value2 = (System.Action<L1SdkHandlerChange>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref sdkChanged, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<L1SdkHandlerChange> current = sdkChanged;
                System.Action<L1SdkHandlerChange> comparand;
                do
                {
                    comparand = current;
                    System.Action<L1SdkHandlerChange> value2 = (System.Action<L1SdkHandlerChange>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref sdkChanged, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<Boolean> UnsolicitedOnStop
        {
            // The same pattern. Its forwarder passes on the single Boolean it receives from the
            // inner interface.
            add
            {
                System.Action<Boolean> current = unsolicitedOnStop;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref unsolicitedOnStop, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<Boolean> current = unsolicitedOnStop;
                System.Action<Boolean> comparand;
                do
                {
                    comparand = current;
                    System.Action<Boolean> value2 = (System.Action<Boolean>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref unsolicitedOnStop, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        public event System.Action<String, Object> SelectingDeviceFinished
        {
            // The same pattern, with a String and Object pair. The forwarder passes both
            // unchanged.
            add
            {
                System.Action<String, Object> current = selectingDeviceFinished;
                System.Action<String, Object> comparand;
                do
                {
                    comparand = current;
                    System.Action<String, Object> value2 = (System.Action<String, Object>) Delegate.Combine(comparand, value);
                    current = Interlocked.CompareExchange(ref selectingDeviceFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
            remove
            {
                System.Action<String, Object> current =selectingDeviceFinished;
                System.Action<String, Object> comparand;
                do
                {
                    comparand = current;
                    System.Action<String, Object> value2 =  (System.Action<String, Object>) Delegate.Remove(comparand, value);
                    current = Interlocked.CompareExchange(ref selectingDeviceFinished, value2, comparand);
                }
                while (!ReferenceEquals(current, comparand));
            }
        }

        #endregion
        #region properties

        /// <summary>
        /// Every getter below follows one rule. Under the reader lock it refreshes the cache from
        /// sdkDependentInterface if one is attached, then returns the cache. For example, reading
        /// DeviceInfo before anything is attached returns null. After a live read returns object X,
        /// later reads with nothing attached keep returning X.
        /// </summary>
        public IL1MobileDeviceInfo DeviceInfo
        {
            get
            {
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        // The refresh and the return both happen inside the reader lock, so the
                        // attached check and the inner read see the same sdkDependentInterface
                        // reference.
                        lastDeviceInfo = sdkDependentInterface.DeviceInfo;
                    }
                    return lastDeviceInfo;
                }
                finally
                {
                    // Released in finally, so an exception from the inner getter does not leave
                    // the reader lock held.
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public IL1MobileSimInfo SimInfo
        {
            get
            {
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        // The cache is overwritten even when the inner property returns null. A
                        // null live answer therefore replaces an earlier non-null cached value.
                        lastSimInfo = sdkDependentInterface.SimInfo;
                    }
                    return lastSimInfo;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public IL1MobileNetworkInfo NetworkInfo
        {
            get
            {
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        // The cached network info goes stale once the inner object detaches.
                        // Callers cannot tell a live value from a cached one.
                        lastNetworkInfo = sdkDependentInterface.NetworkInfo;
                    }
                    return lastNetworkInfo;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public IL1MobileConnectionInfo ConnectionInfo
        {
            get
            {
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        // The same refresh-then-return step as the other info getters.
                        lastConnectionInfo = sdkDependentInterface.ConnectionInfo;
                    }
                    return lastConnectionInfo;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public IL1MobileProfile ProfileInfo
        {
            get
            {
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        // Kept in lastProfileInfo. This cache is unrelated to the profile list
                        // buffer used by GetAvailableProfiles.
                        lastProfileInfo = sdkDependentInterface.ProfileInfo;
                    }
                    return lastProfileInfo;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public L1SdkHandlerStatus Status
        {
            get
            {
                interfaceLock.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    if (sdkDependentInterface != null)
                    {
                        // Status is cached like the info objects. Before any live read it returns
                        // default(L1SdkHandlerStatus), the enum's zero value.
                        lastStatus = sdkDependentInterface.Status;
                    }
                    return lastStatus;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        #endregion
        #region methods

        /// <summary>
        /// As an example, if the attached interface returns true with request id 7, both are
        /// cached. A later call with nothing attached returns true and id 7 again, without sending
        /// a new request. Before any live call it yields false and 0.
        /// </summary>
        public Boolean Connect(ConnectionPreference preference, out Int64 requestId)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastConnectReturnValue = sdkDependentInterface.Connect(preference, out lastConnectRequestId);
                }
                // The out parameter is always assigned here from the cache, which satisfies the
                // out rule even when the inner call was skipped.
                requestId = lastConnectRequestId;
                return lastConnectReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Follows the same cache rule as Connect, but uses its own id and result fields.
        /// </summary>
        public Boolean Disconnect(out Int64 requestId)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastDisconnectReturnValue = sdkDependentInterface.Disconnect(out lastDisconnectRequestId);
                }
                requestId = lastDisconnectRequestId;
                return lastDisconnectReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Only the synchronous return value is cached. The list itself is read separately through
        /// GetAvailableNetworks.
        /// </summary>
        public Boolean QueryAvailableNetworks()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastQueryAvailableNetworksReturnValue = sdkDependentInterface.QueryAvailableNetworks();
                }
                return lastQueryAvailableNetworksReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The automaticSelection and plmn arguments are passed through unchanged. No check is made
        /// on plmn here.
        /// </summary>
        public Boolean SelectOperator(Boolean automaticSelection, String plmn)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastSelectOperatorReturnValue = sdkDependentInterface.SelectOperator(automaticSelection, plmn);
                }
                return lastSelectOperatorReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The same cache rule. Before any live call, the result is false.
        /// </summary>
        public Boolean SetSelectedRadioAccessPreference(PreferredWanConnection ratPreference)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastSetSelectedRadioAccessPreferenceReturnValue = sdkDependentInterface.SetSelectedRadioAccessPreference(ratPreference);
                }
                return lastSetSelectedRadioAccessPreferenceReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Forwards enable unchanged and caches the Boolean result.
        /// </summary>
        public Boolean SetSoftwareEnabled(Boolean enable)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastSetSoftwareEnabledReturnValue = sdkDependentInterface.SetSoftwareEnabled(enable);
                }
                return lastSetSoftwareEnabledReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The PIN strings are passed straight to the inner interface and are not stored in this
        /// object. Only the Boolean result is cached.
        /// </summary>
        public Boolean ChangePin(String oldPin, String newPin)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastChangePinReturnValue = sdkDependentInterface.ChangePin(oldPin, newPin);
                }
                return lastChangePinReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The same cache rule. With nothing attached it repeats the last EnterPin result, or
        /// false.
        /// </summary>
        public Boolean EnterPin(String pin)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastEnterPinReturnValue = sdkDependentInterface.EnterPin(pin);
                }
                return lastEnterPinReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Passes the PUK and the new PIN in that order, and caches only the result.
        /// </summary>
        public Boolean EnterPuk(String puk, String pin)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastEnterPukReturnValue = sdkDependentInterface.EnterPuk(puk, pin);
                }
                return lastEnterPukReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The same cache rule. Its cache is separate from those of the other PIN calls.
        /// </summary>
        public Boolean TogglePinRequest(String pin, Boolean enable)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastTogglePinRequestReturnValue = sdkDependentInterface.TogglePinRequest(pin, enable);
                }
                return lastTogglePinRequestReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Fills the caller's list with a copy of the buffered networks. With an interface
        /// attached, the buffer is first refreshed by the inner call. With none attached, the
        /// previous contents and ticks are copied again, or an empty list and 0 before any live
        /// call.
        /// </summary>
        public void GetAvailableNetworks(IList<IL1MobileNetworkDescription> networks, out Int64 ticks)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // The check runs inside try, so the finally block still releases the reader lock
                // when the exception is thrown.
                if (networks == null)
                {
                    throw new ArgumentNullException("networks");
                }
                // The caller's list is cleared before the buffer lock is taken. If the inner call
                // throws, the caller is left with an empty list rather than stale entries.
                networks.Clear();
                // The reader lock lets several callers in at once, and they all share one buffer.
                // This lock keeps one caller's refresh and copy from interleaving with another's.
                lock (lastGetAvailableNetworksNetworks)
                {
                    if (sdkDependentInterface != null)
                    {
                        // The inner object fills the shared buffer and writes the ticks straight
                        // into the cache field.
                        sdkDependentInterface.GetAvailableNetworks(lastGetAvailableNetworksNetworks, out lastGetAvailableNetworksTicks);
                    }
                    foreach (IL1MobileNetworkDescription message in lastGetAvailableNetworksNetworks)
                    {
                        // The entries themselves are not copied, so the caller's list holds
                        // references to the same network description objects as the buffer.
                        networks.Add(message);
                    }
                    ticks = lastGetAvailableNetworksTicks;
                }
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The same buffer-and-copy scheme as GetAvailableNetworks, but with no ticks value.
        /// </summary>
        public void GetAvailableProfiles(IList<IL1MobileProfile> profiles)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (profiles == null)
                {
                    throw new ArgumentNullException("profiles");
                }
                profiles.Clear();
                lock (lastGetAvailableProfilesProfiles)
                {
                    if (sdkDependentInterface != null)
                    {
                        // The inner call fills the shared profile buffer. The loop below copies
                        // its entries, as references, into the caller's list.
                        sdkDependentInterface.GetAvailableProfiles(lastGetAvailableProfilesProfiles);
                    }
                    foreach (IL1MobileProfile message in lastGetAvailableProfilesProfiles)
                    {
                        profiles.Add(message);
                    }
                }
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Follows the standard cache rule. Completion is also reported through
        /// SdkStartingFinished, which is forwarded below.
        /// </summary>
        public Boolean StartSdk()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastStartSdkReturnValue = sdkDependentInterface.StartSdk();
                }
                return lastStartSdkReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The same rule. A later asynchronous result arrives through SdkStoppingFinished.
        /// </summary>
        public Boolean StopSdk()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastStopSdkReturnValue = sdkDependentInterface.StopSdk();
                }
                return lastStopSdkReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The same cache rule. The descriptions themselves are not returned by this call.
        /// </summary>
        public Boolean GetDeviceDescriptions()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastGetDeviceDescriptionsReturnValue = sdkDependentInterface.GetDeviceDescriptions();
                }
                return lastGetDeviceDescriptionsReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The three-argument overload. Its result shares lastSelectDeviceReturnValue with the
        /// overload that takes comPort.
        /// </summary>
        public Boolean SelectDevice(String parentInstanceId, String adapterInstanceId, String libraryName)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastSelectDeviceReturnValue = sdkDependentInterface.SelectDevice(parentInstanceId, adapterInstanceId, libraryName);
                }
                return lastSelectDeviceReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The same buffer-and-copy scheme as the other list calls, using the string buffer as its
        /// lock.
        /// </summary>
        public void GetSupportedDevices(IList<String> devices)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (devices == null)
                {
                    throw new ArgumentNullException("devices");
                }
                devices.Clear();
                lock (lastGetSupportedDevicesDevices)
                {
                    if (sdkDependentInterface != null)
                    {
                        sdkDependentInterface.GetSupportedDevices(lastGetSupportedDevicesDevices);
                    }
                    // Strings are immutable, so the caller's list cannot alter the buffered
                    // entries through these references.
                    foreach (String message in lastGetSupportedDevicesDevices)
                    {
                        devices.Add(message);
                    }
                }
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Cached on its own. It may differ from the length of the list that GetSupportedDevices
        /// last returned.
        /// </summary>
        public Int32 GetSupportedDevicesCount()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastGetSupportedDevicesCountReturnValue = sdkDependentInterface.GetSupportedDevicesCount();
                }
                return lastGetSupportedDevicesCountReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// These five events use default field-like accessors, not the explicit loops above. Their
        /// forwarders pass the event field itself to SyncInvoke.
        /// </summary>
        public event System.Action<Boolean> SoftwareEnablingOrDisablingDeviceFinished;
        public event System.Action<String> ConnectingFailed;
        public event System.Action<String, Object> JalnetiaManagerRetrieved;
        public event System.Action<Boolean> SdkStartingFinished;
        public event System.Action<Boolean, Boolean, Boolean> SdkStoppingFinished;

        /// <summary>
        /// With no kit nothing is loaded and no answer follows.
        /// </summary>
        public void GetJalnetiaManager(String libraryName, String libraryNamespace, String libraryPath)
        {
            // Nothing is cached because the method returns nothing. Any answer comes back through
            // the JalnetiaManagerRetrieved forwarder.
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    sdkDependentInterface.GetJalnetiaManager(libraryName, libraryNamespace, libraryPath);
                }
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Passes the caller's object through unchanged. With nothing attached the call does
        /// nothing.
        /// </summary>
        public void AttachToObjects(Object jalnetiaManager)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    sdkDependentInterface.AttachToObjects(jalnetiaManager);
                }
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// With nothing attached the call does nothing. No state is kept here.
        /// </summary>
        public void DetachFromObjects()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    sdkDependentInterface.DetachFromObjects();
                }
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The overload that also takes comPort. It writes the same cache field as the
        /// three-argument version.
        /// </summary>
        public Boolean SelectDevice(String parentInstanceId, String adapterInstanceId, String libraryName, String comPort)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastSelectDeviceReturnValue = sdkDependentInterface.SelectDevice(parentInstanceId, adapterInstanceId, libraryName, comPort);
                }
                return lastSelectDeviceReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// With no kit nothing is attached, so nothing changes.
        /// </summary>
        public L1MobileDeviceAccessChange SetSelectedDevice(Object device)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // Unlike most members, this result is not cached. The literal 0 converts
                // implicitly to the enum's zero value.
                return sdkDependentInterface == null ? 0 : sdkDependentInterface.SetSelectedDevice(device);
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }
        #endregion
        #region internals

        /// <summary>
        /// Assumes sdkDependentInterface is non-null, since it is dereferenced without a check.
        /// Every subscription here has a matching removal in UnregisterEvents, and the two lists
        /// must be kept in step, or the inner object keeps a reference to this one.
        /// </summary>
        protected override void RegisterEvents()
        {
            sdkDependentInterface.InfoChanged += OnInfoChanged;
            sdkDependentInterface.MobileFunctionFailed += OnMobileFunctionFailed;
            sdkDependentInterface.DisconnectingFinished += OnDisconnectingFinished;
            sdkDependentInterface.QueryingAvailableNetworksFinished += OnQueryingAvailableNetworksFinished;
            sdkDependentInterface.SelectingRatPreferenceFinished += OnSelectingRatPreferenceFinished;
            sdkDependentInterface.SelectingOperatorFinished += OnSelectingOperatorFinished;
            sdkDependentInterface.ChangingPinFinished += OnChangingPinFinished;
            sdkDependentInterface.EnteringPinFinished += OnEnteringPinFinished;
            sdkDependentInterface.EnteringPukFinished += OnEnteringPukFinished;
            sdkDependentInterface.TogglingPinRequestFinished += OnTogglingPinRequestFinished;
            sdkDependentInterface.CurrentProfileChanged += OnCurrentProfileChanged;
            sdkDependentInterface.AvailableProfilesChanged += OnAvailableProfilesChanged;
            sdkDependentInterface.SdkChanged += OnSdkChanged;
            sdkDependentInterface.UnsolicitedOnStop += OnUnsolicitedOnStop;
            sdkDependentInterface.SelectingDeviceFinished += OnSelectingDeviceFinished;
            sdkDependentInterface.SoftwareEnablingOrDisablingDeviceFinished += OnSoftwareEnablingOrDisablingDeviceFinished;
            sdkDependentInterface.ConnectingFailed += OnConnectingFailed;
            sdkDependentInterface.JalnetiaManagerRetrieved += OnJalnetiaManagerRetrieved;
            sdkDependentInterface.SdkStartingFinished += OnSdkStartingFinished;
            sdkDependentInterface.SdkStoppingFinished += OnSdkStoppingFinished;
        }

        /// <summary>
        /// Uses the same method groups as RegisterEvents. Removal matches on target and method, so
        /// each handler that was added is found and removed.
        /// </summary>
        protected override void UnregisterEvents()
        {
            sdkDependentInterface.InfoChanged -= OnInfoChanged;
            sdkDependentInterface.MobileFunctionFailed -= OnMobileFunctionFailed;
            sdkDependentInterface.DisconnectingFinished -= OnDisconnectingFinished;
            sdkDependentInterface.QueryingAvailableNetworksFinished -= OnQueryingAvailableNetworksFinished;
            sdkDependentInterface.SelectingRatPreferenceFinished -= OnSelectingRatPreferenceFinished;
            sdkDependentInterface.SelectingOperatorFinished -= OnSelectingOperatorFinished;
            sdkDependentInterface.ChangingPinFinished -= OnChangingPinFinished;
            sdkDependentInterface.EnteringPinFinished -= OnEnteringPinFinished;
            sdkDependentInterface.EnteringPukFinished -= OnEnteringPukFinished;
            sdkDependentInterface.TogglingPinRequestFinished -= OnTogglingPinRequestFinished;
            sdkDependentInterface.CurrentProfileChanged -= OnCurrentProfileChanged;
            sdkDependentInterface.AvailableProfilesChanged -= OnAvailableProfilesChanged;
            sdkDependentInterface.SdkChanged -= OnSdkChanged;
            sdkDependentInterface.UnsolicitedOnStop -= OnUnsolicitedOnStop;
            sdkDependentInterface.SelectingDeviceFinished -= OnSelectingDeviceFinished;
            sdkDependentInterface.SoftwareEnablingOrDisablingDeviceFinished -= OnSoftwareEnablingOrDisablingDeviceFinished;
            sdkDependentInterface.ConnectingFailed -= OnConnectingFailed;
            sdkDependentInterface.JalnetiaManagerRetrieved -= OnJalnetiaManagerRetrieved;
            sdkDependentInterface.SdkStartingFinished -= OnSdkStartingFinished;
            sdkDependentInterface.SdkStoppingFinished -= OnSdkStoppingFinished;
        }

        #endregion
        #region eventForwarders

        /// <summary>
        /// The backing field is read when the inner event fires. A subscriber removed just before
        /// then is not called, and null is passed when there are none.
        /// </summary>
        private void OnInfoChanged(L1MobileDeviceAccessChange args)
        {
            delegateHandler.SyncInvoke(infoChanged, args);
        }

        private void OnMobileFunctionFailed(L1MobileFunctionType args)
        {
            delegateHandler.SyncInvoke(mobileFunctionFailed, args);
        }

        /// <summary>
        /// Both inner arguments are passed on in their original order.
        /// </summary>
        private void OnDisconnectingFinished(Boolean args1, Int64 args2)
        {
            delegateHandler.SyncInvoke(disconnectingFinished, args1, args2);
        }

        /// <summary>
        /// The parameterless forwarder passes only the delegate.
        /// </summary>
        private void OnQueryingAvailableNetworksFinished()
        {
            delegateHandler.SyncInvoke(queryingAvailableNetworksFinished);
        }

        private void OnSelectingRatPreferenceFinished(PreferredWanConnection args)
        {
            delegateHandler.SyncInvoke(selectingRatPreferenceFinished, args);
        }

        private void OnSelectingOperatorFinished(Boolean args)
        {
            delegateHandler.SyncInvoke(selectingOperatorFinished, args);
        }

        private void OnChangingPinFinished(Boolean args)
        {
            delegateHandler.SyncInvoke(changingPinFinished, args);
        }

        private void OnEnteringPinFinished(Boolean args)
        {
            delegateHandler.SyncInvoke(enteringPinFinished, args);
        }

        private void OnEnteringPukFinished(Boolean args)
        {
            delegateHandler.SyncInvoke(enteringPukFinished, args);
        }

        private void OnTogglingPinRequestFinished(Boolean args)
        {
            delegateHandler.SyncInvoke(togglingPinRequestFinished, args);
        }

        private void OnCurrentProfileChanged()
        {
            delegateHandler.SyncInvoke(currentProfileChanged);
        }

        private void OnAvailableProfilesChanged()
        {
            delegateHandler.SyncInvoke(availableProfilesChanged);
        }

        /// <summary>
        /// Forwards the L1SdkHandlerChange value unchanged.
        /// </summary>
        private void OnSdkChanged(L1SdkHandlerChange args)
        {
            delegateHandler.SyncInvoke(sdkChanged, args);
        }

        private void OnUnsolicitedOnStop(Boolean args)
        {
            delegateHandler.SyncInvoke(unsolicitedOnStop, args);
        }

        /// <summary>
        /// Passes the String and Object pair from the inner event unchanged.
        /// </summary>
        private void OnSelectingDeviceFinished(String args1, Object args2)
        {
            delegateHandler.SyncInvoke(selectingDeviceFinished, args1, args2);
        }

        /// <summary>
        /// The field-like event's own field is passed here, which C# allows inside the declaring
        /// class.
        /// </summary>
        private void OnSoftwareEnablingOrDisablingDeviceFinished(Boolean args)
        {
            delegateHandler.SyncInvoke(SoftwareEnablingOrDisablingDeviceFinished, args);
        }

        private void OnConnectingFailed(String args)
        {
            delegateHandler.SyncInvoke(ConnectingFailed, args);
        }

        private void OnJalnetiaManagerRetrieved(String args1, Object args2)
        {
            delegateHandler.SyncInvoke(JalnetiaManagerRetrieved, args1, args2);
        }

        private void OnSdkStartingFinished(Boolean args)
        {
            delegateHandler.SyncInvoke(SdkStartingFinished, args);
        }

        /// <summary>
        /// All three Boolean flags are passed on in their original order.
        /// </summary>
        private void OnSdkStoppingFinished(Boolean args1, Boolean args2, Boolean args3)
        {
            delegateHandler.SyncInvoke(SdkStoppingFinished, args1, args2, args3);
        }
        #endregion


        /// <summary>
        /// The handler used by every forwarder's SyncInvoke is passed to the base constructor.
        /// </summary>
        internal IndependentalvoZoDeviceAccess(IL0DelegateHandler delegateHandler)
            : base(delegateHandler)
        {
            // These assignments repeat the runtime defaults for each field. They spell out the
            // values returned before anything is attached.
            lastDeviceInfo = null;
            lastSimInfo = null;
            lastNetworkInfo = null;
            lastConnectionInfo = null;
            lastProfileInfo = null;
            lastConnectRequestId = 0;
            lastConnectReturnValue = false;
            lastDisconnectRequestId = 0;
            lastDisconnectReturnValue = false;
            lastQueryAvailableNetworksReturnValue = false;
            lastSelectOperatorReturnValue = false;
            lastSetSelectedRadioAccessPreferenceReturnValue = false;
            lastSetSoftwareEnabledReturnValue = false;
            lastChangePinReturnValue = false;
            lastEnterPinReturnValue = false;
            lastEnterPukReturnValue = false;
            lastTogglePinRequestReturnValue = false;
            // The three buffer lists are created once here and, being readonly, are never
            // replaced. That keeps the locks on them stable for the object's whole life.
            lastGetAvailableNetworksNetworks = new List<IL1MobileNetworkDescription>();
            lastGetAvailableNetworksTicks = 0;
            lastGetAvailableProfilesProfiles = new List<IL1MobileProfile>();
            // default(L1SdkHandlerStatus) is the enum's zero value, and Status returns it until a
            // live read replaces it.
            lastStatus = default(L1SdkHandlerStatus);
            lastStartSdkReturnValue = false;
            lastStopSdkReturnValue = false;
            lastGetDeviceDescriptionsReturnValue = false;
            lastSelectDeviceReturnValue = false;
            lastGetSupportedDevicesDevices = new List<String>();
            lastGetSupportedDevicesCountReturnValue = 0;
        }
    }
}
