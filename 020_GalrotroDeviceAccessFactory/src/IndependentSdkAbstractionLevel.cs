/*
 * Groups the five device-access wrappers into one ISdkAbstractionLevel and lets a driver-level
 * ISdkAbstractionLevel be plugged in behind them. The constructor creates each wrapper once.
 * SetSdkDependentInterface then passes each of the driver's sub-interfaces to the matching
 * wrapper. The getters always return the wrappers, never the driver's own objects, so references
 * callers hold stay the same objects across calls to SetSdkDependentInterface.
 */
using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess;
using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Factory
{
    class IndependentSdkAbstractionLevel : ISdkAbstractionLevel
    {
        /// <summary>
        /// Created once in the constructor and never reassigned; every getter below returns one of
        /// these.
        /// </summary>
        private readonly IndependentAtCommands atCommands;
        private readonly IndependentalvoZoDeviceAccess mobileDeviceAccess;
        private readonly IndependentPhonebookHandler phonebookHandler;
        private readonly IndependentSmsHandler smsHandler;
        private readonly IndependentUssdCommands ussdCommands;
        
        internal void SetSdkDependentInterface(ISdkAbstractionLevel sdkInterface)
        {
            // A null driver is rejected before any wrapper is touched, so none of the five is
            // updated.
            if (sdkInterface == null)
            {
                throw new ArgumentNullException("sdkInterface");
            }
            // Each wrapper gets only its matching sub-interface. If one of these calls throws, the
            // wrappers earlier in this sequence already hold the new driver while the later ones
            // keep the old one.
            atCommands.SetSdkDependentInterface(sdkInterface.AtCommands);
            mobileDeviceAccess.SetSdkDependentInterface(sdkInterface.MobileDeviceAccess);
            phonebookHandler.SetSdkDependentInterface(sdkInterface.PhonebookHandler);
            smsHandler.SetSdkDependentInterface(sdkInterface.SmsHandler);
            ussdCommands.SetSdkDependentInterface(sdkInterface.UssdCommands);
        }

        public Galrotro.DeviceAccess.Contracts.IL1AtCommands AtCommands
        {
            get { return atCommands; }
        }

        public Galrotro.DeviceAccess.Contracts.IL1UssdCommands UssdCommands
        {
            get { return ussdCommands; }
        }

        public Galrotro.DeviceAccess.Contracts.IL1MobileDeviceAccess MobileDeviceAccess
        {
            get { return mobileDeviceAccess; }
        }

        public Galrotro.DeviceAccess.Contracts.IL1PhonebookHandler PhonebookHandler
        {
            get { return phonebookHandler; }
        }

        public Galrotro.DeviceAccess.Contracts.IL1SmsHandler SmsHandler
        {
            get { return smsHandler; }
        }

        internal IndependentSdkAbstractionLevel(IL0DelegateHandler delegateHandler)
        {
            // The event-forwarding wrappers need this handler to raise their events.
            if (delegateHandler == null)
                throw new ArgumentNullException("delegateHandler");

            atCommands = new IndependentAtCommands(delegateHandler);
            mobileDeviceAccess = new IndependentalvoZoDeviceAccess(delegateHandler);
            // The phonebook wrapper has no events, so it is built without the delegate handler.
            phonebookHandler = new IndependentPhonebookHandler();
            smsHandler = new IndependentSmsHandler(delegateHandler);
            ussdCommands = new IndependentUssdCommands(delegateHandler);
        }
    }
}
