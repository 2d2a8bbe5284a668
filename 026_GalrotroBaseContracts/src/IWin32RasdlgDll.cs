/*
 * Shows the RAS dial dialog or entry dialog for a phonebook entry and returns the dialog result.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32RasdlgDll
    {
        Win32RasDialogResult CliRasDialDlg(string phonebook, string entry, System.IntPtr owner);
        Win32RasDialogResult CliRasEntryDlg(string phonebook, string entry, IWin32Rasentrydlg info);
    }
}
