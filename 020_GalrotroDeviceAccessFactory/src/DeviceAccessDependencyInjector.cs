/*
 * Builds and caches the process-wide instances of the device access modules. Each getter takes its
 * own lock object, creates the instance on the first call, links it to base-layer dependencies
 * obtained from BaseFactory and wires any event subscriptions; later calls return the same
 * instance. The LAN, WLAN and location getters depend on the master device manager and call
 * GetMasterDeviceManager while still holding their own lock, so its lock nests inside theirs. The
 * SDK-dependent interfaces are not cached here; they are obtained from one shared
 * SdkDependentFactory.
 */
using Galrotro.DeviceAccess.Internals.MasterDeviceManager;

namespace Galrotro.DeviceAccess.Factory
{
	internal static class DeviceAccessDependencyInjector
	{
		/// <summary>
		/// Stays null until the first call to GetNetworkAdapterAwareness. It is only read or
		/// written under networkAdapterAwarenessLock.
		/// </summary>
		static DeviceAccess.Internals.NetworkAdapterAwareness.NetworkAdapterAwareness networkAdapterAwareness = null;
		static readonly object networkAdapterAwarenessLock = new object();

		internal static DeviceAccess.Internals.NetworkAdapterAwareness.NetworkAdapterAwareness GetNetworkAdapterAwareness()
		{
			lock (networkAdapterAwarenessLock)
			{
				// The null check and the creation both happen inside the lock. Concurrent first
				// calls therefore build a single instance, and the other callers receive that
				// instance.
				if (networkAdapterAwareness == null)
				{
					Base.Contracts.IL0SynchronizedUpdaterProvider il0SynchronizedUpdaterProvider = GetIL0SynchronizedUpdaterProvider();
					Base.Contracts.IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
					Base.Contracts.IWin32IphlpapiDll il0IphlpapiDll = GetIWin32IphlpapiDll();

					networkAdapterAwareness = new DeviceAccess.Internals.NetworkAdapterAwareness.NetworkAdapterAwareness();
					// LinkToObjects runs before the lock is released, so other threads calling
					// this getter only receive an instance that is already linked.
					networkAdapterAwareness.LinkToObjects(il0SynchronizedUpdaterProvider, il0DelegateHandler, il0IphlpapiDll);
				}

				return networkAdapterAwareness;
			}
		}


		/// <summary>
		/// Shared by the LAN, WLAN and location modules, which all link to this single instance.
		/// </summary>
		static MasterDeviceManager masterDeviceManager = null;
		static readonly object masterDeviceManagerLock = new object();

		internal static MasterDeviceManager GetMasterDeviceManager()
		{
			lock (masterDeviceManagerLock)
			{
				if (masterDeviceManager == null)
				{
					Base.Contracts.IL0SynchronizedUpdaterProvider il0SynchronizedUpdaterProvider = GetIL0SynchronizedUpdaterProvider();
					Base.Contracts.IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
					Base.Contracts.IWin32IphlpapiDll il0IphlpapiDll = GetIWin32IphlpapiDll();
					Base.Contracts.IWin32WlanapiDll il0WlanapiDll = GetIWin32WlanapiDll();
					Base.Contracts.IL0ProcessToServiceCommunicator il0ProcessToServiceCommunicator = GetIL0ProcessToServiceCommunicator();

					masterDeviceManager = new DeviceAccess.Internals.MasterDeviceManager.MasterDeviceManager();
					// The manager gets two dependencies more than the network adapter awareness
					// module: the WLAN wrapper and the process-to-service communicator.
					masterDeviceManager.LinkToObjects(il0SynchronizedUpdaterProvider, il0DelegateHandler, il0IphlpapiDll, il0WlanapiDll, il0ProcessToServiceCommunicator);

					// These subscriptions are made only in the creation branch, so each handler is
					// attached once for the life of the cached manager. The manager then reacts to
					// LoadedChanged from the WLAN wrapper and to DeviceInformationChanged from the
					// communicator.
					il0WlanapiDll.LoadedChanged += masterDeviceManager.OnLoadedChanged;
					il0ProcessToServiceCommunicator.DeviceInformationChanged += masterDeviceManager.OnDeviceInformationChanged;

				}

				return masterDeviceManager;
			}
		}


