namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Only one member, and it returns nothing.
    /// </summary>
    public interface IAbcSwitchingOptionsPresenter
    {
        /// <summary>
        /// Retrieves the model for the abc automatic switching options and initializes its corresponding view.
        /// The view will be then shown by the <b>IUIHooks</b> interface.
        /// </summary>
        void ShowAbcOptions();
    }
}
