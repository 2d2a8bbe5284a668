/*
 * Collects diagnostic text about the running process, the machine and the loaded profiles, and
 * logs it or writes it to a file. ApplicationInformation builds one large report. It chains the
 * private section builders (performance data, faulty Plug and Play devices, CPU speed, profile
 * dumps and, on request, forms, threads, environment variables and drivers). Log and
 * WriteEnvironmentData are the two outlets. Each section builder catches its own exceptions and
 * returns the error text in place of its data, so one failing query does not lose the rest of the
 * report. The shared logger field is the only static state.
 */
using System;
using System.IO;
using System.Management;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using EnvironmentData = Galrotro.Platform.EnvironmentData;
using LoggerEngine = Galrotro.LogEngine;

namespace Galrotro.DataAccessor
{
	/// <summary>
	/// Possibility for logging with dependencies
	/// </summary>
	public static class Diagnostic
	{
		/// <summary>
		/// Exposes the default logger that ProfilesData also uses for its own entries.
		/// </summary>
		public static Galrotro.LogEngine.Logger Logger
		{
			get { return logger; }
		}

		public static void Log()
		{
			// The check comes first so the large report is only built when verbose output would
			// actually be written.
			if (logger.IsLogLevelEnabled(TraceLevel.Verbose))
			{
				Logger.Log(TraceLevel.Verbose, ApplicationInformation(false));
			}
		}

		/// <summary>
		/// Returns information about the application and the system
		/// </summary>
		/// <returns>system information</returns>
		public static string ApplicationInformation(bool fullInfo)
		{
			IHardwareData hardware = EnvironmentData.GetInstance().Hardware;
			StringBuilder ei = new StringBuilder(80000);
			// Sections are appended in a fixed order. An exception stops all later sections, but
			// the text gathered so far is kept and followed by the error.
			try
			{
				// At first the current performance data is read.
				ei.AppendLine(LoggerEngine.OsSpecific.GetPerformanceData(false));

				// dll information, CPU speed, ...
				ei.AppendLine(GetErrorPnPEntity());
				ei.AppendLine(CPUSpeed());
				ei.AppendLine(">>>OPCO");
				ei.AppendLine(OpcoSettings.Profile.ToString());
				// With fullInfo set, the report also gets forms, threads, environment variables,
				// signed drivers, driver files, computer system and operating system data. Log
				// passes false, so it skips these.
				if (fullInfo)
				{
					ei.AppendLine(ExtendedInformation());
					ei.AppendLine(hardware.ListSignedDrivers());
					ei.AppendLine(hardware.GetDriverInfos(
					              	EnvironmentData.GetInstance().FileSystem.DriverDirectory));
					ei.AppendLine(hardware.GetComputerSystem());
					ei.AppendLine(EnvironmentData.GetInstance().OperatingSystem.GetOperatingSystem());
				}
				ei.AppendLine(">>>MobileBroadband Profile");
				ei.AppendLine(MisaliaSettings.Profile.ToString());
				ei.AppendLine(IEProxy.ToString());
				ei.AppendLine(Galrotro.Platform.RegistryData.WriteRegistryInfo());
				ei.AppendLine(">>>SMS Profile");
				ei.AppendLine(SmsSettings.Profile.ToString());
			}
			catch (Exception e)
			{
				ei.Append("ApplicationInformation-Error:").AppendLine(e.ToString());
			}
			return ei.ToString();
		}

