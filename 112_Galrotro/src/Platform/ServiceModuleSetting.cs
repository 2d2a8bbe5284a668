/*
 * Holds a service type and two display flags that serialize as XML attributes, and renders them as
 * a one-line text summary.
 */
using Galrotro.Data;
using Galrotro.Common;
using System.Xml.Serialization;
using System;

namespace Galrotro.Platform
{
    public class ServiceModuleSetting
    {
        [XmlAttribute("ShowThroughput")]
        public bool ShowThroughput { get; set; }

        [XmlAttribute("ShowVolume")]
        public bool ShowVolume { get; set; }

        [XmlAttribute("ServiceType")]
        public ServiceType ServiceType { get; set; }

        /// <summary>
        /// XmlSerializer uses this constructor, so attributes absent from the XML leave both flags
        /// on and the type Unknown.
        /// </summary>
        public ServiceModuleSetting()
        {
            ShowThroughput = true;
            ShowVolume = true;
            ServiceType = ServiceType.Unknown;
        }

        public override string ToString()
        {
            // Ends with a newline, so summaries of several settings can be joined one per line.
            return " ServiceModuleSetting ServiceType=" + ServiceType + "; ShowThroughput=" + FormatHandler.TF(ShowThroughput) + "; ShowVolume=" + FormatHandler.TF(ShowVolume) + Environment.NewLine;
        }
    }
}
