/*
 * WLAN form of IRadioService. It adds encryption and preferred flags, a count and text of
 * available networks, a progress-bar event, and a connect call that reports through a progress
 * observer.
 */
using Galrotro.Contracts.Common;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;

namespace Galrotro.Contracts.Model
{
    public interface IWlanService : IRadioService
    {
        event MisaliaAction<ProgressbarType, ServiceType, string> ShowProgressbar;
        
        bool Encrypted { get; }
        bool Preferred { get; }
        int NbAvailableWlans { get; }
        string AvailableNetworks { get; }

        void ConnectTo(string connectionName, IProgressObserver progressObserver);
    }
} // Model
