using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Commands
{
    /// <summary>
    ///  Command used to close the gui
    /// </summary>
    internal sealed class CloseCommand : ICommand
    {
        private readonly IAdvancedView view;
        private readonly IGuiModel model;

        /// <summary>
        /// CloseCommand constructor
        /// </summary>
        /// <param name="model"></param>
        /// <param name="view"></param>
        /// <exception cref="System.ArgumentNullException">
        /// model or view argument is null be null</exception>
        public CloseCommand(IGuiModel model, IAdvancedView view)
        {
            // Both dependencies are checked so a bad setup fails when the command is created.
            if (model == null)
                throw new ArgumentNullException("model");
            
            if (view == null)
                throw new ArgumentNullException("view");

            this.model = model;
            this.view = view;
        }

        #region ICommand Members

        /// <summary>Will cause main application to exit on "close gui" button click
        /// </summary>
        /// <param name="tag">Not used</param>
        public void Execute(params object[] tag)
        {
            // Closing is simulated as a user close that is not cancelled, so it goes through the
            // model's normal close path.
            model.FormClosing(new FormClosingEventArgs(CloseReason.UserClosing, false));
        }

        #endregion
    }
}
