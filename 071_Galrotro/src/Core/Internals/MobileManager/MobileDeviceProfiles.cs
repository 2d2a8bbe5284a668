/*
 * Keeps a local list of the device's available profiles and relays device notifications through
 * its own OnCurrent event. The constructor fills the list from mobileCore, then subscribes to
 * three mobileCore events. A change in available profiles refills the list, while a
 * current-profile change or network availability raises OnCurrent. Each handler logs any exception
 * rather than letting it reach whoever raised the event. Current reads the profile from mobileCore
 * on every access instead of caching it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.Base.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.Core.Internals.MobileManager
{
    internal class MobileDeviceProfiles
    {
        private readonly IMobileCore mobileCore;
        private readonly List<IL1MobileProfile> retrievedAvailableProfiles;

        /// <exception cref="ArgumentNullException">mobileCore == null.</exception>
        internal MobileDeviceProfiles(IMobileCore mobileCore)
        {
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }

            this.mobileCore = mobileCore;

            retrievedAvailableProfiles = new List<IL1MobileProfile>();
            // Filled before the handlers are attached, so the list holds the profiles as of
            // construction before any AvailableProfilesChanged arrives.
            this.mobileCore.GetAvailableProfiles(retrievedAvailableProfiles);

            this.mobileCore.AvailableProfilesChanged += OnAvailableProfilesChanged;
            this.mobileCore.CurrentProfileChanged += mobileProfiles_CurrentProfileChanged;
            this.mobileCore.NetworkAvailable += mobileDeviceAccess_NetworkAvailable;
        }

        private void mobileDeviceAccess_NetworkAvailable(Galrotro.Core.Interfaces.NetworkAvailableData networkData)
        {
            try
            {
                FireOnCurrent();
            }
            catch (Exception ex)
            {
                BusinessLogic.BusinessLogicLogger.MainLogger.Log(TraceLevel.Error, ex);
            }
        }

        private void mobileProfiles_CurrentProfileChanged()
        {
            try
            {
                BusinessLogic.BusinessLogicLogger.MainLogger.Log(TraceLevel.Verbose, "Current Profile from Device changed!");
            	FireOnCurrent();
            }
            catch (Exception ex)
            {
                BusinessLogic.BusinessLogicLogger.MainLogger.Log(TraceLevel.Error, ex);
            }
        }

        private void OnAvailableProfilesChanged()
        {
            try
            {
                // Refills the same list instance that was created in the constructor.
                mobileCore.GetAvailableProfiles(retrievedAvailableProfiles);
                BusinessLogic.BusinessLogicLogger.MainLogger.Log(TraceLevel.Verbose, "Available Profiles from Device changed!");
            }
            catch (Exception ex)
            {
                BusinessLogic.BusinessLogicLogger.MainLogger.Log(TraceLevel.Error, ex);
            }
        }

        internal IL1MobileProfile Current
        {
            get
            {
                if (mobileCore == null)
                {
					return null;
                }
                
                return mobileCore.ProfileInfo;
            }
        }

        internal event Galrotro.Base.Contracts.Action OnCurrent;

        private void FireOnCurrent()
        {
            if (OnCurrent != null)
            {
                // Subscribers run synchronously on whichever thread raised the mobileCore event.
                OnCurrent();
            }
        }
    }
}
