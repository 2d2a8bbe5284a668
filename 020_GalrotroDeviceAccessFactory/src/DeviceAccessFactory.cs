/*
 * Public entry point that hands out device access interfaces by type. GetInstanceOf compares the
 * requested type against each supported contract in turn and forwards to the matching
 * DeviceAccessDependencyInjector getter. Repeated requests therefore return the cached instance
 * wherever the injector caches one. The static constructor sets up FactoryLogger, which
 * DeviceAccessConfigurator also writes to.
 */
using System;

using Galrotro.LogEngine;

using Galrotro.DeviceAccess.Contracts;
using Galrotro.DeviceAccess.Internals.MasterDeviceManager;
using Galrotro.DeviceAccess.Jalnetia;
using Galrotro.DeviceAccess.Internals.LocationHandler;
using Galrotro.DeviceAccess.Internals.LanDeviceAccess;
using Galrotro.DeviceAccess.Internals.WlanDeviceAccess;
using Galrotro.DeviceAccess.Internals.NetworkAdapterAwareness;
using Galrotro.DeviceAccess.Internals.RasDeviceAccess;



namespace Galrotro.DeviceAccess.Factory
{
	public static class DeviceAccessFactory
	{
		/// <summary>
		/// For internal tracing purposes
		/// </summary>
		internal static Galrotro.LogEngine.Logger FactoryLogger { get; private set; }


		/// <summary>
		/// Runs once, before the first use of any member of this class, so FactoryLogger is set
		/// before GetInstanceOf runs or the configurator logs.
		/// </summary>
		static DeviceAccessFactory()
		{
			FactoryLogger = LoggerProvider.GetKnownLogger( KnownLoggerType.Factory, "FACTORY" );
		}


		/// <summary>
		/// API call
		/// </summary>
		/// <typeparam name="T">interface to provide</typeparam>
		/// <returns>instance of T</returns>
		public static T GetInstanceOf<T>()
		{
			// Matching uses exact type equality. A request for a concrete class, or for another
			// interface that the instance also implements, falls through to the exception at the
			// end.
			Type requestedType = typeof( T );

			// The double cast through object is needed because the compiler cannot convert a
			// concrete return type directly to the type parameter T. At run time the cast succeeds
			// because the returned instance implements the contract that was just tested.
			if (requestedType == typeof( IL1PhonebookHandler ))
				return (T) (object) DeviceAccessDependencyInjector.GetPhonebookHandler();

			if (requestedType == typeof( IL1AtCommands ))
				return (T) (object) DeviceAccessDependencyInjector.GetAtCommands();

			if (requestedType == typeof( IL1UssdCommands ))
				return (T) (object) DeviceAccessDependencyInjector.GetUssdCommands();

			if (requestedType == typeof( IL1MobileDeviceAccess ))
				return (T) (object) DeviceAccessDependencyInjector.GetalvoZoDeviceAccess();

			if (requestedType == typeof( IL1SmsHandler ))
				return (T) (object) DeviceAccessDependencyInjector.GetSmsHandler();

			if (requestedType == typeof( IL1LocationHandler ))
				return (T) (object) DeviceAccessDependencyInjector.GetLocationHandler();

			if (requestedType == typeof( IL1LanDeviceAccess ))
				return (T) (object) DeviceAccessDependencyInjector.GetLanDeviceAccess();

			if (requestedType == typeof( IL1WlanDeviceAccess ))
				return (T) (object) DeviceAccessDependencyInjector.GetWlanDeviceAccess();

			if (requestedType == typeof( IL1DialUpHandler ))
				return (T) (object) DeviceAccessDependencyInjector.GetIL1DialUpHandler();

			if (requestedType == typeof( IL1MicrosoftVpnHandler ))
				return (T) (object) DeviceAccessDependencyInjector.GetIL1MicrosoftVpnHandler();

			if (requestedType == typeof( IL1MasterDeviceManager ))
				return (T) (object) DeviceAccessDependencyInjector.GetMasterDeviceManager();

			if (requestedType == typeof( IL1NetworkAdapterAwareness ))
				return (T) (object) DeviceAccessDependencyInjector.GetNetworkAdapterAwareness();

			// Unlike the other SDK-dependent contracts, this providers collection is fetched
			// through a dedicated method of SdkDependentFactory rather than through its generic
			// GetInstanceOf.
			if (requestedType == typeof( IMobileDeviceAccessProviders ))
				return (T) (object) DeviceAccessDependencyInjector.GetSdkDependentFactory().GetalvoZoDeviceAccessProviders();

			if (requestedType == typeof( IL1AsyncCallProvider ))
				return (T) (object) DeviceAccessDependencyInjector.GetAsyncCallProvider();

			if (requestedType == typeof( IL1MobileConnectionServices ))
				return (T) (object) DeviceAccessDependencyInjector.GetMobileConnectionServices();

			if (requestedType == typeof( IMobileDeviceAccessExtras ))
				return (T) (object) DeviceAccessDependencyInjector.GetMobileDeviceAccessExtras();


			// Any type not listed above ends here, for example GetInstanceOf<string>() throws an
			// ArgumentException whose message names System.String.
			throw new ArgumentException( "Required type not provided: " + requestedType );
		}
	}
}
