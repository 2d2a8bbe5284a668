/*
 * Declares dial-up (RAS) phonebook access. It offers countries and device names for building
 * entries; creating, editing, deleting and reading entries; managing credentials and the default,
 * locked and auto-VPN flags; validating names; reading profiles from a phonebook path; backing up
 * the phonebook; and checking connection state. Every entry operation addresses its entry by name.
 */
using System.Collections.Generic;
using Galrotro.Base.Contracts;

namespace Galrotro.Core.Contracts
{
    public interface IRasAccess
    {
        IList<IRasCountry> Countries { get; }

        IEnumerable<string> RasDeviceNames { get; }

        void CreateEntry(string name, string countryId, string phone, string areaCode, string prefix, string device, bool showDialog);

        void SetCredentials(string name, string user, string password, string domain);

        void SetDefaultEntry(string name, bool isDefaultEntry);

        /// <summary>
        /// Unlike CreateEntry, which returns nothing, EditEntry and DeleteEntry return a bool that
        /// the caller can check.
        /// </summary>
        bool EditEntry(string name, string countryId, string phone, string areaCode, string prefix, string device, bool openDialog);

        IWin32Rasentry GetEntryEx(string entryName);

        bool DeleteEntry(string entryName);

        IRasCredentials GetCredentials(string entryName);

        bool IsOpcoEntry(string entryName);

        /// <summary>
        /// The validation result comes back as a Win32ApiResult instead of a bool.
        /// </summary>
        Win32ApiResult ValidateEntryName(string entryName);

        IEnumerable<IRasEntryProfile> GetEntryProfiles(string phonebookPath);

        void EditSettings(string entryName, string selectedDevice);

        string GetPrefix(string entryName);

        bool IsAutoVpnEntry(string entryName);

        void BackupPhonebook();

        void SetLockedEntry(string entryName, bool lockedEntry);

        void SetAutoVpn(string entryName, bool autoVpn);

        bool IsConnected(string entryName);
    }

    public interface IRasCountry
    {
        string Id { get; }

        string Name { get; }
    }

    public interface IRasCredentials
    {
        string User { get; }

        string Password { get; }

        string Domain { get; }
    }

    /// <summary>
    /// Carries the same per-entry flags that SetAutoVpn, SetDefaultEntry and SetLockedEntry take,
    /// plus the entry prefix.
    /// </summary>
    public interface IRasEntryProfile
    {
        string EntryName { get; }

        bool AutoVpn { get; }

        bool DefaultEntry { get; }

        bool LockedEntry { get; }

        string EntryPrefix { get; }
    }
} // Galrotro.Core.Contracts
