/*
 * Builds the title bar's account menu from the model's list of programs each time the model raises
 * UpdateAccountMenu. Each program that passes the USSD check becomes an AccountStripItem wrapping
 * an ExecuteProgramCommand, is registered with the button instances manager under its program
 * name, and sends clicks back to model.ExecuteProgram. USSD items also follow the model's
 * UssdEnabled flag. The finished list goes to the view only when it holds at least one item.
 */
using System;
using System.Collections.Generic;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Commands;
using Galrotro.View.Shared;

namespace Galrotro.Gui.View.TitleBar
{
    public sealed class AccountMenuPresenter
    {
        #region Fields

        private readonly ITitleView view;
        private readonly IAccountMenuModel model;
        private List<IMenuItemTool> accountMenuItems;
        private readonly IOpCoButtonInstancesManager opCoButtonInstancesManager;

        #endregion


        #region ctor

        public AccountMenuPresenter(ITitleView view, IAccountMenuModel model, IOpCoButtonInstancesManager opCoButtonInstancesManager)
        {
            this.view = view;
            this.model = model;
            this.opCoButtonInstancesManager = opCoButtonInstancesManager;

            // The constructor builds no menu itself; items appear only after the model first
            // raises this event.
            this.model.UpdateAccountMenu += () => CreateAccountMenuItems();
        }

        #endregion

        #region Methods

        private void CreateAccountMenuItems()
        {
            bool ussdVisible = this.model.UssdVisible;

            this.accountMenuItems = new List<IMenuItemTool>();
            foreach (var program in this.model.AccountMenuPrograms)
            {
                // A program is kept unless it uses USSD while USSD is hidden; for example, a USSD
                // program with UssdVisible false is skipped.
                if (!program.UsesUssd || ussdVisible)
                {
                    var command = new ExecuteProgramCommand(program);
                    command.ExecuteProgram += command_ExecuteProgram;

                    var item = new AccountStripItem(command, program.TooltipTitle, program.Tooltip, program.LowResolutionImage);

                    this.opCoButtonInstancesManager.Add(program.ProgramName,
                                            new ToolStripMenuItemToolAdapter(item));

                    if (program.UsesUssd)
                    {
                        item.Enabled = this.model.UssdEnabled;
                        // The lambda captures this item, so each later UssdEnabledChanged sets its
                        // Enabled to the model's current value.
                        this.model.UssdEnabledChanged += () => item.Enabled = this.model.UssdEnabled;
                    }

                    this.accountMenuItems.Add(item);
                }
            }

            // With no qualifying programs the view is not assigned, so it keeps whatever items it
            // had before.
            if (this.accountMenuItems.Count < 1) return;

            this.view.AccountMenuItems = this.accountMenuItems;
        }

        private void command_ExecuteProgram(IProgram program)
        {
            this.model.ExecuteProgram(program);
        }

        #endregion

    }
}
