/*
 * Holds only two static logging helpers, which forward plain error text, or a failing Win32 call
 * with its last error, to Win32Common.
 */
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Win32
{
	public class User32Dll
	{
		#region helpers
		static void LogError(string error)
		{
			Win32Common.LogError(error);
		}

		static void LogFunctionAndLastError(string cliFunctionName, string win32FunctionName)
		{
			Win32Common.LogFunctionAndLastError(cliFunctionName, win32FunctionName);
		}
		#endregion
	}
}
