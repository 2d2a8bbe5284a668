/*
 * Keeps an in-memory list of dial-up connection profiles in step with the RAS phonebook entries.
 * It resolves an IRasAccess from the core instance provider inside each method rather than holding
 * one. The constructor loads the list from the mobile broadband phonebook when the dial-up feature
 * is on. CreateEntry, EditEntry, DeleteEntry and SetDefaultEntry then change the phonebook and
 * mirror each change in the list through the private AddEntry and RemoveEntry helpers.
 * IsLockedEntry and EntryPrefix read only the cached list, while GetDialUpProfile and
 * GetDialUpProfiles2 read the phonebook directly and swallow any exception.
 */
namespace Galrotro.Model.DialUp
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Galrotro.Base.Contracts;
  using Galrotro.Contracts.Common;
  using Galrotro.Contracts.Model;
  using Galrotro.Core.Contracts;
  using Galrotro.Data;
  using Galrotro.DataAccessor;
  using Galrotro.Model.Connection;
  using Galrotro.Platform;

  public class DialUpModel : IDialUpModel
  {
    /// <summary>
    /// GetDialUpProfiles returns this instance itself, not a copy. Every item must be a
    /// ConnectionProfile, since several loops below cast each element to that type.
    /// </summary>
    private List<IConnectionProfile> dialUpProfiles;
    private readonly ICoreInstanceProvider cip;

    public DialUpModel(ICoreInstanceProvider cip)
    {
      this.cip = cip;
      this.dialUpProfiles = new List<IConnectionProfile>();

      // Runs at construction, so when the dial-up feature is on, the provider must already be able
      // to supply IRasAccess here.
      this.GetEntries();
    }

    public Win32ApiResult CreateEntry(string name, string countryId, string phone, string aeraCode, string prefix, string device, bool credentials, string user, string pwd, string domain)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      Win32ApiResult result = this.ValidateEntryName(name);

      // Any result other than Success0 stops before anything is written to the phonebook.
      if (result != Win32ApiResult.Success0)
      {
        return result;
      }

      irasAccess.CreateEntry(name, countryId, phone, aeraCode, prefix, device, false);
      if (credentials)
      {
        irasAccess.SetCredentials(name, user, pwd, domain);
      }

      // Count is read before the new entry is cached, so only a first entry becomes the default.
      // With zero cached profiles, both calls below get true; with three, both get false.
      int count = this.dialUpProfiles.Count;

      irasAccess.SetDefaultEntry(name, count == 0);
      this.AddEntry(name, false, prefix, count == 0);

      return Win32ApiResult.Success0;
    }

    public void EditEntry(string name, string countryId, string phone, string aeraCode, string prefix, string device, bool credentials, string user, string pwd, string domain)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();

      irasAccess.EditEntry(name, countryId, phone, aeraCode, prefix, device, false);
      // Entries reported by IsOpcoEntry get their credentials checked and possibly rewritten even
      // when credentials is false.
      bool saveCredential = irasAccess.IsOpcoEntry(name);
      if (credentials || saveCredential )
      {
        IRasCredentials creds = irasAccess.GetCredentials(name);
        // Credentials are written only when the user or password differs, so a change to the
        // domain alone is not saved.
        if (creds.User != user || creds.Password != pwd)
        {
          irasAccess.SetCredentials(name, user, pwd, domain);
        }
      }

      // The three-argument overload keeps an existing profile's default flag; a name not yet
      // cached becomes default only if the cache is empty.
      this.AddEntry(name, false, prefix);
    }

    public void EditSettings(string entryName, string selectedDevice)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      irasAccess.EditSettings(entryName, selectedDevice);
    }

    public IWin32Rasentry GetEntry(string entryName)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      return irasAccess.GetEntryEx(entryName);
    }

    public bool DeleteEntry(string entryName)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      bool result = irasAccess.DeleteEntry(entryName);

      // The cache entry is removed whether or not the phonebook deletion succeeded; the return
      // value reflects only the phonebook call.
      this.RemoveEntry(entryName);

      return result;
    }

    public string GetPrefix(string entryName)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      return irasAccess.GetPrefix(entryName);
    }

    public IList<IRasCountry> Countries
    {
      get
      {
        IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
        return irasAccess.Countries;
      }
    }

    /// <summary>
    /// Changes only the cache; the phonebook is not touched.
    /// </summary>
    public void AddProfil(string entry, string prefix, bool isDefault)
    {
      this.AddEntry(entry, false, prefix, isDefault);
    }

    /// <summary>
    /// Rebuilds the cache with the chosen profile first and the rest after it in their old order,
    /// so that only the chosen one is marked default in both the phonebook and the cache. For
    /// example, [A, B(default), C] with entryName C gives [C(default), A, B]. If the chosen profile
    /// is already default, the old order is restored unchanged. If no profile has that name, any
    /// current default is cleared.
    /// </summary>
    public void SetDefaultEntry(string entryName)
    {
      // A snapshot is needed because the cached list is cleared and refilled in place.
      var profileList = new List<IConnectionProfile>(this.dialUpProfiles);
      this.dialUpProfiles.Clear();

      IRasAccess access = this.cip.GetInstanceOf<IRasAccess>();
      foreach (IConnectionProfile profile in profileList)
      {
        if (profile.Name == entryName)
        {
          var dialupProfile = profile as IConnectionProfileDialUpExtension;

          if (dialupProfile != null && dialupProfile.IsDefaultProfile)
          {
            // Puts the snapshot back as a new list, leaving every flag as it was.
            this.dialUpProfiles = new List<IConnectionProfile>(profileList);
            return;
          }

          // The phonebook default is set even for a profile that lacks the dial-up extension,
          // whose own flag then stays unchanged.
          access.SetDefaultEntry(profile.Name, true);

          if (dialupProfile != null)
          {
            dialupProfile.IsDefaultProfile = true;
          }
          
          this.dialUpProfiles.Add(profile);

          break;
        }
      }

      foreach (IConnectionProfile profile in profileList)
      {
        if (profile.Name != entryName)
        {
          var dialupProfile = profile as IConnectionProfileDialUpExtension;

          // Only profiles currently marked default are cleared, both in the phonebook and on the
          // profile.
          if (dialupProfile != null && dialupProfile.IsDefaultProfile)
          {
            access.SetDefaultEntry(profile.Name, false);
            dialupProfile.IsDefaultProfile = false;
          }
          
          this.dialUpProfiles.Add(profile);
        }
      }
    }

    public List<IConnectionProfile> GetDialUpProfiles()
    {
      return this.dialUpProfiles;
    }

    public bool DeleteProfil(string entry)
    {
      return this.DeleteEntry(entry);
    }

    /// <summary>
    /// The first cached profile with the name decides; an unknown name gives false.
    /// </summary>
    public bool IsLockedEntry(string entry)
    {
      bool result = false;

      foreach (ConnectionProfile item in this.dialUpProfiles)
      {
        if (item.Name == entry)
        {
          result = item.IsLockedProfile;
          break;
        }
      }

      return result;
    }

    /// <summary>
    /// The first cached profile with the name decides; an unknown name gives an empty string.
    /// </summary>
    public string EntryPrefix(string entry)
    {
      string result = string.Empty;
      
      foreach (ConnectionProfile item in this.dialUpProfiles)
      {
        if (item.Name == entry)
        {
          result = item.ProfilePrefix;
          break;
        }
      }

      return result;
    }

    public IRasCredentials GetCredentials(string entryName)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      return irasAccess.GetCredentials(entryName);
    }

    /// <summary>
    /// Keeps RAS device names, in RAS order, that match no WAN device name from the mobile core.
    /// For example, RAS names [X, Y] with a WAN device named Y give [X].
    /// </summary>
    public System.Collections.ObjectModel.ReadOnlyCollection<string> GetRelevantRasDeviceNames()
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      IL2MobileCore l2mCore = this.cip.GetInstanceOf<IL2MobileCore>();
      List<WanDevice> wanDevices = new List<WanDevice>();
      l2mCore.GetDevices(false, wanDevices);
      IEnumerable<string> rasDevices = irasAccess.RasDeviceNames;
      List<string> result = new List<string>();
      foreach (string rasName in rasDevices)
      {
        bool add = false;
        foreach (WanDevice l2DeviceName in wanDevices)
        {
          if (l2DeviceName.Name == rasName)
          {
            add = true;
            break;
          }
        }

        if (add == false)
        {
          result.Add(rasName);
        }
      }

      return new System.Collections.ObjectModel.ReadOnlyCollection<string>(result);
    }

    public bool IsOpCoEntry(string entryName)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      return irasAccess.IsOpcoEntry(entryName);
    }

    public Win32ApiResult ValidateEntryName(string entryName)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      return irasAccess.ValidateEntryName(entryName);
    }

    /// <summary>
    /// Any exception during the lookup yields null instead of propagating. The locked flag on the
    /// result is always false.
    /// </summary>
    public IDialUpProfile GetDialUpProfile(string name)
    {
      try
      {
        IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
        IWin32Rasentry entry = irasAccess.GetEntryEx(name);
        string phonePrefix = irasAccess.GetPrefix(name);
        bool isAutoVpn = irasAccess.IsAutoVpnEntry(name);
        DialUpProfile profile = new DialUpProfile(name, phonePrefix, entry.LocalPhoneNumber, entry.DeviceName, isAutoVpn, false);

        return profile;
      }
      catch (Exception)
      {
      }

      return null;
    }

    /// <summary>
    /// Builds profiles straight from the phonebook file, leaving the phone number and device empty
    /// and writing each locked flag back through SetLockedEntry, then backs up the phonebook. The
    /// cache is not touched. An exception part way through returns the profiles gathered so far and
    /// skips the backup.
    /// </summary>
    public IEnumerable<IDialUpProfile> GetDialUpProfiles2()
    {
      var profiles = new List<IDialUpProfile>();
      try
      {
        string filename = EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename;

        IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
        IEnumerable<IRasEntryProfile> entryProfiles = irasAccess.GetEntryProfiles(filename);
        foreach (IRasEntryProfile entryProfile in entryProfiles)
        {
          profiles.Add(new DialUpProfile(entryProfile.EntryName, entryProfile.EntryPrefix, string.Empty, string.Empty, entryProfile.AutoVpn, entryProfile.LockedEntry));
          irasAccess.SetLockedEntry(entryProfile.EntryName, entryProfile.LockedEntry);
        }

        irasAccess.BackupPhonebook();
      }
      catch (Exception)
      {
      }
      
      return profiles;
    }

    /// <summary>
    /// Updates a cached profile of the same name in place, including its default flag, or else
    /// appends a new custom, unlocked profile. The locked and custom flags of an existing profile
    /// are left as they are.
    /// </summary>
    private void AddEntry(string name, bool autoVpn, string prefix, bool isDefault)
    {
      foreach (ConnectionProfile profile in this.dialUpProfiles)
      {
        if (profile.Name == name)
        {
          profile.AutoVPN = autoVpn;
          profile.IsDefaultProfile = isDefault;
          profile.ProfilePrefix = prefix;
          
          return;
        }
      }

      this.dialUpProfiles.Add(
        new ConnectionProfile(RankModuleType.DialUp)
          {
            Name = name,
            AutoVPN = autoVpn,
            IsLockedProfile = false,
            IsDefaultProfile = isDefault,
            IsCustom = true,
            ProfilePrefix = prefix
          });
    }

    /// <summary>
    /// Same as the four-argument overload, except that an existing profile keeps its default flag
    /// and a new one is default only when the cache is empty.
    /// </summary>
    private void AddEntry(string name, bool autoVpn, string prefix)
    {
      foreach (ConnectionProfile profile in this.dialUpProfiles)
      {
        if (profile.Name == name)
        {
          profile.AutoVPN = autoVpn;
          profile.ProfilePrefix = prefix;

          return;
        }
      }

      bool isFirst = this.dialUpProfiles.Count < 1;

      this.dialUpProfiles.Add(
        new ConnectionProfile(RankModuleType.DialUp)
          {
            Name = name,
            AutoVPN = autoVpn,
            IsLockedProfile = false,
            IsDefaultProfile = isFirst,
            IsCustom = true,
            ProfilePrefix = prefix
          });
    }

    private void RemoveEntry(string name)
    {
      foreach (ConnectionProfile profile in this.dialUpProfiles)
      {
        if (profile.Name == name)
        {
          // Returning right after Remove ends the enumeration before the modified list would be
          // iterated again; only the first match is removed.
          this.dialUpProfiles.Remove(profile);
          return;
        }
      }
    }

    /// <summary>
    /// Replaces the cache with the phonebook entries. When the feature is off, the list is left as
    /// is, which is empty at construction. Locked entries are marked as not custom.
    /// </summary>
    private void GetEntries()
    {
      if (OpcoSettings.Profile.Features.DialUp)
      {
        string filename = EnvironmentData.GetInstance().FileSystem.MobileBroadbandPhonebookFilename;

        this.dialUpProfiles.Clear();
        IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
        IEnumerable<IRasEntryProfile> entryProfiles = irasAccess.GetEntryProfiles(filename);
        foreach (IRasEntryProfile entryProfile in entryProfiles)
        {
          this.dialUpProfiles.Add(
            new ConnectionProfile(RankModuleType.DialUp)
              {
                Name = entryProfile.EntryName,
                AutoVPN = entryProfile.AutoVpn,
                IsDefaultProfile = entryProfile.DefaultEntry,
                IsLockedProfile = entryProfile.LockedEntry,
                IsCustom = !entryProfile.LockedEntry,
                ProfilePrefix = entryProfile.EntryPrefix
              });
        }
      }
    }

    public void SetAutoVpn(string name, bool autoVpn)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      irasAccess.SetAutoVpn(name, autoVpn);
    }

    /// <summary>
    /// Starts the VPN only when the entry is connected and flagged for auto-VPN. The return value
    /// is the connection state, whether or not a VPN was started.
    /// </summary>
    public bool ConnectToVpnIfRequired(string name)
    {
      IRasAccess irasAccess = this.cip.GetInstanceOf<IRasAccess>();
      bool isConnected = irasAccess.IsConnected(name);
      if (isConnected)
      {
        bool isAutoVPN = irasAccess.IsAutoVpnEntry(name);
        if (isAutoVPN)
        {
          IVpnHandler vpnHandler = this.cip.GetInstanceOf<IVpnHandler>();
          vpnHandler.DialUpConnectVpn();
        }
      }

      return isConnected;
    }
  }
}
