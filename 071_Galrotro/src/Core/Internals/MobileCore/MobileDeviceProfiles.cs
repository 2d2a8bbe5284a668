/*
 * Tracks the mobile profiles reported by IMobileCore. At construction it fills a private list with
 * the available profiles and subscribes to three core events. A change to the available profiles
 * refills that list. A change of current profile or a network-available notification raises
 * OnCurrent. Current itself is not cached and reads straight through to the core on every access.
 * Each handler catches and logs exceptions, so a failing OnCurrent subscriber does not propagate
 * back into the core's event dispatch.
 */
namespace Galrotro.Core.Internals.MobileCore
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Galrotro.Base.Contracts;
    using Galrotro.Base.Factory;
    using Galrotro.Core.Interfaces;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.Platform;
    using Galrotro.Platform.CellLib;

    using MBB = MobileBroadband;
    using PlatformCellLib = Galrotro.Platform.CellLib;
    using Galrotro.LogEngine;
    using Galrotro.DataAccessor;

    /// <summary>
    /// Keeps track of the mobile profiles provided by the device access layer.
    /// </summary>
    internal class MobileDeviceProfiles
    {
        #region Member-Variables

        private readonly IMobileCore mobileCore;
        /// <summary>
        /// The same list instance is handed to the core for every fill, both at construction and on
        /// each available-profiles change.
        /// </summary>
        private readonly List<IL1MobileProfile> retrievedAvailableProfiles;
        private readonly Logger logger;

        #endregion Member-Variables

        internal IL1MobileProfile Current
        {
            get
            {
                return this.mobileCore.ProfileInfoInDeviceAccess;
            }
        }

        #region Ctors
        /// <summary>
        /// Initializes a new instance of the <see cref="MobileDeviceProfiles"/> class.
        /// </summary>
        /// <param name="mobileCore">The mobile core.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when mobileCore has a null value.</exception>
        internal MobileDeviceProfiles(IMobileCore mobileCore)
        {
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            this.mobileCore = mobileCore;
            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Core, "MOBILE");

            this.retrievedAvailableProfiles = new List<IL1MobileProfile>();
            this.mobileCore.GetAvailableProfilesInDeviceAccess(this.retrievedAvailableProfiles);

            // The handlers are attached only after the initial fill, so the list is populated
            // before any refresh can run.
            this.mobileCore.AvailableProfilesChangedInDeviceAccess += new MisaliaAction(this.OnAvailableProfilesChanged);
            this.mobileCore.CurrentProfileChangedInDeviceAccess += new MisaliaAction(mobileProfiles_CurrentProfileChanged);
            this.mobileCore.NetworkAvailable += new Action<NetworkAvailableData>(mobileDeviceAccess_NetworkAvailable);

        }

        #endregion Ctors

        #region Eventhandling
        internal event MisaliaAction OnCurrent;

        /// <summary>
        /// NetworkAvailableData is ignored; the notification only serves as a trigger for
        /// OnCurrent.
        /// </summary>
        void mobileDeviceAccess_NetworkAvailable(NetworkAvailableData networkData)
        {
            try
            {
                this.FireOnCurrent();
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        private void mobileProfiles_CurrentProfileChanged()
        {
            try
            {
                this.logger.Log(TraceLevel.Verbose, "Current Profile from Device changed!");
                this.FireOnCurrent();
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnAvailableProfilesChanged()
        {
            try
            {
                // Refills the shared list in place; the log line is written only if the fill did
                // not throw.
                this.mobileCore.GetAvailableProfilesInDeviceAccess(this.retrievedAvailableProfiles);
                this.logger.Log(TraceLevel.Verbose, "Available Profiles from Device changed!");
            }
            catch (Exception ex)
            {
                this.logger.Log(TraceLevel.Error, ex);
            }
        }

        /// <summary>
        /// Raises OnCurrent only when at least one handler is attached. Every caller wraps it in
        /// try/catch.
        /// </summary>
        private void FireOnCurrent()
        {
            if (this.OnCurrent != null)
            {
                this.OnCurrent();
            }
        }
        #endregion Eventhandling
    }
}
