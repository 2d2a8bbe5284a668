// Opcos.cs

namespace Galrotro.Data {

    #region Using

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    using Galrotro.Base.Contracts;
    using Galrotro.Common;

    using Galrotro.LogEngine;
    using Galrotro.Serializer.Opcos;

    using Logger = Utilities.Logger;
    using TraceLevel = System.Diagnostics.TraceLevel;

    #endregion
    
    /// <summary>Opco entries</summary>
    [Serializable]
    public sealed class Opcos {

        #region DATA

        /// <summary>mumbai plmn</summary>
        public const string CountryCodeMumbai = "40420";

        /// <summary>India Opco entries start with 404 or 405</summary>
        private const string CountryCodeIndia1 = "404", CountryCodeIndia2 = "405";

        /// <summary>
        /// Compared with OpcoEntry.Country; all India entries are merged into a single partner and
        /// a single OPCO setting.
        /// </summary>
        private const string IndiaOperatorName = "India";

        private static IFileSystemData fd;
        private static IOpcoData od;

        #endregion

        #region THREAD SAFE

        private static Opcos opcos;
        private static readonly object lockOpcos = new object();

        /// <summary>Access to OpcoEntries List</summary>
        public static Opcos List {
            get {
                // Lazy, locked creation: the file is deserialized only on first access, and every
                // caller gets the same instance after that.
                lock (lockOpcos) {
                    if (opcos == null) {
                        opcos = new Opcos();
                        OpcosSerializer serializer = new OpcosSerializer();
                        opcos = (Opcos)Tools.Deserialize(fd.OpcosFileName, serializer, opcos, true);
                    }
                    return opcos;
                }
            }
        }

        #endregion

        /// <summary>
        /// fd is set only here. Any constructor call also resets od from the environment.
        /// </summary>
        static Opcos() {
            od = EnvironmentData.GetInstance().Opco;
            fd = EnvironmentData.GetInstance().FileSystem;
        }

        /// <summary>New object</summary>
        public Opcos() {
            od = EnvironmentData.GetInstance().Opco;
            OpcoEntries = new List<OpcoEntry>();
        }

        /// <summary>Read OpcoFragments</summary>
        /// <param name="opcoFilename"> xml File name</param>
        /// <param name="opcoRootDirectory">Rootdir</param>
        /// <returns>The fragements</returns>
        /// <exception cref="ArgumentNullException">Parameter null</exception>
        public static OpcoFragments ReadOpcoFragments(string opcoFilename, string opcoRootDirectory) {
            if (opcoFilename == null) {
                throw new ArgumentNullException("opcoFilename");
            }

            if (opcoRootDirectory == null) {
                throw new ArgumentNullException("opcoRootDirectory");
            }

            var fi = new FileInfo(opcoFilename);
            // Builds the per-PLMN variant name in the same directory, for example
            // "C:\Op\26202.xml" gives "C:\Op\Opco-26202.xml".
            string mccmncSpecificFileName = fi.DirectoryName + "\\Opco-" + fi.Name;
            string marketsegment = EnvironmentData.GetInstance().Opco.MarketSegment;

            OpcoFragments fragments = new OpcoFragments();

            // walk the market segment folders surrounding
            string[] segments = marketsegment.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            int level = segments.Length;

            while (level >= 0) {
                string folder = opcoRootDirectory;
                for (int i = 0; i < level; i++) {
                    folder += segments[i] + OsSpecific.DirectorySeparatorString;
                }

                var di = new DirectoryInfo(folder);
                if (di.Exists) {
                    fragments.LookForOpcoFragment(di, mccmncSpecificFileName);
                }

                level--;
                // The walk stops once it reaches the folder that holds the opco file, so segment
                // folders above it are not searched.
                if (folder == fi.DirectoryName + OsSpecific.DirectorySeparatorString) {
                    break;
                }
            }

            // if there is a plmn-specific opcofile, use it
            if (File.Exists(mccmncSpecificFileName)) {
                var mccmncSpecificFileInfo = new FileInfo(mccmncSpecificFileName);
                fragments.Add(mccmncSpecificFileInfo.FullName, mccmncSpecificFileInfo.LastWriteTime);
            }

            fragments.LookForOpcoFragment(new DirectoryInfo(fd.OpcosDirectory), mccmncSpecificFileName);
            // The main opco file is added last, after all segment fragments and shared fragments,
            // and the hash is then computed over the full set.
            fragments.Add(fi.FullName, fi.LastWriteTime);
            fragments.ComputeHash();

            return fragments;
        }

        #region Public methods

        public override string ToString() {
            StringBuilder value = new StringBuilder(1400);
            foreach (OpcoEntry o in OpcoEntries) {
                value.AppendLine(o.ToString());
            }

            return value.ToString();
        }