		/// <summary>
		/// Writes information about the application and the system to Environment.txt in the log directory
		/// </summary>
		public static void WriteEnvironmentData()
		{
			// Every failure is swallowed, so this never throws. The file is overwritten on each
			// call.
			try
			{
				StringBuilder ei1 = new StringBuilder(10000);
				ei1.Append(EnvironmentData.GetInstance().Hardware.GetComputerSystem());
				ei1.AppendLine();
				ei1.Append(EnvironmentData.GetInstance().OperatingSystem.GetOperatingSystem());
				ei1.AppendLine();
				ei1.Append(ModuleList());
				ei1.AppendLine();
				ei1.Append(">>>Opcos").AppendLine();
				ei1.Append(Galrotro.Platform.Opcos.List.ToString());
				ei1.AppendLine();
				ei1.Append(">>>OPCO").AppendLine();
				ei1.Append(OpcoSettings.Profile.ToString());
				ei1.Append(LoggerEngine.OsSpecific.GetPerformanceData(false));
				// The path is joined by plain concatenation, so the log directory value is
				// expected to end with a separator.
				File.WriteAllText(EnvironmentData.GetInstance().FileSystem.LogDirectory + "Environment.txt", ei1.ToString());
			}
			catch
			{
			}
		}

		/// <summary>
		/// Determines the running CPU speed in MHz
		/// </summary>
		/// <returns>CPU speed in MHz</returns>
		private static string CPUSpeed()
		{
			try
			{
				// Only the processor with DeviceID 'CPU0' is queried through WMI. Other processors
				// are not reported.
				ManagementObject p = new ManagementObject("Win32_Processor.DeviceID='CPU0'");
				UInt32 speed = (UInt32) p["CurrentClockSpeed"];
				p.Dispose();
				return "CurrentClockSpeed=" + speed.ToString();
			}
			catch (Exception e)
			{
				// On failure the same key is kept with the error message as its value, so the line
				// stays recognisable in the report.
				return "CurrentClockSpeed=" + e.Message;
			}
		}

