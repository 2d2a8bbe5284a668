/*
 * Fills the limit combo box for an IUsage item. The item's limit unit picks one of four preset
 * integer lists given at construction. If the item's current limit is missing from that list, it
 * is merged in, and the limit's text is then selected. The lists are kept and reused on every
 * SetItem call.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Galrotro.Gui.Interfaces.Model;


namespace Galrotro.View.Usage
{
    internal class LimitToolProvider : ComboBoxWithLabelProvider
    {

        private readonly IEnumerable<int> megabyteItems;
        private readonly IEnumerable<int> gigabyteItems;
        private readonly IEnumerable<int> minuteItems;
        private readonly IEnumerable<int> hourItems;

        public LimitToolProvider(ITool label, ITool tool, IEnumerable<int> megabyteItems, IEnumerable<int> gigabyteItems, IEnumerable<int> minuteItems, IEnumerable<int> hourItems)
            : base(label, tool)
        {
            this.megabyteItems = megabyteItems;
            this.gigabyteItems = gigabyteItems;
            this.minuteItems = minuteItems;
            this.hourItems = hourItems;

        }
        public override void SetItem(IUsage item)
        {
            base.SetItem(item);
            if (item == null) return;
            // The cast to int lets the limit be compared with the integer preset lists.
            int currentLimit = (int)item.Limit;
            // A unit other than these four leaves the combo box's existing options unchanged, but
            // the selection below is still set.
            switch (item.LimitUnit)
            {
                case LimitUnit.MegaByte:
                    SetLimitOption(megabyteItems, currentLimit);
                    break;
                case LimitUnit.GigaByte:
                    SetLimitOption(gigabyteItems, currentLimit);
                    break;
                case LimitUnit.Minute:
                    SetLimitOption(minuteItems, currentLimit);
                    break;
                case LimitUnit.Hour:
                    SetLimitOption(hourItems, currentLimit);
                    break;
            }
            // Built from the limit's string form with a null display name. It is selected whether
            // or not the option list was rebuilt.
            IOption selectedOption = new Option<string>(null, System.Convert.ToString(item.Limit), true);
            ComboBoxTool.SetSelectedOption(selectedOption);
        }

        private void SetLimitOption(IEnumerable<int> list, int currentLimit)
        {
            // Becomes true once currentLimit is in the output, so the limit appears only once,
            // either as a matching preset or as an inserted entry.
            bool addedLimit = false;

            List<IOption> newOptions = new List<IOption>();
            foreach (int i in list)
            {
                if (currentLimit == i)
                {
                    addedLimit = true;
                }
                //Case item is not in list.
                if (!addedLimit && currentLimit < i)
                {
                    // Inserts the limit just before the first larger preset when no equal preset
                    // came earlier. For example, presets 100, 500, 1000 with a limit of 300 give
                    // 100, 300, 500, 1000; the result is sorted only if the presets are ascending.
                    newOptions.Add(new Option<int>(currentLimit.ToString(), currentLimit, false, false));
                    addedLimit = true;
                }
                newOptions.Add(new Option<int>(i.ToString(), i, false, false));
            }
            //If all items are smaller than the current data limit.
            if (!addedLimit)
            {
                // A limit above every preset goes at the end, for example 2000 after 1000. An
                // empty preset list yields just the limit.
                newOptions.Add(new Option<int>(currentLimit.ToString(), currentLimit, false, false));
            }
            // Replaces the combo box options as a whole rather than editing them.
            ComboBoxTool.Options = newOptions;
        }
    }
}
