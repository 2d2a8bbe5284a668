/*
 * Rebuilds the display option list from an IUsage item. After the base class has taken the item, a
 * null item leaves the list as it was.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.View.Usage
{
    internal class DisplayToolProvider : OptionsProvider<IUsage>
    {
        public DisplayToolProvider(ITool tool)
            :base(tool)
        {
        }

        public override void SetItem(IUsage item)
        {
            base.SetItem(item);
            if (item == null) return;
            // Clearing first keeps options from the previous item from piling up, since each
            // option is re-added with its own name and Selected state.
            OptionTool.Clear();
            
            IList<IOption> options = item.GetDisplayOptions;
            foreach (IOption option in options)
                OptionTool.Add(option.DisplayName, option, option.Selected);
        }


    }
}
