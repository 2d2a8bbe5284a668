/*
 * Wraps one prepay button as a command: executing it raises ExecuteButton with that button, so the
 * subscriber decides what happens and the command itself acts on nothing.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Data;

namespace Galrotro.View.Prepay
{
    internal class Command : ICommand
    {
        #region Public
        internal Command(IPrepayButton button)
        {
            Button = button;
        }
        #endregion
        #region Internal Events
        internal event System.EventHandler<GenericEventArgs<IPrepayButton>> ExecuteButton;
        #endregion
        #region Private Properties
        private IPrepayButton Button { get; set; }
        #endregion

        #region Implementation of ICommand

        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public void Execute(params object[] tag)
        {
            // With no subscriber Execute does nothing, and the tag arguments are never used.
            if (ExecuteButton != null)
                ExecuteButton(this, new GenericEventArgs<IPrepayButton>(Button));
        }

        #endregion
    }
}
