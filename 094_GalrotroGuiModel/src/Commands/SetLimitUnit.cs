/*
 * Hands the first argument, read as an option, to the usage model as the limit unit whenever the
 * command is executed.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Commands
{
    internal sealed class SetLimitUnit : ICommand
    {
        internal SetLimitUnit(IUsageModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            IOption option = null;
            // Without an argument, or with a first element of another type, option stays null and
            // the model is still called with it.
            if ((null != tag) && (tag.Length > 0))
            {
                option = tag[0] as IOption;
            }
            model.SetLimitUnit(option);
        }

        private readonly IUsageModel model;

        #endregion
    }
}
