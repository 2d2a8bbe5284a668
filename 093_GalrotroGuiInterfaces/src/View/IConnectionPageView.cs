using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.View
{
    /// <summary>
    /// Selection changes raise an event with either the module or the ID of the profile.
    /// </summary>
    public interface IConnectionPageView : IView
    {
        event Action<IL0RankModule> SelectedServiceModuleChanged;

        event Action<Guid> SelectedProfileChanged;

        /// <summary>
        /// The position of the selected item has been changed by the user.
        /// </summary>
        event Action<PriorizationDirection> MoveSelectedItem;

        /// <summary>
        /// Gets the selected service module.
        /// </summary>
        IL0RankModule SelectedModule { get; set; }

        /// <summary>
        /// Gets or sets the service modules.
        /// </summary>
        IEnumerable<IL0RankModule> ServiceModules { get; set; }
        /// <summary>
        /// Holds the profile lists that the view shows.
        /// </summary>
        IConnectionProfileContainer ProfileLists { get; set; }

        /// <summary>
        /// Gets the state of the main connections.
        /// </summary>
        IEnumerable<IMainConnection> Mainconnections { set; }

        /// <summary>
        /// Read-only; what the view shows as selected.
        /// </summary>
        IConnectionProfile SelectedProfile { get; }

        /// <summary>
        /// Called after a module has moved, so the view can update its list to match.
        /// </summary>
        void ModuleMoved(PriorizationDirection direction, IL0RankModule item);

        void RefreshView();

        /// <summary>
        /// Shows the specified list.
        /// </summary>
        /// <param name="listShown">The list shown.</param>
        void ShowListSelection(RoamingSituation listShown);

        /// <summary>
        /// Updates move up/move down-button.
        /// </summary>
        /// <param name="position">The position.</param>
        void UpdateUpDownPanel(ListPosition position);

        /// <summary>
        /// Shows the profiles that belong to the given ID.
        /// </summary>
        void ShowProfiles(Guid id);

        event Action<IConnectionProfile> ShowEditDialog;

        event Action<IConnectionProfile> CurrentSettingSelected;
    }
}
