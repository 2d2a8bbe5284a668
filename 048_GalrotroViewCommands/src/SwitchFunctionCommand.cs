/*
 * Command that uses the synchronization model to switch the UI to the advanced view and then
 * select the function carried by the first argument.
 */
using System.Threading;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Presenter;
namespace Galrotro.View.Commands
{
    internal sealed class SwitchFunctionCommand : ICommand
    {
        private readonly ISwitchingPresenter switchingPresenter;
        private readonly ISynchronizationLogicModel synchronization;
        public void Execute(params object[] tag)
        {
            SendOrPostCallback callback = delegate
            {
                try
                {
                    ExecuteCommand(tag);
                }
                catch
                {
                }
            };
            // Execute only queues the work through Post. Any exception the callback throws is
            // caught and dropped there.
            synchronization.Post(callback);
        }
        private void ExecuteCommand(params object[] tag)
        {
            switchingPresenter.SwitchToAdvanced();
            // The first argument must be an IFunctionProvider. If it is missing or of another
            // type, this line throws after the view has already switched.
            IFunctionProvider functionProvider = (IFunctionProvider)tag[0];
            functionProvider.Function.Select();
        }
        internal SwitchFunctionCommand(ISwitchingPresenter switchingPresenter, ISynchronizationLogicModel synchronization)
        {
            this.switchingPresenter = switchingPresenter;
            this.synchronization = synchronization;
        }
    }
}
