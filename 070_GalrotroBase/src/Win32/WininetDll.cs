/*
 * Holds an InternetConnectionState flags enum, with one bit per value so states can be combined,
 * and an error-logging helper.
 */
using System;
using Galrotro.LogEngine;

namespace Galrotro.Base.Win32
{
	public class WininetDll
	{
		[FlagsAttribute]
			public enum InternetConnectionState
		{
			Configured = 0x40,
			Offline = 0x20,
			RasInstalled = 0x10,
			ModemBusy = 0x8,
			Proxy = 0x4,
			Lan = 0x2,
			Modem = 0x1
		};

		#region helpers
		static void LogError(string error)
		{
			Win32Common.LogError(error);
		}
		#endregion
	}
}
