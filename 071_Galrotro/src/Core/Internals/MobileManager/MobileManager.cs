/*
 * Adapts the device core to the IMobileConnectionServices calls, with most methods forwarding
 * straight to mobileCore and some going through an IL2MobileCore cast. The core reports PIN
 * changes and PIN-request toggling through completion events. Each of these is turned into a
 * blocking call with a lock, a success flag and a ManualResetEvent. The public method resets the
 * pair, starts the operation and waits, and the matching Finished handler stores the result and
 * signals. SwitchImsi works on the current WAN from the settings profile rather than on
 * mobileCore.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.Data;
using Galrotro.DataAccessor;

namespace Galrotro.Core.Internals.MobileManager
{
    internal class MobileManager : IMobileConnectionServices
    {
        /// <summary>
        /// Instance of mobile core class
        /// </summary>
        private readonly IMobileCore mobileCore;
        /// <summary>
        /// Instance of provider class
        /// </summary>
        private readonly IMobileDeviceAccessProviders sdkProviders;

        /// <summary>
        /// Guards changingPinSuccess and pairs with changingPinHandle; the same pattern repeats for
        /// the toggling fields below.
        /// </summary>
        private readonly object changingPinLock;
        private bool changingPinSuccess;
        private readonly ManualResetEvent changingPinHandle;

        private readonly object togglingPinRequestLock;
        private bool togglingPinRequestSuccess;
        private readonly ManualResetEvent togglingPinRequestHandle;

        /// <exception cref="ArgumentNullException">mobileCore == null or sdkProviders == null.</exception>
        internal MobileManager(IMobileCore mobileCore, IMobileDeviceAccessProviders sdkProviders)
        {
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            if (sdkProviders == null)
            {
                throw new ArgumentNullException("sdkProviders");
            }

            this.mobileCore = mobileCore;
            this.sdkProviders = sdkProviders;

#pragma warning disable 420
            changingPinLock = new object();
            changingPinSuccess = false;
            changingPinHandle = new ManualResetEvent(false);

            togglingPinRequestLock = new object();
            togglingPinRequestSuccess = false;
            togglingPinRequestHandle = new ManualResetEvent(false);

            this.mobileCore.ChangingPinFinished += OnChangingPinFinished;
            this.mobileCore.TogglingPinRequestFinished += OnTogglingPinRequestFinished;
#pragma warning restore 420
        }

        public void Signal(OpCode operation, long tickCount)
        {
            mobileCore.Signal(operation);
        }

        public SwitchStatus SwitchImsi(ImsiType imsiType)
        {
            WanDevice wan = MisaliaSettings.Profile.Wans.Current;
            // Without a current WAN there is no switch setting or COM port to pass on, so no
            // switch is attempted.
            if (wan == null)
            {
                BusinessLogic.BusinessLogicLogger.MainLogger.Log(TraceLevel.Error, "SwitchImsi no current device!");
                return SwitchStatus.NoCurrentWan;
            }
            SwitchStatus result = ImsiSwitcher.Switch(wan.ImsiSwitch, wan.ComPort, imsiType);
            return result;
        }

        public void SelectWan(int operatorID, ConnectionType connectionType)
        {
            // GSM is the fallback, because only GPRS, DGPRS and NO_SIGNAL map to other values, so
            // any other ConnectionType selects GSM.
            PreferredWanConnection pref = PreferredWanConnection.GSM;

            switch (connectionType)
            {
                case ConnectionType.GPRS:
                    pref = PreferredWanConnection.GPRS;
                    break;
                case ConnectionType.DGPRS:
                    pref = PreferredWanConnection.DGPRS;
                    break;
                case ConnectionType.NO_SIGNAL:
                    pref = PreferredWanConnection.NO_SIGNAL;
                    break;
            }

            ((IL2MobileCore)mobileCore).SelectOperator(operatorID, pref);
        }

        public void EnterPin(string pin, bool isPin2)
        {
            // isPin2 is ignored. Check ENTER PIN AT PLD.txt for details.
            mobileCore.EnterPin(pin);
        }

        public void EnterPuk(string puk, string newPin, bool isPuk2)
        {
            // isPuk2 is ignored. Check ENTER PIN AT PLD.txt for details.
            mobileCore.EnterPuk(puk, newPin);
        }

        /// <returns>True if changing succeeded, false otherwise.</returns>
        public bool ChangePin(string oldPin, string newPin, bool isPin2)
        {
            bool success;

            // isPin2 is ignored. Check ENTER PIN AT PLD.txt for details.
            lock (changingPinLock)
            {
                // Reset before starting the change so that a signal left over from an earlier call
                // cannot release the wait below with a stale result.
                changingPinSuccess = false;
                changingPinHandle.Reset();
            }

            mobileCore.ChangePin(oldPin, newPin);
            // There is no timeout, so this thread blocks until ChangingPinFinished fires and
            // OnChangingPinFinished sets the handle.
            changingPinHandle.WaitOne();

            lock (changingPinLock)
            {
                // Read under the same lock the handler used for writing, so the value stored by
                // the handler is the one seen here.
                success = changingPinSuccess;
            }

            return success;
        }

        private void OnChangingPinFinished(bool success)
        {
            try
            {
                lock (changingPinLock)
                {
                    // The flag is stored before Set, so the waiting ChangePin reads the result of
                    // this completion.
                    changingPinSuccess = success;
                    changingPinHandle.Set();
                }
            }
            catch (Exception)
            {
            }
        }

        public bool SetIsPinRequested(string pin, bool request)
        {
            bool success;

            lock (togglingPinRequestLock)
            {
                // Same reset, start and wait sequence as ChangePin, using the toggling fields.
                togglingPinRequestSuccess = false;
                togglingPinRequestHandle.Reset();
            }

            mobileCore.TogglePinRequest(pin, request);
            // Blocks without a timeout until TogglingPinRequestFinished fires.
            togglingPinRequestHandle.WaitOne();

            lock (togglingPinRequestLock)
            {
                success = togglingPinRequestSuccess;
            }

            return success;
        }

        private void OnTogglingPinRequestFinished(bool success)
        {
            try
            {
                lock (togglingPinRequestLock)
                {
                    togglingPinRequestSuccess = success;
                    togglingPinRequestHandle.Set();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Read connection data from IL2
        /// </summary>
        /// <returns>ConnectionData object</returns>
        public ConnectionData ReadMobileConnectionData()
        {
            // Throws InvalidCastException if mobileCore does not also implement IL2MobileCore.
            return ((IL2MobileCore)mobileCore).ReadMobileConnectionData();
        }

        /// <summary>
        /// Read Event data
        /// </summary>
        /// <returns>EventData object</returns>
        public EventData ReadEventData()
        {
            return ((IL2MobileCore)mobileCore).ReadEventData();
        }
    }
}
