/*
 * ConnectionMode children sit directly under this element, with no wrapper, and each one becomes a
 * list entry.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Quickstartsdk.Level1.Galrotro;

namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public class SupportedConnectionModes
    {
        [XmlElement(ElementName = "ConnectionMode")]
        public List<ConnectionMode> connectionMode { get; set; }
    }
}
