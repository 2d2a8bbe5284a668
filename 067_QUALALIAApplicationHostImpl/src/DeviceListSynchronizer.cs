/*
 * Rebuilds a caller-supplied entry list so it follows the mobile core's current device order, and
 * reports whether anything differs from the existing list. A known device keeps its existing
 * DeviceEntry object, which is refreshed from the core's device. An unknown device gets a new
 * entry. A change is flagged when a known device sits at a different index, when an entry's Update
 * reports a change, when a new device appears, or when an existing entry matches no reported
 * device.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace QUALALIA.ApplicationHost.Impl
{
    internal static class DeviceListSynchronizer
    {
        /// <summary>
        /// Used by the helper methods for verbose per-device logging; Synchronize writes its own
        /// trace through a Tracer.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GalrotroCore);
        /// <summary>
        /// Devices are matched by Id. Example: existing [A, B], core reports [B, A]. B is added
        /// first at index 0 but was at index 1, so the result is true even though no device came or
        /// went.
        /// </summary>
        internal static bool Synchronize(DeviceList existingList, IL2MobileCore mobileCore, IList<DeviceEntry> deviceEntries)
        {
            using (var tracer = new Tracer())
            {
                var isUpdated = false;

                try
                {
                    // The output list is emptied first, so on every return path it holds only
                    // entries added during this call.
                    deviceEntries.Clear();
                    var newMobileDevices = new List<IGuiMobileDevice>();
                    mobileCore.GetDevices(newMobileDevices);
                    // With no devices from the core this returns true only when existingList
                    // still holds entries that have just gone.
                    if (newMobileDevices.Count < 1)
                    {
                        tracer.WriteTraceLine("mIII list is empty, return empty list");
                        return existingList.Devices.Count > 0;
                    }

                    // One flag per existing entry, set when a reported device matches it; flags
                    // still false at the end mark devices that have gone.
                    var areOnList = new bool[existingList.Devices.Count];

                    foreach (var mobileDevice in newMobileDevices)
                    {
                        var isInList = false;
                        var deviceName = mobileDevice.Name;
                        tracer.WriteTraceLine("in mIII list {0}", deviceName);
                        foreach (var existingDevice in existingList)
                        {

                            if (existingDevice.Id != mobileDevice.Id) continue;

                            tracer.WriteTraceLine("{0} exists in both lists", deviceName);

                            isInList = true;

                            var hasIndexChanged = AddToListAndTestSameIndex(existingList.Devices, deviceName, existingDevice, deviceEntries, out var oldIndex);
                            if (hasIndexChanged)
                            {
                                isUpdated = true;
                            }
                            // oldIndex is the entry's position in existingList.Devices, which is
                            // also how areOnList is indexed.
                            areOnList[oldIndex] = true;

                            var isUpdate = UpdateDeviceEntry(existingDevice, mobileDevice);
                            if (isUpdate)
                            {
                                isUpdated = true;
                            }

                        }

                        if (isInList) continue;
                        AddNewDevice(mobileDevice, mobileCore, deviceEntries);
                        isUpdated = true;
                    }

                    // The removal check only matters when nothing else has already made the result
                    // true.
                    if (!isUpdated)
                    {
                        isUpdated = TestRemovedDevices(areOnList);
                    }

                    return isUpdated;
                }
                catch (System.Exception e)
                {
                    // Errors are traced, not rethrown; the caller gets the change flag and the
                    // partial entry list as they stood when the error occurred.
                    tracer.WriteErrorLine(e);
                    return isUpdated;
                }
            }
        }

        private static void AddNewDevice(IGuiMobileDevice mobileDevice, IL2MobileCore mobileCore, IList<DeviceEntry> deviceEntries)
        {
            logger.Log(TraceLevel.Verbose, "{0} is a new device", mobileDevice.Name);
            deviceEntries.Add(new DeviceEntry(mobileDevice, mobileCore));
        }

        private static bool UpdateDeviceEntry(DeviceEntry existingDevice, IGuiMobileDevice mobileDevice)
        {
            if (!existingDevice.Update(mobileDevice)) return false;

            var name = mobileDevice.Name;
            logger.Log(TraceLevel.Verbose, "{0} updating, status change", name);
            return true;
        }

        private static bool TestRemovedDevices(bool[] foundInBoth)
        {
            foreach (var found in foundInBoth)
            {
                if (found) continue;
                return true;
            }

            return false;
        }

        private static bool AddToListAndTestSameIndex(List<DeviceEntry> existingDevices, string deviceName, DeviceEntry deviceEntry, IList<DeviceEntry> deviceEntries, out int oldIndex)
        {
            deviceEntries.Add(deviceEntry);
            oldIndex = existingDevices.IndexOf(deviceEntry);
            // Compares the entry's position in the new list, right after appending it, with its
            // position in the old list.
            if (deviceEntries.IndexOf(deviceEntry) == oldIndex) return false;

            logger.Log(TraceLevel.Verbose, "{0} changed index", deviceName);
            return true;
        }
    }
}
