/*
 * Declares one method that takes an SSID string and views its profile.
 */
namespace Galrotro.Contracts.Presenter
{
    public interface IWLanPresenter
    {
        void ViewProfile(string ssid);
    }
}
