/*
 * Builds and hands out the objects that watch network adapters, manage the adapter list and serve
 * LAN and WLAN access, resolving their low-level services from BaseFactory. Two separate object
 * graphs exist. In one, each Get method creates its object lazily under its own lock, builds its
 * dependencies first and subscribes itself to their Changed event. The other is built in the
 * static constructor, and Configure switches its event wiring and polling on or off. In both,
 * change notifications flow from the awareness object to the master device manager and from there
 * to the LAN and WLAN accessors.
 */
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Interfaces;
using Galrotro.DeviceAccess.Internals.LanDeviceAccess;
using Galrotro.DeviceAccess.Internals.MasterDeviceManager;
using Galrotro.DeviceAccess.Internals.NetworkAdapterAwareness;
using Galrotro.DeviceAccess.Internals.WlanDeviceAccess;


namespace Galrotro.DeviceAccess.Factory
{
    /// <summary>
    /// Contains factory methods that supply singletons.
    /// Singletons are OBJECTS THAT CAN ONLY BE INSTANTIATED ONCE
    /// (Normally this is a bad pattern, 
    /// but in this case the hardware abstraction layer has also only one instance)
    /// </summary>
    internal static class NamDependencyInjector
    {

        

        /// <summary>
        /// Resolves from BaseFactory on every call with no caching here, so the getters below ask
        /// again each time they build an object.
        /// </summary>
        private static IL0SynchronizedUpdaterProvider GetIL0SynchronizedUpdaterProvider()
        {
            return BaseFactory.GetInstanceOf<IL0SynchronizedUpdaterProvider>();
        }
        

        private static IL0DelegateHandler GetIL0DelegateHandler()
        {
            return BaseFactory.GetInstanceOf<IL0DelegateHandler>();
        }
        

        private static IWin32IphlpapiDll GetIWin32IphlpapiDll()
        {
            return BaseFactory.GetInstanceOf<IWin32IphlpapiDll>();
        }


        private static IWin32WlanapiDll GetIWin32WlanapiDll()
        {
            return BaseFactory.GetInstanceOf<IWin32WlanapiDll>();
        }


        /// <summary>
        /// Cached instance for the lazy graph; null until GetNetworkAdapterAwareness first runs,
        /// then kept, since nothing in this class resets it.
        /// </summary>
        private static NetworkAdapterAwareness networkAdapterAwareness = null;
        private static readonly object networkAdapterAwarenessLock = new object();
        private static NetworkAdapterAwareness GetNetworkAdapterAwareness()
        {
            // Holding the lock around the null check means only one instance is created even when
            // several threads call at once, and every caller gets that same object.
            lock (networkAdapterAwarenessLock)
            {
                if (networkAdapterAwareness == null)
                {
                    var synchronizedUpdaterProvider = GetIL0SynchronizedUpdaterProvider();
                    var delegateHandler = GetIL0DelegateHandler();
                    var win32LibResolver = GetIWin32IphlpapiDll();

                    networkAdapterAwareness = new NetworkAdapterAwareness();
                    networkAdapterAwareness.LinkToObjects(synchronizedUpdaterProvider, delegateHandler, win32LibResolver);
                }
                return networkAdapterAwareness;
            }
        }



        private static MasterDeviceManager masterDeviceManager = null;
        private static readonly object masterDeviceManagerLock = new object();
        /// <summary>
        /// Builds the awareness object through its own getter, so a call here takes
        /// masterDeviceManagerLock and then networkAdapterAwarenessLock, always in that order.
        /// </summary>
        internal static MasterDeviceManager GetMasterDeviceManager()
        {
            lock (masterDeviceManagerLock)
            {
                if (masterDeviceManager == null)
                {
                    var synchronizedUpdaterProvider = GetIL0SynchronizedUpdaterProvider();
                    var delegateHandler = GetIL0DelegateHandler();
                    var win32IphlpapiLibHandler = GetIWin32IphlpapiDll();
                    var win32WlanapiLibResolver = GetIWin32WlanapiDll();
                    var networkAdapterAwareness = GetNetworkAdapterAwareness();

                    masterDeviceManager = new MasterDeviceManager();
                    masterDeviceManager.LinkToObjects(
                        synchronizedUpdaterProvider,
                        delegateHandler, win32IphlpapiLibHandler,
                        win32WlanapiLibResolver,
                        networkAdapterAwareness);

                    // Ask which network adapters have been enabled or disabled before
                    // The masterDeviceManager will subscribe the service tick of the awareness
                    networkAdapterAwareness.Changed += masterDeviceManager.HandleChanges;                                        
                }
                return masterDeviceManager;
            }
        }


        private static LanDeviceAccess lanDeviceAccess = null;
        private static readonly object lanDeviceAccessLock = new object();
        /// <summary>
        /// Creating the LAN accessor pulls in the master device manager, which in turn pulls in the
        /// awareness, so the locks are taken as lanDeviceAccessLock, then masterDeviceManagerLock,
        /// then networkAdapterAwarenessLock.
        /// </summary>
        internal static LanDeviceAccess GetLanDeviceAccess()
        {
            lock (lanDeviceAccessLock)
            {
                if (lanDeviceAccess == null)
                {
                    var delegateHandler = GetIL0DelegateHandler();
                    var masterDeviceManager = GetMasterDeviceManager();
                    lanDeviceAccess = new LanDeviceAccess();
                    lanDeviceAccess.LinkToObjects(delegateHandler, masterDeviceManager);

                    // ask for update of available lan interfaces
                    masterDeviceManager.Changed += lanDeviceAccess.HandleChanges;
                }
                return lanDeviceAccess;
            }
        }



