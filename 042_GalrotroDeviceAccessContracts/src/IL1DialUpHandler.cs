/*
 * Contract for managing Windows RAS dial-up phonebook entries and connecting through them. Callers
 * create, edit, validate or delete entries by name and store credentials and the default, auto VPN
 * and locked flags per entry. They then call Connect and Disconnect while the three connection
 * events report progress. Entry lists come either as read-only collections or from a phonebook
 * file path, and the owner disposes the handler when done.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Security.Permissions;
using Galrotro.Base.Contracts;

namespace Galrotro.DeviceAccess.Contracts
{
    public interface IL1DialUpHandler : IDisposable
    {
        //Events

        event Action ConnectionChangingToConnect;
        event Action ConnectionChangingToDisconnect;
        event Action ConnectionFinished;

        //Properties

        ReadOnlyCollection<IL1RasCountry> RasCountries { [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)] get; }
        /// <summary>
        /// The LinkDemand on this getter, and on the other attributed members, checks only the
        /// immediate caller for unrestricted environment permission; callers further up the stack
        /// are not checked.
        /// </summary>
        ReadOnlyCollection<String> RasDeviceNames { [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)] get; }

        IL1RasConnectionData GetConnectionData { get; }
        String GetEntryName { get; }
        IWin32Rasentry RasEntry { get; }

        //Methods

        Boolean Connect(String rasEntryName);
        /// <summary>
        /// Beyond the entry name, this overload passes user name, password, domain and an openDlg
        /// flag.
        /// </summary>
        Boolean Connect(String rasEntryName, String userName, String pwd, String domain, Boolean openDlg);
      
        Boolean Disconnect();
        Boolean Disconnect(String rasEntryName);
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        Boolean IsConnectedEntry(String rasEntryName);
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        Boolean IsConnectedEntry();

        /// <summary>
        /// Both read the phonebook at the given path: GetEntryProfiles returns device name, flags
        /// and prefix per entry, while GetEntryNames returns only the names.
        /// </summary>
        IList<IL1RasEntryProfile> GetEntryProfiles(String phonebookPath);
        IList<String> GetEntryNames(String phonebookPath);
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        Boolean IsAutoVpnEntry(String rasEntryName);

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        Boolean IsOpcoEntry(String rasEntryName);

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        String GetDefaultEntry();

        /// <summary>
        /// CreateEntry and EditEntry share one parameter list, so a change to one signature usually
        /// needs the same change in the other.
        /// </summary>
        Boolean CreateEntry(String rasEntryName, String countryId, String phoneNumber, String phoneAreaCode, String phonePrefix
                            , String device, Boolean showDlg);
        Boolean EditEntry(String rasEntryName, String countryId, String phoneNumber, String phoneAreaCode, String phonePrefix
                          , String device, Boolean openDlg);
        
        void GetDialupEntry(String rasEntryName);
        Boolean DeleteEntry(String rasEntryName);

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        void SetCredentials(String rasEntryName, String userName, String password, String domain);
        /// <summary>
        /// The language requires implementations to assign all three out parameters before
        /// returning, even when the entry has no stored credentials.
        /// </summary>
        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        void GetCredentials(String rasEntryName, out String userName, out String pwd, out String domain);

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        void SetDefaultEntry(String rasEntryName, Boolean isDefaultEntry);

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        void SetAutoVpnEntry(String rasEntryName, Boolean isAutoVpnEntry);

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        void SetLockedEntry(String rasEntryName, Boolean isLockedEntry);

        /// <summary>
        /// Answers with a Win32ApiResult, unlike the Boolean results of Connect, CreateEntry and
        /// DeleteEntry.
        /// </summary>
        Win32ApiResult ValidateEntryName(String rasEntryName);

        void AddOrEditRasDevices();

        [EnvironmentPermissionAttribute(SecurityAction.LinkDemand, Unrestricted = true)]
        String GetPrefix(String rasEntryName);

        void InitConnectionData();

        Boolean BackupPhonebook();

        IWin32Rasentry GetEntryEx(String rasEntryName);

        Boolean AddDeviceForDialUp(String deviceName);
    }
}
