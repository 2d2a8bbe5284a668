/*
 * XML-serializable view option that controls whether group names are shown, defaulting to true,
 * with a ToString for log output.
 */
using System;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.Data
{
    [Serializable]
    public class CustomViewSettings
    {
        [XmlAttribute("ShowGroupNames")]
        public bool ShowGroupNames { get; set; }

        public CustomViewSettings()
        {
            ShowGroupNames = true;
        }

        public override string ToString()
        {
            return " CustomViewSettings ShowGroupNames=" + FormatHandler.TF(ShowGroupNames);
        }
    }
}
