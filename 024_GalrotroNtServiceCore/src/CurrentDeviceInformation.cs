/*
 * Keeps the current picture of attached hardware: mobile broadband interface ids, network
 * adapters, composite parents with their children, and mass storage devices. Mutating methods
 * change these lists in place and report through their return value whether anything changed. The
 * Get methods clear a caller's list and copy entries into it. A composite parent is found by its
 * own instance id when added or removed directly, and by handle or id prefix when a child arrives.
 * Removing the last child of an extra-inserted parent removes that parent as well.
 */
using Galrotro.Base.Contracts;

using System;
using System.Collections.Generic;

namespace Galrotro.NtService.Core
{
    internal class CurrentDeviceInformation : IL0CurrentDeviceInformation
    {
        private readonly List<Guid> mbnInterfaceIds;

        private readonly List<CompositeDevice> compositeDevices;

        private readonly List<MassStorageDevice> massStorageDevices;

        /// <summary>
        /// Returns the clock at each read, not the moment the data was gathered, so two reads give
        /// different values.
        /// </summary>
        public DateTime Timestamp
        {
            get
            {
                return DateTime.Now;
            }
        }

        /// <summary>
        /// Internal callers get the live list itself, not a copy, so changes made through it are
        /// seen by GetNetworkAdapters.
        /// </summary>
        internal List<NetworkAdapter> NetworkAdapters { get; private set; }

        public void GetMbnInterfaces(IList<Guid> uniqueIds)
        {
            if (null == uniqueIds)
            {
                throw new ArgumentNullException("uniqueIds");
            }

            uniqueIds.Clear();

            foreach (Guid uniqueId in this.mbnInterfaceIds)
            {
                uniqueIds.Add(uniqueId);
            }
        }

        public void GetNetworkAdapters(IList<IL0NetworkAdapter> networkAdapters)
        {
            if (null == networkAdapters)
            {
                throw new ArgumentNullException("networkAdapters");
            }

            networkAdapters.Clear();

            foreach (NetworkAdapter networkAdapter in this.NetworkAdapters)
            {
                networkAdapters.Add(networkAdapter);
            }
        }

        public void GetCompositeDevices(IList<IL0CompositeDevice> compositeDevices)
        {
            if (null == compositeDevices)
            {
                throw new ArgumentNullException("compositeDevices");
            }

            compositeDevices.Clear();

            foreach (CompositeDevice device in this.compositeDevices)
            {
                compositeDevices.Add(device);
            }
        }

