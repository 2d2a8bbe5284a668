/*
 * Lists lockable options with checkboxes and asks a subscriber for permission before any check
 * state changes. The Lockings setter fills the list, and the getter reports the checked entries.
 * Every user toggle raises CodeConfirmationRequested with a cancel flag that decides whether the
 * toggle is kept.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Galrotro.View.Options.Locking
{
    public partial class SelectLockedOptionsControl : UserControl
    {
        private const int MaximumCheckListBoxWidth = 380;
        public event CancelEventHandler CodeConfirmationRequested;

        public SelectLockedOptionsControl()
        {
            InitializeComponent();
            // The designer width is 380, so this 10-pixel shift down applies only when the list
            // ends up wider.
            if(chkListBoxLocked.Width > MaximumCheckListBoxWidth)
            {
                chkListBoxLocked.Location = new System.Drawing.Point(0, 10);
            }
        }

        public IEnumerable<KeyValuePair<string, bool>> Lockings
        {
            get
            {
                // Only checked items are returned, each paired with true; unchecked options are
                // left out.
                var retVal = new List<KeyValuePair<string, bool>>();
                foreach(var item in chkListBoxLocked.CheckedItems)
                {
                    string resultString = item as string;
                    retVal.Add(new KeyValuePair<string, bool>(resultString, true));
                }
                return retVal;
            }
            set
            {
                // The handler is detached while filling, so loading pre-checked items cannot ask
                // for the code; on null input it returns with an empty list.
                chkListBoxLocked.ItemCheck -= chkListBoxLocked_ItemCheck;
                chkListBoxLocked.Items.Clear();
                if(value == null)
                {
                    return;
                }
                foreach(var item in value)
                {                    
                    chkListBoxLocked.Items.Add(item.Key, item.Value);
                }
                chkListBoxLocked.ItemCheck += chkListBoxLocked_ItemCheck;
            }
        }

        private void chkListBoxLocked_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Starts cancelled, so with no subscriber, or one that leaves Cancel true, the toggle
            // is undone by restoring the current value.
            var cancelEventArgs = new CancelEventArgs(true);
            InvokeCodeConfirmationRequested(cancelEventArgs);
            if(cancelEventArgs.Cancel)
            {
                e.NewValue = e.CurrentValue;
            }
        }

        private void InvokeCodeConfirmationRequested(CancelEventArgs e)
        {
            CancelEventHandler eventHandler = CodeConfirmationRequested;
            if(eventHandler != null)
            {
                eventHandler(this, e);
            }
        }

    }
}
