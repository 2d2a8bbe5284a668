using System;
using System.IO;
using System.Xml.Serialization;

namespace Quickstartsdk.Level0
{
    /// <summary>
    /// A short message in plain fields, handed to and from the host as XML in place of a PDU string
    /// (the host's device layer reads and writes the same FakePdu XML).
    /// </summary>
    [XmlRoot(ElementName = "FakePdu")]
    public class FakePdu
    {
        public string Content { get; set; }
        public string Phone { get; set; }
        public string Date { get; set; }
        public string Smsc { get; set; }

        /// <summary>
        /// Returns the XML of the message, or null when it cannot be written.
        /// </summary>
        public static string ConvertToString(FakePdu fakePdu)
        {
            try
            {
                using (StringWriter writer = new StringWriter())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(FakePdu));
                    serializer.Serialize(writer, fakePdu);
                    return writer.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the message of the XML, or null when the text is no FakePdu XML.
        /// </summary>
        public static FakePdu ConvertFromString(string encodedString)
        {
            try
            {
                using (StringReader reader = new StringReader(encodedString))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(FakePdu));
                    return serializer.Deserialize(reader) as FakePdu;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
