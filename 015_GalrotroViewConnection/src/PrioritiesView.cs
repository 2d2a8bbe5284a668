/*
 * A WinForms panel that lists connection service modules with their profiles beside an up/down
 * arrow panel, and passes selection, edit, current-setting and move requests to listeners through
 * events. Setting ServiceModules or calling ShowProfiles rebuilds the whole ConnectionListControl
 * from serviceModules and ProfileLists and swaps it into containerPanel. The panel's ControlAdded
 * and ControlRemoved handlers move the list's selection subscriptions to whichever list is
 * current. The selected profile is held in selectedProfileControl and read back through
 * SelectedProfile. Setting Mainconnections subscribes to connection changes, which reach rows only
 * after AddProfiles has filled ConnectionList.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galrotro.View.Shared;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces;
using Galrotro.Data;
using Galrotro.Resources;
using Appearance = Galrotro.View.Shared.Appearance;

namespace Galrotro.View.Connection
{
    internal sealed class PrioritiesView : FlowLayoutPanel, Galrotro.Gui.Interfaces.View.IConnectionPageView, IMinimumWidthRequired
    {
        public event Action<IConnectionProfile> ShowEditDialog;
        public event Action<Galrotro.Base.Contracts.IL0RankModule> SelectedServiceModuleChanged;
        public event Action<Guid> SelectedProfileChanged;
        /// <summary>
        /// Subscriptions go straight to upDownPanel, so this event can only be used once
        /// InitializeComponent has created that panel in the constructor.
        /// </summary>
        public event Action<Galrotro.Gui.Interfaces.Common.PriorizationDirection> MoveSelectedItem
        {
            add { this.upDownPanel.MoveSelectedItem += value; }
            remove { this.upDownPanel.MoveSelectedItem -= value; }
        }
        public event Action<IConnectionProfile> CurrentSettingSelected;

        private IEnumerable<IL0RankModule> serviceModules;
        private ConnectionListControl container;
        private ConnectionProfileControl selectedProfileControl;
        private IEnumerable<IMainConnection> mainconnections;
        /// <summary>
        /// Holds every row built by the last AddProfiles, including rows that were never placed in
        /// a list because ProfileLists was null; ConnectionHasChanged walks this list.
        /// </summary>
        private IList<ConnectionControl> ConnectionList;
        private UpDownPanel upDownPanel;
        private AntiAliasedLabel labelListSelection;

        private readonly IDisplayResolution displayResolutionProvider;
        private readonly IManagedToolTipLogicModel managedToolTip;
        private FlowLayoutPanel containerPanel;

        /// <summary>
        /// The ControlAdded and ControlRemoved handlers are attached before the first list is
        /// added, so the initial ConnectionListControl gets its selection events wired exactly like
        /// the later replacements.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            this.labelListSelection = 
                new AntiAliasedLabel
                {
                    Font = Appearance.Fonts.NormalBold,
                    ForeColor = Appearance.ForeColor,
                    AutoSize = false,
                    TextAlign = ContentAlignment.MiddleLeft
                };

            this.container = this.CreateConnectionListControl();
            this.containerPanel = 
                new FlowLayoutPanel
                {
                    // Mono's flow layout gives a filling control of a row the height of the row's other controls (the
                    // arrows), not its own: under Mono the list's panel keeps the height that its AutoSize gives.
                    Dock = Type.GetType("Mono.Runtime") != null ? DockStyle.None : DockStyle.Fill,
                    AutoSize = true,
                    FlowDirection = FlowDirection.TopDown,
                    WrapContents = false
                };
            containerPanel.ControlAdded += this.ContainerControlAdded;
            containerPanel.ControlRemoved += this.ContainerControlRemoved;

            this.containerPanel.Controls.AddRange(new Control[]
            {
                this.labelListSelection, this.container
            });
            this.upDownPanel = new UpDownPanel(this.managedToolTip);
            this.upDownPanel.Visible = true;

            this.AutoSize = true;
            this.WrapContents = false;
            this.FlowDirection = FlowDirection.LeftToRight;
            this.BackColor = Appearance.BackColor;
            this.Controls.AddRange(new Control[] { this.containerPanel, this.upDownPanel });
            this.ResumeLayout();
            
        }

        /// <summary>
        /// Both InitializeComponent and AddProfiles use this factory, so every replacement list
        /// gets the same indicator and docking settings as the first one.
        /// </summary>
        private ConnectionListControl CreateConnectionListControl()
        {
            var connectionList = new ConnectionListControl
                                 {
                                     AutomaticIndicator = true,
                                     Dock = DockStyle.Fill,
                                 };
            return connectionList;
        }

        public void SetMinimumWidth(int width)
        {
            // Subtracts the list's horizontal margin and a further fixed 100 pixels; for example,
            // a width of 600 with a margin of 6 gives 494.
            int listItemWidth = width - this.container.Margin.Size.Width - 100;

            // The assignment is skipped when the value already matches, so calling this repeatedly
            // with the same width changes nothing.
            if (this.container.MinimumSize.Width != listItemWidth)
            {
                // AddProfiles copies this minimum size onto each new list, so the width survives
                // rebuilds.
                this.container.MinimumSize = new Size(listItemWidth, 0);
            }

            if (this.labelListSelection.Width != listItemWidth)
            {
                this.labelListSelection.Width = listItemWidth;
            }
        }

        private ConnectionControl CreateControl(IL0RankModule service, IList<IConnectionProfile> profiles)
        {
            // LAN rows are not selectable, and every row hides its checkbox; both row events are
            // forwarded through this view's own events.
            var control = new ConnectionControl(service, profiles, this.displayResolutionProvider, this.managedToolTip)
                          {
                              Text = GetNameFor(service.ModuleType),
                              Image = GetImageFor(service.ModuleType),
                              IsCheckboxVisible = false,
                              IsSelectable = service.ModuleType != RankModuleType.RANK_MODULE_TYPE_LAN
                          };

            control.ShowDialog += this.OnShowEditDialog;
            control.CurrentSettingSelected += this.OnCurrentSettingSelected;
            return control;
        }

        private string GetNameFor(RankModuleType bt)
        {
            // Module types without a case return null, which leaves the row without text.
            switch (bt)
            {
                case RankModuleType.RANK_MODULE_TYPE_LAN:
                    return StringsResolverProxy.GetString(Strings.LANConnections);
                case RankModuleType.RANK_MODULE_TYPE_WIRELESS3G:
                    return StringsResolverProxy.GetString(Strings.MobileConnections);
                case RankModuleType.RANK_MODULE_TYPE_WEBSESSION:
                    return StringsResolverProxy.GetString(Strings.WebSessions);
                case RankModuleType.RANK_MODULE_TYPE_PREFERRED_WLAN:
                    return StringsResolverProxy.GetString(Strings.PreferredWlans);
                case RankModuleType.RANK_MODULE_TYPE_OTHER_WLAN:
                    return StringsResolverProxy.GetString(Strings.OtherWlans);
                case RankModuleType.RANK_MODULE_TYPE_DIALUP:
                    return StringsResolverProxy.GetString(Strings.DialUpConnections);
                default:
                    return null;
            }
        }

        private Image GetImageFor(RankModuleType bt)
        {
            // Both WLAN types share one image; unknown types get no image.
            switch (bt)
            {
                case RankModuleType.RANK_MODULE_TYPE_LAN:
                    return Images.LAN_Priority_40x54;
                case RankModuleType.RANK_MODULE_TYPE_WIRELESS3G:
                    return Images.Mobile_Priority_40x54;
                case RankModuleType.RANK_MODULE_TYPE_WEBSESSION:
                    return Images.WebSessions_Priority_40x54;
                case RankModuleType.RANK_MODULE_TYPE_PREFERRED_WLAN:
                case RankModuleType.RANK_MODULE_TYPE_OTHER_WLAN:
                    return Images.WLAN_Priority_40x54;
                case RankModuleType.RANK_MODULE_TYPE_DIALUP:
                    return Images.Dial_Up_Priority_40x54;
                default:
                    return null;
            }
        }

        #region public methods

        public void ShowListSelection(RoamingSituation listShown)
        {
            // Any other RoamingSituation value leaves the label text unchanged.
            switch (listShown)
            {
                case RoamingSituation.AtHome:
                    this.labelListSelection.Text = Strings.StatusStraplineHomeConnections;
                    break;
                case RoamingSituation.AtForeign:
                    this.labelListSelection.Text = Strings.StatusStraplineAbroadConnections;
                    break;
            }
        }

        /// <summary>
        /// view informes that profile has changed
        /// </summary>
        private void OnSelectedProfileChanged(ConnectionControl control, IConnectionProfile profile)
        {
            // When nobody listens, the method returns early, so neither SelectedModule nor
            // selectedProfileControl is updated.
            var handler = this.SelectedProfileChanged;
            if (handler == null) return;

            this.SelectedModule = this.container.SelectedItem;
            // A null profile clears the selection and reports Guid.Empty. A non-null profile with
            // a null control keeps the previous selectedProfileControl but still reports the new
            // id.
            if (profile != null)
            {
                if (control != null)
                {
                    this.selectedProfileControl = control.SelectedProfile;
                }
                handler(profile.Id);
            }
            else
            {
                this.selectedProfileControl = null; 
                handler(Guid.Empty);
            }
        }

        /// <summary>
        /// view instructs editing
        /// </summary>
        private void OnShowEditDialog(IConnectionProfile control)
        {
            var handler = this.ShowEditDialog;
            if (handler != null)
            {
                handler(control);
            }
        }

        private void OnCurrentSettingSelected(IConnectionProfile profile)
        {
            var handler = this.CurrentSettingSelected;
            if (handler != null)
            {
                handler(profile);
            }
        }

        public void Init()
        {
        }

        /// <summary>
        /// Selected Profile
        /// </summary>
        public IConnectionProfile SelectedProfile
        {
            get
            {
                // Returns null when no profile row is selected.
                return this.selectedProfileControl != null ? 
                    this.selectedProfileControl.Profile : null;
            }
        }

        /// <summary>
        /// Set the list of main connections.
        /// </summary>
        public IEnumerable<IMainConnection> Mainconnections
        {
            // Write-only; ConnectionsChanged moves the change subscriptions from the old
            // connections to the new ones.
            set { this.ConnectionsChanged(value); }
        }

        /// <summary>
        /// Show the profile of a service module
        /// </summary>
        /// <param name="id">Sets the selected profile. Profile.Empty for no selection.</param>
        public void ShowProfiles(Guid id)
        {
            // When called from another thread, the call is marshalled to the UI thread with a
            // blocking Invoke and then re-enters this method there.
            if (this.InvokeRequired)
            {
                var action = new Action<Guid>(ShowProfiles);
                this.Invoke(action, id);
            }
            else
            {
                // Rebuilding keeps the previously selected row when name and module type match;
                // UpdateProfiles then brings that row's profiles in line with ProfileLists.
                this.AddProfiles();
                if (this.container.SelectedProfileContainer != null)
                {
                    this.UpdateProfiles(this.container.SelectedProfileContainer);
                }

                this.selectedProfileControl = this.container.SelectedProfileContainer != null 
                    ? this.container.SelectedProfileContainer.SelectedProfile : null;

                // The row's own selected profile takes precedence over the id passed in: if id A
                // is passed while the row already shows profile B, B stays selected.
                if(this.selectedProfileControl != null)
                {
                    id = this.selectedProfileControl.Profile.Id;
                }

                // With a selected row, the row is collapsed and selects the profile itself;
                // without one, the id is raised directly to SelectedProfileChanged.
                if (this.container.SelectedProfileContainer != null)
                {
                    this.container.SelectedProfileContainer.Collapse(true);
                    this.container.SelectedProfileContainer.SelectProfile(id);
                }
                else
                {
                    this.SelectedProfileChanged(id);
                }
                this.RefreshView();
            }
        }

        /// <summary>
        /// Get or set the service modules.
        /// </summary>
        public IEnumerable<IL0RankModule> ServiceModules
        {
            get
            {
                return this.serviceModules;
            }

            set
            {
                // The setter does not assign the field itself; GenerateConnectionList stores the
                // value and ignores null, so assigning null keeps the previous modules.
                this.GenerateConnectionList(value);
            }
        }
        /// <param name="direction">Sets the direction, in which the module has to be moved 
        /// in the Container.</param>
        public void ModuleMoved(PriorizationDirection direction, IL0RankModule item)
        {
            // Only the list is reordered here; the arrow states are set separately through
            // UpdateUpDownPanel.
            this.container.Reorder(direction, item);
        }

        public IConnectionProfileContainer ProfileLists
        {
            get; 
            set;
        }


        public void UpdateUpDownPanel(ListPosition position)
        {
            // When Moveable returns false it has already set both arrows for the WLAN case, so the
            // position flags must not overwrite them.
            if (!Moveable())
            {
                return;
            }

            // ListPosition is tested as flags, so a single item marked First and Last disables
            // both arrows.
            bool isFirst = (position & ListPosition.First) > 0;
            bool isLast = (position & ListPosition.Last) > 0;

            this.upDownPanel.UpEnabled = !isFirst;
            this.upDownPanel.DownEnabled = !isLast;
        }

        private bool Moveable()
        {
            // The WLAN rule applies only when the list holds more than one item and a WLAN module
            // is selected; all other selections return true and use the position-based arrows.
            if (this.container.Count > 1)
            {
                if (this.container.SelectedItem.ModuleType == RankModuleType.RANK_MODULE_TYPE_PREFERRED_WLAN ||
                    this.container.SelectedItem.ModuleType == RankModuleType.RANK_MODULE_TYPE_OTHER_WLAN)
                {
                    // These defaults apply when a WLAN type is absent: with no preferred entry the
                    // index stays 0, and with no other entry it stays 100, which keeps the gap at
                    // 2 or more so the normal arrows are used.
                    int PreferedIn = 0;
                    int OtherIn = 100;

                    ListItem<IL0RankModule> selectIn =
                        this.container.ControlOf(container.SelectedItem);
                    int selectedIn = this.container.Controls.IndexOf(selectIn);
                    // Modules are scanned in ServiceModules order: the preferred index is recorded
                    // when it is found, and the scan stops at the first other-WLAN module.
                    foreach (var mod in this.ServiceModules)
                    {
                        if (mod.ModuleType == RankModuleType.RANK_MODULE_TYPE_PREFERRED_WLAN)
                        {
                            ListItem<IL0RankModule> f = this.container.ControlOf(mod);
                            PreferedIn = this.container.Controls.IndexOf(f);
                        }

                        if (mod.ModuleType == RankModuleType.RANK_MODULE_TYPE_OTHER_WLAN)
                        {
                            ListItem<IL0RankModule> l = this.container.ControlOf(mod);
                            OtherIn = this.container.Controls.IndexOf(l);
                            break;
                        }
                    }
                    
                    // A gap below 2 means the two WLAN rows are adjacent or the other one comes
                    // first. For example, preferred at 2 and other at 3 gives a gap of 1;
                    // selecting the preferred row then leaves Up enabled and Down disabled.
                    if(OtherIn - PreferedIn < 2)
                    {
                        this.upDownPanel.UpEnabled =
                            container.SelectedItem.ModuleType != RankModuleType.RANK_MODULE_TYPE_OTHER_WLAN &&
                            !(selectedIn == 1);
                        this.upDownPanel.DownEnabled =
                            container.SelectedItem.ModuleType != RankModuleType.RANK_MODULE_TYPE_PREFERRED_WLAN &&
                            !(selectedIn == this.container.Count - 1);

                        return false;
                    }
                }
            }
            return true;
        }

        private void GenerateConnectionList(IEnumerable<IL0RankModule> value)
        {
            // A null value leaves the modules, the list and the selection unchanged.
            if (value == null) return;
            serviceModules = value;
            this.container.Select(null);
            AddProfiles();

            // auto select the first module, if there is no selection
            if (this.container.SelectedItem == null)
            {
                // Index 1 is selected here, the same position Moveable handles as the top.
                this.container.Select(1);
            }
            RefreshView();
        }

        /// <summary>
        /// A fresh list is built while hidden and then swapped for the current one, instead of
        /// editing the existing list in place.
        /// </summary>
        private void AddProfiles()
        {
            if (this.serviceModules == null) return;

            this.SuspendLayout();
            // With no selected row, these stay None and empty, so the match below only hits a row
            // with an empty name and type None.
            RankModuleType _module = RankModuleType.None;
            string name = string.Empty;

            if (this.container.SelectedProfileContainer != null)
            {
                _module = container.SelectedProfileContainer.Item.ModuleType;
                name = container.SelectedProfileContainer.Name;
            }
            var newContainer = CreateConnectionListControl();
            newContainer.Visible = false;
            // Copies the minimum width set by SetMinimumWidth so the rebuild does not lose it.
            newContainer.MinimumSize = this.container.MinimumSize;

            this.ConnectionList = null;
            this.ConnectionList = new List<ConnectionControl>();
            
            foreach (IL0RankModule service in this.serviceModules)
            {
                // Without ProfileLists, rows are still created for connection tracking but are not
                // added to the list, so the shown list stays empty.
                if (ProfileLists != null)
                {
                    IList<IConnectionProfile> profile;
                    // A module type missing from ProfileLists leaves profile null, and the row is
                    // created without profiles.
                    this.ProfileLists.TryGetValue(service.ModuleType, out profile);
                    
                    var modControl = this.CreateControl(service, profile);
                    this.ConnectionList.Add(modControl);
                    newContainer.Controls.Add(modControl);

                    if (modControl.Name == name && modControl.Item.ModuleType == _module)
                    {
                        newContainer.Select(modControl);
                    }
                }
                else
                {
                    this.ConnectionList.Add(this.CreateControl(service, null));
                }
            }
            // The new list is added before the old one is removed, so ContainerControlAdded wires
            // the new list and ContainerControlRemoved unwires the old one before it is disposed.
            this.container.Visible = false;
            this.containerPanel.Controls.Add(newContainer);
            newContainer.Visible = true;
            this.containerPanel.Controls.Remove(this.container);
            this.container.Dispose();
            this.container = newContainer;
            this.ResumeLayout(true);
            RefreshView();
        }

        /// <summary>
        /// Brings a row's profiles in line with ProfileLists, matching by reference or by Id. For
        /// example, if the row holds A and B and the list holds B and C, C is added and A is
        /// removed.
        /// </summary>
        private void UpdateProfiles(ConnectionControl connectionControl)
        {
            if (this.ProfileLists != null)
            {
                IList<IConnectionProfile> profiles;
                this.ProfileLists.TryGetValue(connectionControl.Item.ModuleType, out profiles);
                
                if (profiles != null)
                {
                    foreach (var profile in profiles)
                    {
                        if (!connectionControl.Profiles.Contains(profile))
                        {
                            if(connectionControl.Profiles.Find(pro => pro.Id == profile.Id) == null)
                                connectionControl.AddProfile(profile);
                        }
                    }

                    // Profiles to remove are gathered first and removed in a separate loop, so
                    // Profiles is not changed while it is being enumerated.
                    var lprofist = new List<IConnectionProfile>();

                    foreach (var profile in connectionControl.Profiles)
                    {
                        if (!profiles.Contains(profile) && !profiles.Any(pro => pro.Id == profile.Id))
                        {
                            lprofist.Add(profile);
                        }
                    }
                    foreach (var profile in lprofist)
                    {
                        connectionControl.RemoveProfile(profile);
                    }
                    // Only runs when ProfileLists has an entry for the row's module type;
                    // otherwise the row is left untouched.
                    connectionControl.UpdateProfileControls();
                }
            }
        }

        public void RefreshView()
        {
            // The selected row is invalidated before the list and the panel are repainted
            // synchronously.
            if (this.container.SelectedProfileContainer != null)
                this.container.SelectedProfileContainer.Invalidate();
            
            this.container.Refresh();
            this.Refresh();
        }

        /// <summary>
        /// Get the selected module
        /// </summary>
        public IL0RankModule SelectedModule
        {
            get; set;
        }
        #endregion

        private void OnSelectedItemChanged(object sender, EventArgs e)
        {
          // A change of module always drops the profile selection: Guid.Empty is raised first,
          // then the new module is reported.
          this.selectedProfileControl = null;

            var handler1 = this.SelectedProfileChanged;
            if (handler1 != null)
            {
                handler1(Guid.Empty);
            }

            this.SelectedModule = this.container.SelectedItem;
            var handler = this.SelectedServiceModuleChanged;
            if (handler != null)
            {
                handler(this.container.SelectedItem);
            }
        }

        void ContainerControlAdded (object sender, ControlEventArgs e)
        {
            // Only ConnectionListControl children are wired; the label added with it is ignored.
            var lc = e.Control as ConnectionListControl;
            if (lc != null)
            {
                lc.SelectedItemChanged += this.OnSelectedItemChanged;
                lc.SelectedProfileChanged += this.OnSelectedProfileChanged;
            }
        }

        void ContainerControlRemoved (object sender, ControlEventArgs e)
        {
            // Unsubscribing here, before AddProfiles disposes the old list, keeps only the current
            // list's events connected.
            var lc = e.Control as ConnectionListControl;
            if (lc != null)
            {
                lc.SelectedItemChanged -= this.OnSelectedItemChanged;
                lc.SelectedProfileChanged -= this.OnSelectedProfileChanged;
            }
        }

        private void ConnectionHasChanged(IMainConnection connection)
        {
            // Changes that arrive before any AddProfiles are dropped.
            if (this.ConnectionList == null) return;

            var bearer = connection.BearerType;
            // LAN bearers never update a row's connected state.
            if (bearer == RankModuleType.RANK_MODULE_TYPE_LAN) return;

            foreach (var l in this.ConnectionList)
            {
                // A row matches when its type equals the bearer, or equals the bearer masked with
                // one of the WLAN type values, so a combined bearer value that contains a WLAN
                // flag updates the matching WLAN row.
                if (l.BearerTyp == bearer || (int)l.BearerTyp == ((int)bearer & (int)RankModuleType.RANK_MODULE_TYPE_PREFERRED_WLAN) ||
                                            (int)l.BearerTyp == ((int)bearer & (int)RankModuleType.RANK_MODULE_TYPE_OTHER_WLAN))
                {
                    l.SetIsConnected(connection.IsConnected);
                }
            }
        }

        private void ConnectionsChanged(IEnumerable<IMainConnection> mConnections)
        {
            // Unsubscribing from the previous connections first means a repeated assignment does
            // not double the handlers; assigning null only removes them.
            if (this.mainconnections != null)
            {
                foreach (IMainConnection m in this.mainconnections)
                    m.MainConnectionChanged -= this.ConnectionHasChanged;
            }

            this.mainconnections = mConnections;

            if (this.mainconnections == null) return;
            foreach (IMainConnection m in this.mainconnections)
                m.MainConnectionChanged += this.ConnectionHasChanged;
        }

        /// <summary>
        /// The dependencies are stored before InitializeComponent, because UpDownPanel is given
        /// managedToolTip while it is built.
        /// </summary>
        internal PrioritiesView(IManagedToolTipLogicModel managedToolTip, IDisplayResolution displayResolutionProvider)
        {
            this.managedToolTip = managedToolTip;
            this.mainconnections = null;
            this.displayResolutionProvider = displayResolutionProvider;
            InitializeComponent();
        }

        /// <summary>
        /// Explicit IView members that forward to the control's own Visible and Enabled properties.
        /// </summary>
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
    }
}
