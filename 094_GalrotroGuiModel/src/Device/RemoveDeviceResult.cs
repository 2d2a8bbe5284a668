/*
 * Mutable outcome of a device removal; Success stays false until something sets it.
 */
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Device
{
    internal class RemoveDeviceResult : IRemoveDeviceResult
    {
        public bool Success
        {
            get;
            set;
        }
    }
}
