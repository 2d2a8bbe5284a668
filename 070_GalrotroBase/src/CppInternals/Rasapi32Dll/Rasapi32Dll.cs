/*
 * Wraps two RAS calls behind a lazily created singleton: registering an event handle for
 * connection notifications and hanging up a connection. Each wrapper turns the managed handle into
 * the native pointer type, calls NativeMethods, maps a zero return to success and logs any nonzero
 * code before reporting failure. Exceptions are caught, logged through Win32Common and returned as
 * a failure result. Win32Rasconn and Win32Rascredentials only hold values that callers set.
 */
using System;
using System.Runtime.InteropServices;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;

namespace Galrotro.Base.CppInternals.Rasapi32Dll
{
	internal partial class Rasapi32Dll : IWin32Rasapi32Dll
	{
		private static readonly object singletonLock = new object();
		private static Rasapi32Dll singleton = null;

		private Rasapi32Dll()
		{
		}

		#region singleton
		public static Rasapi32Dll GetObject()
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new Rasapi32Dll();
				}
			}

            return singleton;
		}
		#endregion

		#region IWin32Rasapi32DllApi
		[return : MarshalAs(UnmanagedType.U1)]
		public unsafe virtual bool CliRasConnectionNotification(System.IntPtr eventHandle, Win32Rascn flags)
		{
			try
			{
				// A handle of -1 (INVALID_HANDLE_VALUE) makes RAS signal the event for changes on
				// any connection rather than on one specific connection.
				HRASCONN__* hRasConn = (HRASCONN__*)(-1);
				void* lpvNotifier = eventHandle.ToPointer();
				// Turns the managed Win32Rascn flags into the native mask passed as the third
				// argument.
				uint win32flags = CliRasDllDef.SetValue(flags);

				// RAS returns 0 on success and otherwise the error code itself, so no GetLastError
				// lookup is needed.
				uint result = NativeMethods.RasConnectionNotificationW(hRasConn, lpvNotifier, win32flags);
				if (result != 0)
				{
					LogFunctionAndRasError("CliRasConnectionNotification", "RasConnectionNotificationW", (int)result);
					return false;
				}

				return true;
			}
			catch (Exception e)
			{
				Win32Common.LogError(e.ToString());
				return false;
			}
		}

		public virtual unsafe Win32ApiResult CliRasHangUp(System.IntPtr connectionHandle)
		{
			try
			{
				uint result = NativeMethods.RasHangUpW((HRASCONN__*)connectionHandle.ToPointer());
				if (result == 0)
				{
					return Win32ApiResult.Success;
				}
				// This code is kept apart from other failures: it is logged only as a warning and
				// returned as ErrorNoConnection, so callers can tell an already-ended connection
				// from a real failure.
				if (result == 668) // RasHangUp also returns if connection is not valid anymore
				{
					LogWarning("CliRasHangUp: RasHangUpW fails - ERROR_NO_CONNECTION");
					return Win32ApiResult.ErrorNoConnection;
				}
				
				LogFunctionAndRasError("CliRasHangUp", "RasHangUpW", (int)result);
				return Win32ApiResult.Fail;
			}
			catch (Exception e)
			{
				Win32Common.LogError(e.ToString());
				return Win32ApiResult.Fail;
			}
		}
		#endregion

		#region helpers
		static void LogWarning(string warning)
		{
			Win32Common.Log(System.Diagnostics.TraceLevel.Warning, warning);
		}

		static void LogError(string error)
		{
			Win32Common.LogError(error);
		}

		static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
		{
			Win32Common.LogFunctionAndError(cliFunctionName, win32FunctionName, errorValue);
		}
		#endregion
	}


	#region helper classes
	internal class Win32Rasconn : IWin32Rasconn
	{
		private IntPtr handle;
		private string entryName;

		#region Vmbrasconn private API
		public virtual System.IntPtr Handle
		{
			get { return this.handle; }
			set { this.handle = value; }
		}

		public virtual string EntryName
		{
			get { return this.entryName; }
			set { this.entryName = value; }
		}
		#endregion
	}

	internal class Win32Rascredentials : IWin32Rascredentials
	{
		/// <summary>
		/// Stored next to the three strings; nothing here checks that it matches which strings are
		/// set.
		/// </summary>
		private Win32Rascm mask;
		private string userName;
		private string password;
		private string domain;

		public virtual Win32Rascm Mask
		{
			get { return this.mask; }
			set { this.mask = value; }
		}

		public virtual string UserName
		{
			get { return this.userName; }
			set { this.userName = value; }
		}

		public virtual string Password
		{
			get { return this.password; }
			set { this.password = value; }
		}

		public virtual string Domain
		{
			get { return this.domain; }
			set { this.domain = value; }
		}
	}
	#endregion
}
