/*
 * Validates a tree of per-operator OPCO XML files and reports the results into an HTML report, a
 * trace log and pipe-separated text statistics files. CheckAll checks that its four directories
 * exist, runs Check on the operator directory, and then runs the message, resource, template and
 * language checks. Check reads the Opcos.XML index into entries sorted by PLMN and resolves each
 * entry's directory and file. It loads each file through ReadOpCo, which merges fragment files
 * before deserializing, and validates it with CheckOPCO. OpcoFiles then builds a second table of
 * logo, banner, EULA and hotline findings. The steps share static fields (the root directory, the
 * HTML writer, the filename and message lists and the statistics paths), so Check must run before
 * code that reads them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.OPCOSerialization;
using FileInfo=System.IO.FileInfo;

namespace Galrotro
{
    /// <summary>
    /// Every member is static, so the fields keep the results of the last Check until the next call
    /// overwrites them, and two checks running at once would overwrite each other's state.
    /// </summary>
    public static class CheckOpCoFiles
    {
        // CheckOpCoFiles is a static class.
        #region Private Fields

        private const int OPCO_PAD_RIGHT = 50;

        /// <summary>
        /// Incremented by ReadOpCo, CheckOpcoFile, OpcoFiles, CheckOpcoSpecificData (through
        /// ReportError) and ReportError itself, and never reset here, so it counts errors across
        /// every call in the process.
        /// </summary>
        private static int numberOfErrors = 0;

        // Stores the current OPCO
        private static Data.OPCO currentOPCO;

        // The writer for HTML 
        private static HtmlWriter htmlWriter = null;

        // Reporting about Check
        private static List<string> checkMessages;

        // List of found OpCo's. Will be also in code behind to show the number of OpCos.
        private static List<string> opcoFilenames = null;

        /// <summary>
        /// Set only by Check; GetOpcoDirectory and CreateShortName build paths from it, so before
        /// the first Check they work with null.
        /// </summary>
        private static string opcoDirectory;

        /// <summary>
        /// Built by Check as the root plus "\Opcos.XML"; ShowOpCos also passes it to ReportError,
        /// so there it holds the value from the last Check, or null if Check never ran.
        /// </summary>
        private static string opcosXmlPathName;

        // output filename for account data
        private static string outputFileAccount = string.Empty;

        // output filename for USSD data
        private static string outputFileUSSD = string.Empty;

        // output filename for Misc data
        private static string outputFileMisc = string.Empty;

        // Stores the meta data Opcos.XML
        private static Opcos opcosRef;

        /// <summary>
        /// Holds the index entry being processed in Check's loop; it is reassigned on every
        /// iteration.
        /// </summary>
        private static OpcoEntry currentOpcoEntry;

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the root recorded by the last Check call, or null before any call.
        /// </summary>
        public static string OpcoDirectory
        {
            get { return opcoDirectory; }
        }

        /// <summary>
        /// The parsed index from the last Check, with its entries sorted by PLMN.
        /// </summary>
        public static Opcos OpcosRef
        {
            get { return opcosRef; }
        }

        /// <summary>
        /// Every base and alternate OPCO file Check found, in the order it visited them; OpcoFiles
        /// walks this list a second time.
        /// </summary>
        public static List<string> OpcoFilenames
        {
            get { return opcoFilenames; }
        }

        /// <summary>
        /// Recreated by each Check; holds one line for each file read plus each missing file or
        /// directory.
        /// </summary>
        public static List<string> CheckMessages
        {
            get { return CheckOpCoFiles.checkMessages; }
        }
        #endregion

        #region OPCO paths
        /// <summary>
        /// Gets the directory of an OPCO
        /// </summary>
        /// <param name="op">OpcoEntry</param>
        /// <returns>The OPCO directory</returns>
        public static string GetOpcoDirectory(OpcoEntry op)
        {
            // Example: root "C:\Opcos", PLMN "26202", Country "Germany" gives "C:\Opcos\26202
            // Germany". Every entry whose Country is exactly "India" shares the single folder
            // "C:\Opcos\India", whatever its PLMN.
            string dir = OpcoDirectory;
            if (op.Country == "India")
            {
                dir += "\\India";
            }
            else
            {
                dir = dir + "\\" + op.PLMN + " " + op.Country;
            }
            return dir;
        }

        /// <summary>
        /// Gets the full path of the OPCO XML file
        /// </summary>
        /// <param name="op">OpcoEntry</param>
        /// <returns>The OPCO filename</returns>
        public static string GetOpcoFilename(OpcoEntry op)
        {
            // Appends "<PLMN>.xml" to the directory above, e.g. "C:\Opcos\26202
            // Germany\26202.xml", and for India "C:\Opcos\India\<PLMN>.xml".
            return GetOpcoDirectory(op) + "\\" + op.PLMN + ".xml";
        }
        #endregion

        #region Overall Check
        /// <summary>
        /// Check all
        /// </summary>
        /// <param name="opCoDir">OPCO directory</param>
        /// <param name="binDirectory">Where to store all results</param>
        /// <param name="hw">HTML writer class</param>
        /// <returns>True, all ok. If false please check opCo.Log.XML file</returns>
        public static bool CheckAll(string opCoDir, string binDirectory, string templatesDirectory,
                                    string svnDirectory, HtmlWriter hw)
        {
            // Each path must be non-empty and must exist. These throws happen before the try
            // block, so they reach the caller instead of being logged.
            if (string.IsNullOrEmpty(opCoDir)) throw new ArgumentNullException("opCoDir");
            if (!Directory.Exists(opCoDir)) throw new DirectoryNotFoundException(opCoDir);
            if (string.IsNullOrEmpty(binDirectory)) throw new ArgumentNullException("binDirectory");
            if (!Directory.Exists(binDirectory)) throw new DirectoryNotFoundException(binDirectory);
            if (string.IsNullOrEmpty(templatesDirectory)) throw new ArgumentNullException("templatesDirectory");
            if (!Directory.Exists(templatesDirectory)) throw new DirectoryNotFoundException(templatesDirectory);
            if (string.IsNullOrEmpty(svnDirectory)) throw new ArgumentNullException("svnDirectory");
            if (!Directory.Exists(svnDirectory)) throw new DirectoryNotFoundException(svnDirectory);
            if (hw == null) throw new ArgumentNullException("hw");
            // Created only after validation, so it is disposed in finally for every path that
            // enters the try block.
            Tracer tracer = new Tracer();

            try
            {
                // write all errors to log
                // write all infos into html file

                htmlWriter = hw;

                // Check the OpCos
                CheckOpCoFiles.Check(opCoDir, htmlWriter);

                // check message codes
                CheckMessages cm = new CheckMessages();
                // Each checker gets the same HtmlWriter, so its output follows the OPCO sections
                // in the report, in this call order.
                cm.Check(binDirectory, htmlWriter);
                cm = null;

                // check graphical resource files
                CheckResourceFiles cr = new CheckResourceFiles();
                // Both resource folders are fixed paths under svnDirectory; only the root is
                // configurable.
                cr.Check(svnDirectory + "\\GUI\\Source\\MobileBroadbandResources", svnDirectory + "\\SMS\\SmsResources", htmlWriter);
                cr = null;

                // check template files
                CheckTemplateFiles ctf = new CheckTemplateFiles();
                ctf.Check(templatesDirectory, htmlWriter);
                ctf = null;

                // check languages
                CheckLanguages cl = new CheckLanguages();
                cl.Check(binDirectory, htmlWriter);
                cl = null;

                // The bool returned by Check is not looked at, so true here only means no step
                // threw; OPCO problems show up in the HTML and log instead.
                return true;
            }
            catch (Exception ex)
            {
                // log the exception
                tracer.WriteErrorLine(ex);
                // An exception in one step skips every later step; the report keeps whatever the
                // earlier steps already wrote.
                return false;
            }
            finally
            {
                // Runs on both the success and the failure path, after the return value has been
                // decided.
                tracer.Dispose();
            }
        }

        #endregion

        #region Check OpCo files
        /// <summary>
        /// Check the OPCO
        /// </summary>
        /// <param name="opCoDirectory">The OPCO directory</param>
        /// <param name="hw">HTML writer</param>
        /// <returns>false if error occurred</returns>
        public static bool Check(string opCoDirectory, HtmlWriter hw)
        {
            // check parameters
            if (string.IsNullOrEmpty(opCoDirectory)) throw new ArgumentNullException("opCoDirectory");
            // The same argument rules as CheckAll apply, because Check is public and can be called
            // on its own.
            if (!Directory.Exists(opCoDirectory)) throw new DirectoryNotFoundException(opCoDirectory);
            if (hw == null) throw new ArgumentNullException("hw");

            // This tracer is bound to the OPCO directory and is handed to every per-file check and
            // error helper below.
            Tracer t = new Tracer(opCoDirectory);

            // These fields are set before anything is read, because GetOpcoDirectory,
            // CreateShortName and the error helpers read them.
            opcoDirectory = opCoDirectory;
            htmlWriter = hw;
            // The index file sits directly in the root, e.g. "C:\Opcos\Opcos.XML".
            opcosXmlPathName = OpcoDirectory + "\\Opcos.XML";

            try
            {
                // read ReadOpcosXmlFile
                opcosRef = new Opcos();
                // ReadOpcosXmlFile logs its own failures and returns an empty or partial list, so
                // a missing index produces an empty table instead of an exception.
                OpcosRef.OpcoEntries = ReadOpcosXmlFile(opcosXmlPathName);

                // Report section order: heading, collapsed table of per-file results, then the
                // collapsed table of specific files built by OpcoFiles.
                htmlWriter.WriteH2("Check " + OpcoDirectory);

                // the result of this method
                bool result = true;

                // our list to the opco filenames
                opcoFilenames = new List<string>(60);

                // our list to the check messages
                checkMessages = new List<string>(60);

                // Open the HTML collapsed
                htmlWriter.InitCollapsed("OPCOs", "List of OPCO's");

                // Rows from CheckOpcoFile and the error branches below go into this table until
                // WriteTable2Collapsed closes it.
                htmlWriter.InitTable();

                // Entries are visited in PLMN order, so report rows and statistics lines follow
                // that order.
                foreach (OpcoEntry oe in OpcosRef.OpcoEntries)
                {
                    currentOpcoEntry = oe;

                    // India entries all resolve to the same folder, so that folder is visited once
                    // for each India entry.
                    string directory = GetOpcoDirectory(currentOpcoEntry);

                    // If the entry's directory is missing, both its base file and any alternate
                    // subfolders are skipped.
                    if (Directory.Exists(directory))
                    {
                        string filename = GetOpcoFilename(currentOpcoEntry);

                        // The file is added to OpcoFilenames before it is checked, so OpcoFiles
                        // still visits it even if the check fails.
                        if (File.Exists(filename))
                        {
                            // Read and Check the OPCO XML file
                            OpcoFilenames.Add(filename);
                            // A false result skips the alternate-directory scan for this entry
                            // through the continue below.
                            if (CheckOpcoFile(t, htmlWriter, filename, oe) == false)
                            {
                                result = false;
                                continue;
                            }
                        }
                        else
                        {
                            // A missing base file sets result to false but does not stop the scan
                            // of alternate subfolders.
                            CheckOpcoFileError(t, filename, ref result);
                            htmlWriter.Error2Table(directory, "OPCO file does not exist!");
                        }

                        // check alternate language directories too and ignore SVN subdirectories
                        string[] altDirs = Directory.GetDirectories(GetOpcoDirectory(oe));
                        // Only immediate subdirectories are scanned; deeper folders are not
                        // searched for alternates.
                        foreach (string altDirectory in altDirs)
                        {
                            // The test runs on the folder name only and is case-sensitive, so any
                            // name containing lowercase "svn" is skipped.
                            if (!Path.GetFileName(altDirectory).Contains("svn"))
                            {
                                // Alternates use the same file name as the base, e.g.
                                // "C:\Opcos\26202 Germany\prepay\26202.xml".
                                string altFilename = altDirectory + "\\" + oe.PLMN + ".xml";
                                // A subfolder without the file is skipped silently, unlike a
                                // missing base file, which is reported.
                                if (File.Exists(altFilename))
                                {
                                    // Read and Check the OPCO XML file
                                    OpcoFilenames.Add(altFilename);
                                    if (CheckOpcoFile(t, htmlWriter, altFilename, oe) == false)
                                    {
                                        // No continue here: the remaining alternate folders of the
                                        // entry are still checked.
                                        result = false;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reports the directory path, not a file name, through the same "is
                        // missing!" message.
                        CheckOpcoFileError(t, directory, ref result);
                        htmlWriter.Error2Table(directory, "Directory does not exist!");
                    }
                }

                // close Table to fit into collapsible section
                htmlWriter.WriteTable2Collapsed();

                // close collapsible section
                htmlWriter.WriteCollapsed();

                // Runs after both tables are closed and reuses the OpcoFilenames list collected
                // above.
                OpcoFiles();

                // False if any directory or base file was missing or any CheckOpcoFile call
                // returned false.
                return result;
            }
            catch (Exception ex)
            {
                // Any exception ends the whole check; ReportError names the index file as corrupt
                // even when another step failed.
                ReportError(ex, opcosXmlPathName);
                return false;
            }
            finally
            {
                // Disposed on every path, including the early return inside the try block.
                t.Dispose();
            }
        }

        /// <summary>
        /// Check OPCO file error
        /// </summary>
        /// <param name="tracer">Log file</param>
        /// <param name="opcoFilename">OPCO filename</param>
        /// <param name="rc">reference variable</param>
        private static void CheckOpcoFileError(Tracer tracer, string opcoFilename, ref bool rc)
        {
            // file does not exist
            string msg = "OPCO: " + opcoFilename.PadRight(OPCO_PAD_RIGHT) + " is missing!";

            // PadRight(50) pads shorter paths with spaces so the " is missing!" suffix lines up in
            // the log; longer paths are left as they are.
            htmlWriter.Error(msg);
            tracer.WriteErrorLine(msg);

            // The message goes to the HTML, the tracer and checkMessages, and rc is cleared so the
            // caller's overall result becomes false.
            checkMessages.Add(msg);
            rc = false;
        }

        /// <summary>
        /// Reads and merges one OPCO file, updates the statistics files, validates it through
        /// CheckOPCO, and adds one table row and one message.
        /// </summary>
        private static bool CheckOpcoFile(Tracer tracer, HtmlWriter hw, string opcoFilename, OpcoEntry oe)
        {
            string msg = string.Empty;

            // Read current OPCO, reads opco-filename
            currentOPCO = ReadOpCo(opcoFilename, oe, tracer);

            // read OPCO file
            if (currentOPCO == null)
            {
                // ReadOpCo has already reported the exception, so this branch adds only a short
                // table row that points to the log.
                msg = "Invalid OPCO file, see log!";
                numberOfErrors++;
                checkMessages.Add(msg);

                hw.Error2Table(opcoFilename, msg);

                msg = opcoFilename.PadRight(OPCO_PAD_RIGHT) + " *??*" + Environment.NewLine + "-> " + msg;
                
                return true;
            }

            // The operator root comes from the global environment, not from the path of the file
            // being checked.
            string opcoRoot = EnvironmentData.GetInstance().Opco.GetOpcoRootDirectory(oe.PLMN, oe.Country);

            // Get statistics
            OpCoStatistics(opcoFilename, currentOPCO);
            
            // OpCoStatistics runs before validation, so files that later fail CheckOPCO still
            // produce statistics lines.
            string errorStr;

            FileInfo fi = new FileInfo(opcoFilename);
            string opcoPathname = fi.Directory.FullName + "\\";
            // The display name is relative to the root; for India it is partner name plus PLMN.
            string displayName = CreateShortName(opcoFilename, oe);
            
            // This static property is assigned before CheckOPCO.Check on the next line, so that
            // call sees the root of this entry.
            CheckOPCO.OpCoRoot = opcoRoot;

            // Check OPCO file
            if (CheckOPCO.Check(currentOPCO, opcoFilename, out errorStr))
            {
                // Check returning true with a non-empty errorStr is treated as a warning row, not
                // an error.
                if (string.IsNullOrEmpty(errorStr))
                {
                    msg = opcoFilename.PadRight(OPCO_PAD_RIGHT) + " *OK*";
                    hw.Info2Table(displayName, "OK");
                }
                else
                {
                    msg = opcoFilename.PadRight(OPCO_PAD_RIGHT) + " *OK: -> " + errorStr;
                    // Each newline gets a "<br />" inserted after it so that multi-line warnings
                    // keep their line breaks in the HTML.
                    hw.Warning2Table(displayName, errorStr.Replace(Environment.NewLine, Environment.NewLine + "<br />" + Environment.NewLine));
                }
            }
            else
            {
                // A failed validation counts as an error and shows a modal box, which stops the
                // run until it is closed.
                numberOfErrors++;

                hw.Error2Table(displayName, errorStr);

                msg = opcoFilename.PadRight(OPCO_PAD_RIGHT) + " *??*" + Environment.NewLine + "-> " + errorStr;
                MessageBox.Show(msg);
            }

            // Reached on both the success and the failure branch, so each file read adds exactly
            // one message.
            checkMessages.Add(msg);

            return true;
        }

        /// <summary>
        /// Create short name to display
        /// </summary>
        /// <param name="opcoFilename">OPCO filename</param>
        /// <param name="oe">OpcoEntry</param>
        /// <returns>The name to display</returns>
        private static string CreateShortName(string opcoFilename, OpcoEntry oe)
        {
            string retVal = string.Empty;

            // The path is split into its folder names; empty parts, such as those from doubled
            // separators, are dropped.
            string[] names = opcoFilename.Split(new char[] {Path.DirectorySeparatorChar},
                                                StringSplitOptions.RemoveEmptyEntries);

            // Walks backwards from the parent folder of the file until it reaches a segment that
            // the root ends with. Example: root "C:\Opcos", file "C:\Opcos\26202
            // Germany\prepay\26202.xml" collects "prepay", then "26202 Germany", and stops at
            // "Opcos".
            int num = names.Length;
            for (int i = num - 2; i > 0; i--)
            {
                string s = names[i];
                if (opcoDirectory.EndsWith(s)) break;
                // Each segment is prepended with MONO.DirectorySeparatorString after it, so
                // segments keep their path order.
                retVal = s + MONO.DirectorySeparatorString + retVal;
            } 
            // Removes the final trailing character. If no segment was collected, for example for a
            // file directly in the root, retVal is empty and Substring throws
            // ArgumentOutOfRangeException.
            retVal = retVal.Substring(0, retVal.Length - 1);

            // India files all live under one folder, so they are told apart by partner name and
            // PLMN instead of by path.
            if (oe.Country == "India")
            {
                retVal = oe.FullPartnerName + " (" + oe.PLMN + ")";
            }

            return retVal;
        }

        #endregion

        #region Show OpCo Data
        /// <summary>
        /// Shows the OPCO data in a dialog
        /// </summary>
        /// <param name="opCoDirectory">Path to OPCO's, MarketSegments.xml, PlmnList.txt</param>
        /// <param name="tempDirectory">Temporary directory</param>
        public static void ShowOpCos(string opCoDirectory, string tempDirectory)
        {
            // Both directories must be non-empty and must exist; these checks happen before the
            // tracer is created.
            if (string.IsNullOrEmpty(opCoDirectory)) throw new ArgumentNullException("opCoDirectory");
            if (!Directory.Exists(opCoDirectory)) throw new DirectoryNotFoundException(opCoDirectory);
            if (string.IsNullOrEmpty(tempDirectory)) throw new ArgumentNullException("tempDirectory");
            if (!Directory.Exists(tempDirectory)) throw new DirectoryNotFoundException(tempDirectory);

            Tracer t = new Tracer(opCoDirectory);

            // try to show opco data
            try
            {
                // The dialog is modal; Dispose runs only if ShowDialog returns normally.
                ShowOpCoData showOpCoData = new ShowOpCoData(opCoDirectory, tempDirectory);
                showOpCoData.ShowDialog();
                showOpCoData.Dispose();
                showOpCoData = null;

            }
            catch (Exception ex)
            {
                // The reported file name is the index path from the last Check, or null if Check
                // has not run.
                ReportError(ex, opcosXmlPathName);
            }
            finally
            {
                t.Dispose();
            }
        }
        #endregion
        
        #region Write/Read Opco XML file

        /// <summary>
        /// Save Opco to xml-file
        /// </summary>
        /// <param name="opco">OPCO data</param>
        /// <param name="xmlOpcoFilename">Full path to OPCO XML file</param>
        public static void SaveOpcoSettings(string xmlOpcoFileName, OPCO opco)
        {
            // Passes a null default document, so this overload only serializes and never runs the
            // comparison step.
            using (Tracer tracer = new Tracer())
            {
                SaveOpcoSettings(xmlOpcoFileName, opco, null, tracer);
            }
        }

        /// <summary>
        /// Write all settings to OPCO XML file
        /// </summary>
        /// <param name="xmlOpcoFileName">Full path to OPCO XML file</param>
        public static void SaveOpcoSettings(string xmlOpcoFileName, OPCO opco, XmlDocument defaultXml, Tracer tracer)
        {
            if (xmlOpcoFileName == null) throw new ArgumentNullException("xmlOpcoFilename");
            if (opco == null) throw new ArgumentNullException("opco");

            // The serializer object is passed to Tools.Serialize, which writes the file.
            OPCOSerializer opcoSerializer = new OPCOSerializer();

            EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "Opco: " + opco.ToString());

            // The file is written before the comparison block, so a later failure there still
            // leaves the new file on disk.
            Tools.Serialize(xmlOpcoFileName, opcoSerializer, opco);

            if (defaultXml != null)
            {
                try
                {
                    // find changes
                    XmlDocument xmlNew = new XmlDocument();
                    // With a null XmlResolver no external DTDs or entities are fetched while the
                    // text is parsed.
                    xmlNew.XmlResolver = null;
                    // Reloads the file just written, so the document reflects what serialization
                    // actually produced.
                    xmlNew.LoadXml(Tools.LoadXmlDocument(xmlOpcoFileName));

                    // XmlNodeList's indexer returns null when no OPCO element exists. A null
                    // default node makes the ChildNodes access throw, which the catch below logs.
                    XmlNode opcoNodeNew = xmlNew.GetElementsByTagName("OPCO")[0];
                    XmlNode opcoNodeDef = defaultXml.GetElementsByTagName("OPCO")[0];

                    XmlNodeList childList1 = opcoNodeDef.ChildNodes;

                    if (opcoNodeNew != null)
                    {
                        for (int i = 0; i < childList1.Count; i++)
                        {
                            string strSection = childList1[i].Name;
                            string strXPath = "/OPCO/" + strSection;
                            XmlNodeList nodeList = xmlNew.SelectNodes(strXPath);
                        }
                        
                        // Saves the reloaded document back to the same path, and only when the new
                        // file has an OPCO element.
                        xmlNew.Save(xmlOpcoFileName);
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged; the exception does not reach the caller.
                    tracer.WriteErrorLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Deserialize a XML-file to its class
        /// </summary>
        /// <param name="filename">Filename of the XML-file</param>
        /// <param name="target">Reference to the Class</param>
        /// <returns>The Class filled with values from the XML-file</returns>
        public static object Deserialize(string filename, object target)
        {
            // The file must be named and must exist; target cannot be null, since its runtime type
            // is read next.
            if (string.IsNullOrEmpty(filename)) throw new ArgumentNullException("filename");
            if (File.Exists(filename) == false) throw new FileNotFoundException(filename);

            // Only the type of target is used; the object passed in is replaced by the
            // deserialized one.
            Type type = target.GetType();
            XmlReader reader = null;
            string doc = null;

            // Tools.LoadXmlDocument returns the document text, which the XmlTextReader below
            // parses from a string.
            doc = Tools.LoadXmlDocument(filename);

            XmlTextReader textReader = new XmlTextReader(doc, XmlNodeType.Document, null);
            // No external resources are resolved while reading the text.
            textReader.XmlResolver = null;
            reader = textReader;

            // The returned object is a new instance of target's runtime type, which callers cast
            // back.
            XmlSerializer serializer = new XmlSerializer(type);
            target = serializer.Deserialize(reader);

            reader.Close();
            return target;
        }
        /// <summary>
        /// Reads the OPCO XML file
        /// </summary>
        /// <param name="opcoFilename">Full path to OPCO XML file</param>
        /// <param name="oe">OpcoEntry</param>
        /// <param name="tracer">Log file</param>
        /// <returns>The OPCO filled</returns>
        public static OPCO ReadOpCo(string opcoFilename, OpcoEntry oe, Tracer tracer)
        {
            // Holds the OPCO on success and is set to null in the catch block; the final cast of
            // null gives null.
            object retVal = new object();
            try
            {
                OPCO opco2 = null;
                opco2 = new OPCO();

                OpcoFragments fragments = new OpcoFragments();
                // The list ends with the file itself; every earlier element is a fragment to merge
                // into it.
                fragments = GetOpcoFragments(opcoFilename, oe);

                //load entire document into memory and create a XmlDocument object out of
                //it
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                // The base file is parsed once; each fragment is then inserted into this in-memory
                // document.
                xmldoc.LoadXml(Tools.LoadXmlDocument(opcoFilename));

                // A count of 1 means only the base file was found, so no merge takes place.
                if (fragments.Fragments.Count > 1)
                {
                    //iterate through fragments in the order:
                    // Go to the mounting say
                    // LastIndex of fragments.fragments is the OPCO.XML
                    // iterate from the count-2 to 0
                    for (int i = fragments.Fragments.Count - 2; i >= 0; i--)
                    {
                        OpcoFragment opcoFragment = fragments.Fragments[i];

                        // The && order matters: IsEmptyFile reads FileInfo.Length, which needs the
                        // file to exist.
                        if (File.Exists(opcoFragment.PathName) && !IsEmptyFile(opcoFragment.PathName))
                        {
                            // Inserts the fragment into xmldoc in place; later insertions work on
                            // the already-merged document.
                            OpcoSettings.InsertFragment(tracer, xmldoc, opcoFragment);
                        }
                        else
                        {
                            // A missing or zero-length fragment is logged and marked on the
                            // fragment object; it does not fail the read.
                            tracer.WriteErrorLine(opcoFragment.PathName + " not found or empty!");
                            opcoFragment.LogInfo = "Not Found!";
                        }
                    }
                }

                //Use an XmlTextReader to read the XML file
                XmlReader reader = null;
                
                // The merged document is serialized to text and parsed again, so the OPCO reflects
                // the fragments and not only the file on disk.
                XmlTextReader textReader = new XmlTextReader(xmldoc.OuterXml, XmlNodeType.Document, null);
                textReader.XmlResolver = null;
                reader = textReader;

                //create XmlSerializer
                Type type = opco2.GetType();
                XmlSerializer serializer = new XmlSerializer(type);

                //invike Deserialize
                retVal = (OPCO)serializer.Deserialize(reader);

                reader.Close();
            }
            catch (Exception ex) // catch all
            {
                // Any failure, whether in fragment search, parsing, merging or deserializing, ends
                // up here, increments the error count and returns null.
                numberOfErrors++;

                // handle corrupted file
                string msg = "The file " + opcoFilename + " is corrupt!" + Environment.NewLine + ex.ToString();

                // Uses the static htmlWriter, so Check or CheckAll must have set it before this
                // method is called.
                htmlWriter.Error(msg);
                // A modal box stops the run until the user closes it.
                MessageBox.Show(msg);
                retVal = null;
            }

            return (OPCO)retVal;
        }

        /// <summary>
        /// Check if a file is 0 bytes long
        /// </summary>
        /// <param name="fn">Filename</param>
        /// <returns>True: 0 bytes long. False: Not 0 bytes long</returns>
        private static bool IsEmptyFile(string fn)
        {
            // FileInfo.Length throws if the file does not exist; ReadOpCo checks existence first.
            FileInfo fi = new FileInfo(fn);
            if (fi.Length == 0L)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Create the fragment list
        /// </summary>
        /// <param name="opcoFilename">Filename of Opco file</param>
        /// <param name="oe">OpcoEntry</param>
        /// <returns>The fragment list</returns>
        private static OpcoFragments GetOpcoFragments(string opcoFilename, OpcoEntry oe)
        {
            // Builds the list that ReadOpCo merges: fragments found by LookForOpcoFragment, then
            // an optional patch file, then the file itself last.
            OpcoFragments opcoFragments = new OpcoFragments();

            FileInfo fileInfo = new FileInfo(opcoFilename);

            // dir starts as the folder of the file and moves up one level on each pass of the loop
            // below.
            string dir = fileInfo.DirectoryName;
            // A patch file is named "Opco-" plus the file name, e.g. "...\prepay\Opco-26202.xml";
            // it is passed to LookForOpcoFragment in lower case.
            string patch = dir + "\\Opco-" + fileInfo.Name;

            // The loop continues while dir contains the PLMN; dir is also longer than the PLMN's
            // position whenever it contains it. Example: "C:\Opcos\26202 Germany\prepay" contains
            // "26202" at 9, but after climbing to "C:\Opcos" it does not and the loop ends.
            while (dir.Length > dir.IndexOf(oe.PLMN) && dir.IndexOf(oe.PLMN) >= 0)
            {
                opcoFragments.LookForOpcoFragment(new DirectoryInfo(dir), patch.ToLower());
                // Stops after the first folder that holds "<PLMN>.xml", so folders above that one
                // are never searched.
                if (File.Exists(dir + "\\" + oe.PLMN + ".xml")) break; // don't check above country directory
                // Cuts off the last "\" segment to move up one folder; the patch name is rebuilt
                // to match.
                dir = dir.Substring(0, dir.LastIndexOf("\\"));
                patch = dir + "\\Opco-" + fileInfo.Name;
            }

            // The patch in the file's own folder is added explicitly, right before the file.
            dir = fileInfo.DirectoryName;
            patch = dir + "\\Opco-" + fileInfo.Name;

            if (File.Exists(patch))
            {
                FileInfo patchInfo = new FileInfo(patch);
                opcoFragments.Add(patchInfo.FullName, patchInfo.LastWriteTime);
            }
            // The file itself is always added last; ReadOpCo relies on this to skip it during
            // merging.
            opcoFragments.Add(fileInfo.FullName, fileInfo.LastWriteTime);

            return opcoFragments;
        }
        #endregion

        #region ReadOpcosXml()

        /// <summary>
        /// Read OpCoS XML files and returns a list of
        /// OpCoEntries
        /// </summary>
        /// <param name="fn">File name to read from</param>
        /// <returns>A list of OpCoEntries</returns>
        private static List<OpcoEntry> ReadOpcosXmlFile(string fn)
        {
            // Returned as it stands after any exception, so callers get whatever entries were
            // parsed before the failure.
            List<OpcoEntry> entries = new List<OpcoEntry>(60);

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                // A missing index throws, and the catch below logs it, so the method returns an
                // empty list.
                if (File.Exists(fn) == false)
                {
                    throw new OneParamException("ReadOpcosXmlFile", MessageID.FileNotFound, fn);
                }

                doc.LoadXml(Tools.LoadXmlDocument(fn));
                // "//OpcoEntry" matches elements at any depth in the document.
                XmlNodeList oec = doc.SelectNodes("//OpcoEntry");

                foreach (XmlNode c in oec)
                {
                    if (c != null)
                    {
                        // read parameters
                        OpcoEntry entry = new OpcoEntry();

                        // Every attribute read here is required. A missing one gives null and
                        // throws, and a non-numeric CCMNC makes Int32.Parse throw; either way
                        // parsing stops and the entries so far are returned unsorted.
                        XmlAttribute opco = c.Attributes["CCMNC"];
                        entry.CcMnc = Int32.Parse(opco.InnerText);

                        XmlAttribute plmn = c.Attributes["Opco"];
                        // The "Opco" attribute fills PartnerName, not PLMN.
                        entry.PartnerName = plmn.InnerText;

                        XmlAttribute cou = c.Attributes["Country"];
                        entry.Country = cou.InnerText;

                        XmlAttribute phone = c.Attributes["Phone"];
                        entry.SmscPhoneNumber = phone.InnerText;

                        XmlAttribute prefix = c.Attributes["PhonePrefix"];
                        entry.SmscPhonePrefix = prefix.InnerText;

                        XmlAttribute trunk = c.Attributes["TrunkPrefix"];
                        entry.SmscTrunkPrefix = trunk.InnerText;

                        XmlAttribute dl = c.Attributes["DisplayLocalNumber"];
                        // Only "true" in any letter case sets the flag; any other text, including
                        // "1" or "yes", gives false.
                        if (dl.InnerText.ToLower() == "true")
                        {
                            entry.DisplayLocalNumber = true;
                        }
                        else
                        {
                            entry.DisplayLocalNumber = false;
                        }

                        entries.Add(entry);
                    }
                }

                // sort
                entries.Sort(delegate(OpcoEntry d1, OpcoEntry d2)
                             {
                                 // Sorts by PLMN as strings with the culture-aware CompareTo, so
                                 // "21401" comes before "26202" and comparison goes character by
                                 // character, not by number.
                                 return d1.PLMN.CompareTo(d2.PLMN);
                             });
            }
            catch (Exception ex)
            {
                // Errors go to the base logger only; the caller sees no exception.
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadOpcosXmlFile");
            }

            // Check iterates this list as it is returned.
            return entries;
        }

        #endregion
        
        #region Report Error
        /// <summary>
        /// Report error
        /// </summary>
        /// <param name="ex">Exception</param>
        public static void ReportError(Exception ex)
        {
            // Used for failures that are not tied to a particular file.
            Tracer tracer = new Tracer();
            
            try
            {
                // The counter is incremented before anything can fail, so the error is counted
                // even if reporting fails.
                numberOfErrors++;
                tracer.WriteErrorLine(ex.ToString());

                // write error to html file
                string err = "<<< Exception >>>" + Environment.NewLine + ex.ToString();
                // A null htmlWriter (no Check yet) throws here; the inner catch logs that and the
                // message box is not shown.
                htmlWriter.Error(err);               
                MessageBox.Show(err, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception ex1)
            {
                tracer.WriteErrorLine(ex1);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Report error
        /// </summary>
        /// <param name="ex">Exception</param>
        /// <param name="filename">The corrupt file</param>
        public static void ReportError(Exception ex, string filename)
        {
            // Same flow as the overload above, with the file name added to the text as the corrupt
            // file.
            Tracer tracer = new Tracer();
            
            try
            {
                numberOfErrors++;
                tracer.WriteErrorLine(ex.ToString());

                // write error to html file
                string err = "<<< Exception >>>" + "The file " + filename + " is corrupt!" + Environment.NewLine + ex.ToString();
                // If htmlWriter is null this throws, and the message box after it is skipped.
                htmlWriter.Error(err);
                MessageBox.Show(err, "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            catch (Exception ex1)
            {
                tracer.WriteErrorLine(ex1);
            }
            finally
            {
                tracer.Dispose();
            }
        }
        #endregion

        #region OpcoFiles

        /// <summary>
        /// Creates the opco files table and writes it
        /// to html file.
        /// </summary>
        private static void OpcoFiles()
        {
            // Reads each collected file again and builds one row per file for the OPCO-specific
            // table.
            Tracer tracer = new Tracer();
            try
            {
                // Opens a collapsed section that is closed by WriteCollapsed after the table is
                // written.
                htmlWriter.InitCollapsed("OPCO_Specific", "OPCO specific files (EUA, Logo, Banner, Hotline.html");

                // The initial capacity of 8000 characters is only a sizing hint; the builder grows
                // as needed.
                StringBuilder sb = new StringBuilder(8000);

                // Loop throug the OPCO files and check for:
                // OPCO xml
                // Dualbranding logo
                // banner
                // eula
                // hotline
                foreach (string ofne in OpcoFilenames)
                {
                    // The folder of the file is where CheckOpcoSpecificData looks for logo,
                    // banner, EULA and hotline files.
                    FileInfo fi = new FileInfo(ofne);
                    OPCO opco = null;

                    try
                    {
                        opco = new OPCO();
                        // Plain deserialization from disk with no fragment merging, so the
                        // OpcoData used here is the unpatched content.
                        opco = (OPCO)Deserialize(ofne, opco);

                        // OpcoData is passed as the OpcoEntry that decides file names and the
                        // India case.
                        sb.AppendLine(CheckOpcoSpecificData(tracer, ofne, opco.OpcoData, fi.DirectoryName));
                    }
                    catch (Exception ex)
                    {
                        // A corrupt file is counted and reported, its row is left out, and the
                        // loop moves on to the next file.
                        numberOfErrors++;

                        // handle corrupted file
                        string msg = "The file " + ofne + " is corrupt!" + Environment.NewLine + ex.ToString();

                        htmlWriter.Error(msg);
                        MessageBox.Show(msg);
                        opco = null;
                    }
                }

                // write table to file
                string s = sb.ToString();
                // The row text replaces the %TABLE% placeholder between the header row and the
                // closing table tag.
                htmlWriter.Info2Collapsed(("<table cellpadding=\"2\" cellspacing=\"0\" width=\"60%\" border=\"1\" bordercolor=\"white\" class=\"infotable\">\r\n" +
                                          "<tr>\r\n" +
                                          "<td nowrap=\"1\" class=\"header\" _locid=\"OPCO\">OPCO File</td>\r\n" +
                                          "<td nowrap=\"1\" class=\"header\" _locid=\"DualBrandingLogo\">Dual Branding Logo</td>\r\n" +
                                          "<td nowrap=\"1\" class=\"header\" _locid=\"Banner\">Banner</td>\r\n" +
                                          "<td nowrap=\"1\" class=\"header\" _locid=\"EULA\">EULA</td>\r\n" +
                                          "<td nowrap=\"1\" class=\"header\" _locid=\"Hotline\">Hotline</td>\r\n" +
                                          "</tr>\r\n" + "%TABLE%\r\n" + "</table>").Replace("%TABLE%", s));

                htmlWriter.WriteCollapsed();
            }
            catch (Exception ex)
            {
                // Failures in building or writing the table are only logged in the tracer.
                tracer.WriteErrorLine(ex);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Check the Opco specific data:
        ///	- Dual Branding Logo
        ///	- Banner page
        ///	- Hotline html page
        ///	- EULA
        /// </summary>
        /// <param name="opcoFilename">Current Opco filename</param>
        /// <param name="e">OpcoEntry</param>
        /// <param name="opcoPathname">Pathname of current OPCO file</param>
        /// <returns>A html table with items marked red if something is missing</returns>
        private static string CheckOpcoSpecificData(Tracer tracer, string opcoFilename, OpcoEntry e,
                                                    string opcoPathname)
        {
            // Cleared by any failed check, which marks the whole row with the "issue" class.
            bool allIsOk = true;

            string dualBrandingLogoPathName, bannerPathName, hotlinePathName, eulaPathName;
            string logoResult = string.Empty;
            string bannerResult = string.Empty;
            string hotlineResult = string.Empty;
            string eulaResult = string.Empty;
            string opcoResult = string.Empty;

            // try to check opco specific files
            try
            {
                // Inside the try block, so a failure in CreateShortName is reported through
                // ReportError and yields an empty row.
                string displayName = CreateShortName(opcoFilename, e);
                opcoResult = opcoFilename;

                // Opco with mounting say 
                // -> .\Operator SIM\India\Galrotro.DDR.Mount (text)\
                //        prepay\20404.xml
                //        prepay\20404_DDR.xml
                //        prepay\20404_DDR_applytonetwork.xml
                if (e.Country == "India")
                {
                    // For India the banner and hotline file names use the country and the EULA
                    // name is fixed, because all India entries share one folder.
                    dualBrandingLogoPathName = opcoPathname + "\\Galrotro.PNG";
                    bannerPathName = opcoPathname + "\\Banner" + e.Country + ".PNG";
                    hotlinePathName = opcoPathname + "\\" + e.Country + ".html";
                    eulaPathName = opcoPathname + "\\eulaIndia.rtf";
                }
                else
                {
                    // Example for PLMN "26202": Banner26202.PNG, 26202.html and eula26202.rtf; the
                    // logo file name is the same for every operator.
                    dualBrandingLogoPathName = opcoPathname + "\\Galrotro.PNG";
                    bannerPathName = opcoPathname + "\\Banner" + e.PLMN + ".PNG";
                    hotlinePathName = opcoPathname + "\\" + e.PLMN + ".html";
                    eulaPathName = opcoPathname + "\\eula" + e.PLMN + ".rtf";
                }

                // A missing logo shows " - " and does not flag the row; a zero-length logo leaves
                // the cell empty and also does not flag it.
                if (File.Exists(dualBrandingLogoPathName))
                {
                    FileInfo fi = new FileInfo(dualBrandingLogoPathName);
                    if (fi.Length > 0)
                    {
                        Image image = Image.FromFile(dualBrandingLogoPathName);
                        SizeF size = image.PhysicalDimension;
                        // The height read here must be exactly 44 or 50; any other value flags the
                        // row.
                        if (size.Height == 44 || size.Height == 50)
                        {
                            logoResult = "OK";
                        }
                        else
                        {
                            allIsOk = false;
                            logoResult = "Wrong height!";
                        }
                    }
                }
                else
                {
                    logoResult = " - ";
                }

                // The banner follows the same rules as the logo: it is optional, and if present
                // its height must be 44 or 50.
                if (File.Exists(bannerPathName))
                {
                    FileInfo fi = new FileInfo(bannerPathName);
                    if (fi.Length > 0)
                    {
                        Image image = Image.FromFile(bannerPathName);
                        SizeF size = image.PhysicalDimension;
                        if (size.Height == 44 || size.Height == 50)
                        {
                            bannerResult = "OK";
                        }
                        else
                        {
                            bannerResult = "Wrong height!";
                            allIsOk = false;
                        }
                    }
                }
                else
                {
                    bannerResult = " - ";
                }

                // A hotline page is required unless the lower-cased path contains "\prepay\",
                // "\consumer\" or "\personal\"; in those folders the cell reads "OK" even with no
                // file.
                if (File.Exists(hotlinePathName) == true
                    || opcoFilename.ToLower().Contains("\\prepay\\")
                    || opcoFilename.ToLower().Contains("\\consumer\\")
                    || opcoFilename.ToLower().Contains("\\personal\\"))
                {
                    hotlineResult = "OK";
                }
                else
                {
                    allIsOk = false;
                    hotlineResult = "Missing";
                }

                // The same folder exemptions apply to the EULA file.
                if (File.Exists(eulaPathName) == true
                    || opcoFilename.ToLower().Contains("\\prepay\\")
                    || opcoFilename.ToLower().Contains("\\consumer\\")
                    || opcoFilename.ToLower().Contains("\\personal\\"))
                {
                    eulaResult = "OK";
                }
                else
                {
                    allIsOk = false;
                    eulaResult = "Missing";
                }

                string HTML_ENTRY = null;

                // The row style depends on all checks together; individual cells are not styled
                // separately.
                if (allIsOk)
                {
                    HTML_ENTRY =
                        "<tr class=\"row\"><td class=\"content\">%OPCO%</td>\r\n" +
                        "<td class=\"content\">%LOGO%</td><td class=\"content\">%BANNER%</td>\r\n" +
                        "<td class=\"content\">%EULA%</td><td class=\"content\">%HOTLINE%</td>\r\n</tr>";
                }
                else
                {
                    HTML_ENTRY =
                        "<tr class=\"row\"><td class=\"issue\">%OPCO%</td>\r\n" +
                        "<td class=\"issue\">%LOGO%</td><td class=\"issue\">%BANNER%</td>\r\n" +
                        "<td class=\"issue\">%EULA%</td><td class=\"issue\">%HOTLINE%</td>\r\n</tr>";
                }
                ;

                // The placeholders are filled in turn; a result that contains another
                // placeholder's text would be replaced as well.
                HTML_ENTRY = HTML_ENTRY.Replace("%OPCO%", displayName);
                HTML_ENTRY = HTML_ENTRY.Replace("%LOGO%", logoResult);
                HTML_ENTRY = HTML_ENTRY.Replace("%BANNER%", bannerResult);
                HTML_ENTRY = HTML_ENTRY.Replace("%EULA%", eulaResult);
                HTML_ENTRY = HTML_ENTRY.Replace("%HOTLINE%", hotlineResult);

                return HTML_ENTRY;
            }
            catch (Exception ex)
            {
                // An exception yields an empty string, which OpcoFiles still appends as a blank
                // line.
                ReportError(ex, opcoFilename);
                return string.Empty;
            }
        }

        #endregion

        #region OpCo statistics

        /// <summary>
        /// Collects and writes Opco statistics for
        /// Account, USSD and Misc data.
        /// </summary>
        /// <param name="opcoPathname">Filename of the Opco index.xml file</param>
        /// <param name="opco">The Opco data itself.</param>
        private static void OpCoStatistics(string opcoPathname, OPCO opco)
        {
            // The three text files are deleted and recreated with header lines only when an OPCO
            // with Country "default" is processed. Until then the output paths are empty, and
            // WRITE drops every line in its catch.
            if (opco.OpcoData.Country == "default")
            {
                // TempDirectory is joined without a separator, so it must already end with one.
                outputFileAccount = EnvironmentData.GetInstance().FileSystem.TempDirectory +
                                    "CheckOpCoFiles-Account.txt";
                if (File.Exists(outputFileAccount))
                    File.Delete(outputFileAccount);
                // Header columns match the fields joined with "|" in the Account row below.
                WRITE(outputFileAccount, "PLMN|Country|AskMS|SwitchMS|HasContract|HasPrepaid|PrepayFolder");

                // If we are at default output, delete the old text file
                outputFileUSSD = EnvironmentData.GetInstance().FileSystem.TempDirectory + "CheckOpCoFiles-Ussd.txt";
                if (File.Exists(outputFileUSSD))
                    File.Delete(outputFileUSSD);
                WRITE(outputFileUSSD, "PLMN|Country|Balance|Voucher|OwnNumber|UltraCard|HomeZone");

                outputFileMisc = EnvironmentData.GetInstance().FileSystem.TempDirectory + "CheckOpCoFiles-Misc.txt";
                if (File.Exists(outputFileMisc))
                    File.Delete(outputFileMisc);
                WRITE(outputFileMisc, "PLMN|Country|Start|Exit");
            }

            // The statistics path is the OPCO file; only its folder name matters below.
            FileInfo fi = new FileInfo(opcoPathname);

            // Template files or Prepay or Postpay or...
            if (fi.Directory.Name.ToLower() != "prepay")
            {
                // Set when the folder of the file has a "Prepay" subfolder; only Directory.Exists
                // is tested, not its contents.
                bool exists = false;

                // check for folder "<opcopath>\Prepay\*.xml"
                if (Directory.Exists(fi.DirectoryName + "\\" + "Prepay"))
                    exists = true;

                // write Account data
                WRITE(outputFileAccount,
                      opco.OpcoData.PLMN + "|" + opco.OpcoData.Country + "|" + opco.Setup.AskMarketSegment + "|" +
                      opco.ApnList.SwitchMarketSegment + "|" + opco.HasContract + "|" + opco.HasPrepaid + "|" + exists);
            }


            // USSD data
            string Balance = "-";

            // Balance has no Enabled test, unlike the entries below; channel types other than SMS
            // and USSD leave "-".
            if (opco.Balance != null)
            {
                switch (opco.Balance.Type)
                {
                    case ChannelType.SMS:
                        // The cell shows the channel type with its number, e.g. "SMS(1234)" for an
                        // SMS channel with number 1234.
                        Balance = opco.Balance.Type + "(" + opco.Balance.OutSMS.Number + ")";
                        break;

                    case ChannelType.USSD:
                        Balance = opco.Balance.Type + "(" + opco.Balance.OutUssd.Number + ")";
                        break;
                }
            }

            string Voucher = "-";

            // A disabled or missing voucher shows "-".
            if (opco.Voucher != null && opco.Voucher.Enabled)
            {
                switch (opco.Voucher.Type)
                {
                    case ChannelType.SMS:
                        Voucher = opco.Voucher.Type + "(" + opco.Voucher.OutSMS.Number + ")";
                        break;

                    case ChannelType.USSD:
                        Voucher = opco.Voucher.Type + "(" + opco.Voucher.OutUssd.Number + ")";
                        break;
                }
            }

            string OwnNumber = "-";

            // For the DB channel there is no number to show, so the cell stays "-".
            if (opco.OwnNumber != null && opco.OwnNumber.Enabled)
            {
                switch (opco.OwnNumber.Type)
                {
                    case ChannelType.SMS:
                        OwnNumber = opco.OwnNumber.Type + "(" + opco.OwnNumber.OutSMS.Number + ")";
                        break;

                    case ChannelType.USSD:
                        OwnNumber = opco.OwnNumber.Type + "(" + opco.OwnNumber.OutUssd.Number + ")";
                        break;

                    case ChannelType.DB:
                        break;
                }
            }

            string UltraCard = "-";
            if (opco.UltraCard != null && opco.UltraCard.Enabled)
            {
                // Shows the Activate and Status values separated by a space.
                UltraCard = opco.UltraCard.Activate + " " + opco.UltraCard.Status;
            }

            string HomeZone = "-";
            if (opco.HomeZone != null && opco.HomeZone.Enabled)
            {
                // HomeZone shows only the incoming SMS number and assumes the SMS channel.
                HomeZone = "SMS " + opco.HomeZone.InSMS.Number;
            }

            // One USSD line is written per OPCO file, including prepay files, which have no
            // Account line.
            WRITE(outputFileUSSD,
                  opco.OpcoData.PLMN + "|" + opco.OpcoData.Country + "|" + Balance + "|" + Voucher + "|" + OwnNumber +
                  "|" + UltraCard + "|" + HomeZone);


            // Misc data
            string Start = "-";
            string Exit = "-";

            if (opco.Misc != null)
            {
                // Only modes other than the default ones are written, so Auto start and Exit mode
                // appear as "-".
                if (opco.Misc.Start != QualaliaStartMode.Auto)
                    Start = opco.Misc.Start.ToString();

                if (opco.Misc.Exit != QualaliaExitMode.Exit)
                    Exit = opco.Misc.Exit.ToString();
            }

            // One Misc line is written per OPCO file, in the same order as the other two files.
            WRITE(outputFileMisc, opco.OpcoData.PLMN + "|" + opco.OpcoData.Country + "|" + Start + "|" + Exit);
        }

        // writes a txt file line 
        private static void WRITE(string fn, string s)
        {
            // Appends one line per call, opening and closing the file each time; any exception,
            // including one from an empty path, is swallowed and the line is lost.
            try
            {
                FileInfo fi = new FileInfo(fn);
                StreamWriter sw;

                if (fi.Exists == false)
                {
                    // CreateText creates the file when it is missing; AppendText is used when it
                    // already exists.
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
            }
        }
        #endregion
    }//CheckOpCoFiles
}
