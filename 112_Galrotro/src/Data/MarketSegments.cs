// MarketSegments.cs

namespace Galrotro.Data {

    #region Using

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.LogEngine;

    using Logger = Utilities.Logger;
    using TraceLevel = System.Diagnostics.TraceLevel;

    #endregion
    
    /// <summary>Handling market segment definitions</summary>
    public sealed class MarketSegments {

        /// <summary>
        /// Folder name skipped case-insensitively by ReadRecursive, together with its whole
        /// subtree, so it never becomes a market segment.
        /// </summary>
        public const string CUSTOMBROWSER = "custombrowser";
        /// <summary>
        /// Also skipped case-insensitively by ReadRecursive, along with everything beneath it.
        /// </summary>
        public const string CUSTOMBROWSERROAMING = "custombrowserroaming";
        /// <summary>
        /// Starts with the separator, so ReadRecursive can append it straight to a directory path
        /// that has no trailing separator.
        /// </summary>
        private static string marketSegmentXmlFile = OsSpecific.DirectorySeparatorString + "MarketSegment.xml";
        /// <summary>
        /// Cache of every segment found by the recursive scan. Null means not scanned yet, and Init
        /// sets it back to null to force a rescan.
        /// </summary>
        private static List<MarketSegmentDef> allMarketsegments;
        /// <summary>
        /// Rebuilt from allMarketsegments on every ReadMSL call, filtered by each segment's Access
        /// for the current setup mode.
        /// </summary>
        private static List<MarketSegmentDef> validMarketsegments;

        /// <summary>Access to  ValidMarketsegments</summary>
        public static List<MarketSegmentDef> List {
            // ReSharper disable UnusedMember.Local
            get { return validMarketsegments; }
            // ReSharper restore UnusedMember.Local
        }

        /// <summary>Retrieve a MSS by its displayname,
        /// Retrieves null if not found</summary>
        public MarketSegmentDef this[string name] {
            // Linear search by DisplayName that returns the first match. It searches
            // allMarketsegments, not just the valid list, so a Read, Init or Changeable call must
            // have filled that list first.
            get {
                foreach (MarketSegmentDef msd in allMarketsegments) {
                    if (msd.DisplayName == name) {
                        return msd;
                    }
                }

                return null;
            }
        }

        #region Public

        /// <summary>Output the given information</summary>
        public static string Print() {
            // Any exception while formatting is returned as an "Error: ..." string rather than
            // thrown, so Init can always trace the result.
            try {
                StringBuilder value = new StringBuilder(400);

                value.AppendLine("*All");
                if (allMarketsegments != null) {
                    foreach (MarketSegmentDef msd in allMarketsegments) {
                        value.AppendLine(" " + msd);
                    }
                }

                value.AppendLine("*Valid");
                if (validMarketsegments != null) {
                    foreach (MarketSegmentDef msd in validMarketsegments) {
                        value.AppendLine(" " + msd);
                    }
                }
                return value.ToString();
            } catch (Exception err) {
                return "Error: " + err;
            }
        }

        #endregion
        #region Read

        /// <summary>Test if Marketsegment can be swapped</summary>
        /// <param name="opco"></param>
        /// <param name="firstTimeSetup">Setup</param>
        /// <returns>Changeable</returns>
        /// <exception cref="ArgumentNullException">Parameter null</exception>
        public static bool Changeable(OPCO opco, bool firstTimeSetup) {
            // The tracer is disposed when the check ends; the root folder comes from the current
            // environment's OPCO data.
            using(Tracer tracer = new Tracer(string.Format("Setup={0} called from {1}", firstTimeSetup, StackHandler.GetCaller()))) {
                return Changeable(tracer, opco, EnvironmentData.GetInstance().Opco.OpcoRootDirectory, firstTimeSetup);
            }
        }

