/*
 * Declares the dial-up model over RAS entries, all addressed by entry name. It covers creating,
 * editing, deleting and locking entries, and reading entries, prefixes, credentials, countries and
 * device names. It also sets the default entry and handles an automatic VPN per entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using IConnectionProfile = Galrotro.Gui.Interfaces.Common.IConnectionProfile;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IDialUpModel
  {
    /// <summary>
    /// Reports its outcome as a Win32ApiResult, while EditEntry takes the same parameters but
    /// returns nothing.
    /// </summary>
    Win32ApiResult CreateEntry(string name, string countryId, string phone, string aeraCode, string prefix, string device, bool credentials, string user, string pwd, string domain);
    void EditEntry(string name, string countryId, string phone, string aeraCode, string prefix, string device, bool credentials, string user, string pwd, string domain);
    void EditSettings(string entryName, string selectedDevice);
    IWin32Rasentry GetEntry(string entryName);
    string GetPrefix(string entryName);
    IList<IRasCountry> Countries { get; }
    void SetDefaultEntry(string entryName);
    /// <summary>
    /// Returns the GUI IConnectionProfile type aliased above, whereas GetDialUpProfiles2 returns
    /// IDialUpProfile items.
    /// </summary>
    List<IConnectionProfile> GetDialUpProfiles();
    bool DeleteProfile(string entry);
    bool IsLockedEntry(string entryName);
    IRasCredentials GetCredentials(string entryName);
    ReadOnlyCollection<string> GetRelevantRasDeviceNames();
    IDialUpProfile GetDialUpProfile(string name);
    IEnumerable<IDialUpProfile> GetDialUpProfiles2();
    void SetAutoVpn(string name, bool autoVpn);
    bool ConnectToVpnIfRequired(string name);
  }
}
