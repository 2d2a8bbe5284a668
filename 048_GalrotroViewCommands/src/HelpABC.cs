using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command Object which handles the showing of the Help Abc Window.
    /// </summary>
    internal sealed class HelpABC : ICommand
    {
        /// <summary>
        /// This is the presenter used to manage the help Abc window.
        /// </summary>
        private readonly IMainPresenter presenter;

        /// <summary>
        /// This constructor stores a reference to the help Abc presenter.
        /// </summary>
        /// <param name="presenter">This object used to manage the presentation of the help abc window.</param>
        public HelpABC(IMainPresenter presenter)
        {
            // No null check, so a null presenter fails only when the help is shown.
            this.presenter = presenter;
        }

        #region Implementation of ICommand

        /// <summary>
        /// This method shows the help abc sites.
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // The arguments are ignored; the presenter chooses the HTML help.
            presenter.ShowAbcHtmlHelp();
        }

        #endregion
    }
}
