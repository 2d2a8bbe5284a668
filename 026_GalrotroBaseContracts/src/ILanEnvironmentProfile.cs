/*
 * A named LAN environment profile with a settable auto-VPN flag.
 */
namespace Galrotro.Base.Contracts {

    public interface ILanEnvironmentProfile {
        bool AutoVPN { get; set; }
        string Name { get; set; }
    }
}
