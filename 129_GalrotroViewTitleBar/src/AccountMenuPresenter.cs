/*
 * Builds the account menu each time the model raises UpdateAccountMenu. Each account program
 * becomes a menu item tied to a command, is registered with the button-instances manager under its
 * program name, and is handed to the title view as part of a list. When an item is chosen, the
 * command fires command_ExecuteProgram, which passes the program back to model.ExecuteProgram.
 */
using System.Collections.Generic;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.View.Commands;
using Galrotro.View.Shared;

namespace Galrotro.View.TitleBar
{
    public sealed class AccountMenuPresenter
    {
        readonly ITitleView view;
        readonly IAccountMenuModel model;
        List<IMenuItemTool> accountMenuItems;
        readonly IOpCoButtonInstancesManager opCoButtonInstancesManager;
        public AccountMenuPresenter(ITitleView view, IAccountMenuModel model, IOpCoButtonInstancesManager opCoButtonInstancesManager)
        {
            this.view = view;
            this.model = model;
            this.opCoButtonInstancesManager = opCoButtonInstancesManager;

            // The menu is built only when this event fires, not in the constructor.
            model.UpdateAccountMenu += (sender, e) => CreateAccountMenuItems();
        }

        private void CreateAccountMenuItems()
        {
            bool ussdVisible = model.UssdVisible;

            accountMenuItems = new List<IMenuItemTool>();
            foreach (IProgram program in model.AccountMenuPrograms)
            {
                // Skip a program that uses USSD when USSD is not visible.
                if (program.UsesUssd && !ussdVisible)
                {
                    continue;
                }

                var command = new ExecuteProgramCommand(program);
                command.ExecuteProgram += command_ExecuteProgram;

                var item = new AccountStripItem(command, program.TooltipTitle, program.Tooltip, program.LowResolutionImage);
                opCoButtonInstancesManager.Add(program.ProgramName, new ToolStripMenuItemToolAdapter(item));

                // Check if a program uses USSD and needs to be disabled depending on the that property.
                if (program.UsesUssd)
                {
                    // A USSD item starts with the model's current enabled flag and then follows
                    // UssdEnabledChanged. Hidden USSD hides the item, while disabled USSD only
                    // greys it out.
                    item.Enabled = model.UssdEnabled;
                    model.UssdEnabledChanged += (sender, e) => item.Enabled = model.UssdEnabled;
                }

                accountMenuItems.Add(item);
            }

            // When no item survives the filter, the view is not updated and keeps whatever menu it
            // already shows.
            if (accountMenuItems.Count == 0)
            {
                return;
            }

            view.AccountMenuItems = accountMenuItems;
        }

        /// <summary>
        /// Receives the program carried by the command that fired.
        /// </summary>
        void command_ExecuteProgram(object sender, GenericEventArgs<IProgram> e)
        {
            model.ExecuteProgram(e.Value);
        }
    }
}