		static DeviceAccess.Internals.LanDeviceAccess.LanDeviceAccess lanDeviceAccess = null;
		static readonly object lanDeviceAccessLock = new object();

		internal static DeviceAccess.Internals.LanDeviceAccess.LanDeviceAccess GetLanDeviceAccess()
		{
			lock (lanDeviceAccessLock)
			{
				if (lanDeviceAccess == null)
				{
					Base.Contracts.IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
					// This call is made while lanDeviceAccessLock is held, so
					// masterDeviceManagerLock is taken second. GetMasterDeviceManager takes no
					// other lock of this class, so this nesting cannot loop back to the LAN lock.
					DeviceAccess.Internals.MasterDeviceManager.MasterDeviceManager masterDeviceManager = GetMasterDeviceManager();
					lanDeviceAccess = new DeviceAccess.Internals.LanDeviceAccess.LanDeviceAccess();
					lanDeviceAccess.LinkToObjects(il0DelegateHandler, masterDeviceManager);

					// The LAN layer receives Changed notifications from the same manager it was
					// linked to. The subscription is made once, when the layer is created.
					masterDeviceManager.Changed += lanDeviceAccess.HandleChanges;
				}

				return lanDeviceAccess;
			}
		}


		static DeviceAccess.Internals.WlanDeviceAccess.WlanDeviceAccess wlanDeviceAccess = null;
		static readonly object wlanDeviceAccessLock = new object();

		internal static DeviceAccess.Internals.WlanDeviceAccess.WlanDeviceAccess GetWlanDeviceAccess()
		{
			lock (wlanDeviceAccessLock)
			{
				if (wlanDeviceAccess == null)
				{
					Base.Contracts.IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
					// Same nesting as in the LAN getter: wlanDeviceAccessLock is held while the
					// manager's lock is taken.
					DeviceAccess.Internals.MasterDeviceManager.MasterDeviceManager masterDeviceManager = GetMasterDeviceManager();
					wlanDeviceAccess = new DeviceAccess.Internals.WlanDeviceAccess.WlanDeviceAccess();
					wlanDeviceAccess.LinkToObjects(il0DelegateHandler, masterDeviceManager);

					// The LAN and WLAN layers both subscribe to the single manager's Changed
					// event, so one change notifies both once each has been created.
					masterDeviceManager.Changed += wlanDeviceAccess.HandleChanges;
				}

				return wlanDeviceAccess;
			}
		}


		static DeviceAccess.Internals.RasDeviceAccess.Rasapi dialUpHandler = null;
		static readonly object dialUpHandlerLock = new object();

		/// <summary>
		/// The dial-up and Microsoft VPN handlers are two separate cached Rasapi objects. They are
		/// built from the same three Win32 wrappers, but through different static creation methods.
		/// </summary>
		internal static DeviceAccess.Internals.RasDeviceAccess.Rasapi GetIL1DialUpHandler()
		{
			lock (dialUpHandlerLock)
			{
				if (dialUpHandler == null)
				{
					Base.Contracts.IWin32Kernel32Dll il0Kernel32Dll = GetIWin32Kernel32Dll();
					Base.Contracts.IWin32Rasapi32Dll il0Rasapi32Dll = GetIWin32Rasapi32Dll();
					Base.Contracts.IWin32RasdlgDll il0RasdlgDll = GetIWin32RasdlgDll();

					dialUpHandler = DeviceAccess.Internals.RasDeviceAccess.Rasapi.GetDialUpHandler(il0Kernel32Dll, il0Rasapi32Dll, il0RasdlgDll);
				}

				return dialUpHandler;
			}
		}


		static DeviceAccess.Internals.RasDeviceAccess.Rasapi microsoftVpnHandler = null;
		static readonly object microsoftVpnHandlerLock = new object();

