/*
 * WLAN profile with a settable preferred flag, a profile mode, and one call that sets AutoVpn and
 * Preferred together.
 */
namespace Galrotro.Core.Contracts
{
    public interface IWlanConnectionProfile : IConnectionProfile
    {
        bool Preferred { get; set; }

        L2WlanConnectionProfileMode ProfileMode { get; }

        void SetAutoVpnAndPreferred(bool autoVpn, bool preferred);
    }
}
