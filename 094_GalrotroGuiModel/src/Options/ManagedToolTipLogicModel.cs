using System;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.Gui.Model.Options
{
    /// <summary>
    /// Tooltip options page. The location flags are stored in the core, and the Views flag switches
    /// the shared tooltip manager on or off.
    /// </summary>
    internal class ManagedToolTipLogicModel : OptionsModelBase, IManagedToolTipLogicModel, IToolTipOptionsModel
    {
        /// <summary>
        /// Despite its name, this holds the Infragistics wrapper, not ManagedStandardToolTip.
        /// </summary>
        private readonly ManagedInfragisticsToolTip standardToolTip;

        /// <summary> Fires when ToolTipLocation was changed.
        /// </summary>
        public event Action ToolTipLocationChanged;

        /// <summary> Sets or gets tool tip location settings (from core). As settings are changed, for tool tip according location changes apply.
        /// </summary>
        public L0ToolTipLocation ToolTipLocation
        {
            get
            {
                return GetToolTipLocation();
            }
            set
            {
                SetToolTipLocation(value);
            }
        }

        /// <summary> Returns true if tool tip should be displayed on views. 
        /// </summary>
        public bool ToolTipShouldBeDisplayedOnViews
        {
            get
            {
                return ToolTipLocation.HasFlag(L0ToolTipLocation.Views);
            }
        }

        /// <summary> Sets standard tool tip on control.
        /// </summary>
        public void SetToolTip(Control control, string caption)
        {
            standardToolTip.SetToolTip(control, caption);
        }

        /// <summary> Removes standard tool tip from control.
        /// </summary>
        public void RemoveToolTip(Control control)
        {
            standardToolTip.RemoveToolTip(control);
        }

        private L0ToolTipLocation GetToolTipLocation()
        {
            return coreGuiSeparation.UserProfileGuiToolTipLocation;
        }

        private void SetToolTipLocation(L0ToolTipLocation location)
        {
            var locationCurrent = GetToolTipLocation();
            // An unchanged value neither writes to the core nor raises ToolTipLocationChanged.
            if (locationCurrent == location)
            {
                return;
            }
            coreGuiSeparation.UserProfileGuiToolTipLocation = location;
            UpdateStandardToolTip(location);
            var handler = ToolTipLocationChanged;
            if (handler != null)
            {
                handler();
            }
        }

        private void UpdateStandardToolTip(L0ToolTipLocation location)
        {
            bool active = location.HasFlag(L0ToolTipLocation.Views);
            standardToolTip.Active = active;
        }

        internal ManagedToolTipLogicModel(ICoreInstanceProvider coreInstanceProvider) : base(coreInstanceProvider, L0LockMode.Notification)
        {
            standardToolTip = new ManagedInfragisticsToolTip();
            var locationCurrent = GetToolTipLocation();
            // Syncs the active state with the stored setting at construction, because the setter
            // only reacts to changes.
            UpdateStandardToolTip(locationCurrent);
        }
    }
}
