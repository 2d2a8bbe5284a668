using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ProviderSelection
{
    /// <summary>
    /// Checks whether a composite device is relevant, judging by its children.
    /// </summary>
    internal class RelevanceChecker
    {
        /// <summary>System-wide initialized <see cref="Logger"/></summary>
        private readonly Logger logger;

        /// <summary>Ctor</summary>
        /// <param name="logger"> System-wide initialized <see cref="Logger"/></param>
        internal RelevanceChecker(Logger logger)
        {
            this.logger = logger;
            compositeDeviceChildren = new List<IL1DeviceInterface>();
        }

        private readonly List<IL1DeviceInterface> compositeDeviceChildren;

        /// <summary>
        /// Decides whether the given <see cref="IL1CompositeDevice"/> is relevant:
        /// it is, if one of its children is no network adapter, if it is an MBN device,
        /// or if one of its network adapters represents a mobile device.
        /// </summary>
        /// <param name="compDevice">Composite device candidate to check</param>
        /// <returns></returns>
        internal bool IsRelevantDevice(IL1CompositeDevice compDevice)
        {
            // The list is reused across calls, so it must be cleared first or children of an
            // earlier device would be judged again; this also makes the method unsafe for
            // concurrent calls.
            compositeDeviceChildren.Clear();
            compDevice.GetChildren(compositeDeviceChildren);
            foreach (IL1DeviceInterface child in compositeDeviceChildren)
            {
                // A null child is logged and skipped rather than ending the check, so one bad
                // child never decides the result.
                if (child == null)
                {
                    logger.Log(TraceLevel.Error, "IsRelevantDevice: child is null");
                    continue;
                }
                var adapter = child as IL1NetworkAdapter;
                // Any child that is not a network adapter makes the whole device relevant at once,
                // before the adapter type is looked at.
                if (adapter == null)
                    return true;
                // Checked inside the loop, so an MBN device only counts once at least one non-null
                // child is found; a device with no children is never relevant.
                if (compDevice.IsMbnDevice)
                    return true;
                bool isMobileAdapter = IsMobileDeviceNetworkAdapterType(adapter.Type);
                if (isMobileAdapter)
                    return true;
            }
            // Reached for no children, only null children, or only adapters whose types are not
            // listed.
            return false;
        }

        /// <summary>
        /// Checks whether given <see cref="L0NetworkAdapterType"/> corresponds to network adapter 
        /// representing a mobile device.
        /// </summary>
        /// <param name="adapterType">Logical adapter type.</param>
        /// <returns></returns>
        private bool IsMobileDeviceNetworkAdapterType(L0NetworkAdapterType adapterType)
        {
            // Only the listed types count as mobile; every other value, including types added to
            // the enum later, falls to false.
            switch (adapterType)
            {
                case L0NetworkAdapterType.Ppp:        
                case L0NetworkAdapterType.Slip:       
                case L0NetworkAdapterType.Ethernet:   
                case L0NetworkAdapterType.TokenRing:  
                case L0NetworkAdapterType.Tunnel:     
                case L0NetworkAdapterType.Ieee80211:  
                case L0NetworkAdapterType.Ase:        
                case L0NetworkAdapterType.Hiperlan2:  
                case L0NetworkAdapterType.Mbna:
                    return true;
                default:
                    return false;
            }
        }
    }
}
