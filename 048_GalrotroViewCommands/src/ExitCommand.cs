/*
 * Command that closes the advanced view when executed and ignores its arguments.
 */
using System;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
namespace Galrotro.View.Commands
{
    internal sealed class ExitCommand : ICommand
    {
        private readonly IAdvancedView view;
        public ExitCommand(IAdvancedView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            this.view = view;
        }
        public void Execute(params object[] tag)
        {
            // The close is reported as caused by the owner closing, with Cancel set to false at
            // the start.
            view.Close(new FormClosingEventArgs(CloseReason.FormOwnerClosing, false));
        }
    }
}
