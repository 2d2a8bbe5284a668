/*
 * Describes one parent device and the instance ids of its modem, network adapter and port
 * children, each kind in its own duplicate-free list. A parent is either real, matched by its
 * handle, with ExtraInserted telling whether it was added only because a child arrived, or fake
 * (IsFake), with no handle, matched to children by an id prefix kept in two spellings. RemoveChild
 * together with GetChildrenCount lets the owner drop an extra-inserted parent once its last child
 * is gone.
 */
using Galrotro.Base.Contracts;

using System;
using System.Collections.Generic;

namespace Galrotro.NtService.Core
{
    internal class CompositeDevice : IL0CompositeDevice
    {
        /// <summary>
        /// Child ids are compared with ordinal string equality, so ids that differ only in case are
        /// kept as separate children.
        /// </summary>
        private readonly List<string> modems;
        private readonly List<string> networkAdapters;
        private readonly List<string> ports;

        public string Manufacturer { get; private set; }

        public string Reference { get; private set; }

        public string ParentInstanceId { get; private set; }

        internal bool IsFake { get; private set; }

        internal bool ExtraInserted { get; private set; }

        /// <summary>
        /// Handle of the parent instance. It is -1 for fake parents.
        /// </summary>
        internal int ParentHandle { get; private set; }

        internal string ParentIdPrefixWithAmpersand { get; private set; }

        internal string ParentIdPrefixWithUnderscore { get; private set; }

        /// <summary>
        /// Replaces the caller's list contents with a copy of the modem ids, so later changes to
        /// this device do not alter the caller's list. A null list throws ArgumentNullException.
        /// GetNetworkAdapters and GetPorts work the same way.
        /// </summary>
        public void GetModems(IList<string> instanceIds)
        {
            if (null == instanceIds)
            {
                throw new ArgumentNullException("instanceIds");
            }

            instanceIds.Clear();

            foreach (string id in this.modems)
            {
                instanceIds.Add(id);
            }
        }

        public void GetNetworkAdapters(IList<string> instanceIds)
        {
            if (null == instanceIds)
            {
                throw new ArgumentNullException("instanceIds");
            }

            instanceIds.Clear();

            foreach (string id in this.networkAdapters)
            {
                instanceIds.Add(id);
            }
        }

        public void GetPorts(IList<string> instanceIds)
        {
            if (null == instanceIds)
            {
                throw new ArgumentNullException("instanceIds");
            }

            instanceIds.Clear();

            foreach (string id in this.ports)
            {
                instanceIds.Add(id);
            }
        }

        /// <summary>
        /// Null or empty input resets both forms to empty, which CurrentDeviceInformation treats as
        /// not yet known and fills on demand. For example, a prefix a&amp;b&amp;c is stored as
        /// a&amp;b&amp;c and as a_b_c.
        /// </summary>
        internal void SetParentIdPrefix(string parentIdPrefix)
        {
            if (string.IsNullOrEmpty(parentIdPrefix))
            {
                this.ParentIdPrefixWithAmpersand = string.Empty;
                this.ParentIdPrefixWithUnderscore = string.Empty;
                return;
            }

            // The hardware store uses ampersands instead of the underscore
            this.ParentIdPrefixWithAmpersand = parentIdPrefix;
            this.ParentIdPrefixWithUnderscore = parentIdPrefix.Replace('&', '_');
        }

        /// <summary>
        /// Returns false and changes nothing when the id is already listed. AddNetworkAdapter and
        /// AddPort follow the same rule for their lists.
        /// </summary>
        internal bool AddModem(string instanceId)
        {
            foreach (string id in this.modems)
            {
                if (instanceId == id)
                {
                    return false;
                }
            }

            this.modems.Add(instanceId);
            return true;
        }

        internal bool AddNetworkAdapter(string instanceId)
        {
            foreach (string id in this.networkAdapters)
            {
                if (instanceId == id)
                {
                    return false;
                }
            }

            this.networkAdapters.Add(instanceId);
            return true;
        }

        internal bool AddPort(string instanceId)
        {
            foreach (string id in this.ports)
            {
                if (instanceId == id)
                {
                    return false;
                }
            }

            this.ports.Add(instanceId);
            return true;
        }

        /// <summary>
        /// Searches modems, then network adapters, then ports, and removes only the first match.
        /// instanceInfo receives a readable label for the child kind, and isAdapter is true only
        /// for a network adapter. When nothing matches, it returns false with instanceInfo null,
        /// isAdapter false and no change.
        /// </summary>
        internal bool RemoveChild(string instanceId, out string instanceInfo, out bool isAdapter)
        {
            isAdapter = false;
            int numberOfItems = this.modems.Count;

            for (int i = 0; i < numberOfItems; i++)
            {
                if (instanceId == this.modems[i])
                {
                    this.modems.RemoveAt(i);
                    instanceInfo = "child (modem)";
                    return true;
                }
            }

            numberOfItems = this.networkAdapters.Count;

            for (int i = 0; i < numberOfItems; i++)
            {
                if (instanceId == this.networkAdapters[i])
                {
                    this.networkAdapters.RemoveAt(i);
                    instanceInfo = "child (network adapter)";
                    isAdapter = true;
                    return true;
                }
            }

            numberOfItems = this.ports.Count;

            for (int i = 0; i < numberOfItems; i++)
            {
                if (instanceId == this.ports[i])
                {
                    this.ports.RemoveAt(i);
                    instanceInfo = "child (port)";
                    return true;
                }
            }

            instanceInfo = null;
            return false;
        }

        internal int GetChildrenCount()
        {
            return this.modems.Count + this.networkAdapters.Count + this.ports.Count;
        }

        /// <summary>
        /// Shared setup: not fake, not extra-inserted, handle -1, empty prefixes and empty child
        /// lists. The other constructors then overwrite the fields specific to their kind.
        /// </summary>
        private CompositeDevice(string manufacturer, string reference, string parentId)
        {
            this.Manufacturer = manufacturer;
            this.Reference = reference;
            this.ParentInstanceId = parentId;
            this.IsFake = false;
            this.ExtraInserted = false;
            this.ParentHandle = -1;
            this.SetParentIdPrefix(null);
            this.modems = new List<string>();
            this.networkAdapters = new List<string>();
            this.ports = new List<string>();
        }

        /// <summary>
        /// Builds a real parent matched by handle. extraInserted is true when
        /// CurrentDeviceInformation creates the parent on behalf of a child whose parent was not
        /// yet listed.
        /// </summary>
        internal CompositeDevice(string manufacturer, string reference, string parentId, bool extraInserted, int parentHandle)
            : this(manufacturer, reference, parentId)
        {
            this.IsFake = false;
            this.ExtraInserted = extraInserted;
            this.ParentHandle = parentHandle;
            this.SetParentIdPrefix(null); 
        }

        /// <summary>
        /// Builds a fake parent. The prefix may be null, in which case it is looked up during the
        /// first child search.
        /// </summary>
        internal CompositeDevice(string manufacturer, string reference, string parentId, string parentIdPrefix)
            : this(manufacturer, reference, parentId)
        {
            this.IsFake = true;
            this.ExtraInserted = false;
            this.ParentHandle = -1;
            this.SetParentIdPrefix(parentIdPrefix);
        }
    }
}
