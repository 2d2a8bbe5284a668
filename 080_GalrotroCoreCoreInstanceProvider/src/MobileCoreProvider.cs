/*
 * Builds a single MobileCoreAdapter on the first request and hands that same instance back on
 * every later call, wiring it from services that BaseFactory and DeviceAccessFactory supply plus a
 * freshly created network string assembler.
 */
namespace Galrotro.Core.CoreInstanceProvider
{
    using System;
    using Galrotro.Base.Contracts;
    using Galrotro.Base.Factory;
    using Galrotro.Core.Internals.MobileCore;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.DeviceAccess.Factory;
    using Galrotro.Core.Interfaces;

    internal class MobileCoreProvider : IMobileCoreProvider
    {
        /// <summary>
        /// Stays null until the first GetalvoZoCore call creates it and is never reassigned
        /// afterwards.
        /// </summary>
        private MobileCoreAdapter mobileCoreAdapter;
        private readonly Object mobileCoreAdapterLock;

        internal MobileCoreProvider()
        {
            mobileCoreAdapter = null;
            mobileCoreAdapterLock = new Object();
        }

        public IMobileCore GetalvoZoCore()
        {
            // The null check and the assignment share one lock, so threads racing on the first
            // call cannot each build a separate adapter.
            lock (mobileCoreAdapterLock)
            {
                if (mobileCoreAdapter == null)
                {
                    var l0DelegateHandler = BaseFactory.GetInstanceOf<IL0DelegateHandler>();
                    var l0NetworkAdapterConfigHandler = BaseFactory.GetInstanceOf<IL0NetworkAdapterConfigHandlerInProcess>();
                    var l0ProcessToServiceCommunicator = BaseFactory.GetInstanceOf<IL0ProcessToServiceCommunicator>();
                    var l1MobileDeviceAccess = DeviceAccessFactory.GetInstanceOf<IL1MobileDeviceAccess>();
                    var l1AccessProviders = DeviceAccessFactory.GetInstanceOf<IMobileDeviceAccessProviders>();
                    // Unlike the other dependencies, this one is constructed directly rather than
                    // fetched from a factory.
                    var networkStringAssembler = new AssembleNetworkString();

                    mobileCoreAdapter = new MobileCoreAdapter(l0DelegateHandler, l0NetworkAdapterConfigHandler, l0ProcessToServiceCommunicator, l1MobileDeviceAccess, l1AccessProviders, networkStringAssembler);
                }

                return mobileCoreAdapter;
            }
        }
    }
}
