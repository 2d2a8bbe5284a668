using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.BusinessLogic
{
	using System;
	using System.Collections.Generic;
	using Galrotro.Data;
	using Galrotro.DataAccessor;
	using Galrotro.LogEngine;
	using Galrotro.Platform;

	/// <summary>
	/// This class decides which profile to use
	/// </summary>
    public class ConnectionUi : IConnectionUi, IMobileCoreProfiles
    {
        private readonly object sortLock;

        private readonly IMobileCoreProfiles mobileCoreProfiles;
		/// <summary>
		/// Logger instance for logging purpose
		/// </summary>
		private static readonly Logger Logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Bl);

		/// <summary>
        /// singleton thread lock
        /// </summary>
        private static readonly object singletonLock = new object();

        /// <summary>
        /// instance
        /// </summary>
        private static ConnectionUi instance = null;

        /// <summary>
        /// Gets the single instance of the ConnectionUi class.
        /// </summary>
        /// <param name="mobileProfiles">Instance of IMobileCoreProfiles passed.</param>
        internal static ConnectionUi GetObject(IMobileCoreProfiles mobileProfiles)
        {
            // Only the first call's mobileProfiles is used, and later arguments are ignored. The
            // constructor does not check for null, so a null here makes every forwarding member
            // throw.
            lock (singletonLock)
            {
                if (instance == null)
                {
                    instance = new ConnectionUi(mobileProfiles);
                }

                return instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the ConnectionUi class.
        /// </summary>
        /// <param name="mobileProfiles">IMobileCoreProfiles instance</param>
        private ConnectionUi(IMobileCoreProfiles mobileProfiles)
        {
			this.sortLock = new object();
            this.mobileCoreProfiles = mobileProfiles;
        }

        /// <summary>
        /// Gets a value indicating whether Webn sessions are available or not
        /// </summary>
        public bool HasWebSessions
        {
            get
            {
                // This is read from the Opco profile on every access and is not cached.
                return OpcoSettings.Profile.HasWebSession;
            }
        }

        #region IMobileCoreProfiles Members

        /// <summary>
        /// Subscriptions are stored on the wrapped object, so handlers added here are raised by
        /// mobileCoreProfiles itself.
        /// </summary>
        public event Action<RankModuleType> SetDevicePreferredService
        {
            add { this.mobileCoreProfiles.SetDevicePreferredService += value; }
            remove { this.mobileCoreProfiles.SetDevicePreferredService -= value; }
        }

        public RankModuleType DevicePreferredType
        {
            get { return this.mobileCoreProfiles.DevicePreferredType; }
        }

        public IMobileCoreProfile CreateMobileProfile(RankModuleType rankType)
        {
            return this.mobileCoreProfiles.CreateMobileProfile(rankType);
        }

        public void SetalvoZoProfile(IMobileCoreProfile profile)
        {
            this.mobileCoreProfiles.SetalvoZoProfile(profile);
        }

        public void RemoveProfile(IMobileCoreProfile profile)
        {
            this.mobileCoreProfiles.RemoveProfile(profile);
        }

        public IList<IMobileCoreProfile> GetProfileList(RankModuleType rankType)
        {
            return this.mobileCoreProfiles.GetProfileList(rankType);
        }

		/// <summary>
		/// The list is passed by ref, so the wrapped implementation may replace the caller's list.
		/// sortLock is never taken here.
		/// </summary>
		public void SortProfiles(ref List<IMobileCoreProfile> list)
		{
			this.mobileCoreProfiles.SortProfiles(ref list);
		}

		#endregion
    }
}
