using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Interfaces.Presenter
{
    /// <summary>
    /// Presenter for main view of GUI.
    /// </summary>
    public interface IMainPresenter : IPresenter
    {

        /// <summary>
        /// Checks the current ABC state and turn ABC on if off.
        /// </summary>
        void TurnAbcOn();

        /// <summary>
        /// Change the ABC mode according to the mode. For example, change the GUI to show ToolTips related to a ABC and change next switching mode.
        /// </summary>
        void ChangeAbcBehaviour(SwitchingBehaviourMode mode);

        /// <summary>
        /// Opens the ABC help as HTML.
        /// </summary>
        void ShowAbcHtmlHelp();

        /// <summary>
        /// Applies VPN switching options through the main presenter.
        /// </summary>
        void SetVpnOptions(SwitchingOptions options);

        /// <summary>
        /// Sets the corporate VPN option as a yes or no choice.
        /// </summary>
        void SetCorporateVpnOption(YesNoOptions option);
    }
}
