using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Handles the logic on clicking the Connect/Disconnect button.
    /// </summary>
    internal class ConnectionCommand : ICommand
    {
        #region Fields

        private readonly IAdvancedView view;

        private readonly IGuiModel model;

        #endregion

        public ConnectionCommand(IAdvancedView view, IGuiModel model)
        {
            this.view = view;
            this.model = model;
            // The constructor shares the view's tray icon with the model, so the model can update
            // it before the first click.
            this.model.NotificationIcon = this.view.NotificationIcon;
        }

        #region ICommand Members

        /// <summary>
        /// Command called on Click - Connect / Disconnect to be used as command in Toolstrip menu 
        /// </summary>
        /// <param name="tag"></param>
        public void Execute(params object[] tag)
        {
            // The same handler as the tray menu's connect item, so connect/disconnect behaves the
            // same from both places.
            model.ContextMenuNotificationConnect_Click();
        }

        #endregion
    }
}
