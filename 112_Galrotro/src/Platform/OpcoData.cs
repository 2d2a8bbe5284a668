/*
 * Works out the active operator (PLMN and country), its market segment and its account type when
 * an OpcoData is built, and keeps them in static fields that every instance shares. At setup time
 * the machine values win and the user values are used only when the machine has none. At other
 * times the user values win, with the machine PLMN and then the default country as fallbacks. The
 * constructor then reads the account type from a MarketSegment.xml under the operator's directory.
 * Property setters write each change straight to the user registry, so SetOPCO and SetDefaultOPCO
 * store what they assign.
 */
namespace Galrotro.Platform {
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;
    using Microsoft.Win32;
    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.Data;
    using Galrotro.LogEngine;
    using AccountType = Galrotro.Base.Contracts.AccountType;

    /// <summary>
    /// Information all code should use.
    /// Includes the OPCO plus the MarketSegment.
    /// At setup time the OPCO is taken from the HKLM values 'VF_PLMN' and 'VF_COUNTRY'.
    /// Otherwise the HKCU values of 'VF_PLMN' and 'VF_COUNTRY' are used, falling back to HKLM.
    /// </summary>
    public class OpcoData : IOpcoData {
        /// <summary>
        /// Country value that marks the default operator; IsDefaultOPCO tests only for this value,
        /// so any real country name counts as non-default even when paired with DefaultPlmn.
        /// </summary>
        public const string DefaultOpco = "UnknownOpco";
        private const string DefaultPlmn = "00000";
        private const string DefaultPhonePrefix = "+0";
        private const string DefaultTrunkPrefix = "0";
        private const bool DefaultDisplayLocalNumber = true;

        /// <summary>
        /// Compared with VF_PLMN in IsOpcoSelected; a match with either constant makes the operator
        /// count as not selected.
        /// </summary>
        private const string COUNTRY_CODE_INDIA1 = "404";
        private const string COUNTRY_CODE_INDIA2 = "405";

        /// <summary>
        /// Static like the other operator fields: constructing any OpcoData overwrites the values
        /// that every existing instance returns.
        /// </summary>
        private static string marketSegment = string.Empty; // Stores the current segment

        /// <summary>
        /// PLMN read from the common registry area at construction, replaced by DefaultPlmn when
        /// missing or "0"; it is the fallback for the user PLMN.
        /// </summary>
        private static string setupPLMN;
        private static string plmn;
        private static string country;
        private static string phonePrefix;
        private static string trunkPrefix;
        private static bool displayLocalNumber;

        private static AccountType userAccount;

        /// <summary>
        /// Read from the global registry area at construction; SetupMarketSegment returns it when
        /// HKLM has no entry for a PLMN, and it may itself be null or empty.
        /// </summary>
        private static string setupMarketSegmentDefault;

        /// <summary>
        /// Runs in a fixed order: operator choice, one log line, prefixes, then account type,
        /// because the account lookup needs plmn, country and marketSegment already set. txt
        /// gathers which source won and is logged once.
        /// </summary>
        public OpcoData(SetupType newBuild) {

            string txt = "OpcoData: ";

            // get built in OPCO
            setupPLMN = RegistryData.ReadMisaliaRegistry(RegistryData.Where.Common, "VF_PLMN");
            // An empty value and "0" both mean no built-in operator; after this step setupPLMN is
            // never null or empty.
            if (setupPLMN == "0" || string.IsNullOrEmpty(setupPLMN)) {
                txt += "HKLM: set '00000'! ";
                setupPLMN = DefaultPlmn;
            }

            setupMarketSegmentDefault = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "MarketSegmentDefault");

            if (newBuild == SetupType.NewBuild) {   // Setup time
                //***************** VFOPCO for SETUP***************************************************************************************************
                country = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "VF_COUNTRY");

