using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Common
{
    /// <summary>
    /// A wireless LAN adapter as shown in the device list.
    /// </summary>
    public interface IGuiWlanDevice : IGuiDevice
    {
    }
}
