using System;
using System.Collections.Generic;
using System.Diagnostics;
using Galrotro.BusinessLogic;
using Galrotro.Core.Contracts;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Internals.MobileManager
{
    /// <summary>
    /// This class aggregates the profiles
    /// </summary>
    /// <purpose>
    /// Expose the profiles of the mobile device
    /// </purpose>
    /// <remarks>
    /// This class exposes the profiles of the mobile device, so all the CL can know the available profiles and the current one
    /// </remarks>
    /// Audit Number:Sec_113
    internal class MobileProfiles
    {
		#region Member

        /// <summary>
        /// The mobile device access
        /// </summary>
		private readonly IL1MobileDeviceAccess mobileDeviceAccess;

        /// <summary>
        /// List of available profiles
        /// </summary>
        private readonly List<IL1MobileProfile> retrievedAvailableProfiles;
        
		#endregion

		#region Property

        /// <summary>
        /// Current profile
        /// </summary>
	    internal IL1MobileProfile Current
	    {
	        get
	        {
	            // This check can never pass, because the constructor rejects a null device access.
	            if (mobileDeviceAccess == null)
	            {
	                return null;
	            }
	            return mobileDeviceAccess.ProfileInfo;
	        }
	    }
        #endregion Property

        #region Events
        /// <summary>
        /// Ocurres when there is a change in the current profile
        /// </summary>
        internal event Action<IL1MobileProfile> OnCurrent;

        #endregion

        #region C'Tors & D'Tors

		/// <summary>
        /// Initializes a new instance of <see cref="MobileProfiles"/> class. 
		/// </summary>
		/// <exception cref="System.ArgumentNullException">if one of the paramters is null</exception>
		/// <param name="mobileDeviceAccess">The mobile device access</param>
		internal MobileProfiles(IL1MobileDeviceAccess mobileDeviceAccess)
		{
            if (null == mobileDeviceAccess) { throw new ArgumentNullException("mobileDeviceAccess"); }
            this.mobileDeviceAccess = mobileDeviceAccess;

            // The list is created once and handed to the device to fill. Later refreshes reuse the
            // same instance, so anyone holding a reference sees the updates.
            retrievedAvailableProfiles = new List<IL1MobileProfile>();
            this.mobileDeviceAccess.GetAvailableProfiles(retrievedAvailableProfiles);

            // The initial fetch happens before subscribing, so a change raised during construction
            // is not applied to a list that is not yet created.
            this.mobileDeviceAccess.AvailableProfilesChanged += OnAvailableProfilesChanged;
            this.mobileDeviceAccess.CurrentProfileChanged += mobileProfiles_CurrentProfileChanged;
        }
        #endregion C'Tors & D'Tors

		#region Private Methods

		/// <summary>
		/// Current Profile Event Handler. Just for logging purposes for the moment
		/// </summary>
		private void mobileProfiles_CurrentProfileChanged()
		{
            BusinessLogicLogger.MainLogger.Log(System.Diagnostics.TraceLevel.Verbose, "Current Profile from Device changed!");
		}

		/// <summary>
		/// Available Profiles Event Handler. Updates the available profiles
		/// </summary>
		private void OnAvailableProfilesChanged()
        {
            // Whether the device clears the list or appends to it is decided by
            // GetAvailableProfiles, not here.
            mobileDeviceAccess.GetAvailableProfiles(retrievedAvailableProfiles);
            BusinessLogicLogger.MainLogger.Log(System.Diagnostics.TraceLevel.Verbose, "Available Profiles from Device changed!");
        }

        #endregion Private Methods
    }
}
