using System;
using System.Collections.Generic;

namespace Galrotro.Contracts.Common
{
    /// <summary>
    /// Moves items up or down and reports their ListPosition. Moved delivers
    /// PriorizationChangedEventArgs, and one PositionOf overload checks a list the caller supplies.
    /// </summary>
    public interface IMoveable<T>
    {
        event EventHandler<PriorizationChangedEventArgs<T>> Moved;

        void Move(PriorizationDirection direction, T item);

        ListPosition PositionOf(T item);

        ListPosition PositionOf(IList<T> items, T item);
    }
}
