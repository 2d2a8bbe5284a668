/*
 * Tracks the wired network adapters and at most one LAN connection. LinkToObjects must succeed
 * exactly once before the other members do useful work: it supplies the delegate handler, the LAN
 * settings and the device access. HandleChanges rebuilds the interface and connection lists from
 * the adapters currently reported, reusing existing objects and invalidating those that went away.
 * It raises Changed asynchronously when a connection appears or disappears, then refreshes the
 * shared current-info snapshot. Readers copy or return data under the same lanManagerLock, while
 * the linked flag has its own linkedLock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;
using ILanConnection = Galrotro.Core.Interfaces.ILanConnection;
using ILanInterface = Galrotro.Core.Interfaces.ILanInterface;
using ILanManager = Galrotro.Core.Interfaces.ILanManager;
using LanManagerChange = Galrotro.Core.Interfaces.LanManagerChange;

namespace Galrotro.Core.Internals.LanManager
{
    internal class LanManager : ILanManager, IL2LanManager
    {
        private readonly Logger logger;
        private readonly object lanManagerLock;
        private readonly LanCurrentInfo lanCurrentInfo;
        private readonly List<LanConnection> lanConnections;
        private readonly List<LanInterface> lanInterfaces;
        private LanInterface currentLanInterface;
        private readonly List<IL1NetworkAdapter> lanAdapters;
        /// <summary>
        /// Internal so that LanConnection can raise its own Changed event through the same handler.
        /// </summary>
        internal IL0DelegateHandler delegateHandler;
        private IL0OpcoSettingsForLan opcoSettingsForLan;
        private IL1LanDeviceAccess lanDeviceAccess;
        #region private
        /// <summary>
        /// was any of the objects (h/o/l0/l? wireless_manager) already linked to this one?
        /// </summary>
        private readonly object linkedLock;
        private bool linked;
        internal bool Linked
        {
            get
            {
                bool result;
                lock (linkedLock)
                {
                    result = linked;
                }
                return result;
            }
        }
        #endregion  //private
        #region internal
        /// <summary>
        /// One-shot setup. It throws InvalidOperationException if linking already happened or any
        /// dependency is already set, and it rejects null arguments or a null Lan section. Only
        /// opcoSettings.Lan is kept, because IsAllowed and DisplayName read it.
        /// </summary>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler, IL0OpcoSettings opcoSettings, IL1LanDeviceAccess lanDeviceAccess)
        {
            lock (linkedLock)
            {
                if (linked || this.delegateHandler != null || opcoSettingsForLan != null || this.lanDeviceAccess != null)
                {
                    throw new InvalidOperationException("already linked");
                }
                if (delegateHandler == null)
                {
                    throw new ArgumentNullException("delegateHandler");
                }
                if (opcoSettings == null)
                {
                    throw new ArgumentNullException("opcoSettings");
                }
                if (opcoSettings.Lan == null)
                {
                    throw new ArgumentException("opcoSettings.Lan is null");
                }
                if (lanDeviceAccess == null)
                {
                    throw new ArgumentNullException("lanDeviceAccess");
                }

                this.delegateHandler = delegateHandler;
                opcoSettingsForLan = opcoSettings.Lan;
                this.lanDeviceAccess = lanDeviceAccess;

                linked = true;

                LogMessage(TraceLevel.Info, "module linked");
            }
        }

        internal event Action<LanManagerChange> Changed;

        internal void HandleChanges(L1LanDeviceAccessChange externalChange)
        {
            LogMessage(TraceLevel.Info, "{0}: externalChange={1}", "LanManager.HandleChanges", externalChange.ToString());
            // Before linking, changes are logged as an error and dropped, because lanDeviceAccess
            // and delegateHandler are still null.
            if (!CheckLinked("HandleChanges")) { return; }
            EnterLock();
            try
            {
                lanDeviceAccess.GetAdapters(lanAdapters);
                LanManagerChange change = 0;
                // The first oldInterfaceCount entries are the previous interfaces. A matched
                // interface is removed from that front region and appended, so after the loop the
                // front holds only interfaces that vanished. Example: old [A,B,C] with adapters
                // [B,D] becomes [A,C,B], then [A,C,B,D] with count 2. The cleanup then invalidates
                // A and C, leaving [B,D].
                int oldInterfaceCount = lanInterfaces.Count;
                int oldConnectionCount = lanConnections.Count;
                // Until an adapter that is Up is found, each interface in turn becomes current.
                // The result is the first Up adapter, or the last adapter when none is Up.
                // Example: [X down, Y up, Z up] gives Y, and [X down, Y down] gives Y.
                currentLanInterface = null;
                bool isFirstConnectedFound = false;
                foreach (IL1NetworkAdapter adapter in lanAdapters)
                {
                    string description = adapter.Description;
                    Guid uniqueId = adapter.UniqueId;
                    LanInterface lInterface = null;
                    for (int index = 0; index < oldInterfaceCount; ++index)
                    {
                        LanInterface existingInterface = lanInterfaces[index];
                        if (description == existingInterface.Name && uniqueId.Equals(existingInterface.UniqueId))
                        {
                            lInterface = existingInterface;
                            lanInterfaces.RemoveAt(index);
                            --oldInterfaceCount;
                            break;
                        }
                    }
                    if (lInterface == null)
                    {
                        lInterface = new LanInterface(description, uniqueId, adapter.Index);
                        if (lInterface == null)
                        {
                            continue;
                        }
                    }
                    lanInterfaces.Add(lInterface);
                    if (!isFirstConnectedFound)
                    {
                        currentLanInterface = lInterface;
                        // Only the first Up adapter gets a connection. The inner loop takes just
                        // the old connection at index 0 and reuses it, so at most one connection
                        // exists. A new connection is created, and LanConnectionArrival flagged,
                        // only when no old one is left. A reused connection raises no flag.
                        isFirstConnectedFound = (adapter.Status == Win32IfOperStatus.Up);
                        if (isFirstConnectedFound)
                        {
                            LanConnection lConnection = null;
                            for (int index = 0; index < oldConnectionCount; ++index)
                            {
                                lConnection = lanConnections[index];
                                // old connection will be removed anyway and we add it only if it does not exist !
                                lanConnections.RemoveAt(index);
                                --oldConnectionCount;
                                break;
                            }
                            if (lConnection == null)
                            {
                                lConnection = new LanConnection(this);
                                if (lConnection == null)
                                {
                                    continue;
                                }
                                change |= LanManagerChange.LanConnectionArrival;

                                LogMessage(TraceLevel.Info, "{0}: connection is added", "LanManager.HandleChanges");
                            }
                            lConnection.Speed = adapter.Speed;
                            lanConnections.Add(lConnection);
                        }
                    }
                }

                // remove all the old adapters that left
                while (oldInterfaceCount > 0)
                {
                    // Vanished interfaces are invalidated before removal, so code still holding
                    // them sees IsValidObject false.
                    lanInterfaces[0].InvalidateObject();
                    lanInterfaces.RemoveAt(0);
                    oldInterfaceCount--;
                }

                // remove all old connections
                for (; oldConnectionCount > 0; --oldConnectionCount)
                {
                    // An old connection is left only when no adapter was Up this pass. Example:
                    // previously connected and now every adapter down, so one connection is
                    // invalidated and LanConnectionRemoval is flagged.
                    LogMessage(TraceLevel.Info, "{0}: connection is removed", "LanManager.HandleChanges");
                    lanConnections[0].InvalidateObject();
                    lanConnections.RemoveAt(0);
                    change |= LanManagerChange.LanConnectionRemoval;
                }

                // Changed fires only for connection arrival or removal. Interfaces that come or go
                // without affecting the connection raise no event. The event is queued through
                // delegateHandler, not called inline.
                if (change != 0)
                {
                    // inform about the change
                    this.delegateHandler.AsyncInvoke(Changed, change);
                    LogMessage(TraceLevel.Info, "{0}: module changed ({1})", "LanManager.HandleChanges", change.ToString());
                }

                // update lanCurrentInfo
                bool connected = false;
                long speed = 0;
                // The snapshot reflects the single connection, if any: connected with its Speed,
                // otherwise disconnected with speed 0.
                if (lanConnections.Count > 0)
                {
                    connected = true;
                    speed = lanConnections[0].Speed;
                }
                lanCurrentInfo.Connected = connected;
                lanCurrentInfo.Speed = speed;

            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so callers of HandleChanges never see
                // them. The finally block still releases the lock.
                LogException(ex);
            }
            finally
            {
                ExitLock();
            }
        }
        #endregion

        #region public
        /// <summary>
        /// Get a list of connections
        /// </summary>
        /// <param name="connections">list of ILanConnection</param>
        public void GetConnections(IList<ILanConnection> connections)
        {
            if (!CheckLinked("GetConnections")) { return; }
            if (connections == null)
            {
                throw new ArgumentNullException("connections");
            }
            connections.Clear();
            EnterLock();
            try
            {
                foreach (LanConnection lanConnection in lanConnections)
                {
                    connections.Add(lanConnection);
                }
            }
            finally
            {
                ExitLock();
            }
        }

        public bool IsAllowed
        {
            get
            {
                // Read from the Lan section saved by LinkToObjects.
                return opcoSettingsForLan.IsAllowed;
            }
        }

        public string DisplayName
        {
            get { return opcoSettingsForLan.DisplayName; }
        }

        /// <summary>
        /// get LAN custom info
        /// </summary>
        /// <returns>LAN custom info</returns>
        public IL2LanCurrentInfo GetCurrentInfo()
        {
            // The result of CheckLinked is ignored, so the snapshot is returned even when
            // unlinked. It is the shared live instance, which later HandleChanges passes keep
            // updating.
            CheckLinked("GetCurrentInfo");
            EnterLock();
            try
            {
                return lanCurrentInfo;
            }
            finally
            {
                ExitLock();
            }
        }

        public ILanInterface GetCurrentInterface()
        {
            // May return null when no adapter was reported in the last HandleChanges pass or
            // before any pass ran.
            CheckLinked("GetCurrentInterface");

            EnterLock();
            try
            {
                return currentLanInterface;
            }
            finally
            {
                ExitLock();
            }
        }


        #endregion
        #region protected
        /// <summary>
        /// Virtual, so a subclass can change the linked test. The base version logs at Error level
        /// and reports false until LinkToObjects has finished.
        /// </summary>
        protected virtual bool CheckLinked(string functionName)
        {
            if (!Linked)
            {
                LogMessage(TraceLevel.Error, "{0}: not linked yet", functionName);
                return false;
            }
            return true;
        }
        #endregion
        #region private
        
        private void LogMessage(TraceLevel level, string lyric)
        {
          logger.Log(level, lyric);
        }

        private void LogMessage(TraceLevel level, string lyric, params object[] args)
        {
            logger.Log(level, lyric, args);
        }

        private void LogException(Exception ex)
        {
            logger.Log(TraceLevel.Error, ex);
        }

        /// <summary>
        /// Every EnterLock in this class is paired with ExitLock in a finally block, so the Monitor
        /// is released even when the body throws.
        /// </summary>
        private void EnterLock()
        {
            System.Threading.Monitor.Enter(lanManagerLock);
        }

        private void ExitLock()
        {
            System.Threading.Monitor.Exit(lanManagerLock);
        }
        #endregion
        #region internal
        /// <summary>
        /// Starts with empty lists and unlinked. The delegate handler, settings and device access
        /// stay null until LinkToObjects.
        /// </summary>
        internal LanManager()
        {
            // basic
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.OS, "LAN");
            lanManagerLock = new object();
            lanCurrentInfo = new LanCurrentInfo();
            lanConnections = new List<LanConnection>();
            lanInterfaces = new List<LanInterface>();
            currentLanInterface = null;
            lanAdapters = new List<IL1NetworkAdapter>();
            // linking
            delegateHandler = null;
            opcoSettingsForLan = null;
            lanDeviceAccess = null;
            linkedLock = new object();
            linked = false;
            LogMessage(TraceLevel.Info, "module created");
        }

        #endregion internal
    }
}
