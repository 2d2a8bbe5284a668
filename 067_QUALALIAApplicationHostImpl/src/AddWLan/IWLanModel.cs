/*
 * Contract for a WLAN model that raises ListChanged, exposes the preferred and auto-VPN flags, and
 * applies a system profile through UpdateData, which returns a success flag.
 */
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Model.Connection;

namespace QUALALIA.ApplicationHost.Impl.AddWLan
{
    public interface IWLanModel
    {
        event MisaliaAction ListChanged;

        bool IsPreferred { get; set; }
        bool IsAutoVpn { get; }


        bool UpdateData(IL2WlanSystemProfile systemProfile,
                        bool preferred,
                        bool autoVpn,
                        bool newItem,
                        bool updateProfile);
    }
}
