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

        /// <summary>
        /// A device counts as relevant as soon as any non-null child qualifies. Null children are
        /// logged and skipped. No children, or only null ones, gives false.
        /// </summary>
        internal static bool IsRelevantDevice(IL1CompositeDevice compDevice)
        {
            var children = new List<IL1DeviceInterface>();
            compDevice.GetChildren(children);
            foreach (var child in children)
            {
                if (child == null)
                    logger.Log(TraceLevel.Error, "IsRelevantDevice: child is null");
                else
                {
                    var adapter = child as IL1NetworkAdapter;
                    // Any child that is not a network adapter makes the whole device relevant,
                    // whatever its other children are.
                    if (adapter == null)
                        return true;
                    // Checked per adapter child, so an MBN composite device with at least one
                    // adapter child is relevant regardless of adapter type.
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
        /// Only the listed adapter types count as mobile. Every other value, including any value
        /// added to the enum later, returns false.
        /// </summary>
        private static bool IsMobileDeviceNetworkAdapterType(L0NetworkAdapterType adapterType)
        {
            switch (adapterType)
            {
                case L0NetworkAdapterType.QualcommCdma1XUsb:
                case L0NetworkAdapterType.QualcommCdma1XPcBus:
                case L0NetworkAdapterType.QualcommCdma1XPcie:
                case L0NetworkAdapterType.QualcommCdma1XBus:
                case L0NetworkAdapterType.ZteCdma1XUsb:
                case L0NetworkAdapterType.QualcommCdmaHybridUsb:
                case L0NetworkAdapterType.GalvorioCdmaHybridNdisUsb:
                case L0NetworkAdapterType.GalvorioCdmaHybridSerialUsb:
                case L0NetworkAdapterType.QualcommUmtsUsb:
                    return true;
            }

            return false;
        }
    }
}
