/*
 * Keeps one process-wide list of LAN and WLAN network adapters in step with an awareness source
 * and refreshes each adapter's connection name, speed, status and WLAN byte counters. The instance
 * comes from GetObject and must be linked once through LinkToObjects; most public calls otherwise
 * throw through CheckLinked. HandleChanges and the updater callback NetworkAdaptersUpdate both
 * change the list under the writer lock of NetworkAdaptersLock, while GetAdapter and GetAdapters
 * read it under the reader lock. Detected changes are gathered as flags and passed to AsyncUpdate,
 * which hands the Changed event to DelegateHandler.AsyncInvoke and logs the flags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using DeviceAccessIfc = Galrotro.DeviceAccess.Interfaces;
using BaseContracts = Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals
{
    /// <summary>
    /// The constructor is protected, so outside subclasses the only instance is the one GetObject
    /// creates; linking state is guarded by linkedLock and adapter state by NetworkAdaptersLock.
    /// </summary>
    internal class NetworkAdapterManager :
        INetworkAdapterManager, ILinkableModule
    {
        /// <summary>
        /// Subscriptions go to the private networkAdaptersChanged delegate, which AsyncUpdate
        /// passes to DelegateHandler.AsyncInvoke with this manager as sender.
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

        public bool Linked
        {
            get
            {
                // Reading under linkedLock pairs with LinkToObjects, which sets the three
                // dependencies and then linked inside the same lock.
                lock (linkedLock)
                {
                    return linked;
                }
            }
            protected set
            {
                linked = value;
            }
        }

        public static NetworkAdapterManager GetObject()
        {
            // The lock keeps two first callers from each building an instance; every later call
            // returns the same object.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new NetworkAdapterManager();
                }
                return singleton;
            }
        }

        public void LinkToObjects(
            BaseContracts.IWin32IphlpapiDll ipHelperApi,
            BaseContracts.IWin32WlanapiDll wlanApi,
            DeviceAccessIfc.INetworkAdapterAwareness awareness)
        {
            lock (linkedLock)
            {
                // Linking is allowed once: a second call throws even with the same arguments, and
                // the null checks come after this one.
                if (linked || IpHelperApi != null || WlanApi != null || Awareness != null)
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
                // Nothing is assigned unless all three arguments passed their checks, and linked
                // is set last, so a true Linked means the dependencies are in place.
                IpHelperApi = ipHelperApi;
                WlanApi = wlanApi;
                Awareness = awareness;
                linked = true;
            }
            LogMessage(TraceLevel.Info, "NAM: linked");
        }

        /// <summary>
        /// Configure does not require linking; the settings are used only when HandleChanges
        /// creates newly found adapters, so adapters already in the list are not rebuilt.
        /// </summary>
        public void Configure(IEnumerable<BaseContracts.INetworkAdapterSetting> knownAdapters)
        {
            if (knownAdapters == null)
            {
                throw new ArgumentNullException("knownAdapters");
            }
            NetworkAdaptersLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // An empty sequence leaves no known settings; if enumerating knownAdapters throws
                // after Clear, the list stays empty or partly filled and the finally still
                // releases the lock.
                KnownAdapters.Clear();
                KnownAdapters.AddRange(knownAdapters);
                LogMessage(TraceLevel.Info, "NAM: configured");
            }
            finally
            {
                NetworkAdaptersLock.ReleaseWriterLock();
            }
        }

        public void HandleChanges(object sender, TimestampEventArgs args)
        {
            // The thread kind selects the failure mode: on a thread-pool thread, not being linked
            // and any later exception are only logged, while on other threads they throw to the
            // caller.
            bool isThreadPoolThread = Thread.CurrentThread.IsThreadPoolThread;
            if (isThreadPoolThread)
            {
                if (!Linked)
                {
                    LogMessage(TraceLevel.Error, "NAM-HandleChanges: not linked yet");
                    return;
                }
            }
            else
            {
                CheckLinked();
            }
            var awareness = sender as DeviceAccessIfc.INetworkAdapterAwareness;
            if (awareness == null)
            {
                LogMessage(TraceLevel.Warning, "NAM-HandleChanges: not awareness");
                return;
            }
            // Only the awareness object given to LinkToObjects is accepted, compared with Equals
            // on the stored instance.
            if (!Awareness.Equals(awareness))
            {
                LogMessage(TraceLevel.Warning, "NAM-HandleChanges: wrong awareness");
                return;
            }
            if (args == null)
            {
                LogMessage(TraceLevel.Warning, "NAM-HandleChanges: wrong args");
                return;
            }
            NetworkAdaptersLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                try
                {
                    // UpdatedList is a shared member reused across calls; the writer lock held
                    // here is what keeps concurrent handlers from mixing their results.
                    Awareness.GetAdapterInfoList(UpdatedList);
                    var change = DeviceAccessIfc.NetworkAdapterManagerChange.None;
                    // Each current adapter is matched by UniqueId against the fresh list; matches
                    // copy the new Index and are removed from UpdatedList, so whatever is left
                    // afterwards counts as new. Example: current [A, B], fresh [B', C'] gives A
                    // removed, B kept with B''s index, and C' added.
                    for (int i = 0; i < NetworkAdapters.Count; )
                    {
                        var id = NetworkAdapters[i].UniqueId;
                        bool foundAdapter = false;
                        // j advances only when nothing was removed, because RemoveAt shifts the
                        // next entry into position j; every entry with the matching id is removed,
                        // so duplicate ids in the fresh list never add a second adapter.
                        for (int j = 0; j < UpdatedList.Count; )
                        {
                            if (UpdatedList[j] == null)
                            {
                                UpdatedList.RemoveAt(j);
                                continue;
                            }
                            if (UpdatedList[j].UniqueId.Equals(id))
                            {
                                foundAdapter = true;
                                NetworkAdapters[i].Index = UpdatedList[j].Index;
                                UpdatedList.RemoveAt(j);
                                continue;
                            }
                            j++;
                        }
                        // i advances only for kept adapters; after RemoveAt below, the next
                        // adapter has moved into slot i.
                        if (foundAdapter)
                        {
                            i++;
                            continue;
                        }
                        // Adapters of any other type are dropped without setting a change flag.
                        switch (NetworkAdapters[i].Type)
                        {
                            case BaseContracts.NetworkAdapterType.Lan:
                                change |= DeviceAccessIfc.NetworkAdapterManagerChange.LanRemoved;
                                break;
                            case BaseContracts.NetworkAdapterType.Wlan:
                                change |= DeviceAccessIfc.NetworkAdapterManagerChange.WlanRemoved;
                                break;
                        }
                        NetworkAdapters.RemoveAt(i);
                        LogMessage(TraceLevel.Info, "NAM: adapter (id={0}) is removed", id);
                    }
                    // The null check here is still needed: when the current list is empty, the
                    // loop above never runs, so null entries are not removed from UpdatedList.
                    foreach (var adapterInfo in UpdatedList)
                    {
                        if (adapterInfo == null)
                        {
                            continue;
                        }
                        // A null result skips the entry; an adapter of another type is added but
                        // sets no flag.
                        var adapter = NetworkAdapter.CreateNetworkAdapter(
                            adapterInfo, IpHelperApi, WlanApi, KnownAdapters);
                        if (adapter == null)
                        {
                            continue;
                        }
                        switch (adapter.Type)
                        {
                            case BaseContracts.NetworkAdapterType.Lan:
                                change |= DeviceAccessIfc.NetworkAdapterManagerChange.LanAdded;
                                break;
                            case BaseContracts.NetworkAdapterType.Wlan:
                                change |= DeviceAccessIfc.NetworkAdapterManagerChange.WlanAdded;
                                break;
                        }
                        NetworkAdapters.Add(adapter);
                        LogMessage(TraceLevel.Info, "NAM: adapter (id={0}) is added", adapterInfo.UniqueId);
                    }
                    // Changed is raised only when some LAN or WLAN flag was set, and it goes out
                    // while the writer lock is still held.
                    if (change != DeviceAccessIfc.NetworkAdapterManagerChange.None)
                    {
                        AsyncUpdate(change);
                    }
                }
                catch (Exception exception)
                {
                    // Changes made before the exception stay in the list and no event is raised;
                    // in both branches the outer finally releases the writer lock.
                    if (isThreadPoolThread)
                    {
                        LogException(exception);
                        return;
                    }
                    throw;
                }
            }
            finally
            {
                NetworkAdaptersLock.ReleaseWriterLock();
            }
        }

        public void StartUpdatingNetworkAdapterList(int millisecondsTimeout)
        {
            CheckLinked();
            LogMessage(TraceLevel.Info, "NAM-StartUpdatingNetworkAdapterList");
            // NetworkAdaptersUpdater was built around NetworkAdaptersUpdate in the constructor, so
            // this controls when that callback runs; millisecondsTimeout is passed through
            // unchanged.
            NetworkAdaptersUpdater.StartUpdating(millisecondsTimeout);
        }

        public void StopUpdatingNetworkAdapterList()
        {
            CheckLinked();
            LogMessage(TraceLevel.Info, "NAM-StopUpdatingNetworkAdapterList");
            NetworkAdaptersUpdater.StopUpdating();
        }

        public void ForceNetworkAdapterListUpdate()
        {
            CheckLinked();
            LogMessage(TraceLevel.Info, "NAM-ForceNetworkAdapterListUpdate");
            NetworkAdaptersUpdater.ForceUpdate();
        }

        public void GetLanAdapters(IList<INetworkAdapter> lanAdapters)
        {
            CheckLinked();
            // The caller's list is cleared and refilled with the matching adapters taken from the
            // shared list.
            GetAdapters(BaseContracts.NetworkAdapterType.Lan, lanAdapters);
        }

        public void GetWlanAdapters(IList<INetworkAdapter> wlanAdapters)
        {
            CheckLinked();
            GetAdapters(BaseContracts.NetworkAdapterType.Wlan, wlanAdapters);
        }

        public INetworkAdapter GetAdapter(Guid adapterUniqueId)
        {
            CheckLinked();
            // A linear search by UniqueId under the reader lock; null means no adapter has that
            // id.
            NetworkAdaptersLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                foreach (var adapter in NetworkAdapters)
                {
                    if (adapter.UniqueId.Equals(adapterUniqueId))
                    {
                        return adapter;
                    }
                }
                return null;
            }
            finally
            {
                NetworkAdaptersLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Updater callback that refreshes the adapters; its argument is ignored. A failure for one
        /// adapter is logged and the loop moves on, and all flags found are reported together in
        /// one AsyncUpdate call.
        /// </summary>
        [SuppressMessage("Microsoft.Style", "IDE0060:RemoveUnusedParameter")]
        protected virtual void NetworkAdaptersUpdate(object notUsed)
        {
            NetworkAdaptersLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                try
                {
                    var change = DeviceAccessIfc.NetworkAdapterManagerChange.None;
                    int i = 0;
                    while (i < NetworkAdapters.Count)
                    {
                        // The index is bumped when the adapter is read, so each continue below
                        // moves to the next adapter; the list is not modified inside this loop.
                        var adapter = NetworkAdapters[i++];
                        try
                        {
                            var type = adapter.Type;
                            if (!(type == BaseContracts.NetworkAdapterType.Lan ||
                                type == BaseContracts.NetworkAdapterType.Wlan))
                            {
                                continue;
                            }
                            bool wlan = type == BaseContracts.NetworkAdapterType.Wlan;
                            // The as cast yields null for a missing or non-string value, and
                            // string.Equals compares nulls on either side without throwing.
                            var connectionName = adapter.ConnectionKey.GetValue("Name") as string;
                            if (!string.Equals(adapter.ConnectionName, connectionName))
                            {
                                LogMessage(TraceLevel.Info,
                                    "NAM: adapter (id={0}) connection name is changed ({1} -> {2})",
                                    adapter.UniqueId, adapter.ConnectionName, connectionName);
                                adapter.ConnectionName = connectionName;
                                if (wlan)
                                {
                                    change |= DeviceAccessIfc.NetworkAdapterManagerChange.WlanConnectionNameChanged;
                                }
                                else
                                {
                                    change |= DeviceAccessIfc.NetworkAdapterManagerChange.LanConnectionNameChanged;
                                }
                            }
                            BaseContracts.IWin32MibIfrow row;
                            // If the interface row cannot be read, speed, status and counters are
                            // skipped for this adapter, but a name change already applied above
                            // stays.
                            bool ok = IpHelperApi.CliGetIfEntry(adapter.Index, out row);
                            if (!ok)
                            {
                                continue;
                            }
                            if (row.Speed != adapter.Speed)
                            {
                                LogMessage(TraceLevel.Info,
                                    "NAM: adapter (id={0}) speed is changed ({1} -> {2})",
                                    adapter.UniqueId, adapter.Speed, row.Speed);
                                adapter.Speed = row.Speed;
                                if (wlan)
                                {
                                    change |= DeviceAccessIfc.NetworkAdapterManagerChange.WlanSpeedChanged;
                                }
                                else
                                {
                                    change |= DeviceAccessIfc.NetworkAdapterManagerChange.LanSpeedChanged;
                                }
                            }
                            if (row.OperStatus != adapter.Status)
                            {
                                LogMessage(TraceLevel.Info,
                                    "NAM: adapter (id={0}) status is changed ({1} -> {2})",
                                    adapter.UniqueId, adapter.Status, row.OperStatus);
                                adapter.Status = row.OperStatus;
                                if (wlan)
                                {
                                    change |= DeviceAccessIfc.NetworkAdapterManagerChange.WlanStatusChanged;
                                }
                                else
                                {
                                    change |= DeviceAccessIfc.NetworkAdapterManagerChange.LanStatusChanged;
                                }
                            }
                            // Byte counters are tracked only for WLAN adapters; LAN adapters stop
                            // after the status check.
                            if (!wlan)
                            {
                                continue;
                            }
                            if (row.InOctets != adapter.ReceivedBytes)
                            {
                                adapter.ReceivedBytes = row.InOctets;
                                change |= DeviceAccessIfc.NetworkAdapterManagerChange.WlanReceivedBytesChanged;
                            }
                            if (row.OutOctets != adapter.SentBytes)
                            {
                                adapter.SentBytes = row.OutOctets;
                                change |= DeviceAccessIfc.NetworkAdapterManagerChange.WlanSentBytesChanged;
                            }
                        }
                        catch (Exception exception)
                        {
                            LogException(exception);
                            continue;
                        }
                    }
                    if (change != DeviceAccessIfc.NetworkAdapterManagerChange.None)
                    {
                        AsyncUpdate(change);
                    }
                }
                catch (Exception exception)
                {
                    LogException(exception);
                    return;
                }
            }
            finally
            {
                NetworkAdaptersLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Every bit except the two WLAN byte-counter flags. Example: ReceivedBytes|SentBytes masks
        /// to None and is not logged, while StatusChanged|ReceivedBytes masks to StatusChanged and
        /// is logged with all its flags.
        /// </summary>
        private const DeviceAccessIfc.NetworkAdapterManagerChange IrrelevantLogMask =
            ~(NetworkAdapterManagerChange.WlanReceivedBytesChanged |
            NetworkAdapterManagerChange.WlanSentBytesChanged);

        protected SynchronizedUpdater NetworkAdaptersUpdater { get; private set; }
        protected ReaderWriterLock NetworkAdaptersLock { get; private set; }
        protected List<NetworkAdapter> NetworkAdapters { get; private set;  }
        /// <summary>
        /// Scratch list filled by the awareness in HandleChanges and emptied of matched entries
        /// there.
        /// </summary>
        protected List<INetworkAdapterInfo> UpdatedList { get; private set; }
        protected List<INetworkAdapterSetting> KnownAdapters { get; private set; }
        /// <summary>
        /// These three dependencies stay null until LinkToObjects sets them once.
        /// </summary>
        protected BaseContracts.IWin32IphlpapiDll IpHelperApi { get; set; }
        protected BaseContracts.IWin32WlanapiDll WlanApi { get; set; }
        protected DeviceAccessIfc.INetworkAdapterAwareness Awareness { get; set; }

        protected virtual void GetAdapters(BaseContracts.NetworkAdapterType type, IList<INetworkAdapter> adapters)
        {
            // The null check comes before the lock, so a null list throws without touching the
            // lock.
            if (adapters == null)
            {
                throw new ArgumentNullException("adapters");
            }
            NetworkAdaptersLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                adapters.Clear();

                foreach (var adapter in NetworkAdapters)
                {
                    if (adapter.Type == type)
                    {
                        adapters.Add(adapter);
                    }
                }
            }
            finally
            {
                NetworkAdaptersLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Throws InvalidOperationException before linking; HandleChanges uses this only off the
        /// thread pool.
        /// </summary>
        protected virtual void CheckLinked()
        {
            if (Linked)
            {
                return;
            }
            throw new InvalidOperationException("not linked yet");
        }

        protected virtual void AsyncUpdate(DeviceAccessIfc.NetworkAdapterManagerChange change)
        {
            // The event carries the local time of this call, not the timestamp from the arguments
            // HandleChanges received.
            var args = new DeviceAccessIfc.NetworkAdapterManagerEventArgs(DateTime.Now, change);
            DelegateHandler.AsyncInvoke(networkAdaptersChanged, this, args);
            // Routine counter updates are still passed to subscribers; only the log line is left
            // out.
            if ((change & IrrelevantLogMask) == NetworkAdapterManagerChange.None)
            {
                //frequently updated values are not logged
                return;
            }
            LogMessage(TraceLevel.Info,
                "NAM: network adapters are updated ({0})", change);
        }

        /// <summary>
        /// These helpers route all messages and exceptions to DeviceAccessLogger.
        /// </summary>
        private void LogMessage(TraceLevel level, string message)
        {
            DeviceAccessLogger.LogMessage(level, message);
        }

        private void LogMessage(TraceLevel level, string format, params object[] args)
        {
            DeviceAccessLogger.LogMessage(level, format, args);
        }

        private void LogException(Exception ex)
        {
            DeviceAccessLogger.LogException(ex);
        }

        protected NetworkAdapterManager()
        {
            // The updater is given NetworkAdaptersUpdate as its work method, which is why that
            // method takes an unused object argument.
            NetworkAdaptersUpdater = new SynchronizedUpdater(NetworkAdaptersUpdate);
            NetworkAdaptersLock = new ReaderWriterLock();
            NetworkAdapters = new List<NetworkAdapter>();
            UpdatedList = new List<INetworkAdapterInfo>();
            KnownAdapters = new List<INetworkAdapterSetting>();

            // The dependencies start null, which both CheckLinked and the already-linked test in
            // LinkToObjects depend on.
            IpHelperApi = null;
            WlanApi = null;
            Awareness = null;

            linkedLock = new object();
            linked = false;

            LogMessage(TraceLevel.Info, "NAM: created");
        }

        /// <summary>
        /// Backing delegate for Changed; it is never invoked directly here, only handed to
        /// DelegateHandler.AsyncInvoke.
        /// </summary>
        private event EventHandler<NetworkAdapterManagerEventArgs> networkAdaptersChanged;
        private readonly object linkedLock;
        private bool linked;

        /// <summary>
        /// Static lock and instance used only by GetObject.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static NetworkAdapterManager singleton = null;
    }
}
