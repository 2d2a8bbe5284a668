/*
 * Fills the display option tool from an IUsage item's display options.
 */
namespace Galrotro.Gui.View.Usage
{

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.View.Shared;

    internal class DisplayToolProvider : OptionsProvider<IUsage>
    {
        internal DisplayToolProvider(ITool tool)
            : base(tool)
        {
        }

        public override void SetItem(IUsage item)
        {
            base.SetItem(item);
            // On a null item the method returns right after the base call, without clearing or
            // rebuilding the options.
            if (item == null)
            {
                return;
            }

            // Clears first so repeated calls do not pile up options; each option is added with its
            // DisplayName and its own Selected flag.
            OptionTool.Clear();
            var displayOptions = item.GetDisplayOptions;
            foreach (var option in displayOptions)
            {
                OptionTool.Add(option.DisplayName, option, option.Selected);
            }
        }
    }
}
