/*
 * Contract for an item that is animated stepwise through Step, with a settable Direction,
 * read-only state flags, and events for animation start, auto-collapse and stick changes.
 */
using System;

namespace Galrotro.View.Shared
{
    public interface IAnimatedItem
    {
        event EventHandler<AnimationDirectionEventArgs> AnimationStart;
        event EventHandler AutoCollapse;
        event EventHandler StickedChanged;

        int    Direction   { get; set; }

        bool Step();

        bool IsSticked
        { get; }

        bool IsExpanded
        { get; }

        bool IsCollapsed
        { get; }

        bool IsAnimating
        { get; }
    }
}
