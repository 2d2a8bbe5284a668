/*
 * Holds only a shared instance, created lazily behind a lock, and a private helper that logs an
 * error through Win32Common.Log at error level.
 */
using Galrotro.Base.Contracts;
using System.Diagnostics;
namespace Galrotro.Base.Win32
{
	internal class RasdlgDll : IWin32RasdlgDll
	{
		private static readonly object singletonLock = new object();
		private static RasdlgDll singleton;

		public static RasdlgDll GetObject()
		{
			lock(singletonLock)
			{
				if(singleton == null)
				{
					singleton = new RasdlgDll();
				}
				return singleton;
			}
		}

		private RasdlgDll()
		{
		}

		private static void LogError(string error)
		{
			Win32Common.Log(TraceLevel.Error, error);
		}
	}


}
