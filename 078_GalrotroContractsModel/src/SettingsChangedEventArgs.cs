/*
 * Generic event payload carrying one changed settings item of type TItem; the constructor stores
 * it unchecked, read-only outside the class.
 */
namespace Galrotro.Contracts.Model
{
    #region Usings

    using System;

    #endregion

    public class SettingsChangedEventArgs<TItem> : EventArgs
    {
        public TItem Item { get; private set; }

        public SettingsChangedEventArgs(TItem item)
        {
            Item = item;
        }
    }
}
