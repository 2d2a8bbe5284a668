namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Implementers build the prompt options view and leave displaying it to the caller.
    /// </summary>
    public interface IPromptOptionsViewPresenter
    {
        /// <summary>
        /// Retrieves the model for the abc prompt options and initializes its corresponding view.
        /// The view will be then shown by the <b>IUIHooks</b> interface.
        /// </summary>
        void ShowPromptOptions();
    }
}
