using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using Galrotro.Common;

namespace Galrotro.DeviceManagement
{
    /// <summary>
    /// Represents system network adapters and provides means to be aware of adapters.
    /// </summary>
    internal class NetworkAdapterAwareness : INetworkAdapterAwareness
    {
        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected NetworkAdapterAwareness()
        {
            // Initializes the updaters.
            AdapterIndexNamesUpdater = new SynchronizedUpdater(AdapterIndexNamesUpdate);

            // Initializes the lock.
            AdapterIndexNamesLock = new ReaderWriterLock();

            // Initializes the lists.
            AdapterIndexNames = new List<Win32IpAdapterIndexMap>();
            // Kept as a field and refilled on every update to avoid allocating a new list per
            // tick; it is only touched under the writer lock.
            UpdatedList = new List<Win32IpAdapterIndexMap>();

            // Initializes the link objects.
            IpHelperApi = null;

            // Initializes the linking variables.
            linkedLock = new Object();
            // Linking happens once, later, through LinkToObjects; until then every public query
            // throws through CheckLinked.
            linked = false;
        }

        #endregion

        #region Public and Internal Methods

        /// <summary>
        /// Creates network adapter awareness object.
        /// </summary>
        /// <returns>The created network adapter awareness object.</returns>
        public static NetworkAdapterAwareness GetObject()
        {
            // The lock makes lazy creation race-free, so concurrent first callers all receive the
            // same instance.
            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new NetworkAdapterAwareness();
                }

