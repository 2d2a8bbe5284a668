/*
 * Two-way data for creating or editing a WLAN profile. The settable members carry the SSID,
 * preference, connection mode, security, encryption, character type, password and AutoVPN choice
 * between caller and dialog. The getters state whether the preference may change and whether
 * AutoVPN is allowed. ISaveWlanProfileArguments wraps this object for saving.
 */
using System.Windows.Forms;
using Galrotro.Core.Contracts;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface ICreateOrEditWlanProfileArguments
    {
        string Ssid { get; set; }

        bool ProfilePreferenceCanBeChanged { get; }

        bool ProfileIsPreferred { get; set; }

        L2WlanConnectionType ConnectionType { get; set; }

        L2WlanConnectionProfileMode ConnectionMode { get; set; }

        L2WlanAuthenticationType SecurityType { get; set; }

        L2WlanEncryptionType EncryptionType { get; set; }

        L2WlanSystemProfileCharacterType CharacterType { get; set; }

        string Password { get; set; }

        Form Owner { get; }

        bool AutoVpnIsAllowed { get; }

        bool AutoVpnIsConfigured { get; set; }
    }
}
