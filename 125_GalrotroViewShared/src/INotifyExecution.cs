#region Using Directives

using Galrotro.Contracts.Model;

#endregion

namespace Galrotro.View.Shared
{
    #region INotifyExecution Interface

    /// <summary>
    /// An interface for the notification executed.
    /// </summary>
    public interface INotifyExecution
    {
        /// <summary>
        /// Notifies that the command is executed.
        /// </summary>
        event System.EventHandler<ConnectionEventArgs> CommandExecuted;
    }

    #endregion
}
