/*
 * Shows either a prevention option tool or a blank label in its place for the current usage item,
 * and pushes the matching limit option into the option tool. The item's ShowPreventionTool flag
 * and its PreventConnection value decide which tool is visible and which UsageLimitOptions value
 * is sent. A null item only swaps the visibility.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.View.Shared;

namespace Galrotro.View.Usage
{
    class PreventionToolProvider:OptionsProvider<IUsage>
    {
        private readonly ITool preventionTool;
        private readonly ITool blankLabelTool;
        /// <summary>
        /// This value is kept across calls, and the default branch below does not assign it, so an
        /// unrecognised PreventConnection value resends the option from the previous item.
        /// </summary>
        private UsageLimitOptions actualOption;

        public PreventionToolProvider(ITool blankLabelTool, ITool preventionTool)
            : base(preventionTool)
        {
            this.preventionTool = preventionTool;
            this.blankLabelTool = blankLabelTool;
        }

        public override void SetItem(IUsage item)
        {
            base.SetItem(item);

            // With no item the method returns before SetOption, so the option tool keeps its last
            // value.
            if (item == null)
            {
                preventionTool.Visible = false;
                blankLabelTool.Visible = true;
                return;
            }
            if (!item.ShowPreventionTool)
            {
                preventionTool.Visible = false;
                blankLabelTool.Visible = true;
                actualOption = UsageLimitOptions.Replace;
            }
            else
            {

                // Disable and Replace both send Replace but differ in what is shown: Disable shows
                // the blank label, Replace shows the prevention tool.
                switch (item.PreventConnection)
                {
                    case ActiveConnectionPreventionOption.Disable:
                        preventionTool.Visible = false;
                        blankLabelTool.Visible = true;
                        actualOption = UsageLimitOptions.Replace;
                        break;
                    case ActiveConnectionPreventionOption.Prevent:
                        preventionTool.Visible = true;
                        blankLabelTool.Visible = false;
                        actualOption = UsageLimitOptions.Prevent;
                        break;
                    case ActiveConnectionPreventionOption.Replace:
                        preventionTool.Visible = true;
                        blankLabelTool.Visible = false;
                        actualOption = UsageLimitOptions.Replace;
                        break;
                    default:
                        preventionTool.Visible = false;
                        blankLabelTool.Visible = true;
                        break;
                }
            }
            // For example, Prevent sends Prevent with the tool shown, while a hidden tool sends
            // Replace.
            var options = new Option<UsageLimitOptions>(actualOption, true);
            OptionTool.SetOption(options);
        }
    }
}
