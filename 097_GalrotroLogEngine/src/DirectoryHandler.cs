using System;
using System.IO;
using Microsoft.Win32;

namespace Galrotro.LogEngine
{
    /// <summary>
    /// DirectoryHandler.
    /// </summary>
    public static class DirectoryHandler
    {
        /// <summary>
        /// Applications the data directory.
        /// </summary>
        private static string applicationDataDirectory;

        /// <summary>
        /// Process the log directory.
        /// </summary>
        private static string processLogDirectory;

        /// <summary>
        /// Common application data directory.
        /// </summary>
        private static string commonApplicationDataDirectory;

        /// <summary>
        /// Initializes static members of the
        /// <see cref="DirectoryHandler"/> class.
        /// </summary>
        static DirectoryHandler()
        {
            // Fields start empty so the properties never return null, even if the registry lookup
            // below leaves nothing usable.
            applicationDataDirectory = String.Empty;
            processLogDirectory = String.Empty;
            commonApplicationDataDirectory = String.Empty;

            string errMsg = String.Empty;

            // A per-user registry value overrides the data directory; the error message is ignored
            // and only the value is checked below.
            RegistryHandler.GetRegistryValue(
              RegistryHive.CurrentUser,
              @"Software\Galrotro",
              "ApplicationDataDirectory",
              RegistryValueKind.String,
              out applicationDataDirectory,
              out errMsg);

            // A missing or empty registry value falls back to the roaming application data folder.
            if (String.IsNullOrEmpty(applicationDataDirectory))
            {
                applicationDataDirectory =
                  Path.Combine(
                      Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                      @"Galrotro\Galrotro Mobile Broadband");
            }

            commonApplicationDataDirectory =
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Galrotro");

            // The log folder depends on the app domain's friendly name: any name containing
            // "SERVICE" in any case logs under the machine-wide common data folder, everything
            // else under the per-user data folder.
            if (AppDomain.CurrentDomain.FriendlyName.ToUpperInvariant().Contains("SERVICE"))
            {
                processLogDirectory = Path.Combine(commonApplicationDataDirectory, "Log");
            }
            else
            {
                processLogDirectory = Path.Combine(applicationDataDirectory, "Log");
            }
        }

        /// <summary>
        /// Gets the application data directory.
        /// </summary>
        /// <value>The application data directory.</value>
        public static string ApplicationDataDirectory
        {
            get
            {
                return applicationDataDirectory;
            }
        }

        /// <summary>
        /// Gets the process log directory.
        /// </summary>
        /// <value>The process log directory.</value>
        public static string ProcessLogDirectory
        {
            get
            {
                return processLogDirectory;
            }
        }

        /// <summary>
        /// Gets the common application data directory.
        /// </summary>
        /// <value>The common application data directory.</value>
        public static string CommonApplicationDataDirectory
        {
            get
            {
                return commonApplicationDataDirectory;
            }
        }
    }
}
