/*
 * Supplies the components that BaseConfigurator and other base code use, wired to their
 * dependencies. Native DLL wrappers, the delegate handler, WMI, routing-table and similar objects
 * come from each type's own GetObject, or from EnvironmentData.GetInstance, on every call. Ten
 * components are instead built on first request and cached in static fields, each guarded by its
 * own lock object. Both communicators are built from the delegate handler, the kernel32 wrapper,
 * the cached device-information and network-adapter handlers, and the routing-table and
 * conflicting-application handlers. Nothing in the class sets a cached field back to null, so the
 * first instance built is the one every later call returns.
 */
using Galrotro.Base.Contracts;
using Galrotro.Base.CppInternals.Cfgmgr32Dll;
using Galrotro.Base.CppInternals.IphlpapiDll;
using Galrotro.Base.CppInternals.NetCfgBinding;
using Galrotro.Base.CppInternals.NetcfgxDll;
using Galrotro.Base.CppInternals.NortelapiDll;
using Galrotro.Base.CppInternals.OperatingSystemMessagePump;
using Galrotro.Base.CppInternals.RasdlgDll;
using Galrotro.Base.CppInternals.Rasapi32Dll;
using Galrotro.Base.CppInternals.SetupapiDll;
using Galrotro.Base.CppInternals.WlanapiDll;
using Galrotro.Base.Internals.ConflictingApplicationHandler;
using Galrotro.Base.Internals.CurrentDeviceInformation;
using Galrotro.Base.Internals.DelegateHandler;
using DelegateHandler = Galrotro.Base.Internals.DelegateHandler.DelegateHandler;
using Galrotro.Base.Internals.DeviceLookupTable;
using Galrotro.Base.Internals.GlobalSettings;
using Galrotro.Base.Internals.NetworkAdapterConfigHandler;
using Galrotro.Base.Internals.OpcoSettings;
using Galrotro.Base.Internals.PrerequisiteTracking;
using Galrotro.Base.Internals.RegistrySettings;
using Galrotro.Base.Internals.RoutingTableCommandHandler;
using Galrotro.Base.Internals.ServiceProcessCommunication;
using Galrotro.Base.Internals.SynchronizedUpdater;
using Galrotro.Base.Internals.UserSettings;
using Galrotro.Base.Internals.WmiHandler;
using Galrotro.Base.Win32;
using Galrotro.Platform;

namespace Galrotro.Base.Factory
{
    internal static class BaseDependencyInjector
    {
        /// <summary>
        /// Each cached component is paired with a lock object, and null means it is not built yet.
        /// Every read and write of such a field happens inside its own lock, so no other caller can
        /// read an instance while it is still being set up.
        /// </summary>
        private static NetworkAdapterConfigHandler networkAdapterConfigHandler = null;
        private static readonly object networkAdapterConfigHandlerLock = new object();
        private static CurrentDeviceInformationHandler currentDeviceInformationHandler = null;
        private static readonly object currentDeviceInformationHandlerLock = new object();
        private static ServiceToProcessMainCommunicator serviceToProcessMainCommunicator = null;
        private static readonly object serviceToProcessMainCommunicatorLock = new object();
        private static DeviceLookupTableHandler deviceLookupTableHandler = null;
        private static readonly object deviceLookupTableHandlerLock = new object();
        private static GeneralRegistrySettings generalRegistrySettings = null;
        private static readonly object generalRegistrySettingsLock = new object();
        private static OpcoSettings opcoSettings = null;
        private static readonly object opcoSettingsLock = new object();
        private static UserSettings userSettings = null;
        private static readonly object userSettingsLock = new object();
        private static ProcessToServiceCommunicator processToServiceCommunicator = null;
        private static readonly object processToServiceCommunicatorLock = new object();
        private static PrerequisiteTracking prerequisiteTracking = null;
        private static readonly object prerequisiteTrackingLock = new object();
        private static GlobalSettings globalSettings = null;
        private static readonly object globalSettingsLock = new object();

