/*
 * Presents a stable IL1MobileConnectionServices object whose real implementation can be plugged
 * in, replaced or removed at runtime through SetSdkDependentInterface. Each service call takes the
 * reader side of a ReaderWriterLock and forwards to the inner implementation when one is set. Void
 * calls are dropped when none is set. Calls that return a value store the last inner result and
 * return it, or the constructor default if the inner implementation has never been called.
 * Replacement takes the writer side, so it waits for all in-flight calls to finish.
 */
using System;
using System.Threading;
using System.Diagnostics;

using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;

namespace Galrotro.DeviceAccess.Factory
{
    internal class IndependentalvoZoConnectionServices : IL1MobileConnectionServices
    {
        #region Constructors

        /// <summary>
        /// The defaults are what callers get before any inner implementation has answered:
        /// SwitchStatus.NotImplemented, false for both PIN operations, and null for both read
        /// calls.
        /// </summary>
        internal IndependentalvoZoConnectionServices()
        {
            interfaceLock = new ReaderWriterLock();
            sdkDependentInterface = null;
            lastSwitchImsiReturnValue = SwitchStatus.NotImplemented;
            lastChangePinReturnValue = false;
            lastSetIsPinRequestedReturnValue = false;
            lastReadMobileConnectionDataReturnValue = null;
            lastReadEventDataReturnValue = null;
        }

        #endregion Constructors

        #region IInterface Members

        /// <summary>
        /// Replaces the inner services object, with null meaning none. Unlike the notifier wrapper,
        /// there is no event here, so swapping only changes the reference and logs it.
        /// </summary>
        internal void SetSdkDependentInterface(IL1MobileConnectionServices sdkInterface)
        {
            interfaceLock.AcquireWriterLock(Timeout.Infinite);
            try
            {
                bool oldNull = sdkDependentInterface == null;
                bool newNull = sdkInterface == null;
                // Both null, or an inner equal to the current one, returns without logging. Only a
                // real change reaches the remove and add steps.
                if (oldNull == newNull)
                {
                    if (oldNull)
                    {
                        return;
                    } 
                    else if (sdkDependentInterface.Equals(sdkInterface))
                    {
                        return;
                    }
                }
                if (!oldNull)
                {
                    sdkDependentInterface = null;
                    DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "Old IL1MobileConnectionServices is removed");
                }
                if (!newNull)
                {
                    sdkDependentInterface = sdkInterface;
                    DeviceAccessFactory.FactoryLogger.Log(TraceLevel.Info, "New IL1MobileConnectionServices is added");      
                }
            }
            finally
            {
                interfaceLock.ReleaseWriterLock();
            }
        }

        #endregion

        #region IL1MobileConnectionServices Members

        /// <summary>
        /// When nothing is attached, the signal is lost; it is not queued for a later inner
        /// implementation.
        /// </summary>
        public void Signal(OpCode operation, long tickCount)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface == null)
                {
                    return;
                }
                sdkDependentInterface.Signal(operation, tickCount);
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// The stored result is kept regardless of the argument. For example, if SwitchImsi(a)
        /// returns some status and the inner object is then removed, SwitchImsi(b) returns that
        /// same status.
        /// </summary>
        public SwitchStatus SwitchImsi(ImsiType imsiType)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastSwitchImsiReturnValue = sdkDependentInterface.SwitchImsi(imsiType);
                }
                return lastSwitchImsiReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public void AddWanDeviceSelected(ConnectivityType ct, DeviceType dt)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface == null)
                {
                    return;
                }
                sdkDependentInterface.AddWanDeviceSelected(ct, dt);
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public void SelectWan(int operatorID, ConnectionType connectionType)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface == null)
                {
                    return;
                }
                sdkDependentInterface.SelectWan(operatorID, connectionType);
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Without an inner implementation, the PIN is discarded and the caller gets no error.
        /// </summary>
        public void EnterPin(string pin, bool isPin2)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface == null)
                {
                    return;
                }
                sdkDependentInterface.EnterPin(pin, isPin2);
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public void EnterPuk(string puk, string pin, bool isPuk2)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface == null)
                {
                    return;
                }
                sdkDependentInterface.EnterPuk(puk, pin, isPuk2);
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// This returns false until an inner ChangePin has run. After that it returns the last
        /// inner result, even for a call that never reached an inner implementation.
        /// </summary>
        public bool ChangePin(string oldPin, string newPin, bool isPin2)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastChangePinReturnValue = sdkDependentInterface.ChangePin(oldPin, newPin, isPin2);
                }
                return lastChangePinReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public bool SetIsPinRequested(string pin, bool request)
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastSetIsPinRequestedReturnValue = sdkDependentInterface.SetIsPinRequested(pin, request);
                }
                return lastSetIsPinRequestedReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Returns null until an inner implementation has been read at least once. After that it
        /// returns whatever the last inner read produced.
        /// </summary>
        public ConnectionData ReadMobileConnectionData()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastReadMobileConnectionDataReturnValue = sdkDependentInterface.ReadMobileConnectionData();
                }
                return lastReadMobileConnectionDataReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        public EventData ReadEventData()
        {
            interfaceLock.AcquireReaderLock(Timeout.Infinite);
            try
            {
                if (sdkDependentInterface != null)
                {
                    lastReadEventDataReturnValue = sdkDependentInterface.ReadEventData();
                }
                return lastReadEventDataReturnValue;
            }
            finally
            {
                interfaceLock.ReleaseReaderLock();
            }
        }

        #endregion IL1MobileConnectionServices Members

        #region DataMembers

        /// <summary>
        /// Guards sdkDependentInterface and the cached results below. Service calls hold it for
        /// reading and swaps hold it for writing.
        /// </summary>
        private readonly ReaderWriterLock interfaceLock;
        private IL1MobileConnectionServices sdkDependentInterface;

        /// <summary>
        /// Each field holds the last value returned by the inner method of the same name. These are
        /// written under the reader lock by the calls that use them.
        /// </summary>
        private SwitchStatus lastSwitchImsiReturnValue;
        private bool lastChangePinReturnValue;
        private bool lastSetIsPinRequestedReturnValue;
        private ConnectionData lastReadMobileConnectionDataReturnValue;
        private EventData lastReadEventDataReturnValue;

        #endregion DataMembers
    }
}
