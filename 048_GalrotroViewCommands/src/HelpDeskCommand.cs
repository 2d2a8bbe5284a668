using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// The Command for showing the support window.
    /// </summary>
    internal sealed class HelpDeskCommand : ICommand
    {
        /// <summary>
        /// Holds the parent form to display the help in.
        /// </summary>
        private readonly IAdvancedView view;

        /// <summary>
        /// ?<see cref="ISecondaryWindowsModel"/>
        /// </summary>
        private readonly ISecondaryWindowsModel secondaryWindows;

        /// <summary>
        /// Creates a HelpDeskCommand object.
        /// </summary>
        /// <param name="secondaryWindows">?<see cref="ISecondaryWindowsModel"/></param>
        /// <param name="view"> Holds the main gui form.</param>
        internal HelpDeskCommand(IAdvancedView view, ISecondaryWindowsModel secondaryWindows)
        {
            this.view = view;
            this.secondaryWindows = secondaryWindows;
        }

        #region ICommand Members

        /// <summary>
        /// This method handles the opening of the support window.
        /// </summary>
        /// <param name="tag">N/A.</param>
        public void Execute(params object[] tag)
        {
            // Read statically on each call; unlike ActivationCommand, no core bridge is used.
            var activationFileName = GuiElements.SimActivationFileName;

            // Without an activation file nothing opens.
            if(string.IsNullOrEmpty(activationFileName))
            {
                return;
            }
            
            // The same file as the activation help, but shown under the custom help caption.
            secondaryWindows.DisplayHelpSupport(this.view as Form, true, activationFileName, Strings.CustomHelp, false);
        }

        #endregion
    }
}
