/*
 * Assembles the Limits group of the usage ribbon. It creates nine tools on the same toolbar and
 * passes the validator and converter only to LimitTool and the display resolution only to
 * DaySelectionTool. Each tool is kept in its own property for callers that bind it, and all of
 * them are listed in AllTools.
 */
namespace Galrotro.Gui.View.Usage
{
    using System.Collections.Generic;

    using Galrotro.Gui.Interfaces.Common;
    using Galrotro.Gui.Interfaces.View;
    using Galrotro.Resources;
    using Galrotro.View.Shared;

    internal sealed class LimitsRibbonGroup : Group
    {
        private const string MyKey = Keys.UsageRibbonTabLimits;
        
        private readonly IDisplayResolution displayResolutionProvider; 
      
        internal LimitsRibbonGroup(IToolbar toolbar, IValidator validator, IOptionConverter converter, IDisplayResolution displayResolutionProvider)
            : base(MyKey)
        {
            Caption = Strings.StrLimitsGroup;
            this.displayResolutionProvider = displayResolutionProvider;

            // All tools share one toolbar and take keys under Keys.UsageRibbonTabLimits, so their
            // keys stay unique only through the suffix each adds.
            DisplayTool = new DisplayTool(toolbar);
            LimitLabelTool = new LimitLabelTool(toolbar);
            UnitsLabelTool = new UnitsLabelTool(toolbar);
            BlankLabelTool = new BlankLabelTool(toolbar);
            PreventionTool = new PreventionTool(toolbar);
            LimitTool = new LimitTool(toolbar, validator, converter);
            UnitsTool = new UnitsTool(toolbar);
            // DaySelectionTool is the only tool here that needs the display resolution.
            DaySelectionTool = new DaySelectionTool(toolbar, this.displayResolutionProvider);
            WarningsTool = new WarningsTool(toolbar);

            // The order of AllTools runs from the display popup through the labels, prevention,
            // limit, units and day selection tools to the warnings tool.
            AllTools =
                new List<ITool>
                    {
                        DisplayTool,
                        LimitLabelTool,
                        UnitsLabelTool, 
                        BlankLabelTool,
                        PreventionTool, 
                        LimitTool,
                        UnitsTool, 
                        DaySelectionTool, 
                        WarningsTool
                    };
        }

        internal DisplayTool DisplayTool { get; private set; }

        internal LimitLabelTool LimitLabelTool { get; private set; }

        internal UnitsLabelTool UnitsLabelTool { get; private set; }

        internal BlankLabelTool BlankLabelTool { get; private set; }

        internal PreventionTool PreventionTool { get; private set; }

        internal LimitTool LimitTool { get; private set; }

        internal UnitsTool UnitsTool { get; private set; }

        internal DaySelectionTool DaySelectionTool { get; private set; }

        internal WarningsTool WarningsTool { get; private set; }
    }
}
