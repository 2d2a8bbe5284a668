/*
 * Represents one mobile broadband connection profile as a set of string fields, built either from
 * an XML element or blank, and passes create, update and delete work to an MbbProfileHelper. The
 * XML constructor reads each field by tag name, while the blank constructor sets every string to
 * empty. Callers then edit fields and call Create or Update. Update(apn, …) compares the wanted
 * APN, user name, auth protocol and default flag with the stored ones, writes through the helper
 * only when needed, and reports failure through IsValid. The AutoConnectSettings setter keeps
 * ConnectionMode in step with the chosen setting.
 */
using System;
using MbnApi;
using System.Xml;
using System.Diagnostics;
using System.Text;

namespace MbnHelper
{
    internal class MbbProfile
    {
        public string Name { get; internal set; }
        internal string IconFilePath { get; set; }
        internal string Description { get; set; }
        public bool IsDefault { get; internal set; }
        /// <summary>
        /// Setting this also rewrites ConnectionMode: Manual gives "manual", Auto gives "auto",
        /// Auto_Home gives "auto-home", and any other value gives an empty string. Both
        /// constructors assign the backing field directly, so they do not change ConnectionMode
        /// this way.
        /// </summary>
        internal MbbProfileAutoConnectSettings AutoConnectSettings
        {
            set
            {
                m_AutoConnectSettings = value;
                switch (value)
                {
                    case MbbProfileAutoConnectSettings.Manual:
                        ConnectionMode = "manual";
                        break;
                    case MbbProfileAutoConnectSettings.Auto:
                        ConnectionMode = "auto";
                        break;
                    case MbbProfileAutoConnectSettings.Auto_Home:
                        ConnectionMode = "auto-home";
                        break;
                    default:
                        ConnectionMode = string.Empty;
                        break;
                }
            }
            get
            {
                return m_AutoConnectSettings;
            }
        }
        /// <summary>
        /// Only the AutoConnectSettings setter and the constructors write this. In an XML-built
        /// profile it holds the raw tag text and need not match AutoConnectSettings, which stays
        /// Manual.
        /// </summary>
        internal string ConnectionMode { get; private set; }
        internal string SimIccId { get; set; }
        internal string SubscriberId { get; set; }
        internal string AccessString { get; set; }
        internal string AuthProtocol { get; set; }
        internal string Compression { get; set; }
        internal string HomeProviderName { get; set; }

        internal string ProfileCreationType { get; set; }

        internal string UserName { get; set; }
        internal string Password { get; set; }
        internal IMbnConnectionProfile MbnProfile { get; private set; }

        /// <summary>
        /// Null for a profile built with the helper-only constructor, in which case ToString
        /// appends nothing for it.
        /// </summary>
        private readonly XmlElement m_xmlRoot;

        private MbbProfileAutoConnectSettings m_AutoConnectSettings;
        private readonly MbbProfileHelper m_mbbProfileHelper;


        /// <summary>
        /// A missing tag yields an empty string, so no string field is null afterwards. IsDefault
        /// is false unless the tag text parses as a boolean. The XML is never read for
        /// AutoConnectSettings.
        /// </summary>
        internal MbbProfile(XmlElement root, MbbProfileHelper profileHelper, IMbnConnectionProfile connectionProfile)
        {
            this.m_xmlRoot = root;
            this.m_mbbProfileHelper = profileHelper;
            this.MbnProfile = connectionProfile;

            //Set Defaults first:
            this.m_AutoConnectSettings = MbbProfileAutoConnectSettings.Manual;
            this.Error = MbnError.E_MBN_OK;
            this.IsValid = true;

            this.Name = GetXMLTag(root, "Name");
            this.Description = GetXMLTag(root, "Description");
            this.IconFilePath = GetXMLTag(root, "ICONFilePath");
            this.ProfileCreationType = GetXMLTag(root, "ProfileCreationType");
            this.SubscriberId = GetXMLTag(root, "SubscriberID");
            this.SimIccId = GetXMLTag(root, "SimIccID");
            this.HomeProviderName = GetXMLTag(root, "HomeProviderName");
            this.ConnectionMode = GetXMLTag(root, "ConnectionMode");
            this.AccessString = GetXMLTag(root, "AccessString");
            this.UserName = GetXMLTag(root, "UserName");
            this.Password = GetXMLTag(root, "Password");
            this.Compression = GetXMLTag(root, "Compression");
            this.AuthProtocol = GetXMLTag(root, "AuthProtocol");
            this.IsDefault = GetXMLTagBool(root, "IsDefault");
        }

