// Namespace Declarations

using Galrotro.Resources;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;


namespace Galrotro.View.Usage
{
    /// <summary>
    /// DaySelectionTool displayed in LimitGroup.
    /// </summary>
    internal sealed class DaySelectionTool : PopupContainerTool
    {
        /// <summary>
        /// The base constructor receives this key appended to the toolbar prefix, so the same tool
        /// on different toolbars gets a distinct key.
        /// </summary>
        private const string KEY = "UsageRibbonTab.Limits.DaySelection";
        /// <summary>
        /// Key for the inner DaySelectionControl; unlike KEY, it is used without the prefix.
        /// </summary>
        private const string KEY_DAYS = "UsageRibbonTab.Limits.DaySelection.Days";
        private readonly IDisplayResolution displayResolutionProvider;

        /// <summary>
        /// Initializes DaySelectionTool.
        /// </summary>
        public DaySelectionTool(IToolbar toolbar, string prefix, IDisplayResolution displayResolutionProvider)
            : base(prefix + KEY, toolbar)
        {
            // UI Text
            Decoration.Caption = Strings.SetStartDay;
            Decoration.Image = Images.Set_Start_Day_32x32;
            Decoration.TooltipTitle = Strings.SetStartDayTooltipTitle;
            Decoration.Tooltip = Strings.SetStartDayTooltip;
            // Stored before the inner control is built, because the control receives it in its
            // constructor.
            this.displayResolutionProvider = displayResolutionProvider;
             
           // Setup tool
            DaySelectionControl daySelectionTool = new DaySelectionControl(KEY_DAYS, this.displayResolutionProvider);
            // Installs the control as this popup container's custom tool. A provider that casts
            // CustomTool to IStateOptionTool, as DaySelectionToolProvider does, needs this control
            // to implement that interface.
            SetCustomTool(daySelectionTool);
            
        }
    }
}
