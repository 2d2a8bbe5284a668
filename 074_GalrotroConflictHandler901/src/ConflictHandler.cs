using System;
using System.Diagnostics;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Common;

namespace Galrotro.ConflictHandler901
{
    /// <summary>
    /// Handles the deactivation and reactivation of the conflicting Dell UCM console.
    /// </summary>
    public class ConflictHandler : IConflictHandler
    {
        /// <summary>
        /// the Key pointing to the Dell UCM Console exe.
        /// </summary>
        private const string ucmKey = "SOFTWARE\\Dell\\DellControlPoint\\UCM";

        /// <summary>
        /// Constant StringS
        /// </summary>
        private const string String_InstalledPath = "InstalledPath";
        private const string String_Regain = "regain";
        private const string String_Release = "release";

        /// <summary>
        /// Eventlog to write errors.
        /// </summary>
        private EventLog eventLog;

        /// <summary>
        /// Deactivates the conflicting application.
        /// </summary>
        public void Deactivate()
        {
            // True releases both adapters to the console.
            DellUcmConsole(true);
        }

        /// <summary>
        /// Reactivates a conflicitng application
        /// </summary>
        public void Reactivate()
        {
            // False makes the console take both adapters back.
            DellUcmConsole(false);
        }

        /// <summary>
        /// Calls the Dell UCM Console.exe with the /release or /regain parameter
        /// for the WWAN and WLAN devices.
        /// </summary>
        /// <param name="releaseWwanAndWlan">if true the WWAN and WLAN devices will be
        /// released, otherwise regained.</param>
        private void DellUcmConsole(bool releaseWwanAndWlan)
        {
            // Every return path must reach CloseLog, because each call opens a new EventLog into
            // the same field.
            OpenLog();

            RegistryKey lm = Registry.LocalMachine;
            RegistryKey ucmSubKey = lm.OpenSubKey(ucmKey);

            // A missing key means the console is not installed; this is logged as an error and
            // nothing is run.
            if (ucmSubKey == null)
            {
                WriteErrorMessage("ucmKey");
                CloseLog();
                return;
            }
            
            // The "as string" cast also yields null when the value exists with a non-string type,
            // so that case is treated like a missing value.
            string installedPathValue = ucmSubKey.GetValue(String_InstalledPath) as string;

            if (installedPathValue == null)
            {
                WriteErrorMessage("installedPathValue");
                CloseLog();
                return;
            }

            // InstalledPath is joined to the exe name with no separator, so the registry value
            // must already end in a backslash; otherwise the path runs into the file name.
            string fileName = string.Format("{0}Dell.UCM.Console.exe", installedPathValue);
            // Builds "/releasewwan" when releasing and "/regainwwan" when regaining; the WLAN
            // argument follows the same pattern.
            string parameter1 = string.Format("/{0}wwan", releaseWwanAndWlan? String_Release : String_Regain);
            string parameter2 = string.Format("/{0}wlan", releaseWwanAndWlan ? String_Release : String_Regain);

            WriteInfoMessage(string.Format("INFO:{0}installedPath=<{1}>{2}fileName=<{3}>{4}argument1=<{5}>{6}argument2=<{7}>",
                Environment.NewLine,
                installedPathValue,
                Environment.NewLine,
                fileName,
                Environment.NewLine,
                parameter1,
                Environment.NewLine,
                parameter2));

            // First call: WWAN.
            ProcessStartInfo processInfo = new ProcessStartInfo();
            processInfo.Arguments = parameter1;
            processInfo.CreateNoWindow = true;
            processInfo.FileName = fileName;
            processInfo.RedirectStandardOutput = true;
            // UseShellExecute must be false for RedirectStandardOutput to work; Process.Start
            // throws otherwise.
            processInfo.UseShellExecute = false;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Start throws if the exe is missing, and nothing here catches it, so the log is then
            // left open and the WLAN call never runs.
            Process proc = Process.Start(processInfo);
            // Output is read to the end before WaitForExit; waiting first can deadlock once the
            // child fills the redirected pipe and blocks.
            string standardOutput = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();
            
            WriteInfoMessage(string.Format("INFO:{0}standardOutput1=<{1}>{2}exitCode1={3}",
                Environment.NewLine,
                standardOutput,
                Environment.NewLine,
                proc.ExitCode));

            // Second call: WLAN.
            processInfo = new ProcessStartInfo();
            // The WLAN call starts only after the WWAN process has exited, so the two never run at
            // once.
            processInfo.Arguments = parameter2;
            processInfo.CreateNoWindow = true;
            processInfo.FileName = fileName;
            processInfo.RedirectStandardOutput = true;
            processInfo.UseShellExecute = false;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            proc = Process.Start(processInfo);
            standardOutput = proc.StandardOutput.ReadToEnd();
            proc.WaitForExit();

            WriteInfoMessage(string.Format("INFO:{0}standardOutput2=<{1}>{2}exitCode2={3}",
                Environment.NewLine,
                standardOutput,
                Environment.NewLine,
                proc.ExitCode));

            CloseLog();
        }

        /// <summary>
        /// Opens the event log.
        /// </summary>
        private void OpenLog()
        {
            eventLog = new EventLog(CommonStrings.ApplicationEventLogName, ".",
                CommonStrings.NtServiceEventSourceName);
        }

        /// <summary>
        /// Writes an info message to the event log.
        /// </summary>
        /// <param name="message">the text to write</param>
        private void WriteInfoMessage(string message)
        {
            try
            {
                // Writing fails if the event source is not registered; the catch keeps logging
                // failures from stopping the console calls.
                eventLog.WriteEntry(message);
            }
            catch
            {
                // swallow exception in case the event log cannot be written.
            }
        }

        /// <summary>
        /// Writes an error message to the event log.
        /// </summary>
        /// <param name="message">the text to write</param>
        private void WriteErrorMessage(string message)
        {
            try
            {
                eventLog.WriteEntry(message, EventLogEntryType.Error);
            }
            catch
            {
                // swallow exception in case the event log cannot be written.
            }
        }

        /// <summary>
        /// Closes the event log.
        /// </summary>
        private void CloseLog()
        {
            eventLog.Close();
        }
    }
}
