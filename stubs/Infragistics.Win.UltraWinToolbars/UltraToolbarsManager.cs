// Stand-in for Infragistics' UltraToolbarsManager and UltraToolbarsDockArea, written from the callers. The
// manager holds the root tools, option sets and the ribbon of the form it docks within; the ribbon shows in the
// form's top dock area as a row of tabs (application menu button left, tab item toolbar right) over the groups
// of the selected tab, each group a ToolStrip of its tools above its caption.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolbars
{
    public class UltraToolbarsManager : Component, ISupportInitialize
    {
        private Control dockWithinContainer;
        private UltraToolbarsDockArea topDockArea;
        private RibbonControl ribbonControl;
        private bool showToolTips = true;
        private int initializing;

        public UltraToolbarsManager()
        {
            Tools = new RootToolsCollection(this);
            OptionSets = new OptionSetCollection();
            Ribbon = new Ribbon(this);
        }

        public UltraToolbarsManager(IContainer container) : this()
        {
            if (container != null) container.Add(this);
        }

        public RootToolsCollection Tools { get; private set; }
        public OptionSetCollection OptionSets { get; private set; }
        public Ribbon Ribbon { get; private set; }

        /// <summary>Draws or changes elements of the ribbon (the application menu button).</summary>
        public IUIElementDrawFilter DrawFilter { get; set; }

        public bool ShowToolTips
        {
            get { return showToolTips; }
            set { showToolTips = value; RibbonChanged(); }
        }

        /// <summary>The form (or container control) whose top edge shows the ribbon.</summary>
        public Control DockWithinContainer
        {
            get { return dockWithinContainer; }
            set
            {
                dockWithinContainer = value;
                if (initializing == 0) EnsureRibbonShown();
            }
        }

        public event ToolClickEventHandler ToolClick;
        public event BeforeRibbonTabSelectedEventHandler BeforeRibbonTabSelected;
        public event RibbonTabEventHandler AfterRibbonTabSelected;

        /// <summary>Raised after the ribbon was minimized or restored (by code or by a double click on a tab).</summary>
        public event EventHandler AfterRibbonMinimizedStateChanged;

        /// <summary>True while the last minimize or restore came from a double click on a tab.</summary>
        public bool RibbonMinimizedByUser { get; internal set; }

        protected virtual void OnToolClick(ToolClickEventArgs e)
        {
            var handler = ToolClick;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnBeforeRibbonTabSelected(BeforeRibbonTabSelectedEventArgs e)
        {
            var handler = BeforeRibbonTabSelected;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnAfterRibbonTabSelected(RibbonTabEventArgs e)
        {
            var handler = AfterRibbonTabSelected;
            if (handler != null) handler(this, e);
        }

        protected virtual void OnAfterRibbonMinimizedStateChanged(EventArgs e)
        {
            var handler = AfterRibbonMinimizedStateChanged;
            if (handler != null) handler(this, e);
        }

        internal void RaiseToolClick(ToolClickEventArgs e) { OnToolClick(e); }
        internal void RaiseBeforeRibbonTabSelected(BeforeRibbonTabSelectedEventArgs e) { OnBeforeRibbonTabSelected(e); }
        internal void RaiseAfterRibbonTabSelected(RibbonTabEventArgs e) { OnAfterRibbonTabSelected(e); }
        internal void RaiseRibbonMinimizedStateChanged() { OnAfterRibbonMinimizedStateChanged(EventArgs.Empty); }

        public void BeginInit() { initializing++; }

        public void EndInit()
        {
            if (initializing > 0) initializing--;
            if (initializing == 0) EnsureRibbonShown();
        }

        /// <summary>The height the ribbon takes at the top of the form.</summary>
        public int RibbonHeight { get { return ribbonControl != null ? ribbonControl.PreferredHeight : 0; } }

        internal void RegisterDockArea(UltraToolbarsDockArea area)
        {
            if (area.DockedPosition == DockedPosition.Top) topDockArea = area;
            if (initializing == 0) EnsureRibbonShown();
        }

        /// <summary>Puts the ribbon into the top dock area, made here when the form has none.</summary>
        private void EnsureRibbonShown()
        {
            if (dockWithinContainer == null) return;
            if (topDockArea == null)
            {
                topDockArea = new UltraToolbarsDockArea { DockedPosition = DockedPosition.Top };
                topDockArea.ToolbarsManager = this;
                dockWithinContainer.Controls.Add(topDockArea);
            }
            if (ribbonControl == null) ribbonControl = new RibbonControl(this);
            if (ribbonControl.Parent != topDockArea) topDockArea.Controls.Add(ribbonControl);
            ShowCaption();
            ribbonControl.Rebuild();
        }

        internal void ShowCaption()
        {
            var form = dockWithinContainer as Form;
            if (form != null && Ribbon.Caption != null) form.Text = Ribbon.Caption;
        }

        /// <summary>The ribbon's content changed: lay it out again (once, when the UI thread is free).</summary>
        internal void RibbonChanged()
        {
            if (ribbonControl != null && initializing == 0) ribbonControl.RequestRebuild();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && ribbonControl != null) ribbonControl.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>An edge of the form that holds the toolbars docked there (the top one holds the ribbon).</summary>
    public class UltraToolbarsDockArea : Control
    {
        private DockedPosition dockedPosition;
        private UltraToolbarsManager toolbarsManager;

        public UltraToolbarsDockArea()
        {
            DockedPosition = DockedPosition.Top;
        }

        public DockedPosition DockedPosition
        {
            get { return dockedPosition; }
            set
            {
                dockedPosition = value;
                Dock = value == DockedPosition.Top ? DockStyle.Top : value == DockedPosition.Bottom ? DockStyle.Bottom
                    : value == DockedPosition.Left ? DockStyle.Left : value == DockedPosition.Right ? DockStyle.Right : DockStyle.None;
            }
        }

        /// <summary>The extent a side area takes before toolbars are dropped on it.</summary>
        public int InitialResizeAreaExtent { get; set; }

        public UltraToolbarsManager ToolbarsManager
        {
            get { return toolbarsManager; }
            set
            {
                toolbarsManager = value;
                if (value != null) value.RegisterDockArea(this);
            }
        }

        /// <summary>Only the top area holds something (the ribbon); the others take no room.</summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (dockedPosition == DockedPosition.Left || dockedPosition == DockedPosition.Right) width = 0;
            else if (dockedPosition == DockedPosition.Bottom) height = 0;
            else if (dockedPosition == DockedPosition.Top && Controls.Count > 0) height = ((RibbonControl)Controls[0]).PreferredHeight;
            base.SetBoundsCore(x, y, width, height, specified);
        }
    }

    /// <summary>The ribbon shown on Windows Forms.</summary>
    internal sealed class RibbonControl : Panel
    {
        private const int GroupCaptionHeight = 16;
        private readonly UltraToolbarsManager manager;
        private readonly ToolStrip tabRow;
        private readonly FlowLayoutPanel groupArea;
        private bool rebuildPending;
        private ToolStripDropDownButton applicationMenuButton;

        public RibbonControl(UltraToolbarsManager manager)
        {
            this.manager = manager;
            Dock = DockStyle.Fill;
            tabRow = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden, CanOverflow = false };
            groupArea = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = false };
            Controls.Add(groupArea);
            Controls.Add(tabRow);
        }

        public int PreferredHeight
        {
            get
            {
                if (!manager.Ribbon.Visible) return 0;
                int height = tabRow.PreferredSize.Height;
                if (!manager.Ribbon.IsMinimized && manager.Ribbon.SelectedTab != null)
                    height += groupArea.Controls.Cast<Control>().Select(c => c.Height + c.Margin.Vertical).DefaultIfEmpty(0).Max();
                return height;
            }
        }

        public void RequestRebuild()
        {
            if (!IsHandleCreated) { Rebuild(); return; }
            if (rebuildPending) return;
            rebuildPending = true;
            BeginInvoke(new MethodInvoker(Rebuild));
        }

        public void Rebuild()
        {
            rebuildPending = false;
            var ribbon = manager.Ribbon;
            SuspendLayout();
            tabRow.SuspendLayout();
            groupArea.SuspendLayout();
            var oldItems = tabRow.Items.Cast<ToolStripItem>().Where(i => !(i is ToolStripControlHost) && i != applicationMenuButton).ToArray();
            tabRow.Items.Clear();
            foreach (var item in oldItems) item.Dispose();
            foreach (Control c in groupArea.Controls.Cast<Control>().ToArray())
            {
                var strip = c.Controls.OfType<ToolStrip>().FirstOrDefault();
                if (strip != null) strip.Items.Clear();
                c.Dispose();
            }
            groupArea.Controls.Clear();
            tabRow.ShowItemToolTips = manager.ShowToolTips;

            tabRow.Items.Add(GetApplicationMenuButton());
            foreach (var tab in ribbon.Tabs.Where(t => t.Shown))
            {
                var current = tab;
                string caption = tab.ContextualTabGroup != null && !string.IsNullOrEmpty(tab.ContextualTabGroup.Caption)
                    ? tab.ContextualTabGroup.Caption + ": " + tab.Caption : tab.Caption;
                var tabButton = new ToolStripButton(caption) { Checked = tab == ribbon.SelectedTab, DoubleClickEnabled = true };
                tabButton.Click += (s, e) => ribbon.SelectedTab = current;
                tabButton.DoubleClick += (s, e) =>
                {
                    manager.RibbonMinimizedByUser = true;
                    ribbon.IsMinimized = !ribbon.IsMinimized;
                    manager.RibbonMinimizedByUser = false;
                };
                tabRow.Items.Add(tabButton);
            }
            foreach (var tool in ribbon.TabItemToolbar.Tools)
            {
                var item = tool.GetUIItem();
                item.Alignment = ToolStripItemAlignment.Right;
                tabRow.Items.Add(item);
            }

            var selected = ribbon.SelectedTab;
            if (selected != null && !ribbon.IsMinimized)
                foreach (var group in selected.Groups.Where(g => g.Visible)) groupArea.Controls.Add(CreateGroup(group));

            groupArea.ResumeLayout(true);
            tabRow.ResumeLayout(true);
            ResumeLayout(true);
            if (Parent != null) Parent.Height = PreferredHeight;
        }

        private Control CreateGroup(RibbonGroup group)
        {
            var strip = new ToolStrip
            {
                Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, CanOverflow = false,
                ShowItemToolTips = manager.ShowToolTips, AutoSize = true, RenderMode = ToolStripRenderMode.System
            };
            // Each item keeps its place in the row: Mono moves the items that do not fit the strip (narrow while it
            // is built) into its overflow even with CanOverflow off, and lays them out there over the first ones.
            foreach (var tool in group.Tools)
            {
                if (tool.InstanceProps != null && tool.InstanceProps.IsFirstInGroup && strip.Items.Count > 0)
                    strip.Items.Add(new ToolStripSeparator { Overflow = ToolStripItemOverflow.Never });
                var item = tool.GetUIItem();
                item.Overflow = ToolStripItemOverflow.Never;
                strip.Items.Add(item);
            }
            var caption = new Label
            {
                Text = group.Caption, Dock = DockStyle.Bottom, Height = GroupCaptionHeight,
                TextAlign = ContentAlignment.MiddleCenter, AutoEllipsis = true
            };
            var panel = new Panel { Margin = new Padding(0, 0, 4, 0) };
            panel.Controls.Add(strip);
            panel.Controls.Add(caption);
            var size = strip.GetPreferredSize(Size.Empty);
            panel.Size = new Size(Math.Max(size.Width, TextRenderer.MeasureText(group.Caption ?? string.Empty, caption.Font).Width + 8),
                                  size.Height + GroupCaptionHeight);
            return panel;
        }

        /// <summary>
        /// The button left of the tabs: its image comes from the draw filter (the background it gives the
        /// application menu button element), its drop-down lists the application menu's tools. One button serves
        /// every rebuild: Mono paints an open menu against its button's place in the button's tool strip, and the menu
        /// of a button that a rebuild removed while it was open had none (a NullReferenceException ended the program).
        /// </summary>
        private ToolStripItem GetApplicationMenuButton()
        {
            var menu = manager.Ribbon.ApplicationMenu;
            var button = applicationMenuButton;
            bool created = button == null;
            if (created) button = applicationMenuButton = new ToolStripDropDownButton { ShowDropDownArrow = false, DisplayStyle = ToolStripItemDisplayStyle.Image };
            var filter = manager.DrawFilter;
            if (filter != null)
            {
                var drawParams = new UIElementDrawParams(new ApplicationMenuButtonUIElement(null), null, new AppearanceData());
                var phases = filter.GetPhasesToFilter(ref drawParams);
                if (phases != DrawPhase.None)
                    foreach (DrawPhase phase in Enum.GetValues(typeof(DrawPhase)))
                        if (phase != DrawPhase.None && (phases & phase) != 0) filter.DrawElement(phase, ref drawParams);
                button.Image = drawParams.AppearanceData.ImageBackground;
            }
            button.Visible = menu.ToolAreaLeft.Tools.Count + menu.FooterToolbar.Tools.Count > 0;
            if (!created) return button;
            button.DropDownOpening += (s, e) =>
            {
                button.DropDownItems.Clear();
                bool tips = manager.ShowToolTips && menu.ToolAreaLeft.Settings.ShowToolTips != DefaultableBoolean.False;
                button.DropDown.ShowItemToolTips = tips;
                foreach (var tool in menu.ToolAreaLeft.Tools) button.DropDownItems.Add(CreateMenuItem(tool, tips));
                if (menu.FooterToolbar.Tools.Count > 0) button.DropDownItems.Add(new ToolStripSeparator());
                foreach (var tool in menu.FooterToolbar.Tools) button.DropDownItems.Add(CreateMenuItem(tool, tips));
            };
            button.DropDownItems.Add(new ToolStripMenuItem());
            return button;
        }

        private static ToolStripItem CreateMenuItem(ToolBase tool, bool tips)
        {
            var props = tool.SharedProps;
            var item = new ToolStripMenuItem(props.Caption)
            {
                Image = (props.AppearancesSmall.Appearance.Image ?? props.AppearancesLarge.Appearance.Image) as Image,
                Enabled = props.Enabled,
                Available = props.Visible,
                ToolTipText = tips ? props.ToolTipText : null
            };
            var state = tool as StateButtonTool;
            if (state != null) item.Checked = state.Checked;
            item.Click += (s, e) => tool.PerformClick();
            return item;
        }
    }
}
