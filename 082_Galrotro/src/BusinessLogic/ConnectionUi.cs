/*
 * Gives one shared object that exposes mobile profile operations by forwarding each call, and
 * every subscription to the preferred-service event, to the IMobileCoreProfiles it was built with.
 * Web-session support is read from OpcoSettings.Profile instead. GetObject builds that object on
 * its first call and returns the same one afterwards.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;

namespace Galrotro.BusinessLogic
{
    public class ConnectionUi : IConnectionUi, IMobileCoreProfiles
    {
        /// <summary>
        /// Held while checking and creating the instance, so two threads calling GetObject at once
        /// cannot each build one.
        /// </summary>
        private static readonly object singletonLock = new object();
        private static ConnectionUi instance = null;
        private readonly IMobileCoreProfiles mobileCoreProfiles;

        private ConnectionUi(IMobileCoreProfiles mobileProfiles)
        {
            this.mobileCoreProfiles = mobileProfiles;
        }

        /// <summary>
        /// Only the argument of the first call is stored; later calls return the existing instance
        /// and ignore what they pass.
        /// </summary>
        internal static ConnectionUi GetObject(IMobileCoreProfiles mobileProfiles)
        {
            lock (singletonLock)
            {
                if (instance == null)
                {
                    instance = new ConnectionUi(mobileProfiles);
                }

                return instance;
            }
        }

        public bool HasWebSessions
        {
            get
            {
                return OpcoSettings.Profile.HasWebSession;
            }
        }

        /// <summary>
        /// Handlers are attached to the wrapped object, so its raises reach subscribers of this
        /// one.
        /// </summary>
        public event System.Action<RankModuleType> SetDevicePreferredService
        {
            add
            {
                mobileCoreProfiles.SetDevicePreferredService += value;
            }

            remove
            {
                mobileCoreProfiles.SetDevicePreferredService -= value;
            }
        }

        public RankModuleType DevicePreferredType
        {
            get
            {
                return mobileCoreProfiles.DevicePreferredType;
            }
        }

        public IMobileCoreProfile CreateMobileProfile(RankModuleType rankType)
        {
            return mobileCoreProfiles.CreateMobileProfile(rankType);
        }

        public void SetalvoZoProfile(IMobileCoreProfile profile)
        {
            mobileCoreProfiles.SetalvoZoProfile(profile);
        }

        public void RemoveProfile(IMobileCoreProfile profile)
        {
            mobileCoreProfiles.RemoveProfile(profile);
        }

        public IList<IMobileCoreProfile> GetProfileList(RankModuleType rankType)
        {
            return mobileCoreProfiles.GetProfileList(rankType);
        }

        /// <summary>
        /// The list is passed on by ref, so the wrapped implementation may replace the caller's
        /// list reference.
        /// </summary>
        public void SortProfiles(ref List<IMobileCoreProfile> list)
        {
            this.mobileCoreProfiles.SortProfiles(ref list);
        }
    }
}
