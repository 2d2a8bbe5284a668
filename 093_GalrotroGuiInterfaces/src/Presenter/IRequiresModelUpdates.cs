namespace Galrotro.Gui.Interfaces.Presenter
{
    /// <summary>
    /// Presenters directing this interface get updates when model updates.
    /// </summary>
    public interface IRequiresModelUpdates
    {
        /// <summary>
        /// Gets called when model has updated.
        /// </summary>
        void UpdateModel();
    }
}
