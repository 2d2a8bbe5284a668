// Namespace Declarations
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;
using Galrotro.Resources;

namespace Galrotro.View.Usage
{
    /// <summary>
    /// LimitsRibbonGroup contains the tools displayed in the Limit
    /// group in the Usage ribbon tab when the app is in 
    /// Mobile Broadband mode.
    /// </summary>
    internal sealed class LimitsRibbonGroup : Group
    {
        private const string KEY = "UsageRibbonTab.Limits";
        private readonly IDisplayResolution displayResolutionProvider;

        /// <summary>
        /// Gets the display tool associated with this group. There is no menu item, or ribbon tool, that allows you to remove a
        /// display tool
        /// </summary>
        public DisplayTool DisplayTool { get; private set; }

        /// <summary>
        /// Gets the limit label tool associated with this group.
        /// </summary>
        public LimitLabelTool LimitLabelTool { get; private set; }


        /// <summary>
        /// Gets UnitsLabelTool  associated with this group.
        /// </summary>
        public UnitsLabelTool UnitsLabelTool { get; private set; }

        /// <summary>
        /// Gets BlankLabelTool tool associated with this group.
        /// </summary>
        public BlankLabelTool BlankLabelTool { get; private set; }

        /// <summary>
        /// Gets the prevention tool associated with this group.
        /// </summary>
        public PreventionTool PreventionTool { get; private set; }

        /// <summary>
        /// Gets the limit tool associated with this group.
        /// </summary>
        public LimitTool LimitTool { get; private set; }

        /// <summary>
        /// Gets the units tool associated with this group.
        /// </summary>
        public UnitsTool UnitsTool { get; private set; }

        /// <summary>
        /// Gets the start day tool associated with this group.
        /// </summary>
        public DaySelectionTool DaySelectionTool { get; private set; }

        public WarningsTool WarningsTool { get; private set; }


  

        /// <summary>
        /// LimitsRibbonGroup constructor.
        /// </summary>
        public LimitsRibbonGroup(IToolbar toolbar, IValidator validator, IOptionConverter converter, IDisplayResolution displayResolutionProvider)
            : base(KEY)
        {
            // A null or empty toolbar key becomes an empty prefix, so the tool keys are just the
            // constants.
            string prefix = string.IsNullOrEmpty(toolbar.Key) ? string.Empty : toolbar.Key;
            // UI Text
            Caption = Strings.StrLimitsGroup;
            // The resolution provider is set before the day tool is built, because that tool
            // receives the field.
            this.displayResolutionProvider = displayResolutionProvider;
        
            // Every tool gets the same prefix, so all the keys in this group stay unique for each
            // toolbar.
            DisplayTool = new DisplayTool(toolbar, prefix);
            LimitLabelTool = new LimitLabelTool(toolbar, prefix);
            UnitsLabelTool = new UnitsLabelTool(toolbar, prefix);
            BlankLabelTool = new BlankLabelTool(toolbar, prefix);
            PreventionTool = new PreventionTool(toolbar, prefix);
            // Only the limit tool receives the validator and the converter, since it is the only
            // tool with typed input.
            LimitTool = new LimitTool(toolbar, prefix, validator, converter);
            UnitsTool = new UnitsTool(toolbar, prefix);
            DaySelectionTool = new DaySelectionTool(toolbar, prefix, this.displayResolutionProvider);
            WarningsTool = new WarningsTool(toolbar, prefix);

            // Everything listed here belongs to the group. LimitLabelTool, UnitsLabelTool and
            // BlankLabelTool are included even though they only label or fill space.
            AllTools = new List<ITool>{DisplayTool, LimitLabelTool, UnitsLabelTool, BlankLabelTool, PreventionTool, LimitTool, UnitsTool, DaySelectionTool, WarningsTool};         
        }
    }
}
