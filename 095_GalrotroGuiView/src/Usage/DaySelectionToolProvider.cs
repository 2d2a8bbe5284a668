/*
 * Shows or hides the day selection tool for an IUsage item and sets its selected option to the
 * item's usage start day.
 */
namespace Galrotro.Gui.View.Usage
{
    using System;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.View.Shared;

    internal sealed class DaySelectionToolProvider : EnableToolProvider<IUsage>
    {
        private readonly IStateOptionTool daySelectionTool;

        internal DaySelectionToolProvider(IContainerTool containerTool)
            : base(containerTool)
        {
            // The container must wrap a custom tool that implements IStateOptionTool; otherwise
            // construction fails with an ArgumentException naming containerTool.
            daySelectionTool = containerTool.CustomTool as IStateOptionTool;
            if (daySelectionTool == null)
            {
                throw new ArgumentException("Tools custom tool must implement IStateOptionTool", "containerTool");
            }
        }

        public override void SetItem(IUsage item)
        {
            base.SetItem(item);

            // A null item and an item with ShowDaySelection false are handled the same way: the
            // tool is hidden and no option is set.
            if (item == null || !item.ShowDaySelection)
            {
                Tool.Visible = false;
                return;
            }

            Tool.Visible = true;
            // The option wraps UsageStartDay as an int and is passed true as its second argument.
            var option = new Option<int>(item.UsageStartDay, true);
            daySelectionTool.SelectedOption = option;
        }
    }
}
