/*
 * Presents an SMS driver interface through IL1SmsHandler while allowing the driver to be absent.
 * Calls take the inherited reader lock and forward to sdkDependentInterface. With no driver,
 * SendSms does nothing, the new-message count reads 0, and the other methods return the result
 * last cached from the driver. Four driver events are subscribed in RegisterEvents and re-raised
 * as this object's own events through delegateHandler.SyncInvoke, so subscribers attach to the
 * wrapper rather than to the driver.
 */
using System;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.DeviceAccess;
using Galrotro.DeviceAccess.Interfaces;

namespace Galrotro.DeviceAccess.Factory
{
    class IndependentSmsHandler : IndependentBase<IL1SmsHandler>, IL1SmsHandler
    {
        private IL1SmsData lastReadSmsDataReturnValue;
        private bool lastRemoveSmsMessagesReturnValue;
        private bool lastDeleteSmsReturnValue;

        /// <summary>
        /// This dereferences sdkDependentInterface without a null check, so it may only run while a
        /// driver is set. Every handler attached here has to be detached in UnregisterEvents, or
        /// the driver's events keep a reference to this wrapper.
        /// </summary>
        protected override void RegisterEvents()
        {
            sdkDependentInterface.SendingSmsCompleted += OnSendingSmsCompleted;
            sdkDependentInterface.SmsReceived += OnSmsReceived;
            sdkDependentInterface.SmsMessagesChanged += OnSmsMessagesChanged;
            sdkDependentInterface.NewSmsMessagesOnDeviceChanged += OnNewSmsMessagesOnDeviceChanged;
        }

        /// <summary>
        /// Removes exactly the four handlers added in RegisterEvents; it also needs a non-null
        /// driver.
        /// </summary>
        protected override void UnregisterEvents()
        {
            sdkDependentInterface.SendingSmsCompleted -= OnSendingSmsCompleted;
            sdkDependentInterface.SmsReceived -= OnSmsReceived;
            sdkDependentInterface.SmsMessagesChanged -= OnSmsMessagesChanged;
            sdkDependentInterface.NewSmsMessagesOnDeviceChanged -= OnNewSmsMessagesOnDeviceChanged;
        }

        public void SendSms(Guid id, string to, string message, string smsc, Galrotro.DeviceAccess.Contracts.L1SmsMessageClass msgClass)
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                // With no driver the message is dropped silently, with no exception and no
                // SendingSmsCompleted event for this call.
                if (sdkDependentInterface == null)
                {
                    return;
                }
                // Nothing is returned here; any outcome arrives through the driver's
                // SendingSmsCompleted event, which OnSendingSmsCompleted forwards.
                sdkDependentInterface.SendSms(id, to, message, smsc, msgClass);
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Each of these is raised only from the matching On handler below, so only when the driver
        /// raises its own event.
        /// </summary>
        public event Action<IL1SentSmsInfo> SendingSmsCompleted;
        public event Action<IL1ReceivedSmsInfo> SmsReceived;
        public event Action<System.Collections.ObjectModel.ReadOnlyCollection<IL1ReceivedSmsInfo>> SmsMessagesChanged;
        public event Action NewSmsMessagesOnDeviceChanged;

        /// <summary>
        /// With no driver there are no new messages to count.
        /// </summary>
        public int NumberOfNewMessagesOnDevice
        {
            get
            {
                interfaceLock.AcquireReaderLock(-1);
                try
                {
                    // Unlike the other methods, nothing is cached here: the count is read from the
                    // driver on every access.
                    return sdkDependentInterface == null ? 0 : sdkDependentInterface.NumberOfNewMessagesOnDevice;
                }
                finally
                {
                    interfaceLock.ReleaseReaderLock();
                }
            }
        }

        public IL1SmsData ReadSmsData()
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                if (sdkDependentInterface != null)
                {
                    // Cached so that later calls with no driver return this same object; before
                    // any successful read they return null.
                    lastReadSmsDataReturnValue = sdkDependentInterface.ReadSmsData();
                }
                return lastReadSmsDataReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public bool RemoveSmsMessages(Galrotro.Data.RemoveSmsOption remove)
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                if (sdkDependentInterface != null)
                {
                    // With no driver nothing is removed, and the previous result is returned,
                    // which is false before any call.
                    lastRemoveSmsMessagesReturnValue = sdkDependentInterface.RemoveSmsMessages(remove);
                }
                return lastRemoveSmsMessagesReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public bool DeleteSms(int index)
        {
            interfaceLock.AcquireReaderLock(-1);
            try
            {
                if (sdkDependentInterface != null)
                {
                    // The index is passed to the driver unchecked. With no driver no message is
                    // deleted, and the previous DeleteSms result is returned.
                    lastDeleteSmsReturnValue = sdkDependentInterface.DeleteSms(index);
                }
                return lastDeleteSmsReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        private void OnSendingSmsCompleted(IL1SentSmsInfo args)
        {
            // The public event's delegate is read at the moment the driver fires, so subscribers
            // added at any time are reached; invoking it is left to delegateHandler.SyncInvoke.
            delegateHandler.SyncInvoke(SendingSmsCompleted, args);
        }

        private void OnSmsReceived(IL1ReceivedSmsInfo args)
        {
            delegateHandler.SyncInvoke(SmsReceived, args);
        }

        private void OnSmsMessagesChanged(System.Collections.ObjectModel.ReadOnlyCollection<IL1ReceivedSmsInfo> args)
        {
            delegateHandler.SyncInvoke(SmsMessagesChanged, args);
        }

        private void OnNewSmsMessagesOnDeviceChanged()
        {
            // Same forwarding as the other handlers, with no arguments.
            delegateHandler.SyncInvoke(NewSmsMessagesOnDeviceChanged);
        }

        internal IndependentSmsHandler(IL0DelegateHandler delegateHandler)
            : base(delegateHandler)
        {
            // These null and false values are what callers get if they ask before any driver has
            // answered.
            lastReadSmsDataReturnValue = null;
            lastRemoveSmsMessagesReturnValue = false;
            lastDeleteSmsReturnValue = false;
        }
    }
}
