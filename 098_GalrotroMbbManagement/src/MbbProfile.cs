/*
 * Holds the fields of one MBN connection profile. They are either parsed from a stored profile's
 * XML together with its COM object, or left empty for a profile about to be created. Create,
 * Delete and Update hand the object to MbbProfileHelper, which writes the values back as XML and
 * sets IsValid and Error on it. Update reads IsValid afterwards to report success. GetAuthProtocol
 * maps the security enum onto the XML's AuthProtocol text.
 */
using System;
using System.Diagnostics;
using System.Xml;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// A connection profile: the values of its profile XML and the stored profile they came from.
    /// A new profile (second constructor) is stored on the device by Create.
    /// </summary>
    internal class MbbProfile : IMbbProfile
    {
        /// <summary>
        /// Does all the storing, and sets IsValid and Error on this object as it goes.
        /// </summary>
        private readonly MbbProfileHelper m_mbbProfileHelper;

        internal MbbProfile(XmlElement root, MbbProfileHelper profileHelper, IMbnConnectionProfile connectionProfile)
        {
            this.m_mbbProfileHelper = profileHelper;
            this.MbnProfile = connectionProfile;
            this.Error = MbnError.E_MBN_OK;
            this.IsValid = true;

            // Elements are matched by name anywhere below the root, so nested ones such as
            // AccessString inside Context are found too. A missing element gives an empty string,
            // never null.
            this.Name = GetXmlTag(root, "Name");
            this.Description = GetXmlTag(root, "Description");
            this.IconFilePath = GetXmlTag(root, "ICONFilePath");
            this.ProfileCreationType = GetXmlTag(root, "ProfileCreationType");
            this.SubscriberId = GetXmlTag(root, "SubscriberID");
            this.HomeProviderName = GetXmlTag(root, "HomeProviderName");
            this.ConnectionMode = GetXmlTag(root, "ConnectionMode");
            this.AccessString = GetXmlTag(root, "AccessString");
            this.UserName = GetXmlTag(root, "UserName");
            this.Password = GetXmlTag(root, "Password");
            this.Compression = GetXmlTag(root, "Compression");
            this.AuthProtocol = GetXmlTag(root, "AuthProtocol");
            bool isDefault;
            // Only text that bool.TryParse accepts as true sets this: "true" or "True" gives true,
            // while a missing element or "1" gives false.
            this.IsDefault = bool.TryParse(GetXmlTag(root, "IsDefault"), out isDefault) && isDefault;
        }

        internal MbbProfile(MbbProfileHelper profileHelper)
        {
            // MbnProfile stays null here; such a profile is meant for Create, which does not use
            // it.
            this.m_mbbProfileHelper = profileHelper;
            this.Error = MbnError.E_MBN_OK;
            this.IsValid = true;

            // Empty values let GenProfileXml keep the template's defaults on a create, for the
            // elements where the template has one.
            this.Name = string.Empty;
            this.Description = string.Empty;
            this.IconFilePath = string.Empty;
            this.ProfileCreationType = string.Empty;
            this.SubscriberId = string.Empty;
            this.HomeProviderName = string.Empty;
            this.ConnectionMode = string.Empty;
            this.AccessString = string.Empty;
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.Compression = string.Empty;
            this.AuthProtocol = string.Empty;
        }

        public string Name { get; internal set; }
        internal string Description { get; set; }
        internal string IconFilePath { get; set; }
        internal string ProfileCreationType { get; set; }
        internal string SubscriberId { get; set; }
        internal string HomeProviderName { get; set; }
        internal string ConnectionMode { get; set; }
        internal string AccessString { get; set; }
        internal string UserName { get; set; }
        internal string Password { get; set; }
        internal string Compression { get; set; }
        internal string AuthProtocol { get; set; }
        public bool IsDefault { get; internal set; }
        internal IMbnConnectionProfile MbnProfile { get; private set; }
        public bool IsValid { get; internal set; }
        public MbnError Error { get; internal set; }

        internal void Create()
        {
            this.m_mbbProfileHelper.CreateProfile(this);
        }

        internal void Delete()
        {
            this.m_mbbProfileHelper.DeleteProfile(this);
        }

        /// <summary>
        /// Stores the values when they differ from the profile's, or always while a user name is
        /// set (the stored password cannot be compared). False when storing failed.
        /// </summary>
        public bool Update(string apn, string user, string password, MbbSecurityType security, bool isDefault)
        {
            MbbLogger.LogMessage(TraceLevel.Info, string.Format("MbbProfile.Update() => apn: {0}; user: {1}; security: {2}", apn, user, security));
            // Example: a stored profile with apn "internet", no user, "NONE" and IsDefault true.
            // Calling Update with those values and MbbSecurityType.None writes nothing and returns
            // true.
            bool isEqual = this.AccessString == apn
                && this.UserName == user
                && this.AuthProtocol == GetAuthProtocol(security)
                && this.IsDefault == isDefault;

            // UserName here is the stored one, read before the assignment below.
            if (this.UserName.Length > 0 || !isEqual)
            {
                this.AccessString = apn;
                this.UserName = user;
                this.Password = password;
                this.AuthProtocol = GetAuthProtocol(security);
                this.IsDefault = isDefault;
                // UpdateProfile first sets IsValid true and then false if storing fails, so the
                // check below sees only this attempt's result.
                this.m_mbbProfileHelper.UpdateProfile(this);
                if (!this.IsValid)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary> The AuthProtocol value of the profile XML for a security type. </summary>
        internal static string GetAuthProtocol(MbbSecurityType security)
        {
            // Example: Pap gives "PAP". An unlisted value gives empty, which drops the
            // AuthProtocol element on an update and keeps the template's CHAP on a create.
            switch (security)
            {
                case MbbSecurityType.None: return "NONE";
                case MbbSecurityType.Pap: return "PAP";
                case MbbSecurityType.Chap: return "CHAP";
                case MbbSecurityType.MsChap: return "MsCHAPv2";
                default: return string.Empty;
            }
        }

        public override string ToString()
        {
            // The password is left out, so the string can go to the log.
            return string.Format("MbbProfile Name:{0};IsValid:{1};AccessString:{2};AuthProtocol:{3};IsDefault:{4};UserName:{5}",
                this.Name, this.IsValid, this.AccessString, this.AuthProtocol, this.IsDefault, this.UserName);
        }

        /// <summary> Text of the first element of that name, empty when there is none. </summary>
        private static string GetXmlTag(XmlElement root, string tagName)
        {
            // GetElementsByTagName searches all descendants in document order, so the first match
            // wins when a name repeats.
            XmlNodeList nodes = root.GetElementsByTagName(tagName);
            return nodes.Count > 0 ? nodes[0].InnerText : string.Empty;
        }
    }
}
