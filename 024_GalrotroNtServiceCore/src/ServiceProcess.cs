/*
 * Tracks and resolves conflicts between this service and other installed software, keeping all of
 * its state in static fields shared by every caller. Initialize reads a setup directory from the
 * registry under the given key, then ClearDeactivatedProcessesAndConflicts and
 * ClearProcessStartFileNames create the lists that later calls write to. For each conflict,
 * SetCurrentConflict starts fresh per-conflict lists. IsCurrentConflictRunning then finds matching
 * live processes and records which to shut down and which to restart. DeactivateCurrentConflict
 * closes or kills those processes or stops or pauses services, either component by component or
 * through a ConflictHandler in a separate AppDomain. ReactivateConflict later starts or continues
 * services and queues executable paths, which a caller collects with GetProcessStartFileNames and
 * launches itself.
 */
namespace Galrotro.NtService.Core
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Text;

    using Galrotro.Base.Contracts;
    using Galrotro.Base.Factory;
    using Galrotro.DeviceAccess.Contracts;
    using Win32 = Microsoft.Win32;

    using Galrotro.LogEngine;

    internal static class ServiceProcess
    {
        #region Private Static Fields
        /// <summary>
        /// Obtained in Initialize and set to null in Deinitialize; the two write helpers swallow
        /// every exception, so messages logged outside that window are dropped rather than thrown.
        /// </summary>
        private static Logger logger = null;

        /// <summary>
        /// Name and path of each process to restart, accumulated across conflicts by
        /// DeactivateCurrentConflict and consumed one entry at a time by ReactivateComponent; stays
        /// null until ClearDeactivatedProcessesAndConflicts runs.
        /// </summary>
        private static List<ComponentProcess> deactivatedProcesses = null;
        /// <summary>
        /// IDs of conflicts deactivated InTransaction; IsCurrentConflictRunning reports any
        /// conflict listed here as not running, so it is not deactivated twice before the list is
        /// cleared.
        /// </summary>
        private static List<short> deactivatedSpecialConflicts = null;

        /// <summary>
        /// Per-conflict state; SetCurrentConflict replaces this field and the two lists below
        /// together.
        /// </summary>
        private static IL0ConflictingApplication currentConflict = null;
        /// <summary>
        /// Live Process objects still to be closed or killed; each entry stays owned here until
        /// DeactivateComponent handles it, removes it and disposes it.
        /// </summary>
        private static List<Process> shutdownProcesses = null;
        /// <summary>
        /// Restart entries for the current conflict only; DeactivateCurrentConflict copies them
        /// into deactivatedProcesses.
        /// </summary>
        private static List<ComponentProcess> restartProcesses = null;

        /// <summary>
        /// Executable paths queued by StartProcess; this class never launches them itself.
        /// </summary>
        private static List<string> processStartFileNames = null;

        /// <summary>
        /// Passed to CreateInstanceAndUnwrap so that the ConflictHandler type is loaded from this
        /// same assembly inside the new AppDomain.
        /// </summary>
        private static string executingAssemblyFullName = null;
        /// <summary>
        /// Short (8.3) form of the setup directory, or null when the conversion fails, in which
        /// case no running process is excluded for living under it.
        /// </summary>
        private static string shortSetupDirectory = null;

        #endregion

        #region Public Static Methods
        /// <summary>
        /// Resets every field except shortSetupDirectory to null, so the two Clear methods must run
        /// afterwards before any conflict is handled; misaliaKey is a subkey path below
        /// HKEY_LOCAL_MACHINE.
        /// </summary>
        public static void Initialize(string misaliaKey)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.NtService, "CONFLICT");

            deactivatedProcesses = null;
            deactivatedSpecialConflicts = null;

            currentConflict = null;
            shutdownProcesses = null;
            restartProcesses = null;

            processStartFileNames = null;

            executingAssemblyFullName = Assembly.GetExecutingAssembly().FullName;

            Win32.RegistryKey st_LocalMachine = Win32.Registry.LocalMachine;
            {
                // OpenSubKey with one argument opens the key read-only and returns null when the
                // key does not exist.
                using (Win32.RegistryKey st_GalrotroMobileBroadband = st_LocalMachine.OpenSubKey(misaliaKey))
                {
                    if (st_GalrotroMobileBroadband == null)
                    {
                        // The logged text is the literal parameter name, not the key path that
                        // failed; shortSetupDirectory is not assigned on this path.
                        WriteErrorMessage("misaliaKey");
                        return;
                    }
                    // The as-cast yields null when the value is missing or is not a string.
                    string st_SetupDirectory = st_GalrotroMobileBroadband.GetValue(CommonStrings.RegistryValueSetupDirectory) as string;
                    // Storing the short form lets the prefix test in IsCurrentConflictRunning
                    // compare both paths in the same form, whatever mix of long and 8.3 names each
                    // one was reported in.
                    shortSetupDirectory = GetShortPathName(st_SetupDirectory);
                }
            }
        }

        /// <summary>
        /// Returns every static field to null, the logger included; Initialize must run again
        /// before any further use.
        /// </summary>
        public static void Deinitialize()
        {
            deactivatedProcesses = null;
            deactivatedSpecialConflicts = null;

            currentConflict = null;
            shutdownProcesses = null;
            restartProcesses = null;

            processStartFileNames = null;

            executingAssemblyFullName = null;
            shortSetupDirectory = null;

            logger = null;
        }

        /// <summary>
        /// Creates fresh empty lists; must be called before IsCurrentConflictRunning,
        /// DeactivateCurrentConflict or ReactivateConflict, which read or add to these lists
        /// without null checks.
        /// </summary>
        public static void ClearDeactivatedProcessesAndConflicts()
        {
            deactivatedProcesses = new List<ComponentProcess>();
            deactivatedSpecialConflicts = new List<short>();
        }

        /// <summary>
        /// Must precede IsCurrentConflictRunning and DeactivateCurrentConflict, which read
        /// currentConflict and these two lists.
        /// </summary>
        public static void SetCurrentConflict(IL0ConflictingApplication conflict)
        {
            currentConflict = conflict;
            shutdownProcesses = new List<Process>();
            restartProcesses = new List<ComponentProcess>();
        }

        /// <summary>
        /// Returns true when at least one Application component of the current conflict has a live
        /// process that passes the version and setup-directory filters; Service components are not
        /// checked here. As a side effect, the first qualifying process of each component is
        /// recorded for shutdown and/or restart, and DeactivateCurrentConflict relies on those
        /// records.
        /// </summary>
        public static bool IsCurrentConflictRunning()
        {
            bool st_CurrentConflictIsRunning = false;

            short st_CurrentConflictID = currentConflict.Id;
            // A conflict already handled in transaction counts as not running until
            // ClearDeactivatedProcessesAndConflicts empties the list.
            if (deactivatedSpecialConflicts.Contains(st_CurrentConflictID))
            {
                return st_CurrentConflictIsRunning;
            }

            List<IL0ConflictingApplicationComponent> st_CurrentConflictComponents = new List<IL0ConflictingApplicationComponent>();
            {
                currentConflict.GetComponents(st_CurrentConflictComponents);
            }

            foreach (IL0ConflictingApplicationComponent st_CurrentConflictComponent in st_CurrentConflictComponents)
            {
                if (st_CurrentConflictComponent.Type == L0ConflictingApplicationComponentType.Application)
                {
                    string st_ApplicationName = st_CurrentConflictComponent.Name;

                    List<string> st_ApplicationVersions = new List<string>();
                    {
                        st_CurrentConflictComponent.GetVersions(st_ApplicationVersions);
                    }

                    // Process names carry no file extension, so the component name is matched
                    // against the bare executable name.
                    Process[] st_ApplicationProcesses = Process.GetProcessesByName(st_ApplicationName);
                    foreach (Process st_ApplicationProcess in st_ApplicationProcesses)
                    {
                        try
                        {
                            // A process can exit between the lookup and this check; such entries
                            // are disposed and skipped.
                            if (st_ApplicationProcess.HasExited)
                            {
                                st_ApplicationProcess.Dispose();
                                continue;
                            }

                            // Reading MainModule can throw, for example when access to the process
                            // is denied; the empty catch below then moves on to the next process
                            // with the same name.
                            string st_ApplicationVersion = st_ApplicationProcess.MainModule.FileVersionInfo.ProductVersion;
                            // An empty version list accepts any version. With versions {"5.0",
                            // "5.1"}, a process reporting "6.0" is skipped, while one reporting
                            // "5.1" goes on to the next test.
                            if ((st_ApplicationVersions.Count > 0) &&
                                (!st_ApplicationVersions.Contains(st_ApplicationVersion)))
                            {
                                st_ApplicationProcess.Dispose();
                                continue;
                            }

                            string st_ApplicationLongFileName = st_ApplicationProcess.MainModule.FileName;
                            // Skips copies of the application running from the setup directory
                            // read in Initialize; with shortSetupDirectory C:\PROGRA~1\APP, a
                            // process at C:\PROGRA~1\APP\BIN\TOOL.EXE is not treated as a
                            // conflict.
                            if (shortSetupDirectory != null)
                            {
                                string st_ApplicationShortFileName = GetShortPathName(st_ApplicationLongFileName);
                                if ((st_ApplicationShortFileName != null) &&
                                    (st_ApplicationShortFileName.StartsWith(shortSetupDirectory, StringComparison.OrdinalIgnoreCase)))
                                {
                                    st_ApplicationProcess.Dispose();
                                    continue;
                                }
                            }

                            st_CurrentConflictIsRunning = true;

                            // Only processes kept in shutdownProcesses stay undisposed, and
                            // DeactivateComponent disposes them later; every other Process object
                            // is disposed right here.
                            if ((st_CurrentConflictComponent.Shutdown == L0ConflictingApplicationShutdownType.CloseGracefully) ||
                                (st_CurrentConflictComponent.Shutdown == L0ConflictingApplicationShutdownType.CloseMeanly))
                            {
                                shutdownProcesses.Add(st_ApplicationProcess);
                            }
                            else
                            {
                                st_ApplicationProcess.Dispose();
                            }

                            // The long file name is stored so that ReactivateComponent can queue
                            // the exact executable that was running.
                            if (st_CurrentConflictComponent.Restart == L0ConflictingApplicationRestartType.StartProcess)
                            {
                                // Both fields are assigned before the struct is added, which
                                // satisfies definite assignment without a constructor call.
                                ComponentProcess st_CurrentRestartProcess;
                                st_CurrentRestartProcess.name = st_ApplicationName;
                                st_CurrentRestartProcess.fileName = st_ApplicationLongFileName;
                                restartProcesses.Add(st_CurrentRestartProcess);
                            }

                            WriteInfoMessage(string.Format("ACT: nam=<{0}>; ver=<{1}>", st_ApplicationName, st_ApplicationVersion));
                            // Only the first qualifying process of each component is recorded;
                            // further instances with the same name stay untouched.
                            break;
                        }
                        catch
                        {
                        }
                    }
                }
            }

            return st_CurrentConflictIsRunning;
        }

        /// <summary>
        /// The conflict's own Shutdown value picks the strategy, and each component's Shutdown
        /// value picks how that component is stopped.
        /// </summary>
        public static void DeactivateCurrentConflict()
        {
            // Copied before the None check, so processes recorded for restart are remembered even
            // when nothing is shut down.
            deactivatedProcesses.AddRange(restartProcesses);

            L0ConflictingApplicationShutdownType st_ConflictShutdown = currentConflict.Shutdown;
            if (st_ConflictShutdown == L0ConflictingApplicationShutdownType.None)
            {
                return;
            }

            List<IL0ConflictingApplicationComponent> st_ConflictComponents = new List<IL0ConflictingApplicationComponent>();
            {
                currentConflict.GetComponents(st_ConflictComponents);
            }

            switch (st_ConflictShutdown)
            {
                // Components are handled in the order GetComponents returned them, skipping those
                // whose Shutdown is None.
                case L0ConflictingApplicationShutdownType.IndividuallyInSequence:
                    {
                        foreach (IL0ConflictingApplicationComponent st_ConflictComponent in st_ConflictComponents)
                        {
                            if (st_ConflictComponent.Shutdown != L0ConflictingApplicationShutdownType.None)
                            {
                                DeactivateComponent(st_ConflictComponent);
                            }
                        }

                        break;
                    }

                // Looks for order 1, then 2 and upward, handles only the first component found for
                // each number, and stops at the first number with no match. With orders 1, 2 and
                // 4, components 1 and 2 are handled, no component has order 3, and the loop ends
                // there.
                case L0ConflictingApplicationShutdownType.IndividuallyByOrder:
                    {
                        Int16 st_ComponentShutdownOrder = 1;
                        bool st_ContinueWithCurrentShutdownOrder;
                        do
                        {
                            st_ContinueWithCurrentShutdownOrder = false;
                            foreach (IL0ConflictingApplicationComponent st_ConflictComponent in st_ConflictComponents)
                            {
                                if ((st_ConflictComponent.Shutdown != L0ConflictingApplicationShutdownType.None) &&
                                    (st_ConflictComponent.ShutdownOrder == st_ComponentShutdownOrder))
                                {
                                    st_ContinueWithCurrentShutdownOrder = true;
                                    DeactivateComponent(st_ConflictComponent);
                                    break;
                                }
                            }
                            st_ComponentShutdownOrder++;
                        } while (st_ContinueWithCurrentShutdownOrder);

                        break;
                    }

                // The handler runs in its own AppDomain, so whatever SpecialDllName loads there is
                // released when the domain is unloaded.
                case L0ConflictingApplicationShutdownType.InTransaction:
                    {
                        AppDomain st_AppDomain = AppDomain.CreateDomain("Galrotro.NtService.Core.ConflictHandler");
                        ConflictHandler st_ConflictHandler = (ConflictHandler)st_AppDomain.CreateInstanceAndUnwrap(executingAssemblyFullName, "Galrotro.NtService.Core.ConflictHandler");

                        string st_ErrorMessage;
                        // The first argument is passed as null; on failure the handler's message
                        // is logged and the steps below still run.
                        if (!st_ConflictHandler.Deactivate(null, currentConflict.SpecialDllName, out st_ErrorMessage))
                        {
                            WriteErrorMessage(st_ErrorMessage);
                        }

                        AppDomain.Unload(st_AppDomain);

                        // Recorded whether or not Deactivate succeeded, so
                        // IsCurrentConflictRunning reports this conflict as not running from now
                        // on.
                        deactivatedSpecialConflicts.Add(currentConflict.Id);

                        break;
                    }

                // Any other conflict-level type, such as CloseGracefully, does nothing.
                default:
                    {
                        return;
                    }
            }
        }

        /// <summary>
        /// Takes the conflict as an argument instead of using currentConflict, so an earlier
        /// conflict can be restarted after others have been handled. It mirrors
        /// DeactivateCurrentConflict, reading Restart values where that method reads Shutdown.
        /// </summary>
        public static void ReactivateConflict(IL0ConflictingApplication conflict)
        {
            L0ConflictingApplicationRestartType st_ConflictRestart = conflict.Restart;
            if (st_ConflictRestart == L0ConflictingApplicationRestartType.None)
            {
                return;
            }

            List<IL0ConflictingApplicationComponent> st_ConflictComponents = new List<IL0ConflictingApplicationComponent>();
            {
                conflict.GetComponents(st_ConflictComponents);
            }

            switch (st_ConflictRestart)
            {
                case L0ConflictingApplicationRestartType.IndividuallyInSequence:
                    {
                        foreach (IL0ConflictingApplicationComponent st_ConflictComponent in st_ConflictComponents)
                        {
                            if (st_ConflictComponent.Restart != L0ConflictingApplicationRestartType.None)
                            {
                                ReactivateComponent(st_ConflictComponent);
                            }
                        }
                        break;
                    }

                case L0ConflictingApplicationRestartType.IndividuallyByOrder:
                    {
                        // Same search as the shutdown order loop: numbers from 1 upward, the first
                        // match for each number, stopping at the first gap.
                        UInt16 st_ComponentRestartOrder = 1;
                        bool st_ContinueWithCurrentRestartOrder;
                        do
                        {
                            st_ContinueWithCurrentRestartOrder = false;
                            foreach (IL0ConflictingApplicationComponent st_ConflictComponent in st_ConflictComponents)
                            {
                                if ((st_ConflictComponent.Restart != L0ConflictingApplicationRestartType.None) &&
                                    (st_ConflictComponent.RestartOrder == st_ComponentRestartOrder))
                                {
                                    st_ContinueWithCurrentRestartOrder = true;
                                    ReactivateComponent(st_ConflictComponent);
                                    break;
                                }
                            }
                            st_ComponentRestartOrder++;
                        } while (st_ContinueWithCurrentRestartOrder);

                        break;
                    }

                case L0ConflictingApplicationRestartType.InTransaction:
                    {
                        // Same AppDomain isolation as in DeactivateCurrentConflict; the conflict
                        // ID is not removed from deactivatedSpecialConflicts here.
                        AppDomain st_AppDomain = AppDomain.CreateDomain("Galrotro.NtService.Core.ConflictHandler");
                        ConflictHandler st_ConflictHandler = (ConflictHandler)st_AppDomain.CreateInstanceAndUnwrap(executingAssemblyFullName, "Galrotro.NtService.Core.ConflictHandler");

                        string st_ErrorMessage;
                        if (!st_ConflictHandler.Reactivate(null, conflict.SpecialDllName, out st_ErrorMessage))
                        {
                            WriteErrorMessage(st_ErrorMessage);
                        }

                        AppDomain.Unload(st_AppDomain);

                        break;
                    }

                default:
                    {
                        return;
                    }
            }
        }

        public static void ClearProcessStartFileNames()
        {
            // Must be called before any reactivation queues a path, because StartProcess adds to
            // this list without a null check.
            processStartFileNames = new List<string>();
        }

        /// <summary>
        /// Returns the list itself, not a copy, so paths queued after this call also appear to a
        /// caller holding it; returns null before ClearProcessStartFileNames or after Deinitialize.
        /// </summary>
        public static IEnumerable<string> GetProcessStartFileNames()
        {
            return processStartFileNames;
        }
        #endregion

        #region Private Static Methods
        /// <summary>
        /// Logging errors, including those from a null logger, are swallowed so they never
        /// interrupt conflict handling.
        /// </summary>
        private static void WriteInfoMessage(string message)
        {
            try
            {
                logger.Log(TraceLevel.Info, message);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Swallows failures in the same way as WriteInfoMessage.
        /// </summary>
        private static void WriteErrorMessage(string message)
        {
            try
            {
                logger.Log(TraceLevel.Error, message);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Failures, such as the process having already exited or access being denied, are logged
        /// instead of thrown.
        /// </summary>
        private static void KillProcess(Process process)
        {
            try
            {
                process.Kill();
            }
            catch (Exception e)
            {
                WriteErrorMessage(e.ToString());
            }
        }

        /// <summary>
        /// CloseMainWindow only asks the main window to close and does not wait for it. Close then
        /// frees this Process object without ending the process, so the application may still be
        /// running afterwards.
        /// </summary>
        private static void CloseProcess(Process process)
        {
            try
            {
                process.CloseMainWindow();
                process.Close();
            }
            catch (Exception e)
            {
                WriteErrorMessage(e.ToString());
            }
        }

        /// <summary>
        /// Nothing is launched here; the path is only queued for a caller that reads
        /// GetProcessStartFileNames.
        /// </summary>
        private static void StartProcess(string fileName)
        {
            processStartFileNames.Add(fileName);
        }

        /// <summary>
        /// Each service helper sends one control request and returns without waiting for the new
        /// state; errors such as an unknown service name or a service in the wrong state are
        /// logged.
        /// </summary>
        private static void StopService(string serviceName)
        {
            try
            {
                ServiceController st_ServiceController = new ServiceController(serviceName);
                st_ServiceController.Stop();
            }
            catch (Exception e)
            {
                WriteErrorMessage(e.ToString());
            }
        }

        private static void PauseService(string serviceName)
        {
            try
            {
                ServiceController st_ServiceController = new ServiceController(serviceName);
                st_ServiceController.Pause();
            }
            catch (Exception e)
            {
                WriteErrorMessage(e.ToString());
            }
        }

        private static void StartService(string serviceName)
        {
            try
            {
                ServiceController st_ServiceController = new ServiceController(serviceName);
                st_ServiceController.Start();
            }
            catch (Exception e)
            {
                WriteErrorMessage(e.ToString());
            }
        }

        private static void ContinueService(string serviceName)
        {
            try
            {
                ServiceController st_ServiceController = new ServiceController(serviceName);
                st_ServiceController.Continue();
            }
            catch (Exception e)
            {
                WriteErrorMessage(e.ToString());
            }
        }

        /// <summary>
        /// For an Application, kills the first recorded process with this name for CloseMeanly or
        /// closes it for CloseGracefully; names are compared ignoring case, and any other mode
        /// returns without logging. If no recorded process matches, only the KILL or CLOS line with
        /// the name is logged. For a Service, TerminateManually stops it and PauseManually pauses
        /// it.
        /// </summary>
        private static void DeactivateComponent(IL0ConflictingApplicationComponent component)
        {
            L0ConflictingApplicationComponentType st_ComponentType = component.Type;
            L0ConflictingApplicationShutdownType st_ComponentDeactivationMethod = component.Shutdown;

            string st_ComponentName = component.Name;

            switch (st_ComponentType)
            {
                case L0ConflictingApplicationComponentType.Application:
                    {
                        bool st_KillApplication = false;

                        StringBuilder st_SBMessage;
                        if (st_ComponentDeactivationMethod == L0ConflictingApplicationShutdownType.CloseMeanly)
                        {
                            st_KillApplication = true;
                            st_SBMessage = new StringBuilder("KILL");
                        }
                        else if (st_ComponentDeactivationMethod == L0ConflictingApplicationShutdownType.CloseGracefully)
                        {
                            st_SBMessage = new StringBuilder("CLOS");
                        }
                        else
                        {
                            return;
                        }

                        st_SBMessage.AppendFormat(": nam=<{0}>", st_ComponentName);

                        for (int st_ShutdownProcessIndex = 0; st_ShutdownProcessIndex < shutdownProcesses.Count; ++st_ShutdownProcessIndex)
                        {
                            Process st_ShutdownProcess = shutdownProcesses[st_ShutdownProcessIndex];
                            if (st_ComponentName.Equals(st_ShutdownProcess.ProcessName, StringComparison.OrdinalIgnoreCase))
                            {
                                // Id is read before Close and Dispose, because the Process object
                                // no longer knows its process after either.
                                st_SBMessage.AppendFormat("{0}id={1}", Environment.NewLine, st_ShutdownProcess.Id.ToString());
                                if (st_KillApplication)
                                {
                                    KillProcess(st_ShutdownProcess);
                                }
                                else
                                {
                                    CloseProcess(st_ShutdownProcess);
                                }
                                // The loop breaks right after the removal, so the index is never
                                // used against the shortened list.
                                shutdownProcesses.Remove(st_ShutdownProcess);
                                st_ShutdownProcess.Dispose();
                                break;
                            }
                        }

                        WriteInfoMessage(st_SBMessage.ToString());

                        break;
                    }

                case L0ConflictingApplicationComponentType.Service:
                    {
                        if (st_ComponentDeactivationMethod == L0ConflictingApplicationShutdownType.TerminateManually)
                        {
                            StopService(st_ComponentName);
                            StringBuilder st_SBMessage = new StringBuilder("STOP");
                            st_SBMessage.AppendFormat(": nam=<{0}>", st_ComponentName);
                            WriteInfoMessage(st_SBMessage.ToString());
                        }
                        else if (st_ComponentDeactivationMethod == L0ConflictingApplicationShutdownType.PauseManually)
                        {
                            PauseService(st_ComponentName);
                            StringBuilder st_SBMessage = new StringBuilder("PAUS");
                            st_SBMessage.AppendFormat(": nam=<{0}>", st_ComponentName);
                            WriteInfoMessage(st_SBMessage.ToString());
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// For an Application with StartProcess, queues the path of the first deactivated process
        /// with this component name and removes that entry, so the path is queued only once. For a
        /// Service, StartProcess starts it and ContinueService continues it.
        /// </summary>
        private static void ReactivateComponent(IL0ConflictingApplicationComponent component)
        {
            L0ConflictingApplicationComponentType st_ComponentType = component.Type;
            L0ConflictingApplicationRestartType st_ComponentRestartMethod = component.Restart;

            string st_ComponentName = component.Name;

            switch (st_ComponentType)
            {
                case L0ConflictingApplicationComponentType.Application:
                    {
                        if (st_ComponentRestartMethod != L0ConflictingApplicationRestartType.StartProcess)
                        {
                            return;
                        }

                        for (int st_DeactivatedProcessIndex = 0; st_DeactivatedProcessIndex < deactivatedProcesses.Count; ++st_DeactivatedProcessIndex)
                        {
                            ComponentProcess st_DeactivatedProcess = deactivatedProcesses[st_DeactivatedProcessIndex];
                            // An exact, case-sensitive comparison; both names come from the
                            // component Name property, one of them recorded earlier in
                            // IsCurrentConflictRunning.
                            if (st_ComponentName == st_DeactivatedProcess.name)
                            {
                                StartProcess(st_DeactivatedProcess.fileName);
                                deactivatedProcesses.Remove(st_DeactivatedProcess);
                                return;
                            }
                        }

                        break;
                    }

                case L0ConflictingApplicationComponentType.Service:
                    {
                        if (st_ComponentRestartMethod == L0ConflictingApplicationRestartType.StartProcess)
                        {
                            StartService(st_ComponentName);
                            StringBuilder st_SBMessage = new StringBuilder("STRT");
                            st_SBMessage.AppendFormat(": nam=<{0}>", st_ComponentName);
                            WriteInfoMessage(st_SBMessage.ToString());
                        }
                        else if (st_ComponentRestartMethod == L0ConflictingApplicationRestartType.ContinueService)
                        {
                            ContinueService(st_ComponentName);
                            StringBuilder st_SBMessage = new StringBuilder("CONT");
                            st_SBMessage.AppendFormat(": nam=<{0}>", st_ComponentName);
                            WriteInfoMessage(st_SBMessage.ToString());
                        }

                        break;
                    }
            }
        }

        private static string GetShortPathName(string longPathName)
        {
            // The kernel32 wrapper is fetched from the factory on every call.
            IWin32Kernel32Dll st_Win32Kernel32Dll = BaseFactory.GetInstanceOf<IWin32Kernel32Dll>();

            string st_ShortPathName;
            bool st_Result = st_Win32Kernel32Dll.CliGetShortPathName(longPathName, out st_ShortPathName);
            // Failure gives null, which callers treat as an unknown path.
            if (!st_Result)
            {
                return null;
            }

            return st_ShortPathName;
        }
        #endregion

        #region Private Structs
        /// <summary>
        /// A value type, so each list holds its own copy; name is the component name and fileName
        /// is the full path of the process's main module.
        /// </summary>
        private struct ComponentProcess
        {
            public string name;
            public string fileName;
        }
        #endregion
    }
}
