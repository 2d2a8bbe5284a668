/*
 * Wraps a USSD driver interface behind IL1UssdCommands so that the driver can be set or absent.
 * SendUssdCommand takes the inherited reader lock, forwards when a driver is set, and otherwise
 * returns the previous result. Three driver events are subscribed in RegisterEvents and re-raised
 * as this object's own events through delegateHandler.SyncInvoke.
 */
using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess;
using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Factory
{
    class IndependentUssdCommands : IndependentBase<IL1UssdCommands>, IL1UssdCommands
    {
        private bool lastSendUssdCommandReturnValue;

        /// <summary>
        /// Subscribes without a null check, so it needs a non-null driver. UnregisterEvents has to
        /// remove the same three handlers.
        /// </summary>
        protected override void RegisterEvents()
        {
            sdkDependentInterface.DeviceHasUssdCommands += OnDeviceHasUssdCommands;
            sdkDependentInterface.InvalidReceivedCommand += OnInvalidReceivedCommand;
            sdkDependentInterface.ValidReceivedCommand += OnValidReceivedCommand;
        }

        protected override void UnregisterEvents()
        {
            sdkDependentInterface.DeviceHasUssdCommands -= OnDeviceHasUssdCommands;
            sdkDependentInterface.InvalidReceivedCommand -= OnInvalidReceivedCommand;
            sdkDependentInterface.ValidReceivedCommand -= OnValidReceivedCommand;
        }

        public event System.Action<bool> DeviceHasUssdCommands;
        public event System.Action<string, byte[], string> ValidReceivedCommand;
        public event System.Action<string> InvalidReceivedCommand;

        public bool SendUssdCommand(string command)
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                if (sdkDependentInterface != null)
                {
                    // With no driver the command is not sent, and the last result is returned,
                    // which is false until the driver has answered once.
                    lastSendUssdCommandReturnValue = sdkDependentInterface.SendUssdCommand(command);
                }
                return lastSendUssdCommandReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        private void OnDeviceHasUssdCommands(bool hasCommands)
        {
            // The event's delegate is read when the driver fires, so subscribers added after
            // registration are reached too.
            delegateHandler.SyncInvoke(DeviceHasUssdCommands, hasCommands);
        }

        private void OnValidReceivedCommand(string mFlag, byte[] messageText, string dcs)
        {
            // Passes the three values on in the order the driver supplied them.
            delegateHandler.SyncInvoke(ValidReceivedCommand, mFlag, messageText, dcs);
        }

        private void OnInvalidReceivedCommand(string args)
        {
            delegateHandler.SyncInvoke(InvalidReceivedCommand, args);
        }

        internal IndependentUssdCommands(IL0DelegateHandler delegateHandler)
            : base(delegateHandler)
        {
            // False is what SendUssdCommand returns until a driver has responded.
            lastSendUssdCommandReturnValue = false;
        }
    }
}
