/*
 * Decides whether a composite device counts as relevant by inspecting its children. Any
 * non-adapter child, any adapter on an MBN device, or an adapter of a listed GSM/UMTS type makes
 * it relevant.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    internal static class RelevanceChecker
    {
        #region Private static fields

        private static readonly Logger      logger    = LoggerProvider.GetKnownLogger(KnownLoggerType.DTA, "MOBILE");

        #endregion

        #region Internal static methods

        /// <summary>
        /// Returns true at the first qualifying non-null child. Null children are logged and
        /// skipped. A device with no children, or only null children, returns false.
        /// </summary>
        internal static bool IsRelevantDevice(IL1CompositeDevice compDevice)
        {
            var dicChildren = new List<IL1DeviceInterface>();
            compDevice.GetChildren(dicChildren);

            foreach (IL1DeviceInterface child in dicChildren)
            {
                if (child == null)
                {
                    logger.Log(TraceLevel.Error, "IsRelevantDevice: child is null");
                }
                else
                {
                    // A non-null child that is not a network adapter makes the device relevant at
                    // once, whatever its other children are.
                    var adapter = child  as IL1NetworkAdapter;
                    if (adapter == null)
                    {
                        return true;
                    }

                    // This check sits inside the loop, so an MBN device still returns false when
                    // it has no non-null children.
                    if (compDevice.IsMbnDevice)
                    {
                        return true;
                    }

                    bool isMobileDevice = IsMobileDeviceNetworkAdapterType(adapter.Type);

                    if (isMobileDevice)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// Only the listed GSM/GPRS/HSCSD/UMTS adapter types count as mobile. Every other type
        /// returns false.
        /// </summary>
        private static bool IsMobileDeviceNetworkAdapterType(L0NetworkAdapterType adapterType)
        {
            L0NetworkAdapterType type = adapterType;

            switch (type)
            {
                case L0NetworkAdapterType.GmsGprs:
                case L0NetworkAdapterType.GmsCsd:
                case L0NetworkAdapterType.GmsCsdGprs:
                case L0NetworkAdapterType.GmsHscsd:
                case L0NetworkAdapterType.GmsHscsdGprs:
                case L0NetworkAdapterType.UmtsOverGsm:
                case L0NetworkAdapterType.UmtsOverGsmGprs:
                case L0NetworkAdapterType.GsmOverUmts:
                case L0NetworkAdapterType.UmtsHsdpaOverGsm:
                    return true;
            }
            return false;
        }

        #endregion
    }
}
