/*
 * Builds the locking options page from two groups: one control for entering the locking code and
 * one for choosing which options are locked. The page re-raises the code control's SaveLockingCode
 * as its own event and exposes both controls' values as properties. It also hands the selection
 * control's code-confirmation request to the code control, passing the same CancelEventArgs so
 * that control can set its Cancel flag.
 */
using System;
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.Gui.View.Options.Locking
{
    public class LockingPage : OptionPage, ILockingView
    {
        private readonly LockingCodeOptionControl lockingCodeOptionControl;
        private readonly SelectLockedOptionsControl selectLockedOptionsControl;

        public LockingPage()
        {
            // In design mode the constructor returns early, leaving both controls and the header
            // unset.
            if (this.DesignMode)
                return;

            Header.Image = Images.ImgOptionsLocking;
            Header.Text = Strings.PageLockingTitle;

            lockingCodeOptionControl = new LockingCodeOptionControl();
            lockingCodeOptionControl.SaveLockingCode += code =>
            {
                // Copying the handler to a local before the null check means an unsubscribe
                // between the check and the call cannot leave a null; with no subscribers the save
                // is dropped.
                var handler = SaveLockingCode;
                if (handler != null)
                    handler(code);
            };
            AddGroup(Strings.LockSettingsEnter).SetContentControl(lockingCodeOptionControl);

            selectLockedOptionsControl = new SelectLockedOptionsControl();
            selectLockedOptionsControl.CodeConfirmationRequested +=
                selectLockedOptionsControl_CodeConfirmationRequested;
            AddGroup(Strings.PageLockingSubTitle).SetContentControl(selectLockedOptionsControl);
        }

        #region Implementation of IBaseView

        public void Init()
        {
            // nothing to do here
        }

        #endregion

        public void PresetLockingCode(string lockCode)
        {
            lockingCodeOptionControl.PresetLockingCode(lockCode);
        }

        public event Action<string> SaveLockingCode;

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

        private void selectLockedOptionsControl_CodeConfirmationRequested(object sender,
            System.ComponentModel.CancelEventArgs e)
        {
            // The code control decides on the same CancelEventArgs object, so whatever it sets in
            // e.Cancel is seen by the selection control after this returns.
            lockingCodeOptionControl.ProcessCodeConfirmationRequest(e);
        }
    }
}
