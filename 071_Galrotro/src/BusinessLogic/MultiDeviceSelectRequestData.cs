/*
 * Carries the device names offered for selection, fixed at construction, together with a settable
 * index for the chosen entry.
 */
namespace Galrotro.BusinessLogic
{
    using System.Collections.Generic;

    using Galrotro.Core.Contracts;

    internal class MultiDeviceSelectRequestData : IMultiDeviceSelectRequestData
    {
        public int SelectedIndex { get; set; }
        public IList<string> DeviceNames { get; private set; }

        public MultiDeviceSelectRequestData(IList<string> deviceNames)
        {
            // The list reference is stored as given, so later changes the caller makes to that
            // list show through DeviceNames.
            DeviceNames = deviceNames;
        }
    }
}
