/*
 * Event data that carries an item and its new checked state, both fixed at construction because
 * the setters are private.
 */
using System;

namespace Galrotro.Gui.Interfaces.Common
{
    public class CheckedStateChangedEventArgs<TItem> : EventArgs
    {
        public bool Checked { get; private set; }

        public TItem Item { get; private set; }

        public CheckedStateChangedEventArgs(TItem item, bool check)
        {
            Item = item;
            Checked = check;
        }
    }
}
