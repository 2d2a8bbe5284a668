/*
 * Builds the usage ribbon tab: it sets the tab's caption, help context and key tip, then creates
 * the limits and data groups. Both groups are exposed so other code can attach providers and
 * presenters to them. The validator, converter and display resolution go only to the limits group.
 */
using System.Collections.Generic;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Usage
{
    sealed class UsageRibbonTab:Tab
    {
        private const string KEY = "UsageRibbonTab";
        private const string KEYTIP = "U";

        private readonly IDisplayResolution displayResolutionProvider;
        public LimitsRibbonGroup LimitsRibbonGroup { get; private set; }
        public DataRibbonGroup DataRibbonGroup { get; private set; }

        public UsageRibbonTab(IToolbar toolbar, IValidator validator, IOptionConverter converter, IDisplayResolution displayResolutionProvider)
            : base(KEY, toolbar)
        {
            HelpContextName = Strings.StrUsageTabName;
            Caption = Strings.StrUsageTabName;
            KeyTip = KEYTIP;
            this.displayResolutionProvider = displayResolutionProvider;
          
            LimitsRibbonGroup = new LimitsRibbonGroup(toolbar, validator, converter, this.displayResolutionProvider) ;
            DataRibbonGroup = new DataRibbonGroup(toolbar);
            // Groups are added in list order, so limits comes before data.
            AddGroups(new List<IGroup> { LimitsRibbonGroup, DataRibbonGroup });
        }
    }
}
