/*
 * Deactivate reads an install directory and a setup directory from the local machine registry,
 * then runs an executable from the install directory hidden, passing a mode switch and the main
 * process path derived from the setup directory. Inputs, captured output and exit code go to the
 * Application event log. The eventLog field is opened at the start of Deactivate and closed on
 * every return path. Reactivate does nothing.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Galrotro.Base.Contracts;

namespace Galrotro.NtService.Handler103
{
    public class ConflictHandler : IConflictResolver
    {
        private const string InstallKey = @"SOFTWARE\Lenovo\Access Connections\Install";
        private const string PathValue = "Path";

        /// <summary>
        /// Set by OpenLog and released by CloseLog; the write helpers assume OpenLog has already
        /// run.
        /// </summary>
        private EventLog eventLog;

        /// <summary>
        /// Checks run in a fixed order: install key, Path value, the Misalia key, then the setup
        /// directory value. The first one missing logs an error naming it, closes the log and
        /// returns without launching anything.
        /// </summary>
        public void Deactivate(ILogger logger)
        {
            OpenLog();

            RegistryKey registryKey = Registry.LocalMachine;

            string executableDirectory;
            // OpenSubKey returns null for an absent key and opens it read-only.
            using (RegistryKey accessConnectionInstallKey = registryKey.OpenSubKey(InstallKey))
            {
                if (accessConnectionInstallKey == null)
                {
                    WriteErrorMessage("InstallKey");

                    CloseLog();

                    return;
                }

                // The as cast also treats a non-string value, such as a DWORD, as missing.
                executableDirectory = accessConnectionInstallKey.GetValue(PathValue) as string;
            }

            if (executableDirectory == null)
            {
                WriteErrorMessage("PathValue");

                CloseLog();

                return;
            }

            string setupDirectory;
            using (RegistryKey rootKey = registryKey.OpenSubKey(CommonStrings.RegistryKeyMisalia))
            {
                if (rootKey == null)
                {
                    WriteErrorMessage("misaliaKey");

                    CloseLog();

                    return;
                }

                setupDirectory = rootKey.GetValue(CommonStrings.RegistryValueSetupDirectory) as string;
            }

            if (setupDirectory == null)
            {
                WriteErrorMessage("setupDirectoryValue");

                CloseLog();

                return;
            }

            string fileName = string.Format("{0}{1}QcTray.exe", executableDirectory, Path.DirectorySeparatorChar);
            string path = FilenameHandler.GetMainProcessPath(setupDirectory);
            string arguments = "/setwanmonitormode " + path;

            WriteInfoMessage(string.Format("INFO:{0}path=<{1}>{2}setupDirectory=<{3}>{4}fileName=<{5}>{6}arguments=<{7}>",
                Environment.NewLine, executableDirectory, Environment.NewLine, setupDirectory, Environment.NewLine, fileName,
                Environment.NewLine, arguments));

            // UseShellExecute must be false for RedirectStandardOutput to be allowed.
            var processStartInfo = new ProcessStartInfo
            {
                Arguments = arguments,
                CreateNoWindow = true,
                FileName = fileName,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            Process process = Process.Start(processStartInfo);
            // Reading all output before WaitForExit keeps the child from blocking on a full pipe
            // buffer.
            string standardOutput = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            WriteInfoMessage(string.Format("INFO:{0}standardOutput=<{1}>{2}exitCode={3}", Environment.NewLine, standardOutput,
                Environment.NewLine, process.ExitCode.ToString()));

            process.Dispose();

            CloseLog();
        }

        public void Reactivate(ILogger logger)
        {
        }

        private void OpenLog()
        {
            // The "." machine name means the local computer.
            eventLog = new EventLog(CommonStrings.ApplicationEventLogName, ".", CommonStrings.NtServiceEventSourceName);
        }

        private void WriteInfoMessage(string message)
        {
            // Any write failure is swallowed so logging can never abort deactivation.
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
