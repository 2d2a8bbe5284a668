/*
 * Describes each supported VPN client by a display name, a profile name and a use flag, through
 * one abstract base type. Most subclasses forward the profile name and the flag to matching fields
 * under MisaliaSettings.Profile.VPN, so reading or writing them reads or writes the shared
 * settings object, and every instance of a class sees the same values. CiscoVpn is the exception
 * for the profile name: it keeps it in its own instance, taken from its constructor, while its
 * flag still goes to the shared settings. The F5NetworksVpn and NcpVpn constructors write
 * "default" into their stored profile name each time an instance is created. The client name is
 * the ToString of a VpnClients member, so it equals that member's name.
 */
using Galrotro.DataAccessor;

namespace Galrotro.Core.Internals.Vpn
{
    /// <summary>
    /// Common surface used to handle any client alike; subclasses decide where the profile name and
    /// use flag are stored.
    /// </summary>
    abstract class VpnSupportedClients
    {
        internal abstract string VpnClientName { get; }
        internal abstract string VpnProfileName { get; set; }
        internal abstract bool   UseVpnProfile { get; set; }
    }

    sealed class MsVpn : VpnSupportedClients
    {
        /// <summary>
        /// The enum member name becomes the client name, e.g. VpnClients.Microsoft yields
        /// "Microsoft".
        /// </summary>
        internal override string VpnClientName =>
            VpnClients.Microsoft.ToString();

        /// <summary>
        /// Reads and writes go straight to MisaliaSettings.Profile.VPN, so a set here changes the
        /// stored profile setting.
        /// </summary>
        internal override string VpnProfileName
        {
            get => MisaliaSettings.Profile.VPN.MsVpnName;
            set => MisaliaSettings.Profile.VPN.MsVpnName = value;
        }

        internal override bool UseVpnProfile
        {
            get => MisaliaSettings.Profile.VPN.UseMsVPN;
            set => MisaliaSettings.Profile.VPN.UseMsVPN = value;
        }
    }

    sealed class CiscoAnyConnectVpn : VpnSupportedClients
    {
        internal override string VpnClientName =>
            VpnClients.AnyConnect.ToString();

        internal override string VpnProfileName
        {
            get => MisaliaSettings.Profile.VPN.CiscoAnyConnectVpnName;
            set => MisaliaSettings.Profile.VPN.CiscoAnyConnectVpnName = value;
        }

        internal override bool UseVpnProfile
        {
            get => MisaliaSettings.Profile.VPN.UseCiscoAnyConnectVPN;
            set => MisaliaSettings.Profile.VPN.UseCiscoAnyConnectVPN = value;
        }
    }

    sealed class F5NetworksVpn : VpnSupportedClients
    {
        /// <summary>
        /// Creating an instance writes "default" into the shared F5NetworksVpnName setting,
        /// replacing whatever was stored there before.
        /// </summary>
        internal F5NetworksVpn() => VpnProfileName = "default";

        internal override string VpnClientName => VpnClients.F5Networks.ToString();

        internal override string VpnProfileName
        {
            get => MisaliaSettings.Profile.VPN.F5NetworksVpnName;
            set => MisaliaSettings.Profile.VPN.F5NetworksVpnName = value;
        }

        internal override bool UseVpnProfile
        {
            get => MisaliaSettings.Profile.VPN.UseF5NetworksVPN;

            set => MisaliaSettings.Profile.VPN.UseF5NetworksVPN = value;
        }
    }

    sealed class NcpVpn : VpnSupportedClients
    {
        /// <summary>
        /// As with F5NetworksVpn, each new instance overwrites the shared NcpVpnName setting with
        /// "default".
        /// </summary>
        internal NcpVpn() => VpnProfileName = "default";

        internal override string VpnClientName => VpnClients.NCP.ToString();

        internal override string VpnProfileName
        {
            get => MisaliaSettings.Profile.VPN.NcpVpnName;
            set => MisaliaSettings.Profile.VPN.NcpVpnName = value;
        }

        internal override bool UseVpnProfile
        {
            get => MisaliaSettings.Profile.VPN.UseNcpVPN;
            set => MisaliaSettings.Profile.VPN.UseNcpVPN = value;
        }
    }

    sealed class NortelVpn : VpnSupportedClients
    {
        internal override string VpnClientName =>
            VpnClients.Nortel.ToString();

        internal override string VpnProfileName
        {
            get => MisaliaSettings.Profile.VPN.NortelVpnName;
            set => MisaliaSettings.Profile.VPN.NortelVpnName = value;
        }

        internal override bool UseVpnProfile
        {
            get => MisaliaSettings.Profile.VPN.UseNortelVPN;
            set => MisaliaSettings.Profile.VPN.UseNortelVPN = value;
        }
    }

    sealed class SonicWallAventailVpn : VpnSupportedClients
    {
        internal override string VpnClientName =>
            VpnClients.SonicWall.ToString();

        internal override string VpnProfileName
        {
            get => MisaliaSettings.Profile.VPN.SonicWallAventailVpnName;
            set => MisaliaSettings.Profile.VPN.SonicWallAventailVpnName = value;
        }

        internal override bool UseVpnProfile
        {
            get => MisaliaSettings.Profile.VPN.UseSonicWallAventailVPN;
            set => MisaliaSettings.Profile.VPN.UseSonicWallAventailVPN = value;
        }
    }

    sealed class CheckpointVpn : VpnSupportedClients
    {
        internal override string VpnClientName =>
            VpnClients.Checkpoint.ToString();

        internal override string VpnProfileName
        {
            get => MisaliaSettings.Profile.VPN.CheckpointVpnName;
            set => MisaliaSettings.Profile.VPN.CheckpointVpnName = value;
        }

        internal override bool UseVpnProfile
        {
            get => MisaliaSettings.Profile.VPN.UseCheckpointVPN;
            set => MisaliaSettings.Profile.VPN.UseCheckpointVPN = value;
        }
    }

    sealed class FortinetVpn : VpnSupportedClients
    {
        internal override string VpnClientName =>
            VpnClients.Fortinet.ToString();

        internal override string VpnProfileName
        {
            get => MisaliaSettings.Profile.VPN.FortinetVpnName;
            set => MisaliaSettings.Profile.VPN.FortinetVpnName = value;
        }

        internal override bool UseVpnProfile
        {
            get => MisaliaSettings.Profile.VPN.UseFortinetVPN;
            set => MisaliaSettings.Profile.VPN.UseFortinetVPN = value;
        }
    }

    sealed class CiscoVpn : VpnSupportedClients
    {
        /// <summary>
        /// The profile name passed in is kept only in this instance; two CiscoVpn objects can hold
        /// different names, and none of them is written to the settings.
        /// </summary>
        internal CiscoVpn(string profileName) => VpnProfileName = profileName;

        internal override string VpnClientName =>
            VpnClients.Cisco.ToString();

        /// <summary>
        /// Plain auto-property, unlike the other clients, so a set here changes only this object.
        /// </summary>
        internal override string VpnProfileName { get; set; }

        /// <summary>
        /// The flag still lives in the shared settings, so setting it on one CiscoVpn instance
        /// changes it for all.
        /// </summary>
        internal override bool UseVpnProfile
        {
            get => MisaliaSettings.Profile.VPN.UseCiscoVPN;
            set => MisaliaSettings.Profile.VPN.UseCiscoVPN = value;
        }
    }
}
