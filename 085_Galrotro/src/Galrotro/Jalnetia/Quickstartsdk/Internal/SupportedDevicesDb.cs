/*
 * Describes the XML shape of the list of supported devices and loads that list from a fixed file
 * when a DevicesDatabase is created. Each QsDevice entry holds one device's identity, its API kind
 * and URI, and a few capability flags.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace Galrotro.Jalnetia.Quickstartsdk.Internal
{
    [XmlRoot(ElementName = "SupportedDevicesDb")]
    public class SupportedDevicesDb
    {
        [XmlArray]
        public List<QsDevice> devicesDb { get; set; }
    }

    public class QsDevice
    {
        [XmlElement]
        public string Manufacturer { get; set; }
        [XmlElement]
        public string Model { get; set; }
        [XmlElement]
        public ApiType Api { get; set; }
        [XmlElement]
        public string ApiUri { get; set; }
        [XmlElement]
        public string DeviceId { get; set; }

        /// <summary>
        /// This property has no attribute, but XmlSerializer still reads and writes public settable
        /// properties as elements named after the property.
        /// </summary>
        public Galrotro.Jalnetia.Contracts.JalnetiaRadioAccessPreference SupportedRadioAccessPreference { get; set; }

        [XmlElement]
        public bool SecurityEnabled { get; set; }
        [XmlElement]
        public bool IsWiFiAvailable { get; set; }
    }

    public class DevicesDatabase
    {
        internal List<QsDevice> SupportedDevices { get; private set; }

        public DevicesDatabase()
        {
            XmlRootAttribute root = new XmlRootAttribute("SupportedDevicesDb");
            // The root override makes the expected file layout a SupportedDevicesDb element that
            // directly contains QsDevice elements. The SupportedDevicesDb class would instead
            // expect them wrapped in a devicesDb element.
            XmlSerializer serializer = new XmlSerializer(typeof(List<QsDevice>), root);
            // The path is relative to the process's current directory. A missing file makes the
            // constructor throw.
            using (FileStream stream = new FileStream(".\\Jalnetia\\Quickstartsdk\\QuickStartDevices.xml", FileMode.Open, FileAccess.Read))
            {
                SupportedDevices = (List<QsDevice>)serializer.Deserialize(stream);
            }
        }
    }
}
