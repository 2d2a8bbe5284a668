/*
 * Switches wireless radios by running an external console tool twice: once for WWAN and then once
 * for WLAN. The tool's folder comes from the InstalledPath value of a registry key under
 * HKEY_LOCAL_MACHINE. Deactivate asks the tool to release both radios and Reactivate asks it to
 * regain them. Each run opens an event log, records the paths, arguments, tool output and exit
 * codes, and closes the log before returning normally.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using Galrotro.Base.Contracts;

namespace Galrotro.NtService.Handler901
{
    public class ConflictHandler : IConflictResolver
    {
        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE whose InstalledPath value gives the folder that
        /// holds the console tool.
        /// </summary>
        private const string UcmKey = @"SOFTWARE\Dell\DellControlPoint\UCM";
        private const string StringInstalledPath = "InstalledPath";
        private const string StringRegain = "regain";
        private const string StringRelease = "release";

        /// <summary>
        /// Created by OpenLog at the start of each DellUcmConsole run and closed by CloseLog on
        /// both early returns and at the end.
        /// </summary>
        private EventLog eventLog;

        /// <summary>
        /// Passes true, so the tool is started with the release switches.
        /// </summary>
        public void Deactivate(ILogger logger)
        {
            DellUcmConsole(true);
        }

        /// <summary>
        /// Passes false, so the tool is started with the regain switches.
        /// </summary>
        public void Reactivate(ILogger logger)
        {
            DellUcmConsole(false);
        }

        /// <remarks>
        /// http://support.dell.com/support/edocs/software/ucmclie/en/ugen/contents.htm
        /// </remarks>
        private void DellUcmConsole(bool releaseWwanAndWlan)
        {
            OpenLog();

            string installedPath;
            RegistryKey localMachineKey = Registry.LocalMachine;
            using (RegistryKey ucmKey = localMachineKey.OpenSubKey(UcmKey))
            {
                // If the key is missing, an error entry is logged and the run stops without
                // starting any process.
                if (ucmKey == null)
                {
                    // failed to open the ucm key of the registry
                    WriteErrorMessage("UcmKey");
                    CloseLog();

                    return;
                }

                // The "as string" cast gives null when the value is absent or is not a string, and
                // the check below treats both cases the same way.
                installedPath = ucmKey.GetValue(StringInstalledPath) as string;
            }

            if (installedPath == null)
            {
                // failed to open the InstalledPath value of the ucm key of the registry
                WriteErrorMessage("InstalledPathValue");
                CloseLog();

                return;
            }

            // The executable name is appended with no separator, so InstalledPath must already end
            // with a backslash.
            string fileName = String.Format(@"{0}Dell.UCM.Console.exe", installedPath);
            // For example, true gives "/releasewwan" and "/releasewlan", and false gives
            // "/regainwwan" and "/regainwlan".
            string regainRelease = releaseWwanAndWlan ? StringRelease : StringRegain;
            string argument1 = String.Format("/{0}wwan", regainRelease);
            string argument2 = String.Format("/{0}wlan", regainRelease);

            WriteInfoMessage(String.Format(
                "INFO:{0}installedPath=<{1}>{0}fileName=<{2}>{0}argument1=<{3}>{0}argument2=<{4}>",
                Environment.NewLine,
                installedPath,
                fileName,
                argument1,
                argument2));

            // WWAN
            ProcessStartInfo processStartInfo =
                new ProcessStartInfo
                {
                    Arguments = argument1,
                    CreateNoWindow = true,
                    FileName = fileName,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

            // Output is read to its end before WaitForExit so the child cannot stall on a full
            // pipe, and redirecting output requires UseShellExecute to be false.
            Process process = Process.Start(processStartInfo);
            string standardOutput1 = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            WriteInfoMessage(String.Format(
                "INFO:{0}standardOutput1=<{1}>{0}exitCode1={2}",
                Environment.NewLine,
                standardOutput1,
                process.ExitCode.ToString()));
            process.Dispose();

            // WLAN
            processStartInfo =
                new ProcessStartInfo
                {
                    Arguments = argument2,
                    CreateNoWindow = true,
                    FileName = fileName,
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

            // This call starts only after the WWAN process has exited, so the two calls never run
            // at the same time.
            process = Process.Start(processStartInfo);
            string standardOutput2 = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            WriteInfoMessage(String.Format(
                "INFO:{0}standardOutput2=<{1}>{0}exitCode2={2}",
                Environment.NewLine,
                standardOutput2,
                process.ExitCode.ToString()));
            process.Dispose();

            CloseLog();
        }

        private void OpenLog()
        {
            // "." names the local machine; entries go to the application log under the service's
            // event source.
            eventLog = new EventLog(CommonStrings.ApplicationEventLogName, ".", CommonStrings.NtServiceEventSourceName);
        }

        private void WriteInfoMessage(string message)
        {
            // Any write failure is swallowed so that a logging problem does not stop the tool
            // calls.
            try
            {
                eventLog.WriteEntry(message);
            }
            catch
            {
            }
        }

        private void WriteErrorMessage(string message)
        {
            try
            {
                eventLog.WriteEntry(message, EventLogEntryType.Error);
            }
            catch
            {
            }
        }

        private void CloseLog()
        {
            eventLog.Close();
        }
    }
}
