/*
 * Turns a device's XML profile list into the SDK's profile objects, and defines the XML request
 * shapes used to change profiles. XmlSerializer fills GalvorioProfileResponse from a "response"
 * element. Convert then walks Profiles and copies each Profile into a QsProfile: GetSecurity turns
 * the AuthMode string into authentication flags, and the entry whose Index equals CurrentProfile
 * is marked current. Both request classes serialize under a "request" root. Profile is the element
 * type shared by the response and GalvorioProfileRequest, and its ToString lists every field,
 * password included, as "Field - value;" lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Galrotro.Jalnetia.Quickstartsdk.Internal;


namespace Galrotro.Jalnetia.Quickstartsdk.Galvorio
{
    
    /// <summary>
    /// The root is named "response". The other elements take their property names, and each array
    /// item is a "Profile" element, named after the element type by default, so the incoming tags
    /// must match exactly.
    /// </summary>
    [XmlRoot(ElementName = "response")]
    public class GalvorioProfileResponse
    {
        /// <summary>
        /// Compared as text with Profile.Index, so "1" and "01" count as different profiles.
        /// </summary>
        [XmlElement]
        public string CurrentProfile { get; set; }

        [XmlArray]
        public Profile[] Profiles { get; set; }

        /// <summary>
        /// Returns one QsProfile per entry, in array order, and an empty array gives an empty list.
        /// Profiles must be non-null because it is enumerated directly. DialUpNum, IsValid,
        /// ReadOnly and the static flags are not copied.
        /// </summary>
        public List<QsProfile> Convert()
        {
            var retVal = new List<QsProfile>();
            
            foreach (var item in Profiles)
            {
                var newItem = new QsProfile();
                newItem.APN = item.ApnName;
                newItem.Authentication = GetSecurity(item.AuthMode);
                newItem.IpAddress = item.IpAddress;
                newItem.Name = item.Name;
                newItem.Password = item.Password;
                newItem.PrimaryDNS = item.PrimaryDns;
                newItem.SecondaryDNS = item.SecondaryDns;
                newItem.UserName = item.Username;

                // A null CurrentProfile matches no entry, so every profile gets False. A null
                // Index throws here, because Equals is called on it.
                if (item.Index.Equals(CurrentProfile))
                {
                    newItem.IsCurrent = QsBool.True;
                }
                else
                {
                    newItem.IsCurrent = QsBool.False;
                }

                retVal.Add(newItem);
            }

            return retVal;
        }

        /// <summary>
        /// Splits the code list on commas and ORs in one flag per code: "1" adds PAP, "2" adds
        /// CHAP, and other codes are ignored. For example, "1,2" gives PAP|CHAP. Items are not
        /// trimmed, so "1, 2" yields only PAP. A null string throws at Split.
        /// </summary>
        private QuickStartAuthenticationMode GetSecurity(string secStr)
        {
            var retVal = QuickStartAuthenticationMode.None;
            var secs = secStr.Split(',');
            foreach (var sec in secs)
            { 
                    switch (sec)
                {
                    case "1":
                        retVal |= QuickStartAuthenticationMode.PAP;
                        break;
                    case "2":
                        retVal |= QuickStartAuthenticationMode.CHAP;
                        break;
                }
            }
            return retVal;
        }
    }

    /// <summary>
    /// XmlSerializer leaves out null string properties, so only the action elements that have been
    /// set appear under the "request" root.
    /// </summary>
    [XmlRoot(ElementName = "request")]
    public class GalvorioProfileRequest
    {
        [XmlElement]
        public string Delete { get; set; }

        [XmlElement]
        public string SetDefault { get; set; }

        [XmlElement]
        public string Modify { get; set; }

        [XmlElement(ElementName = "Profile")]
        public Profile ProfileToSet { get; set; }

        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }

    /// <summary>
    /// Same root and action elements as GalvorioProfileRequest, without the Profile element.
    /// </summary>
    [XmlRoot(ElementName = "request")]
    public class GalvorioSelectOrDeleteProfileRequest 
    {
        [XmlElement]
        public string Delete { get; set; }

        [XmlElement]
        public string SetDefault { get; set; }

        [XmlElement]
        public string Modify { get; set; }

        [XmlElement(ElementName = "token")]
        public string Token { get; set; }
    }

    /// <summary>
    /// Every field stays the raw XML text, flags and numbers included;
    /// GalvorioProfileResponse.Convert does the interpreting.
    /// </summary>
    public class Profile
    {
        [XmlElement]
        public string Index { get; set; }

        [XmlElement]
        public string IsValid { get; set; }

        [XmlElement]
        public string Name { get; set; }

        [XmlElement]
        public string ApnIsStatic { get; set; }

        [XmlElement]
        public string ApnName { get; set; }

        [XmlElement]
        public string DialUpNum { get; set; }

        [XmlElement]
        public string Username { get; set; }

        [XmlElement]
        public string Password { get; set; }

        [XmlElement]
        public string AuthMode { get; set; }

        [XmlElement]
        public string IpIsStatic { get; set; }

        [XmlElement]
        public string IpAddress { get; set; }

        [XmlElement]
        public string DnsIsStatic { get; set; }

        [XmlElement]
        public string PrimaryDns { get; set; }

        [XmlElement]
        public string SecondaryDns { get; set; }

        [XmlElement]
        public string ReadOnly { get; set; }

        /// <summary>
        /// A null field appends nothing, so it shows as an empty value between the dash and the
        /// semicolon. AppendLine ends every entry with Environment.NewLine.
        /// </summary>
        public override string ToString()
        {

            var sb = new StringBuilder();
            sb.Append("Profile Name - ");
            sb.Append(Name); 
            sb.AppendLine(";");

            sb.Append(" ApnIsStatic - ");           
            sb.Append(ApnIsStatic);
            sb.AppendLine(";");

            sb.Append(" ApnName - ");            
            sb.Append(ApnName);
            sb.AppendLine(";");

            sb.Append(" AuthMode - ");            
            sb.Append(AuthMode);          
            sb.AppendLine(";");

            sb.Append(" DialUpNum - ");            
            sb.Append(DialUpNum);
            sb.AppendLine(";");

            sb.Append(" DnsIsStatic - ");           
            sb.Append(DnsIsStatic);
            sb.AppendLine(";");

            sb.Append(" Index - "); 
           
            sb.Append(Index);
            sb.AppendLine(";");

            sb.Append(" IpAddress - ");          
            sb.Append(IpAddress);
            sb.AppendLine(";");

            sb.Append(" IpIsStatic - ");           
            sb.Append(IpIsStatic);
            sb.AppendLine(";");

            sb.Append(" IsValid - ");         
            sb.Append(IsValid);
            sb.AppendLine(";");

            sb.Append(" Password - ");         
            sb.Append(Password);
            sb.AppendLine(";"); 

            sb.Append(" PrimaryDns - ");           
            sb.Append(PrimaryDns);
            sb.AppendLine(";");

            sb.Append(" SecondaryDns - ");
            
            sb.Append(SecondaryDns);
            sb.AppendLine(";");

            sb.Append(" Username - ");
            
            sb.Append(Username);
            sb.AppendLine(";");

            sb.Append(" ReadOnly - ");
            
            sb.Append(ReadOnly);
            sb.AppendLine(";");

            return sb.ToString();
        }
    }
}
