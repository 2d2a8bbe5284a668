using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.Serializer.Opcos;

namespace Galrotro.Platform
{
    /// <summary>
    /// Singleton class for opco-data
    /// </summary>
    [Serializable]
    public sealed class Opcos
    {
        public const string CountryCodeMumbai = "40420";

        private const string CountryCodeIndia1 = "404";
        private const string CountryCodeIndia2 = "405";

        #region private fields

        private static IFileSystemData fd = EnvironmentData.GetInstance().FileSystem;
        private static IOpcoData od = EnvironmentData.GetInstance().Opco;

        #endregion

        private static Opcos opcos;
        private static readonly object singletonLock = new object();
        /// <summary>
        /// Singleton storage property
        /// </summary>
        public static Opcos List
        {
            get
            {
                lock (singletonLock)
                {
                    if (opcos == null)
                    {
                        opcos = new Opcos();
                        OpcosSerializer opcosSerializer = new OpcosSerializer();
                        opcos = (Opcos)Tools.Deserialize(fd.OpcosFileName, opcosSerializer, opcos, true);
                    }
                    return opcos;
                }
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public Opcos()
        {
            od = EnvironmentData.GetInstance().Opco;
            OpcoEntries = new List<OpcoEntry>();
        }

        /// <summary>
        /// List of cached entries.
        /// </summary>
        [XmlElementAttribute("OpcoEntry", typeof(OpcoEntry))]
        public List<OpcoEntry> OpcoEntries { get; set; }

        /// <summary>
        /// Finds the fragment xml-files.
        /// </summary>
        /// <param name="opcoFilename">Name of the opco file.</param>
        /// <param name="opcoRootDirectory">The opco root directory.</param>
        /// <exception cref="System.ArgumentException">
        /// Invalid parameter.</exception>
        public static OpcoFragments
            ReadOpcoFragments(
                string opcoFilename,
                string opcoRootDirectory
            )
        {
            // Only null is rejected; an empty file name or root directory passes through to
            // FileInfo and the path concatenation below.
            if (opcoFilename == null)
            {
                throw new ArgumentNullException("opcoFilename");
            }

            if (opcoRootDirectory == null)
            {
                throw new ArgumentNullException("opcoRootDirectory");
            }

            FileInfo fileInfo = new FileInfo(opcoFilename);
            // The override fragment sits beside the opco file with an "Opco-" prefix, e.g.
            // C:\x\26202.XML gives C:\x\Opco-26202.XML.
            string OpcoOverrideFragmentFilename = fileInfo.DirectoryName + "\\Opco-" + fileInfo.Name;

            OpcoFragments opcoFragments = new OpcoFragments();

            // look for opco fragments
            string marketSegment =
                    EnvironmentData.GetInstance().Opco.MarketSegment;

            // Empty pieces are dropped, so a segment of "A\\B\" yields two sub-segments, and an
            // empty segment yields none and only the root itself is searched.
            string[] marketSubSegments =
                marketSegment.Split(
                    new char[] { '\\' },
                    StringSplitOptions.RemoveEmptyEntries
                );

            // The search starts at the deepest segment directory and walks up to the root, so more
            // specific fragments are found before more general ones.
            int marketSegmentDepth = marketSubSegments.Length;

            // find opco fragment in market segments.
            while (marketSegmentDepth >= 0)
            {
                // The root directory must end with a separator, because sub-segments are appended
                // directly to it.
                string parentDirectory = opcoRootDirectory;
                // With segments "A\B" this builds root+"A\B\" at depth 2, root+"A\" at depth 1 and
                // the plain root at depth 0.
                for (int i = 0; i < marketSegmentDepth; i++)
                {
                    parentDirectory +=
                        marketSubSegments[i] +
                        OsSpecific.DirectorySeparatorString;
                }
                DirectoryInfo marketSegmentDirectoryInfo = new DirectoryInfo(parentDirectory);

                if (marketSegmentDirectoryInfo.Exists)
                {
                    // if match, let's put it first.
                    opcoFragments.LookForOpcoFragment(
                        marketSegmentDirectoryInfo,
                        OpcoOverrideFragmentFilename);
                }

                // The loop stops early once it reaches the directory holding the opco file, so
                // directories above it are never searched even if depth is still positive.
                marketSegmentDepth--;
                if (parentDirectory == fileInfo.DirectoryName + OsSpecific.DirectorySeparatorString)
                {
                    break;
                }
            }

            // look for root opco fragment
            if (File.Exists(OpcoOverrideFragmentFilename))
            {
                FileInfo fi = new FileInfo(OpcoOverrideFragmentFilename);

                // we put it first, so it will overwrite all others
                // this implements the layered opco override logic.
                opcoFragments.Add(
                    fi.FullName, // filename
                    fi.LastWriteTime
                );
            }

            // find Opco global fragment files
            DirectoryInfo directoryInfo = new DirectoryInfo(fd.OpcosDirectory);

            // look for fragments in global default opco-dir.
            // but only look in root, not in segment-specific subdir.
            opcoFragments.LookForOpcoFragment(
                directoryInfo,
                OpcoOverrideFragmentFilename);

            // add the opco-entry itself
            opcoFragments.Add(
                fileInfo.FullName,
                fileInfo.LastWriteTime
                );

            // compute check sum for fragments+opco-entry
            opcoFragments.ComputeHash();

            return opcoFragments;
        }

        /// <summary>
        /// Gets the string representation of all opco entries.
        /// </summary>
        public override string ToString()
        {
            // The capacity is only an initial size; the builder grows as needed.
            StringBuilder result = new StringBuilder(1400);
            foreach (OpcoEntry op in OpcoEntries)
            {
                result.AppendLine(op.ToString());
            }
            return result.ToString();
        }

        /// <summary>
        /// returns the partner name associated with the operator
        /// </summary>
        public string GetPartnerName(int homeOperatorId)
        {
            foreach (OpcoEntry op in OpcoEntries)
            {
                // Only the first entry with a matching CcMnc is used; later duplicates are
                // ignored.
                if (op.CcMnc == homeOperatorId)
                {
                    return op.PartnerName;
                }
            }

            // An unknown operator id yields an empty string, not null.
            return string.Empty;
        }

        /// <summary>
        /// returns the partner name associated with the operator
        /// </summary>
        public string GetPartnerName(string homeOperatorId)
        {
            // Convert.ToInt32 returns 0 for a null id and throws for text that is not a number or
            // does not fit an int.
            return GetPartnerName(Convert.ToInt32(homeOperatorId));
        }

        /// <summary>
        /// return the partners full name
        /// </summary>
        public string GetFullPartnerName(string plmn)
        {
            if (plmn == null)
            {
                throw new ArgumentNullException("plmn");
            }

            foreach (OpcoEntry op in OpcoEntries)
            {
                if (op.PLMN == plmn)
                {
                    return op.FullPartnerName;
                }
            }

            // An unmatched PLMN falls back to the shared India name whenever the current country
            // is India.
            if (od.VF_COUNTRY == "India")
            {
                return "Galrotro India";
            }

            return string.Empty;

        }

        public OpcoEntry ReadOpcoEntry(int operatorId)
        {
            // A bare "404" maps to the Mumbai entry first; if that entry is missing, the generic
            // search below still runs.
            if (operatorId.ToString() == CountryCodeIndia1)
            {
                int pos = int.Parse(CountryCodeMumbai);

                // special handling for India
                foreach (OpcoEntry op in OpcoEntries)
                {
                    if (op.CcMnc == pos)
                    {
                        return op;
                    }
                }
            }

            foreach (OpcoEntry op in OpcoEntries)
            {
                if (op.CcMnc == operatorId)
                {
                    return op;
                }
            }

            // A miss is logged with the caller so it can be traced, and the method returns null,
            // which callers must check.
            Platform.Utilities.Logger.Log(
                System.Diagnostics.TraceLevel.Warning,
                "ReadOpcoEntry: PLMN=" + operatorId + " not found! Caller=" + Galrotro.Common.StackHandler.GetCaller()
            );

            return null;
        }

        /// <summary>
        /// returns a list of partner names
        /// </summary>
        public List<string> ReadPartnerNames()
        {
            bool indiaSetOnce = false;

            List<string> partnerNames = new List<string>();

            foreach (OpcoEntry op in OpcoEntries)
            {
                // All India entries collapse into one shared partner name, added once in the
                // position of the first India entry.
                if (op.Country == "India")
                {
                    if (!indiaSetOnce)
                    {
                        partnerNames.Add("Galrotro India");
                        indiaSetOnce = true;
                    }

                    continue;
                }

                // The duplicate check is a linear scan, so building the list costs quadratic time
                // in the number of entries.
                if (AddPartner(partnerNames, op.PartnerName))
                {
                    partnerNames.Add(op.PartnerName);
                }
                else
                {
                    Platform.Utilities.Logger.Log(
                        System.Diagnostics.TraceLevel.Verbose,
                        "ReadPartnerNames ignored " + op.PartnerName
                    );
                }

            }

            return partnerNames;
        }

        /// <summary>
        /// Add a partner into the partner list
        /// </summary>
        /// <param name="partners">list of currently known partners</param>
        /// <param name="partner">the partner name to check/add</param>
        /// <returns>true if we added it, false otherwise</returns>
        private static bool AddPartner(List<string> partners, string partner)
        {
            foreach (string s in partners)
            {
                if (s == partner)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// File name of globs+segment-specific opco-xml-files, used initialy
        /// to read from all opco-xml-files.
        /// </summary>
        public static string OpcoFileName
        {
            get
            {
                // Reads the current PLMN and country on every access; nothing is cached, and a
                // missing file throws each time.
                return GetOpcoFileName(od.VF_PLMN, od.VF_COUNTRY);
            }
        }

        public static string GetOpcoFileName(string vfplmn, string vfcountry)
        {
            return GetOpcoFileName(vfplmn, vfcountry, od.MarketSegment);
        }

        /// <exception cref="FileNotFoundException">
        /// the xml-file could not be found.
        /// </exception>
        public static string GetOpcoFileName(
            string vfplmn,
            string vfcountry,
            string marketSegment
        )
        {
            if (vfplmn == null)
            {
                throw new ArgumentNullException("vfplmn");
            }

            if (vfcountry == null)
            {
                throw new ArgumentNullException("vfcountry");
            }

            if (marketSegment == null)
            {
                throw new ArgumentNullException("marketSegment");
            }

            // Refering the function to the respective OPCO directory.
            string opcoRoot =
                od.GetOpcoRootDirectory(vfplmn, vfcountry);

            // The file name is the PLMN plus ".XML", resolved under the market-segment-specific
            // part of the opco root.
            string xmlPathName =
                MarketSegments.MarketSegmentSpecificFile(
                    opcoRoot,
                    marketSegment,
                    vfplmn + ".XML");

            if (File.Exists(xmlPathName))
            {
                return xmlPathName;
            }
            Platform.Utilities.Logger.Log(
                System.Diagnostics.TraceLevel.Warning,
                "GetOpcoFileName " + vfplmn + "|" + vfcountry + ";MS=" + EnvironmentData.GetInstance().Opco.MarketSegment + ";Acc=" + od.UserAccount + ";Filename=" + xmlPathName
                );

            // Thrown after the warning log so the failing path, segment and account appear in the
            // trace.
            throw new OneParamException(
                "OpcoFilename",
                MessageID.File_notFound,
                xmlPathName
            );
        }

        /// <summary>
        /// This function will set the HomeOperator to another one,
        /// with all config-data for that operator.
        /// </summary>
        /// <param name="partnerName">
        /// Partnername to use for opco.
        /// </param>
        /// <returns>
        /// True if set, false if PartnerName could not be found. In that
        /// case, the Environment.HomeOperator is left unchanged. 
        /// </returns>
        public bool SetNewOPCO(string partnerName)
        {
            if (partnerName == null)
            {
                throw new ArgumentNullException("partnerName");
            }

            foreach (OpcoEntry op in OpcoEntries)
            {
                // The first entry whose partner name matches wins, and names are compared with
                // case.
                if (op.PartnerName == partnerName)
                {

                    // Every India entry sets PLMN 404, whatever PLMN that entry holds, so all
                    // India partners map to one home operator.
                    if (op.Country == "India")
                    {
                        // India: there are two PLMNs for India. Use MCC 404
                        // in that case.
                        od.SetOPCO(
                            CountryCodeIndia1,
                            "India",
                            op.SmscPhonePrefix,
                            op.SmscTrunkPrefix,
                            op.DisplayLocalNumber
                            );
                    }
                    else
                    {
                        // all others are simple
                        od.SetOPCO(
                            op.PLMN,
                            op.Country,
                            op.SmscPhonePrefix,
                            op.SmscTrunkPrefix,
                            op.DisplayLocalNumber
                            );
                    }

                    return true;
                }
            }

            Utilities.Logger.Log(
                System.Diagnostics.TraceLevel.Warning,
                "SetNewOPCO: PartnerName=" + partnerName + " not found!"
            );

            return false;
        }

        /// <summary>
        /// Special handling for India needed. In India the SMSC is always the one
        /// from Mumbai. Changes of the SMSC done due the country change in Engine
        /// if switching to e.g. Romania must be reverted when changing back to India again.
        /// Will be handled here to prevent several changes (additional case) in Engine.
        /// </summary>
        /// <param name="oldPlmn"></param>
        /// <param name="oldCountry"></param>
        public string IndianSMSC(string oldPlmn, string oldCountry)
        {
            string smscPhoneNumber = string.Empty;
            string plmn = od.VF_PLMN;
            string Country = od.VF_COUNTRY;

            // To restore SMSC to the default one in India when switching
            // from any opco to India
            if ((Country == "India") && (oldPlmn != plmn))
            {
                // The lookup uses the Mumbai PLMN.
                if (plmn == CountryCodeMumbai)
                {
                    // The SMSC number used by the India OpCo is the Mumbai SMSC
                    OpcoEntry entry = ReadOpcoEntry(int.Parse(CountryCodeMumbai));
                    if (entry != null)
                    {
                        // The number is returned in international form, built from the entry's
                        // number, phone prefix and trunk prefix.
                        smscPhoneNumber = Tools.GetInternationalPhoneNumber(entry.SmscPhoneNumber, entry.SmscPhonePrefix, entry.SmscTrunkPrefix);
                    }
                }
            }
            return smscPhoneNumber;
        }

        /// <summary>
        /// Determine if the specified homeOpId is supported by India OPCOs.
        /// </summary>
        /// <param name="homeOpId">Home OpId.</param>
        /// <param name="international">Returns if homeOpId is local or internation.</param>
        /// <returns>true if the OpcoEntryList includes HomeOpId for the India OpCos,
        /// else return false.</returns>
        public static bool IsIndiaOpco(string homeOpId, out bool international)
        {
            if (string.IsNullOrEmpty(homeOpId))
            {
                throw new ArgumentNullException("homeOpId");
            }

            // The Mumbai PLMN is the only one reported as international.
            if (homeOpId == CountryCodeMumbai)
            {
                international = true;
                return true;
            }

            international = false;

            string country = string.Empty;

            // home operator id (PLMN) = imsi digitis1-3 + mcn (first 2 digits).
            if (homeOpId.Length >= 3)
            {
                country = homeOpId.Substring(0, 3);
            }

            // Both Indian country codes, 404 and 405, count as India; this looks only at the
            // prefix, not at the cached entries.
            if (country == CountryCodeIndia1 || country == CountryCodeIndia2)
            {
                return true;
            }

            return false;
        }
    }
}
