/*
 * Keeps a copy of the LAN adapter list behind a lock and tells subscribers when it changes.
 * Callers must first call LinkToObjects to supply the delegate handler and the master device
 * manager, then call Configure(true); HandleChanges does nothing until both have happened.
 * HandleChanges keeps only the four LAN bits of the manager's change flags, has the manager refill
 * LanAdapters, maps those bits to L1LanDeviceAccessChange, and raises Changed asynchronously
 * through the delegate handler. GetAdapters and GetAdapter read the same list under
 * LanDeviceAccessLock, so they cannot see it while HandleChanges is refilling it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Internals.LanDeviceAccess;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.LanDeviceAccess
{
    internal class LanDeviceAccess : IL1LanDeviceAccess
    {
        /// <summary>
        /// Mask of the manager change bits this module reacts to. A change with none of these bits
        /// makes HandleChanges return without touching the adapter list.
        /// </summary>
        private const L1MasterDeviceManagerChange RelevantLanChange = L1MasterDeviceManagerChange.LanAdapterArrival | L1MasterDeviceManagerChange.LanAdapterRemoval | L1MasterDeviceManagerChange.LanAdapterSpeedChange | L1MasterDeviceManagerChange.LanAdapterStatusChange;

        protected readonly Logger logger;
        /// <summary>
        /// Each state flag has its own lock object, separate from LanDeviceAccessLock, so reading
        /// the flag never waits on an adapter list refill.
        /// </summary>
        private bool linked;
        private readonly object linkedLock;
        private bool activated;
        private readonly object activatedLock;

        #region event

        /// <summary>
        /// Subscribers attach to the private backing event. HandleChanges does not call the
        /// handlers directly; AsyncUpdate dispatches them through DelegateHandler.AsyncInvoke.
        /// </summary>
        public event Action<L1LanDeviceAccessChange> Changed
        {
            add { lanDeviceAccessChanged += value; }
            remove { lanDeviceAccessChanged -= value; }
        }

        private event Action<L1LanDeviceAccessChange> lanDeviceAccessChanged;

        #endregion

        internal LanDeviceAccess()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Console, "LAN");
            LanDeviceAccessLock = new object();
            LanAdapters = new List<IL1NetworkAdapter>();
            DelegateHandler = null;
            Manager = null;
            linked = false;
            linkedLock = new object();
            activated = false;
            activatedLock = new object();

            LogMessage(TraceLevel.Info, "module created");
        }

        /// <summary>
        /// The getter reads under linkedLock. LinkToObjects sets the field directly while holding
        /// that same lock.
        /// </summary>
        internal bool Linked
        {
            get
            {
                lock (linkedLock) return linked;
            }
            set { linked = value; }
        }

        internal bool Activated
        {
            get { lock (activatedLock) return activated; }
        }

        protected object LanDeviceAccessLock
        {
            get;
            private set;
        }

        protected List<IL1NetworkAdapter> LanAdapters
        {
            get;
            private set;
        }

        protected IL0DelegateHandler DelegateHandler
        {
            get;
            set;
        }

        protected IL1MasterDeviceManager Manager
        {
            get;
            set;
        }

        /// <summary>
        /// Links only once. It throws InvalidOperationException if already linked or if either
        /// property is already set, and ArgumentNullException for a null argument. All checks and
        /// assignments run under linkedLock, so two concurrent callers cannot both link.
        /// </summary>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler, IL1MasterDeviceManager manager)
        {
            lock (linkedLock)
            {
                if (linked || (DelegateHandler != null) || (Manager != null)) throw new InvalidOperationException("already linked");
                if (delegateHandler == null) throw new ArgumentNullException("delegateHandler");
                if (manager == null) throw new ArgumentNullException("manager");
                DelegateHandler = delegateHandler;
                Manager = manager;
                linked = true;
            }

            LogMessage(TraceLevel.Info, "module linked");
        }

        /// <summary>
        /// Turning on sets the flag and forces an initial refresh. Turning off only clears the
        /// flag: the adapter list keeps its last content, and GetAdapters and GetAdapter still
        /// return it.
        /// </summary>
        internal void Configure(bool turnItOn)
        {
            string activationChange;

            lock (activatedLock) activated = turnItOn;

            activationChange = turnItOn ? "activated" : "deactivated";
            LogMessage(TraceLevel.Info, "module {0}", activationChange);

            // LanAdapterArrival is used because it is one of the relevant bits. That makes the first
            // call load the adapter list and notify subscribers once.
            if (turnItOn) HandleChanges(L1MasterDeviceManagerChange.LanAdapterArrival); // first call
        }

        /// <summary>
        /// Logs an error and returns when not linked. Returns silently when not activated or when
        /// the change has no LAN bit. Example: LanAdapterRemoval | LanAdapterStatusChange refills
        /// the list and raises a single AdapterRemoval | AdapterStatusChange notification.
        /// </summary>
        internal void HandleChanges(L1MasterDeviceManagerChange externalChange)
        {
            if (!CheckLinked("HandleChanges")) return;
            if (!Activated) return;
            if ((externalChange & RelevantLanChange) == 0) return;;

            EnterLock();
            try
            {
                // The manager fills LanAdapters in place while the lock is held.
                Manager.GetLanAdapters(LanAdapters);

                L1LanDeviceAccessChange outChange = 0;
                if ((externalChange & L1MasterDeviceManagerChange.LanAdapterArrival) != 0) outChange |= L1LanDeviceAccessChange.AdapterArrival;
                if ((externalChange & L1MasterDeviceManagerChange.LanAdapterRemoval) != 0) outChange |= L1LanDeviceAccessChange.AdapterRemoval;
                if ((externalChange & L1MasterDeviceManagerChange.LanAdapterSpeedChange) != 0) outChange |= L1LanDeviceAccessChange.AdapterSpeedChange;
                if ((externalChange & L1MasterDeviceManagerChange.LanAdapterStatusChange) != 0) outChange |= L1LanDeviceAccessChange.AdapterStatusChange;
                if (outChange != 0) AsyncUpdate(outChange);
            }
            catch (Exception ex)
            {
                // Exceptions from the manager or from the dispatch are logged and not rethrown to
                // the caller.
                LogException(ex);
            }
            finally
            {
                ExitLock();
            }
        }

        /// <summary>
        /// Returns false without touching the caller's list when not linked. The null check comes
        /// after the link check, so a null list only throws once linked. The caller's list is
        /// cleared first and then receives the same adapter references.
        /// </summary>
        public bool GetAdapters(IList<IL1NetworkAdapter> adapters)
        {
            if (!CheckLinked("GetAdapters")) return false;
            if (adapters == null) throw new ArgumentNullException("adapters");

            EnterLock();
            try
            {
                adapters.Clear();
                foreach (IL1NetworkAdapter a in this.LanAdapters) adapters.Add(a);
                return true;
            }
            finally
            {
                ExitLock();
            }
        }

        /// <summary>
        /// Linear search by UniqueId that skips null entries. Returns null when not linked or when
        /// nothing matches; if ids repeat, the first match wins.
        /// </summary>
        public IL1NetworkAdapter GetAdapter(Guid adapterUniqueId)
        {
            if (!CheckLinked("GetAdapter")) return null;

            EnterLock();
            try
            {
                foreach (IL1NetworkAdapter a in this.LanAdapters)
                {
                    if ((a != null) && (a.UniqueId.Equals(adapterUniqueId))) return a;
                }

                return null;
            }
            finally
            {
                ExitLock();
            }
        }

        /// <summary>
        /// Virtual, so a derived class can replace the guard. Every public entry point treats false
        /// as "do nothing".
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

        /// <summary>
        /// Called from HandleChanges with LanDeviceAccessLock held, and only when at least one
        /// mapped bit is set.
        /// </summary>
        protected virtual void AsyncUpdate(L1LanDeviceAccessChange change)
        {
            DelegateHandler.AsyncInvoke(lanDeviceAccessChanged, change);
            LogMessage(TraceLevel.Info, "module updated: {0}", change.ToString());
        }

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
        /// Every caller pairs EnterLock with ExitLock in try/finally, so the monitor is released
        /// even when an exception is thrown.
        /// </summary>
        private void EnterLock()
        {
            Monitor.Enter(LanDeviceAccessLock);
        }

        private void ExitLock()
        {
            Monitor.Exit(LanDeviceAccessLock);
        }
    }
}
