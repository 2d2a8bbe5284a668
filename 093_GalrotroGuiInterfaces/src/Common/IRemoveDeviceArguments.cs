/*
 * Input for the remove-device dialog: the device name, the owner form and the Result to fill.
 */
using System.Windows.Forms;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IRemoveDeviceArguments
    {
        string DeviceName { get; }
        Form Owner { get; }

        IRemoveDeviceResult Result { get; }
    }
}
