/*
 * Holds one market segment's access level, account type, display texts and localised strings, and
 * fills them from an XML file. The constructor sets every string to empty, both enums to Unknown
 * and creates an empty Localisations, so the formatting methods can run on a fresh object. Read
 * walks the file node by node with an XmlTextReader. It copies the attributes of MarketSegment
 * elements into the properties and turns each Loc element into a Localisation appended to Locs.
 * Errors during reading are logged rather than thrown, and the final Access and Account values
 * decide which log entries are written.
 */
namespace Galrotro.Data
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using Galrotro.Base.Contracts;
    using Galrotro.Common;

    public sealed class MarketSegmentDef
    {
        public MarketSegmentDef()
        {
            this.Name = String.Empty;
            this.MS = String.Empty;
            this.Account = AccountType.Unknown;
            this.Access = MarketSegmentAccess.Unknown;
            this.DisplayName = String.Empty;
            this.Description = String.Empty;
            this.Locs = new Localisations();
        }

        #region [ public members ]

        /// <summary>
        /// Hidden from the property grid and skipped by XmlSerializer. Read never sets Name or MS
        /// either.
        /// </summary>
        [Browsable(false), XmlIgnore]
        public string Name { get; set; }

        [Browsable(false), XmlIgnore]
        public string MS { get; set; }

        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }

        [XmlAttribute("Description")]
        public string Description { get; set; }

        /// <summary>
        /// Serialized as an attribute holding the enum name. Read parses the same attribute
        /// case-insensitively.
        /// </summary>
        [XmlAttribute("Access")]
        public MarketSegmentAccess Access { get; set; }

        [XmlAttribute("Account")]
        public AccountType Account { get; set; }

        [XmlElement("Locs")]
        public Localisations Locs { get; set; }

        public override string ToString()
        {
            try
            {
                // The second "Name=" label shows DisplayName, not Name. Locs is appended on a new
                // line through its own ToString.
                return "Name=" + this.Name + ";Access=" + this.Access + ";MS=" + this.MS + ";Acc=" + this.Account + ";Name=" + this.DisplayName + ";Descr=" + this.Description + Environment.NewLine + this.Locs;
            }
            catch (Exception ex)
            {
                return "Error: " + ex.ToString();
            }
        }

        public string Print()
        {
            try
            {
                // Shorter form of ToString, without Description and Locs.
                return "Name=" + this.Name + ";Access=" + this.Access + ";MS=" + this.MS + ";Acc=" + this.Account  + ";Name=" + this.DisplayName;
            }
            catch (Exception ex)
            {
                return "Error: " + ex.ToString();
            }
        }

        public void Read(string fn)
        {
            // Only a null or empty name reaches the caller as an exception; every later failure is
            // logged inside the try.
            if (String.IsNullOrEmpty(fn))
            {
                throw new ArgumentNullException("fn");
            }
            string step = "Read " + fn;
            try
            {
                if (!File.Exists(fn))
                {
                    // Thrown inside the try, so the general catch below logs it and the method
                    // goes on to the Unknown checks instead of passing the exception up.
                    throw new OneParamException(step, MessageID.MS_FileNotFound, fn);
                }
                XmlReaderSettings readerSettings = new XmlReaderSettings
                {
                    ConformanceLevel = ConformanceLevel.Fragment,
                    IgnoreWhitespace = true,
                    IgnoreComments = true,
                    IgnoreProcessingInstructions = true
                };
                string language = String.Empty;
                string id = String.Empty;
                string text = String.Empty;

                var xmlContent = Tools.LoadXmlDocument(fn);
                XmlReader reader = null;
                // A null XmlResolver stops the reader from fetching external resources, such as a
                // DTD the file refers to.
                reader = new XmlTextReader(xmlContent, XmlNodeType.Document, null) { XmlResolver = null };

                while (reader.Read())
                {
                    // Only elements that have attributes are examined. Element and attribute names
                    // are matched case-sensitively, and unknown ones are skipped.
                    if (reader.HasAttributes)
                    {
                        switch (reader.Name)
                        {
                            case "MarketSegment":
                                // A later MarketSegment element overwrites values set by an
                                // earlier one.
                                if (reader.MoveToFirstAttribute())
                                {
                                    do
                                    {
                                        switch (reader.Name)
                                        {
                                            case "Access":
                                                {
                                                    try
                                                    {
                                                        // Case-insensitive, so "unknown" gives
                                                        // MarketSegmentAccess.Unknown. An unrecognised name
                                                        // throws, is logged and leaves Access as Unknown
                                                        // without stopping the loop.
                                                        this.Access = (MarketSegmentAccess)Enum.Parse(typeof(MarketSegmentAccess), reader.Value, true);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, step);
                                                        this.Access = MarketSegmentAccess.Unknown;
                                                    }
                                                    break;
                                                }
                                            case "Account":
                                                {
                                                    try
                                                    {
                                                        this.Account = (AccountType)Enum.Parse(typeof(AccountType), reader.Value, true);
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, step);
                                                        this.Account = AccountType.Unknown;
                                                    }
                                                    break;
                                                }
                                            case "DisplayName":
                                                {
                                                    this.DisplayName = reader.Value;
                                                    break;
                                                }

                                            case "Description":
                                                {
                                                    this.Description = reader.Value;
                                                    break;
                                                }
                                        }
                                    } while (reader.MoveToNextAttribute());
                                }
                                break;

                            case "Loc":
                                // Reset for each Loc so that an attribute missing on this element
                                // becomes empty instead of keeping the previous Loc's value.
                                language = String.Empty;
                                id = String.Empty;
                                text = String.Empty;
                                if (reader.MoveToFirstAttribute())
                                {
                                    do
                                    {
                                        switch (reader.Name)
                                        {
                                            case "Lang":
                                                {
                                                    language = reader.Value;
                                                    break;
                                                }
                                            case "Id":
                                                {
                                                    id = reader.Value;
                                                    break;
                                                }
                                            case "Text":
                                                {
                                                    text = reader.Value;
                                                    break;
                                                }
                                        }
                                    } while (reader.MoveToNextAttribute());
                                }
                                // Appends without clearing, so calling Read twice on one object
                                // duplicates entries. A Loc with none of Lang, Id or Text but some
                                // other attribute still adds an all-empty entry.
                                this.Locs.LocList.Add(new Localisation(language, id, text));
                                break;
                        }
                        // Moves the reader from the last attribute back to its element so that the
                        // next Read advances past the element normally.
                        reader.MoveToElement();
                    }
                }
            }
            catch (Exception ex) {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, ex, step);
            }

            // Example: if Access parsed but Account was missing or unparsable, an error is logged.
            // If Access is Unknown, a warning is logged whatever Account holds, including after a
            // missing file or a parse failure.
            if ((this.Account == AccountType.Unknown) && (this.Access != MarketSegmentAccess.Unknown))
            {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Error, step + " -AccountUnknown");
            }
            if (this.Access == MarketSegmentAccess.Unknown)
            {
                Utilities.Logger.Log(System.Diagnostics.TraceLevel.Warning, step + " -AccessDenied");
            }
        }

        #endregion
    }
}
