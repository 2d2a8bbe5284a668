/*
 * Builds the Diagnostics options page: the base receives the icon image, the designer controls are
 * created, then the page header gets its localized title, subtitle, icon and position. Visibility
 * and enabled state are exposed through IView by mapping onto the control's own properties.
 */
using System.Windows.Forms;

using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Options.Diagnostics
{
    internal partial class DiagnosticsControl : UserControlBase, IDiagnosticsView
    {
        internal DiagnosticsControl(string image) : base(image)
        {
            // Must run before InitControls, which would otherwise write to an optionsPageHeader
            // that does not yet exist.
            InitializeComponent();

            InitControls();
        }

        private void InitControls()
        {
            OptionsTitle = Resources.Strings.PageDiagnosticsTitle;
            OptionsFirstTitle = Resources.Strings.PageDiagnosticsSubTitle;

            optionsPageHeader.IconImage = iconImage;
            optionsPageHeader.Title = OptionsTitle;
            optionsPageHeader.FirstTitle = OptionsFirstTitle;
            optionsPageHeader.Location = headerLocation;
        }

        public void Init()
        {            
        }

        #region IView Members

        bool IView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IView.Enabled
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion
    }
}
