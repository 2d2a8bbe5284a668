/*
 * Builds the tooltip page of the options dialog. The constructor sets the page header and puts one
 * ToolTipOptionsControl into a single group. The ToolTipLocation property reads and writes that
 * control directly, so the page keeps no value of its own.
 */
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using System.Drawing;
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.View.Options.Tooltips
{
    /// <summary>
    /// Represents a page in the application options dialog which manages tooltip properties
    /// </summary>
    internal class TooltipsPage : OptionPage, IToolTipOptionsView
    {
        private readonly ToolTipOptionsControl toolTipOptionsControl;

        /// <summary>
        /// <see cref="IView.Init()" />
        /// </summary>
        public void Init() { }

        /// <summary>
        /// Passes straight through to the hosted control, so the value shown on the page and the
        /// value read back always match.
        /// </summary>
        public L0ToolTipLocation ToolTipLocation
        {
            get
            {
                return toolTipOptionsControl.ToolTipLocation;
            }
            set
            {
                toolTipOptionsControl.ToolTipLocation = value;
            }
        }

        #region IView Members

        /// <summary>
        /// These explicit IView members forward to the inherited Visible and Enabled, so a caller
        /// holding only the view interface shows, hides, enables or disables the page itself.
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
        
        internal TooltipsPage()
        {
            // In the designer the early return skips the header setup and control creation.
            // toolTipOptionsControl then stays null, so ToolTipLocation must not be used there.
            if(DesignMode)
            {
                return;
            }

            Header.Image = Images.Tooltips_32x32;
            Header.Text  = Strings.PageToolTipOptionsTitle;

            toolTipOptionsControl = new ToolTipOptionsControl();                        
            AddGroup(Strings.PageToolTipOptionsSubTitle).SetContentControl(toolTipOptionsControl);
        }
    }
}
