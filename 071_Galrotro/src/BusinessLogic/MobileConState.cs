using System;
using Galrotro.Base.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// This represents the connection state, mobile is connected to network or not
    /// </summary>
    /// <purpose>
    /// This class represents mobile connection state - connected or not
    /// </purpose>
    /// <remarks>
    /// MobileConState class is a singleton wrapper for IL1MobileDeviceAccess state, we wanted to get single interface 
    /// that will not have to be changed if we want to change the mobile interface in the future
    /// </remarks>
    internal class MobileConState : IMobileConState
    {
        #region Members
        /// <summary>
        /// Object for singleton lock
        /// </summary>
        private static readonly object singletonLock = new object();
        /// <summary>
        /// Singleton Instance
        /// </summary>
        private static MobileConState instance;
        /// <summary>
        /// logger
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// Says if the first network available event was received
        /// </summary>
        private bool firstNetworkAvailableRecd;

        /// <summary>
        /// backing field of CurrentalvoZoConState
        /// </summary>
        private L1MobileConState currentalvoZoConState;

        /// <summary>
        /// reference of Core Device Access object
        /// </summary>
        private readonly IL1MobileDeviceAccess mobileDeviceAccess;
        #endregion Members

        #region C'Tors & D'Tors
        /// <summary>
        /// Get the singleton instance of mobile connection state 
        /// </summary>
        /// <param name="mobileDeviceAccess">Reference of Core Device Access object</param>
        /// <returns></returns>
        internal static MobileConState GetObject(IL1MobileDeviceAccess mobileDeviceAccess)
        {
            // The lock covers both the null check and the assignment, so two threads calling at
            // once cannot each build an instance and subscribe twice to the device events.
            lock (singletonLock)
            {
                // Only the first call's argument is used; later calls get the existing instance,
                // whatever device access they pass.
                if (instance == null)
                {
                    instance = new MobileConState(mobileDeviceAccess);
                }
                return instance;
            }
        }
        /// <summary>
        /// private Constructor so it cannot be instanciated outside the class
        /// </summary>
        /// <exception cref="System.ArgumentNullException">if one of the paramters is null</exception>
        /// <param name="mobileDeviceAccess"></param>
        private MobileConState(IL1MobileDeviceAccess mobileDeviceAccess)
        {
            // The argument is checked before anything subscribes to it, so a null never leaves a
            // half-built singleton behind.
            if (null == mobileDeviceAccess) { throw new ArgumentNullException("mobileDeviceAccess"); }
            this.mobileDeviceAccess = mobileDeviceAccess;
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.BusinessLogic);
            firstNetworkAvailableRecd = false;
            // Until the device raises its first state change, the state reads as Disconnected.
            currentalvoZoConState = L1MobileConState.Disconnected;

            // The handlers are attached last, after every field is set, so an event raised right
            // away finds the object ready. They are never detached, so the device access keeps
            // this instance alive.
            this.mobileDeviceAccess.FirstNetworkAvailable += OnFirstNetworkAvailable;
            this.mobileDeviceAccess.OnMobileConStateChange += OnMobileConStateChange;
        }
        #endregion C'Tors & D'Tors

        #region Implementation of IMobileConState
        /// <summary>
        /// Gets the current Mobile Connection State
        /// </summary>
        public L1MobileConState CurrentalvoZoConState
        {
            get { return currentalvoZoConState; }
        }

        /// <summary>
        /// Gets value indicating whether the first network available event has been raised
        /// </summary>
        public bool FirstNwAvailableRecd
        {
            get { return firstNetworkAvailableRecd; }
        }
        #endregion
        #region Handlers
        /// <summary>
        /// Mobile connection state changed handler, update the mobile contection state member
        /// </summary>
        /// <param name="state">enum value of the current mobile connection state</param>
        private void OnMobileConStateChange(L1MobileConState state)
        {
            logger.Log(System.Diagnostics.TraceLevel.Info, "MobileConState.OnMobileConStateChange:" + state.ToString());
            // The field is written from the device's event without a lock. Readers see whatever
            // state arrived last.
            currentalvoZoConState = state;
        }
        /// <summary>
        /// Handler for network available event
        /// </summary>
        private void OnFirstNetworkAvailable()
        {
            using (Tracer tracer = new Tracer())
            {
                try
                {
                    // The flag only ever goes from false to true; nothing here resets it, so
                    // repeated events change nothing.
                    if (!firstNetworkAvailableRecd)
                    {
                        firstNetworkAvailableRecd = true;
                    }
                }
                catch (Exception ex)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Error, ex, "OnFirstNetworkAvailable");
                }
            }
        }
        #endregion Handlers
    }
}