        /// <summary>
        /// Pass-through getters like this one hold no state in this class. Whether repeated calls
        /// return one shared instance is decided by the wrapped type's GetObject.
        /// </summary>
        internal static IphlpapiDll GetIphlpapiDll()
        {
            return IphlpapiDll.GetObject();
        }

        /// <summary>
        /// Resolves the delegate handler and prerequisite tracking and hands both to
        /// WlanapiDll.GetObject on every call. As a result, asking only for the WLAN wrapper also
        /// creates the cached PrerequisiteTracking if it does not exist yet.
        /// </summary>
        internal static WlanapiDll GetWlanapiDll()
        {
            IL0DelegateHandler delegateHandler = GetDelegateHandler();
            IL0PrerequisiteTracking prerequisiteTracking = GetPrerequisiteTracking();

            return WlanapiDll.GetObject(delegateHandler, prerequisiteTracking);
        }

        internal static ConflictingApplicationHandler GetConflictingApplicationHandler()
        {
            return ConflictingApplicationHandler.GetObject();
        }

        /// <summary>
        /// Private: only the two communicator getters use it, to supply their routing-table
        /// dependency.
        /// </summary>
        private static RoutingTableCommandHandler GetRoutingTableCommandHandler()
        {
            return RoutingTableCommandHandler.GetObject();
        }

        internal static Rasapi32Dll GetRasapi32Dll()
        {
            return Rasapi32Dll.GetObject();
        }

        internal static RasdlgDll GetRasdlgDll()
        {
            return RasdlgDll.GetObject();
        }

        internal static NortelapiDll GetNortelapiDll()
        {
            return NortelapiDll.GetObject();
        }

        /// <summary>
        /// Only the delegate handler is passed in. Whether BaseConfigurator's start and stop calls
        /// reach the same pump object is decided by OperatingSystemMessagePump.GetObject, not by a
        /// cache here.
        /// </summary>
        internal static OperatingSystemMessagePump GetOperatingSystemMessagePump()
        {
            IL0DelegateHandler delegateHandler = GetDelegateHandler();

            return OperatingSystemMessagePump.GetObject(delegateHandler);
        }

        /// <summary>
        /// Fetched anew on each call; GetNetworkAdapterConfigHandler links only the instance it
        /// receives when it first builds its handler.
        /// </summary>
        internal static WmiHandler GetWmiHandler()
        {
            return WmiHandler.GetObject();
        }

        /// <summary>
        /// Builds the handler once and links it to the WMI handler before returning it. Both steps
        /// happen inside the lock, so a thread waiting here gets the handler only after linking.
        /// The communicator getters call this while holding their own locks, so locks are always
        /// taken communicator first and then this one. Calling a communicator getter while holding
        /// this lock would reverse that order and could deadlock.
        /// </summary>
        internal static NetworkAdapterConfigHandler GetNetworkAdapterConfigHandler()
        {
            lock (networkAdapterConfigHandlerLock)
            {
                if (networkAdapterConfigHandler == null)
                {
                    IL0WmiHandler wmiHandler = GetWmiHandler();

                    networkAdapterConfigHandler = new NetworkAdapterConfigHandler();
                    networkAdapterConfigHandler.LinkToObjects(wmiHandler);
                }

                return networkAdapterConfigHandler;
            }
        }

        /// <summary>
        /// Asked again on every call. Each of the I...Data getters below reads one property from it
        /// through the IEnvironmentData interface.
        /// </summary>
        internal static EnvironmentData GetEnvironmentData()
        {
            return EnvironmentData.GetInstance();
        }

        internal static ILanguageData GetILanguageData()
        {
            IEnvironmentData environmentData = GetEnvironmentData();

            return environmentData.Languages;
        }

        internal static IOpcoData GetIOpcoData()
        {
            IEnvironmentData environmentData = GetEnvironmentData();

            return environmentData.Opco;
        }

        internal static IFileSystemData GetIFileSystemData()
        {
            IEnvironmentData environmentData = GetEnvironmentData();

            return environmentData.FileSystem;
        }

