using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
    /// <summary>
    /// Represents the Market Segment lamst
    /// </summary>
    public sealed class MarketSegments
    {
        /// <summary>
        /// This one is for html.
        /// </summary>
        public const string CUSTOMBROWSER = "custombrowser";

        /// <summary>
        /// The custom browser folder used while roaming.
        /// </summary>
        public const string CUSTOMBROWSERROAMING = "custombrowserroaming";

        /// <summary>
        /// Appended directly to a folder path to form each segment's "\MarketSegment.xml" path.
        /// </summary>
        static string marketSegmentXmlFile = OsSpecific.DirectorySeparatorString + "MarketSegment.xml";
        #region Fields
        /// <summary>
        /// Every segment found in the tree; built once and reset only by Init.
        /// </summary>
        static List<MarketSegmentDef> allMarketsegments;
        /// <summary>
        /// Subset allowed for the current setup mode; null until the first ReadMSL call.
        /// </summary>
        static List<MarketSegmentDef> validMarketsegments;
        #endregion

        #region Properties
        /// <summary>
        /// Gets the market all market segments list.
        /// </summary>

        public static List<MarketSegmentDef> List
        {
            get
            {
                // Null until the first ReadMSL (Read, Init or Changeable) has run.
                return validMarketsegments;
            }
        }

        /// <summary>
        /// Gets the market segment witch match the name parameter.
        /// </summary>
        /// <value></value>
        public MarketSegmentDef this[string name]
        {
            get
            {
                // Searches every segment, not just the valid ones, and matches DisplayName
                // exactly; throws if the list was never built.
                foreach (MarketSegmentDef ms in allMarketsegments)
                {
                    if (ms.DisplayName == name)
                    {
                        return ms;
                    }
                }
                return null;
            }
        }
        #endregion

        #region Methods

        ///<summary>
        /// print the market segment information
        ///</summary>
        public static string Print()
        {
            try
            {
                StringBuilder sb = new StringBuilder(400);
                sb.AppendLine("*All");
                if (allMarketsegments != null)
                {
                    foreach (MarketSegmentDef ms in allMarketsegments)
                    {
                        sb.Append(" ");
                        sb.AppendLine(ms.ToString());
                    }
                }
                sb.AppendLine("*Valid");
                if (validMarketsegments != null)
                {
                    foreach (MarketSegmentDef ms in validMarketsegments)
                    {
                        sb.Append(" ");
                        sb.AppendLine(ms.ToString());
                    }
                }
                return sb.ToString();
            }
            catch (Exception ex)
            {
                return "Error: " + ex.ToString();
            }
        }

        /// <summary>
        ///   check if the opco candidate market segment definition changable
        /// </summary>
        /// <param name="opco"> OPCO data ?</param>
        /// <param name="firstTimeSetup">if true, the Startup is not ready. This came from FirstTimeHandler.RunFirstTimeProcesses</param>
        /// <returns>check if the opco candidate market segment definition changable</returns>
        public static bool Changeable(OPCO opco, bool firstTimeSetup)
        {
            using (Tracer tracer = new Tracer(string.Format("Setup={0} called from {1}",
                                                            firstTimeSetup, StackHandler.GetCaller())))
            {
                return Changeable(tracer, opco, EnvironmentData.GetInstance().Opco.OpcoRootDirectory, firstTimeSetup);
            }
        }

        /// <summary>
        ///   check if the opco candidate market segment definition changable
        /// </summary>
        /// <param name="tracer">Used to write logging</param>
        /// <param name="opco"> OPCO data ?</param>
        /// <param name="opcoRootDirectory"> rotate Opco Directory </param>
        /// <param name="firstTimeSetup">if true, the Startup is not ready. This came from FirstTimeHandler.RunFirstTimeProcesses</param>
        /// <returns>
        /// if true changeable
        /// </returns>
        private static bool Changeable(Tracer tracer, OPCO opco, string opcoRootDirectory, bool firstTimeSetup)
        {
            if (opco == null)
            {
                throw new ArgumentNullException("opco");
            }
            if (String.IsNullOrEmpty(opcoRootDirectory))
            {
                throw new ArgumentNullException("opcoRootDirectory");
            }

            // In normal use, the APN list decides whether the segment may be switched; first-time
            // setup uses the setup "ask" flag instead.
            bool attributeSwitch = opco.ApnList.SwitchMarketSegment;
            if (firstTimeSetup)
            {
                attributeSwitch = opco.Setup.AskMarketSegment;
            }

            ReadMSL(tracer, opcoRootDirectory, opcoRootDirectory, firstTimeSetup);

            string info = string.Format("Started={0} MS#={1} Ask={2} PLMN={3}",
                                        EnvironmentData.GetInstance().Product.Started,
                                        validMarketsegments.Count,
                                        attributeSwitch,
                                        opco.OpcoData.PLMN);
            if (!attributeSwitch)
            {
                tracer.WriteTraceLine(info + " FALSE");
                return false;
            }
            // Choosing makes sense only with two or more valid segments; one or none gives false.
            if (validMarketsegments.Count < 2)
            {
                tracer.WriteTraceLine(info + " NB < 2");
                return false;
            }
            else
            {
                tracer.WriteTraceLine(info + " TRUE ");
            }

            return true;
        }

        /// <summary>
        /// reading the market xml file 
        /// </summary>
        public static void Read()
        {
            using (Tracer tracer = new Tracer("Called from" + StackHandler.GetCaller()))
            {
                string opcoRootDirectory = EnvironmentData.GetInstance().Opco.OpcoRootDirectory;
                bool firstTimeSetup = EnvironmentData.GetInstance().Product.Started == SetupType.FirstTime;
                ReadMSL(tracer, opcoRootDirectory, opcoRootDirectory, firstTimeSetup);
            }
        }

        /// <summary>
        /// reading the market xml file 
        /// </summary>
        public static void Read(string rootOpcoFolder)
        {
            if (rootOpcoFolder == null)
            {
                throw new ArgumentNullException("rootOpcoFolder");
            }

            using (
                Tracer tracer =
                    new Tracer(String.Format("Read {0} Setup={1} Called from={2}",
                                             rootOpcoFolder, StackHandler.GetCaller(),
                                             EnvironmentData.GetInstance().Product.Started)))
            {
                bool firstTimeSetup = EnvironmentData.GetInstance().Product.Started == SetupType.FirstTime;
                ReadMSL(tracer, rootOpcoFolder, rootOpcoFolder, firstTimeSetup);
            }
        }

        /// <summary>
        /// market segment reading procedure
        /// </summary>
        private static void ReadMSL(Tracer tracer, string rootOpcoFolder, string directory, bool firstTimeSetup)
        {
            string action = string.Format(" FirstTime={0} Root={1} Dir={2}"
                                          , firstTimeSetup.ToString(), rootOpcoFolder, directory);

            // getting all market segment 
            if (allMarketsegments == null)
            {
                tracer.WriteTraceLine("Create MS List for" + action);
                allMarketsegments = new List<MarketSegmentDef>();
                ReadRecursive(tracer, rootOpcoFolder, rootOpcoFolder);
            }

            //getting valid market segment
            validMarketsegments = new List<MarketSegmentDef>();
            foreach (MarketSegmentDef ms in allMarketsegments)
            {
                // All is always offered, FirstTime only during first setup, Update only
                // afterwards; None and other values are never offered.
                switch (ms.Access)
                {
                    case MarketSegmentAccess.All:
                        validMarketsegments.Add(ms);
                        break;
                    case MarketSegmentAccess.FirstTime:
                        if (firstTimeSetup)
                        {
                            validMarketsegments.Add(ms);
                        }
                        break;
                    case MarketSegmentAccess.Update:
                        if (!firstTimeSetup)
                        {
                            validMarketsegments.Add(ms);
                        }
                        break;
                }
            }

            tracer.WriteTraceLine("All={0} Valid={1} {2}", allMarketsegments.Count, validMarketsegments.Count,
                                  action);


        }

        /// <summary>
        /// recursivly read all the market segment condition xml file, if it has one add to initial the available market segment list
        /// </summary>
        private static void ReadRecursive(Tracer tracer, string rootOpcoFolder, string directory)
        {
            // A folder only defines a segment if it holds at least one file; empty folders are
            // still descended into.
            string[] filesInDir = Directory.GetFiles(directory);
            if (filesInDir.Length > 0)
            {
                var dirInfo = new DirectoryInfo(directory);
                if (dirInfo != null && dirInfo.Exists)
                {
                    var marketSegment = new MarketSegmentDef();
                    marketSegment.Name = dirInfo.Name;
                    // MS is the path relative to the root, e.g. root "C:\Opco" and folder
                    // "C:\Opco\Biz\Pro" give "\Biz\Pro"; the root itself gives "".
                    marketSegment.MS = dirInfo.FullName.Substring(rootOpcoFolder.Length);

                    if (String.IsNullOrEmpty(marketSegment.MS))
                    {
                        marketSegment.MS = String.Empty;
                    }
                    string fn = directory + marketSegmentXmlFile;

                    // The segment is only added when a non-empty MarketSegment.xml is present,
                    // even if reading it then fails.
                    if (!Tools.IsEmptyFile(fn))
                    {

                        marketSegment.Read(fn);
                        allMarketsegments.Add(marketSegment);
                    }
                    else
                    {
                        tracer.WriteTraceLine("Ignored: " + fn);
                    }
                }
                else
                {
                    tracer.WriteTraceLine("Ignored: " + directory);
                }
            }
            string[] dirArray = Directory.GetDirectories(directory);
            foreach (string subDir in dirArray)
            {

                var di = new DirectoryInfo(subDir);
                // Folders with "svn" anywhere in the name and both browser folders are skipped
                // together with all their subfolders.
                if (!di.Exists || di.Name.IndexOf("svn", StringComparison.OrdinalIgnoreCase) != -1 || di.Name.Equals(CUSTOMBROWSER, StringComparison.OrdinalIgnoreCase)
                  || di.Name.Equals(CUSTOMBROWSERROAMING, StringComparison.OrdinalIgnoreCase))
                {
                    tracer.WriteTraceLine("* Ignored: " + di.Name);
                }
                else
                {
                    ReadRecursive(tracer, rootOpcoFolder, subDir);
                }
            }
        }

        /// <summary>
        /// Initialize the market segment configuration information
        /// </summary>
        /// <param name="opcoRootDirectory"> The opco root directory. </param>
        public static void Init(string opcoRootDirectory)
        {
            using (Tracer tracer = new Tracer("Called from " + StackHandler.GetCaller() + " " + opcoRootDirectory))
            {

                // Clearing the list forces ReadMSL to rescan the tree.
                allMarketsegments = null;
                ReadMSL(tracer, opcoRootDirectory, opcoRootDirectory,
                    EnvironmentData.GetInstance().Product.Started == SetupType.FirstTime);

                tracer.WriteTraceLine(MarketSegments.Print());
            }
        }

        /// <summary>
        /// Marketsegments the specific file.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        /// <returns>The name of the market segment specific file.</returns>
        /// <remarks>Walk up market segment hierarchy inbetween its root from the Platform and Opco data and check if the file exists.</remarks>
        public static string MarketSegmentSpecificFile(string fileName)
        {
            return MarketSegmentSpecificFile(
                     EnvironmentData.GetInstance().Opco.OpcoRootDirectory,
                     EnvironmentData.GetInstance().Opco.MarketSegment, fileName);
        }

        /// <summary>
        ///   Marketsegments the specific file.
        /// </summary>
        /// <param name="rootOpcoFolder"> The root opco folder. </param>
        /// <param name="marketsegment"> The market segment. </param>
        /// <param name="filename"> The filename. </param>
        /// <returns> The name of the market segment specific file. </returns>
        internal static string MarketSegmentSpecificFile(string rootOpcoFolder, string marketsegment, string filename)
        {
            if (rootOpcoFolder == null)
            {
                throw new ArgumentNullException("rootOpcoFolder");
            }
            if (marketsegment == null)
            {
                throw new ArgumentNullException("marketsegment");
            }
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }

            // Market Segment Root: is the where market segment started, its between Platform root and Opco root
            string msRoot = null;

            string logmsg = "*MSF MS=" + marketsegment + " File=" + filename + " in " +
                            rootOpcoFolder;
            // Segment "Biz\Pro" gives ["Biz", "Pro"]; empty parts from leading or doubled
            // separators are dropped.
            string[] msPath = marketsegment.Split(new char[] { Path.DirectorySeparatorChar },
                                                                            StringSplitOptions.RemoveEmptyEntries);

            var lastSegment = msPath.Length;

            rootOpcoFolder = Tools.EnsureEndsWith(rootOpcoFolder, OsSpecific.DirectorySeparatorString);

            // To find the correct Market Segment Root the directories must be traversed in 
            // reverse order: from deepest to highest level .
            for (int deepnessOfMarketSegmentPath = lastSegment; deepnessOfMarketSegmentPath >= 0; deepnessOfMarketSegmentPath--)
            {
                // From highest level: Market Segment Root and the deepest directory level
                msRoot = rootOpcoFolder;
                // To lowest level
                for (int highestLevel = 0; highestLevel < deepnessOfMarketSegmentPath; highestLevel++)
                {
                    // Traversing the directories form the highest level
                    msRoot += msPath[highestLevel] + OsSpecific.DirectorySeparatorString; 
                }
                // The trailing separator is removed before Path.Combine; the result has the same
                // meaning either way.
                msRoot = msRoot.TrimEnd(Path.DirectorySeparatorChar);
                var fullPathWithMarketSegmentSpecific = Path.Combine(msRoot, filename);

                if (File.Exists(fullPathWithMarketSegmentSpecific))
                {
                    Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose, logmsg + ": " + fullPathWithMarketSegmentSpecific);
                    return fullPathWithMarketSegmentSpecific;
                }
            }
            Utilities.Logger.Log(System.Diagnostics.TraceLevel.Info, logmsg + " not found");
            // Null, not empty, when no level has the file; callers wrap the result with
            // CheckEmptyFile or IsEmptyFile.
            return null;
        }

        /// <summary>
        ///   Marketsegments the browser files.
        /// </summary>
        /// <param name="folder"> The folder. </param>
        /// <param name="pattern"> The pattern. </param>
        /// <returns> The File Array. </returns>
        internal static FileInfo[] MarketSegmentBrowserFiles(string folder, string pattern)
        {

            if (String.IsNullOrEmpty(folder))
            {
                throw new ArgumentNullException("folder");
            }
            if (pattern == null)
            {
                throw new ArgumentNullException("pattern");
            }
            string marketSegment = EnvironmentData.GetInstance().Opco.MarketSegment;
            Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose, "MSBF MS=" + marketSegment + ";Dir=" + folder + ";Pattern=" + pattern);
            try
            {
                string[] msPath = marketSegment.Split(new char[] { Path.DirectorySeparatorChar },
                                                                                StringSplitOptions.RemoveEmptyEntries);

                var lastSegment = msPath.Length;

                // To find the correct Market Segment Root the directories must be traversed from the deepest level upwards.
                for (int deepnessOfMarketSegmentPath = lastSegment; deepnessOfMarketSegmentPath >= 0; deepnessOfMarketSegmentPath--)
                {
                    // From highest level: Market Segment Root and the deepest directory level
                    var msRoot = EnvironmentData.GetInstance().Opco.OpcoRootDirectory;
                    // Level cut off
                    for (int highestLevel = 0; highestLevel < deepnessOfMarketSegmentPath; highestLevel++)
                    {
                        // From the highest level 
                        msRoot += msPath[highestLevel] + OsSpecific.DirectorySeparatorString;
                    }
                    msRoot += folder;
                    if (Directory.Exists(msRoot))
                    {
                        var dirInfo = new DirectoryInfo(msRoot);
                        var fileList = dirInfo.GetFiles(pattern);
                        // A folder level with no matching files does not stop the search; the walk
                        // goes on to the parent level.
                        if (fileList.Length > 0)
                        {
                            return fileList;
                        }
                    }
                }
                // Null when no level has matching files; errors are logged and also give null.
                return null;
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, "MSBF");
                return null;
            }
        }
        #endregion
    }
}