        /// <summary>
        /// Builds a blank profile with every string field empty, no XML root and no connection
        /// profile, ready to be filled in and passed to Create.
        /// </summary>
        internal MbbProfile(MbbProfileHelper profileHelper)
        {
            this.m_mbbProfileHelper = profileHelper;

            //Set Defaults first:
            this.m_AutoConnectSettings = MbbProfileAutoConnectSettings.Manual;

            this.AccessString = string.Empty;
            this.AuthProtocol = string.Empty;
            this.Compression = string.Empty;
            this.ConnectionMode = string.Empty;
            this.Description = string.Empty;
            this.Error = MbnError.E_MBN_OK;

            this.HomeProviderName = string.Empty;
            this.IconFilePath = string.Empty;
            this.IsDefault = false;
            this.IsValid = true;

            this.Name = string.Empty;
            this.Password = string.Empty;
            this.ProfileCreationType = string.Empty;
            this.SimIccId = string.Empty;
            this.SubscriberId = string.Empty;
            this.UserName = string.Empty;
        }

        /// <summary>
        /// Returns false only when the security type has no mapped protocol name, and in that case
        /// AuthProtocol becomes empty.
        /// </summary>
        internal bool Set(MbbSecurityType security)
        {
            this.AuthProtocol = GenAuthProtocolValue(security);
            return (this.AuthProtocol.Length > 0 ? true : false);
        }

        /// <summary>
        /// Any value outside the four listed members maps to an empty string, which Set and IsEqual
        /// both depend on.
        /// </summary>
        private static string GenAuthProtocolValue(MbbSecurityType security)
        {
            switch (security)
            {
                case MbbSecurityType.None: return "NONE";
                case MbbSecurityType.Pap: return "PAP";
                case MbbSecurityType.Chap: return "CHAP";
                case MbbSecurityType.MsChapV2: return "MsCHAPv2";
                default: return string.Empty;
            }
        }

        internal void Update()
        {
            this.m_mbbProfileHelper.UpdateProfile(this);
        }

        internal void Create()
        {
            this.m_mbbProfileHelper.CreateProfile(this);
        }

        /// <summary>
        /// Any exception from the helper is discarded, so Delete returns normally whether or not
        /// the helper succeeded.
        /// </summary>
        internal void Delete()
        {
            try
            {
                this.m_mbbProfileHelper.DeleteProfile(this);
            }
            catch (Exception ex) { ex.GetBaseException(); }
        }

        /// <summary>
        /// Always empty for a profile.
        /// </summary>
        public string DeviceId { get { return string.Empty; } }
        public bool IsValid { get; internal set; }
        public MbnError Error { get; internal set; }

        /// <summary>
        /// Writes through the helper when the stored user name is non-empty or any compared field
        /// differs. For example, with stored UserName "" and a matching APN, protocol and default
        /// flag, nothing is written and true is returned. Otherwise all five fields are
        /// overwritten, Update() runs, and false is returned if IsValid is false afterwards.
        /// </summary>
        public bool Update(string apn, string user, string password, MbbSecurityType security, bool isDefault)
        {
            MbnHelperLogger.Log(TraceLevel.Info, string.Format("CheckAndUpdate() => apn: {0}; user: {1}; security: {2}"
                , apn, user, security.ToString()));

            bool isEqual = IsEqual(apn, user, security, isDefault);

            //Handle the case we did not get updated username
            if (this.UserName.Length > 0 || (!isEqual))
            {
                //Just update all the fields 
                this.AccessString = apn;
                this.UserName = user;
                this.Password = password;
                this.AuthProtocol = GenAuthProtocolValue(security);
                this.IsDefault = isDefault;

                this.Update();

                if (!IsValid)
                {
                    return false;
                }
            }

            MbnHelperLogger.Log(TraceLevel.Info, "*MBN P.CheckAndUpdate() equal => " + isEqual);
            return true;
        }

