/*
 * Options and an entry name passed to CliRasEntryDlg.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32Rasentrydlg
    {
        Win32Rasedflag Options { get; }
        string Entry { get; }
    }
}
