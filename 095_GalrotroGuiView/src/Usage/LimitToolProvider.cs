/*
 * Keeps the limit label and combo box in step with an IUsage item. It chooses one of four injected
 * value lists by the item's LimitUnit, merges the item's current limit into that list, and sets
 * the result as the combo's options. It then selects the current limit as a string option.
 */
namespace Galrotro.Gui.View.Usage
{
    using System.Collections.Generic;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.View.Shared;

    internal class LimitToolProvider : ComboBoxWithLabelProvider
    {
        private readonly IEnumerable<int> megabyteItems;

        private readonly IEnumerable<int> gigabyteItems;

        private readonly IEnumerable<int> minuteItems;

        private readonly IEnumerable<int> hourItems;

        internal LimitToolProvider(ITool label, ITool tool, IEnumerable<int> megabyteItems, IEnumerable<int> gigabyteItems, IEnumerable<int> minuteItems, IEnumerable<int> hourItems)
            : base(label, tool)
        {
            this.megabyteItems = megabyteItems;
            this.gigabyteItems = gigabyteItems;
            this.minuteItems = minuteItems;
            this.hourItems = hourItems;
        }

        public override void SetItem(IUsage item)
        {
            // Skips the whole update, base call included, while the combo box is performing a
            // command, so its options and selection are not reset during that command.
            if (ComboBoxTool.CommandIsBeingPerformed)
            {
                return;
            }

            base.SetItem(item);
            if (item == null)
            {
                return;
            }

            var limit = (int)item.Limit;

            // For a LimitUnit outside these four cases the combo keeps its previous options, and
            // the current limit is still selected below.
            switch (item.LimitUnit)
            {
                case LimitUnit.Megabyte:
                    SetLimitOption(megabyteItems, limit);
                    break;
                case LimitUnit.Gigabyte:
                    SetLimitOption(gigabyteItems, limit);
                    break;
                case LimitUnit.Minute:
                    SetLimitOption(minuteItems, limit);
                    break;
                case LimitUnit.Hour:
                    SetLimitOption(hourItems, limit);
                    break;
            }

            // The selection is built from item.Limit's own string, not from the int cast above,
            // and is passed with null as its first argument and true as its third.
            var option = new Option<string>(null, item.Limit.ToString(), true);
            ComboBoxTool.SetSelectedOption(option);
        }

        /// <summary>
        /// Sets the limit option. Add the current limit option to the list.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <param name="currentLimit">The current limit.</param>
        private void SetLimitOption(IEnumerable<int> list, int currentLimit)
        {
            // Inserts currentLimit just before the first larger value, so the result stays
            // ascending only if the list is ascending. Example: list 100, 500, 1000 with limit 250
            // gives 100, 250, 500, 1000. A limit of 500 is not added twice, and a limit of 2000 is
            // appended at the end. An empty list yields only the current limit.
            var hasCurrentOptionIncluded = false;
            var options = new List<IOption>();
            foreach (var value in list)
            {
                if (currentLimit == value)
                {
                    hasCurrentOptionIncluded = true;
                }

                if (!hasCurrentOptionIncluded && currentLimit < value)
                {
                    options.Add(new Option<int>(currentLimit.ToString(), currentLimit)); 
                    hasCurrentOptionIncluded = true;
                }

                options.Add(new Option<int>(value.ToString(), value));
            }

            if (!hasCurrentOptionIncluded)
            {
                options.Add(new Option<int>(currentLimit.ToString(), currentLimit));
            }

            ComboBoxTool.Options = options;
        }
    }
}
