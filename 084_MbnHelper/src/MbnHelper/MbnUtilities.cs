using System;
using System.Diagnostics;
using Microsoft.Win32;

namespace MbnHelper
{
    /// <summary>
    /// Some utilities
    /// </summary>
    internal static class MbnUtilities
    {
        /// <summary>
        /// Reads the version string from the registry, because the version reported to the process
        /// may not be the real one.
        /// </summary>
        private static string GetRealOsVersion()
        {
            // Any registry failure leaves this empty, and callers treat empty as unknown.
            string realOs = String.Empty;

            try
            {
                // OpenSubKey returns null if the key is missing; the resulting exception is caught
                // below and the result stays empty.
                RegistryKey os = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");
                // A missing value yields "CV", which has no dot and so is rejected by the callers'
                // format check.
                realOs = (string)os.GetValue("CurrentVersion", "CV");
                os.Close();
            }
            catch (Exception)
            {
                // ignore registry access errors.
            }

            return realOs;
        }

        /// <summary>
        /// Determine if OS is Win7
        /// </summary>
        /// <returns>True if OS is Win7 (ie, OS is 6.1.something), false otherwise/unknown</returns>
        internal static bool IsWin7()
        {
            bool isWin7 = false;

            // Get the real os version
            string realOs = GetRealOsVersion();
            // An unknown version logs an error and reports false rather than guessing.
            if (string.IsNullOrEmpty(realOs))
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Couldn't get real OS version");
                return isWin7;
            }

            // Determine major, minor version
            string[] version = realOs.Split('.');
            // A value such as "CV" with no dot splits into a single part and is rejected here.
            if (version.Length < 2)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Real OS version has wrong format");
                return isWin7;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "realOs={0}", realOs);
            // int.Parse is outside the registry try block, so a non-numeric part throws to the
            // caller.
            int major = int.Parse(version[0]);
            int minor = int.Parse(version[1]);

            // Check if major, minor is windows 7 (6.1)
            if (major == 6 && minor == 1)
            {
                isWin7 = true;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "IsWin7 returns {0}", isWin7.ToString());
            return isWin7;
        }

        /// <summary>
        /// Determine if OS is Win8.1 (or later)
        /// </summary>
        /// <returns>True if OS is Win8.1 or higher, false otherwise/unknown</returns>
        internal static bool IsWin8PointOneOrHigher()
        {
            bool isWin8PointOneOrHigher = false;

            // Get the real os version
            string realOs = GetRealOsVersion();
            if (string.IsNullOrEmpty(realOs))
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Couldn't get real OS version");
                return isWin8PointOneOrHigher;
            }

            // Determine major and minor version
            string[] version = realOs.Split('.');
            if (version.Length < 2)
            {
                MbnHelperLogger.Log(TraceLevel.Error, "Real OS version has wrong format");
                return isWin8PointOneOrHigher;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "realOs={0}", realOs);
            int major = int.Parse(version[0]);
            int minor = int.Parse(version[1]);

            // Check if major, minor is windows 8.1 (6.3.something) or higher
            if (major >= 6 && minor >= 3)
            {
                isWin8PointOneOrHigher = true;
            }

            MbnHelperLogger.Log(TraceLevel.Info, "IsWin8pointOneOrHigher return {0}", isWin8PointOneOrHigher.ToString());
            return isWin8PointOneOrHigher;
        }
    }
}
