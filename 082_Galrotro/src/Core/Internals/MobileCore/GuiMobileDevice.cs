using System;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Core.Internals.MobileCore
{
    /// <summary>
    /// One entry of the device list handed to the user interface; SdkAndDeviceCore fills it from a
    /// core device.
    /// </summary>
    internal class GuiMobileDevice : IGuiMobileDevice
    {
        public string Name { get; set; }

        public bool IsCurrent { get; set; }

        public bool IsActive { get; set; }

        public PreferredWanConnection SupportedConnectionPreferences { get; set; }

        public Guid Id { get; set; }

        public PreferredWanConnection PreferredConnection { get; set; }

        public bool DeviceIsGreyedOut { get; set; }

        public GuiMobileDeviceType DeviceType { get; set; }

        public bool DeviceHasSettings { get; set; }

        public bool DeviceIsEnabled { get; set; }

        public bool SoftwareEnablingOrDisablingDeviceIsAllowed { get; set; }
    }
}
