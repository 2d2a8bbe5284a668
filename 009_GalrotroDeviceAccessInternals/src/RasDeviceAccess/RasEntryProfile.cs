/*
 * Value type describing an entry profile: two names, a prefix and three flags. It is copied on
 * assignment, and every property defaults to null or false.
 */
using Galrotro.DeviceAccess.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
    internal struct RasEntryProfile : IL1RasEntryProfile
    {
        #region Implementation of IL1RasEntryProfile

        public string EntryName { get; internal set; }
        public string DeviceName { get; internal set; }
        public bool AutoVpn { get; internal set; }
        public bool DefaultEntry { get; internal set; }
        public bool LockedEntry { get; internal set; }
        public string EntryPrefix { get; internal set; }

        #endregion
    }
}
