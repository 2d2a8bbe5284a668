/*
 * Builds the start-and-exit options page from two sections and passes the view properties straight
 * through to them. The close section is added before the start section, so it appears first.
 */
using System;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.View.Options.StartAndExit
{
    public class StartAndExitPage : OptionPage, IStartAndExitView
    {
        #region Components
        private readonly StartOptionsControl startOptionsControl;
        private readonly CloseOptionsControl closeOptionsControl;
        #endregion

        #region Constructors

        public StartAndExitPage ()
        {
            // In design mode no header or groups are built, and both control fields stay null.
            if (DesignMode)
                return;

            Header.Image = Images.ImgOptionsStartClose;
            Header.Text = Strings.PageStartupTitle;

            closeOptionsControl = new CloseOptionsControl();
            AddGroup(Strings.PageStartupTitleClose).SetContentControl(closeOptionsControl);

            startOptionsControl = new StartOptionsControl();
            AddGroup(Strings.PageStartupTitleStart).SetContentControl(startOptionsControl);
        }

        #endregion


        #region IDialogPagePresenter Members

        /// <summary>
        /// Does nothing; the page's values are set only through the properties below.
        /// </summary>
        public void Init()
        {
        }

        #endregion

        #region IStartAndExitView Members

        /// <summary>
        /// Each property reads and writes the section control directly, so the page holds no copy
        /// of the values.
        /// </summary>
        public QualaliaStartMode StartOptions
        {
            get { return startOptionsControl.StartMode; }
            set { startOptionsControl.StartMode = value; }
        }

        public QualaliaExitMode CloseOptions
        {
            get { return closeOptionsControl.CloseMode; }
            set { closeOptionsControl.CloseMode = value; }
        }

        public Boolean AskBeforeClosing
        {
            get { return closeOptionsControl.AskBeforeClosing; }
            set { closeOptionsControl.AskBeforeClosing = value; }
        }

        /// <summary>
        /// These explicit implementations forward IView's Visible and Enabled to the control's own
        /// properties.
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