                return singleton;
            }
        }

        /// <summary>
        /// Links the module to required objects.
        /// </summary>
        /// <param name="ipHelperApi">Defines the IP Helper API to be linked.</param>
        public void LinkToObjects(IWin32IphlpapiDll ipHelperApi)
        {
            lock (linkedLock)
            {
                // A second link attempt throws even when it passes the same object, so the API
                // reference is fixed for the instance's lifetime.
                if (linked || IpHelperApi != null)
                {
                    throw new InvalidOperationException("already linked");
                }

                if (ipHelperApi == null)
                {
                    throw new ArgumentNullException("ipHelperApi");
                }

                IpHelperApi = ipHelperApi;

                // Sets the linked flag.
                linked = true;
            }
        }

        /// <summary>
        /// Starts updating list of system network adapters.
        /// </summary>
        /// <param name="millisecondsTimeout">Defines the time span to update list.</param>
        public void StartUpdatingAdapterInfoList(Int32 millisecondsTimeout)
        {
            // Checks the linking status.
            CheckLinked();

            // Logs a message.
            LogMessage(TraceLevel.Info, "NAA-StartUpdatingAdapterInfoList");

            // The timeout is handed to the updater as the period between refreshes of the adapter
            // list.
            AdapterIndexNamesUpdater.StartUpdating(millisecondsTimeout);
        }

        /// <summary>
        /// Stops updating list of system network adapters.
        /// </summary>
        public void StopUpdatingAdapterInfoList()
        {
            // Checks the linking status.
            CheckLinked();

            // Logs a message.
            LogMessage(TraceLevel.Info, "NAA-StopUpdatingAdapterInfoList");

            AdapterIndexNamesUpdater.StopUpdating();
        }

        /// <summary>
        /// Updates adapter information list, as soon as possible.
        /// </summary>
        public void ForceAdapterInfoListUpdate()
        {
            // Checks the linking status.
            CheckLinked();

            // Logs a message.
            LogMessage(TraceLevel.Info, "NAA-ForceAdapterInfoListUpdate");

            AdapterIndexNamesUpdater.ForceUpdate();
        }

        /// <summary>
        /// Obtains status of system network adapters.
        /// </summary>
        /// <param name="adapterInfoList">Receives the adapter status list.</param>
        public void GetAdapterInfoList(IList<INetworkAdapterInfo> adapterInfoList)
        {
            if (adapterInfoList == null)
            {
                throw new ArgumentNullException("adapterInfoList");
            }

            // Checks the linking status.
            CheckLinked();

            // A reader lock lets many queries run at once while blocking the periodic rewrite of
            // the list.
            AdapterIndexNamesLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // The caller's list is cleared first, so on return it holds only the adapters
                // whose names parsed.
                adapterInfoList.Clear();
                Boolean added;
                foreach (Win32IpAdapterIndexMap indexNamePair in AdapterIndexNames)
                {
                    added = false;

                    // Finds start and close braces of index name.
                    Int32 start = indexNamePair.Name.IndexOf('{');
                    if (start >= 0)
                    {
                        // The close brace is searched from the open brace on, so a stray '}'
                        // before '{' is ignored.
                        Int32 end = indexNamePair.Name.IndexOf('}', start);
                        if (end >= 0)
                        {
                            // The substring keeps both braces, e.g. "\DEVICE\{ABC...}" yields
                            // "{ABC...}", which the Guid constructor accepts; a malformed GUID
                            // throws, is swallowed here and logged below as a wrong name.
                            try
                            {
                                // Adds network adapter information object to list.
                                NetworkAdapterInfo adapterInfo = new NetworkAdapterInfo(indexNamePair.Index,
                                    new Guid(indexNamePair.Name.Substring(start, end - start + 1)));
                                adapterInfoList.Add(adapterInfo);

                                // Sets the added flag.
                                added = true;
                            }
                            catch
                            {
                            }
                        } // If end >= 0
                    } // If start >= 0

                    if (!added)
                    {
                        // Logs a message.
                        LogMessage(TraceLevel.Error, "NAA: adapter name is wrong ({0})", indexNamePair.Name);
                    }
                } // For each indexName In AdapterIndexNames
            }
            finally
            {
                AdapterIndexNamesLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Get status of the specified system network adapter. Returns null if not found.
        /// </summary>
        /// <param name="adapterUniqueId">Defines the unique ID of network adapter.</param>
        /// <returns>The network adapter status</returns>
        public INetworkAdapterInfo GetAdapterInfo(Guid adapterUniqueId)
        {
            // Checks the linking status.
            CheckLinked();

            AdapterIndexNamesLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // Stored names are upper-cased by GetAdapterIndexNameList, so the braced GUID is
                // upper-cased too for the case-sensitive Contains to match.
                String guid = adapterUniqueId.ToString("B").ToUpper();
                foreach (Win32IpAdapterIndexMap indexNamePair in AdapterIndexNames)
                {
                    Boolean found = indexNamePair.Name.Contains(guid);
                    if (found)
                    {
                        return new NetworkAdapterInfo(indexNamePair.Index, adapterUniqueId);
                    }
                }

                return null;
            }
            finally
            {
                AdapterIndexNamesLock.ReleaseReaderLock();
            }
        }

        #endregion

        #region Protected methods on Adapter Index Names

        /// <summary>
        /// Updates list of system network adapters.
        /// </summary>
        /// <param name="notUsed">Not used. Defines a user defined parameter.</param>
        protected virtual void AdapterIndexNamesUpdate(Object notUsed)
        {
            // The writer lock is held across the fetch, comparison and replacement so readers
            // never see a partly rebuilt list.
            AdapterIndexNamesLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Gets list of system network adapters.
                GetAdapterIndexNameList(UpdatedList);

                // Checks updated list.
                Boolean update = false;
                // A count change alone is enough to republish; equal counts fall through to a
                // pairwise check.
                if (UpdatedList.Count != AdapterIndexNames.Count)
                {
                    update = true;
                }
                else
                {
                    Boolean found;
                    foreach (Win32IpAdapterIndexMap updatedPair in UpdatedList)
                    {
                        found = false;
                        foreach (Win32IpAdapterIndexMap oldPair in AdapterIndexNames)
                        {
                            // Both index and name must match; an adapter that keeps its name but
                            // gets a new index still counts as a change.
                            if (oldPair.Index == updatedPair.Index && oldPair.Name.Equals(updatedPair.Name))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            update = true;
                            break;
                        }
                    }
                }

                if (update)
                {
                    // Sets list of system network adapters.
                    AdapterIndexNames.Clear();
                    // Entries are copied into the published list, so the next refill of
                    // UpdatedList leaves the published list unchanged.
                    AdapterIndexNames.AddRange(UpdatedList);

                    // Changed event.
                    TimestampEventArgs eventArgs = new TimestampEventArgs(DateTime.Now);
                    // Raised asynchronously so subscribers do not run while the writer lock is
                    // still held.
                    DelegateHandler.AsyncInvoke(adapterInfoListChanged, this, eventArgs);

                    // Logs a message.
                    LogMessage(TraceLevel.Info, "NAA: adapter index names are updated");
                }
            }
            catch (Exception ex)
            {
                // Logs the exception.
                LogException(ex);
            }
            finally
            {
                // Released in finally so a failed fetch cannot leave readers blocked for good.
                AdapterIndexNamesLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Returns list of system network adapters mapping indexes to names.
        /// Intended to be called by Adapter Index Names Updater.
        /// </summary>
        /// <param name="adapterIndexNameList">Receives list of system network adapters.</param>
        protected virtual void GetAdapterIndexNameList(IList<Win32IpAdapterIndexMap> adapterIndexNameList)
        {
            // Clears buffer.
            adapterIndexNameList.Clear();

            // A local buffer receives the raw result so entries with no name can be filtered out
            // before anything is published.
            List<Win32IpAdapterIndexMap> indexNameList = new List<Win32IpAdapterIndexMap>();
            IpHelperApi.CliGetInterfaceInfo(indexNameList);

            foreach (Win32IpAdapterIndexMap item in indexNameList)
            {
                if (item != null && item.Name != null)
                {
                    Win32IpAdapterIndexMap newItem = new Win32IpAdapterIndexMap();
                    newItem.Index = item.Index;
                    // Names are upper-cased once here so comparisons and GUID lookups elsewhere
                    // can be case-sensitive.
                    newItem.Name = item.Name.ToUpper();
                    adapterIndexNameList.Add(newItem);
                }
            }
        }

        #endregion

        #region Protected properties on Adapter Index Names

        /// <summary>
        /// Gets the updater of AdapterIndexNames.
        /// </summary>
        protected SynchronizedUpdater AdapterIndexNamesUpdater { get; private set; }

        /// <summary>
        /// Gets the lock of AdapterIndexNames.
        /// </summary>
        protected ReaderWriterLock AdapterIndexNamesLock { get; private set; }

        /// <summary>
        /// Gets system network adapter index names.
        /// </summary>
        protected List<Win32IpAdapterIndexMap> AdapterIndexNames { get; private set; }

        /// <summary>
        /// Gets updated list.
        /// </summary>
        protected List<Win32IpAdapterIndexMap> UpdatedList { get; private set; }

        #endregion

        #region Protected properties on Link objects

        /// <summary>
        /// Gets and sets the IP Helper API.
        /// </summary>
        protected IWin32IphlpapiDll IpHelperApi { get; set; }

        #endregion

        #region INetworkAdapterAwareness Members

        /// <summary>
        /// Gets an event raised when the network adapter list changes.
        /// </summary>
        public event EventHandler<TimestampEventArgs> Changed
        {
            // Forwards to the private event so only this class can raise it.
            add
            {
                this.adapterInfoListChanged += value;
            }
            remove
            {
                this.adapterInfoListChanged -= value;
            }
        }

        #endregion

        #region ILinkableModule Members

        /// <summary>
        /// Gets a value indicating whether the module has been successfully linked or not.
        /// </summary>
        public Boolean Linked
        {
            get
            {
                // Read under the same lock LinkToObjects uses, so a caller sees either the
                // unlinked or the fully linked state.
                lock (linkedLock)
                {
                    return linked;
                }
            }
            protected set
            {
                // Unlike the getter, this setter takes no lock; callers must hold linkedLock
                // themselves if that matters.
                linked = value;
            }
        }

        /// <summary>
        /// Checks whether the module has been successfully linked or not.
        /// </summary>
        protected virtual void CheckLinked()
        {
            if (Linked)
            {
                return;
            }

            throw new InvalidOperationException("not linked yet");
        }

        #endregion

        #region Private member

        /// <summary>
        /// Defines a lock object to synchronize linking variables.
        /// </summary>
        private readonly Object linkedLock;

        /// <summary>
        /// Defines a field to reflect whether the 'NetworkAdapterAwareness' is linked to objects or not.
        /// </summary>
        private Boolean linked;

        /// <summary>
        /// Defines the event raised when the adapter information list changes.
        /// </summary>
        private event EventHandler<TimestampEventArgs> adapterInfoListChanged;

        /// <summary>
        /// Defines a lock object to synchronize singleton.
        /// </summary>
        private static readonly Object singletonLock = new Object();

        /// <summary>
        /// Defines a singleton object of the 'NetworkAdapterAwareness' class.
        /// </summary>
        private static NetworkAdapterAwareness singleton = null;

        #endregion

        #region Private methods

        #region Logging Methods

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="level">The level of the message to write.</param>
        /// <param name="message">The message to log.</param>
        private void LogMessage(TraceLevel level, String message)
        {
            DeviceManagementLogger.LogMessage(level, message);
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="level">The level of the message to write.</param>
        /// <param name="format">A composite format string.</param>
        /// <param name="args">An object array that contains zero or  more objects to format.</param>
        private void LogMessage(TraceLevel level, String format, params Object[] args)
        {
            DeviceManagementLogger.LogMessage(level, format, args);
        }

        /// <summary>
        /// Writes the exception to log.
        /// </summary>
        /// <param name="ex">Defines the occurred exception.</param>
        private void LogException(Exception ex)
        {
            DeviceManagementLogger.LogException(ex);
        }

        #endregion

        #endregion
    }
}