		/// <summary>
		/// Returns the instance through the IL1MicrosoftVpnHandler contract, although the cached
		/// field is typed Rasapi.
		/// </summary>
		internal static Contracts.IL1MicrosoftVpnHandler GetIL1MicrosoftVpnHandler()
		{
			lock (microsoftVpnHandlerLock)
			{
				if (microsoftVpnHandler == null)
				{
					Base.Contracts.IWin32Kernel32Dll il0Kernel32Dll = GetIWin32Kernel32Dll();
					Base.Contracts.IWin32Rasapi32Dll il0Rasapi32Dll = GetIWin32Rasapi32Dll();
					Base.Contracts.IWin32RasdlgDll il0RasdlgDll = GetIWin32RasdlgDll();

					microsoftVpnHandler = DeviceAccess.Internals.RasDeviceAccess.Rasapi.GetMicrosoftVpnHandler(il0Kernel32Dll, il0Rasapi32Dll, il0RasdlgDll);
				}

				return microsoftVpnHandler;
			}
		}


		static SdkDependentFactory sdkDependentFactory = null;
		static readonly object sdkDependentFactoryLock = new object();

		/// <summary>
		/// The device SDK libraries (IMobileDeviceAccessProviders) and the SDK-dependent interfaces:
		/// phonebook, AT, USSD, mobile device access and SMS are served from the library it has
		/// loaded, through wrappers that stay the same when the library is switched.
		/// </summary>
		internal static SdkDependentFactory GetSdkDependentFactory()
		{
			lock (sdkDependentFactoryLock)
			{
				// Created without any dependencies. The lock only ensures that a single factory
				// exists, so all SDK-dependent interfaces come from that one factory.
				if (sdkDependentFactory == null)
				{
					sdkDependentFactory = new SdkDependentFactory();
				}

				return sdkDependentFactory;
			}
		}


		/// <summary>
		/// These pass-through getters take sdkDependentFactoryLock only briefly to obtain the
		/// factory. GetInstanceOf is then called after that lock has been released.
		/// </summary>
		internal static Contracts.IL1PhonebookHandler GetPhonebookHandler()
		{
			return GetSdkDependentFactory().GetInstanceOf<Contracts.IL1PhonebookHandler>();
		}


		internal static Contracts.IL1AtCommands GetAtCommands()
		{
			return GetSdkDependentFactory().GetInstanceOf<Contracts.IL1AtCommands>();
		}


		/// <summary>
		/// Not cached here; SdkDependentFactory decides whether an instance is reused.
		/// </summary>
		internal static Contracts.IL1UssdCommands GetUssdCommands()
		{
			return GetSdkDependentFactory().GetInstanceOf<Contracts.IL1UssdCommands>();
		}


		internal static Contracts.IL1MobileDeviceAccess GetalvoZoDeviceAccess()
		{
			return GetSdkDependentFactory().GetInstanceOf<Contracts.IL1MobileDeviceAccess>();
		}


		internal static Contracts.IL1SmsHandler GetSmsHandler()
		{
			return GetSdkDependentFactory().GetInstanceOf<Contracts.IL1SmsHandler>();
		}


		static DeviceAccess.Internals.AsyncCallProvider.AsyncCallProvider asyncCallProvider = null;
		static readonly object asyncCallProviderLock = new object();

		internal static DeviceAccess.Internals.AsyncCallProvider.AsyncCallProvider GetAsyncCallProvider()
		{
			lock (asyncCallProviderLock)
			{
				if (asyncCallProvider == null)
				{
					Base.Contracts.IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
					// The delegate handler is given through the constructor here, instead of
					// through a LinkToObjects call after construction.
					asyncCallProvider = new DeviceAccess.Internals.AsyncCallProvider.AsyncCallProvider(il0DelegateHandler);
				}

				return asyncCallProvider;
			}
		}


		static IndependentalvoZoConnectionServices mobileConnectionServices = null;
		static readonly object mobileConnectionServicesLock = new object();

		internal static IndependentalvoZoConnectionServices GetMobileConnectionServices()
		{
			lock (mobileConnectionServicesLock)
			{
				if (mobileConnectionServices == null)
				{
					// Created with no dependencies; the lock only ensures a single instance is
					// created.
					mobileConnectionServices = new IndependentalvoZoConnectionServices();
				}

				return mobileConnectionServices;
			}
		}


