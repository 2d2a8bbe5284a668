using Galrotro.Contracts.Model;

namespace Galrotro.Contracts.Presenter
{
    public interface IGlobalWiFiPresenter
    {
        /// <summary>
        /// Global Wi-Fi Offload aggrement not  registered via BroadHub
        /// </summary>
        bool IsGlobalWiFiRegistered { get; }

        /// <summary>
        /// Global Wi-Fi Offload aggrement not  registered via the service user management toool
        /// </summary>
        bool IsGlobalWiFiAllowed { get; }

        /// <summary>
        /// Popup the dialog  with a message the service has not provided ufficiend entitlements
        /// </summary>
        void ShowGlobalWiFiView();

        void SetGlobalWiFiEnabled(IOption option);
        void SetGlobalWiFiLimit(IOption option);
    }
}
