/*
 * Starts the desktop client: an optional native VPN library is preloaded, assembly-resolve
 * handlers are attached, and then StartMisalia runs the startup sequence under a single-instance
 * mutex. InitWithExitChecks runs ordered checks and setup steps: user and account checks, profile
 * loading, notifier and service startup, SDK and business-logic configuration. Each step may
 * return true, meaning "quit now", and StartMisalia then releases the mutex before returning.
 * Assembly load failures collected in resolveMessages are appended to every startup error report
 * and logged after the main Program run ends.
 */
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using QUALALIA.ApplicationHost.Impl;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Common;
using Galrotro.CommonDialogs;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.DeviceAccess.Factory;
using Galrotro.LogEngine;
using Galrotro.Platform;
using System.Diagnostics;
using System.Security.Principal;
using Galrotro.ReportingManager;

namespace Galrotro.MobileBroadband
{
    /// <summary>
    /// The Window of the QUALALIA is initialized here.
    /// </summary>
	internal static class StartUp
	{
		#region Constants
		/// <summary>
		/// Header for misalia error messages
		/// </summary>
		private const string MessageHeader = "An application error has ocurred.\r\nPlease contact Support at your mobile network operator.\r\n ";
		#endregion

		#region Variables

		/// <summary>
		/// Shared between CurrentDomain_AssemblyResolve, which appends one line per failed assembly
		/// load, and StartMisalia, which adds the text to error messages or logs it verbosely after
		/// Program.Run returns.
		/// </summary>
		private static StringBuilder resolveMessages = new StringBuilder();
		#endregion

