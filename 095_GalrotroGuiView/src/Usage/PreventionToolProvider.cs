/*
 * Shows either the prevention tool or a blank label for the selected usage item, and hands the
 * option tool an option that matches the item. ShowPreventionTool decides whether the tool can
 * appear at all, and PreventConnection then picks the visibility and the option.
 */
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.View.Shared;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.Gui.View.Usage
{
    internal class PreventionToolProvider : OptionsProvider<IUsage>
    {
        private readonly ITool preventionTool;
        private readonly ITool blankLabelTool;

        /// <summary>
        /// This is a field rather than a local, so the default case of the switch sends on the
        /// value left by the previous item.
        /// </summary>
        private UsageLimitOptions actualOption;


        internal PreventionToolProvider(ITool blankLabelTool, ITool preventionTool)
            : base(preventionTool)
        {
            this.preventionTool = preventionTool;
            this.blankLabelTool = blankLabelTool;
        }

        public override void SetItem(IUsage item)
        {
            // The base call comes before the null check, so a null item still reaches the base
            // provider.
            base.SetItem(item);
            if (item == null)
            {
                preventionTool.Visible = false;
                blankLabelTool.Visible = true;
                // For null, SetOption is skipped, so the option tool keeps its last option.
                return;
            }

            if (!item.ShowPreventionTool)
            {
                preventionTool.Visible = false;
                blankLabelTool.Visible = true;
                actualOption = UsageLimitOptions.On;
            }
            else
            {
                switch (item.PreventConnection)
                {
                    case TFU._off:
                         preventionTool.Visible = false;
                        blankLabelTool.Visible = true;
                        actualOption = UsageLimitOptions.On;
                        break;
                    case TFU.ProfileDefault:
                        preventionTool.Visible = true;
                        blankLabelTool.Visible = false;
                        actualOption = UsageLimitOptions.Profile;
                        break;
                    case TFU.On:
                        preventionTool.Visible = true;
                        blankLabelTool.Visible = false;
                        actualOption = UsageLimitOptions.On;
                        break;
                    default:
                        preventionTool.Visible = false;
                        blankLabelTool.Visible = true;
                        break;
                }
            }

            // For example, PreventConnection ProfileDefault shows the prevention tool, hides the
            // label, and sends Profile here.
            Option<UsageLimitOptions> option =
               new Option<UsageLimitOptions>(actualOption, true);
            OptionTool.SetOption(option);
        }
    }
}
