// Stand-in for Infragistics' Infragistics.Win.UltraWinToolbars enumerations and event types, written from the
// callers.
using System;
using System.ComponentModel;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>The size a tool takes on a ribbon group: Large shows the big image above the caption.</summary>
    public enum RibbonToolSize { Default, ImageOnly, Normal, Large }

    /// <summary>How a state button shows its checked state on a toolbar.</summary>
    public enum StateButtonToolbarDisplayStyle { StateButton, Glyph, CheckBox }

    public enum DockedPosition { Top, Bottom, Left, Right, Floating }

    public enum ToolDisplayStyle { Default, DefaultForToolType, ImageOnlyOnToolbars, ImageAndText, TextOnlyAlways, TextOnlyInMenus }

    public class ToolClickEventArgs : EventArgs
    {
        public ToolClickEventArgs(ToolBase tool) { Tool = tool; }
        public ToolBase Tool { get; private set; }
    }

    public delegate void ToolClickEventHandler(object sender, ToolClickEventArgs e);

    public class ToolDropdownEventArgs : EventArgs
    {
        public ToolDropdownEventArgs(ToolBase tool) { Tool = tool; }
        public ToolBase Tool { get; private set; }
    }

    public class RibbonTabEventArgs : EventArgs
    {
        public RibbonTabEventArgs(RibbonTab tab) { Tab = tab; }
        public RibbonTab Tab { get; private set; }
    }

    public delegate void RibbonTabEventHandler(object sender, RibbonTabEventArgs e);

    /// <summary>Raised before a tab gets selected; Cancel keeps the old one.</summary>
    public class BeforeRibbonTabSelectedEventArgs : CancelEventArgs
    {
        public BeforeRibbonTabSelectedEventArgs(RibbonTab tab) { Tab = tab; }
        public RibbonTab Tab { get; private set; }
    }

    public delegate void BeforeRibbonTabSelectedEventHandler(object sender, BeforeRibbonTabSelectedEventArgs e);

    /// <summary>The UI element of the ribbon's application menu button (handed to a draw filter).</summary>
    public class ApplicationMenuButtonUIElement : UIElement
    {
        public ApplicationMenuButtonUIElement(UIElement parent) : base(parent) { }
    }
}
