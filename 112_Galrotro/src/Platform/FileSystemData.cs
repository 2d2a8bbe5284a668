/*
 * Resolves the application's directory layout and the file paths built on it, with helpers to
 * create, check and clear directories and to expand placeholder prefixes in paths. Construction
 * fills static fields: it creates Temp, Log and UserData under local application data, then
 * derives setup, Bin, Xml, Templates and Driver either from the registry or, when running inside a
 * SetupDirectory tree, from the process base directory. Because the fields are static, all
 * instances and the static helpers share the values of the latest construction, and they stay null
 * until one runs. Path properties join strings directly and rely on trailing separators.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
    /// <summary>
    /// FileSystemData.
    /// </summary>
    public class FileSystemData : IFileSystemData
    {
        /// <summary>
        /// SETUPDIRECTORY
        /// OPCODIRECTORY
        /// ALLOPCODIRECTORY
        /// OPCOSOURCES
        /// MobileBroadbandProfileName
        /// INSTALLLOCATION
        /// SmsContactsDatabaseTemplate
        /// SmsProfileName
        /// MobileBroadbandPhonebookName.
        /// </summary>
        public const string SETUPDIRECTORY = "SetupDirectory:";
        public const string OPCODIRECTORY = "OpcoDirectory:";
        /// <summary>
        /// Checked first in SpecialFolder because it also starts with SETUPDIRECTORY. In the
        /// designer layout it maps onto OpcoSources instead of Opco.
        /// </summary>
        public const string ALLOPCODIRECTORY = "SetupDirectory:Opco\\";
        public const string OPCOSOURCES = "OpcoSources\\";
        public const string MobileBroadbandProfileName = "MobileBroadbandProfile.xml";

        // eg. InstallLocation{<UnInstall GUID>}:
        public const string INSTALLLOCATION = "InstallLocation{";
        private const string SmsContactsDatabaseTemplate = "GalrotroMobileBroadbandEmpty.mdb";
        private const string SmsProfileName = "SmsProfile.XML";
        private const string MobileBroadbandPhonebookName = "GalrotroMobileBroadband.pbk";

        /// <summary>
        /// setupDirectory.
        /// </summary>
        private static string setupDirectory;

        /// <summary>
        /// binDirectory.
        /// </summary>
        private static string binDirectory;

        /// <summary>
        /// xmlDirectory.
        /// </summary>
        private static string xmlDirectory;

        /// <summary>
        /// templatesDirectory.
        /// </summary>
        private static string templatesDirectory;

        /// <summary>
        /// driverDirectory.
        /// </summary>
        private static string driverDirectory;

        /// <summary>
        /// localApplicationData.
        /// </summary>
        private static string localApplicationData;

        /// <summary>
        /// userProfileDirectory.
        /// </summary>
        private static string userProfileDirectory;

        /// <summary>
        /// tempDirectory.
        /// </summary>
        private static string tempDirectory;

        /// <summary>
        /// LogDirectory.
        /// </summary>
        private static string logDirectory;

        /// <summary>
        /// tempFilenameCounter.
        /// </summary>
        private static int tempFilenameCounter;

        /// <summary>
        /// True when running from the designer environment.
        /// </summary>
        private static bool visualStudio;

        /// <summary>
        /// FileSystemData.
        /// </summary>
        /// <param name="manufacturer">Manufacturer.</param>
        /// <param name="newBuild">NewBuild.</param>
        public FileSystemData(string manufacturer, SetupType newBuild)
        {
            // This must come first, because MakeUserDataDirectories combines its paths onto this
            // value.
            localApplicationData = DirectoryHandler.ApplicationDataDirectory;
            // User directories are created before the registry lookup, and creating Log also
            // writes its path to the user registry.
            MakeUserDataDirectories();
            RetrieveSetupDirectory(manufacturer);
            // Only a new setup clears the temp folder; the empty pattern passed to RemoveFiles
            // selects every file in it.
            if (newBuild == SetupType.New)
            {
                if (Directory.Exists(tempDirectory))
                {
                    // Files are deleted one by one, and subdirectories of the temp folder are left
                    // in place.
                    this.RemoveFiles(tempDirectory, "");
                }
            }
        }

        /// <summary>
        /// SetupDirectory
        /// Setup directory for application.
        /// </summary>
        public string SetupDirectory
        {
            get
            {
                // Null until a FileSystemData has been constructed; after that it ends with a
                // separator in both layouts.
                return setupDirectory;
            }
        }

        /// <summary>
        /// DriverDirectory
        /// Galrotro Data Driver directory.
        /// </summary>
        public string DriverDirectory
        {
            get
            {
                // In the installed layout this is the raw registry value and is not forced to end
                // with a separator, unlike the designer value ending in Driver\\.
                return driverDirectory;
            }
        }

        /// <summary>
        /// BinDirectory.
        /// </summary>
        public string BinDirectory
        {
            get
            {
                // In the designer layout this is left unassigned if no separator follows the
                // folder after SetupDirectory\\.
                return binDirectory;
            }
        }

        /// <summary>
        /// XmlDirectory.
        /// </summary>
        public string XmlDirectory
        {
            get
            {
                // Points at the Bin folder under setup rather than a separate Xml folder. In the
                // designer layout this can differ from BinDirectory.
                return xmlDirectory;
            }
        }

        /// <summary>
        /// TemplatesDirectory.
        /// </summary>
        public string TemplatesDirectory
        {
            get
            {
                return templatesDirectory;
            }
        }

        /// <summary>
        /// LogDirectory.
        /// </summary>
        public string LogDirectory
        {
            get
            {
                return logDirectory;
            }
        }

        /// <summary>
        /// UserProfileDirectory
        /// User profile.
        /// </summary>
        public string UserProfileDirectory
        {
            get
            {
                return userProfileDirectory;
            }
        }

        /// <summary>
        /// TempDirectory.
        /// </summary>
        public string TempDirectory
        {
            get
            {
                // TempFilename uses this as its prefix, so generating temp names requires a prior
                // construction.
                return tempDirectory;
            }
        }

        /// <summary>
        /// OpcosDirectory.
        /// </summary>
        public string OpcosDirectory
        {
            get
            {
                // Prefers OpcoSources when that folder exists and otherwise falls back to Opco
                // under setup. For example, setup C:\\App\\ gives C:\\App\\OpcoSources\\ or
                // C:\\App\\Opco\\.
                string opcoSources = setupDirectory + OPCOSOURCES;
                if (!Directory.Exists(opcoSources))
                {
                    return setupDirectory + "Opco\\";
                }

                return opcoSources;
            }
        }

        /// <summary>
        /// SmsApplication.
        /// </summary>
        public string SmsApplication
        {
            get
            {
                // Plain concatenation, so binDirectory must end with a separator, which
                // RetrieveSetupDirectory provides.
                return binDirectory + "SMS.EXE";
            }
        }

        /// <summary>
        /// MobileConnectApplication.
        /// </summary>
        public string MobileConnectApplication
        {
            get
            {
                return binDirectory + CommonStrings.MainProcessNameWithExe;
            }
        }

        /// <summary>
        /// NotifierApplication.
        /// </summary>
        public string NotifierApplication
        {
            get
            {
                return binDirectory + CommonStrings.NotifierProcessNameWithExe;
            }
        }

        /// <summary>
        /// MisaliaDebugApplication.
        /// </summary>
        public string MisaliaDebugApplication
        {
            get
            {
                return binDirectory + CommonStrings.MisaliaDebugProcessName;
            }
        }

        /// <summary>
        /// SettingsFileName.
        /// </summary>
        public string SettingsFileName
        {
            get
            {
                return xmlDirectory + "Settings.XML";
            }
        }

        /// <summary>
        /// TemplateDatabase.
        /// </summary>
        public string TemplateDatabase
        {
            get
            {
                return templatesDirectory + SmsContactsDatabaseTemplate;
            }
        }

        /// <summary>
        /// MobileConnectProfileFileName.
        /// </summary>
        public string MobileConnectProfileFileName
        {
            get
            {
                return userProfileDirectory + MobileBroadbandProfileName;
            }
        }

        /// <summary>
        /// MobileBroadbandPhonebookFilename.
        /// </summary>
        public string MobileBroadbandPhonebookFilename
        {
            get
            {
                return userProfileDirectory + MobileBroadbandPhonebookName;
            }
        }

        /// <summary>
        /// ReportingFileName.
        /// </summary>
        public string ReportingFileName
        {
            get
            {
                return userProfileDirectory + "Reporting.xml";
            }
        }

        /// <summary>
        /// ReportingLastSent.
        /// </summary>
        public string ReportingLastSentFileName
        {
            get
            {
                return userProfileDirectory + "ReportingLastSent.xml";
            }
        }

        /// <summary>
        /// SmsProfileFileName.
        /// </summary>
        public string SmsProfileFileName
        {
            get
            {
                return userProfileDirectory + SmsProfileName;
            }
        }

        /// <summary>
        /// OpcosFileName.
        /// </summary>
        public string OpcosFileName
        {
            get
            {
                // Goes through OpcosDirectory, which checks the disk on every access, so the
                // result changes if OpcoSources is created or removed.
                return this.OpcosDirectory + "Opcos.XML";
            }
        }

        /// <summary>
        /// MakeDirectory
        /// Create directory if it does not exist.
        /// At end of method, append directory separator if it does not exist.
        /// </summary>
        /// <param name="dir">Directory.</param>
        public void MakeDirectory(ref string dir)
        {
            // An empty string is rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(dir))
            {
                throw new ArgumentNullException("dir");
            }

            if (!Directory.Exists(dir))
            {
                // CreateDirectory also creates any missing parent directories.
                System.IO.Directory.CreateDirectory(dir);
            }

            // The separator is appended to the caller's variable through ref, so later
            // concatenations such as logDirectory plus a file name form valid paths.
            if (!dir.EndsWith(OsSpecific.DirectorySeparatorString, StringComparison.Ordinal))
            {
                dir += OsSpecific.DirectorySeparatorString;
            }
        }

        /// <summary>
        /// CheckDirectory
        /// Tests the directory exists.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <param name="directory">Directory.</param>
        /// <param name="message">Message.</param>
        /// <returns>True if directory exists.</returns>
        public bool CheckDirectory(string id, string directory, out string message)
        {
            // Null and empty are both reported as not specified. The id is used as given, so a
            // null id yields a message that starts with a colon.
            if (string.IsNullOrEmpty(directory))
            {
                message = id + ": Directory not specified!";
                return false;
            }

            if (!Directory.Exists(directory))
            {
                message = id + ": Directory '" + directory + "' does not exist!";
                return false;
            }

            message = string.Empty;
            return true;
        }

        /// <summary>
        /// CheckFile
        /// Tests the file exists.
        /// </summary>
        /// <param name="id">Id.</param>
        /// <param name="fileName">FileName.</param>
        /// <param name="message">Message.</param>
        /// <returns>True if file exists.</returns>
        public bool CheckFile(string id, string fileName, out string message)
        {
            if (id == null)
            {
                id = string.Empty;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                message = id + ": File not specified!";
                return false;
            }

            if (!File.Exists(fileName))
            {
                message = id + ": File '" + fileName + "' does not exist!";
                return false;
            }

            // The message is assigned on every path to satisfy the out parameter; empty means
            // success.
            message = string.Empty;
            return true;
        }

        /// <summary>
        /// ReadFileVersion
        /// No logging in this module!.
        /// </summary>
        /// <param name="pathName">PathName.</param>
        /// <returns>FileVersion.</returns>
        public static string ReadFileVersion(string pathName)
        {
            // Returns marker text instead of throwing, so callers can log the result directly.
            if (string.IsNullOrEmpty(pathName))
            {
                return "*filename empty*";
            }

            if (File.Exists(pathName) == false)
            {
                return "*file not found*";
            }

            try
            {
                // A file without a version resource yields a null FileVersion and falls through to
                // the timestamp.
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(pathName);

                if (myFileVersionInfo.FileVersion != null)
                {
                    return myFileVersionInfo.FileVersion;
                }
            }
            catch (Exception)
            {
                // Fall back to the last write time.
            }

            // This fallback is the last write time in the current culture's default format, used
            // when FileVersionInfo throws or reports no version.
            FileInfo fi = new FileInfo(pathName);
            return fi.LastWriteTime.ToString();
        }

        /// <summary>
        /// WriteUnicodeFile
        /// </summary>
        /// <param name="fileName">FileName.</param>
        /// <param name="buffer">Buffer.</param>
        public static void WriteUnicodeFile(string fileName, string buffer)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }

            // FileMode.Create truncates an existing file. Encoding.Unicode is UTF-16
            // little-endian, and the writer emits its byte order mark before the text.
            using (StreamWriter sw = new StreamWriter(new FileStream(fileName, FileMode.Create), Encoding.Unicode))
            {
                char[] cBuffer = buffer.ToCharArray();
                int len = cBuffer.Length;
                sw.Write(cBuffer, 0, len);
            }
        }

        /// <summary>
        /// TempFilename.
        /// </summary>
        /// <param name="suffix">Suffix.</param>
        /// <returns>String.</returns>
        public static string TempFilename(string suffix)
        {
            if (suffix == null)
            {
                throw new ArgumentNullException("suffix");
            }

            // The shared counter separates names created within the same millisecond. For example,
            // counter 7 and suffix xml give Tempfile- followed by the yyMMddHHmmssfff stamp, then
            // 7.xml.
            Interlocked.Increment(ref tempFilenameCounter);
            return tempDirectory + "Tempfile-" + DateTime.Now.ToString("yyMMddHHmmssfff") + tempFilenameCounter + "." + suffix;
        }

        /// <summary>
        /// RemoveFiles
        /// 2 basic uses of searchPattern: eg *.log or Tempfile-* or *
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="searchPattern">SearchPattern.</param>
        public void RemoveFiles(string path, string searchPattern)
        {
            // A null or empty path throws. A missing directory makes GetFiles throw inside the
            // try, where it is only logged.
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            try
            {
                string[] files;
                // An empty pattern lists every file in the top-level folder, while patterns such
                // as *.log or Tempfile-* filter by name.
                if (string.IsNullOrEmpty(searchPattern))
                {
                    files = Directory.GetFiles(path);
                }
                else
                {
                    files = Directory.GetFiles(path, searchPattern);
                }

                foreach (string file in files)
                {
                    FileInfo fi = null;
                    try
                    {
                        fi = new FileInfo(file);
                        // Clearing the attributes first lets read-only files be deleted.
                        fi.Attributes = FileAttributes.Normal;
                        fi.Delete();
                    }
                    catch (Exception e)
                    {
                        // A failure on one file is logged and the loop continues with the next
                        // file.
                        EnvironmentData.BaseLogger.Log(TraceLevel.Error, "RemoveFiles: " + fi.FullName + "; " + e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "RemoveFiles");
            }
        }

        /// <summary>
        /// ToString.
        /// </summary>
        /// <returns>String.</returns>
        public override string ToString()
        {
            try
            {
                // Reads the static fields, so it reports whatever the last construction set; null
                // fields appear as empty text.
                return "FileSystemData " + this.MobileConnectApplication + "|" + this.SmsApplication + Environment.NewLine +
                    "Setup      " + setupDirectory + Environment.NewLine +
                    "-Bin       " + binDirectory + Environment.NewLine +
                    "-Xml       " + xmlDirectory + Environment.NewLine +
                    "-Driver    " + driverDirectory + Environment.NewLine +
                    "-Templates " + templatesDirectory + Environment.NewLine +
                    "User       " + userProfileDirectory + Environment.NewLine +
                    "-Log       " + logDirectory + Environment.NewLine +
                    "-Temp      " + tempDirectory + Environment.NewLine;
            }
            catch (Exception e)
            {
                return "ToString-Error: " + e.ToString();
            }
        }

        /// <summary>
        /// SpecialFolder
        /// Replace special folder with actual directory name.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="outPath">O' path to special folder.</param>
        /// <returns>True if special folder.</returns>
        public bool SpecialFolder(string path, ref string outPath)
        {
            bool b = false;
            
            // Prefixes are tested in a fixed order and the first match wins. For example,
            // SetupDirectory:Bin\\x.dll with setup C:\\App\\ becomes C:\\App\\Bin\\x.dll.
            if (path.StartsWith(SETUPDIRECTORY, StringComparison.Ordinal))
            {
                // In the designer layout, SetupDirectory:Opco\\a.xml becomes setup +
                // OpcoSources\\a.xml, keeping the remainder after the ALLOPCODIRECTORY prefix.
                if (visualStudio && path.StartsWith(ALLOPCODIRECTORY, StringComparison.Ordinal))
                {
                    outPath = setupDirectory + OPCOSOURCES + path.Substring(ALLOPCODIRECTORY.Length);
                }
                else
                {
                    outPath = setupDirectory + path.Substring(SETUPDIRECTORY.Length);
                }

                b = true;
            }
            else if (path.StartsWith(OPCODIRECTORY, StringComparison.Ordinal))
            {
                // Resolves the operator root through the EnvironmentData singleton, which can
                // build OpcoData on first use.
                outPath = EnvironmentData.GetInstance().Opco.OpcoRootDirectory + path.Substring(OPCODIRECTORY.Length);
                b = true;
            }
            else if (InstallLocation(path, ref outPath))
            {
                b = true;
            }
            else if (SpecialFolder(path, ref outPath, Environment.SpecialFolder.System))
            {
                b = true;
            }
            else if (SpecialFolder(path, ref outPath, Environment.SpecialFolder.ApplicationData))
            {
                b = true;
            }
            else if (SpecialFolder(path, ref outPath, Environment.SpecialFolder.CommonApplicationData))
            {
                b = true;
            }
            else if (SpecialFolder(path, ref outPath, Environment.SpecialFolder.LocalApplicationData))
            {
                b = true;
            }
            else if (SpecialFolder(path, ref outPath, Environment.SpecialFolder.ProgramFiles))
            {
                b = true;
            }
            else if (SpecialFolder(path, ref outPath, Environment.SpecialFolder.CommonProgramFiles))
            {
                b = true;
            }

            if (!b)
            {
                // Unmatched paths are returned unchanged, so outPath is assigned whether or not a
                // prefix matched.
                outPath = path;
            }

            return b;
        }

        /// <summary>
        /// RetrieveInstallLocation
        /// Special folder - InstallLocation, eg. InstallLocation{<UnInstall GUID>}:{path}.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="outPath">O' path to install location.</param>
        /// <returns>True if special folder.</returns>
        private static bool InstallLocation(string path, ref string outPath)
        {
            bool b = false;
            if (path.StartsWith(INSTALLLOCATION, StringComparison.Ordinal))
            {
                // A path without the }: marker is not treated as an install location, and the
                // method returns false.
                int stPath = path.IndexOf("}:", StringComparison.Ordinal);
                if (stPath > 0)
                {
                    string st = "HKEY_LOCAL_MACHINE" + Path.DirectorySeparatorChar +
                                "SOFTWARE" + Path.DirectorySeparatorChar +
                                "Microsoft" + Path.DirectorySeparatorChar +
                                "Windows" + Path.DirectorySeparatorChar +
                                "CurrentVersion" + Path.DirectorySeparatorChar +
                                "Uninstall" + Path.DirectorySeparatorChar;
                    const int GuidLength = 38; // GUID including braces
                    // Starts one character before the end of the prefix so that the opening brace,
                    // which is part of INSTALLLOCATION, is kept. A path shorter than the prefix
                    // plus 38 characters makes Substring throw ArgumentOutOfRangeException.
                    string guid = path.Substring(INSTALLLOCATION.Length - 1, GuidLength);
                    // The :InstallLocation suffix names the registry value; ReadRegistryEntry
                    // splits the key path from the value name at the colon.
                    st += guid + ":InstallLocation";
                    string loc = RegistryData.ReadRegistryEntry(st, true);
                    // An empty or missing registry value leaves outPath untouched and returns
                    // false, so the caller moves on to the remaining prefixes.
                    if (!string.IsNullOrEmpty(loc))
                    {
                        // The text after }: is appended to the location without adding a separator
                        // between them.
                        outPath = loc + path.Substring(stPath + 2);
                        b = true;
                    }
                }
            }

            return b;
        }

        /// <summary>
        /// RetrieveSpecialFolder
        /// Replace special folder with actual directory name.
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="outPath">O' path to special folder.</param>
        /// <param name="folder">Folder.</param>
        /// <returns>True if special folder.</returns>
        private static bool SpecialFolder(string path, ref string outPath, Environment.SpecialFolder folder)
        {
            // The prefix uses the enum member name, for example SpecialFolder-System: or
            // SpecialFolder-CommonApplicationData:.
            string prefix = "SpecialFolder-" + folder.ToString() + ":";
            if (path.StartsWith(prefix, StringComparison.Ordinal))
            {
                // Path.Combine inserts a separator when needed; a rooted remainder replaces the
                // folder path entirely.
                outPath = Path.Combine(Environment.GetFolderPath(folder), path.Substring(prefix.Length));
                return true;
            }

            return false;
        }

        /// <summary>
        /// RetrieveSetupDirectory
        /// </summary>
        /// <param name="manufacturer">Manufacturer.</param>
        private static void RetrieveSetupDirectory(string manufacturer)
        {
            try
            {
                string sd = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, CommonStrings.RegistryValueSetupDirectory);
                // A separator is appended when missing, so the installed-layout paths derived
                // below can be built by concatenation.
                if (!sd.EndsWith(OsSpecific.DirectorySeparatorString, StringComparison.Ordinal))
                {
                    sd += OsSpecific.DirectorySeparatorString;
                }

                // Designer environment detection.
                string basedir = AppDomain.CurrentDomain.BaseDirectory;
                // A base directory containing SetupDirectory\\ selects the designer layout;
                // otherwise the installed layout from the registry applies.
                int stIx = basedir.IndexOf("SetupDirectory\\", StringComparison.Ordinal);
                if (stIx == -1)
                {
                    // Installed
                    setupDirectory = sd;
                    binDirectory = sd + "Bin\\";
                    driverDirectory = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, CommonStrings.RegistryValueDriverDirectory);
                }
                else
                {
                    // designer
                    setupDirectory = basedir.Substring(0, stIx) + "SetupDirectory\\";
                    stIx += "SetupDirectory\\".Length;

                    // For example, base C:\\Src\\SetupDirectory\\Debug\\ gives setup
                    // C:\\Src\\SetupDirectory\\ and bin C:\\Src\\SetupDirectory\\Debug\\, the
                    // first folder below SetupDirectory.
                    int nextSepIx = basedir.IndexOf('\\', stIx);
                    if (nextSepIx == -1)
                    {
                        EnvironmentData.BaseLogger.Log(TraceLevel.Error, "VisualStudioEnvironment dirName=" + basedir);
                    }
                    else
                    {
                        binDirectory = setupDirectory + basedir.Substring(stIx, nextSepIx + 1 - stIx);
                    }

                    driverDirectory = setupDirectory + "Driver\\";
                    // Turns on the OpcoSources mapping in SpecialFolder for paths under
                    // SetupDirectory:Opco\\.
                    visualStudio = true;
                }

                if (Directory.Exists(binDirectory))
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Info, "RetrieveSetupDirectory CurrentDirectory: {0}", binDirectory);
                    // Changes the process-wide current directory, which affects relative paths
                    // across the whole process.
                    Environment.CurrentDirectory = binDirectory;
                }

                // Both layouts place the xml and templates folders directly under setupDirectory.
                xmlDirectory = setupDirectory + "Bin\\";
                templatesDirectory = setupDirectory + "Templates\\";
            }
            catch (Exception e)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "VisualStudioEnvironment");
                // Rethrows after logging, so a failure here aborts the constructor and the
                // EnvironmentData.FileSystem getter that triggered it.
                throw;
            }
        }

        /// <summary>
        /// MakeUserDataDirectories.
        /// </summary>
        private void MakeUserDataDirectories()
        {
            // Path.Combine leaves no trailing separator; MakeDirectory adds one through the ref
            // argument.
            tempDirectory = Path.Combine(localApplicationData, "Temp");
            this.MakeDirectory(ref tempDirectory);

            logDirectory = Path.Combine(localApplicationData, "Log");
            this.MakeDirectory(ref logDirectory);

            // Store log directory in registry.
            RegistryData.WriteVfUser("LogDirectory", logDirectory);

            // The profile, phonebook and reporting file properties are all built on this
            // directory.
            userProfileDirectory = Path.Combine(localApplicationData, "UserData");
            this.MakeDirectory(ref userProfileDirectory);
        }
    }
}
