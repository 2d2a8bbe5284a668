namespace Galrotro.Contracts.Presenter
{
    /// <summary>
    /// Same Init contract as the dialog page, without the OK, availability or restart members.
    /// </summary>
    public interface IDialogPresenter
    {
        /// <summary>
        /// Init the assigned view to represent the model data. 
        /// Call this method before openning the window.
        /// </summary>
        void Init();
    }
}
