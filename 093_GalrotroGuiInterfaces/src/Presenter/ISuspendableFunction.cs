namespace Galrotro.Gui.Interfaces.Presenter
{
    /// <summary>
    /// Allows to suspend the display of connection information.
    /// </summary>
    public interface ISuspendableFunction : IFunctionProvider
    {
        /// <summary>
        /// Gets a value indicating whether this instance is suspended.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is suspended; otherwise, <c>false</c>.
        /// </value>
        bool IsSuspended { get; }

        /// <summary>
        /// Suspends the display updates.
        /// </summary>
        void Suspend();

        /// <summary>
        /// Resumes the display updates.
        /// </summary>
        void Resume();
    }
}
