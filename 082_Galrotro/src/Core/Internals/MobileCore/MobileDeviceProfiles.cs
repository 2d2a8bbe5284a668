namespace Galrotro.Core.Internals.MobileCore
{
    using System;
    using System.Diagnostics;

    using Galrotro.Core.Contracts;
    using Galrotro.Core.Interfaces;
    using Galrotro.DeviceAccess.Contracts;
    using Galrotro.LogEngine;
    using NetworkAvailableData = Galrotro.Core.Interfaces.NetworkAvailableData;

    /// <summary>
    /// Keeps the device's available profiles and raises OnCurrent when the current profile changes
    /// or a network becomes available. The constructor subscribes to three device events and never
    /// unsubscribes, so instances live as long as the core's event sources.
    /// </summary>
    internal class MobileDeviceProfiles
    {
        /// <summary>
        /// The IMobileCore to work on to.
        /// </summary>
        private readonly IMobileCore mobileCore;

        /// <summary>
        /// The logger
        /// </summary>
        private readonly Logger logger;

        /// <summary>
        /// The available profiles from the device.
        /// </summary>
        private readonly System.Collections.Generic.List<IL1MobileProfile> retrievedAvailableProfiles;

        /// <summary>
        /// Fired when the current device profile gets updated.
        /// </summary>
        internal event Action OnCurrent;

        /// <summary>
        /// Gets the current device profile.
        /// </summary>
        internal IL1MobileProfile Current
        {
            // Read through on every access, so the value is never cached here and may change
            // between two reads.
            get { return this.mobileCore.ProfileInfoInDeviceAccess; }
        }

        /// <summary>
        /// Returns Operator IDs for all Home locations for selected profile.
        /// </summary>
        /// <param name="homeOperatorIds">Home operator IDs.</param>
        internal void GetHomeOperatorIds(System.Collections.Generic.List<string> homeOperatorIds)
        {
            this.mobileCore.GetHomeOperatorIds(homeOperatorIds);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MobileDeviceProfiles"/> class.
        /// </summary>
        /// <param name="mobileCore">The native device access sdk to work on to.</param>
        internal MobileDeviceProfiles(IMobileCore mobileCore)
        {
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            this.mobileCore = mobileCore;

            this.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Views, "MOBILE");
            // The list is created once and refilled by the core on each change, so the field is
            // readonly and nothing replaces the reference.
            this.retrievedAvailableProfiles = new System.Collections.Generic.List<IL1MobileProfile>();

            // initial read
            this.mobileCore.GetAvailableProfilesInDeviceAccess(this.retrievedAvailableProfiles);

            // Subscribed only after the initial read, so the first fill comes from the constructor
            // and not from an event.
            this.mobileCore.AvailableProfilesChangedInDeviceAccess += this.OnAvailableProfilesChanged;
            this.mobileCore.CurrentProfileChangedInDeviceAccess += this.mobileProfiles_CurrentProfileChanged;
            // A network becoming available is treated as a change of the current profile, so
            // OnCurrent also fires here.
            this.mobileCore.NetworkAvailable += this.mobileDeviceAccess_NetworkAvailable;
        }

        private void mobileDeviceAccess_NetworkAvailable(NetworkAvailableData networkData)
        {
            try
            {
                this.FireOnCurrent();
            }
            catch (Exception e)
            {
                // Event handlers catch everything because an exception thrown back into the device
                // layer's event source would reach code that does not expect it.
                this.logger.Log(TraceLevel.Error, e); // all internal exceptions are unexpected
            }
        }

        /// <summary>
        /// Handles the current profile changed event in the platform sdk.
        /// Fires the local event.
        /// </summary>
        private void mobileProfiles_CurrentProfileChanged()
        {
            try
            {
                this.logger.Log(TraceLevel.Verbose, "Current Profile from Device changed!");
                this.FireOnCurrent();
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e); // all internal exceptions are unexpected
            }
        }

        /// <summary>
        /// Handles the available profiles changed in platform
        /// by getting the current list of available profiles.
        /// </summary>
        private void OnAvailableProfilesChanged()
        {
            try
            {
                // Refills the same list instance used by the initial read.
                this.mobileCore.GetAvailableProfilesInDeviceAccess(this.retrievedAvailableProfiles);

                this.logger.Log(TraceLevel.Verbose, "Available Profiles from Device changed!");
            }
            catch (Exception e)
            {
                this.logger.Log(TraceLevel.Error, e); // all internal exceptions are unexpected
            }
        }

        /// <summary>
        /// Fires the OnCurrent event if there is any listener.
        /// </summary>
        private void FireOnCurrent()
        {
            // Copying the delegate first means a listener removed between the null check and the
            // call cannot cause a NullReferenceException.
            Action handler = this.OnCurrent;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
