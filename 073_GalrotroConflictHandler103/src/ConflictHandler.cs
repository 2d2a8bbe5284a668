/*
 * Deactivate reads an install path and a setup directory from two HKLM registry keys. It then runs
 * an executable under the install path, passing a monitor-mode argument that points at a program
 * under the setup directory. It waits for that process and logs its output and exit code to the
 * event log. A missing key or value writes an error entry and returns early. Reactivate does
 * nothing.
 */
namespace Galrotro.ConflictHandler103
{
	using System;
	using System.Diagnostics;
	using System.Text;

    using Microsoft.Win32;

	using Galrotro.Base.Contracts;
	using Galrotro.Common;

	public class ConflictHandler : IConflictHandler
	{
		private const string installKey = @"SOFTWARE\Lenovo\Access Connections\Install";

		private const string pathValue = "Path";

		private const string setupDirectoryValue = "SetupDirectory";

		/// <summary>
		/// Created by OpenLog at the start of each Deactivate call and closed before each return;
		/// the write helpers assume it is set.
		/// </summary>
		private EventLog eventLog;

		public void Deactivate()
		{
			this.OpenLog();

			RegistryKey localMachineKey = Registry.LocalMachine;
			// OpenSubKey opens the key read-only and returns null when it is absent, hence the
			// check.
			RegistryKey installSubKey = localMachineKey.OpenSubKey(installKey);
			if (installSubKey == null)
			{
				this.WriteErrorMessage("installKey");
				this.CloseLog();
				return;
			}
			
			// A missing value yields null, but a value of another type makes this cast throw.
			string path = (string)installSubKey.GetValue(pathValue);
			if (path == null)
			{
				this.WriteErrorMessage("pathValue");
				this.CloseLog();
				return;
			}

			RegistryKey misaliaSubKey = localMachineKey.OpenSubKey(CommonStrings.RegistryKeyMisalia);
			if (misaliaSubKey == null)
			{
				this.WriteErrorMessage("misaliaKey");
				this.CloseLog();
				return;
			}

			string setupDirectory = (string)misaliaSubKey.GetValue(setupDirectoryValue);
			if (setupDirectory == null)
			{
				this.WriteErrorMessage("setupDirectoryValue");
				this.CloseLog();
				return;
			}
			StringBuilder sbFilename = new StringBuilder(path);
			sbFilename.Append(@"\QcTray.exe");
			StringBuilder sbArguments = new StringBuilder("/setwanmonitormode ");
			sbArguments.Append(setupDirectory);
			// The separator is added only when missing, so "C:\Setup" and "C:\Setup\" both end up
			// as "C:\Setup\Bin\...".
			if (!setupDirectory.EndsWith(@"\"))
			{
				sbArguments.Append(@"\");
			}
			sbArguments.Append(@"Bin\MobileBroadband.exe");
			this.WriteInfoMessage(string.Format("INFO:{0}path=<{1}>{2}setupDirectory=<{3}>{4}fileName=<{5}>{6}arguments=<{7}>", Environment.NewLine, path, Environment.NewLine, setupDirectory, Environment.NewLine, sbFilename.ToString(), Environment.NewLine, sbArguments.ToString()));
			ProcessStartInfo psi = new ProcessStartInfo();
			psi.Arguments = sbArguments.ToString();
			psi.CreateNoWindow = true;
			psi.FileName = sbFilename.ToString();
			psi.RedirectStandardOutput = true;
			psi.UseShellExecute = false;
			psi.WindowStyle = ProcessWindowStyle.Hidden;
			Process p = Process.Start(psi);
			// Output is read fully before WaitForExit so a full redirected pipe cannot stall the
			// child while this thread waits.
			string s = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			this.WriteInfoMessage(string.Format("INFO:{0}standardOutput=<{1}>{2}exitCode={3}", Environment.NewLine, s, Environment.NewLine, p.ExitCode));

			this.CloseLog();
		}

		public void Reactivate()
		{
		}

		private void OpenLog()
		{
			this.eventLog = new EventLog(CommonStrings.ApplicationEventLogName, ".", CommonStrings.NtServiceEventSourceName);
		}

		/// <summary>
		/// Logging failures are swallowed so Deactivate continues regardless.
		/// </summary>
		private void WriteInfoMessage(string message)
		{
			try
			{
				this.eventLog.WriteEntry(message);
			}
			catch
			{
			}
		}

		private void WriteErrorMessage(string message)
		{
			try
			{
				this.eventLog.WriteEntry(message, EventLogEntryType.Error);
			}
			catch
			{
			}
		}

		private void CloseLog()
		{
			this.eventLog.Close();
		}
	}
}
