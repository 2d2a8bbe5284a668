namespace Galrotro.Core.Internals.MobileCore
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    using Galrotro.Base.Contracts;
    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.Data;
    using Galrotro.LogEngine;

    /// <summary>
    /// Turns the device core's asynchronous PIN change and PIN request toggle into blocking calls,
    /// each paired with its own lock, result flag and ManualResetEvent.
    /// </summary>
    internal class MobileManager : IMobileConnectionServices
    {
        /// <summary>
        /// The IMobileCore to work on to.
        /// </summary>
        private readonly IMobileCore mobileCore;

        /// <summary>
        /// The IRemotingDataManager to work on to.
        /// </summary>
        private readonly IRemotingDataManager remotingDataManager;

        /// <summary>
        /// The lock object for the private field changingPinSuccess
        /// </summary>
        private readonly object changingPinLock;

        /// <summary>
        /// The result of an pin change attempt.
        /// </summary>
        private bool changingPinSuccess;

        /// <summary>
        /// The handle to wait for the result of an pin change attempt.
        /// </summary>
        private readonly ManualResetEvent changingPinHandle;

        /// <summary>
        /// The lock object for the private field togglingPinRequestSuccess
        /// </summary>
        private readonly object togglingPinRequestLock;

        /// <summary>
        /// The result of an toggling pin request attempt.
        /// </summary>
        private bool togglingPinRequestSuccess;

        /// <summary>
        /// The handle to wait for the result of toggling an pin request.
        /// </summary>
        private readonly ManualResetEvent togglingPinRequestHandle;

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileManager"/> class.
        /// </summary>
        /// <param name="mobileCore">The native device access sdk to work on to.</param>
        /// <param name="remotingDataManager">The interface to work on to manipulate mobile data</param>
        internal MobileManager(IMobileCore mobileCore, IRemotingDataManager remotingDataManager)
        {
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            this.mobileCore = mobileCore;
            // The remoting data manager is not null-checked; passing null only fails later, on the
            // first read or ShowMessage call.
            this.remotingDataManager = remotingDataManager;

            this.changingPinLock = new object();
            this.changingPinSuccess = false;
            // Both handles start unsignalled, so a wait blocks until the matching finished event
            // arrives.
            this.changingPinHandle = new ManualResetEvent(false);

            this.togglingPinRequestLock = new object();
            this.togglingPinRequestSuccess = false;
            this.togglingPinRequestHandle = new ManualResetEvent(false);

            this.mobileCore.ChangingPinFinished += this.OnChangingPinFinished;
            this.mobileCore.TogglingPinRequestFinished += this.OnTogglingPinRequestFinished;
        }

        #region IMobileConnectionServices

        /// <summary>
        /// Signals an 'operation' to the Data layer.
        /// </summary>
        /// <param name="operation">The Operation.</param>
        public void Signal(OpCode operation)
        {
            // Unknown operation codes fall through the switch and do nothing.
            using (var tr = new Tracer(operation))
            {
                switch (operation)
                {
                    case OpCode.OpCodeMobileConnect:
                        this.mobileCore.Connect();
                        break;
                    case OpCode.OpCodeMobileDisconnect:
                        this.mobileCore.Disconnect(L0DisconnectReason.DisconnectReasonUserRequest);
                        break;
                    case OpCode.OpCodeStartUp:
                        this.mobileCore.Startup();
                        break;
                    case OpCode.OpCodeStopNow:
                    // OpCodeStopNow and OpCodeShutDown share the same shutdown path.
                    case OpCode.OpCodeShutDown:
                        this.mobileCore.Shutdown();
                        break;
                }
            }
        }

        /// <summary>
        /// Selects a network Manually.
        /// The <see cref="mobileCore"/> decides which profile implementation to use to handle this call.
        /// </summary>
        /// <param name="operatorID">The id of the network to select.</param>
        /// <param name="connectionType">The technology of the network to select this manually.</param>
        public void SelectWan(int operatorID, ConnectionType connectionType)
        {

            // WanTechnologyLastSelected is the fallback for every connection type not listed
            // below.
            var prefWan = PreferredWanConnection.WanTechnologyLastSelected;
            switch (connectionType)
            {
                case ConnectionType.Cdma1X:
                    prefWan = PreferredWanConnection.WanTechnologyPrefer1xonly;
                    break;
                case ConnectionType.CdmaEvdo:
                    prefWan = PreferredWanConnection.WanTechnologyPrefer1xevdoonly;
                    break;
                case ConnectionType.GaN:
                    prefWan = PreferredWanConnection.WanTechnologyPrefergan;
                    break;
            }

            this.mobileCore.SelectOperatorManually(operatorID, prefWan);
        }

        /// <summary>
        /// Enters the PIN to unblock the device.
        /// The <see cref="mobileCore"/> decides which profile implementation to use to handle this call.
        /// </summary>
        /// <param name="pin">The PIN number.</param>
        public void EnterPin(string pin)
        {
            this.mobileCore.EnterPin(pin);
        }

        /// <summary>
        /// Enters the PUK and a new PIN to unblock the device.
        /// The <see cref="mobileCore"/> decides which profile implementation to use to handle this call.
        /// </summary>
        /// <param name="puk">The PUK number.</param>
        /// <param name="newPin">The new PIN.</param>
        public void EnterPuk(string puk, string newPin)
        {
            this.mobileCore.EnterPuk(puk, newPin);
        }

        /// <summary>
        /// Changes the current PIN.
        /// The <see cref="mobileCore"/> decides which profile implementation to use to handle this call.
        /// </summary>
        /// <param name="oldPin">The actual PIN.</param>
        /// <param name="newPin">The new PIN.</param>
        /// <returns>True if the PIN has been successfully changed, false otherwise.</returns>
        public bool ChangePin(string oldPin, string newPin)
        {
            // save a flag for the main thread to wait
            // before an event from native sdk
            // will be sent to notify us, indicating the success
            lock (this.changingPinLock)
            {
                // The flag and the handle are reset together under the lock, so a result left over
                // from an earlier attempt is not returned.
                this.changingPinSuccess = false;

                this.changingPinHandle.Reset();
            }

            // If the finished event fires before WaitOne starts, the handle stays set and the wait
            // returns at once, because it is a ManualResetEvent.
            this.mobileCore.ChangePin(oldPin, newPin);

            // wait for the event...
            this.changingPinHandle.WaitOne();

            // WaitOne has no timeout, so if the finished event never arrives, this call blocks
            // forever.
            lock (this.changingPinLock)
            {
                return this.changingPinSuccess;
            }
        }

        /// <summary>
        /// The result of an pin change attempt.
        /// </summary>
        /// <param name="success">True if the password was changed, false otherwise.</param>
        private void OnChangingPinFinished(bool success)
        {
            try
            {
                lock (this.changingPinLock)
                {
                    this.changingPinSuccess = success;

                    // Set runs under the same lock as the write, so the waiting caller reads the
                    // new result after it wakes.
                    this.changingPinHandle.Set();
                }
            }
            catch (Exception)
            {
                // Tracing is intentionally missing here.
                // This code will be called on other thread!
            }
        }

        /// <summary>
        /// Toggles the current PIN request.
        /// The <see cref="mobileCore"/> decides which profile implementation to use to handle this call.
        /// </summary>
        /// <param name="pin">The actual PIN.</param>
        /// <param name="request">The new PIN request state.</param>
        /// <returns>True if the PIN request has been successfully toggled, false otherwise.</returns>
        public bool SetIsPinRequested(string pin, bool request)
        {
            // save a flag for the main thread to wait
            // before an event from native sdk
            // will be sent to notify us, indicating the success
            lock (this.togglingPinRequestLock)
            {
                // Same reset pattern as ChangePin, using this operation's own lock and handle.
                this.togglingPinRequestSuccess = false;

                this.togglingPinRequestHandle.Reset();
            }

            this.mobileCore.TogglePinRequest(pin, request);

            // wait for the event...
            this.togglingPinRequestHandle.WaitOne();

            // Like ChangePin, this waits without a timeout for OnTogglingPinRequestFinished.
            lock (this.togglingPinRequestLock)
            {
                return this.togglingPinRequestSuccess;
            }
        }

        /// <summary>
        /// The result of an PIN request toggle attempt.
        /// </summary>
        /// <param name="success">True if the method call succeeded, false otherwise.</param>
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
                // Tracing is intentionally missing here.
                // This code will be called on other thread!
            }
        }

        /// <summary>
        /// Reads the Mobile Connections data from the data layer.
        /// </summary>
        /// <returns>The Mobile Connection Data.</returns>
        public ConnectionData ReadMobileConnectionData()
        {
            return this.ReadAndManipulateMobileConnectionData();
        }

        /// <summary>
        /// Reads mobile connection data and handles remoting data manager call
        /// </summary>
        /// <returns>The Mobile Connection Data.</returns>
        private ConnectionData ReadAndManipulateMobileConnectionData()
        {
            // The remoting data manager may change the returned object in place before it reaches
            // the caller.
            var connectionData = this.mobileCore.ReadMobileConnectionData();

            // handle remoting data manager call
            this.remotingDataManager.ManipulateData(connectionData);

            return connectionData;
        }

        /// <summary>
        /// Reads mobile Event data and handles remoting data manager call
        /// </summary>
        /// <returns>The Event Data.</returns>
        private EventData ReadAndManipulateEventData()
        {
            var eventData = this.mobileCore.ReadEventData();

            // handle remoting data manager call
            this.remotingDataManager.ManipulateData(eventData);

            return eventData;
        }

        /// <summary>
        /// Reads mobile Event data. The Data will also contain an error message if any has occured.
        /// </summary>
        /// <returns>The Event Data.</returns>
        public EventData ReadEventData()
        {
            return this.ReadAndManipulateEventData();
        }

        /// <summary>
        /// Show message or internal error with extra error message if it is exist
        /// </summary>
        /// <param name="genericEx">Generic exception thrown by the data layer.</param>
        public void ShowMessage(Exception genericEx)
        {
            using (var tr = new Tracer(genericEx))
            {
                try
                {
                    this.remotingDataManager.AddExtraException(genericEx);
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex.ToString());
                    // Only a failure of the remoting manager itself is logged and rethrown;
                    // genericEx itself is not thrown here.
                    throw; // show original error dialog
                }
            }
        }

        /// <summary>
        /// Gets the Clone Supported Sims files from the platform sdk.
        /// </summary>
        /// <returns>The Sims that are found in the clone supported directory.</returns>
        public List<SimCard> GetClonedSims()
        {
            var clonedSims = new List<SimCard>();
            // Passing true asks the core for the clone-supported SIMs; an empty list is returned
            // when none are found.
            this.mobileCore.GetSims(true, clonedSims);

            return clonedSims;
        }


        /// <summary>
        /// Gets the supported devices from the clone support directory.
        /// </summary>
        /// <returns>The cloned Devices.</returns>
        public List<WanDevice> GetClonedDevices()
        {
            using (var tr = new Tracer())
            {
                try
                {
                    var clonedDevices = new List<WanDevice>();

                    this.mobileCore.GetClonedDevices(clonedDevices);

                    return clonedDevices;
                }
                catch (Exception ex)
                {
                    tr.WriteErrorLine(ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Set the save pin to native device.
        /// </summary>
        /// <param name="savePin">the save pin value</param>
        public void SetSavePin(bool savePin)
        {
            this.mobileCore.SetSavePinOption(savePin);
        }

        /// <summary>
        /// Returns the supported rat technology.
        /// </summary>
        public PreferredWanConnection GetSupportedRat()
        {
            return this.mobileCore.GetSupportedRatPreferences();
        }

        /// <summary>
        /// Sets the Preferred Rat technology.
        /// </summary>
        /// <param name="preferredWanConnection">the preferred Rat technology</param>
        public void SetPreferredRat(PreferredWanConnection preferredWanConnection)
        {
            this.mobileCore.SetCurrentRatPreference(preferredWanConnection);
        }
        #endregion IMobileConnectionServices
    }
}
