/*
 * A process-wide singleton keeps three lists of LAN interfaces, connection profiles and live
 * connections in step with the network adapters that device access reports. GetObject creates or
 * returns the instance. LinkToObjects must then succeed once to supply the delegate handler,
 * device access and business logic; until it does, every public operation logs an error and
 * returns early. HandleChanges rebuilds the lists under the writer lock, asking the business logic
 * to create or update objects and invalidating ones no adapter still backs. It then raises Changed
 * asynchronously with flags saying what changed. GetConnections and GetConnection read the
 * connection list under the reader lock.
 */
namespace Galrotro.Core.Internals.LanManager
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.DeviceAccess.Contracts;

    internal class LanManager : ILanManager, IL2LanManager
    {
        /// <summary>
        /// Guards the three object lists and the adapter buffer: HandleChanges takes it for
        /// writing, the getters take it for reading.
        /// </summary>
        protected readonly ReaderWriterLock lanManagerLock;
        protected readonly List<ILanConnection> lanConnections;
        protected readonly List<ILanConnectionProfile> lanConnectionProfiles;
        protected readonly List<ILanInterface> lanInterfaces;
        /// <summary>
        /// Reusable buffer that device access refills on each HandleChanges call; it is read only
        /// while the writer lock is held.
        /// </summary>
        protected readonly List<IL1NetworkAdapter> lanAdapters;
        protected IL0DelegateHandler delegateHandler;
        protected IL1LanDeviceAccess lanDeviceAccess;
        protected ILanBusinessLogic lanBusinessLogic;
        private Action<LanManagerChange> lanManagerChangedHandlers;
        /// <summary>
        /// Guards linked and the reads of the linked collaborators in LinkToObjects; it is separate
        /// from lanManagerLock.
        /// </summary>
        private readonly object linkedLock;
        private bool linked;
        private static readonly object singletonLock = new object();
        private static LanManager singleton = null;

        /// <summary>
        /// Synchronized accessors lock on this instance, so concurrent subscribe and unsubscribe
        /// calls cannot lose a handler while the combined delegate is replaced.
        /// </summary>
        private event Action<LanManagerChange> lanManagerChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.lanManagerChangedHandlers = (Action<LanManagerChange>)Delegate.Combine(this.lanManagerChangedHandlers, value);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.lanManagerChangedHandlers = (Action<LanManagerChange>)Delegate.Remove(this.lanManagerChangedHandlers, value);
            }
        }

        internal bool Linked
        {
            get
            {
                bool value;

                lock (this.linkedLock)
                {
                    value = this.linked;
                }

                return value;
            }
        }

        /// <summary>
        /// The lock makes concurrent first calls share a single instance; the protected constructor
        /// is otherwise reached only by this method.
        /// </summary>
        internal static LanManager GetObject()
        {
            LanManager instance;

            lock (singletonLock)
            {
                if (singleton == null)
                {
                    singleton = new LanManager();
                }

                instance = singleton;
            }

            return instance;
        }

        /// <summary>
        /// Can succeed only once: it throws if it was already linked or if any collaborator field
        /// is already set. The already-linked check runs before the argument checks, so a second
        /// call throws InvalidOperationException even when given nulls.
        /// </summary>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler,
                                    IL1LanDeviceAccess lanDeviceAccess,
                                    ILanBusinessLogic businessLogic)
        {
            lock (this.linkedLock)
            {
                if (this.linked || this.delegateHandler != null || this.lanDeviceAccess != null || this.lanBusinessLogic != null)
                {
                    throw new InvalidOperationException("already linked");
                }

                if (delegateHandler == null)
                {
                    throw new ArgumentNullException("delegateHandler");
                }

                if (lanDeviceAccess == null)
                {
                    throw new ArgumentNullException("lanDeviceAccess");
                }

                if (businessLogic == null)
                {
                    throw new ArgumentNullException("businessLogic");
                }

                this.delegateHandler = delegateHandler;
                this.lanDeviceAccess = lanDeviceAccess;
                this.lanBusinessLogic = businessLogic;
                this.linked = true;

                this.LogMessage(TraceLevel.Info, "module linked");
            }
        }

        /// <summary>
        /// Public face of the private lanManagerChanged event; subscribers receive the combined
        /// LanManagerChange flags from each HandleChanges call that found a difference.
        /// </summary>
        internal event Action<LanManagerChange> Changed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.lanManagerChanged += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.lanManagerChanged -= value;
            }
        }

        /// <summary>
        /// The argument is not read; every call re-queries all adapters and rebuilds state from
        /// scratch.
        /// </summary>
        internal void HandleChanges(L1LanDeviceAccessChange externalChange)
        {
            this.LogMessage(TraceLevel.Info, "LanManager.HandleChanges");

            if (!CheckLinked("HandleChanges"))
            {
                return;
            }

            this.lanManagerLock.AcquireWriterLock(Timeout.Infinite);

            try
            {
                try
                {
                    // Refills the shared buffer in place, which is why this call sits inside the
                    // writer lock.
                    this.lanDeviceAccess.GetAdapters(this.lanAdapters);

                    LanManagerChange change = LanManagerChange.Nothing;

                    // Each count marks the front part of its list that still holds old, unmatched
                    // entries. Matched or newly created entries are appended behind it, so after
                    // the loop the first count entries are exactly the stale ones.
                    int ifCount = this.lanInterfaces.Count;
                    int cpCount = this.lanConnectionProfiles.Count;
                    int cnCount = this.lanConnections.Count;

                    foreach (IL1NetworkAdapter adapter in this.lanAdapters)
                    {
                        string ifName = adapter.Description;
                        Guid ifUid = adapter.UniqueId;

                        #region LanInterface

                        ILanInterface curr_if = null;

                        for (int i_if = 0; i_if < ifCount; ++i_if)
                        {
                            ILanInterface other_if = this.lanInterfaces[i_if];

                            // An interface matches only when both the adapter description and its
                            // unique id are equal. Two adapters with the same pair do not share
                            // one: the first match moves past ifCount, so the second finds nothing
                            // and asks for a new interface.
                            if (!ifName.Equals(other_if.Name) || !ifUid.Equals(other_if.UniqueId))
                            {
                                continue;
                            }

                            curr_if = other_if;

                            // Example: old interfaces [A,B,C] with ifCount 3 and an adapter for B.
                            // B is removed, leaving [A,C] with ifCount 2, then appended to give
                            // [A,C,B]. If nothing else matches, A and C are later invalidated.
                            this.lanInterfaces.RemoveAt(i_if);
                            --ifCount;

                            break;
                        }

                        if (curr_if == null)
                        {
                            curr_if = this.lanBusinessLogic.CreateLanInterface(ifName, ifUid);

                            if (curr_if == null)
                            {
                                // When the business logic declines to create an interface, the
                                // adapter is skipped entirely, so no profile or connection is kept
                                // for it this round.
                                continue;
                            }

                            change |= LanManagerChange.InterfaceAdded;
                            this.LogMessage(TraceLevel.Info, "interface (name={0}) is added", ifName);
                        }

                        this.lanInterfaces.Add(curr_if);

                        #endregion

                        string cpName = adapter.ConnectionName;

                        #region LanConnectionProfile

                        ILanConnectionProfile curr_cp = null;

                        for (int i_cp = 0; i_cp < cpCount; ++i_cp)
                        {
                            ILanConnectionProfile other_cp = this.lanConnectionProfiles[i_cp];

                            // A profile matches by connection name and by the interface instance
                            // kept or created for this adapter. When that interface is new, every
                            // old profile fails this test and a fresh one is created.
                            if (!cpName.Equals(other_cp.Name) || !curr_if.Equals(other_cp.Interface))
                            {
                                continue;
                            }

                            curr_cp = other_cp;

                            this.lanConnectionProfiles.RemoveAt(i_cp);
                            --cpCount;

                            break;
                        }

                        if (curr_cp == null)
                        {
                            curr_cp = this.lanBusinessLogic.CreateLanConnectionProfile(cpName, curr_if);

                            if (curr_cp == null)
                            {
                                continue;
                            }

                            change |= LanManagerChange.ProfileAdded;
                            this.LogMessage(TraceLevel.Info, "connection profile (name={0}) is added", cpName);
                        }

                        this.lanConnectionProfiles.Add(curr_cp);

                        #endregion

                        // Only adapters that are up keep a connection. Skipping here leaves any
                        // old connection for a down adapter in the stale region, so it is
                        // invalidated below.
                        if (adapter.Status != Win32IfOperStatus.IfOperStatusUp)
                        {
                            continue;
                        }

                        #region LanConnection

                        ILanConnection curr_cn = null;

                        for (int i_cn = 0; i_cn < cnCount; ++i_cn)
                        {
                            ILanConnection other_cn = this.lanConnections[i_cn];

                            if (!cpName.Equals(other_cn.Name) || !curr_cp.Equals(other_cn.Profile))
                            {
                                continue;
                            }

                            curr_cn = other_cn;

                            this.lanConnections.RemoveAt(i_cn);
                            --cnCount;

                            break;
                        }

                        // Converted to uint, the type the connection stores, so it can be compared
                        // with curr_cn.Speed.
                        uint speed = (uint)adapter.Speed;

                        if (curr_cn == null)
                        {
                            curr_cn = this.lanBusinessLogic.CreateLanConnection(cpName, curr_cp, speed);

                            if (curr_cn == null)
                            {
                                continue;
                            }

                            change |= LanManagerChange.ConnectionAdded;
                            this.LogMessage(TraceLevel.Info, "connection (name={0}) is added", cpName);
                        }

                        // Runs for both kept and new connections; if a new connection already
                        // reports this speed, no update flag is added.
                        uint old_cp_speed = curr_cn.Speed;

                        if (old_cp_speed != speed)
                        {
                            this.lanBusinessLogic.SetLanConnectionSpeed(curr_cn, speed);

                            change |= LanManagerChange.ConnectionUpdated;
                            this.LogMessage(TraceLevel.Info,
                                            "connection (name={0}) speed is changed ({1} -> {2})",
                                            cpName,
                                            old_cp_speed,
                                            speed);
                        }

                        this.lanConnections.Add(curr_cn);

                        #endregion
                    }

                    // Whatever is left at the front of each list was not matched by any adapter.
                    // Each entry is logged, invalidated and dropped from index 0 until the count
                    // reaches zero.
                    while (ifCount > 0)
                    {
                        this.LogMessage(TraceLevel.Info, "interface (name={0}) is removed", this.lanInterfaces[0].Name);

                        this.lanInterfaces[0].InvalidateObject();
                        this.lanInterfaces.RemoveAt(0);

                        change |= LanManagerChange.InterfaceRemoved;

                        --ifCount;
                    }

                    while (cpCount > 0)
                    {
                        this.LogMessage(TraceLevel.Info, "connection profile (name={0}) is removed", this.lanConnectionProfiles[0].Name);

                        this.lanConnectionProfiles[0].InvalidateObject();
                        this.lanConnectionProfiles.RemoveAt(0);

                        change |= LanManagerChange.ProfileRemoved;

                        --cpCount;
                    }

                    while (cnCount > 0)
                    {
                        this.LogMessage(TraceLevel.Info, "connection (name={0}) is removed", this.lanConnections[0].Name);

                        this.lanConnections[0].InvalidateObject();
                        this.lanConnections.RemoveAt(0);

                        change |= LanManagerChange.ConnectionRemoved;

                        --cnCount;
                    }

                    // Handlers are invoked through the delegate handler rather than called
                    // directly, and only when at least one flag is set. The writer lock is still
                    // held when the call is queued.
                    if (change != LanManagerChange.Nothing)
                    {
                        this.delegateHandler.AsyncInvoke(this.lanManagerChangedHandlers, change);

                        this.LogMessage(TraceLevel.Info, "module updated: {0}", change);
                    }

                }
                catch (Exception ex)
                {
                    this.LogException(ex);
                }
            }
            finally
            {
                // Released in finally so an exception cannot leave readers blocked forever.
                this.lanManagerLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// The linked check comes before the null check, so before linking a null list is ignored
        /// rather than rejected.
        /// </summary>
        public void GetConnections(IList<IConnection> connections)
        {
            if (!CheckLinked("GetConnections"))
            {
                return;
            }

            if (connections == null)
            {
                throw new ArgumentNullException("connections");
            }

            this.lanManagerLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                // The caller's list is cleared and refilled with the managed connection objects
                // themselves, not copies.
                connections.Clear();

                foreach (ILanConnection cn in this.lanConnections)
                {
                    connections.Add(cn);
                }
            }
            finally
            {
                this.lanManagerLock.ReleaseReaderLock();
            }
        }

        public IL2LanConnection GetConnection()
        {
            if (!CheckLinked("GetConnection"))
            {
                return null;
            }

            this.lanManagerLock.AcquireReaderLock(Timeout.Infinite);

            try
            {
                // After a successful HandleChanges the list follows adapter enumeration order, so
                // index 0 is the connection of the first reported adapter that was up.
                if (lanConnections.Count < 1)
                {
                    return null;
                }

                // we return the first connection
                ILanConnection cn = lanConnections[0];

                // Copies only name and speed into a new LanConnection, with the uint speed widened
                // to long. Later changes to the managed connection do not affect the returned
                // object.
                LanConnection e = new LanConnection(cn.Name, cn.Speed);
                
                return e;
            }
            finally
            {
                this.lanManagerLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Virtual, so a derived class can change how the linked state gates the public operations.
        /// </summary>
        protected virtual bool CheckLinked(string functionName)
        {
            if (!this.Linked)
            {
                this.LogMessage(TraceLevel.Error, "{0}: not linked yet", functionName);

                return false;
            }

            return true;
        }

        #region CommonFunctionForLogging
        void LogMessage(TraceLevel level, string message)
        {
            CoreLogger.LogMessage(level, message);
        }

        void LogMessage(TraceLevel level, string format, params object[] args)
        {
            CoreLogger.LogMessage(level, format, args);
        }

        void LogException(Exception ex)
        {
            CoreLogger.LogException(ex);
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected LanManager()
        {
            this.lanManagerLock = new ReaderWriterLock();

            this.lanConnections = new List<ILanConnection>();
            this.lanConnectionProfiles = new List<ILanConnectionProfile>();
            this.lanInterfaces = new List<ILanInterface>();

            this.lanAdapters = new List<IL1NetworkAdapter>();

            this.delegateHandler = null;
            this.lanDeviceAccess = null;
            this.lanBusinessLogic = null;

            this.linkedLock = new object();
            this.linked = false;

            this.LogMessage(TraceLevel.Info, "module created");
        }
    }
}