        private static WlanDeviceAccess wlanDeviceAccess = null;
        private static readonly object wlanDeviceAccessLock = new object();
        /// <summary>
        /// Follows the same pattern as GetLanDeviceAccess, and both accessors share the one master
        /// device manager. Each accessor adds its own HandleChanges to the manager's Changed event,
        /// so once both exist, one change notifies both.
        /// </summary>
        internal static WlanDeviceAccess GetWlanDeviceAccess()
        {
            lock (wlanDeviceAccessLock)
            {
                if (wlanDeviceAccess == null)
                {
                    var delegateHandler = GetIL0DelegateHandler();
                    var masterDeviceManager = GetMasterDeviceManager();
                    wlanDeviceAccess = new WlanDeviceAccess();
                    wlanDeviceAccess.LinkToObjects(delegateHandler, masterDeviceManager);

                    // ask for update of available wlan interfaces
                    masterDeviceManager.Changed += wlanDeviceAccess.HandleChanges;
                }
                return wlanDeviceAccess;
            }
        }


        /// <summary>
        /// Runs once, before the first use of any static member, and builds the second graph: it
        /// creates and links all four objects but subscribes no event and starts no polling, which
        /// is left to Configure. If a BaseFactory lookup throws here, the type fails to initialize
        /// and every later access throws TypeInitializationException.
        /// </summary>
        static NamDependencyInjector()
        {
            var win32LibResolver = BaseFactory.GetInstanceOf<IWin32IphlpapiDll>();
            var wlanLibResolver = BaseFactory.GetInstanceOf<IWin32WlanapiDll>();
            var synchronizedUpdaterProvider = BaseFactory.GetInstanceOf<IL0SynchronizedUpdaterProvider>();
            var delegateHandler = BaseFactory.GetInstanceOf<IL0DelegateHandler>();

            oldAwareness = new NetworkAdapterAwareness();
            oldManager = new MasterDeviceManager();
            oldLanDeviceAccess = new LanDeviceAccess();
            oldWlanDeviceAccess = new WlanDeviceAccess();

            oldAwareness.LinkToObjects(synchronizedUpdaterProvider, delegateHandler, win32LibResolver);
            // The manager is linked to the awareness object created just above, the same
            // dependency order that GetMasterDeviceManager uses.
            oldManager.LinkToObjects(synchronizedUpdaterProvider, delegateHandler, win32LibResolver, wlanLibResolver, oldAwareness);

            oldLanDeviceAccess.LinkToObjects(delegateHandler, oldManager);
            oldWlanDeviceAccess.LinkToObjects(delegateHandler, oldManager);
        }

        /// <summary>
        /// Readonly and assigned only in the static constructor, so these objects stay apart from
        /// the lazily cached instances and are never replaced.
        /// </summary>
        private static readonly NetworkAdapterAwareness oldAwareness;
        private static readonly MasterDeviceManager oldManager;
        private static readonly LanDeviceAccess oldLanDeviceAccess;
        private static readonly WlanDeviceAccess oldWlanDeviceAccess;

        /// <summary>
        /// Returns the eagerly built LAN accessor as its interface; it receives adapter updates
        /// only while Configure has management switched on.
        /// </summary>
        internal static IL1LanDeviceAccess OldGetLanDeviceAccess()
        {
            return oldLanDeviceAccess;
        }

        internal static IL1WlanDeviceAccess OldGetWlanDeviceAccess()
        {
            return oldWlanDeviceAccess;
        }

        /// <summary>
        /// Switches the eagerly built graph on or off as a whole. When switching on, the handlers
        /// are subscribed and the manager receives the known adapters before either poller starts,
        /// so changes from the first poll already reach the handlers. Each enabling call adds one
        /// more subscription per handler, because C# events keep duplicates. Each disabling call
        /// stops both pollers and then removes one subscription per handler; removing a handler
        /// that was never subscribed has no effect.
        /// </summary>
        internal static void Configure(NamConfiguration config)
        {
            if (config.IsNetworkAdapterManagementActive)
            {
                // Ask which network adapters have been enabled or disabled before
                // The masterDeviceManager will subscribe the service tick of the awareness
                oldAwareness.Changed += oldManager.HandleChanges;
                // ask for update of available lan interfaces
                oldManager.Changed += oldLanDeviceAccess.HandleChanges;
                oldManager.Changed += oldWlanDeviceAccess.HandleChanges;

                oldManager.Configure(config.KnownAdapters);

                // after subscription, let all interested threads query the active adapters
                oldManager.StartUpdatingNetworkAdapterList(config.NetworkAdapterManagerInterval);
                // The manager's update loop is started before the awareness poller, and each gets
                // its own interval from the configuration.
                oldAwareness.StartUpdatingAdapterInfoList(config.NetworkAdapterAwarenessInterval);
            }
            else
            {
                // stop polling the adapter awareness
                oldAwareness.StopUpdatingAdapterInfoList();
                // stop updating the list of adapters
                oldManager.StopUpdatingNetworkAdapterList();

                // Handlers are detached only after both pollers have been told to stop.
                oldAwareness.Changed -= oldManager.HandleChanges;
                oldManager.Changed -= oldLanDeviceAccess.HandleChanges;
                oldManager.Changed -= oldWlanDeviceAccess.HandleChanges;                
            }
        }
    }
}
