using System;
using Galrotro.Data;
using System.ComponentModel;

namespace Galrotro.SettingsManager
{
    /// <summary>
    /// Device identification entry.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class DeviceIdentification
    {
        /// <summary>
        /// Gets the friendly name.
        /// An empty or missing value is stored as an empty string; otherwise it is stored in upper case.
        /// </summary>
        /// <value>The friendly name.</value>
        internal string FriendlyName
        {
            get
            {
                return friendlyName;
            }
            // The name is stored in upper case. Matching in Settings.GetIdentificationEntry
            // ignores case anyway, so only the stored and printed form changes.
            set
            {
                // Null is normalised to an empty string, so readers never see null. An empty name
                // is a prefix of every string, so such an entry matches any adapter.
                if (string.IsNullOrEmpty(value))
                {
                    friendlyName = string.Empty;
                }
                else
                {
                    friendlyName = value.ToUpperInvariant();
                }
            }
        }

        private string friendlyName;
        /// <summary>
        /// Gets the type of the connectivity.
        /// </summary>
        /// <value>The type of the connectivity.</value>
        internal ConnectivityType ConnectivityType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is embedded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is embedded; otherwise, <c>false</c>.
        /// </value>
        public bool Embedded
        {
            // Only the Embedded connectivity value counts as embedded. Unknown and every other
            // value count as not embedded.
            get
            {
                return ConnectivityType == ConnectivityType.Embedded;
            }
        }

        /// <summary>
        /// Gets the type of the device.
        /// </summary>
        /// <value>The type of the device.</value>
        internal DeviceIdentificationMode DeviceMode
        {
            get;
            set;
        }

        /// <summary>
        /// These are bit flags, so both can be set together. For example, EnableOnStart |
        /// DisableOnExit = 0x2 | 0x4 = 0x6. Bit 0x1 is not defined here.
        /// </summary>
        [Flags]
        internal enum DeviceIdentificationMode
        {
            None = 0,
            EnableOnStart = 0x0002,
            DisableOnExit = 0x0004
        }

        /// <summary>
        /// Gets a value indicating whether the device is shall be enabled initially.
        /// </summary>
        /// <value><c>true</c> if [enable on start]; otherwise, <c>false</c>.</value>
        public bool EnableOnStart
        {
            get
            {
                // Each property tests its own bit only, so other bits in DeviceMode do not affect
                // the result.
                return (DeviceMode & DeviceIdentificationMode.EnableOnStart) != 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the device is shall be disabled on exit.
        /// </summary>
        /// <value><c>true</c> if [disable on exit]; otherwise, <c>false</c>.</value>
        public bool DisableOnExit
        {
            get
            {
                return (DeviceMode & DeviceIdentificationMode.DisableOnExit) != 0;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceIdentification"/> class.
        /// </summary>
        public DeviceIdentification()
        {
            // The defaults match those used by ReadSettings for missing elements, so a new entry
            // and an empty XML entry look the same.
            friendlyName = string.Empty;
            ConnectivityType = ConnectivityType.Unknown;
            DeviceMode = DeviceIdentification.DeviceIdentificationMode.None;
        }

        /// <summary>
        /// "X" formats the flags as hex. For example, both flags set print as "6".
        /// </summary>
        public override string ToString()
        {
            return friendlyName + Environment.NewLine +
                "Conn=" + ConnectivityType +
                " DevMode=" + DeviceMode.ToString("X");
        }
    }
}
