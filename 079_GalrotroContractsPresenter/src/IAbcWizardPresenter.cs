namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Implementers build the wizard view but leave displaying it to the caller.
    /// </summary>
    public interface IAbcWizardPresenter
    {
        /// <summary>
        /// Retrieves the model for the abc wizard and initializes its corresponding view.
        /// The view will be then shown by the <b>IUIHooks</b> interface.
        /// </summary>
        void ShowAbcWizard();
    }
}
