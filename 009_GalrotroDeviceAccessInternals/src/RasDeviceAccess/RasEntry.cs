/*
 * Describes a dial entry behind IWin32Rasentry: location, phone number, protocols, device and
 * entry type, with setters limited to this assembly. One constructor starts a blank entry, and the
 * other copies every field from an existing IWin32Rasentry.
 */
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Internals.RasDeviceAccess
{
    internal class RasEntry : IWin32Rasentry
    {
        #region Interface IWin32Rasentry

        public Win32Raseo Options { get; internal set; }
        /// <summary>
        /// Kept separate from CountryCode; both are plain ints with no range check here.
        /// </summary>
        public int CountryId { get; internal set; }
        public int CountryCode { get; internal set; }
        public string AreaCode { get; internal set; }
        public string LocalPhoneNumber { get; internal set; }
        public Win32Rasnp NetProtocols { get; internal set; }
        public Win32Rasfp FramingProtocol { get; internal set; }
        public Win32Rasdt DeviceType { get; internal set; }
        public string DeviceName { get; internal set; }
        public Win32Raset Type { get; internal set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Framing protocol, device type and entry type start at their Other values; the remaining
        /// fields keep defaults.
        /// </summary>
        internal RasEntry()
        {
            FramingProtocol = Win32Rasfp.Other;
            DeviceType = Win32Rasdt.Other;
            Type = Win32Raset.Other;
        }

        /// <summary>
        /// Copies all ten interface values field by field, so the new entry can then be changed
        /// through its internal setters without touching the source. A null argument throws on the
        /// first read.
        /// </summary>
        internal RasEntry(IWin32Rasentry oldEntry)
        {
            Options = oldEntry.Options;
            CountryId = oldEntry.CountryId;
            CountryCode = oldEntry.CountryCode;
            AreaCode = oldEntry.AreaCode;
            LocalPhoneNumber = oldEntry.LocalPhoneNumber;
            NetProtocols = oldEntry.NetProtocols;
            FramingProtocol = oldEntry.FramingProtocol;
            DeviceType = oldEntry.DeviceType;
            DeviceName = oldEntry.DeviceName;
            Type = oldEntry.Type;
        }

        #endregion
    }
}
