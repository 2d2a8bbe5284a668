/*
 * Builds the ABC ribbon group and exposes its tools so a presenter can drive them. The Off and On
 * tools share one option set. The Prompt and Automatic tools share a second one, which is also
 * exposed as AbcModeOptionSet. The switching options tool serves as the group's dialog box
 * launcher.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Collections.Generic;
    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal class AbcRibbonGroup : Group
    {
        const string KEY = "StatusRibbonTab.Abc";
        const string KEY_ABC_OPTIONSET = "StatusRibbonTab.Abc.AbcOptionSet";
        const string KEY_MODE_OPTIONSET = "StatusRibbonTab.Abc.ModeOptionSet";

        public AbcOffTool AbcOffTool { get; private set; }

        public AbcOnTool AbcOnTool { get; private set; }

        public AbcPromptTool AbcPromptTool { get; private set; }

        public AbcAutoTool AbcAutoTool { get; private set; }

        public WizardTool WizardTool { get; private set; }

        public CorporateVpnTool CorporateVpnTool { get; private set; }

        public HelpTool HelpTool { get; private set; }

        public AbcSwitchingOptionsTool AbcSwitchingOptionsTool { get; private set; }

        public IOptionSet AbcModeOptionSet { get; private set; }

        public AbcRibbonGroup(IToolbar toolbar) : base(KEY)
        {
            this.Caption = StringsResolverProxy.GetString(Strings.StrABCGroup);

            // This set is built with a false third argument, unlike the mode set, which uses the
            // constructor's default.
            IOptionSet abcOptionSet = new StateOption(KEY_ABC_OPTIONSET, toolbar, false);
            this.AbcModeOptionSet = new StateOption(KEY_MODE_OPTIONSET, toolbar);

            this.AbcOffTool = new AbcOffTool(toolbar, abcOptionSet);
            this.AbcOnTool = new AbcOnTool(toolbar, abcOptionSet);
            this.AbcPromptTool = new AbcPromptTool(toolbar, this.AbcModeOptionSet);
            this.AbcAutoTool = new AbcAutoTool(toolbar, this.AbcModeOptionSet);
            // The wizard, VPN and help tools take no option set.
            this.WizardTool = new WizardTool(toolbar);
            this.CorporateVpnTool = new CorporateVpnTool(toolbar);
            this.HelpTool = new HelpTool(toolbar);
            this.AbcSwitchingOptionsTool = new AbcSwitchingOptionsTool(toolbar);
            // The switching options tool acts only as the dialog box launcher and is left out of
            // AllTools below.
            this.DialogBoxLauncher = this.AbcSwitchingOptionsTool;

            // Seven tools in display order, Off first and Help last.
            this.AllTools = new List<ITool>
                            {
                                this.AbcOffTool,
                                this.AbcOnTool,
                                this.AbcPromptTool,
                                this.AbcAutoTool,
                                this.WizardTool,
                                this.CorporateVpnTool,
                                this.HelpTool
                            };
        }
    }
}
