/*
 * Wraps two RAS calls: registering an event handle for connection notifications and hanging up a
 * connection. The shared instance is created lazily behind a lock. Each wrapper turns the native
 * return code into a bool or a Win32ApiResult and logs failures. Any exception is caught and
 * logged, so callers get a failure value instead of a throw.
 */
using System;
using Galrotro.Base.Contracts;
using System.Diagnostics;
using System.Runtime.InteropServices;
namespace Galrotro.Base.Win32
{
	internal partial class Rasapi32Dll : IWin32Rasapi32Dll
	{
		/// <summary>
		/// Native return codes are compared against these values; zero means success.
		/// </summary>
		private const uint ERROR_SUCCESS = 0;
		private const uint ERROR_NO_CONNECTION = 668;

		private static readonly object singletonLock = new object();
		private static Rasapi32Dll singleton;

		public static Rasapi32Dll GetObject()
		{
			lock(singletonLock)
			{
				if(singleton == null)
				{
					singleton = new Rasapi32Dll();
				}
				return singleton;
			}
		}

		private Rasapi32Dll()
		{
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool CliRasConnectionNotification(IntPtr eventHandle, Win32Rascn flags)
		{
			bool CliRasConnectionNotification;
			try
			{
				// A handle of -1 is passed instead of a specific connection, so the registration
				// is not tied to one existing connection.
				IntPtr h = new IntPtr(-1);
				void* handle = eventHandle.ToPointer();
				// The enum is cast straight to the native DWORD, so Win32Rascn values reach the
				// API bit for bit.
				uint dwFlags = ((uint)flags);
				uint RetVal = Module1.RasConnectionNotificationW((HRASCONN__*)h.ToPointer(), handle, dwFlags);
				if(RetVal != ERROR_SUCCESS)
				{
					LogRasError("CliRasConnectionNotification", "RasConnectionNotificationW", ((System.Int32)RetVal));
					return false;
				}
				return true;
			}
			catch(Exception exp)
			{
				string e = exp.ToString();
				Win32Common.Log(TraceLevel.Error, e);
				CliRasConnectionNotification = false;
			}
			return CliRasConnectionNotification;
		}

		public virtual unsafe Win32ApiResult CliRasHangUp(IntPtr connectionHandle)
		{
			Win32ApiResult CliRasHangUp;
			try
			{
				uint RetVal = Module1.RasHangUpW(((HRASCONN__*)connectionHandle.ToPointer()));
				if(RetVal == ERROR_SUCCESS)
				{
					return Win32ApiResult.OK;
				}
				// Error 668 is reported separately as a warning with its own result value, so
				// callers can tell a missing connection apart from other failures.
				if(RetVal == ERROR_NO_CONNECTION)
				{
					LogWarning("CliRasHangUp: RasHangUpW fails - ERROR_NO_CONNECTION");
					return Win32ApiResult.ERROR_NO_CONNECTION;
				}
				LogRasError("CliRasHangUp", "RasHangUpW", ((System.Int32)RetVal));
				return Win32ApiResult.ERROR;
			}
			catch(Exception exp)
			{
				string s = exp.ToString();
				Win32Common.Log(TraceLevel.Error, s);
				CliRasHangUp = Win32ApiResult.ERROR;
			}
			return CliRasHangUp;
		}

		private static void LogWarning(string warning)
		{
			Win32Common.Log(TraceLevel.Warning, warning);
		}

		private static void LogError(string error)
		{
			Win32Common.Log(TraceLevel.Error, error);
		}
	}


}
