/*
 * Options page that stacks the locking-code control and the list of lockable options in two groups
 * and exposes both through ILockingView. It forwards the code control's SaveLockingCode event with
 * itself as sender. It routes each attempt to check or uncheck an option to the code control, so
 * changing the list requires confirming or creating the code. Its properties read and write the
 * two child controls directly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Data;
using Galrotro.Resources;

namespace Galrotro.View.Options.Locking
{
    public class LockingPage : OptionPage, ILockingView, IView
    {
        private readonly LockingCodeOptionControl lockingCodeOptionControl;
        private readonly SelectLockedOptionsControl selectLockedOptionsControl;

        public LockingPage()
        {
            // In design mode both child fields stay null, so the members below that use them would
            // fail there.
            if(DesignMode)
            {
                return;
            }

            Header.Image = Images.ImgOptionsLocking;
            Header.Text = Strings.PageLockingTitle;

            lockingCodeOptionControl = new LockingCodeOptionControl();
            lockingCodeOptionControl.SaveLockingCode += lockingCodeOptionControl_SaveLockingCode;
            AddGroup(Strings.LockSettingsEnter).SetContentControl(lockingCodeOptionControl);

            selectLockedOptionsControl = new SelectLockedOptionsControl();
            selectLockedOptionsControl.CodeConfirmationRequested += selectLockedOptionsControl_CodeConfirmationRequested;
            AddGroup(Strings.PageLockingSubTitle).SetContentControl(selectLockedOptionsControl);
        }

        public void Init()
        {
        }

        public void PresetLockingCode(string lockCode)
        {
            lockingCodeOptionControl.PresetLockingCode(lockCode);
        }

        public event EventHandler<GenericEventArgs<string>> SaveLockingCode;

        public string LockingCode
        {
            get { return lockingCodeOptionControl.LockingCode; }
            set { lockingCodeOptionControl.LockingCode = value; }
        }

        public bool LockingCodeChanged
        {
            get { return lockingCodeOptionControl.LockingCodeChanged; }
        }

        public IEnumerable<KeyValuePair<string, bool>> Lockings
        {
            get { return selectLockedOptionsControl.Lockings; }
            set { selectLockedOptionsControl.Lockings = value; }
        }

        /// <summary>
        /// Re-raised with the page as sender and the same event arguments.
        /// </summary>
        private void lockingCodeOptionControl_SaveLockingCode(object sender, GenericEventArgs<string> e)
        {
            EventHandler<GenericEventArgs<string>> handler = SaveLockingCode;
            if(handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The code control decides e.Cancel; SelectLockedOptionsControl reverts the check when it
        /// is left true.
        /// </summary>
        private void selectLockedOptionsControl_CodeConfirmationRequested(object sender, CancelEventArgs e)
        {
            lockingCodeOptionControl.ProcessCodeConfirmationRequest(e);
        }

        /// <summary>
        /// Explicit interface implementations that pass straight through to the control's own
        /// Visible and Enabled.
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
    }
}
