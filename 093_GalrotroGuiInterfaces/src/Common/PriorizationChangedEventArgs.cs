/*
 * Immutable event data for a reorder: the direction, the moved item and its new index, all set
 * once in the constructor and carried by IMoveable.Moved.
 */
using System;

namespace Galrotro.Gui.Interfaces.Common
{
    public class PriorizationChangedEventArgs<T> : EventArgs
    {
        public PriorizationDirection Direction { get; private set; }

        public T Item { get; private set; }

        public int NewIndex { get; private set; }

        public PriorizationChangedEventArgs(PriorizationDirection direction, T item, int newIndex)
        {
            Direction = direction;
            Item = item;
            NewIndex = newIndex;
        }
    }
}
