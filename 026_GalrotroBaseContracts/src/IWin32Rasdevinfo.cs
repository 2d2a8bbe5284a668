/*
 * One device from CliRasEnumDevices: its type and name.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32Rasdevinfo
    {
        Win32Rasdt DeviceType { get; }
        string DeviceName { get; }
    }
}
