/*
 * Passes a newly selected item to every item provider, in the order the enumerable yields them.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;

namespace Galrotro.View.Commands
{
    internal class SelectedItemChanged<TItem> : ICommand
    {
        private readonly IEnumerable<IItemProvider<TItem>> providers;

        public SelectedItemChanged(IEnumerable<IItemProvider<TItem>> providers)
        {
            this.providers = providers;
        }

        #region Implementation of ICommand

        public void Execute(params object[] tag)
        {
            // A null tag gives default(TItem); an empty array throws.
            TItem item = tag != null ? (TItem)tag[0] : default(TItem);
            foreach (var provider in this.providers)
            {
                provider.SetItem(item);
            }
        }

        #endregion
    }
}
