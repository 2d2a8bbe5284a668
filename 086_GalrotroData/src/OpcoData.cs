/*
 * Works out the active operator geography (PLMN and country), the dialling prefixes, the market
 * segment and the account type from registry values. It keeps them in static fields, so every
 * instance shares them and each new construction overwrites them. The constructor first resolves
 * PLMN and country, from machine-wide setup values on a new build and from per-user values
 * otherwise, with defaults when either is empty. It then picks a market segment and reads the
 * account type from a MarketSegment.xml below the opco directory. If that read fails, it clears
 * the segment and retries at the opco root, or falls back to Contract. Property setters write each
 * changed value back to the per-user registry, while directory, EULA path and country code are
 * derived from the current PLMN and country on each access.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    /// <summary>
    /// Galrotro geography (OPCO) details: PLMN and country code.
    /// 
    /// </summary>
    public class OpcoData : IOpcoData
    {
        /// <summary>
        /// Country value that marks the default geography; IsDefaultOPCO compares VF_COUNTRY
        /// against it.
        /// </summary>
        public const string DefaultOpco = "default";
        /// <summary>
        /// PLMN used when the machine-wide setup value is "0" or empty.
        /// </summary>
        public const string DefaultPlmn = "00000";
        public const string DefaultPhonePrefix = "+0";
        public const string DefaultTrunkPrefix = "0";
        public const bool DefaultDisplayLocalNumber = true;

        /// <summary>
        /// A VF_PLMN exactly equal to either of these makes IsOpcoSelected return false.
        /// </summary>
        private const string COUNTRY_CODE_INDIA1 = "404";
        private const string COUNTRY_CODE_INDIA2 = "405";

        /// <summary>
        /// Machine-wide PLMN; after the constructor it holds either the registry value or
        /// DefaultPlmn, never "0" or empty.
        /// </summary>
        private static string setupPLMN;

        /// <summary>
        /// Shared by all instances; the constructor and the property setters overwrite them.
        /// </summary>
        private static string plmn;
        private static string country;
        private static string phonePrefix;
        private static string trunkPrefix;
        private static string marketSegment = String.Empty;
        private static bool displayLocalNumber;
        private static AccountType userAccount;
        private static string setupMarketSegmentDefault;

        /// <summary>
        /// Constructor
        /// </summary>
        public OpcoData(SetupType newBuild)
        {
            // Collects a trace of each decision taken below, logged once after PLMN, country and
            // segment are settled.
            string msg = "OpcoData: ";

            setupPLMN = RegistryData.ReadMisaliaRegistry(RegistryData.Where.Common, "VF_PLMN");
            // A stored "0" is treated the same as a missing value.
            if (setupPLMN == "0" || string.IsNullOrEmpty(setupPLMN))
            {
                msg += "HKLM: set '00000'! ";
                setupPLMN = DefaultPlmn;
            }

            setupMarketSegmentDefault = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "MarketSegmentDefault");

            // On a new build the machine-wide values take precedence over the per-user ones.
            if (newBuild == SetupType.NewBuild)
            {
                country = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "VF_COUNTRY");
                plmn = setupPLMN;
                // If either value is empty, both are replaced, so a half-configured pair is never
                // kept.
                if (string.IsNullOrEmpty(plmn) || string.IsNullOrEmpty(country))
                {
                    msg += "HKLM: set 'default'! ";
                    plmn = DefaultPlmn;
                    country = DefaultOpco;
                }
                // A default pair, whether stored or produced by the fallback above, gives way to
                // per-user values when both exist; e.g. empty HKLM with HKCU "26202"/"Germany"
                // yields that pair and the per-user segment.
                if (plmn == DefaultPlmn && country == DefaultOpco)
                {
                    string tmpPlmn = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_PLMN", true);
                    string tmpCountry = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_COUNTRY", true);
                    if (!string.IsNullOrEmpty(tmpPlmn) && !string.IsNullOrEmpty(tmpCountry))
                    {
                        plmn = tmpPlmn;
                        country = tmpCountry;
                        marketSegment = ReadMarketSegment(plmn);
                        msg += "Use HKCU! " + plmn + "|" + country + "|" + marketSegment;
                    }
                    else
                    {
                        marketSegment = SetupMarketSegment(plmn);
                        msg += "Use 'default'." + plmn + "|" + country + "|" + marketSegment;
                    }
                }
                else
                {
                    // A configured machine-wide PLMN takes its segment from the machine-wide
                    // mapping or the setup default.
                    marketSegment = SetupMarketSegment(plmn);
                    msg += "Use HKLM: " + plmn + "|" + country + " MS='" + marketSegment + "'";
                }
                // set opco: PLMN und Land
                VF_PLMN = plmn;
                VF_COUNTRY = country;
            }
            else
            {
                // For an existing setup the per-user values are used first.
                plmn = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_PLMN", true);
                country = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_COUNTRY", true);
                if (string.IsNullOrEmpty(plmn) || string.IsNullOrEmpty(country))
                {
                    msg += "Empty CU PLMN or COUNTRY: " + plmn + "|" + country;
                    // The PLMN falls back to the setup value; the country is read again from
                    // HKLM and, when empty there too, becomes the default as in the setup branch.
                    plmn = setupPLMN;
                    // The country is read again from the machine-wide key because the per-user
                    // pair was incomplete.
                    country = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "VF_COUNTRY");
                    if (string.IsNullOrEmpty(country))
                    {
                        country = DefaultOpco;
                    }
                    marketSegment = SetupMarketSegment(plmn);
                    msg += "Use HKLM:" + plmn + "|" + country + "|" + marketSegment;
                }
                else
                {
                    // A complete per-user pair keeps the per-user segment stored for that PLMN.
                    marketSegment = ReadMarketSegment(plmn);
                    msg += plmn + "|" + country + "|" + marketSegment;
                }
            }
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, msg);

            // Prefixes and the local-number flag always come from the per-user registry, whichever
            // branch ran above.
            phonePrefix = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_PHONE_PREFIX", true);
            trunkPrefix = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_TRUNK_PREFIX", true);
            displayLocalNumber = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "VF_DisplayLocalNumber", true).TrueFalse(true);

            // Prepaid is the starting value passed by reference; it survives when the file is read
            // but carries no Account attribute.
            AccountType account = AccountType.Prepaid;
            // OpcoRootDirectory already ends with a separator, so the path is root, segment
            // folder, separator, file name.
            if (!ReadMarketSegmentAccountType(OpcoRootDirectory + marketSegment + OsSpecific.DirectorySeparatorString + "MarketSegment.xml", ref account))
            {
                // Only a non-empty segment is cleared, persisted as empty for the current PLMN,
                // and retried at the opco root.
                if (!string.IsNullOrEmpty(marketSegment))
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, "OpcoData: Reset marketsegment '" + marketSegment + "'");
                    marketSegment = string.Empty;
                    WriteMarketSegment(VF_PLMN, marketSegment); // reset
                    if (!ReadMarketSegmentAccountType(OpcoRootDirectory + OsSpecific.DirectorySeparatorString + "MarketSegment.xml", ref account))
                    {
                        EnvironmentData.BaseLogger.Log(TraceLevel.Error, "OpcoData: Use Contract");
                        account = AccountType.Contract;
                    }
                    else EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "OpcoData: Use " + account);
                }
                else
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Error, "OpcoData: use Contract on OpcoRoot!");
                    account = AccountType.Contract;
                }
            }
            // Going through the property also writes the account type to the per-user registry.
            UserAccount = account;
        }

        /// <summary>
        /// Kontoart
        /// </summary>
        public AccountType UserAccount
        {
            get { return userAccount; }
            set
            {
                userAccount = value;
                // Stored as the enum name text.
                RegistryData.WriteVfUser("UserAccount", value.ToString());
            }
        }

        /// <summary>
        /// Looks up the machine-wide value named after the given PLMN under the market segment key
        /// and falls back to the setup default. That default is the static field filled by the
        /// constructor, so the fallback depends on a prior construction.
        /// </summary>
        public string SetupMarketSegment(string plmn)
        {
            string MarketSegment;
            RegistryData.GetRegistryValue(RegistryHive.LocalMachine, CommonStrings.RegistryKeyMisaliaMarketSegment, plmn, RegistryValueKind.String, out MarketSegment);
            if (string.IsNullOrEmpty(MarketSegment))
            {
                MarketSegment = setupMarketSegmentDefault;
            }
            return MarketSegment;
        }

        public string SetupMarketSegmentDefault { get { return setupMarketSegmentDefault; } }

        public string SetupPLMN { get { return setupPLMN; } }

        /// <summary>
        /// Reading returns the shared field; writing also persists the value to the per-user
        /// registry.
        /// </summary>
        public string VF_PLMN
        {
            get { return plmn; }
            set
            {
                plmn = value;
                RegistryData.WriteVfUser("VF_PLMN", plmn);
            }
        }

        public string VF_COUNTRY
        {
            get { return country; }
            set
            {
                country = value;
                RegistryData.WriteVfUser("VF_COUNTRY", country);
            }
        }

        /// <summary>
        /// Used to build the EULA file name: "India" for that country, otherwise the PLMN.
        /// </summary>
        public string CountryCodePLMN { get { return ReadCountryCodePLMN(VF_COUNTRY, VF_PLMN); } }

        public string VF_PHONE_PREFIX
        {
            get { return phonePrefix; }
            set
            {
                phonePrefix = value;
                RegistryData.WriteVfUser("VF_PHONE_PREFIX", phonePrefix);
            }
        }

        public string VF_TRUNK_PREFIX
        {
            get { return trunkPrefix; }
            set
            {
                trunkPrefix = value;
                RegistryData.WriteVfUser("VF_TRUNK_PREFIX", trunkPrefix);
            }
        }

        public bool VF_DisplayLocalNumber
        {
            get { return displayLocalNumber; }
            set
            {
                displayLocalNumber = value;
                // Persisted as the text "true" or "false".
                if (value)
                    RegistryData.WriteVfUser("VF_DisplayLocalNumber", "true");
                else
                    RegistryData.WriteVfUser("VF_DisplayLocalNumber", "false");
            }
        }

        /// <summary>
        /// Directory of VF_PLMN und VF_COUNTRY
        /// </summary>
        public string OpcoRootDirectory { get { return GetOpcoRootDirectory(VF_PLMN, VF_COUNTRY); } }

        /// <summary>
        /// Calculate OpcoRootDirectory
        /// </summary>
        public string GetOpcoRootDirectory(string vfplmn, string vfcountry)
        {
            // Null arguments throw, but empty strings pass and produce a folder name built from
            // them.
            if (vfplmn == null) { throw new ArgumentNullException("vfplmn"); }
            if (vfcountry == null) { throw new ArgumentNullException("vfcountry"); }
            // All India PLMNs share one "India" folder; other opcos use "<plmn> <country>", e.g.
            // "26202 Germany" plus a trailing separator.
            if (vfcountry == "India")
                return EnvironmentData.GetInstance().FileSystem.OpcosDirectory + "India" + OsSpecific.DirectorySeparatorString;
            else
                return EnvironmentData.GetInstance().FileSystem.OpcosDirectory + string.Concat(vfplmn, " ", vfcountry) + OsSpecific.DirectorySeparatorString;
        }

        /// <summary>
        /// Dateiname der Eula RTF Datei
        /// </summary>
        public string EulaPath
        {
            get
            {
                // E.g. root "...\26202 Germany\" gives "...\26202 Germany\eula26202.rtf", and
                // India gives "...\India\eulaIndia.rtf"; a missing file yields an empty string.
                string fn = OpcoRootDirectory + "eula" + CountryCodePLMN + ".rtf";
                if (File.Exists(fn))
                    return fn;
                else
                    return String.Empty;
            }
        }

        /// <summary>
        /// Set Opco manually
        /// </summary>
        public void SetOPCO(string plmn, string country, string phonePrefix, string trunkPrefix, bool displayLocalNumber)
        {
            // Logs the old pair before the setters below overwrite it.
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, "Set OPCO from {0}/{1} to {2}/{3}", VF_PLMN, VF_COUNTRY, plmn, country);

            // Each setter writes to the per-user registry immediately; market segment and account
            // type are not recalculated here.
            VF_PLMN = plmn;
            VF_COUNTRY = country;

            VF_PHONE_PREFIX = phonePrefix;
            VF_TRUNK_PREFIX = trunkPrefix;
            VF_DisplayLocalNumber = displayLocalNumber;
        }

        /// <summary>
        /// Is Country default settings are used?
        /// </summary>
        /// <returns><c>true</c> Default OPCO is set.</returns>
        public bool IsDefaultOPCO()
        {
            if (VF_COUNTRY == DefaultOpco)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Set to default OPCO
        /// </summary>
        public void SetDefaultOPCO(bool newBuild)
        {
            string msg = "Original: " + VF_PLMN + "/" + VF_COUNTRY;

            // The literal trunk prefix "0" matches DefaultTrunkPrefix.
            SetOPCO(DefaultPlmn, DefaultOpco, DefaultPhonePrefix, "0", true);

            if (newBuild)
            {
                msg += " *NewBuild*";
                // Only a new build also overwrites the per-user SetupTime value with eight zeros.
                RegistryData.WriteVfUser("SetupTime", "00000000");
            }
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, "SetDefaultOPCO " + msg);
        }

        /// <summary>
        /// Is an Country selected.
        /// (no default and no India first-use-set)
        /// </summary>
        /// <returns><c>true</c> A country is selected</returns>
        public bool IsOpcoSelected()
        {
            // Exact string matches only; a five-digit PLMN starting with these digits does not
            // match.
            if (VF_PLMN == COUNTRY_CODE_INDIA1 ||
                VF_PLMN == COUNTRY_CODE_INDIA2)
            {
                return false;
            }
            else
            {
                return !IsDefaultOPCO();
            }
        }

        /// <summary>
        /// Is OPCO changed?
        /// </summary>
        /// <param name="homeOpId">Operator ID of the connected mobile broadband device</param>
        /// <returns>
        /// <c>true</c> if the given Operator ID is different to the last one
        /// </returns>
        public bool IsOpcoChanged(string homeOpId)
        {
            // Null and empty both throw ArgumentNullException.
            if (string.IsNullOrEmpty(homeOpId)) { throw new ArgumentNullException("homeOpId"); }
            // Values shorter than five characters are logged and reported as unchanged rather than
            // throwing.
            if (homeOpId.Length < 5)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, "IsOpcoChanged: invalid homeOpId=" + homeOpId);
                return false;
            }

            string oldPlmn = VF_PLMN;
            // Exact, case-sensitive comparison; e.g. "26202" against a stored "26202" returns
            // false, while a stored default "00000" returns true.
            if (!(homeOpId.Equals(oldPlmn)))
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Info, "IsOpcoChanged: OLD=" + oldPlmn + "; New HomeOpId=" + homeOpId);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override string ToString()
        {
            // Guards the trace text so logging it never throws.
            try
            {
                return "OpcoData: " + plmn + "(Setup:" + setupPLMN + ") " + country
                    + " Trunk=" + trunkPrefix + " Phone=" + phonePrefix + " Local=" + displayLocalNumber.TF() + Environment.NewLine
                    + "- MarketSegment='" + marketSegment + "' (MarketSegmentDefault:'" + setupMarketSegmentDefault
                    + "') Account=" + userAccount
                    ;
            }
            catch (Exception ex)
            {
                return "ToString-Error: " + ex.ToString();
            }
        }

        /// <summary>
        /// Current MarketsegmentfromRegistry
        /// </summary>
        public string ReadMarketSegment(string plmn)
        {
            string registry = string.Empty;
            // Reads the per-user value named after the PLMN; a null result becomes an empty
            // string, so callers never receive null.
            RegistryData.GetRegistryValue(RegistryHive.CurrentUser, CommonStrings.RegistryKeyMisaliaMarketSegment, plmn, RegistryValueKind.String, out registry);
            if (registry == null) { registry = String.Empty; }
            return registry;
        }

        /// <summary>
        /// current MarketSegment value
        /// </summary>
        public string MarketSegment { get { return marketSegment; } }

        public void WriteMarketSegment(string plmn, string ms)
        {
            // The shared field is updated before the registry write, so MarketSegment reflects the
            // new value even if persisting fails.
            marketSegment = ms;
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, "WriteMarketSegment PLMN=" + plmn + " MS='" + ms + "'");
            RegistryData.SetRegistryEntry(RegistryHive.CurrentUser, CommonStrings.RegistryKeyMisaliaMarketSegment, plmn, RegistryValueKind.String, ms);
        }

        /// <summary>  
        /// Checks MarketSegment Account and access settings
        /// </summary>
        /// <param name="fn">FileName</param>
        /// <param name="account">check Account</param>
        /// <returns>true: Read OK, Account given</returns>
        private static bool ReadMarketSegmentAccountType(string fn, ref AccountType account)
        {
            // Works on a copy so the caller's account changes only when the method returns true.
            AccountType acc = account;
            // Stays None unless an Access attribute is parsed, so a file without one is accepted.
            MarketSegmentAccess access = MarketSegmentAccess.None;
            try
            {
                // A missing file is the only early failure; the caller then decides on a fallback.
                if (!File.Exists(fn))
                {
                    EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "ReadMarketSegmentAccountType File " + fn + " not found!");
                    return false;
                }

                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;

                String content = Tools.LoadXmlDocument(fn);

                XmlTextReader xreader = null;
                // Parses the loaded text as a whole document; a null resolver stops external
                // resources from being fetched.
                xreader = new XmlTextReader(content, XmlNodeType.Document, null);
                xreader.XmlResolver = null;

                // Every element named MarketSegment that has attributes is inspected, and later
                // ones overwrite values from earlier ones.
                while (xreader.Read())
                {
                    if (xreader.HasAttributes)
                    {
                        switch (xreader.Name)
                        {
                            case "MarketSegment":
                                while (xreader.MoveToNextAttribute()) { switch (xreader.Name)
                                    {
                                        case "Account":
                                            try {
                                                // Case-insensitive parse; an unknown value is logged
                                                // and the previous account value is kept.
                                                acc = (AccountType)Enum.Parse(typeof(AccountType), xreader.Value, true);
                                            }
                                            catch (Exception ex) {
                                                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadMarketSegmentAccountType"); 
                                            }
                                            break;
                                        case "Access":
                                            try {
                                                access = (MarketSegmentAccess)Enum.Parse(typeof(MarketSegmentAccess), xreader.Value, true);
                                            } catch (Exception ex) {
                                                EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadMarketSegmentAccountType");
                                                // An unparsable Access value counts as Guests, which
                                                // leads to rejection below unless the product is the
                                                // global Wi-Fi package.
                                                access = MarketSegmentAccess.Guests;
                                            }
                                            break;
                                    } }
                                    // Returns from the attributes to the element so the outer Read
                                    // loop continues from there.
                                    xreader.MoveToElement();
                                    break;
                        }
                    }
                }
            }
            catch (Exception ex) { EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadMarketSegmentAccountType"); }

            // Parse exceptions caught above also reach this point, so the result then rests on the
            // values gathered before the error.
            var p = (ProductData)EnvironmentData.GetInstance().Product;
            // Guest-only segments are rejected for products other than the global Wi-Fi package.
            if (!p.IsGlobalWifiPackage && access == MarketSegmentAccess.Guests)
            {
                EnvironmentData.BaseLogger.Log(TraceLevel.Info, "ReadMarketSegmentAccountType Acc=" + acc + "; Access=" + access + Environment.NewLine + "-File " + fn);
                return false;
            }

            EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "ReadMarketSegmentAccountType OK, Acc=" + acc + Environment.NewLine + "-File " + fn);
            // The reference argument is written only on this success path.
            account = acc;
            return true;
        }

        /// <summary>
        /// Read code for country.
        /// </summary>
        private static string ReadCountryCodePLMN(string country, string plmn)
        {
            // Exact, case-sensitive match on "India"; every other country uses its PLMN as the
            // code.
            if (country == "India")
                return "India";
            else
                return plmn;
        }

    }
}
