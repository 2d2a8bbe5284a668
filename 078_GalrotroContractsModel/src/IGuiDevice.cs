/*
 * Exposes a device's type, its name and whether it is current.
 */
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
    public interface IGuiDevice
    {
        DeviceType DeviceType { get;}

        string Name { get;}

        bool IsCurrent { get;}
    }
}
