/*
 * Offers one process-wide NetcfgxDll instance, created on the first GetObject call under a static
 * lock, plus two static helpers that pass error text and Win32 error codes to the shared
 * Win32Common logger.
 */
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;

namespace Galrotro.Base.CppInternals.NetcfgxDll
{
	internal class NetcfgxDll : IWin32NetcfgxDll
	{
		private static readonly object singletonLock = new object();
		private static NetcfgxDll singleton = null;

		private NetcfgxDll()
		{
		}

		#region singleton
		public static NetcfgxDll GetObject()
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new NetcfgxDll();
				}
			}

			return singleton;
		}
		#endregion

		#region helpers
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
}
