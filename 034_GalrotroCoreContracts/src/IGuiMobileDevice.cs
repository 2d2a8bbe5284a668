/*
 * Read-only GUI view of one mobile device, identified by a Guid. It combines state flags, the
 * device type, and both the supported and the preferred PreferredWanConnection values from
 * Galrotro.Data.
 */
using System;
using Galrotro.Data;

namespace Galrotro.Core.Contracts
{
    public interface IGuiMobileDevice : IGuiDevice
    {
        bool IsCurrent { get; }

        bool IsActive { get; }

        PreferredWanConnection SupportedConnectionPreferences { get; }

        Guid Id { get; }

        PreferredWanConnection PreferredConnection { get; }

        bool DeviceIsGreyedOut { get; }

        GuiMobileDeviceType DeviceType { get; }

        bool DeviceHasSettings { get; }

        bool DeviceIsEnabled { get; }

        bool SoftwareEnablingOrDisablingDeviceIsAllowed { get; }
    }
}
