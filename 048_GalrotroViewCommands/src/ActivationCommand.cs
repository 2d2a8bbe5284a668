using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// The Command for showing the support window.
    /// </summary>
    internal sealed class ActivationCommand : ICommand
    {
        /// <summary>
        /// Holds the parent form to display the help in.
        /// </summary>
        private readonly IAdvancedView view;

        /// <summary>
        /// L2 -> L3 Bridge between core and CoreGui.
        /// </summary>
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        /// <summary>
        /// Secondary windows model.
        /// </summary>
        private readonly ISecondaryWindowsModel secondaryWindows;

        /// <summary>
        /// Creates an ActivationCommand object.
        /// </summary>
        /// <param name="view">Holds the main gui form.</param>
        /// <param name="coreInstanceProvider">Core fassades.</param>
        /// <param name="secondaryWindows">Secondary windows model.</param>
        internal ActivationCommand(IAdvancedView view, ICoreInstanceProvider coreInstanceProvider, ISecondaryWindowsModel secondaryWindows)
        {
            this.view = view;
            // The core bridge is resolved once at construction, so a later change of the
            // registered instance is not seen.
            this.coreGuiSeparation = coreInstanceProvider.GetInstanceOf<IL2CoreGuiSeparation>();
            this.secondaryWindows = secondaryWindows;
        }

        #region ICommand Members

        /// <summary>
        /// This method handles the opening of the support window.
        /// </summary>
        /// <param name="tag">N/A.</param>
        public void Execute(params object[] tag)
        {
            // The activation file name is read again on every call, so a value that appears later
            // is still picked up.
            var activationFileName = this.coreGuiSeparation.GuiElementsSimActivationFileName;

            // With no activation file configured the command does nothing, rather than opening an
            // empty help window.
            if(string.IsNullOrEmpty(activationFileName))
            {
                return;
            }
            
            // If the view is not a Form, the cast yields null and the window opens without an
            // owner.
            secondaryWindows.DisplayHelpSupport(this.view as Form, true, activationFileName, Strings.SimActivationCaption, false);
        }

        #endregion
    }
}
