using System;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Event arguments for animation direction
    /// </summary>
    public class AnimationDirectionEventArgs : EventArgs
    {
        /// <summary>
        /// Last animation direction
        /// </summary>
        public AnimationDirection Direction { get; private set; }

        /// <summary>
        /// Constructor for event arguments
        /// </summary>
        public AnimationDirectionEventArgs(AnimationDirection direction)
        {
            // Carries the direction that was requested when the animation was raised. Only the
            // constructor sets it.
            Direction = direction;
        }
    }
}
