namespace Galrotro.Base.Internals.CurrentDeviceInformation
{
    /// <summary>
    /// .net implementation of the XML element type Child
    /// </summary>
    internal class Child
    {
        /// <summary>
        /// instance id of the child
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "InstanceId")]
        internal string InstanceId { get; set; }

        /// <summary>
        /// device class of the child like modem, net or ports
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Class")]
        internal string Class { get; set; }

        /// <summary>
        /// an empty constructor
        /// </summary>
        internal Child()
        {
            // A null attribute is left out on serialization, so a Child built here writes no
            // attributes.
            this.Class = null;
            this.InstanceId = null;
        }
    }
}
