/*
 * Keeps a cached list of WLAN network adapters for the process and republishes adapter-manager
 * notifications as its own Changed event. GetObject returns one shared instance. That instance
 * must be bound once to an INetworkAdapterManager via LinkToObjects before the other public
 * methods are used, or they throw. HandleChanges filters notifications to the WLAN flags and
 * refreshes the list under a writer lock. It then raises Changed with the mapped
 * WlanDeviceAccessChange flags. GetAdapters and GetAdapter read the list under a reader lock.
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
	internal class WlanDeviceAccess : IWlanDeviceAccess, ILinkableModule
	{
		/// <summary>
		/// Notifications with none of these flags set return before the writer lock is taken, so
		/// they neither refresh the list nor raise Changed.
		/// </summary>
		private const NetworkAdapterManagerChange RelevantWlanChange = NetworkAdapterManagerChange.WlanControl | NetworkAdapterManagerChange.WlanStatus | NetworkAdapterManagerChange.WlanConfig | NetworkAdapterManagerChange.WlanConnection | NetworkAdapterManagerChange.WlanAdapters | NetworkAdapterManagerChange.WlanInfo | NetworkAdapterManagerChange.WlanAP;

		/// <summary>
		/// Used only by AsyncUpdate's log filter: it keeps every flag except WlanStatus and
		/// WlanConfig.
		/// </summary>
		private const WlanDeviceAccessChange IrrelevantLogMask = ~(WlanDeviceAccessChange.WlanStatus | WlanDeviceAccessChange.WlanConfig);

		private event EventHandler<WlanDeviceAccessEventArgs> wlanModuleChanged;
		public event EventHandler<WlanDeviceAccessEventArgs> Changed
		{
			add { wlanModuleChanged += value; }
			remove { wlanModuleChanged -= value; }
		}

		private readonly object linkedLock;
		private bool linked;
		public bool Linked
		{
			get {
				bool tmp;
				// Taking linkedLock means a true value is seen only after LinkToObjects has also
				// set Manager.
				lock (linkedLock) {
					tmp = linked;
				}
				return tmp;
			}
			protected set { linked = value; }
		}

		protected ReaderWriterLock WlanModuleLock { get; private set; }
		protected List<INetworkAdapter> WlanAdapters { get; private set; }
		protected INetworkAdapterManager Manager { get; set; }

		private static readonly object singletonLock;
		private static WlanDeviceAccess singleton;
		public static WlanDeviceAccess GetObject()
		{
			WlanDeviceAccess tmp;
			// Checking and creating inside the lock keeps concurrent first callers from building
			// two instances.
			lock (singletonLock) {
				if (singleton == null) {
					singleton = new WlanDeviceAccess();
				}
				tmp = singleton;
			}
			return tmp;
		}

		protected WlanDeviceAccess()
		{
			WlanModuleLock = new ReaderWriterLock();
			WlanAdapters = new List<INetworkAdapter>();

			Manager = null;

			linkedLock = new object();
			linked = false;

			LogMessage(TraceLevel.Info, "WDA: created");
		}
		static WlanDeviceAccess()
		{
			singletonLock = new object();
			singleton = null;
		}

		public void LinkToObjects(INetworkAdapterManager manager)
		{
			lock (linkedLock) {
				// A repeated call throws even with the same manager, and a null manager is
				// reported only if not yet linked.
				if (linked || Manager != null) {
					throw new InvalidOperationException("already linked");
				}
				if (manager == null) {
					throw new ArgumentNullException("manager");
				}

				Manager = manager;
				linked = true;
			}
			LogMessage(TraceLevel.Info, "WDA: linked");
		}

		public void HandleChanges(object sender, NetworkAdapterManagerEventArgs args)
		{
			// are we called by the ThreadPool?
			// when changes occur these handlers are called
			// and then not expected to check for Linked == true
			bool calledFromThreadPool = Thread.CurrentThread.IsThreadPoolThread;
			// Unlinked pool-thread calls are logged and dropped, while direct callers get
			// CheckLinked's exception. The same flag later chooses between logging and rethrowing
			// refresh errors.
			if (calledFromThreadPool) {
				if (!Linked) {
					LogMessage(TraceLevel.Error, "WDA-HandleChanges: not linked yet");
					return;
				}
			}
			else {
				CheckLinked();
			}



			// do we really handle these changes (does this sender belongs to us)
			var manager = sender as INetworkAdapterManager;
			if (manager == null) {
				LogMessage(TraceLevel.Warning, "WDA-HandleChanges: not manager");
				return;
			}
			// Notifications from any manager other than the linked one are logged and ignored.
			if (!Manager.Equals(manager)) {
				LogMessage(TraceLevel.Warning, "WDA-HandleChanges: wrong manager");
				return;
			}
			if (args == null) {
				LogMessage(TraceLevel.Warning, "WDA-HandleChanges: wrong args");
				return;
			}


			// ignore all NetworkAdapterManager changes that do not change us
			if ((args.Change & RelevantWlanChange) == NetworkAdapterManagerChange.None)
				return;

			
			
			// use the writer lock as we define a new values            
			WlanModuleLock.AcquireWriterLock(Timeout.Infinite);  // wait forever
			try {
				// Errors from the refresh or the event dispatch are logged on pool threads and
				// rethrown otherwise; the outer finally releases the writer lock either way.
				try {
					// update the adapters' lists
					Manager.GetWlanAdapters(WlanAdapters);

					// publish changes to outer
					// actually we cause two events (WlanChanged and WlanInfoChanged) when got a info change
					// but well... we need to inform the caller about the fact that things changed
					WlanDeviceAccessChange change = WlanDeviceAccessChange.None;

					// Seven manager flags map one-to-one to same-named WlanDeviceAccessChange
					// flags. For example, WlanAP | LanInfo yields just WlanAP.
					if ((args.Change & NetworkAdapterManagerChange.WlanControl) != NetworkAdapterManagerChange.None) {
						change |= WlanDeviceAccessChange.WlanControl;
					}

					if ((args.Change & NetworkAdapterManagerChange.WlanAP) != NetworkAdapterManagerChange.None) {
						change |= WlanDeviceAccessChange.WlanAP;
					}

					if ((args.Change & NetworkAdapterManagerChange.WlanStatus) != NetworkAdapterManagerChange.None) {
						change |= WlanDeviceAccessChange.WlanStatus;
					}

					if ((args.Change & NetworkAdapterManagerChange.WlanInfo) != NetworkAdapterManagerChange.None) {
						change |= WlanDeviceAccessChange.WlanInfo;
					}

					if ((args.Change & NetworkAdapterManagerChange.WlanConfig) != NetworkAdapterManagerChange.None) {
						change |= WlanDeviceAccessChange.WlanConfig;
					}

					if ((args.Change & NetworkAdapterManagerChange.WlanConnection) != NetworkAdapterManagerChange.None) {
						change |= WlanDeviceAccessChange.WlanConnection;
					}

					if ((args.Change & NetworkAdapterManagerChange.WlanAdapters) != NetworkAdapterManagerChange.None) {
						change |= WlanDeviceAccessChange.WlanAdapters;
					}

					// just in case...
					if (change != WlanDeviceAccessChange.None) {
						AsyncUpdate(change);
					}
				}
				catch (Exception ex)
				{
					if (calledFromThreadPool) {
						LogException(ex);
					}
					else {
						throw;
					}
				}
			}
			finally {
				WlanModuleLock.ReleaseWriterLock();
			}
		}
		
		public void GetAdapters(IList<INetworkAdapter> adapters)
		{
			if (adapters == null) {
				throw new ArgumentNullException("adapters");
			}

			CheckLinked();

			WlanModuleLock.AcquireReaderLock(Timeout.Infinite);
			try {
				// The caller's list is emptied first, so it ends up holding exactly the cached
				// adapters, as references to the same objects.
				adapters.Clear();
				foreach (INetworkAdapter adapter in WlanAdapters) {
					adapters.Add(adapter);
				}
			}
			finally {
				WlanModuleLock.ReleaseReaderLock();
			}
		}
		public INetworkAdapter GetAdapter(Guid adapterUniqueId)
		{
			CheckLinked();

			WlanModuleLock.AcquireReaderLock(Timeout.Infinite);
			try {
				// Entries that are null are skipped; null is returned when no adapter matches the
				// UniqueId.
				foreach (INetworkAdapter adapter in WlanAdapters) {
					if (adapter != null) {
						if (adapter.UniqueId.Equals(adapterUniqueId)) {
							return adapter;
						}
					}
				}

				return null;
			}
			finally {
				WlanModuleLock.ReleaseReaderLock();
			}
		}

		protected virtual void CheckLinked()
		{
			if (Linked)
				return;

			throw new InvalidOperationException("not linked yet");			
		}
		protected virtual void AsyncUpdate(WlanDeviceAccessChange change) 
		{
			// WlanAdapters set is already updated (in parallel thread)
			WlanDeviceAccessEventArgs args = new WlanDeviceAccessEventArgs(DateTime.Now, change);
			// The event is raised for every update, before the log filter below is applied.
			DelegateHandler.AsyncInvoke(wlanModuleChanged, this, args);

			// filter this to prevent additional logs on getting ping status
			if ((change & IrrelevantLogMask) == 0)
				return;

			// Reached only when a flag other than WlanStatus and WlanConfig is set: WlanStatus
			// alone is not logged, but WlanStatus | WlanAP is.
			LogMessage(TraceLevel.Info, "WDA: WLAN module is updated ({0})", change);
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
