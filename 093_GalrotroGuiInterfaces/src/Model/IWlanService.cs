/*
 * A service that is both an IRadioService and an IService, adding WLAN encryption, preference and
 * network availability.
 */
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Model
{
    public interface IWlanService : IRadioService, IService
    {
        bool Encrypted { get; }

        bool Preferred { get; }

        bool NoWlanNetworksExist { get; }

        string AvailableNetworks { get; }
    }
}
