/*
 * Immutable bundle passed to the devices view: the mobile, dial-up and WLAN device sequences plus
 * flags for showing dial-up devices and enabling the up and down arrows. Every value is fixed at
 * construction; the sequences are stored by reference without null checks, so later changes to a
 * passed collection show through.
 */
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Device
{
    internal class UpdateDevicesArguments : IUpdateDevicesArguments
    {
        public IEnumerable<IGuiDevice> MobileDevices
        {
            get; private set;
        }

        public IEnumerable<IGuiDevice> DialUpDevices
        {
            get; private set;
        }

        public IEnumerable<IGuiDevice> WlanDevices
        {
            get; private set;
        }

        public bool DialUpDevicesShouldBeDisplayed
        {
            get; private set;
        }

        public bool UpArrowShouldBeEnabled
        {
            get; private set;
        }

        public bool DownArrowShouldBeEnabled
        {
            get; private set;
        }
        
        /// <summary>
        /// Parameters map one to one, in order, onto the read-only properties.
        /// </summary>
        internal UpdateDevicesArguments(IEnumerable<IGuiDevice> mobileDevices,
                                        IEnumerable<IGuiDevice> dialUpDevices,
                                        IEnumerable<IGuiDevice> wlanDevices,
                                        bool dialUpDevicesShouldBeDisplayed,
                                        bool upArrowShouldBeEnabled,
                                        bool downArrowShouldBeEnabled)
        {
            MobileDevices = mobileDevices;
            DialUpDevices = dialUpDevices;
            WlanDevices = wlanDevices;
            DialUpDevicesShouldBeDisplayed = dialUpDevicesShouldBeDisplayed;
            UpArrowShouldBeEnabled = upArrowShouldBeEnabled;
            DownArrowShouldBeEnabled = downArrowShouldBeEnabled;
        }
    }
}