		#region Static initialization
		[System.Runtime.InteropServices.DllImport("kernel32", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
		private static extern IntPtr LoadLibrary(string lpFileName);
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread()]
		static void Main(string[] args)
		{
			// Catches anything that escapes the library preload, handler attachment or
			// StartMisalia's own handlers, and shows it in a message box with the support header.
			try
			{
				LoadCiscoAnyConnectLibrary();
				// Resolve handlers are attached before StartMisalia so that load failures of
				// assemblies it needs are collected in resolveMessages.
				AssemblyResolve();
				StartMisalia();
			}
			catch (Exception ex)
			{
				MessageBox.Show(MessageHeader + ex, CommonStrings.DefaultDisplayNameMainApplication, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private static void LoadCiscoAnyConnectLibrary()
		{
			//Cisco AnyConnect requires "vpnapi.dll" to be loaded into the property context of the "client/executable"
			//Therfore we call LoadLibrary(), with path to the library as parameter
			//Changing current working directory for the scope of 'LoadLibrary()' call
			string currentDirectory = Directory.GetCurrentDirectory();
			try
			{
				// Registry.GetValue gives the String.Empty default when the value is missing and
				// null when the key is missing. Either way the next line returns early, and the
				// finally block still restores the working directory.
				var installPath = (Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Cisco\Cisco AnyConnect Secure Mobility Client", @"InstallPathWithSlash", String.Empty)) as string;
				if (string.IsNullOrEmpty(installPath)) return;

				// LoadLibrary resolves a bare file name partly through the current directory, so
				// switching to the install path lets "vpnapi.dll" be found there.
				Directory.SetCurrentDirectory(installPath);
				LoadLibrary("vpnapi.dll");
			}
			catch (Exception)
			{
				//Nothing
			}
			finally
			{
				// Runs on every path, including the early return and swallowed exceptions, so the
				// rest of startup sees the original working directory.
				Directory.SetCurrentDirectory(currentDirectory);
			}
		}

		/// <summary>
		/// Initializes logging and the core and runs the application.
		/// </summary>
		private static void StartMisalia()
		{
			try
			{
				// Last-chance handlers and the restart hook are attached before the mutex is
				// taken, so failures at any later startup stage are covered.
				ThreadExceptionHandler.AddLastChanceExceptionHandlers(true);
				ThreadExceptionHandler.ForceMisaliaRestart += RestartMisalia;
				TaskScheduler.UnobservedTaskException += (sender, e) =>
					{
						// SetObserved stops the unobserved exception from escalating. Handle
						// returning true for every inner exception marks them all handled, so no
						// AggregateException is rethrown; each one is only printed and logged.
						e.SetObserved();
						e.Exception.Handle(ex =>
							{
								Console.WriteLine(@"Exception: " + ex.Message);
								LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralDiagnostics).Log(TraceLevel.Error, ex);
								return true;
							});
					};
				Thread.CurrentThread.Name = CommonStrings.GuiThreadName;

				QualaliaStatus qualaliaStatus = QualaliaStatus.GetQualaliaStatus();
				// If another instance already holds the mutex, startup silently ends here. The
				// finally block still closes the loggers.
				bool locked = qualaliaStatus.AcquireQualaliaMutex();
				if (!locked) return;
				ThreadPool.SetMinThreads(8, 4);

				LoggerProvider.OpenAllLoggers();
				LoggerProvider.WriteElapsedTimeToDefaultLogFile("Log is open", qualaliaStatus.ProgramStarted);

				// A true result means a check or step asked to stop. The mutex is released so that
				// a restarted process started by RestartMisalia can acquire it.
				bool quit = InitWithExitChecks(qualaliaStatus);
				if (quit)
				{
					qualaliaStatus.ReleaseQualaliaMutex();
					return;
				}
				LoggerProvider.WriteElapsedTimeToDefaultLogFile("Non-mobile core is started");

				Program program = new Program();
				program.Run();

				if (resolveMessages.Length > 0) LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralDiagnostics).Log(TraceLevel.Verbose, resolveMessages.ToString());
			}
			catch (TypeInitializationException ex)
			{
				// The catch blocks run from most to least specific. The load-related ones add
				// FusionLog binder details, and each one appends resolveMessages to show which
				// assemblies failed to resolve.
				string msg = ex.Message + Environment.NewLine + ex.TypeName + Environment.NewLine + resolveMessages;
				DisplayAndLogError(msg, ex);
			}
			catch (FileNotFoundException ex)
			{
				string msg = ex.Message + Environment.NewLine + ex.FusionLog + Environment.NewLine + resolveMessages;
				DisplayAndLogError(msg, ex);
			}
			catch (FileLoadException ex)
			{
				string msg = ex.Message + Environment.NewLine + ex.FusionLog + Environment.NewLine + resolveMessages;
				DisplayAndLogError(msg, ex);
			}
			catch (OneParamException ex)
			{
				string msg = ex.Message + ": " + ex.Param + Environment.NewLine + resolveMessages;
				DisplayAndLogError(msg, ex);
			}
			catch (Exception ex)
			{
				string msg = ex.Message + Environment.NewLine + Environment.NewLine + resolveMessages;
				DisplayAndLogError(msg, ex);
			}
			finally
			{
				// Closes the loggers on every exit path, including the early returns for a held
				// mutex and for the quit result.
				LoggerProvider.CloseAllLoggers();
			}
		}
		#endregion

       	#region ResolveHandler
		private static void AssemblyResolve()
		{
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
			AppDomain.CurrentDomain.ResourceResolve += CurrentDomain_ResourceResolve;
			AppDomain.CurrentDomain.TypeResolve += CurrentDomain_TypeResolve;
		}

		/// <summary>
		/// Returning null leaves the type unresolved. The handler only records the miss in the
		/// diagnostics log.
		/// </summary>
		private static Assembly CurrentDomain_TypeResolve(object sender, ResolveEventArgs args)
		{
			LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralDiagnostics).Log(TraceLevel.Verbose, @"Type {0} not resolved.", args.Name);
			return null;
		}
		private static Assembly CurrentDomain_ResourceResolve(object sender, ResolveEventArgs args)
		{
			LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralDiagnostics).Log(TraceLevel.Verbose, @"Resource {0}  not resolved for Assembly:{1}",args.Name, args.RequestingAssembly.FullName);
			return null;
		}

		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			try
			{
				// Wrapped in try/catch because the handler runs inside runtime binding, so an
				// exception while formatting or logging is swallowed instead of disturbing the
				// load.
				resolveMessages.AppendFormat("Load assembly {0} failed at {1} from {2}", args.Name, Logger.FormatHHmmssfff(DateTime.Now), AppDomain.CurrentDomain.BaseDirectory);
				resolveMessages.AppendLine();
			}
			catch (Exception)
			{
				//Do nothing
			}
			// Returning null lets the runtime raise its normal load exception, which StartMisalia
			// catches and reports together with resolveMessages.
			return null;
		}
		#endregion

		/// <summary>
		/// Try finding and loading the xmls with the device abstraction implementation if it exists
		/// </summary>
		/// <param name="qualaliaStatus"></param>
		private static bool InitWithExitChecks(QualaliaStatus qualaliaStatus)
		{
			// Returns true to tell StartMisalia to quit and false once every configuration step
			// has run. The order matters: the rejecting checks come first, then profile data, the
			// notifier, the service, the SDKs, base communication, and finally the business logic
			// and device manager.
			IEnvironmentData environmentData = EnvironmentData.GetInstance();
			Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralDiagnostics);
			if (qualaliaStatus.FastUserSwitch)
			{
				// This overload calls DisplayMessages.SetCallerData itself, because these early
				// checks run before the SetCallerData call further down.
				DisplayAndLogError(@"FastUserSwitch!", environmentData.Languages.ReadMessage(MessageID.M29).Text);
				return true;
			}

