/*
 * Switches the device access modules on or off at run time. Each method first fetches the shared
 * module instance from DeviceAccessDependencyInjector, which creates that instance on its first
 * request. If the instance is missing, the method writes a log or trace entry and returns false.
 * Otherwise it passes the on/off flag to the module and returns true. The instances changed here
 * are the same ones that DeviceAccessFactory.GetInstanceOf hands out, so every holder of those
 * instances sees the change.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Factory
{
	/// <summary>
	/// provides methods to configure DeviceAccess items
	/// </summary>
	public static class DeviceAccessConfigurator
	{
		/// <summary>
		/// Module name that fills the {0} placeholder in the network adapter awareness log messages
		/// below.
		/// </summary>
		private const string NetworkAdapterAwareness = "Network adapter awareness";


		/// <summary>
		/// Starts or stops the periodic refresh of the adapter info list. updateInterval is passed
		/// on unchanged and is only used when turning on.
		/// </summary>
		public static bool ConfigureNetworkAdapterAwareness(bool turnItOn, int updateInterval)
		{
			DeviceAccess.Internals.NetworkAdapterAwareness.NetworkAdapterAwareness nia = DeviceAccessDependencyInjector.GetNetworkAdapterAwareness();

			if (nia == null)
			{
				// FactoryLogger is set by the static constructor of DeviceAccessFactory, so
				// touching it here runs that constructor first if it has not run yet.
				DeviceAccessFactory.FactoryLogger.Log(System.Diagnostics.TraceLevel.Error, "{0} is missing and cannot be configured.", NetworkAdapterAwareness);
				return false;
			}

			if (turnItOn)
			{
				nia.StartUpdatingAdapterInfoList(updateInterval);
				DeviceAccessFactory.FactoryLogger.Log(System.Diagnostics.TraceLevel.Info, "{0} is turned on.", NetworkAdapterAwareness);
			}
			else
			{
				nia.StopUpdatingAdapterInfoList();
				DeviceAccessFactory.FactoryLogger.Log(System.Diagnostics.TraceLevel.Info, "{0} is turned off.", NetworkAdapterAwareness);
			}

			return true;
		}


		public static bool ConfigureMasterDeviceManager(bool turnItOn, int updateInterval)
		{
			// The Tracer is disposed when the using block ends, on both return paths. Its text
			// records the arguments, for example "turnItOn=True updateInterval=5000".
			using (LogEngine.Tracer tc = new LogEngine.Tracer( string.Format( "turnItOn={0} updateInterval={1}", turnItOn.ToString(), updateInterval.ToString() ) ))
			{
				DeviceAccess.Internals.MasterDeviceManager.MasterDeviceManager masterDeviceManager = DeviceAccessDependencyInjector.GetMasterDeviceManager();

				if (masterDeviceManager == null)
				{
					tc.WriteErrorLine( "manager module is missing" );
					return false;
				}

				if (turnItOn)
				{
					masterDeviceManager.StartUpdatingNetworkAdapterList(updateInterval);
				}
				else
				{
					masterDeviceManager.StopUpdatingNetworkAdapterList();
				}

				return true;
			}
		}

		/// <summary>
		/// This method can only turn the handler off. Deinitialize is called on the cached dial-up
		/// handler, and the injector keeps that same instance cached afterwards.
		/// </summary>
		public static bool TurnOffDialUpManager()
		{
			using (LogEngine.Tracer tc = new LogEngine.Tracer())
			{
				DeviceAccess.Internals.RasDeviceAccess.Rasapi dialUpHandler = DeviceAccessDependencyInjector.GetIL1DialUpHandler();

				if (dialUpHandler == null)
				{
					tc.WriteErrorLine( "handler is missing" );
					return false;
				}

				dialUpHandler.Deinitialize();

				return true;
			}
		}


		/// <summary>
		/// configure descending LAN DeviceAccess layer
		/// </summary>
		/// <param name="turnItOn">on or off</param>
		/// <returns>true on success</returns>
		public static bool ConfigureLanDeviceAccess(bool turnItOn)
		{
			DeviceAccess.Internals.LanDeviceAccess.LanDeviceAccess lda = DeviceAccessDependencyInjector.GetLanDeviceAccess();

			if (lda == null)
			{
				DeviceAccessFactory.FactoryLogger.Log(System.Diagnostics.TraceLevel.Error, "ConfigureLanDeviceAccess: LAN module is missing");
				return false;
			}

			// Configure receives the flag directly; unlike the adapter list methods, the LAN layer
			// takes no update interval.
			lda.Configure(turnItOn);

			return true;
		}


		/// <summary>
		/// configure descending WLAN DeviceAccess layer
		/// </summary>
		/// <param name="turnItOn">on or off</param>
		/// <returns>true on success</returns>
		public static bool ConfigureWlanDeviceAccess(bool turnItOn)
		{
			DeviceAccess.Internals.WlanDeviceAccess.WlanDeviceAccess wda = DeviceAccessDependencyInjector.GetWlanDeviceAccess();

			if (wda == null)
			{
				DeviceAccessFactory.FactoryLogger.Log(System.Diagnostics.TraceLevel.Error, "ConfigureWlanDeviceAccess: WLAN module is missing");
				return false;
			}

			// The base-level WLAN API is switched with the same flag before the WLAN layer itself
			// is configured.
			Base.Factory.BaseConfigurator.ConfigureWlanApi(turnItOn);

			wda.Configure(turnItOn);

			return true;
		}
	}
}
