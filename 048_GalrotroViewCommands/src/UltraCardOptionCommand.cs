/*
 * Command that updates the notification setting of an IUltraCardModel. The model is fetched once
 * from the core instance provider when the command is built.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Core.Contracts;

namespace Galrotro.View.Commands
{
    sealed class UltraCardOptionCommand : ICommand
    {
        readonly IUltraCardModel model;

        private UltraCardOptionCommand(ICoreInstanceProvider coreInstanceProvider)
        {
            model = coreInstanceProvider.GetInstanceOf<IUltraCardModel>();
        }

        #region ICommand Members

        public void Execute(params object[] tag)
        {
            IOption option = (IOption)tag[0];
            UltraCardOptions startUpOption = (UltraCardOptions)option.Value;
            
            // The option value is tested as flags. When it includes ShowNotification,
            // ShowUltraCardNotification takes the option's Selected state. Any other value changes
            // nothing.
            if ((startUpOption & UltraCardOptions.ShowNotification) != 0)
            {
                model.ShowUltraCardNotification = option.Selected;
            }
        }

        #endregion
    }
}
