using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Gui.Interfaces.View;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    /// <summary>
    /// A module's row in the priorities list (LAN, mobile, Wi-Fi, dial-up, ...): its place, image and name, and below
    /// them its connection profiles while the row is selected. A click on a profile selects it, a double click asks for
    /// its edit dialog (ShowDialog); the row greys its image while its connection is down.
    /// </summary>
    internal sealed class ConnectionControl : OrderedListItem<IL0RankModule>
    {
        private const int RowHeight = 60;

        private readonly List<ConnectionProfileControl> profileControls = new List<ConnectionProfileControl>();
        private bool expanded;

        public event Action<IConnectionProfile> ShowDialog;
        public event Action<IConnectionProfile> CurrentSettingSelected;
        internal event Action<ConnectionControl, IConnectionProfile> SelectedProfileChanged;

        public ConnectionControl(IL0RankModule service, IList<IConnectionProfile> profiles, IDisplayResolution displayResolutionProvider, IManagedToolTipLogicModel managedToolTip)
            : base(service)
        {
            Profiles = profiles == null ? new List<IConnectionProfile>() : new List<IConnectionProfile>(profiles);
            Name = service.ModuleType.ToString();
            IndicatorMode = IndicatorMode.ShowIfGrouped;
            Height = RowHeight;
            UpdateProfileControls();
        }

        public List<IConnectionProfile> Profiles { get; private set; }

        public ConnectionProfileControl SelectedProfile { get; private set; }

        public RankModuleType BearerTyp
        {
            get { return Item.ModuleType; }
        }

        protected override Rectangle PositioningRectangle
        {
            get
            {
                var rectangle = new Rectangle(0, 0, Width, RowHeight);
                rectangle.Inflate(-DisplayMargin, -DisplayMargin);
                return rectangle;
            }
        }

        public void AddProfile(IConnectionProfile profile)
        {
            Profiles.Add(profile);
        }

        public void RemoveProfile(IConnectionProfile profile)
        {
            Profiles.Remove(profile);
        }

        /// <summary>
        /// Lists the profiles again; the selected one stays selected where it is still there.
        /// </summary>
        public void UpdateProfileControls()
        {
            Guid selected = SelectedProfile != null ? SelectedProfile.Profile.Id : Guid.Empty;
            foreach (var control in profileControls)
            {
                Controls.Remove(control);
                control.Dispose();
            }

            profileControls.Clear();
            SelectedProfile = null;
            foreach (var profile in Profiles)
            {
                var control = new ConnectionProfileControl(profile);
                control.Click += (sender, e) => SelectProfile(control.Profile.Id);
                control.DoubleClick += (sender, e) => Raise(ShowDialog, control.Profile);
                profileControls.Add(control);
                Controls.Add(control);
                if (profile.Id == selected)
                {
                    SelectedProfile = control;
                    control.Selected = true;
                }
            }

            Layout(expanded);
        }

        /// <summary>
        /// Shows the profiles (false) or only the row (true).
        /// </summary>
        public void Collapse(bool collapse)
        {
            Layout(!collapse);
        }

        /// <summary>
        /// Selects the profile of that id (none for an unknown id or Guid.Empty) and reports it, and makes a mobile or
        /// dial-up profile the current setting of the module.
        /// </summary>
        public void SelectProfile(Guid id)
        {
            SelectedProfile = profileControls.FirstOrDefault(control => control.Profile.Id == id);
            foreach (var control in profileControls)
            {
                control.Selected = control == SelectedProfile;
            }

            var profile = SelectedProfile != null ? SelectedProfile.Profile : null;
            var handler = SelectedProfileChanged;
            if (handler != null)
            {
                handler(this, profile);
            }

            // Of the modules' profiles, a mobile or dial-up one can be the current setting (the connections model's
            // SetCurrentProfile takes no other); a Wi-Fi profile is only selected.
            if (profile != null && (profile.Bearer == RankModuleType.OnlineGeneric || profile.Bearer == RankModuleType.OnlineWeb || profile.Bearer == RankModuleType.DialUp))
            {
                Raise(CurrentSettingSelected, profile);
            }
        }

        public void SetIsConnected(bool connected)
        {
            ShowImageDisabled = !connected;
        }

        protected override void OnSelectedChanged(bool s)
        {
            base.OnSelectedChanged(s);
            Layout(Selected);
        }

        private void Layout(bool expand)
        {
            expanded = expand;
            int top = RowHeight;
            foreach (var control in profileControls)
            {
                control.Visible = expanded;
                control.SetBounds(DisplayMargin + 60, top, Math.Max(0, Width - DisplayMargin * 2 - 60), control.Height);
                top += control.Height;
            }

            Height = expanded ? top + DisplayMargin : RowHeight;
        }

        private static void Raise(Action<IConnectionProfile> handler, IConnectionProfile profile)
        {
            if (handler != null)
            {
                handler(profile);
            }
        }
    }
}
