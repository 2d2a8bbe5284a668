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

        MouseDoubleClick
    }
}
