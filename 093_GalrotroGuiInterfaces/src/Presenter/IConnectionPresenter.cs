using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Presenter
{
    /// <summary>
    /// SwitchManageStatus turns management of one bearer type on or off, and does not touch the
    /// others.
    /// </summary>
    public interface IConnectionPresenter : IPresenter
    {
        void SwitchConnectionList(RoamingSituation roamingSituation);

        void SwitchManageStatus(Galrotro.Data.RankModuleType bearer, bool manage);

        /// <summary>
        /// Takes the dial-up entry name as the key for the connection to edit.
        /// </summary>
        void ExecuteEditDialUpConnection(string entryName);

        void DeleteProfile();

        /// <summary>
        /// Carries the profile that has just been selected in the list.
        /// </summary>
        event Action<IConnectionProfile> SelectedProfileChanged;

        /// <summary>
        /// Gets called when selection is changed.
        /// </summary>
        event Action SelectedServiceModuleChanged;

        /// <summary>
        /// Adds the default connection settings.
        /// </summary>
        void AddConnectionSettings();
    }
}