		    if (AccountHandler.IsGuestAccount())
			{
				DisplayAndLogError("Guest Account not allowed!", environmentData.Languages.ReadMessage(MessageID.M28).Text);
				return true;
			}

			qualaliaStatus.Initialize();
			bool isInstall = environmentData.Product.Started == SetupType.Install;

			if (isInstall)
			{
				//quickstart support: On first start (and only on first start) with SDK we require a working proxy
				if (environmentData.Product.PackageName.ToUpperInvariant().Contains(@"QUICK") && !environmentData.Product.IsQuickStart)
				{
					RegistryData.WriteVfUser(@"DeviceAccess", @"Quickstartsdk");
				}
			}
			//if this info is missing, there is no way to say which flavour would try to start
			logger.Log(TraceLevel.Info, @"{0}{1}{2}", environmentData, Environment.NewLine, qualaliaStatus);

			// A true result means the base profiles were customized and a new process was already
			// launched, so this one must quit.
			bool loading = LoadProfileData(qualaliaStatus);
			if (loading) return true;

			if (!Tools.IsRunning(CommonStrings.NotifierProcessName))
			{
				//Start dedicated notifier process
				try
				{
					string notifierExe = environmentData.FileSystem.NotifierApplication;
					// The notifier is started only if no process with that name is running. A
					// start failure is logged but does not stop startup.
					QualaliaProcess notifierProcess = new QualaliaProcess(notifierExe, @"/silent");
					notifierProcess.Start();
				}
				catch (Exception ex)
				{
					logger.Log(System.Diagnostics.TraceLevel.Error, @"Exception when trying to start MisaliaNotifier {0}. ",ex.Message);
				}
			}

			// All three conditions must hold: a Windows-start launch, a profile set to quit
			// immediately, and a run other than the first after install. In that case the log file
			// is marked for removal and startup ends without a window.
			if (qualaliaStatus.StartMode == L0QualaliaStartMode.WindowsStart && MisaliaSettings.Profile.Gui.Start == L0QualaliaStartMode.QuitImmediately && !isInstall)
			{
				//MisaliaNotifier started on windows startup -> package select dialog not open on windows browser logon
				//and no installation directly after installing
                LoggerProvider.MarkDefaultLogFileForRemoving(true);
                return true;
			}

            // Sets the application name and resource manager that later DisplayMessages calls use.
            DisplayMessages.SetCallerData(OpcoSettings.Profile.DisplayNames.ApplicationName, DisplayMessages.Caller.GUI, Galrotro.Resources.Strings.ResourceManager);
			//UseOpco needs to be loaded from registry to determine correct exitmode.
			qualaliaStatus.ExitMode = MisaliaSettings.Profile.Gui.Exit;
			// The splash screen appears only for a shortcut start or when the profile forces the
			// GUI visible. The error paths close it before showing dialogs.
			if (qualaliaStatus.StartMode == L0QualaliaStartMode.ShortCut || MisaliaSettings.Profile.Gui.ForceGuiVisible)
			{
				Splasher.Show(isInstall);
			}

			bool serviceFound = qualaliaStatus.ServiceFound;
			if (!serviceFound)
			{
				bool serviceStarted = TryStartingService(qualaliaStatus);
				if (!serviceStarted)
				{
					return true;
				}
			}

			// A missing device SDK is reported in a message box and ends startup. A failed base
			// initialization is only logged before quitting.
			bool devSdksFound = CoreConfigurator.ConfigureLoadedLibraries();
			if (!devSdksFound)
			{
				logger.Log(TraceLevel.Error,@"MISALIA cannot work without SDKs");
                MessageBox.Show(MessageHeader + "No Device Abstraction SDK found!\r\nInstaller package may be wrong. Please contact the service!", CommonStrings.DefaultDisplayNameMainApplication, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return true;
			}
		    if (!BaseConfigurator.Initialize())
			{
				logger.Log(TraceLevel.Error, @"No Communication to Service possible");
				return true;
			}

			// The business logic is configured before the master device manager. Listening for
			// service messages starts only after both are set up.
			CoreConfigurator.ConfigureBusinessLogic(true);
			DeviceAccessConfigurator.ConfigureMasterDeviceManager(true, 2000);
			BaseConfigurator.StartListeningIncomingMessagesFromService();

		    BaseConfigurator.ConfigureWlanApiSecurity();
		    return false;
		}

