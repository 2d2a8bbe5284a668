/*
 * Holds a tag-to-phrase lookup loaded from a language XML, either a file on disk or an embedded
 * resource. Both loaders clear the map first, parse the XML and pass it to PopulateXmlDocument,
 * which adds each well-formed Language entry through Add. Read and parse failures are swallowed,
 * so the map is left empty or partly filled. GetPhrase then answers lookups and returns the tag
 * itself when there is no translation.
 */
namespace RalnoRen
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Xml;

    using Galrotro.Diagnostics;

    internal class LanguageMap
    {
        #region Fields

        private readonly Dictionary<string, string> _dictionary = new Dictionary<string, string>();

        private const string Language = "Languages/Language";

        private const string LanguageReplacement = "languagereplacement";

        private const string Tag = "tag";

        #endregion

        #region Methods
        
        /// <summary>
        /// When a tag has no entry, the tag itself comes back, so a missing translation shows its
        /// key rather than null.
        /// </summary>
        public string GetPhrase(string tag)
        {
            string text = tag;

            if (_dictionary.ContainsKey(tag))
            {
                text = _dictionary[tag];
            }

            return text;
        }

        internal void Add(string key, string phrase)
        {
            // The first occurrence wins: a later duplicate tag in the same XML is ignored rather
            // than throwing.
            if (_dictionary.ContainsKey(key))
            {
                return;
            }

            _dictionary.Add(key, phrase);
        }

        /// <param name="filePath">Full path and name of the xml file</param>
        public void LoadFromFile(string filePath)
        {
            Reset();
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlTextReader xmlTextReader = new XmlTextReader(filePath); 
                // With a null resolver, the reader does not fetch external DTDs or entities that
                // the file references.
                xmlTextReader.XmlResolver = null;
                xmlDoc.Load(xmlTextReader);
                PopulateXmlDocument(xmlDoc);
            }
            catch (Exception)
            {
            }
        }

        /// <param name="fileName">Just the name of the XML File</param>
        public void LoadFromResource(string fileName)
        {
            StreamReader reader = null;
            XmlDocument xmlDoc = null;
            Reset();
            try
            {
                // The resource is looked up in the assembly that called this method. If no
                // resource has that name, the stream is null, xmlDoc stays null and the map stays
                // empty.
                Stream myStream = Assembly.GetCallingAssembly().GetManifestResourceStream(fileName);
                if (myStream != null)
                {
                    reader = new StreamReader(myStream);
                }
                if (reader != null)
                {
                    // Raw ampersands in the resource text are escaped so the text parses as XML;
                    // an already-escaped "&amp;" becomes "&amp;amp;".
                    string xmlSource = reader.ReadToEnd().Replace("&", "&amp;");
                    xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(xmlSource);
                }
                PopulateXmlDocument(xmlDoc);
            }
            catch (Exception)
            {
            }
        }

        #endregion
        private void PopulateXmlDocument(XmlDocument xmlDoc)
        {          
            if (xmlDoc != null)
            {
                // Expects a root Languages element; for example, a Language holding Tag "OK" and
                // LanguageReplacement "Okay" maps "OK" to "Okay".
                foreach (XmlNode node in xmlDoc.SelectNodes(Language))
                {
                    XmlNodeList list = node.ChildNodes;
                    // Child names are compared case-insensitively. Any extra child node, such as
                    // an XML comment, raises the count above two and the entry is skipped.
                    if (list.Count == 2 &&
                        list[0].Name.ToLower() == Tag &&
                        list[1].Name.ToLower() == LanguageReplacement)
                    {
                        // An empty LanguageReplacement has no FirstChild, so the dereference
                        // throws and the tag is logged instead of added.
                        try
                        {
                            Add(list[0].FirstChild.Value, list[1].FirstChild.Value);
                        }
                        catch (Exception)
                        {
                            Logger.Log("PopulateXMLDocument: Missing translation: " + list[0].FirstChild.Value);
                        }
                    }
                }
            }
        }

        private void Reset()
        {
            _dictionary.Clear();
        }
    }
}
