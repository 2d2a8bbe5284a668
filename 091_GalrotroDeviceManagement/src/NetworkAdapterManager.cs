using Galrotro.Common;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Collections.Generic;

namespace Galrotro.DeviceManagement
{
    /// <summary>
    /// Implements the INetworkAdapterManager and ILinkableModule interfaces.
    /// </summary>
    /// <remarks>
    /// <para><see cref="NetworkAdapterManager"/> implements the singleton pattern. That is, it owns private
    /// data which - when shared - would be harmful for the component's intentions. If you need more than
    /// one instance of this class, don't use <see cref="GetObject"/> to obtain a reference to the instance.
    /// This method will always return a reference to the same instance.</para>
    /// <para>To make the changed network adapter list available, you need to explicitly start the
    /// update process. Use the methods <see cref="StartUpdatingNetworkAdapterList"/> and
    /// <see cref="StopUpdatingNetworkAdapterList"/> to start or stop the update process. The
    /// <see cref="Changed"/> delegate informs you when the network adapter list was scanned
    /// (as specified with the update timer) and contains new or updated information.</para>
    /// </remarks>
    internal class NetworkAdapterManager : Galrotro.Common.INetworkAdapterManager, Galrotro.Common.ILinkableModule
    {
        #region Constants

        /// <summary>
        /// These changes are logged. The Wlan received-bytes and sent-bytes flags are left out, so
        /// traffic-only updates notify subscribers without writing to the log.
        /// </summary>
        private const NetworkAdapterManagerChange RelevantLogChange = NetworkAdapterManagerChange.LanAdaptersAdded
                                                                    | NetworkAdapterManagerChange.LanAdaptersRemoved
                                                                    | NetworkAdapterManagerChange.LanAdapterConnectionNameChanged
                                                                    | NetworkAdapterManagerChange.LanAdapterSpeedChanged
                                                                    | NetworkAdapterManagerChange.LanAdapterStatusChanged
                                                                    | NetworkAdapterManagerChange.WlanAdaptersAdded
                                                                    | NetworkAdapterManagerChange.WlanAdaptersRemoved
                                                                    | NetworkAdapterManagerChange.WlanAdapterConnectionNameChanged
                                                                    | NetworkAdapterManagerChange.WlanAdapterSpeedChanged
                                                                    | NetworkAdapterManagerChange.WlanAdapterStatusChanged;

        #endregion

        #region Delegates

        /// <summary>
        /// This is the backing delegate for Changed. It is handed to DelegateHandler.AsyncInvoke,
        /// so subscribers run off the thread that is updating.
        /// </summary>
        event EventHandler<NetworkAdapterManagerEventArgs> networkAdaptersChanged;

        /// <summary>
        /// Informs the subscriber that the list of network adapters has been changed.
        /// <seealso cref="INetworkAdapterManager.Changed"/>
        /// </summary>
        public event EventHandler<NetworkAdapterManagerEventArgs> Changed
        {
            add
            {
                networkAdaptersChanged += value;
            }
            remove
            {
                networkAdaptersChanged -= value;
            }
        }

        #endregion

        #region Fields

        private readonly object linkedLock;

        private bool linked;

        #endregion

        #region Static Fields

        private static readonly object singletonLock = new object();

        private static NetworkAdapterManager singleton;

        #endregion

        #region Properties

        /// <summary>
        /// The component is operational.
        /// </summary>
        public bool Linked
        {
            get
            {
                bool linked;

                // The read goes through linkedLock so that a thread pool caller sees the value
                // LinkToObjects wrote on another thread.
                lock (linkedLock)
                {
                    linked = this.linked;
                }

                return linked;
            }
            // The setter does not take linkedLock. LinkToObjects writes the field directly while
            // it already holds that lock.
            protected set
            {
                linked = value;
            }
        }

        /// <summary>
        /// Provider for network adapter list updates.
        /// </summary>
        protected SynchronizedUpdater NetworkAdaptersUpdater
        {
            get;
            private set;
        }

        /// <summary>
        /// ReaderWriter lock for the network adapter list.
        /// </summary>
        protected ReaderWriterLock NetworkAdaptersLock
        {
            get;
            private set;
        }

        /// <summary>
        /// List of network adapter objects.
        /// </summary>
        /// <remarks>
        /// <para>The objects are exposed to the outer world only as read-only INetworkAdapter references.
        /// <see cref="NetworkAdapterManager"/> owns the set of objects in this collection and is allowed
        /// to modify them.</para>
        /// </remarks>
        protected List<NetworkAdapter> NetworkAdapters
        {
            get;
            private set;
        }

