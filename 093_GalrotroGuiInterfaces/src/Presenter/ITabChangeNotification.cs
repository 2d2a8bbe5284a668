namespace Galrotro.Gui.Interfaces.Presenter
{
    /// <summary>
    /// Implemented by tabs which want to get a notification when their own tab is changed.
    /// </summary>
    public interface ITabChangeNotification
    {
        /// <summary>
        /// Called when the tab that owns this implementer is changed.
        /// </summary>
        void NotifyContextualTabChange();
    }
}
