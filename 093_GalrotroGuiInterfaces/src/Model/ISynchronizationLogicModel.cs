using System.Threading;

namespace Galrotro.Gui.Interfaces.Model
{
    /// <summary>
    /// Marshals work onto the thread that owns the GUI, because Windows Forms controls may only be
    /// touched from the thread that created them.
    /// </summary>
    public interface ISynchronizationLogicModel
    {
        /// <summary>
        /// Posts the specified callback on the primary thread.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <remarks>
        /// This is a non-blocking call.
        /// Use when other threads need to create GUI objects.
        /// </remarks>
        void Post(SendOrPostCallback callback);

        /// <summary>
        /// Posts the specified callback on the primary thread.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="guiShouldBeVisible">if set to <c>true</c> trays AND GUI should be displayed. If set to <c>false</c> only the trays should be displayed.</param>
        /// <remarks>
        /// This is a non-blocking call.
        /// Use when other threads need to create GUI objects.
        /// </remarks>
        void Post(SendOrPostCallback callback, bool guiShouldBeVisible);

        /// <summary>
        /// Sends the specified callback to the primary thread.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <remarks>
        /// This is a blocking call.
        /// Use when other threads need to create GUI objects which they need to use at once.
        /// </remarks>
        void Send(SendOrPostCallback callback);

        /// <summary>
        /// Sends the specified callback to the primary thread.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="guiShouldBeVisible">if set to <c>true</c> trays AND GUI should be displayed. If set to <c>false</c> only the trays should be displayed.</param>
        /// <remarks>
        /// This is a blocking call.
        /// Use when other threads need to create GUI objects which they need to use at once.
        /// </remarks>
        void Send(SendOrPostCallback callback, bool guiShouldBeVisible);
    }
}
