using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.CurrentDeviceInformation
{
    /// <summary>
    /// .net implementation of the XML root element CurrentDeviceInformation: the MBN interfaces,
    /// network adapters and composite devices the service found, as sent to the process.
    /// </summary>
    [System.Xml.Serialization.XmlRoot(ElementName = "CurrentDeviceInformation", IsNullable = false)]
    internal class CurrentDeviceInformation : IL0CurrentDeviceInformation
    {
        /// <summary>
        /// time stamp when this information was created
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Timestamp")]
        public DateTime Timestamp { get; internal set; }

        /// <summary>
        /// unique ids of the MBN interfaces, each written as a MbnInterface element
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "MbnInterface")]
        internal List<Guid> MbnInterfaces { get; set; }

        /// <summary>
        /// the network adapters, each written as a NetworkAdapter element
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "NetworkAdapter")]
        internal List<NetworkAdapter> NetworkAdapters { get; set; }

        /// <summary>
        /// the composite devices, each written as a CompositeDevice element
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(ElementName = "CompositeDevice")]
        internal List<CompositeDevice> CompositeDevices { get; set; }

        /// <summary>
        /// copies the unique ids of all MBN interfaces to the given list
        /// </summary>
        public void GetMbnInterfaces(IList<Guid> uniqueIds)
        {
            if (uniqueIds == null)
            {
                throw new ArgumentNullException("uniqueIds");
            }
            uniqueIds.Clear();
            foreach (Guid uniqueId in MbnInterfaces)
            {
                uniqueIds.Add(uniqueId);
            }
        }

        /// <summary>
        /// copies all network adapters to the given list
        /// </summary>
        public void GetNetworkAdapters(IList<IL0NetworkAdapter> networkAdapters)
        {
            if (networkAdapters == null)
            {
                throw new ArgumentNullException("networkAdapters");
            }
            networkAdapters.Clear();
            foreach (NetworkAdapter networkAdapter in NetworkAdapters)
            {
                networkAdapters.Add(networkAdapter);
            }
        }

        /// <summary>
        /// copies all composite devices to the given list
        /// </summary>
        public void GetCompositeDevices(IList<IL0CompositeDevice> compositeDevices)
        {
            if (compositeDevices == null)
            {
                throw new ArgumentNullException("compositeDevices");
            }
            compositeDevices.Clear();
            foreach (CompositeDevice compositeDevice in CompositeDevices)
            {
                compositeDevices.Add(compositeDevice);
            }
        }

        /// <summary>
        /// an empty constructor, used when reading from XML
        /// </summary>
        internal CurrentDeviceInformation()
        {
            Timestamp = DateTime.MinValue;
            MbnInterfaces = new List<Guid>();
            NetworkAdapters = new List<NetworkAdapter>();
            CompositeDevices = new List<CompositeDevice>();
        }

        /// <summary>
        /// constructor which copies all values from an interface provider
        /// </summary>
        /// <param name="deviceInformation">interface provider to copy the values from</param>
        internal CurrentDeviceInformation(IL0CurrentDeviceInformation deviceInformation)
        {
            Timestamp = deviceInformation.Timestamp;
            MbnInterfaces = new List<Guid>();
            deviceInformation.GetMbnInterfaces(MbnInterfaces);
            NetworkAdapters = new List<NetworkAdapter>();
            var networkAdapters = new List<IL0NetworkAdapter>();
            deviceInformation.GetNetworkAdapters(networkAdapters);
            foreach (IL0NetworkAdapter networkAdapter in networkAdapters)
            {
                NetworkAdapters.Add(new NetworkAdapter(networkAdapter));
            }
            CompositeDevices = new List<CompositeDevice>();
            var compositeDevices = new List<IL0CompositeDevice>();
            deviceInformation.GetCompositeDevices(compositeDevices);
            foreach (IL0CompositeDevice compositeDevice in compositeDevices)
            {
                CompositeDevices.Add(new CompositeDevice(compositeDevice));
            }
        }
    }
}
