/*
 * Forwards the first argument, read as an option, to the usage model as its prevention option on
 * each execution.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Commands
{
    internal sealed class SetPreventionOption : ICommand
    {
        internal SetPreventionOption(IUsageModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            IOption option = null;
            // The `as` cast gives null rather than throwing for a non-IOption value, so a wrong
            // type is passed on as null, just like a missing argument.
            if ((null != tag) && (tag.Length > 0))
            {
                option = tag[0] as IOption;
            }
            model.SetPreventionOption(option);
        }

        private readonly IUsageModel model;

        #endregion
    }
}
