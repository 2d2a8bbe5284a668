/*
 * Fills a labelled combo box with the two limit units that suit the selected usage type of an
 * IUsage item, and marks the item's current unit as selected. HomeBB, Data and any type not listed
 * get MB and GB, while Calls and Cellular get minutes and hours.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;
using R = Galrotro.Resources;

namespace Galrotro.View.Usage
{
    internal class UnitsToolProvider : ComboBoxWithLabelProvider
    {
        public UnitsToolProvider(ITool label, ITool tool) : base(label, tool) { }

        public override void SetItem(IUsage item)
        {
            // The base call runs even for a null item, but then the method returns without
            // replacing Options.
            base.SetItem(item);

            if (item == null)
                return;

            switch (item.SelectedUsageType)
            {
                case UsageType.HomeBB:
                case UsageType.Data:
                    // Each option is selected only if it equals item.LimitUnit, so a unit such as
                    // Minutes under Data leaves neither option selected.
                    ComboBoxTool.Options = new List<IOption>
                    {
                        new Option<LimitUnit>(R.Strings.UsagePrefVolumeMB, LimitUnit.MB, item.LimitUnit == LimitUnit.MB, false),
                        new Option<LimitUnit>(R.Strings.UsagePrefVolumeGB, LimitUnit.GB, item.LimitUnit == LimitUnit.GB, false)
                    };
                    break;
                case UsageType.Calls:
                case UsageType.Cellular:
                    ComboBoxTool.Options = new List<IOption>
                    {
                        new Option<LimitUnit>(R.Strings.AbcSettingsTimeUnit, LimitUnit.Minutes, item.LimitUnit == LimitUnit.Minutes, false),
                        new Option<LimitUnit>(R.Strings.UsagePrefsTimeHours, LimitUnit.Hours, item.LimitUnit == LimitUnit.Hours, false)
                    };
                    break;
                // Falls back to the same MB/GB list as HomeBB and Data.
                default:
                    ComboBoxTool.Options = new List<IOption>
                    {
                        new Option<LimitUnit>(R.Strings.UsagePrefVolumeMB, LimitUnit.MB, item.LimitUnit == LimitUnit.MB, false),
                        new Option<LimitUnit>(R.Strings.UsagePrefVolumeGB, LimitUnit.GB, item.LimitUnit == LimitUnit.GB, false)
                    };
                    break;
            }
        }
    }
}
