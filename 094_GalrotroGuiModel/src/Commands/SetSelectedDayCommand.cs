/*
 * Gives the first argument, read as an option, to the usage model as the selected day each time
 * the command is executed.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.Common;
namespace Galrotro.Gui.Model.Commands
{
    internal class SetSelectedDayCommand : ICommand
    {
        internal SetSelectedDayCommand(IUsageModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            IOption option = null;
            // Calling with no arguments or a null array skips the cast, and the model receives
            // null; only the first element is ever read.
            if ((null != tag) && (tag.Length > 0))
            {
                option = tag[0] as IOption;
            }
            model.SetSelectedDay(option);
        }

        private readonly IUsageModel model;

        #endregion
    }
}
