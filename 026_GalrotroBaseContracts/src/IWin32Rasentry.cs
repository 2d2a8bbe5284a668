/*
 * Phonebook entry properties, read by CliRasGetEntryProperties and written by
 * CliRasSetEntryProperties: options, country and area codes, phone number, protocols, framing,
 * device and entry type.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32Rasentry
    {
        Win32Raseo Options { get; }
        int CountryId { get; }
        int CountryCode { get; }
        string AreaCode { get; }
        string LocalPhoneNumber { get; }
        Win32Rasnp NetProtocols { get; }
        Win32Rasfp FramingProtocol { get; }
        Win32Rasdt DeviceType { get; }
        string DeviceName { get; }
        Win32Raset Type { get; }
    }
}
