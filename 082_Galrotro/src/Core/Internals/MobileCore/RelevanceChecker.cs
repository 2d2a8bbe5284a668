/*
 * Decides whether a composite device concerns the mobile core by walking its child interfaces and
 * stopping at the first one that qualifies. A child qualifies if it is not a network adapter, if
 * it is any network adapter on an MBN composite, or if it is an adapter whose type is in a fixed
 * vendor set. With no qualifying child, including no children at all, the result is false.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    internal static class RelevanceChecker
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Mobile, "MOBILE");

        internal static bool IsRelevantDevice(IL1CompositeDevice compDevice)
        {
            var children = new List<IL1DeviceInterface>();
            compDevice.GetChildren(children);
            foreach (var child in children)
            {
                // A null child is only logged, and the loop continues with the remaining children.
                if (child == null)
                    logger.Log(TraceLevel.Error, "IsRelevantDevice: child is null");
                else
                {
                    var adapter = child as IL1NetworkAdapter;
                    if (adapter == null)
                        return true;
                    if (compDevice.IsMbnDevice)
                        return true;
                    var isMobile = IsMobileDeviceNetworkAdapterType(adapter.Type);
                    if (isMobile)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Listed types return true, and every other adapter type falls through to false.
        /// </summary>
        private static bool IsMobileDeviceNetworkAdapterType(L0NetworkAdapterType adapterType)
        {
            switch (adapterType)
            {
                case L0NetworkAdapterType.Dell:
                case L0NetworkAdapterType.Hp:
                case L0NetworkAdapterType.Lenovo:
                case L0NetworkAdapterType.Galvorio:
                case L0NetworkAdapterType.Zte:
                case L0NetworkAdapterType.UsbRndis:
                case L0NetworkAdapterType.Panasonic:
                case L0NetworkAdapterType.Samsung:
                case L0NetworkAdapterType.Ericsson:
                    return true;
            }

            return false;
        }
    }
}