        internal static IHardwareData GetIHardwareData()
        {
            IEnvironmentData environmentData = GetEnvironmentData();

            return environmentData.Hardware;
        }

        internal static IOperatingSystemData GetIOperatingSystemData()
        {
            IEnvironmentData environmentData = GetEnvironmentData();

            return environmentData.OperatingSystem;
        }

        internal static IProductData GetIProductData()
        {
            IEnvironmentData environmentData = GetEnvironmentData();

            return environmentData.Product;
        }

        internal static SynchronizedUpdaterProvider GetSynchronizedUpdaterProvider()
        {
            return SynchronizedUpdaterProvider.GetObject();
        }

        /// <summary>
        /// The using alias at the top makes DelegateHandler mean the class rather than the
        /// namespace of the same name, so this return type and the GetObject call resolve.
        /// </summary>
        internal static DelegateHandler GetDelegateHandler()
        {
            return DelegateHandler.GetObject();
        }

        internal static Kernel32Dll GetKernel32Dll()
        {
            return Kernel32Dll.GetObject();
        }

        /// <summary>
        /// Private: the cached handler is given only to the two communicators, so both share this
        /// single instance.
        /// </summary>
        private static CurrentDeviceInformationHandler GetCurrentDeviceInformationHandler()
        {
            lock (currentDeviceInformationHandlerLock)
            {
                if (currentDeviceInformationHandler == null)
                {
                    currentDeviceInformationHandler = new CurrentDeviceInformationHandler();
                }

                return currentDeviceInformationHandler;
            }
        }

        /// <summary>
        /// Collects all six dependencies first, then creates the communicator with a parameterless
        /// constructor and supplies them through LinkToObjects. The field is set before linking,
        /// but every read happens under this lock. It shares the device-information and
        /// network-adapter handlers with ProcessToServiceCommunicator.
        /// </summary>
        internal static ServiceToProcessMainCommunicator GetServiceToProcessMainCommunicator()
        {
            lock (serviceToProcessMainCommunicatorLock)
            {
                if (serviceToProcessMainCommunicator == null)
                {
                    IL0DelegateHandler delegateHandler = GetDelegateHandler();
                    IWin32Kernel32Dll win32Kernel32Dll = GetKernel32Dll();
                    Galrotro.Base.Interfaces.ICurrentDeviceInformationHandler currentDeviceInformationHandler = GetCurrentDeviceInformationHandler();
                    Galrotro.Base.Interfaces.INetworkAdapterConfigHandler networkAdapterConfigHandler = GetNetworkAdapterConfigHandler();
                    Galrotro.Base.Interfaces.IRoutingTableCommandHandler routingTableCommandHandler = GetRoutingTableCommandHandler();
                    Galrotro.Base.Interfaces.IConflictingApplicationHandler conflictingApplicationHandler = GetConflictingApplicationHandler();

                    serviceToProcessMainCommunicator = new ServiceToProcessMainCommunicator();
                    serviceToProcessMainCommunicator.LinkToObjects(
                        delegateHandler,
                        win32Kernel32Dll,
                        currentDeviceInformationHandler,
                        networkAdapterConfigHandler,
                        routingTableCommandHandler,
                        conflictingApplicationHandler);
                }

                return serviceToProcessMainCommunicator;
            }
        }

        /// <summary>
        /// Created without dependencies on first request. If the constructor throws, the exception
        /// leaves the lock, the field stays null, and the next call tries again; the same holds for
        /// each lazy getter here.
        /// </summary>
        internal static DeviceLookupTableHandler GetDeviceLookupTableHandler()
        {
            lock (deviceLookupTableHandlerLock)
            {
                if (deviceLookupTableHandler == null)
                {
                    deviceLookupTableHandler = new DeviceLookupTableHandler();
                }

                return deviceLookupTableHandler;
            }
        }

        /// <summary>
        /// Cfgmgr32Dll and SetupapiDll are not used by any other getter in this class; they are
        /// only handed out to callers.
        /// </summary>
        internal static Cfgmgr32Dll GetCfgmgr32Dll()
        {
            return Cfgmgr32Dll.GetObject();
        }

