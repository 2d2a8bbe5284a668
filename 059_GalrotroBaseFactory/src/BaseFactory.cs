/*
 * Resolves a requested interface type to an object supplied by BaseDependencyInjector. It compares
 * typeof(T) against a fixed chain of interface types and returns the matching getter's result,
 * cast to T. Matching is by exact Type equality, so a base interface or an implementing class of a
 * listed interface does not match. Any type not in the chain ends in an ArgumentException whose
 * message includes the type name. The class also exposes one shared logger, created from
 * LoggerProvider with the "FACTORY" name when the class is initialized.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Base.CppInternals;
using Galrotro.Base.Internals;
using Galrotro.Common;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Base.Factory
{
    /// <summary>
    /// Provides means of retrieving objects from levels internal to process L
    /// </summary>
    public static class BaseFactory
    {
        // ReSharper disable InconsistentNaming

        private static readonly Logger factoryLogger = LoggerProvider.GetKnownLogger(KnownLoggerType.InternalComponent, "FACTORY");
        /// <summary>
        /// Gives other code in the assembly read-only access to the static logger field, so every
        /// caller shares the same Logger instance.
        /// </summary>
        internal static Logger FactoryLogger
        {
            get
            {
                return factoryLogger;
            }
        }

        /// <summary>
        /// Return requested object.
        /// </summary>
        /// <typeparam name="T">Type of object to return, usually an interface.</typeparam>
        /// <returns>Instance of the object, if it's of requested type or null otherwise.</returns>
        public static T GetInstanceOf<T>()
        {
            // The Type is computed once and then tested against each branch in order, and the
            // first match returns. For example, GetInstanceOf<IWin32Kernel32Dll>() fails six
            // comparisons and matches on the seventh.
            var requestedType = typeof(T);

            if ( requestedType == typeof(IL0DelegateHandler) )
            {
                // The cast goes through object because C# cannot convert a concrete return type
                // straight to an unconstrained T. The runtime cast throws InvalidCastException if
                // the returned object does not implement the requested type.
                return (T)(object) BaseDependencyInjector.GetDelegateHandler();
            }
            if ( requestedType == typeof(IWin32WlanapiDll) )
            {
                return (T)(object)BaseDependencyInjector.GetWlanapiDll();
            }
            if ( requestedType == typeof(IL0ProcessToServiceCommunicator) )
            {
                return (T)(object)BaseDependencyInjector.GetProcessToServiceCommunicator();
            }
            if ( requestedType == typeof(IWin32IphlpapiDll) )
            {
                return (T)(object)BaseDependencyInjector.GetIphlpapiDll();
            }
            if (requestedType == typeof (IL0ConflictingApplicationHandlerInService))
            {
                return (T)(object)BaseDependencyInjector.GetConflictingApplicationHandler();
            }
            if ( requestedType == typeof(IProductData) )
            {
                return (T) (object) BaseDependencyInjector.GetIProductData();
            }
            if ( requestedType == typeof(IWin32Kernel32Dll) )
            {
                return (T)(object)BaseDependencyInjector.GetKernel32Dll();
            }
            if ( requestedType == typeof(IWin32Rasapi32Dll) )
            {
                return (T)(object)BaseDependencyInjector.GetRasapi32Dll();
            }
            if ( requestedType == typeof(IWin32RasdlgDll) )
            {
                return (T)(object)BaseDependencyInjector.GetRasdlgDll();
            }
            if ( requestedType == typeof(IWin32NortelapiDll) )
            {
                return (T)(object)BaseDependencyInjector.GetNortelapiDll();
            }
            if ( requestedType == typeof(IWin32OperatingSystemMessagePump) )
            {
                return (T)(object)BaseDependencyInjector.GetOperatingSystemMessagePump();
            }
            if ( requestedType == typeof(IL0WmiHandler) )
            {
                return (T)(object)BaseDependencyInjector.GetWmiHandler();
            }
            // This interface and IL0NetworkAdapterConfigHandlerInService below both resolve to
            // GetNetworkAdapterConfigHandler. The object it returns must therefore implement
            // whichever of the two interfaces is requested, or the cast throws.
            if (requestedType == typeof(IL0NetworkAdapterConfigHandlerInProcess))
            {
                return (T)(object)BaseDependencyInjector.GetNetworkAdapterConfigHandler();
            }
            if (requestedType == typeof(IL0NetworkAdapterConfigHandlerInService))
            {
                return (T)(object)BaseDependencyInjector.GetNetworkAdapterConfigHandler();
            }
            // The six data interfaces from here to IOperatingSystemData each map to their own
            // getter.
            if (requestedType == typeof(IEnvironmentData))
            {
                return (T)(object)BaseDependencyInjector.GetEnvironmentData();
            }
            if (requestedType == typeof(ILanguageData))
            {
                return (T) (object) BaseDependencyInjector.GetILanguageData();
            }
            if (requestedType == typeof(IOpcoData))
            {
                return (T) (object) BaseDependencyInjector.GetIOpcoData();
            }
            if (requestedType == typeof(IFileSystemData))
            {
                return (T) (object) BaseDependencyInjector.GetIFileSystemData();
            }
            if (requestedType == typeof(IHardwareData))
            {
                return (T) (object) BaseDependencyInjector.GetIHardwareData();
            }
            if (requestedType == typeof(IOperatingSystemData))
            {
                return (T) (object) BaseDependencyInjector.GetIOperatingSystemData();
            }
            // Provider and communicator objects for service and process code are resolved in the
            // same way as the Win32 wrappers.
            if ( requestedType == typeof(IL0SynchronizedUpdaterProvider) )
            {
                return (T)(object)BaseDependencyInjector.GetSynchronizedUpdaterProvider();
            }
            if ( requestedType == typeof(IL0ServiceToProcessMainCommunicator) )
            {
                return (T) (object) BaseDependencyInjector.GetServiceToProcessMainCommunicator();
            }
            if (requestedType == typeof(IL0DeviceLookupTableHandler))
            {
                return (T)(object)BaseDependencyInjector.GetDeviceLookupTableHandler();
            }
            // The device-related wrappers for cfgmgr32 and setupapi sit next to the lookup table
            // handler, but each is still matched separately by exact type.
            if (requestedType == typeof(IWin32Cfgmgr32Dll))
            {
                return (T)(object)BaseDependencyInjector.GetCfgmgr32Dll();
            }
            if (requestedType == typeof(IWin32SetupapiDll))
            {
                return (T)(object)BaseDependencyInjector.GetSetupapiDll();
            }
            // Registry, operator and user settings come from separate getters, so requesting one
            // settings interface never returns another.
            if (requestedType == typeof(IL0GeneralRegistrySettings))
            {
                return (T)(object)BaseDependencyInjector.GetGeneralRegistrySettings();
            }
            if (requestedType == typeof(IL0OpcoSettings))
            {
                return (T)(object)BaseDependencyInjector.GetOpcoSettings();
            }
            if (requestedType == typeof(IL0UserSettings))
            {
                return (T)(object)BaseDependencyInjector.GetUserSettings();
            }
            if (requestedType == typeof(IL0PrerequisiteTracking))
            {
                return (T)(object)BaseDependencyInjector.GetPrerequisiteTracking();
            }
            if (requestedType == typeof(IWin32NetcfgxDll))
            {
                return (T)(object)BaseDependencyInjector.GetNetcfgxDll();
            }
            if (requestedType == typeof(IWin32NetCfgBinding))
            {
                return (T)(object)BaseDependencyInjector.GetWin32NetCfgBinding();
            }
            // This is the last mapping. Any type not matched by now reaches the ArgumentException
            // below, which means adding a new interface requires a new branch here.
            if (requestedType == typeof (IL0GlobalSettings))
            {
                return (T) (object) BaseDependencyInjector.GetGlobalSettings();
            }
            // ReSharper restore InconsistentNaming

            throw new ArgumentException("Required type not provided: " + requestedType);
        }
    }
}
