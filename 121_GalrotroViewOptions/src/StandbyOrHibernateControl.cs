/*
 * Presents the standby or hibernate option as two radio buttons and exposes the choice as the
 * Boolean Standby property. Construction creates the designer controls, then sets the header and
 * the localized radio texts.
 */
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Options
{
    internal partial class StandbyOrHibernateControl : UserControlBase, IStandbyOrHibernateView
    {
        internal StandbyOrHibernateControl(string image) : base(image)
        {
            // Creates optionsPageHeader and both radio buttons, which InitControls then writes to.
            InitializeComponent();

            InitControls();
        }

        private void InitControls()
        {
            OptionsTitle = Resources.Strings.PageStandbyTitle;
            OptionsFirstTitle = Resources.Strings.PageStandbySubTitle;

            optionsPageHeader.IconImage = iconImage;
            optionsPageHeader.Title = OptionsTitle;
            optionsPageHeader.FirstTitle = OptionsFirstTitle;
            optionsPageHeader.Location = headerLocation;

            rdbMaintainConnection.Text = Resources.Strings.PrefStandbyPrevent;
            rdbCloseConnection.Text = Resources.Strings.PrefStandbyAllow;
        }

        public bool Standby
        {
            // True checks rdbMaintainConnection and false checks rdbCloseConnection; as sibling
            // radio buttons in one container, checking one clears the other.
            set
            {
                if (value)
                    rdbMaintainConnection.Checked = true;
                else
                    rdbCloseConnection.Checked = true;
            }

            // Reads only the maintain button, so false means either close was chosen or neither
            // button is checked yet.
            get { return rdbMaintainConnection.Checked; }
        }

        public void Init()
        {
        }

        #region IView Members

        bool IView.Visible
        {
            get { return base.Visible; }
            set { base.Visible = value; }
        }

        bool IView.Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; }
        }

        #endregion
    }
}
