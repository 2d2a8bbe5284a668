/*
 * Collects Win32 constant values under a CLI_ prefix (system commands, hit-test codes,
 * power-broadcast events, window messages and broadcast flags) along with the logging shared by
 * the other wrappers. All logging goes through Log, which finds the WIN32 trace logger on first
 * use and writes under a static lock; LogError and the function/error helpers build their message
 * and then call Log.
 */
using System;
using System.Diagnostics;
using Galrotro.LogEngine;

namespace Galrotro.Base.Win32
{
	public class Win32Common
	{
		// constants
		public const uint CLI_SC_MINIMIZE = 0xF020;
		public const uint CLI_SC_MAXIMIZE = 0xF030;
		public const uint CLI_SC_CLOSE = 0xF060;
		public const uint CLI_SC_RESTORE = 0xF120;
		public const uint CLI_HTCAPTION = 0x0002;
		public const uint CLI_PBT_APMQUERYSUSPEND = 0x0000;
		public const uint CLI_PBT_APMQUERYSTANDBY = 0x0001;
		public const uint CLI_PBT_APMQUERYSUSPENDFAILED = 0x0002;
		public const uint CLI_PBT_APMQUERYSTANDBYFAILED = 0x0003;
		public const uint CLI_PBT_APMSUSPEND = 0x0004;
		public const uint CLI_PBT_APMSTANDBY = 0x0005;
		public const uint CLI_PBT_APMRESUMECRITICAL = 0x0006;
		public const uint CLI_PBT_APMRESUMESUSPEND = 0x0007;
		public const uint CLI_PBT_APMRESUMESTANDBY = 0x0008;
		public const uint CLI_PBT_APMBATTERYLOW = 0x0009;
		public const uint CLI_PBT_APMPOWERSTATUSCHANGE = 0x000A;
		public const uint CLI_PBT_APMOEMEVENT = 0x000B;
		public const uint CLI_PBT_APMRESUMEAUTOMATIC = 0x0012;
		public const uint CLI_WM_ENDSESSION = 0x0016;
		public const uint CLI_WM_NCHITTEST = 0x0084;
		public const uint CLI_WM_NCLBUTTONDOWN = 0x00A1;
		public const uint CLI_WM_NCLBUTTONDBLCLK = 0x00A3;
		public const uint CLI_WM_SYSCOMMAND = 0x0112;
		public const uint CLI_WM_POWERBROADCAST = 0x0218;
		public const uint CLI_BROADCAST_QUERY_DENY = 0x424D5144;
		public const uint CLI_BSF_QUERY = 0x00000001;
		public const uint CLI_BSF_IGNORECURRENTTASK = 0x00000002;
		public const uint CLI_BSF_FLUSHDISK = 0x00000004;
		public const uint CLI_BSF_NOHANG = 0x00000008;
		public const uint CLI_BSF_POSTMESSAGE = 0x00000010;
		public const uint CLI_BSF_FORCEIFHUNG = 0x00000020;
		public const uint CLI_BSF_NOTIMEOUTIFNOTHUNG = 0x00000040;
		public const uint CLI_BSF_ALLOWSFW = 0x00000080;
		public const uint CLI_BSF_SENDNOTIFYMESSAGE = 0x00000100;
		public const uint CLI_BSF_RETURNHDESK = 0x00000200;
		public const uint CLI_BSF_LUID = 0x00000400;
		public const uint CLI_BSM_ALLCOMPONENTS = 0x00000000;
		public const uint CLI_BSM_VXDS = 0x00000001;
		public const uint CLI_BSM_NETDRIVER = 0x00000002;
		public const uint CLI_BSM_INSTALLABLEDRIVERS = 0x00000004;
		public const uint CLI_BSM_APPLICATIONS = 0x00000008;
		public const uint CLI_BSM_ALLDESKTOPS = 0x00000010;
		public const uint CLI_MF_BYCOMMAND = 0x00000000;
		public const uint CLI_MF_GRAYED = 0x00000001;
		public const uint CLI_MB_OK = 0x00000000;

		// helpers
		private static readonly object win32LoggerLock = new object();
		/// <summary>
		/// Stays null until GetKnownLogger returns a logger; while the lookup returns null, each
		/// message is dropped and the lookup is tried again on the next call.
		/// </summary>
		private static Galrotro.LogEngine.Logger win32Logger = null;

		#region interface
		internal static void Log(TraceLevel traceLevel, string message)
		{
			// The lock covers both the lazy lookup and the write, so messages from different
			// threads go out one at a time.
			lock (win32LoggerLock)
			{
				if (win32Logger == null)
				{
					win32Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Trace, "WIN32");
					if (win32Logger == null)
					{
						return;
					}
				}

				win32Logger.Log(traceLevel, message);
			}
		}

		internal static void LogError(string error)
		{
			Log(TraceLevel.Error, error);
		}

		internal static void LogFunctionAndLastError(string cliFunctionName, string win32FunctionName)
		{
			// GetLastError is read while the arguments are evaluated, before any logging work, so
			// it still holds the code of the call that just failed, as long as the caller made no
			// other Win32 call in between.
			LogFunctionAndError(cliFunctionName, win32FunctionName, NativeMethods.GetLastError());
		}

		internal static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
		{
			// Argument 2 is printed twice, in decimal and as eight hex digits: ("Load",
			// "FreeLibrary", 126) gives "Load: FreeLibrary fails - error 126 (0x0000007E)".
			string s = String.Format("{0}: {1} fails - error {2} (0x{2:X8})", cliFunctionName, win32FunctionName, errorValue);

			Log(System.Diagnostics.TraceLevel.Error, s);
		}
		#endregion
	}
}
