using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// A dial-up (RAS) device as shown in the device list.
    /// </summary>
    public interface IGuiDialUpDevice : IGuiDevice
    {
    }
}
