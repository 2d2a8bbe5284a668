namespace Galrotro.View.AdvancedView
{
#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Infragistics.Win.UltraWinToolbars;

using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Presenter;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;
using Galrotro.Resources;
using Galrotro.View.Shared;

using Appearance = Galrotro.View.Shared.Appearance;

#endregion

/// <summary>
/// Main user interface view
/// </summary>
/// <remarks>Hardware.Control.GC.DS: DS-Control.GC-004</remarks>
/// <remarks>Hardware.Control.GC.DS: Application.GC-013</remarks>
/// <remarks>Hardware.Other.NW.DS: Application.NW-026</remarks>
/// <remarks>Hardware.Other.NW.DS: Application.NW-008</remarks>
/// <remarks>Hardware.Other.NW.DS: Application.NW-001</remarks>
/// <remarks>Hardware.Other.NW.DS: Application.NW-053</remarks>
/// <remarks>Software.Installation.DS: DS-MDA.UA-006</remarks>
/// <remarks>Hardware.Other.NW.DS: Application.NW-012</remarks>
/// <remarks>Hardware.Other.NW.DS: Application.NW-013</remarks>
/// <trace>
/// DS_Single.VER.MIS: REQ-CON-010
/// DS_Single.VER.MIS: REQ-CON-027
/// DS_Single.VER.MIS: REQ-CON-026
/// DS_Single.VER.MIS: REQ-CON-017
/// DS_Single.VER.MIS: REQ-CON-061
/// DS_Single.VER.MIS: REQ-CON-063
/// DS_Single.VER.MIS: REQ-CON-066
/// DS_Single.VER.MIS: REQ-CON-064
/// DS_Single.VER.MIS: REQ-CON-016
/// DS_Single.VER.MIS: REQ-CON-015
/// DS_Single.VER.MIS: REQ-CON-009
/// </trace>
internal class AdvancedWindow : Galrotro.View.Shared.MainFormBase, IAdvancedView
{
#region Static Fields

/// <summary>
/// Logger to be used.
/// </summary>
private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.View);
#endregion

#region Fields

/// <summary>
/// Map between function tabs and presenters.
/// </summary>
private readonly IDictionary<IFunction, IPresenter> tabMap;

/// <summary>
/// Title view
/// </summary>
private readonly ITitleView titleView;

/// <summary>
/// Branding part.
/// </summary>
private readonly IUserControl brandingView;

/// <summary>
/// Shortcuts part.
/// </summary>
private readonly IUserControl shortcutsView;

/// <summary>
/// The font settings.
/// </summary>
private readonly ViewHeightAdjustment heightAdjustment;

/// <summary>
/// The ribbon toolbar manager.
/// </summary>
private readonly Toolbar toolbarsManager;

/// <summary>
/// Actual tab being selected
/// </summary>
private IFunction helpContextTab;

/// <summary>
/// Actual tab being selected event
/// </summary>
private Action<IPresenter> presenterUnselected;

/// <summary>
/// Actual tab being selected event
/// </summary>
private Action<IPresenter> presenterSelected;

/// <summary>
/// Jumpbar items changed trigger event
/// </summary>
private Action loadContextMenu;
#endregion

/// <summary>
/// Container of variables, controls, objects and user defined user controls.
/// </summary>
private System.ComponentModel.IContainer components;
#region Constructors and Destructors

/// <summary>
/// Initializes a new instance of the <see cref="AdvancedWindow" /> class. 
/// </summary>
/// <param name="toolbar">
/// The toolbar.
/// </param>
/// <param name="titleView">
/// The title view.
/// </param>
/// <param name="brandingView">
/// The branding view.
/// </param>
/// <param name="shortcutsView">
/// The shortcuts view.
/// </param>
/// <param name="messageHandlers">
/// Global error messages handler.
/// </param>
/// <param name="displayDimensions">
/// The display Dimensions.
/// </param>
public AdvancedWindow(
	Toolbar toolbar, 
	ITitleView titleView,
	IUserControl brandingView,
	IUserControl shortcutsView,
	IEnumerable<IMessageHandler> messageHandlers,
	IDisplayResolution displayDimensions)
{
	ViewType = L0StartupWindowType.AdvancedView;

	this.InitializeSynchronizationContext();

	// This must be assigned before InitializeComponent, which takes its component container from
	// the toolbar manager.
	this.toolbarsManager = toolbar;
	this.Icon = Images.MISALIA_app_icon;

	// Set the collection of item containers to be populated with taskbar items 
	this.tabMap = new Dictionary<IFunction, IPresenter>(8);
	this.SelectedRibbonTab = null;

	// Set functional areas
	this.shortcutsView = shortcutsView;
	this.brandingView = brandingView;
	this.titleView = titleView;
	this.IsActiveView = false;
	this.RegisterMessageHandler(messageHandlers);

	this.InitializeComponent();
	// The form is kept hidden when it loads. Showing it is left to explicit Show or
	// ShowInSystrayOnly calls.
	this.Load += (sender, e) =>
		{
			this.Visible = false;
		};

	// Height adjustment is created after InitializeComponent, because it needs the toolbar and the
	// form. It must also exist before the shortcuts view is set up, because that view's Resize
	// handler calls it.
	this.heightAdjustment = new ViewHeightAdjustment(displayDimensions,this,this.toolbarsManager,
	                                                 this.titleView.UserControl, this.brandingView.UserControl,
	                                                 this.shortcutsView.UserControl);
	this.InitializeTitleView(displayDimensions);
	this.InitializeBrandingView();
	this.InitializeShortcutsView();

	// This is hooked only after all areas are added, so their docking during construction does not
	// trigger height adjustment.
	this.mainPanel.Resize += this.MainPanelResize;
	ApplicationHelpTool applicationHelpTool = new ApplicationHelpTool(this.toolbarsManager);
	this.toolbarsManager.Ribbon.TabItemToolbar.Tools.Add(applicationHelpTool);
}
#endregion

#region Public Properties

/// <summary>
///  Gets/sets notification icon
/// </summary>
public NotifyIcon NotificationIcon { get; private set; }

/// <summary>
///  Gets/Sets the sync context.
/// </summary>
public SynchronizationContext SyncContext { get; private set; }

/// <summary>
/// Gets <see cref="toolbarsManager"/>
/// </summary>
public IToolbar Toolbar
{
	get { return this.toolbarsManager; }
}

/// <summary>
/// This avoids circular dependencies when going through view types.
/// </summary>
public IPresenter ActivePresenter { get; private set; }

/// <summary>
/// Permits to retrieve a dynamically updated HELP context.
/// </summary>
/// <returns> Updated HELP context. </returns>
/// <trace>DS_Single.VER.MIS:REQ-CON-070</trace>
public override string HelpContext
{
	get
	{
		return this.helpContextTab != null ? this.helpContextTab.HelpContextName : string.Empty;
	}
}
#endregion

#region Properties

/// <summary>
///  Gets/sets selected ribbon tab
/// </summary>
private RibbonTab SelectedRibbonTab { get; set; }
#endregion

#region Methods

/// <summary>
/// Setup shortcuts view.
/// </summary>
private void InitializeShortcutsView()
{
	this.shortcutsView.UserControl.Dock = DockStyle.Bottom;
	this.shortcutsView.UserControl.BackColor = Appearance.GradientEndColor;
	this.shortcutsView.UserControl.Resize += (sender, e) =>
	{
		// Unlike the other height adjustments, this one passes true.
		this.heightAdjustment.AdjustHeight(this.ActivePresenter, true);
	};
	this.Controls.Add(this.shortcutsView.UserControl);
}

/// <summary>
/// Setup branding view
/// </summary>
private void InitializeBrandingView()
{
	this.brandingView.UserControl.Dock = DockStyle.Bottom;
	this.Controls.Add(this.brandingView.UserControl);
}

/// <summary>
/// Setup title view
/// </summary>
private void InitializeTitleView(IDisplayResolution displayDimensions)
{
	this.titleView.UserControl.Dock = DockStyle.Top;
	this.titleView.UserControl.Visible = true;
	// The title height is scaled and truncated. For example, 60 px with a scale factor of 1.25
	// gives 75 px.
	this.titleView.UserControl.Height = (int)(displayDimensions.GuiScaleFactor.Height * this.titleView.UserControl.Height);
	this.Controls.Add(this.titleView.UserControl);
}

private void InitializeSynchronizationContext()
{
	// A plain SynchronizationContext is the fallback when none is installed on the constructing
	// thread.
	this.SyncContext = SynchronizationContext.Current ?? new SynchronizationContext();
}

/// <summary>
/// Event triggered when form is shown to user
/// </summary>
/// <param name="e">
/// data that is passed to all methods
/// </param>
/// <trace>DS_Single.VER.MIS:PKG-CON-011</trace>
protected override void OnShown(EventArgs e)
{
	base.OnShown(e);
	this.toolbarsManager.Hide();
	this.toolbarsManager.Show();
	// The remembered height is cleared so the adjustment after showing starts fresh rather than
	// from the value recorded before the form was on screen.
	this.heightAdjustment.ResetLastViewHeight();
	this.heightAdjustment.AdjustHeight(this.ActivePresenter, false);
	this.BringToFront();
}

/// <summary>
/// Generate a context menu
/// </summary>
/// <param name="context">
/// a list of menu items to be displayed
/// </param>
/// <returns>
/// a list of menu items
/// </returns>
private ContextMenuStrip GenerateContextMenuStrip(IEnumerable<IMenuItemTool> context)
{
	// Each call attaches a new strip to the tray icon. The strip is owned by components, so it is
	// disposed together with that container.
	this.NotificationIcon.ContextMenuStrip = new ContextMenuStrip(components) { AllowMerge = true };

	foreach (var item in context)
	{
		// Every item must actually be a ToolStripMenuItem, or this cast throws
		// InvalidCastException.
		var menuItem = (ToolStripMenuItem)item;
		this.NotificationIcon.ContextMenuStrip.Items.Add(menuItem);
	}

	return this.NotificationIcon.ContextMenuStrip;
}
#endregion

/// <summary>
/// The dispose.
/// </summary>
/// <param name="disposing">
/// The disposing.
/// </param>
protected override void Dispose(bool disposing)
{
	// The tray icon is hidden first, on both the disposing and the finalizer path.
	this.NotificationIcon.Visible = false;

	// components is the toolbar manager's container, so disposing it also disposes everything
	// registered there, including the tray icon and the context strips.
	if (disposing && (this.components != null))
	{
		this.components.Dispose();
	}

	base.Dispose(disposing);
}

private System.Windows.Forms.Panel mainPanel;

/// <summary>
/// The private member variable _ MainForm_ Toolbars_ Dock_ Area_ Left for last added super tooltip
/// </summary>
private UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Left;

/// <summary>
/// The private member variable _ MainForm_ Toolbars_ Dock_ Area_ Right for last added super tooltip
/// </summary>
private UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Right;

/// <summary>
/// The private member variable _ MainForm_ Toolbars_ Dock_ Area_ Top for last added super tooltip
/// </summary>
private UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Top;

/// <summary>
/// The private member variable _ MainForm_ Toolbars_ Dock_ Area_ Bottom for last added super tooltip
/// </summary>
private UltraToolbarsDockArea _MainForm_Toolbars_Dock_Area_Bottom;
/// <summary>
/// Holds the key of every contextual tab added. Tab selection handling ignores these keys.
/// </summary>
readonly StringCollection contextualKeys = new StringCollection();

#region Public Events

/// <summary>
/// update main view when selecting tabs
/// </summary>
public event Action<IPresenter> PresenterUnselected
{
	add
	{
		Action<IPresenter> eventHandler = this.presenterUnselected;
		Action<IPresenter> comparand;

		// This is a lock-free add. Combining delegates yields a new instance, so the loop retries
		// until no other add or remove replaced the field between the read and the
		// CompareExchange.
		do
		{
			comparand = eventHandler;
			Action<IPresenter> newEvent = comparand + value;
			eventHandler = Interlocked.CompareExchange(ref this.presenterUnselected, newEvent, comparand);
		}
		while (eventHandler != comparand);
	}

	remove
	{
		Action<IPresenter> eventHandler = this.presenterUnselected;
		Action<IPresenter> comparand;

		do
		{
			comparand = eventHandler;
			Action<IPresenter> newEvent = comparand - value;
			eventHandler = Interlocked.CompareExchange(ref this.presenterUnselected, newEvent, comparand);
		}
		while (eventHandler != comparand);
	}
}

/// <summary>
/// update main view when selecting tabs
/// </summary>
public event Action<IPresenter> PresenterSelected
{
	add
	{
		Action<IPresenter> eventHandler = this.presenterSelected;
		Action<IPresenter> comparand;

		do
		{
			comparand = eventHandler;
			Action<IPresenter> newEvent = comparand + value;
			eventHandler = Interlocked.CompareExchange(ref this.presenterSelected, newEvent, comparand);
		}
		while (eventHandler != comparand);
	}

	remove
	{
		Action<IPresenter> eventHandler = this.presenterSelected;
		Action<IPresenter> comparand;

		do
		{
			comparand = eventHandler;
			Action<IPresenter> newEvent = comparand - value;
			eventHandler = Interlocked.CompareExchange(ref this.presenterSelected, newEvent, comparand);
		}
		while (eventHandler != comparand);
	}
}
#endregion
#region IAdvancedWindow Members

/// <summary>
/// Event triggered before context menu is generated.
/// All items in Jumplist (aka NotificationIcon) must be updated before this event is triggered.
/// Jumplist item count must not be updated after this event is triggered.
/// </summary>
public event Action LoadContextMenu
{
	add
	{
		Action eventHandler = this.loadContextMenu;
		Action comparand;

		do
		{
			comparand = eventHandler;
			Action newEvent = comparand + value;
			eventHandler = Interlocked.CompareExchange(ref this.loadContextMenu, newEvent, comparand);
		}
		while (eventHandler != comparand);
	}

	remove
	{
		Action eventHandler = this.loadContextMenu;
		Action comparand;

		do
		{
			comparand = eventHandler;
			Action newEvent = comparand - value;
			eventHandler = Interlocked.CompareExchange(ref this.loadContextMenu, newEvent, comparand);
		}
		while (eventHandler != comparand);
	}
}

/// <summary>
/// Update the view header text.
/// </summary>
public string Header
{
	set
	{
		this.toolbarsManager.Ribbon.Caption = value;
	}
}

/// <summary>
/// List of items available for jumplist
/// </summary>
public IEnumerable<IMenuItemTool> JumpListItems { get; set; }

/// <summary>
/// Raises the form closing handling with the given arguments.
/// </summary>
public void Close(FormClosingEventArgs e)
{
	// This raises the FormClosing handling only. It does not close the form.
	this.OnFormClosing(e);
}

/// <summary>
/// Generate a notification item
/// </summary>
/// <param name="context">
/// a list of items to be generated
/// </param>
/// <returns>
/// a context menu with all the items
/// </returns>
public ContextMenuStrip GenerateNotificationItem(IEnumerable<IMenuItemTool> context)
{
	// JumpListItems is replaced, and LoadContextMenu raised, only when there are subscribers. The
	// context sequence is enumerated twice, here and when the strip is built, so a lazy sequence
	// must yield the same items both times.
	if (this.loadContextMenu != null)
	{
		this.JumpListItems = new List<IMenuItemTool>(context);
		this.loadContextMenu();
	}

	return this.GenerateContextMenuStrip(context);
}

/// <summary>
/// initialize context tab group
/// </summary>
private void InitContextualTabGroup()
{
	Ribbon ribbon = this.toolbarsManager.Ribbon;
	ribbon.ContextualTabGroups.Clear();
}

/// <summary>
/// Add context'Tab to selected tab group
/// </summary>
/// <param name="tab">
/// A function
/// </param>
private void AddContextualTab(Tab tab)
{
	Ribbon ribbon = this.toolbarsManager.Ribbon;
	ContextualRibbonTabGroup contextualGroup = new ContextualRibbonTabGroup(tab.Key, tab.UpperCaption, false);
	contextualKeys.Add(tab.Key);
	ribbon.ContextualTabGroups.Add(contextualGroup);
	// Contextual groups are always looked up under the tab key written twice.
	// SelectContextualGoup, ShowContextualGoup and HideContextualGoup use the same doubled key, so
	// a change to the key scheme must be made in all four places.
	ContextualTabGroup selectedContextualGroup = ribbon.ContextualTabGroups[tab.Key + tab.Key];

	tab.GroupSettings.CaptionAppearance.TextTrimming = Infragistics.Win.TextTrimming.None;
	selectedContextualGroup.Tabs.Add(tab);
	selectedContextualGroup.CaptionAppearance.TextTrimming = Infragistics.Win.TextTrimming.None;
}

/// <summary>
/// Select contextual group
/// </summary>
/// <param name="presenter">
/// presenter as function__tab
/// </param>
/// <trace>DS_Single.VER.MIS:PKG-CON-011</trace>
private void SelectContextualGoup(IPresenter presenter)
{
	IContextFunctionProvider contextFunctionProvider = (IContextFunctionProvider)presenter;

	if (contextFunctionProvider.ActiveContextFunction == null)
	{
		return;
	}

	Ribbon ribbon = this.toolbarsManager.Ribbon;
	ContextualTabGroup group = ribbon.ContextualTabGroups[contextFunctionProvider.ActiveContextFunction.Key + contextFunctionProvider.ActiveContextFunction.Key];

	// A group that is missing or hidden is not selected.
	if (group == null || group.Visible == false)
	{
		return;
	}

	this.toolbarsManager.Ribbon.SelectedTab = this.toolbarsManager.Ribbon.Tabs[contextFunctionProvider.ActiveContextFunction.Key];
}

/// <summary>
/// Show selected contextual Tab
/// </summary>
/// <param name="presenter">
/// presenter as function__tab
/// </param>
/// <trace>DS_Single.VER.MIS:PKG-CON-011</trace>
private void ShowContextualGoup(IPresenter presenter)
{
	IContextFunctionProvider contextFunctionProvider = (IContextFunctionProvider)presenter;

	if (contextFunctionProvider.ActiveContextFunction == null)
	{
		return;
	}

	Ribbon ribbon = this.toolbarsManager.Ribbon;
	ContextualTabGroup group = ribbon.ContextualTabGroups[contextFunctionProvider.ActiveContextFunction.Key + contextFunctionProvider.ActiveContextFunction.Key];

	if (group == null)
	{
		return;
	}

	// Both the contextual tab and its group must be made visible for the tab to show.
	contextFunctionProvider.ActiveContextFunction.Visible = true;
	group.Visible = true;

	// This remembers the tab that was selected before the contextual tab appeared, so
	// HideContextualGoup can return to it. It is left unchanged when the contextual tab is already
	// the selected one.
	if (contextFunctionProvider.ActiveContextFunction.Key != this.toolbarsManager.Ribbon.SelectedTab.Key)
	{
		this.SelectedRibbonTab = this.toolbarsManager.Ribbon.SelectedTab;
	}
}

/// <summary>
/// Hide selected contextual Tab
/// </summary>
/// <param name="presenter">
/// presenter as function__tab
/// </param>
/// <trace>DS_Single.VER.MIS:PKG-CON-011</trace>
private void HideContextualGoup(IPresenter presenter)
{
	IContextFunctionProvider contextFunctionProvider = (IContextFunctionProvider)presenter;
	if (contextFunctionProvider.ActiveContextFunction == null)
	{
		return;
	}

	Ribbon ribbon = this.toolbarsManager.Ribbon;
	ContextualTabGroup group = ribbon.ContextualTabGroups[contextFunctionProvider.ActiveContextFunction.Key + contextFunctionProvider.ActiveContextFunction.Key];

	if (group == null)
	{
		return;
	}

	// Switching back to the remembered tab is done with the ribbon events unhooked. Otherwise the
	// before and after selection handlers would raise PresenterUnselected and PresenterSelected
	// for a tab change the active presenter did not ask for.
	if (SelectedRibbonTab != null && contextFunctionProvider.ActiveContextFunction.Key != SelectedRibbonTab.Key)
	{
		this.UnregisterEvents();
		this.SetSelectedFunction(this.SelectedRibbonTab.Key);
		this.RegisterEvents();
	}
	// The active presenter is told about the change before the group and its tab are hidden.
	this.NotifyPlugin();
	group.Visible = false;
	contextFunctionProvider.ActiveContextFunction.Visible = false;
}

/// <summary>
/// Select active presenter and register all events. 
/// </summary>
/// <param name="presenter">
/// New active presenter
/// </param>
/// <trace>DS_Single.VER.MIS:PKG-CON-011</trace>
public void ActivatePresenter(IPresenter presenter)
{
	// presenter must not be null here, unlike in DeactivatePresenter.
	logger.Log(TraceLevel.Info, "ActivatePresenter:{0}", presenter.DisplayName);

	this.ActivePresenter = presenter;

	this.ActivePresenter.IsActive = true;

	this.heightAdjustment.AdjustHeight(this.ActivePresenter, false);

	// Each call adds handlers. Pair it with exactly one DeactivatePresenter for the same
	// presenter, or ViewResize and the context handlers run more than once.
	this.ActivePresenter.ContentControl.Resize += this.ViewResize;

	if (this.ActivePresenter is IContextFunctionProvider)
	{
		IContextFunctionProvider functionProvider = (IContextFunctionProvider)this.ActivePresenter;
		functionProvider.SelectContext += SelectContextualGoup;
		functionProvider.ShowContext += ShowContextualGoup;
		functionProvider.HideContext += HideContextualGoup;
	}
}

/// <summary>
/// The deactivate presenter.
/// </summary>
/// <param name="presenter">
/// The presenter.
/// </param>
/// <trace>DS_Single.VER.MIS:PKG-CON-011</trace>
public void DeactivatePresenter(IPresenter presenter)
{
	if (presenter == null)
	{
		return;
	}

	logger.Log(TraceLevel.Info, "DeactivatePresenter:{0};IsActive:{1}", presenter.DisplayName, (presenter == ActivePresenter).ToString());

	presenter.ContentControl.Resize -= this.ViewResize;

	// Deactivating a presenter other than the active one leaves ActivePresenter unchanged.
	if (presenter == this.ActivePresenter)
	{
		this.ActivePresenter = null;
	}

	presenter.IsActive = false;

	IContextFunctionProvider functionProvider = presenter as IContextFunctionProvider;

	if (functionProvider == null)
	{
		return;
	}

	functionProvider.SelectContext -= SelectContextualGoup;
	functionProvider.ShowContext -= ShowContextualGoup;
	functionProvider.HideContext -= HideContextualGoup;
}

/// <summary>
/// Add a new pannel to be displayed.
/// </summary>
/// <param name="presenter">
/// filled panel
/// </param>
private void AddPresenter(IPresenter presenter)
{
	this.mainPanel.Controls.Add(presenter.ContentControl);
	// The minimum width leaves room for the vertical scroll bar of the auto-scrolling panel. For
	// example, a 723 px panel with a 17 px scroll bar gives 706 px.
	presenter.ContentControl.Dock = DockStyle.Top;

	if (presenter.ContentControl is IMinimumWidthRequired)
	{
		((IMinimumWidthRequired)presenter.ContentControl).SetMinimumWidth(this.mainPanel.Width - SystemInformation.VerticalScrollBarWidth);
	}
}

/// <summary>
/// Invokes PresenterUnselected event
/// </summary>
private void OnPresenterUnselected()
{
	// copy to a temporary variable to be thread-safe.
	Action<IPresenter> handler = this.presenterUnselected;

	if (handler == null)
	{
		return;
	}

	// No unselect is raised while no presenter is active.
	if (this.ActivePresenter == null)
	{
		return;
	}

	handler(this.ActivePresenter);
}

/// <summary>
/// Invokes PresenterSelected event
/// </summary>
/// <param name="tab">
/// The function of the handled tab object.
/// </param>
private void OnPresenterSelected(IFunction tab)
{
	// copy to a temporary variable to be thread-safe.
	Action<IPresenter> handler = this.presenterSelected;

	if (handler == null)
	{
		return;
	}

	IPresenter presenter;
	// Tabs without a mapped presenter raise nothing.
	if (!this.tabMap.TryGetValue(tab, out presenter))
	{
		return;
	}

	// A presenter's control is added back to the panel if it is not already there.
	if (!this.mainPanel.Controls.Contains(presenter.ContentControl))
	{
		this.AddPresenter(presenter);
	}

	handler(presenter);
}

/// <summary>
/// Accessor method for ApplicationMenu.
/// </summary>
/// <param name="menuitems">
/// The list of menu items.
/// </param>
public void GenerateApplicationMenu(IEnumerable<IMenuTool> menuitems)
{
	var appMenu = this.toolbarsManager.Ribbon.ApplicationMenu; 
	// Cleanup button panel
	appMenu.ToolAreaLeft.Tools.Clear();

	// Populate button panel
	foreach (var menuitem in menuitems)
	{
		// Only keys are added, so each menu tool must already be registered with the toolbar
		// manager under that key.
		appMenu.ToolAreaLeft.Tools.AddTool(menuitem.Key);
	}
}

/// <summary>
/// Register ribbon related events.
/// </summary>
public void RegisterEvents()
{
	// Register base events
	this.toolbarsManager.BeforeTabSelected += OnBeforeRibbonTabSelected;
	this.toolbarsManager.AfterTabSelected += OnAfterRibbonTabSelected;
	this.toolbarsManager.IsMinimizedChanged += RibbonIsMinimizedChanged;
}

/// <summary>
/// Unregister ribbon related events.
/// </summary>
public void UnregisterEvents()
{
	// Unegister base events to avoid triggering
	this.toolbarsManager.BeforeTabSelected -= this.OnBeforeRibbonTabSelected;
	this.toolbarsManager.AfterTabSelected -= this.OnAfterRibbonTabSelected;
	this.toolbarsManager.IsMinimizedChanged -= this.RibbonIsMinimizedChanged;
}

/// <summary>
/// Sets the selected function.
/// </summary>
/// <param name="key">
/// The tab key.
/// </param>
public void SetSelectedFunction(string key)
{
	RibbonTab tab = this.toolbarsManager.Ribbon.Tabs[key];
	// Hidden tabs are not selected.
	if (tab == null || !tab.Visible)
	{
		return;
	}
	this.toolbarsManager.Ribbon.SelectedTab = tab;
}
#endregion

#region Methods

/// <summary>
/// Event before Ribbon tab selection.
/// </summary>
/// <param name="sender">
/// The sender. Object sending the event.
/// </param>
/// <param name="e">
/// The event arguments. 
/// </param>
private void OnBeforeRibbonTabSelected(object sender, BeforeRibbonTabSelectedEventArgs e)
{	
	if (e.Tab == null)
	{
		return;
	}

	// While a remembered tab exists, reselecting it raises neither unselect nor select, so the
	// active presenter stays active across a visit to a contextual tab. OnAfterRibbonTabSelected
	// makes the same check, and the two must stay paired.
	if (SelectedRibbonTab != null && e.Tab.Key == SelectedRibbonTab.Key)
	{
		return;
	}

	// Contextual tabs never unselect the active presenter, and they leave SelectedRibbonTab set.
	if (!contextualKeys.Contains(e.Tab.Key))
	{
		this.ControlRibbonBeforeSelection(e.Tab);
	}
}

/// <summary>
/// method to invoke when ribbon tab has been selected <paramref name="e"/>.
/// </summary>
/// <param name="sender">
/// The sender.
/// </param>
/// <param name="e">
/// The event args.
/// </param>
private void OnAfterRibbonTabSelected(object sender, RibbonTabEventArgs e)
{
	// This runs before the null check, so selecting no tab clears the help context and HelpContext
	// then returns an empty string. Contextual tabs also set it.
	this.SetHelpContextTab(e.Tab as IFunction);
	
	if (e.Tab == null)
	{
		return;
	}

	if (SelectedRibbonTab != null && e.Tab.Key == SelectedRibbonTab.Key)
	{
		return;
	}

	// Contextual tabs have no entry in tabMap and are not treated as a presenter selection.
	if (!contextualKeys.Contains(e.Tab.Key))
	{
		this.OnPresenterSelected((Tab)e.Tab);
	}
}

/// <summary>
/// Control Ribbon tab before selection
/// </summary>
/// <param name="tab">
/// Selected tab
/// </param>
private void ControlRibbonBeforeSelection(RibbonTab tab)
{
	if (SelectedRibbonTab != null)
	{
		// This is a reference comparison. Equal keys were already filtered out by the caller.
		if (SelectedRibbonTab != tab)
		{
			this.OnPresenterUnselected();
		}
	}
	else
	{
		this.OnPresenterUnselected();
	}
	// The remembered tab is cleared on every non-contextual switch. That is why the key check in
	// OnAfterRibbonTabSelected only matches when this method returned early.
	SelectedRibbonTab = null;
}

/// <summary>
/// Called after construction to do add specific initialization.
/// </summary>
public void Init()
{
}

/// <summary>
/// Generate tabs
/// </summary>
/// <param name="plugins">
/// IPresenter objects
/// </param>
/// <trace>DS_Single.VER.MIS:PKG-CON-011</trace>
public void GenerateTabs(IEnumerable<IPresenter> plugins)
{
	// This clears only the ribbon's groups. contextualKeys keeps the keys from earlier calls.
	this.InitContextualTabGroup();
	int index = 0;

	foreach (var plugin in plugins)
	{
		var functionProvider = plugin as IFunctionProvider;
		if (functionProvider != null)
		{
			this.AddPresenter(plugin);
			// Every presenter's control is placed in the main panel up front and then deactivated,
			// so all start inactive with no resize or context handlers attached.
			this.DeactivatePresenter(plugin);
			// The tab order index counts only function providers. Function must be a Tab, or the
			// cast throws.
			this.toolbarsManager.PreserveTabOrder(index++, (Tab)functionProvider.Function);
			// tabMap is not cleared between calls, so a second call with the same functions throws
			// on the duplicate key.
			this.tabMap.Add(functionProvider.Function, plugin);
		}

		var contextFunctionProvider = plugin as IContextFunctionProvider;

		if (contextFunctionProvider == null || contextFunctionProvider.ContextFunctionList == null)
		{
			continue;
		}

		foreach (IFunction function in contextFunctionProvider.ContextFunctionList)
		{
			Tab tab = function as Tab;

			if (tab == null)
			{
				continue;
			}

			this.AddContextualTab(tab);
		}
	}

	// This leaves no tab selected after generation.
	this.toolbarsManager.Ribbon.SelectedTab = null;
}

/// <summary>
/// Execute actions to be performed when <see cref="toolbarsManager.Ribbon.IsMinimized"/> value changed
/// </summary>
/// <param name="isMinimized">
/// The ribbon is minimized.
/// </param>
private void RibbonIsMinimizedChanged(bool isMinimized)
{
	logger.Log(TraceLevel.Verbose, "RibbonIsMinimizedChanged isMinimized:{0}", isMinimized);
	this.heightAdjustment.ResetLastViewHeight();
	this.heightAdjustment.AdjustHeight(this.ActivePresenter, false);
}

/// <summary>
/// The mainPanel_Resize event handler.
/// </summary>
/// <param name="sender">
/// The sender object.
/// </param>
/// <param name="e">
/// The event data for Resize object.
/// </param>
private void MainPanelResize(object sender, EventArgs e)
{
	//In order to prevent situation when we can't calculate new size of window because size and position yet not set
	if (!this.heightAdjustment.IsResizeInProgess)
	{
		this.heightAdjustment.AdjustHeight(this.ActivePresenter, false);
	}
}

/// <summary>
/// Adjust the height of MainForm:
/// - A window must never exceed 80% of the height of the physical display.
/// - The height of the main pane must not be limited to the content.The range between minimum height and maximum height of the window of 80% of display height must be filled by a scroll bar of the main pane.
/// - In case we are in maximum height and the Expand button of the WAN function is clicked, the height of the displayed dialog must not be shortened.
/// - Both the Branding and the Shortcut bars have a fixed height that is not changeable.
/// - In case the advanced view window has reached its maximum height and the user is changing to one of the other dialogs that would exceed the height, the other dialog must be fit into the main window
/// focused on the content of the other dialog. 
/// </summary>
/// <param name="sender">
/// Sender of the event
/// </param>
/// <param name="e">
/// Event arguments
/// </param>
/// <trace>DS_Single.VER.MIS:PKG-CON-011</trace>
private void ViewResize(object sender, EventArgs e )
{	
	this.heightAdjustment.AdjustHeight(this.ActivePresenter, false);
}

/// <summary>
/// Sets helpContextTab
/// </summary>
/// <trace>DS_Single.VER.MIS:PKG-CON-070</trace>
private void SetHelpContextTab(IFunction tab)
{
	this.helpContextTab = tab;
}

private void NotifyPlugin()
{
	if (this.ActivePresenter == null)
	{
		return;
	}

	ITabChangeNotification notification = this.ActivePresenter as ITabChangeNotification;
	if (notification != null)
	{
		notification.NotifyContextualTabChange();
	}
}

protected override void OnClosing(CancelEventArgs e)
{
	base.OnClosing(e);
	// Plugins are notified after base closing handling, even when a handler has cancelled the
	// close.
	NotifyPlugin();
}
#endregion

/// <summary>
/// The initialize component.
/// </summary>
private void InitializeComponent()
{
	// assign AdvancedWindow "A" components to "A" toolbarsManager container
	this.components = this.toolbarsManager.Container;

	System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedWindow));

	this.NotificationIcon = new NotifyIcon(this.components);
	this.mainPanel = new System.Windows.Forms.Panel();
	this._MainForm_Toolbars_Dock_Area_Left = new UltraToolbarsDockArea();
	this._MainForm_Toolbars_Dock_Area_Right = new UltraToolbarsDockArea();
	this._MainForm_Toolbars_Dock_Area_Top = new UltraToolbarsDockArea();
	this._MainForm_Toolbars_Dock_Area_Bottom = new UltraToolbarsDockArea();
	this.mainPanel.SuspendLayout();
	((ISupportInitialize)(this.toolbarsManager)).BeginInit();
	this.SuspendLayout();
	// 
	// NotificationIcon
	// 
	this.NotificationIcon.Visible = false;
	// 
	// mainPanel
	// 
	this.mainPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
	this.mainPanel.Cursor = System.Windows.Forms.Cursors.Default;
	this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
	this.mainPanel.Name = "mainPanel";
	this.mainPanel.TabIndex = 0;
	// 
	// mainPanel
	// 
	this.mainPanel.AutoScroll = true;
	// 
	// _MainForm_Toolbars_Dock_Area_Left
	// 
	this._MainForm_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
	this._MainForm_Toolbars_Dock_Area_Left.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
	this._MainForm_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
	this._MainForm_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
	this._MainForm_Toolbars_Dock_Area_Left.InitialResizeAreaExtent = 8;
	this._MainForm_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 187);
	this._MainForm_Toolbars_Dock_Area_Left.Name = "_MainForm_Toolbars_Dock_Area_Left";
	this._MainForm_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(8, 289);
	this._MainForm_Toolbars_Dock_Area_Left.ToolbarsManager = this.toolbarsManager;
	// 
	// toolbarsManager
	// 
	this.toolbarsManager.DockWithinContainer = this;
	// 
	// _MainForm_Toolbars_Dock_Area_Right
	// 
	this._MainForm_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
	this._MainForm_Toolbars_Dock_Area_Right.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
	this._MainForm_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
	this._MainForm_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
	this._MainForm_Toolbars_Dock_Area_Right.InitialResizeAreaExtent = 8;
	this._MainForm_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(731, 187);
	this._MainForm_Toolbars_Dock_Area_Right.Name = "_MainForm_Toolbars_Dock_Area_Right";
	this._MainForm_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(8, 289);
	this._MainForm_Toolbars_Dock_Area_Right.ToolbarsManager = this.toolbarsManager;
	// 
	// _MainForm_Toolbars_Dock_Area_Top
	// 
	this._MainForm_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
	this._MainForm_Toolbars_Dock_Area_Top.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
	this._MainForm_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
	this._MainForm_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
	this._MainForm_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
	this._MainForm_Toolbars_Dock_Area_Top.Name = "_MainForm_Toolbars_Dock_Area_Top";
	this._MainForm_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(739, 187);
	this._MainForm_Toolbars_Dock_Area_Top.ToolbarsManager = this.toolbarsManager;
	// 
	// _MainForm_Toolbars_Dock_Area_Bottom
	// 
	this._MainForm_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
	this._MainForm_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.Color.FromArgb(191, 219, 255);
	this._MainForm_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
	this._MainForm_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
	this._MainForm_Toolbars_Dock_Area_Bottom.InitialResizeAreaExtent = 8;
	this._MainForm_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 476);
	this._MainForm_Toolbars_Dock_Area_Bottom.Name = "_MainForm_Toolbars_Dock_Area_Bottom";
	this._MainForm_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(739, 8);
	this._MainForm_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.toolbarsManager;
	// 
	// AdvancedWindow
	// 
	this.Visible = false;
	this.Name = "AdvancedView";
	this.MaximizeBox = false;
	this.BackColor = Appearance.BackColor;
	this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
	this.Controls.AddRange(new System.Windows.Forms.Control[] {
			this.mainPanel,
			this._MainForm_Toolbars_Dock_Area_Left,
			this._MainForm_Toolbars_Dock_Area_Right,
			this._MainForm_Toolbars_Dock_Area_Top,
			this._MainForm_Toolbars_Dock_Area_Bottom});
	this.mainPanel.ResumeLayout(false);
	this.mainPanel.PerformLayout();
	((ISupportInitialize)(this.toolbarsManager)).EndInit();

	this.ResumeLayout(false);
}

