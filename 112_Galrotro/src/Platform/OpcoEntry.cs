/*
 * Holds one operator entry as XmlSerializer maps it. CcMnc, the names, the country and the SMSC
 * fields bind to XML attributes, while RcvrOpcos and Locs, which have no attribute mapping, bind
 * to child elements. Setters pass text through FormatHandler.Check, and the numeric code is
 * range-checked. Getters add handling for India: a fixed partner name and an empty SMSC.
 * CorrectOpcoId maps an IMSI to a receiving operator ID through RcvrOpcos.
 */
namespace Galrotro.Platform {
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    using Galrotro.Base.Contracts;
    using Galrotro.Common;
    using Galrotro.LogEngine;

    [Serializable]
    public sealed class OpcoEntry {
        public const string COUNTRY_Greece = "Greece";
        public const string COUNTRY_INDIA = "India";
        public const string COUNTRY_AUSTRALIA = "Australia";
        public const string PARTNERNAME_INDIA = "Galrotro India";

        private int plmn;
        private string partnerName;
        private string country;
        private string smscPhoneNumber;
        private string smscPhonePrefix;
        private string smscTrunkPrefix;

        /// <summary>
        /// Defaults are empty texts, trunk prefix "0" and local numbers displayed, plus an empty
        /// Localisations, so the localized lookups in PartnerName and FullPartnerName have an
        /// object to use.
        /// </summary>
        public OpcoEntry() {
            partnerName = string.Empty;
            country = string.Empty;
            smscPhoneNumber = string.Empty;
            smscPhonePrefix = string.Empty;
            smscTrunkPrefix = "0";
            DisplayLocalNumber = true;
            Locs = new Localisations();
        }

        public override string ToString() {
            string rcvrOpcosText = string.Empty;
            string locsText = string.Empty;
            if (RcvrOpcos != null)
                rcvrOpcosText =" ->" + RcvrOpcos.ToString();
            if (Locs != null) 
                locsText = " ->" + Locs.ToString();

            return "PLMN=" + plmn.ToString()+ " " + partnerName + " " + country
                + " SMSC=" + smscPhonePrefix + "-" + smscTrunkPrefix + "-" + smscPhoneNumber
                + " LocalNb=" + FormatHandler.TF(DisplayLocalNumber) + rcvrOpcosText + locsText;
        }

        /// <summary>
        /// The merged country code and network code (PLMN).
        /// </summary>
        [XmlAttribute("CCMNC")]
        public int CcMnc {
            get { return plmn; }
            set {
                // Accepts 0 through 999999999; any other value, for example -1, is logged and then
                // thrown.
                if (value >= 0 && value <= 999999999) {
                    plmn = value;
                    return;
                }
                string s = "CcMnc " + value.ToString() + " is wrong.";
                EnvironmentData.BaseLogger.Log(TraceLevel.Error, s);
                throw new ArgumentOutOfRangeException("value", s);
            }
        }

        /// <summary>
        /// The XML name: Opco. For India a fixed partner name is returned.
        /// </summary>
        [XmlAttribute("Opco")]
        public string PartnerName {
            get {
                // For India the fixed name is returned, and because XmlSerializer reads this
                // getter, that name is also what gets written out.
                if (country == COUNTRY_INDIA) {
                    return PARTNERNAME_INDIA;
                }
                // Otherwise the text is looked up under "Opco" in Locs, passing the stored name
                // along.
                return Locs.ReadLocalizedText("Opco", partnerName);
            }
            set { partnerName = FormatHandler.Check(value, FormatType.Text); }
        }

        [XmlAttribute("Country")]
        public string Country {
            get { return country; }
            set { country = FormatHandler.Check(value, FormatType.Text); }
        }

        [XmlAttribute("Phone")]
        public string SmscPhoneNumber {
            get { return smscPhoneNumber; }
            set { smscPhoneNumber = FormatHandler.Check(value, FormatType.TelNumber); }
        }

        [XmlAttribute("PhonePrefix")]
        public string SmscPhonePrefix {
            get { return smscPhonePrefix; }
            set { smscPhonePrefix = FormatHandler.Check(value, FormatType.SmscPhonePrefix); }
        }

        [XmlAttribute("TrunkPrefix")]
        public string SmscTrunkPrefix {
            get { return smscTrunkPrefix; }
            set { smscTrunkPrefix = FormatHandler.Check(value, FormatType.SmscTrunkPrefix,true); }
        }

        [XmlAttribute("DisplayLocalNumber")]
        public bool DisplayLocalNumber { get; set; }

        public GenericProperties RcvrOpcos { get; set; }
        public Localisations Locs { get; set; }

        /// <summary>
        /// Zero-padded to at least five digits: 1234 gives "01234", while 123456 stays "123456".
        /// Having no setter, it is skipped by XmlSerializer.
        /// </summary>
        public string PLMN {
            get { return plmn.ToString("D5"); }
        }

        [XmlIgnore]
        public string FullPartnerName {
            // Same lookup as PartnerName, without the India override.
            get { return this.Locs.ReadLocalizedText("Opco", partnerName); }
        }

        [XmlIgnore]
        public string SmsC {
            get {
                if (country == COUNTRY_INDIA) {
                    return string.Empty;
                }
                // Prefix and number are joined directly, for example "+12" and "3456" give
                // "+123456".
                return SmscPhonePrefix + SmscPhoneNumber;
            }
        }

        /// <summary>
        /// Example: a receiver key "12345" with value "67890" maps IMSI "1234500001" to "67890". A
        /// null IMSI also falls through to the CcMnc result.
        /// </summary>
        public string CorrectOpcoId(string imsi) {
            if (imsi != null && RcvrOpcos != null) {
                // The first receiver key that is a prefix of the IMSI wins, so the order of
                // entries matters. A null RcvrOpcos falls back to CC+MNC.
                foreach (GenericProperty gp in RcvrOpcos) {
                    if (imsi.StartsWith(gp.Key, StringComparison.Ordinal)) {
                        EnvironmentData.BaseLogger.Log(TraceLevel.Info, "CorrectOpcoId Imsi={0} Receiver={1}", imsi, gp.Val);
                        return gp.Val;
                    }
                }
            }
            // The fallback is CcMnc without padding, so 1234 gives "1234", not the PLMN form
            // "01234".
            EnvironmentData.BaseLogger.Log(TraceLevel.Info, "CorrectOpcoId Imsi={0} CcMnc={1}", imsi, CcMnc.ToString()); 
            return CcMnc.ToString();
        }
    }
}
