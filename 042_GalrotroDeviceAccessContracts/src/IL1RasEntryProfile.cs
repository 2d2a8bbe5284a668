/*
 * One phonebook entry as GetEntryProfiles returns it: entry and device name, three flags, and a
 * prefix.
 */
using System;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1RasEntryProfile
    {
        String EntryName { get; }
        String DeviceName { get; }
        Boolean AutoVpn { get; }
        Boolean DefaultEntry { get; }
        Boolean LockedEntry { get; }
        String EntryPrefix { get; }
    }
}