                plmn = setupPLMN;
                // plmn cannot be empty here because setupPLMN was already defaulted, so in effect
                // this runs when the country is missing, and it then also drops the machine PLMN.
                if (string.IsNullOrEmpty(plmn) || string.IsNullOrEmpty(country)) {
txt += "HKLM: set 'default'! ";
                    plmn = DefaultPlmn;
                    country = DefaultOpco;
                }
                // Only the all-default pair triggers the user lookup; for example an HKLM PLMN of
                // "00000" with a real country takes the HKLM path below.
                if (plmn == DefaultPlmn && country == DefaultOpco) { // if there was nothing in HKLM, then default...
                    string hkcuPlmn = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_PLMN", true);
                    string hkcuCountry = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_COUNTRY", true);
                    // Both user values must be present; if only one is, it is ignored and the
                    // defaults stay.
                    if (!string.IsNullOrEmpty(hkcuPlmn) && !string.IsNullOrEmpty(hkcuCountry)) {
                        plmn = hkcuPlmn;
                        country = hkcuCountry;
                        // User values take the user's own PLMN-to-segment mapping; the other paths
                        // use the machine mapping.
                        marketSegment = ReadMarketSegment(plmn);
txt += "Use HKCU! " + plmn + "|" + country + "|" + marketSegment;
                    }
                    else { 
                        marketSegment = SetupMarketSegment(plmn);
txt += "Use 'default'." + plmn + "|" + country + "|" + marketSegment;
                    }
                }
                else {
                    marketSegment = SetupMarketSegment(plmn);
txt += "Use HKLM: " + plmn + "|" + country + " MS='" + marketSegment + "'";
                }
                // Going through the setters stores the chosen pair in the user registry, so later
                // runs outside setup read it back.
                VF_PLMN = plmn;   //BACKEND Registry
                VF_COUNTRY = country; //BACKEND Registry
            }
            else {
                // ******************* NON setp time. So read from Registry user.******************************
                plmn    = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_PLMN", true);
                country = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_COUNTRY", true);
                //**********************************************************
                if (string.IsNullOrEmpty(plmn) || string.IsNullOrEmpty(country)) {

// A missing user value discards both and rebuilds the pair from the machine settings; unlike the
// setup branch, these values are only held in the fields and are not written to the user registry.
txt += "Empty CU PLMN or COUNTRY: " + plmn + "|" + country;
                    plmn    = setupPLMN;                                      // if user is not set, use the OEM setup
                    // This may return null or empty; then the default country is used, as in
                    // the setup branch.
                    country = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "VF_COUNTRY" );
                    if (string.IsNullOrEmpty(country)) {
                        country = DefaultOpco;
                    }
                    // A machine-derived PLMN takes the machine market-segment mapping, so segment
                    // and PLMN come from the same source.
                    marketSegment = SetupMarketSegment(plmn);
txt += "Use HKLM:" + plmn + "|" + country + "|" + marketSegment;
                }
                //**********************************************************
                else {
                    // With user values present, the segment comes from the user mapping and is
                    // empty when there is none.
                    marketSegment = ReadMarketSegment(plmn) ;
txt += plmn + "|" + country + "|" + marketSegment;
                }
            }

            EnvironmentData.BaseLogger.Log(TraceLevel.Info, txt);

            // Prefixes are read from the user registry in both branches and are not defaulted
            // here, so they can be null or empty until SetOPCO or SetDefaultOPCO stores them.
            phonePrefix   = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_PHONE_PREFIX", true);
            trunkPrefix   = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_TRUNK_PREFIX",true);
            // DefaultDisplayLocalNumber is passed as the fallback for the stored text.
            displayLocalNumber = Tools.TrueFalse(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_DisplayLocalNumber", true),DefaultDisplayLocalNumber);


            // Starting value for the lookup; ReadMarketSegmentAccountType leaves it unchanged
            // whenever it returns false.
            AccountType acc = AccountType.CreditLimit;
            // Example: PLMN "12345", country "Xland" and segment "Seg" give OpcosDirectory +
            // "12345 Xland" + separator + "Seg" + separator + "MarketSegment.xml".
            if (!ReadMarketSegmentAccountType(this.OpcoRootDirectory + marketSegment + OsSpecific.DirectorySeparatorString + "MarketSegment.xml", ref acc)) {
                // A missing, unreadable or restricted segment file counts as an invalid segment:
                // it is cleared in memory and in the user registry, then the operator root's own
                // MarketSegment.xml is tried.
                if (!string.IsNullOrEmpty(marketSegment)) {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, "OpcoData: Reset marketsegment '" + marketSegment + "'");
                    marketSegment = string.Empty;
                    // VF_PLMN equals plmn at this point, so the cleared segment is stored under
                    // the current PLMN.
                    WriteMarketSegment(VF_PLMN, marketSegment);
                    //*****************************************
                    if (!ReadMarketSegmentAccountType(this.OpcoRootDirectory + OsSpecific.DirectorySeparatorString + "MarketSegment.xml", ref acc)) {
                        EnvironmentData.BaseLogger.Log(TraceLevel.Error, "OpcoData: Use Contract");
                        acc = AccountType.Contract;    // try default
                    }
                    else { 
                        EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "OpcoData: Use " + acc);
                    }
                    //***************************************
                }
                else {
                    // With no segment, the file just tried already sat in the operator root, so
                    // nothing else is left to try before Contract.
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, "OpcoData: use Contract on OpcoRoot!");    
                    acc = AccountType.Contract;
                }
            }
            // Assigning through the property also writes the account to the user registry.
            UserAccount = acc;
        }

        /// <summary>
        /// The setter stores each assignment in the user registry under its enum name, even when
        /// the value is unchanged.
        /// </summary>
        public AccountType UserAccount {
            get {
                return userAccount;
            }
            set {
                userAccount = value;
                RegistryData.WriteVfUser("UserAccount", value.ToString());
            }
        }

        /// <summary>
        /// Looks up the PLMN as a value name under the market-segment key in HKLM; for example,
        /// with no entry for "12345" the result is setupMarketSegmentDefault, which may be null or
        /// empty.
        /// </summary>
        public string SetupMarketSegment(string plmn)
        {
            string val;
            RegistryData.GetRegistryValue(RegistryHive.LocalMachine, CommonStrings.RegistryKeyMisaliaMarketSegment, plmn, RegistryValueKind.String, out val);
            if (string.IsNullOrEmpty(val))
            {
                val = setupMarketSegmentDefault;
            }

            return val;
        }
        
        public string SetupMarketSegmentDefault
        {
            get
            {
                return setupMarketSegmentDefault;
            }
        }

      

        public string SetupPLMN {
            get { return setupPLMN; }
        }

        /// <summary>
        /// Every assignment rewrites the user registry value; the getter returns only the in-memory
        /// field.
        /// </summary>
        public string VF_PLMN {
            get { return plmn; }
            set {
                plmn = value;
                RegistryData.WriteVfUser("VF_PLMN",plmn);
            }
        }

        public string VF_COUNTRY {
            get { return country; }
            set {
                country = value;
                RegistryData.WriteVfUser("VF_COUNTRY", country);
            }
        }

        /// <summary>
        /// Suffix used by EulaPath: "India" for the India country, otherwise the PLMN.
        /// </summary>
        public string CountryCodePLMN {
            get { return ReadCountryCodePLMN(VF_COUNTRY,VF_PLMN); }
        }

        public string VF_PHONE_PREFIX {
            get { return phonePrefix; }
            set {
                phonePrefix = value;
                RegistryData.WriteVfUser("VF_PHONE_PREFIX",phonePrefix);
            }
        }

        public string VF_TRUNK_PREFIX {
            get { return trunkPrefix; }
            set {
                trunkPrefix = value;
                RegistryData.WriteVfUser("VF_TRUNK_PREFIX",trunkPrefix);
            }
        }

        public bool VF_DisplayLocalNumber {
            get { return displayLocalNumber; }
            set {
                displayLocalNumber = value;
                if (value) RegistryData.WriteVfUser("VF_DisplayLocalNumber","true");
                else RegistryData.WriteVfUser("VF_DisplayLocalNumber","false");
            }

        }


        /// <summary>
        /// Worked out on every read from the current PLMN and country, so it follows SetOPCO at
        /// once.
        /// </summary>
        public string OpcoRootDirectory {
            get { return GetOpcoRootDirectory(VF_PLMN,VF_COUNTRY); }
        }

        /// <summary>
        /// Every India operator shares one directory whatever its PLMN; others use "PLMN country",
        /// for example "12345" and "Xland" give OpcosDirectory + "12345 Xland" + separator. Only
        /// null is rejected; empty strings pass.
        /// </summary>
        public string GetOpcoRootDirectory(string vfplmn, string vfcountry) {
            if (vfplmn == null)
                throw new ArgumentNullException("vfplmn");
            if (vfcountry == null)
                throw new ArgumentNullException("vfcountry");
            if (vfcountry == "India") {
                return EnvironmentData.GetInstance().FileSystem.OpcosDirectory + "India" + OsSpecific.DirectorySeparatorString;
            } else {
                return EnvironmentData.GetInstance().FileSystem.OpcosDirectory + vfplmn + " " + vfcountry + OsSpecific.DirectorySeparatorString;
            }
        }

        public string EulaPath {
            get {
                // Example: PLMN "12345" gives "eula12345.rtf" in the operator directory, and India
                // gives "eulaIndia.rtf" in the India directory. An empty string, not null, means
                // there is no EULA.
                string pathToTryCountry = OpcoRootDirectory + "eula" + CountryCodePLMN + ".rtf";
                if (File.Exists(pathToTryCountry))
                    return pathToTryCountry;
                else
                    return string.Empty;
            }
        }

        /// <summary>
        /// Typical after selecting another OPCO from the web-list, we want
        /// just to switch the OPCO. The MarketSegment logo is already setup.
        /// </summary>
        /// <param name="plmn"></param>
        /// <param name="country"></param>
        public void SetOPCO(string plmn, string country, string phonePrefix, string trunkPrefix, bool displayLocalNumber) {
            // Logs before assigning, so the message shows the old pair. Each setter below writes
            // its own registry value; market segment and account type are left as they are.
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, "Set OPCO from {0}/{1} to {2}/{3}", VF_PLMN, VF_COUNTRY, plmn, country);
            VF_PLMN = plmn;
            VF_COUNTRY = country;
            VF_PHONE_PREFIX = phonePrefix;
            VF_TRUNK_PREFIX = trunkPrefix;
            VF_DisplayLocalNumber = displayLocalNumber;
        }

        /// <summary>
        /// Is any default?
        /// </summary>
        /// <returns></returns>
        public bool IsDefaultOPCO()
        {
            // Only the country is compared; the PLMN plays no part.
            if (VF_COUNTRY == DefaultOpco)
            {
                return true;
            }

            return false;
        }

        public void SetDefaultOPCO(bool newBuild) {
            // txt keeps the pair from before the reset for the log line.
            string txt = "Original: " + VF_PLMN + "/" + VF_COUNTRY;
            // Goes through SetOPCO, so the defaults are also written to the user registry.
            SetOPCO(DefaultPlmn, DefaultOpco, DefaultPhonePrefix, DefaultTrunkPrefix, DefaultDisplayLocalNumber);
            if (newBuild) {
                txt += " *NewBuild*";
                RegistryData.WriteVfUser("SetupTime","00000000");
            }
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, "SetDefaultOPCO " + txt);
        }

        /// <summary>
        /// Checks if the OPCO has been selected
        /// </summary>
        /// <returns></returns>
        public bool IsOpcoSelected()
        {
            // A match with either India constant counts as not selected even with a real country,
            // so such an operator keeps reporting unselected.
            if ((VF_PLMN == COUNTRY_CODE_INDIA1) || (VF_PLMN == COUNTRY_CODE_INDIA2))
            {
                return false;
            }
            // for all other devices, return the real status
            return !this.IsDefaultOPCO();
        }

        /// <summary>
        /// Checks for an opco change against a given homeOpId
        /// </summary>
        /// <param name="homeOpId"></param>
        /// <returns></returns>
        public bool IsOpcoChanged(string homeOpId)
        {
            if (string.IsNullOrEmpty(homeOpId))
            {
                throw new ArgumentNullException("homeOpId");
            }

            // Values shorter than five characters are logged and treated as unchanged rather than
            // thrown.
            if (homeOpId.Length < 5)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, "IsOpcoChanged: invalid homeOpId=" + homeOpId);
                return false;
            }

            string oldOpco = VF_PLMN;
            // Exact ordinal match: "12345" against a VF_PLMN of "12345" counts as unchanged, while
            // "123456" counts as changed.
            if (homeOpId == oldOpco)
            {
                return false;
            }
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, "IsOpcoChanged: OLD=" + oldOpco + "; New HomeOpId=" + homeOpId);
            return true;
        }

        public override string ToString() {
            try {
                // Reads the fields directly; the catch stops ToString from throwing and returns
                // the exception text instead.
                return "OpcoData: " + plmn + "(Setup:" + setupPLMN
                       + ") " + country
                       + " Trunk=" + trunkPrefix + " Phone=" + phonePrefix
                       + " Local=" + FormatHandler.TF(displayLocalNumber) + Environment.NewLine
                       + "- MarketSegment='" + marketSegment + "' (MarketSegmentDefault:'" + setupMarketSegmentDefault + "') Account=" + userAccount;
            } catch (Exception ex) {
                return "ToString-Error: " + ex.ToString();
            }
        }

        /// <summary>
        /// Reads the PLMN-named value under the market-segment key in HKCU; a missing value gives
        /// an empty string, never null.
        /// </summary>
        public string ReadMarketSegment(string plmn) {
            string res = string.Empty;
            RegistryData.GetRegistryValue(RegistryHive.CurrentUser, CommonStrings.RegistryKeyMisaliaMarketSegment, plmn, RegistryValueKind.String, out res);
            if (res == null)
                res = string.Empty;
            return res;
        }

        public string MarketSegment { // Current marketsegment
            get { return marketSegment; }
        }
        /// <summary>
        /// Updates the shared field first, then stores the segment under the PLMN in HKCU, where
        /// ReadMarketSegment finds it on the next construction.
        /// </summary>
        public void WriteMarketSegment(string plmn, string ms) {
            marketSegment = ms;
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, "WriteMarketSegment PLMN=" + plmn + " MS='" + ms + "'");
            RegistryData.SetRegistryEntry(RegistryHive.CurrentUser, CommonStrings.RegistryKeyMisaliaMarketSegment, plmn, RegistryValueKind.String, ms);
        }

        /// <summary>
        /// Returns true and sets account only when the file exists and its Access attribute is not
        /// Restricted; on false, account keeps its incoming value.
        /// </summary>
        static bool ReadMarketSegmentAccountType(string fn, ref AccountType account) {
            AccountType acc = account;
            MarketSegmentAccess access = MarketSegmentAccess.Open;

            try {
                // A missing file returns false before anything else, leaving account untouched.
                if (!File.Exists(fn)) {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "ReadMarketSegmentAccountType File " + fn + " not found!");
                    return false;
                }

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;

                string opcoContent = Tools.LoadXmlDocument(fn);

                XmlReader reader = null;
                // Walks the document node by node; with XmlResolver set to null, external
                // resources are not resolved.
                reader = new XmlTextReader(opcoContent, XmlNodeType.Document, null) { XmlResolver = null };
                while (reader.Read()) {
                    if (reader.HasAttributes) {
                        // Only elements named MarketSegment are examined; the attributes of other
                        // elements are skipped.
                        switch (reader.Name) {
                            case "MarketSegment":
                                // Starts on the element itself, whose name matches no case, then
                                // MoveToNextAttribute steps through each attribute until none is
                                // left.
                                while (true) {
                                    switch (reader.Name) {
                                        case "Account":
                                            try {
                                                // Parsing ignores case, so "contract" gives
                                                // AccountType.Contract; an unknown name is logged
                                                // and the previous account stays.
                                                acc = (AccountType)Enum.Parse(typeof(AccountType), reader.Value, true);
                                            } catch (Exception ex) {
                                                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadMarketSegmentAccountType");
                                            }
                                            break;
                                        case "Access":
                                            try {
                                                access = (MarketSegmentAccess)Enum.Parse(typeof(MarketSegmentAccess), reader.Value, true);
                                            } catch (Exception ex) {
                                                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadMarketSegmentAccountType");
                                                // An Access value that cannot be parsed counts as
                                                // Restricted, which makes the method return false.
                                                access = MarketSegmentAccess.Restricted;
                                            }
                                            break;
                                    }
                                    if (!reader.MoveToNextAttribute())
                                        break;
                                }
                                break;
                        }
                        // Moves back from the attributes to the element so Read continues with the
                        // next node.
                        reader.MoveToElement();
                    }
                }
                reader.Dispose();

            } catch (Exception ex) {
                // An exception while loading or reading is logged, and the values parsed up to
                // then are still used below.
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadMarketSegmentAccountType");
            }

            ProductData product = (ProductData)EnvironmentData.GetInstance().Product;
            // Restricted discards the parsed account.
            if (access == MarketSegmentAccess.Restricted) {
                EnvironmentData.BaseLogger.Log(TraceLevel.Info, "ReadMarketSegmentAccountType Acc=" + acc + "; Access=" + access + Environment.NewLine + "-File " + fn);
                return false;
            }

            EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "ReadMarketSegmentAccountType OK, Acc=" + acc + Environment.NewLine + "-File " + fn);
            account = acc;
            return true;
        }

        /// <summary>
        /// India maps to the fixed text "India" used in the EULA file name; every other country
        /// keeps its PLMN.
        /// </summary>
        static string ReadCountryCodePLMN(string country,string plmn) {
            if (country == "India") return "India";
            return plmn;
        }
    }
}