		private static string ModuleList()
		{
			StringBuilder sb = new StringBuilder(60000);
			try
			{
				// Retrieving the current process
				Process curProcess = Process.GetCurrentProcess();
				// Getting the process modules collection

				sb.AppendLine(">>>List of modules:");
				ProcessModuleCollection modulesCollection = curProcess.Modules;
				// Each module is disposed right after it is formatted. If one fails, the catch
				// keeps the lines already written.
				foreach (ProcessModule mod in modulesCollection)
				{
					sb.AppendLine(PrintModule(mod));
					mod.Dispose();
				}
				curProcess.Dispose();
			}
			catch (Exception e)
			{
				sb.Append("ModuleList:").AppendLine(e.ToString());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Builds one fixed-width table row: the name padded to 56, the version to 42, the base
		/// address and the memory size, each column ending in '|'. For example, a ModuleMemorySize
		/// of 0x1A000 is formatted as "001a000" and padded to " 001a000|".
		/// </summary>
		private static string PrintModule(ProcessModule mod)
		{
			// String representation of modulename,
			// fileversion, baseaddress, ModuleMemorySize

			string modname = mod.ModuleName.PadRight(56) + "|";

			string fileVersion = mod.FileVersionInfo.FileVersion;
			// Modules without version information get "???" so the columns stay aligned.
			if (string.IsNullOrEmpty(fileVersion))
			{
				fileVersion = "???".PadRight(42) + "|";
			}
			else
			{
				fileVersion = fileVersion.PadRight(42) + "|";
			}

			string baseAddress = mod.BaseAddress.ToString("x10");

			if (string.IsNullOrEmpty(baseAddress))
			{
				baseAddress = "???".PadLeft(10) + "|";
			}
			else
			{
				baseAddress = baseAddress.PadLeft(10) + "|";
			}

			string moduleMemSize = mod.ModuleMemorySize.ToString("x7");

			if (string.IsNullOrEmpty(moduleMemSize))
			{
				moduleMemSize = "???".PadLeft(8) + "|";
			}
			else
			{
				moduleMemSize = moduleMemSize.PadLeft(8) + "|";
			}
			return modname + fileVersion + baseAddress + moduleMemSize;
		}

		/// <summary>
		/// The forms, the current thread, and the thread list with environment variables are each
		/// guarded separately. A failure in one part does not remove the others.
		/// </summary>
		private static string ExtendedInformation()
		{
			StringBuilder ei = new StringBuilder(8000);

			// Print FORMS
			ei.Append(DumpForms(false));

			// Current Thread ID
			//
			try
			{
				// The native thread id is printed next to the managed id so the two can be
				// matched.
				uint tid = Kernel32Dll.CliGetCurrentThreadId();
				ei.Append(">>>Current Thread:").AppendLine(tid.ToString("D4"));
				Thread t = Thread.CurrentThread;
				string thi = "* Name=" + t.Name + ";ID=" + t.ManagedThreadId + ";State=" + t.ThreadState + ";Alive=" +
				             t.IsAlive + ";Background=" + t.IsBackground + ";ThreadPool=" + t.IsThreadPoolThread;
				ei.AppendLine(thi);
				ei.AppendLine();
			}
			catch (Exception e)
			{
				ei.Append("Thread:").AppendLine(e.ToString());
			}

			// Print Threads
			//
			try
			{
				Process cp = Process.GetCurrentProcess();
				ProcessThreadCollection tc = cp.Threads;
				cp.Dispose();
				if (tc.Count > 0)
				{
					ei.AppendLine(">>>Current Threads:");
					foreach (ProcessThread th in tc)
					{
						string dis = "* Thread:" + th.Id.ToString("D4") + "; Start=" + th.StartTime.ToShortTimeString() +
						             "; State=" + th.ThreadState;
						// WaitReason is only valid while a thread is waiting, so it is read only
						// in that state.
						if (th.ThreadState == System.Diagnostics.ThreadState.Wait)
						{
							dis += "; Reason=" + th.WaitReason;
						}
						ei.AppendLine(dis);
						th.Dispose();
					}
					ei.AppendLine();
				}
				//
				// Environment variables
				//
				ei.AppendLine(">>>EnvironmentVariables:");
				IDictionary ev = Environment.GetEnvironmentVariables();
				foreach (DictionaryEntry ed in ev)
				{
					// Keys are padded to 22 characters so the values line up.
					ei.Append(ed.Key.ToString().PadRight(22)).Append(" = ").AppendLine(ed.Value.ToString());
				}
			}
			catch (Exception e)
			{
				ei.Append("GetCurrentProcess:").AppendLine(e.ToString());
			}

			return ei.ToString();
		}

		/// <summary>
		/// Dumps every form in Application.OpenForms. It returns an empty string when no form is
		/// open.
		/// </summary>
		public static string DumpForms(bool innerControls)
		{
			StringBuilder frms = new StringBuilder(3000);
			try
			{
				FormCollection fcol = Application.OpenForms;
				if (fcol.Count > 0)
				{
					frms.AppendLine(">>>Forms:");
					foreach (Form f in fcol)
					{
						frms.AppendLine(DumpForm(f, innerControls));
					}
					frms.AppendLine();
				}
			}
			catch (Exception e)
			{
				frms.Append("DumpForms:").AppendLine(e.ToString());
			}
			return frms.ToString();
		}

		private static string DumpForm(Form frm, bool innerControls)
		{
			StringBuilder frm1 = new StringBuilder(800);
			try
			{
				frm1.Append(frm.Name.PadRight(24));
				frm1.Append(" X=").Append(frm.Bounds.X.ToString("D4"));
				frm1.Append(" Y=").Append(frm.Bounds.Y.ToString("D4"));
				frm1.Append(" W=").Append(frm.Bounds.Width.ToString("D4"));
				frm1.Append(" H=").Append(frm.Bounds.Height.ToString("D4"));
				frm1.Append(" Enabled/Visible=").Append(frm.Enabled);
				frm1.Append("|").AppendLine(frm.Visible.ToString());

				try
				{
					// GetChildControls puts the form itself first, so with innerControls set the
					// form also appears again as a '-' line.
					foreach (Control c in GetChildControls(frm))
					{
						if (innerControls)
						{
							frm1.Append("-").Append(c.Name.PadRight(32));
							frm1.Append(" X=").Append(c.Bounds.X.ToString("D4"));
							frm1.Append(" Y=").Append(c.Bounds.Y.ToString("D4"));
							frm1.Append(" W=").Append(c.Bounds.Width.ToString("D4"));
							frm1.AppendLine(" H=" + c.Bounds.Height.ToString("D4"));
						}

						// The message text of this form is written whether or not innerControls is
						// set. Empty text becomes "*NONE*" and longer text is cut to 140
						// characters.
						if (frm.Name == "MessageBoxExForm" && c.Name == "rtbMessage")
						{
							string txt = c.Text;
							if (string.IsNullOrEmpty(txt))
							{
								txt = "*NONE*";
							}
							else if (txt.Length > 140)
							{
								txt = txt.Substring(0, 140);
							}
							frm1.Append("-MSG=").AppendLine(txt);
						}
					}
				}
				catch (Exception e)
				{
					frm1.Append("DumpForm(Childs):").AppendLine(e.ToString());
				}
			}
			catch (Exception e)
			{
				frm1.Append("DumpForm:").AppendLine(e.ToString());
			}
			return frm1.ToString();
		}

		/// <summary>
		/// This function can be used for enumerate all child controls
		/// </summary>
		/// <param name="ctrl">this is the parent control</param>
		/// <returns>list of all child controls</returns>
		public static Control[] GetChildControls(Control ctrl)
		{
			// Depth-first, with the parent before its children. For example, a form holding a
			// panel with a button gives [form, panel, button].
			ArrayList myAl = new ArrayList();
			myAl.Add(ctrl);
			foreach (Control c in ctrl.Controls)
			{
				myAl.AddRange(GetChildControls(c));
			}
			return (Control[]) myAl.ToArray(typeof (Control));
		}

		private static string GetErrorPnPEntity()
		{
			StringBuilder sb = new StringBuilder(400);
			sb.AppendLine("==================Win32_PnPEntity");
			try
			{
				// Selects only devices whose ConfigManagerErrorCode is non-zero, meaning devices
				// the device manager reports with a problem. With no such device, only the header
				// line is returned.
				ManagementObjectSearcher ms = new ManagementObjectSearcher(
					"root\\CIMV2", 
					"SELECT * FROM " +
					"Win32_PnPEntity WHERE ConfigManagerErrorCode <> 0");

				foreach (ManagementObject mo in ms.Get())
				{
					sb.AppendLine(string.Format("Caption: {0}", mo["Caption"]));
					sb.AppendLine(string.Format("ClassGuid: {0}", mo["ClassGuid"]));
					sb.AppendLine(string.Format("ConfigManagerErrorCode: {0}", mo["ConfigManagerErrorCode"]));
					sb.AppendLine(string.Format("ConfigManagerUserConfig: {0}", mo["ConfigManagerUserConfig"]));
					sb.AppendLine(string.Format("Description: {0}", mo["Description"]));
					sb.AppendLine(string.Format("DeviceID: {0}", mo["DeviceID"]));
					sb.AppendLine(string.Format("Manufacturer: {0}", mo["Manufacturer"]));
					sb.AppendLine(string.Format("Name: {0}", mo["Name"]));
					sb.AppendLine(string.Format("PNPDeviceID: {0}", mo["PNPDeviceID"]));
					sb.AppendLine(string.Format("Service: {0}", mo["Service"]));
					sb.AppendLine(string.Format("Status: {0}", mo["Status"]));
					sb.AppendLine(string.Format("StatusInfo: {0}", mo["StatusInfo"]));
				}
				ms.Dispose();
			}
			catch (Exception ex)
			{
				sb.AppendLine("GetErrorPnPEntity: " + ex.ToString());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Resolved once, when the class is first used, and shared by every method here and by
		/// ProfilesData.
		/// </summary>
		private static LoggerEngine.Logger logger = LoggerEngine.LoggerProvider.GetKnownLogger(
			LoggerEngine.KnownLoggerType.Default);
	}
}
