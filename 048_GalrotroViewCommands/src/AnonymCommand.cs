using System;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Command Skeleton to be reused as generic command
    /// </summary>
    public class AnonymCommand : IAnonymCommand
    {
        #region IAnonymCommand Members

        /// <summary>
        /// The action to be executed.
        /// </summary>
        public Action Action { get; set; }

        #endregion

        #region ICommand Members

        /// <summary>
        /// See Interface
        /// </summary>
        public void Execute(params object[] tag)
        {
            // An unset Action makes Execute a silent no-op instead of throwing.
            if (Action == null)
            {
                return;
            }
            Action();
        }

        #endregion

    }
}
