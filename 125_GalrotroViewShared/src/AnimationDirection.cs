namespace Galrotro.View.Shared
{
    public enum AnimationDirection
    {
        /// <summary>
        /// Automatic leaves the direction to the animated item.
        /// </summary>
        Automatic,
        In,
        Out,

        // Names the GUI views use
        Maximize = In,
        Minimize = Out,
    }
}