        /// <summary>Test if Marketsegment can be swapped</summary>
        /// <param name="tracer"></param>
        /// <param name="opco"></param>
        /// <param name="firstTimeSetup">Setup</param>
        /// <param name="opcoRootDirectory"> </param>
        /// <returns>Changeable</returns>
        /// <exception cref="ArgumentNullException">Parameter null</exception>
        private static bool Changeable(Tracer tracer, OPCO opco, string opcoRootDirectory, bool firstTimeSetup) {
            if (opco == null) {
                throw new ArgumentNullException("opco");
            }
            if (string.IsNullOrEmpty(opcoRootDirectory)) {
                throw new ArgumentNullException("opcoRootDirectory");
            }

            // Outside first-time setup the APN list setting decides whether the user may switch;
            // during setup the setup's own flag replaces it.
            bool ask = opco.ApnList.SwitchMarketSegment;
            if (firstTimeSetup) {
                ask = opco.Setup.AskMarketSegment;
            }
            // Refreshes validMarketsegments for this setup mode as a side effect, and on the first
            // call also scans the folder tree.
            ReadMSL(tracer, opcoRootDirectory, opcoRootDirectory, firstTimeSetup);

            // Built after ReadMSL so the count reflects the list just filtered for this mode.
            string text = string.Format("Started={0} MS#={1} Ask={2} PLMN={3}", EnvironmentData.GetInstance().Product.Started, validMarketsegments.Count, ask, opco.OpcoData.PLMN);
            if (!ask) {
                tracer.WriteTraceLine(text + " FALSE");
                return false;
            }

            // Switching needs a choice: with only one valid segment this returns false even when
            // asking is allowed.
            if (validMarketsegments.Count < 2) {
                tracer.WriteTraceLine(text + " NB < 2");
                return false;
            }

            tracer.WriteTraceLine(text + " TRUE ");
            return true;
        }

        /// <summary>Read MSL</summary>
        /// <exception cref="ArgumentNullException">Parameter null</exception>
        public static void Read() {
            using(Tracer tracer = new Tracer("Called from" + StackHandler.GetCaller())) {
                string rootOpcoFolder = EnvironmentData.GetInstance().Opco.OpcoRootDirectory;
                // First-time mode holds only when Product.Started equals SetupType.FirstTime.
                ReadMSL(tracer, rootOpcoFolder, rootOpcoFolder, EnvironmentData.GetInstance().Product.Started == SetupType.FirstTime);
            }
        }

        /// <summary>Read MSL based on specified root folder</summary>
        /// <param name="rootOpcoFolder">Call with EnvironmentData.GetInstance().Opco.OpcoRootDirectory
        ///                            from FormAdvPrio.cs</param>
        /// <exception cref="ArgumentNullException">Parameter null</exception>
        public static void Read(string rootOpcoFolder) {
            // Only null is rejected here; an empty string reaches ReadMSL unchanged.
            if (rootOpcoFolder == null) {
                throw new ArgumentNullException("rootOpcoFolder");
            }

            using(Tracer tracer = new Tracer(string.Format("Read {0} Setup={1} Called from={2}", rootOpcoFolder, StackHandler.GetCaller(), EnvironmentData.GetInstance().Product.Started))) {
                ReadMSL(tracer, rootOpcoFolder, rootOpcoFolder, EnvironmentData.GetInstance().Product.Started == SetupType.FirstTime);
            }
        }

        /// <summary>Read MSL</summary>
        /// <param name="tracer"></param>
        /// <param name="rootOpcoFolder">OPCO folder</param>
        /// <param name="directory">Current folder</param>
        /// <param name="firstTimeSetup">Setup</param>
        /// <exception cref="ArgumentException">Invalid xml file</exception>
        /// <exception cref="ArgumentNullException">Parameter null</exception>
        private static void ReadMSL(Tracer tracer, string rootOpcoFolder, string directory, bool firstTimeSetup) {
            string text = string.Format(" FirstTime={0} Root={1} Dir={2}", firstTimeSetup, rootOpcoFolder, directory);

            // The scan runs only while the cache is empty. A later call with a different root
            // reuses the earlier scan unless Init cleared it first.
            if (allMarketsegments == null) {
                tracer.WriteTraceLine("Create MS List for" + text);
                allMarketsegments = new List<MarketSegmentDef>();
                ReadRecursive(tracer, rootOpcoFolder, rootOpcoFolder);
            }

            validMarketsegments = new List<MarketSegmentDef>();
            foreach (MarketSegmentDef msd in allMarketsegments) {
                // Always segments are kept in both modes, FirstTime ones only during setup, and
                // Connected ones only outside setup. For example, with one segment of each kind,
                // both modes give two valid segments.
                switch (msd.Access) {
                case MarketSegmentAccess.Always:
                    validMarketsegments.Add(msd);
                    break;

                case MarketSegmentAccess.FirstTime:
                    if (firstTimeSetup) {
                        validMarketsegments.Add(msd);
                    }
                    break;

                case MarketSegmentAccess.Connected:
                    if (!firstTimeSetup) {
                        validMarketsegments.Add(msd);
                    }
                    break;
                }
            }

            tracer.WriteTraceLine("All={0} Valid={1} {2}", allMarketsegments.Count, validMarketsegments.Count, text);
        }

