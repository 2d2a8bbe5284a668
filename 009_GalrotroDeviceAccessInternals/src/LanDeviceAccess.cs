/*
 * Keeps a cached list of LAN network adapters for the process and republishes adapter-manager
 * notifications as its own Changed event. GetObject hands out one shared instance. That instance
 * must be linked once to an INetworkAdapterManager through LinkToObjects before other calls, or
 * the public methods throw. HandleChanges takes the manager's notifications, refreshes the list
 * under a writer lock and maps the LAN flags to LanDeviceAccessChange. GetAdapters and GetAdapter
 * read the same list under a reader lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;


namespace Galrotro.DeviceAccess.Internals
{
	internal class LanDeviceAccess : ILanDeviceAccess, ILinkableModule
	{
		/// <summary>
		/// Only these manager flags trigger a refresh; a notification with none of them set returns
		/// before any lock is taken.
		/// </summary>
		private const NetworkAdapterManagerChange RelevantLanChange = NetworkAdapterManagerChange.LanControl | NetworkAdapterManagerChange.LanStatus | NetworkAdapterManagerChange.LanConfig | NetworkAdapterManagerChange.LanAdapters | NetworkAdapterManagerChange.LanInfo;

		private event EventHandler<LanDeviceAccessEventArgs> lanAdaptersChanged;
		public event EventHandler<LanDeviceAccessEventArgs> Changed
		{
			add { lanAdaptersChanged += value; }
			remove { lanAdaptersChanged -= value; }
		}

		private readonly object linkedLock;
		private bool linked;
		public bool Linked
		{
			get {
				bool tmp;
				// Reads under the same lock LinkToObjects holds while setting Manager and then
				// linked, so a true result means Manager is already set.
				lock (linkedLock) {
					tmp = linked;
				}
				return tmp;
			}
			protected set { linked = value; }
		}

		protected ReaderWriterLock LanAdaptersLock { get; private set; }
		protected List<INetworkAdapter> LanAdapters { get; private set; }
		protected INetworkAdapterManager Manager { get; set; }

		private static readonly object singletonLock;
		private static LanDeviceAccess singleton;
		public static LanDeviceAccess GetObject()
		{
			LanDeviceAccess tmp;
			// Creation happens inside the lock so concurrent first callers still share a single
			// instance.
			lock (singletonLock) {
				if (singleton == null) {
					singleton = new LanDeviceAccess();
				}
				tmp = singleton;
			}
			return tmp;
		}

		protected LanDeviceAccess()
		{
			LanAdaptersLock = new ReaderWriterLock();
			LanAdapters = new List<INetworkAdapter>();

			Manager = null;

			linkedLock = new object();
			linked = false;

			LogMessage(TraceLevel.Info, "LDA: created");
		}
		static LanDeviceAccess()
		{
			singletonLock = new object();
			singleton = null;
		}

		public void LinkToObjects(INetworkAdapterManager manager)
		{
			lock (linkedLock) {
				// Linking is one-time: a second call throws even with the same manager, and this
				// check runs before the null check.
				if (linked || Manager != null) {
					throw new InvalidOperationException("already linked");
				}
				if (manager == null) {
					throw new ArgumentNullException("manager");
				}

				Manager = manager;
				linked = true;
			}
			LogMessage(TraceLevel.Info, "LDA: linked");
		}

		public void HandleChanges(object sender, NetworkAdapterManagerEventArgs args)
		{
			// are we called by the ThreadPool?
			// when changes occur these handlers are called
			// and then not expected to check for Linked == true
			bool calledFromThreadPool = Thread.CurrentThread.IsThreadPoolThread;
			// On pool threads an unlinked call is logged and ignored, while direct callers get
			// CheckLinked's InvalidOperationException. The same split decides below whether
			// refresh errors are logged or rethrown.
			if (calledFromThreadPool) {
				if (!Linked) {
					LogMessage(TraceLevel.Error, "LDA-HandleChanges: not linked yet");
					return;
				}
			}
			else {
				CheckLinked();
			}



			// do we really handle these changes (does this sender belongs to us)
			var manager = sender as INetworkAdapterManager;
			if (manager == null) {
				LogMessage(TraceLevel.Warning, "LDA-HandleChanges: not manager");
				return;
			}
			// Only notifications from the manager passed to LinkToObjects are handled; any other
			// sender is logged and dropped.
			if (!Manager.Equals(manager)) {
				LogMessage(TraceLevel.Warning, "LDA-HandleChanges: wrong manager");
				return;
			}
			if (args == null) {
				LogMessage(TraceLevel.Warning, "LDA-HandleChanges: wrong args");
				return;
			}

			// ignore all NetworkAdapterManager changes that do not change us
			if ((args.Change & RelevantLanChange) == NetworkAdapterManagerChange.None)
				return;



			// use the writer lock as we define a new values    
			LanAdaptersLock.AcquireWriterLock(Timeout.Infinite);  // wait forever
			// The inner try decides log-or-rethrow, and the outer finally frees the writer lock in
			// both cases.
			try {
				try {
					// update the adapters' lists
					Manager.GetLanAdapters(LanAdapters);

					// publish changes to outer
					// actually we cause two events (LanChanged and LanInfoChanged) when got a info change
					// but well... we need to inform the caller about the fact that things changed
					LanDeviceAccessChange change1 = LanDeviceAccessChange.None;

					// Each manager flag maps to the LanDeviceAccessChange flag of the same name.
					// For example, LanStatus | WlanStatus passes the filter and yields just
					// LanStatus.
					if ((args.Change & NetworkAdapterManagerChange.LanControl) != NetworkAdapterManagerChange.None) {
						change1 |= LanDeviceAccessChange.LanControl;
					}

					if ((args.Change & NetworkAdapterManagerChange.LanStatus) != NetworkAdapterManagerChange.None) {
						change1 |= LanDeviceAccessChange.LanStatus;
					}

					if ((args.Change & NetworkAdapterManagerChange.LanInfo) != NetworkAdapterManagerChange.None) {
						change1 |= LanDeviceAccessChange.LanInfo;
					}

					if ((args.Change & NetworkAdapterManagerChange.LanConfig) != NetworkAdapterManagerChange.None) {
						change1 |= LanDeviceAccessChange.LanConfig;
					}

					if ((args.Change & NetworkAdapterManagerChange.LanAdapters) != NetworkAdapterManagerChange.None) {
						change1 |= LanDeviceAccessChange.LanAdapters;
					}

					// just in case...
					if (change1 != LanDeviceAccessChange.None) {
						AsyncUpdate(change1);
					}
				}
				catch (Exception ex) {
					if (calledFromThreadPool) {
						LogException(ex);
					}
					else {
						throw;
					}
				}
			}
			finally {
				LanAdaptersLock.ReleaseWriterLock();
			}
		}

		public void GetAdapters(IList<INetworkAdapter> adapters)
		{
			if (adapters == null) {
				throw new ArgumentNullException("adapters");
			}

			CheckLinked();

			LanAdaptersLock.AcquireReaderLock(Timeout.Infinite);
			try {
				// The caller's list is cleared and refilled with the same adapter references,
				// giving a snapshot that later refreshes of LanAdapters do not alter.
				adapters.Clear();
				foreach (INetworkAdapter adapter in LanAdapters) {
					adapters.Add(adapter);
				}
			}
			finally {
				LanAdaptersLock.ReleaseReaderLock();
			}
		}
		public INetworkAdapter GetAdapter(Guid adapterUniqueId)
		{
			CheckLinked();

			LanAdaptersLock.AcquireReaderLock(Timeout.Infinite);
			try {
				// Linear search that skips null entries; returns null when no adapter has the
				// given UniqueId.
				foreach (INetworkAdapter adapter in LanAdapters) {
					if (adapter != null) {
						if (adapter.UniqueId.Equals(adapterUniqueId)) {
							return adapter;
						}
					}
				}

				return null;
			}
			finally {
				LanAdaptersLock.ReleaseReaderLock();
			}
		}

		protected virtual void CheckLinked()
		{
			if (Linked)
				return;

			throw new InvalidOperationException("not linked yet");
		}
		protected virtual void AsyncUpdate(LanDeviceAccessChange change)
		{
			// LanAdapters set is already updated (in parallel thread)
			LanDeviceAccessEventArgs args = new LanDeviceAccessEventArgs(DateTime.Now, change);
			// The event carries the local time of this update and the mapped flags.
			DelegateHandler.AsyncInvoke(lanAdaptersChanged, this, args);

			LogMessage(TraceLevel.Info, "LDA: LAN adapters are updated ({0})", change);
		}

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
	}
}
