/*
 * Credentials for an entry, with a Win32Rascm mask that selects which fields apply.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32Rascredentials
    {
        Win32Rascm Mask { get; }
        string UserName { get; }
        string Password { get; }
        string Domain { get; }
    }
}