        /// <summary>
        /// Compares the APN, the user name, the generated protocol text and the default flag. The
        /// password is not part of the comparison.
        /// </summary>
        private bool IsEqual(string apn, string user, MbbSecurityType security, bool isDefault)
        {
            return ((this.AccessString == apn) &&
                (this.UserName == user) &&
                (this.AuthProtocol == GenAuthProtocolValue(security)) &&
                (this.IsDefault == isDefault));
        }

        public override string ToString()
        {
			StringBuilder sBuilder = new StringBuilder();

			sBuilder.Append("MbbProfile ");
			sBuilder.Append("Name:");
			sBuilder.Append(this.Name);
            sBuilder.Append(";IsValid:");
            sBuilder.Append(this.IsValid);
            sBuilder.Append(";AccessString:");
            sBuilder.Append(this.AccessString);
            sBuilder.Append(";HomeProviderName:");
            sBuilder.Append(this.HomeProviderName);
            sBuilder.Append(";SimIccID:");
            sBuilder.Append(this.SimIccId);
            sBuilder.Append(";SubscriberID:");
            // AppendLine here and after IconFilePath splits the result into three lines.
            sBuilder.AppendLine(this.SubscriberId);

            sBuilder.Append(";AuthProtocol:");
            sBuilder.Append(this.AuthProtocol);
            sBuilder.Append(";AutoConnectSettings:");
            sBuilder.Append(this.AutoConnectSettings);
            sBuilder.Append(";Compression:");
            sBuilder.Append(this.Compression);
            sBuilder.Append(";ConnectionMode:");
            sBuilder.Append(this.ConnectionMode);
            sBuilder.Append(";Description:");
            sBuilder.Append(this.Description);
            sBuilder.Append(";IconFilePath:");
            sBuilder.AppendLine(this.IconFilePath);

            sBuilder.Append(";IsDefault:");
            sBuilder.Append(this.IsDefault);
            sBuilder.Append(";UserName:");
            sBuilder.Append(this.UserName);
            sBuilder.Append(";Password:");
            sBuilder.Append(this.Password);

            sBuilder.Append(";ProfileCreationType:");
            sBuilder.Append(this.ProfileCreationType);
            sBuilder.Append(";Root:");
            // Appends the element's ToString result, not its XML content.
            sBuilder.Append(this.m_xmlRoot);

            return sBuilder.ToString();
        }

		#region Private - Utilities

		/// <summary>
		/// GetElementsByTagName searches every descendant of root, not just direct children, so a
		/// matching tag at any depth counts.
		/// </summary>
		private string GetXMLTag(XmlElement root, string TagName)
        {
            XmlNodeList Nodes = root.GetElementsByTagName(TagName);
            if (Nodes.Count > 0)
            {
                // This returns InnerXml, so markup inside the tag comes back as escaped text such
                // as &amp;. If the tag appears more than once, only the first one is used.
                return Nodes[0].InnerXml;
            }

            return string.Empty;
        }

        /// <summary>
        /// Convert.ToBoolean accepts only "true" or "false", ignoring case and surrounding
        /// whitespace. Other text such as "1" throws FormatException, which is caught, so the
        /// result is false.
        /// </summary>
        private bool GetXMLTagBool(XmlElement root, string TagName)
        {
            string XMLTag = GetXMLTag(root, TagName);
            if (XMLTag.Length > 0)
            {
                try
                {
                    return Convert.ToBoolean(XMLTag);
                }
                catch (Exception e)
                {
                    e.GetBaseException();
                }
            }
            return false;
        }

		#endregion

	}
}
