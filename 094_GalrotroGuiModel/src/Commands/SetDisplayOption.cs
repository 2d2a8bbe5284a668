/*
 * Passes the first argument, read as an option, to the usage model as its display option each time
 * the command is executed.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Commands
{
    internal sealed class SetDisplayOption : ICommand
    {
        internal SetDisplayOption(IUsageModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            IOption option = null;
            // A null or empty argument array leaves option null, and so does a first element that
            // is not an IOption; null is still passed to the model.
            if ((null != tag) && (tag.Length > 0))
            {
                option = tag[0] as IOption;
            }
            model.SetDisplayOption(option);
        }

        private readonly IUsageModel model;

        #endregion
    }
}
