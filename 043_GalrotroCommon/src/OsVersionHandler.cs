using System;

using Galrotro.Base.Contracts;

namespace Galrotro.Common
{
	/// <summary>
	/// Tells which Windows release the program runs on.
	/// </summary>
	public static class OsVersionHandler
	{
		#region Properties
		/// <summary>
		/// Windows release of this machine; Unknown for releases before XP and for systems
		/// other than Windows NT.
		/// </summary>
		public static OsType OsVersion
		{
			get
			{
				return osVersion;
			}
		}
		#endregion

		#region Membermethods
		/// <summary>
		/// True on releases after Windows XP.
		/// </summary>
		public static bool IsGreaterThanXp()
		{
			return OsVersion > OsType.WinXp;
		}

		/// <summary>
		/// True on releases after Windows Vista.
		/// </summary>
		public static bool IsGreaterThanVista()
		{
			return OsVersion > OsType.WinVista;
		}

		/// <summary>
		/// True on Windows Vista and Windows 7.
		/// </summary>
		public static bool IsWinVistaOrWin7()
		{
			return (OsVersion == OsType.WinVista) || (OsVersion == OsType.Win7);
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Maps the NT version number to its release.
		/// </summary>
		private static OsType DetermineOsVersion()
		{
			OperatingSystem os = Environment.OSVersion;
			if (os.Platform != PlatformID.Win32NT)
			{
				return OsType.Unknown;
			}

			Version v = os.Version;
			if (v.Major == 5)
			{
				// 5.0 is Windows 2000; 5.1 XP, 5.2 XP x64 / Server 2003
				return (v.Minor >= 1) ? OsType.WinXp : OsType.Unknown;
			}

			if (v.Major == 6)
			{
				switch (v.Minor)
				{
					case 0:
						return OsType.WinVista;
					case 1:
						return OsType.Win7;
					case 2:
						return OsType.Win8;
					default:
						return OsType.Win81;
				}
			}

			if (v.Major == 10)
			{
				return OsType.Win10;
			}

			return (v.Major > 10) ? OsType.AboveWin10 : OsType.Unknown;
		}
		#endregion

		#region Private variables
		/// <summary>
		/// Determined once; the release doesn't change while the program runs.
		/// </summary>
		private static readonly OsType osVersion = DetermineOsVersion();
		#endregion
	}
}
