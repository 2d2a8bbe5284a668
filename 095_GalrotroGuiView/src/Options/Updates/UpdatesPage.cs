/*
 * Sets up the updates option page. At runtime the constructor sets the header, creates the
 * embedded update-options control and places it in a group. The page then re-raises that control's
 * check-now click as its own parameterless CheckUpdatesNow event. The Updates property reads and
 * writes the control's mode directly, so a presenter never touches the control itself.
 */
using System;
using Galrotro.Base.Contracts;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Options.Updates;

namespace Galrotro.Gui.View.Options.Updates
{
    public class UpdatesPage : OptionPage, IUpdatesView, IView
    {
        #region Fields

        private readonly UpdateOptionsControl updateOptionsControl;

        #endregion


        #region Events

        public event MisaliaAction CheckUpdatesNow;

        #endregion Events


        #region Construction

        public UpdatesPage()
        {
            // Returns early in the designer, which leaves updateOptionsControl null; the Updates
            // property depends on the runtime path having run.
            if (DesignMode) return;

            Header.Image = Images.ImgOptionsUpdate;
            Header.Text = Strings.PageUpdatesTitle;

            updateOptionsControl = new UpdateOptionsControl();
            updateOptionsControl.CheckUpdatesNowClicked += (sender, e) => this.InvokeCheckUpdatesNow(e);

            AddGroup(Strings.PageUpdatesSubTitles).SetContentControl(updateOptionsControl);
        }

        #endregion Construction


        #region Methods

        public void Init()
        {
        }

        #region Events

        private void InvokeCheckUpdatesNow(EventArgs e)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            var eventHandler = CheckUpdatesNow;
            if (eventHandler != null)
            {
                eventHandler();
            }
        }

        #endregion Events

        #endregion Methods

        #region Properties

        public UpdateMode Updates
        {
            get { return updateOptionsControl.Updates; }
            set { updateOptionsControl.Updates = value; }
        }

        #region IView Members

        bool Galrotro.Gui.Interfaces.View.IView.Visible
        {
            get
            {
                return base.Visible;
            }
            set
            {
                base.Visible = value;
            }
        }

        bool Galrotro.Gui.Interfaces.View.IView.Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
            }
        }

        #endregion

        #endregion Properties
    }
}
