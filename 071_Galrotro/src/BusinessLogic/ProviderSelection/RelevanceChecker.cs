namespace Galrotro.BusinessLogic.ProviderSelection
{
    using System.Collections.Generic;
    using System.Diagnostics;

    using Galrotro.Base.Contracts;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;

    /// <summary>
    /// This checker evaluates if a detected composite device is relevant to MISALIA.
    /// Internal relevant devices:
    /// 
    /// * wireless (regular) network adapter 
    /// * Ethernet network adapter (RNDIS), as "Dual IP" composite device
    /// * WWLAN adapter
    /// * Everything that has the IL1CompositeDevice.IsMbnDevice property set to true
    /// </summary>
    internal class RelevanceChecker
    {
        #region Members

        private readonly Logger logger;
        private readonly List<IL1DeviceInterface> compositeDeviceChildren;

        #endregion

        #region Constructor

        internal RelevanceChecker(Logger logger)
        {
            this.logger = logger;

            this.compositeDeviceChildren = new List<IL1DeviceInterface>();
        }

        #endregion

        #region Check relevanceChecker

        internal bool IsRelevantDevice(IL1CompositeDevice compDevice)
        {
            this.compositeDeviceChildren.Clear();
            // The children list is shared and cleared on each call, so this method is not
            // reentrant or thread-safe.
            compDevice.GetChildren(this.compositeDeviceChildren);

            foreach (IL1DeviceInterface deviceInterface in this.compositeDeviceChildren)
            {
                if (deviceInterface == null)
                {
                    this.logger.Log(TraceLevel.Error, "IsRelevantDevice: child is null");
                    continue;
                }

                IL1NetworkAdapter networkAdapter = deviceInterface as IL1NetworkAdapter;
                // Any non-null child that is not a network adapter makes the whole composite
                // device relevant at once.
                if (networkAdapter == null)
                {
                    return true;
                }

                // Checked inside the loop, so an MBN device without a non-null child counts as not
                // relevant.
                if (compDevice.IsMbnDevice)
                {
                    return true;
                }

                bool isMobileDeviceNetworkAdapterType = IsMobileDeviceNetworkAdapterType(networkAdapter.Type);
                if (isMobileDeviceNetworkAdapterType)
                {
                    return true;
                }
            }
            // An empty child list or only null children gives false.
            return false;
        }

        #endregion // Methods

        #region Private methods

        /// <summary>
        /// Check for "two IP" type composite device
        /// </summary>
        /// <remarks>
        /// It doesn't correspond to the PluggedDevice.Ethernet, the RNDIS adapter is usually hidden, a visible
        /// adapter would provide the Hi-Speed Link Device when running the client.
        /// </remarks>
        private bool IsMobileDeviceNetworkAdapterType(L0NetworkAdapterType adapterType)
        {
            switch (adapterType)
            {
                // "Two IP" Devices
                case L0NetworkAdapterType.Ethernet:
                    return true;

                case L0NetworkAdapterType.WirelessWan:
                    return true;

                // All network adapters that are not listed here will not get counted as
                // relevant. This avoids that laptops with build-in notebook network adapters
                // will be detected as valid devices.

                case L0NetworkAdapterType.Unknown:
                case L0NetworkAdapterType.AdmHSDPA:
                case L0NetworkAdapterType.NdisWireless:
                case L0NetworkAdapterType.Wwan:
                case L0NetworkAdapterType.Cdma:
                case L0NetworkAdapterType.Wcdma:
                case L0NetworkAdapterType.Umts:
                    return true;
            }

            // Any adapter type not listed, such as a regular wired or Wi-Fi type, is not relevant.
            return false;
        }

        #endregion // Private methods
    }
}
