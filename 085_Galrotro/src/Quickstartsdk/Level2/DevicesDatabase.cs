using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Quickstartsdk.Level2
{
    /// <summary>
    /// Container class for supported devices.
    /// </summary>
    internal class DevicesDatabase
    {
        /// <summary>
        /// Enumerable containing the devices supported by the quickstart sdk.
        /// </summary>
        internal List<Device> SupportedDevices { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesDatabase"/> class.
        /// Initializes the supported devices.
        /// </summary>
        internal DevicesDatabase()
        {
            // The XML root element must be named SupportedDevices; without this attribute the
            // serializer expects the default list root name and rejects the file.
            XmlRootAttribute xmlRootAttribute = new XmlRootAttribute("SupportedDevices");
            XmlSerializer serializer = new XmlSerializer(typeof(List<Device>), xmlRootAttribute);
            // The relative path resolves against the process working directory, not the assembly
            // folder. FileMode.Open throws if the file is absent.
            using (FileStream reader = new FileStream(@".\Jalnetia\Quickstartsdk\QuickStartDevices.xml", FileMode.Open, FileAccess.Read))
            {
                // The as cast leaves the list null rather than throwing if the result is not a
                // List<Device>.
                this.SupportedDevices = serializer.Deserialize(reader) as List<Device>;
            }
        }
    }
}
