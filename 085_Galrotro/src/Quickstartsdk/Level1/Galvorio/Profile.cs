/*
 * Holds one connection profile as exchanged in XML. Every setting, flags included, is a string
 * element, so values come through exactly as the device writes them, with no parsing or range
 * checking. ToString renders all fifteen fields as labelled text.
 */
using System.Xml.Serialization;
using System;
using System.Text;

namespace Quickstartsdk.Level1.Galvorio
{
    public class Profile

    {
        /// <summary>
        /// Index of the profile
        /// </summary>
        [XmlElement]
        public string Index { get; set; }

        /// <summary>
        /// Is APN valid
        /// </summary>
        [XmlElement]
        public string IsValid { get; set; }

        /// <summary>
        /// Name of the profile
        /// </summary>
        [XmlElement]
        public string Name { get; set; }

        /// <summary>
        /// Flag for selecting access type
        /// </summary>
        [XmlElement]
        public string ApnIsStatic { get; set; }

        /// <summary>
        /// APN name
        /// </summary>
        [XmlElement]
        public string ApnName { get; set; }

        /// <summary>
        /// Dialup-number
        /// </summary>
        [XmlElement]
        public string DialUpNum { get; set; }

        /// <summary>
        /// Username of dialing
        /// </summary>
        [XmlElement]
        public string Username { get; set; }

        /// <summary>
        /// Password of dialing
        /// </summary>
        [XmlElement]
        public string Password { get; set; }

        /// <summary>
        /// Authentication mode
        /// </summary>
        [XmlElement]
        public string AuthMode { get; set; }

        /// <summary>
        /// Flag for static IP
        /// </summary>
        [XmlElement]
        public string IpIsStatic { get; set; }

        /// <summary>
        /// IP address
        /// </summary>
        [XmlElement]
        public string IpAddress { get; set; }

        /// <summary>
        /// Flag for static DNS
        /// </summary>
        [XmlElement]
        public string DnsIsStatic { get; set; }

        /// <summary>
        /// Primary DNS
        /// </summary>
        [XmlElement]
        public string PrimaryDns { get; set; }

        /// <summary>
        /// Secondary DNS
        /// </summary>
        [XmlElement]
        public string SecondaryDns { get; set; }

        /// <summary>
        /// Read only
        /// </summary>
        [XmlElement]
        public string ReadOnly { get; set; }

        /// <summary>
        /// Writes one "Label - value;" pair per line: Name first, ReadOnly last, and the rest in
        /// alphabetical order. Each line after the first starts with a space. A null field appends
        /// nothing, so Name null with ApnName "web" gives "Profile Name - ;", then " ApnIsStatic -
        /// …;", then " ApnName - web;".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Profile Name - ");
            sb.Append(this.Name);
            // AppendLine adds Environment.NewLine after each semicolon, so the returned text ends
            // with a line break.
            sb.AppendLine(";");
            sb.Append(" ApnIsStatic - ");
            sb.Append(this.ApnIsStatic);
            sb.AppendLine(";");
            sb.Append(" ApnName - ");
            sb.Append(this.ApnName);
            sb.AppendLine(";");
            sb.Append(" AuthMode - ");
            sb.Append(this.AuthMode);
            sb.AppendLine(";");
            sb.Append(" DialUpNum - ");
            sb.Append(this.DialUpNum);
            sb.AppendLine(";");
            sb.Append(" DnsIsStatic - ");
            sb.Append(this.DnsIsStatic);
            sb.AppendLine(";");
            sb.Append(" Index - ");
            sb.Append(this.Index);
            sb.AppendLine(";");
            sb.Append(" IpAddress - ");
            sb.Append(this.IpAddress);
            sb.AppendLine(";");
            sb.Append(" IpIsStatic - ");
            sb.Append(this.IpIsStatic);
            sb.AppendLine(";");
            sb.Append(" IsValid - ");
            sb.Append(this.IsValid);
            sb.AppendLine(";");
            sb.Append(" Password - ");
            sb.Append(this.Password);
            sb.AppendLine(";");
            sb.Append(" PrimaryDns - ");
            sb.Append(this.PrimaryDns);
            sb.AppendLine(";");
            sb.Append(" SecondaryDns - ");
            sb.Append(this.SecondaryDns);
            sb.AppendLine(";");
            sb.Append(" Username - ");
            sb.Append(this.Username);
            sb.AppendLine(";");
            sb.Append(" ReadOnly - ");
            sb.Append(this.ReadOnly);
            sb.AppendLine(";");
            return sb.ToString();
        }

    }

}
