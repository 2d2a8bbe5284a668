/*
 * Switches the core modules on or off through static entry points. Each fetches its module from
 * CoreDependencyInjector, returns false if the module is null, and otherwise starts or stops it.
 * ConfigureBusinessLogic drives the main service manager together with LAN and WLAN device access.
 * On switch-on the service manager is initialized before LAN and WLAN are set up; on switch-off
 * LAN and WLAN are shut down before it is deinitialized. A WLAN service status subscription, made
 * once when the class is first used, turns the WLAN API on whenever that service reports Running
 * and an allowed WLAN manager exists.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.BusinessLogic;
using Galrotro.Core.Internals.ConflictHandling;
using Galrotro.Core.Internals.LanManager;
using Galrotro.Core.Internals.MobileCore;
using Galrotro.Core.Internals.ServiceManager;
using Galrotro.Core.Internals.WlanManager;
using Galrotro.Core.Internals.WwanManager;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LogEngine;

namespace Galrotro.Core.CoreInstanceProvider
{
	public static class CoreConfigurator
	{
		static CoreConfigurator()
		{
			var il0PrerequisiteTracking = GetIL0PrerequisiteTracking();
			il0PrerequisiteTracking.WlanServiceStatusChanged += OnWlanServiceStatusChanged;
		}

		/// <summary>
		/// Returns true after either Start or Stop, and false only when the module is missing;
		/// ConfigureWwanManagement follows the same pattern.
		/// </summary>
		public static bool ConfigureConflictHandling(bool turnItOn)
		{
			using (var tracer = new Tracer(turnItOn))
			{
				ConflictHandling conflictHandling = CoreDependencyInjector.GetConflictHandling();
				if (conflictHandling == null)
				{
					tracer.WriteErrorLine("handling module is missing");
					return false;
				}
				if (turnItOn)
				{
					conflictHandling.Start();
					return true;
				}
				conflictHandling.Stop();
				return true;
			}
		}

		public static bool ConfigureWwanManagement(bool turnItOn)
		{
			using (var tracer = new Tracer(turnItOn))
			{
				WwanManager wwanManager = CoreDependencyInjector.GetWwanManager();
				if (wwanManager == null)
				{
					tracer.WriteErrorLine("awareness module is missing");
					return false;
				}
				if (turnItOn)
				{
					wwanManager.Initialize();
					return true;
				}
				wwanManager.Deinitialize();
				return true;
			}
		}

		public static bool ConfigureLoadedLibraries()
		{
			MobileCore mobileCore = CoreDependencyInjector.GetalvoZoCore();
			if (mobileCore == null)
			{
				CoreInstanceProvider.FactoryLogger.Log(System.Diagnostics.TraceLevel.Error, "ConfigureLoadedLibraries: mobile core module is missing");
				return false;
			}
			// The result is whatever the mobile core reports, so a present module can still yield
			// false.
			return mobileCore.ConfigureLoadedLibraries();
		}

		[CLSCompliant(false)]
		public static ConnectionUi GetConnectionUi()
		{
			return CoreDependencyInjector.GetConnectionUi();
		}

		public static void ConfigureBusinessLogic(bool turnItOn)
		{
			// This method returns nothing, so the results of the LAN and WLAN helpers are dropped
			// and can only be seen through the tracer output.
			using (var tracer = new Tracer())
			{
				MainCoreServiceManager mainCoreServiceManager = CoreDependencyInjector.GetMainCoreServiceManager();
				if (turnItOn)
				{
					// Initialization here always passes false; SetIsResume is the separate call
					// that marks a resume on the same manager.
					const bool isResume = false;
					mainCoreServiceManager.Initialize(isResume);
					ConfigureLanManager(tracer, true);
					ConfigureWlanManager(tracer, true);
				}
				else
				{
					// Teardown reverses the startup order, so device access is released while the
					// service manager is still initialized.
					ConfigureLanManager(tracer, false);
					ConfigureWlanManager(tracer, false);
					mainCoreServiceManager.Deinitialize();
				}
			}
		}

		public static void SetIsResume()
		{
			MainCoreServiceManager mainCoreServiceManager = CoreDependencyInjector.GetMainCoreServiceManager();
			mainCoreServiceManager.SetIsResume();
		}

		public static bool ConfigureMobileCore(bool turnItOn)
		{
			MobileCore mobileCore = CoreDependencyInjector.GetalvoZoCore();
			if (mobileCore == null)
			{
				CoreInstanceProvider.FactoryLogger.Log(System.Diagnostics.TraceLevel.Error, "ConfigureMobileCore: mobile core module is missing");
				return false;
			}
			if (turnItOn)
			{
				mobileCore.StartalvoZoCore();
				return true;
			}
			mobileCore.StopMobileCore();
			return true;
		}

		private static bool ConfigureLanManager(Tracer tracer, bool turnItOn)
		{
			LanManager lanManager = CoreDependencyInjector.GetLanManager();
			if (lanManager == null)
			{
				tracer.WriteErrorLine("LAN module is missing");
				return false;
			}
			// A disallowed LAN returns false before device access is touched, so neither switch-on
			// nor switch-off reaches DeviceAccessConfigurator.
			bool isAllowed = lanManager.IsAllowed;
			if (!isAllowed)
			{
				tracer.WriteTraceLine("LAN is not allowed");
				return false;
			}
			bool configureLanDeviceAccess = DeviceAccessConfigurator.ConfigureLanDeviceAccess(turnItOn);
			return configureLanDeviceAccess;
		}

		private static bool ConfigureWlanManager(Tracer tracer, bool turnItOn)
		{
			WlanManager wlanManager = CoreDependencyInjector.GetWlanManager();
			if (wlanManager == null)
			{
				tracer.WriteErrorLine("WLAN module is missing");
				return false;
			}
			bool isAllowed = wlanManager.IsAllowed;
			if (!isAllowed)
			{
				tracer.WriteTraceLine("WLAN is not allowed");
				return false;
			}
			bool configureWlanDeviceAccess = DeviceAccessConfigurator.ConfigureWlanDeviceAccess(turnItOn);
			// If device access fails, WLAN polling is neither started nor stopped, which leaves
			// the manager's update state as it was.
			if (!configureWlanDeviceAccess) return false;
			if (turnItOn)
			{
				// Cached data is cleared before polling starts. Connections and throughput share
				// one interval, and profiles use an interval five times longer (10000 versus
				// 2000).
				wlanManager.CleanInternalInformation();
				wlanManager.StartUpdatingWlanDevices();
				wlanManager.StartUpdatingWlanConnections(2000);
				wlanManager.StartUpdatingWlanConnectionProfiles(10000);
				wlanManager.StartUpdatingWlanThroughput(2000);
				tracer.WriteTraceLine("WLAN core is turned on.");
				return true;
			}
			// Polling stops in the reverse order of starting, and cached information is cleared
			// only after every update has stopped.
			wlanManager.StopUpdatingWlanThroughput();
			wlanManager.StopUpdatingWlanConnectionProfiles();
			wlanManager.StopUpdatingWlanConnections();
			wlanManager.StopUpdatingWlanDevices();
			wlanManager.CleanInternalInformation();
			tracer.WriteTraceLine("WLAN core is turned off");
			return true;
		}

		private static void OnWlanServiceStatusChanged()
		{
			var il0PrerequisiteTracking = GetIL0PrerequisiteTracking();
			var serviceControllerStatus = il0PrerequisiteTracking.WlanServiceStatus;
			// Any status other than Running, such as Stopped or Paused, leaves the WLAN API
			// untouched.
			if (serviceControllerStatus != System.ServiceProcess.ServiceControllerStatus.Running)
			{
				return;
			}
			WlanManager wlanManager = CoreDependencyInjector.GetWlanManager();
			// As in ConfigureWlanManager, a missing WLAN module is checked for here, and the
			// event is then ignored.
			if (wlanManager == null)
			{
				return;
			}
			var isAllowed = wlanManager.IsAllowed;
			if (!isAllowed)
			{
				return;
			}
			// The handler only ever switches the API on; switching it off is not done here.
			BaseConfigurator.ConfigureWlanApi(true);
		}

		private static IL0PrerequisiteTracking GetIL0PrerequisiteTracking()
		{
			// Resolved afresh from BaseFactory on each call, both in the static constructor and in
			// the status handler.
			return BaseFactory.GetInstanceOf<IL0PrerequisiteTracking>();
		}
	}
}
