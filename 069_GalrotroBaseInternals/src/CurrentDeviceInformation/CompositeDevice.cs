using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Base.Internals.CurrentDeviceInformation
{
    /// <summary>
    /// .net implementation of the XML element type CompositeDevice
    /// </summary>
    internal class CompositeDevice : IL0CompositeDevice
    {
        /// <summary>
        /// device manufacturer for information display
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Manufacturer")]
        public String Manufacturer { get; internal set; }

        /// <summary>
        /// device reference name for information display
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "Reference")]
        public String Reference { get; internal set; }

        /// <summary>
        /// instance id of the parent device, in which this device is embedded
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "InstanceId")]
        public String ParentInstanceId { get; internal set; }

        /// <summary>
        /// instance ids of up to three child devices, which are part of this composite instance
        /// </summary>
        internal List<Child> Children { get; set; }

        /// <summary>
        /// copies all modem device instance ids of this composite device to the given list
        /// </summary>
        public void GetModems(IList<String> instanceIds)
        {
            if (instanceIds == null)
            {
                throw new ArgumentNullException("instanceIds");
            }
            instanceIds.Clear();
            if (Children == null)
            {
                return;
            }
            // The class names compared here must match those written by the copy constructor,
            // including case.
            const String Modem = "Modem";
            foreach (Child child in Children)
            {
                // Null children or children without a class are skipped, so the output may hold
                // fewer ids than Children.
                if ((child == null) ||
                    String.IsNullOrEmpty(child.Class) ||
                    (child.Class != Modem))
                {
                    continue;
                }
                // A null InstanceId is still added when the class matches.
                instanceIds.Add(child.InstanceId);
            }
        }

        /// <summary>
        /// copies all network adapter device instance ids of this composite device to the given list
        /// </summary>
        public void GetNetworkAdapters(IList<String> instanceIds)
        {
            if (instanceIds == null)
            {
                throw new ArgumentNullException("instanceIds");
            }
            instanceIds.Clear();
            if (Children == null)
            {
                return;
            }
            const String Net = "Net";
            foreach (Child child in Children)
            {
                if ((child == null) ||
                    String.IsNullOrEmpty(child.Class) ||
                    (child.Class != Net))
                {
                    continue;
                }
                instanceIds.Add(child.InstanceId);
            }
        }

        /// <summary>
        /// copies all port device instance ids of this composite device to the given list
        /// </summary>
        public void GetPorts(IList<String> instanceIds)
        {
            if (instanceIds == null)
            {
                throw new ArgumentNullException("instanceIds");
            }
            instanceIds.Clear();
            if (Children == null)
            {
                return;
            }
            const String Ports = "Ports";
            foreach (Child child in Children)
            {
                if ((child == null) ||
                    String.IsNullOrEmpty(child.Class) ||
                    (child.Class != Ports))
                {
                    continue;
                }
                instanceIds.Add(child.InstanceId);
            }
        }

        /// <summary>
        /// an empty constructor
        /// </summary>
        internal CompositeDevice()
        {
            Manufacturer = null;
            Reference = null;
            ParentInstanceId = null;
            // Children starts empty so the getters also work on an instance that has not been
            // loaded.
            Children = new List<Child>();
        }

        /// <summary>
        /// constructor which initializes the attributes from an interface provider
        /// </summary>
        /// <param name="device">interface provider to copy the values from</param>
        internal CompositeDevice(IL0CompositeDevice device)
        {
            this.Manufacturer = device.Manufacturer;
            this.Reference = device.Reference;
            this.ParentInstanceId = device.ParentInstanceId;
            this.Children = new List<Child>();
            // One list is reused for all three queries; each getter clears it, and the explicit
            // Clear calls keep the order clear.
            var instanceIds = new List<String>();
            device.GetModems(instanceIds);
            String className;
            Child child;
            // Children are stored in the order modems, then network adapters, then ports, and that
            // order is kept in the XML.
            foreach (String instanceId in instanceIds)
            {
                className = "Modem";
                child = new Child();
                child.Class = className;
                child.InstanceId = instanceId;
                this.Children.Add(child);
            }
            instanceIds.Clear();
            device.GetNetworkAdapters(instanceIds);
            foreach (String instanceId in instanceIds)
            {
                className = "Net";
                child = new Child();
                child.Class = className;
                child.InstanceId = instanceId;
                this.Children.Add(child);
            }
            instanceIds.Clear();
            device.GetPorts(instanceIds);
            foreach (String instanceId in instanceIds)
            {
                className = "Ports";
                child = new Child();
                child.Class = className;
                child.InstanceId = instanceId;
                this.Children.Add(child);
            }
        }
    }
}
