/*
 * Declares connection operations; because it extends IPresenter, each implementer also supplies
 * the view control, active flag and display name.
 */
namespace Galrotro.Contracts.Presenter
{
    public interface IConnectionPresenter : IPresenter
    {
        void ShowAvailableWlans();
        void ExecuteEditWLanConnection(string ssid);
        void ExecuteEditDialUpConnection(string entryName);
        void ShowAvailableNetworks();
        void DeleteProfile();
        void AddConnectionSettings();
    }
}
