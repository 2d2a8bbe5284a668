using System;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.CurrentDeviceInformation
{
    /// <summary>
    /// .net implementation of the XML element type NetworkAdapter
    /// </summary>
    internal class NetworkAdapter : IL0NetworkAdapter
    {
        /// <summary>
        /// device instance id of the adapter
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "InstanceId")]
        public String InstanceId { get; internal set; }

        /// <summary>
        /// interface index of the adapter
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Index")]
        public Int64 Index { get; internal set; }

        /// <summary>
        /// unique id (interface guid) of the adapter
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "UniqueId")]
        public Guid UniqueId { get; internal set; }

        /// <summary>
        /// type of the adapter
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Type")]
        public L0NetworkAdapterType Type { get; internal set; }

        /// <summary>
        /// an empty constructor
        /// </summary>
        internal NetworkAdapter()
        {
            InstanceId = null;
            Index = 0;
            UniqueId = Guid.Empty;
            Type = L0NetworkAdapterType.Unknown;
        }

        /// <summary>
        /// constructor which initializes the attributes from an interface provider
        /// </summary>
        /// <param name="adapter">interface provider to copy the values from</param>
        internal NetworkAdapter(IL0NetworkAdapter adapter)
        {
            InstanceId = adapter.InstanceId;
            Index = adapter.Index;
            UniqueId = adapter.UniqueId;
            Type = adapter.Type;
        }
    }
}
