using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Contracts.View;
using Galrotro.Data;
using Galrotro.View.Shared;
using Galrotro.Resources;

namespace Galrotro.View.Connection
{
    // The norms and rules for the lists:
    // what model to know locally?
    //
    // the profiles control may be an IList<Galrotro.Model.IConnectionProfile> profiles
    // to know the priorization?
    // 
    // what model to control from?
    //
    // the connectionpage could be the owner of the list.
    /// <summary>
    /// Responsible for showing and organizing connection information
    /// </summary>
    internal sealed partial class View : FlowLayoutPanel, IConnectionPageView, IView, IMinimumWidthRequired
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public View()
        {
            this.mainconnections = null;
            InitializeComponent();
        }

        #endregion

        #region Eventhandlers
        /// <summary>
        /// Eventhandler for the selectedmodule changing.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSelectedProfileChanged(object sender, GenericEventArgs<IConnectionProfile> e)
        {
            // The local selection is only updated when someone is subscribed to
            // SelectedProfileChanged. Without subscribers, selectedItem and selectedProfileControl
            // keep their old values.
            if (this.selectedProfileChanged != null)
            {
                selectedItem = container.SelectedItem;

                if (e.Value != null)
                {
                    // The sender may not be a ConnectionControl. In that case the previous
                    // selectedProfileControl is kept while the new Id is still reported.
                    ConnectionControl cc = sender as ConnectionControl;
                    if (cc != null)
                    {
                        this.selectedProfileControl = cc.SelectedProfile;
                    }
                    GenericEventArgs<System.Guid> ev = new GenericEventArgs<System.Guid>(e.Value.Id);
                    this.selectedProfileChanged(this, ev);
                }
                else
                {
                    selectedProfileControl = null;
                    this.selectedProfileChanged(this, new GenericEventArgs<System.Guid>(System.Guid.Empty));
                }
            }
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnShowEditDialog(object sender, GenericEventArgs<IConnectionProfile> e)
        {
            if (this.showEditDialog != null)
            {
                this.showEditDialog(this, e); // forwards the event
            }
        }

        /// <summary>
        /// the current selected item is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnCurrentSettingSelected(object sender, GenericEventArgs<IConnectionProfile> e)
        {
            if (this.currentSettingSelected != null)
            {
                this.currentSettingSelected(this, e);
            }
        }
        #endregion

        #region IConnectionPageView Members

        /// <summary>
        /// See IConnectionPageView
        /// </summary>
        public void Init()
        {
        }

        #region IConnectionPage Members

        /// <summary>
        /// See IConnectionPageView
        /// </summary>
        public IConnectionProfile SelectedProfile
        {
            get
            {
                // Null when no profile control is selected, for example after the connection type
                // changes.
                if (this.selectedProfileControl != null)
                {
                    return this.selectedProfileControl.Profile;
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion

        #region IConnectionPageView Members

        /// <summary>
        /// Used in Updating the info page with the new connection status. See IConnectionPageView
        /// </summary>
        public IEnumerable<IMainConnection> Mainconnections
        {
            set { ConnectionsChanged(value); }
        }

        /// <summary>
        /// See IConnectionPageView
        /// </summary>
        /// <param name="id"></param>
        public void ShowProfiles(System.Guid id)
        {
            // AddProfiles replaces the container, so every SelectedProfileContainer read below
            // refers to the rebuilt list and its restored selection.
            AddProfiles();
            if (container.SelectedProfileContainer != null)
            {
                UpdateProfiles(container.SelectedProfileContainer);
            }

            selectedProfileControl = container.SelectedProfileContainer != null ? container.SelectedProfileContainer.SelectedProfile : null;
            // A profile that is still selected takes precedence over the id passed in, so the same
            // profile stays selected when the list is rebuilt.
            if (selectedProfileControl != null)
            { // To keep track of the same profile when the list is updated.
                id = selectedProfileControl.Profile.Id;
            }

            if (container.SelectedProfileContainer != null)
            { // A connection is selected.
                container.SelectedProfileContainer.Collapse(true);
                container.SelectedProfileContainer.SelectProfile(id);
            }
            else
            {
                // With no connection selected, this raises the event directly without a null
                // check, so at least one SelectedProfileChanged subscriber must exist before
                // ShowProfiles is called.
                selectedProfileChanged(this, new GenericEventArgs<Guid>(id));
            }
            RefreshView();
        }
        
        /// <summary>
        /// See IConnectionPageView
        /// </summary>
        public IEnumerable<IRankModule> ServiceModules
        {
            set
            {
                GenerateConnectionList(value);
            }
            get { return serviceModules; }
        }

        /// <summary>
        /// See IConnectionPageView
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="item"></param>
        public void ModuleMoved(PriorizationDirection direction, IRankModule item)
        {
            container.Reorder(direction, item);
        }

        /// <summary>
        /// Gets or sets the profile lists.
        /// </summary>
        /// <value>The profile lists.</value>
        public IConnectionProfileContainer ProfileLists { get; set; }

        /// <summary>
        /// Updates the up-down panel.
        /// </summary>
        /// <param name="position">The position.</param>
        public void UpdateUpDownPanel(ListPosition position)
        {
            if (!Moveable())
            {
                return;
            }
            // ListPosition is treated as bit flags. An item can be both Top and Bottom when it is
            // the only one, and then both buttons are disabled.
            bool isAtTop = (((int) position & (int) ListPosition.Top) != 0);
            bool isAtBottom = (((int) position & (int) ListPosition.Bottom) != 0);
            upDownPanel.UpEnabled = !isAtTop;
            upDownPanel.DownEnabled = !isAtBottom;
        }

        /// <summary>
        /// Calculates the ability to change the position of specified list item.
        /// </summary>
        /// <returns></returns>
        private bool Moveable()
        {
            if (container.Count > 1)
            {
                // The preferred and other WLAN entries are constrained relative to each other.
                // When they are adjacent (index difference below 2), the preferred entry cannot
                // move down past the other entry, and the other entry cannot move up past the
                // preferred one.
                if ((container.SelectedItem.ModuleType == RankModuleType.WlanPreferred) ||
                    (container.SelectedItem.ModuleType == RankModuleType.WlanOther))
                {
                    int wlanPreferred = 0;
                    // 100 is a sentinel for a missing other-WLAN entry. If that entry is not
                    // found, the difference stays at or above 2 and the normal position rules
                    // apply.
                    int wlanOther = 100;

                    ListItem<IRankModule> d = container.ControlOf(container.SelectedItem);

                    int selectedIndex = container.Controls.IndexOf(d);
                    foreach (IRankModule module in ServiceModules)
                    {
                        if (module.ModuleType == RankModuleType.WlanPreferred)
                        {
                            var wlanPreferredControl = container.ControlOf(module);
                            wlanPreferred = container.Controls.IndexOf(wlanPreferredControl);
                        }
                        if (module.ModuleType == RankModuleType.WlanOther)
                        {
                            var wlanOtherControl = container.ControlOf(module);
                            wlanOther = container.Controls.IndexOf(wlanOtherControl);
                            // The loop stops at the first other-WLAN module. A preferred-WLAN
                            // module listed after it in ServiceModules is never looked at.
                            break;
                        }
                    }
                    // Example: preferred at index 2 and other at index 3 gives a difference of 1,
                    // so the buttons are set here and false is returned, which makes
                    // UpdateUpDownPanel skip its own top and bottom logic.
                    if ((wlanOther - wlanPreferred) < 2)
                    {
                        upDownPanel.UpEnabled = (container.SelectedItem.ModuleType != RankModuleType.WlanOther) &&
                                                (selectedIndex != 1);
                        upDownPanel.DownEnabled = (container.SelectedItem.ModuleType != RankModuleType.WlanPreferred) &&
                                                  (selectedIndex != (container.Count - 1));
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion

        /// <summary>
        /// generates a ConnectionList according to the modules
        /// </summary>
        /// <param name="value">the modules</param>
        private void GenerateConnectionList(IEnumerable<IRankModule> value)
        {
            if (value == null)
            {
                return;
            }
            serviceModules = value;

            // The selection is cleared first, so AddProfiles finds no previous container to
            // restore and starts from a fresh list.
            container.Select(null);

            AddProfiles();
            
            if (container.SelectedItem == null)
            {
                // The default selection is index 1, not 0.
                container.Select(1);
            }
                
            RefreshView();
        }

        /// <summary>
        /// 
        /// </summary>
        private void AddProfiles()
        {
            // Layout is suspended before the early return below, so every exit path must call
            // ResumeLayout or the panel stays suspended.
            this.SuspendLayout();
            var previousSelectedContainerRankModuleType = RankModuleType.None;
            string previousSelectedContainerName = String.Empty;

            if (serviceModules == null)
            {
                this.ResumeLayout();
                return;
            }

            // The selection is remembered by name and module type, not by reference, because every
            // ConnectionControl is rebuilt and the old instances will not match the new ones.
            if (container.SelectedProfileContainer != null)
            {
                // Pick master property from the selected container control and store it
                previousSelectedContainerRankModuleType = container.SelectedProfileContainer.Item.ModuleType;
                previousSelectedContainerName = container.SelectedProfileContainer.Name;
            }

            // A new list control is built hidden and swapped in afterwards, instead of the
            // existing one being cleared and refilled.
            ConnectionListControl newContainer = CreateConnectionListControl();
            newContainer.Visible = false;
            newContainer.MinimumSize = container.MinimumSize;

            ConnectionList = null;
            ConnectionList = new List<ConnectionControl>();

            foreach (IRankModule service in serviceModules)
            {
                // Without ProfileLists the controls are created and tracked in ConnectionList for
                // live connection updates, but they are never added to the new container, so the
                // list shown stays empty.
                if (ProfileLists != null)
                {
                    IList<IConnectionProfile> profiles;

                    // TryGetValue leaves profiles null when the module type has no entry, and the
                    // control is then created with a null profile list.
                    ProfileLists.TryGetValue(service.ModuleType, out profiles);

                    var cc = CreateControl(service, profiles);
                    ConnectionList.Add(cc);
                    newContainer.Controls.Add(cc);

                    // Selection handling
                    if (cc.Name.Equals(previousSelectedContainerName) &&
                        cc.Item.ModuleType == previousSelectedContainerRankModuleType)
                    {
                        newContainer.Select(cc);
                    }
                }
                else
                {
                    ConnectionList.Add(CreateControl(service, null));
                }
            }

            // The new container is added before the old one is removed. ContainerControlAdded
            // subscribes the selection handlers on the new list, and ContainerControlRemoved
            // unsubscribes them from the old one, so only one list ever raises events into this
            // view.
            container.Visible = false;
            containerPanel.Controls.Add(newContainer);
            newContainer.Visible = true;
            containerPanel.Controls.Remove(container);
            // From here on, the container field points at the new list. Any selection read before
            // this line refers to the discarded control.
            container = newContainer;

            this.ResumeLayout(true);
            RefreshView();
        }

        /// <summary>
        /// updates the profiles in the specified connectionControl
        /// 
        /// the models synchronization 
        /// </summary>
        /// <param name="connectionControl"></param>
        private void UpdateProfiles(ConnectionControl connectionControl) // aka "sync"
        {
            if (ProfileLists == null)
            {
                return;
            }

            IList<IConnectionProfile> master;
            ProfileLists.TryGetValue(connectionControl.Item.ModuleType, out master);

            if (master != null)
            {
                foreach (IConnectionProfile profile in master)
                {
                    // Profiles are matched both by reference and by Id, so a re-created instance
                    // of an already shown profile is not added twice.
                    if (!connectionControl.Profiles.Contains(profile))
                    {
                        if (connectionControl.Profiles.Find(pro => pro.Id == profile.Id) == null)
                        {
                            connectionControl.AddProfile(profile);
                        }
                    }
                }
                // Removals are collected first and applied afterwards, because removing while
                // enumerating Profiles would change the collection during iteration.
                IList<IConnectionProfile> toRemove = new List<IConnectionProfile>();
                foreach (IConnectionProfile profile in connectionControl.Profiles)
                {
                    // Removal checks both reference and Id. A profile whose instance was replaced
                    // in master is kept while a profile with the same Id is still listed.
                    if (!master.Contains(profile) && !master.Any(pro => pro.Id == profile.Id))
                    {
                        toRemove.Add(profile);
                    }
                }
                foreach (IConnectionProfile profile in toRemove)
                {
                    connectionControl.RemoveProfile(profile);
                }
                connectionControl.UpdateProfileControls();
            }
        }

        /// <summary>
        /// call to force the view to ... a little more repaint than usual. Why? :)
        /// </summary>
        public void RefreshView()
        {
            if (container.SelectedProfileContainer != null)
            {
                container.SelectedProfileContainer.Invalidate();
            }
            container.Refresh();
            this.Refresh();
        }

        /// <summary>
        /// Shows what list has been selected
        /// </summary>
        /// <param name="listShown">RoamginStaus</param>
        public void ShowListSelection(RoamingSituation listShown)
        {
            // Any other RoamingSituation leaves the label text unchanged.
            switch (listShown)
            {
                case RoamingSituation.HomeNetwork:
                    labelListSelection.Text = Strings.StatusStraplineHomeConnections;
                    break;
                
                case RoamingSituation.GuestNetwork:
                    labelListSelection.Text = Strings.StatusStraplineAbroadConnections;
                    break;
            }
        }  

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContainerControlAdded(object sender, ControlEventArgs e)
        {
            ConnectionListControl clc = e.Control as ConnectionListControl;
            if (clc != null)
            {
                clc.SelectedItemChanged += OnSelectedItemChanged;
                clc.SelectedProfileChanged += OnSelectedProfileChanged;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContainerControlRemoved(object sender, ControlEventArgs e)
        {
            ConnectionListControl clc = e.Control as ConnectionListControl;
            if (clc != null)
            {
                clc.SelectedItemChanged -= OnSelectedItemChanged;
                clc.SelectedProfileChanged -= OnSelectedProfileChanged;
            }
        }

        /// <summary>
        /// Updates the ConnectionControl in response to the connectionChanged-event.
        /// </summary>
        private void ConnectionHasChanged(object sender, ConnectionEventArgs e)
        {
            if (ConnectionList == null)
            {
                return;
            }
            // LAN changes are ignored. LAN controls are also created non-selectable in
            // CreateControl.
            if (e.Connection.BearerType == RankModuleType.Lan)
            {
                return;
            }
            foreach (ConnectionControl connectionControl in ConnectionList)
            {
                // Masking with each WLAN flag lets one WLAN connection event update both the
                // preferred and the other WLAN controls when the bearer type carries those bits.
                if ((connectionControl.BearerTyp == e.Connection.BearerType) ||
                    (connectionControl.BearerTyp == (e.Connection.BearerType & RankModuleType.WlanPreferred)) ||
                    (connectionControl.BearerTyp == (e.Connection.BearerType & RankModuleType.WlanOther)))
                {
                    connectionControl.IsConnected = e.Connection.IsConnected;
                }
            }
        }

        /// <summary>
        /// Sets the new <paramref name="mConnections">Connection</paramref> Enumeration
        /// </summary>
        /// <param name="mConnections"></param>
        private void ConnectionsChanged(IEnumerable<IMainConnection> mConnections)
        {
            // Handlers are detached from the previous set before the new one is stored, so
            // replacing or clearing the set does not leave stale subscriptions that update
            // controls twice.
            if (mainconnections != null)
            {
                foreach (IMainConnection mc in mainconnections)
                {
                    mc.MainConnectionChanged -= ConnectionHasChanged;
                }
            }    
            mainconnections = mConnections;
            
            // Passing null only detaches from the previous set of connections.
            if (mainconnections == null)
            {
                return;
            }

            foreach (IMainConnection mc in mainconnections)
            {
                mc.MainConnectionChanged += ConnectionHasChanged;
            }
        }

        /// <summary>
        /// Creates the connection list control.
        /// </summary>
        /// <returns></returns>
        private ConnectionListControl CreateConnectionListControl()
        {
            ConnectionListControl listControl = new ConnectionListControl
                                                    {
                                                        AutomaticIndicator = true,
                                                        Dock = DockStyle.Fill
                                                    };
            return listControl;
        }

        /// <summary>
        /// Creates the control.
        /// </summary>
        /// <param name="service">The service.</param>
        /// <param name="profiles">The profiles.</param>
        /// <returns></returns>
        private ConnectionControl CreateControl(IRankModule service, IList<IConnectionProfile> profiles)
        {
            ConnectionControl cc = new ConnectionControl(service, profiles)
                                       {
                                           Text = GetNameFor(service.ModuleType),
                                           Image = GetImageFor(service.ModuleType),
                                           IsCheckboxVisible = false,
                                           IsSelectable = (service.ModuleType != RankModuleType.Lan)
                                       };
            cc.ShowDialog += OnShowEditDialog;
            cc.CurrentSettingSelected += OnCurrentSettingSelected;
            return cc;
        }

        /// <summary>
        /// Gets the name for service modul type.
        /// </summary>
        /// <param name="bt">The bt.</param>
        /// <returns></returns>
        private static string GetNameFor(RankModuleType bt)
        {
            switch (bt)
            {
                case RankModuleType.Lan:
                    return StringsResolverProxy.GetString(Strings.LANConnections);

                case RankModuleType.Mobile:
                    return StringsResolverProxy.GetString(Strings.MobileConnections);

                case RankModuleType.Web:
                    return StringsResolverProxy.GetString(Strings.WebSessions);

                case RankModuleType.WlanPreferred:
                    return StringsResolverProxy.GetString(Strings.PreferredWlans);

                case RankModuleType.WlanOther:
                    return StringsResolverProxy.GetString(Strings.OtherWlans);

                case RankModuleType.Dialup:
                    return StringsResolverProxy.GetString(Strings.DialUpConnections);

                // An unknown module type gets a null name, and GetImageFor returns a null image
                // for the same case.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the image for service modul type
        /// </summary>
        /// <param name="bt">The bt.</param>
        /// <returns></returns>
        private static System.Drawing.Image GetImageFor(RankModuleType bt)
        {
            switch (bt)
            {
                case RankModuleType.Lan:
                    return Images.LAN_Priority_40x54;

                case RankModuleType.Mobile:
                    return Images.Mobile_Priority_40x54;

                case RankModuleType.Web:
                    return Images.WebSessions_Priority_40x54;

                case RankModuleType.WlanPreferred: // preferred and other share an image
                case RankModuleType.WlanOther:
                    return Images.WLAN_Priority_40x54;

                case RankModuleType.Dialup:
                    return Images.Dial_Up_Priority_40x54;

                default:
                    return null;
            }
        }

        /// <summary>
        /// See IConnectionPageView
        /// </summary>
        public IRankModule SelectedModule
        {
            get
            {
                return selectedItem;
            }
            set
            {
                selectedItem = value;
            }
        }

        /// <summary>
        /// Permite assegnare o recuperare la possibilità di interagire con la view
        /// </summary>
        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        /// <summary>
        /// Permite assegnare o recuperare la possibilità di interagire con la view
        /// </summary>
        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        /// <summary>
        /// Event Handler when the selected container changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void OnSelectedItemChanged(object sender, EventArgs e)
        {
            // A change of connection type always clears the profile selection first and reports
            // Guid.Empty, before the new module is announced.
            selectedProfileControl = null;

            if (selectedProfileChanged != null)
            {
                selectedProfileChanged(this, new GenericEventArgs<Guid>(Guid.Empty) );
            }
                
            selectedItem = container.SelectedItem;
            if (this.selectedServiceModuleChanged != null)
            {
                this.selectedServiceModuleChanged(this, new ServiceEventArgs(container.SelectedItem));
            }
        }

        /// <summary>
        /// Sets minimum width for the connection list control.
        /// </summary>
        /// <param name="width">The width.</param>
        public void SetMinimumWidth(int width)
        {
            // Example: a width of 600 with a horizontal margin of 6 gives 600 - 6 - 100 = 494 for
            // both the list and the label.
            int widthMinusMargins = width - container.Margin.Size.Width - 100; // Why should you subtract 100 px?! 
            // The values are compared before assigning, so unchanged sizes do not set the size
            // again.
            if (container.MinimumSize.Width != widthMinusMargins)
            {
                container.MinimumSize = new System.Drawing.Size(widthMinusMargins, 0);
            }
            if (labelListSelection.Width != widthMinusMargins)
            {
                labelListSelection.Width = widthMinusMargins;
            }
        }
    
        #endregion
    }
}
