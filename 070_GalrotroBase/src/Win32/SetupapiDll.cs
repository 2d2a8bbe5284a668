/*
 * Holds a bit-flag enum and three private static logging helpers that hand their arguments
 * unchanged to the matching Win32Common methods.
 */
using System;

namespace Galrotro.Base.Win32
{
    public class SetupapiDll
    {
        #region Log statements to the log file.
        private static void LogError(string error)
        {
            Win32Common.LogError(error);
        }

        private static void LogFunctionAndLastError(string cliFunctionName, string win32FunctionName)
        {
            Win32Common.LogFunctionAndLastError(cliFunctionName, win32FunctionName);
        }

        private static void LogFunctionAndError(string cliFunctionName, string win32FunctionName, uint errorValue)
        {
            Win32Common.LogFunctionAndError(cliFunctionName, win32FunctionName, errorValue);
        }
        #endregion

        #region Enums

        /// <summary>
        /// Each member is a distinct single bit, so members combine with bitwise OR and can be
        /// tested separately; for example Present | DeviceInterface gives 0x12.
        /// </summary>
        [Flags]
        public enum Digcf :
            int
        {
            Default = 0x00000001,
            Present = 0x00000002,
            AllClasses = 0x00000004,
            Profile = 0x00000008,
            DeviceInterface = 0x00000010
        }
        #endregion
    }
}
