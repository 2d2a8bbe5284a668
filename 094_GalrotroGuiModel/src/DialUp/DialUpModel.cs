/*
 * Keeps an in-memory list of dial-up connection profiles in step with the RAS phonebook and passes
 * entry operations on to IRasAccess. The constructor loads the list from the mobile broadband
 * phonebook file once, and only when the operator profile enables dial-up. After that,
 * CreateEntry, EditEntry, SetDefaultEntry and DeleteProfile each change the RAS side first and
 * then patch the cached list through AddEntry or RemoveEntry rather than reloading it. IRasAccess
 * is resolved from the instance provider on every call, while the GUI separation object is
 * resolved once. DialUpProfile is a plain value object returned by the single-entry and
 * phonebook-wide reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Model.Shared;
using Galrotro.LogEngine;
using IConnectionProfile = Galrotro.Gui.Interfaces.Common.IConnectionProfile;

namespace Galrotro.Gui.Model.DialUp
{
    internal class DialUpModel : IDialUpModel
    {
        /// <summary>
        /// Cached profiles, each a ConnectionProfile created in this class; every lookup by name
        /// stops at the first match, so names are treated as unique.
        /// </summary>
        private List<IConnectionProfile> dialUpProfiles;

        private readonly ICoreInstanceProvider coreInstanceProvider;
        /// <summary>
        /// Resolved once in the constructor; it supplies the phonebook file name and the dial-up
        /// feature switch that GetEntries reads.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        public DialUpModel(ICoreInstanceProvider coreInstanceProvider)
        {
            this.coreInstanceProvider = coreInstanceProvider;
            coreGuiSeparation = this.coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            dialUpProfiles = new List<IConnectionProfile>();
            // Must run after coreGuiSeparation is assigned, since GetEntries reads it.
            GetEntries();
        }

        /// <summary>
        /// If RAS rejects the name, its result is returned unchanged and nothing is created. On
        /// success, credentials are written only when requested. The entry becomes the default
        /// exactly when the cache is empty: with 0 cached profiles it is made default, and with 2
        /// it is stored as non-default.
        /// </summary>
        public Win32ApiResult CreateEntry(string name, string countryId, string phone, string aeraCode, string prefix, string device, bool credentials, string user, string pwd, string domain)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            Win32ApiResult apiResult = ValidateEntryName(name);
            if (apiResult != Win32ApiResult.Success)
            {
                return apiResult;
            }

            rasAccess.CreateEntry(name, countryId, phone, aeraCode, prefix, device, false);

            if (credentials)
            {
                rasAccess.SetCredentials(name, user, pwd, domain);
            }

            // The count is taken before AddEntry, so the new entry is not counted against itself.
            int profileCount = dialUpProfiles.Count;
            rasAccess.SetDefaultEntry(name, profileCount == 0);
            AddEntry(name, false, prefix, profileCount == 0);

            return Win32ApiResult.Success;
        }

        /// <summary>
        /// Operator entries (IsOpcoEntry) get their credentials checked even when credentials is
        /// false. The stored credentials are read and rewritten only if user or password differs.
        /// The cache is then updated through the three-argument AddEntry, which keeps an existing
        /// profile's default flag.
        /// </summary>
        public void EditEntry(string name, string countryId, string phone, string aeraCode, string prefix, string device, bool credentials, string user, string pwd, string domain)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            rasAccess.EditEntry(name, countryId, phone, aeraCode, prefix, device, false);
            bool isOpcoEntry = rasAccess.IsOpcoEntry(name);
            if (credentials || isOpcoEntry)
            {
                IRasCredentials currentCredentials = rasAccess.GetCredentials(name);
                if (currentCredentials.User != user || currentCredentials.Password != pwd)
                {
                    rasAccess.SetCredentials(name, user, pwd, domain);
                }
            }

            AddEntry(name, false, prefix);
        }

        public void EditSettings(string entryName, string selectedDevice)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            rasAccess.EditSettings(entryName, selectedDevice);
        }

        public IWin32Rasentry GetEntry(string entryName)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            return rasAccess.GetEntryEx(entryName);
        }

        /// <summary>
        /// The name is removed from the cache whatever RAS reports, so it is dropped even when
        /// result is false.
        /// </summary>
        private bool DeleteEntry(string entryName)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            bool result = rasAccess.DeleteEntry(entryName);
            RemoveEntry(entryName);
            return result;
        }

        public string GetPrefix(string entryName)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            return rasAccess.GetPrefix(entryName);
        }

        public IList<IRasCountry> Countries
        {
            get
            {
                IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
                return rasAccess.Countries;
            }
        }

        /// <summary>
        /// Rebuilds the list with the chosen entry first and all others after it in their old
        /// order. The default flag is cleared, in RAS and in the profile, on every other profile
        /// that had it. Example: [A default, B, C] with entryName C gives [C default, A, B] with A
        /// cleared. If the entry is already default, the list is restored unchanged. If no profile
        /// has that name, every default flag is cleared and none is set.
        /// </summary>
        public void SetDefaultEntry(string entryName)
        {
            // The snapshot is taken before clearing, because both loops below read from it while
            // dialUpProfiles is refilled.
            List<IConnectionProfile> tmpProfiles = new List<IConnectionProfile>(dialUpProfiles);
            dialUpProfiles.Clear();

            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();

            foreach (var profile in tmpProfiles)
            {
                if (profile.Name == entryName)
                {
                    // A profile that does not implement the dial-up extension is still made
                    // default in RAS, but carries no default flag in the cache.
                    var dialUpProfile = profile as IConnectionProfileDialUpExtension;
                    if (dialUpProfile != null && dialUpProfile.IsDefaultProfile)
                    {
                        dialUpProfiles = new List<IConnectionProfile>(tmpProfiles);
                        return;
                    }
                    rasAccess.SetDefaultEntry(profile.Name, true);
                    if (dialUpProfile != null)
                    {
                        dialUpProfile.IsDefaultProfile = true;
                    }
                    dialUpProfiles.Add(profile);
                    break;
                }
            }
            foreach (IConnectionProfile profile in tmpProfiles)
            {
                if (profile.Name == entryName)
                {
                    continue;
                }
                var dialUpProfile = profile as IConnectionProfileDialUpExtension;
                if (dialUpProfile != null && dialUpProfile.IsDefaultProfile)
                {
                    rasAccess.SetDefaultEntry(profile.Name, false);
                    dialUpProfile.IsDefaultProfile = false;
                }
                dialUpProfiles.Add(profile);
            }
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, so callers see later changes made here and
        /// any change they make reaches the cache.
        /// </summary>
        public List<IConnectionProfile> GetDialUpProfiles()
        {
            return dialUpProfiles;
        }

        public bool DeleteProfile(string entry)
        {
            return DeleteEntry(entry);
        }

        /// <summary>
        /// Returns the locked flag of the first profile with that name, or false when none matches.
        /// The foreach casts each element to ConnectionProfile, which every element added by this
        /// class is.
        /// </summary>
        public bool IsLockedEntry(string entry)
        {
            bool bIsLocked = false;
            foreach (ConnectionProfile profile in dialUpProfiles)
            {           
                if (profile.Name == entry)
                {
                    bIsLocked = profile.IsLockedProfile;
                    break;
                }
            }

            return bIsLocked;
        }

        public IRasCredentials GetCredentials(string entryName)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            return rasAccess.GetCredentials(entryName);
        }

        /// <summary>
        /// Returns the RAS device names that the mobile core does not also report, compared by
        /// exact string equality. Example: RAS devices A, B, C and mobile core devices B give A and
        /// C.
        /// </summary>
        public ReadOnlyCollection<string> GetRelevantRasDeviceNames()
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            IL2MobileCore mobileCore = coreInstanceProvider.GetInstanceOf<IL2MobileCore>();
            List<string> deviceList = new List<string>();
            // GetDeviceNames fills the list passed to it rather than returning one.
            mobileCore.GetDeviceNames(deviceList);
            IEnumerable<string> rasDeviceNames = rasAccess.RasDeviceNames;
            var result = new List<string>();
            foreach (var rasDeviceName in rasDeviceNames)
            {
                var contained = false;

                foreach (var deviceName in deviceList)
                {
                    if (deviceName == rasDeviceName)
                    {
                        contained = true;
                        break;
                    }
                }
                if (!contained)
                {
                    result.Add(rasDeviceName);
                }
            }
            return new ReadOnlyCollection<string>(result);
        }
        
        private Win32ApiResult ValidateEntryName(string entryName)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            return rasAccess.ValidateEntryName(entryName);
        }

        /// <summary>
        /// Builds a DialUpProfile from the RAS entry, its prefix and its auto-VPN flag; the locked
        /// flag is always false here. Any exception, for example from an unknown name, yields null
        /// instead.
        /// </summary>
        public IDialUpProfile GetDialUpProfile(string name)
        {
            try
            {
                // Read the user profile
                IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
                IWin32Rasentry rasEntry = rasAccess.GetEntryEx(name);
                string phonePrefix = rasAccess.GetPrefix(name);
                bool isAutoVpn = rasAccess.IsAutoVpnEntry(name);
                var isLockedEntry = false;

                DialUpProfile entry = new DialUpProfile(name, phonePrefix, rasEntry.LocalPhoneNumber, rasEntry.DeviceName, isAutoVpn, isLockedEntry);
                return entry;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Reads every entry of the phonebook file into a DialUpProfile with empty phone number and
        /// device, writes each entry's locked flag back into RAS, and then backs up the phonebook.
        /// The cached list is not touched. If anything throws, the profiles collected so far are
        /// returned and the backup is skipped.
        /// </summary>
        public IEnumerable<IDialUpProfile> GetDialUpProfiles2()
        {
            var result = new List<IDialUpProfile>();
            try
            {
                string phonebookFile = coreGuiSeparation.EnvironmentFileMobileBroadbandPhonebookFilename;
                IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();

                IEnumerable<IRasEntryProfile> profiles = rasAccess.GetEntryProfiles(phonebookFile);
                foreach (IRasEntryProfile profile in profiles)
                {
                    result.Add(new DialUpProfile(profile.EntryName, profile.EntryPrefix, String.Empty, String.Empty, profile.AutoVpn, profile.LockedEntry));
                    rasAccess.SetLockedEntry(profile.EntryName, profile.LockedEntry);
                }

                rasAccess.BackupPhonebook();
            }
            catch (Exception)
            {
            }
            return result;
        }

        /// <summary>
        /// Updates the cached profile with that name, or appends a new custom, unlocked profile.
        /// Unlike the three-argument overload, this one always overwrites IsDefaultProfile.
        /// </summary>
        private void AddEntry(string name, bool autoVpn, string prefix, bool  isDefault)
        {
            foreach (ConnectionProfile profile in dialUpProfiles)
            {
                if (profile.Name == name)
                {
                    profile.AutoVPN = autoVpn;
                    profile.IsDefaultProfile = isDefault;
                    profile.ProfilePrefix = prefix;
                    return;
                }
            }
            dialUpProfiles.Add(new ConnectionProfile(RankModuleType.DialUp) { Name = name, AutoVPN = autoVpn, IsLockedProfile = false, IsDefaultProfile = isDefault, IsCustom = true, ProfilePrefix = prefix });
        }

        /// <summary>
        /// Leaves an existing profile's default flag as it is; a new profile becomes default only
        /// when the cache is empty.
        /// </summary>
        private void AddEntry(string name, bool autoVpn, string prefix)
        {
            foreach (ConnectionProfile profile in dialUpProfiles)
            {
                if (profile.Name == name)
                {
                    profile.AutoVPN = autoVpn;
                    profile.ProfilePrefix = prefix;
                    return;
                }
            }
            bool isDefault = dialUpProfiles.Count < 1 ? true : false;
            dialUpProfiles.Add(new ConnectionProfile(RankModuleType.DialUp) { Name = name, AutoVPN = autoVpn, IsLockedProfile = false, IsDefaultProfile = isDefault, IsCustom = true, ProfilePrefix = prefix });
        }

        private void RemoveEntry(string name)
        {
            foreach (ConnectionProfile profile in dialUpProfiles)
            {
                if (profile.Name == name)
                {
                    // Returning straight after Remove matters, because continuing a foreach over a
                    // list that has just changed would throw InvalidOperationException.
                    dialUpProfiles.Remove(profile);
                    return;
                }
            }
        }

        /// <summary>
        /// When the dial-up feature switch is off, the cache is left as it is, which after
        /// construction means empty. Otherwise the cache is replaced with one ConnectionProfile per
        /// phonebook entry, taking the default, locked and prefix values from the file; locked
        /// entries are marked as not custom.
        /// </summary>
        private void GetEntries()
        {
            if (coreGuiSeparation.OpcoProfileFeaturesDialUp)
            {
                string phonebookFile = coreGuiSeparation.EnvironmentFileMobileBroadbandPhonebookFilename;
                dialUpProfiles.Clear();
                IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
                IEnumerable<IRasEntryProfile> profiles = rasAccess.GetEntryProfiles(phonebookFile);
                foreach (IRasEntryProfile rasEntry in profiles)
                {
                    dialUpProfiles.Add(new ConnectionProfile(RankModuleType.DialUp) { Name = rasEntry.EntryName, AutoVPN = rasEntry.AutoVpn, IsDefaultProfile = rasEntry.DefaultEntry, IsLockedProfile = rasEntry.LockedEntry, IsCustom = !rasEntry.LockedEntry, ProfilePrefix = rasEntry.EntryPrefix });
                }
            }
        }

        public void SetAutoVpn(string name, bool autoVpn)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            rasAccess.SetAutoVpn(name, autoVpn);
        }

        /// <summary>
        /// Returns whether the entry is connected. The VPN is started only for a connected entry
        /// flagged for auto-VPN, and the return value does not reflect the VPN outcome.
        /// </summary>
        public bool ConnectToVpnIfRequired(string name)
        {
            IRasAccess rasAccess = coreInstanceProvider.GetInstanceOf<IRasAccess>();
            bool connected = rasAccess.IsConnected(name);
            if (connected)
            {
                bool isAutoVpn = rasAccess.IsAutoVpnEntry(name);
                if (isAutoVpn)
                {
                    IVpnHandler vpnHandler = coreInstanceProvider.GetInstanceOf<IVpnHandler>();
                    vpnHandler.DialUpConnectVpn();
                }
            }
            return connected;
        }
    }

    /// <summary>
    /// Mutable value object; the constructor only copies its arguments.
    /// </summary>
    sealed internal class DialUpProfile : IDialUpProfile
    {
        internal DialUpProfile(string name, string phonePrefix, string localPhoneNumber, string device, bool isAutoVpn, bool isLockedEntry)
        {
            Name = name;
            Device = device;
            IsAutoVpn = isAutoVpn;
            LocalPhoneNumber = localPhoneNumber;
            PhonePrefix = phonePrefix;
            IsLockedEntry = isLockedEntry;
        }

        public string Name { get; set; }
        public string Device { get; set; }
        public bool IsAutoVpn { get; set; }
        public string LocalPhoneNumber { get; set; }
        public string PhonePrefix { get; set; }
        public bool IsLockedEntry { get; set; }
    }
}
