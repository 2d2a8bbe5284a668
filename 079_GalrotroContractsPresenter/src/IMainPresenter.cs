/*
 * Declares the main presenter's operations on top of IPresenter; the three option setters each
 * take a SwitchingOptions value from the model namespace.
 */
using Galrotro.Contracts.Model;

namespace Galrotro.Contracts.Presenter
{
    public interface IMainPresenter : IPresenter
    {
        void TurnAbcOn();
        void ShowAbcHtmlHelp();

        // Members the switching and delay commands call
        void SetDelay(int number);
        void ShowAbcActivationHelp();
        void SetDataOptions(SwitchingOptions options);
        void SetRoamingOptions(SwitchingOptions options);
        void SetVpnOptions(SwitchingOptions options);
    }
}
