/*
 * Wraps Remote Access Service calls for phonebook entries, dialing, connections, credentials and
 * country data. Most calls return a bool for success with results in out parameters or
 * caller-supplied lists, while CliRasHangUp and CliRasValidateEntryName return a Win32ApiResult. A
 * phonebook and entry name identify an entry, and a connection handle from CliRasDial or
 * IWin32Rasconn identifies a live connection for status, statistics and hang-up.
 */
namespace Galrotro.Base.Contracts
{
    public interface IWin32Rasapi32Dll
    {
        /// <summary>
        /// Registers an event handle to be signalled on the connection changes chosen by the
        /// options.
        /// </summary>
        bool CliRasConnectionNotification(System.IntPtr eventHandle, Win32Rascn options);
        bool CliRasDeleteEntry(string phonebook, string entry);
        bool CliRasDial(string phonebook, IWin32Rasdialparams rasDialParams, out System.IntPtr connectionHandle);
        bool CliRasEnumConnections(System.Collections.Generic.IList<IWin32Rasconn> connections);
        bool CliRasEnumDevices(System.Collections.Generic.IList<IWin32Rasdevinfo> devices);
        bool CliRasEnumEntries(string phonebook, System.Collections.Generic.IList<string> entryNames);
        bool CliRasGetConnectionStatistics(System.IntPtr connectionHandle, out IWin32RasStats statistics);
        bool CliRasGetConnectStatus(System.IntPtr connectionHandle, out Win32Rasconnstate connectionState);
        bool CliRasGetCountryInfo(System.Collections.Generic.IList<IWin32Rasctryinfo> countries);
        bool CliRasGetCredentials(string phonebook, string entry, Win32Rascm options, out IWin32Rascredentials credentials);
        bool CliRasGetEntryProperties(string phonebook, string entry, out IWin32Rasentry rasEntry);
        /// <summary>
        /// Turns a RAS error code into its message text.
        /// </summary>
        bool CliRasGetErrorString(int errorValue, out string errorString);
        Win32ApiResult CliRasHangUp(System.IntPtr connectionHandle);
        /// <summary>
        /// The flag chooses whether the stored credentials are cleared instead of set.
        /// </summary>
        bool CliRasSetCredentials(string phonebook, string entry, IWin32Rascredentials credentials, bool clearCredentials);
        bool CliRasSetEntryProperties(string phonebook, string entry, IWin32Rasentry rasEntry);
        Win32ApiResult CliRasValidateEntryName(string phonebook, string entry);
    }
}
