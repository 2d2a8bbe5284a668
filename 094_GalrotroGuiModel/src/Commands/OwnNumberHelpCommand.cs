/*
 * Runs the branding model's own-number help display each time it is executed, using the model
 * supplied when the command is built.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
namespace Galrotro.Gui.Model.Commands
{
    internal class OwnNumberHelpCommand : ICommand
    {
        internal OwnNumberHelpCommand(IBrandingLogicModel model)
        {
            this.model = model;
        }
        #region ICommand Members
        /// <summary>
        /// Any arguments are ignored, so this can be called with none.
        /// </summary>
        public void Execute(params object[] notUsed)
        {
            model.DisplayOwnNumberHelp();
        }

        private readonly IBrandingLogicModel model;
        #endregion
    }
}