        internal static SetupapiDll GetSetupapiDll()
        {
            return SetupapiDll.GetObject();
        }

        /// <summary>
        /// GeneralRegistrySettings, OpcoSettings and UserSettings below use the same lazy pattern
        /// with parameterless construction. The first call to each getter is where their
        /// construction cost is paid.
        /// </summary>
        internal static GeneralRegistrySettings GetGeneralRegistrySettings()
        {
            lock (generalRegistrySettingsLock)
            {
                if (generalRegistrySettings == null)
                {
                    generalRegistrySettings = new GeneralRegistrySettings();
                }

                return generalRegistrySettings;
            }
        }

        internal static OpcoSettings GetOpcoSettings()
        {
            lock (opcoSettingsLock)
            {
                if (opcoSettings == null)
                {
                    opcoSettings = new OpcoSettings();
                }

                return opcoSettings;
            }
        }

        internal static UserSettings GetUserSettings()
        {
            lock (userSettingsLock)
            {
                if (userSettings == null)
                {
                    userSettings = new UserSettings();
                }

                return userSettings;
            }
        }

        /// <summary>
        /// Unlike the service-to-process communicator, this one gets the same six dependencies
        /// through its constructor, so it is fully wired before the field is assigned.
        /// </summary>
        internal static ProcessToServiceCommunicator GetProcessToServiceCommunicator()
        {
            lock (processToServiceCommunicatorLock)
            {
                if (processToServiceCommunicator == null)
                {
                    IL0DelegateHandler delegateHandler = GetDelegateHandler();
                    IWin32Kernel32Dll win32Kernel32Dll = GetKernel32Dll();
                    Galrotro.Base.Interfaces.ICurrentDeviceInformationHandler currentDeviceInformationHandler = GetCurrentDeviceInformationHandler();
                    Galrotro.Base.Interfaces.INetworkAdapterConfigHandler networkAdapterConfigHandler = GetNetworkAdapterConfigHandler();
                    Galrotro.Base.Interfaces.IRoutingTableCommandHandler routingTableCommandHandler = GetRoutingTableCommandHandler();
                    Galrotro.Base.Interfaces.IConflictingApplicationHandler conflictingApplicationHandler = GetConflictingApplicationHandler();

                    processToServiceCommunicator = new ProcessToServiceCommunicator(
                        delegateHandler,
                        win32Kernel32Dll,
                        currentDeviceInformationHandler,
                        networkAdapterConfigHandler,
                        routingTableCommandHandler,
                        conflictingApplicationHandler);
                }

                return processToServiceCommunicator;
            }
        }

        /// <summary>
        /// Built with the delegate handler only. GetWlanapiDll also calls this getter, so the first
        /// WLAN request may be what creates the tracking object.
        /// </summary>
        internal static PrerequisiteTracking GetPrerequisiteTracking()
        {
            lock (prerequisiteTrackingLock)
            {
                if (prerequisiteTracking == null)
                {
                    IL0DelegateHandler delegateHandler = GetDelegateHandler();

                    prerequisiteTracking = new PrerequisiteTracking(delegateHandler);
                }

                return prerequisiteTracking;
            }
        }

        internal static NetcfgxDll GetNetcfgxDll()
        {
            return NetcfgxDll.GetObject();
        }

        internal static Win32NetCfgBinding GetWin32NetCfgBinding()
        {
            return Win32NetCfgBinding.GetObject();
        }

        /// <summary>
        /// The file-system data is read only when the settings object is first built. Later calls
        /// return the cached instance without passing in a new value from GetIFileSystemData.
        /// </summary>
        internal static GlobalSettings GetGlobalSettings()
        {
            lock (globalSettingsLock)
            {
                if (globalSettings == null)
                {
                    IFileSystemData fileSystemData = GetIFileSystemData();

                    globalSettings = new GlobalSettings(fileSystemData);
                }

                return globalSettings;
            }
        }
    }
}
