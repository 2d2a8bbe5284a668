/*
 * Shows lockable options as a checked list and asks a subscriber to confirm the code before any
 * check change is kept; a toggle is undone unless a handler clears Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Galrotro.Gui.View.Options.Locking
{
    public partial class SelectLockedOptionsControl : System.Windows.Forms.UserControl
    {
        public SelectLockedOptionsControl()
        {
            const int widthStaticScrollBar = 380;

            InitializeComponent();

            // With the designer width of exactly 380 the list stays at the origin; only a wider
            // list is moved 10 pixels down.
            if (chkListBoxLocked.Width > widthStaticScrollBar)
            {
                chkListBoxLocked.Location = new System.Drawing.Point(0, 10);
            }
        }

        public IEnumerable<KeyValuePair<string, bool>> Lockings
        {
            get
            {
                // Unchecked items are left out, so every returned pair has the value true.
                var result = new List<KeyValuePair<string, bool>>(chkListBoxLocked.CheckedItems.Count);

                foreach (var itemText in chkListBoxLocked.CheckedItems)
                {
                    var text = itemText as string;
                    result.Add(new KeyValuePair<string, bool>(text, true));
                }

                return result;
            }

            set
            {
                // The handler is detached while the list is rebuilt, so the rebuild runs without
                // it; a null value leaves the list empty.
                chkListBoxLocked.ItemCheck -= chkListBoxLocked_ItemCheck;
                chkListBoxLocked.Items.Clear();

                if (value == null)
                {
                    return;
                }

                foreach (var lockingOption in value)
                {
                    chkListBoxLocked.Items.Add(lockingOption.Key, lockingOption.Value);
                }

                chkListBoxLocked.ItemCheck += chkListBoxLocked_ItemCheck;
            }
        }

        public event CancelEventHandler CodeConfirmationRequested;

        private void chkListBoxLocked_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            // Cancel starts true, so with no subscriber the toggle is reverted, e.g. clicking an
            // unchecked item leaves it unchecked.
            var confirmargs = new CancelEventArgs(true);
            InvokeCodeConfirmationRequested(confirmargs);
            if (confirmargs.Cancel)
            {
                e.NewValue = e.CurrentValue;
            }
        }

        private void InvokeCodeConfirmationRequested(CancelEventArgs e)
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // it null.
            var eh = CodeConfirmationRequested;
            if (eh != null)
            {
                eh(this, e);
            }
        }
    }
}
