/*
 * Menu item tool that holds the IFunctionProvider given at construction and, when executed, passes
 * it to its command as the only element of the argument array.
 */
using System;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;

namespace Galrotro.View.Shared
{
    internal sealed class SwitchFunctionMenuTool : MenuItemTool
    {
        private readonly IFunctionProvider presenter;

        public SwitchFunctionMenuTool(ICommand command, string caption, string image, ICommand addCommand, IFunctionProvider presenter)
            : base(command, caption, image, addCommand)
        {
            // Rejected up front so ExecuteCommand never hands a null presenter to the command.
            if (presenter == null)
            {
                throw new ArgumentNullException("presenter");
            }
            this.presenter = presenter;
        }

        protected override void ExecuteCommand(EventArgs e)
        {
            if (Command != null)
            {
                Command.Execute(new object[] { this.presenter });
            }
        }
    }
}
