/*
 * Declares result codes and a contact record for address-book reading, plus helpers that log
 * errors and warnings through Win32Common. Each nonzero WabResult names the step that failed, with
 * Success as zero.
 */
using Galrotro.LogEngine;

namespace Galrotro.Base.Win32
{
	public class Wab32Dll
	{
		public enum WabResult
		{
			ErrorWhenQueryingRows = 0x00000009,
			ErrorWhenSeekingFirstRow = 0x00000008,
			ErrorWhenSettingColumns = 0x00000007,
			ErrorWhenGettingContents = 0x00000006,
			ErrorWhenOpeningContainer = 0x00000005,
			ErrorWhenGettingPab = 0x00000004,
			ErrorWhenOpeningWab = 0x00000003,
			ErrorWhenLoadingFunction = 0x00000002,
			ErrorWhenLoadingLibrary = 0x00000001,
			Success = 0x00000000
		};

		public struct WabEntry
		{
    		public string FirstName;
			public string LastName;
			public string TelephoneNumber;
		}

		#region helpers
		static void LogError(string error)
		{
			Win32Common.LogError(error);
		}

		static void LogWarning(string warning)
		{
			Win32Common.Log(System.Diagnostics.TraceLevel.Warning, warning);
		}
		#endregion
	}
}
