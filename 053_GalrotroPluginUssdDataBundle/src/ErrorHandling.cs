/*
 * Reads an optional XML file of per-operator error-handling settings and shows the matching
 * message box. Plugin.Execute calls IsErrorHandlingConfigured to find the file under the operator
 * root directory and to check that it contains the plugin's element. The resulting path and
 * element name are handed to the dialogs through UssdErrorConfigFile and ElementName. Each reader
 * sets XmlResolver to null, so external references in the file are not resolved.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using Galrotro.LogEngine;
using Galrotro.Base.Contracts;
using Galrotro.Platform;

namespace Galrotro.Plugin.UssdDataBundle
{
    static class ErrorHandling
    {
        /// <summary>
        /// Returns true, with the full path in ussdConfigFile, only when the file exists and an
        /// element with the given name occurs anywhere in it; otherwise ussdConfigFile is empty. If
        /// GetFilename fails, path is empty, File.Exists returns false and the method reports no
        /// configuration.
        /// </summary>
        internal static bool IsErrorHandlingConfigured(string fileName, string element ,out string ussdConfigFile)
        {
            string path=string.Empty;
            XmlReader reader = null;
            using (Tracer tracer = new Tracer())
            {
                tracer.WriteTraceLine("configFile=" + fileName + "element=" + element);
                path = GetFilename(tracer,fileName);
               
                if (!File.Exists(path))
                {
                    tracer.WriteTraceLine("File {0} does not exist",path );
                    ussdConfigFile = string.Empty;
                    return false;
                }
                reader = new XmlTextReader(path) { XmlResolver = null };

                //move to UssdDataBundle element
                if (reader.ReadToFollowing(element))
                {
                    ussdConfigFile = path;
                    return true;
                }

            }
            ussdConfigFile = string.Empty;
            return false;
        }

        /// <summary>
        /// Returns the text of the first OkPattern element below the first element named element. A
        /// missing file, a missing element or a missing OkPattern all return "successfully
        /// purchased". Unlike IsErrorHandlingConfigured, xmlFile must already be a full path.
        /// </summary>
        internal static string GetOkPattern(string xmlFile,string element)
        {
            XmlReader reader = null;
            string defaultText = "successfully purchased";
            using (Tracer tracer = new Tracer())
            {
                tracer.WriteTraceLine("configFile=" + xmlFile + "element=" + element);

                if (!File.Exists(xmlFile))
                {
                    tracer.WriteTraceLine("File {0} does not exist", xmlFile);
                    return defaultText;
                }
                reader = new XmlTextReader(xmlFile) { XmlResolver = null };

                //move to UssdDataBundle element
                if (reader.ReadToFollowing(element))
                {
                    // ReadToDescendant only searches below the current element, so an OkPattern
                    // elsewhere in the file is not used.
                    if (!reader.ReadToDescendant("OkPattern"))
                    {
                        tracer.WriteTraceLine("OkPattern not found" + xmlFile);
                        return defaultText;
                    }
                        return reader.ReadElementContentAsString();
                }
           return defaultText;

           }
        }
        /// <summary>
        /// Finds the first element named element and takes its three attributes by position, not by
        /// name: the first is the link, the second the title and the third the text shown. Any
        /// other attribute count throws ApplicationException before a box appears. If no such
        /// element exists, the box still appears, with an empty title and only the blank lines and
        /// additionalInformation as text. Pressing OK opens the link through Process.Start when it
        /// is not empty.
        /// </summary>
        internal static void StartSpecialErrorHandling(string configFile, string element, string additionalInformation)
        {
            MessageBoxButtons buttons = MessageBoxButtons.OK;
            DialogResult result;
            string linkText = string.Empty;
            string okText = string.Empty;
            string titleText = string.Empty;
            XmlReader reader = null;
            Tracer tracer = new Tracer();
            try
            {
                reader = new XmlTextReader(configFile) { XmlResolver = null };

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == element)
                        {
                            if (reader.AttributeCount != 3)
                            {
                                throw new ApplicationException("Error in xml file (incorrect count) " + configFile);
                            }

                            linkText = reader.GetAttribute(0);
                            titleText = reader.GetAttribute(1);
                            okText = reader.GetAttribute(2);
                            break;
                        }
                    }
                }

                string Text = okText + Environment.NewLine + Environment.NewLine + additionalInformation;
                result = MessageBox.Show(Text, titleText, buttons, MessageBoxIcon.Asterisk);
                if (result == DialogResult.OK)
                {
                    if (linkText != string.Empty)
                    {
                        System.Diagnostics.Process.Start(linkText);
                    }
                }
            }
            finally
            {
                if (tracer != null)
                {
                    tracer.Dispose();
                }
            }
        }

        #region Private Methods
        /// <summary>
        /// Prefixes fileName with the root directory of the current operator, looked up by its PLMN
        /// and country. This is plain string concatenation, so no separator is inserted between the
        /// two. Any exception is logged and gives an empty string.
        /// </summary>
        private static string GetFilename(Tracer tracer, string fileName)
        {
            try
            {
                IOpcoData opco = EnvironmentData.GetInstance().Opco;
                return opco.GetOpcoRootDirectory(opco.VF_PLMN, opco.VF_COUNTRY) + fileName;
            }
            catch(Exception ex)
            {
                tracer.WriteErrorLine(ex);
            }
            return string.Empty;
        }  
        #endregion
    }
}
