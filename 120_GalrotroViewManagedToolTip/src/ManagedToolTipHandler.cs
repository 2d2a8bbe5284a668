/*
 * Holds one process-wide tooltip state: an Infragistics-backed tooltip shared by the views, plus
 * an optional toolbar, both driven by a flags location value. Setting the toolbar or changing the
 * location reapplies that value. The Views bit enables the shared tooltip and the tooltips in the
 * application menu's left tool area. The Ribbon bit enables the toolbar's own tooltips.
 */
using Infragistics.Win;
using Infragistics.Win.UltraWinToolbars;

using Galrotro.Base.Contracts;
using Galrotro.Contracts.View;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.ManagedToolTip
{
    public class ManagedToolTipHandler : IManagedToolTipHandler
    {
        #region Singleton
        private static ManagedToolTipHandler singleton = null;
        private static readonly object singletonLock = new object();

        public static ManagedToolTipHandler Instance
        {
            get
            {
                // Double-checked: the outer test skips the lock once the instance exists, and the
                // inner test stops a second instance when two threads pass the outer test
                // together.
                if (singleton == null)
                {
                    lock (singletonLock)
                    {
                        if (singleton == null)
                        {
                            singleton = new ManagedToolTipHandler();
                        }
                    }
                }

                return singleton;
            }
        }
        #endregion

        private L0ToolTipLocation toolTipLocation;
        private readonly ManagedInfragisticsToolTip standardToolTip;
        private IToolbar toolbar;

        public IToolbar Toolbar
        {
            get
            {
                return toolbar;
            }

            set
            {
                this.toolbar = value;

                // Reapplying here lets a toolbar assigned after the location still pick up the
                // current visibility.
                this.ApplyToolTipLocation();
            }
        }

        public IManagedToolTip ToolTip
        {
            get { return standardToolTip; }
        }

        public L0ToolTipLocation ToolTipLocation
        {
            get
            {
                return toolTipLocation;
            }
            set
            {
                // An unchanged value returns early and triggers no reapply.
                if (toolTipLocation == value)
                    return;

                OnTooltipLocationChanged(value);
            }
        }

        public bool ShowOnViews
        {
            get
            {
                // If the location has both Views and Ribbon set, both properties are true. If it
                // has neither bit, both are false and ApplyToolTipLocation disables everything.
                return ((ToolTipLocation & L0ToolTipLocation.Views) != 0);
            }
        }

        public bool ShowOnRibbon
        {
            get
            {
                return ((ToolTipLocation & L0ToolTipLocation.Ribbon) != 0);
            }
        }

        private ManagedToolTipHandler()
        {
            standardToolTip = new ManagedInfragisticsToolTip();
        }

        private void OnTooltipLocationChanged(L0ToolTipLocation location)
        {
            this.toolTipLocation = location;

            this.ApplyToolTipLocation();
        }

        private void ApplyToolTipLocation()
        {
            bool showToolTips = this.ShowOnViews;

            standardToolTip.Active = showToolTips;

            // The shared tooltip is updated before this check, so views follow the location even
            // when no toolbar is set.
            if (this.Toolbar == null)
                return;

            DefaultableBoolean defaultableShowToolTips = showToolTips ? DefaultableBoolean.True : DefaultableBoolean.False;

            // The application menu's left area follows the Views bit, not the Ribbon bit.
            this.Toolbar.ApplicationMenu.ToolAreaLeft.Settings.ShowToolTips = defaultableShowToolTips;

            bool bShowOnRibbon = this.ShowOnRibbon;

            this.Toolbar.ShowToolTips = bShowOnRibbon;
        }
    }
}
