/*
 * Builds the status ribbon tab with its key, caption and key tip, and creates the ABC and
 * connection-type groups that StatusPresenter later hands to its sub-presenters.
 */
namespace Galrotro.Gui.View.Status
{
    using System.Collections.Generic;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class StatusRibbonTab : Tab
    {
        private const string KEY = "StatusRibbonTab";
        private const string KEYTIP = "S";
        
        public AbcRibbonGroup AbcRibbonGroup { get; private set; }

        public ConnectionTypesRibbonGroup ConnectionTypesRibbonGroup { get; private set; }

        public StatusRibbonTab(IToolbar toolbar)
            : base(KEY, toolbar)
        {
            // The same localized tab name serves as both the help context and the caption.
            this.HelpContextName = Strings.ConnectionStatusTabName;
            this.Caption = Strings.ConnectionStatusTabName;
            this.KeyTip = KEYTIP;

            this.AbcRibbonGroup = new AbcRibbonGroup(toolbar);
            this.ConnectionTypesRibbonGroup = new ConnectionTypesRibbonGroup(toolbar);

            // The groups are passed to AddGroups in this order, ABC first.
            this.AddGroups(new List<IGroup>
            {
                this.AbcRibbonGroup,
                this.ConnectionTypesRibbonGroup
            });
        }
    }
}