        /// <summary>
        /// Replaces the stored ids with currentUniqueIds and reports the difference. Old ids sit at
        /// the front; each current id found there is cut out of that region, and every current id
        /// is appended at the end, so only unmatched old ids are left in front. Example: stored
        /// [A,B,C] and current [B,D] give stored [B,D], added [D], removed [A,C]. A null output
        /// list throws NullReferenceException at Clear.
        /// </summary>
        internal void UpdateMbnInterfaces(
            IEnumerable<Guid> currentUniqueIds, IList<Guid> addedUniqueIds, IList<Guid> removedUniqueIds)
        {
            addedUniqueIds.Clear();
            removedUniqueIds.Clear();
            int numberOfOldUniqueIds = this.mbnInterfaceIds.Count;
            int i;
            bool isInOldList;

            foreach (Guid uniqueId in currentUniqueIds)
            {
                i = 0;
                isInOldList = false;

                // Only the first numberOfOldUniqueIds entries are searched, so ids appended by
                // this call are never matched. A repeated current id is therefore appended again
                // and reported as added.
                while (i < numberOfOldUniqueIds)
                {
                    if (uniqueId == this.mbnInterfaceIds[i])
                    {
                        this.mbnInterfaceIds.RemoveAt(i);
                        numberOfOldUniqueIds--;
                        isInOldList = true;
                        break;
                    }

                    i++;
                }

                this.mbnInterfaceIds.Add(uniqueId);

                if (!isInOldList)
                {
                    addedUniqueIds.Add(uniqueId);
                }
            }

            // The unmatched old ids stay at the front in their original order, so taking from
            // index 0 drains exactly them.
            while (numberOfOldUniqueIds > 0)
            {
                removedUniqueIds.Add(this.mbnInterfaceIds[0]);
                this.mbnInterfaceIds.RemoveAt(0);
                numberOfOldUniqueIds--;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the id is already stored.
        /// </summary>
        internal bool AddMbnInterface(Guid uniqueId)
        {
            foreach (Guid existingUniqueId in this.mbnInterfaceIds)
            {
                if (uniqueId.Equals(existingUniqueId))
                {
                    return false;
                }
            }

            this.mbnInterfaceIds.Add(uniqueId);
            return true;
        }

        internal bool RemoveMbnInterface(Guid uniqueId)
        {
            return this.mbnInterfaceIds.Remove(uniqueId);
        }

        /// <summary>
        /// Refuses a second parent with the same instance id and returns false. A new parent is
        /// either fake, matched by prefix, or real, matched by instanceHandle and not
        /// extra-inserted.
        /// </summary>
        internal bool AddCompositeDevice(string manufacturer, string reference, string id, int instanceHandle, bool isFake, string parentIdPrefix)
        {
            int index = this.FindCompositeDeviceListIndex(id);

            if (index < 0)
            {
                CompositeDevice device;

                if (isFake)
                {
                    device = new CompositeDevice(manufacturer, reference, id, parentIdPrefix);
                }
                else
                {
                    device = new CompositeDevice(manufacturer, reference, id, false, instanceHandle);
                }

                this.compositeDevices.Add(device);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Duplicates are detected by handle, not by instance id, so the same id under a new handle
        /// is stored again.
        /// </summary>
        internal bool AddMassStorageDevice(IL0DeviceInstanceUsb instance, int instanceHandle, string conversionParameter)
        {
            int index = this.FindMassStorageDeviceListIndex(instanceHandle);

            if (index < 0)
            {
                MassStorageDevice device = new MassStorageDevice(instance.Id, instanceHandle, instance.Conversion, conversionParameter);
                this.massStorageDevices.Add(device);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Finds the parent by handle or, for fake parents, by a prefix inside the modem's id. If
        /// the parent is found but the modem is already listed, the method returns false yet still
        /// sets parentInstanceId. A non-null parentInstanceId is therefore what tells that a parent
        /// exists. The Net and Port variants work the same way.
        /// </summary>
        internal bool AddModemDeviceToExistingParent(
            IL0DeviceInstanceModem instance, int parentHandle, bool isFakeParent, StringInStringOutDelegate getParentIdPrefix, out string parentInstanceId)
        {
            int index = this.FindCompositeDeviceListIndex(parentHandle, isFakeParent, instance.Id, getParentIdPrefix);

            if (index < 0)
            {
                parentInstanceId = null;
                return false;
            }

            parentInstanceId = this.compositeDevices[index].ParentInstanceId;
            return this.compositeDevices[index].AddModem(instance.Id);
        }

        /// <summary>
        /// Creates an extra-inserted parent holding only this modem. If a parent with parentId
        /// already exists, it returns false and the modem is added nowhere. The Net and Port
        /// variants behave the same.
        /// </summary>
        internal bool AddModemDeviceToNonExistingParent(
            string parentManufacturer, string parentReference, string parentId, int parentHandle, string modemId)
        {
            int index = this.FindCompositeDeviceListIndex(parentId);

            if (index >= 0)
            {
                return false;
            }
            
            CompositeDevice device = new CompositeDevice(parentManufacturer, parentReference, parentId, true, parentHandle);
            device.AddModem(modemId);
            this.compositeDevices.Add(device);
            return true;
        }
        
        internal bool AddNetDeviceToExistingParent(
            IL0DeviceInstanceNet instance, int parentHandle, bool isFakeParent, StringInStringOutDelegate getParentIdPrefix, out string parentInstanceId)
        {
            int index = this.FindCompositeDeviceListIndex(parentHandle, isFakeParent, instance.Id, getParentIdPrefix);

            if (index < 0)
            {
                parentInstanceId = null;
                return false;
            }

            parentInstanceId = this.compositeDevices[index].ParentInstanceId;
            return this.compositeDevices[index].AddNetworkAdapter(instance.Id);
        }

        internal bool AddNetDeviceToNonExistingParent(
            string parentManufacturer, string parentReference, string parentId, int parentHandle, string netId)
        {
            int index = this.FindCompositeDeviceListIndex(parentId);

            if (index >= 0)
            {
                return false;
            }

            CompositeDevice device = new CompositeDevice(parentManufacturer, parentReference, parentId, true, parentHandle);
            device.AddNetworkAdapter(netId);
            this.compositeDevices.Add(device);
            return true;
        }

        internal bool AddPortDeviceToExistingParent(
            IL0DeviceInstancePort instance, int parentHandle, bool isFakeParent, StringInStringOutDelegate getParentIdPrefix, out string parentInstanceId)
        {
            int index = this.FindCompositeDeviceListIndex(parentHandle, isFakeParent, instance.Id, getParentIdPrefix);

            if (index < 0)
            {
                parentInstanceId = null;
                return false;
            }

            parentInstanceId = this.compositeDevices[index].ParentInstanceId;
            return this.compositeDevices[index].AddPort(instance.Id);
        }

        internal bool AddPortDeviceToNonExistingParent(
            string parentManufacturer, string parentReference, string parentId, int parentHandle, string portId)
        {
            int index = this.FindCompositeDeviceListIndex(parentId);

            if (index >= 0)
            {
                return false;
            }

            CompositeDevice device = new CompositeDevice(parentManufacturer, parentReference, parentId, true, parentHandle);
            device.AddPort(portId);
            this.compositeDevices.Add(device);
            return true;
        }

        /// <summary>
        /// On a miss it returns NoConversion with an empty parameter, so the out values are defined
        /// either way.
        /// </summary>
        internal bool GetMassStorageConversion(int instanceHandle, out L0DeviceInstanceConversionType conversionType, out string conversionParameter)
        {
            int index = this.FindMassStorageDeviceListIndex(instanceHandle);

            if (index < 0)
            {
                conversionType = L0DeviceInstanceConversionType.NoConversion;
                conversionParameter = string.Empty;
                return false;
            }

            conversionType = this.massStorageDevices[index].ConversionType;
            conversionParameter = this.massStorageDevices[index].ConversionParameter;
            return true;
        }

        /// <summary>
        /// Tries three cases in order. First a mass storage device by id. Then a composite parent
        /// by its own instance id, which drops the parent together with all its children. Then a
        /// child of any parent, removing only the first match. An extra-inserted parent left with
        /// no children is removed too, and its id is returned in extraInsertedParentInstanceId,
        /// which otherwise stays null.
        /// </summary>
        internal bool RemoveDeviceInstance(string instanceId, out string instanceInfo, out bool isMassStorage, out string extraInsertedParentInstanceId)
        {
            extraInsertedParentInstanceId = null;

            int index = this.FindMassStorageDeviceListIndex(instanceId);

            if (index >= 0)
            {
                this.massStorageDevices.RemoveAt(index);
                instanceInfo = "mass storage";
                isMassStorage = true;
                return true;
            }

            isMassStorage = false;
            index = this.FindCompositeDeviceListIndex(instanceId);

            if (index >= 0)
            {
                this.compositeDevices.RemoveAt(index);
                instanceInfo = "composite";
                return true;
            }

            int numberOfCompositeDevices = this.compositeDevices.Count;
            index = 0;

            bool isAdapter;
            CompositeDevice compositeDevice;

            for (; index < numberOfCompositeDevices; index++)
            {
                compositeDevice = this.compositeDevices[index];
                
                if (compositeDevice.RemoveChild(instanceId, out instanceInfo, out isAdapter))
                {
                    if (compositeDevice.ExtraInserted)
                    {
                        int childrenCount = compositeDevice.GetChildrenCount();

                        if (childrenCount < 1)
                        {
                            extraInsertedParentInstanceId = compositeDevice.ParentInstanceId;
                            // Removing by index inside the loop does not disturb iteration because
                            // the method returns right after.
                            this.compositeDevices.RemoveAt(index);
                        }
                    }

                    return true;
                }
            }

            instanceInfo = null;
            return false;
        }

        private int FindCompositeDeviceListIndex(string instanceId)
        {
            int numberOfCompositeDevices = this.compositeDevices.Count;

            for (int i = 0; i < numberOfCompositeDevices; i++)
            {
                if (instanceId == this.compositeDevices[i].ParentInstanceId)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Compares only parents whose IsFake equals the flag; real parents match on ParentHandle.
        /// A fake parent with an empty prefix gets one from getParentIdPrefix, keeps it, and is
        /// skipped for this search if none comes back. The child id then matches, ignoring case, if
        /// it contains the ampersand form or else the underscore form. Example: prefix a&amp;b is
        /// kept together with a_b, and child id X\A_B\1 matches through the second form.
        /// </summary>
        private int FindCompositeDeviceListIndex(int instanceHandle, bool isFake, string childId, StringInStringOutDelegate getParentIdPrefix)
        {
            int numberOfCompositeDevices = this.compositeDevices.Count;

            for (int i = 0; i < numberOfCompositeDevices; i++)
            {
                if (this.compositeDevices[i].IsFake != isFake)
                {
                    continue;
                }

                if (isFake)
                {
                    // Search for composite device using the instance id prefix
                    string prefix = this.compositeDevices[i].ParentIdPrefixWithAmpersand;

                    if (string.IsNullOrEmpty(prefix))
                    {
                        string parentIdPrefix = getParentIdPrefix(this.compositeDevices[i].ParentInstanceId);

                        if (string.IsNullOrEmpty(parentIdPrefix))
                        {
                            continue;
                        }

                        this.compositeDevices[i].SetParentIdPrefix(parentIdPrefix);
                        prefix = this.compositeDevices[i].ParentIdPrefixWithAmpersand;
                    }

                    string alternativePrefix = this.compositeDevices[i].ParentIdPrefixWithUnderscore;
                    int index = childId.IndexOf(prefix, StringComparison.OrdinalIgnoreCase);

                    if (index < 0)
                    {
                        // If the native cm uses the & instead of the _ in parentIdPrefix (see new Kovi sticks),
                        // we add this here
                        index = childId.IndexOf(alternativePrefix, StringComparison.OrdinalIgnoreCase);
                        
                        if (index < 0)
                        {
                            continue;
                        }
                    }

                    return i;
                }

                // Search for composite device using instance handle
                if (instanceHandle == this.compositeDevices[i].ParentHandle)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Linear search by ordinal string equality; -1 means not found. The handle overload below
        /// works the same way.
        /// </summary>
        private int FindMassStorageDeviceListIndex(string instanceId)
        {
            int numberOfMassStorageDevices = this.massStorageDevices.Count;

            for (int i = 0; i < numberOfMassStorageDevices; i++)
            {
                if (instanceId == this.massStorageDevices[i].InstanceId)
                {
                    return i;
                }
            }

            return -1;
        }

        private int FindMassStorageDeviceListIndex(int instanceHandle)
        {
            int numberOfMassStorageDevices = this.massStorageDevices.Count;

            for (int i = 0; i < numberOfMassStorageDevices; i++)
            {
                if (instanceHandle == this.massStorageDevices[i].InstanceHandle)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// All lists start empty, so the Get methods return nothing until the lists are filled.
        /// </summary>
        internal CurrentDeviceInformation()
        {
            this.mbnInterfaceIds = new List<Guid>();
            this.NetworkAdapters = new List<NetworkAdapter>();
            this.compositeDevices = new List<CompositeDevice>();
            this.massStorageDevices = new List<MassStorageDevice>();
        }
    }
}
