/*
 * Holds the current connection profile and the list of available profiles as converted from
 * JalnetiaProfilesWrapper.AttachedProfiles. UpdateProfileInfo reads both from the SDK and replaces
 * the stored values under informationLock, while Information and GetAvailableProfiles read them
 * under the same lock; GetObject supplies the single instance.
 */
using System.Collections.Generic;
using Galrotro.DeviceAccess.Contracts;
using IJalnetiaProfile = Galrotro.Jalnetia.Contracts.IJalnetiaProfile;

namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class ProfileHandler
    {
        internal static ProfileHandler GetObject()
        {
            lock (singletonLock)
            {
                if (ProfileHandler.singleton == null)
                {
                    ProfileHandler.singleton = new ProfileHandler();
                }
                return ProfileHandler.singleton;
            }
        }

        internal MobileProfile Information
        {
            get
            {
                lock (this.informationLock)
                {
                    return this.information;
                }
            }
        }

        /// <summary>
        /// Clears the caller's list and copies the stored profiles into it under the lock; a null
        /// list throws ArgumentNullException.
        /// </summary>
        internal void GetAvailableProfiles(IList<IL1MobileProfile> profiles)
        {
            if (profiles == null)
            {
                throw new System.ArgumentNullException("profiles");
            }

            profiles.Clear();

            lock (this.informationLock)
            {
                foreach (MobileProfile profile in this.availableProfiles)
                {
                    profiles.Add(profile);
                }
            }
        }

        /// <summary>
        /// Null SDK entries are skipped, and with no profiles object attached the list stays empty
        /// and the current profile null.
        /// </summary>
        internal L1MobileDeviceAccessChange UpdateProfileInfo(bool mustExist, long ticks)
        {
            List<MobileProfile> profiles = new List<MobileProfile>();
            MobileProfile currentProfile = null;

            Galrotro.Jalnetia.Contracts.IJalnetiaProfiles jalnetiaProfiles = JalnetiaProfilesWrapper.AttachedProfiles;
            if (jalnetiaProfiles != null)
            {
                var availableProfiles = jalnetiaProfiles.Available;
                if (availableProfiles != null)
                {
                    foreach (IJalnetiaProfile jalnetiaProfile in availableProfiles)
                    {
                        if (jalnetiaProfile != null)
                        {
                            MobileProfile profile = SdkConvert.ToProfile(jalnetiaProfile);
                            profiles.Add(profile);
                        }
                    }
                }

                IJalnetiaProfile dalicurrentProfile = jalnetiaProfiles.Current;
                if (dalicurrentProfile != null)
                {
                    currentProfile = SdkConvert.ToProfile(dalicurrentProfile);
                }
            }

            return this.UpdateProfileInfo(mustExist, jalnetiaProfiles != null, currentProfile, profiles, ticks);
        }

        /// <summary>
        /// There is no comparison here: both values are overwritten on every call, including when
        /// exists is false, which leaves a null current profile and an empty list. The result is 0
        /// in every case, so this update never reports a change flag.
        /// </summary>
        private L1MobileDeviceAccessChange UpdateProfileInfo(bool mustExist, bool exists,
            MobileProfile currentProfile, List<MobileProfile> availableProfiles, long ticks)
        {
            lock (this.informationLock)
            {
                if (!exists)
                {
                    if (mustExist)
                    {
                        CallbackParameterChecker.LogJalnetiaSdkError(NoCurrentProfiles);
                    }
                }

                this.information = currentProfile;

                // Cleared and refilled inside the lock so readers never see a half-filled list.
                this.availableProfiles.Clear();
                this.availableProfiles.AddRange(availableProfiles);

                return 0;
            }
        }

        private const string NoCurrentProfiles = "There are no current profiles, but event has arrived!";

        private static ProfileHandler singleton = null;
        private static readonly object singletonLock = new object();

        /// <summary>
        /// Null until a current profile is reported, and reset to null by any update that finds
        /// none.
        /// </summary>
        private MobileProfile information;
        private readonly List<MobileProfile> availableProfiles;
        private readonly object informationLock;


        private ProfileHandler()
        {
            this.information = null;
            this.availableProfiles = new List<MobileProfile>();;
            this.informationLock = new object();
        }
    }
}
