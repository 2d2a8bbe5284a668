/*
 * Reorders items of type T by direction and reports their list position, either in its own list or
 * in a given one. Moved carries the direction, the item and the new index.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Gui.Interfaces.Common
{
    public interface IMoveable<T>
    {
        event Action<PriorizationChangedEventArgs<T>> Moved;
        void Move(PriorizationDirection direction, T item);
        ListPosition PositionOf(T item);
        ListPosition PositionOf(IList<T> items, T item);
    }
}
