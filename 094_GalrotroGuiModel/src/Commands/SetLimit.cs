/*
 * Passes the first argument, read as an option, to the usage model as the new limit when the
 * command is executed.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Commands
{
    internal sealed class SetLimit : ICommand
    {
        internal SetLimit(IUsageModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            IOption option = null;
            // If the array is null or empty, or its first element is not an IOption, the model
            // receives null; any further elements are ignored.
            if ((null != tag) && (tag.Length > 0))
            {
                option = tag[0] as IOption;
            }
            model.SetLimit(option);
        }

        private readonly IUsageModel model;

        #endregion
    }
}
