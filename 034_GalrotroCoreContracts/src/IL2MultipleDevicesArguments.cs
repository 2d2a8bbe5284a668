using System.Collections.Generic;

namespace Galrotro.Core.Contracts
{
    /// <summary>
    /// Offers a list of device names and lets the handler write back whether an index was chosen,
    /// and which one.
    /// </summary>
    public interface IL2MultipleDevicesArguments
    {
        #region properties

        IEnumerable<string> DeviceNames { get; }

        bool DeviceIndexWasSelected { get; set; }

        int SelectedDeviceIndex { get; set; }

        #endregion
    }
}
