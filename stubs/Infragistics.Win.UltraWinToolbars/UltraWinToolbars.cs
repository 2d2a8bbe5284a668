// Stand-in for Infragistics' ribbon model (Ribbon, RibbonTab, RibbonGroup, ContextualTabGroup, ApplicationMenu,
// OptionSet), written from the callers. The ribbon of a toolbars manager holds tabs of groups of tool instances,
// the application menu and the tab item toolbar; RibbonControl (UltraToolbarsManager.cs) shows them.
using System;
using System.Collections.Generic;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// A set of state tools of the toolbar of which one at a time is checked.
    /// </summary>
    public class OptionSet
    {
        internal readonly List<SharedProps> Members = new List<SharedProps>();

        public OptionSet(string key)
        {
            Key = key;
            AllowAllUp = true;
        }

        public string Key { get; private set; }

        /// <summary>When false, the checked tool of the set cannot be unchecked by clicking it.</summary>
        public bool AllowAllUp { get; set; }
    }

    public class ToolAreaSettings
    {
        private readonly Action changed;
        private DefaultableBoolean showToolTips;
        private ToolDisplayStyle toolDisplayStyle;

        internal ToolAreaSettings(Action changed) { this.changed = changed; }

        public DefaultableBoolean ShowToolTips { get { return showToolTips; } set { showToolTips = value; changed(); } }
        public ToolDisplayStyle ToolDisplayStyle { get { return toolDisplayStyle; } set { toolDisplayStyle = value; changed(); } }
    }

    /// <summary>A list of tools with display settings (a menu area or a small toolbar).</summary>
    public class ToolArea
    {
        internal ToolArea(Func<UltraToolbarsManager> manager)
        {
            Tools = new ToolsCollection(manager);
            Settings = new ToolAreaSettings(() => { var m = manager(); if (m != null) m.RibbonChanged(); });
        }

        public ToolsCollection Tools { get; private set; }
        public ToolAreaSettings Settings { get; private set; }
    }

    /// <summary>
    /// The application menu of the ribbon: the button left of the tabs drops down the left area's tools and
    /// the footer toolbar's.
    /// </summary>
    public class ApplicationMenu
    {
        internal ApplicationMenu(Func<UltraToolbarsManager> manager)
        {
            ToolAreaLeft = new ToolArea(manager);
            ToolAreaRight = new ToolArea(manager);
            FooterToolbar = new ToolArea(manager);
        }

        public ToolArea ToolAreaLeft { get; private set; }
        public ToolArea ToolAreaRight { get; private set; }
        public ToolArea FooterToolbar { get; private set; }
    }

    public class RibbonGroupSettings
    {
        public RibbonGroupSettings() { CaptionAppearance = new Appearance(); }

        public Appearance CaptionAppearance { get; private set; }
    }

    public class RibbonGroup
    {
        private string caption;
        private bool visible = true;

        public RibbonGroup(string key) : this(key, key) { }

        public RibbonGroup(string key, string caption)
        {
            Key = key;
            this.caption = caption;
            Tools = new ToolsCollection(() => Tab != null && Tab.Ribbon != null ? Tab.Ribbon.Manager : null);
        }

        public string Key { get; private set; }
        public RibbonTab Tab { get; internal set; }
        public ToolsCollection Tools { get; private set; }

        public string Caption { get { return caption; } set { caption = value; Changed(); } }
        public bool Visible { get { return visible; } set { visible = value; Changed(); } }

        internal void Changed() { if (Tab != null) Tab.Changed(); }
    }

    public class RibbonTab
    {
        private string caption;
        private bool visible = true;

        public RibbonTab(string key) : this(key, key) { }

        public RibbonTab(string key, string caption)
        {
            Key = key;
            this.caption = caption;
            Groups = new RibbonGroupCollection(this);
            GroupSettings = new RibbonGroupSettings();
        }

        public string Key { get; private set; }
        public Ribbon Ribbon { get; internal set; }
        public ContextualTabGroup ContextualTabGroup { get; internal set; }
        public RibbonGroupCollection Groups { get; private set; }
        public RibbonGroupSettings GroupSettings { get; private set; }
        public string KeyTip { get; set; }
        public object Tag { get; set; }

        public string Caption { get { return caption; } set { caption = value; Changed(); } }
        public bool Visible { get { return visible; } set { visible = value; Changed(); } }

        /// <summary>Shown in the tab row: visible, and its contextual group (if any) visible.</summary>
        internal bool Shown { get { return visible && (ContextualTabGroup == null || ContextualTabGroup.Visible); } }

        internal void Changed() { if (Ribbon != null) Ribbon.Changed(); }
    }

    /// <summary>Tabs shown together under a caption while the group is visible.</summary>
    public class ContextualTabGroup
    {
        private string caption;
        private bool visible = true;

        public ContextualTabGroup(string key) : this(key, key) { }

        public ContextualTabGroup(string key, string caption)
        {
            Key = key;
            this.caption = caption;
            Tabs = new ContextualTabGroupTabsCollection(this);
            CaptionAppearance = new Appearance();
        }

        public string Key { get; private set; }
        public Ribbon Ribbon { get; internal set; }
        public ContextualTabGroupTabsCollection Tabs { get; private set; }
        public Appearance CaptionAppearance { get; private set; }

        public string Caption { get { return caption; } set { caption = value; if (Ribbon != null) Ribbon.Changed(); } }
        public bool Visible { get { return visible; } set { visible = value; if (Ribbon != null) Ribbon.Changed(); } }
    }

    public class Ribbon
    {
        private RibbonTab selectedTab;
        private string caption;
        private bool isMinimized;
        private bool visible = true;

        internal Ribbon(UltraToolbarsManager manager)
        {
            Manager = manager;
            Tabs = new RibbonTabCollection(this);
            ContextualTabGroups = new ContextualTabGroupCollection(this);
            ApplicationMenu = new ApplicationMenu(() => Manager);
            TabItemToolbar = new ToolArea(() => Manager);
        }

        internal UltraToolbarsManager Manager { get; private set; }

        public RibbonTabCollection Tabs { get; private set; }
        public ContextualTabGroupCollection ContextualTabGroups { get; private set; }
        public ApplicationMenu ApplicationMenu { get; private set; }

        /// <summary>The tools right of the tabs.</summary>
        public ToolArea TabItemToolbar { get; private set; }

        public bool Visible { get { return visible; } set { visible = value; Changed(); } }

        /// <summary>The caption of the ribbon, shown as the window title.</summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; Manager.ShowCaption(); }
        }

        /// <summary>A minimized ribbon shows only its tab row.</summary>
        public bool IsMinimized
        {
            get { return isMinimized; }
            set
            {
                if (isMinimized == value) return;
                isMinimized = value;
                Changed();
                Manager.RaiseRibbonMinimizedStateChanged();
            }
        }

        /// <summary>Setting raises the manager's BeforeRibbonTabSelected (which may cancel) and AfterRibbonTabSelected.</summary>
        public RibbonTab SelectedTab
        {
            get { return selectedTab; }
            set
            {
                if (selectedTab == value) return;
                var before = new BeforeRibbonTabSelectedEventArgs(value);
                Manager.RaiseBeforeRibbonTabSelected(before);
                if (before.Cancel) return;
                selectedTab = value;
                Changed();
                Manager.RaiseAfterRibbonTabSelected(new RibbonTabEventArgs(value));
            }
        }

        internal void Changed() { Manager.RibbonChanged(); }

        /// <summary>Selects the tab whose group holds the tool, when the tool is on an unselected tab.</summary>
        internal void ShowTabOf(ToolBase tool)
        {
            foreach (var tab in Tabs)
                foreach (var group in tab.Groups)
                    if (group.Tools.Contains(tool) && tab != selectedTab && tab.Shown) { SelectedTab = tab; return; }
        }
    }
}