        #endregion
        #region Read

        /// <summary>Opcos, serialized as xml</summary>
        [XmlElement(typeof(OpcoEntry), ElementName = "OpcoEntry")]
        public List<OpcoEntry> OpcoEntries { get; set; }

        /// <summary>Get the Partner name for the given mcc+mnc</summary>
        /// <param name="homeOperatorId"> plmn</param>
        /// <returns>Partnername or empty</returns>
        public string GetPartnerName(int homeOperatorId) {
            foreach (OpcoEntry opcoEntry in OpcoEntries) {
                if (opcoEntry.CcMnc == homeOperatorId) {
                    return opcoEntry.PartnerName;
                }
            }

            return string.Empty;
        }

        /// <summary>Get the Partner name for the given mcc+mnc</summary>
        /// <param name="homeOperatorId"> plmn</param>
        /// <returns>Partnername or empty</returns>
        public string GetPartnerName(string homeOperatorId) {
            // Convert.ToInt32 throws a FormatException for non-numeric input and returns 0 for
            // null, and 0 normally matches no entry.
            return GetPartnerName(Convert.ToInt32(homeOperatorId));
        }
        /// <summary>Get the Full Partner name for the given mcc+mnc</summary>
        /// <param name="plmn"> plmn</param>
        /// <returns>Full Partnername or empty</returns>
        public string GetFullPartnerName(string plmn) {
            if (plmn == null) {
                throw new ArgumentNullException("plmn");
            }

            foreach (OpcoEntry opcoEntry in OpcoEntries) {
                if (opcoEntry.PLMN == plmn) {
                    return opcoEntry.FullPartnerName;
                }
            }

            // An unknown PLMN falls back to the merged India name when the current country is
            // India.
            return(od.VF_COUNTRY == "India") ? "Galrotro India" : string.Empty;
        }

        /// <summary> Get the entry corresponding to given operatorId </summary>
        /// <param name="operatorId"> operator id </param>
        /// <returns> The Opco entry for the given operator id </returns>
        public OpcoEntry ReadOpcoEntry(int operatorId) {
            // The bare country code "404" stands for the merged India operator and is mapped to
            // the Mumbai entry before the usual exact search.
            if (operatorId.ToString() == CountryCodeIndia1) {
                int mumbai = int.Parse(CountryCodeMumbai);
                foreach (OpcoEntry opcoEntry in OpcoEntries) {
                    if (opcoEntry.CcMnc == mumbai) {
                        return opcoEntry;
                    }
                }
            }

            foreach (OpcoEntry opcoEntry in OpcoEntries) {
                if (opcoEntry.CcMnc == operatorId) {
                    return opcoEntry;
                }
            }

            Logger.Log(TraceLevel.Warning, "ReadOpcoEntry: PLMN=" + operatorId + " not found! Caller=" + StackHandler.GetCaller());
            return null;
        }

        /// <summary>Read partner names</summary>
        /// <returns>Retrieve partner names</returns>
        public List<string> ReadPartnerNames() {
            bool indiaDone = false;
            var names = new List<string>();
            foreach (OpcoEntry opcoEntry in OpcoEntries) {
                // Only the first India entry adds the merged name; every later India entry is
                // dropped. Other duplicate partner names keep their first occurrence.
                if (opcoEntry.Country == IndiaOperatorName) {
                    if (!indiaDone) {
                        names.Add("Galrotro India");
                        indiaDone = true;
                    }
                } else if (AddPartner(names, opcoEntry.PartnerName)) {
                    names.Add(opcoEntry.PartnerName);
                }
                else {
                    Logger.Log(TraceLevel.Verbose, "ReadPartnerNames ignored " + opcoEntry.PartnerName);
                }
            }

            return names;
        }

        /// <summary>Test if partner is already in</summary>
        /// <param name="partners"> Names</param>
        /// <param name="partner"> searched partner</param>
        /// <returns>Test if in</returns>
        private static bool AddPartner(IEnumerable<string> partners, string partner) {
            // Despite its name, this returns true when the partner is not yet in the list, meaning
            // it may be added.
            foreach (string p in partners) {
                if (p == partner) {
                    return false;
                }
            }

            return true;
        }

        #endregion 
        #region Use

        /// <summary>Name of configured OPCO config file</summary>
        public static string OpcoFileName {
            get { return GetOpcoFileName(od.VF_PLMN, od.VF_COUNTRY); }
        }

        /// <summary>Get the file name for OPCO configuration with given plmn</summary>
        /// <param name="vfplmn"> plmn</param>
        /// <param name="vfcountry"> country</param>
        /// <returns>Filename or exception</returns>
        public static string GetOpcoFileName(string vfplmn, string vfcountry) {
            return GetOpcoFileName(vfplmn, vfcountry, od.MarketSegment);
        }

