/*
 * Keeps a set of LAN interfaces, connection profiles and live connections matched to the network
 * adapters that a device access object reports, and lets callers look them up. GetObject gives a
 * single shared instance. LinkToObjects must give it its device access and business logic before
 * any other call, or CheckLinked throws. HandleChanges rebuilds the three lists under a writer
 * lock. It creates missing objects through the business logic, invalidates stale ones and then
 * raises Changed with the combined change flags. The lookup and copy methods read the same lists
 * under a reader lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading;
using System.Xml;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.LanWlanManager
{
    internal class LanManager : ILanManager
    {
        /// <summary>
        /// Guards the three object lists and lanAdapters. HandleChanges takes the writer side and
        /// every lookup and copy method takes the reader side; both wait without timeout (-1).
        /// </summary>
        protected readonly ReaderWriterLock lanManagerLock;

        /// <summary>
        /// During HandleChanges the entries not yet matched from the previous pass sit at the front
        /// of each list, and matched or newly created entries are appended at the end.
        /// </summary>
        protected readonly List<ILanConnection> lanConnections;
        protected readonly List<ILanConnectionProfile> lanConnectionProfiles;
        protected readonly List<ILanInterface> lanInterfaces;

        /// <summary>
        /// Scratch list passed to the device access on each HandleChanges call and only read while
        /// the writer lock is held.
        /// </summary>
        protected readonly List<INetworkAdapter> lanAdapters;

        /// <summary>
        /// Both stay null until LinkToObjects sets them.
        /// </summary>
        protected ILanDeviceAccess lanDeviceAccess;
        protected ILanBusinessLogic lanBusinessLogic;

        /// <summary>
        /// Raised from HandleChanges only when at least one change flag is set; subscribers attach
        /// through the public Changed event.
        /// </summary>
        private event EventHandler<LanManagerEventArgs> lanManagerChanged;

        /// <summary>
        /// Guards linked together with the two references assigned in LinkToObjects.
        /// </summary>
        private readonly object linkedLock;
        private bool linked;

        private static readonly object singletonLock;

        private static LanManager singleton;

        public bool Linked {
            get
            {
                lock (linkedLock) { return linked; }
            }
        }

        static LanManager()
        {
            singletonLock = new object();

            singleton = null;
        }

        /// <summary>
        /// Creates the instance lazily on the first call; the lock makes concurrent first calls
        /// receive the same object.
        /// </summary>
        public static LanManager GetObject()
        {
            lock (singletonLock)
            {
                if (singleton == null) singleton = new LanManager();

                return singleton;
            }
        }

        /// <summary>
        /// Protected, so instances come from GetObject or a derived class; the object starts
        /// unlinked with empty lists.
        /// </summary>
        protected LanManager()
        {
            lanManagerLock = new ReaderWriterLock();

            lanConnections = new List<ILanConnection>();
            lanConnectionProfiles = new List<ILanConnectionProfile>();
            lanInterfaces = new List<ILanInterface>();

            lanAdapters = new List<INetworkAdapter>();

            lanDeviceAccess = null;
            lanBusinessLogic = null;

            linkedLock = new object();
            linked = false;

            this.LogMessage(TraceLevel.Info, "LM: created");
        }

        /// <summary>
        /// Can succeed only once, because a second call throws even with valid arguments. Null
        /// arguments throw before anything is stored, which leaves the object unlinked.
        /// </summary>
        public void LinkToObjects(ILanDeviceAccess lanDeviceAccess, ILanBusinessLogic businessLogic)
        {
            lock (linkedLock)
            {
                if (linked) throw new InvalidOperationException("already linked");

                if (lanDeviceAccess == null) throw new ArgumentNullException("lanDeviceAccess");
                if (businessLogic == null) throw new ArgumentNullException("businessLogic");

                this.lanDeviceAccess = lanDeviceAccess;
                this.lanBusinessLogic = businessLogic;

                linked = true;
            }

            this.LogMessage(TraceLevel.Info, "LM: linked");
        }

        public event EventHandler<LanManagerEventArgs> Changed
        {
            add { lanManagerChanged += value; }

            remove { lanManagerChanged -= value; }
        }

        public void HandleChanges(object sender, LanDeviceAccessEventArgs args)
        {
            this.CheckLinked();

            ILanDeviceAccess lanDeviceAccess = sender as ILanDeviceAccess;
            if (lanDeviceAccess == null)
            {
                this.LogMessage(TraceLevel.Warning, "LM-HandleChanges: not device access");
                return;
            }

            // Events from any other device access instance are ignored, so only the linked one can
            // change the lists.
            if (!this.lanDeviceAccess.Equals(lanDeviceAccess))
            {
                this.LogMessage(TraceLevel.Warning, "LM-HandleChanges: wrong device access");
                return;
            }

            lanManagerLock.AcquireWriterLock(-1);

            try
            {
                this.lanDeviceAccess.GetAdapters(lanAdapters);

                LanManagerChange change = LanManagerChange.NO_CHANGE;

                // These counts mark how many old entries are still unmatched at the front of each
                // list. The searches below look only within that prefix, so entries appended in
                // this pass are never matched again or removed as stale. Example: interfaces
                // [A,B,C] give count 3. An adapter matching B removes it (count 2) and appends it,
                // giving [A,C,B]. A new adapter D gives [A,C,B,D]. Afterwards A and C are removed
                // as stale, leaving [B,D].
                int lanInterfaceCount = lanInterfaces.Count;
                int lanConnectionProfileCount = lanConnectionProfiles.Count;
                int lanConnectionCount = lanConnections.Count;

                foreach (INetworkAdapter lanAdapter in lanAdapters)
                {
                    string interfaceName = lanAdapter.Description;
                    Guid interfaceFriendlyName = lanAdapter.UniqueId;

                    ILanInterface lanInterface = null;

                    for (int index = 0; index < lanInterfaceCount; index++)
                    {
                        ILanInterface currentLanInterface = lanInterfaces[index];

                        // An interface matches only when both the adapter description and its
                        // unique id equal the stored ones.
                        if (!interfaceName.Equals(currentLanInterface.Name) ||
                            !interfaceFriendlyName.Equals(currentLanInterface.UniqueId)) continue;

                        lanInterface = currentLanInterface;
                        lanInterfaces.RemoveAt(index);
                        lanInterfaceCount--;

                        break;
                    }

                    if (lanInterface == null)
                    {
                        lanInterface = lanBusinessLogic.CreateLanInterface(interfaceName, interfaceFriendlyName);
                        // If the business logic returns null, the adapter is skipped entirely, and
                        // no profile or connection is handled for it in this pass.
                        if (lanInterface == null) continue;

                        change |= LanManagerChange.INTERFACE_ADDED;
                        this.LogMessage(TraceLevel.Info, "LM: LAN interface (name={0}) is added", interfaceName);
                    }

                    lanInterfaces.Add(lanInterface);

                    // proceed with connection profile
                    string connectionProfileName = lanAdapter.ConnectionName;
                    ILanConnectionProfile lanConnectionProfile = null;

                    for (int index = 0; index < lanConnectionProfileCount; index++)
					{
                        ILanConnectionProfile currentConnectionProfile = lanConnectionProfiles[index];

                        // A profile matches by the adapter's connection name and by being bound to
                        // the same interface object found above.
                        if (!connectionProfileName.Equals(currentConnectionProfile.Name) ||
                            !lanInterface.Equals(currentConnectionProfile.Interface)) continue;

                        lanConnectionProfile = currentConnectionProfile;
                        lanConnectionProfiles.RemoveAt(index);
                        lanConnectionProfileCount--;

                        break;
                    }

                    if (lanConnectionProfile == null)
                    {
                        lanConnectionProfile = lanBusinessLogic.CreateLanConnectionProfile(connectionProfileName, lanInterface);
                        if (lanConnectionProfile == null) continue;

                        change |= LanManagerChange.CONNECTION_PROFILE_ADDED;
                        this.LogMessage(TraceLevel.Info, "LM: LAN connection profile (name={0}) is added", connectionProfileName);
                    }

                    lanConnectionProfiles.Add(lanConnectionProfile);

                    // proceed with connection
                    if (lanAdapter.Status == Win32IfOperStatus.IfOperStatusUp)
                    {
						// Only adapters whose status is up keep a connection. A down adapter
						// leaves its old connection unmatched, so that connection is invalidated
						// as stale below.
						ILanConnection lanConnection = null;

                        for (int index = 0; index < lanConnectionCount; index++)
                        {
                            ILanConnection currentConnection = lanConnections[index];

                            if (!connectionProfileName.Equals(currentConnection.Name) ||
                                !lanConnectionProfile.Equals(currentConnection.Profile)) continue;

                            lanConnection = currentConnection;
                            lanConnections.RemoveAt(index);
                            lanConnectionCount--;

                            break;
                        }

                        // The adapter speed is read before creation so the same value is used to
                        // create a connection and to check it below.
                        UInt32 speed = (UInt32)lanAdapter.Speed;

                        if (lanConnection == null)
                        {
                            lanConnection = lanBusinessLogic.CreateLanConnection(connectionProfileName,
                                lanConnectionProfile, speed);

                            if (lanConnection == null) continue;

                            change |= LanManagerChange.CONNECTION_ADDED;
                            this.LogMessage(TraceLevel.Info, "LM: LAN connection (name={0}) is added", connectionProfileName);
                        }

                        // check connection speed
                        UInt32 oldSpeed = lanConnection.Speed;
                        // This also runs for a freshly created connection; if its Speed already
                        // equals the adapter speed, no CONNECTION_SPEED flag is added.
                        if (oldSpeed != speed)
                        {
                            lanBusinessLogic.SetLanConnectionSpeed(lanConnection, speed);

                            change |= LanManagerChange.CONNECTION_SPEED;
                            this.LogMessage(TraceLevel.Info, "LM: LAN connection (name={0}) speed is changed ({1} -> {2})",
                                connectionProfileName, oldSpeed, speed);
                        }

                        lanConnections.Add(lanConnection);
                    }
                }

                // clear old interfaces        
                while (lanInterfaceCount > 0)
                {
                    // Whatever remains in the unmatched prefix was not reported this time. Each
                    // entry is invalidated and dropped from index 0 until the prefix is empty.
                    this.LogMessage(TraceLevel.Info, "LM: LAN interface (name={0}) is removed", lanInterfaces[0].Name);

                    lanInterfaces[0].InvalidateObject();
                    lanInterfaces.RemoveAt(0);

                    change |= LanManagerChange.INTERFACE_REMOVED;

                    lanInterfaceCount--;
                }

                // clear old connection profiles
                for (; lanConnectionProfileCount > 0; lanConnectionProfileCount--)
                {
                    this.LogMessage(TraceLevel.Info, "LM: LAN connection profile (name={0}) is removed", 
                        lanConnectionProfiles[0].Name);

                    lanConnectionProfiles[0].InvalidateObject();
                    lanConnectionProfiles.RemoveAt(0);

                    change |= LanManagerChange.CONNECTION_PROFILE_REMOVED;
                }

                // clear old connections
                for (; lanConnectionCount > 0; lanConnectionCount--)
                {
                    this.LogMessage(TraceLevel.Info, "LM: LAN connection (name={0}) is removed", 
                        lanConnections[0].Name);
                    
                    lanConnections[0].InvalidateObject();
                    lanConnections.RemoveAt(0);

                    change |= LanManagerChange.CONNECTION_REMOVED;
                }

                // notify about interface changes if needed
                if (change != LanManagerChange.NO_CHANGE)
                {
                    // The event is dispatched while the writer lock is still held. It carries the
                    // current local time and all flags gathered in this pass.
                    LanManagerEventArgs lanManagerEventArgs = new LanManagerEventArgs(DateTime.Now, change);

                    DelegateHandler.AsyncInvoke(lanManagerChanged, this, lanManagerEventArgs);

                    this.LogMessage(TraceLevel.Info, "LM: LAN data is updated ({0})", change);
                }
            }
            catch (Exception e)
            {
                // On a thread-pool thread the exception is only logged; on any other thread it is
                // rethrown to the caller. In both cases the finally block releases the writer
                // lock.
                if (Thread.CurrentThread.IsThreadPoolThread) this.LogException(e);
                else throw;
            }
            finally
            {
                lanManagerLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Returns the first connection whose name equals the argument exactly (ordinal,
        /// case-sensitive), or null if none does.
        /// </summary>
        public IConnection GetConnection(string connectionName)
        {
            this.CheckLinked();

            if (connectionName == null) throw new ArgumentNullException("connectionName");

            lanManagerLock.AcquireReaderLock(-1);
            try
            {
                foreach (ILanConnection lanConnection in lanConnections)
                {
                    if (connectionName.Equals(lanConnection.Name)) return lanConnection;
                }

                return null;
            }
            finally
            {
                lanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Clears the caller's list and then fills it with the current connections, giving the
        /// caller a copy of the references taken under the reader lock.
        /// </summary>
        public void GetConnections(IList<IConnection> connections)
        {
            this.CheckLinked();

            if (connections == null) throw new ArgumentNullException("connections");

            lanManagerLock.AcquireReaderLock(-1);

            try
            {
                connections.Clear();

                foreach (ILanConnection lanConnection in lanConnections)
                {
                    connections.Add(lanConnection);
                }
            }
            finally
            {
                lanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Does the same lookup as GetConnection over the profiles and returns null when no name
        /// matches.
        /// </summary>
        public IConnectionProfile GetConnectionProfile(string connectionProfileName)
        {
            this.CheckLinked();

            if (connectionProfileName == null) throw new ArgumentNullException("connectionProfileName");

            lanManagerLock.AcquireReaderLock(-1);

            try
            {
                foreach (ILanConnectionProfile lanConnectionProfile in lanConnectionProfiles)
                {
                    if (connectionProfileName.Equals(lanConnectionProfile.Name)) return lanConnectionProfile;
                }

                return null;
            }
            finally
            {
                lanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Replaces the caller's list contents with the current profiles, copied under the reader
        /// lock.
        /// </summary>
        public void GetConnectionProfiles(IList<IConnectionProfile> connectionProfiles)
        {
            this.CheckLinked();

            if (connectionProfiles == null) throw new ArgumentNullException("connectionProfiles");

            lanManagerLock.AcquireReaderLock(-1);

            try
            {
                connectionProfiles.Clear();

                foreach (ILanConnectionProfile lanConnectionProfile in lanConnectionProfiles)
                {
                    connectionProfiles.Add(lanConnectionProfile);
                }
            }
            finally
            {
                lanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns the first interface with exactly this name and ignores the unique id, so two
        /// adapters with the same description return the one earlier in the list.
        /// </summary>
        public IInterface GetInterface(string interfaceName)
        {
            this.CheckLinked();

            if (interfaceName == null) throw new ArgumentNullException("interfaceName");

            lanManagerLock.AcquireReaderLock(-1);

            try
            {
                foreach (ILanInterface lanInterface in lanInterfaces)
                {
                    if (interfaceName.Equals(lanInterface.Name)) return lanInterface;
                }

                return null;
            }
            finally
            {
                lanManagerLock.ReleaseReaderLock();
            }
        }

        public void GetInterfaces(IList<IInterface> interfaces)
        {
            this.CheckLinked();

            if (interfaces == null) throw new ArgumentNullException("interfaces");

            lanManagerLock.AcquireReaderLock(-1);

            try
            {
                interfaces.Clear();

                foreach (ILanInterface lanInterface in lanInterfaces)
                {
                    interfaces.Add(lanInterface);
                }
            }
            finally
            {
                lanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Called first by HandleChanges and by every lookup and copy method.
        /// </summary>
        private void CheckLinked()
        {
            if (Linked) return;

            throw new InvalidOperationException("not linked yet");
        }

        /// <summary>
        /// Both overloads and LogException forward to the shared module logger.
        /// </summary>
        private void LogMessage(TraceLevel level, string message)
        {
            LanWlanManagerLogger.LogMessage(level, message);
        }

        private void LogMessage(TraceLevel level, string format, params object[] args)
        {
            LanWlanManagerLogger.LogMessage(level, format, args);
        }

        private void LogException(Exception ex)
        {
            LanWlanManagerLogger.LogException(ex);
        }
    }
}
