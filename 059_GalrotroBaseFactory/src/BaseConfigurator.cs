/*
 * Switches the base layer's runtime parts on and off: process-to-service and service-to-process
 * communication, prerequisite tracking, the WLAN module, the operating-system message pump and
 * WLAN API security. Each method asks BaseDependencyInjector for its component. If it gets null,
 * it logs an error and returns false; otherwise it calls the component's on or off operation and
 * logs the outcome through BaseFactory.FactoryLogger. Initialize and Deinitialize handle the
 * process-to-service communicator and prerequisite tracking together. The other public methods are
 * called separately. The communicators and prerequisite tracking are cached by the injector, so
 * every call here acts on the same instance of each.
 */
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Base.CppInternals.OperatingSystemMessagePump;
using Galrotro.Base.CppInternals.WlanapiDll;
using Galrotro.Base.Internals.PrerequisiteTracking;
using Galrotro.Base.Internals.ServiceProcessCommunication;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Base.Factory
{
    public static class BaseConfigurator
    {
        /// <summary>
        /// Activates process-to-service communication first and starts prerequisite tracking only
        /// after that succeeds. If communication fails, it returns false at once and tracking is
        /// never started. The tracking result is not read, so a true result reflects only the
        /// communicator activation.
        /// </summary>
        public static bool Initialize()
        {
            // The using block disposes the Tracer on both return paths, including the early false.
            using (new Tracer())
            {
                if (ConfigureCommunicationFromProcessToService(true) == false)
                {
                    return false;
                }

                ConfigurePrerequisiteTracking(true);

                return true;
            }
        }

        /// <summary>
        /// Turns off communication and then tracking, in the same order Initialize turned them on.
        /// Neither return value is read, so a step that fails is shown only by its own log line.
        /// </summary>
        public static void Deinitialize()
        {
            // The trace text includes the caller from StackHandler.GetCaller, so the log shows
            // which code asked for the shutdown.
            using (new Tracer(string.Format("called from {0}", StackHandler.GetCaller())))
            {
                ConfigureCommunicationFromProcessToService(false);

                ConfigurePrerequisiteTracking(false);
            }
        }

        /// <summary>
        /// turnItOn chooses between Load and Unload. Every branch of the load switch returns, so
        /// the unload code below runs only when turnItOn is false. Already being in the requested
        /// state counts as success and returns true with a warning. ServiceNotActive returns false
        /// with a warning rather than an error, and any other result returns false with an error.
        /// Example: Unload returning AlreadyUnloaded gives true.
        /// </summary>
        public static bool ConfigureWlanApi(bool turnItOn)
        {
            Win32WlanApiLoadingResult loadingResult;
            Win32WlanApiUnloadingResult unloadingResult;

            WlanapiDll dll = BaseDependencyInjector.GetWlanapiDll();
            // The module comes from WlanapiDll.GetObject via the injector; on null nothing is
            // loaded or unloaded.
            if (dll == null)
            {
                // The method name is passed as a string literal for {0} here and in every log call
                // in this class, so renaming a method means updating its log calls by hand.
                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: WLAN module is missing.", "ConfigureWlanApi");

                return false;
            }

            if (turnItOn)
            {
                loadingResult = dll.Load();
                switch (loadingResult)
                {
                    case Win32WlanApiLoadingResult.AlreadyLoaded:
                        BaseFactory.FactoryLogger.Log(TraceLevel.Warning, "{0}: WLAN module is already turned on.", "ConfigureWlanApi");
                        return true;

                    case Win32WlanApiLoadingResult.Success:
                        BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: WLAN module is turned on.", "ConfigureWlanApi");
                        return true;

                    case Win32WlanApiLoadingResult.ServiceNotActive:
                        BaseFactory.FactoryLogger.Log(TraceLevel.Warning, "{0}: WLAN service is not active.", "ConfigureWlanApi");
                        return false;

                    default:
                        // Any result not named above ends here and is logged by its enum name.
                        BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: WLAN module is NOT turned on (loadingResult={1}).", "ConfigureWlanApi", loadingResult.ToString());
                        return false;
                }
            }

            unloadingResult = dll.Unload();
            switch (unloadingResult)
            {
                case Win32WlanApiUnloadingResult.AlreadyUnloaded:
                    BaseFactory.FactoryLogger.Log(TraceLevel.Warning, "{0}: WLAN module is already turned off.", "ConfigureWlanApi");
                    return true;

                case Win32WlanApiUnloadingResult.Success:
                    BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: WLAN module is turned off.", "ConfigureWlanApi");
                    return true;

                case Win32WlanApiUnloadingResult.ServiceNotActive:
                    BaseFactory.FactoryLogger.Log(TraceLevel.Warning, "{0}: WLAN service is not active.", "ConfigureWlanApi");
                    return false;

                default:
                    BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: WLAN module is NOT turned off (unloadingResult={1}).", "ConfigureWlanApi", unloadingResult.ToString());
                    return false;
            }
        }

        /// <summary>
        /// Follows the ConfigureWlanApi pattern, but Start and Stop return plain bools, so there is
        /// no separate already-running case. True from either call returns true; false returns
        /// false and logs an error.
        /// </summary>
        public static bool ConfigureOperatingSystemMessagePump(bool turnItOn)
        {
            bool startingResult;
            bool stoppingResult;

            OperatingSystemMessagePump operatingSystemMessagePump = BaseDependencyInjector.GetOperatingSystemMessagePump();
            if (operatingSystemMessagePump == null)
            {
                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: message pump is missing.", "ConfigureOperatingSystemMessagePump");

                return false;
            }

            if (turnItOn)
            {
                startingResult = operatingSystemMessagePump.Start();
                if (startingResult == true)
                {
                    BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: message pump is turned on.", "ConfigureOperatingSystemMessagePump");
                    return true;
                }

                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: message pump is NOT turned on.", "ConfigureOperatingSystemMessagePump");
                return false;
            }

            stoppingResult = operatingSystemMessagePump.Stop();
            if (stoppingResult == true)
            {
                BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: message pump is turned off.", "ConfigureOperatingSystemMessagePump");
                return true;
            }

            BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: message pump is NOT turned off.", "ConfigureOperatingSystemMessagePump");
            return false;
        }

        /// <summary>
        /// Private; reached only through Initialize and Deinitialize. Activation reports its own
        /// success. DeactivateCommunication gives back no status, so turning off returns true
        /// whenever a communicator exists.
        /// </summary>
        private static bool ConfigureCommunicationFromProcessToService(bool turnItOn)
        {
            bool result;

            ProcessToServiceCommunicator communicator = BaseDependencyInjector.GetProcessToServiceCommunicator();
            if (communicator == null)
            {
                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: communicator is missing.", "ConfigureCommunicationFromProcessToService");

                return false;
            }

            if (turnItOn)
            {
                result = communicator.ActivateCommunication();
                if (result == true)
                {
                    BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: communication is turned on.", "ConfigureCommunicationFromProcessToService");

                    return true;
                }

                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: communication is NOT turned on.", "ConfigureCommunicationFromProcessToService");

                return false;
            }

            communicator.DeactivateCommunication();
            BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: communication is turned off.", "ConfigureCommunicationFromProcessToService");

            return true;
        }

        /// <summary>
        /// Uses the same cached ProcessToServiceCommunicator as
        /// ConfigureCommunicationFromProcessToService. No status is read from the listening call,
        /// so the result is false only when the communicator is null.
        /// </summary>
        public static bool StartListeningIncomingMessagesFromService()
        {
            ProcessToServiceCommunicator communicator = BaseDependencyInjector.GetProcessToServiceCommunicator();
            if (communicator == null)
            {
                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: communicator is missing.", "StartListeningIncomingMessagesFromService");

                return false;
            }

            communicator.StartListeningIncomingMessagesFromService();
            BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: listening is started.", "StartListeningIncomingMessagesFromService");

            return true;
        }

        /// <summary>
        /// Same on/off pattern as the process-to-service variant, but on the separate cached
        /// ServiceToProcessMainCommunicator. Turning off returns true whenever the communicator is
        /// present.
        /// </summary>
        public static bool ConfigureCommunicationFromServiceToProcess(bool turnItOn)
        {
            bool result;

            ServiceToProcessMainCommunicator communicator = BaseDependencyInjector.GetServiceToProcessMainCommunicator();
            if (communicator == null)
            {
                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: communicator is missing.", "ConfigureCommunicationFromServiceToProcess");

                return false;
            }

            if (turnItOn)
            {
                result = communicator.ActivateCommunication();
                if (result == true)
                {
                    BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: communication is turned on.", "ConfigureCommunicationFromServiceToProcess");

                    return true;
                }

                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: communication is NOT turned on.", "ConfigureCommunicationFromServiceToProcess");

                return false;
            }

            communicator.DeactivateCommunication();
            BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: communication is turned off.", "ConfigureCommunicationFromServiceToProcess");

            return true;
        }

        /// <summary>
        /// Start and Stop are called without reading a result, so this returns false only when the
        /// injector yields null.
        /// </summary>
        private static bool ConfigurePrerequisiteTracking(bool turnItOn)
        {
            PrerequisiteTracking tracking = BaseDependencyInjector.GetPrerequisiteTracking();
            if (tracking == null)
            {
                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: prerequisite tracking is missing.", "ConfigurePrerequisiteTracking");

                return false;
            }

            if (turnItOn)
            {
                tracking.Start();
                BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: prerequisite tracking is turned on.", "ConfigurePrerequisiteTracking");

                return true;
            }

            tracking.Stop();
            BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: prerequisite tracking is turned off.", "ConfigurePrerequisiteTracking");

            return true;
        }


        /// <summary>
        /// The security setup goes through the process-to-service communicator, and this method
        /// does not touch WlanapiDll itself. It returns true once the call has been made.
        /// </summary>
        public static bool ConfigureWlanApiSecurity()
        {
            ProcessToServiceCommunicator communicator = BaseDependencyInjector.GetProcessToServiceCommunicator();
            if (communicator == null)
            {
                BaseFactory.FactoryLogger.Log(TraceLevel.Error, "{0}: communicator is missing.", "ConfigureWlanApiSecurity");

                return false;
            }

            communicator.ConfigureWlanApiSecurity();
            BaseFactory.FactoryLogger.Log(TraceLevel.Info, "{0}: WLAN API security is configured.", "ConfigureWlanApiSecurity");

            return true;
        }
    }
}
