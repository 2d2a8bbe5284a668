/*
 * Main window for the advanced view. It stacks each presenter's content control in a scrolling
 * fill panel and maps ribbon tabs to presenters. When the user changes ribbon tab it raises
 * PresenterUnselected and PresenterSelected, and it hides or shows contextual tab groups when the
 * active presenter raises its context events. All height changes go through a shared
 * ViewHeightAdjustment. Callers run GenerateTabs to fill the tab map, then Init to caption the
 * tabs, and RegisterEvents to start reacting to ribbon selection. The tray icon's context menu is
 * rebuilt from menu items passed in by the presenter layer.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Presenter;
using Galrotro.Contracts.View;
using Galrotro.Contracts.Model;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.Shared;
using Tab = Galrotro.View.Shared.Tab;

namespace Galrotro.View.AdvancedView
{
    /// <summary>
    /// View Class for the AdvancedView.
    /// </summary>
    internal class View : MainFormBase, IAdvancedView
    {
        #region Constants

        #region Private Constants

        /// <summary>
        /// One logger shared by all instances; it traces presenter activation and deactivation at
        /// verbose level.
        /// </summary>
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Presenter);

        #endregion

        #region Public Constants -

        #endregion

        #region Protected Constants -

        #endregion

        #endregion

        #region Variables

        #region Private Variables
        /// <summary>
        /// Keys of every contextual tab added by AddContextualTab. Both ribbon selection handlers
        /// skip tabs whose key is listed here, so contextual tabs never raise presenter selection
        /// events.
        /// </summary>
        private readonly StringCollection contextualKeys = new StringCollection();

        /// <summary>
        /// Assigned from the toolbar's Container in InitializeComponent. The tray icon and every
        /// generated context menu are created on it, and Dispose disposes it.
        /// </summary>
        private IContainer components;
        private readonly Shared.Toolbar toolbarsManager;
        private Panel mainPanel;
        private UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Left;
        private UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Right;
        private UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Top;
        private UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Bottom;
        /// <summary>
        /// True when the configured usage view is not the advanced view. When false, usage tabs are
        /// removed in GenerateTabs and usage menu items are left out of the tray menu.
        /// </summary>
        private readonly bool hasUsage;
        /// <summary>
        /// Maps each ribbon tab function to the presenter that owns it. GenerateTabs fills it, and
        /// Init and OnPresenterSelected read it.
        /// </summary>
        private readonly IDictionary<IFunction, IPresenter> tabMap;
        private readonly ITitleView titleView;
        private readonly IUserControl brandingView;
        private readonly IUserControl shortcutsView;
        /// <summary>
        /// Created in the constructor once the panel and toolbars exist. Every resize path in this
        /// class calls its AdjustHeight with the active presenter.
        /// </summary>
        private readonly ViewHeightAdjustment heightAdjustment;
        /// <summary>
        /// The tab last reported by AfterTabSelected. It is null when that tab was null or not an
        /// IFunction.
        /// </summary>
        private IFunction helpContextTab;

        #endregion

        #region Public Variables -

        #endregion

        #region Protected Variables -

        #endregion

        #endregion

        #region Events -

        #region Public Events

        /// <summary>
        /// This event is fired before the application is closed.
        /// </summary>
        public event EventHandler<PresenterEventArgs> PresenterUnselected;

        /// <summary>
        /// This event fired when the active Presenter is selected.
        /// </summary>
        public event EventHandler<PresenterEventArgs> PresenterSelected;

        #endregion

        #region Protected Events

        #endregion

        #region Private Events

        #endregion

        #endregion

        #region Properties -

        #region Public Properties

        /// <summary>
        /// Returns whether user can switch to other views.
        /// </summary>
        public bool AllowSwitching
        {
            // Switching is offered through the title view, whose Switch event is wired in
            // InitializeTitleView, so showing or hiding it turns switching on or off.
            get { return titleView.UserControl.Visible; }
            set { titleView.UserControl.Visible = value; }
        }

        /// <summary>
        /// Gets the NotificationArea.
        /// </summary>
        public NotifyIcon NotificationArea { get; private set; }

        /// <summary>
        /// Gets or sets the display dimensions
        /// </summary>
        public IDisplayResolution DisplayDimensions { get; set; }

        /// <summary>
        /// Gets the SynchronizationContext of the thread that Create this view
        /// </summary>
        public SynchronizationContext SyncContext { get; private set; }
        #region Implementation of IView

        /// <summary>
        /// Returns the same toolbar instance passed to the constructor.
        /// </summary>
        public IToolbar Toolbar
        {
            get
            {
                return toolbarsManager;
            }
        }

        /// <summary>
        /// Event for loading DropDownMenuItems
        /// </summary>
        public event EventHandler LoadContextMenu;

        /// <summary>
        /// Property to be use in presenter for dynamically generating the items
        /// </summary>
        public IEnumerable<IMenuItemTool> JumpListItems { get; set; }

        /// <summary>
        /// Gets the active presenter.
        /// </summary>
        public IPresenter ActivePresenter { get; private set; }

        #endregion

        #region Implementation of IDialogView

        /// <summary>
        /// Property so we know if there are any dialog open
        /// </summary>
        public bool IsDialogOpen { get; set; }

        /// <summary>
        /// Overrides helppcontext
        /// </summary>
        public override string HelpContext
        {
            get
            {
                // With no tab selected yet, or a tab that is not an IFunction, the help context is
                // an empty string.
                if (helpContextTab != null)
                {
                    return helpContextTab.HelpContextName;
                }
                return string.Empty;
            }
        }

        #endregion

        #endregion

        #region Protected Properties -

        #endregion

        #region Private Properties

        /// <summary>
        /// Original Selected Ribbon Tab
        /// </summary>
        private RibbonTab SelectedRibbonTab { get; set; }

        #endregion

        #endregion

        #region Constructors -

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="toolbar"></param>
        /// <param name="titleView"></param>
        /// <param name="brandingView"></param>
        /// <param name="shortcutsView"></param>
        /// <param name="messageHandlers"></param>
        /// <param name="displayDimensions"></param>
        public View(Shared.Toolbar toolbar, ITitleView titleView, IUserControl brandingView, IUserControl shortcutsView, IEnumerable<IMessageHandler> messageHandlers, IDisplayResolution displayDimensions)
        {
            ViewType = StartupWindowType.AdvanceView;

            // Runs in the constructor, so the captured context is that of the thread building the
            // form.
            InitializeSynchronizationContext();

            toolbarsManager = toolbar;
            DisplayDimensions = displayDimensions;
            // The window caption comes from the profile's application display name.
            Text = OpcoSettings.Profile.DisplayNames.ApplicationName;
            Icon = Images.MISALIA_app_icon;

            tabMap = new Dictionary<IFunction, IPresenter>();
            SelectedRibbonTab = null;
            this.shortcutsView = shortcutsView;
            this.brandingView = brandingView;
            this.titleView = titleView;
            IsActiveView = false;


            RegisterMessageHandler(messageHandlers);
            // Builds the panel and dock areas that ViewHeightAdjustment and the child views below
            // depend on.
            InitializeComponent();
            
            // For example, with UsageView.View set to Advanced, hasUsage is false and usage tabs
            // and menu items are suppressed.
            hasUsage = OpcoSettings.Profile.UsageView.View != Galrotro.Data.ViewType.Advanced;

            // Must exist before InitializeShortcutsView, whose resize handler calls AdjustHeight
            // on it.
            heightAdjustment = new ViewHeightAdjustment(DisplayDimensions, this, toolbarsManager, this.titleView, this.brandingView, this.shortcutsView);
            heightAdjustment.InitializeSize();
            // These views are added after mainPanel. Under WinForms docking, the edge-docked
            // controls are laid out before the fill panel, which takes what remains.
            InitializeTitleView();
            InitializeBrandingView();
            InitializeShortcutsView();
            // Hooked only after the initial sizing, so the size changes made above do not reach
            // MainPanelResize.
            mainPanel.Resize += MainPanelResize;

            IsDialogOpen = false;
        }

        /// <summary>
        /// Builds the controls of the form
        /// </summary>
        private void InitializeComponent()
        {
            components = toolbarsManager.Container;
            NotificationArea = new NotifyIcon(components);
            mainPanel = new Panel();
            _MainForm_Toolbars_Dock_Area_Left = new UltraToolbarsDockArea();
            _MainForm_Toolbars_Dock_Area_Right = new UltraToolbarsDockArea();
            _MainForm_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
            _MainForm_Toolbars_Dock_Area_Bottom = new UltraToolbarsDockArea();
            mainPanel.SuspendLayout();
            ((ISupportInitialize)toolbarsManager).BeginInit();
            SuspendLayout();
            // 
            // NotificationArea
            // 
            NotificationArea.Visible = false;
            // 
            // mainPanel
            // 
            mainPanel.BorderStyle = BorderStyle.None;
            mainPanel.Cursor = Cursors.Default;
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Name = "mainPanel";
            mainPanel.TabIndex = 0;
            mainPanel.AutoScroll = true;
            // 
            // _MainForm_Toolbars_Dock_Area_Left
            // 
            _MainForm_Toolbars_Dock_Area_Left.AccessibleRole = AccessibleRole.Grouping;
            _MainForm_Toolbars_Dock_Area_Left.BackColor = Color.FromArgb(191, 219, 255);
            _MainForm_Toolbars_Dock_Area_Left.DockedPosition = DockedPosition.Left;
            _MainForm_Toolbars_Dock_Area_Left.ForeColor = SystemColors.ControlText;
            _MainForm_Toolbars_Dock_Area_Left.InitialResizeAreaExtent = 8;
            _MainForm_Toolbars_Dock_Area_Left.Location = new Point(0, 187);
            _MainForm_Toolbars_Dock_Area_Left.Name = "_MainForm_Toolbars_Dock_Area_Left";
            _MainForm_Toolbars_Dock_Area_Left.Size = new Size(8, 289);
            _MainForm_Toolbars_Dock_Area_Left.ToolbarsManager = toolbarsManager;
            // 
            // toolbarsManager
            // 
            toolbarsManager.DockWithinContainer = this;
            // 
            // _MainForm_Toolbars_Dock_Area_Right
            // 
            _MainForm_Toolbars_Dock_Area_Right.AccessibleRole = AccessibleRole.Grouping;
            _MainForm_Toolbars_Dock_Area_Right.BackColor = Color.FromArgb(191, 219, 255);
            _MainForm_Toolbars_Dock_Area_Right.DockedPosition = DockedPosition.Right;
            _MainForm_Toolbars_Dock_Area_Right.ForeColor = SystemColors.ControlText;
            _MainForm_Toolbars_Dock_Area_Right.InitialResizeAreaExtent = 8;
            _MainForm_Toolbars_Dock_Area_Right.Location = new Point(731, 187);
            _MainForm_Toolbars_Dock_Area_Right.Name = "_MainForm_Toolbars_Dock_Area_Right";
            _MainForm_Toolbars_Dock_Area_Right.Size = new Size(8, 289);
            _MainForm_Toolbars_Dock_Area_Right.ToolbarsManager = toolbarsManager;
            // 
            // _MainForm_Toolbars_Dock_Area_Top
            // 
            _MainForm_Toolbars_Dock_Area_Top.AccessibleRole = AccessibleRole.Grouping;
            _MainForm_Toolbars_Dock_Area_Top.BackColor = Color.FromArgb(191, 219, 255);
            _MainForm_Toolbars_Dock_Area_Top.DockedPosition = DockedPosition.Top;
            _MainForm_Toolbars_Dock_Area_Top.ForeColor = SystemColors.ControlText;
            _MainForm_Toolbars_Dock_Area_Top.Location = new Point(0, 0);
            _MainForm_Toolbars_Dock_Area_Top.Name = "_MainForm_Toolbars_Dock_Area_Top";
            _MainForm_Toolbars_Dock_Area_Top.Size = new Size(739, 187);
            _MainForm_Toolbars_Dock_Area_Top.ToolbarsManager = toolbarsManager;
            // 
            // _MainForm_Toolbars_Dock_Area_Bottom
            // 
            _MainForm_Toolbars_Dock_Area_Bottom.AccessibleRole = AccessibleRole.Grouping;
            _MainForm_Toolbars_Dock_Area_Bottom.BackColor = Color.FromArgb(191, 219, 255);
            _MainForm_Toolbars_Dock_Area_Bottom.DockedPosition = DockedPosition.Bottom;
            _MainForm_Toolbars_Dock_Area_Bottom.ForeColor = SystemColors.ControlText;
            _MainForm_Toolbars_Dock_Area_Bottom.InitialResizeAreaExtent = 8;
            _MainForm_Toolbars_Dock_Area_Bottom.Location = new Point(0, 476);
            _MainForm_Toolbars_Dock_Area_Bottom.Name = "_MainForm_Toolbars_Dock_Area_Bottom";
            _MainForm_Toolbars_Dock_Area_Bottom.Size = new Size(739, 8);
            _MainForm_Toolbars_Dock_Area_Bottom.ToolbarsManager = toolbarsManager;
            // 
            // AdvancedView
            // 
            Visible = false;
            Name = "AdvancedView";
            MaximizeBox = false;
            BackColor = Shared.Appearance.BackColor;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.AddRange(new Control[]
                                  {
                                      mainPanel,
                                      _MainForm_Toolbars_Dock_Area_Left,
                                      _MainForm_Toolbars_Dock_Area_Right,
                                      _MainForm_Toolbars_Dock_Area_Top,
                                      _MainForm_Toolbars_Dock_Area_Bottom
                                  });
            mainPanel.ResumeLayout(false);
            mainPanel.PerformLayout();
            ((ISupportInitialize)toolbarsManager).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Adds the shortcuts view
        /// </summary>
        private void InitializeShortcutsView()
        {
            // Shortcuts view is docked to the bottom of the form next to the branding view.
            shortcutsView.UserControl.Dock = DockStyle.Bottom;
            shortcutsView.UserControl.BackColor = Shared.Appearance.GradientEndColor;
            shortcutsView.UserControl.Resize += (sender, e) =>
            {
                // This is the only AdjustHeight call in the class that passes true as its second
                // argument; every other caller passes false.
                heightAdjustment.AdjustHeight(ActivePresenter, true);
            };
            Controls.Add(shortcutsView.UserControl);
        }

        /// <summary>
        /// Adds the branding view
        /// </summary>
        private void InitializeBrandingView()
        {
            brandingView.UserControl.Dock = DockStyle.Bottom;
            Controls.Add(brandingView.UserControl);
        }

        /// <summary>
        /// Starts the title view
        /// </summary>
        private void InitializeTitleView()
        {
            // The title view is docked at the top and starts visible, so AllowSwitching reads true
            // after construction.
            titleView.UserControl.Dock = DockStyle.Top;
            // The title view's Switch requests go to SwitchView.
            titleView.Switch += SwitchView;
            titleView.UserControl.Visible = true;
            Controls.Add(titleView.UserControl);
        }

        /// <summary>
        /// Tries to grab the current synchronization context, if there isn't one, a new one is created
        /// </summary>
        private void InitializeSynchronizationContext()
        {
            // With no current context, a plain SynchronizationContext is used; it posts work to
            // the thread pool rather than to the UI thread.
            SyncContext = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        /// <summary>
        /// Shown event
        /// Hide then Show all the toolbars
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnShown(EventArgs e)
        {
            // The base Shown handling runs first; the toolbars are then re-shown and the height
            // recomputed.
            base.OnShown(e);

            //[SPRINT 4] hack to handle when toolbars are floated... 
            toolbarsManager.Hide();
            toolbarsManager.Show();

            // Forgets the last recorded height before adjusting, the same pair of calls used when
            // the ribbon is minimized.
            heightAdjustment.ResetLastViewHeight();
            heightAdjustment.AdjustHeight(ActivePresenter, false);
        }

        #region GenerateContextMenuStrip

        /// <summary>
        /// Loads NotifyIcon's DropDownMenuItems
        /// </summary>
        private ContextMenuStrip GenerateContextMenuStrip(IEnumerable<IMenuItemTool> context)
        {
            // A new strip owned by components is created on every call and replaces the icon's
            // previous one.
            NotificationArea.ContextMenuStrip = new ContextMenuStrip(components) { AllowMerge = true };

            foreach (var menuItem in context)
            {
                // Each item must really be a ToolStripMenuItem; any other implementation makes
                // this cast throw.
                var toolStripMenuitem = (ToolStripMenuItem)menuItem;
                // When hasUsage is false, an item whose text contains the usage tab name is
                // skipped. Otherwise every item is added.
                if (hasUsage || !toolStripMenuitem.Text.Contains(Strings.StrUsageTabName))
                    NotificationArea.ContextMenuStrip.Items.Add(toolStripMenuitem);
            }
           

            return NotificationArea.ContextMenuStrip;
        }
        #endregion


        #endregion

        #region Events

        #region Public Events

        #endregion

        #region Protected Events -

        #endregion

        #region Private Events -

        #endregion

        #endregion

        #region Methods

        #region Public Methods

        #region Implementation of IDialogView

        /// <summary>
        /// Override closing
        /// </summary>
        /// <param name="e"></param>
        public void Close(FormClosingEventArgs e)
        {
            // Runs the closing logic with the caller's arguments without actually closing the
            // form.
            OnFormClosing(e);
        }

        #endregion

        #region Implementation of IView
        public void GenerateHelpMenuButton(IMenuTool tool)
        {

            // The tab item toolbar is emptied first, so it holds only the tool passed in.
            var rtib = toolbarsManager.Ribbon.TabItemToolbar;

            rtib.Tools.Clear();


            rtib.Tools.Add(tool as ToolBase);
        }

        /// <summary>
        /// Generates the context menu
        /// </summary>
        public ContextMenuStrip GenerateNotificationItem(IEnumerable<IMenuItemTool> context)
        {
            // JumpListItems is only filled when someone listens. Listeners get a copied list and
            // null event args, and the strip is then built from the original sequence.
            if (LoadContextMenu != null)
            {
                JumpListItems = new List<IMenuItemTool>(context);
                LoadContextMenu(this, null);
            }
            
            return GenerateContextMenuStrip(context);
        }



        #endregion

        #region ContextualTabs

        private void InitContextualTabGroup()
        {
            // Clears every contextual tab group from the ribbon before GenerateTabs adds new ones.
            var ribbon = toolbarsManager.Ribbon;
            ribbon.ContextualTabGroups.Clear();
        }

        private void AddContextualTab(Shared.Tab tab)
        {
            var ribbon = toolbarsManager.Ribbon;

            // The group is created with the tab's key and upper caption and starts hidden.
            var tabgroup = new ContextualRibbonTabGroup(tab.Key, tab.UpperCaption, false);

            contextualKeys.Add(tab.Key);
            ribbon.ContextualTabGroups.Add(tabgroup);

            // The group is fetched with the tab key written twice. The select, show and hide
            // handlers look groups up with the same doubled key.
            var ctGroup = ribbon.ContextualTabGroups[tab.Key + tab.Key];
            // Trimming is turned off on both the tab's group settings and the group caption, so
            // long captions are shown in full.
            tab.GroupSettings.CaptionAppearance.TextTrimming = TextTrimming.None;
            ctGroup.Tabs.Add(tab);
            ctGroup.CaptionAppearance.TextTrimming = TextTrimming.None;
        }

        #region triggers handling for registered presenters

        private void SelectContextualGoup(object sender, PresenterEventArgs e)
        {
            // Only hooked for presenters that implement IContextFunctionProvider, in
            // ActivatePresenter, so this cast holds for events it receives.
            var p = (IContextFunctionProvider)e.Presenter;

            if (p.ActiveContextFunction == null)
                return;

            var ribbon = toolbarsManager.Ribbon;
            var ctGroup = ribbon.ContextualTabGroups[p.ActiveContextFunction.Key + p.ActiveContextFunction.Key];
            // A missing or hidden group means there is nothing to select, so the ribbon selection
            // is left alone.
            if (ctGroup == null || !ctGroup.Visible)
                return;
            
            toolbarsManager.Ribbon.SelectedTab = toolbarsManager.Ribbon.Tabs[p.ActiveContextFunction.Key];
        }


        private void ShowContextualGoup(object sender, PresenterEventArgs e)
        {
            var p = (IContextFunctionProvider)e.Presenter;

            if (p.ActiveContextFunction == null)
                return;

            var ribbon = toolbarsManager.Ribbon;
            var ctGroup = ribbon.ContextualTabGroups[p.ActiveContextFunction.Key + p.ActiveContextFunction.Key];
            if (ctGroup == null)
                return;
            
            // The contextual function and its group are both made visible.
            p.ActiveContextFunction.Visible = true;
            ctGroup.Visible = true;

            // Remembers the tab that was selected before the contextual tab, unless the contextual
            // tab is already the one selected. HideContextualGoup returns to that tab later.
            if (p.ActiveContextFunction.Key != toolbarsManager.Ribbon.SelectedTab.Key)
                 SelectedRibbonTab = toolbarsManager.Ribbon.SelectedTab;
        }

        private void HideContextualGoup(object sender, PresenterEventArgs e)
        {
            var p = (IContextFunctionProvider)e.Presenter;

            if (p.ActiveContextFunction == null)
                return;
            
            var ribbon = toolbarsManager.Ribbon;
            var ctGroup = ribbon.ContextualTabGroups[p.ActiveContextFunction.Key + p.ActiveContextFunction.Key];
            if (ctGroup == null)
                return;
            // Returns to the tab remembered by ShowContextualGoup when it differs from the
            // contextual tab.
            if (SelectedRibbonTab != null && p.ActiveContextFunction.Key != SelectedRibbonTab.Key)
            {
                // Ribbon handlers are detached around the programmatic selection, so it raises
                // neither PresenterUnselected nor PresenterSelected.
                UnregisterEvents();

                SetSelectedFunction(SelectedRibbonTab.Key);

                RegisterEvents();
            }
            //Notify the active plugin of the change
            NotifyPlugin();

            // The group is hidden only after the presenter has been notified.
            ctGroup.Visible = false;
            p.ActiveContextFunction.Visible = false;
        }

        #endregion

        #endregion

        #region UI Launchers -

        /// <summary>
        /// Sets the active presenter, and adjusts it's content control.
        /// </summary>
        public void ActivatePresenter(IPresenter presenter)
        {
            // Throws if presenter is null; Select filters that case before calling here.
            logger.Log(TraceLevel.Verbose, string.Format("Activating presenter:{0}", presenter.DisplayName));
            ActivePresenter = presenter;
            ActivePresenter.IsActive = true;
            // The height is recomputed for the new presenter before its resize handler is
            // attached.
            heightAdjustment.AdjustHeight(ActivePresenter, false);
            // Nothing here deactivates a previously active presenter or detaches its handlers;
            // that happens only through DeactivatePresenter.
            ActivePresenter.ContentControl.Resize += ViewResize;

            // Presenters without contextual tabs stop here; the rest get the three contextual
            // group handlers.
            if (!(ActivePresenter is IContextFunctionProvider))
                return;

            var contextFunctionProviderPresenter = (IContextFunctionProvider)ActivePresenter;
            contextFunctionProviderPresenter.SelectContext += SelectContextualGoup;
            contextFunctionProviderPresenter.ShowContext += ShowContextualGoup;
            contextFunctionProviderPresenter.HideContext += HideContextualGoup;
        }

        public void DeactivatePresenter(IPresenter presenter)
        {
            // A null presenter is ignored.
            if (presenter == null)
                return;

            logger.Log(TraceLevel.Verbose, string.Format("Deactivating presenter:{0};IsActive:{1}", presenter.DisplayName, presenter == ActivePresenter));

            // Detaching a handler that was never attached leaves the event unchanged, so this also
            // works for presenters that were never activated.
            presenter.ContentControl.Resize -= ViewResize;

            // ActivePresenter is cleared only when it is this presenter; deactivating any other
            // presenter leaves it as it was.
            if (presenter == ActivePresenter)
                ActivePresenter = null;

            presenter.IsActive = false;


            if (!(presenter is IContextFunctionProvider))
                return;

            var contextFunctionProviderPresenter = (IContextFunctionProvider)presenter;
            contextFunctionProviderPresenter.SelectContext -= SelectContextualGoup;
            contextFunctionProviderPresenter.ShowContext -= ShowContextualGoup;
            contextFunctionProviderPresenter.HideContext -= HideContextualGoup;
        }

        public void Select(IPresenter presenter)
        {
            // A null presenter is ignored; otherwise this is the same as ActivatePresenter.
            if (presenter == null) return;

            ActivatePresenter(presenter);
        }
        #endregion

        #region Presenter handling -

        private void AddPresenter(IPresenter presenter)
        {
            mainPanel.Controls.Add(presenter.ContentControl);
            // Each content control is docked to the top of the scrolling main panel.
            presenter.ContentControl.Dock = DockStyle.Top;

            if (presenter.ContentControl is IMinimumWidthRequired)
                ((IMinimumWidthRequired)presenter.ContentControl).SetMinimumWidth(mainPanel.Width - SystemInformation.VerticalScrollBarWidth);

            // Every added presenter starts inactive, with no resize or context handlers attached.
            DeactivatePresenter(presenter);
        }

        private void OnPresenterUnselected()
        {
            // Raised only when there are listeners and a presenter is active, with that presenter
            // in the event args.
            if(PresenterUnselected != null)
            {
                if(ActivePresenter != null)
                {
                    var presenterEventArgs = new PresenterEventArgs(ActivePresenter);

                    PresenterUnselected(this, presenterEventArgs);
                }
            }
        }

        private void OnPresenterSelected(IFunction tab)
        {
            if (PresenterSelected != null)
            {
                // Tabs not in tabMap, such as those skipped in GenerateTabs, raise nothing.
                if (tabMap.ContainsKey(tab))
                {
                    var presenterEventArgs = new PresenterEventArgs(tabMap[tab]);

                    PresenterSelected(this, presenterEventArgs);
                }
            }
        }
        /// <summary>
        /// Generate Application Menu Tools
        /// </summary>
        /// <param name="menuitems"></param>
        public void GenerateApplicationMenu(IEnumerable<IMenuTool> menuitems)
        {
            var menu = toolbarsManager.Ribbon.ApplicationMenu;

            // The left tool area is emptied, then refilled with tools referenced by key, in the
            // order given.
            menu.ToolAreaLeft.Tools.Clear();

            foreach (var t in menuitems)
            {
                menu.ToolAreaLeft.Tools.AddTool(t.Key);
            }

            // The footer's image-and-text style is set only when the footer already holds tools.
            if (menu.FooterToolbar.Tools.Count > 0)
                menu.FooterToolbar.Settings.ToolDisplayStyle = ToolDisplayStyle.ImageAndText;
        }

        #endregion

        #region Ribbon events

        public void RegisterEvents()
        {
            // Both selection handlers and the minimize handler are attached together.
            // UnregisterEvents detaches the same three, and HideContextualGoup relies on that
            // pairing.
            toolbarsManager.BeforeTabSelected += OnBeforeRibbonTabSelected;
            toolbarsManager.AfterTabSelected += OnAfterRibbonTabSelected;
            toolbarsManager.IsMinimizedChanged += RibbonIsMinimizedChanged;
        }

        public void UnregisterEvents()
        {
            toolbarsManager.BeforeTabSelected -= OnBeforeRibbonTabSelected;
            toolbarsManager.AfterTabSelected -= OnAfterRibbonTabSelected;
            toolbarsManager.IsMinimizedChanged -= RibbonIsMinimizedChanged;
        }
        
        #endregion
        public void SetSelectedFunction(string key)
        {
            // An unknown key or a hidden tab leaves the selection unchanged.
            var tab = toolbarsManager.Ribbon.Tabs[key];

            if (tab == null || !tab.Visible)
                return;

            toolbarsManager.Ribbon.SelectedTab = tab;
        }

        private void OnBeforeRibbonTabSelected(object sender, BeforeRibbonTabSelectedEventArgs e)
        {
            // When the tab is null, or it is the tab remembered by ShowContextualGoup, no unselect
            // handling takes place.
            if (e.Tab == null)
                return;

            if (SelectedRibbonTab != null && e.Tab.Key == SelectedRibbonTab.Key)
                return;

            if (!contextualKeys.Contains(e.Tab.Key))
            {
                //contextual Tab should not raise this event
                ControlRibbonBeforeSelection(e.Tab);
            }
        }

        private void OnAfterRibbonTabSelected(object sender, RibbonTabEventArgs e)
        {
            // Runs before the null check, so a null or non-IFunction tab clears the help context.
            SetHelpContextTab(e.Tab as IFunction);

            if (e.Tab == null)
                return;

            // Mirrors the before-selection checks, so returning to the remembered tab or picking a
            // contextual tab raises no PresenterSelected.
            if (SelectedRibbonTab != null && e.Tab.Key == SelectedRibbonTab.Key)
                return;

            if (!contextualKeys.Contains(e.Tab.Key))
            {
                //contextual Tab should not raise this event
                OnPresenterSelected((Tab)e.Tab);
            }
        }

        private void ControlRibbonBeforeSelection(RibbonTab tab)
        {
            // PresenterUnselected is raised unless the new tab is the very object remembered. For
            // example, with nothing remembered it is always raised.
            if (SelectedRibbonTab != null)
            {
                if (SelectedRibbonTab != tab)
                    OnPresenterUnselected();
            }
            else
                OnPresenterUnselected();

            // Clears the remembered tab, so later selections are judged without it.
            SelectedRibbonTab = null;
        }
        /// <summary>
        /// Initializes the AdvancedView correctly.
        /// </summary>
        public void Init()
        {
            // Uses the tabs filled in by GenerateTabs; before that call the map is empty and
            // nothing changes.
            foreach (var presenterMapping in tabMap)
            {
                var presenter = presenterMapping.Value;
                var ribbontab = (Tab) presenterMapping.Key;

                // Each ribbon tab takes its caption from its presenter's display name.
                ribbontab.Caption = presenter.DisplayName;

            }
        }

        /// <summary>
        /// Generates the Tabs that are displayed
        /// </summary>
        /// <param name="plugins">List of loaded plugins</param>
        public void GenerateTabs(IEnumerable<IPresenter> plugins)
        {
            //Initialise Contextual Tab Groups
            InitContextualTabGroup();
            // Counts only tabs actually added, so order positions stay continuous when usage tabs
            // are dropped.
            int i = 0;

            foreach (var plugin in plugins)
            {
                var p1 = plugin as IFunctionProvider;
                if (p1 != null)
                {
                    // Matching is done on the key in upper case, so a key such as "usageTab1" also
                    // matches. The tab is removed from the ribbon, and the presenter is neither
                    // added nor mapped.
                    if (!hasUsage && p1.Function.Key.ToUpper().Contains("USAGETAB"))
                    {
                        toolbarsManager.Ribbon.Tabs.Remove(p1.Function.Key);
                        continue;

                    }

                    AddPresenter(plugin);
                    toolbarsManager.PreserveTabOrder(i++, (Tab) p1.Function);
                    // Dictionary.Add throws if two plugins return the same function.
                    tabMap.Add(p1.Function, plugin);
                }

                //Add Contextual Tabs
                var p = plugin as IContextFunctionProvider;
                // Contextual tabs are collected from every plugin, including ones that supply no
                // main function.
                if (p != null && p.ContextFunctionList != null)
                    foreach (var contextualTab in p.ContextFunctionList)
                    {
                        var tab = contextualTab as Tab;
                        if (tab != null)
                            AddContextualTab(tab);
                    }
            }

            // No tab is selected when generation ends, so no presenter selection is raised until a
            // tab is picked.
            toolbarsManager.Ribbon.SelectedTab = null;
        }

        /// <summary>
        /// When the ribbon is minimized, adjust title view accordingly.
        /// </summary>
        private void RibbonIsMinimizedChanged(object sender, GenericEventArgs<bool> e)
        {
            // A change in ribbon minimization changes the space left for content, so the last
            // height is dropped before recalculating.
            heightAdjustment.ResetLastViewHeight();
            heightAdjustment.AdjustHeight(ActivePresenter, false);
        }

        /// <summary>
        /// Handles the resize event of the mainPanel.
        /// </summary>
        private void MainPanelResize(object sender, EventArgs e)
        {
            // Panel resizes caused by an adjustment already in progress are ignored, so
            // AdjustHeight is not re-entered from its own layout changes.
            if (!heightAdjustment.IsResizeInProgess)
                heightAdjustment.AdjustHeight(ActivePresenter, false);
        }

        /// <summary>
        /// Handles the resize event of the ViewResize.
        /// </summary>
        private void ViewResize(object sender, EventArgs e)
        {
            // Attached only to the active presenter's content control, from ActivatePresenter.
            heightAdjustment.AdjustHeight(ActivePresenter, false);
        }

        private void SetHelpContextTab(IFunction tab)
        {
            helpContextTab = tab;
        }

        private void NotifyPlugin()
        {
            // Only an active presenter that implements ITabChangeNotification is told about
            // contextual tab changes.
            if (ActivePresenter == null)
                return;

             if (ActivePresenter is ITabChangeNotification)
                ((ITabChangeNotification)ActivePresenter).NotifyContextualTabChange();
        }

        #endregion

        #region Overrides
        protected override void OnClosing(CancelEventArgs e)
        {
            // The active presenter is notified after the base closing handling, whatever the
            // cancel flag says.
            base.OnClosing(e);

            NotifyPlugin();
        }

        /// <summary>
        /// Hides the notification icon and releases the components
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The tray icon is hidden on every call, including finalizer calls where disposing is
            // false.
            NotificationArea.Visible = false;
            if (disposing && components != null)
            {
                // Disposing the container also disposes the tray icon and context menus created on
                // it.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region IAdvancedView

        event EventHandler IAdvancedView.Load
        {
            // These explicit events forward straight to the form's own Load and FormClosing
            // events.
            add { base.Load += value; }
            remove { base.Load -= value; }
        }

        event FormClosingEventHandler IAdvancedView.FormClosing
        {
            add { base.FormClosing += value; }
            remove { base.FormClosing -= value; }
        }
        #endregion

        #region IView
        /// <summary>
        /// Maps the interface's visibility to the form's Visible.
        /// </summary>
        bool IView.Visible
        {
            get
            {
                return Visible;
            }
            set
            {
                Visible = value;
            }
        }

        /// <summary>
        /// Maps the interface's enabled state to the form's Enabled.
        /// </summary>
        bool IView.Enabled
        {
            get
            {
                return Enabled;
            }
            set
            {
                Enabled = value;
            }
        }
        #endregion

        #region IDialogView
        void IDialogView.ShowInSystrayOnly()
        {
            // Forwards to the base form's tray-only mode.
            base.ShowInSystrayOnly();
        }

        void IDialogView.BringToFront()
        {
            BringToFront();
        }

        void IDialogView.Show()
        {
            base.Show();
        }

        void IDialogView.Hide()
        {
            base.Hide();
        }

        Form IDialogView.MainForm
        {
            // Forwarded from the base form.
            get { return MainForm; }
        }

        Point IDialogView.WindowsLocation
        {
            get
            {
                return WindowsLocation;
            }
            set
            {
                WindowsLocation = value;
            }
        }
        /// <summary>
        /// The form name, set to "AdvancedView" in InitializeComponent.
        /// </summary>
        string IDialogView.Name
        {
            get { return base.Name; }
        }

        QualaliaStatus IDialogView.MisaliaStatus
        {
            get
            {
                return MisaliaStatus;
            }
            set
            {
                MisaliaStatus = value;
            }
        }

        bool IDialogView.IsActiveView
        {
            get
            {
                return IsActiveView;
            }
            set
            {
                IsActiveView = value;
            }
        }

        StartupWindowType IDialogView.ViewType
        {
            // Set to AdvanceView in the constructor.
            get { return ViewType; }
        }
        #endregion

        #region ISwitchView
        event EventHandler<GenericEventArgs<StartupWindowType>> ISwitchView.Switch
        {
            // Subscriptions go to the base form's Switch event.
            add { base.Switch += value; }
            remove { base.Switch -= value; }
        }
        #endregion

        #endregion
    }


}
