/*
 * Keeps a cached list of WLAN adapters and notifies subscribers when adapters arrive, leave, or
 * change speed, status or byte counts. After construction, LinkToObjects must supply the delegate
 * handler and device manager. Until that happens, every entry point logs an error and returns
 * early, and until Configure(true) runs, HandleChanges ignores events. Each relevant change
 * refreshes the cache from the manager, is mapped to L1WlanDeviceAccessChange flags and is raised
 * asynchronously. The adapter list sits behind one monitor, and the linked and activated flags
 * each have their own lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DeviceAccess.Internals.WlanDeviceAccess
{
    internal class WlanDeviceAccess : IL1WlanDeviceAccess
    {
        #region Fields

        private readonly Logger logger;
        /// <summary>
        /// HandleChanges drops any event whose flags share no bit with this mask, so non-WLAN
        /// changes never refresh the cache.
        /// </summary>
        private const L1MasterDeviceManagerChange RelevantWlanChange =
            L1MasterDeviceManagerChange.WlanAdapterArrival
            | L1MasterDeviceManagerChange.WlanAdapterRemoval
            | L1MasterDeviceManagerChange.WlanAdapterReceivedBytesChange
            | L1MasterDeviceManagerChange.WlanAdapterSentBytesChange
            | L1MasterDeviceManagerChange.WlanAdapterSpeedChange
            | L1MasterDeviceManagerChange.WlanAdapterStatusChange;
        /// <summary>
        /// Changes consisting only of byte-counter updates are not logged; any other flag
        /// makes the update logged.
        /// </summary>
        private const L1WlanDeviceAccessChange IrrelevantLogMask = ~(L1WlanDeviceAccessChange.AdapterReceivedBytesChange | L1WlanDeviceAccessChange.AdapterSentBytesChange);

        #endregion

        #region Properties

        protected object WlanDeviceAccessLock { get; private set; }
        
        /// <summary>
        /// Filled by Manager.GetWlanAdapters in HandleChanges; GetAdapters and GetAdapter hand out
        /// the same references held here.
        /// </summary>
        protected List<IL1NetworkAdapter> WlanAdapters { get; private set; }

        protected IL0DelegateHandler DelegateHandler { get; set; }
        
        protected IL1MasterDeviceManager Manager { get; set; }
        
        #endregion

        #region Property Event Changed

        /// <summary>
        /// Backing delegate for Changed; AsyncUpdate passes its current value, together with the
        /// flags, to DelegateHandler.AsyncInvoke.
        /// </summary>
        private event Action<L1WlanDeviceAccessChange> wlanDeviceAccessChanged;

        public event Action<L1WlanDeviceAccessChange> Changed
        {
            add
            {
                wlanDeviceAccessChanged += value;
            }
            remove
            {
                wlanDeviceAccessChanged -= value;
            }
        }

        #endregion

        #region Internal Boolean Property Linked

        private bool linked;
        private readonly object linkedLock;
        internal bool Linked
        {
            get
            {
                bool result;
                lock (linkedLock) result = linked;
                return result;
            }
            set
            {
                linked = value;
            }
        }

        /// <summary>
        /// A second call throws InvalidOperationException even when its arguments are null;
        /// otherwise a null argument throws ArgumentNullException before anything is stored. The
        /// check and the assignments share one lock, so concurrent callers cannot both link.
        /// </summary>
        internal void LinkToObjects(IL0DelegateHandler delegateHandler, IL1MasterDeviceManager manager)
        {
            lock (linkedLock)
            {
                if (linked || DelegateHandler != null || Manager != null)
                    throw new InvalidOperationException("already linked");
                if (delegateHandler == null)
                    throw new ArgumentNullException("delegateHandler");
                if (manager == null)
                    throw new ArgumentNullException("manager");
                DelegateHandler = delegateHandler;
                Manager = manager;
                linked = true;
            }

            LogMessage(TraceLevel.Info, "module linked");
        }

        #endregion

        #region Internal Boolean Property Activated

        private bool activated;
        private readonly object activatedLock;
        internal bool Activated
        {
            get
            {
                bool result;
                lock (activatedLock) result = activated;
                return result;
            }
        }

        /// <summary>
        /// Only flips the flag and needs no linking; the cache is first filled by the next relevant
        /// change after activation.
        /// </summary>
        internal void Configure(bool turnItOn)
        {
            lock (activatedLock)
                activated = turnItOn;

            string activeString = turnItOn ? "activated" : "deactivated";
            LogMessage(TraceLevel.Info, "module {0}", activeString);
        }

        #endregion

        #region Handlers for external changes

        /// <summary>
        /// The checks run in order: an unlinked module logs and returns, an inactive one returns
        /// silently, and a change without WLAN bits is dropped before the lock is taken.
        /// </summary>
        internal void HandleChanges(L1MasterDeviceManagerChange externalChange)
        {
            if (!CheckLinked("HandleChanges")) return;

            if (!Activated)
                return;

            if ((externalChange & RelevantWlanChange) == 0)
                return;

            EnterLock();
            try
            {
                try
                {
                    // The cache is refreshed before the event is raised, so a handler calling
                    // GetAdapters gets the new list. For example, WlanAdapterArrival |
                    // WlanAdapterSpeedChange maps to AdapterArrival | AdapterSpeedChange.
                    Manager.GetWlanAdapters(WlanAdapters);
                    L1WlanDeviceAccessChange change = 0;
                    if ((externalChange & L1MasterDeviceManagerChange.WlanAdapterArrival) != 0)
                        change |= L1WlanDeviceAccessChange.AdapterArrival;
                    if ((externalChange & L1MasterDeviceManagerChange.WlanAdapterReceivedBytesChange) != 0)
                        change |= L1WlanDeviceAccessChange.AdapterReceivedBytesChange;
                    if ((externalChange & L1MasterDeviceManagerChange.WlanAdapterRemoval) != 0)
                        change |= L1WlanDeviceAccessChange.AdapterRemoval;
                    if ((externalChange & L1MasterDeviceManagerChange.WlanAdapterSentBytesChange) != 0)
                        change |= L1WlanDeviceAccessChange.AdapterSentBytesChange;
                    if ((externalChange & L1MasterDeviceManagerChange.WlanAdapterSpeedChange) != 0)
                        change |= L1WlanDeviceAccessChange.AdapterSpeedChange;
                    if ((externalChange & L1MasterDeviceManagerChange.WlanAdapterStatusChange) != 0)
                        change |= L1WlanDeviceAccessChange.AdapterStatusChange;

                    if (change != 0)
                        AsyncUpdate(change);
                }
                catch (Exception ex)
                {
                    // Failures in the refresh or the mapping are logged and swallowed; the finally
                    // block still releases the lock.
                    LogException(ex);
                }
            }
            finally { ExitLock(); }
        }

        #endregion

        #region Implementation of IL1WlanDeviceAccess

        /// <summary>
        /// Replaces the caller's list contents with the cached adapters. When unlinked, it returns
        /// false without touching the list; a null list throws only once the module is linked.
        /// </summary>
        public bool GetAdapters(IList<IL1NetworkAdapter> adapters)
        {
            if (!CheckLinked("GetAdapters")) return false;
            if (adapters == null) throw new ArgumentNullException("adapters");

            EnterLock();
            try
            {
                adapters.Clear();
                foreach (IL1NetworkAdapter clone in WlanAdapters)
                    adapters.Add(clone);
                return true;
            }
            finally { ExitLock(); }
        }

        /// <summary>
        /// Linear search by UniqueId that skips null entries; it returns null both when unlinked
        /// and when nothing matches.
        /// </summary>
        public IL1NetworkAdapter GetAdapter(Guid adapterUniqueId)
        {
            if (!CheckLinked("GetAdapter")) return null;

            EnterLock();
            try
            {
                foreach (IL1NetworkAdapter clone in WlanAdapters)
                    if ((clone != null) && clone.UniqueId.Equals(adapterUniqueId))
                        return clone;
                return null;
            }
            finally { ExitLock(); }
        }

        #endregion

        #region Helpers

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
        /// Raises the event, then logs it unless only byte-counter flags are set. For example,
        /// AdapterSentBytesChange alone masks to zero and is not logged, while
        /// AdapterSentBytesChange | AdapterStatusChange is logged.
        /// </summary>
        protected virtual void AsyncUpdate(L1WlanDeviceAccessChange change)
        {
            DelegateHandler.AsyncInvoke(wlanDeviceAccessChanged, change);

            if ((change & IrrelevantLogMask) == 0)
                return;
            LogMessage(TraceLevel.Info, "module updated: {0}", change);
        }

        #endregion

        #region Logger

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

        #endregion

        #region Lock

        /// <summary>
        /// Blocks until the monitor is free and is re-entrant on the same thread; each caller pairs
        /// it with ExitLock in a finally block.
        /// </summary>
        private void EnterLock()
        {
            Monitor.Enter(WlanDeviceAccessLock);
        }

        private void ExitLock()
        {
            Monitor.Exit(WlanDeviceAccessLock);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The logger is created first so the final log call works; the locks and the empty cache
        /// exist before any method runs, and the module starts unlinked and inactive.
        /// </summary>
        internal WlanDeviceAccess()
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.DeviceAccess, "WLAN");
            WlanDeviceAccessLock = new object();

            WlanAdapters = new List<IL1NetworkAdapter>();
            DelegateHandler = null;
            Manager = null;
            linked = false;
            linkedLock = new object();
            activated = false;
            activatedLock = new object();
            LogMessage(TraceLevel.Info, "module created");
        }

        #endregion
    }
}
