/*
 * Builds the start-and-exit options page: a header plus two groups, each holding a child control
 * that owns the actual settings. The page keeps no values of its own; its properties read and
 * write straight through to those controls. A presenter fills the properties when the page opens
 * and reads them back when the dialog is confirmed.
 */
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;
using Galrotro.Resources;
using Galrotro.Data;

namespace Galrotro.Gui.View.Options.StartAndExit
{
    public class StartAndExitPage : OptionPage, IStartAndExitView, IView
    {
        private readonly StartOptionsControl startOptionsControl;
        private readonly CloseOptionsControl closeOptionsControl;

        public StartAndExitPage()
        {
            // In the designer the header and groups are not built, and both control fields remain
            // unassigned.
            if (this.DesignMode)
                return;

            Header.Image = Images.ImgOptionsStartClose;
            Header.Text = Strings.PageStartupTitle;

            closeOptionsControl = new CloseOptionsControl();
            this.AddGroup(Strings.PageStartupTitleClose).SetContentControl(closeOptionsControl);

            startOptionsControl = new StartOptionsControl();
            this.AddGroup(Strings.PageStartupTitleStart).SetContentControl(startOptionsControl);
        }

        #region IStartAndExitView Members

        /// <summary>
        /// Nothing to prepare here, since the presenter pushes the stored values in through the
        /// properties.
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// The getter returns whatever the control currently shows, so it includes the user's
        /// unconfirmed edits.
        /// </summary>
        public L0QualaliaStartMode StartOptions
        {
            get { return startOptionsControl.StartMode; }
            set { startOptionsControl.StartMode = value; }
        }

        public QualaliaExitMode CloseOptions
        {
            get { return closeOptionsControl.CloseMode; }
            set { closeOptionsControl.CloseMode = value; }
        }

        /// <summary>
        /// Lives on the close control alongside the exit mode, not on the start control.
        /// </summary>
        public bool AskBeforeClosing
        {
            get { return closeOptionsControl.AskBeforeClosing; }
            set { closeOptionsControl.AskBeforeClosing = value; }
        }

        #endregion

        #region IView Members

        /// <summary>
        /// Explicit interface members, reached only through an IView reference, forwarding to the
        /// control's own Visible and Enabled.
        /// </summary>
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