		static IndependentalvoZoDeviceAccessExtras mobileDeviceAccessExtras = null;
		static readonly object mobileDeviceAccessExtrasLock = new object();

		internal static IndependentalvoZoDeviceAccessExtras GetMobileDeviceAccessExtras()
		{
			lock (mobileDeviceAccessExtrasLock)
			{
				if (mobileDeviceAccessExtras == null)
				{
					Base.Contracts.IL0DelegateHandler il0DelegateHandler = GetIL0DelegateHandler();
					// Receives the delegate handler through its constructor, like the async call
					// provider.
					mobileDeviceAccessExtras = new IndependentalvoZoDeviceAccessExtras(il0DelegateHandler);
				}

				return mobileDeviceAccessExtras;
			}
		}


		static DeviceAccess.Internals.LocationHandler.LocationHandler locationHandler = null;
		static readonly object locationHandlerLock = new object();

		internal static DeviceAccess.Internals.LocationHandler.LocationHandler GetLocationHandler()
		{
			lock (locationHandlerLock)
			{
				if (locationHandler == null)
				{
					DeviceAccess.Internals.MasterDeviceManager.MasterDeviceManager masterDeviceManager = GetMasterDeviceManager();
					// Calling GetMasterDeviceManager here creates the manager, together with its
					// event wiring, if no other getter has created it yet.
					locationHandler = new DeviceAccess.Internals.LocationHandler.LocationHandler(masterDeviceManager);
				}

				return locationHandler;
			}
		}


		/// <summary>
		/// The base-layer getters below go straight to BaseFactory on every call, without caching
		/// or locking here. Whether the returned instance is shared is decided by BaseFactory.
		/// </summary>
		private static Base.Contracts.IL0SynchronizedUpdaterProvider GetIL0SynchronizedUpdaterProvider()
		{
			return Base.Factory.BaseFactory.GetInstanceOf<Base.Contracts.IL0SynchronizedUpdaterProvider>();
		}


		private static Base.Contracts.IL0DelegateHandler GetIL0DelegateHandler()
		{
			return Base.Factory.BaseFactory.GetInstanceOf<Base.Contracts.IL0DelegateHandler>();
		}


		private static Base.Contracts.IWin32IphlpapiDll GetIWin32IphlpapiDll()
		{
			return Base.Factory.BaseFactory.GetInstanceOf<Base.Contracts.IWin32IphlpapiDll>();
		}


		private static Base.Contracts.IWin32WlanapiDll GetIWin32WlanapiDll()
		{
			return Base.Factory.BaseFactory.GetInstanceOf<Base.Contracts.IWin32WlanapiDll>();
		}


		private static Base.Contracts.IWin32Kernel32Dll GetIWin32Kernel32Dll()
		{
			return Base.Factory.BaseFactory.GetInstanceOf<Base.Contracts.IWin32Kernel32Dll>();
		}


		private static Base.Contracts.IWin32Rasapi32Dll GetIWin32Rasapi32Dll()
		{
			return Base.Factory.BaseFactory.GetInstanceOf<Base.Contracts.IWin32Rasapi32Dll>();
		}


		private static Base.Contracts.IWin32RasdlgDll GetIWin32RasdlgDll()
		{
			return Base.Factory.BaseFactory.GetInstanceOf<Base.Contracts.IWin32RasdlgDll>();
		}


		/// <summary>
		/// Provide instance of <see cref="Base.Contracts.IL0ProcessToServiceCommunicator"/>
		/// </summary>
		/// <returns>instance which implements <see cref="Base.Contracts.IL0ProcessToServiceCommunicator"/></returns>
		private static Base.Contracts.IL0ProcessToServiceCommunicator GetIL0ProcessToServiceCommunicator()
		{
			return Base.Factory.BaseFactory.GetInstanceOf<Base.Contracts.IL0ProcessToServiceCommunicator>();
		}
	}
}