        /// <summary>Get the file name for OPCO configuration with given plmn</summary>
        /// <param name="vfplmn"> plmn</param>
        /// <param name="vfcountry"> country</param>
        /// <param name="marketSegment"> market segment</param>
        /// <returns>Filename or exception</returns>
        public static string GetOpcoFileName(string vfplmn, string vfcountry, string marketSegment) {
            if (vfplmn == null) {
                throw new ArgumentNullException("vfplmn");
            }
            if (vfcountry == null) {
                throw new ArgumentNullException("vfcountry");
            }
            if (marketSegment == null) {
                throw new ArgumentNullException("marketSegment");
            }

            string rootopcodirectory = od.GetOpcoRootDirectory(vfplmn, vfcountry);
            // The PLMN file is searched through the market segment folders, deepest first. A
            // missing file throws instead of returning null.
            string fileName = MarketSegments.MarketSegmentSpecificFile(rootopcodirectory, marketSegment, vfplmn + ".XML");
            if (File.Exists(fileName)) {
                return fileName;
            }

            Logger.Log(TraceLevel.Warning, "GetOpcoFileName " + vfplmn + '|' + vfcountry + ";MS=" + EnvironmentData.GetInstance().Opco.MarketSegment + ";Acc=" + od.UserAccount + ";Filename=" + fileName);
            throw new OneParamException("OpcoFilename", MessageID.FileNotFound, fileName);
        }

        /// <summary>Set preferred network operator</summary>
        /// <param name="partnerName"> Partner name</param>
        /// <returns>Ok</returns>
        /// <exception cref="ArgumentNullException">Null</exception>
        public bool SetNewOPCO(string partnerName) {
            if (partnerName == null) {
                throw new ArgumentNullException("partnerName");
            }

            foreach (OpcoEntry opcoEntry in OpcoEntries) {
                if (opcoEntry.PartnerName == partnerName) {
                    if (opcoEntry.Country == IndiaOperatorName) {
                        // Any India partner sets the OPCO to the bare code "404" with the merged
                        // country name, so the specific regional PLMN is not stored.
                        od.SetOPCO(CountryCodeIndia1, IndiaOperatorName, opcoEntry.SmscPhonePrefix, opcoEntry.SmscTrunkPrefix, opcoEntry.DisplayLocalNumber);
                    } else {
                        od.SetOPCO(opcoEntry.PLMN, opcoEntry.Country, opcoEntry.SmscPhonePrefix, opcoEntry.SmscTrunkPrefix, opcoEntry.DisplayLocalNumber);
                    }
                    return true;
                }
            }

            Logger.Log(TraceLevel.Warning, "SetNewOPCO: PartnerName=" + partnerName + " not found!");
            return false;
        }

        /// <summary>Check Indian SMSC</summary>
        /// <param name="oldPlmn"> old plmn</param>
        /// <param name="oldCountry"> old country</param>
        /// <returns>SMSC</returns>
        public string IndianSMSC(string oldPlmn, string oldCountry) {
            string value = string.Empty;
            string newPlmn = od.VF_PLMN;
            string newCountry = od.VF_COUNTRY;

            // Only when moving to the Mumbai PLMN in India, from abroad or from another Indian
            // PLMN, does this return the Mumbai SMSC in international form; in every other case
            // it returns empty.
            if (newCountry == IndiaOperatorName && oldPlmn != newPlmn && newPlmn == CountryCodeMumbai) {
                OpcoEntry temp = ReadOpcoEntry(int.Parse(CountryCodeMumbai));
                if (temp != null) {
                    value = Tools.GetInternationalPhoneNumber(temp.SmscPhoneNumber, temp.SmscPhonePrefix, temp.SmscTrunkPrefix);
                }
            }
            return value;
        }

        /// <summary>Detect India opco</summary>
        /// <param name="homeOpId">plmn</param>
        /// <param name="international"> true if mumbai</param>
        /// <returns>true if india</returns>
        /// <exception cref="ArgumentNullException">Format or null exception</exception>
        public static bool IsIndiaOpco(string homeOpId, out bool international) {
            if (string.IsNullOrEmpty(homeOpId)) {
                throw new ArgumentNullException("homeOpId");
            }

            if (homeOpId == CountryCodeMumbai) {
                international = true;
                return true;
            }

            international = false;
            string mccCandidate = string.Empty;
            // IDs shorter than three digits cannot carry an MCC and are never treated as India.
            if (homeOpId.Length >= 3) {
                mccCandidate = homeOpId.Substring(0, 3);
            }

            if (mccCandidate == CountryCodeIndia1 || mccCandidate == CountryCodeIndia2) {
                return true;
            }

            return false;
        }

        #endregion
    }
}
