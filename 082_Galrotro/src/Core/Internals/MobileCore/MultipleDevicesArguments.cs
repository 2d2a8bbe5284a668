/*
 * Holds device names to choose from, plus settable fields where a receiver records whether an
 * index was picked and which one.
 */
using System.Collections.Generic;

namespace Galrotro.Core.Internals.MobileCore
{
    using Galrotro.Core.Contracts;

    internal class MultipleDevicesArguments : IL2MultipleDevicesArguments
    {
        public IEnumerable<string> DeviceNames { get; private set; }

        public bool DeviceIndexWasSelected { get; set; }

        public int SelectedDeviceIndex { get; set; }

        /// <summary>
        /// Selection starts unset: the flag is false and the index is 0.
        /// </summary>
        internal MultipleDevicesArguments(IEnumerable<string> deviceNames)
        {
            this.DeviceNames = deviceNames;
        }
    }
}
