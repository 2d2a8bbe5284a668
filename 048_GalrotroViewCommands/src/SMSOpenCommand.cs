using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Turns Execute into a ToolClicked event, so the SMS window logic stays with the subscribers.
    /// </summary>
    internal class SMSOpenCommand : ICommand, ICommandToolAdapter
    {
        private readonly IAdvancedView view;

        public SMSOpenCommand(IAdvancedView view)
        {
            this.view = view;
        }

        #region Implementation of ICommand

        /// <summary>
        /// Invoked when the underlying tool is clicked.
        /// </summary>
        public event System.Action ToolClicked;

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // Copied to a local to avoid a race with unsubscribing; with no subscriber this is a
            // no-op.
            var toolClicked = ToolClicked;
            if (toolClicked != null)
            {
                toolClicked();
            }
        }

        #endregion
    }
}
