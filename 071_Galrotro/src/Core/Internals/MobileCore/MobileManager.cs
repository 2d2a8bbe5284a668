/*
 * Exposes the mobile core as connection services. Most members forward a call, some after
 * translating a value, such as an OpCode into a core action or a ConnectionType into a preferred
 * WAN setting. ChangePin and SetIsPinRequested turn asynchronous core operations into blocking
 * calls. Each one resets its own event and result under its own lock, starts the operation and
 * waits. It then returns the result that the matching completion handler, subscribed in the
 * constructor, stored before signalling.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// IMobileConnectionServices implementation
    /// </summary>
    internal class MobileManager : IMobileConnectionServices
    {
        #region fields

        private readonly Interfaces.IMobileCore mobileCore;
        /// <summary>
        /// Guards changingPinSuccess and the reset and set of changingPinHandle between ChangePin
        /// and OnChangingPinFinished. The toggling fields below follow the same scheme.
        /// </summary>
        private readonly object changingPinLock;
        private bool changingPinSuccess;
        private readonly ManualResetEvent changingPinHandle;

        private readonly object togglingPinRequestLock;
        private bool togglingPinRequestSuccess;
        private readonly ManualResetEvent togglingPinRequestHandle;

        #endregion

        #region methods

        public void Signal(OpCode operation)
        {
            using (new Tracer(operation))
            {
                // Shutdown and Uninstall both shut the core down, and any OpCode without a case
                // here does nothing.
                switch (operation)
                {
                    case OpCode.Connect:
                        this.mobileCore.Connect();
                        break;

                    case OpCode.Disconnect:
                        this.mobileCore.Disconnect(Base.Contracts.L0DisconnectReason.UserInitiated);
                        break;

                    case OpCode.Start:
                        this.mobileCore.Startup();
                        break;

                    case OpCode.Shutdown:
                    case OpCode.Uninstall:
                        this.mobileCore.Shutdown();
                        break;
                }
            }
        }

        public void SelectWan(int operatorID, ConnectionType connectionType)
        {
            PreferredWanConnection pwc;
            // Only the three HSPA variants map one to one. Every other ConnectionType selects
            // Auto.
            switch (connectionType)
            {
                case ConnectionType.Hsdpa:
                    pwc = PreferredWanConnection.Hsdpa;
                    break;

                case ConnectionType.Hsupa:
                    pwc = PreferredWanConnection.Hsupa;
                    break;

                case ConnectionType.Hspa:
                    pwc = PreferredWanConnection.Hspa;
                    break;

                default:
                    pwc = PreferredWanConnection.Auto;
                    break;
            }

            this.mobileCore.SelectOperatorManually(operatorID, pwc);
        }

        public void EnterPin(string pin)
        {
            this.mobileCore.EnterPin(pin);
        }

        public void EnterPuk(string puk, string newPin)
        {
            this.mobileCore.EnterPuk(puk, newPin);
        }

        /// <summary>
        /// The reset comes before the core call so that a signal left from an earlier change cannot
        /// release this wait. If completion arrives before WaitOne, the manual-reset event stays
        /// set and the wait returns at once. The wait has no timeout, so the caller blocks until
        /// ChangingPinFinished is raised.
        /// </summary>
        public bool ChangePin(string oldPin, string newPin)
        {
            lock (this.changingPinLock)
            {
                this.changingPinSuccess = false;
                this.changingPinHandle.Reset();
            }

            this.mobileCore.ChangePin(oldPin, newPin);

            this.changingPinHandle.WaitOne();

            lock (this.changingPinLock)
            {
                return this.changingPinSuccess;
            }
        }

        private void OnChangingPinFinished(bool success)
        {
            try
            {
                // The result is written and the event is set under the same lock that ChangePin
                // takes to read it, so the waiter sees the value stored here. Any exception is
                // swallowed so that none reaches the core's event raise.
                lock (this.changingPinLock)
                {
                    this.changingPinSuccess = success;
                    this.changingPinHandle.Set();
                }
            }
            catch (Exception)
            {
                //log not present
            }
        }

        /// <summary>
        /// Uses the same blocking scheme as ChangePin, with its own lock, flag and event, so the
        /// two operations wait independently.
        /// </summary>
        public bool SetIsPinRequested(string pin, bool request)
        {
            lock (this.togglingPinRequestLock)
            {
                this.togglingPinRequestSuccess = false;
                this.togglingPinRequestHandle.Reset();
            }

            this.mobileCore.TogglePinRequest(pin, request);

            this.togglingPinRequestHandle.WaitOne();

            lock (this.togglingPinRequestLock)
            {
                return this.togglingPinRequestSuccess;
            }
        }

        /// <summary>
        /// Stores the toggle result and releases SetIsPinRequested, in the same way as
        /// OnChangingPinFinished.
        /// </summary>
        private void OnTogglingPinRequestFinished(bool success)
        {
            try
            {
                lock (this.togglingPinRequestLock)
                {
                    this.togglingPinRequestSuccess = success;
                    this.togglingPinRequestHandle.Set();
                }
            }
            catch (Exception)
            {
                //log not present
            }
        }

        public ConnectionData ReadMobileConnectionData()
        {
            return this.mobileCore.ReadMobileConnectionData();
        }

        public EventData ReadEventData()
        {
            return this.mobileCore.ReadEventData();
        }

        public List<SimCard> GetClonedSims()
        {
            // A new list is created on each call and filled by the core, so each caller gets its
            // own list object.
            var simCards = new List<SimCard>();
            this.mobileCore.GetSims(true, simCards);
            return simCards;
        }

        public List<WanDevice> GetClonedDevices()
        {
            using (var trace = new Tracer())
            {
                try
                {
                    var wanDevices = new List<WanDevice>();
                    this.mobileCore.GetDevices(true, wanDevices);
                    return wanDevices;
                }
                catch (Exception exception)
                {
                    // The failure is written to the trace and rethrown with a bare throw, so the
                    // caller still sees the original stack.
                    trace.WriteErrorLine(exception.ToString());

                    throw;
                }
            }
        }

        public void SetSavePin(bool savePin)
        {
            this.mobileCore.SetSavePinOption(savePin);
        }

        public PreferredWanConnection GetSupportedRat()
        {
            return this.mobileCore.GetSupportedRatPreferences();
        }

        public void SetPreferredRat(PreferredWanConnection preferredWanConnection)
        {
            mobileCore.SetCurrentRatPreference(preferredWanConnection);
        }

        #endregion

        #region construction

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileManager"/> class.
        /// </summary>
        /// <param name="mobileCore">The mobile core.</param>
        internal MobileManager(Interfaces.IMobileCore mobileCore)
        {
            // Checked first because the constructor subscribes to the core's events below. Both
            // handles start non-signalled, so a wait blocks until a completion handler sets it.
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            this.mobileCore = mobileCore;
            this.changingPinLock = new object();
            this.changingPinSuccess = false;
            this.changingPinHandle = new ManualResetEvent(false);

            this.togglingPinRequestLock = new object();
            this.togglingPinRequestSuccess = false;
            this.togglingPinRequestHandle = new ManualResetEvent(false);

            this.mobileCore.ChangingPinFinished += OnChangingPinFinished;
            this.mobileCore.TogglingPinRequestFinished += OnTogglingPinRequestFinished;
        }

        #endregion
    }
}
