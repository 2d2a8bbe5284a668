/*
 * Declares two enums: a Flags set of mobile-core change notifications, and an IP status whose core
 * names are aliases of the three base values.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Each member is its own power of two, so a value of 5 means DeviceStatusChanged together with
    /// RatPreferencesChanged.
    /// </summary>
    [Flags]
    public enum L2MobileCoreChange
    {
        DeviceStatusChanged = 1,
        SimStatusChanged = 2,
        RatPreferencesChanged = 4,
        ChangingPinAllowedChanged = 8,
        TogglingPinAllowedChanged = 16,
        EnteringPinAllowedChanged = 32,
        EnteringPukAllowedChanged = 64,
        SettingCurrentRatPreferenceAllowedChanged = 128,
        StartingQanAllowedChanged = 256,
    }

    public enum MisaliaIpStatus
    {
        Ip4Only = 0,
        Ip6Active = 1,
        Ip6UserDisabled = 2,

        // Names the core uses
        None = Ip4Only,
        Enabled = Ip6Active,
        Disabled = Ip6UserDisabled,
    }
} // Galrotro.Core.Contracts
