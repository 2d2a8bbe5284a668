/*
 * Dial parameters for CliRasDial: entry name, phone number, user name, password and domain.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32Rasdialparams
    {
        string EntryName { get; }
        string PhoneNumber { get; }
        string UserName { get; }
        string Password { get; }
        string Domain { get; }
    }
}
