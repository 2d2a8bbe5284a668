namespace Galrotro.View.Shared
{
    public enum AnimationMode
    {
        /// <summary>
        /// Which mouse action, if any, starts an animation.
        /// </summary>
        Never,

        MouseClick,

        MouseOver,

        MouseDoubleClick,

        // Names the GUI views use
        FlipDown, // no mouse action: the item flips through its own collapse button
    }
}
