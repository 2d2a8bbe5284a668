/*
 * Round-trips four text fields to and from an XML string with XmlSerializer, under the root
 * element FakePdu; both converters turn every exception into a null return, so callers must check
 * for null.
 */
using System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.Devices.Enumeration;
using System.Runtime.CompilerServices;
using Windows.System.Threading;
using System.IO;
using System.Xml.Serialization;

namespace MbnsdkWinRtWrapper
{
    [XmlRoot(ElementName="FakePdu")]
    public class FakePdu
    {
        public string Content { get; set; }
        public string Phone { get; set; }
        public string Date { get; set; }
        public string Smsc { get; set; }

        /// <summary>
        /// Properties left null are omitted from the XML and come back null after
        /// ConvertFromString.
        /// </summary>
        public static string ConvertToString(FakePdu fakePdu)
        {
            try
            {
                using (StringWriter writer = new StringWriter())
                {
                    XmlSerializer xSer = new XmlSerializer(typeof(FakePdu));
                    xSer.Serialize(writer, fakePdu);
                    return writer.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A null input makes the StringReader constructor throw, and malformed XML or another root
        /// element makes Deserialize throw; either way the result is null.
        /// </summary>
        public static FakePdu ConvertFromString(string encodedString)
        {
            try
            {
                using (StringReader reader = new StringReader(encodedString))
                {
                    XmlSerializer xSer = new XmlSerializer(typeof(FakePdu));
                    FakePdu response = xSer.Deserialize(reader) as FakePdu;
                    return response;
                }
            }
            catch (Exception)
            {
                return null; 
            }
        }
    }
}
