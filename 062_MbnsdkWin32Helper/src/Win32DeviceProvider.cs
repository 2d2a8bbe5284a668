using System;
using System.Collections.Generic;

namespace MbnsdkWin32Helper
{
    /// <summary>
    /// Finds the devices that sit beside a device in the device tree, e.g. the modem and serial
    /// ports that belong to the same USB device as a broadband network adapter.
    /// </summary>
    public static class Win32DeviceProvider
    {
        /// <summary>
        /// How the siblings of a device are located; the device table of the caller chooses it per
        /// device type.
        /// </summary>
        public enum SiblingSearch
        {
            SameDeviceKeys,
            ThreeCharPortBeginning
        }

        /// <summary>
        /// Returns the instance ids of the other children of the device's parent. Both searches
        /// walk the parent's children. An unknown device or a failing call gives an empty list.
        /// </summary>
        public static IEnumerable<string> GetSiblings(string deviceInstanceId, SiblingSearch search)
        {
            List<string> siblings = new List<string>();

            uint devInst;
            uint parent;
            uint child;
            if (Module1.CM_Locate_DevNodeW(out devInst, deviceInstanceId, Module1.CM_LOCATE_DEVNODE_NORMAL) != Module1.CR_SUCCESS
                || Module1.CM_Get_Parent(out parent, devInst, 0) != Module1.CR_SUCCESS
                || Module1.CM_Get_Child(out child, parent, 0) != Module1.CR_SUCCESS)
            {
                return siblings;
            }

            char[] buffer = new char[Module1.MAX_DEVICE_ID_LEN + 1];
            do
            {
                if (child != devInst
                    && Module1.CM_Get_Device_IDW(child, buffer, (uint)buffer.Length, 0) == Module1.CR_SUCCESS)
                {
                    siblings.Add(new string(buffer, 0, Array.IndexOf(buffer, '\0')));
                }
            }
            while (Module1.CM_Get_Sibling(out child, child, 0) == Module1.CR_SUCCESS);

            return siblings;
        }
    }
}
