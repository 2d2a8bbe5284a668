/*
 * Checks a tree of per-operator XML configuration files and writes the findings to an HTML report,
 * a list of text messages and pipe-separated statistics files in the temp directory. Check is the
 * hub. It stores the operator root folder and the report writer in static fields and reads the
 * operator index file. For each listed entry it then finds the folder and main file, merges
 * fragment files into it, deserializes and validates it, and finally looks for each collected
 * file's logo, banner, hotline and EULA files. Many helpers read those static fields, so
 * GetOpcoDirectory, CreateShortName, CheckOpcoFileError and the statistics writers only work after
 * Check has run, directly or through Show or CheckAll. The other public methods are standalone
 * tools: delegating checks, modal dialogs, saving and XPath patching of files, and matching a new
 * mobile profile against the operator files to pick a market segment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Text;

namespace Galrotro.CheckOpcoFiles
{
    using Galrotro.Base.Contracts;
    using Galrotro.LogEngine;
    using Galrotro.Common;
    using Galrotro.Platform;
    using Galrotro.Data;
    using Galrotro.DataAccessor;

    /// <summary>
    /// Helpers to check OpCos XML files.
    /// </summary>
    public static class OpCoFiles
    {
        #region Constants

        /// <summary>
        /// Width to which file names are padded with spaces in the text messages, so the status
        /// markers line up; for example, a 30-character path gets 20 trailing spaces before "
        /// *OK*".
        /// </summary>
        private const int OPCO_PAD_RIGHT = 50;

        #endregion

        #region Fields

        /// <summary>
        /// Shared logger for the verbose progress lines of Show, the change log of XmlPatch and
        /// errors from reading the index file.
        /// </summary>
        private static readonly Logger logger
            = LoggerProvider.GetKnownLogger(KnownLoggerType.CheckOpCo);

        /// <summary>
        /// Incremented on every error path in this class (corrupt file, failed check, reported
        /// exception); nothing here resets it, so it counts across runs in the same process.
        /// </summary>
        private static int numberOfErrors = 0;
        /// <summary>
        /// Report writer shared by all methods and set by Show, Check and CheckAll. While it is
        /// null, ReadOpCo sends errors to the tracer only and the one-argument ReportError skips
        /// the report entry.
        /// </summary>
        private static HtmlWriter htmlWriter = null;

        /// <summary>
        /// The object most recently read by CheckOpcoFile; it is null when that file could not be
        /// read.
        /// </summary>
        private static OPCO currentOPCO;

        /// <summary>
        /// The list with all OpCo files.
        /// </summary>
        private static List<string> opcoFilenames = null;

        /// <summary>
        /// The list of messages.
        /// </summary>
        private static List<string> checkMessages;

        /// <summary>
        /// Paths of the four statistics files. They stay empty until OpCoStatistics meets the entry
        /// whose country is "UnknownOpco"; that call sets the paths and writes the header rows.
        /// </summary>
        private static string outputFileAccount = string.Empty;
        private static string outputFileUSSD = string.Empty;
        private static string outputFileMisc = string.Empty;
        private static string outputFileAbc = string.Empty;

        /// <summary>
        /// Root of the operator tree, set by Check and read by GetOpcoDirectory, CreateShortName
        /// and the fragment lookup.
        /// </summary>
        private static string opcoDirectory;
        /// <summary>
        /// Full path of the index file, built by Check from the root plus "\Opcos.XML"; error
        /// messages from Check and ShowOpCos use it as the file name.
        /// </summary>
        private static string opcosXmlPathName;

        /// <summary>
        /// Replaced by a new instance on every ReadOpCos call; its entries drive the loop in Check.
        /// </summary>
        private static Opcos opcosRef;

        /// <summary>
        /// The index entry the loop in Check is processing.
        /// </summary>
        private static OpcoEntry CurrentOpcoEntry;

        #endregion

        /// <summary>
        /// Main method for OpCo file check.
        /// </summary>
        /// <param name="htmlFile">HTML file.</param>
        /// <returns>HTML writer.</returns>
        public static HtmlWriter Show(out string htmlFile)
        {
            // Uses the environment's log, setup, operator and temp folders; the check writes into
            // a new report file, and the viewer dialog opens only after the check has finished.
            logger.Log(TraceLevel.Verbose, "===== OpCos");

            IFileSystemData ifoDirs = EnvironmentData.GetInstance().FileSystem;
            
            // The report name combines the log folder, a fixed prefix and the current time to the
            // second, so each run gets a new .htm file; the caller receives the name through
            // htmlFile.
            htmlFile = ifoDirs.LogDirectory + "\\" + "MisaliaDebug-Check"
                    + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".htm";

            // The writer is stored in the shared field; Check receives the same writer and stores
            // it again, so every helper it calls writes into this one report.
            htmlWriter = new HtmlWriter(
                    ifoDirs.SetupDirectory,
                    htmlFile,
                    "OPCO Data");

            logger.Log(TraceLevel.Verbose, "===== Check OpCos");
            // Check fills the report and the message list; the viewer below opens whatever the
            // result.
            Check(ifoDirs.OpcosDirectory, htmlWriter);

            logger.Log(TraceLevel.Verbose, "===== Show OpCos");
            // The dialog is modal, so this call blocks until the user closes it; only then is the
            // writer returned for the caller to finish or display.
            ShowOpCos(ifoDirs.OpcosDirectory, ifoDirs.TempDirectory);

            logger.Log(TraceLevel.Verbose, "===== OpCos");
            return htmlWriter;
        }

        #region Properties

        /// <summary>
        /// Gets the OpCo directory.
        /// </summary>
        public static string OpcoDirectory
        {
            get
            {
                // Null until Check has run.
                return opcoDirectory;
            }
        }

        /// <summary>
        /// Gets a reference to the OpCos.
        /// </summary>
        public static Opcos OpcosRef
        {
            get
            {
                // Null until ReadOpCos has run; each Check call replaces it.
                return opcosRef;
            }
        }

        /// <summary>
        /// Gets the list of OpCo file names.
        /// </summary>
        public static List<string> OpcoFilenames
        {
            get
            {
                // Filled by Check. For each index entry it holds the main file first, then any
                // subfolder files; a later Check replaces the list.
                return opcoFilenames;
            }
        }

        /// <summary>
        /// Gets the OpCo messages.
        /// </summary>
        public static List<string> List
        {
            get
            {
                // Text lines added by Check's helpers: one for each checked file and one for each
                // missing file or folder.
                return checkMessages;
            }
        }

        #endregion

        #region GrepFiles

        /// <summary>
        /// Greps all files in the tOpCo directory.
        /// </summary>
        /// <param name="opcoDirectory"></param>
        public static void GrepFiles(string opcoDirectory)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Runs the search dialog modally; ShowDialog returns only when the user closes
                    // it. Exceptions from creating or showing the dialog go to ReportError, which
                    // shows a message box and adds a report entry if a writer is set.
                    Grep g = new Grep(opcoDirectory);
                    g.ShowDialog();
                    g.Close();
                    g = null;
                }
                catch (Exception ex)
                {
                    ReportError(ex);
                }
            }
        }

        #endregion

        #region CheckMessages

        /// <summary>
        /// Checks the messages.
        /// </summary>
        /// <param name="binDirectory">Directory with messages.xml.</param>
        /// <param name="hw">HTML writer.</param>
        /// <returns>0 or 1, number of errors found.</returns>
        public static int CheckMessages(string binDirectory, HtmlWriter hw)
        {
            // Thin wrapper: a new checker object is created on each call and its own return value
            // is passed through.
            Messages cs2 = new Messages();
            return cs2.Check(binDirectory, hw);
        }

        #endregion

        #region CheckResources

        /// <summary>
        /// Checks the resource files (MISALIA and SMS).
        /// </summary>
        /// <param name="localisationMisalia">MISALIA directory.</param>
        /// <param name="localisationSMS">SMS directory.</param>
        /// <param name="hw">HTML writer.</param>
        public static int CheckResources(
            string localisationMisalia, string localisationSMS, HtmlWriter hw)
        {
            // Same pattern as CheckMessages: a new checker on each call, with its result returned
            // unchanged.
            ResourceFiles res = new ResourceFiles();
            return res.Check(localisationMisalia, localisationSMS, hw);
        }

        #endregion

        #region CheckTemplates

        /// <summary>
        /// Checks the template files.
        /// </summary>
        /// <param name="templateDirectory">the directory for the template files.</param>
        /// <param name="hw">HTML writer.</param>
        public static void CheckTemplates(
            string templateDirectory, HtmlWriter hw)
        {
            // A new checker on each call; it reports only through the writer, and nothing is
            // returned.
            TemplateFiles cs2 = new TemplateFiles();
            cs2.Check(templateDirectory, hw);
        }

        #endregion

        #region CheckLanguages

        /// <summary>
        /// Calls the Check method of the Languages class.
        /// </summary>
        /// <param name="binDirectory"></param>
        /// <param name="hw"></param>
        /// <returns>1, if all checks were ok.</returns>
        public static int CheckLanguages(string binDirectory, HtmlWriter hw)
        {
            Languages cs2 = new Languages();
            return cs2.Check(binDirectory, hw);
        }

        #endregion

        #region GetOpcoDirectory

        /// <summary>
        /// Gets the directory of an OpCo.
        /// </summary>
        /// <param name="op">an OpCo entry.</param>
        /// <returns>The directory name.</returns>
        public static string GetOpcoDirectory(OpcoEntry op)
        {
            string opcoDir;
            // Every entry whose country is exactly "India" (case-sensitive) maps to one shared
            // folder named "India". All others get "<PLMN> <Country>", for example PLMN 12345 with
            // country "Examplia" gives "<root>\12345 Examplia". The root is OpcoDirectory, so
            // Check must have set it first.
            if (op.Country == "India")
            {
                opcoDir = Path.Combine(OpcoDirectory, "India");
            }
            else
            {
                opcoDir = Path.Combine(OpcoDirectory,
                                op.PLMN + " " + op.Country);
            }
            
            return opcoDir; 
        }

        #endregion

        #region GetOpcoFilename

        /// <summary>
        /// Gets the file name of an OpCo file.
        /// </summary>
        /// <param name="op">an OpCo entry.</param>
        /// <returns>The file name.</returns>
        public static string GetOpcoFilename(OpcoEntry op)
        {
            // The main file sits in the operator folder and is named after the PLMN, for example
            // "<root>\12345 Examplia\12345.xml"; India entries get "<root>\India\<PLMN>.xml".
            return Path.Combine(GetOpcoDirectory(op), op.PLMN + ".xml");
        }

        #endregion

        #region ReadOpCo

        /// <summary>
        /// Reads an OpCo file.
        /// </summary>
        /// <param name="opcoFilename">The OpCo file name.</param>
        /// <param name="oe">The OpCo entry.</param>
        /// <param name="tracer">The tracer.</param>
        /// <returns>The OPCO object read.</returns>
        public static OPCO ReadOpCo(
                              string opcoFilename,
                              OpcoEntry oe,
                              Tracer tracer)
        {
            // obj carries the result across the try/catch: the deserialized object on success,
            // null after any failure.
            object obj = new object();

            try
            {
                // Missing, zero-length or excluded files return null at once without counting an
                // error, so the return value alone does not tell them apart from corrupt files.
                if (IsEmptyFile(opcoFilename))
                {
                    return null;
                }

                OPCO opco = null;
                // This instance is used only to get the type for the serializer.
                opco = new OPCO();

                OpcoFragments opInclude = new OpcoFragments();

                // The fragment list always ends with the main file itself; any earlier entries are
                // fragment files found by GetOpcoFragments.
                opInclude = GetOpcoFragments(opcoFilename, oe);
                XmlDocument xmlDoc = new XmlDocument();
                // The main file is loaded first; fragments are then inserted into this in-memory
                // document.
                xmlDoc.LoadXml(Tools.LoadXmlDocument(opcoFilename));

                // A count of 1 means only the main file is listed, so there is nothing to merge.
                if (opInclude.Fragments.Count > 1)
                {
                    // Starts at Count - 2 to skip the last entry, which is the main file already
                    // loaded, and walks back to the first fragment; with three entries, for
                    // example, it inserts index 1 and then index 0.
                    for (int i = opInclude.Fragments.Count - 2; i >= 0; i--)
                    {
                        OpcoFragment ofr = opInclude.Fragments[i];
                        if (!IsEmptyFile(ofr.PathName))
                        {
                            OpcoSettings.InsertFragment(tracer, xmlDoc, ofr);
                        }
                        else
                        {
                            // A listed fragment that is missing, empty or excluded by IsEmptyFile
                            // is not merged. It is reported on the tracer and marked in its
                            // LogInfo, and reading continues.
                            tracer.WriteErrorLine(
                                        ofr.PathName + " not found or empty!");
                            ofr.LogInfo = "Not Found!";
                        }
                    }
                }

                XmlReader reader = null;
                // The merged document is turned back into text and read again, so the serializer
                // sees fragments and main file as one document.
                reader = new XmlTextReader(
                                    xmlDoc.OuterXml,
                                    XmlNodeType.Document,
                                    null);

                Type type = opco.GetType();
                XmlSerializer ser = new XmlSerializer(type);

                obj = ser.Deserialize(reader);
                reader.Close();
            }
            catch (Exception ex)
            {
                // Any failure, whether in loading, merging or deserializing, counts one error and
                // returns null.
                numberOfErrors++;
                string msg = "The file " + opcoFilename
                    + " is corrupt!" + Environment.NewLine + ex.ToString();
                // Without a report writer the message goes only to the tracer; with one, it is
                // also written to the report and shown in a blocking message box.
                if (htmlWriter == null)
                {
                    tracer.WriteErrorLine(msg);
                }
                else
                {
                    htmlWriter.Error(msg);
                    MessageBox.Show(msg);
                }
                obj = null;
            }
            // After a successful read obj holds the deserialized OPCO; after a caught exception it
            // is null.
            return (OPCO) obj;
        }

        #endregion

        #region CheckAll

        /// <summary>
        /// Method to call all specific check methods.
        /// </summary>
        /// <param name="opCoDir">OpCo directory</param>
        /// <param name="binDirectory">Bin directory</param>
        /// <param name="templatesDirectory">Templates directory</param>
        /// <param name="svnDirectory">SVN directory</param>
        /// <param name="hw">HTML writer</param>
        /// <returns>true</returns>
        public static bool CheckAll(
                                    string opCoDir,
                                    string binDirectory,
                                    string templatesDirectory,
                                    string svnDirectory,
                                    HtmlWriter hw)
        {
            // All four folders and the writer are validated before any work, so a bad argument
            // throws before the report gets any content.
            if (string.IsNullOrEmpty(opCoDir))
            {
                throw new ArgumentNullException("opCoDir");
            }
            if (!Directory.Exists(opCoDir))
            {
                throw new DirectoryNotFoundException(opCoDir);
            }

            if (string.IsNullOrEmpty(binDirectory))
            {
                throw new ArgumentNullException("binDirectory");
            }
            if (!Directory.Exists(binDirectory))
            {
                throw new DirectoryNotFoundException(binDirectory);
            }

            if (string.IsNullOrEmpty(templatesDirectory))
            {
                throw new ArgumentNullException("templatesDirectory");
            }
            if (!Directory.Exists(templatesDirectory))
            {
                throw new DirectoryNotFoundException(templatesDirectory);
            }

            if (string.IsNullOrEmpty(svnDirectory))
            {
                throw new ArgumentNullException("svnDirectory");
            }
            if (!Directory.Exists(svnDirectory))
            {
                throw new DirectoryNotFoundException(svnDirectory);
            }

            if (hw == null)
            {
                throw new ArgumentNullException("hw");
            }

            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Stored in the shared field so that Check and the checkers below all write
                    // into the same report.
                    htmlWriter = hw;

                    Check(opCoDir, htmlWriter);

                    Messages cs2 = new Messages();
                    cs2.Check(binDirectory, htmlWriter);
                    cs2 = null;

                    ResourceFiles res = new ResourceFiles();

                    // The two resource folders are fixed subpaths of svnDirectory:
                    // "GUI\MobileBroadbandResources" and "SMS\SmsResources".
                    res.Check(
                        svnDirectory + "\\GUI\\MobileBroadbandResources",
                        svnDirectory + "\\SMS\\SmsResources",
                        htmlWriter);
                    res = null;

                    TemplateFiles cs3 = new TemplateFiles();
                    cs3.Check(templatesDirectory, htmlWriter);
                    cs3 = null;

                    Languages cs4 = new Languages();
                    cs4.Check(binDirectory, htmlWriter);
                    cs4 = null;

                    // The checks run in a fixed order: operator files, messages, resources,
                    // templates, languages. True is returned whenever none of them throws; their
                    // findings appear only in the report.
                    return true;
                }
                catch (Exception ex)
                {
                    // An exception stops the remaining checks; it is traced and false is returned,
                    // but nothing is written to the report here.
                    tracer.WriteErrorLine(ex);
                    return false;
                }
            }
        }

        #endregion

        #region Check

        /// <summary>
        /// Checks all OpCo files.
        /// </summary>
        /// <param name="opCoDirectory">The OpCo directory.</param>
        /// <param name="hw">An HTML writer.</param>
        /// <returns>True, if all check were ok, otherwise false.</returns>
        public static bool Check(
                                string opCoDirectory,
                                HtmlWriter hw)
        {
            // Arguments are validated before the shared fields are touched, so a call with bad
            // arguments leaves the previous root and writer in place.
            if (string.IsNullOrEmpty(opCoDirectory))
            {
                throw new ArgumentNullException("opCoDirectory");
            }
            if (!Directory.Exists(opCoDirectory))
            {
                throw new DirectoryNotFoundException(opCoDirectory);
            }

            if (hw == null)
            {
                throw new ArgumentNullException("hw");
            }
            
            using (Tracer tracer = new Tracer(opCoDirectory))
            {
                // These three shared fields must be set before anything below runs:
                // GetOpcoDirectory, CreateShortName and the error helpers read them.
                OpCoFiles.opcoDirectory = opCoDirectory;
                htmlWriter = hw;
                // Built by plain concatenation with a backslash, for example "<root>\Opcos.XML".
                opcosXmlPathName = OpcoDirectory + @"\" + "Opcos.XML";

                try
                {
                    // get me all the OpCoEntries.....
                    ReadOpCos(opcosXmlPathName);

                    // ReadOpcosXmlFile catches its own errors, so a missing or broken index file
                    // arrives here as an empty or partial list rather than an exception, and the
                    // loop simply has fewer entries.
                    htmlWriter.WriteH2("Check " + OpcoDirectory);

                    bool rc = true;

                    // Both lists are recreated on every call, so the results of an earlier run are
                    // dropped; 60 is only the initial capacity.
                    opcoFilenames = new List<string>(60);

                    checkMessages = new List<string>(60);                          

                    // Opens a collapsible section and a table. Every row written in the loop
                    // belongs to them, and both are closed after the loop.
                    htmlWriter.InitCollapsed("OPCOs", "List of OPCO's");
                    htmlWriter.InitTable();

                    // Entries arrive sorted by PLMN. Each has one of three outcomes: folder
                    // missing; folder present but main file missing; or main file found and
                    // checked. Subfolders are scanned in the last two cases.
                    foreach (OpcoEntry op in OpcosRef.OpcoEntries)
                    {
                        CurrentOpcoEntry = op;

                        string opcoDir = GetOpcoDirectory(CurrentOpcoEntry);
                        if (Directory.Exists(opcoDir))
                        {
                            string opcoFilename = GetOpcoFilename(CurrentOpcoEntry);
                            // Existing files are recorded before they are checked, so OpcoFiles
                            // later visits them even if their check fails.
                            if (File.Exists(opcoFilename))
                            {
                                // read...
                                opcoFilenames.Add(opcoFilename);
                                
                                if(!CheckOpcoFile(tracer, htmlWriter, opcoFilename, op))
                                {
                                    rc = false;
                                    continue;
                                }
                            }
                            else
                            {
                                // Records the missing file in the report, the tracer and the
                                // message list, and sets rc to false; the table row below names
                                // the folder, not the file.
                                CheckOpcoFileError(tracer, opcoFilename, ref rc);

                                htmlWriter.Error2Table(
                                            opcoDir, "OPCO file does not exist!");
                            }
                            
                            // the subfolders can be also checked
                            foreach (string directory in
                                Directory.GetDirectories(GetOpcoDirectory(op)))
                            {
                                // Any folder whose own name contains "svn" is skipped.
                                if (!Path.GetFileName(directory).Contains("svn"))
                                {
                                    // Each direct subfolder is searched for a file with the same
                                    // PLMN name, for example "<folder>\Business\12345.xml". A
                                    // subfolder without one is ignored silently, and deeper levels
                                    // are not searched.
                                    string thisFileName = Path.Combine(
                                                                directory,
                                                                op.PLMN + ".xml");

                                    if (File.Exists(thisFileName))
                                    {
                                        // read...
                                        opcoFilenames.Add(thisFileName);

                                        if (!CheckOpcoFile(tracer, htmlWriter, thisFileName, op))
                                        {
                                            rc = false;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A missing folder makes the run fail, and no subfolders are scanned
                            // for that entry.
                            CheckOpcoFileError(tracer, opcoDir, ref rc);

                            htmlWriter.Error2Table(
                                opcoDir, "Directory does not exist!");
                        }

                    }

                    // Closes the table and section opened before the loop, before OpcoFiles opens
                    // its own section.
                    htmlWriter.WriteTable2Collapsed();
                    htmlWriter.WriteCollapsed();

                    // Must run after the loop, because it works on the full opcoFilenames list
                    // built above.
                    OpcoFiles();

                    return rc;
                }
                catch (Exception ex)
                {
                    // Any exception here is reported against the index file name, whichever file
                    // actually caused it.
                    ReportError(ex, opcosXmlPathName);
                    return false;
                }
            }
        }

        #endregion

        #region ReadOpCos

        /// <summary>
        /// Reads the Opco.XML file.
        /// </summary>
        /// <param name="fn"></param>
        public static void ReadOpCos(string fn)
        {
            // A new container replaces the old one on each call, so entries never accumulate
            // across runs.
            opcosRef = new Opcos();

            OpcosRef.OpcoEntries =  ReadOpcosXmlFile(fn);
        }

        #endregion

        #region ShowOpCos

        /// <summary>
        /// Shows the OpCo data.
        /// </summary>
        /// <param name="opCoDirectory"></param>
        /// <param name="tempDirectory"></param>
        public static void ShowOpCos(string opCoDirectory, string tempDirectory)
        {
            // Both folders must exist before the viewer is created.
            if (string.IsNullOrEmpty(opCoDirectory))
            {
                throw new ArgumentNullException("opCoDirectory");
            }
            if (!Directory.Exists(opCoDirectory))
            {
                throw new DirectoryNotFoundException(opCoDirectory);
            }

            if (string.IsNullOrEmpty(tempDirectory))
            {
                throw new ArgumentNullException("tempDirectory");
            }
            if (!Directory.Exists(tempDirectory))
            {
                throw new DirectoryNotFoundException(tempDirectory);
            }

            using (Tracer tracer = new Tracer(opCoDirectory))
            {
                try
                {
                    ShowOpCoData so
                        = new ShowOpCoData(opCoDirectory, tempDirectory);

                    // Modal: the call returns only after the user closes the viewer, which is then
                    // disposed.
                    so.ShowDialog();
                    so.Dispose();
                    so = null;
                }
                catch (Exception ex)
                {
                    // Errors are reported with opcosXmlPathName, which names the index file from
                    // the most recent Check.
                    ReportError(ex, opcosXmlPathName);
                }
            }
        }

        #endregion

        #region SaveOpcoSettings

        /// <summary>
        /// Saves the OpCo files.
        /// </summary>
        /// <param name="xmlOpcoFileName">the XML file.</param>
        /// <param name="opco">the OpCo object.</param>
        public static void SaveOpcoSettings(
                        string xmlOpcoFileName, OPCO opco)
        {
            using (Tracer tracer = new Tracer())
            {
                // Convenience overload: it passes no default document, so only the serialization
                // step runs.
                SaveOpcoSettings(xmlOpcoFileName, opco, null, tracer);
            }
        }

        /// <summary>
        /// Saves the OpCo files.
        /// </summary>
        /// <param name="xmlOpcoFileName">the XML file.</param>
        /// <param name="opco">the OpCo object.</param>
        /// <param name="defaultXml">default XML.</param>
        /// <param name="tracer">A tracer.</param>
        public static void SaveOpcoSettings(
                                    string xmlOpcoFileName,
                                    OPCO opco,
                                    XmlDocument defaultXml,
                                    Tracer tracer)
        {
            // Only null is rejected for the file name; an empty string is passed on to the
            // serializer.
            if (xmlOpcoFileName == null)
            {
                throw new ArgumentNullException("xmlOpcoFilename");
            }
            if (opco == null)
            {
                throw new ArgumentNullException("opco");
            }

            Galrotro.Serializer.OPCO.OPCOSerializer serOPCO = new Galrotro.Serializer.OPCO.OPCOSerializer();

            // Writes the object to the given path using the dedicated OPCO serializer through
            // Tools.Serialize.
            Tools.Serialize(xmlOpcoFileName, serOPCO, opco);

            if (defaultXml != null)
            {
                try
                {
                    XmlDocument oldXmlDocument = new XmlDocument();
                    oldXmlDocument.LoadXml(Tools.LoadXmlDocument(xmlOpcoFileName));

                    XmlNode oldNode = oldXmlDocument.GetElementsByTagName("OPCO")[0];

                    if (oldNode != null)
                    {
                        oldXmlDocument.Save(xmlOpcoFileName);
                    }
                }
                catch (Exception ex)
                {
                    // Failures in this optional step are traced by message only; the file written
                    // above stays as it is.
                    tracer.WriteErrorLine(ex.Message);
                }
            }
        }

        #endregion

        #region Deserialize

        /// <summary>
        /// Deserializes a file.
        /// </summary>
        /// <param name="filename">The file name.</param>
        /// <param name="target">The original target.</param>
        /// <returns>The deserialized object.</returns>
        public static object Deserialize(string filename, object target)
        {
            // The file's existence is checked first, so a bad path throws FileNotFoundException
            // instead of a reader error.
            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException(filename);
            }

            // target must not be null. Only its runtime type is used; the returned object is a new
            // instance created by the serializer, not target filled in.
            Type type = target.GetType();
            XmlReader reader = null;

            string content = null;

            content = Tools.LoadXmlDocument(filename);

            reader = new XmlTextReader(
                                content,
                                XmlNodeType.Document,
                                null);

            XmlSerializer ser = new XmlSerializer(type);
            // Deserialization errors go to the caller; OpcoFiles catches them for each file.
            target = ser.Deserialize(reader);
            reader.Close();

            return target;
        }

        #endregion

        #region ReportError

        /// <summary>
        /// Reports an error to the screen and either logs it or
        /// writes to the htmlWriter.
        /// </summary>
        /// <param name="ex">The exception.</param>
        public static void ReportError(Exception ex)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // Each call counts one error.
                    numberOfErrors++;

                    tracer.WriteErrorLine(ex.ToString());

                    string s = "<<< Exception >>>" + Environment.NewLine + ex.ToString();

                    // The report entry is written only when a writer exists; the message box
                    // appears in both cases and blocks until closed.
                    if (htmlWriter != null)
                    {
                        htmlWriter.Error(s);
                    }
                    MessageBox.Show(s, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (Exception exc)
                {
                    // A failure while reporting is traced and not rethrown, so callers that are
                    // already in a catch block get no second exception.
                    tracer.WriteErrorLine(exc);
                }
            }
        }

        /// <summary>
        /// Reports an error to the screen and either logs it or
        /// writes to the htmlWriter.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="filename">the file name.</param>
        public static void ReportError(Exception ex, string filename)
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    numberOfErrors++;

                    tracer.WriteErrorLine(ex.ToString());

                    // The text always says the named file is corrupt, whatever the exception was.
                    string s = "<<< Exception >>>" + "The file " + filename +
                        " is corrupt!" + Environment.NewLine + ex.ToString();

                    htmlWriter.Error(s);

                    MessageBox.Show(s, "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                catch (Exception exc)
                {
                    // As in the other overload, reporting failures are traced and swallowed.
                    tracer.WriteErrorLine(exc);
                }
            }
        }

        #endregion

        #region XmlPatch

        /// <summary>
        /// Patches an XML document.
        /// </summary>
        /// <param name="pathName">the document to patch.</param>
        /// <param name="xpathExpression">the xpath expression.</param>
        /// <param name="newValue">the new text.</param>
        /// <returns>ok or not.</returns>
        public static bool XmlPatch(
                              string pathName,
                              string xpathExpression,
                              string newValue)
        {
            // Only null is rejected for newValue, so an empty string clears the node's text.
            if (string.IsNullOrEmpty(pathName))
            {
                throw new ArgumentNullException("pathName");
            }
            if (string.IsNullOrEmpty(xpathExpression))
            {
                throw new ArgumentNullException("xpathExpression");
            }
            if (newValue == null)
            {
                throw new ArgumentNullException("newValue");
            }

            if (!File.Exists(pathName))
            {
                // A missing file throws ApplicationException rather than FileNotFoundException.
                throw new ApplicationException(pathName + " doesn't exist!");
            }

            string rawXml = File.ReadAllText(pathName);

            // PreserveWhitespace keeps the whitespace between elements, so the rewritten file
            // keeps its original indentation and line breaks.
            XmlDocument xmlDoc = new XmlDocument() {PreserveWhitespace = true};
            xmlDoc.LoadXml(rawXml);

            // Only the first node that matches the XPath is changed; for example, "//Setup/Name"
            // on a file with two such elements patches only the first.
            XmlNode xmlNode = xmlDoc.SelectSingleNode(xpathExpression);
            if (xmlNode != null)
            {
                string oldText = xmlNode.InnerText;
                // Setting InnerText replaces all content of the node, including child elements,
                // with a single text node.
                xmlNode.InnerText = newValue;

                // The document is written back only when a node matched; with no match the file is
                // untouched and false is returned.
                File.WriteAllText(pathName, xmlDoc.OuterXml);

                logger.Log(TraceLevel.Verbose,
                    pathName + " " + xpathExpression + ": from "
                    + oldText + " to " + newValue);
                return true;
            }
            return false;
        }

        #endregion

        #region AddMobileProfile

        /// <summary>
        /// Adds a mobile profile to the OpCo files.
        /// </summary>
        /// <param name="newMobileProfile">The profile to add.</param>
        /// <returns>The marketsegment profile.</returns>
        public static string AddMobileProfile(WWANProfile newMobileProfile)
        {
            using (Tracer tracer = new Tracer(newMobileProfile))
            {
                // The active operator's data supplies the home PLMN, the current market segment
                // and the root folder used below.
                IOpcoData opco = EnvironmentData.GetInstance().Opco;

                // Sets HomeOP on the caller's profile to the active PLMN, so it can compare equal
                // to operator-file accounts, which CheckMobileProfile stamps with the same PLMN.
                newMobileProfile.HomeOP = opco.VF_PLMN;
                string currentMarketSegment = opco.MarketSegment;
                // Only a placeholder; every CheckMobileProfile call overwrites it through its out
                // parameter.
                string newMarketSegment = "--";

                ConnectionPreference cp;
                tracer.WriteTraceLine(
                    MisaliaSettings.Profile.ConnectionData.ToString());
                // The preference built from the new profile is used both for the lookup below and,
                // if nothing matches, for storing the profile.
                cp =
                    MisaliaSettings.CreateConnectionPreference(
                        newMobileProfile.Account, newMobileProfile);
                
                foreach (ConnectionPreference p in
                    MisaliaSettings.Profile.ConnectionData)
                {
                    // If the user profile already holds an equal preference, no files are searched
                    // and the current market segment is kept.
                    if (p.IsEqual(cp))
                    {
                        tracer.WriteTraceLine("APN found in profile.");

                        return currentMarketSegment;
                    }
                }

                string opcoRootDirectory = opco.OpcoRootDirectory;

                // first look in the main directory
                bool rc = CheckMobileProfile(
                    tracer,
                    newMobileProfile,
                    opcoRootDirectory,
                    opcoRootDirectory,
                    currentMarketSegment,
                    out newMarketSegment);

                // The root folder is searched first. A match there passes back the segment name
                // "", because the folder path equals the root (see CheckMobileProfile).
                if (rc)
                {
                    return newMarketSegment;
                }

                // otherwise look in the sub directories
                foreach (string directory in 
                    Directory.GetDirectories(opco.OpcoRootDirectory))
                {
                    // Subfolders whose own name contains "svn" are skipped, as in Check. Only
                    // direct subfolders are searched, in the order Directory.GetDirectories
                    // returns them, and the first match wins.
                    if (!Path.GetFileName(directory).Contains("svn"))
                    {
                        rc = CheckMobileProfile(
                                tracer,
                                newMobileProfile,
                                opcoRootDirectory,
                                directory,
                                currentMarketSegment,
                                out newMarketSegment);

                        if (rc)
                        {
                            return newMarketSegment;
                        }
                    }
                }
                
                tracer.WriteTraceLine(
                    "APN not in profile and not in OpCo files.");

                // No operator file lists the profile, so it is added to the user's connection data
                // and the market segment stays unchanged.
                MisaliaSettings.Profile.ConnectionData.SetConnectionPreference(cp);
                tracer.WriteTraceLine(
                    MisaliaSettings.Profile.ConnectionData.ToString());

                return currentMarketSegment;
            }
        }

        /// <summary>
        /// Looks in one folder for the active operator's file and a MarketSegment.xml beside it.
        /// Returns true with a segment name when one of the file's accounts equals the new profile.
        /// Otherwise it returns false with the current segment: when either file is missing, access
        /// is denied, the file cannot be read or no account matches.
        /// </summary>
        private static bool CheckMobileProfile(
                            Tracer tracer,
                            WWANProfile newMobileProfile,
                            string opcoRootDirectory,
                            string directory,
                            string currentMarketSegment,
                            out string newMarketSegment)
        {
            // The active PLMN names the file, for example "12345.xml", and is parsed as an integer
            // below, so it must be numeric.
            string opcoName =
                EnvironmentData.GetInstance().Opco.VF_PLMN;

            // Build the file names
            string filename = Path.Combine(directory, opcoName + ".xml");
            string filenameMs = Path.Combine(directory, "MarketSegment.xml");

            // MarketSegment
            if (File.Exists(filename) && File.Exists(filenameMs))
            {
                MarketSegmentDef marketSegment =
                    new MarketSegmentDef();
                marketSegment.Read(filenameMs);

                // A segment marked Denied is never offered, even if its operator file lists the
                // profile.
                if (marketSegment.Access == MarketSegmentAccess.Denied)
                {
                    tracer.WriteTraceLine("Access {0} is denied ", filenameMs);
                    newMarketSegment = currentMarketSegment;
                    return false;
                }

                // A minimal entry holding only the operator number and country; ReadOpCo passes it
                // to the fragment search.
                OpcoEntry oe = new OpcoEntry();
                oe.CcMnc = int.Parse(opcoName);
                oe.Country = EnvironmentData.GetInstance().Opco.VF_COUNTRY;

                // ReadOpCo may return null for an empty or corrupt file; such a file is skipped.
                OPCO opco = ReadOpCo(filename, oe, tracer);
                if (opco == null)
                {
                    newMarketSegment = currentMarketSegment;
                    return false;
                }

                // The segment name is the folder path with the root prefix removed. For example,
                // root "<root>\12345 Examplia" and folder "<root>\12345 Examplia\Business" give
                // "\Business", and the root folder itself gives "".
                string newMS = directory.Substring(
                    opcoRootDirectory.Length);

                foreach (WWANProfile a in opco.ApnList.ApnAccounts)
                {
                    // Each account is stamped with the active PLMN before comparing, to match the
                    // HomeOP that AddMobileProfile set on the new profile; only the freshly read
                    // object is changed.
                    a.HomeOP = opcoName;
                    if (a.IsEqual(newMobileProfile))
                    {
                        // Both branches return true; they differ only in the trace text and in
                        // whether a different segment name is passed back.
                        if (currentMarketSegment != newMS)
                        {
                            tracer.WriteTraceLine(
                                "APN exists in the market segment '{0}'",
                                newMS);
                            newMarketSegment = newMS;
                            return true;
                        }
                        else
                        {
                            tracer.WriteTraceLine(
                                "APN already in current segment '{0}'",
                                currentMarketSegment);
                            newMarketSegment = currentMarketSegment;
                            return true;
                        }
                    }
                }
            }
            // no profile found:
            newMarketSegment = currentMarketSegment;
            return false;
        }

        #endregion

        #region OpCoStatistics

        /// <summary>
        /// Appends one row per operator file to each of four pipe-separated files in the temp
        /// directory: accounts, messaging services, start and exit modes, and ABC settings. The
        /// entry with country "UnknownOpco" deletes the old files, sets the paths and writes the
        /// header rows. It gets no account row itself, but its other three rows are still written
        /// after this branch.
        /// </summary>
        private static void OpCoStatistics(string opcoPathname, OPCO opco)
        {
            // The output paths are set only in this branch; until it has run once in the process
            // they are empty, and WriteStringToFile then writes nothing.
            if (opco.OpcoData.Country == "UnknownOpco")
            {
                // first delete the old files
                string tempDirectory
                    = EnvironmentData.GetInstance().FileSystem.TempDirectory;

                // APN
                // --------------------------------------------------------
                outputFileAccount
                    = Path.Combine(tempDirectory,
                            "CheckOpCoFiles-Account.txt");

                // Deleting first makes WriteStringToFile create the file fresh, so the header
                // becomes its first line.
                if (File.Exists(outputFileAccount))
                {
                    File.Delete(outputFileAccount);
                }
                WriteStringToFile(
                                outputFileAccount,
                                "PLMN|Country|MS-Setup|MS-Options|Directory|APNs");
                // --------------------------------------------------------

                // USSD
                // --------------------------------------------------------
                outputFileUSSD
                    = Path.Combine(tempDirectory,
                               "CheckOpCoFiles-Ussd.txt");

                if (File.Exists(outputFileUSSD))
                {
                    File.Delete(outputFileUSSD);
                }
                WriteStringToFile(
                                outputFileUSSD,
                                "PLMN|Country|"
                                + "Balance|Voucher|OwnNumber|"
                                + "UltraCard|HomeZone|MyAccount Url");
                // --------------------------------------------------------

                // Misc
                // --------------------------------------------------------
                outputFileMisc
                    = Path.Combine(tempDirectory,
                                "CheckOpCoFiles-Misc.txt");

                if (File.Exists(outputFileMisc))
                {
                    File.Delete(outputFileMisc);
                }
                WriteStringToFile(
                                outputFileMisc,
                                "PLMN|Country|Start|Exit");
                // --------------------------------------------------------

                // ABC
                // --------------------------------------------------------
                outputFileAbc =
                        Path.Combine(tempDirectory,
                                            "CheckOpCoFiles-ABC.txt");

                if (File.Exists(outputFileAbc))
                {
                    File.Delete(outputFileAbc);
                }
                WriteStringToFile(
                                outputFileAbc,
                                "PLMN|Country|ABC|SwitchingMode|National1|2|Interbationa1|2");
                // --------------------------------------------------------
            }
            else
            {
                // ---------------------------------------
                FileInfo fi = new FileInfo(opcoPathname);

                string strApns = string.Empty;
                foreach (WWANProfile ap in opco.ApnList.ApnAccounts)
                {
                    // Lists every account as "APN(Account) " with a trailing space; two accounts,
                    // for example, give "apn.a(A) apn.b(B) ".
                    strApns += ap.APN + "(" + ap.Account + ") ";
                }

                // Account row in header order: PLMN, country, market-segment setup flag, switch
                // option, name of the folder holding the file, and the APN list.
                WriteStringToFile(
                                    outputFileAccount,
                                    opco.OpcoData.PLMN + "|"
                                    + opco.OpcoData.Country + "|"
                                    + opco.Setup.AskMarketSegment + "|"
                                    + opco.ApnList.SwitchMarketSegment + "|"
                                    + fi.Directory.Name + "|"
                                    + strApns);
                // ---------------------------------------
            }

            // ---------------------------------------
            string strBalance = "-";
            // Only the SMS and USSD channel types fill this column, as "SMS(<number>)" or
            // "USSD(<number>)"; any other type, or no balance section, leaves "-".
            if (opco.Balance != null)
            {
                switch (opco.Balance.Type)
                {
                    case ChannelType.SMS:
                        strBalance = opco.Balance.Type.ToString()
                            + "(" + opco.Balance.OutSMS.Number + ")";
                        break;
                    case ChannelType.USSD:

                        strBalance = opco.Balance.Type.ToString()
                            + "(" + opco.Balance.OutUssd.Number + ")";

                        break;
                }
            }
            // ---------------------------------------

            // ---------------------------------------
            string strVoucher = "-";
            // The voucher column also requires Enabled and uses the same format as balance.
            if (opco.Voucher != null && opco.Voucher.Enabled)
            {
                switch (opco.Voucher.Type)
                {
                    case ChannelType.SMS:
                        strVoucher = opco.Voucher.Type.ToString()
                            + "(" + opco.Voucher.OutSMS.Number + ")";
                        break;
                    case ChannelType.USSD:

                        strVoucher = opco.Voucher.Type.ToString()
                            + "(" + opco.Voucher.OutUssd.Number + ")";

                        break;
                }
            }
            // ---------------------------------------

            // ---------------------------------------
            string strOwnNumber = "-";
            // The own-number column requires the section, Enabled and a Type other than the string
            // "None". The channel shown comes from TypeCurrent, and the web-service variants show
            // "(WS)" and "(MIG)" instead of a number.
            if (opco.OwnNumber != null 
                && opco.OwnNumber.Enabled
                && opco.OwnNumber.Type != "None")
            {
                switch (opco.OwnNumber.TypeCurrent)
                {
                    case ChannelType.SMS:
                        strOwnNumber = opco.OwnNumber.TypeCurrent.ToString()
                            + "(" + opco.OwnNumber.OutSMS.Number + ")";
                        break;
                    case ChannelType.USSD:
                        strOwnNumber = opco.OwnNumber.TypeCurrent.ToString()
                            + "(" + opco.OwnNumber.OutUssd.Number + ")";
                        break;
                    case ChannelType.WebService:
                        strOwnNumber = opco.OwnNumber.TypeCurrent.ToString() + "(WS)";
                        break;
                    case ChannelType.WebServiceMigration:
                        strOwnNumber = opco.OwnNumber.TypeCurrent.ToString() + "(MIG)";
                        break;
                }
            }
            // ---------------------------------------

            // ---------------------------------------
            string strUltraCard = "-";
            // Shows the UltraCard Activate and Status values separated by a space.
            if (opco.HasUltraCard)
            {
                strUltraCard = opco.UltraCard.Activate + " "
                    + opco.UltraCard.Status;
            }
            // ---------------------------------------

            // ---------------------------------------
            string strHomeZone = "-";
            // Shows the incoming SMS number prefixed with "SMS ".
            if (opco.HomeZone != null && opco.HomeZone.Enabled)
            {
                strHomeZone = "SMS " + opco.HomeZone.InSMS.Number;
            }
            // ---------------------------------------

            // ---------------------------------------
            string strMyAccountUrl = "-";
            // The MyAccount button's Path is used as the URL column; a missing button or an empty
            // path leaves "-".
            QualaliaProgram mb = opco.OpcoButtons["MyAccount"];
            if ((mb != null) && (!string.IsNullOrEmpty(mb.Path)))
            {
                strMyAccountUrl = mb.Path;
            }
            // ---------------------------------------

            string country = CreateShortName(opcoPathname, opco.OpcoData);

            // This row's second column is the short folder name from CreateShortName, while the
            // other rows use the country from the file.
            WriteStringToFile(
                                outputFileUSSD,
                                opco.OpcoData.PLMN + "|"
                                + country + "|"
                                + strBalance + "|" + strVoucher
                                + "|" + strOwnNumber + "|"
                                + strUltraCard + "|"
                                + strHomeZone + "|"
                                + strMyAccountUrl);

            // ---------------------------------------
            string strStart = "-";
            string strExit = "-";
            if (opco.Misc != null)
            {
                // Start and exit modes are listed only when they differ from Init and Data
                // respectively; otherwise the column shows "-".
                if (opco.Misc.Start != L0QualaliaStartMode.Init)
                {
                    strStart = opco.Misc.Start.ToString();
                }
                if (opco.Misc.Exit != QualaliaExitMode.Data)
                {
                    strExit = opco.Misc.Exit.ToString();
                }
            }

            WriteStringToFile(
                                outputFileMisc,
                                opco.OpcoData.PLMN + "|"
                                + opco.OpcoData.Country + "|"
                                + strStart + "|" + strExit);
            // ---------------------------------------

            WriteAbcInfo(opco);
        }

        /// <summary>
        /// Writes one ABC row: PLMN, country, the ABC flag as "True" or "False", the switching
        /// mode, then national and international anchor servers 1 and 2. With ABC off the four
        /// server columns stay empty, for example
        /// "&lt;PLMN&gt;|&lt;country&gt;|False|&lt;mode&gt;||||".
        /// </summary>
        private static void WriteAbcInfo(OPCO opco)
        {
            string ap11 = string.Empty;
            string ap12 = string.Empty;
            string ap21 = string.Empty;
            string ap22 = string.Empty;

            // AlwaysBestConnected and its SwitchingBehaviour are read even when ABC is off, so
            // those sections must be present after deserialization.
            string data = opco.OpcoData.PLMN + "|"
                + opco.OpcoData.Country + "|"
                + opco.Features.ABC + "|"
                + opco.AlwaysBestConnected.SwitchingBehaviour.SwitchingMode;

            if (opco.Features.ABC)
            {
                AnchorPoint(opco, opco.AlwaysBestConnected.National, ref ap11, ref ap12);
                AnchorPoint(opco, opco.AlwaysBestConnected.International, ref ap21, ref ap22);
            }

            WriteStringToFile(outputFileAbc, data + "|" + ap11 + "|" + ap12 + "|" + ap21 + "|" + ap22);
        }

        /// <summary>
        /// Fills the two server strings from one roaming section, using "-" for an empty server
        /// name. A null section leaves both strings as passed in, so the empty defaults from
        /// WriteAbcInfo remain.
        /// </summary>
        internal static void AnchorPoint(OPCO opco, OPCO.RoamingSpecificDef rsd, ref string ap1, ref string ap2)
        {
            if (rsd != null)
            {
                if (string.IsNullOrEmpty(rsd.AnchorPoint1.Server))
                {
                    ap1 = "-";
                }
                else
                {
                    ap1 = rsd.AnchorPoint1.Server;
                }

                if (string.IsNullOrEmpty(rsd.AnchorPoint2.Server))
                {
                    ap2 = "-";
                }
                else
                {
                    ap2 = rsd.AnchorPoint2.Server;
                }
            }
        }

        /// <summary>
        /// Opens, writes one line and closes on every call, creating the file when it is absent and
        /// appending otherwise. Any exception, including one from an empty path, is swallowed and
        /// the row is lost.
        /// </summary>
        private static void WriteStringToFile(string fn, string s)
        {
            try
            {
                FileInfo fi = new FileInfo(fn);
                StreamWriter sw;

                if (!fi.Exists)
                {
                    sw = fi.CreateText();
                }
                else
                {
                    sw = fi.AppendText();
                }

                sw.WriteLine(s);
                sw.Flush();
                sw.Close();
            }
            catch (Exception)
            {
                // No error report here.
                // Logging of these error would
                // produce a log file with several hundreds MBytes.
            }
        }

        #endregion

        #region OpcoFiles

        /// <summary>
        /// Builds the second report section: one table row per collected operator file, showing
        /// whether its logo, banner, EULA and hotline files are present and correct. Each file is
        /// deserialized again directly with Deserialize, so no fragments are merged here, unlike in
        /// ReadOpCo.
        /// </summary>
        private static void OpcoFiles()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    htmlWriter.InitCollapsed("OPCO_Specific",
                        "OPCO specific files (EUA, Logo, Banner, Hotline.html");

                    // 8000 is only the initial capacity for the collected rows.
                    StringBuilder sb = new StringBuilder(8000);

                    foreach (string opcoFilename in OpcoFilenames)
                    {
                        // Empty, missing or excluded files are skipped without a row.
                        if (!IsEmptyFile(opcoFilename))
                        {
                            FileInfo fi = new FileInfo(opcoFilename);

                            OPCO opco = null;

                            try
                            {
                                opco = new OPCO();
                                opco = (OPCO) (Deserialize(opcoFilename, opco));

                                // The folder of the operator file is the base for the logo and
                                // banner lookups.
                                sb.AppendLine(CheckOpcoSpecificData(
                                                        tracer,
                                                        opcoFilename,
                                                        opco.OpcoData,
                                                        fi.DirectoryName));
                            }
                            catch (Exception ex)
                            {
                                // A file that fails to deserialize counts an error, is reported in
                                // the report and in a message box, and gets no row; the loop
                                // continues.
                                numberOfErrors++;
                                string msg = "The file " + opcoFilename
                                    + " is corrupt!" + Environment.NewLine + ex.ToString();
                                htmlWriter.Error(msg);
                                MessageBox.Show(msg);
                                opco = null;
                            }
                        }
                    }

                    string content = sb.ToString();
               
                    // The collected rows replace the %TABLE% marker in a fixed header table whose
                    // columns are OPCO file, logo, banner, EULA and hotline, the same order as the
                    // row cells.
                    htmlWriter.Info2Collapsed(
    @"<table cellpadding=""2"" cellspacing=""0"" width=""60%"" border=""1"" bordercolor=""white"" class=""infotable"">
<tr>
<td nowrap=""1"" class=""header"" _locid=""OPCO"">OPCO File</td>
<td nowrap=""1"" class=""header"" _locid=""DualBrandingLogo"">Dual Branding Logo</td>
<td nowrap=""1"" class=""header"" _locid=""Banner"">Banner</td>
<td nowrap=""1"" class=""header"" _locid=""EULA"">EULA</td>
<td nowrap=""1"" class=""header"" _locid=""Hotline"">Hotline</td>
</tr>
%TABLE%
</table>".Replace("%TABLE%", content));
                    htmlWriter.WriteCollapsed();
                }
                catch (Exception ex)
                {
                    // Errors outside the per-file handling are only traced.
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary>
        /// Returns one HTML table row for an operator file, or "" after reporting an exception.
        /// Logo and banner are looked up in the file's folder. Hotline and EULA are looked up in
        /// the operator root folder, except for India, where all four are in the file's folder.
        /// </summary>
        private static string CheckOpcoSpecificData(
                Tracer tracer,
                string opcoFilename,
                OpcoEntry e,
                string opcoPathname)
        {
            bool rc = true;
            string sVF, sBanner, sHotline, sEULA;
            string strVF = string.Empty;
            string strBanner = string.Empty;
            string strHotline = string.Empty;
            string strEULA = string.Empty;

            try
            {
                // The short display name, the same one used for the rows of the first section.
                string opco = CreateShortName(opcoFilename, e);

                string rootDirPath = e.PLMN + " " + e.Country;
                
                // Cuts the folder path just after the first case-insensitive occurrence of "<PLMN>
                // <Country>"; for example, "<root>\12345 Examplia\Business" gives "<root>\12345
                // Examplia", so files in subfolders find hotline and EULA in the operator root.
                rootDirPath = opcoPathname.Substring(0,
                                opcoPathname.IndexOf(rootDirPath,
                                    StringComparison.OrdinalIgnoreCase)
                                    + rootDirPath.Length); 
                
                sVF = Path.Combine(opcoPathname, "Galrotro.PNG");

                // ASIA Version
                if (e.Country == "India")
                {
                    // India files are named after the country: "BannerIndia.PNG", "India.html" and
                    // "eulaIndia.rtf".
                    sBanner = Path.Combine(opcoPathname, "Banner" + e.Country + ".PNG");

                    sHotline
                        = Path.Combine(opcoPathname, e.Country + ".html");

                    sEULA = Path.Combine(opcoPathname, "eulaIndia.rtf");
                }
                else
                {
                    // Other operators' files are named after the PLMN, for example
                    // "Banner12345.PNG", "12345.html" and "eula12345.rtf".
                    sBanner
                        = Path.Combine(opcoPathname,
                                    "Banner" + e.PLMN + ".PNG");

                    sHotline
                        = Path.Combine(rootDirPath,
                                    e.PLMN + ".html");

                    sEULA
                        = Path.Combine(rootDirPath,
                                    "eula" + e.PLMN + ".rtf");
                }

                // A logo passes only when its PhysicalDimension height is exactly 44 or 50. A
                // missing logo shows " - ", and a zero-length one leaves the cell empty; neither
                // marks the row as an issue.
                if (File.Exists(sVF))
                {
                    FileInfo fi = new FileInfo(sVF);
                    if (fi.Length > 0)
                    {
                        Image vfImage = Image.FromFile(sVF);
                        SizeF size = vfImage.PhysicalDimension;
                        if (size.Height == 44 || size.Height == 50)
                        {
                            strVF = "OK";
                        }
                        else
                        {
                            rc = false;
                            strVF = "Wrong height!";
                        }
                    }
                }
                else
                {
                    strVF = " - ";
                }

                // The banner follows the same rules as the logo.
                if (File.Exists(sBanner))
                {
                    FileInfo fi = new FileInfo(sBanner);
                    if (fi.Length > 0)
                    {
                        Image smallBannerImage = Image.FromFile(sBanner);
                        SizeF size = smallBannerImage.PhysicalDimension;
                        if (size.Height == 44 || size.Height == 50)
                        {
                            strBanner = "OK";
                        }
                        else
                        {
                            strBanner = "Wrong height!";
                            rc = false;
                        }
                    }
                }
                else
                {
                    strBanner = " - ";
                }

                // Hotline and EULA are checked only for existence; a missing one shows "Missing"
                // and marks the whole row as an issue.
                if (File.Exists(sHotline))
                {
                    strHotline = "OK";
                }
                else
                {
                    rc = false;
                    strHotline = "Missing";
                }

                if (File.Exists(sEULA))
                {
                    strEULA = "OK";
                }
                else
                {
                    rc = false;
                    strEULA = "Missing";
                }

                // ---
                string html;

                // rc picks the CSS class for every cell in the row: "content" when all checks
                // passed, "issue" otherwise.
                if (rc)
                {
                    html =
            @"<tr class=""row""><td class=""content"">%OPCO%</td>
<td class=""content"">%LOGO%</td><td class=""content"">%BANNER%</td>
<td class=""content"">%EULA%</td><td class=""content"">%HOTLINE%</td>
</tr>";
                }
                else
                {
                    html =
            @"<tr class=""row""><td class=""issue"">%OPCO%</td>
<td class=""issue"">%LOGO%</td><td class=""issue"">%BANNER%</td>
<td class=""issue"">%EULA%</td><td class=""issue"">%HOTLINE%</td>
</tr>";
                }

                // Placeholders are replaced one by one, and the values are inserted as they are.
                html = html.Replace("%OPCO%", opco);
                html = html.Replace("%LOGO%", strVF);
                html = html.Replace("%BANNER%", strBanner);
                html = html.Replace("%EULA%", strEULA);
                html = html.Replace("%HOTLINE%", strHotline);

                return html;
                // ---
            }
            catch (Exception ex)
            {
                // An exception gives an empty row and a report entry naming this file as corrupt.
                ReportError(ex, opcoFilename);
                return string.Empty;
            }
        }

        #endregion

        #region ReadOpcosXmlFile

        /// <summary>
        /// Reads the Opco.xml file.
        /// </summary>
        /// <param name="fn"></param>
        /// <returns>a list of OpCos.</returns>
        private static List<OpcoEntry> ReadOpcosXmlFile(string fn)
        {
            // Reads every OpcoEntry element anywhere in the index file and maps its seven
            // attributes onto an entry. CCMNC, Opco, Country, Phone, PhonePrefix, TrunkPrefix and
            // DisplayLocalNumber must all be present, and CCMNC must be an integer; otherwise the
            // resulting exception ends the read.
            List<OpcoEntry> opcoList = new List<OpcoEntry>(60);

            try
            {
                XmlDocument xmlDoc = new XmlDocument();

                if (!File.Exists(fn))
                {
                    // A missing index file raises an exception that the catch below turns into a
                    // log entry, so the caller receives an empty list.
                    throw new OneParamException(
                        "ReadOpcosXmlFile",
                        MessageID.NoOpcosFile,
                        fn);
                }

                xmlDoc.LoadXml(Tools.LoadXmlDocument(fn));
                XmlNodeList nodes = xmlDoc.SelectNodes("//OpcoEntry");

                foreach (XmlNode node in nodes)
                {
                    if (node != null)
                    {
                        OpcoEntry opcoEntry = new OpcoEntry();

                        XmlAttribute ccmnc = node.Attributes["CCMNC"];
                        opcoEntry.CcMnc = int.Parse(ccmnc.InnerText);

                        XmlAttribute opco = node.Attributes["Opco"];
                        opcoEntry.PartnerName = opco.InnerText;

                        XmlAttribute country
                            = node.Attributes["Country"];
                        opcoEntry.Country = country.InnerText;

                        XmlAttribute phone = node.Attributes["Phone"];
                        opcoEntry.SmscPhoneNumber = phone.InnerText;

                        XmlAttribute phonePrefix
                            = node.Attributes["PhonePrefix"];
                        opcoEntry.SmscPhonePrefix = phonePrefix.InnerText;

                        XmlAttribute trunkPrefix
                            = node.Attributes["TrunkPrefix"];
                        opcoEntry.SmscTrunkPrefix = trunkPrefix.InnerText;

                        XmlAttribute display = node.Attributes["DisplayLocalNumber"];
                        // Tools.IsTrue decides the flag; any text it does not accept gives false.
                        if( Tools.IsTrue( display.InnerText ) )
	                    {
		                    opcoEntry.DisplayLocalNumber = true;
	                    }
                        else
	                    {
		                    opcoEntry.DisplayLocalNumber = false;
	                    }
                        
                        opcoList.Add(opcoEntry);
                    }
                }

                // Sort the list by PLMN:
                opcoList.Sort((OpcoEntry d1, OpcoEntry d2) => d1.PLMN.CompareTo(d2.PLMN));
            }
            catch (Exception ex)
            {
                // Errors are only logged. The returned list then holds the entries read before the
                // failure, and they are not sorted.
                logger.Log(TraceLevel.Error, ex);
            }
            return opcoList;
        }

        #endregion

        #region IsEmptyFile

        /// <summary>
        /// Treats a null or empty name, a missing file and a zero-length file as empty.
        /// </summary>
        private static bool IsEmptyFile(string fn)
        {
            if (string.IsNullOrEmpty(fn))
            {
                return true;
            }

            FileInfo fi = new FileInfo(fn);
            if (!fi.Exists || fi.Length == 0)
            {
                return true;
            }

            // A file whose name ends with "Opco-OpcoButtons-Voice.xml" (case-sensitive) also
            // counts as empty, so ReadOpCo never merges it and OpcoFiles skips it.
            if (fi.Name.EndsWith(@"Opco-OpcoButtons-Voice.xml", StringComparison.Ordinal))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region GetOpcoFragments

        /// <summary>
        /// Finds the OpCo XML files on the upper directory levels.
        /// </summary>
        /// <param name="opcoFilename">The OpCo file name to start with.</param>
        /// <param name="oe">The OpCo entry.</param>
        /// <returns>A list of OpCo fragments.</returns>
        private static OpcoFragments GetOpcoFragments(
                                    string opcoFilename,
                                    OpcoEntry oe)
        {
            OpcoFragments opInclude = new OpcoFragments();

            FileInfo fi = new FileInfo(opcoFilename);
            string opConditionsDir = fi.DirectoryName;
            // Fragment names are the main file name with an "Opco-" prefix; for example,
            // "12345.xml" gives "Opco-12345.xml".
            string opConditionName = opConditionsDir
                            + @"\" + "Opco-" + fi.Name;

            // The PLMN test is case-insensitive and matches anywhere in the path, including folder
            // names that merely contain those digits.
            while (opConditionsDir.Length
                    > opConditionsDir.IndexOf(oe.PLMN,
                            StringComparison.OrdinalIgnoreCase)
                    && opConditionsDir.IndexOf(oe.PLMN,
                            StringComparison.OrdinalIgnoreCase) >= 0
                    || fi.Directory.Name == "India")
            {
                opInclude.LookForOpcoFragment(
                            new DirectoryInfo(opConditionsDir), opConditionName);

                if (File.Exists(opConditionsDir
                            + OsSpecific.DirectorySeparatorString 
                            + oe.PLMN + ".xml"))
                {
                    break;
                }

                // Moves up one level by cutting at the last backslash; for example, "<root>\12345
                // Examplia\Business" becomes "<root>\12345 Examplia".
                opConditionsDir = opConditionsDir.Substring(
                                    0, opConditionsDir.LastIndexOf('\\'));

                opConditionName = opConditionsDir + @"\" + "Opco-" + fi.Name;
            }

            // Resets to the file's own folder for the direct fragment lookup.
            opConditionsDir = fi.DirectoryName;
            opConditionName = opConditionsDir + @"\" + "Opco-" + fi.Name;

            if (File.Exists(opConditionName))
            {
                FileInfo fi1 = new FileInfo(opConditionName);
                opInclude.Add(fi1.FullName, fi1.LastWriteTime);
            }

            // The main file is always the last entry; ReadOpCo relies on this when it skips the
            // last entry while merging.
            opInclude.Add(fi.FullName, fi.LastWriteTime);

            return opInclude;
        }

        #endregion

        #region CheckOpcoFileError

        /// <summary>
        /// Reports a missing operator file or folder in the report, the tracer and the message
        /// list, and clears the caller's flag through ref; Check must have set htmlWriter and
        /// created the message list first.
        /// </summary>
        private static void CheckOpcoFileError(Tracer tracer, string opcoFilename, ref bool rc)
        {
            // For example: "OPCO: <path padded to 50> is missing!".
            string s = "OPCO: "
                        + opcoFilename.PadRight(OPCO_PAD_RIGHT)
                        + " is missing!";

            htmlWriter.Error(s);
            tracer.WriteErrorLine(s);
            List.Add(s);
            rc = false;
        }

        #endregion

        #region CheckOpcoFile

        /// <summary>
        /// Checks one OpCo file.
        /// </summary>
        /// <param name="tracer">A tracer.</param>
        /// <param name="hw">The HTML writer.</param>
        /// <param name="opcoFilename">a file name.</param>
        /// <param name="oe">An OpCo entry</param>
        /// <returns>Success or not</returns>
        private static bool CheckOpcoFile(
                                    Tracer tracer,
                                    HtmlWriter hw,
                                    string opcoFilename,
                                    OpcoEntry oe)
        {
            string s = string.Empty;

            // Reads the file with fragments merged; the result stays in currentOPCO for the
            // statistics and validation below.
            currentOPCO = ReadOpCo(opcoFilename, oe, tracer);

            // An unreadable file gets one error row and one message, and counts an error here in
            // addition to any counted by ReadOpCo.
            if (currentOPCO == null)
            {
                s = "Invalid OPCO file, see log!";
                numberOfErrors++;
                List.Add(s);

                hw.Error2Table(opcoFilename, s);

                s = opcoFilename.PadRight(OPCO_PAD_RIGHT) +
                    " *??*"
                    + Environment.NewLine + "-> " + s;

                return true;
            }
            

            // The root folder for this PLMN and country comes from the environment's operator
            // data. It is handed to CheckOPCO through its static OpCoRoot before each Check call.
            string opCoRootDir = EnvironmentData.GetInstance().Opco.GetOpcoRootDirectory(oe.PLMN, oe.Country);
            // Statistics rows are written before validation, so files that fail the check still
            // appear in the statistics files.
            OpCoStatistics(opcoFilename, currentOPCO);
            
            // Check results
            string res;
            string opco = CreateShortName(opcoFilename, oe);

            CheckOPCO.OpCoRoot = opCoRootDir;

            bool rc = CheckOPCO.Check(currentOPCO, opcoFilename, out res);

            // Three outcomes: a pass with empty text gives an OK row; a pass with text gives a
            // warning row with each newline turned into a "<br />" break; a failure gives an error
            // row, a counted error and a blocking message box.
            if (rc)
            {
                if (string.IsNullOrEmpty(res))
                {
                    s = opcoFilename.PadRight(OPCO_PAD_RIGHT) + " *OK*";
                    hw.Info2Table(opco, "OK");
                }
                else
                {
                    // For example: "<path padded to 50> *OK: -> <notes>".
                    s = opcoFilename.PadRight(OPCO_PAD_RIGHT) + " *OK: -> " + res;
                    hw.Warning2Table(
                        opco,
                        res.Replace(Environment.NewLine, Environment.NewLine + "<br />" + Environment.NewLine)
                        );
                }
            }
            else
            {
                numberOfErrors++;
                hw.Error2Table(opco, res);
                s = opcoFilename.PadRight(OPCO_PAD_RIGHT) +
                    " *??*"
                    + Environment.NewLine + "-> " + res;
                MessageBox.Show(s);
            }
          
            // One message line is recorded for the checked file, whatever the outcome above.
            List.Add(s);
            return true;
        }

        #endregion

        #region CreateShortName

        /// <summary>
        /// Builds a display name from the folders between the operator root and the file. It splits
        /// the path on the separator and walks back from the file's parent folder, prepending
        /// folder names until one matches the end of opcoDirectory. For example, root "C:\Opcos"
        /// and file "C:\Opcos\12345 Examplia\Business\12345.xml" give "Business\", then "12345
        /// Examplia\Business\", then stop at "Opcos", leaving "12345 Examplia\Business".
        /// </summary>
        private static string CreateShortName(string opcoFilename, OpcoEntry oe)
        {
            string opcoDir = string.Empty;

            string[] ar = opcoFilename.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

            int len = ar.Length;

            // i stays above 0, so the first path part, such as the drive, is never added. The file
            // must lie at least one folder below the root so that opcoDir is not empty before the
            // cut below.
            for (int i = len - 2; i > 0; i--)
            {
                string s = ar[i];

                // The test is EndsWith on the whole root string, so any folder name that equals
                // the end of the root stops the walk.
                if (opcoDirectory.EndsWith(s, StringComparison.Ordinal))
                {
                    break;
                }

                opcoDir = s + OsSpecific.DirectorySeparatorString + opcoDir;
            }

            // Removes the trailing separator left by the loop.
            opcoDir = opcoDir.Substring(0, opcoDir.Length - 1);

            // India entries ignore the folder path and use the full partner name with the PLMN in
            // brackets, for example "<partner> (12345)".
            if (oe.Country == "India")
            {
                opcoDir = oe.FullPartnerName + " (" + oe.PLMN + ")";
            }
            return opcoDir;
        }

        #endregion
    }
}