        /// <summary>Read data</summary>
        /// <param name="tracer"></param>
        /// <param name="rootOpcoFolder"></param>
        /// <param name="directory"></param>
        private static void ReadRecursive(Tracer tracer, string rootOpcoFolder, string directory) {
            // Only directories holding at least one file are candidates; subfolders are still
            // visited below even when this one is skipped.
            string[] fileNames = Directory.GetFiles(directory);

            // heren watch out: only MarketSegment.xml files will be processed
            if (fileNames.Length > 0) {
                DirectoryInfo di = new DirectoryInfo(directory);
                if (di != null && di.Exists) {
                    MarketSegmentDef msd = new MarketSegmentDef();
                    msd.Name = di.Name;
                    // MS is the path relative to the root. With root C:\Opco and folder
                    // C:\Opco\Business\Large it becomes \Business\Large, and the root itself gives
                    // an empty string.
                    msd.MS = di.FullName.Substring(rootOpcoFolder.Length);
                    if (string.IsNullOrEmpty(msd.MS)) {
                        msd.MS = string.Empty;
                    }

                    string filename = directory + marketSegmentXmlFile;
                    // A segment is recorded only when Tools.IsEmptyFile reports its
                    // MarketSegment.xml as not empty. Otherwise the folder is traced and skipped,
                    // but its children are still scanned.
                    if (!Tools.IsEmptyFile(filename)) {
                        msd.Read(filename);
                        allMarketsegments.Add(msd);
                    } else {
                        tracer.WriteTraceLine("Ignored: " + filename);
                    }

                }
                else {
                    tracer.WriteTraceLine("Ignored: " + directory);
                }
            }


            // Depth-first recursion: each folder is added before its subfolders, in the order
            // GetDirectories returns them.
            string[] directories = Directory.GetDirectories(directory);
            foreach (string d in directories) {
                DirectoryInfo di = new DirectoryInfo(d);
                // ignore SVN stuff and CustomBrowser
                if (!di.Exists || di.Name.IndexOf("svn", StringComparison.OrdinalIgnoreCase) != -1 || di.Name.Equals(CUSTOMBROWSER, StringComparison.OrdinalIgnoreCase) || di.Name.Equals(CUSTOMBROWSERROAMING, StringComparison.OrdinalIgnoreCase)) {
                    tracer.WriteTraceLine("* Ignored: " + di.Name);
                }
                else {
                    ReadRecursive(tracer, rootOpcoFolder, d);
                }
            }
        }

        #endregion
        #region Use

        /// <summary>Forcefully re-initialize (i.e. resets current values)</summary>
        /// <param name="opcoRootDirectory"> </param>
        public static void Init(string opcoRootDirectory) {
            using(Tracer tracer = new Tracer("Called from " + StackHandler.GetCaller() + " " + opcoRootDirectory)) {
                // Clearing the cache makes ReadMSL rescan the tree from the given root instead of
                // reusing an earlier scan.
                allMarketsegments = null;
                ReadMSL(tracer, opcoRootDirectory, opcoRootDirectory, EnvironmentData.GetInstance().Product.Started == SetupType.FirstTime);
                tracer.WriteTraceLine(Print());
            }
        }

        /// <summary>Find marketsegment specific file</summary>
        public static string MarketSegmentSpecificFile(string fileName) {
            return MarketSegmentSpecificFile(EnvironmentData.GetInstance().Opco.OpcoRootDirectory, EnvironmentData.GetInstance().Opco.MarketSegment, fileName);
        }

