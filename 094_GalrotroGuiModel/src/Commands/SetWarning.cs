/*
 * Forwards the first argument, read as an option, to the usage model as the warning setting when
 * the command is executed.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Commands
{
    internal sealed class SetWarning : ICommand
    {
        internal SetWarning(IUsageModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            IOption option = null;
            // A missing argument, or a first element that is not an IOption, still results in a
            // call to the model with null.
            if ((null != tag) && (tag.Length > 0))
            {
                option = tag[0] as IOption;
            }
            model.SetWarning(option);
        }

        private readonly IUsageModel model;

        #endregion
    }
}
