/*
 * Event data for an item moved up or down. It records the item, the direction and the new index,
 * and all three have private setters used only by the constructor.
 */
using System;

namespace Galrotro.Contracts.Common
{
    public class PriorizationChangedEventArgs<T> : EventArgs
    {
        public T Item { get; private set; }
        public int NewIndex { get; private set; }
        public PriorizationDirection Direction { get; private set; }

        public PriorizationChangedEventArgs(PriorizationDirection direction, T item, int newIndex)
        {
            Direction = direction;
            Item = item;
            NewIndex = newIndex;
        }
    }
}
