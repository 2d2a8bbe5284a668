/*
 * Builds absolute paths for the main executable under a given setup directory and for two XML
 * files under the machine-wide common application data folder. Each public method first runs its
 * base directory through GetDirectoryWithSeparator, so the formatted path neither doubles nor
 * drops a separator.
 */
using System;
using System.IO;

namespace Galrotro.Base.Contracts
{
    public static class FilenameHandler
    {
        /// <summary>
        /// The filename of the main process' executeable
        /// </summary>
        /// <param name="setupDirectory">The product's setup directory</param>
        public static string GetMainProcessPath(string setupDirectory)
        {
            // A null setup directory throws here; with a backslash separator, "C:\Prog" becomes
            // "C:\Prog\" and the result is "C:\Prog\Bin\MobileBroadband.exe".
            setupDirectory = GetDirectoryWithSeparator(setupDirectory);

            return string.Format("{0}Bin{1}{2}", setupDirectory, Path.DirectorySeparatorChar, CommonStrings.MainProcessNameWithExe);
        }

        /// <summary>
        /// The filename of the conflict application list
        /// </summary>
        public static string GetMainConflictingApplicationPath()
        {
            string directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            directory = GetDirectoryWithSeparator(directory);
            // Only a path is built; the file and its Galrotro folder are not checked or created.
            return string.Format("{0}Galrotro{1}ConflictingApplications.xml", directory, Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// The filename of the service setting list
        /// </summary>
        public static string GetServiceSettingPath()
        {
            string directory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            directory = GetDirectoryWithSeparator(directory);
            return string.Format("{0}Galrotro{1}ServiceSettings.xml", directory, Path.DirectorySeparatorChar);
        }



        /// <summary>
        /// Appends the platform separator only when it is missing, so "dir\" and "dir" both give
        /// "dir\"; an empty string yields just the separator.
        /// </summary>
        private static string GetDirectoryWithSeparator(string directory)
        {
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }

            if (directory.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                return directory;
            }
            return directory + Path.DirectorySeparatorChar;
        }
    }
}
