using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.LanManager
{
    //This class represents the LAN object with all the functions and helper methods.
    internal class LanManager : ILanManager, IL2LanManager
    {
        #region Fields

        private readonly Logger logger;

        // control of access to read or update shared variables
        private readonly object lanManagerLock;

        // private fields to be accessed in public functions.
        // Should only be accessed in public functions (among other rules).
        private readonly LanCurrentInfo lanCurrentInfo;
        private readonly List<LanConnection> lanConnections;
        private readonly List<LanInterface> lanInterfaces;
        private LanInterface currentLanInterface;

        // private fields to be accessed in protected functions.
        // Should only be accessed in protected functions (among other rules).
        private readonly List<IL1NetworkAdapter> lanAdapters;

        internal IL0DelegateHandler delegateHandler;
        private IL0OpcoSettingsForLan opcoSettingsForLan;
        private IL1LanDeviceAccess lanDeviceAccess;

        /// <summary>
        /// A separate lock from lanManagerLock, so Linked can be read without waiting on an adapter
        /// update.
        /// </summary>
        private readonly object linkedLock;
        private bool linked;

        #endregion Fields

        #region LinkToObjects functions

        // is LinkToObjects function already been called?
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

        // called after a new LanManager object is created, to be able to
        // configure this object LOs, and so make the LAN module to work
        internal void LinkToObjects(IL0DelegateHandler delegateHandler, IL0OpcoSettings opcoSettings,
            IL1LanDeviceAccess lanDeviceAccess)
        {
            lock (linkedLock)
            {
                // Linking is allowed once. Every check comes before any assignment, so a rejected
                // call leaves the object unlinked.
                if (linked || (this.delegateHandler != null) || (opcoSettingsForLan != null) || (this.lanDeviceAccess != null))
                {
                    throw new System.InvalidOperationException("already linked");
                }
                if (delegateHandler == null)
                {
                    throw new System.ArgumentNullException("delegateHandler");
                }
                if (opcoSettings == null)
                {
                    throw new System.ArgumentNullException("opcoSettings");
                }
                if (opcoSettings.Lan == null)
                {
                    throw new System.ArgumentException("opcoSettings.Lan is null");
                }
                if (lanDeviceAccess == null)
                {
                    throw new System.ArgumentNullException("lanDeviceAccess");
                }

                this.delegateHandler = delegateHandler;
                opcoSettingsForLan = opcoSettings.Lan;
                this.lanDeviceAccess = lanDeviceAccess;
                // Set last, after all three links are in place, so Linked never reports true with
                // a missing dependency.
                linked = true;

                LogMessage(TraceLevel.Info, "module linked");
            }
        }

        #endregion LinkToObjects functions

        #region Event functions

        private Action<LanManagerChange> changedHandlers;

        internal event Action<LanManagerChange> Changed
        {
            add
            {
                Action<LanManagerChange> initialHandler = changedHandlers;
                Action<LanManagerChange> computedHandler;
                do
                {
                    computedHandler = initialHandler;
                    Action<LanManagerChange> newHandler =
                            (Action<LanManagerChange>) System.Delegate.Combine(computedHandler, value);
                    // CompareExchange returns the value it found. If that differs from
                    // computedHandler, another add or remove ran in between, and the loop retries
                    // on the newer delegate without taking a lock.
                    initialHandler = System.Threading.Interlocked.CompareExchange(ref changedHandlers, newHandler, computedHandler);
                } while (initialHandler != computedHandler);
            }
            remove
            {
                Action<LanManagerChange> initialHandler = changedHandlers;
                Action<LanManagerChange> computedHandler;
                do
                {
                    computedHandler = initialHandler;
                    Action<LanManagerChange> newHandler =
                            (Action<LanManagerChange>) System.Delegate.Remove(computedHandler, value);
                    initialHandler = System.Threading.Interlocked.CompareExchange(ref changedHandlers, newHandler, computedHandler);
                } while (initialHandler != computedHandler);
            }
        }

        /// <summary>
        /// Rebuilds interfaces and the connection from the current adapter list under the main
        /// lock. It raises Changed only when a connection was added or removed.
        /// </summary>
        internal void HandleChanges(L1LanDeviceAccessChange externalChange)
        {
            LogMessage(TraceLevel.Info, "{0}: externalChange={1}", "LanManager.HandleChanges", externalChange.ToString());

            if (!CheckLinked("HandleChanges"))
            {
                return;
            }

            EnterLock();
            try
            {
                // The device layer fills lanAdapters, and the rest of the method reads it as the
                // current adapter set.
                lanDeviceAccess.GetAdapters(lanAdapters);

                var anyChange = LanManagerChange.None;
                // lanInterfaceCount marks the front of lanInterfaces that still holds entries from
                // the previous call with no matching adapter yet. Matched entries are removed and
                // appended to the end, so after the loop only the leftovers sit before that count.
                // Example: old [A, B, C] with adapters C and A gives [B, C, A] and a count of 1,
                // so only B is invalidated.
                var lanInterfaceCount = lanInterfaces.Count;
                var connectionCount = lanConnections.Count;
                // Reset on every call, so it stays null when no adapter is reported.
                currentLanInterface = null;
                bool connected = false;

                // for each adapter, find the associated lan_interface among the current list
                // or else create a new lan_interface_object.
                string name;
                Guid uniqueId;
                LanInterface lanInterface;
                LanInterface currentInterface;
                LanConnection lanConnection;
                foreach (IL1NetworkAdapter adapter in lanAdapters)
                {
                    name = adapter.Description;
                    uniqueId = adapter.UniqueId;

                    lanInterface = null;
                    for (var i = 0; i < lanInterfaceCount; i++)
                    {
                        currentInterface = lanInterfaces[i];
                        // An adapter matches an old interface only when both its description and
                        // its GUID are equal.
                        if ((name != currentInterface.Name) || (!uniqueId.Equals(currentInterface.UniqueId)))
                        {
                            continue;
                        }

                        // adapter found
                        lanInterface = currentInterface;
                        lanInterfaces.RemoveAt(i);
                        lanInterfaceCount--;
                        break;
                    }

                    if (lanInterface == null)
                    {
                        lanInterface = new LanInterface(name, uniqueId, adapter.Index);
                    }

                    lanInterfaces.Add(lanInterface);

                    // CurrentLanInterface is the first InterfaceObject with Connected interface status
                    if (!connected)
                    {
                        currentLanInterface = lanInterface;
                        connected = adapter.Status == Win32IfOperStatus.OperStatusUp;

                        if (connected)
                        {
                            lanConnection = null;
                            // This loop runs at most once. It reuses the first old connection, if
                            // any, so one up adapter keeps the same connection object across
                            // calls.
                            for (var i = 0; i < connectionCount; i++)
                            {
                                lanConnection = lanConnections[i];
                                lanConnections.RemoveAt(i);
                                connectionCount--;
                                break;
                            }

                            // Only a missing old connection counts as a change. A new speed on a
                            // reused connection raises nothing.
                            if (lanConnection == null)
                            {
                                lanConnection = new LanConnection(this);

                                anyChange |= LanManagerChange.ConnectionAdded;
                                LogMessage(TraceLevel.Info, "{0}: connection is added", "LanManager.HandleChanges");
                            }

                            lanConnection.Speed = adapter.Speed; // bits/s
                            lanConnections.Add(lanConnection);
                        }
                    }
                } // for each adapter

                // Removing at index 0 is correct because the unmatched old interfaces are exactly
                // the first lanInterfaceCount entries. Interface changes alone never set
                // anyChange.
                while (lanInterfaceCount > 0)
                {
                    lanInterfaces[0].InvalidateObject();
                    lanInterfaces.RemoveAt(0);
                    lanInterfaceCount--;
                }

                // Old connections not reused above are dropped. When no adapter is up, every
                // previous connection ends here and ConnectionRemoved is raised.
                while (connectionCount > 0)
                {
                    LogMessage(TraceLevel.Info, "{0}: connection is removed", "LanManager.HandleChanges");
                    lanConnections[0].InvalidateObject();
                    lanConnections.RemoveAt(0);
                    anyChange |= LanManagerChange.ConnectionRemoved;
                    connectionCount--;
                }

                if (anyChange != LanManagerChange.None)
                {
                    delegateHandler.AsyncInvoke(changedHandlers, anyChange);
                    LogMessage(TraceLevel.Info, "{0}: module changed ({1})", "LanManager.HandleChanges", anyChange.ToString());
                }

                // the connection.speed = the speed of the current lan_interface object
                // if we found adapters and speed available
                bool lanConnected = false;
                long lanSpeed = 0;
                // Each call adds at most one connection and removes all unreused ones, so
                // lanConnections holds zero or one entry here.
                if (lanConnections.Count > 0)
                {
                    lanConnected = true;
                    lanSpeed = lanConnections[0].Speed;
                }

                // do not copy these changes into the bridge, so my subsequent functions can read it back locally
                lanCurrentInfo.Connected = lanConnected;
                lanCurrentInfo.Speed = lanSpeed;
            }
            catch (System.Exception ex)
            {
                LogException(ex);
            }
            finally 
            {
                ExitLock();
            }
        }

        #endregion Event functions

        #region Public functions

        /// <summary>
        /// Get a collection of current LAN connections
        /// </summary>
        /// <param name="connections">collection of LAN connection objects</param>
        /// <remarks>It is already assumed that this LAN manager objects know if there is a connection</remarks>
        public void GetConnections(IList<ILanConnection> connections)
        {
            // When not linked, this returns before the null check, so a null list is not rejected
            // in that state.
            if (!CheckLinked("GetConnections"))
            {
                return;
            }

            if (connections == null)
            {
                throw new ArgumentNullException("connections");
            }

            // The list belongs to the caller and is emptied even when there is no connection.
            connections.Clear();

            EnterLock();
            try
            {
                // Copies the references into the caller's list, so the caller can keep the list
                // after the lock is released.
                foreach (LanConnection connection in lanConnections)
                {
                    connections.Add(connection);
                }
            }
            finally
            {
                ExitLock();
            }
        }

        /// <summary>
        /// By calling setting file, this function returns local network allowance.
        /// </summary>
        public bool IsAllowed
        {
            get
            {
                // LAN counts as allowed when the operator settings allow it or the product is a
                // global Wi-Fi package.
                return opcoSettingsForLan.IsAllowed ||
                       Galrotro.Platform.EnvironmentData.GetInstance().Product.IsGlobalWifiPackage; //[CL1.4500] WIFI IS ALLOWED WHEN GLOBAL WIFI PACKAGE
                
            }
        }

        /// <summary>
        /// Returns the display name for local network connection.
        /// </summary>
        public string DisplayName
        {
            get { return opcoSettingsForLan.DisplayName; }
        }

        /// <summary>
        /// Get the current informtion such connection states, conenction speed.
        /// </summary>
        /// <returns></returns>
        public IL2LanCurrentInfo GetCurrentInfo()
        {
            CheckLinked("GetCurrentInfo");

            EnterLock();
            try
            {
                // This is always the same readonly instance that HandleChanges updates, so a
                // caller holding it sees later values.
                return lanCurrentInfo;
            }
            finally 
            {
                ExitLock();
            }
        }

        /// <summary>
        /// This functions get the Current Lan Interface, as determined by the last handled change.
        /// If no interface was found, null is returned.
        /// </summary>
        /// <returns> Returns current lan interface.</returns>
        public ILanInterface GetCurrentInterface()
        {

            CheckLinked("GetCurrentInterface");

            EnterLock();
            try
            {
                // Null before the first handled change and after a change with no adapters.
                return currentLanInterface;
            }
            finally 
            {
                ExitLock();
            }
        }

        #endregion Public functions

        #region Functions copied from C# interface

        #region Common

        // Common functions, to be called in every function or method

        protected virtual bool CheckLinked(string functionName)
        {
            if (!Linked)
            {
                LogMessage(TraceLevel.Error, "{0}: not linked yet", functionName);
                return false;
            }
            return true;
        }

        #endregion Common

        #region Utility

        // logger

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

        // control of access to read or update shared variables

        private void EnterLock()
        {
            Monitor.Enter(lanManagerLock);
        }

        private void ExitLock()
        {
            Monitor.Exit(lanManagerLock);
        }

        #endregion Utility

        #endregion Functions copied from C# interface

        #region C# constructor

        /// <summary>
        /// The object only logs and refuses work until LinkToObjects supplies its dependencies.
        /// </summary>
        internal LanManager()
        {
            // initialize readonly variables

            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic, "LAN");

            lanManagerLock = new object();

            lanCurrentInfo = new LanCurrentInfo();
            lanConnections = new List<LanConnection>();
            lanInterfaces = new List<LanInterface>();
            currentLanInterface = null;

            lanAdapters = new List<IL1NetworkAdapter>();

            // initialize variables for LinkToObjects

            delegateHandler = null;
            opcoSettingsForLan = null;
            lanDeviceAccess = null;

            linkedLock = new object();
            linked = false;

            LogMessage(TraceLevel.Info, "module created");
        }

        #endregion C# constructor
    }
}