		/// <summary>
		/// Returns true only when the service is found after one start attempt and a 2000 ms pause.
		/// A failed start call is logged rather than thrown, so the status check still runs.
		/// </summary>
		private static bool TryStartingService(QualaliaStatus qualaliaStatus)
		{
		    try
			{
				//Service may be started but due to high load on the system could not run yet.
				ServiceController serviceController = new ServiceController(CommonStrings.NtServiceProcessName);
				LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralDiagnostics).Log(TraceLevel.Info, @"Trying to start Service..");
				serviceController.Start();
				serviceController.Dispose();
			}
			catch (Exception e)
			{
				LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralDiagnostics).Log(TraceLevel.Error, e, @"MISALIA cannot start Service.");
			}

            Thread.Sleep(2000);
			QualaliaStatus.GetQualaliaStatus();
			if (qualaliaStatus.ServiceFound) return true;

			Splasher.Close();
			LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralDiagnostics).Log(TraceLevel.Error, @"Service not running!");
			// Only a shortcut launch gets a message box. Other start modes just log and quit.
			if (qualaliaStatus.StartMode == L0QualaliaStartMode.ShortCut) //execution started with GUI -> maybe for debugging QUALALIA only -> give the user a feedback
			{
				string message = "Service not found!\r\nMake sure that the Service with service name '" + CommonStrings.NtServiceProcessName + "' is\r\nrunning before starting Galrotro Mobile Broadband.";
				MessageBox.Show(MessageHeader + message, CommonStrings.DefaultDisplayNameMainApplication, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}

		/// <summary>
		/// Loads the base profiles and prepares the user buttons synchronously. Reporting loads on
		/// a thread-pool thread, which this method does not wait for.
		/// </summary>
		private static bool LoadProfileData(QualaliaStatus qualaliaStatus)
		{
			using (new Tracer(@"IsHidden=" + qualaliaStatus.IsHidden))
			{
				ProfilesData.LoadBaseProfiles();
				MisaliaSettings.Profile.UserButtons.Prepare(Resources.Strings.ResourceManager, Resources.Images.ResourceManager, OpcoSettings.Profile, Resources.StringsResolverProxy.GetString(Resources.Strings.MobileConnectHeader));
			    ThreadPool.QueueUserWorkItem(param0 => ReportingManager.ReportingManager.LoadReporting());

                // When customization changed the base profiles, a fresh process is started and
                // true is returned, so the caller's quit path ends this one.
                bool customized = ProfilesData.CustomizeBase();
                if (customized)
				{
				    //Exit the process (we will be called again by the service as needed) reset the process
				    RestartMisalia();
                }

				LoggerProvider.WriteElapsedTimeToDefaultLogFile(@"Base XMLs are loaded");
                return customized;
			}
		}

		/// <summary>
		/// Only launches a new instance of the main application and does not end the current
		/// process. It is also attached to ForceMisaliaRestart in StartMisalia.
		/// </summary>
		private static void RestartMisalia()
		{
			QualaliaProcess starter = new QualaliaProcess(EnvironmentData.GetInstance().FileSystem.MobileConnectApplication);
			starter.Start();
		}

		/// <summary>
		/// Writes the message to the event log and the diagnostics log, closes the splash screen,
		/// then shows the message with the support header in a blocking message box.
		/// </summary>
		private static void DisplayAndLogError(string message, Exception ex)
		{
			EventLogHandler.Write(message, false, EventLogEntryType.Error);
			LoggerProvider.GetKnownLogger(KnownLoggerType.GeneralDiagnostics).Log(TraceLevel.Error, ex, message);
			Splasher.Close();
			MessageBox.Show(MessageHeader + message, CommonStrings.DefaultDisplayNameMainApplication, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		/// <summary>
		/// The id goes only to the event log, while the localized message is what the user sees.
		/// The log file is then marked for removal.
		/// </summary>
		private static void DisplayAndLogError(string id, string message)
		{
            DisplayMessages.SetCallerData(OpcoSettings.Profile.DisplayNames.ApplicationName, DisplayMessages.Caller.GUI, Galrotro.Resources.Strings.ResourceManager);
			EventLogHandler.Write(id, false, EventLogEntryType.Error);
			Splasher.Close();
			DisplayMessages.DisplayWarningMessage( message);
			LoggerProvider.MarkDefaultLogFileForRemoving(true);
		}
	}
}
