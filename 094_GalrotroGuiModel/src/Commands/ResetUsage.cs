/*
 * Command that, when executed, asks the usage model given at construction to reset usage and does
 * nothing else of its own.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Commands
{
    /// <summary>
    /// command for reset usage
    /// </summary>
    internal sealed class ResetUsage : ICommand
    {
        internal ResetUsage(IUsageModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        /// <summary>
        /// Arguments are ignored; the reset takes no input from the caller.
        /// </summary>
        public void Execute(params object[] notUsed)
        {
            model.ResetUsage();
        }

        private readonly IUsageModel model;

        #endregion
    }
}
