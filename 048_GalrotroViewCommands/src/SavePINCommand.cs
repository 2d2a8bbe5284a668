/*
 * Command that reads a yes/no choice from an option control and passes it to the PIN options
 * model's SavePin.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Commands
{
    internal sealed class SavePINCommand: ICommand
    {
        private readonly IPinOptionsModel model;

        private SavePINCommand(IPinOptionsModel model)
        {
            this.model = model;
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            // Value is unboxed to YesNoOptions, so a null or unrelated value makes the cast throw.
            IOption option = (IOption)tag[0];
           
            model.SavePin((YesNoOptions)option.Value);
        }

        #endregion
    }
}