#region Explicit Interface Implementations

/// <summary>
/// These explicit interface members only forward to the matching Form events and members, so
/// callers holding the view interface see the same Load, FormClosing and Shown subscriptions as the
/// form itself.
/// </summary>
event EventHandler IAdvancedView.Load
{
	add
	{
		this.Load += value;
	}

	remove
	{
		this.Load -= value;
	}
}

event FormClosingEventHandler IAdvancedView.FormClosing
{
	add
	{
		this.FormClosing += value;
	}

	remove
	{
		this.FormClosing -= value;
	}
}

event EventHandler IAdvancedView.Shown
{
	add
	{
		this.Shown += value;
	}
	remove
	{
		this.Shown -= value;
	}
}

bool IView.Visible
{
	get
	{
		return this.Visible;
	}
	set
	{
		this.Visible = value;
	}
}

bool IView.Enabled
{
	get
	{
		return this.Enabled;
	}
	set
	{
		this.Enabled = value;
	}
}

void IDialogView.ShowInSystrayOnly()
{
	base.ShowInSystrayOnly();
}

void IDialogView.BringToFront()
{
	this.BringToFront();
}

void IDialogView.Show()
{
	this.Show();
}

void IDialogView.Hide()
{
	this.Hide();
}

bool IDialogView.IsActiveView
{
	get
	{
		return base.IsActiveView;
	}
	set
	{
		base.IsActiveView = value;
	}
}

L0StartupWindowType IDialogView.ViewType
{
	get
	{
		return base.ViewType;
	}
}

Point IDialogView.WindowsLocation
{
	get
	{
		return base.WindowsLocation;
	}
	set
	{
		base.WindowsLocation = value;
	}
}

string IDialogView.Name
{
	get
	{
		return this.Name;
	}
}

#endregion
}
}
