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
    internal sealed class SupportCommand : ICommand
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
        /// Creates a SupportCommand object.
        /// </summary>
        /// <param name="secondaryWindows">?<see cref="ISecondaryWindowsModel"/></param>
        /// <param name="view"> Holds the main gui form.</param>
        internal SupportCommand(IAdvancedView view, ISecondaryWindowsModel secondaryWindows)
        {
            // Neither dependency is null-checked; a null fails only on Execute.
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
            // No emptiness check on the hotline file, unlike the activation commands; an empty
            // name is passed on as it is.
            secondaryWindows.DisplayHelpSupport(this.view as Form, true, GuiElements.HotLineFileName, Strings.HelpSupportTitle, false);
        }

        #endregion
    }
}
