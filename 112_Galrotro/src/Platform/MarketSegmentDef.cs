/*
 * Holds one market segment definition and fills it from an XML file. The constructor sets
 * defaults: empty strings, AccountType.Unknown, MarketSegmentAccess.None and an empty
 * Localisations. Any field the file does not supply keeps its default. Name and MS are XmlIgnore
 * and are never touched by Read, so the caller sets them. Read walks the XML with a forward-only
 * reader and copies the MarketSegment element's attributes and every Loc element into the object.
 * It logs every failure apart from a null or empty file name instead of throwing, then logs a
 * consistency check on Access and Account.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using AccountType = Galrotro.Base.Contracts.AccountType;

namespace Galrotro.Platform
{
    /// <summary>
    /// Represents the Market Segment Definition
    /// Every market need to has a Localisation for english language as default
    /// </summary>
    public sealed class MarketSegmentDef
    {
        ///<summary>
        /// the constructor which call by serialize module, no paramaters
        ///</summary>
        public MarketSegmentDef()
        {
            // These defaults make a definition with no readable file count as Access None. Read's
            // final checks then report it as access denied.
            Name = string.Empty;
            MS = string.Empty;
            Account = AccountType.Unknown;
            Access = MarketSegmentAccess.None;
            DisplayName = string.Empty;
            Description = string.Empty;
            Locs = new Localisations();
        }

        #region Overrides of Object

        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // The first "Name=" label shows Name and the second shows DisplayName. The Locs text
            // follows on a new line, so this output spans several lines.
            try
            {
                return "Name=" + Name +
                  ";Access=" + Access +
                  ";MS=" + MS +
                  ";Acc=" + Account +
                  ";Name=" + DisplayName +
                  ";Descr=" + Description +
                  Environment.NewLine + Locs;
            }
            catch (Exception ex)
            {
                return "Error: " + ex.ToString();
            }
        }
        /// <summary>
        /// Print
        /// </summary>
        /// <returns>string</returns>
        public string Print()
        {
            // A one-line form of ToString that leaves out Description and Locs.
            try
            {
                return "Name=" + Name +
                       ";Access=" + Access +
                       ";MS=" + MS +
                       ";Acc=" + Account +
                       ";Name=" + DisplayName;
            }
            catch (Exception ex)
            {
                return "Error: " + ex.ToString();
            }
        }

        #endregion
        /// <summary>
        /// get or set the name field
        /// </summary>
        /// <value>
        /// name field string
        /// </value>
        [XmlIgnore]
        [Browsable(false)]
        public string Name { get; set; }
        /// <summary>
        /// get or set the ms field
        /// </summary>
        /// <value>
        /// ms field string
        /// </value>
        [Browsable(false)]
        [XmlIgnore]
        public string MS { get; set; }
        /// <summary>
        /// get or set the DisplayName field
        /// </summary>
        /// <value>
        /// DisplayName field string
        /// </value>
        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }
        /// <summary>
        /// get or set the Description field
        /// </summary>
        /// <value>
        /// Description field string
        /// </value>
        [XmlAttribute("Description")]
        public string Description { get; set; }
        /// <summary>
        /// get or set the Access field
        /// </summary>
        /// <value>
        /// Access field MarketSegmentAccess
        /// </value>
        [XmlAttribute("Access")]
        public MarketSegmentAccess Access { get; set; }
        /// <summary>
        /// get or set the Account field
        /// </summary>
        /// <value>
        /// Account field AccountType
        /// </value>
        [XmlAttribute("Account")]
        public AccountType Account { get; set; }
        /// <summary>
        /// get or set the Locs field
        /// </summary>
        /// <value>
        /// Locs field Localisations
        /// </value>
        [XmlElement("Locs")]
        public Localisations Locs { get; set; }

        /// <summary>
        /// Read a market xml definition to create a market segment object.
        /// </summary>
        /// <param name="fn">xml file name indicates the market segment object information.</param>
        public void Read(string fn)
        {
            if (string.IsNullOrEmpty(fn))
            {
                // An empty string is rejected with the same ArgumentNullException as null.
                throw new ArgumentNullException("fn");
            }

            string action = "Read " + fn;
            try
            {
                if (!File.Exists(fn))
                {
                    // This exception is caught by the outer handler below and only logged, so
                    // callers never see a missing file. They only see Access still None.
                    throw new OneParamException(action, MessageID.FileMissing, fn);
                }
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    IgnoreWhitespace = true,
                    IgnoreComments = true,
                    IgnoreProcessingInstructions = true

                };
                string lang = string.Empty;
                string id = string.Empty;
                string loctext = string.Empty;

                // The file content comes back as a string. The XmlTextReader below parses that
                // string as the document text rather than opening a path.
                string context = Tools.LoadXmlDocument(fn);
                XmlReader reader = null;
                // Setting XmlResolver to null stops the reader from fetching any external resource
                // the document refers to.
                reader = new XmlTextReader(context, XmlNodeType.Document, null) { XmlResolver = null };

                while (reader.Read())
                {
                    // Only nodes carrying attributes are examined. Elements without attributes,
                    // text and end tags fall through untouched.
                    if (reader.HasAttributes)
                    {
                        // Here reader.Name is the element name. Inside the attribute loops below
                        // it becomes the attribute name.
                        switch (reader.Name)
                        {
                            case "MarketSegment":
                                // Attributes other than the four named ones are skipped.
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "Access":
                                            try
                                            {
                                                // Parsing ignores case, so "all" and "All" both give
                                                // MarketSegmentAccess.All. An unknown name throws,
                                                // is logged, and leaves Access at None.
                                                this.Access =
                                                    (MarketSegmentAccess)
                                                        Enum.Parse(typeof(MarketSegmentAccess), reader.Value, true);
                                            }
                                            catch (Exception exception)
                                            {
                                                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, exception, action);
                                                this.Access = MarketSegmentAccess.None;
                                            }

                                            break;
                                        case "Account":
                                            try
                                            {
                                                // Same case-insensitive parse as Access. A bad value
                                                // falls back to AccountType.Unknown, which later
                                                // triggers the AccountUnknown error if Access is
                                                // set.
                                                this.Account =
                                                    (AccountType) Enum.Parse(typeof (AccountType), reader.Value, true);
                                            }
                                            catch (Exception exception)
                                            {
                                                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, exception, action);
                                                this.Account = AccountType.Unknown;
                                            }

                                            break;
                                        case "DisplayName":
                                            // DisplayName is also the key the MarketSegments
                                            // indexer matches against.
                                            this.DisplayName = reader.Value;
                                            break;
                                        case "Description":
                                            this.Description = reader.Value;
                                            break;
                                    }
                                }
                                break;
                            case "Loc":

                                // These are reset for every Loc element so that a missing
                                // attribute yields an empty string. Otherwise it would carry over
                                // the previous Loc's value.
                                lang = string.Empty;
                                id = string.Empty;
                                loctext = string.Empty;
                                while (reader.MoveToNextAttribute())
                                {
                                    switch (reader.Name)
                                    {
                                        case "Lang":
                                            lang = (reader.Value);
                                            break;
                                        case "Id":
                                            id = (reader.Value);
                                            break;
                                        case "Text":
                                            loctext = (reader.Value);
                                            break;
                                    }
                                }
                                // Entries are only appended, never replaced, and duplicates are
                                // not checked. Calling Read twice on the same object therefore
                                // doubles the list.
                                Locs.LocList.Add(new Localisation(lang, id, loctext));

                                break;
                        }
                        // Returns the reader from the last attribute to the element node, so the
                        // next Read moves on from the element itself.
                        reader.MoveToElement();
                    }
                }

                reader.Dispose();
            }
            catch (Exception ex)
            {
                // Any parse or I/O error ends reading at that point. Everything assigned so far,
                // including Locs entries already added, is kept.
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, action);
            }

            // These checks run whether or not reading succeeded. For example, a file with
            // Access="All" but no valid Account logs an error. A file with no usable Access at all
            // logs a warning.
            if (Account == AccountType.Unknown && Access != MarketSegmentAccess.None)
            {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, action + " -AccountUnknown");
            }
            if (Access == MarketSegmentAccess.None)
            {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Warning, action + " -AccessDenied");
            }
        }
    }
}
