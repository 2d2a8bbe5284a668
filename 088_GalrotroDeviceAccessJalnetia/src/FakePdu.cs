using System;
using System.IO;
using System.Xml.Serialization;

namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// A plain-text message in the form the SDKs exchange it instead of a PDU: its text, phone
    /// number, date and service centre serialized as a "FakePdu" XML element (the form the Mbnsdk
    /// helper, MbnsdkWinRtWrapper.FakePdu, reads and writes).
    /// </summary>
    [XmlRoot(ElementName = "FakePdu")]
    public class FakePdu
    {
        public string Content { get; set; }
        public string Phone { get; set; }
        public string Date { get; set; }
        public string Smsc { get; set; }

        /// <summary>
        /// Returns null when the message cannot be serialized.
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
        /// Returns null for malformed XML and for a root that is not FakePdu.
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
