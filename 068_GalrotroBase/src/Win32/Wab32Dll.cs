using System.Diagnostics;

using Galrotro.Base.Win32;

namespace Galrotro.Base.Win32
{
    public class Wab32Dll
    {
        /// <summary>
        /// Each value names the stage at which an address-book read stopped. Zero is the only
        /// success value.
        /// </summary>
        public enum WabResult
        {
            Success = 0,
            ErrorWhenLoadingLibrary = 1,
            ErrorWhenLoadingFunction = 2,
            ErrorWhenOpeningWab = 3,
            ErrorWhenGettingPab = 4,
            ErrorWhenOpeningContainer = 5,
            ErrorWhenGettingContents = 6,
            ErrorWhenSettingColumns = 7,
            ErrorWhenSeekingFirstRow = 8,
            ErrorWhenQueryingRows = 9,
        };

        /// <summary>
        /// One address-book contact reduced to a name and a phone number. Any field can be null.
        /// </summary>
        public struct WabEntry
        {
            public string FirstName;
            public string LastName;
            public string TelephoneNumber;
        };

        private static void LogError(string error)
        {
            Win32Common.LogError(error);
        }

        /// <summary>
        /// Warnings go to the same WIN32 logger as errors, at Warning level.
        /// </summary>
        private static void LogWarning(string warning)
        {
            Win32Common.Log(TraceLevel.Warning, warning);
        }
    }
}