        /// <summary>
        /// Collector for INetworkAdapterInfo objects.
        /// </summary>
        /// <remarks>
        /// <see cref="UpdatedList"/> is calculated by the awareness object (see <see cref="Awareness"/>
        /// and is used when the network adapter list changes (see <see cref="HandleChanges"/>. It is
        /// used there to synchronize the internal network adapter list (see <see cref="NetworkAdapters"/>
        /// with the changed network adapter list. It should never be used elsewhere.
        /// According to the outer interface, the network adapter list is always updated as a whole. This
        /// param should be used as a whiteboard while updating for more efficiency.
        /// </remarks>
        protected List<INetworkAdapterInfo> UpdatedList
        {
            get;
            private set;
        }

        /// <summary>
        /// External object wrapping the iphlpapi.dll API.
        /// </summary>
        protected IWin32IphlpapiDll IpHelperApi
        {
            get;
            set;
        }

        /// <summary>
        /// External object wrapping the wlanapi.dll API.
        /// </summary>
        protected IWin32WlanapiDll WlanApi
        {
            get;
            set;
        }

        /// <summary>
        /// External object capable of detecting changes in the set of the active network adapters.
        /// </summary>
        protected INetworkAdapterAwareness Awareness
        {
            get;
            set;
        }

        /// <summary>
        /// List of 'known' adapters, provided by the 'settings' subsystem.
        /// </summary>
        protected List<INetworkAdapterSetting> KnownAdapters
        {
            get;
            private set;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Static pseudo-constructor. Access to the class is by singleton.
        /// </summary>
        /// <returns>The singleton instance.</returns>
        public static NetworkAdapterManager GetObject()
        {
            NetworkAdapterManager singleton;

            lock (singletonLock)
            {
                // The null check and the creation happen inside one lock, so concurrent first
                // callers still get a single instance.
                if (NetworkAdapterManager.singleton == null)
                {
                    NetworkAdapterManager.singleton = new NetworkAdapterManager();
                }

                singleton = NetworkAdapterManager.singleton;
            }

            return singleton;
        }

        /// <summary>
        /// <see cref="ILinkableModule.LinkToObjects"/>
        /// </summary>
        /// <remarks>
        /// <para>You will need to link the returned object to the environment manager by calling
        /// <see cref="ILinkableModule.LinkToObjects"/> even when the other modules don't need a
        /// link anymore. This ensures the module will leave properly.</para>
        /// </remarks>
        public void LinkToObjects
        (
            IWin32IphlpapiDll ipHelperApi,
            IWin32WlanapiDll wlanApi,
            INetworkAdapterAwareness awareness,
            IEnvironmentManager environmentManager
        )
        {
            lock (linkedLock)
            {
                // Linking is one-shot. Any existing dependency or known-adapter entry counts as
                // linked, so a call that half-failed cannot be repeated either.
                if (linked || IpHelperApi != null || WlanApi != null || Awareness != null || KnownAdapters.Count > 0)
                {
                    throw new InvalidOperationException("already linked");
                }
                if (ipHelperApi == null)
                {
                    throw new ArgumentNullException("ipHelperApi");
                }
                if (wlanApi == null)
                {
                    throw new ArgumentNullException("wlanApi");
                }
                if (awareness == null)
                {
                    throw new ArgumentNullException("awareness");
                }
                if (environmentManager == null)
                {
                    throw new ArgumentNullException("environmentManager");
                }

                IpHelperApi = ipHelperApi;
                WlanApi = wlanApi;
                Awareness = awareness;
                // The settings are copied into the KnownAdapters list this object owns.
                // NetworkAdapter.CreateNetworkAdapter reads them when it builds each new adapter.
                environmentManager.GetNetworkAdapterSettings(KnownAdapters);

                // This is set last, so Linked only becomes true after every dependency has been
                // assigned.
                this.linked = true;
            }
        }

        /// <summary>
        /// Application of changes described by the dispatcher's event list.
        /// </summary>
        /// <param name="sender">This has to be the INetworkAdapterAwareness object.</param>
        /// <param name="args">Passed args, ignored.</param>
        /// <remarks>
        /// <para>This method is called from an outer thread and from a thread pool thread.</para>
        /// </remarks>
        public void HandleChanges
        (
            object sender,
            TimestampEventArgs args
        )
        {
            bool threadPoolThread = Thread.CurrentThread.IsThreadPoolThread;
            // On a thread pool thread, throwing here would go unobserved, so a call made before
            // linking is logged and dropped. An outer caller gets the exception from CheckLinked
            // instead.
            if (threadPoolThread)
            {
                // Thread pool thread
                if (!Linked)
                {
                    // Don't disturb
                    LogMessage(TraceLevel.Error, "NAM-HandleChanges: not linked yet");
                    return;
                }
            }
            else
            {
                // Outer thread
                CheckLinked();
            }

            INetworkAdapterAwareness awareness = sender as INetworkAdapterAwareness;
            if (awareness == null)
            {
                LogMessage(TraceLevel.Warning, "NAM-HandleChanges: not awareness");
                return;
            }
            // Only the awareness object passed to LinkToObjects may trigger a resync. Any other
            // sender is ignored.
            if (!Awareness.Equals(awareness))
            {
                LogMessage(TraceLevel.Warning, "NAM-HandleChanges: wrong awareness");
                return;
            }

            // This takes the writer lock so that readers in GetAdapter and GetAdapters never see
            // the list half-updated. NetworkAdaptersUpdate also mutates the list under this same
            // lock.
            NetworkAdaptersLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                try
                {
                    // The awareness object refills UpdatedList with the current adapter set. What
                    // remains after the removal pass below is treated as new, so it must hold only
                    // this scan's entries.
                    Awareness.GetAdapterInfoList(UpdatedList);
                    NetworkAdapterManagerChange change = 0;

                    // remove old ones
                    for (int i = 0; i < NetworkAdapters.Count; )
                    {
                        Guid networkAdapterUniqueId = NetworkAdapters[i].UniqueId;

                        bool stillThere = false;
                        // k advances only when nothing is removed, because RemoveAt shifts the
                        // next entry into slot k. Every entry with the same UniqueId is consumed,
                        // so duplicates in UpdatedList never turn into extra adapters.
                        for (int k = 0; k < UpdatedList.Count; )
                        {
                            if (UpdatedList[k].UniqueId.Equals(networkAdapterUniqueId))
                            {
                                // Pass index to existing object
                                stillThere = true;
                                // An existing adapter keeps its object and settings, and only
                                // takes the index reported by this scan, because CliGetIfEntry
                                // looks adapters up by index.
                                NetworkAdapters[i].Index = UpdatedList[k].Index;
                                UpdatedList.RemoveAt(k);
                            }
                            else
                            {
                                ++k;
                            }
                        }

                        if (stillThere)
                        {
                            ++i;
                        }
                        else
                        {
                            // Object does not exist anymore
                            switch (NetworkAdapters[i].Type)
                            {
                            case NetworkAdapterType.Lan:
                                change |= NetworkAdapterManagerChange.LanAdaptersRemoved;
                                break;
                            case NetworkAdapterType.Wlan:
                                change |= NetworkAdapterManagerChange.WlanAdaptersRemoved;
                                break;
                            }
                            NetworkAdapters.RemoveAt(i);
                        }
                    }

                    // add new ones
                    foreach (INetworkAdapterInfo networkAdapterInfo in UpdatedList)
                    {
                        NetworkAdapter networkAdapter =
                            NetworkAdapter.CreateNetworkAdapter(networkAdapterInfo, IpHelperApi, WlanApi,
                                                                KnownAdapters);

                        // A null result from CreateNetworkAdapter skips the entry without raising
                        // a change, so an entry the factory rejects is offered again on the next
                        // scan.
                        if (networkAdapter != null)
                        {
                            switch (networkAdapter.Type)
                            {
                            case NetworkAdapterType.Lan:
                                change |= NetworkAdapterManagerChange.LanAdaptersAdded;
                                break;
                            case NetworkAdapterType.Wlan:
                                change |= NetworkAdapterManagerChange.WlanAdaptersAdded;
                                break;
                            }
                            NetworkAdapters.Add(networkAdapter);
                        }
                    }

                    // Subscribers are notified only when something was added or removed. A change
                    // of index alone stays silent.
                    if (change != 0)
                    {
                        AsyncUpdate(change);
                    }
                }
                catch (Exception exception)
                {
                    // A pool thread has no caller to hand the exception to, so it is logged. An
                    // outer caller gets it rethrown, and the finally block still releases the
                    // writer lock.
                    if (threadPoolThread)
                    {
                        LogException(exception);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            finally
            {
                NetworkAdaptersLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// <see cref="INetworkAdapterManager.StartUpdatingNetworkAdapterList"/>
        /// </summary>
        public void StartUpdatingNetworkAdapterList
        (
            int millisecondsTimeout
        )
        {
            CheckLinked();

            LogMessage(TraceLevel.Info, "NAM-StartUpdatingNetworkAdapterList");
            NetworkAdaptersUpdater.StartUpdating(millisecondsTimeout);
        }

        /// <summary>
        /// <see cref="INetworkAdapterManager.StopUpdatingNetworkAdapterList"/>
        /// </summary>
        public void StopUpdatingNetworkAdapterList()
        {
            CheckLinked();

            LogMessage(TraceLevel.Info, "NAM-StopUpdatingNetworkAdapterList");
            NetworkAdaptersUpdater.StopUpdating();
        }

        /// <summary>
        /// <see cref="INetworkAdapterManager.ForceNetworkAdapterListUpdate"/>
        /// </summary>
        public void ForceNetworkAdapterListUpdate()
        {
            CheckLinked();

            LogMessage(TraceLevel.Info, "NAM-ForceNetworkAdapterListUpdate");
            NetworkAdaptersUpdater.ForceUpdate();
        }

        /// <summary>
        /// <see cref="INetworkAdapterManager.GetLanAdapters"/>
        /// </summary>
        public void GetLanAdapters
        (
            IList<INetworkAdapter> lanAdapters
        )
        {
            CheckLinked();

            GetAdapters(NetworkAdapterType.Lan, lanAdapters);
        }

        /// <summary>
        /// <see cref="INetworkAdapterManager.GetWlanAdapters"/>
        /// </summary>
        public void GetWlanAdapters
        (
            IList<INetworkAdapter> wlanAdapters
        )
        {
            CheckLinked();

            GetAdapters(NetworkAdapterType.Wlan, wlanAdapters);
        }

        /// <summary>
        /// <see cref="INetworkAdapterManager.GetAdapter"/>
        /// </summary>
        public INetworkAdapter GetAdapter
        (
            Guid adapterUniqueId
        )
        {
            CheckLinked();

            // The returned object is the live adapter, and the timer thread goes on updating it
            // after the reader lock is released.
            NetworkAdaptersLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // Look ...
                foreach (NetworkAdapter networkAdapter in NetworkAdapters)
                {
                    // ... until found
                    if (networkAdapter.UniqueId.Equals(adapterUniqueId))
                    {
                        return networkAdapter;
                    }
                }

                // ... or not found
                return null;
            }
            finally
            {
                NetworkAdaptersLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Updates rack of networkAdapter objects.
        /// </summary>
        /// <param name="notUsed">Not used.</param>
        /// <remarks>
        /// Called asynchronously by the <see cref="NetworkAdaptersUpdater"/> rack.
        /// </remarks>
        protected virtual void NetworkAdaptersUpdate
        (
            object notUsed
        )
        {
            NetworkAdaptersLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                try
                {
                    NetworkAdapterManagerChange change = 0;

                    // Loop over all networkAdapter objects
                    for (int i = 0; i < NetworkAdapters.Count; ++i)
                    {
                        NetworkAdapter networkAdapter = NetworkAdapters[i];

                        // Each adapter is guarded on its own, so a failure on one adapter is
                        // logged and the others are still refreshed in the same pass.
                        try
                        {
                            // Trigger update for Lan and Wlan adapter objects only
                            NetworkAdapterType type = networkAdapter.Type;
                            if (type != NetworkAdapterType.Lan && type != NetworkAdapterType.Wlan)
                            {
                                continue;
                            }
                            bool wlan = type == NetworkAdapterType.Wlan;

                            // Get always connection name
                            string connectionName = networkAdapter.ConnectionKey.GetValue("Name") as string;
                            // A null name read from the key differs from any existing name and is
                            // stored as it comes. The static string.Equals comparison accepts a
                            // null on either side.
                            if (!string.Equals(networkAdapter.ConnectionName, connectionName))
                            {
                                networkAdapter.ConnectionName = connectionName;
                                if (wlan)
                                {
                                    change |= NetworkAdapterManagerChange.WlanAdapterConnectionNameChanged;
                                }
                                else
                                {
                                    change |= NetworkAdapterManagerChange.LanAdapterConnectionNameChanged;
                                }
                            }

                            // Get other properties only if adapter is still active
                            Win32MibIfrow entry;
                            // A failed lookup by index leaves speed, status and byte counters at
                            // their last values and raises no flag for them.
                            bool success = IpHelperApi.CliGetIfEntry(networkAdapter.Index, out entry);
                            if (!success)
                            {
                                continue;
                            }

                            // Speed
                            if (entry.Speed != networkAdapter.Speed)
                            {
                                networkAdapter.Speed = entry.Speed;
                                if (wlan)
                                {
                                    change |= NetworkAdapterManagerChange.WlanAdapterSpeedChanged;
                                }
                                else
                                {
                                    change |= NetworkAdapterManagerChange.LanAdapterSpeedChanged;
                                }
                            }

                            // Status
                            if (entry.OperStatus != networkAdapter.Status)
                            {
                                networkAdapter.Status = entry.OperStatus;
                                if (wlan)
                                {
                                    change |= NetworkAdapterManagerChange.WlanAdapterStatusChanged;
                                }
                                else
                                {
                                    change |= NetworkAdapterManagerChange.LanAdapterStatusChanged;
                                }
                            }

                            // Wlan only
                            if (!wlan)
                            {
                                continue;
                            }

                            // Bytes received
                            if (entry.InOctets != networkAdapter.ReceivedBytes)
                            {
                                networkAdapter.ReceivedBytes = entry.InOctets;
                                change |= NetworkAdapterManagerChange.WlanAdapterReceivedBytesChanged;
                            }

                            // Bytes sent
                            if (entry.OutOctets != networkAdapter.SentBytes)
                            {
                                networkAdapter.SentBytes = entry.OutOctets;
                                change |= NetworkAdapterManagerChange.WlanAdapterSentBytesChanged;
                            }
                        }
                        catch (Exception exception)
                        {
                            LogException(exception);
                        }
                    }

                    // All flags from one pass are merged into a single notification. For example,
                    // a rename plus a speed change on a LAN adapter yields
                    // LanAdapterConnectionNameChanged | LanAdapterSpeedChanged.
                    if (change != 0)
                    {
                        AsyncUpdate(change);
                    }
                }
                catch (Exception exception)
                {
                    LogException(exception);
                }
            }
            finally
            {
                NetworkAdaptersLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Assembles a list of adapters of the given type.
        /// </summary>
        /// <param name="type">Adapter type.</param>
        /// <param name="adapters">Adapter list. List is cleared at function start.</param>
        protected virtual void GetAdapters
        (
            NetworkAdapterType type,
            IList<INetworkAdapter> adapters
        )
        {
            if (adapters == null)
            {
                throw new ArgumentNullException("adapters");
            }

            NetworkAdaptersLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // The target list is cleared before it is filled, so it never keeps entries from
                // an earlier call. A null list is rejected before the lock is taken.
                adapters.Clear();
                foreach (NetworkAdapter networkAdapter in NetworkAdapters)
                {
                    if (networkAdapter.Type == type)
                    {
                        adapters.Add(networkAdapter);
                    }
                }
            }
            finally
            {
                NetworkAdaptersLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Checks back.
        /// </summary>
        protected virtual void CheckLinked()
        {
            if (!Linked)
            {
                throw new InvalidOperationException("not linked yet");
            }
        }

        /// <summary>
        /// Notifies to listeners about changed network adapter list.
        /// </summary>
        protected virtual void AsyncUpdate
        (
            NetworkAdapterManagerChange change
        )
        {
            // The timestamp is taken when the change is detected, not when a subscriber handles
            // it. This method runs while the caller still holds the writer lock.
            NetworkAdapterManagerEventArgs eventArgs = new NetworkAdapterManagerEventArgs(DateTime.Now, change);
            DelegateHandler.AsyncInvoke(networkAdaptersChanged, this, eventArgs);

            // shall we log?
            if ((RelevantLogChange & change) == 0)
            {
                return;
            }
            LogMessage(TraceLevel.Info, "NAM: network adapters are updated ({0})", change);
        }

        private void LogMessage(TraceLevel level, string message)
        {
            DeviceManagementLogger.LogMessage(level, message);
        }

        private void LogMessage(TraceLevel level, string format, params object[] args)
        {
            DeviceManagementLogger.LogMessage(level, format, args);
        }

        private void LogException(Exception ex)
        {
            DeviceManagementLogger.LogException(ex);
        }

        #endregion

        #region Constructor and Destructor

        protected NetworkAdapterManager()
        {
            // The updater calls NetworkAdaptersUpdate through a TimerCallback. Its state argument
            // is ignored.
            NetworkAdaptersUpdater = new SynchronizedUpdater(new TimerCallback(NetworkAdaptersUpdate));
            NetworkAdaptersLock = new ReaderWriterLock();
            NetworkAdapters = new List<NetworkAdapter>();
            UpdatedList = new List<INetworkAdapterInfo>();
            IpHelperApi = null;
            WlanApi = null;
            Awareness = null;
            // The list is created empty here and must stay empty until linking, because
            // LinkToObjects treats a non-empty list as already linked.
            KnownAdapters = new List<INetworkAdapterSetting>();

            linkedLock = new object();

            linked = false;
        }

        #endregion
    }
}
