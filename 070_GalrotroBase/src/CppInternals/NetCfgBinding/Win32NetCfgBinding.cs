/*
 * Exposes one lazily created Win32NetCfgBinding instance through GetObject, whose first creation
 * is serialised by a static lock; the class has no other state or behaviour.
 */
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using Galrotro.LogEngine;

namespace Galrotro.Base.CppInternals.NetCfgBinding
{
	internal class Win32NetCfgBinding : IWin32NetCfgBinding
	{
		private static readonly object singletonLock = new object();
		private static Win32NetCfgBinding singleton = null;

		private Win32NetCfgBinding()
		{
		}

		#region singleton
		public static Win32NetCfgBinding GetObject()
		{
			lock (singletonLock)
			{
				if (singleton == null)
				{
					singleton = new Win32NetCfgBinding();
				}
			}

			return singleton;
		}
		#endregion
	}
}