        /// <summary>Find marketsegment specific file</summary>
        internal static string MarketSegmentSpecificFile(string rootOpcoFolder, string marketsegment, string filename) {
            if (rootOpcoFolder == null) {
                throw new ArgumentNullException("rootOpcoFolder");
            }

            if (marketsegment == null) {
                throw new ArgumentNullException("marketsegment");
            }

            if (filename == null) {
                throw new ArgumentNullException("filename");
            }

            string valueTrace = "*MSF MS=" + marketsegment + " File=" + filename + " in " + rootOpcoFolder;
            // For example, \Business\Large splits into Business and Large, so level starts at 2;
            // an empty segment gives level 0.
            string[] segments = marketsegment.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            int level = segments.Length;

            // Guarantees the separator between the root and the first segment that the loop
            // concatenates.
            rootOpcoFolder = Tools.EnsureEndsWith(rootOpcoFolder, OsSpecific.DirectorySeparatorString);
            // Tries the deepest folder first and falls back upward. For Business\Large it tries
            // root\Business\Large\file, then root\Business\file, then root\file, returning the
            // first that exists.
            for (; level >= 0; level--) {
                string subfolder = rootOpcoFolder;
                for (int i = 0; i < level; i++) {
                    subfolder += segments[i] + OsSpecific.DirectorySeparatorString;
                }
                // Path.Combine adds the separator back, so trimming avoids a doubled separator.
                subfolder = subfolder.TrimEnd(new[] { Path.DirectorySeparatorChar });
                string fullFileName = Path.Combine(subfolder, filename);
                if (File.Exists(fullFileName)) {
                    Logger.Log(TraceLevel.Verbose, valueTrace + ": " + fullFileName);
                    return fullFileName;
                }
            }

            Logger.Log(TraceLevel.Info, valueTrace + " not found");
            // Null when no level has the file. Opcos.GetOpcoFileName passes the result to
            // File.Exists, which then fails, and it throws OneParamException.
            return null;
        }

        /// <summary>Find marketsegment specific folder</summary>
        /// <param name="folder">Net PRO</param>
        /// <param name="pattern">Pattern</param>
        /// <returns>File info</returns>
        internal static FileInfo[] MarketSegmentBrowserFiles(string folder, string pattern) {
            // Empty is rejected as well as null, since the folder is appended to every candidate
            // path.
            if (string.IsNullOrEmpty(folder)) {
                throw new ArgumentNullException("folder");
            }

            if (pattern == null) {
                throw new ArgumentNullException("pattern");
            }

            // Not checked for null. A null value fails in Split inside the try block, so it is
            // logged and null is returned.
            string marketsegment = EnvironmentData.GetInstance().Opco.MarketSegment;
            Logger.Log(TraceLevel.Verbose, "MSBF MS=" + marketsegment + ";Dir=" + folder + ";Pattern=" + pattern);

            try {
                string[] segments = marketsegment.Split(new[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                for (int level = segments.Length; level >= 0; level--) {
                    // Plain concatenation, unlike MarketSegmentSpecificFile: no separator is added
                    // after the root or before folder. With root C:\Opco\, segment Business and
                    // folder Browser the path is C:\Opco\Business\Browser.
                    string subfolder = EnvironmentData.GetInstance().Opco.OpcoRootDirectory;
                    for (int i = 0; i < level; i++) {
                        subfolder += segments[i] + OsSpecific.DirectorySeparatorString;
                    }
                    subfolder += folder;

                    if (Directory.Exists(subfolder)) {
                        var di = new DirectoryInfo(subfolder);
                        FileInfo[] fileInfo = di.GetFiles(pattern);
                        // A folder that exists but has no file matching the pattern does not end
                        // the search; the next shallower level is tried.
                        if (fileInfo.Length > 0) {
                            return fileInfo;
                        }
                    }
                }

                // Null when no level, down to the root, has a matching file.
                return null;
            } catch (Exception err) {
                // Only errors inside the search are turned into a logged null; the argument checks
                // above still throw.
                Logger.Log(TraceLevel.Error, err, "MSBF");
                return null;
            }
        }

        #endregion
    }
}
