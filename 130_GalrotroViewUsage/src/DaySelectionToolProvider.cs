/*
 * Shows or hides the start-day tool for an IUsage item and, when it is shown, pushes the item's
 * start day into the container's custom tool as the selected option. The constructor throws
 * ArgumentException unless that custom tool implements IStateOptionTool, so SetItem can use the
 * cast field without checking it.
 */
using System;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.View.Usage
{
    internal sealed class DaySelectionToolProvider : EnableToolProvider<IUsage>
    {

        private readonly IStateOptionTool daySelectionTool;
        public DaySelectionToolProvider(IContainerTool containerTool)
            : base(containerTool)
        {
            daySelectionTool = containerTool.CustomTool as IStateOptionTool;
            if (daySelectionTool == null)
                throw new ArgumentException("Tools custom tool must implement IStateOptionTool", "containerTool");
        }

        public override void SetItem(IUsage item)
        {
            base.SetItem(item);
            // A null item, or one with ShowDaySelection false, hides the tool and returns early,
            // so the previously selected day is left untouched.
            if (item == null || !item.ShowDaySelection)
            {
                Tool.Visible = false;
                return;
            }
        
            Tool.Visible = true;

            // The selection is set only after the tool has been made visible.
            IOption usageDay = new Option<int>(item.UsageStartDay, true);           
            daySelectionTool.SelectedOption = usageDay;
        }      
    }
}
