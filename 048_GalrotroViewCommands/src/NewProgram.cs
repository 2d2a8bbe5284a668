/*
 * Command that asks the program presenter to create a new program and ignores the arguments given
 * to Execute.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
namespace Galrotro.View.Commands
{
    internal sealed class NewProgram : ICommand
    {
        private readonly IProgramPresenter presenter;
        public NewProgram(IProgramPresenter presenter)
        {
            this.presenter = presenter;
        }
        public void Execute(params object[] tag)
        {
            presenter.CreateNewProgram();
        }
    }
}
