/*
 * Turns a sequence of program buttons into toolbar tools sorted into an Account group and a Topup
 * group, which callers read from Groups. CreateUIElements asks a CreateParamsFactory for each
 * button's group and tool key, builds the tool with CreateTool, and hands the filled lists to
 * CopyItemsSorted. Each tool runs an ExecuteProgramCommand, and that command's event is passed on
 * through ExecuteButton, so subscribers only need this one object. Tools for buttons that use USSD
 * are also stored in enableDisableTools, so the EnableTools setter can switch them on or off
 * later.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.View.Commands;
using Galrotro.View.Shared;

namespace Galrotro.View.Prepay
{
    internal class GuiElementsCreator
    {
        /// <summary>
        /// Holds only the tools whose button has UsesUssd set; entries are added by
        /// CreateUIElements and never removed.
        /// </summary>
        private readonly List<ITool> enableDisableTools;

        private enum PrepayGroup
        {
            Account,
            Topup
        }

        /// <summary>
        /// Pairs the group a tool goes into with the key it gets on the toolbar.
        /// </summary>
        private struct ToolCreationParams    
        {
            public PrepayGroup PrepayGroup { get; private set; }

            public string Key { get; private set; }

            public ToolCreationParams(PrepayGroup prepayGroup, string key)
                : this()
            {
                PrepayGroup = prepayGroup;
                Key = key;
            }
        }

        /// <summary>
        /// Maps a button's ProgramName to a fixed key, or to a numbered fallback key in the Topup
        /// group.
        /// </summary>
        private class CreateParamsFactory
        {
            /// <summary>
            /// Counts the fallback keys handed out by this factory instance; CreateUIElements makes
            /// a new factory on each call, so numbering restarts at 0 on every call.
            /// </summary>
            private int toolbarKeyDiscriminator;

            public ToolCreationParams GetToolCreationParameters(IProgram prepayButton)
            {
                switch (prepayButton.ProgramName)
                {
                    case "MyAccount": 
                        {
                            return new ToolCreationParams
                                (PrepayGroup.Account, "Prepay.Account.Manage");
                        }
                    case "CheckBalance":
                        {
                            return new ToolCreationParams
                                (PrepayGroup.Account, "Prepay.Account.CheckBalance");
                        }
                    case "TopUp": 
                        {
                            return new ToolCreationParams
                                (PrepayGroup.Topup, "Prepay.Topup.Voucher");
                        }
                    case "TopUpCard": 
                        {
                            return new ToolCreationParams    
                                (PrepayGroup.Topup, "Prepay.Topup.CreditOrDebit");
                        }
                    case "DataBundle": 
                        {
                            return new ToolCreationParams    
                                (PrepayGroup.Topup, "Prepay.Topup.DataBundle");
                        }
                    case "PrepayHelp": 
                        {
                            return new ToolCreationParams    
                                (PrepayGroup.Topup, "Prepay.Topup.PrepayHelp");
                        }

                    // An unknown name goes to Topup with a numbered key, so unknown buttons get
                    // different keys: the first gets "Prepay.Topup.Default0", the next
                    // "Prepay.Topup.Default1".
                    default: 
                        {
                            return new ToolCreationParams    
                                (PrepayGroup.Topup, string.Format("Prepay.Topup.Default{0}", toolbarKeyDiscriminator++)); 
                        }
                }
            }
        }

        /// <summary>
        /// Each CreateUIElements call appends to this list; it is not cleared between calls.
        /// </summary>
        internal List<Group> Groups { get; private set; }

        /// <summary>
        /// Has a setter only, and it affects only the USSD tools gathered so far, not tools added
        /// by later calls.
        /// </summary>
        internal bool EnableTools
        {
            set
            {
                foreach (ITool tool in enableDisableTools)
                {
                    tool.Enabled = value;
                }
            }
        }

        internal event EventHandler<GenericEventArgs<IProgram>> ExecuteButton;

        internal GuiElementsCreator()
        {
            enableDisableTools = new List<ITool>();
            Groups = new List<Group>();
        }

        /// <summary>
        /// Does nothing when buttons is null. Any exception is written to the tracer and not
        /// rethrown, so groups built before the failure are lost, because CopyItemsSorted only runs
        /// at the end.
        /// </summary>
        public void CreateUIElements(IEnumerable<IProgram> buttons, Toolbar toolbar, IGuiVisible ussdVisibleAllowed)
        {
            if (buttons != null)
            {
                using (Tracer tracer = new Tracer())
                {
                    try
                    {
                        // A null ussdVisibleAllowed counts as allowed, so USSD buttons are shown.
                        bool visibilityAllowd = ussdVisibleAllowed == null || ussdVisibleAllowed.VisibleAllowed;

                        // Both keys are added up front, so the index lookup below cannot miss for
                        // either PrepayGroup value.
                        Dictionary<PrepayGroup, List<ITool>> toolsAndActionsDictionary = new Dictionary<PrepayGroup, List<ITool>>();

                        toolsAndActionsDictionary.Add(PrepayGroup.Account, new List<ITool>());
                        toolsAndActionsDictionary.Add(PrepayGroup.Topup, new List<ITool>());

                        CreateParamsFactory createParamsFactory = new CreateParamsFactory();
                        foreach (IProgram prepayButton in buttons)
                        {
                            // Buttons that don't use USSD are always kept; USSD buttons are kept
                            // only when visibility is allowed.
                            if ((prepayButton.UsesUssd == false) || (visibilityAllowd == true))
                            {
                                ToolCreationParams creationParams = createParamsFactory.GetToolCreationParameters(prepayButton);

                                List<ITool> tools = toolsAndActionsDictionary[creationParams.PrepayGroup];

                                PrepayButtonTool tool = CreateTool(prepayButton, toolbar, creationParams);

                                tools.Add(tool);

                                // Only USSD tools are tracked for later enabling or disabling; the
                                // rest stay enabled.
                                if (prepayButton.UsesUssd)
                                {
                                    this.enableDisableTools.Add(tool);
                                }
                            }
                        }

                        // Runs once, after every button is placed, so each group goes into Groups
                        // whole.
                        CopyItemsSorted(toolsAndActionsDictionary);
                    }
                    catch (Exception ex)
                    {
                        tracer.WriteErrorLine(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Adds Account before Topup, whatever the order of the input, and leaves out a group that
        /// has no tools. Within a group, tools keep the order of the input buttons.
        /// </summary>
        private void CopyItemsSorted(Dictionary<PrepayGroup, List<ITool>> toolsAndMenuItemsDictionary)
        {
            List<ITool> resourceGroup = toolsAndMenuItemsDictionary[PrepayGroup.Account];
            List<ITool> settingsGroup = toolsAndMenuItemsDictionary[PrepayGroup.Topup];

            if (resourceGroup.Count > 0)
            {
                Groups.Add(new Group("Prepay.Account", "StrAccountGroup", resourceGroup));
            }

            if (settingsGroup.Count > 0)
            {
                Groups.Add(new Group("Prepay.Topup", "StrTopupGroup", settingsGroup));
            }
        }

        private PrepayButtonTool CreateTool(IProgram prepayButton, Toolbar toolbar, ToolCreationParams creationParams)
        {
            ExecuteProgramCommand command = new ExecuteProgramCommand(prepayButton);

            // Subscribing here is what lets a click on any tool reach ExecuteButton through
            // command_ExecuteButton.
            command.ExecuteProgram += command_ExecuteButton;

            PrepayButtonTool tool = new PrepayButtonTool(creationParams.Key, toolbar, command)
                                        {
                                            Decoration =
                                                             {
                                                                 Caption = prepayButton.Name,
                                                                 Image = prepayButton.Image,
                                                                 TooltipTitle = prepayButton.TooltipTitle,
                                                                 Tooltip = prepayButton.Tooltip
                                                             },
                                            Enabled = true
                                        };

            return tool;
        }

        /// <summary>
        /// Passes on the command's sender and arguments unchanged; if nobody has subscribed, the
        /// click is dropped.
        /// </summary>
        private void command_ExecuteButton(object sender, GenericEventArgs<IProgram> e)
        {
            if (ExecuteButton != null)
            {
                ExecuteButton(sender, e);
            }
        }
    }
}
