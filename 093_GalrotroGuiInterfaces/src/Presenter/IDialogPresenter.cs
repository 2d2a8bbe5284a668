namespace Galrotro.Gui.Interfaces.Presenter
{
    /// <summary>
    /// Presenter for pages of a Windows dialog.
    /// </summary>
    public interface IDialogPresenter
    {
        /// <summary>
        /// Inits the presenter.
        /// </summary>
        void Init();
    }
}
