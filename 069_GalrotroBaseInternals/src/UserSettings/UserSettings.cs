/*
 * Converts the user's conflict-manager choice between enum values and stored strings, and keeps a
 * list of WLAN devices, each with a name and preferred and other profiles, in the profile reached
 * through DataAccessor.MisaliaSettings. UserSettings converts the choice on every get and set
 * without caching it, and creates one UserSettingsForWlan at construction. The WLAN methods find
 * devices by Guid in WlanDeviceList. AddDevice and SetProfiles call Save after changing a device,
 * while GetProfiles only reads.
 */
using System;
using System.Runtime.InteropServices;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Base.Internals.UserSettings
{
    // ---------------------------------------

    internal class UserSettings : IL0UserSettings
    {
        private static Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CoreLogger);

        /// <summary>
        /// The getter matches these exact strings case-sensitively, so a stored "notify" reads back
        /// as Unknown.
        /// </summary>
        private const string StringDeactivate = "Deactivate";
        private const string StringIgnore = "Ignore";
        private const string StringNotify = "Notify";

        // ----- from IUserSettings -----

        public L0ConflictManagerType ConflictManagerType
        {
            get
            {
                string value = DataAccessor.MisaliaSettings.Profile.ConflictManagerType;
                // Any other stored value, including null or empty, yields Unknown.
                switch (value)
                {
                    case StringDeactivate:
                        return L0ConflictManagerType.Deactivate;

                    case StringIgnore:
                        return L0ConflictManagerType.Ignore;

                    case StringNotify:
                        return L0ConflictManagerType.Notify;

                    default:
                        return L0ConflictManagerType.Unknown;
                }
            }

            set
            {
                string setting;

                switch (value)
                {
                    case L0ConflictManagerType.Deactivate:
                        setting = StringDeactivate;
                        break;

                    case L0ConflictManagerType.Ignore:
                        setting = StringIgnore;
                        break;

                    case L0ConflictManagerType.Notify:
                        setting = StringNotify;
                        break;

                    // Unknown, or any undefined enum value, is stored as an empty string, which
                    // the getter reads back as Unknown, so the round trip stays stable.
                    default:
                        setting = string.Empty;
                        break;
                }

                DataAccessor.MisaliaSettings.Profile.ConflictManagerType = setting;
            }
        }

        public IL0UserSettingsForWlan Wlan { get; private set; }

        // ----- public -----

        internal UserSettings()
        {
            // Wlan is assigned only here, and its private setter keeps callers from replacing it.
            this.Wlan = new UserSettingsForWlan();

            logger.Log(System.Diagnostics.TraceLevel.Info, "module created");
        }
    }

    // ---------------------------------------

    internal class UserSettingsForWlan : IL0UserSettingsForWlan
    {
        /// <summary>
        /// Adds a device or renames the existing entry with this Guid. When the id is already
        /// stored with the same name, nothing is changed or saved.
        /// </summary>
        public void AddDevice(System.Guid uniqueId, string name)
        {
            // The name is checked before any lookup, so a null name never reaches the list or the
            // stored settings.
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // -----

            foreach (var device in DataAccessor.MisaliaSettings.Profile.Wlans.WlanDeviceList)
            {
                if (device.Id == uniqueId)
                {
                    if (device.Name != name)
                    {
                        // update the name

                        device.Name = name;

                        DataAccessor.MisaliaSettings.Save();
                    }

                    // Returning at the first match means only one entry per id is touched and no
                    // duplicate is added.
                    return;
                }
            }

            // ----- add it

            {
                // Reached only when no entry has this id.
                var device = new Platform.WlanDevice();

                device.Id = uniqueId;
                device.Name = name;

                DataAccessor.MisaliaSettings.Profile.Wlans.WlanDeviceList.Add(device);

                DataAccessor.MisaliaSettings.Save();
            }
        }

        /// <summary>
        /// Fills the caller's two lists with the profiles of the device that has this Guid. Both
        /// lists are cleared first, so an unknown id leaves them empty.
        /// </summary>
        public void GetProfiles(System.Guid uniqueId, System.Collections.Generic.IList<IL0UserWlanProfile> preferred, System.Collections.Generic.IList<IL0UserWlanProfile> other)
        {
            if (preferred == null)
            {
                throw new ArgumentNullException("preferred");
            }

            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // -----

            preferred.Clear();
            other.Clear();

            // The loop does not stop at a match, so if several entries share the id, all of their
            // profiles are appended.
            foreach (var device in DataAccessor.MisaliaSettings.Profile.Wlans.WlanDeviceList)
            {
                if (device.Id != uniqueId)
                {
                    // this device is not the device in question

                    continue;
                }

                // -----

                foreach (var pref in device.PreferredProfiles)
                {
                    preferred.Add(pref);
                }

                // -----

                foreach (var otherProfile in device.OtherProfiles)
                {
                    other.Add(otherProfile);
                }
            }
        }

        /// <summary>
        /// Replaces both profile lists of the device with this Guid. The new WlanProfile objects
        /// copy Name, Ssid and AutoVpn from the input, and the settings are then saved. An unknown
        /// id changes and saves nothing.
        /// </summary>
        public void SetProfiles(System.Guid uniqueId, System.Collections.Generic.IEnumerable<IL0UserWlanProfile> preferred, System.Collections.Generic.IEnumerable<IL0UserWlanProfile> other)
        {
            if (preferred == null)
            {
                throw new ArgumentNullException("preferred");
            }

            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            // -----

            foreach (var device in DataAccessor.MisaliaSettings.Profile.Wlans.WlanDeviceList)
            {
                if (device.Id != uniqueId)
                {
                    // this device is not the device in question

                    continue;
                }

                // -----

                device.PreferredProfiles.Clear();

                foreach (var pref in preferred)
                {
                    var profile = new Platform.WlanProfile();

                    profile.Name = pref.Name;
                    profile.Ssid = pref.Ssid;
                    profile.AutoVpn = pref.AutoVpn;

                    device.PreferredProfiles.Add(profile);
                }

                // -----

                device.OtherProfiles.Clear();

                foreach (var otherProfile in other)
                {
                    var profile = new Platform.WlanProfile();

                    profile.Name = otherProfile.Name;
                    profile.Ssid = otherProfile.Ssid;
                    profile.AutoVpn = otherProfile.AutoVpn;

                    device.OtherProfiles.Add(profile);
                }

                // -----

                DataAccessor.MisaliaSettings.Save();

                // Only the first matching device is updated and saved.
                break;
            }
        }
    }
}
