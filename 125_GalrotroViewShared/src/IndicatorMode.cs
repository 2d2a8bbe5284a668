namespace Galrotro.View.Shared
{
    /// <summary>
    /// When the indicator of an ordered list item is shown.
    /// </summary>
    public enum IndicatorMode
    {
        ShowAlways,
        ShowNever,
        ShowIfGrouped,
        /// <summary>
        /// Always shown, in black (the devices' priority numbers).
        /// </summary>
        Black
    }
}
