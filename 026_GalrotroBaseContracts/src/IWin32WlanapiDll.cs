/*
 * Wraps native WLAN API calls, keyed by interface GUIDs from CliWlanEnumInterfaces except for the
 * security settings pair. Every call returns a bool for success; profile XML, SDDL and access
 * values come back in out parameters, and lists are caller-supplied. Loaded and LoadedChanged
 * report whether the library is available, and ConnectingFailed carries an interface GUID and two
 * strings.
 */
using System;

namespace Galrotro.Base.Contracts
{
    public interface IWin32WlanapiDll
    {
        bool Loaded { get; }
        event Action LoadedChanged;
        event Action<Guid, string, string> ConnectingFailed;

        bool CliWlanConnect(Guid interfaceId, string profileName);
        bool CliWlanDeleteProfile(Guid interfaceId, string profileName);
        bool CliWlanDisconnect(Guid interfaceId);
        bool CliWlanEnumInterfaces(System.Collections.Generic.IList<Guid> interfaceIds);
        bool CliWlanGetAvailableNetworkList(Guid interfaceId, bool adhocProfiles, bool manualHiddenProfiles, System.Collections.Generic.IList<IWin32WlanAvailableNetwork> networks);
        bool CliWlanGetProfile(Guid interfaceId, string profileName, out string profileXml);
        bool CliWlanGetProfileList(Guid interfaceId, System.Collections.Generic.IList<IWin32WlanProfileInfo> profiles);
        /// <summary>
        /// Returns the current SDDL together with the read-access value; a changed SDDL goes back
        /// through CliWlanSetSecuritySettings.
        /// </summary>
        bool CliWlanGetSecuritySettings(out string currentSddl, out int wlanReadAccess);
        /// <summary>
        /// The overwrite flag decides whether an existing profile with the same name is replaced.
        /// </summary>
        bool CliWlanSetProfile(Guid interfaceId, string profileXml, bool overwrite);
        bool CliWlanSetProfileList(Guid interfaceId, System.Collections.Generic.IList<string> profileNames);
        /// <summary>
        /// The position is the profile's index in the interface's preference order, where 0 comes
        /// first.
        /// </summary>
        bool CliWlanSetProfilePosition(Guid interfaceId, string profileName, int position);
        bool CliWlanSetSecuritySettings(string modifiedSddl);
    }
}
