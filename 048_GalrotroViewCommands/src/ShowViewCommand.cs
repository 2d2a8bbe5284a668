/*
 * Command that shows the advanced view it was built with and ignores any arguments given to
 * Execute.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
namespace Galrotro.View.Commands
{
    internal sealed class ShowViewCommand : ICommand
    {
        private readonly IAdvancedView view;
        public ShowViewCommand(IAdvancedView view)
        {
            this.view = view;
        }
        public void Execute(params object[] tag)
        {
            view.Show();
        }
    }
}
